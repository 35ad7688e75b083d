using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Xml;
using System.Xml.Serialization;

namespace Business
{
    /// <summary>
    /// What the kinds of configuration history share: their folders, the saved lists, the WMI reads and the dates.
    /// </summary>
    internal static class ConfHistory
    {
        public const string ADDED = "Added", REMOVED = "Removed", CHANGED = "Changed";

        /// <summary>
        /// LORRILIA/&lt;kind&gt;/&lt;part&gt; under LocalApplicationData, beside ConfHistoryCriticalEvents' own folders.
        /// </summary>
        public static string Folder(string kind, string part)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LORRILIA/" + kind + "/" + part);
        }

        /// <summary>
        /// The list in the newest file of the folder (ConfHistoryCriticalEvents.GetNewestFile); empty when there is none.
        /// </summary>
        public static List<T> Load<T>(string folder)
        {
            Directory.CreateDirectory(folder);
            FileInfo newest = ConfHistoryCriticalEvents.GetNewestFile(new DirectoryInfo(folder));

            if (newest == null)
                return new List<T>();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(newest.FullName);

            return (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(new XmlNodeReader(doc.DocumentElement));
        }

        public static void Save<T>(string folder, string file, List<T> list)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(folder, file)))
                new XmlSerializer(typeof(List<T>)).Serialize(writer, list);
        }

        public static IEnumerable<ManagementObject> Wmi(string scope, string query)
        {
            return new ManagementObjectSearcher(scope, query).Get().Cast<ManagementObject>();
        }

        /// <summary>
        /// A CIM datetime (its offset is left out) or a registry InstallDate (yyyyMMdd); MinValue for anything else.
        /// </summary>
        public static DateTime Date(object value)
        {
            string text = value == null ? "" : value.ToString();
            DateTime date;

            if (text.Length > 14)
                text = text.Substring(0, 14);

            return DateTime.TryParseExact(text, new[] { "yyyyMMddHHmmss", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
        }
    }

    /// <summary>
    /// One kind of configuration history, kept as ConfHistoryCriticalEvents keeps the critical events: the last
    /// reading of the source in LORRILIA/&lt;kind&gt;/data, the changes found against it in LORRILIA/&lt;kind&gt;/log,
    /// newest first. Only Refresh reads the source; a day or a month only filters the log.
    /// </summary>
    internal sealed class ConfHistory<TItem, TLog> where TItem : class where TLog : class
    {
        private readonly string kind;

        public ConfHistory(string kind)
        {
            this.kind = kind;
        }

        /// <summary>
        /// The source as it is now.
        /// </summary>
        public Func<IEnumerable<TItem>> Read;

        /// <summary>
        /// What names one item from one reading to the next.
        /// </summary>
        public Func<TItem, string> Key;

        /// <summary>
        /// The value whose change is logged as CHANGED; null when only additions and removals count.
        /// </summary>
        public Func<TItem, string> Watched;

        /// <summary>
        /// The item's own date, given to its ADDED entry; MinValue when the source has none (the refresh time is given).
        /// </summary>
        public Func<TItem, DateTime> Since;

        /// <summary>
        /// The log entry for (last, current, command, date); last is null for ADDED, current for REMOVED. Null logs nothing.
        /// </summary>
        public Func<TItem, TItem, string, DateTime, TLog> Change;

        public Func<TLog, DateTime> DateOf;

        /// <summary>
        /// Description, Status, then more name/value pairs of the entry's record.
        /// </summary>
        public Func<TLog, string[]> Describe;

        public string PathSaveFileData { get { return ConfHistory.Folder(kind, "data"); } }

        public string PathSaveFileLog { get { return ConfHistory.Folder(kind, "log"); } }

        public List<TLog> Log()
        {
            return ConfHistory.Load<TLog>(PathSaveFileLog);
        }

        /// <summary>
        /// Reads the source, logs what changed since the last reading, and returns the whole history.
        /// </summary>
        public List<Dictionary<string, string>> Refresh()
        {
            DateTime now = DateTime.Now;
            List<TItem> current = Read().ToList();
            List<TItem> last = ConfHistory.Load<TItem>(PathSaveFileData);
            ILookup<string, TItem> before = last.ToLookup(Key), after = current.ToLookup(Key);

            IEnumerable<TLog> changes = current.Select(c => Compare(before[Key(c)].FirstOrDefault(), c, now))
                .Concat(last.Where(l => !after.Contains(Key(l))).Select(l => Change(l, null, ConfHistory.REMOVED, now)));
            List<TLog> log = Log().Concat(changes.Where(l => l != null)).OrderByDescending(DateOf).ToList();

            ConfHistory.Save(PathSaveFileData, "data" + kind + ".fit", current);
            ConfHistory.Save(PathSaveFileLog, "log" + kind + ".fit", log);

            return log.Select(Row).ToList();
        }

        private TLog Compare(TItem last, TItem current, DateTime now)
        {
            if (last == null)
                return Change(null, current, ConfHistory.ADDED, Since(current) == DateTime.MinValue ? now : Since(current));

            if (Watched != null && Watched(last) != Watched(current))
                return Change(last, current, ConfHistory.CHANGED, now);

            return null;
        }

        public List<Dictionary<string, string>> ByDay(string day, string month, string year)
        {
            DateTime from = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
            return Between(from, from.AddDays(1));
        }

        public List<Dictionary<string, string>> ByMonth(string month, string year)
        {
            DateTime from = new DateTime(int.Parse(year), int.Parse(month), 1);
            return Between(from, from.AddMonths(1));
        }

        /// <summary>
        /// As ConfHistoryCriticalEvents: the end bound is exclusive.
        /// </summary>
        private List<Dictionary<string, string>> Between(DateTime from, DateTime to)
        {
            return Log().Where(l => DateOf(l) >= from && DateOf(l) < to).Select(Row).ToList();
        }

        /// <summary>
        /// The record ConfHistoryCriticalEvents gives (Description, Date, Type, Status, DIV), with the kind as Type.
        /// </summary>
        private Dictionary<string, string> Row(TLog log)
        {
            string[] values = Describe(log);
            Dictionary<string, string> dic = new Dictionary<string, string>();

            dic["Description"] = values[0] ?? "";
            dic["Date"] = DateOf(log).ToString("MM/dd/yyyy");
            dic["Type"] = kind;
            dic["Status"] = values[1] ?? "";
            for (int i = 2; i + 1 < values.Length; i += 2)
                dic[values[i]] = values[i + 1] ?? "";
            dic["DIV"] = "DIV";

            return dic;
        }
    }
}
