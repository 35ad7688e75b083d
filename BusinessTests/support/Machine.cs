using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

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
        private readonly List<Action> undo = new List<Action>();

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

        /// <summary>
        /// Sets HKLM values under key (with none, only creates it). Dispose deletes the topmost key
        /// this created, or puts each value back as it was.
        /// </summary>
        public Machine Registry(string key, params object[] namesAndValues)
        {
            string top = null;
            for (string k = key.TrimEnd('\\'); k != "" && Microsoft.Win32.Registry.LocalMachine.OpenSubKey(k) == null; k = k.Substring(0, Math.Max(0, k.LastIndexOf('\\'))))
                top = k;
            using (RegistryKey created = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key))
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    string name = (string)namesAndValues[i];
                    object old = created.GetValue(name);
                    created.SetValue(name, namesAndValues[i + 1]);
                    if (top == null)
                        undo.Add(() =>
                        {
                            using (RegistryKey existing = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key))
                                if (old == null) existing.DeleteValue(name, false); else existing.SetValue(name, old);
                        });
                }
            if (top != null)
                undo.Add(() =>
                {
                    // Mono keeps a key the code opened with a trailing \ until it is closed, deleted or not.
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key.TrimEnd('\\') + "\\")?.Close();
                    Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(top, false);
                });
            return this;
        }

        public void Dispose()
        {
            undo.Reverse();
            undo.ForEach(action => action());
            Util.Util.AppDataFolder = null;
            Environment.SetEnvironmentVariable("STUBS_DATA", stubsData);
            Directory.Delete(Folder, true);
        }
    }
}
