using log4net;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Xml;

namespace Obridor.Shared.Core
{
    public static class Scheduling
    {
        static readonly ILog logger = LogManager.GetLogger("Obridor.Shared.Core");

        /// <summary>
        /// Returns null when the service cannot be reached, so callers must check for it.
        /// </summary>
        public static TaskService GetTaskService()
        {
            TaskService ts = null;

            try
            {
                ts = TaskService.Instance;
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("Failed to get Task Service. This could be because the user does not have permissions or the service is not running.\n{0}", ex);
            }

            return ts;
        }

        /// <summary>
        /// Folders are searched in the given order and the first task found wins. In the root
        /// folder the name is prefixed, so "Export" is looked up as "\DataShare.Export". In
        /// "\Obridor" it is "\Obridor\Export".
        /// </summary>
        public static Task GetTask(TaskService service, string[] folderNames, string taskName)
        {
            Task task = null;
            TaskFolder folder = null;

            foreach (string folderName in folderNames)
            {
                try
                {
                    folder = service.GetFolder(folderName); 
                }
                catch(Exception ex)
                {
                    logger.WarnFormat("Unable to retrieve Task Service folder {0}", folderName);
                    logger.Debug("Task Service folder exception: ", ex);
                }

                if (folder != null)
                {
                    // if the folder is the root folder then prefix the task name with DataShare
                    string taskPath;

                    if (folder.Equals(service.RootFolder))
                    {
                        taskPath = Path.Combine(folderName, "DataShare." + taskName);
                    }
                    else
                    {
                        taskPath = Path.Combine(folderName, taskName);
                    }

                    logger.DebugFormat("Looking for {0} in Task Service folder: {0}", folderName);
                    task = service.GetTask(taskPath);
                }
      
                if (task != null)
                {
                    break;
                }
            }

            return task;
        }

        /// <summary>
        /// Lists the names of every boolean property of the task settings that is true, such as
        /// "Enabled". The order follows reflection.
        /// </summary>
        public static string[] GetFlagsForTask(Task task)
        {
            List<string> flags = new List<string>();

            foreach (PropertyInfo pi in task.Definition.Settings.GetType().GetProperties())
            {
                if (pi.PropertyType == typeof(bool) && (bool)pi.GetValue(task.Definition.Settings))
                {
                    flags.Add(pi.Name);
                }
            }

            return flags.ToArray();
        }

        public static void RunTask(TaskService service, string[] folderNames, string taskName)
        {
            // The task object is disposed after Run. Run starts the task and does not wait for it
            // to finish.
            using (Task runTask = GetTask(service, folderNames, taskName))
            {
                if (runTask == null)
                {
                    logger.WarnFormat("Couldn't run Task '{0}' - task not found", taskName);
                    return;
                }

                runTask.Run();
                logger.InfoFormat("Running Task '{0}'", taskName );
            }
        }

        /// <summary>
        /// An empty userId means the current Windows identity with a null password. Without a
        /// definition, the task's own definition is registered again under the same name and
        /// folder.
        /// </summary>
        public static void UpdateTask(Task task, TaskDefinition definition = null, string userId = "", string password = "")
        {
            TaskLogonType logonType = TaskLogonType.Password;
            if (string.IsNullOrEmpty(userId))
            {
                userId = WindowsIdentity.GetCurrent().Name;
                password = null;
                logonType = TaskLogonType.InteractiveToken;
            }

            if (definition == null)
            {
                definition = task.Definition;
            }

            task.Folder.RegisterTaskDefinition(task.Name, definition, TaskCreation.Update, userId, password, logonType);
        }

        /// <summary>
        /// Uses Create, not update, for the given name in the folder. An empty userId means the
        /// current Windows identity with a null password.
        /// </summary>
        public static Task CreateTask(TaskFolder folder, string name, TaskDefinition definition, string userId, string password)
        {
            TaskLogonType logonType = TaskLogonType.Password;
            if (string.IsNullOrEmpty(userId))
            {
                userId = WindowsIdentity.GetCurrent().Name;
                password = null;
                logonType = TaskLogonType.InteractiveToken;
            }

            logger.Info("Creating Scheduled Task as '" + userId + "'");

            return folder.RegisterTaskDefinition(name, definition, TaskCreation.Create, userId, password, logonType); ;
        }

        public static Task CopyTask(TaskService service, Task sourceTask, TaskFolder destinationFolder, string destinationName, string username, string password)
        {
            logger.DebugFormat("Attempting to clone Scheduled Task '{0}'", sourceTask.Name);

            XmlDocument doc = new XmlDocument();
            // The definition goes through its XML text and a temp file to get a separate
            // definition object. The file is deleted once it has been loaded.
            doc.LoadXml(sourceTask.Definition.XmlText);

            string tempFile = Path.GetTempFileName();
            doc.Save(tempFile);

            logger.DebugFormat("Temporary Scheduled Task Definition file: '{0}'", tempFile);

            TaskDefinition definition = service.NewTaskFromFile(tempFile);

            logger.Debug("Loaded Task definition from file");

            File.Delete(tempFile);
            logger.DebugFormat("'{0}' deleted", tempFile);

            logger.DebugFormat("Source Scheduled Task user: '{0}'", sourceTask.Definition.Principal.UserId ) ;

            // The source principal is only logged. The copy is registered under username, or under
            // the current user when username is empty.
            Task destinationTask = CreateTask(destinationFolder, destinationName, definition, username, password);

            logger.Info("Copied Scheduled Task " + sourceTask.Path + " to " + destinationTask.Path);
            
            return destinationTask;
        }
    }
}
