using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Obridor.Workflow.Connections;
using Obridor.Workflow.Core;
using log4net;

namespace Obridor.Workflow.Tasks
{
    /// <summary>
    /// The tasks of the workflow file: Workflow/Tasks/&lt;SPTask|SDTTask|EXETask|VBSTask&gt;, each
    /// holding one element per public string, bool or int member of its class (Name, Timeout,
    /// AdditionalParams, ConnectionName, StoredProc, SourceValue, bOverwrite, Filename, ...).
    /// </summary>
    public class TaskCollection : IEnumerable
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Workflow.Core");

        private readonly List<Task> _tasks = new List<Task>();
        private string _workflowFile = string.Empty;

        public int Count { get { return _tasks.Count; } }

        public Task this[int index] { get { return _tasks[index]; } }

        /// <summary>
        /// The task of that name, or null.
        /// </summary>
        public Task this[string name] { get { return _tasks.Find(t => t.Name == name); } }

        public IEnumerator GetEnumerator()
        {
            return _tasks.GetEnumerator();
        }

        /// <summary>
        /// Loads the tasks and binds each to its connections by name.
        /// </summary>
        public int Load(string workflowFile, ConnectionCollection connections)
        {
            _tasks.Clear();
            _workflowFile = workflowFile;
            try
            {
                foreach (XmlElement e in WorkflowFile.Read(workflowFile, "Tasks"))
                {
                    // The element name selects the task class. An unknown name stops the whole
                    // load, and tasks read before it are kept.
                    Task task = NewTask(e.Name);
                    if (task == null)
                    {
                        logger.Error("Unknown task type '" + e.Name + "' in " + workflowFile);
                        return Errors.ERROR_TASK_XMLFORMAT;
                    }
                    foreach (MemberInfo m in Members(task))
                    {
                        // A member with no element keeps the value the task's constructor gave it.
                        XmlElement value = e[m.Name];
                        if (value != null)
                        {
                            Type type = m is PropertyInfo p ? p.PropertyType : ((FieldInfo)m).FieldType;
                            // Converts from the element text. Bool accepts the "True"/"False" that
                            // Save writes, in any case. Text that does not convert throws, and the
                            // load fails.
                            object v = Convert.ChangeType(value.InnerText, type);
                            if (m is PropertyInfo pi) pi.SetValue(task, v); else ((FieldInfo)m).SetValue(task, v);
                        }
                    }
                    // Connections are bound after the members are set, because the connection
                    // names come from those members.
                    task.Connections = connections;
                    if (task is SPTask sp)
                    {
                        // A missing or unknown name, or the name of a file connection, leaves
                        // Connection null.
                        sp.Connection = connections[sp.ConnectionName ?? string.Empty] as DBConnection;
                    }
                    else if (task is SDTTask sdt)
                    {
                        // Either side may be a file or a database connection. An unknown name
                        // gives null.
                        sdt.SourceConnection = connections[sdt.SourceConnectionName];
                        sdt.DestConnection = connections[sdt.DestConnectionName];
                    }
                    _tasks.Add(task);
                }
            }
            catch (Exception ex)
            {
                logger.Error("XML format invalid loading Tasks from the Workflow file " + workflowFile, ex);
                return Errors.ERROR_TASK_XMLFORMAT;
            }
            return Errors.ERROR_NOERROR;
        }

        public int Save()
        {
            if (string.IsNullOrEmpty(_workflowFile))
            {
                return Errors.ERROR_TASK_FILENAME;
            }
            bool ok = WorkflowFile.SaveSection(_workflowFile, "Tasks", section =>
            {
                foreach (Task task in _tasks)
                {
                    // The element is named by task.Type, which must be a name NewTask knows, or
                    // the file will not load back.
                    XmlElement e = WorkflowFile.Add(section, task.Type);
                    foreach (MemberInfo m in Members(task))
                    {
                        object v = m is PropertyInfo p ? p.GetValue(task) : ((FieldInfo)m).GetValue(task);
                        // A null string is written as empty text, so it reads back as "" rather
                        // than null.
                        WorkflowFile.Add(e, m.Name, Convert.ToString(v));
                    }
                }
            });
            return ok ? Errors.ERROR_NOERROR : Errors.ERROR_TASK_WRITEFILE;
        }

        private static Task NewTask(string type)
        {
            switch (type)
            {
                case "SPTask": return new SPTask();
                case "SDTTask": return new SDTTask();
                case "EXETask": return new EXETask();
                case "VBSTask": return new VBSTask();
                default: return null;
            }
        }

        /// <summary>
        /// The public settable string, bool and int members of a task, which are what it keeps.
        /// </summary>
        private static IEnumerable<MemberInfo> Members(Task task)
        {
            // Elements are matched by name on Load, so the order GetMembers returns does not
            // matter.
            foreach (MemberInfo m in task.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                // Read-only properties and readonly fields are skipped because Load could not set
                // them. Members of other types, such as the bound connections, are never saved and
                // are rebound by name.
                Type type = m is PropertyInfo p && p.GetSetMethod() != null ? p.PropertyType
                    : m is FieldInfo f && !f.IsInitOnly ? f.FieldType : null;
                if (type == typeof(string) || type == typeof(bool) || type == typeof(int))
                {
                    yield return m;
                }
            }
        }

        public void Add(Task task)
        {
            _tasks.Add(task);
        }

        public void Remove(string name)
        {
            _tasks.Remove(this[name]);
        }

        /// <summary>
        /// True when no task has that name.
        /// </summary>
        public bool CheckUniqueName(string name)
        {
            return this[name] == null;
        }

        public string UniqueTaskName(string type)
        {
            // The task type is the base name, so new tasks are named after their type.
            return WorkflowFile.UniqueName(type, CheckUniqueName);
        }
    }
}
