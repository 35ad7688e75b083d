/*
 * Runs the controller jobs end to end on a Machine created in SetUp and disposed in TearDown,
 * which also puts back the working directory some tests change. Inputs are seeded as the machine's
 * WMI instances, registry values and files, and the effects are read back from the returned rows,
 * settings.xml in LocalStore, the task files under StubsData, and text files written by shell
 * scripts placed where a job looks for its program. The helpers rely on /bin/sh, chmod, cp and
 * /bin/sleep, so the tests need a Unix-like host. Tests that change TZ, PATH or XDG_DESKTOP_DIR
 * restore them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Business;
using Entity;
using Microsoft.Win32;
using NUnit.Framework;
using RenvoVel;

namespace BusinessTests
{
    /// <summary>
    /// One test per job, called as the command relay calls the controllers
    /// (Lib.InvokeMethod with string arguments), on a fresh machine for each test.
    /// </summary>
    [TestFixture]
    public class ControllerJobsTests
    {
        /// <summary>
        /// Registry path whose per-program subkeys give a program's folder in Path, or its full
        /// path in the default value.
        /// </summary>
        private const string APP_PATHS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";
        private const string HW_TASK = "LORRILIAHardwareScan";
        /// <summary>
        /// Folder under StubsData where the scheduled tasks the jobs create are stored, one XML
        /// file per task.
        /// </summary>
        private const string TASKS = "tasks/Evritra/LORRILIA";
        /// <summary>
        /// Per-profile firewall policy keys; the firewall test turns EnableFirewall off in the
        /// Standard and Public profiles.
        /// </summary>
        private const string FIREWALL = @"SYSTEM\CurrentControlSet\services\SharedAccess\Parameters\FirewallPolicy\";

        private Machine machine;
        private string directory;

        [SetUp]
        public void SetUp()
        {
            machine = new Machine();
            directory = Environment.CurrentDirectory;
        }

        [TearDown]
        public void TearDown()
        {
            Environment.CurrentDirectory = directory;
            machine.Dispose();
        }

        private static List<Dictionary<string, string>> Call(string controller, string method, params string[] args)
        {
            // Every argument goes in as a string and is boxed into the object array InvokeMethod
            // takes.
            return Lib.InvokeMethod("RenvoVel", controller, method, args.Cast<object>().ToArray());
        }

        private string Setting(string key)
        {
            XmlDocument settings = new XmlDocument();
            settings.Load(Path.Combine(machine.LocalStore, "settings.xml"));
            // Reads the element straight from the config root of settings.xml; a key that was
            // never saved gives a NullReferenceException here.
            return settings["config"][key].InnerText;
        }

        private string TaskFile(string name)
        {
            return Path.Combine(machine.StubsData, TASKS, name + ".xml");
        }

        /// <summary>A shell script at path that appends its name, then its arguments, one a line, to output.</summary>
        private static void WriteScript(string path, string output)
        {
            // For example a script named tvsu.exe run with /CM -search writes tvsu.exe, /CM and
            // -search on three lines; printf keeps the spaces, quotes and backslashes of each
            // argument intact.
            File.WriteAllText(path, "#!/bin/sh\nbasename \"$0\" >> \"" + output + "\"\nfor a in \"$@\"; do printf '%s\\n' \"$a\" >> \"" + output + "\"; done\n");
            // The script cannot be started until chmod has ended, hence the wait.
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
        }

        /// <summary>
        /// The recovery tool's log C:\swshare\rr.log, under the machine's folder made the current one:
        /// Mono looks for it by that very name and opens it with / for \, so both are written.
        /// </summary>
        private void WriteRecoveryLog(string content)
        {
            Environment.CurrentDirectory = machine.Folder;
            Directory.CreateDirectory("C:/swshare");
            File.WriteAllText("C:/swshare/rr.log", content);
            // The single quotes stop the shell from reading the backslashes, so cp writes a file
            // whose name holds them literally in the current folder.
            Process.Start("cp", @"C:/swshare/rr.log 'C:\swshare\rr.log'").WaitForExit();
        }

        private static string WaitForFile(string path)
        {
            // Polls up to 100 times at 100 ms, about ten seconds, for jobs that start their
            // program without waiting; ReadAllText throws if the file never appears.
            for (int i = 0; i < 100 && !File.Exists(path); i++)
                Thread.Sleep(100);
            // A further pause lets a script still appending its last lines finish before the read.
            Thread.Sleep(100);
            return File.ReadAllText(path);
        }

        private static string Format(DateTime date)
        {
            // Invariant culture fixes the slashes and colons whatever the host's culture, as in
            // 01/01/2099 10:00:00.
            return date.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        [Test]
        public void Backup_WindowsBackupTaskAndRegistry_RnRNotInstalled()
        {
            DateTime lastRun = DateTime.Now.AddDays(-40);
            // Cut to whole seconds, since the lastrun file is written with the s format, which has
            // no fraction, and the job's value is compared to it.
            lastRun = lastRun.AddTicks(-(lastRun.Ticks % TimeSpan.TicksPerSecond));
            machine.Write("tasks/Microsoft/Windows/WindowsBackup/AutomaticBackup.xml",
                    "<Task><Triggers><TimeTrigger><StartBoundary>2099-01-01T10:00:00</StartBoundary></TimeTrigger></Triggers></Task>")
                .Write("tasks/Microsoft/Windows/WindowsBackup/AutomaticBackup.lastrun", lastRun.ToString("s"));
            // Windows 8 and later ask File History first: never configured (no filehistory.xml) is off,
            // and with no backup yet that is FHDisabled; on, it is no alert. Then back to Windows 7.
            machine.Wmi("Win32_OperatingSystem", "<instance><p name=\"Version\">10.0.19045</p></instance>");
            Assert.AreEqual("FHDisabled", Call("SystemController", "GetBackupInfo").Single()["Alert.Description"]);
            // With filehistory.xml present the job raises no alert, leaving the Alert field empty.
            machine.Write("filehistory.xml", "<filehistory state=\"0xff\"/>");
            Assert.AreEqual("", Call("SystemController", "GetBackupInfo").Single()["Alert"]);
            // Called with no classes, so the version seeded above no longer applies to the calls
            // below.
            machine.Wmi();
            // A UTC FILETIME 45 days back; with a last run 40 days back the alert expected is
            // NonCritical.
            machine.Registry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsBackup\Status", "LastSuccess", DateTime.UtcNow.AddDays(-45).ToFileTimeUtc());

            Dictionary<string, string> backup = Call("SystemController", "GetBackupInfo").Single();
            Assert.AreEqual("true", backup["winStatus"]);
            // The last backup shown is the task's last run, not the older LastSuccess value.
            Assert.AreEqual(Format(lastRun), backup["winLastBackup"]);
            // The next backup is the StartBoundary of the task's time trigger, 2099-01-01 at
            // 10:00.
            Assert.AreEqual("01/01/2099 10:00:00", backup["winNextBackup"]);
            Assert.AreEqual("NonCritical", backup["Alert.Type"]);

            Dictionary<string, string> rnr = Call("WMIController", "GetRnRInformation").Single();
            // With no recovery tool key, rnrInstaled is false and the path and date fields are
            // empty.
            Assert.AreEqual("false", rnr["rnrInstaled"]);
            Assert.AreEqual("", rnr["oneKeyPath"]);
            Assert.AreEqual("", rnr["rnrLastBackup"]);
        }

        // the recovery tool is installed (its key and folder) and its log says it is disabled; no backup yet.
        [Test]
        public void Backup_RecoveryToolInstalledButDisabled_NoToolsAlert()
        {
            machine.Registry(@"SOFTWARE\Evritra\Rescue and Recovery", "InstallPath", machine.Folder)
                .Write("tasks/TVT/LaunchRnR.xml", "<Task><Triggers><TimeTrigger><StartBoundary>2099-01-01T10:00:00</StartBoundary></TimeTrigger></Triggers></Task>");
            // rnrStatus comes out false from this disable schedule entry.
            WriteRecoveryLog("2026-12-01 10:00:00 RescueRecovery: Running: rrcmd.exe backup location=L: disable schedule\n");

            Dictionary<string, string> backup = Call("SystemController", "GetBackupInfo").Single();
            Assert.AreEqual("true|false", backup["rnrInstaled"] + "|" + backup["rnrStatus"]);
            Assert.AreEqual("BackupNoCriticalNoTools", backup["Alert.Description"]);
            Assert.AreEqual("true", Call("WMIController", "GetRnRInformation").Single()["rnrInstaled"]);
        }

        // each tool is a script in the folder its registry key names.
        [Test]
        public void RunRnrAndRunOKR_StartTheRecoveryTools()
        {
            // The space in the OneKey program name checks that a path with a space still starts
            // its script.
            string rnr = Path.Combine(machine.Folder, "rnr_simple.exe"), okr = Path.Combine(machine.Folder, "OneKey Recovery.exe");
            WriteScript(rnr, rnr + ".txt");
            WriteScript(okr, okr + ".txt");
            // The rescue path ends with a slash and the OneKey path does not; both must lead to
            // their script.
            machine.Registry(@"SOFTWARE\Evritra\Rescue and Recovery", "InstallPath", machine.Folder + "/")
                .Registry(@"SOFTWARE\Evritra\OneKey App\OneKey Recovery", "InstallPath", machine.Folder);
            WriteRecoveryLog("2026-12-01 10:00:00 RescueRecovery: Running: rrcmd.exe backup location=L: daily schedule\n");

            Call("WMIController", "RunRnr");
            // RunRnr's output is read at once without WaitForFile, so its program is expected to
            // have finished when the call returns, while RunOKR's output is waited for.
            Assert.AreEqual("rnr_simple.exe\n", File.ReadAllText(rnr + ".txt"));
            Assert.AreEqual("true", Call("WMIController", "RunOKR").Single()["Result"]);
            Assert.AreEqual("OneKey Recovery.exe\n", WaitForFile(okr + ".txt"));
        }

        [Test]
        public void RecoveryMedia_PathByFamily_AlertWhenTheToolIsMissing()
        {
            // A full disk chain: drive 0 holds partition 1, which holds logical disk Q: with the
            // recovery volume label, linked through the two association classes by their
            // Antecedent and Dependent references.
            machine.Wmi("Win32_ComputerSystemProduct", "<instance><p name=\"Version\">ThinkPad Series 5</p></instance>",
                "Win32_DiskDrive", "<instance><p name=\"DeviceID\">\\\\.\\PHYSICALDRIVE0</p><p name=\"Index\" type=\"uint32\">0</p><p name=\"InterfaceType\">SCSI</p></instance>",
                "Win32_DiskDriveToDiskPartition", "<instance><p name=\"Antecedent\">Win32_DiskDrive.DeviceID=\"\\\\\\\\.\\\\PHYSICALDRIVE0\"</p>"
                    + "<p name=\"Dependent\">Win32_DiskPartition.DeviceID=\"Disk #0, Partition #1\"</p></instance>",
                "Win32_DiskPartition", "<instance><p name=\"DeviceID\">Disk #0, Partition #1</p><p name=\"Index\" type=\"uint32\">1</p></instance>",
                "Win32_LogicalDiskToPartition", "<instance><p name=\"Antecedent\">Win32_DiskPartition.DeviceID=\"Disk #0, Partition #1\"</p>"
                    + "<p name=\"Dependent\">Win32_LogicalDisk.DeviceID=\"Q:\"</p></instance>",
                "Win32_LogicalDisk", "<instance><p name=\"DeviceID\">Q:</p><p name=\"Caption\">Q:</p><p name=\"VolumeName\">Evritra_Recovery</p></instance>");
            // With that Version string and the recovery volume present, RecoveryPath is empty and
            // a NonCritical alert is raised.
            Assert.AreEqual("", Call("WMIController", "GetRecoveryMediaPath").Single()["RecoveryPath"]);
            Dictionary<string, string> alert = Call("AlertController", "GetAlert", "RecoveryMediaPerformance").Single();
            Assert.AreEqual("NonCritical", alert["Type"]);
            Assert.AreEqual("RecoveryMediaAlertDescription", alert["Description"]);

            machine.Wmi("Win32_ComputerSystemProduct", "<instance><p name=\"Version\">ThinkPad Series 5</p></instance>");
            // Without the disk chain the same Version yields "-" and no alert at all.
            Assert.AreEqual("-", Call("WMIController", "GetRecoveryMediaPath").Single()["RecoveryPath"]);
            Assert.IsEmpty(Call("AlertController", "GetAlert", "RecoveryMediaPerformance"));

            // A Version string without that family leads back to an empty path and the alert, even
            // with no disk data left.
            machine.Wmi("Win32_ComputerSystemProduct", "<instance><p name=\"Version\">Series 5 Pro</p></instance>");
            Assert.AreEqual("", Call("WMIController", "GetRecoveryMediaPath").Single()["RecoveryPath"]);
            Assert.AreEqual("NonCritical", Call("AlertController", "GetAlert", "RecoveryMediaPerformance").Single()["Type"]);
        }

        [Test]
        public void SoftwareUpdate_WindowsUpdateHistory_UpdateToolAbsent()
        {
            DateTime installed = DateTime.UtcNow.AddDays(-45);
            // Cut to whole seconds because the history entry is written with the s format plus Z
            // and compared to the job's formatted value.
            installed = installed.AddTicks(-(installed.Ticks % TimeSpan.TicksPerSecond));
            // One history entry with Operation 1 and ResultCode 2, whose date the job reports as
            // the last update.
            machine.Write("windowsupdate.xml", "<windowsupdate><entry Date=\"" + installed.ToString("s") + "Z\" Title=\"Update\" Operation=\"1\" ResultCode=\"2\"/></windowsupdate>")
                .Wmi("Win32_ComputerSystemProduct", "<instance><p name=\"Version\">ThinkPad Series 5</p></instance>");

            Dictionary<string, string> update = Call("SystemController", "GetSoftwareUpdateInfo").Single();
            Assert.AreEqual("0", update["winIDStatus"]);
            // No automatic-update setting is seeded, and the job reports false.
            Assert.AreEqual("false", update["winAutoDownloadUpdates"]);
            Assert.AreEqual(Format(installed), update["winDtLastUpdate"]);
            Assert.AreEqual("false", update["tvsuInstalled"]);

            // With no tvsu.exe entry under App Paths, the TVSU row holds false and two empty
            // strings, and no other keys.
            CollectionAssert.AreEquivalent(new Dictionary<string, string> { { "tvsuInstalled", "false" }, { "tvsuDtLastUpdate", "" }, { "tvsuApp", "" } },
                Call("WMIController", "GetTVSUInformation").Single());
        }

        [Test]
        public void TVSUSchedule_CreateRunFirstAndRemove()
        {
            string ran = Path.Combine(machine.Folder, "ran.txt");
            WriteScript(Path.Combine(machine.Folder, "tvsu.exe"), ran);
            // The App Paths entry gives the folder where the job finds tvsu.exe.
            machine.Registry(APP_PATHS + "tvsu.exe", "Path", machine.Folder);
            DateTime start = DateTime.Today.AddDays(2).AddHours(9);

            // The frequency goes as its enum number and the start as DateTime.ToString in the
            // current culture.
            Call("WMIController", "CreateTVSUSchedule", ((int)ScheduleFrequency.MONTHLY).ToString(), start.ToString());
            // Running the created task starts tvsu.exe with the search arguments, which the script
            // writes out.
            Assert.IsTrue(TaskSchdlr.Task.RunTask("TVSUSoftwareUpdate"));
            Assert.AreEqual("tvsu.exe\n/CM\n-search\nC\n-action\nLIST\n", WaitForFile(ran));
            Assert.AreEqual(Format(start), Setting("UpdateScheduleNextRun"));
            Assert.AreEqual("1", Setting("UpdateScheduleFrequencyIndex"));
            // The day index is zero-based: a start on the 7th stores 6.
            Assert.AreEqual((start.Day - 1).ToString(), Setting("UpdateScheduleDayIndex"));

            Call("WMIController", "CreateFirstTVSUSchedule");
            // CreateFirstTVSUSchedule moves the day index to today and the time index to 0.
            Assert.AreEqual((DateTime.Today.Day - 1).ToString(), Setting("UpdateScheduleDayIndex"));
            Assert.AreEqual("0", Setting("UpdateScheduleTimeIndex"));

            Assert.AreEqual("True", Call("WMIController", "RemoveTVSUTask").Single()["RemoveTask"]);
            // RemoveTVSUTask reports "True" and its task file under StubsData is gone.
            FileAssert.DoesNotExist(TaskFile("TVSUSoftwareUpdate"));
        }

        // a start in the past; the next run is the first one the frequency gives from now on.
        [TestCase(ScheduleFrequency.DAILY, 1, 0)]
        [TestCase(ScheduleFrequency.WEEKLY, 7, 0)]
        [TestCase(ScheduleFrequency.BIWEEKLY, 14, 0)]
        [TestCase(ScheduleFrequency.MONTHLY, 0, 1)]
        public void CreateHWSchedule_EachFrequency_EnabledWithNextRun(ScheduleFrequency frequency, int days, int months)
        {
            // The 5th at 10:30 two months back, so the next run has to be found by stepping
            // forward; the day index is 4 for the 5th.
            DateTime start = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 5, 10, 30, 0).AddMonths(-2);
            DateTime next = start;
            // Steps by the frequency until past now: DAILY adds a day a pass, MONTHLY a month, so
            // from two months back a monthly schedule lands after two or three steps.
            while (next < DateTime.Now)
                next = next.AddDays(days).AddMonths(months);
            // Before any schedule exists, CheckHWScheduleEnabled returns "0".
            Assert.AreEqual("0", Call("WMIController", "CheckHWScheduleEnabled").Single()["Result"]);

            Call("WMIController", "CreateHWSchedule", ((int)frequency).ToString(), start.ToString(CultureInfo.InvariantCulture));

            Assert.AreEqual("1", Call("WMIController", "CheckHWScheduleEnabled").Single()["Result"]);
            Assert.AreEqual(next.ToString(CultureInfo.InvariantCulture), Setting("HardwareCheckScheduleNextRun"));
            Assert.AreEqual(((int)frequency).ToString(), Setting("HardwareCheckScheduleFrequencyIndex"));
            Assert.AreEqual("4", Setting("HardwareCheckScheduleDayIndex"));
        }

        [Test]
        public void CreateHWSchedule_OutsideZeroToThree_Refused()
        {
            // Frequencies 0 to 3 are taken; 4 throws a plain Exception whose message is the
            // ENUM_OUT_OF_RANGE constant.
            Exception ex = Assert.Throws<Exception>(() => Call("WMIController", "CreateHWSchedule", "4", DateTime.Now.ToString(CultureInfo.InvariantCulture)));
            Assert.AreEqual(WMIController.ENUM_OUT_OF_RANGE, ex.Message);
        }

        [Test]
        public void HWScanReschedule_Weekly_MovesTheNextRunOneWeek()
        {
            // A start tomorrow at 08:00 moved to the day after at 15:00, which is why the time
            // index read back is 15.
            DateTime start = DateTime.Today.AddDays(1).AddHours(8), moved = start.AddDays(1).AddHours(7);
            Call("WMIController", "CreateHWSchedule", ((int)ScheduleFrequency.WEEKLY).ToString(), start.ToString(CultureInfo.InvariantCulture));

            Call("WMIController", "HWScanReschedule", moved.ToString(CultureInfo.InvariantCulture), ((int)ScheduleFrequency.WEEKLY).ToString());

            // Rescheduling weekly puts both the task's NextRunTime and the saved next run one week
            // after the moved time.
            Assert.AreEqual(Format(moved.AddDays(7)), TaskSchdlr.Task.GetTaskInformation(TaskSchdlr.Task.PATH_FOLDER, HW_TASK)["NextRunTime"]);
            Assert.AreEqual(moved.AddDays(7).ToString(CultureInfo.InvariantCulture), Setting("HardwareCheckScheduleNextRun"));
            Assert.AreEqual("15|" + (moved.AddDays(7).Day - 1), Setting("HardwareCheckScheduleTimeIndex") + "|" + Setting("HardwareCheckScheduleDayIndex"));
        }

        [Test]
        public void RemoveHardwareScanTask_ThenRemoveTask_GoneOnce()
        {
            Call("WMIController", "CreateHWSchedule", "0", DateTime.Now.ToString(CultureInfo.InvariantCulture));

            Assert.AreEqual("True", Call("WMIController", "RemoveHardwareScanTask").Single()["RemoveTask"]);
            Assert.AreEqual("0", Call("WMIController", "CheckHWScheduleEnabled").Single()["Result"]);
            // The task is already gone, so removing it again by name through RemoveTask returns
            // "False".
            Assert.AreEqual("False", Call("WMIController", "RemoveTask", HW_TASK, TaskSchdlr.Task.PATH_FOLDER).Single()["RemoveTask"]);
        }

        // the task runs LORRILIA.exe; a program of that name is started and stopped here.
        [Test]
        public void IsTaskRunning_WhileItsProgramRuns_IsTrue()
        {
            Call("WMIController", "CreateHWSchedule", "0", DateTime.Now.ToString(CultureInfo.InvariantCulture));
            string program = Path.Combine(machine.Folder, "LORRILIA.exe");
            // A copy of /bin/sleep under the program's name, run for 30 seconds, gives a running
            // process by that name.
            File.Copy("/bin/sleep", program);

            using (Process process = Process.Start(new ProcessStartInfo(program, "30") { UseShellExecute = false }))
            {
                Assert.AreEqual("True", Call("WMIController", "isTaskRunning", HW_TASK, TaskSchdlr.Task.PATH_FOLDER).Single()["isTaskRunning"]);
                // Killed and waited for inside the using, so the later check sees no such process.
                process.Kill();
                process.WaitForExit();
            }
            Assert.AreEqual("False", Call("WMIController", "isTaskRunning", HW_TASK, TaskSchdlr.Task.PATH_FOLDER).Single()["isTaskRunning"]);
        }

        [Test]
        public void HardwareScanAlert_NeverRunThenFailedScan()
        {
            // With no HardwareCheckLastScan setting the category gives a NonCritical never-run
            // alert.
            Dictionary<string, string> alert = Call("AlertController", "GetAlert", "DiagnosticPerformance").Single();
            Assert.AreEqual("NonCritical", alert["Type"]);
            Assert.AreEqual("HardwareCheckAlertNeverRun", alert["Description"]);

            SettingsBusiness settings = new SettingsBusiness();
            settings.SetSettingsValue("HardwareCheckLastScan", DateTime.Today.ToString(CultureInfo.InvariantCulture));
            // A scan today with the status diagError turns it into a Critical alert.
            settings.SetSettingsValue("HardwareCheckLastScanStatus", "diagError");
            alert = Call("AlertController", "GetAlert", "DiagnosticPerformance").Single();
            Assert.AreEqual("Critical", alert["Type"]);
            Assert.AreEqual("HardwareCheckAlertDescription", alert["Description"]);
        }

        [Test]
        public void DeviceManager_DevicesInError_ListedWithTheirStatusAndAlerted()
        {
            machine.Wmi("Win32_PnPEntity",
                "<instance><p name=\"DeviceId\">PCI\\VEN_1</p><p name=\"Name\">Unknown device</p><p name=\"Description\">Unknown</p><p name=\"Status\">Error</p></instance>"
                + "<instance><p name=\"DeviceId\">USB\\VID_2</p><p name=\"Name\">Camera</p><p name=\"Description\">Camera</p><p name=\"Manufacturer\">Maker</p><p name=\"Status\">Error</p></instance>"
                + "<instance><p name=\"DeviceId\">PCI\\VEN_3</p><p name=\"Name\">Disk</p><p name=\"Description\">Disk</p><p name=\"Status\">OK</p></instance>");
            // The device without a Manufacturer comes out DeviceManagerNotInstalled, the camera
            // with one DeviceManagerDisabled, and the device in OK status is not listed.
            string[] expected = { "PCI\\VEN_1|DeviceManagerNotInstalled", "USB\\VID_2|DeviceManagerDisabled" };

            CollectionAssert.AreEqual(expected, Call("CheckupController", "GetDeviceManagerInfo").Select(d => d["DeviceId"] + "|" + d["Status"]));
            // Both controllers must list the same devices in the same order.
            CollectionAssert.AreEqual(expected, Call("WMIController", "GetDeviceManager").Select(d => d["DeviceId"] + "|" + d["Status"]));
            Dictionary<string, string> alert = Call("AlertController", "GetAlert", "DeviceManager").Single();
            Assert.AreEqual("NonCritical", alert["Type"]);
            Assert.AreEqual("DeviceManagerAlertProblem", alert["Description"]);
        }

        [Test]
        public void SaveClickData_LogsTheEventWithTheRecordedIds()
        {
            // The ids recorded in customerfeedback.xml are copied into the click row as visitorID
            // and eVar12.
            machine.Write("customerfeedback.xml", "<customerfeedback userId=\"U-17\" machineId=\"M-42\"/>");

            Dictionary<string, string> click = Call("WMIController", "SaveClickData", "event7", "homeScreen", "scanButton").Single();

            Assert.AreEqual("U-17", click["visitorID"]);
            Assert.AreEqual("M-42", click["eVar12"]);
            Assert.AreEqual("event7", click["events"]);
            string logged = File.ReadAllText(Path.Combine(machine.StubsData, "customerfeedback.log"));
            // The screen and control names are logged as eVar4 and eVar5.
            StringAssert.Contains("<value key=\"eVar4\">homeScreen</value><value key=\"eVar5\">scanButton</value>", logged);
            StringAssert.Contains("<value key=\"visitorID\">U-17</value>", logged);
        }

        // GetInitialData reads the DPI too, so the whole job needs an X display (the CI
        // runs the tests under xvfb-run).
        [Test]
        public void GetInitialData_MachineFactsAndScreenDpi()
        {
            // Skipped, not failed, when DISPLAY is unset or empty.
            Assume.That(Environment.GetEnvironmentVariable("DISPLAY"), Is.Not.Null.And.Not.Empty, "no X display");
            machine.Wmi("Win32_BIOS", "<instance><p name=\"SerialNumber\">PF0TEST1</p><p name=\"SMBIOSBIOSVersion\">N1ET50W</p></instance>",
                "Win32_OperatingSystem", "<instance><p name=\"Caption\">Windows 10 Pro</p></instance>",
                "Win32_ComputerSystemProduct", "<instance><p name=\"Name\">MT01</p><p name=\"Version\">ThinkPad Series 5</p></instance>");

            Dictionary<string, string> info = Call("SystemController", "GetInitialData").Single();
            Assert.AreEqual("PF0TEST1", info["SerialNumber"]);
            Assert.AreEqual("Windows 10 Pro", info["OS"]);
            // MachineType comes from the product's Version string, not from its Name.
            Assert.AreEqual("ThinkPad", info["MachineType"]);
            float dpi = float.Parse(Call("SystemController", "GetDPIValue").Single()["Result"]);
            Assert.Greater(dpi, 0);
            // The DPI in the initial data must match what GetDPIValue reports, rendered by
            // float.ToString.
            Assert.AreEqual(dpi.ToString(), info["DPI"]);
            Assert.Greater(double.Parse(info["fontSize"]), 0);
            Assert.IsNotEmpty(info["fontFamily"]);
        }

        [Test]
        public void GetSettingsInformation_ReadsSettingsXml()
        {
            SettingsBusiness settings = new SettingsBusiness();
            settings.SetSettingsValue("DebugMode", "1");
            settings.SetSettingsValue("MonitorBattery", "0");

            Dictionary<string, string> info = Call("SystemController", "GetSettingsInformation").Single();
            // DebugMode stored as "1" comes back as the text "True" while MonitorBattery keeps
            // "0"; MonitorBackup and deskbandVisible show the values given when they are not set.
            Assert.AreEqual("True", info["DebugMode"]);
            Assert.AreEqual("0", info["MonitorBattery"]);
            Assert.AreEqual("1", info["MonitorBackup"]);
            Assert.AreEqual("False", info["deskbandVisible"]);
        }

        // a policy hides the checkup tab and the welcome screen.
        [Test]
        public void GetLargeEnterpriseData_PoliciesHideATabAndWriteTheProfile()
        {
            // The policy keys sit under Wow6432Node on a 64-bit system.
            string policies = (InitialValuesBusiness.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\" : @"SOFTWARE\") + @"Policies\Evritra\Evritra Solution Center\";
            machine.Registry(policies + "Checkup", "ShowCheckup", 0);
            machine.Registry(policies + "Settings", "ShowWelcomeScreen", 0);
            // OR of every CustomFlagsEnum value, the flags left when no policy hides anything.
            long all = Enum.GetValues(typeof(CustomFlagsEnum)).Cast<CustomFlagsEnum>().Aggregate(0L, (flags, flag) => flags | (long)flag);
            // Hiding the checkup tab takes its hardware scan, device manager and their alert flags
            // with it; the welcome screen is hidden on its own.
            long hidden = (long)(CustomFlagsEnum.Checkup_ShowCheckup | CustomFlagsEnum.Checkup_ShowHardwareScan | CustomFlagsEnum.Checkup_ShowHardwareScanAlert_SA
                | CustomFlagsEnum.Checkup_ShowDeviceManager | CustomFlagsEnum.Checkup_ShowDeviceManagerAlert_SA | CustomFlagsEnum.Settings_ShowWelcomeScreen);

            Dictionary<string, string> info = Call("SystemController", "GetLargeEnterpriseData").Single();

            Assert.AreEqual((all & ~hidden).ToString(), info["customFlags"]);
            // policies holds just the two flags the registry set, not those they hide along with
            // them.
            Assert.AreEqual(((long)(CustomFlagsEnum.Checkup_ShowCheckup | CustomFlagsEnum.Settings_ShowWelcomeScreen)).ToString(), info["policies"]);
            // The ShowWelcomeScreen policy is also written to the profile as ShowWelcome 0.
            Assert.AreEqual("0", new ProfileBusiness().GetProfileValue("ShowWelcome"));
        }

        // the categories AlertTests and the jobs above leave out, and an unknown one.
        [Test]
        public void GetAlert_FirewallOff_AndUnknownCategoryIsAnError()
        {
            machine.Registry(FIREWALL + "StandardProfile", "EnableFirewall", 0);
            machine.Registry(FIREWALL + "PublicProfile", "EnableFirewall", 0);
            Dictionary<string, string> alert = Call("AlertController", "GetAlert", "FirewallPerformance").Single();
            Assert.AreEqual("NonCritical", alert["Type"]);
            Assert.AreEqual("FirewallDisabledAlert", alert["Description"]);

            // Category names are matched with case: the lower-case name gives a row whose only key
            // is ERRO.
            Dictionary<string, string> error = Call("AlertController", "GetAlert", "firewallperformance").Single();
            Assert.AreEqual(new[] { "ERRO" }, error.Keys.ToArray());
        }

        [Test]
        public void InitializeThenFinalize_FreshAppDataAndTheSchedulerTasks()
        {
            // The App Paths entry points at the test binaries' folder for the tasks Initialize
            // creates.
            machine.Registry(APP_PATHS + "LORRILIA.exe", "Path", TestContext.CurrentContext.TestDirectory);
            string[] initTasks = { "CreateHardwareScanTask", "RebootCountTask", "Time72Task" };

            Call("WMIController", "Initialize");

            // Initialize leaves no profile.xml but a settings.xml, and creates exactly these three
            // tasks.
            FileAssert.DoesNotExist(Path.Combine(machine.LocalStore, "profile.xml"));
            FileAssert.Exists(Path.Combine(machine.LocalStore, "settings.xml"));
            CollectionAssert.AreEquivalent(initTasks, Directory.GetFiles(Path.Combine(machine.StubsData, TASKS)).Select(Path.GetFileNameWithoutExtension));
            // The hardware scan task's file holds the relay command WMI WMIController
            // CreateFirstHWSchedule.
            StringAssert.Contains("WMI WMIController CreateFirstHWSchedule", File.ReadAllText(TaskFile("CreateHardwareScanTask")));

            // A hardware schedule is added before Finalize, which must remove it along with the
            // three start-up tasks.
            Call("WMIController", "CreateHWSchedule", "3", DateTime.Now.ToString(CultureInfo.InvariantCulture));
            Call("WMIController", "Finalize");
            CollectionAssert.IsEmpty(Directory.GetFiles(Path.Combine(machine.StubsData, TASKS)));
        }

        // the shortcut goes to the desktop.
        [Test]
        public void Shortcut_CreatedThenDeleted()
        {
            string desktop = Path.Combine(machine.Folder, "Desktop");
            Directory.CreateDirectory(desktop);
            string shortcut = Path.Combine(desktop, "Evritra Solution Center.lnk");
            machine.Registry(APP_PATHS + "LORRILIA.exe", "", "/opt/lorrilia/LORRILIA.exe");
            string xdgDesktop = Environment.GetEnvironmentVariable("XDG_DESKTOP_DIR");
            // XDG_DESKTOP_DIR decides where the shortcut lands; the finally block puts it back.
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
            try
            {
                Call("WMIController", "CreateShortcut");
                // The .lnk file holds a single TargetPath line ending in CRLF, taken from the
                // default value of the App Paths key.
                Assert.AreEqual("TargetPath=/opt/lorrilia/LORRILIA.exe\r\n", File.ReadAllText(shortcut));
                Call("WMIController", "DeleteShortcut");
                FileAssert.DoesNotExist(shortcut);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", xdgDesktop);
            }
        }

        // Windows' programs are scripts on the PATH here; the front end is in the folder its key names.
        [Test]
        public void WindowsTools_StartTheirPrograms()
        {
            string[] programs = { "taskmgr.exe", "mmc.exe", "rundll32.exe", "LORRILIA.exe", "installService.bat", "sc.exe" };
            foreach (string program in programs)
                WriteScript(Path.Combine(machine.Folder, program), Path.Combine(machine.Folder, program + ".txt"));
            machine.Registry(APP_PATHS + "LORRILIA.exe", "Path", machine.Folder);
            string path = Environment.GetEnvironmentVariable("PATH");
            // The folder goes first on the PATH with a colon separator, so the scripts are found
            // before any program of the same name.
            Environment.SetEnvironmentVariable("PATH", machine.Folder + ":" + path);
            try
            {
                Call("WMIController", "ShowTM");
                Call("WMIController", "RunDeviceManeger");
                Call("WMIController", "PropertiesPrint", "HP");
                Call("WMIController", "RunDiag", "HWScan");
                Call("WMIController", "InstallWindowsService");
                Call("WMIController", "UninstallWindowsService");
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }

            // Mono's argument parser reads the quoted \\ that starts the printer path as one \.
            string[] arguments = { "", "devmgmt.msc\n", "printui.dll,PrintUIEntry\n/p\n/n\n\\" + Environment.MachineName + "\\HP\n", "-diag\nHWScan\n", "", "delete\nLORRILIAWinService\n" };
            // Each output starts with the program's name, written by basename, then its arguments.
            for (int i = 0; i < programs.Length; i++)
                Assert.AreEqual(programs[i] + "\n" + arguments[i], WaitForFile(Path.Combine(machine.Folder, programs[i] + ".txt")));
        }

        // a front end started with a language (-l) is asked for the scan; one already scanning is not.
        [Test]
        public void RunHardwareScan_StartsTheScanUnlessOneRuns()
        {
            string program = Path.Combine(machine.Folder, "LORRILIA.exe");
            WriteScript(program, program + ".txt");
            machine.Registry(APP_PATHS + "LORRILIA.exe", "Path", machine.Folder);
            // A front end already running -diag HWScan, so this first call must start nothing.
            machine.Wmi("Win32_Process", "<instance><p name=\"Caption\">LORRILIA.exe</p><p name=\"CommandLine\">LORRILIA.exe -diag HWScan</p></instance>");
            Call("DiagController", "RunHardwareScan");
            machine.Wmi("Win32_Process", "<instance><p name=\"Caption\">LORRILIA.exe</p><p name=\"CommandLine\">LORRILIA.exe -l en</p></instance>");
            Call("DiagController", "RunHardwareScan");

            // Only the second call, with a front end in -l mode, wrote the output, so it holds a
            // single -diag HWScan run.
            Assert.AreEqual("LORRILIA.exe\n-diag\nHWScan\n", WaitForFile(program + ".txt"));
        }

        [Test]
        public void ExecuteCMD_StartsTheProgramWithEachArgument_OrWithNone()
        {
            string script = Path.Combine(machine.Folder, "args.sh"), output = Path.Combine(machine.Folder, "args.txt");
            WriteScript(script, output);

            // Arguments are split at :::, so this starts args.sh with three arguments, each kept
            // whole with its space, quote or trailing backslash.
            Call("WMIController", "ExecuteCMD", script + ":::two words:::a\"quote:::back\\slash\\");

            Assert.AreEqual("args.sh\ntwo words\na\"quote\nback\\slash\\\n", WaitForFile(output));
            File.Delete(output);
            // Without any ::: the whole string is the program, started with no arguments.
            Call("WMIController", "ExecuteCMD", script);
            Assert.AreEqual("args.sh\n", WaitForFile(output));
        }

        /// <summary>The Windows backup task: last run at lastRun, next run in 2099.</summary>
        private Machine WindowsBackupTask(DateTime lastRun)
        {
            return machine.Write("tasks/Microsoft/Windows/WindowsBackup/AutomaticBackup.xml",
                    "<Task><Triggers><TimeTrigger><StartBoundary>2099-01-01T10:00:00</StartBoundary></TimeTrigger></Triggers></Task>")
                .Write("tasks/Microsoft/Windows/WindowsBackup/AutomaticBackup.lastrun", lastRun.ToString("s"));
        }

        // east of UTC, the last successful Windows backup is shown at its local time.
        [Test]
        public void Backup_WindowsBackupStatusInALocalTimeZone_ShowsItsLocalTime()
        {
            string zone = Environment.GetEnvironmentVariable("TZ");
            // ClearCachedData makes TimeZoneInfo.Local pick up the new TZ; the finally block
            // restores both.
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            try
            {
                DateTime success = DateTime.Now.AddDays(-35);
                // Whole seconds, so the local time shown can equal the formatted value.
                success = success.AddTicks(-(success.Ticks % TimeSpan.TicksPerSecond));
                WindowsBackupTask(DateTime.Now.AddDays(-40))
                    .Registry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsBackup\Status", "LastSuccess", success.ToFileTimeUtc());

                // Here the LastSuccess value, newer than the task's 40-day-old last run, is what
                // winLastBackup shows, at Tokyo local time.
                Assert.AreEqual(Format(success), Call("SystemController", "GetBackupInfo").Single()["winLastBackup"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        // the recovery tool's key without an InstallPath value counts as the tool not installed.
        [Test]
        public void Backup_RecoveryToolKeyWithoutInstallPath_NotInstalled()
        {
            // The recovery tool's key holds only a Version value.
            WindowsBackupTask(DateTime.Now.AddDays(-3)).Registry(@"SOFTWARE\Evritra\Rescue and Recovery", "Version", "4.5");

            Dictionary<string, string> backup = Call("SystemController", "GetBackupInfo").Single();
            // rnrApp is empty as well.
            Assert.AreEqual("false|", backup["rnrInstaled"] + "|" + backup["rnrApp"]);
        }

        // a profile saved with one value unset writes that element empty, not the value before it.
        [Test]
        public void SaveProfileInfo_UnsetValueIsWrittenEmpty()
        {
            ProfileBusiness profile = new ProfileBusiness();
            ProfileInfo info = profile.GetInformation();
            // Setting the property to null is the unset value;
            // AlertProductRegistrationPerformance, left as read, keeps 1.
            info.AlertStatisticsEvritra = null;
            profile.SaveProfileInfo(info);

            Assert.AreEqual("1|", new ProfileBusiness().GetProfileValue("AlertProductRegistrationPerformance") + "|" + new ProfileBusiness().GetProfileValue("AlertStatisticsEvritra"));
        }

        // a front end whose command line cannot be read does not stop the scan for the others.
        [Test]
        public void RunHardwareScan_ProcessWithoutCommandLineSkipped()
        {
            string program = Path.Combine(machine.Folder, "LORRILIA.exe");
            WriteScript(program, program + ".txt");
            machine.Registry(APP_PATHS + "LORRILIA.exe", "Path", machine.Folder);
            // The first instance has no CommandLine; the job must pass over it and still reach the
            // second.
            machine.Wmi("Win32_Process", "<instance><p name=\"Caption\">LORRILIA.exe</p></instance>" +
                "<instance><p name=\"Caption\">LORRILIA.exe</p><p name=\"CommandLine\">LORRILIA.exe -l en</p></instance>");
            Call("DiagController", "RunHardwareScan");

            // The scan was asked once, of the front end started with -l en.
            Assert.AreEqual("LORRILIA.exe\n-diag\nHWScan\n", WaitForFile(program + ".txt"));
        }
    }
}
