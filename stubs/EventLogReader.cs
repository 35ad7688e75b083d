// Stands in for System.Diagnostics.Eventing.Reader (the Windows event log reader), reading each log from an XML file under $STUBS_DATA/eventlog.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace System.Diagnostics.Eventing.Reader
{
    /// <summary>
    /// The real enum also has FilePath. Here only log names exist, and EventLogQuery ignores the
    /// path type it is given.
    /// </summary>
    public enum PathType { LogName = 1 }

    public class EventLogException : Exception
    {
        public EventLogException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class EventLogQuery
    {
        internal readonly string Path, Query;
        public EventLogQuery(string path, PathType pathType, string query) { Path = path; Query = query; }
    }

    /// <summary>Each log is one file of &lt;Event&gt; elements (Windows event schema) under an &lt;Events&gt; root.</summary>
    internal static class EventLogFiles
    {
        internal const string Schema = "http://schemas.microsoft.com/win/2004/08/events/event";

        internal static string DataDir()
        {
            return StubsData.PathOf("");
        }

        internal static string FileOf(string log) { return System.IO.Path.Combine(DataDir(), "eventlog", log.Replace("/", "%4") + ".xml"); }

        internal static void Append(string log, XElement ev)
        {
            string file = FileOf(log);
            var doc = File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("Events"));
            doc.Root.Add(ev);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            doc.Save(file);
        }

        internal static DateTime ParseTime(string s)
        {
            return DateTime.Parse(Regex.Replace(s, @"(\.\d{7})\d+", "$1"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }

    public class EventLogReader : IDisposable
    {
        readonly Queue<EventRecord> events = new Queue<EventRecord>();

        /// <summary>Selects the matching events up front; the query is a bare XPath or a QueryList whose Selects are each run.</summary>
        public EventLogReader(EventLogQuery query)
        {
            string q = query.Query ?? "*";
            Tuple<string, string>[] selects;
            try
            {
                selects = q.TrimStart().StartsWith("<")
                    ? XElement.Parse(q).Descendants("Select").Select(s => Tuple.Create((string)s.Attribute("Path") ?? query.Path, s.Value)).ToArray()
                    : new[] { Tuple.Create(query.Path, q) };
            }
            catch (XmlException ex) { throw new EventLogException("The specified query is invalid.", ex); }
            foreach (var s in selects)
            {
                string file = EventLogFiles.FileOf(s.Item1);
                // The real reader throws EventLogNotFoundException, a subclass, for a missing
                // channel. This stub throws the base EventLogException, so catch blocks written
                // for the subclass do not catch it.
                if (!File.Exists(file)) throw new EventLogException("The specified channel could not be found.");
                var doc = XDocument.Load(file);
                foreach (var e in doc.Descendants().ToList())
                {
                    e.Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
                    e.Name = e.Name.LocalName;
                    // timediff(@SystemTime) is read from an attribute holding the event's age in milliseconds.
                    if (e.Name == "TimeCreated" && e.Attribute("SystemTime") != null)
                        e.SetAttributeValue("timediff", (long)(DateTime.UtcNow - EventLogFiles.ParseTime((string)e.Attribute("SystemTime"))).TotalMilliseconds);
                }
                try
                {
                    foreach (var e in doc.Root.XPathSelectElements(Regex.Replace(s.Item2, @"timediff\(\s*@SystemTime\s*\)", "@timediff")))
                        events.Enqueue(new EventRecord(e));
                }
                catch (XPathException ex) { throw new EventLogException("The specified query is invalid.", ex); }
            }
        }

        public EventRecord ReadEvent() { return events.Count > 0 ? events.Dequeue() : null; }

        public void Dispose() { events.Clear(); }
    }

    public sealed class EventProperty
    {
        internal EventProperty(object value) { Value = value; }
        public object Value { get; }
    }

    public class EventRecord
    {
        readonly XElement ev;
        internal EventRecord(XElement ev) { this.ev = ev; }

        XElement Sys(string name) { return ev.Element("System")?.Element(name); }

        public int Id { get { return (int)Sys("EventID"); } }
        public int? ProcessId { get { return (int?)Sys("Execution")?.Attribute("ProcessID"); } }
        public int? ThreadId { get { return (int?)Sys("Execution")?.Attribute("ThreadID"); } }
        public string ProviderName { get { return (string)Sys("Provider")?.Attribute("Name"); } }

        public DateTime? TimeCreated
        {
            get
            {
                var t = (string)Sys("TimeCreated")?.Attribute("SystemTime");
                return t == null ? (DateTime?)null : EventLogFiles.ParseTime(t).ToLocalTime();
            }
        }

        /// <summary>EventData/Data values, or the leaf values under UserData's element.</summary>
        public IList<EventProperty> Properties
        {
            get
            {
                var data = ev.Element("EventData")?.Elements("Data")
                    ?? ev.Element("UserData")?.Elements().FirstOrDefault()?.Descendants().Where(d => !d.HasElements)
                    ?? Enumerable.Empty<XElement>();
                // Values here are always strings. The real reader gives each property the type set
                // by the event's template, such as an integer.
                return data.Select(d => new EventProperty(d.Value)).ToList();
            }
        }

        public string FormatDescription()
        {
            // The real method formats the provider's message resource with the properties. This
            // stub returns a stored RenderingInfo message, or else joins the property values with
            // spaces.
            return (string)ev.Element("RenderingInfo")?.Element("Message")
                ?? string.Join(" ", Properties.Select(p => p.Value));
        }
    }
}
