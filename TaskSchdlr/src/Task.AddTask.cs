using System;
using System.Globalization;
using Entity;
using TaskScheduler;

namespace TaskSchdlr
{
    public static partial class Task
    {
        /// <summary>
        /// Connects the scheduler and gives a new task definition by Evritra, described by TaskName and
        /// run at the highest level.
        /// </summary>
        private static ITaskDefinition NewTaskDefinition(TaskSchedulerClass scheduler, string TaskName)
        {
            scheduler.Connect(null, null, null, null);
            ITaskDefinition taskDefinition = scheduler.NewTask(0);
            taskDefinition.RegistrationInfo.Author = "Evritra";
            taskDefinition.RegistrationInfo.Description = TaskName;
            taskDefinition.Principal.RunLevel = _TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST;
            return taskDefinition;
        }

        /// <summary>
        /// Registers TaskName in Folder: one trigger of TriggerType starting at Start (DaysInterval is the
        /// day or week interval, DaysOfWeek and DaysOfMonth the bit masks Task.cs builds) and one action
        /// running Executable with Arguments; then records the schedule in settings.xml. False on failure.
        /// </summary>
        public static bool AddTask(string TaskName, string Executable, string Arguments, _TASK_TRIGGER_TYPE2 TriggerType,
            string TriggerId, DateTime Start, _TASK_ACTION_TYPE ActionType, short DaysInterval, short DaysOfWeek,
            int DaysOfMonth, string ActionId, string Folder, ScheduleType Type, ScheduleFrequency Frequency)
        {
            try
            {
                TaskSchedulerClass scheduler = new TaskSchedulerClass();
                ITaskDefinition taskDefinition = NewTaskDefinition(scheduler, TaskName);
                taskDefinition.Settings.StartWhenAvailable = true;
                taskDefinition.Settings.DisallowStartIfOnBatteries = false;

                ITrigger trigger = taskDefinition.Triggers.Create(TriggerType);
                trigger.Id = TriggerId;
                trigger.StartBoundary = Start.ToString("yyyy-MM-ddTHH:mm:ss", new CultureInfo("en-US"));
                switch (TriggerType)
                {
                    case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY:
                        ((IDailyTrigger)trigger).DaysInterval = DaysInterval;
                        break;
                    case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY:
                        ((IWeeklyTrigger)trigger).WeeksInterval = DaysInterval;
                        ((IWeeklyTrigger)trigger).DaysOfWeek = DaysOfWeek;
                        break;
                    case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY:
                        ((IMonthlyTrigger)trigger).DaysOfMonth = DaysOfMonth;
                        break;
                }

                IExecAction execAction = taskDefinition.Actions.Create(ActionType) as IExecAction;
                execAction.Id = ActionId;
                execAction.Path = Executable;
                execAction.Arguments = Arguments;
                ITaskFolder taskFolder = GetFolderTask(scheduler, Folder);
                taskFolder.RegisterTaskDefinition(TaskName, taskDefinition, (int)_TASK_CREATION.TASK_CREATE_OR_UPDATE, null, null, _TASK_LOGON_TYPE.TASK_LOGON_NONE, "");

                SetParameterTask(Folder, TaskName, Frequency, Type, Start);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
