// Stand-in for the Windows Task Scheduler: a task's definition (registration info, principal,
// settings, triggers, actions) and its XML text, which is how a task is stored and copied.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    [Flags]
    public enum DaysOfTheWeek : short { Sunday = 1, Monday = 2, Tuesday = 4, Wednesday = 8, Thursday = 16, Friday = 32, Saturday = 64, AllDays = 127 }

    public sealed class TaskDefinition
    {
        public RegistrationInfo RegistrationInfo { get; } = new RegistrationInfo();
        public TaskPrincipal Principal { get; } = new TaskPrincipal();
        public TaskSettings Settings { get; } = new TaskSettings();
        public TriggerCollection Triggers { get; } = new TriggerCollection();
        public ActionCollection Actions { get; } = new ActionCollection();

        /// <summary>
        /// This XML has no namespace and writes Priority by its enum name. Task Scheduler XML puts
        /// its elements in the task namespace and gives Priority as a number from 0 to 10, so XML
        /// exported from Windows fails in FromXml. XmlText can only be read here; in the library it
        /// can also be set.
        /// </summary>
        public string XmlText
        {
            get
            {
                var settings = new XElement("Settings",
                    typeof(TaskSettings).GetProperties().Where(p => p.PropertyType == typeof(bool))
                        .Select(p => new XElement(p.Name, p.GetValue(Settings))),
                    new XElement("ExecutionTimeLimit", XmlConvert.ToString(Settings.ExecutionTimeLimit)),
                    new XElement("Priority", Settings.Priority),
                    new XElement("Compatibility", Settings.Compatibility),
                    new XElement("IdleSettings",
                        new XElement("Duration", XmlConvert.ToString(Settings.IdleSettings.IdleDuration)),
                        new XElement("WaitTimeout", XmlConvert.ToString(Settings.IdleSettings.WaitTimeout))));
                return new XElement("Task",
                    new XElement("RegistrationInfo",
                        new XElement("Author", RegistrationInfo.Author), new XElement("Description", RegistrationInfo.Description)),
                    new XElement("Principal",
                        new XElement("UserId", Principal.UserId), new XElement("LogonType", Principal.LogonType), new XElement("RunLevel", Principal.RunLevel)),
                    settings,
                    new XElement("Triggers", Triggers.Select(t => t.ToXml())),
                    new XElement("Actions", Actions.OfType<ExecAction>().Select(a => new XElement("Exec",
                        new XElement("Command", a.Path), new XElement("Arguments", a.Arguments), new XElement("WorkingDirectory", a.WorkingDirectory))))
                ).ToString();
            }
        }

        internal static TaskDefinition FromXml(string xml)
        {
            XElement x = XElement.Parse(xml);
            var d = new TaskDefinition();
            d.RegistrationInfo.Author = (string)x.Element("RegistrationInfo").Element("Author");
            d.RegistrationInfo.Description = (string)x.Element("RegistrationInfo").Element("Description");
            XElement p = x.Element("Principal");
            d.Principal.UserId = (string)p.Element("UserId");
            d.Principal.LogonType = (TaskLogonType)Enum.Parse(typeof(TaskLogonType), (string)p.Element("LogonType"));
            d.Principal.RunLevel = (TaskRunLevel)Enum.Parse(typeof(TaskRunLevel), (string)p.Element("RunLevel"));
            XElement s = x.Element("Settings");
            foreach (PropertyInfo pi in typeof(TaskSettings).GetProperties().Where(pi => pi.PropertyType == typeof(bool)))
            {
                pi.SetValue(d.Settings, (bool)s.Element(pi.Name));
            }
            d.Settings.ExecutionTimeLimit = XmlConvert.ToTimeSpan((string)s.Element("ExecutionTimeLimit"));
            d.Settings.Priority = (ProcessPriorityClass)Enum.Parse(typeof(ProcessPriorityClass), (string)s.Element("Priority"));
            d.Settings.Compatibility = (TaskCompatibility)Enum.Parse(typeof(TaskCompatibility), (string)s.Element("Compatibility"));
            d.Settings.IdleSettings.IdleDuration = XmlConvert.ToTimeSpan((string)s.Element("IdleSettings").Element("Duration"));
            d.Settings.IdleSettings.WaitTimeout = XmlConvert.ToTimeSpan((string)s.Element("IdleSettings").Element("WaitTimeout"));
            d.Triggers.AddRange(x.Element("Triggers").Elements().Select(Trigger.FromXml));
            d.Actions.AddRange(x.Element("Actions").Elements("Exec").Select(e =>
                new ExecAction((string)e.Element("Command"), (string)e.Element("Arguments"), (string)e.Element("WorkingDirectory"))));
            return d;
        }
    }

    public sealed class RegistrationInfo
    {
        public string Author { get; set; }
        public string Description { get; set; }
    }

    public sealed class TaskPrincipal
    {
        public string UserId { get; set; }
        public TaskLogonType LogonType { get; set; } = TaskLogonType.InteractiveToken;
        public TaskRunLevel RunLevel { get; set; }
    }

    /// <summary>The boolean properties are the task's settings flags.</summary>
    public sealed class TaskSettings
    {
        public bool Enabled { get; set; } = true;
        public bool AllowDemandStart { get; set; } = true;
        public bool AllowHardTerminate { get; set; } = true;
        public bool StartWhenAvailable { get; set; }
        public bool RunOnlyIfIdle { get; set; }
        public bool WakeToRun { get; set; }
        public bool Hidden { get; set; }
        public TimeSpan ExecutionTimeLimit { get; set; } = TimeSpan.FromDays(3);
        public ProcessPriorityClass Priority { get; set; } = ProcessPriorityClass.Normal;
        public TaskCompatibility Compatibility { get; set; } = TaskCompatibility.V2;
        public IdleSettings IdleSettings { get; } = new IdleSettings();
    }

    public sealed class IdleSettings
    {
        public TimeSpan IdleDuration { get; set; } = TimeSpan.FromMinutes(10);
        public TimeSpan WaitTimeout { get; set; } = TimeSpan.FromHours(1);
    }

    public abstract class Action
    {
    }

    public sealed class ExecAction : Action
    {
        public ExecAction(string path = null, string arguments = null, string workingDirectory = null)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
    }

    public sealed class ActionCollection : List<Action>
    {
    }

    public sealed class TriggerCollection : List<Trigger>
    {
    }
}
