using System;
using System.Collections.Generic;
using System.IO;
using Entity;

namespace Business
{
    using Util;

    /// <summary>
    /// Results of the diagnostics tool: the outcome of the last hardware scan and the storage
    /// devices it can test.
    /// </summary>
    public static class DiagDataBusiness
    {
        /// <summary>
        /// "neverRunDiag" when settings.xml has no HardwareCheckLastScan date, otherwise the
        /// outcome the last scan left in HardwareCheckLastScanStatus ("diagError" when it found
        /// a failure).
        /// </summary>
        public static string GetLashHardwareScanStatus()
        {
            SettingsBusiness settings = new SettingsBusiness();
            if (settings.GetSettingsValue("HardwareCheckLastScan") == "")
                return "neverRunDiag";
            return settings.GetSettingsValue("HardwareCheckLastScanStatus");
        }

        /// <summary>
        /// The disk drives (HardDriveBusiness.GetDiskDrives), those the tool can test marked
        /// Testable with their UID. The tool lists its storage devices for the given parameters
        /// ("-L -D") as records "ID:::&lt;uid&gt;" followed by "key:::value" lines, of which INDEX
        /// is the disk's WMI Index.
        /// </summary>
        public static List<Dictionary<string, string>> DiagData(string parameters)
        {
            string cliPath = Path.Combine(Util.GetLORRILIAPath(), "App\\ldiag\\"
                + (InitialValuesBusiness.Is64BitOperatingSystem ? "x64" : "x86") + "\\cli.exe");
            string output = Util.RunApplicationAndGetOutput(cliPath, "--LORRILIA -Mstorage " + parameters);

            List<DiskDiag> testable = new List<DiskDiag>();
            foreach (string record in output.Split(new string[] { "ID:::" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] lines = record.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                DiskDiag disk = new DiskDiag() { Uid = lines.Length > 0 ? lines[0].Trim() : "" };
                foreach (string line in lines)
                {
                    string[] tokens = line.Split(new string[] { ":::" }, StringSplitOptions.None);
                    if (tokens.Length == 2 && tokens[0].Trim().Equals("INDEX", StringComparison.OrdinalIgnoreCase))
                        disk.Index = tokens[1].Trim();
                }
                if (disk.Index != null)
                    testable.Add(disk);
            }

            return HardDriveBusiness.GetDiskDrives(testable);
        }
    }
}
