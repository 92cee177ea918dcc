/*
 * Runs one named workflow job from the command line and returns its result as the process exit
 * code. The constructor parses the flags and reads configuration into fields. Start then prints
 * help, or optionally versions, and hands off to StartJob, which loads connections, tasks and jobs
 * and walks the job's task list in order. Each task is dispatched by type to WorkflowExecution.
 * When no configured task has that name, it is matched against the sources of the active DataShare
 * configuration and run as an external process. Error text is gathered into shared fields as tasks
 * run, and in silent mode an email goes out when the job fails or leaves warnings.
 */
namespace Obridor.Workflow.Console
{
    using Obridor.iShareData.Lib;
    using static Obridor.Shared.Config.App;
    using Obridor.Shared.Core;
    using Obridor.Workflow.Connections;
    using Obridor.Workflow.Core;
    using Obridor.Workflow.Jobs;
    using Obridor.Workflow.Tasks;
    using log4net;
    using System;
    using System.Diagnostics;
    using System.IO;

    internal class ConsoleApp
    {
        /// <summary>
        /// Filled by LoadData in a fixed order, because tasks are loaded against the already loaded
        /// connections.
        /// </summary>
        private readonly ConnectionCollection Connections = new ConnectionCollection();
        private readonly TaskCollection Tasks = new TaskCollection();
        private readonly JobCollection Jobs = new JobCollection();

        private readonly bool _bSilent;
        /// <summary>
        /// Starts as true, so console echo is on unless -nodebug is passed.
        /// </summary>
        private readonly bool _bDebug = true;
        private readonly bool _bHelp;
        private readonly bool _bVersion;
        private readonly bool _bTimings;

        private readonly string _sJobName = string.Empty;
        private readonly string _sConfigFile = string.Empty;

        private static readonly ILog logger = LogManager.GetLogger("Obridor.Workflow.Console");
        private string _conTypes = string.Empty;
        private string _settings = string.Empty;
        private string _ogrFolder = string.Empty;
        private string _gdalCoreFolder = string.Empty;
        private string _gdalDataFolder = string.Empty;
        private string _shptreeFolder = string.Empty;
        private string _projlibFolder = string.Empty;
        private string _sDataShareConsolePath = string.Empty;
        private string _sErrorMessage = string.Empty;
        private string _sWarningMessage = string.Empty;
        private DataShare _isdObj;
        /// <summary>
        /// Caches a successful LoadDataShareConfig, so later external tasks in the same run skip
        /// the reload and checks.
        /// </summary>
        private bool _bDataShareConfigLoaded;
        /// <summary>
        /// Set only by LoadSettings. StartJob refuses to run any job when it is true.
        /// </summary>
        private bool _bStartupErrors;
        /// <summary>
        /// Set when a successful task asks the workflow to stop. ProcessTheJob checks it after
        /// every task and leaves the loop.
        /// </summary>
        private bool _bWorkflowStop;
        private string _sTo = string.Empty;
        private string _sCC = string.Empty;
        private string _sSubject = string.Empty;
        /// <summary>
        /// Passed through to DoSDTTask only.
        /// </summary>
        private string _sErrorConfig = string.Empty;

        public ConsoleApp(string[] args)
        {
            // Make the current process id available to the logger
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;

            // With no arguments at all, settings are never loaded and Start only prints the usage
            // text.
            if (args.Length > 0)
            {
                var bOtherParams = false;
                // The job name is always taken from the first argument, even when that argument is
                // a flag. It is cleared below only in the single-argument case.
                _sJobName = args[0];
                // Every argument, the first included, is compared case-insensitively against each
                // flag, so flags may appear anywhere. Later flags win: "-debug -nodebug" ends with
                // debug off.
                for (var i = 0; i < args.Length; i++)
                {
                    if (args[i].ToLower() == "-debug")
                    {
                        _bDebug = true;
                        bOtherParams = true;
                    }

                    if (args[i].ToLower() == "-nodebug")
                    {
                        _bDebug = false;
                        bOtherParams = true;
                    }

                    if (args[i].ToLower() == "-silent")
                    {
                        _bSilent = true;
                        bOtherParams = true;
                        // Whether this line reaches the console depends on _bDebug at this point,
                        // so a -nodebug placed before -silent suppresses it.
                        OutputMessages("ConsoleApp: Operating in silent mode", false);
                    }

                    if (args[i].ToLower() == "-timings")
                    {
                        _bTimings = true;
                        bOtherParams = true;
                    }

                    if (args[i].ToLower() == "-?" || args[i].ToLower() == "-h" || args[i].ToLower() == "-help")
                    {
                        _bHelp = true;
                        bOtherParams = true;
                    }

                    if (args[i].ToLower() == "-version")
                    {
                        _bVersion = true;
                        bOtherParams = true;
                    }
                }

                // Example: "ConsoleApp.exe -version" sets _bVersion and clears the job name, so
                // StartJob reports that no job name was given. "ConsoleApp.exe MyJob" keeps
                // "MyJob".
                if (args.Length == 1)
                {
                    if (bOtherParams)
                    {
                        _sJobName = string.Empty;
                    }
                }

                LoadSettings();
            }
            else
            {
                _bHelp = true;
            }
        }

        [STAThread]
        private static int Main(string[] args)
        {
            // log4net takes its settings from the log4net section of ConsoleApp.exe.config
            log4net.Config.XmlConfigurator.Configure();
            var app = new ConsoleApp(args);
            // Start's integer result becomes the process exit code: 0 on success, otherwise an
            // Errors code.
            return app.Start();
        }

        /// <summary>
        /// Sends every message to the log at Error or Info level. The message is also written to
        /// the console only while debug mode is on.
        /// </summary>
        private void OutputMessages(string sOutput, bool bError)
        {
            if (_bDebug)
            {
                System.Console.WriteLine(sOutput);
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

        /// <summary>
        /// Stops at the first non-zero result, so a failed connection load also skips the task and
        /// job loads, and that code is returned.
        /// </summary>
        private int LoadData()
        {
            int iReturn = Connections.Load(_conTypes, _settings);
            if (iReturn == 0)
            {
                iReturn = Tasks.Load(_settings, Connections);
                if (iReturn == 0)
                {
                    iReturn = Jobs.Load(_settings);
                }
            }
            return iReturn;
        }

        /// <summary>
        /// Runs an external program with redirected streams and no window, and returns 0 or
        /// ERROR_CONSOLE_SHELLEXECUTE_FAILURE. Failure means any text on standard error, the word
        /// "error" in any letter case anywhere in standard output, or an exception while starting
        /// or reading. On failure the details are logged and stored in both message fields; on
        /// success the captured output is logged as information.
        /// </summary>
        private int shellExecute(string sTaskName, string sFilename, string sArgument)
        {
            int iReturn = 0;

            var output = string.Empty;
            var sError = string.Empty;
            var bError = false;
            string sAdditionalInfo;

            try
            {
                var p = new Process
                {
                    StartInfo =
                    {
                        FileName = sFilename,
                        Arguments = sArgument,
                        UseShellExecute = false,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true
                    }
                };
                p.Start();
                // Standard error is read in the background while standard output is read to the
                // end. The process has finished writing both streams before the error checks below run.
                var errorRead = p.StandardError.ReadToEndAsync();
                // Reading standard output to the end on this thread while standard error drains in
                // the background stops either pipe from filling up and blocking the child process.
                output = p.StandardOutput.ReadToEnd();
                sAdditionalInfo = errorRead.Result;
                if (sAdditionalInfo.Length > 0)
                {
                    sError = sAdditionalInfo;
                    bError = true;
                }
                else if (output.ToLower().IndexOf("error") != -1)
                {
                    sError = output;
                    bError = true;
                }
            }
            catch (Exception e)
            {
                bError = true;
                sError = e.ToString();
            }
            finally
            {
                if (bError)
                {
                    iReturn = Errors.ERROR_CONSOLE_SHELLEXECUTE_FAILURE;
                    sAdditionalInfo = string.Format("Task: '{0}' failed on ShellExecute command: '{1}', {2}, {3}",
                        sTaskName, sFilename, sArgument, sError);
                    OutputMessages(sAdditionalInfo, true);
                    _sErrorMessage = sAdditionalInfo;
                    // Appended with HTML breaks so that several failures can build up across
                    // tasks, and a non-empty value later triggers the silent-mode email.
                    _sWarningMessage += sAdditionalInfo + "<br><br>";
                }
                else
                {
                    OutputMessages(output, false);
                }
            }

            return iReturn;
        }

        /// <summary>
        /// Returns true only when the active configuration has at least one source, the console
        /// path is set and the file exists there. Any exception while creating or reading the
        /// configuration yields false.
        /// </summary>
        private bool LoadDataShareConfig()
        {
            var bReturn = false;
            try
            {
                if (_bDataShareConfigLoaded)
                {
                    bReturn = true;
                }
                else
                {
                    _isdObj = new DataShare();
                    if (_isdObj != null)
                    {
                        var isdConfig = _isdObj.GetActiveConfig();
                        if (isdConfig.iShareDataSources.Count > 0 && _sDataShareConsolePath.Length > 0 && File.Exists(_sDataShareConsolePath))
                        {
                            bReturn = true;
                            _bDataShareConfigLoaded = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
            return bReturn;
        }

        /// <summary>
        /// Handles a task name that matches no configured task. A name ending in "[DataShare]" is
        /// looked up among the active configuration's sources and run through shellExecute. Every
        /// other outcome without a run is reported as a missing task.
        /// </summary>
        private int CheckExternalTasks(string sTaskName)
        {
            var space = " ".ToCharArray();
            var nReturn = 0;
            var found = false;

            // check for DataShare task
            if (sTaskName.EndsWith("[DataShare]"))
            {
                if (!File.Exists(_sDataShareConsolePath))
                {
                    // A non-zero code here keeps the "does not exist" message below from also
                    // firing.
                    nReturn = Errors.ERROR_CONSOLE_EXE_FILENOTFOUND;
                    var sMessage = string.Format("Task: '{0}' cannot run, as DataShare Synchronise Application cannot be found.", sTaskName);
                    OutputMessages(sMessage, true);
                    _sErrorMessage = sMessage;
                }
                else if (LoadDataShareConfig())
                {
                    var isdConfig = _isdObj.GetActiveConfig();
                    // Only the first source whose display name plus " [DataShare]" equals the task
                    // name is run. Example: the source "Roads" matches the task "Roads
                    // [DataShare]".
                    foreach (iShareDataSource isd in isdConfig.iShareDataSources)
                    {
                        if (isd.sDisplayName + " [DataShare]" == sTaskName)
                        {
                            // Task to attempt
                            // type is shellexecute, param 1= name of executable, param 2 = argument to pass.
                            var sMessage = string.Format("Task: Attempting '{0}' of type '{1}'",
                                sTaskName, "DataShare");
                            OutputMessages(sMessage, false);

                            // put quotes around arguments if they have spaces in...
                            string sConsolePath;
                            // Only the space character triggers quoting. Example: a display name
                            // of North Roads with a config path C:\cfg.xml gives the arguments: -f
                            // C:\cfg.xml -s "North Roads".
                            if (_sDataShareConsolePath.IndexOfAny(space) > -1)
                            {
                                sConsolePath = "\"" + _sDataShareConsolePath + "\"";
                            }
                            else
                            {
                                sConsolePath = _sDataShareConsolePath;
                            }
                            string sConfigFilePath;
                            if (isdConfig.sConfigFilePath.IndexOfAny(space) > -1)
                            {
                                sConfigFilePath = "\"" + isdConfig.sConfigFilePath + "\"";
                            }
                            else
                            {
                                sConfigFilePath = isdConfig.sConfigFilePath;
                            }
                            string sDisplayName;
                            if (isd.sDisplayName.IndexOfAny(space) > -1)
                            {
                                sDisplayName = "\"" + isd.sDisplayName + "\"";
                            }
                            else
                            {
                                sDisplayName = isd.sDisplayName;
                            }

                            nReturn = shellExecute(sTaskName, sConsolePath, "-f " + sConfigFilePath + " -s " + sDisplayName);
                            found = true;
                            break;
                        }
                    }
                }
            }

            // Reached with 0 and nothing found when the suffix is absent, when the configuration
            // fails to load, or when no source name matches.
            if (nReturn == 0 && found == false)
            {
                nReturn = Errors.ERROR_CONSOLE_FAIL_TASK_EXIST;
                var sMessage = string.Format("Task: '{0}' does not exist.", sTaskName);
                OutputMessages(sMessage, true);
                _sErrorMessage = sMessage;
            }

            return nReturn;
        }

        /// <summary>
        /// Dispatches on the task's Type string and casts to the matching subclass. For known types
        /// the failure text comes from WorkflowExecution; an unknown type is reported here.
        /// </summary>
        private int RunTask(Task tsk)
        {
            var oexec = new WorkflowExecution();
            int nRval;
            string sMessage;

            switch (tsk.Type)
            {
                case "SPTask":
                    nRval = oexec.DoSPTask((SPTask)tsk, _ogrFolder, _bDebug);
                    sMessage = oexec.sErrorMessage;
                    break;

                case "VBSTask":
                    nRval = oexec.DoVBSTask((VBSTask)tsk, _bDebug);
                    sMessage = oexec.sErrorMessage;
                    break;

                case "SDTTask":
                    nRval = oexec.DoSDTTask((SDTTask)tsk, _ogrFolder, _gdalDataFolder, _gdalCoreFolder, _projlibFolder, _shptreeFolder,
                        _sErrorConfig, _bDebug);
                    sMessage = oexec.sErrorMessage;
                    break;

                case "EXETask":
                    nRval = oexec.DoEXETask((EXETask)tsk, _bDebug);
                    sMessage = oexec.sErrorMessage;
                    break;

                default:
                    sMessage = string.Format("Task: '{0}' type '{1}' not known.", tsk.Name, tsk.Type);
                    nRval = Errors.ERROR_CONSOLE_FAIL_TASK_TYPE;
                    OutputMessages(sMessage, true);
                    _sErrorMessage = sMessage;
                    break;
            }

            if (nRval == 0)
            {
                sMessage = string.Format("Task '{0}' completed successfully.", tsk.Name);
                OutputMessages(sMessage, false);

                // The stop request is honoured only when the task succeeded.
                if (oexec.WorkflowStop)
                {
                    _bWorkflowStop = true;
                }
            }
            else
            {
                // Task failures are added to the warning text but do not change the job's return
                // value in ProcessTheJob.
                _sWarningMessage += sMessage + "<br><br>";
            }

            return nRval;
        }

        /// <summary>
        /// Runs the tasks in list order. It returns non-zero only when a task marked dependent
        /// follows a failed task, which also stops the run. Example: for tasks A, B (dependent) and
        /// C, a failure of A stops before B and C. If B is not dependent, B runs, and C would
        /// depend only on B's result.
        /// </summary>
        private int ProcessTheJob(Job TheJob)
        {
            var iReturn = 0;
            var sPrevious = string.Empty;
            DateTime dtStart, dtEnd;
            var bLastTaskOK = true;

            foreach (TaskEntry th in TheJob.myTaskList)
            {
                // Dependency is checked against the task immediately before this one, not against
                // all earlier tasks.
                if (bLastTaskOK == false && th.isDependent)
                {
                    iReturn = Errors.ERROR_CONSOLE_FAIL_ON_DEPEND;
                    var sMessage = string.Format("Task: '{0}' is dependant on '{1}', which failed.", th.Name, sPrevious);
                    OutputMessages(sMessage, true);
                    _sErrorMessage = sMessage;
                    break;
                }

                var nReturn = 0;
                // A null result means no configured task has this name, which routes the entry to
                // the external task lookup.
                Task tsk = Tasks[th.Name];
                if (tsk == null)
                {
                    // may be a DataShare task
                    dtStart = DateTime.Now;
                    nReturn = CheckExternalTasks(th.Name);
                    dtEnd = DateTime.Now;
                }
                else
                {
                    var sMessage = string.Format("Task: Attempting '{0}' of type '{1}'",
                        tsk.Name, tsk.Type);
                    OutputMessages(sMessage, false);
                    dtStart = DateTime.Now;
                    nReturn = RunTask(tsk);
                    dtEnd = DateTime.Now;
                }

                // Minutes and Seconds are components of the span. Example: 75 seconds prints "1
                // min(s) 15 sec(s) (75000 ms)".
                if (_bTimings)
                {
                    var tTime = dtEnd - dtStart;
                    var sText = "Task finished in " + tTime.Minutes.ToString() + " min(s) " +
                        tTime.Seconds.ToString() + " sec(s) (" +
                        tTime.TotalMilliseconds.ToString() + " ms).";
                    OutputMessages(sText, false);
                }

                // An OGR info warning counts as success for the next dependent task.
                bLastTaskOK = nReturn == Errors.ERROR_NOERROR || nReturn == Errors.ERROR_CONSOLE_OGRINFO_WARNING;

                sPrevious = th.Name;

                if (_bWorkflowStop)
                {
                    var sMessage = string.Format("Task: '{0}' ordered Workflow to stop.", th.Name);
                    OutputMessages(sMessage, false);
                    break;
                }
            }
            return iReturn;
        }

        /// <summary>
        /// Loads all data afresh, then resolves the job by name. A missing job and a job with no
        /// tasks each return their own error code without running anything.
        /// </summary>
        private int ProcessJob(string sJobName)
        {
            var iReturn = LoadData();
            if (iReturn == 0)
            {
                Job TheJob = Jobs[sJobName];
                if (TheJob == null)
                {
                    var sMessage = string.Format("Job: '{0}' does not exist.", sJobName);
                    OutputMessages(sMessage, true);
                    _sErrorMessage = sMessage;
                    iReturn = Errors.ERROR_CONSOLE_FAIL_JOB_EXIST;
                }
                else if (TheJob.myTaskList.Count == 0)
                {
                    var sMessage = string.Format("Job: '{0}' contains no tasks.", sJobName);
                    OutputMessages(sMessage, false);
                    _sErrorMessage = sMessage;
                    iReturn = Errors.ERROR_CONSOLE_FAIL_JOB_NO_TASKS;
                }
                else
                {
                    var dtStart = DateTime.Now;
                    iReturn = ProcessTheJob(TheJob);
                    var dtEnd = DateTime.Now;

                    if (_bTimings)
                    {
                        var tTime = dtEnd - dtStart;
                        // Example: a job lasting 3,725 seconds prints "1 hour(s) 2 min(s) 5 sec(s)
                        // (3725000 ms)".
                        var sText = "Job finished in " + tTime.Hours.ToString() + " hour(s) " +
                           tTime.Minutes.ToString() + " min(s) " + tTime.Seconds.ToString() + " sec(s) (" +
                            tTime.TotalMilliseconds.ToString() + " ms).";
                        OutputMessages(sText, false);
                    }
                }
            }

            return iReturn;
        }

        private int StartJob()
        {
            var iReturn = 0;
            // Startup errors come from LoadSettings. In that case no job runs, and the run fails.
            if (_bStartupErrors)
            {
                iReturn = Errors.ERROR_ERROR;
                var sMessage = "Workflow cannot start due to errors on configuration";
                OutputMessages(sMessage, true);
                _sErrorMessage = sMessage;
            }
            else
            {
                var sMessage = "Workflow: Started.";
                OutputMessages(sMessage, false);

                if (_sJobName != string.Empty)
                {
                    sMessage = "Job: Processing '" + _sJobName + "'";
                    OutputMessages(sMessage, false);
                    iReturn = ProcessJob(_sJobName);

                    // Non-zero codes are turned into text through Errors.ErrorMessage for the
                    // closing line.
                    if (iReturn == 0)
                    {
                        sMessage = string.Format("Job: Finished processing '{0}'.", _sJobName);
                    }
                    else
                    {
                        var sError = Errors.ErrorMessage(iReturn);
                        sMessage = string.Format("Job: Finished processing '{0}' with errors - {1}", _sJobName, sError);
                    }
                    OutputMessages(sMessage, false);
                }
                else
                {
                    iReturn = Errors.ERROR_CONSOLE_FAIL_JOBNAME;
                    sMessage = "Job: No job name to process.";
                    OutputMessages(sMessage, true);
                    _sErrorMessage = sMessage;
                }

                sMessage = "Workflow: Finished.";
                OutputMessages(sMessage, false);
            }

            // do email when silent mode
            if (_bSilent)
            {
                // Mail is sent on a non-zero result, or on success when warning text was gathered
                // from failed tasks or failed external commands.
                if (iReturn != 0 || _sWarningMessage.Length > 0)
                {
                    DoEmail(iReturn);
                }
            }

            return iReturn;
        }

        /// <summary>
        /// Help takes priority over every other flag and returns 0 without running a job. The
        /// version listing, by contrast, is followed by a normal job run.
        /// </summary>
        public int Start()
        {
            var iRval = 0;
            if (_bHelp)
            {
                OutputMessages("Usage:", false);
                OutputMessages("ConsoleApp.exe <job-name> [-silent] [-debug|-nodebug] [-version] [-timings]", false);
                OutputMessages("ConsoleApp.exe -help|-?", false);
                OutputMessages("", false);
                OutputMessages("<job-name> is the Workflow job to tun", false);
                OutputMessages("-silent will attempt to e-mail when errors occur", false);
                OutputMessages("-debug|-nodebug In debug mode errors get written to console window", false);
                OutputMessages("-version to print version of components being used", false);
                OutputMessages("-timings to get timings", false);
                OutputMessages("", false);
                OutputMessages("-help or -? for this help", false);
            }
            else
            {
                if (_bVersion)
                {
                    // VERSION
                    var version = Obridor.Shared.Version.Version.FileVersions.Split('\r');
                    foreach (var ver in version)
                    {
                        OutputMessages(ver, false);
                    }
                }

                iRval = StartJob();
            }

            return iRval;
        }

        /// <summary>
        /// Sends nothing unless at least one of the To or CC settings is non-empty. The subject is
        /// marked "(ERROR)" for a non-zero result and "(Warnings)" otherwise, and the HTML body
        /// names the job and adds fixed support text.
        /// </summary>
        private void DoEmail(int iReturn)
        {
            if (_sTo.Length > 0 || _sCC.Length > 0)
            {
                var sEmail = new EmailUtils();
                if (sEmail != null)
                {
                    string sSubject;
                    string sMessage;

                    if (iReturn == 0)
                    {
                        sSubject = "(Warnings) " + _sSubject;
                        sMessage = string.Format("Workflow Notification of Failure<br><br>Job {0} has reported some warnings, but has completed.<br><br>Please check the log files for details.",
                        _sJobName);
                    }
                    else
                    {
                        sSubject = "(ERROR) " + _sSubject;
                        if (_sWarningMessage.Length > 0)
                        {
                            sMessage = string.Format("Workflow Notification of Failure<br><br>Job {0} has reported an error.<br><br>Please check the log files for details.",
                              _sJobName);
                        }
                        else
                        {
                            sMessage = string.Format("Workflow Notification of Failure<br><br>Job {0} has reported an error.<br><br> Please check the log files for details.",
                              _sJobName);
                        }
                    }

                    sMessage += "<br><br>This message was autogenerated to indicate a failure in the Obridor Workflow.<br>Please do not reply to this address.";
                    sMessage += "<br><br>Contact your Obridor support personnel for help if necessary.<br>e-mail: support@vendor.example<br>web: www.vendor.example<br>support portal: servicedesk.vendor.example/servicedesk";

                    sEmail.SendNotificationSubject(_sTo, sSubject, sMessage, _sCC);
                }
            }
        }

        /// <summary>
        /// Copies configuration values into fields. Only empty ConTypes or Settings values count as
        /// startup errors; the tool folders, email values and sync path are taken as they are.
        /// </summary>
        private void LoadSettings()
        {
            var sError = string.Empty;
            var bError = false;

            _conTypes = Config.Workflow.ConTypes;

            _settings = Config.Workflow.Settings;

            _ogrFolder = Config.External.OgrPath;

            _gdalCoreFolder = Config.External.GdalCore;

            _gdalDataFolder = Config.External.GdalData;

            _shptreeFolder = Config.External.ShpTree;

            _projlibFolder = Config.External.ProjLib;

            // A full path, as Mono starts no program by a relative path holding folders.
            _sDataShareConsolePath = string.IsNullOrEmpty(Config.Workflow.SyncAppPath) ? string.Empty : Path.GetFullPath(Config.Workflow.SyncAppPath);

            _sTo = Config.Workflow.Email.To;

            _sCC = Config.Workflow.Email.CC;

            _sSubject = Config.Workflow.Email.Subject;

            _sErrorConfig = Config.Workflow.Errors;

            if (_conTypes == string.Empty || _settings == string.Empty)
            {
                sError = "ERROR: Settings problems for workflow console (ConTypes or Worlflow setting)";
                bError = true;
            }

            if (bError)
            {
                OutputMessages(sError, true);
                _bStartupErrors = true;
                _sErrorMessage = sError;
            }
        }
    }
}
