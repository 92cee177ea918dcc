/*
 * Runs an external program as a workflow task and turns how it ended into a workflow error code.
 * After checking that the file exists, Execute starts the program hidden, with AdditionalParams as
 * its arguments, and reads both output streams to the end. Any standard error text, or the word
 * "error" in standard output, counts as a runtime failure; output equal to the stop marker sets
 * the stop flag instead. Every path ends by hiding the running form, showing the result dialog and
 * clearing the geometry table cache.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

using Obridor.Shared.Core;
using Obridor.Workflow.Core;


namespace Obridor.Workflow.Tasks
{
    public class EXETask : Task
    {
        /// <summary>
        /// EXE Filename
        /// </summary>
        public string Filename { get; set; } = string.Empty;

        public EXETask()
        {
            Type = "EXETask";
        }

        /// <summary>
        /// Copies another EXE task's settings; Connections ends up as the same collection object,
        /// not a copy of it.
        /// </summary>
        public void Copy(EXETask tsk)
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

            // A missing, empty or null Filename fails here as a user error, and no process is
            // started.
            if (!File.Exists( Filename ))
            {
                iRetVal = ((int)Errors.enWorkflowErrors.eEXE_USER_ERROR);

                string sError = string.Format("Task: '{0}' Program not found '{1}'", Name, Filename);
                OutputMessages(sError, true, debug);
                _sErrorMessage = sError;
            }
            else
            {
                Process myProcess = new Process();

                // get the working directory
                int iSeparator = Filename.LastIndexOf('\\');
                // Keeps everything before the last backslash: "C:\Tools\load.exe" gives index 8
                // and "C:\Tools". A bare "load.exe" (index -1) or "\load.exe" (index 0) gives an
                // empty string, so the current directory is used.
                string workingDir = iSeparator > 0 ? Filename.Substring(0, iSeparator) : string.Empty;

                // Redirct the output streams of the child process.
                myProcess.StartInfo.FileName = Filename;
                myProcess.StartInfo.Arguments = AdditionalParams;
                myProcess.StartInfo.WorkingDirectory = workingDir;
                myProcess.StartInfo.UseShellExecute = false;
                myProcess.StartInfo.RedirectStandardInput = true;
                myProcess.StartInfo.RedirectStandardOutput = true;
                myProcess.StartInfo.RedirectStandardError = true;
                myProcess.StartInfo.CreateNoWindow = true;

                string sError = string.Empty;
                try
                {
                    myProcess.Start();
                    // Closing input means a program that reads from it sees end of input instead
                    // of waiting.
                    myProcess.StandardInput.Close();
                    // Standard error is read in the background while standard output is read here,
                    // so neither pipe can fill up and block the child.
                    var errorRead = myProcess.StandardError.ReadToEndAsync();
                    string sTaskOutput = myProcess.StandardOutput.ReadToEnd();
                    string sTaskError = errorRead.Result;

                    if (sTaskError.Length > 0)
                    {
                        iRetVal = ((int)Errors.enWorkflowErrors.eEXE_RUNTIME_ERROR);

                        sError = string.Format("Task: '{0}' Executable Error on file '{1}'.  Error: {2}", Name, Filename, sTaskError);
                        OutputMessages(sError, true, debug);
                        _sErrorMessage = sError;
                    }
                    else
                    {
                        // The search ignores case, so output such as "ERROR: bad row" fails the
                        // task even when standard error is empty.
                        if (sTaskOutput.ToLower().IndexOf("error") != -1)
                        {
                            iRetVal = ((int)Errors.enWorkflowErrors.eEXE_RUNTIME_ERROR);

                            sError = string.Format("Task: '{0}' Executable Error on file '{1}'.  Error: {2}", Name, Filename, sTaskOutput);
                            OutputMessages(sError, true, debug);
                            _sErrorMessage = sError;
                        }
                        else if (sTaskOutput == _sStop)
                        {
                            // Set only when the output is exactly the stop marker, with no
                            // trailing line break or spaces.
                            _bWorkflowStop = true;
                        }
                    }
                }
                catch (Exception eX)
                {
                    iRetVal = ((int)Errors.enWorkflowErrors.eEXE_RUNTIME_ERROR);

                    sError = string.Format("Task: '{0}' Executable Error on file '{1}'.  Error: {2}", Name, Filename, eX.ToString());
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

            // Clear schema lookup cache after executing the program
            GeometryTables.ClearCache();

            return iRetVal;
        }
    }
}
