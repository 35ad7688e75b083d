// Stands in for the Windows Script Host object model (IWshRuntimeLibrary, COM WScript.Shell) shortcut calls. A saved shortcut is a small text file at the shortcut's own path holding "TargetPath=<target>", not a binary .lnk ($STUBS_DATA unused).
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        /// <summary>Writes the shortcut file, creating its folder if needed.</summary>
        void Save();
    }

    public class WshShellClass
    {
        /// <summary>A shortcut for the given path; nothing is written until Save.</summary>
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    class WshShortcut : IWshShortcut
    {
        private readonly string path;

        public WshShortcut(string path)
        {
            this.path = path;
        }

        public string TargetPath { get; set; }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "TargetPath=" + TargetPath + "\r\n");
        }
    }
}
