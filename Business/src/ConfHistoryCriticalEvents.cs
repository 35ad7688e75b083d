/*
 * Reads error entries from the Windows Application event log through WMI and keeps a history of
 * them on disk. A full refresh is selected by passing DateTime.MinValue for both bounds. It loads
 * the current entries and the newest saved snapshot, compares them by Description, writes a new
 * snapshot when they differ, and appends newly seen entries to the saved history log. Any other
 * range ignores the event-log results and only filters the saved history to that half-open range.
 * Either way the history comes back as string dictionaries, and the paged overload slices it into
 * pages of 50.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Management;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;
using System.Linq;

namespace Business
{
    using Util;

    public class ConfHistoryCriticalEvents
    {
        private const int PAGING_LENGH = 50;

        /// <summary>
        /// Both folders sit under the user's local application data. GetListStartLast and
        /// GetListStartLastLOG create them when they first read, and the save methods write into
        /// them without checking, so a read must come first.
        /// </summary>
        public static string PathSaveFileData
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"LORRILIA/CriticalEvents/data");
            }
        }

        public static string PathSaveFileLog
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"LORRILIA/CriticalEvents/log");
            }
        }

        /// <summary>
        /// The three strings are parsed as integers to build the range from midnight of that day to
        /// midnight of the next. Non-numeric text or an impossible date throws before any query
        /// runs.
        /// </summary>
        public static List<Dictionary<string, string>> GetCriticalEventsDataByDay(string day, string month, string year, int paging)
        {
            DateTime dtI = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
            DateTime dtF = dtI.AddDays(1);

            return GetCriticalEventsData(dtI, dtF, paging);
        }

        /// <summary>
        /// AddMonths handles the year roll-over: month 12 gives dtF on January 1 of the following
        /// year.
        /// </summary>
        public static List<Dictionary<string, string>> GetCriticalEventsDataByMonth(string month, string year)
        {
            DateTime dtI = new DateTime(int.Parse(year), int.Parse(month), 1);
            DateTime dtF = dtI.AddMonths(1);

            return GetCriticalEventsData(dtI, dtF);
        }

        public static List<Dictionary<string, string>> GetCriticalEventsData()
        {
            // The MinValue pair is the only value that selects a refresh. The whole history is
            // then returned unfiltered.
            return GetCriticalEventsData(DateTime.MinValue, DateTime.MinValue);
        }

        public static List<Dictionary<string, string>> GetCriticalEventsData(DateTime dataParamI, DateTime dataParamF)
        {
            string Query = "SELECT * FROM Win32_NTLogEvent Where Logfile = 'Application' and (SourceName='Application Error' or SourceName='Windows Error Reporting') ";

            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", Query);

            // A real date range never has both bounds at MinValue, so ranged calls add nothing to
            // the history.
            bool forcedData = (dataParamI == DateTime.MinValue && dataParamF == DateTime.MinValue);

            return CompareListCriticalEvents(searcher.Get(), dataParamI, dataParamF, forcedData);
        }

        public static List<Dictionary<string, string>> GetCriticalEventsData(DateTime dataParamI, DateTime dataParamF, int paging)
        {
            List<Dictionary<string, string>> ConfHistoryCriticalGeneralInfolist = GetCriticalEventsData(dataParamI, dataParamF);

            // Page n holds entries n * 50 to n * 50 + 49: with 120 entries, page 2 holds the last
            // 20 and page 3 is empty.
            return ConfHistoryCriticalGeneralInfolist.Skip(paging * PAGING_LENGH).Take(PAGING_LENGH).ToList();
        }

        private static List<Dictionary<string, string>> CompareListCriticalEvents(ManagementObjectCollection managementObjectCollection, DateTime dataParamI, DateTime dataParamF, bool forcedData)
        {
            List<CriticalEvents> lstCurrentCriticalEvents = new List<CriticalEvents>();
            List<CriticalEvents> lstLastCriticalEvents = new List<CriticalEvents>();

            // When forcedData is false both lists stay empty, so lstDifferences is empty, no snapshot is
            // written, and the history grows by nothing.
            if (forcedData)
            {
                // Sorting only orders the saved snapshot. The matching below goes by Description
                // text alone, so a repeated message that is already in the snapshot counts as
                // seen, whatever its date.
                lstCurrentCriticalEvents = GetListStartCurrent(managementObjectCollection).OrderBy(o => o.Description).ToList();
                lstLastCriticalEvents = GetListStartLast().OrderBy(o => o.Description).ToList();
            }

            List<CriticalEvents> lstDifferences = new List<CriticalEvents>();

            // This is the symmetric difference by Description. With current {A, B} and last {B,
            // C}, lstDifferences is {A, C}.
            lstDifferences = lstCurrentCriticalEvents.Where(x => !lstLastCriticalEvents.Any(x1 => x1.Description == x.Description)).Union(lstLastCriticalEvents.Where(x => !lstCurrentCriticalEvents.Any(x1 => x1.Description == x.Description))).ToList();

            if (forcedData)
            {
                // Runs after GetListStartLast has created the data folder, which SaveNewList
                // writes into.
                SaveNewList(lstCurrentCriticalEvents, lstLastCriticalEvents, lstDifferences);
            }

            // Only the new events are appended to the saved history; events that are only in the
            // old snapshot have left the event log and were logged when they first appeared.
            List<CriticalEventsLOG> listlog = GetProgramCriticalEvents(lstCurrentCriticalEvents, lstLastCriticalEvents, lstDifferences.Except(lstLastCriticalEvents).ToList());

            // The history file is rewritten whenever it holds any entry, even when nothing new was
            // appended, and ranged calls reach this too.
            SaveListLog(listlog);

            if (!forcedData)
                listlog = listlog.Where(o => o.DateEvent >= dataParamI && o.DateEvent < dataParamF).ToList();

            return ProcessLOG(listlog);
        }

        private static List<CriticalEventsLOG> GetProgramCriticalEvents(List<CriticalEvents> lstCurrentCriticalEvents, List<CriticalEvents> lstLastCriticalEvents, List<CriticalEvents> DifferencesList)
        {
            // Loading here also creates the log folder that SaveListLog later writes into.
            List<CriticalEventsLOG> listlog = GetListStartLastLOG();

            if (DifferencesList != null && DifferencesList.Count > 0)
            {
                foreach (CriticalEvents crit in DifferencesList)
                {
                    CriticalEventsLOG log = new CriticalEventsLOG();
                    log.DateEvent = crit.DateEvent;
                    log.Description = crit.Description;
                    listlog.Add(log);
                }
            }

            // Newest first, so page 0 holds the most recent events.
            return listlog.OrderByDescending(l => l.DateEvent).ToList();
        }

        private static void SaveNewList(List<CriticalEvents> lstCurrentCriticalEvents, List<CriticalEvents> lstLastCriticalEvents, List<CriticalEvents> listDiff)
        {
            // The saved snapshot is the full current list, not the differences. With no
            // differences the existing file already matches by Description and is left untouched.
            if (listDiff.Count > 0)
            {
                XmlSerializer serializer = new XmlSerializer(lstCurrentCriticalEvents.GetType());
                StringBuilder sb = new StringBuilder();
                StringWriter writer = new StringWriter(sb);
                serializer.Serialize(writer, lstCurrentCriticalEvents);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sb.ToString());
                doc.Save(Path.Combine(PathSaveFileData, "dataCriticalEvents.fit"));
            }
        }

        private static List<CriticalEvents> GetListStartLast()
        {
            List<CriticalEvents> listlast = new List<CriticalEvents>();

            if (!Directory.Exists(PathSaveFileData))
                Directory.CreateDirectory(PathSaveFileData);

            DirectoryInfo hdDirectoryInWhichToSearch = new DirectoryInfo(PathSaveFileData);

            // The newest file in the folder or its subfolders is read, whatever its name, so it
            // need not be dataCriticalEvents.fit.
            FileInfo dirNewest = GetNewestFile(hdDirectoryInWhichToSearch);

            if (dirNewest != null)
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by the file are not
                // fetched.
                doc.XmlResolver = null;
                doc.Load(dirNewest.FullName);

                XmlNodeReader nodeReader = new XmlNodeReader(doc.DocumentElement);
                XmlSerializer ser = new XmlSerializer(listlast.GetType());
                object result = ser.Deserialize(nodeReader);

                // An XML that does not deserialize to this list type throws out of the refresh.
                return (List<CriticalEvents>)result;
            }
            else
                return listlast;
        }

        private static List<CriticalEventsLOG> GetListStartLastLOG()
        {
            List<CriticalEventsLOG> listlog = new List<CriticalEventsLOG>();

            if (!Directory.Exists(PathSaveFileLog))
                Directory.CreateDirectory(PathSaveFileLog);

            DirectoryInfo hdDirectoryInWhichToSearch = new DirectoryInfo(PathSaveFileLog);

            FileInfo dirNewest = GetNewestFile(hdDirectoryInWhichToSearch);

            if (dirNewest != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                // Same loading rule as GetListStartLast: the newest file in the log folder, with
                // no external references resolved.
                doc.Load(dirNewest.FullName);

                XmlNodeReader nodeReader = new XmlNodeReader(doc.DocumentElement);
                XmlSerializer ser = new XmlSerializer(listlog.GetType());
                object result = ser.Deserialize(nodeReader);

                return (List<CriticalEventsLOG>)result;
            }
            else
                return listlog;
        }

        private static void SaveListLog(List<CriticalEventsLOG> listlog)
        {
            // An empty history writes nothing, so an older log file stays in place.
            if (listlog.Count > 0)
            {
                XmlSerializer serializer = new XmlSerializer(listlog.GetType());
                StringBuilder sb = new StringBuilder();
                StringWriter writer = new StringWriter(sb);
                serializer.Serialize(writer, listlog);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sb.ToString());
                doc.Save(Path.Combine(PathSaveFileLog, "logCriticalEvents.fit"));
            }
        }

        private static List<Dictionary<string, string>> ProcessLOG(List<CriticalEventsLOG> listlog)
        {
            List<Dictionary<string, string>> ConfHistoryCriticalGeneralInfolist = new List<Dictionary<string, string>>();
            // Each entry gets a fresh dictionary, so the list never holds the same instance twice.
            Dictionary<string, string> dic = new Dictionary<string, string>();

            foreach (CriticalEventsLOG log in listlog)
            {
                try
                {
                    dic = new Dictionary<string, string>();
                    dic["Description"] = log.Description;
                    // The slashes in this format are the current culture's date separator, so the
                    // text can differ from one locale to another.
                    dic["Date"] = log.DateEvent.ToString("MM/dd/yyyy");
                    dic["Type"] = "EventCritical";
                    dic["Status"] = "nonCritical";
                    dic.Add("DIV", "DIV");

                    ConfHistoryCriticalGeneralInfolist.Add(dic);
                }
                catch { }
            }

            return ConfHistoryCriticalGeneralInfolist;
        }

        public static FileInfo GetNewestFile(DirectoryInfo directory)
        {
            // Subfolders are searched only when this folder itself holds at least one file. A
            // folder with only subfolders returns null.
            FileInfo[] listFiles = directory.GetFiles();

            // A null from an empty subfolder sorts as MinValue and so lands last. Since at least
            // one real file exists here, FirstOrDefault never picks a null.
            if (listFiles.Length > 0)
                return listFiles.Union(directory.GetDirectories().Select(d => GetNewestFile(d))).OrderByDescending(f => (f == null ? DateTime.MinValue : f.LastWriteTime)).FirstOrDefault();
            
            return null;
        }

        private static List<CriticalEvents> GetListStartCurrent(ManagementObjectCollection managementObjectCollection)
        {
            List<CriticalEvents> listCurrent = new List<CriticalEvents>();

            // en-US fixes how the WMI timestamp is parsed, independent of the machine's culture.
            CultureInfo culture = new CultureInfo("en-US");

            foreach (ManagementObject current in managementObjectCollection)
            {
                try
                {
                    // In this pattern "-000" is literal text, so a timestamp with any other offset
                    // suffix throws and the entry is dropped by the empty catch. The parsed value
                    // is then turned into a string in the current culture.
                    string timeGenerated = DateTime.ParseExact(Util.GetValue(current["TimeGenerated"]),
                                                                                    "yyyyMMddHHmmss.ffffff-000",
                                                                                    culture
                                                                                    ).ToString();

                    // CRLF pairs in the message become {BR}, so stored descriptions hold no line
                    // breaks. The comparison against the snapshot uses this replaced text.
                    CriticalEvents cri = new CriticalEvents()
                    {
                        Description = Util.GetValue(current["Message"]).Replace("\r\n", "{BR}")
                    };

                    DateTime timeG;
                    // The string from above is parsed back in the current culture. If that fails,
                    // DateEvent keeps its default value and the entry is still added.
                    // Convert.ToDateTime on a DateTime returns it unchanged.
                    if (DateTime.TryParse(timeGenerated, out timeG))
                        cri.DateEvent = Convert.ToDateTime(timeG,
                                                                culture);

                    listCurrent.Add(cri);
                }
                catch
                {
                }
            }

            return listCurrent;
        }
    }
}
