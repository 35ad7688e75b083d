/*
 * Reads its source from the registry rather than WMI. Each refresh walks the Uninstall keys of
 * HKLM and HKCU, in both the native path and the Wow6432Node path, and yields one item per subkey
 * that has a DisplayName. Items and log entries share the SoftwareChangeLOG type, so the saved
 * data file is itself a list of log entries. Programs are matched by their subkey name rather than
 * by DisplayName, so renaming a program's display name logs nothing.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace Business
{
    using Util;

    /// <summary>
    /// History of the installed programs (the Uninstall keys of HKLM, its 32-bit view and HKCU): programs added or
    /// removed, and changes of their version. The last reading is kept as SoftwareChangeLOG entries holding the
    /// version in NewValue and the InstallDate in Date.
    /// </summary>
    public static class ConfHistorySoftwareChangeBusiness
    {
        /// <summary>
        /// The 32-bit view is reached by inserting Wow6432Node after SOFTWARE, giving
        /// SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall.
        /// </summary>
        private const string UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// NewValue carries the DisplayVersion, so a version change between readings logs CHANGED
        /// with the previous version as OldValue and the current one as NewValue. An InstallDate
        /// missing or not in yyyyMMdd form becomes MinValue, and the ADDED entry then takes the
        /// refresh time.
        /// </summary>
        internal static readonly ConfHistory<SoftwareChangeLOG, SoftwareChangeLOG> History = new ConfHistory<SoftwareChangeLOG, SoftwareChangeLOG>("SoftwareChange")
        {
            Read = Installed,
            Key = s => s.IdentifyingNumber,
            Watched = s => s.NewValue,
            Since = s => s.Date,
            Change = (last, current, command, date) => new SoftwareChangeLOG
            {
                Name = (current ?? last).Name,
                IdentifyingNumber = (current ?? last).IdentifyingNumber,
                Command = command,
                Date = date,
                NamePropertieChanged = command == ConfHistory.CHANGED ? "DisplayVersion" : null,
                OldValue = last == null ? null : last.NewValue,
                NewValue = current == null ? null : current.NewValue
            },
            DateOf = l => l.Date,
            Describe = l => new[] { l.Name, l.Command, "OldValue", l.OldValue, "NewValue", l.NewValue }
        };

        /// <summary>
        /// This is a lazy iterator. Keys are opened only while Refresh enumerates it, and each
        /// using disposes its key as the loop moves on. A root or path that is absent yields an
        /// empty name list, and a subkey that cannot be opened or has no DisplayName is skipped.
        /// </summary>
        private static IEnumerable<SoftwareChangeLOG> Installed()
        {
            foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
                foreach (string path in new[] { UNINSTALL, UNINSTALL.Replace("SOFTWARE", @"SOFTWARE\Wow6432Node") })
                    using (RegistryKey uninstall = root.OpenSubKey(path))
                        foreach (string name in uninstall == null ? new string[0] : uninstall.GetSubKeyNames())
                            using (RegistryKey program = uninstall.OpenSubKey(name))
                                if (program != null && program.GetValue("DisplayName") != null)
                                    yield return new SoftwareChangeLOG
                                    {
                                        Name = Util.GetValue(program.GetValue("DisplayName")),
                                        IdentifyingNumber = name,
                                        NewValue = Util.GetValue(program.GetValue("DisplayVersion")),
                                        Date = ConfHistory.Date(program.GetValue("InstallDate"))
                                    };
        }

        /// <summary>
        /// Refreshes the history and returns all of it, as ConfHistoryCriticalEvents.GetCriticalEventsData().
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramSoftwareChangeData()
        {
            return History.Refresh();
        }

        public static List<Dictionary<string, string>> GetProgramSoftwareChangeDataByDay(string day, string month, string year)
        {
            return History.ByDay(day, month, year);
        }

        public static List<Dictionary<string, string>> GetProgramSoftwareChangeDataByMonth(string month, string year)
        {
            return History.ByMonth(month, year);
        }
    }
}
