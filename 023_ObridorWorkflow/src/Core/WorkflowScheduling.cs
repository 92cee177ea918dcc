using log4net;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Obridor.Shared.Core;

namespace Obridor.Workflow.Core
{
    /// <summary>
    /// Provides methods for working with Windows Scheduled Tasks for Workflow Jobs
    /// </summary>
    public static class WorkflowScheduling
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Workflow.Core");

        /// <summary>
        /// Name of the folder in the Task Scheduler to store Workflow tasks
        /// </summary>
        public static readonly string DEFAULT_TASK_FOLDER_NAME = $@"\Obridor\Workflow";

        /// <summary>
        /// List of Tasks Scheduler folders that may contain Workflow tasks
        /// </summary>
        public static readonly string[] TASK_FOLDER_NAMES = new string[] { DEFAULT_TASK_FOLDER_NAME, @"\" };

        private static readonly string TASK_DESCRIPTION = "Created by iShare Workflow";

        /// <summary>
        /// The author name given to Workflow Scheduled Tasks
        /// </summary>
        /// <remarks>
        /// This is used to identify Workflow Tasks amongst other Scheduled Tasks for the user
        /// </remarks>
        public static readonly string TASK_AUTHOR = "Obridor Technology Workflow";

        // Add more author names here (as per old Workflow tasks)
        private static readonly string[] POSSIBLE_TASK_AUTHORS = new string[] { TASK_AUTHOR, "Obridor Technology DataShare Synchroniser" };

        /// <summary>
        /// Gets a list of all tasks for Workflow (regardless of folder)
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        public static IEnumerable<Task> GetAllTasksForWorkflow(TaskService service)
        {
            // Only tasks whose author is one of the known Workflow author names are returned, so
            // tasks in any folder count but tasks created by hand with another author are ignored.
            return service.AllTasks.Where(task => POSSIBLE_TASK_AUTHORS.Contains(task.Definition.RegistrationInfo.Author));
        }

        /// <summary>
        /// Gets all the tasks configured to run the named Workflow Job
        /// </summary>
        /// <param name="jobName"></param>
        /// <returns></returns>
        public static Task[] GetTasksForJob(string jobName)
        {
            using (var service = Scheduling.GetTaskService())
            {
                return GetTasksForJob(service, jobName);
            }
        }

        /// <summary>
        /// Gets all the tasks configured to run the named Workflow Job
        /// </summary>
        /// <param name="service"></param>
        /// <param name="jobName"></param>
        /// <returns></returns>
        public static Task[] GetTasksForJob(TaskService service, string jobName)
        {
            var tasksForWorkflow = WorkflowScheduling.GetAllTasksForWorkflow(service);
            // Matching is on the job name parsed from the first action's arguments, not on the
            // task name, so a renamed task still belongs to its job.
            var tasksForJob = tasksForWorkflow.Where(task => GetJobNameFromTask(task) == jobName);
            return tasksForJob.ToArray();
        }

        /// <summary>
        /// Gets the task for a given workflow job if there is only one. If there are no tasks associated with a job directly
        /// or there are more than one then a warning is logged and null is returned.
        /// </summary>
        /// <param name="jobName"></param>
        /// <returns></returns>
        public static Task GetSingleTaskForJob(string jobName)
        {
            using (var service = Scheduling.GetTaskService())
            {
                return GetSingleTaskForJob(service, jobName);
            }
        }

        /// <summary>
        /// Gets the task for a given workflow job if there is only one. If there are no tasks associated with a job directly
        /// or there are more than one then a warning is logged and null is returned.
        /// </summary>
        /// <param name="service"></param>
        /// <param name="jobName"></param>
        /// <returns></returns>
        public static Task GetSingleTaskForJob(TaskService service, string jobName)
        {
            var tasks = WorkflowScheduling.GetTasksForJob(service, jobName);
            Task task = null;

            if (tasks.Length == 0)
            {
                logger.DebugFormat("No Scheduled Task found for Job '{0}'", jobName);
            }
            else if (tasks.Length > 1)
            {
                logger.WarnFormat("Found {0} Scheduled Tasks for Workflow Job '{1}' (have they been created manually or have test Jobs been given the same names as live ones?).", tasks.Length, jobName);

                // When several tasks run the same job, one whose task name equals the job name is
                // preferred; otherwise the first found is used.
                task = tasks.DefaultIfEmpty(null).FirstOrDefault(t => t.Name == jobName);
                if (task == null)
                {
                    task = tasks[0];
                    logger.WarnFormat("Using first Scheduled Task referencing the Job ('{0}')", task.Name);
                }
                else
                {
                    logger.Warn("Using Scheduled Task with name that matches the Job");
                }
            }
            else
            {
                // Exactly one match is returned as is; zero matches return null.
                task = tasks[0];
            }

            return task;
        }

        /// <summary>
        /// Searches Task Scheduler Folders for a Workflow Task
        /// </summary>
        /// <param name="taskName"></param>
        /// <returns></returns>
        public static Task GetTask(string taskName)
        {
            using (var service = Obridor.Shared.Core.Scheduling.GetTaskService())
            {
                return Scheduling.GetTask(service, TASK_FOLDER_NAMES, taskName);
            }
        }

        /// <summary>
        /// Runs a given Workflow task
        /// </summary>
        /// <param name="service"></param>
        /// <param name="taskName"></param>
        /// <exception cref="ApplicationException">If task doesn't exist</exception>
        public static void RunTask(TaskService service, string taskName)
        {
            Scheduling.RunTask(service, TASK_FOLDER_NAMES, taskName);
        }

        /// <inheritdoc cref="Scheduling.CreateTask(TaskService, string, TaskDefinition, string, string)"/>
        public static Task CreateTask(TaskService service, string name, TaskDefinition definition, string userId, string password)
        {
            // Tasks are always created in the default Workflow folder, which is made on first use.
            var taskFolder = service.GetFolder(DEFAULT_TASK_FOLDER_NAME);
            if (taskFolder == null)
            {
                taskFolder = service.RootFolder.CreateFolder(DEFAULT_TASK_FOLDER_NAME, null, true);
            }

            // The author is stamped here because it is how GetAllTasksForWorkflow later recognises
            // the task.
            definition.RegistrationInfo.Description = TASK_DESCRIPTION;
            definition.RegistrationInfo.Author = TASK_AUTHOR;

            return Scheduling.CreateTask(taskFolder, name, definition, userId, password);
        }

        public static Task CreateDefaultTaskForJob(string jobName, string appPath)
        {
            return CreateDefaultTaskForJob(jobName, appPath, string.Empty, string.Empty);
        }

        /// <summary>
        /// Creates a new Scheduled task for the specified Job with default daily, weekly and idle time triggers
        /// </summary>
        /// <param name="jobName"></param>
        /// <param name="appPath">The path to the application package containing the Workflow</param>
        /// <param name="userId">(Optional) user id for the task to run as. If null or empty then the user running the task service's account is used</param>
        /// <param name="password">(Optional) password for the user</param>
        public static Task CreateDefaultTaskForJob(string jobName, string appPath, string userId, string password)
        {
            using (var service = Scheduling.GetTaskService())
            {
                return CreateDefaultTaskForJob(service, jobName, appPath, userId, password);
            }
        }

        /// <summary>
        /// Creates a new Scheduled task for the specified Job with default daily, weekly and idle time triggers
        /// </summary>
        /// <param name="service"></param>
        /// <param name="jobName"></param>
        /// <param name="appPath">The path to the application package containing the Workflow</param>
        /// <param name="userId">(Optional) user id for the task to run as. If null or empty then the user running the task service's account is used</param>
        /// <param name="password">(Optional) password for the user</param>
        [ExcludeFromCodeCoverage]
        public static Task CreateDefaultTaskForJob(TaskService service, string jobName, string appPath, string userId, string password)
        {
            // A bare file name has no directory part, so the process's current directory becomes
            // the working folder.
            var appFolder = Path.GetDirectoryName(appPath);
            if (string.IsNullOrEmpty(appFolder))
            {
                appFolder = Directory.GetCurrentDirectory();
            }

            // If the app path includes a space, surround the path by speech marks...
            if (appPath.Contains(" "))
            {
                // Quoting keeps a path with spaces from being split into program and arguments.
                appPath = "\"" + appPath + "\"";
            }

            var args = CreateTaskArguments(jobName);
            // Iterate the task name if there's already one with this name...
            var taskName = IterateNameUntilUnique(service, jobName);

            var taskDefinition = service.NewTask();
            var action = new ExecAction(appPath, args, appFolder);
            taskDefinition.Actions.Add(action);

            // Daily Task
            var dailyTrigger = new DailyTrigger(1);
            // Starts at 08:30 today and repeats every day.
            dailyTrigger.StartBoundary = DateTime.Today.AddHours(8).AddMinutes(30);
            taskDefinition.Triggers.Add(dailyTrigger);

            // Weekly Task
            var weeklyTrigger = new WeeklyTrigger(DaysOfTheWeek.Sunday, 1);
            // Starts at 06:00 today and repeats every Sunday.
            weeklyTrigger.StartBoundary = DateTime.Today.AddHours(6);
            weeklyTrigger.DaysOfWeek = DaysOfTheWeek.Sunday;
            taskDefinition.Triggers.Add(weeklyTrigger);

            // Idle Settings
            var settings = taskDefinition.Settings;
            // Waits up to 20 minutes for 10 minutes of idle time; each run is limited to one hour.
            settings.IdleSettings.WaitTimeout = new TimeSpan(0, 20, 0);
            settings.IdleSettings.IdleDuration = new TimeSpan(0, 10, 0);
            settings.ExecutionTimeLimit = new TimeSpan(1, 0, 0);
            settings.Priority = System.Diagnostics.ProcessPriorityClass.High;
            settings.Compatibility = TaskCompatibility.V2_2;

            // Run with highest privileges if admin (at least for schedule task creation/editing)
            var principal = taskDefinition.Principal;
            principal.RunLevel = TaskRunLevel.Highest;
            // Password logon means the supplied credentials are stored with the task.
            principal.LogonType = TaskLogonType.Password;

            return WorkflowScheduling.CreateTask(service, taskName, taskDefinition, userId, password);
        }

        public static string CreateTaskArguments(string jobName)
        {
            var args = $"{jobName} -silent";
            // A job name with spaces is quoted, e.g. My Job gives "My Job" -silent;
            // GetJobNameFromTask relies on this exact form.
            return (jobName.Contains(" ")) ? $"\"{jobName}\"" + " -silent" : args;
        }

        /// <summary>
        /// Edits the arguments for the task such that it runs the specified job
        /// </summary>
        /// <param name="task"></param>
        /// <param name="jobName"></param>
        public static void SetJobNameInTask(Task task, string jobName, string username, string password)
        {
            // Don't mess with the Workflow Folder when renaming tasks otherwise it breaks the task

            // Edit arguements
            var action = (ExecAction)task.Definition.Actions[0];
            // Only the first action is edited; the task name and folder are left unchanged.
            action.Arguments = CreateTaskArguments(jobName);

            Scheduling.UpdateTask(task, null, username, password);
        }

        /// <summary>
        /// Extracts the Job name from the Task arguments
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public static string GetJobNameFromTask(Task task)
        {
            // Only the first '[" -silent]' after the action determines the jobname...
            var action = (ExecAction)task.Definition.Actions[0];
            var args = action.Arguments;

            // If " -silent" is missing the index is -1 and the whole argument string is used.
            var index = args.IndexOf(" -silent");

            // Trimming the quotes reverses the quoting done in CreateTaskArguments.
            return (index < 0 ? args : args.Remove(index)).Trim('"'); // Removed the surrounding double quotes if existed
        }

        public static string IterateNameUntilUnique(TaskService ts, string taskName)
        {
            return IterateNameUntilUnique(ts, taskName, 0);
        }

        public static string IterateNameUntilUnique(TaskService ts, string taskName, int iteration)
        {
            var jobTaskPath = Path.Combine(DEFAULT_TASK_FOLDER_NAME, taskName);

            // Only the default folder is searched, so a task of the same name in the root folder
            // does not cause a new name.
            var task = ts.FindTask(jobTaskPath, true);
            if (task != null)
            {
                iteration++;
                // The counter is appended to the already suffixed name, e.g. Job, then Job - 1,
                // then Job - 1 - 2.
                var newName = string.Format("{0} - {1}", taskName, iteration);
                // Use recursion to redo the check on the new task name
                taskName = IterateNameUntilUnique(ts, newName, iteration);
            }
            return taskName;
        }
    }
}
