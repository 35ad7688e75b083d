/*
 * Writes each message as one appended line to LORRILIA.log in the temp folder, with a millisecond
 * timestamp and the level, through a lazily created single instance. One lock guards both creating
 * the instance and every append, so lines from different threads never interleave. Write failures
 * from IO or access errors are swallowed, so logging does not throw them to the caller.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

/// <summary>
/// Appends timestamped lines to LORRILIA.log in the temp folder, never to standard output
/// (the diagnostics relay uses it). One lock serializes writers from every thread.
/// </summary>
public class Logger
{
    private static Logger instance;
    private static readonly object padlock = new object();
    private readonly string path = Path.Combine(Path.GetTempPath(), "LORRILIA.log");

    public static Logger getInstance()
    {
        lock (padlock)
        {
            if (instance == null)
                instance = new Logger();
            return instance;
        }
    }

    public void info(params object[] message) { write("INFO", message); }

    public void warn(params object[] message) { write("WARN", message); }

    public void error(params object[] message) { write("ERROR", message); }

    private void write(string level, object[] message)
    {
        StringBuilder line = new StringBuilder();
        // A null params array still writes a line, holding only the timestamp and the level.
        foreach (object part in message ?? new object[0])
        {
            // A collection argument is expanded item by item, each followed by a space, so
            // error("ids ", new[] {1, 2}) writes "ids 1 2 ". Strings are kept whole even though
            // they are enumerable.
            if (part is IEnumerable && !(part is string))
                foreach (object item in (IEnumerable)part)
                    line.Append(item).Append(' ');
            else
                line.Append(part);
        }
        try
        {
            // Each call opens, appends to and closes the file while holding the lock, so the file
            // is never held open between messages.
            lock (padlock)
                File.AppendAllText(path, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}{3}", DateTime.Now, level, line, Environment.NewLine));
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }
}
