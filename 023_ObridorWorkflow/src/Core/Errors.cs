/*
 * Keeps the workflow's integer error codes, an enum that names some of them by kind of task
 * failure, and ErrorMessage, which turns a code into readable text. Codes are grouped by hundreds:
 * 1-3 for the connection types file, 101-115 for connections, 201-213 for tasks, 301-312 for jobs,
 * 411-429 for running jobs and tasks, and 9999 as a catch-all. The Do*Task methods of
 * WorkflowExecution return these codes, with 0 meaning success. DoSDTTask also passes them to
 * ErrorMessage to build its failure text.
 */
namespace Obridor.Workflow.Core
{
    /// <summary>
    /// Static class providing common error messages within the Workflow namespace.
    /// </summary>
    public static class Errors
    {
        /// <summary>
        /// Validation Errors
        /// </summary>
        public const int ERROR_NOERROR = 0;
        /// <summary>
        /// Codes 1-3 cover reading the connection types file: missing, not valid XML, or holding no
        /// entries.
        /// </summary>
        public const int ERROR_CONTYPE_FILENOTFOUND = 1;
        public const int ERROR_CONTYPE_XMLFORMAT = 2;
        public const int ERROR_CONTYPE_NOCONTYPES = 3;
        /// <summary>
        /// Connection codes use 101 for loading from the workflow file and 111-115 for writing and
        /// for checks on a single connection.
        /// </summary>
        public const int ERROR_CONNECTION_XMLFORMAT = 101;
        public const int ERROR_CONNECTION_WRITEFILE = 111;
        public const int ERROR_CONNECTION_FILENAME = 112;
        /// <summary>
        /// DoSDTTask returns 113 when a database source and destination share the same formatted
        /// connection, overwrite is on, and both table values are blank after trimming.
        /// </summary>
        public const int ERROR_CONNECTION_NO_TABLES_OVERWRITE = 113;
        /// <summary>
        /// DoSDTTask returns 114 when the destination connection is named "DataShare", ignoring
        /// case, and the destination value starts with "public.".
        /// </summary>
        public const int ERROR_CONNECTION_PUBLIC_CREATE_NOT_ALLOWED = 114;
        /// <summary>
        /// DoSDTTask returns 115 when the source is of type "DBCon" and its source value is null or
        /// empty. That check runs before the overwrite check, so a missing source table always
        /// reports 115.
        /// </summary>
        public const int ERROR_CONNECTION_NO_SOURCE_TABLE = 115;
        public const int ERROR_TASK_XMLFORMAT = 201;
        public const int ERROR_TASK_FILENAME = 211;
        public const int ERROR_TASK_WRITEFILE = 212;
        public const int ERROR_TASK_OGRINSTANCE = 213;
        public const int ERROR_JOB_XMLFORMAT = 301;
        public const int ERROR_JOB_FILENAME = 311;
        public const int ERROR_JOB_WRITEFILE = 312;
        /// <summary>
        /// Codes 411-429 come from running jobs and tasks. For example, 415 is returned by DoSPTask
        /// when the task has no connection, and by DoSDTTask when either connection is missing.
        /// </summary>
        public const int ERROR_CONSOLE_FAIL_JOBNAME = 411;
        public const int ERROR_CONSOLE_FAIL_ON_DEPEND = 412;
        public const int ERROR_CONSOLE_FAIL_TASK_EXIST = 413;
        public const int ERROR_CONSOLE_FAIL_TASK_TYPE = 414;
        public const int ERROR_CONSOLE_NO_CONNECTION = 415;
        public const int ERROR_CONSOLE_OGR2OGR_FAILURE = 416;
        public const int ERROR_CONSOLE_VBS_FILENOTFOUND = 417;
        public const int ERROR_CONSOLE_VBS_ERROR = 418;
        public const int ERROR_CONSOLE_SHELLEXECUTE_FAILURE = 419;
        public const int ERROR_CONSOLE_OGRINFO_FAILURE = 420;
        public const int ERROR_CONSOLE_FAIL_JOB_EXIST = 421;
        public const int ERROR_CONSOLE_FAIL_JOB_NO_TASKS = 422;
        public const int ERROR_CONSOLE_OGRINFO_WARNING = 423;
        public const int ERROR_CONSOLE_SPTASK_ERROR = 424;
        public const int ERROR_CONSOLE_SPTASK_EXCEPTION = 425;
        public const int ERROR_CONSOLE_EXE_FILENOTFOUND = 426;
        public const int ERROR_CONSOLE_EXE_ERROR = 427;
        /// <summary>
        /// DoSDTTask returns 428 instead of 416 when the lower-cased ogr2ogr error output contains
        /// "permission denied for schema".
        /// </summary>
        public const int ERROR_CONSOLE_OGR2OGR_SCHEMA_PERMISSION = 428;
        public const int ERROR_CONSOLE_SPTASK_EXCEPTION_SCHEMA_PERMISSION = 429;
        /// <summary>
        /// Catch-all code, kept well apart from the grouped ranges.
        /// </summary>
        public const int ERROR_ERROR = 9999;

        /// <summary>
        /// The task result codes by kind of failure; each equals its ERROR_* code so ErrorMessage
        /// finds its text.
        /// </summary>
        public enum enWorkflowErrors
        {
            /// <summary>
            /// Each member takes its value straight from a constant, so casting it to int gives the
            /// code the Do*Task methods return. For example, (int)eSTORED_PROC_USER_ERROR is 415.
            /// </summary>
            eSTORED_PROC_USER_ERROR = ERROR_CONSOLE_NO_CONNECTION,
            eSTORED_PROC_SQL_ERROR = ERROR_CONSOLE_SPTASK_ERROR,
            eSTORED_PROC_ERROR = ERROR_CONSOLE_SPTASK_EXCEPTION,
            /// <summary>
            /// 428 and 429 are named here but have no case in ErrorMessage, so their text comes
            /// from the default branch.
            /// </summary>
            eSDT_V5_DB_ACCESS_ERROR = ERROR_CONSOLE_OGR2OGR_SCHEMA_PERMISSION,
            eSDT_V6_DB_ACCESS_ERROR = ERROR_CONSOLE_SPTASK_EXCEPTION_SCHEMA_PERMISSION,
            eVBS_USER_ERROR = ERROR_CONSOLE_VBS_FILENOTFOUND,
            eVBS_RUNTIME_ERROR = ERROR_CONSOLE_VBS_ERROR,
            eEXE_USER_ERROR = ERROR_CONSOLE_EXE_FILENOTFOUND,
            eEXE_RUNTIME_ERROR = ERROR_CONSOLE_EXE_ERROR,
            eEXTERNAL_SHELL_USER_ERROR = ERROR_CONSOLE_SHELLEXECUTE_FAILURE,
            /// <summary>
            /// 423 marks success with warnings, not a failure, although it sits in the same range
            /// as the run-time errors.
            /// </summary>
            eOK_WITH_WARNINGS = ERROR_CONSOLE_OGRINFO_WARNING
        }

        /// <summary>
        /// Returns a human readable error message given an error code.
        /// </summary>
        /// <param name="iErrorNumber">Error code (constants ERROR_*).</param>
        /// <returns>Human readable error message.</returns>
        public static string ErrorMessage(int iErrorNumber)
        {
            // Every case label is a compile-time constant, so two constants with the same value
            // would not compile as separate cases here.
            switch (iErrorNumber)
            {
                // 0 is the value each Do*Task method starts with and keeps when nothing fails.
                case ERROR_NOERROR:
                    return "No error";
                case ERROR_CONTYPE_FILENOTFOUND:
                    return "Connection Types file not found";
                case ERROR_CONTYPE_XMLFORMAT:
                    return "Connection Types file has an invalid XML format";
                case ERROR_CONTYPE_NOCONTYPES:
                    return "Connection Types file has no defined Connection Types";
                case ERROR_CONNECTION_XMLFORMAT:
                    return "XML Format invalid loading Connections from the Workflow file";
                case ERROR_CONNECTION_WRITEFILE:
                    return "Problems writing Connections to the Workflow file";
                case ERROR_CONNECTION_FILENAME:
                    return "Cannot write Connections to an invalid Workflow file name";
                // DoSDTTask places this text after "Workflow Task \"name\" failed: " when it logs
                // and stores the message.
                case ERROR_CONNECTION_NO_TABLES_OVERWRITE:
                    return "Overwrite was specified, but neither the source or destination have a table name have been set";
                case ERROR_CONNECTION_NO_SOURCE_TABLE:
                    return "Connection doesn't specify a source table (OGR2OGR would attempt to copy the entire database without one)";
                case ERROR_CONNECTION_PUBLIC_CREATE_NOT_ALLOWED:
                    return "Creating tables in the \"public\" schema in the \"DataShare\" or \"SDW\" database is not allowed";
                case ERROR_TASK_XMLFORMAT:
                    return "XML format invalid loading Tasks from the Workflow file";
                case ERROR_TASK_FILENAME:
                    return "Cannot write Tasks to an invalid Workflow file name";
                case ERROR_TASK_WRITEFILE:
                    return "Problems writing to the Tasks file";
                case ERROR_TASK_OGRINSTANCE:
                    return "Task could not instantiate class OgrUtils to run";
                case ERROR_JOB_XMLFORMAT:
                    return "XML Format invalid for the Jobs";
                case ERROR_JOB_FILENAME:
                    return "Cannot write Jobs to an invalid Workflow file name";
                case ERROR_JOB_WRITEFILE:
                    return "Problems writing Jobs to the Workflow file";
                case ERROR_CONSOLE_FAIL_JOBNAME:
                    return "Job name is invalid";
                case ERROR_CONSOLE_FAIL_ON_DEPEND:
                    return "Task failed as it depends on the previous task";
                case ERROR_CONSOLE_FAIL_TASK_EXIST:
                    return "Task does not exist";
                case ERROR_CONSOLE_FAIL_TASK_TYPE:
                    return "Unknown task type";
                case ERROR_CONSOLE_NO_CONNECTION:
                    return "No connection";
                case ERROR_CONSOLE_OGR2OGR_FAILURE:
                    return "OGR2OGR general failure";
                case ERROR_CONSOLE_VBS_FILENOTFOUND:
                    return "VBS script file not found";
                case ERROR_CONSOLE_VBS_ERROR:
                    return "VBS Error";
                case ERROR_CONSOLE_SHELLEXECUTE_FAILURE:
                    return "ShellExecute Failure";
                case ERROR_CONSOLE_OGRINFO_FAILURE:
                    return "OgrInfo general failure";
                case ERROR_CONSOLE_FAIL_JOB_EXIST:
                    return "Job name does not exist";
                case ERROR_CONSOLE_FAIL_JOB_NO_TASKS:
                    return "Job has no tasks";
                case ERROR_CONSOLE_OGRINFO_WARNING:
                    return "OgrInfo reports warnings";
                case ERROR_CONSOLE_SPTASK_ERROR:
                    return "SPTask reports errors";
                case ERROR_CONSOLE_SPTASK_EXCEPTION:
                    return "SPTask exception";
                case ERROR_CONSOLE_EXE_FILENOTFOUND:
                    return "Executable file not found";
                case ERROR_CONSOLE_EXE_ERROR:
                    return "Executable error";
                case ERROR_ERROR:
                    return "Unspecified error";
                // Any code without its own case lands here, including values that are not in the
                // table at all, such as -1.
                default:
                    return "Unknown error";
            }
        }
    }
}
