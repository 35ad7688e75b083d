/*
 * Checks the event log reader and writer against files built for each test. Setup writes one XML
 * event file under a fresh temporary folder and points STUBS_DATA at it. The read test queries
 * that file through EventAlert. The write test sends Mono's event log store into the same folder,
 * so TearDown's delete removes whatever either test wrote.
 */
using System;
using System.IO;
using NUnit.Framework;
using EventViewer;
using PerformanceMonitor;

namespace BusinessTests
{
    [TestFixture]
    public class EventViewerTests
    {
        /// <summary>
        /// The log name as queries pass it; Setup's file name is this string with '/' written as
        /// %4.
        /// </summary>
        private const string PlaLog = "Microsoft-Windows-Diagnosis-Pla/Operational";

        private string folder;

        /// <summary>
        /// Writes the PLA operational log into a fresh STUBS_DATA: two set starts (1003) and three
        /// alert events (2031), of which only the first is recent and raised by process 111.
        /// </summary>
        [SetUp]
        public void Setup()
        {
            // A new Guid on each run keeps every test's folder apart, so events left by one test
            // never reach another.
            folder = Path.Combine(Path.GetTempPath(), "stubs-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("STUBS_DATA", folder);
            Directory.CreateDirectory(Path.Combine(folder, "eventlog"));
            File.WriteAllText(Path.Combine(folder, "eventlog", "Microsoft-Windows-Diagnosis-Pla%4Operational.xml"), "<Events>" +
                Event(1003, 111, -60, "<UserData><DataCollectorSetStart><Name>LORRILIA Memory</Name></DataCollectorSetStart></UserData>") +
                Event(1003, 222, -50, "<UserData><DataCollectorSetStart><Name>Other</Name></DataCollectorSetStart></UserData>") +
                Event(2031, 111, -1, "<EventData><Data>\\Memory\\% Committed Bytes In Use</Data><Data>95</Data><Data>90</Data></EventData>") +
                Event(2031, 111, -2880, "<EventData><Data>old</Data></EventData>") +
                Event(2031, 333, 0, "<EventData><Data>other process</Data></EventData>") + "</Events>");
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Builds one event in the Windows event XML schema; minutes offsets TimeCreated from now,
        /// so -2880 puts that event two days back while -1 keeps it a minute old, and the
        /// round-trip "o" format keeps the UTC time exact.
        /// </summary>
        private static string Event(int id, int processId, int minutes, string data)
        {
            return "<Event xmlns='http://schemas.microsoft.com/win/2004/08/events/event'><System>" +
                "<Provider Name='Microsoft-Windows-Diagnosis-PLA'/><EventID>" + id + "</EventID>" +
                "<TimeCreated SystemTime='" + DateTime.UtcNow.AddMinutes(minutes).ToString("o") + "'/>" +
                "<Execution ProcessID='" + processId + "' ThreadID='7'/></System>" + data + "</Event>";
        }

        [Test]
        public void GetEvent_ReadsOnlyMatchingEvents()
        {
            // Only the one-minute-old 2031 event from process 111 passes both the process filter
            // and the time value, so exactly one dictionary comes back; Properties[2] is the third
            // Data element, 90.
            var alerts = EventAlert.GetEventAlert(PlaLog, string.Format(EventAlert.AlertsOccurredEventSpec2, PlaLog, "@ProcessID=111", 3600000));
            Assert.AreEqual(1, alerts.Count);
            Assert.AreEqual("2031", alerts[0]["Event ID"]);
            Assert.AreEqual("111", alerts[0]["Process ID"]);
            Assert.AreEqual("90", alerts[0]["Properties[2]"]);
            Assert.AreEqual("Microsoft-Windows-Diagnosis-PLA", alerts[0]["Publisher"]);

            // An unknown log yields an entry holding an ERRO key instead of an exception.
            Assert.IsTrue(EventAlert.GetEventAlert("Missing/Log", EventAlert.AllAlertEvents)[0].ContainsKey("ERRO"));
        }

        [Test]
        public void AddEvent_WritesEventOrReturnsMessage()
        {
            string logs = Path.Combine(folder, "mono-eventlog");
            // Mono's EventLog reads MONO_EVENTLOG_TYPE; the local: prefix makes it keep entries as
            // files under the given folder, which the next assert then finds.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + logs);
            Assert.AreEqual("", EventQuery.AddEvent("LORRILIATests", "Application", "AlertName=X\nDIV\n"));
            Assert.IsNotEmpty(Directory.GetFiles(logs, "*", SearchOption.AllDirectories));
            Assert.IsNotEmpty(EventQuery.AddEvent("", "Application", "no source"));
        }
    }
}
