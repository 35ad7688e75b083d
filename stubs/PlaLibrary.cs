// Stands in for PlaLibrary, the COM interop of Performance Logs and Alerts (pla.dll): data collector sets kept as XML files under $STUBS_DATA/pla.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace PlaLibrary
{
    /// <summary>
    /// Only two of the library's commit modes are defined here, and Commit treats any mode other
    /// than plaValidateOnly as create-or-modify.
    /// </summary>
    public enum CommitMode { plaCreateOrModify = 3, plaValidateOnly = 4096 }
    public enum DataCollectorSetStatus { plaStopped = 0, plaRunning = 1 }
    public enum DataCollectorType { plaAlert = 3 }

    public interface IAlertDataCollector
    {
        string name { get; set; }
        bool EventLog { get; set; }
        string[] AlertThresholds { get; set; }
        string TriggerDataCollectorSet { get; set; }
        uint SampleInterval { get; set; }
    }

    public class DataCollectorCollection : List<IAlertDataCollector>
    {
        class AlertDataCollector : IAlertDataCollector
        {
            public string name { get; set; }
            public bool EventLog { get; set; }
            public string[] AlertThresholds { get; set; }
            public string TriggerDataCollectorSet { get; set; }
            public uint SampleInterval { get; set; }
        }

        public IAlertDataCollector CreateDataCollector(DataCollectorType type) { return new AlertDataCollector(); }
    }

    public interface IDataCollectorSet
    {
        DataCollectorCollection DataCollectors { get; }
        string DisplayName { get; set; }
        string Description { get; set; }
        string SubdirectoryFormatPattern { get; set; }
        string[] Keywords { get; set; }
        string Security { get; set; }
        void Commit(string name, string server, CommitMode mode);
    }

    /// <summary>A committed set is the file pla/&lt;name&gt;.xml; names without a namespace are in "service\".</summary>
    public class DataCollectorSetClass : IDataCollectorSet
    {
        const string PlaLog = "Microsoft-Windows-Diagnosis-Pla/Operational";
        XElement xml;
        string file;

        public DataCollectorCollection DataCollectors { get; } = new DataCollectorCollection();
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string SubdirectoryFormatPattern { get; set; }
        public string[] Keywords { get; set; }
        public string Security { get; set; }

        public DataCollectorSetStatus Status
        {
            get { return xml == null ? DataCollectorSetStatus.plaStopped : (DataCollectorSetStatus)(int)xml.Element("Status"); }
        }

        static string Key(string name) { return Regex.Replace(name ?? "", @"^service\\", "", RegexOptions.IgnoreCase); }

        /// <summary>
        /// Sets live as XML files under the stubs folder rather than being registered with Windows,
        /// so only this stub can see them.
        /// </summary>
        static string FileOf(string key) { return Path.Combine(EventLogFiles.DataDir(), "pla", Uri.EscapeDataString(key) + ".xml"); }

        public void Commit(string name, string server, CommitMode mode)
        {
            string key = Key(name);
            if (key == "") throw new COMException("The Data Collector Set name is not valid.");
            foreach (var t in DataCollectors.SelectMany(c => c.AlertThresholds ?? new string[0]))
                if (!Regex.IsMatch(t, @"^\\.+\\.+[<>]\d+(\.\d+)?$")) throw new COMException("The alert threshold is not valid: " + t);
            if (mode == CommitMode.plaValidateOnly) return;
            string f = FileOf(key);
            if (File.Exists(f) && (int)XElement.Load(f).Element("Status") == (int)DataCollectorSetStatus.plaRunning)
                throw new COMException("The Data Collector Set or one of its dependencies is already in use.");
            xml = new XElement("DataCollectorSet", new XElement("Name", key), new XElement("DisplayName", DisplayName),
                new XElement("Description", Description), new XElement("Status", 0),
                new XElement("SubdirectoryFormatPattern", SubdirectoryFormatPattern), new XElement("Security", Security),
                (Keywords ?? new string[0]).Select(k => new XElement("Keyword", k)),
                DataCollectors.Select(c => new XElement("AlertDataCollector", new XElement("Name", c.name),
                    new XElement("EventLog", c.EventLog), new XElement("SampleInterval", c.SampleInterval),
                    new XElement("TriggerDataCollectorSet", c.TriggerDataCollectorSet),
                    (c.AlertThresholds ?? new string[0]).Select(t => new XElement("Alert", t)))));
            file = f;
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            xml.Save(f);
        }

        public void Query(string name, string server)
        {
            string f = FileOf(Key(name));
            if (!File.Exists(f)) throw new COMException("Data Collector Set was not found.", unchecked((int)0x80300002));
            xml = XElement.Load(f);
            file = f;
        }

        /// <summary>Like the real host, a start is logged as event 1003 in the PLA operational log.</summary>
        public void start(bool synchronous)
        {
            // Unlike the library, start collects no data: it only saves the running status and
            // logs the event, and the synchronous flag is ignored.
            SetStatus(DataCollectorSetStatus.plaRunning);
            XNamespace ns = EventLogFiles.Schema;
            EventLogFiles.Append(PlaLog, new XElement(ns + "Event",
                new XElement(ns + "System",
                    new XElement(ns + "Provider", new XAttribute("Name", "Microsoft-Windows-Diagnosis-PLA")),
                    new XElement(ns + "EventID", 1003),
                    new XElement(ns + "TimeCreated", new XAttribute("SystemTime", DateTime.UtcNow.ToString("o"))),
                    new XElement(ns + "Execution", new XAttribute("ProcessID", Process.GetCurrentProcess().Id),
                        new XAttribute("ThreadID", AppDomain.GetCurrentThreadId())),
                    new XElement(ns + "Channel", PlaLog),
                    new XElement(ns + "Computer", Environment.MachineName)),
                new XElement(ns + "UserData", new XElement(ns + "DataCollectorSetStart", new XElement(ns + "Name", (string)xml.Element("Name"))))));
        }

        /// <summary>
        /// Stop likewise ignores the synchronous flag and only saves the stopped status, with no
        /// log entry written.
        /// </summary>
        public void Stop(bool synchronous) { SetStatus(DataCollectorSetStatus.plaStopped); }

        void SetStatus(DataCollectorSetStatus status)
        {
            if (xml == null) throw new COMException("Data Collector Set was not found.", unchecked((int)0x80300002));
            xml.SetElementValue("Status", (int)status);
            xml.Save(file);
        }
    }
}
