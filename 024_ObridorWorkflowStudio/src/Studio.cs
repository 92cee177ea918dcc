/*
 * Holds the loaded workflow model (connections, tasks and jobs) and links it to the studio's
 * editing forms. Construction reads paths and scheduler credentials from configuration into
 * private fields. It then loads connections, tasks and jobs in that order, stopping at the first
 * nonzero error code; tasks receive the already loaded connections. The Edit methods copy those
 * settings and the collections into a form before asking it to fill itself from the named item, so
 * they rely on the settings load having run. Running, log viewing and scheduled-task creation
 * report problems through message boxes, and Save writes the three collections back in load order.
 */
using log4net;
using static Obridor.Shared.Config.App;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32.TaskScheduler;
using System.Drawing;
using System.Drawing.Text;
using Obridor.iShareMaps.Studio.Interfaces;
using Obridor.Workflow.Core;
using Obridor.Workflow.ConnectionTypes;
using Obridor.Workflow.Connections;
using Obridor.Workflow.Tasks;
using Obridor.Shared.Core;
using Obridor.Workflow.Jobs;
using Task = Microsoft.Win32.TaskScheduler.Task;
using Trigger = Microsoft.Win32.TaskScheduler.Trigger;

namespace Obridor.Workflow.Studio
{
    /// <summary>Main object for the Workflow Studio</summary>
    public class Studio
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.Workflow.Studio");
    #region Fields

        /// <summary>
        /// Configuration value passed to both the encoding-format load and the connection load in
        /// LoadData.
        /// </summary>
        private string _sConTypes = String.Empty;
        private string _sNltOptions = String.Empty;
        private string _sConsoleApp = String.Empty;
        /// <summary>
        /// These four GDAL/OGR paths and the shptree path are filled by LoadSettingsAndData and
        /// only copied into editing forms, never used directly here.
        /// </summary>
        private string _sOgrDirectory = String.Empty;
        private string _sGDalDirectory = String.Empty;
        private string _sProjLibDirectory = String.Empty;
        private string _sGdalCoreDirectory = String.Empty;
        private string _sShptreeDirectory = String.Empty;
        /// <summary>
        /// Scheduler credentials read from configuration and handed to the job editor in EditJob.
        /// </summary>
        private string _sUsername = String.Empty;
        private string _sPassword = String.Empty;
        private string _sErrorConfig = String.Empty;

        //true if there were errors loading the workflow file
        public bool LoadErrors { get; }

    #endregion

    #region Properties

        public ConnectionCollection Connections { get; set; } = new ConnectionCollection();

        /// <summary>
        /// Loaded after Connections, because Tasks.Load receives the connection collection.
        /// </summary>
        public TaskCollection Tasks { get; set; } = new TaskCollection();

        public JobCollection Jobs { get; set; } = new JobCollection();

        /// <summary> Name of the workflow file</summary>
        public string WorkflowName { get; private set; } = String.Empty;

        /// <summary> Workflow Tasks SDTImportEncodingFormats</summary>
        public WorkflowTasksSDTImportEncodingFormats ImportEncodingFormats { get; set; } = new WorkflowTasksSDTImportEncodingFormats();

    #endregion

    #region Constructor

        /// <summary>
        /// Loads everything immediately. A failure does not throw; it sets LoadErrors and shows a
        /// warning, and the object is still constructed with whatever the collections hold.
        /// </summary>
        public Studio(System.Windows.Forms.Control parent, Obridor.iShareMaps.Studio.IShell shell) 
        {
            _myparent = parent;

            //save the shell.. we need it for the popup forms to edit Job steps.
            _shell = shell;

            int iErr = LoadSettingsAndData(_shell);
            if (iErr != 0)
            {
                // LoadErrors is a get-only auto property, so only the constructor can set it;
                // later calls to LoadSettingsAndData leave it unchanged.
                LoadErrors = true;
                string err_msg = Errors.ErrorMessage(iErr);
                AutoMessageBox.Show(_myparent, "Loading the Workflow data returned an error: " + err_msg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

    #endregion

        /// <summary>
        /// Handed to the job editor in EditJob; LoadSettingsAndData overwrites it on each call.
        /// </summary>
        Obridor.iShareMaps.Studio.IShell _shell;
        // The working folder the program started in (the settings paths are relative to it).
        private static readonly string _startFolder = Directory.GetCurrentDirectory();
        /// <summary>
        /// Owner window for the message boxes shown from the constructor, ViewLog and Save.
        /// </summary>
        private readonly System.Windows.Forms.Control _myparent;

        /// <summary>
        /// Returns the first job whose task list has an entry with this name, compared ordinal and
        /// case-insensitive, or null if none does. For example, with job A listing load and Export
        /// and job B listing export, "EXPORT" yields A. The inner break ends only the inner loop,
        /// so the check after it is what stops the outer search.
        /// </summary>
        private Job _FindJobForTask(string taskName)
        {
            Job foundJob = null;

            foreach (Job job in Jobs)
            {
                foreach (TaskEntry taskEntry in job.myTaskList)
                {
                    if (taskEntry.Name.Equals(taskName, StringComparison.OrdinalIgnoreCase))
                    {
                        foundJob = job;
                        break;
                    }
                }

                if (foundJob != null)
                {
                    break;
                }
            }

            return foundJob;
        }

        //Load the current data
        private int LoadData()
        {
            //because of the COM interops with iShareMaps.dll the workign folder can be changed to be the iShareMaps folder
            //We need to save the working folder and set it back so that the .NET filebrowser windows work.
            // Restores the working directory the program started in before loading, because COM
            // interop can move it and the settings paths and .NET file dialogs depend on it.
            string appPath = _startFolder;
            System.IO.Directory.SetCurrentDirectory(appPath);

            // Load the list of import encoding formats
            ImportEncodingFormats.Load(_sConTypes);

            //load the connections
            int iErr = this.Connections.Load(_sConTypes, this.WorkflowName);
            // Each stage runs only if the one before returned 0, so the first failing code is the
            // one returned. For example, a connection load failure means tasks and jobs are not
            // loaded at all.
            if (iErr == 0)
            {
                //load the tasks and jobs
                iErr = this.Tasks.Load(this.WorkflowName, this.Connections);
                if (iErr == 0)
                {
                    iErr = this.Jobs.Load(this.WorkflowName);
                }
            }

            return iErr;
        }

        // Load settings from file. Return 0 if successful.
        public int LoadSettingsAndData(Obridor.iShareMaps.Studio.IShell shell)
        {
            // Can be called again after construction; each call rebinds the shell, rereads every
            // setting and reloads the data.
            _shell = shell;

            // Load the settings
            _sConTypes = Config.Workflow.ConTypes;
            // The workflow settings value becomes WorkflowName, which is passed to each
            // collection's Load.
            this.WorkflowName = Config.Workflow.Settings;
            _sNltOptions = Config.Workflow.NltOptions;
            _sOgrDirectory = Config.External.OgrPath;
            _sGDalDirectory = Config.External.GdalData;
            _sProjLibDirectory = Config.External.ProjLib;
            _sGdalCoreDirectory = Config.External.GdalCore;
            _sShptreeDirectory = Config.External.ShpTree;
            _sConsoleApp = Config.Workflow.ConsoleAppPath;
            _sUsername = Config.External.Scheduler.Username;
            _sPassword = Config.External.Scheduler.Password;
            _sErrorConfig = Config.Workflow.Errors;

            return LoadData();
        }
  
    #region Fill forms

        // Link the form to the data we want to edit
        public void EditConnection(string sName, FormConnectionEdit frmConEdit, TreeNode tnSelected, int iActiveIndex, TreeNode tnRoot, System.Drawing.Image img)
        {
            // The hard cast assumes the named entry is a DBConnection; any other connection type
            // throws InvalidCastException here.
            DBConnection connection = (DBConnection)this.Connections[sName];

            //Used to edit connection
            frmConEdit.Initialize();
            frmConEdit.InitialiseOgr(_sOgrDirectory, _sGDalDirectory, _sProjLibDirectory, _sGdalCoreDirectory);
            frmConEdit.OgrErrorConfig = _sErrorConfig;
            frmConEdit.tnSelected = tnSelected;
            frmConEdit.ActiveNodeIndex = iActiveIndex;
            frmConEdit.nodeRoot = tnRoot;

            // FillInForm comes after all the setup, so the form already has its paths, error
            // config and tree context when it populates from the connection.
            frmConEdit.FillInForm(connection, Connections, img);
        }

        /// <summary>
        /// Shared setup for every task editor. It finds the job that lists this task (null if
        /// none), initializes the form and gives it its tree context; each caller adds its
        /// type-specific fields and calls FillInForm last.
        /// </summary>
        private void _EditTask(string name, WorkflowForm form, TreeNode selectedNode, int activeIndex, TreeNode rootNode)
        {
            Job job = _FindJobForTask(name);

            form.Initialize();
            form.tnSelected = selectedNode;
            form.ActiveNodeIndex = activeIndex;
            form.nodeRoot = rootNode;
            form.Job = job;
        }

        public void EditSDTTask(string name, FormTaskSDT form, TreeNode selectedNode, int activeIndex, TreeNode rootNode, System.Drawing.Image image)
        {
            // Pass on tasks SDT file extension and encoding information options 
            form.InputEncodingFormats = ImportEncodingFormats;
            // Copies the OGR, GDAL data, shptree, GDAL core, PROJ and error-config settings so the
            // SDT editor has the same tool paths as the connection editor.
            form.OgrDirectory = _sOgrDirectory;
            form.OgrErrorConfig = _sErrorConfig;
            form.OgrGDalDataDirectory = _sGDalDirectory;
            form.ShptreeDirectory = _sShptreeDirectory;
            form.GdalCoreDirectory = _sGdalCoreDirectory;
            form.OgrProjLibDirectory = _sProjLibDirectory;

            _EditTask(name, form, selectedNode, activeIndex, rootNode);
            form.nltOptionsFilename = _sNltOptions;

            //add the source connections (all of them)
            for (int i = 0; i < Connections.Count; i++)
            {
                // Every connection is offered as a source, whatever its direction.
                form.AddSourceConnection(Connections[i].Name);
            }

            //add the destination connections (all of them that are out or inout)
            for (int i = 0; i < Connections.Count; i++)
            {
                // Destinations exclude input-only types. A "DBCon" entry is listed only when it
                // has a connection type that is not InOnly; any other entry is cast to
                // FileConnection and listed unless its file type is InOnly.
                if (Connections[i].Type == "DBCon")
                {
                    DBConnection dbConnection = (DBConnection)Connections[i];
                    if ((dbConnection.DBConType != null) && (!dbConnection.DBConType.InOnly))
                    {
                        form.AddDestinationConnection(Connections[i].Name);
                    }
                }
                else if (!((FileConnection)Connections[i]).FileConType.InOnly)
                {
                    form.AddDestinationConnection(Connections[i].Name);
                }
            }

            // Hard cast: the name must refer to an SDTTask, just as the SP, VBS and EXE editors
            // below require their own task types.
            SDTTask task = (SDTTask)Tasks[name];
            form.FillInForm(task, Tasks, image);
        }
        public void EditSPTask(string name, FormTaskSP form, TreeNode selectedNode, int activeIndex, TreeNode rootNode, System.Drawing.Image image)
        {
            _EditTask(name, form, selectedNode, activeIndex, rootNode);

            form.InitialiseOgr(_sOgrDirectory, _sGDalDirectory, _sProjLibDirectory, _sGdalCoreDirectory);

            //add the connections (all of them that are inout)
            for (int i = 0; i < Connections.DBConnectionCount; i++)
            {
                // Only database connections are offered, and of those only ones whose type has
                // input-output direction; connections with no type are skipped.
                DBConnection con = Connections.GetDBConnection(i);

                if (con.DBConType != null)
                    if (con.DBConType.Direction == CONNECTION_DIRECTION.CON_INPUTOUTPUT)
                        form.AddConnection(Connections.GetDBConnection(i).Name);
            }

            SPTask task = (SPTask)Tasks[name];
            form.FillInForm(task, Tasks, image);
        }
        public void EditVBSTask(string name, FormTaskVBS form, TreeNode selectedNode, int activeIndex, TreeNode rootNode, System.Drawing.Image image)
        {
            _EditTask(name, form, selectedNode, activeIndex, rootNode);

            VBSTask task = (VBSTask)Tasks[name];
            form.FillInForm(task, Tasks, image);
        }
        public void EditEXETask(string name, FormTaskEXE form, TreeNode selectedNode, int activeIndex, TreeNode rootNode, System.Drawing.Image image)
        {
            _EditTask(name, form, selectedNode, activeIndex, rootNode);

            EXETask task = (EXETask)Tasks[name];
            form.FillInForm(task, Tasks, image);
        }
        public void EditJob(string sName, FormJobsEdit frmJob, TreeNode tnSelected, int iActiveIndex, TreeNode tnRoot, System.Drawing.Image img)
        {
            // Unlike the task editors, this Initialize takes the shell and root node. The
            // scheduler credentials and console app path are also passed, the path through
            // FillInForm.
            Job job = Jobs[sName];

            frmJob.Initialize(_shell, tnRoot);
            frmJob.tnSelected = tnSelected;
            frmJob.ActiveNodeIndex = iActiveIndex;
            frmJob.nodeRoot = tnRoot;
            frmJob.SchedulerUsername = _sUsername;
            frmJob.SchedulerPassword = _sPassword;
            frmJob.FillInForm(job, Tasks, Jobs, img, _sConsoleApp);
        }

        //fills in a FormNode control
        public void FillInFormNode(FormNode frmNode, TreeNode tnSelected, int iActiveIndex, TreeNode tnRoot, String sText, System.Drawing.Image img)
        {
            frmNode.tnSelected = tnSelected;
            frmNode.ActiveNodeIndex = iActiveIndex;
            frmNode.nodeRoot = tnRoot;
            frmNode.FillInForm(sText, img);
        }
    #endregion

        /// <summary>
        /// Returns the created task, or null when creation fails. Failures never propagate; they
        /// are shown to the user and logged. A null or empty username selects the current user's
        /// account; otherwise the given username and password are used.
        /// </summary>
        public static Task CreateScheduledTask(IWin32Window dialog, string jobName, string consolePath, string username, string password)
        {

            Task st = null;
            // Scheduled task will be created using credentials of the current user
            if (string.IsNullOrEmpty(username))
            {
                // Warns before creating, because with the current account the user still has to
                // enter a password to finish the setup.
                AutoMessageBox.Show(dialog, 
                                     "The Scheduled Task is being created with your account information.\n\n" +
                                     "You will need to enter a password to complete the setup of the Scheduled Task.",
                                     Application.ProductName,
                                     MessageBoxButtons.OK, 
                                     MessageBoxIcon.Warning);

                try
                {
                    st = WorkflowScheduling.CreateDefaultTaskForJob(jobName, consolePath);
                }
                catch (Exception ex)
                {
                    string strFailReason;

                    // Two specific HResult values are reported as a probable duplicate task name;
                    // any other failure is reported as a likely permissions problem.
                    if (ex.HResult == -2147024816 || ex.HResult == -2147024713)
                    {
                        strFailReason = $"Does a Scheduled Task with the name {jobName} already exist?";
                    }
                    else
                    {
                        strFailReason = "Do you have permission to create a task?";
                    }

                    string msg = "Error creating a new Windows Scheduled Task\n\n\n" + strFailReason;

                    AutoMessageBox.Show(dialog, 
                                         msg,
                                         Application.ProductName,
                                         MessageBoxButtons.OK,
                                         MessageBoxIcon.Warning);

                    logger.ErrorFormat("Creation of scheduled task using user credentials failed: {0}", ex);
                }
            }
            else
            {
                try
                {
                    st = WorkflowScheduling.CreateDefaultTaskForJob(jobName, consolePath, username, password);
                }
                catch (Exception ex)
                {
                    // With explicit credentials, every failure gets the same hint to check them.
                    AutoMessageBox.Show(dialog, 
                                         "Error creating a new Windows Scheduled Task\n\n" +
                                         "Check that the configured username and password for scheduled tasks are correct",
                                         Application.ProductName,
                                         MessageBoxButtons.OK, 
                                         MessageBoxIcon.Warning);

                    logger.ErrorFormat("Creation of scheduled task using configured credentials failed: \n{0}", ex);
                }
            }

            return st;
        }
       
        #region methods
        /// <summary>Runs the given named task from the list of tasks drawn from the current worksheet.</summary>
        public void RunNode(Control ctl, String sMyName, String sMyType)
        {
            //loads up our test form as a background so that any message can be displayed in the messageBox in its position. messages are all set to have parent.
            FormRunning frmRun = new FormRunning();
            // The hidden form is passed to Execute so messages from the run can be parented to it;
            // it is disposed once Execute returns.
            frmRun.Hide();
            string error= "";
            // Any type other than "Job" is looked up as a task. The error text is set before the
            // lookup and cleared only when the item is found, so an unknown name ends in a warning
            // shown after the form is disposed.
            if (sMyType == "Job")
            {
                error = $"Could not find job {sMyName}";
                Job job = Jobs[sMyName];
                if (job != null)
                {
                    error = "";
                    job.Execute(frmRun, ctl, false);
                }
            }
            else
            {
                error = $"Could not find task {sMyName}";
                Obridor.Workflow.Tasks.Task task = Tasks[sMyName];
                if (task != null)
                {
                    error = "";
                    task.Execute(frmRun, ctl, false);
                }
            }
            frmRun.Dispose();
            if (!string.IsNullOrEmpty(error))
            {
                AutoMessageBox.Show(ctl, error, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public void ViewLog(String sLog)
        {
            // Opens the log in Notepad only when the file exists; otherwise it shows an
            // information message. The code returned by DoShellExecute is not used.
            if (File.Exists(sLog))
            {
                DoShellExecute("View Log", "NOTEPAD.EXE", sLog, false);
            }
            else
            {
                AutoMessageBox.Show(_myparent, "Log file '" + sLog + "' does not exist.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        // // Run a process - used to view the log in  NOTEPAD
        // Copied from ShellAPI to avoid this dll ref here
        private int DoShellExecute(string sTaskName, string sFilename, String sArgument, bool bDoCheck)
        {
            // Returns 0 or Errors.ERROR_ERROR. With bDoCheck true it reads both output streams to
            // the end and treats any stderr text, or "error" or "failed" in stdout in any letter
            // case, as failure. With bDoCheck false it does not wait, and only an exception while
            // starting sets the error.
            int iErr = 0;
            string sStdOut = string.Empty;
            string sStdErr = string.Empty;
            bool bErrorSet = false;

            char[] seps = { ' ' };

            try
            {
                Process p = new Process();

                //If there are any spaces in the arguement eg in a path then put the arguement in quote marks to preserve them
                if (sArgument.IndexOfAny(seps) > -1)
                {
                    // Quoting keeps a path such as C:\My Logs\run.log as one argument rather than
                    // two.
                    sArgument = "\"" + sArgument + "\"";
                }

                p.StartInfo.FileName = sFilename;
                p.StartInfo.Arguments = sArgument;
                // Redirecting the standard streams requires UseShellExecute to be false.
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;
                p.Start();

                if (bDoCheck)
                {
                    sStdOut = p.StandardOutput.ReadToEnd();
                    sStdErr = p.StandardError.ReadToEnd();
                }

                if (sStdErr.Length > 0)
                {
                    bErrorSet = true;
                }
                else if ((sStdOut.ToLower().IndexOf("error") != -1) || (sStdOut.ToLower().IndexOf("failed") != -1))
                {
                    bErrorSet = true;
                }

            }
            catch (Exception)
            {
                bErrorSet = true;
            }
            finally
            {
                if (bErrorSet)
                {
                    iErr = Errors.ERROR_ERROR; // Command not found
                }
            }

            return iErr;
        }
        
        /// <summary>Saves the worksheet back to file.</summary>
        public bool Save()
        {
            bool bGoodSave = true;

            // Set the app path so file opens/saves work (esp with GIS dll)
            // Resets the working directory like LoadData, since relative file paths used for
            // saving depend on it.
            string appPath = _startFolder;
            System.IO.Directory.SetCurrentDirectory(appPath);

            // Saves in the same order as loading and stops at the first nonzero code; for example,
            // a failed task save leaves jobs unsaved. Any failure shows a warning and makes the
            // method return false.
            int iErr = this.Connections.Save();
            if (iErr == 0)
            {
                iErr = this.Tasks.Save();
                if (iErr == 0)
                {
                    iErr = this.Jobs.Save();
                }
            }

            if (iErr != 0)
            {
                string err_msg = Errors.ErrorMessage(iErr);
                AutoMessageBox.Show(_myparent, "Saving the Workflow data returned an error: " + err_msg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                bGoodSave = false;
            }

            return bGoodSave;
        }
    #endregion
    }
}
