using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Obridor.Shared.Core;
using Obridor.Workflow.Core;
using Obridor.Workflow.Connections;

namespace Obridor.Workflow.Tasks
{
    /// <summary>
    /// Base for every workflow task: holds the shared settings and the helpers that show the
    /// running form, report results, run shell programs and write to the log. Subclasses set Type
    /// in their constructor and override Execute.
    /// </summary>
    public class Task
    {
        #region Properties

        /// <summary>
        /// Zero means "no timeout set"; SPTask then falls back to 3600 seconds for the command.
        /// </summary>
        public int Timeout { get; set; } = 0; // No timeout

        /// <summary>
        /// Task Type
        /// </summary>
        public string Type { get; protected set; }

        /// <summary>
        /// Task Name
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Connection 
        /// </summary>
        public ConnectionCollection Connections = null;

        /// <summary>
        /// AdditionalParams
        /// </summary>
        public string AdditionalParams { get; set; } = string.Empty;


        protected WorkflowExecution _workflowExecution = new WorkflowExecution();

        #endregion

        protected static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.Workflow.Core");
        /// <summary>
        /// A task signals the workflow to stop only when its whole output equals this text exactly,
        /// so trailing text or a newline keeps the stop from being seen.
        /// </summary>
        protected static readonly string _sStop = "AT STOP WORKFLOW JOB";

        protected string _sErrorMessage = string.Empty;
        /// <summary>
        /// Holds the most recent error text this instance produced; it is not cleared between runs.
        /// </summary>
        public string sErrorMessage { get { return _sErrorMessage; } }

        protected bool _bWorkflowStop = false;
        public bool WorkflowStop { get { return _bWorkflowStop; } }

        /// <summary>
        /// Look up a connection by name in the task's connections
        /// </summary>
        /// <param name="sName">Name of the connection</param>
        /// <returns>The connection, or null if there is none</returns>
        public Connection UpdateConnection(string sName)
        {
            Connection connection = null;
            if (Connections != null)
            {
                connection = Connections[sName];
            }
            return connection;
        }

        /// <summary>
        /// Override this function to execute each task
        /// </summary>
        /// <param name="frmRun"></param>
        /// <param name="ctl"></param>
        /// <param name="debug"></param>
        /// <returns></returns>
        public virtual int Execute( Form frmRun, Control ctl, bool debug )
        {
            return 0;
        }

        protected void ShowFormRunning(Form frmRun)
        {
            // Update forces a repaint right away, because the task that follows runs on the same
            // thread and would leave the form blank until it finished.
            frmRun.Show();
            frmRun.Update();
        }

        protected void HideFormRunning(Form frmRun)
        {
            frmRun.Hide();
        }

        protected void ShowTaskResults( int iReturn, Control ctl, string sType, string sMyName, string sLog)
        {
            ShowTaskResults( iReturn, ctl, sType, sMyName, sLog, "");
        }

        /// <summary>
        /// Zero shows a plain success box. Any other code asks Yes/No whether to open the log, and
        /// sDestSchema is used only in the permission-error message.
        /// </summary>
        protected void ShowTaskResults(int iReturn, Control ctl, string sType, string sMyName, string sLog, string sDestSchema)
        {
            logger.Debug(_sErrorMessage);
            DialogResult dr;
            string sMsg;
            if (iReturn == 0)
            {
                sMsg = string.Format("{0} '{1}' completed successfully", sType, sMyName);
                Shared.Core.AutoMessageBox.Show(ctl, sMsg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                switch (iReturn)
                {
                    case ((int)Errors.enWorkflowErrors.eOK_WITH_WARNINGS):
                        sMsg = sType + " '" + sMyName + "' completed but reported some warnings\n\n" +
                            "Would you like to see the log for more details?";
                        break;
                    // Both the V5 and V6 access errors produce the same message, which names the
                    // schema and the GRANT an admin would need to run.
                    case ((int)Errors.enWorkflowErrors.eSDT_V5_DB_ACCESS_ERROR):
                    case ((int)Errors.enWorkflowErrors.eSDT_V6_DB_ACCESS_ERROR):
                        sMsg = sType + " '" + sMyName + "' failed with a database schema permission error." +
                            "\n\nCould not write to schema " + sDestSchema + ".\n\n";
                        sMsg += "In order to write to this schema you can ask a SDW admin to run the command:\n\n";
                        sMsg += "GRANT " + sDestSchema + "_owner TO \"SDWCreator\"\n\n";
                        sMsg += "Would you like to see the log for more details?";
                        break;
                    default:
                        string sError = Errors.ErrorMessage( iReturn );
                        sMsg = sType + " '" + sMyName + "' failed with error: " + sError + "\n\n" +
                            "Would you like to see the log for more details?";
                        break;
                }
                
                dr = Shared.Core.AutoMessageBox.Show( ctl, sMsg, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                if (dr == DialogResult.Yes)
                {
                    // handle relative path for log file: the Studio and the consoles it starts
                    // write their logs to one logs folder under the working folder.
                    sLog = Path.GetFullPath(sLog.Replace('\\', Path.DirectorySeparatorChar));
                    ViewLog(ctl, sLog);
                }
            }
        }

        protected void ViewLog(Control ctl, string sLog)
        {
            if (File.Exists(sLog))
            {
                // bDoCheck is false, so the editor is started without reading its output, and the
                // return value is ignored.
                DoShellExecute("View Log", "NOTEPAD.EXE", sLog, false);
            }
            else
            {
                string sMsg = "Log file '" + sLog + "' does not exist."; ;
                Shared.Core.AutoMessageBox.Show(ctl, sMsg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
        }

        /// <summary>
        /// Run an External Shell program, checking for problems if bDoCheck = true
        /// </summary>
        /// <param name="sTaskName">Name of the task</param>
        /// <param name="sFilename">Full path to the executable</param>
        /// <param name="sArgument">The arguments passed to the executable</param>
        /// <param name="bDoCheck">Check standard output and error output for errors</param>
        /// <returns></returns>
        protected int DoShellExecute(string sTaskName, string sFilename, string sArgument, bool bDoCheck)
        {
            int iRetVal = 0;

            // Shell returned results in stdout This is ok, we will check these 
            // Results for the word ERROR and use that as a source of failure
            string sTaskOutput = string.Empty;
            string sTaskError = string.Empty;
            bool bReportError = false;

            char[] delimiters = { ' ' };

            try
            {
                Process myProcess = new Process();

                // Redirct the output streams of the child process.
                if (sArgument.IndexOfAny(delimiters) > -1)
                {
                    sArgument = "\"" + sArgument + "\"";
                }

                myProcess.StartInfo.FileName = sFilename;
                myProcess.StartInfo.Arguments = sArgument;
                myProcess.StartInfo.UseShellExecute = false;
                myProcess.StartInfo.RedirectStandardInput = true;
                myProcess.StartInfo.RedirectStandardOutput = true;
                myProcess.StartInfo.RedirectStandardError = true;
                myProcess.StartInfo.CreateNoWindow = true;
                myProcess.Start();

                if (bDoCheck == true)
                {
                    // Read the output (or the error)
                    // At the end of this we should have task completed
                    sTaskOutput = myProcess.StandardOutput.ReadToEnd();
                    sTaskError = myProcess.StandardError.ReadToEnd();
                }

                // Any text at all on standard error counts as a failure, even when the output
                // itself looks clean.
                if (sTaskError.Length > 0)
                {
                    sTaskOutput = sTaskError;
                    bReportError = true;
                }
                else if ((sTaskOutput.ToLower().IndexOf("error") != -1) || (!(sTaskOutput.ToLower().IndexOf("failed") == -1)))
                {
                    bReportError = true;
                }
            }
            catch (Exception eX)
            {
                bReportError = true;
                sTaskOutput = eX.ToString();
            }
            finally
            {
                // The result is set in finally so that both the output checks and an exception
                // lead to the same error code.
                if (bReportError == true)
                {
                    iRetVal = ((int)Errors.enWorkflowErrors.eEXTERNAL_SHELL_USER_ERROR);
                }
            }

            return iRetVal;
        }

        /// <summary>
        /// Console output happens only in debug mode; the log always receives the message, at Error
        /// or Info level.
        /// </summary>
        protected void OutputMessages(string sOutput, bool bError, bool bDebug)
        {
            if (bDebug)
            {
                Console.WriteLine(sOutput);
            }

            if (bError)
            {
                logger.Error(sOutput);
            }
            else
            {
                logger.Info(sOutput);
            }
        }
    }
}
