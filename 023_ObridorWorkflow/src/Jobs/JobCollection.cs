using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Obridor.Workflow.Core;
using log4net;

namespace Obridor.Workflow.Jobs
{
    /// <summary>
    /// The jobs of the workflow file: Workflow/Jobs/Job, each with its Name, its ordered
    /// Task entries (the task name, attribute dependent="true" when it depends on the previous
    /// one) and its Layer entries (attributes group and layer).
    /// </summary>
    public class JobCollection : IEnumerable
    {
        /// <summary>
        /// Uses the same logger name as the other workflow collections.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Workflow.Core");

        private readonly List<Job> _jobs = new List<Job>();
        private string _workflowFile = string.Empty;

        public int Count { get { return _jobs.Count; } }

        public Job this[int index] { get { return _jobs[index]; } }

        /// <summary>
        /// The job of that name, or null.
        /// </summary>
        public Job this[string name] { get { return _jobs.Find(j => j.Name == name); } }

        public IEnumerator GetEnumerator()
        {
            return _jobs.GetEnumerator();
        }

        public int Load(string workflowFile)
        {
            _jobs.Clear();
            _workflowFile = workflowFile;
            try
            {
                foreach (XmlElement e in WorkflowFile.Read(workflowFile, "Jobs"))
                {
                    var job = new Job { Name = WorkflowFile.Text(e, "Name") };
                    // The file order of Task entries is kept as the job's task order. Only
                    // dependent="true", exactly, counts as dependent.
                    foreach (XmlElement t in e.SelectNodes("Tasks/Task"))
                    {
                        job.myTaskList.Add(new TaskEntry { Name = t.InnerText, isDependent = t.GetAttribute("dependent") == "true" });
                    }
                    foreach (XmlElement l in e.SelectNodes("Layers/Layer"))
                    {
                        // A missing attribute gives an empty string, which is stored as it is.
                        job.AddLayer(l.GetAttribute("group"), l.GetAttribute("layer"));
                    }
                    _jobs.Add(job);
                }
            }
            catch (Exception ex)
            {
                logger.Error("XML Format invalid for the Jobs in " + workflowFile, ex);
                return Errors.ERROR_JOB_XMLFORMAT;
            }
            return Errors.ERROR_NOERROR;
        }

        public int Save()
        {
            if (string.IsNullOrEmpty(_workflowFile))
            {
                return Errors.ERROR_JOB_FILENAME;
            }
            bool ok = WorkflowFile.SaveSection(_workflowFile, "Jobs", section =>
            {
                foreach (Job job in _jobs)
                {
                    XmlElement e = WorkflowFile.Add(section, "Job");
                    WorkflowFile.Add(e, "Name", job.Name);
                    XmlElement tasks = WorkflowFile.Add(e, "Tasks");
                    foreach (TaskEntry te in job.myTaskList)
                    {
                        // dependent is always written, as "true" or "false", which Load reads
                        // back.
                        WorkflowFile.Add(tasks, "Task", te.Name).SetAttribute("dependent", te.isDependent ? "true" : "false");
                    }
                    XmlElement layers = WorkflowFile.Add(e, "Layers");
                    foreach (JobLayer l in job.Layers)
                    {
                        XmlElement le = WorkflowFile.Add(layers, "Layer");
                        le.SetAttribute("group", l.GroupId);
                        le.SetAttribute("layer", l.LayerId);
                    }
                }
            });
            return ok ? Errors.ERROR_NOERROR : Errors.ERROR_JOB_WRITEFILE;
        }

        public void Add(Job job)
        {
            _jobs.Add(job);
        }

        public void Remove(string name)
        {
            // Removes only the first job of that name. An unknown name removes nothing.
            _jobs.Remove(this[name]);
        }

        /// <summary>
        /// True when no job has that name.
        /// </summary>
        public bool CheckUniqueName(string name)
        {
            // The comparison is case-sensitive, so "Job1" and "job1" both count as unique.
            return this[name] == null;
        }

        public string UniqueJobName(string baseName)
        {
            return WorkflowFile.UniqueName(baseName, CheckUniqueName);
        }

        public void MoveUp(int index)
        {
            // The job order here is the order Save writes.
            TaskList.Swap(_jobs, index, index - 1);
        }

        public void MoveDown(int index)
        {
            TaskList.Swap(_jobs, index, index + 1);
        }
    }
}
