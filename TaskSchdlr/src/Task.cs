/*
 * Builds and manages Windows Task Scheduler jobs for the application through the Task Scheduler
 * COM API, and keeps a settings.xml file in the user's AppData folder in step with those jobs.
 * Each scheduling method reads the install folder from the App Paths registry entry (64-bit view
 * first, then 32-bit) and builds a quoted executable path. It then registers a definition under
 * the folder that GetFolderTask opens or creates. RemoveTask, RunTask, isTaskRunning and
 * GetTaskInformation each open a fresh scheduler connection and work on one named task.
 * SetParameterTask and HWScanReschedule read task state or a computed next date and write it into
 * settings.xml, which RestoreSettings seeds from the install folder when absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Management;
using System.Xml;
using Entity;
using TaskScheduler;
using WindowsRegistry;
using WindowWrapper;



namespace TaskSchdlr
{
    using Util;

    public static partial class Task
    {       
        /// <summary>
        /// Root of the scheduler namespace; GetFolderTask always starts its walk here.
        /// </summary>
        public static string PathFolder = "\\";
        /// <summary>
        /// Folder every task in this file is registered in, read and deleted from.
        /// </summary>
        public static string PathEvritraFolder = "\\Evritra\\LORRILIA";
        /// <summary>
        /// Holds the same path as PathEvritraFolder, so callers passing either reach the same
        /// folder.
        /// </summary>
        public static string PATH_FOLDER = "\\Evritra\\LORRILIA";
        public static string TASK_3_REBOOTS_COUNT = "RebootCountTask";
        public static string TASK_72_HOURS = "Time72Task";
        public static string TASK_FIRST_HW_SCAN = "CreateHardwareScanTask";
        /// <summary>
        /// Well-known SID of the built-in Users group, used because it is the same on every
        /// language edition while the group's display name is not.
        /// </summary>
        private static string USERS_GROUP_SID = "S-1-5-32-545";
        private static int DAY_31_OF_MONTH = 1073741824;

        /// <summary>
        /// Registers a fortnightly task that runs Executable; returns false on any exception
        /// instead of throwing.
        /// </summary>
        public static bool AddTask(string TaskName, string Executable)
        {
            try
            {
                TaskSchedulerClass scheduler = new TaskSchedulerClass();
                ITaskDefinition taskDefinition = NewTaskDefinition(scheduler, TaskName);
                IWeeklyTrigger weeklyTrigger = taskDefinition.Triggers.Create(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY) as IWeeklyTrigger;
                // WeeksInterval 2 makes the trigger fire every other week.
                weeklyTrigger.WeeksInterval = 2;
                // In the Task Scheduler day mask Sunday is 1 and Monday is 2, so 3 selects both
                // days.
                weeklyTrigger.DaysOfWeek = 3;
                weeklyTrigger.Id = "LorriliaTrigger";
                // The start is ten seconds from now in local time, written as yyyy-MM-ddTHH:mm:ss
                // with no zone; en-US keeps the digits Western whatever the machine culture.
                weeklyTrigger.StartBoundary = DateTime.Now.AddSeconds(10).ToString("yyyy-MM-ddTHH:mm:ss", new CultureInfo("en-US"));
                IExecAction execAction = taskDefinition.Actions.Create(_TASK_ACTION_TYPE.TASK_ACTION_EXEC) as IExecAction;
                execAction.Id = "LorriliaAction";
                execAction.Path = Executable;
                ITaskFolder taskFolder = GetFolderTask(scheduler, PathEvritraFolder);
                // TASK_CREATE_OR_UPDATE replaces any task already registered under TaskName, so
                // repeated calls do not fail.
                IRegisteredTask registeredTask = taskFolder.RegisterTaskDefinition(TaskName, taskDefinition, (int)_TASK_CREATION.TASK_CREATE_OR_UPDATE, null, null, _TASK_LOGON_TYPE.TASK_LOGON_NONE, "");
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        // création de la programmation pour la première fois
        public static void CreateFirstHWSchedule()
        {
            // Monthly run whose first start is one month and one hour from now; CreateHWSchedule
            // turns that start day into the day-of-month bit.
            ScheduleFrequency frequency = ScheduleFrequency.MONTHLY;
            DateTime startDateTime = DateTime.Now.AddMonths(1).AddHours(1);
            // The invariant culture is used both here and in CreateHWSchedule's parse, so the date
            // round-trips the same way on any machine culture.
            CreateHWSchedule(frequency, startDateTime.ToString(CultureInfo.InvariantCulture));
            // Deletes the task registered by AddTaskToCreateDefaultHardwareScanTask, which uses
            // the same name as TASK_FIRST_HW_SCAN.
            Task.RemoveTask(Task.TASK_FIRST_HW_SCAN, Task.PathEvritraFolder);
            Task.RemoveTask(Task.TASK_FIRST_HW_SCAN, Task.PATH_FOLDER);
        }

        public static void CreateFirstTVSUSchedule(string keyPath)
        {
            ScheduleFrequency frequency = ScheduleFrequency.MONTHLY;
            // Today at midnight, so the monthly run falls on today's day of the month at 00:00.
            DateTime startDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            // ToString here and DateTime.Parse in CreateTVSUSchedule both use the current culture,
            // so the string must be parsed on the same machine and under the same culture it was
            // made on.
            CreateTVSUSchedule(frequency, startDateTime.ToString(),keyPath);
        }

        /// <summary>
        /// Maps a frequency to a trigger type and the bitmasks AddTask needs, then registers the
        /// hardware scan task; startDateTime must be in the invariant culture's format.
        /// </summary>
        public static void CreateHWSchedule(ScheduleFrequency frequency, string startDateTime)
        {
            string regKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";
            DateTime dt = DateTime.Parse(startDateTime, CultureInfo.InvariantCulture);
            
            _TASK_TRIGGER_TYPE2 trigger;
            short daysInterval = 1;
            short daysOfTheWeek = 1;
            // Each value starts at 1 and is later shifted, making a single-bit mask.
            int indexMonthDays = 1;

            // An empty or null 64-bit lookup falls back to the 32-bit registry view.
            string regkeyPath = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, regKey, "Path");
            if (regkeyPath == "" || regkeyPath == null)
            {
                regkeyPath = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, regKey, "Path");
            }


            // Day-of-month mask: bit n stands for day n+1, so the 15th gives 1 << 14 = 16384 and
            // the 31st gives 1 << 30.
            indexMonthDays <<= dt.Day - 1;
            switch (frequency)
            {
                case ScheduleFrequency.DAILY:
                    trigger = _TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY;
                    break;
                case ScheduleFrequency.MONTHLY:
                    trigger = _TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY;
                    break;
                case ScheduleFrequency.WEEKLY:
                    trigger = _TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY;
                    break;
                // Fortnightly is a weekly trigger with an interval of 2 passed through
                // daysInterval.
                case ScheduleFrequency.BIWEEKLY:
                    trigger = _TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY;
                    daysInterval = 2;
                    break;
                // ONE_TIME and any other value fall back to a logon trigger.
                default:
                    trigger = _TASK_TRIGGER_TYPE2.TASK_TRIGGER_LOGON;
                    break;
            }

            // Day-of-week mask: DayOfWeek counts Sunday as 0, so Sunday gives 1 and Wednesday (3)
            // gives 8, matching the scheduler's Sunday-first bits.
            daysOfTheWeek <<= (int)dt.DayOfWeek;
 
            // The path is quoted so that an install folder containing spaces still runs as one
            // command.
            string executable = "\"" + Path.Combine(regkeyPath, "LORRILIA.exe") + "\"";
            AddTask("LORRILIAHardwareScan", executable, "-diag HWScan", trigger,
                "triggerHWSchedule", dt, _TASK_ACTION_TYPE.TASK_ACTION_EXEC, daysInterval, daysOfTheWeek,
                indexMonthDays, "actionHWSchedule", PATH_FOLDER, ScheduleType.HARDWARE, frequency);
        }

        /// <summary>
        /// Same mapping as CreateHWSchedule but for the update task; Keypath is the folder holding
        /// the update executable, supplied by the caller rather than read from the registry.
        /// </summary>
        public static void CreateTVSUSchedule(ScheduleFrequency frequency, string startDateTime, string Keypath)
        {
            // Parsed with the current culture, matching how CreateFirstTVSUSchedule formats it.
            DateTime dt = DateTime.Parse(startDateTime);

            _TASK_TRIGGER_TYPE2 trigger;
            short daysInterval = 1;
            short daysOfTheWeek = 1;
            int indexMonthDays = 1;

            switch (frequency)
            {
                case ScheduleFrequency.DAILY:
                    trigger = _TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY;
                    break;
                case ScheduleFrequency.MONTHLY:
                    trigger = _TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY;
                    break;
                case ScheduleFrequency.WEEKLY:
                    trigger = _TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY;
                    break;
                case ScheduleFrequency.BIWEEKLY:
                    trigger = _TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY;
                    daysInterval = 2;
                    break;
                default:
                    trigger = _TASK_TRIGGER_TYPE2.TASK_TRIGGER_LOGON;
                    break;
            }

            daysOfTheWeek <<= (int)dt.DayOfWeek;
            indexMonthDays <<= dt.Day - 1;
            string executable = "\"" + Path.Combine(Keypath, "tvsu.exe") + "\"";
            // Arguments are passed to the update executable unchanged; the task name is the one
            // AddTask registers.
            AddTask("TVSUSoftwareUpdate", executable, "/CM -search C -action LIST", trigger,
                "triggerTVSUSchedule", dt, _TASK_ACTION_TYPE.TASK_ACTION_EXEC, daysInterval, daysOfTheWeek, 
                indexMonthDays, "actionTVSUSchedule", PATH_FOLDER, ScheduleType.UPDATES, frequency);            
        }

        /// <summary>
        /// Asks WMI for the local group with the Users SID and returns its localized name, such as
        /// the translated name on a non-English system.
        /// </summary>
        public static string GetUsersGroupName()
        {
            string usersGroup = string.Empty;

            try
            {
                ManagementObjectSearcher groupSearcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT Name FROM Win32_Group WHERE LocalAccount = True AND SID = '" + USERS_GROUP_SID + "'");

                // Only the first match is read; if the query returns nothing the empty string is
                // kept.
                foreach (ManagementObject group in groupSearcher.Get()) // should be firts item found, to be sure get only one
                {
                    usersGroup = Util.GetValue(group["Name"]);
                    break;
                }
            }
            catch
            {
                usersGroup = "Users";
            }

            return usersGroup;
        }

        /// <summary>
        /// Registers a task that fires at any user logon and once a minute from now, running the
        /// scheduler executable with arguments that ask it to create the first hardware schedule.
        /// </summary>
        public static bool AddTaskToCreateDefaultHardwareScanTask()
        {
            bool retVal = true;

            try
            {
                TaskSchedulerClass scheduler = new TaskSchedulerClass();
                // The definition is built before Connect is called; registration happens only
                // after the connection is made.
                ITaskDefinition task = scheduler.NewTask(0);

                IExecAction action = task.Actions.Create(_TASK_ACTION_TYPE.TASK_ACTION_EXEC) as IExecAction;
                string LORRILIAPath = GetLORRILIASchedulerPath();

                scheduler.Connect(null, null, null, null);

                task.RegistrationInfo.Author = "EvritraSolutionCenter";
                task.RegistrationInfo.Description = "CreateHardwareScanTask";
                // Highest run level with the Users group as principal, so any member of that group
                // can trigger it elevated.
                task.Principal.RunLevel = _TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST;
                task.Principal.GroupId = USERS_GROUP_SID; // user group in english, in any language SID = S-1-5-32-545
                // StartWhenAvailable lets a missed start run as soon as possible, and battery
                // power does not block it.
                task.Settings.StartWhenAvailable = true;
                task.Settings.DisallowStartIfOnBatteries = false;

                ILogonTrigger logonTrigger = task.Triggers.Create(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_LOGON) as ILogonTrigger;
                // A null user id makes the logon trigger fire for any user.
                logonTrigger.UserId = null;

                ITimeTrigger timeTrigger = task.Triggers.Create(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_TIME) as ITimeTrigger;
                timeTrigger.StartBoundary = DateTime.Now.AddMinutes(1).ToString("yyyy-MM-ddTHH:mm:ss", new CultureInfo("en-US"));

                logonTrigger.Id = "logonTriggerId";
                timeTrigger.Id = "asapTriggerId";

                action.Id = "CreateHardwareScanTask";
                action.Path = LORRILIAPath;
                // The first argument is the quoted path of the back-end service executable,
                // followed by words that select the action to perform.
                action.Arguments = GetAppPath() + " WMI WMIController CreateFirstHWSchedule";

                ITaskFolder folder = GetFolderTask(scheduler, PathEvritraFolder);
                // S4U logon runs the task without storing a password, and create-or-update
                // overwrites an earlier registration of the same name.
                IRegisteredTask RegisteredTask = folder.RegisterTaskDefinition("CreateHardwareScanTask", task,
                    (int)_TASK_CREATION.TASK_CREATE_OR_UPDATE, null, null, _TASK_LOGON_TYPE.TASK_LOGON_S4U, string.Empty);
                // Once registration succeeds, a default settings.xml is ensured for the current
                // user.
                RestoreSettings();
            }
            catch
            {
                // Any exception, including from registry lookup or registration, is reported only
                // through the false return.
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Registers a one-time task that runs the back-end service with "Actions CanUpdate" 72
        /// hours from now; otherwise it is set up like the other tasks here.
        /// </summary>
        public static bool Create3DaysTask()
        {
            bool retVal = true;

            try
            {
                TaskSchedulerClass scheduler = new TaskSchedulerClass();
                ITaskDefinition task = scheduler.NewTask(0);

                IExecAction action = task.Actions.Create(_TASK_ACTION_TYPE.TASK_ACTION_EXEC) as IExecAction;
                string LORRILIAPath = GetLORRILIAPathBackEndOnly();

                scheduler.Connect(null, null, null, null);

                task.RegistrationInfo.Author = "EvritraSolutionCenter";
                task.RegistrationInfo.Description = TASK_72_HOURS;
                task.Principal.RunLevel = _TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST;
                task.Principal.GroupId = USERS_GROUP_SID; // user group in english, in any language SID = S-1-5-32-545
                task.Settings.StartWhenAvailable = true;
                task.Settings.DisallowStartIfOnBatteries = false;

                ITimeTrigger timeTrigger = task.Triggers.Create(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_TIME) as ITimeTrigger;

                timeTrigger.Id = "dateTriggerId";
                // One time trigger, 72 hours ahead in local time; StartWhenAvailable below makes
                // it run after wake-up if the machine was off at that moment.
                timeTrigger.StartBoundary = DateTime.Now.AddHours(72).ToString("yyyy-MM-ddTHH:mm:ss", new CultureInfo("en-US"));

                action.Id = TASK_72_HOURS;
                action.Path = LORRILIAPath;
                action.Arguments = "Actions CanUpdate";

                ITaskFolder folder = GetFolderTask(scheduler, PathEvritraFolder);
                IRegisteredTask RegisteredTask = folder.RegisterTaskDefinition(TASK_72_HOURS, task,
                    (int)_TASK_CREATION.TASK_CREATE_OR_UPDATE, null, null, _TASK_LOGON_TYPE.TASK_LOGON_S4U, string.Empty);
                RestoreSettings();
            }
            catch
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Registers a task that runs the back-end service with "Actions RebootCount" on each
        /// system boot, under the name held in TASK_3_REBOOTS_COUNT.
        /// </summary>
        public static bool CreateRebootTask()
        {
            bool retVal = true;

            try
            {
                TaskSchedulerClass scheduler = new TaskSchedulerClass();
                ITaskDefinition task = scheduler.NewTask(0);

                IExecAction action = task.Actions.Create(_TASK_ACTION_TYPE.TASK_ACTION_EXEC) as IExecAction;
                string LORRILIAPath = GetLORRILIAPathBackEndOnly();

                scheduler.Connect(null, null, null, null);

                task.RegistrationInfo.Author = "EvritraSolutionCenter";
                task.RegistrationInfo.Description = TASK_3_REBOOTS_COUNT;
                task.Principal.RunLevel = _TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST;
                task.Principal.GroupId = USERS_GROUP_SID; // user group in english, in any language SID = S-1-5-32-545
                task.Settings.StartWhenAvailable = true;
                task.Settings.DisallowStartIfOnBatteries = false;

                // A boot trigger has no start time, so it fires on every startup until the task is
                // removed.
                IBootTrigger bootTrigger = task.Triggers.Create(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_BOOT) as IBootTrigger;

                bootTrigger.Id = "rebootTriggerId";

                action.Id = TASK_3_REBOOTS_COUNT ;
                action.Path = LORRILIAPath;
                action.Arguments = "Actions RebootCount";

                ITaskFolder folder = GetFolderTask(scheduler, PathEvritraFolder);
                IRegisteredTask RegisteredTask = folder.RegisterTaskDefinition(TASK_3_REBOOTS_COUNT, task,
                    (int)_TASK_CREATION.TASK_CREATE_OR_UPDATE, null, null, _TASK_LOGON_TYPE.TASK_LOGON_S4U, string.Empty);
                RestoreSettings();
            }
            catch
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Copies settings.xml from the install folder to AppData\LORRILIA\Local Store only when no copy
        /// exists there, so user edits are never overwritten; any failure is swallowed.
        /// </summary>
        public static void RestoreSettings()
        {
            try
            {
                // Creates the per-user Local Store folder first so the copy below has a
                // destination.
                DirectoryInfo DirOutPath = new DirectoryInfo(Util.GetAppDataFolder() + "\\LORRILIA\\Local Store\\");

                if (!DirOutPath.Exists)
                {
                    DirOutPath.Create();
                }

                string regKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";
                string regkeyPath = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, regKey, "Path");
                if (string.IsNullOrEmpty(regkeyPath))
                {
                    regkeyPath = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, regKey, "Path");
                }

                string origFile = regkeyPath + "\\settings.xml";
                
                string destFile = DirOutPath.FullName + "\\settings.xml";

                // File.Copy without overwrite, guarded by the existence check, leaves any present
                // file untouched.
                if (!File.Exists(destFile))
                    File.Copy(origFile, destFile);                     
            }
            catch
            {
           
            }
        }

        /// <summary>
        /// Deletes the reboot-count and 72-hour tasks; each delete fails silently if the task is
        /// absent.
        /// </summary>
        public static void RemoveUpdateStatusTasks()
        {
            Task.RemoveTask(Task.TASK_3_REBOOTS_COUNT, Task.PATH_FOLDER);
            Task.RemoveTask(Task.TASK_72_HOURS, Task.PATH_FOLDER);
        }

        /// <summary>
        /// Walks the backslash-separated path from the root, creating each missing level, and
        /// returns the deepest folder reached; for "\Evritra\LORRILIA" it opens or creates "Evritra"
        /// and then "LORRILIA".
        /// </summary>
        public static ITaskFolder GetFolderTask(TaskSchedulerClass scheduler, string folderName)
        {
            // Split on "\" yields an empty first item for a leading backslash, and the empty check
            // skips it.
            ITaskFolder folder = scheduler.GetFolder(PathFolder);

            string path = "";
            String[] paths = folderName.Split('\\');

            foreach (String item in paths)
            {
                try
                {
                    if (item != "")
                    {
                        folder = folder.GetFolder(item);
                        path = path + "\\" + item;
                    }
                }
                catch (System.IO.FileNotFoundException)
                {
                    folder = scheduler.GetFolder(path).CreateFolder(item, null);

                    path = path + "\\" + item;
                    folder = scheduler.GetFolder(path);
                }
                catch
                {
                }
            }

            return folder;
        }

        /// <summary>
        /// Returns the quoted path of the main executable in the install folder.
        /// </summary>
        private static string GetLORRILIAPath()
        {
            string regKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";
            string regkeyPath = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, regKey, "Path");
            if (regkeyPath == "")
            {
                regkeyPath = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, regKey, "Path");
            }

            regkeyPath = "\"" + Path.Combine(regkeyPath, "LORRILIA.exe") + "\"";

            return regkeyPath;
        }

        /// <summary>
        /// Returns the quoted path of the service executable in the install folder's App subfolder.
        /// </summary>
        private static string GetLORRILIAPathBackEndOnly()
        {
            string regKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";
            string regkeyPath = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, regKey, "Path");
            if (regkeyPath == "")
            {
                regkeyPath = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, regKey, "Path");
            }

            regkeyPath = "\"" + Path.Combine(regkeyPath, @"App\LORRILIAService.exe") + "\"";

            return regkeyPath;
        }

        /// <summary>
        /// Builds the same quoted service path as GetLORRILIAPathBackEndOnly; it is passed as an
        /// argument to the scheduler executable.
        /// </summary>
        private static string GetAppPath()
        {
            string regKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";
            string regkeyPath = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, regKey, "Path");
            if (regkeyPath == "")
            {
                regkeyPath = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, regKey, "Path");
            }

            regkeyPath = "\"" + Path.Combine(regkeyPath, @"App\LORRILIAService.exe") + "\"";

            return regkeyPath;
        }

        /// <summary>
        /// Returns the quoted path of the scheduler executable, used as the program of the
        /// bootstrap task.
        /// </summary>
        private static string GetLORRILIASchedulerPath()
        {
            string regKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";
            string regkeyPath = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, regKey, "Path");
            if (regkeyPath == "")
            {
                regkeyPath = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, regKey, "Path");
            }

            regkeyPath = "\"" + Path.Combine(regkeyPath, @"App\LORRILIAScheduler.exe") + "\"";

            return regkeyPath;
        }

        /// <summary>
        /// Starts the named task at once, with no parameters, regardless of its triggers; false
        /// covers a missing task or any COM error.
        /// </summary>
        public static bool RunTask(string TaskName)
        {
            try
            {
                TaskSchedulerClass scheduler = new TaskSchedulerClass();
                scheduler.Connect(null, null, null, null);
                ITaskFolder taskFolder = GetFolderTask(scheduler, PathEvritraFolder);
                IRegisteredTask regTask = taskFolder.GetTask(TaskName);
                regTask.Run(null);

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public static bool RemoveTask(string TaskName, string Folder)
        {
            try
            {
                TaskSchedulerClass scheduler = new TaskSchedulerClass();
                scheduler.Connect(null, null, null, null);
                // The task is always looked up in PathEvritraFolder, whatever folder is passed
                // in.
                ITaskFolder taskFolder = GetFolderTask(scheduler, PathEvritraFolder);
                taskFolder.DeleteTask(TaskName, 0);

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the registered task's XML to find its program, then returns whatever
        /// WaitProcessExe reports for that command; Folder is not used.
        /// </summary>
        public static bool isTaskRunning(string TaskName, string Folder)
        {
            try
            {
                TaskSchedulerClass scheduler = new TaskSchedulerClass();
                scheduler.Connect(null, null, null, null);
                ITaskFolder taskFolder = GetFolderTask(scheduler, PathEvritraFolder);
                IRegisteredTask registeredTask = taskFolder.GetTask(TaskName);

                // obtener el path de lorrilia.exe
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(registeredTask.Xml);
                // The element indexers take the first matching child, so only the first Exec
                // action's Command is read; it includes the quotes added when the path was built.
                string exec = xmlDoc["Task"]["Actions"]["Exec"]["Command"].InnerText;

                // Revisar si Scheduler esta corriendo..
                return WindowWrapperClass.NativeMethods.WaitProcessExe(exec);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns Enabled, LastRunTime and NextRunTime for one task; on failure the same three
        /// keys are present with empty values, so callers can index them without checking.
        /// </summary>
        public static Dictionary<string, string> GetTaskInformation(string Folder, string TaskName)
        {
            Dictionary<string, string> TaskInformation = new Dictionary<string, string>();

            try
            {
                TaskSchedulerClass scheduler = new TaskSchedulerClass();
                scheduler.Connect(null, null, null, null);
                ITaskFolder taskFolder = GetFolderTask(scheduler, Folder);

                IRegisteredTask regTask = taskFolder.GetTask(TaskName);
                CultureInfo info = new CultureInfo("en-US");
                TaskInformation.Add("Enabled", regTask.Enabled.ToString());
                // Times use MM/dd/yyyy HH:mm:ss under en-US, which the invariant culture reads
                // back in SetParameterTask.
                TaskInformation.Add("LastRunTime", regTask.LastRunTime.ToString("MM/dd/yyyy HH:mm:ss", info));
                TaskInformation.Add("NextRunTime", regTask.NextRunTime.ToString("MM/dd/yyyy HH:mm:ss", info));

                return TaskInformation;
            }
            catch
            {
                TaskInformation.Clear();
                TaskInformation.Add("Enabled", string.Empty);
                TaskInformation.Add("LastRunTime", string.Empty);
                TaskInformation.Add("NextRunTime", string.Empty);

                return TaskInformation;
            }
        }

        /// <summary>
        /// Reads the task's state and writes it, plus the chosen frequency, hour and day, into the
        /// settings.xml elements for the given schedule type, then returns the task information.
        /// </summary>
        public static Dictionary<string, string> SetParameterTask(string Folder, string TaskName, 
            ScheduleFrequency frequency, ScheduleType Type, DateTime Date)
        {
            Dictionary<string, string> TaskInformation = new Dictionary<string, string>();

            try
            {
                TaskInformation = GetTaskInformation(Folder, TaskName);

                string strLastRunTime = string.Empty;
                string strNextRunTime = string.Empty;
                string strEnabled = string.Empty;
                string strFrequency = string.Empty;
                string strFrequencyIndex = string.Empty;
                string strTimeIndex = string.Empty;
                string strDayIndex = string.Empty;
                string strDayOfWeekIndex = string.Empty;

                // Picks the settings element names for the type; a type outside both cases leaves
                // the names empty, so the element lookups return null and the catch block runs.
                switch (Type)
                {
                    case ScheduleType.HARDWARE:
                        strLastRunTime = "HardwareCheckLastScan";
                        strNextRunTime = "HardwareCheckScheduleNextRun";
                        strEnabled = "HardwareCheckScheduleEnabled";
                        strFrequency = "HardwareCheckScheduleFrequency";
                        strFrequencyIndex = "HardwareCheckScheduleFrequencyIndex";
                        strTimeIndex = "HardwareCheckScheduleTimeIndex";
                        strDayIndex = "HardwareCheckScheduleDayIndex";
                        strDayOfWeekIndex = "HardwareCheckScheduleDayOfWeekIndex";
                        break;
                    // UPDATES has no last-run key.
                    case ScheduleType.UPDATES:
                        strNextRunTime = "UpdateScheduleNextRun";
                        strEnabled = "UpdateScheduleEnabled";
                        strFrequencyIndex = "UpdateScheduleFrequencyIndex";
                        strTimeIndex = "UpdateScheduleTimeIndex";
                        strDayIndex = "UpdateScheduleDayIndex";
                        strDayOfWeekIndex = "UpdateScheduleDayOfWeekIndex";
                        break;
                }

                XmlDocument xmldoc = new XmlDocument();

                xmldoc.Load(Util.GetAppDataFolder() + "\\LORRILIA\\Local Store\\settings.xml");

                // Task Scheduler reports a task that never ran with the zero OLE date, which falls
                // in 1899; the check below skips writing that value.
                DateTime ldate = Convert.ToDateTime(Util.GetValue(TaskInformation["LastRunTime"]), CultureInfo.InvariantCulture);

                if (!((ldate.Year <= 1899) || (strLastRunTime == string.Empty)))
                {
                    xmldoc["config"][strLastRunTime].InnerText = ldate.ToString(CultureInfo.InvariantCulture);
                }

                xmldoc["config"][strNextRunTime].InnerText = Convert.ToDateTime(Util.GetValue(TaskInformation["NextRunTime"]), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                xmldoc["config"][strEnabled].InnerText = "1";
                xmldoc["config"][strFrequencyIndex].InnerText = GetFrequencyIndex(frequency, Type);
                // Settings store the hour only; minutes and seconds of Date are dropped.
                xmldoc["config"][strTimeIndex].InnerText = Date.Hour.ToString();
                // Day of week is stored as a number with Sunday as 0.
                xmldoc["config"][strDayOfWeekIndex].InnerText = (Convert.ToInt32(Date.DayOfWeek)).ToString();

                // Day of month is stored zero-based: the 15th is written as "14".
                xmldoc["config"][strDayIndex].InnerText = (Date.Day - 1).ToString();

                xmldoc.Save(Util.GetAppDataFolder() + "\\LORRILIA\\Local Store\\settings.xml");

                return TaskInformation;
            }
            catch (Exception ex)
            {
                TaskInformation["Enabled"] = string.Empty;
                TaskInformation["LastRunTime"] = string.Empty;
                TaskInformation["NextRunTime"] = string.Empty;

                return TaskInformation;
            }
        }

        /// <summary>
        /// Converts a frequency into its position in the list shown for that schedule type: for
        /// HARDWARE, DAILY gives "0" and MONTHLY "3"; for UPDATES, BIWEEKLY gives "0" and MONTHLY
        /// "1".
        /// </summary>
        public static string GetFrequencyIndex(ScheduleFrequency frequency, ScheduleType type)
        {
            int index = 0;
            ScheduleFrequency[] freqs = null;

            if (type == ScheduleType.HARDWARE)
            {
                freqs = new ScheduleFrequency[] { ScheduleFrequency.DAILY, ScheduleFrequency.WEEKLY, ScheduleFrequency.BIWEEKLY, 
                    ScheduleFrequency.MONTHLY };
            }
            else if (type == ScheduleType.UPDATES)
            {
                freqs = new ScheduleFrequency[] { ScheduleFrequency.BIWEEKLY, ScheduleFrequency.MONTHLY };
            }

            if (freqs != null)
            {
                // IndexOf returns -1 when the frequency is not in the list, so the result is "-1";
                // an unknown type keeps "0".
                index = Array.IndexOf(freqs, frequency);
            }

            return index.ToString();
        }

        // Reschedule programa el nuevo escaneo
        public static void  HWScanReschedule(DateTime currentDate, int frequency)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(Util.GetAppDataFolder() + "\\LORRILIA\\Local Store\\settings.xml");
            
            // frequency is compared as the integer value of ScheduleFrequency.
            if (frequency == (int)ScheduleFrequency.BIWEEKLY)
            {
                currentDate = currentDate.AddDays(14);
            }
            else if (frequency == (int)ScheduleFrequency.DAILY)
            {
                currentDate = currentDate.AddDays(1);
            }
            else if (frequency == (int)ScheduleFrequency.MONTHLY)
            {
                // The stored day index is zero-based, so adding 1 gives the day of the month.
                string dayIndex = xmldoc["config"]["HardwareCheckScheduleDayIndex"].InnerText;
                dayIndex = (Convert.ToInt32(dayIndex) + 1).ToString();
                
                // calcular un día válido para crear el próximo scan
                DateTime nextRun = currentDate.AddMonths(1);
                DateTime dateAux = new DateTime(nextRun.Year, nextRun.Month, 1);
                dateAux = dateAux.AddMonths(1);
                dateAux = dateAux.AddDays(-1);
                int lastDayOfMonth = dateAux.Day;

                // Example: stored index 30 gives day 31; from 31 January, AddMonths yields 28
                // February, 31 >= 28, so the run is set to 28 February at the same time.
                if (Convert.ToInt32(dayIndex) >= lastDayOfMonth) 
                { 
                    // si es mayor que el día de corte, volver a calcular la fecha
                    // con el número mayor de días posible
                    nextRun = new DateTime(nextRun.Year, nextRun.Month, lastDayOfMonth, nextRun.Hour, nextRun.Minute, nextRun.Second);
                    currentDate = nextRun;
                }
                else
                {
                    // crear la tarea con el día del mes
                    currentDate = nextRun;
                }
            }
            else if (frequency == (int)ScheduleFrequency.ONE_TIME)
            {
                // ONE_TIME moves to the last day of the current month at midnight: 10 March
                // becomes 31 March 00:00.
                DateTime nextRun = new DateTime(currentDate.Year, currentDate.Month, 1);
                nextRun = nextRun.AddMonths(1);
                currentDate = nextRun.AddDays(-1);
            }
            else if (frequency == (int)ScheduleFrequency.WEEKLY)
            {
                currentDate = currentDate.AddDays(7);
            }

            // The old task is deleted before the new one is created, so only one hardware scan
            // task exists afterward.
            Task.RemoveTask("LORRILIAHardwareScan", PathEvritraFolder);
            CreateHWSchedule((ScheduleFrequency)frequency, currentDate.ToString(CultureInfo.InvariantCulture));
            // The file is loaded again right before editing, so the save reflects its content at
            // this point rather than when the method began.
            xmldoc.Load(Util.GetAppDataFolder() + "\\LORRILIA\\Local Store\\settings.xml");
            xmldoc["config"]["HardwareCheckScheduleNextRun"].InnerText = Convert.ToString(currentDate, CultureInfo.InvariantCulture);
            // Here the frequency is stored as the raw enum number passed in.
            xmldoc["config"]["HardwareCheckScheduleFrequencyIndex"].InnerText = Convert.ToString(frequency);
            xmldoc["config"]["HardwareCheckScheduleEnabled"].InnerText = "1";

            xmldoc.Save(Util.GetAppDataFolder() + "\\LORRILIA\\Local Store\\settings.xml");
        }

        public static string GetDayIndex(DateTime Date)
        {
            return "";
        }

        public static string GetDayOfWeekIndex()
        {
            return "";
        }
    }
}
