// Stand-in for the Windows Task Scheduler: a registered task (see TaskService.cs). Run starts the
// task's actions and records the run time; under Mono a .exe is started as `mono <exe> <args>` from
// the current working folder (this project's programs read their settings relative to it).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public sealed class Task : IDisposable
    {
        private readonly string _file;

        internal Task(TaskFolder folder, string name, string file, TaskDefinition definition = null)
        {
            Folder = folder;
            Name = name;
            _file = file;
            if (definition == null)
            {
                XElement stored = XElement.Load(file);
                definition = TaskDefinition.FromXml(stored.ToString());
                LastRunTime = (DateTime?)stored.Attribute("LastRunTime") ?? DateTime.MinValue;
            }
            Definition = definition;
        }

        public TaskFolder Folder { get; }

        public string Name { get; }

        public string Path => Folder.Path.TrimEnd('\\') + "\\" + Name;

        public TaskDefinition Definition { get; internal set; }

        public DateTime LastRunTime { get; internal set; }

        /// <summary>The earliest coming start of the triggers; DateTime.MinValue when disabled or none.</summary>
        public DateTime NextRunTime
        {
            get
            {
                if (!Definition.Settings.Enabled || Definition.Triggers.Count == 0) return DateTime.MinValue;
                return Definition.Triggers.Min(t => t.NextStart(DateTime.Now));
            }
        }

        internal void Save()
        {
            XElement xml = XElement.Parse(Definition.XmlText);
            if (LastRunTime != DateTime.MinValue) xml.SetAttributeValue("LastRunTime", LastRunTime);
            xml.Save(_file);
        }

        public void Run()
        {
            foreach (ExecAction action in Definition.Actions.OfType<ExecAction>())
            {
                string exe = action.Path.Trim('"');
                var psi = new ProcessStartInfo(exe, action.Arguments ?? "") { UseShellExecute = false, WorkingDirectory = action.WorkingDirectory ?? "" };
                if (Type.GetType("Mono.Runtime") != null)
                {
                    if (exe.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                    {
                        psi.FileName = "mono";
                        psi.Arguments = "\"" + System.IO.Path.GetFullPath(exe) + "\" " + action.Arguments;
                    }
                    psi.WorkingDirectory = Directory.GetCurrentDirectory();
                }
                Process.Start(psi)?.Dispose();
            }
            LastRunTime = DateTime.Now;
            Save();
        }

        /// <summary>Shows the task's properties; true when they were changed and registered again.</summary>
        public bool ShowEditor() => TaskPropertiesControl.ShowDialog(this);

        public void Dispose()
        {
        }
    }
}
