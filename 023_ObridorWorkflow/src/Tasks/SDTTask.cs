/*
 * Holds the settings of an SDT transfer from a source connection and value to a destination. It
 * runs the transfer by handing the whole task to WorkflowExecution.DoSDTTask, together with tool
 * folders and an error config path read from the application config. The returned code decides the
 * result dialog; for the V5 database access error, the dialog names the schema taken from
 * DestValue. The running form is shown around the call, and the geometry table cache is cleared
 * afterwards.
 */
using System;
using System.Windows.Forms;

using Obridor.Shared.Core;
using Obridor.Workflow.Core;
using Obridor.Workflow.Connections;

namespace Obridor.Workflow.Tasks
{
    public class SDTTask : Task
    {
        #region Properties

        public string SourceConnectionName { get; set; } = string.Empty;
        public Connection SourceConnection = null;

        public string SourceValue { get; set; } = string.Empty;

        public string DestConnectionName { get; set; } = string.Empty;
        public Connection DestConnection = null;

        public string DestValue { get; set; } = string.Empty;

        public bool bPreserveCase = true;

        public bool bSkipFailures = false;

        public bool bProjectionBNG = true;

        public bool bForceGeometry = false;

        public bool bUseSQLStatement = false;

        public bool bUseWhereStatement = false;

        public bool bOverwrite = true;

        public bool bLegacyGeometryColumnName = true;

        public string SQLStatement { get; set; } = string.Empty;

        public string WhereStatement { get; set; } = string.Empty;

        public string ForceGeometry { get; set; } = string.Empty;

        public string InputEncoding { get; set; } = "UTF-8";

        /// <summary>
        /// Field initializers run once per instance, so these paths come from the config as it
        /// stands when the task is constructed.
        /// </summary>
        private readonly string ogrDirectory = Obridor.Shared.Config.App.Config.External.OgrPath;
        private readonly string gDalDirectory = Obridor.Shared.Config.App.Config.External.GdalData;
        private readonly string projLibDirectory = Obridor.Shared.Config.App.Config.External.ProjLib;
        private readonly string gDalCoreDirectory = Obridor.Shared.Config.App.Config.External.GdalCore;
        private readonly string shptreeDirectory = Obridor.Shared.Config.App.Config.External.ShpTree;
        private readonly string errorConfig = Obridor.Shared.Config.App.Config.Workflow.Errors;

        #endregion

        public SDTTask()
        {
            Type = "SDTTask";
        }

        /// <summary>
        /// Copies the task's settings and shares the same connection objects rather than copying
        /// them; Timeout is not among the copied values, so this task keeps its own.
        /// </summary>
        public void Copy( SDTTask tsk )
        {
            Name = tsk.Name;
            Type = tsk.Type;
            AdditionalParams = tsk.AdditionalParams;
            Connections = tsk.Connections;
            SourceConnectionName = tsk.SourceConnectionName;
            SourceValue = tsk.SourceValue;
            DestConnectionName = tsk.DestConnectionName;
            DestValue = tsk.DestValue;
            bSkipFailures = tsk.bSkipFailures;
            bPreserveCase = tsk.bPreserveCase;
            bProjectionBNG = tsk.bProjectionBNG;
            bForceGeometry = tsk.bForceGeometry;
            bUseSQLStatement = tsk.bUseSQLStatement;
            bUseWhereStatement = tsk.bUseWhereStatement;
            bOverwrite = tsk.bOverwrite;
            ForceGeometry = tsk.ForceGeometry;
            SQLStatement = tsk.SQLStatement;
            WhereStatement = tsk.WhereStatement;
            SourceConnection = tsk.SourceConnection;
            DestConnection = tsk.DestConnection;
            InputEncoding = tsk.InputEncoding;
            bLegacyGeometryColumnName = tsk.bLegacyGeometryColumnName;
        }

        public override int Execute(Form frmRun, Control ctl, bool debug)
        {
            ShowFormRunning(frmRun);

            // All the transfer work happens in DoSDTTask. A return of 0 means success to
            // ShowTaskResults, and any other value is shown as an error.
            int iRetVal = _workflowExecution.DoSDTTask(
                this,
                ogrDirectory,
                gDalDirectory,
                gDalCoreDirectory,
                projLibDirectory,
                shptreeDirectory,
                errorConfig,
                debug);

            HideFormRunning(frmRun);

            // Only the V5 access error passes a schema to the dialog, which puts it in its GRANT
            // suggestion. The schema is the first element GetSchemaAndName returns for DestValue,
            // the same split SPTask uses for a function's schema.
            if (iRetVal == ((int)Errors.enWorkflowErrors.eSDT_V5_DB_ACCESS_ERROR))
            {
                ShowTaskResults(iRetVal, ctl, Type, Name, "logs\\Studio.log", SqlQueryUtils.GetSchemaAndName( DestValue )[0]);
            }
            else
            {
                ShowTaskResults(iRetVal, ctl, Type, Name, "logs\\Studio.log");
            }

            // Clear schema lookup cache after executing the SDT
            GeometryTables.ClearCache();

            // The code from DoSDTTask is returned unchanged.
            return iRetVal;
        }
    }
}
