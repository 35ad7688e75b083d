// Stands in for the vendor's customer-feedback (usage analytics) manager. Data in $STUBS_DATA (env STUBS_DATA, default <ApplicationData>/stubs): ids from customerfeedback.xml <customerfeedback userId="…" machineId="…"/>; each logged event is appended as one <event> line to customerfeedback.log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Lenovo.TVT.CustomerFeedback.Manager
{
    /// <summary>Named only (a using alias); no member is called.</summary>
    public class ManageItem { }

    public static class CustomerFeedbackManager
    {
        /// <summary>The visitor id; empty when not recorded.</summary>
        public static string UserId { get { return ReadId("userId"); } }

        /// <summary>The machine id; empty when not recorded.</summary>
        public static string MachineId { get { return ReadId("machineId"); } }

        /// <summary>Appends the event, its time and its name/value pairs as one XML line.</summary>
        public static void LogEvent(string eventName, Dictionary<string, string> values)
        {
            var e = new XElement("event", new XAttribute("name", eventName ?? ""),
                new XAttribute("time", DateTime.UtcNow.ToString("o")),
                (values ?? new Dictionary<string, string>()).Select(kv =>
                    new XElement("value", new XAttribute("key", kv.Key), kv.Value ?? "")));
            string file = DataFile("customerfeedback.log");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.AppendAllText(file, e.ToString(SaveOptions.DisableFormatting) + Environment.NewLine);
        }

        static string ReadId(string name)
        {
            string file = DataFile("customerfeedback.xml");
            if (!File.Exists(file)) return string.Empty;
            var a = XDocument.Load(file).Root.Attribute(name);
            return a == null ? string.Empty : a.Value;
        }

        static string DataFile(string name)
        {
            return StubsData.PathOf(name);
        }
    }
}
