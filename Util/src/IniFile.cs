/*
 * Looks up one key by rereading the whole INI file on every call; nothing is cached. Section and
 * key names are compared ignoring case, after surrounding spaces are trimmed. A missing file,
 * section or key gives an empty string.
 */
using System;
using System.IO;

/// <summary>
/// Reads values from an INI file: [section] headers and key=value lines.
/// </summary>
public class IniFile
{
    private readonly string path;

    public IniFile(string path)
    {
        this.path = path;
    }

    public string IniReadValue(string section, string key)
    {
        if (!File.Exists(path))
            return "";
        string current = null;
        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Trim();
            // Lines before the first header have no section and never match. The value is
            // everything after the first '=', so "a=b=c" gives "b=c" for key a. The first matching
            // line wins.
            if (line.StartsWith("[") && line.EndsWith("]"))
                current = line.Substring(1, line.Length - 2).Trim();
            else if (line.Contains("=") && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                && string.Equals(line.Substring(0, line.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase))
                return line.Substring(line.IndexOf('=') + 1).Trim();
        }
        return "";
    }
}
