using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

using Obridor.Shared.Core;
using Obridor.Workflow.Core;

namespace Obridor.Workflow.Tasks
{
    /// <summary>
    /// Runs a VB script through cscript, typed into a hidden cmd.exe.
    /// </summary>
    public class VBSTask : Task
    {
        /// <summary>
        /// VBS Filename
        /// </summary>
        public string Filename { get; set; } = string.Empty;

        public VBSTask()
        {
            Type = "VBSTask";
        }

        /// <summary>
        /// Timeout is not copied.
        /// </summary>
        public void Copy( VBSTask tsk )
        {
            Name = tsk.Name;
            Type = tsk.Type;
            Connections = tsk.Connections;
            AdditionalParams = tsk.AdditionalParams;
            Filename = tsk.Filename;
        }

        public override int Execute(Form frmRun, Control ctl, bool debug)
        {
            int iRetVal = 0;

            ShowFormRunning(frmRun);

            if (!File.Exists( Filename ))
            {
                iRetVal = ((int)Errors.enWorkflowErrors.eVBS_USER_ERROR);

                string sError = string.Format("Task: '{0}' VB Script not found '{1}'", Name, Filename);
                OutputMessages(sError, true, debug);
                _sErrorMessage = sError;
            }
            else
            {
                Process myProcess = new Process();

                // Redirct the output streams of the child process.
                myProcess.StartInfo.FileName = "cmd.exe";
                myProcess.StartInfo.UseShellExecute = false;
                myProcess.StartInfo.RedirectStandardInput = true;
                myProcess.StartInfo.RedirectStandardOutput = true;
                myProcess.StartInfo.RedirectStandardError = true;
                myProcess.StartInfo.CreateNoWindow = true;
                
                string sError = string.Empty;
                try
                {
                    String seperators = " ";
                    char[] delimiters = seperators.ToCharArray();
                    string sCommandLine = string.Empty;

                    myProcess.Start();

                    // Check for path to script with spaces in it
                    if (Filename.IndexOfAny(delimiters) > -1)
                    {
                        sCommandLine = "cscript \"" + Filename + "\" " + AdditionalParams;
                    }
                    else
                    {
                        sCommandLine = "cscript " + Filename + " " + AdditionalParams;
                    }

                    // The command is written to cmd's input and followed by "Exit". Without Exit,
                    // cmd would keep running and ReadToEnd would never return.
                    myProcess.StandardInput.WriteLine(sCommandLine);
                    myProcess.StandardInput.WriteLine("Exit");
                    string sTaskOutput = myProcess.StandardOutput.ReadToEnd();
                    string sTaskError = myProcess.StandardError.ReadToEnd();

                    if (sTaskError.Length > 0)
                    {
                        iRetVal = ((int)Errors.enWorkflowErrors.eVBS_RUNTIME_ERROR);

                        sError = string.Format("Task: '{0}' VB Script Error on file '{1}'.  Error: {2}", Name, Filename, sTaskError);
                        OutputMessages(sError, true, debug);
                        _sErrorMessage = sError;
                    }
                    else
                    {
                        // The output also contains the cmd banner and the command as it was echoed
                        // back, so a script path or a parameter containing "error" is enough to
                        // mark the task as failed.
                        if (sTaskOutput.ToLower().IndexOf("error") != -1)
                        {
                            iRetVal = ((int)Errors.enWorkflowErrors.eVBS_RUNTIME_ERROR);

                            sError = string.Format("Task: '{0}' VB Script Error on file '{1}'.  Error: {2}", Name, Filename, sTaskOutput);
                            OutputMessages(sError, true, debug);
                            _sErrorMessage = sError;
                        }
                        else if (sTaskOutput == _sStop)
                        {
                            _bWorkflowStop = true;
                        }
                    }
                }
                catch (Exception eX)
                {
                    iRetVal = ((int)Errors.enWorkflowErrors.eVBS_RUNTIME_ERROR);

                    sError = string.Format("Task: '{0}' VB Script Error on file '{1}'.  Error: {2}", Name, Filename, eX.ToString());
                    OutputMessages(sError, true, debug);
                    _sErrorMessage = sError;
                }
                finally
                {
                    myProcess.Close();
                }
            }

            HideFormRunning(frmRun);
            ShowTaskResults(iRetVal, ctl, Type, Name, "logs\\Studio.log");

            // Clear schema lookup cache after executing the script
            GeometryTables.ClearCache();

            return iRetVal;
        }
    }
}
