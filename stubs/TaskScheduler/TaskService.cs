// STAND-IN for the Windows Task Scheduler as the TaskScheduler package exposes it, which throws
// NotSupportedException off Windows. Only the members the installer calls. A registered task is
// kept as an XML file in <CommonApplicationData>/TaskScheduler/<name>.xml, so it can be seen and
// deleted; nothing runs it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskLogonType { None, Password, S4U, InteractiveToken, Group, ServiceAccount, InteractiveTokenOrPassword }
    public enum TaskRunLevel { LUA, Highest }
    public enum TaskCreation { Create = 2, Update = 4, CreateOrUpdate = 6 }

    public class RegistrationInfo
    {
        public string Description { get; set; }
    }

    public class TaskPrincipal
    {
        public string UserId { get; set; }
        public TaskLogonType LogonType { get; set; }
        public TaskRunLevel RunLevel { get; set; }
    }

    public abstract class Trigger
    {
        internal abstract XElement ToXml();
    }

    public class DailyTrigger : Trigger
    {
        public short DaysInterval { get; set; } = 1;
        internal override XElement ToXml() { return new XElement("CalendarTrigger", new XElement("ScheduleByDay", new XElement("DaysInterval", DaysInterval))); }
    }

    public abstract class Action
    {
        internal abstract XElement ToXml();
    }

    public class ExecAction : Action
    {
        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }

        public ExecAction(string path, string arguments = null, string workingDirectory = null)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }
        internal override XElement ToXml() { return new XElement("Exec", new XElement("Command", Path), new XElement("Arguments", Arguments), new XElement("WorkingDirectory", WorkingDirectory)); }
    }

    public class TaskDefinition
    {
        public RegistrationInfo RegistrationInfo { get; } = new RegistrationInfo();
        public TaskPrincipal Principal { get; } = new TaskPrincipal();
        public List<Trigger> Triggers { get; } = new List<Trigger>();
        public List<Action> Actions { get; } = new List<Action>();
    }

    public class Task
    {
        public string Name { get; }
        public string Xml { get; }
        internal Task(string name, string xml) { Name = name; Xml = xml; }
    }

    public class TaskFolder
    {
        internal static string FolderPath
        {
            get { return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TaskScheduler"); }
        }

        internal static string TaskPath(string name)
        {
            return System.IO.Path.Combine(FolderPath, name + ".xml");
        }

        /// <summary>
        /// The password argument is ignored here and nothing is handed to Windows: the task is only
        /// serialized, while the real method registers it with the Task Scheduler service under the
        /// given account and password. Only the Update bit of createType is checked.
        /// </summary>
        public Task RegisterTaskDefinition(string path, TaskDefinition definition, TaskCreation createType, string userId, string password = null, TaskLogonType logonType = TaskLogonType.S4U)
        {
            var xml = new XElement("Task",
                new XElement("RegistrationInfo", new XElement("Description", definition.RegistrationInfo.Description)),
                new XElement("Principals", new XElement("Principal", new XElement("UserId", userId), new XElement("LogonType", logonType), new XElement("RunLevel", definition.Principal.RunLevel))),
                new XElement("Triggers", definition.Triggers.ConvertAll(t => t.ToXml())),
                new XElement("Actions", definition.Actions.ConvertAll(a => a.ToXml())));
            string file = TaskPath(path);
            if (File.Exists(file) && (createType & TaskCreation.Update) == 0)
                throw new IOException("The task already exists: " + path);
            Directory.CreateDirectory(FolderPath);
            File.WriteAllText(file, xml.ToString());
            return new Task(path, xml.ToString());
        }

        public void DeleteTask(string name, bool exceptionOnNotExists = true)
        {
            string file = TaskPath(name);
            if (!File.Exists(file))
            {
                if (exceptionOnNotExists)
                    throw new FileNotFoundException("The task does not exist: " + name);
                return;
            }
            File.Delete(file);
        }
    }

    public class TaskService : IDisposable
    {
        public TaskFolder RootFolder { get; } = new TaskFolder();

        public TaskDefinition NewTask()
        {
            return new TaskDefinition();
        }

        public Task GetTask(string taskPath)
        {
            string file = TaskFolder.TaskPath(taskPath);
            return File.Exists(file) ? new Task(taskPath, File.ReadAllText(file)) : null;
        }

        /// <summary>
        /// Does nothing in this stub, because it holds no connection; the real TaskService releases
        /// its connection to the Task Scheduler when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
