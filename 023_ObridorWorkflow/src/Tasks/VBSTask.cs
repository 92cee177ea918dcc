using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

using Obridor.Shared.Core;
using Obridor.Workflow.Core;

namespace Obridor.Workflow.Tasks
{
    /// <summary>
    /// Runs a VB script through cscript, started by a hidden cmd.exe.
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
                    char[] delimiters = { ' ' };
                    string sCommandLine = string.Empty;

                    // Check for path to script with spaces in it
                    if (Filename.IndexOfAny(delimiters) > -1)
                    {
                        sCommandLine = "cscript //nologo \"" + Filename + "\" " + AdditionalParams;
                    }
                    else
                    {
                        sCommandLine = "cscript //nologo " + Filename + " " + AdditionalParams;
                    }

                    // The command is passed on cmd's command line with echo off, so no banner or
                    // echoed command is mixed into the output. Input is closed so the script sees its end.
                    // Standard error is read alongside standard output so neither pipe can fill up.
                    myProcess.StartInfo.Arguments = "/Q /C " + sCommandLine;
                    myProcess.Start();
                    myProcess.StandardInput.Close();
                    var errorReader = myProcess.StandardError.ReadToEndAsync();
                    string sTaskOutput = myProcess.StandardOutput.ReadToEnd();
                    string sTaskError = errorReader.Result;

                    if (sTaskError.Length > 0)
                    {
                        iRetVal = ((int)Errors.enWorkflowErrors.eVBS_RUNTIME_ERROR);

                        sError = string.Format("Task: '{0}' VB Script Error on file '{1}'.  Error: {2}", Name, Filename, sTaskError);
                        OutputMessages(sError, true, debug);
                        _sErrorMessage = sError;
                    }
                    else
                    {
                        // The output holds only what the script itself printed.
                        if (sTaskOutput.ToLower().IndexOf("error") != -1)
                        {
                            iRetVal = ((int)Errors.enWorkflowErrors.eVBS_RUNTIME_ERROR);

                            sError = string.Format("Task: '{0}' VB Script Error on file '{1}'.  Error: {2}", Name, Filename, sTaskOutput);
                            OutputMessages(sError, true, debug);
                            _sErrorMessage = sError;
                        }
                        else if (sTaskOutput.Trim() == _sStop.Trim())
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
