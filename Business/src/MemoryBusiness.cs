/*
 * Gathers memory figures into a MemoryInfo and decides whether to raise the memory-performance
 * alert. On a 32-bit OS both memory ceilings are fixed at 4 GiB instead of being queried. The
 * alert is built from event timestamps supplied by bk, and GetMainAlert suppresses it when a
 * matching stored alert is active. GetEventAlertsMemory queries the Diagnosis-PLA log for
 * yesterday's window, restricted to the process IDs that GetEventId collects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entity;
using Business.DataAccess;
using System.Management;

namespace Business
{
    public class MemoryBusiness : Business<MemoryInfo, DataAccess.Interfaces.IMemoryData>
    {
        /// <summary>
        /// GetAlerts uses this in two ways: it is added to the previous event time to get the
        /// expected next time, and it is the largest gap in seconds from that time that still
        /// counts as close.
        /// </summary>
        public const int SampleIntervalAlert = 15;                          //in seconds
        public const int MinutesWarning = 180;                              //Time to monitor - 3 hours - in minutes
        /// <summary>
        /// This is 2^32 bytes (4 GiB). On a 32-bit OS it replaces both the queried machine maximum
        /// and the summed slot capacity.
        /// </summary>
        public const long MAXIMUM_MEMORY_VALUE_32_BITS = 4294967296;    //Memory maximum value for 32 bits
        #region Properties
        /// <summary>
        /// Milliseconds since local midnight, computed again on every read. Example: at
        /// 01:00:00.000 it is "3600000".
        /// </summary>
        public static string TimeFromPresentDay { get { return (DateTime.Now.Hour * 60 * 60 * 1000 + DateTime.Now.Minute * 60 * 1000 + DateTime.Now.Second * 1000 + DateTime.Now.Millisecond ).ToString(); } }
        /// <summary>
        /// Milliseconds from yesterday 00:00 to now: one day (86400000) plus the time since
        /// midnight. At 01:00 this is "90000000", the far bound of yesterday's window.
        /// </summary>
        public static string TimeFromYesterDay00h { get { return (86400000 + DateTime.Now.Hour * 60 * 60 * 1000 + DateTime.Now.Minute * 60 * 1000 + DateTime.Now.Second * 1000 + DateTime.Now.Millisecond).ToString(); } }
        /// <summary>
        /// Milliseconds from yesterday 24:00 (today 00:00) to now, the near end of yesterday's
        /// window. At 01:30 this is "5400000".
        /// </summary>
        public static string TimeFromYesterDay24h { get { return (DateTime.Now.Hour * 60 * 60 * 1000 + DateTime.Now.Minute * 60 * 1000 + DateTime.Now.Second * 1000 + DateTime.Now.Millisecond).ToString(); } }
        #endregion
        #region Constructors
        public MemoryBusiness() { bk = new DataAccess.MemoryData(); }
        public MemoryBusiness(DataAccess.Interfaces.IMemoryData data) : base(data) { }
        #endregion
        #region Interface Methods
        public override CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.System_ShowMemoryAlert_SA;
        }

        public override MemoryInfo GetInformation()
        {
            MemoryInfo memoryInfo = new MemoryInfo();
            // The arrays are read once and shared by GetMaxSlotMemory and GetNumberOfMemorySlots,
            // so both figures come from the same list.
            List<PhysicalMemoryArrayInfo> lstPhysicalMemoryArray = bk.GetPhysicalMemoryArrays().ToList();
            if (GetCPUArchitecture() == CPUArchitectureEnum.OS_32_Bits)
            {
                memoryInfo.maxMemory = MAXIMUM_MEMORY_VALUE_32_BITS;
                memoryInfo.maxSlotMemory = MAXIMUM_MEMORY_VALUE_32_BITS;
            }
            else
            {
                memoryInfo.maxMemory = bk.GetMaxMemory();
                memoryInfo.maxSlotMemory = GetMaxSlotMemory(lstPhysicalMemoryArray);
            }
            memoryInfo.Alert = GetAlerts();
            memoryInfo.lstPhysicalMemories = bk.GetPhysicalMemoryList().ToList();
            memoryInfo.numberOfSlots = GetNumberOfMemorySlots(lstPhysicalMemoryArray);
            // This totals the modules stored on the previous line, so it must run after that line.
            memoryInfo.totalMachineMemory = GetTotalMachineMemory(memoryInfo.lstPhysicalMemories);
            return memoryInfo;
        }

        public override Entity.Alert GetMainAlert(List<Entity.Alert> alerts)
        {
            MemoryInfo mi = GetInformation();
            Entity.Alert a = null;
            // The computed alert is returned only when no stored alert with the same Id has
            // RemindMeType above -1. Stored alerts at -1 or below do not block it.
            if (mi != null && mi.Alert != null && !alerts.Any(x => x.RemindMeType > -1 && x.Id == mi.Alert.Id))
            {
                a = mi.Alert;
            }
            return a;
        }
        #endregion

        #region Guarani
        private string[] GetCmdPropertiesSplit()
        {
            string cmdProperties = InitialValuesBusiness.RunCmd3();

            char[] delimiters = { '\n', '\r' };
            // Splitting on each character separately means every CRLF line break yields an empty
            // entry; for example, "a\r\nb" gives "a", "" and "b".
            return cmdProperties.Split(delimiters);
        }

        /// <summary>
        /// Getting System Memory Priority Events and analyzing them
        /// </summary>
        /// <returns>Alert Message</returns>
        public List<Dictionary<string, string>> GetEventAlertsMemory()
        {
            List<Dictionary<string, string>> lstResult = new List<Dictionary<string, string>>();
            Dictionary<string, string> result = new Dictionary<string, string>();
            try
            {
                // Reads Diagnosis-PLA event 2031 raised within the computed window, limited to the
                // process ids of the "LORRILIA Memory" collector set. timediff counts milliseconds back
                // from now, so {2} is the older bound and {3} the newer one.
                lstResult = PerformanceMonitor.EventAlert.GetEventAlert("Microsoft-Windows-Diagnosis-Pla/Operational",
                                          string.Format(@"<QueryList>  <Query Id=""0"" Path=""{0}"">    <Select Path=""{0}"">        *[System[         TimeCreated[timediff(@SystemTime) &lt;= {2} and timediff(@SystemTime) &gt;= {3}] and EventID=2031 and Execution[{1}]]]    </Select>  </Query></QueryList>",
                                          "Microsoft-Windows-Diagnosis-Pla/Operational", GetEventId("LORRILIA Memory"), TimeFromYesterDay00h, TimeFromYesterDay24h));
                return lstResult;
            }
            catch (Exception ex)
            {
                // Failures do not throw. The caller gets a one-item list whose only dictionary
                // holds the message and stack trace under the key "ERRO".
                result.Add("ERRO", ex.Message + " - " + ex.StackTrace);
                lstResult.Add(result);
                return lstResult;
            }
        }

        /// <summary>
        /// Method to get the event id.
        /// </summary>
        /// <param name="NameAlert">Alert Name</param>
        /// <returns>Event Id</returns>
        private static string GetEventId(string NameAlert)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            string eventId = "";
            int i = 0;
            try
            {
                result.Add("Properties[0]", NameAlert);
                // Finds collector-set start events (ID 1003) for "LORRILIA Memory". The second
                // dictionary entry of each result is taken as a process ID.
                List<Dictionary<string, string>> lstResult = PerformanceMonitor.EventAlert.GetEventAlert("Microsoft-Windows-Diagnosis-Pla/Operational",
                                                  string.Format(@"<QueryList>  <Query Id=""0"" Path=""{0}"">    <Select Path=""{0}"">        *[System[         EventID=1003] and UserData/DataCollectorSetStart/Name='{1}']    </Select>  </Query></QueryList>",
                                                  "Microsoft-Windows-Diagnosis-Pla/Operational", "LORRILIA Memory", TimeFromYesterDay00h, TimeFromYesterDay24h));
                if (lstResult.Count == 0)
                {
                    // With no start events the clause is "@ProcessID=0", so the caller's
                    // Execution[...] predicate still contains a condition instead of being empty.
                    eventId = "@ProcessID=0";
                }
                foreach (Dictionary<string, string> dict in lstResult)
                {
                    // Because i starts at 0, at most 21 IDs are joined. Two results with IDs 100
                    // and 200 give "@ProcessID=100 or @ProcessID=200".
                    if (i <= 20)
                        eventId = eventId + ((eventId.Length > 0) ? " or " : "") + "@ProcessID=" + dict.ElementAt(1).Value;
                    i++;
                }
                return eventId;
            }
            catch (Exception ex)
            {
                // On failure the exception message is returned in place of the clause, and
                // GetEventAlertsMemory inserts it into its query as it stands.
                return ex.Message;
            }
        }


        /// <summary>
        /// Method to get the Alerts List
        /// </summary>
        /// <returns>Alert List</returns>
        private Entity.Alert GetAlerts()
        {
            Entity.Alert alert = null;
            // Each entry is an event time string parsed with Convert.ToDateTime, so it must follow
            // the current culture's date format.
            List<string> lstResult = bk.GetEventAlertsMemory().ToList();
            // Starting from now makes the first expected time now plus 15 s, so a first event in
            // the past gives a negative gap and is counted as close.
            DateTime lastAlertEventDate = DateTime.Now;
            TimeSpan deltaSeconds;
            int closeEventCount = 0;
            foreach (string eventDate in lstResult)
            {
                // The comparison base is the previous event time plus 15 s, when the next event
                // is expected.
                lastAlertEventDate = lastAlertEventDate.AddSeconds(MemoryBusiness.SampleIntervalAlert);
                // Example: events at 10:00:00 and 10:00:20 give a base of 10:00:15 and a 5 s gap,
                // which counts. Events at 10:00:00 and 10:01:00 give a 45 s gap, which does not.
                // Negative gaps also count.
                deltaSeconds = Convert.ToDateTime(eventDate) - lastAlertEventDate;
                if (deltaSeconds.TotalSeconds <= MemoryBusiness.SampleIntervalAlert)
                {
                    closeEventCount++;
                }
                // The base moves to the actual event time, not the expected one, so one late event
                // does not shift the later comparisons.
                lastAlertEventDate = Convert.ToDateTime(eventDate);
            }
            // The count threshold uses every event; closeEventCount only changes the description.
            if (lstResult.Count >= 5)
            {
                alert = new Entity.Alert();
                alert.Id = "MemoryPerfomance";
                alert.Title = "AlertMemoryTitle";
                alert.Description = "";
                alert.Category = "MemoryPerformance";
                alert.Type = "NonCritical";
                alert.Module = "memoryScreen";
                alert.Menu = "system";
                alert.Img = null;
                alert.ImgToken = "memoryAlert";
                alert.TargetPipe = null;
                alert.Ignored = false;
                alert.Visible = true;
                alert.Description = "AlertMemory5x";
                // Twelve or more close events append a second token, giving
                // "AlertMemory5x,AlertMemoryInterval".
                if (closeEventCount >= 12)
                {
                    alert.Description += ",AlertMemoryInterval";
                }
                return alert;
            }
            else
                return null;
        }

        /// <summary>
        /// Sums MaxCapacity over all arrays and converts it from KB to bytes; one array of 16777216
        /// KB gives 17179869184 bytes (16 GiB). An empty list gives 0.
        /// </summary>
        private long GetMaxSlotMemory(List<PhysicalMemoryArrayInfo> lstPhysicalMemory)
        {
            long totalSlotMemory = 0;
            foreach (PhysicalMemoryArrayInfo memory in lstPhysicalMemory)
            {
                totalSlotMemory += Convert.ToInt64(memory.MaxCapacity) * 1024;//MaxCapacity property is a long in KB
            }
            return totalSlotMemory;
        }

        /// <summary>
        /// Adds up the MemoryDevices count of each array; two arrays with 2 devices each give 4
        /// slots.
        /// </summary>
        private int GetNumberOfMemorySlots(List<PhysicalMemoryArrayInfo> lstPhysicalMemory)
        {
            int numberOfSlots = 0;
            foreach (PhysicalMemoryArrayInfo memory in lstPhysicalMemory)
            {
                numberOfSlots += Convert.ToInt32(memory.MemoryDevices);
            }
            return numberOfSlots;
        }

        /// <summary>
        /// Adds up module capacities, which are already in bytes, so no unit conversion is needed.
        /// An empty list gives 0.
        /// </summary>
        private long GetTotalMachineMemory(List<PhysicalMemoryInfo> lstPhysicalMemory)
        {
            long totalMachineMemory = 0;
            foreach (PhysicalMemoryInfo memory in lstPhysicalMemory)
            {
                totalMachineMemory += Convert.ToInt64(memory.Capacity);//Capacity property is a long in Bytes
            }
            return totalMachineMemory;
        }
        #endregion
    }
}
