// Stand-in for the Windows Task Scheduler (the TaskScheduler package reaches it through COM, which
// Mono lacks), under the package's names with only the members the Obridor code calls. Registered
// tasks are kept as XML files, one per task, in a folder named by the appSettings key
// "TaskScheduler.Folder" (default: <local application data>/TaskScheduler); a scheduler folder such
// as \Obridor\Workflow is a sub-folder there. Paths take '\' or '/' as separators.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskCreation { Create = 2, Update = 4, CreateOrUpdate = 6 }
    public enum TaskLogonType { None, Password, S4U, InteractiveToken, Group, ServiceAccount, InteractiveTokenOrPassword }
    public enum TaskRunLevel { LUA, Highest }
    public enum TaskCompatibility { AT, V1, V2, V2_1, V2_2, V2_3 }

    public sealed class TaskService : IDisposable
    {
        internal readonly string StoreFolder;

        private TaskService()
        {
            StoreFolder = ConfigurationManager.AppSettings["TaskScheduler.Folder"];
            if (string.IsNullOrEmpty(StoreFolder))
            {
                StoreFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TaskScheduler");
            }
            Directory.CreateDirectory(StoreFolder);
        }

        /// <summary>
        /// Every read makes a new TaskService here; in the TaskScheduler library, Instance gives
        /// one shared service.
        /// </summary>
        public static TaskService Instance => new TaskService();

        public TaskFolder RootFolder => new TaskFolder(this, new string[0]);

        internal static string[] SplitPath(string path) =>
            (path ?? "").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>Returns null when the folder does not exist.</summary>
        public TaskFolder GetFolder(string folderName)
        {
            var folder = new TaskFolder(this, SplitPath(folderName));
            return Directory.Exists(folder.Directory) ? folder : null;
        }

        /// <summary>Returns null when no task is registered under the path.</summary>
        public Task GetTask(string taskPath)
        {
            string[] parts = SplitPath(taskPath);
            if (parts.Length == 0) return null;
            var folder = new TaskFolder(this, parts.Take(parts.Length - 1).ToArray());
            return folder.Load(parts[parts.Length - 1]);
        }

        /// <summary>A name holding a path is looked up there; a bare name in every folder (or the root only).</summary>
        public Task FindTask(string name, bool searchAllFolders = true)
        {
            if (SplitPath(name).Length > 1) return GetTask(name);
            return (searchAllFolders ? AllTasks : RootFolder.Tasks).FirstOrDefault(t => t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<Task> AllTasks =>
            Directory.GetFiles(StoreFolder, "*.xml", SearchOption.AllDirectories)
                .Select(f => GetTask(f.Substring(StoreFolder.Length, f.Length - StoreFolder.Length - 4)))
                .Where(t => t != null).ToList();

        public TaskDefinition NewTask() => new TaskDefinition();

        public TaskDefinition NewTaskFromFile(string xmlFile) => TaskDefinition.FromXml(File.ReadAllText(xmlFile));

        public void Dispose()
        {
        }
    }

    public sealed class TaskFolder
    {
        private readonly TaskService _service;
        private readonly string[] _parts;

        internal TaskFolder(TaskService service, string[] parts)
        {
            _service = service;
            _parts = parts;
        }

        internal string Directory => System.IO.Path.Combine(new[] { _service.StoreFolder }.Concat(_parts).ToArray());

        public string Path => "\\" + string.Join("\\", _parts);

        public string Name => _parts.Length == 0 ? "\\" : _parts[_parts.Length - 1];

        internal IEnumerable<Task> Tasks =>
            System.IO.Directory.GetFiles(Directory, "*.xml").Select(f => Load(System.IO.Path.GetFileNameWithoutExtension(f)));

        internal string FileOf(string taskName) => System.IO.Path.Combine(Directory, taskName + ".xml");

        internal Task Load(string taskName)
        {
            string file = FileOf(taskName);
            return File.Exists(file) ? new Task(this, taskName, file) : null;
        }

        public TaskFolder CreateFolder(string subFolderName, string sddlForm = null, bool exceptionOnExists = true)
        {
            var folder = new TaskFolder(_service, _parts.Concat(TaskService.SplitPath(subFolderName)).ToArray());
            if (System.IO.Directory.Exists(folder.Directory) && exceptionOnExists)
            {
                throw new IOException($"Task folder {folder.Path} already exists", unchecked((int)0x800700B7));
            }
            System.IO.Directory.CreateDirectory(folder.Directory);
            return folder;
        }

        public Task RegisterTaskDefinition(string path, TaskDefinition definition, TaskCreation createType, string userId, string password = null, TaskLogonType logonType = TaskLogonType.S4U)
        {
            bool exists = File.Exists(FileOf(path));
            if (exists && createType == TaskCreation.Create)
            {
                throw new System.Runtime.InteropServices.COMException($"Cannot create a file when that file already exists: {path}", unchecked((int)0x800700B7));
            }
            if (!exists && createType == TaskCreation.Update)
            {
                throw new FileNotFoundException($"The task {path} does not exist", path);
            }
            definition.Principal.UserId = userId;
            definition.Principal.LogonType = logonType;
            var task = new Task(this, path, FileOf(path), definition);
            if (exists) task.LastRunTime = Load(path).LastRunTime;
            task.Save();
            return task;
        }

        public void DeleteTask(string name, bool exceptionOnNotExists = true)
        {
            string file = FileOf(name);
            if (!File.Exists(file))
            {
                if (exceptionOnNotExists) throw new FileNotFoundException($"The task {name} does not exist", name);
                return;
            }
            File.Delete(file);
        }

        public override bool Equals(object obj) => obj is TaskFolder other && other.Directory == Directory;

        public override int GetHashCode() => Directory.GetHashCode();
    }
}
