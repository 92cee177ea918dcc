using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obridor.Shared.Core;
using log4net;

namespace Obridor.Workflow.Jobs
{
    public class Job
    { 
        /// <summary>
        /// Gets the layers associated with the job.
        /// </summary>
        /// <value>
        /// The job layers.
        /// </value>
        public JobLayer[] Layers
        { 
            get 
            { 
                // Returns a snapshot array, so callers cannot change the job's layers through it.
                return _Layers.ToArray();
            }
        }

        /// <summary>
        /// Gets or sets the name of the Job.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; } = string.Empty;

        private readonly List<JobLayer> _Layers = new List<JobLayer>();

        public TaskList myTaskList = null;
        protected string _sErrorMessage = string.Empty;
        protected bool _bWorkflowStop = false;

        /// <summary>
        /// Singleton logger declaration for the workflow core
        /// </summary>
        protected static readonly ILog logger = LogManager.GetLogger("Obridor.Workflow.Core");

        protected static readonly string _sStop = "AT STOP WORKFLOW JOB";

        public Job()
        {
            this.myTaskList = new TaskList();
        }

        /// <summary>
        /// Adds a job layer to the job for processing.
        /// </summary>
        /// <param name="groupId">The group identifier.</param>
        /// <param name="layerId">The layer identifier.</param>
        public void AddLayer(string groupId, string layerId)
        {
            // Layers with a null or empty group or layer id are silently dropped.
            if (string.IsNullOrEmpty(groupId) || string.IsNullOrEmpty(layerId))
                return;

            _Layers.Add(new JobLayer(groupId, layerId));
        }

        /// <summary>
        /// Gets the job layer group names in the job.
        /// </summary>
        /// <returns>A collection of job layer group names</returns>
        public string[] GetLayerGroups()
        {
            if (_Layers.Count == 0)
                return new string[] { };

            var groups = new List<string>();
            // Keeps first-seen order and drops exact duplicates; the match is case-sensitive,
            // unlike GetLayers.
            _Layers.ForEach(l =>
            {
                if (!groups.Contains(l.GroupId))
                    groups.Add(l.GroupId);
            });
            return groups.ToArray();
        }

        /// <summary>
        /// Get the job layers in the job and group specified.
        /// </summary>
        /// <param name="groupId">The group identifier.</param>
        /// <returns>A collection of job layers</returns>
        public JobLayer[] GetLayers(string groupId)
        {
            if (string.IsNullOrEmpty(groupId))
                return new JobLayer[] { };

            // Group match ignores case, so "Roads" and "roads" return the same layers.
            var txLayers = _Layers.FindAll(l => l.GroupId.Equals(groupId, StringComparison.CurrentCultureIgnoreCase));
            return txLayers.ToArray();
        }

        /// <summary>
        /// Copies job to current job
        /// </summary>
        /// <param name="job">Job</param>
        public void Copy(Job job)
        {
            // A null source leaves this job unchanged. Layers are not copied, only the name and
            // tasks.
            if (job != null)
            {
                this.Name = job.Name;
                this.myTaskList.Clear();

                // Each entry is copied into a new TaskEntry so the two jobs never share task
                // objects.
                foreach (TaskEntry te in job.myTaskList)
                {
                    TaskEntry myTE = new TaskEntry();
                    myTE.Copy(te);
                    this.myTaskList.Add(myTE);
                }
            }
        }

        protected void ShowFormRunning(Form frmRun)
        {
            frmRun.Show();
            // Forces a repaint before the blocking process run, which would otherwise leave the
            // form unpainted.
            frmRun.Update();
        }

        protected void HideFormRunning(Form frmRun)
        {
            frmRun.Hide();
        }

        protected void ShowTaskResults(int iReturn, Control ctl, string sType, string sMyName, string sLog)
        {
            string sError;

            if (iReturn == 0)
            {
                sError = string.Format("{0} '{1}' completed successfully", sType, sMyName);
                AutoMessageBox.Show(ctl, sError, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {

                // 423 means completed with warnings; every other non-zero code is reported as a
                // failure.
                if (iReturn == Core.Errors.ERROR_CONSOLE_OGRINFO_WARNING)
                {
                    sError = string.Format("{0} '{1}' completed but reported some warnings\n\nWould you like to see the log for more details?", sType, sMyName);
                }
                else
                {                    
                    string er = Core.Errors.ErrorMessage(iReturn);
                    sError = string.Format("{0} '{1}' failed with error: {2}\n\nWould you like to see the log for more details?", sType, sMyName, er);
                }
                var res = AutoMessageBox.Show(ctl, sError, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (res == DialogResult.Yes)
                {
                    // The console writes its log to the logs folder under the working folder,
                    // where the Studio's own log is too.
                    sLog = Path.GetFullPath(sLog.Replace('\\', Path.DirectorySeparatorChar));
                    ViewLog(ctl, sLog);
                }
            }
        }

        protected void ViewLog(Control ctl, string sLog)
        {
            if (File.Exists(sLog))
            {
                // bDoCheck is false, so Notepad's output is not read and only a start failure
                // gives 9999.
                DoShellExecute("View Log", "NOTEPAD.EXE", sLog, false);
            }
            else
            {
                AutoMessageBox.Show(ctl, "Log file '" + sLog + "' does not exist.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        protected int DoShellExecute(string sTaskName, string sFilename, string sArgument, bool bDoCheck)
        {
            int iReturn = 0;
            string sIn = string.Empty;
            string sErr = string.Empty;

            string sOut = "";
            bool bError = false;

            char[] chcSpace = { ' ' };

            Process myProc = new Process();
            // Arguments containing a space are quoted so they reach the program as one argument.
            if (sArgument.IndexOfAny(chcSpace) > -1)
            {
                sArgument = "\"" + sArgument + "\"";
            }
            myProc.StartInfo.FileName = sFilename;
            myProc.StartInfo.Arguments = sArgument;
            myProc.StartInfo.UseShellExecute = false;
            // Input is redirected so the child never waits on the console for input.
            myProc.StartInfo.RedirectStandardInput = true;
            myProc.StartInfo.RedirectStandardOutput = true;
            myProc.StartInfo.RedirectStandardError = true;
            myProc.StartInfo.CreateNoWindow = true;

            logger.Debug("Executing: `" + sFilename + " " + sArgument + "` for " + sTaskName);

            try
            {
                myProc.Start();

                if (bDoCheck)
                {
                    // Get the output of the process in case we need to display it.
                    var errTask = myProc.StandardError.ReadToEndAsync();
                    sIn = myProc.StandardOutput.ReadToEnd();
                    // Stderr is read in the background while stdout is read to the end.
                    sErr = errTask.Result;
                }

                // Check for errors in task run
                if (sErr.Length > 0)
                {
                    sOut = sErr;
                    bError = true;
                }
                else if (sIn.ToLower().IndexOf("error") != -1 || sIn.ToLower().IndexOf("failed") != -1)
                {
                    sOut = sIn;
                    bError = true;
                }
            }
            catch (Exception e)
            {
                bError = true;
                sOut = e.ToString();
            }
            finally
            {
                if (bError)
                {
                    // All detected failures collapse to 9999; the text in sOut is not returned or
                    // logged.
                    iReturn = Core.Errors.ERROR_ERROR;
                }
            }

            // 0 only when no error text was found or reading was skipped; the exit code is not
            // used.
            return iReturn;
        }

        /// <summary>
        /// Gets the s error message.
        /// </summary>
        /// <returns>The s error message</returns>
        public string sErrorMessage
        {
            get { return this._sErrorMessage; }
        }

        /// <summary>
        /// Gets the WorkflowStop property.
        /// </summary>
        /// <returns>The WorkflowStop property.</returns>
        public bool WorkflowStop
        {
            get { return this._bWorkflowStop; }
        }

        /// <summary>
        /// Output messages to the log file and console depending on settings.
        /// </summary>
        /// <param name="sOutput">The s output.</param>
        /// <param name="bError">if set to <c>true</c> [b error].</param>
        /// <param name="bDebug">if set to <c>true</c> [b debug].</param>
        protected void OutputMessages(string sOutput, bool bError, bool bDebug)
        {
            // Check to see if we are in debug mode - if so, display message
            if (bDebug)
                System.Console.WriteLine(sOutput);

            // Output the error messages to the log file
            if (bError)
            {
                logger.Error(sOutput);
                return;
            }

            logger.Info(sOutput);
        }

        public virtual int Execute(Form frmRun, Control ctl, bool debug)
        {
            string myWorkflowDir = Obridor.Shared.Config.App.Config.Workflow.ConsoleAppPath;        

            ShowFormRunning(frmRun);
            // The job name is passed as the console program's only argument. The path is made
            // full, as Mono does not find a relative program path with folders in it.
            int iReturn = DoShellExecute(Name, Path.GetFullPath(myWorkflowDir), Name, true);
            HideFormRunning(frmRun);
            // Runs after the form is hidden, so result dialogs are not covered by the running
            // form.
            ShowTaskResults(iReturn, ctl, "Job", Name, "logs\\ConsoleApp.log");
            // Cache is cleared after every run, whatever the result.
            GeometryTables.ClearCache();

            return iReturn;
        }
    }
}
