/*
 * Collects memory details from three sources: the text returned by InitialValuesBusiness.RunCmd3,
 * WMI queries on Win32_PhysicalMemoryArray and Win32_PhysicalMemory, and the
 * Microsoft-Windows-Diagnosis-Pla/Operational event log. GetEventAlertsMemory first calls
 * GetEventId to gather process ids from event 1003 for a named data collector set. It then uses
 * those ids to select the event 2031 entries raised during yesterday. The WMI and event methods
 * are iterators, so their searches run only when the caller enumerates the results, and they run
 * again on each new enumeration.
 */
using Business.DataAccess.Interfaces;
using Entity;
using PerformanceMonitor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;


namespace Business.DataAccess
{
    using Util;

    public class MemoryData : Data, IMemoryData
    {
        /// <summary>
        /// Both window bounds are computed again on every read, so each query covers yesterday.
        /// This one is the milliseconds since yesterday's midnight: at 09:30:00.000 it is
        /// 86400000 + 34200000 = 120600000.
        /// </summary>
        public static string TimeFromYesterDay00h { get { return (86400000 + (DateTime.Now.Hour * 60 * 60 * 1000) + (DateTime.Now.Minute * 60 * 1000) + (DateTime.Now.Second * 1000) + DateTime.Now.Millisecond).ToString(); } }
        /// <summary>
        /// Milliseconds since today's midnight, which is the nearer end of the window; at
        /// 09:30:00.000 it is 34200000. Together with TimeFromYesterDay00h, it keeps events created
        /// from yesterday 00:00 up to today 00:00.
        /// </summary>
        public static string TimeFromYesterDay24h { get { return ((DateTime.Now.Hour * 60 * 60 * 1000) + (DateTime.Now.Minute * 60 * 1000) + (DateTime.Now.Second * 1000) + DateTime.Now.Millisecond).ToString(); } }

        /// <summary>
        /// Returns the MaxMemoryCapacity value times 1024, or 0 when no line has that key. Each
        /// line is split at its first colon only, and the key is compared exactly, without
        /// trimming. For the line "MaxMemoryCapacity:16777216" the result is 16777216 * 1024 =
        /// 17179869184. A non-numeric value makes Convert.ToInt64 throw.
        /// </summary>
        public long GetMaxMemory()
        {
            string[] cmdLines = GetCmdPropertiesSplit();
            char[] charSeparators = new char[] { ':' };

            foreach (string s in cmdLines)
            {
                string[] lineArray = s.Split(charSeparators, 2);
                // Splitting on both '\n' and '\r' leaves an empty entry between the two characters
                // of each line break, and this check skips those entries.
                if (lineArray[0].Replace("\r", "").Length > 0)
                    if (lineArray[0] == "MaxMemoryCapacity")
                        return (Convert.ToInt64(lineArray[1].Replace("\r", "").Replace(":", "")) * 1024L);
            }
            return 0;
        }

        public IEnumerable<PhysicalMemoryArrayInfo> GetPhysicalMemoryArrays()
        {
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT MaxCapacity, MemoryDevices FROM Win32_PhysicalMemoryArray");
            return PopulatePhysicalMemoryArrayListFromWMIQuery(searcher);
        }

        public IEnumerable<PhysicalMemoryInfo> GetPhysicalMemoryList()
        {
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT BankLabel, Capacity, Manufacturer, MemoryType, Speed FROM Win32_PhysicalMemory");
            return PopulatePhysicalMemoryListFromWMIQuery(searcher);
        }

        public IEnumerable<string> GetEventAlertsMemory()
        {
            string id = GetEventId();

            string q = string.Format("<QueryList>" +
                                     "  <Query Id=\"0\" Path=\"{0}\">" +
                                     "    <Select Path=\"{0}\">" +
                                     "        *[System[" +
                                     "         TimeCreated[timediff(@SystemTime) &lt;= {2} and timediff(@SystemTime) &gt;= {3}] and EventID=2031 and Execution[{1}]]]" +
                                     "    </Select>" +
                                     "  </Query>" +
                                     "</QueryList>", "Microsoft-Windows-Diagnosis-Pla/Operational", id, TimeFromYesterDay00h, TimeFromYesterDay24h);

            var listEvents = EventAlert.GetEventAlert("Microsoft-Windows-Diagnosis-Pla/Operational", q);

            // Each event is read as a dictionary, and only the value of its fourth entry, taken by
            // position, is yielded.
            foreach (Dictionary<string, string> iEvent in listEvents)
                yield return iEvent.ElementAt(3).Value;
        }

        #region Private Methods

        private IEnumerable<PhysicalMemoryInfo> PopulatePhysicalMemoryListFromWMIQuery(ManagementObjectSearcher searcher)
        {
            foreach (ManagementObject obj in searcher.Get())
            {
                // Capacity is converted to long, while the other properties stay as the strings
                // that Util.GetValue returns.
                yield return new PhysicalMemoryInfo
                {
                    BankLabel = Util.GetValue(obj["BankLabel"]),
                    Capacity = Convert.ToInt64(Util.GetValue(obj["Capacity"])),
                    Manufacturer = Util.GetValue(obj["Manufacturer"]),
                    MemoryType = Util.GetValue(obj["MemoryType"]),
                    Speed = Util.GetValue(obj["Speed"])
                };
            }
        }

        private string[] GetCmdPropertiesSplit()
        {
            string data = InitialValuesBusiness.RunCmd3();
            char[] separators = new char[] { '\n', '\r' };
            return data.Split(separators);
        }

        private IEnumerable<PhysicalMemoryArrayInfo> PopulatePhysicalMemoryArrayListFromWMIQuery(ManagementObjectSearcher searcher)
        {
            foreach (ManagementObject obj in searcher.Get())
            {
                yield return new PhysicalMemoryArrayInfo
                {
                    MaxCapacity = Util.GetValue(obj["MaxCapacity"]),
                    MemoryDevices = Util.GetValue(obj["MemoryDevices"])
                };
            }
        }
            
        private string GetEventId()
        {
            string q = string.Format("<QueryList>" +
                                     "  <Query Id=\"0\" Path=\"{0}\">" +
                                     "    <Select Path=\"{0}\">" +
                                     "        *[System[" +
                                     "         EventID=1003] and UserData/DataCollectorSetStart/Name='{1}']" +
                                     "    </Select>" +
                                     "  </Query>" +
                                     "</QueryList>", "Microsoft-Windows-Diagnosis-Pla/Operational", "LORRILIA Memory");
            var listEvents = EventAlert.GetEventAlert("Microsoft-Windows-Diagnosis-Pla/Operational", q);
            
            // With no matching events it returns "@ProcessID=0", so Execution[...] in the caller's
            // query is never empty.
            if (listEvents.Count == 0)
                return "@ProcessID=0";
           
            string id = "";
            int i = 0;
            foreach (Dictionary<string, string> iEvent in listEvents)
            {
                // The check runs before an id is added, so at most 21 ids, for i from 0 to 20,
                // enter the clause.
                if (i > 20)
                    break;
                id += (id.Length > 0 ? " or " : "") + "@ProcessID=" + iEvent.ElementAt(1).Value; /* PROCESSID */
                i++;
            }
            return id;
        }
        #endregion
    }
}
