/*
 * Gathers memory data as lists of string dictionaries, each ending in a "DIV" entry or carrying an
 * "ERRO" entry with the exception message and stack trace. GetMaxMemory parses colon-separated
 * lines of command output. GetEventAlertsMemory queries an event log for events from a set of
 * processes within yesterday, using GetEventId to build the process filter and the Time properties
 * to set the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entity;
using Business.DataAccess;
using PerformanceMonitor;
using Business;

namespace Business
{
    /// <summary>
    /// Marked obsolete, so code using the class gets an obsolete warning.
    /// </summary>
    [Obsolete]
    public static class MemoryPerformanceBusiness
    {
        public const int SampleIntervalAlert = 15;
        public const int MinutesWarning = 180;
        /// <summary>
        /// These values are computed again on every read, so they move forward with the clock.
        /// Example: at 01:00:00.000 this is 3600000 ms.
        /// </summary>
        public static string TimeFromPresentDay { get { return (DateTime.Now.Hour * 60 * 60 * 1000 + DateTime.Now.Minute * 60 * 1000 + DateTime.Now.Second * 1000 + DateTime.Now.Millisecond).ToString(); } }
        /// <summary>
        /// Milliseconds back to midnight yesterday: a full day of 86400000 plus the time since
        /// today's midnight, so at 01:00:30 this is 90030000.
        /// </summary>
        public static string TimeFromYesterDay00h { get { return (24 * 60 * 60 * 1000 + DateTime.Now.Hour * 60 * 60 * 1000 + DateTime.Now.Minute * 60 * 1000 + DateTime.Now.Second * 1000 + DateTime.Now.Millisecond).ToString(); } }
        /// <summary>
        /// Milliseconds back to midnight today, the near end of yesterday. At 01:00:30 this is
        /// 3630000.
        /// </summary>
        public static string TimeFromYesterDay24h { get { return (DateTime.Now.Hour * 60 * 60 * 1000 + DateTime.Now.Minute * 60 * 1000 + DateTime.Now.Second * 1000 + DateTime.Now.Millisecond).ToString(); } }

        [Obsolete("Still being used by system info. After refactoring of system info this whole class can be deleted.")]
        public static List<Dictionary<string, string>> GetMaxMemory()
        {
            List<Dictionary<string, string>> results = new List<Dictionary<string, string>>();

            Dictionary<string, string> innerResult = new Dictionary<string, string>();

            try
            {
                string cmdProperties = InitialValuesBusiness.RunCmd3();

                // Splitting on both characters leaves empty strings between \r and \n, and the
                // length check below skips them.
                char[] splitter = { '\n', '\r' };
                char[] separatePromp = { ':' };
                string[] promptData = cmdProperties.Split(splitter);
                for (int i = 0; i < promptData.Length; i++)
                {
                    // The limit of 2 splits only at the first colon, so a value that contains
                    // colons stays in values[1]. The key is matched exactly, so surrounding spaces
                    // would stop it from matching.
                    string[] values = promptData[i].Split(separatePromp, 2);
                    if (values[0].Replace("\r", "").Length > 0)
                    {
                        switch (values[0])
                        {
                            case "MaxMemoryCapacity":
                                long converted = Convert.ToInt64((values[1].Replace("\r", "").
                                                    Replace(":", "")));
                                // Example: "MaxMemoryCapacity:16384" gives 16384 * 1024 =
                                // 16777216. A repeated key overwrites the earlier value.
                                innerResult["MaxCapacity"] = "" + (converted * 1024); //Value in MB. Convert to KB
                                break;
                        }
                    }
                }

                innerResult.Add("DIV", "DIV");
                results.Add(innerResult);

                return results;
            }
            catch (Exception e)
            {
                innerResult.Add("ERRO", e.Message + " - " + e.StackTrace);
                results.Add(innerResult);
                return results;
            }


        }

        /// <summary>
        /// Read the event logs windows
        /// </summary>
        /// <returns>List of Events</returns>
        [Obsolete]
        public static List<Dictionary<string, string>> GetEventAlertsMemory()
        {
            List<Dictionary<string, string>> lstResults = new List<Dictionary<string, string>>();
            Dictionary<string, string> innerResult = new Dictionary<string, string>();
            
            try
            {
                // The window keeps events whose age in milliseconds lies between the two Time
                // values. At 01:00 that is ages from 3600000 to 90000000, which is midnight
                // yesterday to midnight today. Execution[{1}] receives the ProcessID condition
                // from GetEventId.
                lstResults = EventAlert.GetEventAlert("Microsoft-Windows-Diagnosis-Pla/Operational",
                    string.Format("<QueryList>" +
                    "  <Query Id=\"0\" Path=\"{0}\">" +
                    "    <Select Path=\"{0}\">" +
                        "        *[System[ " + 
                        "         TimeCreated[timediff(@SystemTime) &lt;= {2} and timediff(@SystemTime) &gt;= {3}] and EventID=2031 and Execution[{1}]]]" 
                    + "    </Select>" +
                    "  </Query>"
                    + "</QueryList>",
                    "Microsoft-Windows-Diagnosis-Pla/Operational",
                    GetEventId("LORRILIA Memory"),
                    TimeFromYesterDay00h,
                    TimeFromYesterDay24h));
                return lstResults;
            }
            catch (Exception e)
            {
                innerResult.Add("ERRO", e.Message + " - " + e.StackTrace);
                lstResults.Add(innerResult);
                return lstResults;
            }
        }


        /// <summary>
        /// Get event ID from specific system name
        /// </summary>
        /// <param name="NameAlert">System name</param>
        /// <returns>String with all event ids</returns>
        [Obsolete]
        private static string GetEventId(string NameAlert)
        {
            // Takes the second entry of each result dictionary as a process ID. Example: results
            // with 100 and 200 give "@ProcessID=100 or @ProcessID=200", and no results give
            // "@ProcessID=0". On failure the exception message is returned in place of the
            // condition.
            Dictionary<string, string> dictionaryCriteria = new Dictionary<string, string>();
            string query = "";
            int processIdCount = 0;
            try
            {
                dictionaryCriteria.Add("Properties[0]", NameAlert);

                List<Dictionary<string, string>> lstDataCollectorSet = EventAlert.GetEventAlert("Microsoft-Windows-Diagnosis-Pla/Operational",
                    string.Format("<QueryList>" +
                    "  <Query Id=\"0\" Path=\"{0}\">" +
                    "    <Select Path=\"{0}\">" +
                        "        *[System[ " +
                        "         EventID=1003] " +
                        "and UserData/DataCollectorSetStart/Name='{1}']" +
                    "    </Select>" +
                    "  </Query>"
                    + "</QueryList>",
                    "Microsoft-Windows-Diagnosis-Pla/Operational",
                    "LORRILIA Memory",
                    TimeFromYesterDay00h,
                    TimeFromYesterDay24h));

                if (lstDataCollectorSet.Count == 0) {
                    query = "@ProcessID=0";
                }

                foreach (Dictionary<string, string> dicDates in lstDataCollectorSet)
                {
                    // The check runs before each addition, so at most 21 IDs are added (counts 0
                    // through 20).
                    if (processIdCount > 20) break;
                    else {
                        query += (query.Length > 0 ? " or " : "") +
                            "@ProcessID=" +
                            dicDates.ElementAt(1).Value;
                        processIdCount++;
                    }
                }
                return query;
            }
            catch (Exception erroMessage)
            {
                return erroMessage.Message;
            }
        }
    }
}
