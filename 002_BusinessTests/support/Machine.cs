using System;
using System.IO;
using System.Linq;

namespace BusinessTests
{
    /// <summary>
    /// A fresh machine for one test: STUBS_DATA and the AppData folder point into a new temporary folder
    /// that holds the Local Store files shipped with the program.
    /// </summary>
    public class Machine : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "machine-" + Guid.NewGuid().ToString("N"));
        private readonly string stubsData = Environment.GetEnvironmentVariable("STUBS_DATA");

        public Machine()
        {
            Directory.CreateDirectory(StubsData);
            Directory.CreateDirectory(LocalStore);
            Environment.SetEnvironmentVariable("STUBS_DATA", StubsData);
            Util.Util.AppDataFolder = Folder;
            foreach (string name in new[] { "settings.xml", "profile.xml", "status.xml", "alerts.xml" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(LocalStore, name));
        }

        public string StubsData { get { return Path.Combine(Folder, "stubs"); } }

        public string LocalStore { get { return Path.Combine(Folder, "LORRILIA", "Local Store"); } }

        /// <summary>
        /// Writes a file under STUBS_DATA, e.g. Write("wmi.xml", xml).
        /// </summary>
        public Machine Write(string name, string content)
        {
            string path = Path.Combine(StubsData, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return this;
        }

        /// <summary>
        /// wmi.xml for root\CIMV2 from classes given as ("Class", "&lt;instance&gt;…&lt;/instance&gt;…").
        /// </summary>
        public Machine Wmi(params string[] classAndInstances)
        {
            string classes = string.Concat(Enumerable.Range(0, classAndInstances.Length / 2)
                .Select(i => "<class name=\"" + classAndInstances[2 * i] + "\">" + classAndInstances[2 * i + 1] + "</class>"));
            return Write("wmi.xml", "<wmi><namespace name=\"root\\CIMV2\">" + classes + "</namespace></wmi>");
        }

        public void Dispose()
        {
            Util.Util.AppDataFolder = null;
            Environment.SetEnvironmentVariable("STUBS_DATA", stubsData);
            Directory.Delete(Folder, true);
        }
    }
}
