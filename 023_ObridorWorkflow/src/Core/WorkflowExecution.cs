using Obridor.Shared.Config;
using Obridor.Shared.Core;
using Obridor.Shared.DbConnection;
using Obridor.Workflow.Tasks;
using log4net;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;

namespace Obridor.Workflow.Core
{
    /// <summary>
    /// Runs a single task of each kind and returns an Errors code; the message for the most recent
    /// failure is kept in sErrorMessage, and a stop request is kept in WorkflowStop.
    /// </summary>
    public class WorkflowExecution
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Workflow.Core");
        /// <summary>
        /// A task asks the job to stop by returning exactly this text: the comparison is
        /// case-sensitive and whole-string, so surrounding whitespace or a trailing newline is not
        /// a match.
        /// </summary>
        private static readonly string _sStop = "AT STOP WORKFLOW JOB";
        /// <summary>
        /// Assigned on each failure but never cleared when a task succeeds, so after a success it
        /// can still hold an earlier task's message.
        /// </summary>
        public string sErrorMessage { get; private set; } = string.Empty;
        /// <summary>
        /// Only ever set to true here; nothing in this class sets it back, so one stop request
        /// holds for the rest of this instance's life.
        /// </summary>
        public bool WorkflowStop { get; private set; } = false;

        /// <summary>
        /// Method to run a PostGre stored procedure task as specified by the SPTask object
        /// </summary>
        /// <param name="sptask">Stored procedure task with connection and stored procedure name</param>
        /// <param name="bDebug">Output debug messages to console if true</param>
        /// <returns>On failure, returns an error number from the Errors class</returns>
        public int DoSPTask(SPTask sptask, string sOgrDirectory, bool bDebug)
        {
            // Zero means success; every failure branch below replaces it with an Errors code.
            int iError = 0;
            string sStoredProc = sptask.StoredProc;

            try
            {
                if (sptask.Connection == null)
                {
                    iError = Errors.ERROR_CONSOLE_NO_CONNECTION;
                    string sOut = "Task: Connection problem";
                    OutputMessages(sOut, true, bDebug);
                    sErrorMessage = sOut;
                }
                else
                {
                    // strip these - SP names with whitespace in them are quoted, SP names with no whitespace in them aren't
                    if (sStoredProc.EndsWith(")"))
                    {
                        // Every parenthesis in the name is removed, not only the trailing pair, so
                        // "proc()" becomes "proc" before the argument list is appended.
                        sStoredProc = sStoredProc.Replace(")", "");
                        sStoredProc = sStoredProc.Replace("(", "");
                    }

                    // wrap in escaped quotes, to allow SP name to include upper case characters (case-sensitive)
                    if (sStoredProc.IndexOf(" ") != -1)
                    {
                        // Only names containing a space are quoted, schema and name apart.
                        sStoredProc = "\"" + sStoredProc.Replace(".", "\".\"") + "\"";
                    }

                    // AdditionalParams is placed verbatim between the parentheses, so it must
                    // already be valid SQL argument text, e.g. "select myproc(1, 'x')".
                    string sq = "select " + sStoredProc + "(" + sptask.AdditionalParams + ")";

                    ObridorPGDBConnection pgConnection = new ObridorPGDBConnection(sptask.Connection.DSNString, "");
                    // 3601 seconds is one hour plus one second, so procedures that run for up to
                    // an hour are not cut off by the command timeout.
                    pgConnection.SetConnectionProperty("CommandTimeout", 3601);     // allow hour and a bit

                    //execute command, and check for errors
                    DataTable oDataTable = pgConnection.Retrieve(sq);
                    // Only the first column of the first row is read; an empty result throws here
                    // and ends up reported as an SPTASK exception.
                    string sOut = oDataTable.Rows[0][0].ToString();

                    // valid returns will include an error condition, as a wokflow job can only ever return success of failure
                    if (sOut.ToLower().IndexOf("error") != -1)
                    {
                        // Any occurrence of "error" in the returned text, in any letter case,
                        // counts as failure, including words like "errors" or "no error".
                        iError = Errors.ERROR_CONSOLE_SPTASK_ERROR;
                        string sFinal = string.Format("Task '{0}' indicated an error in attempting '{1}'.  {2}", sptask.Name, sq, sOut);
                        OutputMessages(sFinal, true, bDebug);
                        sErrorMessage = sFinal;
                    }
                    else if (sOut == _sStop)
                    {
                        // workflow termination requested
                        WorkflowStop = true;
                    }
                }
            }
            catch (Exception poErr)
            {
                // Both connection failures and SQL failures land here, with the full exception
                // text kept in the message.
                iError = Errors.ERROR_CONSOLE_SPTASK_EXCEPTION;
                string sFinal = string.Format("Task: '{0}' produced an exception attempting '{1}'.  Error: {2}", sptask.Name, sptask.StoredProc, poErr.ToString());
                OutputMessages(sFinal, true, bDebug);
                sErrorMessage = sFinal;
            }
            finally
            {
            }

            // We don't know the effect of running this procedure, so let's clear the cache
            GeometryTables.ClearCache();
            return iError;
        }

        /// <summary>
        /// Method to run a VB script task as specified by the VBSTask object
        /// </summary>
        /// <param name="vbstask">VBScript task with filename</param>
        /// <param name="bDebug">Output debug messages to console if true</param>
        /// <returns>On failure, returns an error number from the Errors class</returns>
        public int DoVBSTask(VBSTask vbstask, bool bDebug)
        {
            int iError = 0;
            string sError = string.Empty;

            // The script's existence is checked before cscript is started so that a missing file
            // gets its own error code.
            if (!File.Exists(vbstask.Filename))
            {
                iError = Errors.ERROR_CONSOLE_VBS_FILENOTFOUND;
                string sOut = string.Format("Task: '{0}' VB Script not found '{1}'", vbstask.Name, vbstask.Filename);
                OutputMessages(sOut, true, bDebug);
                sErrorMessage = sOut;
            }
            else
            {
                Process process = new Process();
                process.StartInfo.FileName = "cscript.exe";
                // Shell execution must be off for the output and error streams to be redirected.
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.CreateNoWindow = true;

                try
                {
                    // If the file path to be used has a space in it, it needs to be in " " else the call will fail
                    char[] c = { ' ' };

                    string sArguments = string.Empty;

                    // Only a space triggers quoting; the path is wrapped in quotes so cscript
                    // reads it as one argument.
                    if (vbstask.Filename.IndexOfAny(c) > -1)
                    {
                        sArguments = "//nologo \"" + vbstask.Filename + "\" " + vbstask.AdditionalParams;
                    }
                    else
                    {
                        sArguments = "//nologo " + vbstask.Filename + " " + vbstask.AdditionalParams;
                    }

                    process.StartInfo.Arguments = sArguments;

                    process.Start();

                    // Closing input right away means a script that waits for input gets
                    // end-of-input instead of hanging the job.
                    process.StandardInput.Close();

                    // The error stream is read in the background while output is read all the
                    // way through, so neither pipe can fill up.
                    var errorRead = process.StandardError.ReadToEndAsync();
                    string sOut = process.StandardOutput.ReadToEnd();
                    sError = errorRead.Result;

                    // Any text at all on standard error counts as failure, even warnings from a
                    // script that otherwise succeeded.
                    if (sError.Length > 0)
                    {
                        iError = Errors.ERROR_CONSOLE_VBS_ERROR;
                        string sFinal = string.Format("Task: '{0}' VB Script Error on file '{1}'.  Error: {2}", vbstask.Name, vbstask.Filename, sError);
                        OutputMessages(sFinal, true, bDebug);
                        sErrorMessage = sFinal;
                    }
                    else
                    {
                        // valid returns will include an error condition, as a wokflow job can only ever return success of failure
                        if (sOut.ToLower().IndexOf("error") != -1)
                        {
                            iError = Errors.ERROR_CONSOLE_VBS_ERROR;
                            string sFinal = string.Format("Task: '{0}' VB Script Error on file '{1}'.  Error: {2}", vbstask.Name, vbstask.Filename, sOut);
                            OutputMessages(sFinal, true, bDebug);
                            sErrorMessage = sFinal;
                        }
                        else if (sOut.Trim() == _sStop.Trim())
                        {
                            // workflow termination requested
                            WorkflowStop = true;
                        }
                    }
                }
                catch (Exception poErr)
                {
                    iError = Errors.ERROR_CONSOLE_VBS_ERROR;
                    sError = string.Format("Task: '{0}' VB Script Error on file '{1}'.  Error: {2}", vbstask.Name, vbstask.Filename, poErr.ToString());
                    OutputMessages(sError, true, bDebug);
                    sErrorMessage = sError;
                }
                finally
                {
                    process.Close();
                }
            }

            // We don't know the effect of running this procedure, so let's clear the cache
            GeometryTables.ClearCache();
            return iError;
        }

        /// <summary>
        /// Method to run an EXE task as specified by the EXETask object
        /// </summary>
        /// <param name="exetask">EXE task with filename</param>
        /// <param name="bDebug">Output debug messages to console if true</param>
        /// <returns>On failure, returns an error number from the Errors class</returns>
        public int DoEXETask(EXETask exetask, bool bDebug)
        {
            int iError = 0;
            string sError = string.Empty;

            if (!File.Exists(exetask.Filename))
            {
                iError = Errors.ERROR_CONSOLE_EXE_FILENOTFOUND;
                string sOut = string.Format("Task: '{0}' Program not found '{1}'", exetask.Name, exetask.Filename);
                OutputMessages(sOut, true, bDebug);
                sErrorMessage = sOut;
            }
            else
            {
                Process process = new Process();

                // The program's own folder is its working directory.
                string workingDirectory = Path.GetDirectoryName(Path.GetFullPath(exetask.Filename));

                process.StartInfo.FileName = exetask.Filename;
                process.StartInfo.Arguments = exetask.AdditionalParams;
                process.StartInfo.WorkingDirectory = workingDirectory;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.CreateNoWindow = true;

                logger.DebugFormat("Workflow execution of: {0} {1}", exetask.Filename, exetask.AdditionalParams);

                try
                {
                    // There is no WaitForExit; reaching end-of-stream on both outputs is what
                    // marks the program as finished.
                    process.Start();
                    process.StandardInput.Close();

                    var errorRead = process.StandardError.ReadToEndAsync();
                    string sOut = process.StandardOutput.ReadToEnd();
                    sError = errorRead.Result;

                    if (sError.Length > 0)
                    {
                        iError = Errors.ERROR_CONSOLE_EXE_ERROR;
                        sError = string.Format("Task: '{0}' Standard Error encountered on executing file '{1}'.  Error: {2}", exetask.Name, exetask.Filename, sError);
                        OutputMessages(sError, true, bDebug);
                        sErrorMessage = sError;
                    }
                    else
                    {
                        // valid returns will include an error condition, as a wokflow job can only ever return success of failure
                        if (sOut.ToLower().IndexOf("error") != -1)
                        {
                            iError = Errors.ERROR_CONSOLE_EXE_ERROR;
                            sError = string.Format("Task: '{0}' Encountered 'error' string on executing file '{1}'.  Error: {2}", exetask.Name, exetask.Filename, sOut);
                            OutputMessages(sError, true, bDebug);
                            sErrorMessage = sError;
                        }
                        else if (sOut == _sStop)
                        {
                            // workflow termination requested
                            WorkflowStop = true;
                        }
                    }
                }
                catch (Exception poErr)
                {
                    iError = Errors.ERROR_CONSOLE_EXE_ERROR;
                    sError = string.Format("Task: '{0}' Exception thrown on executing file '{1}'.  Error: {2}", exetask.Name, exetask.Filename, poErr.ToString());
                    OutputMessages(sError, true, bDebug);
                    sErrorMessage = sError;
                }
                finally
                {
                    process.Close();
                }
            }

            // We don't know the effect of running this procedure, so let's clear the cache
            GeometryTables.ClearCache();
            return iError;
        }

        /// <summary>
        /// Method to run a Source/Destination task as specified by the SDTTask object
        /// </summary>
        /// <param name="sdttask">Source/Destination task with source and destination connections</param>
        /// <param name="sOgrDirectory">Directory where the OGR utilities (OGR2OGR.EXE and OGRINFO.EXE) can be found</param>
        /// <param name="sGDalData">Directory where the GDAL data (GDAL_DATA, the gdal-data directory) can be found</param>
        /// <param name="sGDalCoreDirectory">Directory where the GDAL core resides</param>
        /// <param name="sProjLibDirectory">Directory where the PROJ library data resides</param>
        /// <param name="sShptreeDirectory">Directory where shptree resides</param>
        /// <param name="sErrorConfig">Configuration file that stores error messages</param>
        /// <param name="bDebug">Output debug messages to console if true</param>
        /// <returns>On failure, returns an error number from the Errors class</returns>
        public int DoSDTTask(SDTTask sdttask, string sOgrDirectory, string sGDalData, string sGDalCoreDirectory, string sProjLibDirectory, string sShptreeDirectory, string sErrorConfig, bool bDebug)
        {
            int iError = 0;
            OgrUtils ogrUtils = new Obridor.Shared.Core.OgrUtils(sOgrDirectory);
            // The checks run in this order and the first one that matches sets the code; later
            // conditions assume both connections are non-null.
            if (sdttask.SourceConnection == null || sdttask.DestConnection == null)
            {
                iError = Errors.ERROR_CONSOLE_NO_CONNECTION;
            }
            else if (sdttask.SourceConnection.Type == "DBCon" && string.IsNullOrEmpty(sdttask.SourceValue))
            {
                iError = Errors.ERROR_CONNECTION_NO_SOURCE_TABLE;
            }
            else if (sdttask.SourceConnection.Type == "DBCon" && sdttask.SourceConnection.FormattedOutput.Equals(sdttask.DestConnection.FormattedOutput) && sdttask.bOverwrite && string.IsNullOrEmpty(sdttask.SourceValue.Trim()) && string.IsNullOrEmpty(sdttask.DestValue.Trim()))
            {
                iError = Errors.ERROR_CONNECTION_NO_TABLES_OVERWRITE;
            }
            else if (sdttask.DestConnection.Name.Equals("DataShare", StringComparison.OrdinalIgnoreCase) && sdttask.DestValue.StartsWith("public.", StringComparison.OrdinalIgnoreCase))
            {
                iError = Errors.ERROR_CONNECTION_PUBLIC_CREATE_NOT_ALLOWED;
            }
            else if (ogrUtils == null)
            {
                iError = Errors.ERROR_TASK_OGRINSTANCE;
            }

            if (iError != 0)
            {
                string sOut = "Workflow Task \"" + sdttask.Name + "\" failed: " + Errors.ErrorMessage(iError);
                OutputMessages(sOut, true, bDebug);
                sErrorMessage = sOut;
                // We don't know the effect of running this procedure, so let's clear the cache
                GeometryTables.ClearCache();
                return iError;
            }

            // Initialize the OGR object with appropriate members for source/destination
            ogrUtils.GDalData = sGDalData;
            ogrUtils.GdalCore = sGDalCoreDirectory;
            ogrUtils.ShptreeDir = sShptreeDirectory;
            ogrUtils.ProjLib = sProjLibDirectory;

            ogrUtils.SourceIsFileBased = (sdttask.SourceConnection.Type != "DBCon");
            ogrUtils.SourceConnection = sdttask.SourceConnection.FormattedOutput;
            ogrUtils.SourceType = sdttask.SourceConnection.FormatName;
            ogrUtils.SourceName = sdttask.SourceValue;

            ogrUtils.DestConnection = sdttask.DestConnection.FormattedOutput;
            ogrUtils.DestIsFileBased = (sdttask.DestConnection.Type != "DBCon");
            ogrUtils.DestFormat = sdttask.DestConnection.FormatName;
            // A database destination takes the value as a new layer name, while a file destination
            // takes it as the output name.
            if (sdttask.DestConnection.Type == "DBCon")
            {
                ogrUtils.NewLayerName = sdttask.DestValue;
            }
            else
            {
                ogrUtils.DestName = sdttask.DestValue;
            }

            // OGR2OGR defaults to lower case; preserve case only for database destinations when requested
            ogrUtils.PreserveCase = ((!ogrUtils.DestIsFileBased) && (sdttask.bPreserveCase));

            ogrUtils.Overwrite = sdttask.bOverwrite;

            ogrUtils.SkipFailures = sdttask.bSkipFailures;

            if (sdttask.bProjectionBNG)
            {
                // force to British National Grid
                ogrUtils.ProjectionBNG = " -a_srs \"EPSG:27700\"";
            }

            if (sdttask.bLegacyGeometryColumnName)
            {
                // keep the legacy geometry column name
                ogrUtils.GeometryColumnName = " -lco GEOMETRY_NAME=wkb_geometry";
            }

            if (sdttask.bForceGeometry)
            {
                ogrUtils.ForceGeometry = sdttask.ForceGeometry;
            }

            // There is an "sql" option to OGR2OGR, allow that through
            if (sdttask.bUseSQLStatement)
            {
                ogrUtils.SQLStatement = sdttask.SQLStatement;
            }

            // use a "where" to ensure just the required subset of output lines
            if (sdttask.bUseWhereStatement)
            {
                ogrUtils.WhereStatement = sdttask.WhereStatement;
            }

            // Additional parameters, such as SPAT bbox
            ogrUtils.AdditionalParams = sdttask.AdditionalParams;

            // Set the PostgreSQL client encoding from the task's InputEncoding, or clear it when none is set
            if (string.IsNullOrEmpty(sdttask.InputEncoding))
            {
                // Clearing the variable prevents an encoding from an earlier task leaking into
                // this one, because the setting applies to the whole process.
                Environment.SetEnvironmentVariable("PGCLIENTENCODING", "");
            }
            else
            {
                Environment.SetEnvironmentVariable("PGCLIENTENCODING", sdttask.InputEncoding);
            }

            // Error handler XML file
            ogrUtils.ErrorConfig = sErrorConfig;

            // Perform OGR2OGR
            bool bOk = ogrUtils.Ogr2Ogr();

            if (!bOk)
            {
                // Permission errors on a schema get their own code so they can be told apart from
                // general copy failures.
                iError = ogrUtils.LastError.ErrorOutput.ToLower().Contains("permission denied for schema") ? Errors.ERROR_CONSOLE_OGR2OGR_SCHEMA_PERMISSION : Errors.ERROR_CONSOLE_OGR2OGR_FAILURE;
                // BuildOgrString(true) produces the command text recorded in the failure message.
                string sT = string.Format("Task: '{0}' failed on Ogr2Ogr command. '{1}'", sdttask.Name, ogrUtils.BuildOgrString(true));
                logger.Debug(ogrUtils.LastError);
                OutputMessages(sT, true, bDebug);
                sErrorMessage = sT;
            }

            // We don't know the effect of running OGR2OGR, so let's clear the cache
            GeometryTables.ClearCache();
            return iError;
        }

        /// <summary>
        /// Outputs messages to the log, and to the console when debugging
        /// </summary>
        /// <param name="sOutput">String to output</param>
        /// <param name="bError">Log as an error if true, otherwise as information</param>
        /// <param name="bDebug">Also write the message to the console if true</param>
        private void OutputMessages(string sOutput, bool bError, bool bDebug)
        {
            // The console gets a copy only in debug mode; the log always gets the message.
            if (bDebug) Console.WriteLine(sOutput);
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
