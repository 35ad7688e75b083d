// Stands in for the Windows Task Scheduler COM library (taskschd.dll interop, namespace TaskScheduler); only the members the code calls, the interop's interfaces written as classes. Data in $STUBS_DATA (env STUBS_DATA, default <ApplicationData>/stubs): each folder is a directory under tasks/ and each task a Windows task XML file tasks/<folder path>/<name>.xml; Run records its time in <name>.lastrun beside it.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace TaskScheduler
{
    public enum _TASK_TRIGGER_TYPE2 { TASK_TRIGGER_TIME = 1, TASK_TRIGGER_DAILY = 2, TASK_TRIGGER_WEEKLY = 3, TASK_TRIGGER_MONTHLY = 4, TASK_TRIGGER_BOOT = 8, TASK_TRIGGER_LOGON = 9 }
    public enum _TASK_ACTION_TYPE { TASK_ACTION_EXEC = 0 }
    public enum _TASK_RUNLEVEL { TASK_RUNLEVEL_HIGHEST = 1 }
    public enum _TASK_CREATION { TASK_CREATE_OR_UPDATE = 6 }
    public enum _TASK_LOGON_TYPE { TASK_LOGON_NONE = 0, TASK_LOGON_S4U = 2 }

    public class TaskSchedulerClass
    {
        /// <summary>There is nothing to connect to; NewTask works before Connect too.</summary>
        public void Connect(object serverName, object user, object domain, object password) { }
        public ITaskDefinition NewTask(uint flags)
        {
            XmlDocument task = new XmlDocument();
            task.LoadXml("<Task version=\"1.2\" xmlns=\"http://schemas.microsoft.com/windows/2004/02/mit/task\"><RegistrationInfo/><Triggers/>"
                + "<Principals><Principal id=\"Author\"/></Principals><Settings/><Actions Context=\"Author\"/></Task>");
            return new ITaskDefinition(task.DocumentElement);
        }
        /// <summary>
        /// Like NewTask, this needs no Connect here, unlike the real library.
        /// </summary>
        public ITaskFolder GetFolder(string path) { return new ITaskFolder(path); }
    }

    /// <summary>An element of the task XML that a definition object writes into.</summary>
    public abstract class TaskXmlNode
    {
        internal readonly XmlElement Element;
        internal TaskXmlNode(XmlElement element) { Element = element; }

        /// <summary>The element at the '/'-separated path below this one, created where missing.</summary>
        internal XmlElement Child(string path)
        {
            XmlElement e = Element;
            foreach (string name in path.Split('/'))
                e = e[name] ?? Add(e, name);
            return e;
        }

        internal void Set(string path, string value) { if (value != null) Child(path).InnerText = value; }
        internal static XmlElement Add(XmlElement parent, string name) { return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name, parent.NamespaceURI)); }
    }

    public class ITaskDefinition : TaskXmlNode
    {
        internal ITaskDefinition(XmlElement e) : base(e) { }
        public IRegistrationInfo RegistrationInfo { get { return new IRegistrationInfo(Element["RegistrationInfo"]); } }
        public IPrincipal Principal { get { return new IPrincipal(Child("Principals/Principal")); } }
        public ITaskSettings Settings { get { return new ITaskSettings(Element["Settings"]); } }
        public ITriggerCollection Triggers { get { return new ITriggerCollection(Element["Triggers"]); } }
        public IActionCollection Actions { get { return new IActionCollection(Element["Actions"]); } }
    }

    public class IRegistrationInfo : TaskXmlNode
    {
        internal IRegistrationInfo(XmlElement e) : base(e) { }
        public string Author { set { Set("Author", value); } }
        public string Description { set { Set("Description", value); } }
    }

    public class IPrincipal : TaskXmlNode
    {
        internal IPrincipal(XmlElement e) : base(e) { }
        public _TASK_RUNLEVEL RunLevel { set { Set("RunLevel", value == _TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST ? "HighestAvailable" : "LeastPrivilege"); } }
        public string GroupId { set { Set("GroupId", value); } }
    }

    public class ITaskSettings : TaskXmlNode
    {
        internal ITaskSettings(XmlElement e) : base(e) { }
        public bool StartWhenAvailable { set { Set("StartWhenAvailable", XmlConvert.ToString(value)); } }
        public bool DisallowStartIfOnBatteries { set { Set("DisallowStartIfOnBatteries", XmlConvert.ToString(value)); } }
    }

    public class ITriggerCollection : TaskXmlNode
    {
        internal ITriggerCollection(XmlElement e) : base(e) { }
        public ITrigger Create(_TASK_TRIGGER_TYPE2 type)
        {
            switch (type)
            {
                case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY: return new IDailyTrigger(Add(Element, "CalendarTrigger"));
                case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY: return new IWeeklyTrigger(Add(Element, "CalendarTrigger"));
                case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY: return new IMonthlyTrigger(Add(Element, "CalendarTrigger"));
                case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_LOGON: return new ILogonTrigger(Add(Element, "LogonTrigger"));
                case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_TIME: return new ITimeTrigger(Add(Element, "TimeTrigger"));
                // Every type not handled above, not only TASK_TRIGGER_BOOT, becomes a boot trigger
                // here; the real collection creates a trigger of the requested type.
                default: return new IBootTrigger(Add(Element, "BootTrigger"));
            }
        }
    }

    public class ITrigger : TaskXmlNode
    {
        internal ITrigger(XmlElement e) : base(e) { }
        public string Id { set { Element.SetAttribute("id", value); } }
        public string StartBoundary { set { Set("StartBoundary", value); } }
    }

    public class IDailyTrigger : ITrigger
    {
        internal IDailyTrigger(XmlElement e) : base(e) { }
        public short DaysInterval { set { Set("ScheduleByDay/DaysInterval", value.ToString()); } }
    }

    public class IWeeklyTrigger : ITrigger
    {
        internal IWeeklyTrigger(XmlElement e) : base(e) { }
        public short WeeksInterval { set { Set("ScheduleByWeek/WeeksInterval", value.ToString()); } }
        /// <summary>Bit n is day n of the week, Sunday being 0.</summary>
        public short DaysOfWeek
        {
            set
            {
                XmlElement days = Child("ScheduleByWeek/DaysOfWeek");
                days.RemoveAll();
                for (int i = 0; i < 7; i++)
                    if ((value >> i & 1) != 0) Add(days, ((DayOfWeek)i).ToString());
            }
        }
    }

    public class IMonthlyTrigger : ITrigger
    {
        internal IMonthlyTrigger(XmlElement e) : base(e) { }
        /// <summary>Bit n-1 is day n of the month.</summary>
        public int DaysOfMonth
        {
            set
            {
                XmlElement days = Child("ScheduleByMonth/DaysOfMonth");
                days.RemoveAll();
                for (int i = 0; i < 31; i++)
                    if ((value >> i & 1) != 0) Add(days, "Day").InnerText = (i + 1).ToString();
            }
        }
    }

    public class ILogonTrigger : ITrigger
    {
        internal ILogonTrigger(XmlElement e) : base(e) { }
        public string UserId { set { Set("UserId", value); } }
    }

    public class ITimeTrigger : ITrigger { internal ITimeTrigger(XmlElement e) : base(e) { } }
    public class IBootTrigger : ITrigger { internal IBootTrigger(XmlElement e) : base(e) { } }

    public class IActionCollection : TaskXmlNode
    {
        internal IActionCollection(XmlElement e) : base(e) { }
        public IAction Create(_TASK_ACTION_TYPE type) { return new IExecAction(Add(Element, "Exec")); }
    }

    public class IAction : TaskXmlNode
    {
        internal IAction(XmlElement e) : base(e) { }
        public string Id { set { Element.SetAttribute("id", value); } }
    }

    public class IExecAction : IAction
    {
        internal IExecAction(XmlElement e) : base(e) { }
        public string Path { set { Set("Command", value); } }
        public string Arguments { set { Set("Arguments", value); } }
    }

    /// <summary>A folder path such as \Evritra\LORRILIA; "\" or "" is the root.</summary>
    public class ITaskFolder
    {
        private readonly string path, dir;

        internal ITaskFolder(string path)
        {
            string root = StubsData.PathOf("tasks");
            Directory.CreateDirectory(root);
            this.path = path.TrimEnd('\\');
            dir = path.Split('\\').Where(p => p != "").Aggregate(root, Path.Combine);
            if (!Directory.Exists(dir))
                throw new FileNotFoundException("The system cannot find the file specified.", path);
        }

        public ITaskFolder GetFolder(string path) { return new ITaskFolder(path.StartsWith("\\") ? path : this.path + "\\" + path); }

        public ITaskFolder CreateFolder(string subFolderName, object sddl)
        {
            // An existing folder is reused without error and sddl is ignored; the real call fails
            // when the folder already exists.
            Directory.CreateDirectory(Path.Combine(dir, subFolderName));
            return GetFolder(subFolderName);
        }

        public IRegisteredTask GetTask(string path) { return new IRegisteredTask(Path.Combine(dir, path + ".xml")); }

        public void DeleteTask(string name, int flags)
        {
            IRegisteredTask task = GetTask(name);
            File.Delete(task.TaskFile);
            File.Delete(task.LastRunFile);
        }

        public IRegisteredTask RegisterTaskDefinition(string path, ITaskDefinition definition, int flags, object userId, object password, _TASK_LOGON_TYPE logonType, object sddl)
        {
            // The definition is saved as it stands: flags, user, password, logon type and sddl are
            // ignored, nothing is validated, and an existing task is overwritten.
            definition.Element.OwnerDocument.Save(Path.Combine(dir, path + ".xml"));
            return GetTask(path);
        }
    }

    public class IRegisteredTask
    {
        private static readonly DateTime Never = new DateTime(1899, 12, 30);
        internal readonly string TaskFile;
        internal string LastRunFile { get { return Path.ChangeExtension(TaskFile, ".lastrun"); } }

        internal IRegisteredTask(string file)
        {
            if (!File.Exists(file))
                throw new FileNotFoundException("The system cannot find the file specified.", file);
            TaskFile = file;
        }

        private XmlElement Task { get { XmlDocument doc = new XmlDocument(); doc.Load(TaskFile); return doc.DocumentElement; } }

        public string Xml { get { return File.ReadAllText(TaskFile); } }

        public bool Enabled { get { XmlElement settings = Task["Settings"]; return settings == null || settings["Enabled"] == null || settings["Enabled"].InnerText != "false"; } }

        /// <summary>When Run last started the task; 12/30/1899 when it never has.</summary>
        public DateTime LastRunTime
        {
            get { return File.Exists(LastRunFile) ? DateTime.Parse(File.ReadAllText(LastRunFile), CultureInfo.InvariantCulture) : Never; }
        }

        /// <summary>The earliest start of the time and calendar triggers from now on; 12/30/1899 when none (or disabled).</summary>
        public DateTime NextRunTime
        {
            get
            {
                DateTime now = DateTime.Now, next = DateTime.MaxValue;
                foreach (XmlElement trigger in Task["Triggers"].ChildNodes.OfType<XmlElement>().Where(t => t["StartBoundary"] != null))
                {
                    DateTime start = DateTime.Parse(trigger["StartBoundary"].InnerText, CultureInfo.InvariantCulture);
                    if (trigger.Name == "TimeTrigger")
                    {
                        if (start >= now && start < next) next = start;
                        continue;
                    }
                    if (trigger.Name != "CalendarTrigger")
                        continue;
                    DateTime run = start >= now ? start : now.Date + start.TimeOfDay;
                    // Only time and calendar triggers count, and a calendar trigger is searched
                    // day by day for at most 800 days; EndBoundary, months and repetition are not
                    // read.
                    for (int i = 0; i < 800 && run < next; i++, run = run.AddDays(1))
                        if (run >= now && Fires(trigger, start, run)) { next = run; break; }
                }
                return next == DateTime.MaxValue || !Enabled ? Never : next;
            }
        }

        /// <summary>Whether the calendar trigger that began at start fires on run's day.</summary>
        private static bool Fires(XmlElement trigger, DateTime start, DateTime run)
        {
            int days = (run.Date - start.Date).Days;
            XmlElement s;
            if ((s = trigger["ScheduleByDay"]) != null)
                return days % Interval(s["DaysInterval"]) == 0;
            if ((s = trigger["ScheduleByWeek"]) != null)
                return s["DaysOfWeek"] != null && s["DaysOfWeek"][run.DayOfWeek.ToString()] != null
                    && (days + (int)start.DayOfWeek) / 7 % Interval(s["WeeksInterval"]) == 0;
            if ((s = trigger["ScheduleByMonth"]) != null)
                return s["DaysOfMonth"] != null && s["DaysOfMonth"].ChildNodes.Cast<XmlNode>().Any(d => d.InnerText == run.Day.ToString());
            return days == 0;
        }

        private static int Interval(XmlElement e) { return e == null ? 1 : int.Parse(e.InnerText); }

        /// <summary>
        /// Starts the Exec action's command. One that cannot be started leaves no trace: Run still returns
        /// and LastRunTime keeps its value.
        /// </summary>
        public void Run(object parameters)
        {
            XmlElement exec = Task["Actions"]["Exec"];
            ProcessStartInfo info = new ProcessStartInfo(exec["Command"].InnerText.Trim('"').Replace('\\', Path.DirectorySeparatorChar),
                exec["Arguments"] == null ? "" : exec["Arguments"].InnerText);
            info.UseShellExecute = false;
            try
            {
                // The parameters are ignored and only the first Exec action is started, directly
                // as a child of this process with no working directory set, rather than by the
                // service under the task's principal.
                Process.Start(info).Dispose();
            }
            catch (Win32Exception)
            {
                return;
            }
            File.WriteAllText(LastRunFile, DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
        }
    }
}
