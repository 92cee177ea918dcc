/*
 * Calls a PostgreSQL stored function as a workflow task. StoredProc joins and splits the schema
 * and function name. Execute turns that name into "SELECT schema.function(AdditionalParams)", runs
 * it through ObridorPGDBConnection and reads the first cell of the result: text containing "error"
 * fails the task, and text equal to the stop marker sets the stop flag. Exceptions fail the task
 * too, but a Postgres "permission denied for schema" is reported as a schema access error that
 * names the schema.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Npgsql;

using Obridor.Shared.Core;
using Obridor.Shared.DbConnection;
using Obridor.Workflow.Core;
using Obridor.Workflow.Connections;


namespace Obridor.Workflow.Tasks
{
    public class SPTask : Task
    {
        public DBConnection Connection = null;

        /// <summary>
        /// Connection name for a database connection
        /// </summary>
        public string ConnectionName { get; set; }

        /// <summary>
        /// Postgres schema name for a stored function
        /// </summary>
        public string FunctionSchema { get; set; }

        /// <summary>
        /// Postgres function name for a stored function
        /// </summary>
        public string FunctionName { get; set; }

        /// <summary>
        /// Postgres full function name (schema.function) for a stored function
        /// </summary>
        public string StoredProc
        {
            get
            {
                // FunctionSchema "gis" and FunctionName "refresh" give "gis.refresh"; with neither
                // set, the result is ".".
                return string.Format("{0}.{1}", FunctionSchema, FunctionName);
            }
            set
            {
                // GetSchemaAndName must return at least two elements: the first becomes the schema
                // and the second the name.
                string[] sSchemaAndName = SqlQueryUtils.GetSchemaAndName(value);
                FunctionSchema = sSchemaAndName[0];
                FunctionName = sSchemaAndName[1];
            }
        }

        public SPTask()
        {
            Type = "SPTask";
        }

        public bool ValidateConnection()
        {
            if (Connection == null)
            {
                return false;
            }

            return Connection.Validate();
        }

        public void Copy(SPTask task)
        {
            Name = task.Name;
            Type = task.Type;
            Connections = task.Connections;
            AdditionalParams = task.AdditionalParams;
            ConnectionName = task.ConnectionName;
            // Goes through the StoredProc getter and setter, so the name is joined and split again
            // rather than copied field by field.
            StoredProc = task.StoredProc;
            Connection = task.Connection;
            Timeout = task.Timeout;
        }

        public override int Execute(Form frmRun, Control ctl, bool debug)
        {
            int iRetVal = 0;
            bool permissionError = false;
            string schemaError = string.Empty;

            // Quoting and trimming work on this local copy; the property, and the exception
            // message below, keep the name as it was set.
            string sProc = StoredProc;

            ShowFormRunning(frmRun);
            try
            {
                if (Connection == null)
                {
                    iRetVal = ((int)Errors.enWorkflowErrors.eSTORED_PROC_USER_ERROR);

                    string sError = "Task: Connection problem";
                    OutputMessages(sError, true, debug);
                    _sErrorMessage = sError;
                }
                else
                {
                    // A name ending in "()" loses its parentheses before the argument list is added.
                    if (sProc.EndsWith(")"))
                    {
                        // Every parenthesis is removed, not just the last pair: "gis.refresh()"
                        // becomes "gis.refresh".
                        sProc = sProc.Replace(")", "");
                        sProc = sProc.Replace("(", "");
                    }

                    // Each dot is replaced, so my schema.my func becomes "my schema"."my func",
                    // with both parts quoted.
                    if (sProc.IndexOf(" ") != -1)
                    {
                        // A name with a space gets its schema and its name quoted apart.
                        sProc = "\"" + sProc.Replace(".", "\".\"") + "\"";
                    }

                    // AdditionalParams go in verbatim as the argument list: with "42, 'x'" the
                    // statement is SELECT gis.refresh(42, 'x').
                    string sSQL = string.Format("SELECT {0}({1})", sProc, AdditionalParams);

                    ObridorPGDBConnection objDBConnections = new ObridorPGDBConnection(Connection.DSNString, "");
                    // The default Timeout of 0, or any negative value, is replaced by 3600.
                    objDBConnections.SetConnectionProperty("CommandTimeout", Timeout > 0 ? Timeout : 3600);

                    // Retrieve all rows
                    DataTable table = objDBConnections.Retrieve(sSQL);

                    // Only the first column of the first row is read. A result with no rows throws
                    // here and is reported through the catch below. A NULL result becomes an empty
                    // string and counts as success.
                    string sVal = table.Rows[0][0].ToString();

                    if (sVal.ToLower().IndexOf("error") != -1)
                    {
                        iRetVal = ((int)Errors.enWorkflowErrors.eSTORED_PROC_SQL_ERROR);

                        string sError = string.Format("Task '{0}' indicated an error in attempting '{1}'.  {2}", Name, sSQL, sVal);
                        OutputMessages(sError, true, debug);
                        _sErrorMessage = sError;
                    }
                    else if (sVal == _sStop)
                    {
                        _bWorkflowStop = true;
                    }
                }
            }
            catch (Exception eX)
            {
                iRetVal = ((int)Errors.enWorkflowErrors.eSTORED_PROC_ERROR);

                // Catch specific driver exception 42501 permission denied for schema GIS_*
                if (eX.InnerException is PostgresException)
                {
                    string sSearch = "permission denied for schema";
                    PostgresException pX = (PostgresException)eX.InnerException;

                    if (pX.Message.ToLower().Contains("permission denied for schema"))
                    {
                        // Always found, given the Contains check. The rest of the lowercased
                        // message is kept: "permission denied for schema gis_roads" yields "
                        // gis_roads", leading space included.
                        int i = pX.Message.ToLower().IndexOf(sSearch);
                        if (i != -1)
                        {
                            // Get the destination schema from the error message
                            schemaError = pX.Message.ToLower().Substring(i + sSearch.Length, pX.Message.Length - (i + sSearch.Length));
                        }

                        // Replaces the stored procedure error code, and the flag selects the
                        // dialog overload that names the schema.
                        iRetVal = ((int)Errors.enWorkflowErrors.eSDT_V6_DB_ACCESS_ERROR);
                        permissionError = true;
                    }
                }

                // Logs the full exception text, stack trace included, for every exception,
                // permission errors among them.
                string sError = "Task: '" + Name + "' produced an exception attempting '" + StoredProc + "'.  Error: " + eX.ToString();
                OutputMessages(sError, true, debug);
                _sErrorMessage = sError;
            }

            HideFormRunning(frmRun);

            if (permissionError == true)
            {
                ShowTaskResults(iRetVal, ctl, Type, Name, "logs\\Studio.log", schemaError);
            }
            else
            {
                ShowTaskResults(iRetVal, ctl, Type, Name, "logs\\Studio.log");
            }

            // Clear schema lookup cache after executing the SP
            GeometryTables.ClearCache();
            return iRetVal;
        }
    }
}
