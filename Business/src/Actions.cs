using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Entity.DataConstants.Resources;
using PerformanceMonitor;

namespace Business
{
    using Util;

    /// <summary>
    /// Start-up chores for the user's Local Store, the memory alert, and opening Windows tools.
    /// A tool that cannot be started throws, which the controllers report under ERRO.
    /// </summary>
    public class Actions
    {
        private const string MEMORY_ALERT = "LORRILIA Memory";
        private static readonly string[] APP_DATA_FILES = { "settings.xml", "profile.xml", "status.xml", "alerts.xml" };

        /// <summary>
        /// Copies each shipped file that the user's Local Store lacks from the install folder, so
        /// the user's own copies are never overwritten; a file the install folder lacks is skipped.
        /// </summary>
        public void checkIfAppDataFilesExist()
        {
            string localStore = Util.GetAppDataFolder() + ResourceFolders.LOCAL_STORE;
            Directory.CreateDirectory(localStore);
            foreach (string name in APP_DATA_FILES)
            {
                string source = Util.GetLORRILIAPath() + "\\" + name;
                if (!File.Exists(localStore + name) && File.Exists(source))
                    File.Copy(source, localStore + name);
            }
        }

        /// <summary>
        /// On the first start the memory alert set does not exist yet and is created; later starts
        /// only restart it when it was stopped.
        /// </summary>
        public void checkIfFirstTime()
        {
            if (new Alerts().RunAlert(MEMORY_ALERT).Exists(r => r.ContainsKey("ERRO")))
                CreateAlertMemory();
        }

        /// <summary>
        /// Saves the screen statuses found since the last start (the temp copy) as the current ones.
        /// </summary>
        public void UpdateStatus()
        {
            new StatusBusiness().CopyTempFile();
        }

        /// <summary>
        /// Creates and starts the "LORRILIA Memory" set that MemoryBusiness reads its alerts from:
        /// committed memory above 90 %, sampled every 15 s. Returns {Create, Run, ReturnValue} or ERRO.
        /// </summary>
        public static List<Dictionary<string, string>> CreateAlertMemory()
        {
            return new Alerts().AddAlert(MEMORY_ALERT, Alerts.AlertMaxMemory90, MemoryBusiness.SampleIntervalAlert, true);
        }

        /// <summary>
        /// Runs the front end's diagnostic mode, as the hardware-scan task does ("-diag HWScan").
        /// </summary>
        public static List<Dictionary<string, string>> RunDiag(string param)
        {
            return Start(Util.GetLORRILIAPath() + "\\LORRILIA.exe", "-diag " + param);
        }

        public static List<Dictionary<string, string>> RunDeviceManeger()
        {
            return Start("mmc.exe", "devmgmt.msc");
        }

        /// <summary>
        /// Opens Task Manager.
        /// </summary>
        public static List<Dictionary<string, string>> ShowTM()
        {
            return Start("taskmgr.exe", null);
        }

        /// <summary>
        /// Opens the shell's Properties dialog of a file, folder or drive.
        /// </summary>
        public static List<Dictionary<string, string>> ShowProperties(string path)
        {
            ShellExecuteInfo info = new ShellExecuteInfo { fMask = SEE_MASK_INVOKEIDLIST, lpVerb = "properties", lpFile = path, nShow = SW_SHOW };
            info.cbSize = Marshal.SizeOf(info);
            if (!ShellExecuteEx(ref info))
                throw new Win32Exception();
            return Result();
        }

        /// <summary>
        /// Starts a program without waiting; {Result: "true"} once it started.
        /// </summary>
        internal static List<Dictionary<string, string>> Start(string fileName, string arguments)
        {
            Util.RunApplication(fileName, arguments, false);
            return Result();
        }

        private static List<Dictionary<string, string>> Result()
        {
            return new List<Dictionary<string, string>> { new Dictionary<string, string> { { "Result", "true" } } };
        }

        private const uint SEE_MASK_INVOKEIDLIST = 0x0C;
        private const int SW_SHOW = 5;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct ShellExecuteInfo
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            public string lpVerb, lpFile, lpParameters, lpDirectory;
            public int nShow;
            public IntPtr hInstApp, lpIDList;
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon, hProcess;
        }

        /// <summary>
        /// The "properties" verb is a shell menu verb, which Process.Start cannot invoke.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ShellExecuteEx(ref ShellExecuteInfo info);
    }
}
