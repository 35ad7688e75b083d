using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Entity;
using NUnit.Framework;
using TaskSchdlr;

namespace BusinessTests
{
    /// <summary>
    /// The schedules of TaskSchdlr.Task on the Task Scheduler stand-in: tasks under a fresh STUBS_DATA,
    /// settings.xml in a fresh AppData folder.
    /// </summary>
    [TestFixture]
    internal class TaskSchedulerTests
    {
        private const string HW_TASK = "LORRILIAHardwareScan";
        private string folder, stubsData;

        private string SettingsFile { get { return Path.Combine(folder, "LORRILIA", "Local Store", "settings.xml"); } }

        private string Setting(string key)
        {
            XmlDocument settings = new XmlDocument();
            settings.Load(SettingsFile);
            return settings["config"][key].InnerText;
        }

        private static string Format(DateTime date)
        {
            return date.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        [SetUp]
        public void SetUp()
        {
            folder = Path.Combine(Path.GetTempPath(), "tasktests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            stubsData = Environment.GetEnvironmentVariable("STUBS_DATA");
            Environment.SetEnvironmentVariable("STUBS_DATA", Path.Combine(folder, "stubs"));
            Util.Util.AppDataFolder = folder;
            string[] keys = { "HardwareCheckLastScan", "HardwareCheckScheduleEnabled", "HardwareCheckScheduleNextRun",
                "HardwareCheckScheduleFrequencyIndex", "HardwareCheckScheduleTimeIndex", "HardwareCheckScheduleDayIndex",
                "HardwareCheckScheduleDayOfWeekIndex", "UpdateScheduleEnabled", "UpdateScheduleNextRun",
                "UpdateScheduleFrequencyIndex", "UpdateScheduleTimeIndex", "UpdateScheduleDayIndex", "UpdateScheduleDayOfWeekIndex" };
            File.WriteAllText(SettingsFile, "<config>" + string.Concat(keys.Select(k => "<" + k + ">0</" + k + ">")) + "</config>");
        }

        [TearDown]
        public void TearDown()
        {
            Util.Util.AppDataFolder = null;
            Environment.SetEnvironmentVariable("STUBS_DATA", stubsData);
            Directory.Delete(folder, true);
        }

        /// <summary>A start in the past: the next run is the first one the frequency gives from now on.</summary>
        [TestCase(ScheduleFrequency.DAILY, 1, 0)]
        [TestCase(ScheduleFrequency.WEEKLY, 7, 0)]
        [TestCase(ScheduleFrequency.BIWEEKLY, 14, 0)]
        [TestCase(ScheduleFrequency.MONTHLY, 0, 1)]
        public void CreateHWSchedule_EachFrequency_ReadsBackEnabledWithNextRun(ScheduleFrequency frequency, int days, int months)
        {
            DateTime start = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 5, 10, 30, 0).AddMonths(-2);
            DateTime next = start;
            while (next < DateTime.Now)
                next = next.AddDays(days).AddMonths(months);

            Task.CreateHWSchedule(frequency, start.ToString(CultureInfo.InvariantCulture));

            Dictionary<string, string> info = Task.GetTaskInformation(Task.PATH_FOLDER, HW_TASK);
            Assert.AreEqual("True", info["Enabled"]);
            Assert.AreEqual(Format(next), info["NextRunTime"]);
            Assert.AreEqual(((int)frequency).ToString(), Setting("HardwareCheckScheduleFrequencyIndex"));
            Assert.AreEqual("4", Setting("HardwareCheckScheduleDayIndex"));
        }

        [Test]
        public void CreateTVSUSchedule_Monthly_SavesSettingsAndRunsTheUpdateTool()
        {
            string tool = Path.Combine(folder, "tvsu.exe"), ran = Path.Combine(folder, "ran.txt");
            File.WriteAllText(tool, "#!/bin/sh\necho \"$@\" > \"" + ran + "\"\n");
            Process.Start("chmod", "+x \"" + tool + "\"").WaitForExit();
            DateTime start = DateTime.Today.AddDays(2).AddHours(9);

            Task.CreateTVSUSchedule(ScheduleFrequency.MONTHLY, start.ToString(), folder);
            Assert.IsTrue(Task.RunTask("TVSUSoftwareUpdate"));

            Assert.AreEqual(Format(start), Setting("UpdateScheduleNextRun"));
            Assert.AreEqual("1", Setting("UpdateScheduleFrequencyIndex"));
            for (int i = 0; i < 100 && !File.Exists(ran); i++)
                Thread.Sleep(100);
            Assert.AreEqual("/CM -search C -action LIST\n", File.ReadAllText(ran));
        }

        [Test]
        public void HWScanReschedule_Weekly_MovesTheNextRunOneWeek()
        {
            DateTime start = DateTime.Today.AddDays(1).AddHours(8);
            Task.CreateHWSchedule(ScheduleFrequency.WEEKLY, start.ToString(CultureInfo.InvariantCulture));

            Task.HWScanReschedule(start, (int)ScheduleFrequency.WEEKLY);

            Assert.AreEqual(Format(start.AddDays(7)), Task.GetTaskInformation(Task.PATH_FOLDER, HW_TASK)["NextRunTime"]);
            Assert.AreEqual(start.AddDays(7).ToString(CultureInfo.InvariantCulture), Setting("HardwareCheckScheduleNextRun"));
        }

        [Test]
        public void RemoveTask_ExistingTask_IsGone()
        {
            Task.CreateHWSchedule(ScheduleFrequency.DAILY, DateTime.Now.ToString(CultureInfo.InvariantCulture));

            Assert.IsTrue(Task.RemoveTask(HW_TASK, Task.PATH_FOLDER));
            Assert.AreEqual("", Task.GetTaskInformation(Task.PATH_FOLDER, HW_TASK)["Enabled"]);
            Assert.IsFalse(Task.RemoveTask(HW_TASK, Task.PATH_FOLDER));
        }

        /// <summary>The task runs LORRILIA.exe; a program of that name is started and stopped here.</summary>
        [Test]
        public void IsTaskRunning_WhileItsProgramRuns_IsTrue()
        {
            Task.CreateHWSchedule(ScheduleFrequency.DAILY, DateTime.Now.ToString(CultureInfo.InvariantCulture));
            string program = Path.Combine(folder, "LORRILIA.exe");
            File.Copy("/bin/sleep", program);

            using (Process process = Process.Start(new ProcessStartInfo(program, "30") { UseShellExecute = false }))
            {
                Assert.IsTrue(Task.isTaskRunning(HW_TASK, Task.PATH_FOLDER));
                process.Kill();
                process.WaitForExit();
            }
            Assert.IsFalse(Task.isTaskRunning(HW_TASK, Task.PATH_FOLDER));
        }
    }
}
