/*
 * Tests the configuration history behind WMIController: GetConfHistoryForcedData records hardware,
 * automatic services, startup commands, installed software, restore points and critical events,
 * and the ByDay and ByMonth queries read the recorded changes back by date. Seeded items are filed
 * under their own install or creation dates, while changes a later forced call notices are filed
 * under the day they are found. SetUp and TearDown save and put back XDG_DATA_HOME around each
 * test, and Fresh points it at that test's Machine folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Business;
using Microsoft.Win32;
using NUnit.Framework;
using RenvoVel;

namespace BusinessTests
{
    /// <summary>
    /// The configuration history in May 2024: changes on the 1st and the 3rd, none on the 2nd. Each test keeps
    /// the history files in a fresh LocalApplicationData (XDG_DATA_HOME on Mono).
    /// </summary>
    [TestFixture]
    public class ConfHistoryTests
    {
        private string localAppData;

        [SetUp]
        public void Setup()
        {
            // Saved so TearDown can put back whatever value the process had, null included.
            localAppData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        }

        [TearDown]
        public void TearDown()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", localAppData);
        }

        private static List<Dictionary<string, string>> Call(string method, params object[] args)
        {
            return Lib.InvokeMethod("RenvoVel", "WMIController", method, args);
        }

        private static Machine Fresh(Machine machine)
        {
            // Returns the same machine so the call can wrap the constructor inside a using.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", machine.Folder);
            return machine;
        }

        private static string Instance(params string[] nameValues)
        {
            // Builds one WMI instance from alternating names and values: Instance("Name", "a",
            // "Status", "OK") gives <instance><p name="Name">a</p><p
            // name="Status">OK</p></instance>. A trailing name without a value is dropped by the
            // integer division.
            return "<instance>" + string.Concat(Enumerable.Range(0, nameValues.Length / 2)
                .Select(i => "<p name=\"" + nameValues[2 * i] + "\">" + nameValues[2 * i + 1] + "</p>")) + "</instance>";
        }

        private static string May(int day)
        {
            // A CIM datetime at 10:00 on that day: May(3) gives 20240503100000.000000-000.
            return "202405" + day.ToString("00") + "100000.000000-000";
        }

        private static string Date(DateTime date)
        {
            // The MM/dd/yyyy form the history rows carry in their Date field.
            return date.ToString("MM/dd/yyyy");
        }

        /// <summary>
        /// Counts on the 1st, 2nd and 3rd of May 2024, then in the month, as one string.
        /// </summary>
        private static string Counts(Func<string, List<Dictionary<string, string>>> byDay, Func<List<Dictionary<string, string>>> byMonth)
        {
            // One change on the 1st and one on the 3rd gives "1 0 1 2": the three day counts, then
            // the month total.
            return string.Join(" ", new[] { "1", "2", "3" }.Select(d => byDay(d).Count).Concat(new[] { byMonth().Count }));
        }

        [Test]
        public void HardwareChange_ByInstallDayThenStatusChangeAndRemovalToday()
        {
            using (Machine m = Fresh(new Machine().Wmi("Win32_PnPEntity",
                Instance("Name", "Mouse", "DeviceID", "USB\\1", "Status", "OK", "InstallDate", May(1)) +
                Instance("Name", "Disk", "DeviceID", "PCI\\2", "Status", "OK", "InstallDate", May(3)))))
            {
                Call("GetConfHistoryForcedData");
                // The mouse installed on the 1st and the disk on the 3rd each count on their
                // install day, and nothing counts on the 2nd.
                Assert.AreEqual("1 0 1 2", Counts(d => Call("GetProgramHardwareChangeDataByDay", d, "5", "2024"),
                    () => Call("GetProgramHardwareChangeDataByMonth", "5", "2024")));
                Assert.AreEqual("Added", Call("GetProgramHardwareChangeDataByDay", "3", "5", "2024")[0]["Status"]);

                // Replaces the PnP instances with the mouse alone, now in Error, so the next
                // forced call sees one change and one removal.
                m.Wmi("Win32_PnPEntity", Instance("Name", "Mouse", "DeviceID", "USB\\1", "Status", "Error", "InstallDate", May(1)));
                Call("GetConfHistoryForcedData");
                // Changes found by a later forced call are filed under today's date, not under the
                // install dates.
                var today = Call("GetProgramHardwareChangeDataByDay", DateTime.Now.Day.ToString(), DateTime.Now.Month.ToString(), DateTime.Now.Year.ToString());
                // Ordered by Status so Changed comes before Removed; a removed device has no new
                // value, which leaves the trailing space.
                Assert.AreEqual("Mouse Changed OK Error|Disk Removed OK ", string.Join("|", today.OrderBy(r => r["Status"])
                    .Select(r => r["Description"] + " " + r["Status"] + " " + r["OldValue"] + " " + r["NewValue"])));
            }
        }

        [Test]
        public void InitService_OnlyAutomaticServicesByInstallDay()
        {
            // The manual service is there to show that only StartMode Auto is recorded.
            using (Fresh(new Machine().Wmi("Win32_Service",
                Instance("Name", "one", "StartMode", "Auto", "InstallDate", May(1)) +
                Instance("Name", "manual", "StartMode", "Manual", "InstallDate", May(1)) +
                Instance("Name", "three", "StartMode", "Auto", "InstallDate", May(3)))))
            {
                Call("GetConfHistoryForcedData");
                Assert.AreEqual("1 0 1 2", Counts(d => Call("GetProgramInitServiceDataByDay", d, "5", "2024"),
                    () => Call("GetProgramInitServiceDataByMonth", "5", "2024")));
                Assert.AreEqual("three", Call("GetProgramInitServiceDataByDay", "3", "5", "2024")[0]["Description"]);
            }
        }

        [Test]
        public void Startup_ChangesBearTheRefreshDayBesideTheEarlierHistory()
        {
            using (Machine m = Fresh(new Machine().Wmi("Win32_StartupCommand", Instance("Name", "Sync", "Command", "sync.exe", "Location", "Startup"))))
            {
                // An earlier startup log is written by hand under the machine folder's Startup\log
                // path, with one entry dated the 1st of May, before the first forced call.
                string log = Path.Combine(m.Folder, "LORRILIA", "Startup", "log");
                Directory.CreateDirectory(log);
                using (StreamWriter writer = new StreamWriter(Path.Combine(log, "logStartup.fit")))
                    new XmlSerializer(typeof(List<InitialServicesLOG>)).Serialize(writer, new List<InitialServicesLOG> { new InitialServicesLOG { Name = "Old", Command = "Added", Date = new DateTime(2024, 5, 1) } });

                // The first call records Sync as added today; changing its command then makes the
                // second call see the old Sync removed and a new one added.
                Call("GetConfHistoryForcedData");
                m.Wmi("Win32_StartupCommand", Instance("Name", "Sync", "Command", "sync.exe --quiet", "Location", "Startup"));
                Call("GetConfHistoryForcedData");

                var today = Call("GetProgramStartupDataByDay", DateTime.Now.Day.ToString(), DateTime.Now.Month.ToString(), DateTime.Now.Year.ToString());
                Assert.AreEqual("Added Added Removed", string.Join(" ", today.Select(r => r["Status"]).OrderBy(s => s)));
                // The hand-written entry still counts on the 1st beside today's changes, so the
                // earlier history is kept, not replaced.
                Assert.AreEqual("1 0 0 1", Counts(d => Call("GetProgramStartupDataByDay", d, "5", "2024"),
                    () => Call("GetProgramStartupDataByMonth", "5", "2024")));
            }
        }

        [Test]
        public void SoftwareChange_UninstallKeysByInstallDateThenVersionChange()
        {
            // The keys go under the current user's real uninstall key, so the random token in each
            // name and the Mine filter keep other installed programs out of the counts, and the
            // finally block deletes the keys even when an assert fails.
            string token = Guid.NewGuid().ToString("N");
            string uninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\";
            try
            {
                using (Fresh(new Machine()))
                {
                    foreach (string day in new[] { "01", "03" })
                        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(uninstall + token + day))
                        {
                            key.SetValue("DisplayName", token + " " + day);
                            key.SetValue("DisplayVersion", "1.0");
                            // InstallDate is yyyyMMdd text, here 20240501 and 20240503.
                            key.SetValue("InstallDate", "202405" + day);
                        }

                    Call("GetConfHistoryForcedData");
                    Assert.AreEqual("1 0 1 2", Counts(d => Mine(Call("GetProgramSoftwareChangeDataByDay", d, "5", "2024"), token),
                        () => Mine(Call("GetProgramSoftwareChangeDataByMonth", "5", "2024"), token)));

                    // Raises the version of the program dated the 3rd; GetSoftwareChangesData must
                    // report it as Changed from 1.0 to 1.1, dated today.
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(uninstall + token + "03"))
                        key.SetValue("DisplayVersion", "1.1");
                    var changed = Mine(Call("GetSoftwareChangesData"), token).First();
                    Assert.AreEqual("Changed 1.0 1.1 " + Date(DateTime.Now), changed["Status"] + " " + changed["OldValue"] + " " + changed["NewValue"] + " " + changed["Date"]);
                }
            }
            finally
            {
                foreach (string day in new[] { "01", "03" })
                    Registry.CurrentUser.DeleteSubKeyTree(uninstall + token + day, false);
            }
        }

        private static List<Dictionary<string, string>> Mine(List<Dictionary<string, string>> records, string token)
        {
            // Keeps only the rows whose Description starts with this test's token.
            return records.Where(r => r["Description"].StartsWith(token)).ToList();
        }

        [Test]
        public void RestorePoint_EachPointLoggedOnceOnItsCreationDay()
        {
            using (Machine m = Fresh(new Machine()))
            {
                m.Write("wmi.xml", "<wmi><namespace name=\"root\\default\"><class name=\"SystemRestore\">" +
                    Instance("Description", "Installed driver", "CreationTime", May(1)) +
                    Instance("Description", "Windows Update", "CreationTime", May(3)) + "</class></namespace></wmi>");

                // Called twice to show that each restore point is logged once: the counts stay 1 0
                // 1 2 after the repeat.
                Call("GetConfHistoryForcedData");
                Call("GetConfHistoryForcedData");
                Assert.AreEqual("1 0 1 2", Counts(d => Call("GetRestorePointDataByDay", d, "5", "2024"),
                    () => Call("GetRestorePointDataByMonth", "5", "2024")));
            }
        }

        [Test]
        public void CriticalEvents_ByDayAndPageAndMonth()
        {
            // An Application Error event on the given day with the given message; the event's day
            // decides its history date.
            Func<int, string, string> error = (day, message) => Instance("Logfile", "Application", "SourceName", "Application Error", "TimeGenerated", May(day), "Message", message);
            using (Fresh(new Machine().Wmi("Win32_NTLogEvent", error(1, "a crashed") + error(3, "b crashed") + error(3, "c crashed"))))
            {
                Call("GetConfHistoryForcedData");
                // The last argument is the page: page 0 of the 3rd holds both events of that day,
                // and page 1 is empty.
                Assert.AreEqual("1 0 2 3", Counts(d => Call("GetCriticalEventsDataByDay", d, "5", "2024", "0"),
                    () => Call("GetCriticalEventsDataByMonth", "5", "2024")));
                Assert.AreEqual(0, Call("GetCriticalEventsDataByDay", "3", "5", "2024", "1").Count);
            }
        }

        [Test]
        public void CriticalEvents_LeavingTheLogAreNotLoggedAgain()
        {
            Func<int, string, string> error = (day, message) => Instance("Logfile", "Application", "SourceName", "Application Error", "TimeGenerated", May(day), "Message", message);
            using (Machine m = Fresh(new Machine().Wmi("Win32_NTLogEvent", error(1, "a crashed") + error(3, "b crashed"))))
            {
                Call("GetConfHistoryForcedData");
                // The event of the 1st leaves the log, yet its logged entry stays, and the event
                // of the 3rd is not logged a second time.
                m.Wmi("Win32_NTLogEvent", error(3, "b crashed"));
                Call("GetConfHistoryForcedData");
                Assert.AreEqual("1 0 1 2", Counts(d => Call("GetCriticalEventsDataByDay", d, "5", "2024", "0"),
                    () => Call("GetCriticalEventsDataByMonth", "5", "2024")));
            }
        }

        [Test]
        public void Summary_CountsEachTypeByDayAndForcedDataRefreshesIt()
        {
            string device = Instance("Name", "Mouse", "DeviceID", "USB\\1", "InstallDate", May(1));
            string service = Instance("Name", "one", "StartMode", "Auto", "InstallDate", May(3));
            string error = Instance("Logfile", "Application", "SourceName", "Application Error", "TimeGenerated", May(3), "Message", "a crashed");
            using (Machine m = Fresh(new Machine().Wmi("Win32_PnPEntity", device, "Win32_Service", service, "Win32_NTLogEvent", error)))
            {
                Call("GetConfHistoryForcedData");
                // The disk installed on the 2nd is added after the first forced call; summary must
                // not show it until the next forced call.
                m.Wmi("Win32_PnPEntity", device + Instance("Name", "Disk", "DeviceID", "PCI\\2", "InstallDate", May(2)), "Win32_Service", service, "Win32_NTLogEvent", error);
                Func<string> summary = () => string.Join("|", Call("GetConfHistoryData", "5", "2024")
                    .Select(r => string.Join(" ", r.Select(p => p.Key + "=" + p.Value))));
                // Each summary row holds the date, a count for each change type present that day,
                // then DIV; types with no change that day are absent.
                string may1 = "Date=" + Date(new DateTime(2024, 5, 1)) + " HardwareChange=1 DIV=DIV|";
                string may3 = "Date=" + Date(new DateTime(2024, 5, 3)) + " InitService=1 EventCritical=1 DIV=DIV";

                Assert.AreEqual(may1 + may3, summary());
                Call("GetConfHistoryForcedData");
                Assert.AreEqual(may1 + "Date=" + Date(new DateTime(2024, 5, 2)) + " HardwareChange=1 DIV=DIV|" + may3, summary());
            }
        }
    }
}
