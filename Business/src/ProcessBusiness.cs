/*
 * Returns the command line of each running process whose Caption equals the given name, queried
 * through WMI's Win32_Process class.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Business;
using Entity;

namespace Business {
    public class ProcessBusiness {
        public List<string> GetRunningProcessInformation(string processName) {
            List<string> results = new List<string>();

            // Escapes backslashes and double quotes so the name fits inside the quoted WQL
            // literal; a"b becomes a\"b, and null becomes an empty string.
            string safeName = (processName ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT CommandLine FROM  Win32_Process WHERE Caption = \"" + safeName + "\"");

            foreach (ManagementObject queryObj in searcher.Get()) {
                // CommandLine is null for processes the caller may not inspect; those give "".
                results.Add(Util.Util.GetValue(queryObj["CommandLine"]));
            }

            return results;
        }
    }
}
