/*
 * Copies a configured data source (an SQL query against PostgreSQL or OLE DB, or an XML feed) into
 * a PostgreSQL table, and can build a search index for it. Synchronise picks the steps.
 * SyncDataSource reads the source through ReadDataDb or ReadDataXml. Their Import overloads write
 * each row as a tilde-delimited line to a temporary file, create a staging table in the _working
 * schema and upload the file into it. SyncDataSource then swaps the staging table in for the live
 * one, parks the previous version in _working and re-creates the query-field index. All writes to
 * PostgreSQL go through the one connection taken from the configuration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Obridor.iShareData.Lib;
using Obridor.iShareData.Search;
using Obridor.Shared.Config;
using Obridor.Shared.Core;
using Obridor.Shared.DbConnection;
using log4net;
using Npgsql;

namespace Obridor.iShareData.Sync
{
    /// <summary>
    /// Holds the configuration and the target connection, both built once in the constructor and
    /// shared by every sync run on this instance.
    /// </summary>
    public class iShareDataSync
    {
        #region Private Fields

        /// <summary>
        /// Staging schema: new data is loaded here under a temporary name, and the replaced table
        /// is kept here as &lt;schema&gt;__&lt;name&gt;_LASTUPDATE.
        /// </summary>
        private static readonly string WORKING_SCHEMA = "_working";
        private static readonly ILog logger = log4net.LogManager.GetLogger("iShareDataSync");
        private readonly iShareDataConfig _datashareConfig;
        private readonly ObridorPGDBConnection _dataShareConn;
        private readonly bool _debug;
        /// <summary>
        /// When set, Synchronise skips the copy into PostgreSQL and only rebuilds the search index.
        /// </summary>
        private readonly bool _onlyIndex;
        /// <summary>
        /// Command timeout for source queries; the constructor overwrites the initial 30 with the
        /// configured workflow timeout.
        /// </summary>
        private readonly int _iTimeOut = 30;

        #endregion Private Fields
        #region Public Constructors

        /// <summary>
        /// A null configPath is passed straight to iShareDataConfig. debug keeps temporary files
        /// and failed staging tables for inspection.
        /// </summary>
        public iShareDataSync(string configPath = null, bool debug = false, bool onlyIndex = false)
        {
            _datashareConfig = new iShareDataConfig(configPath);
            _dataShareConn = _datashareConfig.Connection;
            _iTimeOut = App.Config.Workflow.Timeout;
            _debug = debug;
            _onlyIndex = onlyIndex;
        }

        #endregion Public Constructors

        #region Public Methods

        public void Synchronise(string datasourceName)
        {
            var dataSource = _datashareConfig.iShareDataSources[datasourceName];
            // Index-only mode is pointless for a source with no searchable fields, so the run
            // stops here with only a logged error and no exception.
            if(_onlyIndex && !dataSource.bSearchable)
            {
                logger.Error($"Indexing-only sync requested but DataSource {datasourceName} has no searchable fields ");
                return;
            }

            // Only DS_Standard and DS_RSS sources are copied into PostgreSQL, and not in index-only
            // mode; any other type reaches only the search index step.
            if (!_onlyIndex && (dataSource.DSType == DataSourceTypes.DS_Standard ||
                dataSource.DSType == DataSourceTypes.DS_RSS))
            {
                SyncDataSource(dataSource);
            }

            // Searchable sources are indexed after the copy, so in a full run the index is built
            // once the new table is in place.
            if(dataSource.bSearchable)
            {
                buildSearchIndex(dataSource);
            }
        }

        #endregion Public Methods

        #region Private Methods

        #region Build PostgreSQL SQL Statements

        private string GenerateCreateTableStatement(string schema, string table, List<string> fields)
        {
            // Each entry already holds a quoted name and a type, so a field list of "id" integer
            // and "name" text gives CREATE TABLE "s"."t" ("id" integer,"name" text).
            var fieldStatement = string.Join(",", fields.ToArray());
            return $"CREATE TABLE \"{schema}\".\"{table}\" ({fieldStatement})";
        }

        private string GenerateDropTableStatement(string schema, string table)
        {
            return $"DROP TABLE IF EXISTS \"{schema}\".\"{table}\"";
        }

        private string GenerateRenameTableStatements(string oldSchema, string oldTable, string newSchema, string newTable)
        {
            // Use two statements here to ensure that we can rename a table from a schema into the public schema
            // if requested, because we cannot rename and move at the same time
            string setSchema = $"ALTER TABLE IF EXISTS \"{oldSchema}\".\"{oldTable}\" SET SCHEMA \"{newSchema}\"";
            // This refers to newSchema with the old table name because, once the first statement
            // has run, the table lives in the new schema under its old name. IF EXISTS turns both
            // into no-ops when the table is absent, such as on a source's first sync.
            string setName = $"ALTER TABLE IF EXISTS \"{newSchema}\".\"{oldTable}\" RENAME TO \"{newTable}\"";

            return setSchema + "; " + setName;
        }

        private string GenerateCreateIndexStatement(string schema, string index, string table, string field)
        {
            return $"CREATE INDEX \"{index}\" ON \"{schema}\".\"{table}\" (\"{field}\")";
        }

        private string GenerateRenameIndexStatements(string oldIndex, string newSchema, string newIndex)
        {
            // The index is addressed in newSchema because an index follows its table when
            // PostgreSQL moves the table with SET SCHEMA.
            string setName = $"ALTER INDEX IF EXISTS \"{newSchema}\".\"{oldIndex}\" RENAME TO \"{newIndex}\"";

            return setName;
        }

        #endregion Build PostgreSQL SQL Statements

        #region Synchronisation Methods

        /// <summary>
        /// Returns the imported row count, or -1 when no DataSet came back. Read and import
        /// failures are rethrown as iShareDataSyncException of type etDatabase.
        /// </summary>
        private int ReadDataXml(iShareDataSource datasource, string temptableName)
        {
            int recordCount = -1;
            DataSet dataset;
            try
            {
                // The limit and the transform are passed as the strings held by the data source;
                // RetrieveXML parses the limit itself.
                dataset = RetrieveXML(datasource.XmlLocation, datasource.Limit, datasource.XmlTransform);
            }
            catch (Exception ex)
            {
                logger.Error("Exception encountered when attempting to read data from " + datasource.XmlLocation);
                throw new iShareDataSyncException(ex.Message, iShareDataSyncException.Types.etDatabase, ex);
            }

            if (dataset == null)
            {
                logger.Error("Error occurred, unable to retrieve XML from " + datasource.XmlLocation);
                return -1;
            }

            try
            {
                recordCount = Import(dataset, datasource, temptableName);
            }
            catch (Exception e)
            {
                logger.Error($"Exception encountered when attempting to import data from { datasource.XmlLocation}");
                throw new iShareDataSyncException(e.Message, iShareDataSyncException.Types.etDatabase, e);
            }
            return recordCount;
        }

        private int ReadDataDb(iShareDataSource datasource, string temptableName)
        {
            int recordCount = -1;

            //Getting all data into data reader
            logger.Debug("Getting all data into data reader");

            // Returns an unopened connection plus its command. The using block below disposes the
            // connection, and the command runs over it.
            DbConnection sourceConnection = GetReaderConnection(datasource.sDSN, datasource.sSQL, out DbCommand command);
            using (sourceConnection)
            {
                // Attempt to open the database connection
                try
                {
                    sourceConnection.Open();
                }
                catch (Exception ex)
                {
                    logger.Error($"Exception encountered when attempting to open connection for DataSource '{datasource.sName}': {MaskDsn(datasource.sDSN)}");
                    throw new iShareDataSyncException(ex.Message, iShareDataSyncException.Types.etDatabase, ex);
                }

                // Set after opening and before ExecuteReader, because the timeout applies only to
                // commands run after it is set.
                command.CommandTimeout = _iTimeOut;

                logger.Debug("Getting the reader and importing data");
                try
                {
                    using (DbDataReader sourceDataReader = command.ExecuteReader())
                    {
                        // Import reads the reader to the end and then reads its column schema, so
                        // the reader must stay open until Import returns.
                        recordCount = Import(sourceDataReader, datasource, temptableName);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error($"An exception occurred while fetching the reader or importing data for DataSource {datasource.sName} " +
                        $"with SQL statement: {datasource.sSQL}", ex);
                    // Rethrown unwrapped, so callers get the original exception type for query and
                    // import failures.
                    throw;
                }
            }
            return recordCount;
        }

        /// <summary>
        /// Full replacement of one source: load into a new staging table, then run a single batch
        /// of renames that puts the new table in place and keeps the old one.
        /// </summary>
        private void SyncDataSource(iShareDataSource dataSource)
        {
            logger.Info("Synchronising DataSource to PostgreSQL database");

            // Create new temptable name
            Random randomNumber = new Random();
            string queryField = dataSource.sQueryField;
            // Date parts are not zero-padded and the suffix is 0 to 9999; for example a source
            // named parks on 5 March would get parks_<year>_3_5_<n>.
            var temptableName = $"{dataSource.sName}_{DateTime.Today.Year}_{DateTime.Today.Month}_{DateTime.Today.Day}_{randomNumber.Next(10000)}";
            int recordCount;
            if (dataSource.DSType == DataSourceTypes.DS_RSS)
            {
                recordCount = ReadDataXml(dataSource, temptableName);
            }
            else
            {
                recordCount = ReadDataDb(dataSource, temptableName);
            }

            // -1 means the read failed without an exception. The live table is left untouched, and
            // the staging table may never have been created.
            if (recordCount == -1)
            {
                logger.Debug($"Unable to import data for DataSource {dataSource.sName}, error should be logged immediately above this statement");
                return;
            }

            // Build the SQL statement that will replace the current table with the new one
            logger.Info($"Updating table: \"{dataSource.sSchema}\".\"{dataSource.sName}\"");

            // For schema gis and source parks this gives gis__parks_LASTUPDATE, so each source
            // keeps exactly one previous copy in _working, replaced on each run.
            var oldTableName = $"{dataSource.sSchema}__{dataSource.sName}_LASTUPDATE";

            // The copy from the prior run is dropped first so that its name, and the index name
            // derived from it, are free for the table about to be moved there.
            var dropStatement = GenerateDropTableStatement(WORKING_SCHEMA, oldTableName);
            var moveToWorkingStatement = GenerateRenameTableStatements(dataSource.sSchema, dataSource.sName, WORKING_SCHEMA, oldTableName);
            var restoreNameStatement = GenerateRenameTableStatements(WORKING_SCHEMA, temptableName, dataSource.sSchema, dataSource.sName);

            string[] sqlStatements;
            // Without a query field only the table swap is needed: drop the old copy, park the
            // live table, then move the staging table into the live schema and name.
            if (string.IsNullOrEmpty(queryField))
            {
                // No QueryField, no indexes to move and create
                sqlStatements = new string[] { dropStatement, moveToWorkingStatement, restoreNameStatement };
            }
            else
            {
                // Move the existing index from the original table to the old-former-new table
                // using the new convention for generating the index names
                var oldIndexName = GenerateIndexName(dataSource.sName, queryField);
                // The parked table's index gets a name derived from the LASTUPDATE table name.
                // This frees the live index name for the index created on the new table.
                var newIndexName = GenerateIndexName(oldTableName, queryField);
                var moveIndexStatement = GenerateRenameIndexStatements(oldIndexName, WORKING_SCHEMA, newIndexName);

                // Create a new index on the imported data, using the convention for naming the index
                var createIndexStatement = GenerateCreateIndexStatement(dataSource.sSchema, oldIndexName, dataSource.sName, queryField);

                // The order matters. The live index must be renamed before the new table takes the
                // live name, and the index can only be created once the new table sits in the live
                // schema under the live name.
                sqlStatements = new string[] { dropStatement, moveToWorkingStatement, moveIndexStatement, restoreNameStatement, createIndexStatement };
            }

            logger.DebugFormat("Preparing to execute SQL command(s):\n\t{0}", string.Join(";\n\t", sqlStatements));

            try
            {
                // Switch the new data into its place
                _dataShareConn.Execute(sqlStatements);

                logger.Info("Synchronization completed sucessfully");
                logger.Info($"Number of records affected: {recordCount}");
            }
            catch (Exception e)
            {
                // Swap failures are wrapped as etDatabase. The constructor of
                // iShareDataSyncException logs it at Fatal level.
                throw new iShareDataSyncException(e.Message, iShareDataSyncException.Types.etDatabase, e);
            }
        }

        private void buildSearchIndex(iShareDataSource datasource)
        {
            // Repeats the check made in Synchronise, so calling this directly on a non-searchable
            // source does nothing.
            if (datasource.bSearchable)
            {
                try
                {
                    logger.Info($"Building Search index for {datasource.sName}...");

                    // The indexer is given the source's XML definition, its SQL and the shared
                    // PostgreSQL connection.
                    Indexer oSearch = new Indexer(datasource.xmlDataSource, datasource.sSQL, _dataShareConn);

                    // bCreateIndexDiskOnly selects CreateIndex(true); otherwise the parameterless
                    // overload is used, which the log calls the ramdrive path.
                    if (datasource.bCreateIndexDiskOnly)
                    {
                        logger.Info("Creating index using the disk only ...");
                        oSearch.CreateIndex(true);
                    }
                    else
                    {
                        logger.Info("Creating index using the ramdrive ...");
                        oSearch.CreateIndex();
                    }
                }
                catch (Exception e)
                {
                    // Any indexing failure is reported as a file-access error, whatever its cause.
                    throw new iShareDataSyncException(e.Message, iShareDataSyncException.Types.etFileAccess, e);
                }
            }
        }

        /// <summary>
        /// Maps a .NET type name, as produced by Type.ToString(), to a PostgreSQL column type. It
        /// must agree with the value text that ProcessFieldForPostgres writes for the same type.
        /// </summary>
        private string ConvertFieldDefinition(string columnType, bool postgresqlSource = false)

        {
            string returnValue;
            switch (columnType)
            {
                case "System.Int32":
                case "System.Int16":
                    returnValue = "integer";
                    break;

                // Non-PostgreSQL booleans are written as 1 or 0 by ProcessFieldForPostgres, hence
                // an integer column. PostgreSQL booleans pass through as true or false and keep a
                // boolean column.
                case "System.Boolean":
                    if (postgresqlSource)
                    {
                        returnValue = "boolean";
                    }
                    else
                    {
                        returnValue = "integer";
                    }
                    break;

                // Dates are stored as their text form rather than a date type, so the text
                // produced by ToString() on the source value loads unparsed.
                case "System.DateTime":
                    returnValue = "varchar(100)";
                    break;

                // Every other type, for example System.Int64, System.Decimal or System.String,
                // becomes text.
                default:
                    returnValue = "text";

                    // Something may be misconfigured
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// Builds idx_&lt;table&gt;_&lt;field&gt; with spaces and # removed; for example table
        /// parks and field Site Name# give idx_parks_SiteName.
        /// </summary>
        private string GenerateIndexName(string table, string indexField)
        {
            string indexName = table + "_" + indexField;

            // Remove any invalid characters
            indexName = indexName.Replace(" ", "");
            indexName = indexName.Replace("#", "");

            // Postgresql has in maximum object name limit of 63 characters
            // Cut the leading part of the index name
            if (indexName.Length > 59)
            {
                // Keeps the last 59 characters, so with the 4-character prefix the name is at most
                // 63. When two long names share a tail they can produce the same index name.
                indexName = indexName.Substring(indexName.Length - 59);
            }

            // Add idx_ to it
            return "idx_" + indexName;
        }

        /// <summary>
        /// Returns the connection string with any password or pwd value replaced by asterisks, for
        /// logging. Key lookup in DbConnectionStringBuilder ignores case.
        /// </summary>
        private static string MaskDsn(string dsn)
        {
            try
            {
                var builder = new DbConnectionStringBuilder { ConnectionString = dsn };
                foreach (var key in new[] { "password", "pwd" })
                {
                    if (builder.ContainsKey(key))
                        builder[key] = "*****";
                }
                return builder.ConnectionString;
            }
            catch (ArgumentException)
            {
                // A string the builder cannot parse is not echoed back at all, so a malformed DSN
                // never reaches the log through this method.
                return "(unparsable connection string)";
            }
        }

        /// <summary>
        /// Runs the query through IShareDbInfo by first deriving the field list and the table name
        /// from the SQL text. The result is a DataSet with zero or one table, the latter only when
        /// a result table came back.
        /// </summary>
        public DataSet RetrieveData(string sDsn, string sSql)
        {
            try
            {
                logger.Info($"DSN: {MaskDsn(sDsn)}");
                logger.Info($"SQL: {sSql}");

                using IShareDbInfo dbinfo = new IShareDbInfo(sDsn);

                string[] astrFields = dbinfo.GetFieldList(sSql);
                string sTableName = dbinfo.GetTableName(sSql);

                //Prepare and Execute the query
                DataSet oRst = new DataSet();
                DataTable dtTemp = dbinfo.GetQueryResult(sTableName, astrFields, "", "");
                if (dtTemp != null)
                    oRst.Tables.Add(dtTemp);
                return oRst;
            }
            catch (Exception ex)
            {
                logger.Error($"Error occurs when retrieving data from datasource: {MaskDsn(sDsn)} with SQL statement: {sSql}", ex);
                throw;
            }
        }

        /// <summary>
        /// Picks the provider from the DSN: PostgreSQL through ObridorPGDBConnection, anything else
        /// through OLE DB. The connection is returned unopened; the caller opens it and disposes
        /// it.
        /// </summary>
        public DbConnection GetReaderConnection(string dsn, string sql, out DbCommand command)
        {
            DbConnection sourceConnection;

            // Determine the type of library to use: PostgreSQL or OLEDB
            if (IShareDbInfo.GetDatabaseType(dsn) == "POSTGRES")
            {
                // Connect to the db
                try
                {
                    ObridorPGDBConnection oPGConn = new ObridorPGDBConnection(dsn, "");
                    sourceConnection = oPGConn.CreateConnection();
                    command = oPGConn.CreateCommand(sql, sourceConnection);
                }
                catch (Exception ex)
                {
                    logger.Error($"An exception occurred while opening the PostgreSQL connection: {MaskDsn(dsn)}", ex);
                    throw ex;
                }
            }
            else
            {
                // Connect to the db
                try
                {
                    // Constructing the OLE DB objects does not contact the database, so connection
                    // failures surface later when the caller opens the connection.
                    sourceConnection = new System.Data.OleDb.OleDbConnection(dsn);
                    command = new System.Data.OleDb.OleDbCommand(sql, sourceConnection as System.Data.OleDb.OleDbConnection);
                }
                catch (Exception ex)
                {
                    logger.Error($"An exception occurred while opening the OLEDB connection: {MaskDsn(dsn)}", ex);
                    throw ex;
                }
            }
            return sourceConnection;
        }

        /// <summary>
        /// Writes all rows to a temporary file first, then derives column definitions from the
        /// reader, then creates and fills the staging table. The row count is returned.
        /// </summary>
        public int Import(DbDataReader reader, iShareDataSource datasource, string tableName)
        {
            //Process the data into the temporary file ensuring that the required data transformation happens in process
            var columns = new List<string>();

            string tempFileName = GetTemporaryFileName();

            int recordCount;
            using (var destDataSW = File.CreateText(tempFileName))
            {
                // Pass the source reader to a function that processes it and produces the temporary file
                // returning the fields and their types that we detect in the source reader
                recordCount = ProcessSourceData(destDataSW, reader, datasource);

                // Flush and Close are explicit so the file is complete on disk before UploadData
                // reads it. Disposal by the using block alone would also do this.
                destDataSW.Flush();
                destDataSW.Close();
            }

            // Once the data have been processed, then loop over the fields in the source reader
            // and create the equivalent field descriptions in SQL
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string fieldName = reader.GetName(i);
                // The column types must match the text ProcessSourceData wrote. Passing whether
                // the reader is Npgsql keeps boolean columns consistent with the true/false or 1/0
                // values in the file.
                string fieldDefinition = ConvertFieldDefinition(reader.GetFieldType(i).ToString(), reader is NpgsqlDataReader);

                // Column order follows the reader's ordinal order, which is the order of values on
                // each line of the file.
                columns.Add("\"" + fieldName + "\" " + fieldDefinition);
            }

            // Having detected all of the data and its format, convert the temporary values and upload them into the
            // newly created temptable in the database

            UploadData(tempFileName, tableName, columns, recordCount);

            return recordCount;
        }

        /// <summary>
        /// Same flow as the reader overload, but for the first table of an XML-derived DataSet.
        /// Booleans here are always treated as non-PostgreSQL, so they are written as 1 or 0 into
        /// integer columns.
        /// </summary>
        public int Import(DataSet dataset, iShareDataSource datasource, string tableName)
        {
            int recordCount;

            string tempFileName = GetTemporaryFileName();
            using (var writer = File.CreateText(tempFileName))
            {
                // Process the rows into the temporary file
                // returning the types that we detected in the source reader
                recordCount = ProcessSourceData(writer, dataset, datasource);
            }

            var columns = new List<string>();
            foreach (DataColumn column in dataset.Tables[0].Columns)
            {
                string fieldDefinition = ConvertFieldDefinition(column.DataType.ToString());
                columns.Add("\"" + column.ColumnName + "\" " + fieldDefinition);
            }

            // Having detected all of the data and its format, convert the temporary values and upload them into the
            // newly created temptable in the database
            UploadData(tempFileName, tableName, columns, recordCount);

            return recordCount;
        }

        /// <summary>
        /// Creates the staging table in _working, then loads the file with ~ as delimiter and
        /// ##NULL## as the null marker. These markers must match what ProcessFieldForPostgres and
        /// ParseNull write.
        /// </summary>
        private void UploadData(string dataFileName, string tableName, List<string> fields, int recordCount)
        {
            // Create a new table with the fields we have detected in the source
            var createStatement = GenerateCreateTableStatement(WORKING_SCHEMA, tableName, fields);

            _dataShareConn.Execute(createStatement);

            logger.DebugFormat("New temp table created: {0}", createStatement);

            try
            {
                // With no rows the upload is skipped, and the empty staging table is still swapped
                // in later, so the live table ends up empty.
                if (recordCount > 0)
                {
                    // Upload the file into the new temp table
                    _dataShareConn.Upload(WORKING_SCHEMA, tableName, dataFileName, "~", "##NULL##", App.Config.Workflow.Timeout);
                }
                else
                {
                    logger.Info($"No data found, creating empty table {tableName}");
                }
            }
            catch (Exception ex)
            {
                logger.Error($"COPY to PostgreSQL caused an exception: ", ex);
                // Outside debug mode the half-loaded staging table is dropped before rethrowing.
                // In debug mode it is kept in _working for inspection.
                if (!(_debug))
                {
                    // In case something terrible has happened, ensure that we tidy up our temp table
                    // with extreme prejudice before re-throwing the exception
                    var dropStatement = "DROP TABLE IF EXISTS \"" + WORKING_SCHEMA + "\".\"" + tableName + "\"";

                    logger.Info($"Hit error, so executing {dropStatement}");
                    _dataShareConn.Execute(dropStatement);
                }
                throw;
            }
            finally
            {
                // Runs on success and failure alike; in debug mode the data file is kept.
                if (!(_debug))
                {
                    // Delete the temporary file
                    logger.Debug("Removing temporary file " + dataFileName);
                    File.Delete(dataFileName);
                }
            }
        }

        /// <summary>
        /// Chooses the text written for an empty value. With bNullAsNull every type becomes the
        /// ##NULL## marker, which the upload reads as SQL NULL. Otherwise each type gets its
        /// configured substitute, which is returned as is without escaping.
        /// </summary>
        private string ParseNull(string value, string dataType, iShareDataSource datasource, bool readingPostgresql)
        {
            if (datasource.bNullAsNull)
            {
                return "##NULL##";
            }

            switch (dataType)
            {
                case "System.Int32":
                case "System.Int16":
                    // For numbers an empty sNumberNullField means 0, so an empty integer loads as
                    // 0 rather than as NULL.
                    if (datasource.sNumberNullField == "")
                    {
                        return "0";
                    }
                    else
                    {
                        return datasource.sNumberNullField;
                    }

                // Booleans have no configurable substitute and always load as NULL.
                case "System.Boolean":
                    return "##NULL##";
                case "System.DateTime":
                    return datasource.sDateTimeNullField;
                default:
                    return datasource.sStringNullField;
            }
        }

        /// <summary>
        /// Turns one value into its text for the upload file: line breaks are stripped and the
        /// delimiter is escaped. Empty results are replaced through ParseNull, and non-PostgreSQL
        /// booleans are mapped to 1 or 0.
        /// </summary>
        private string ProcessFieldForPostgres(string value, string dataType, iShareDataSource datasource, bool readingPostgresql = false)
        {
            string returnValue = value;
            returnValue = returnValue.Replace("\n", "");
            returnValue = returnValue.Replace("\r", "");
            // Backslashes are doubled before tildes are escaped. In the other order, the backslash
            // added in front of each ~ would itself be doubled.
            returnValue = returnValue.Replace("\\", "\\\\");

            // NB existing code replaced a vertical bar but that isn't really a sensible delimiter in English
            // so use tilde (unless whatever it is trying to replace still appears and clashes)
            returnValue = returnValue.Replace("~", "\\~");

            // Checked after stripping, so a value of only line breaks counts as empty. A database
            // null also arrives here as an empty string, because DBNull.ToString() returns one.
            if (returnValue == "")
            {
                return ParseNull(value, dataType, datasource, readingPostgresql);
            }

            # region Boolean Values
            if (readingPostgresql)
            {
                // No need to convert anything, as PostgreSQL booleans are true or false and the PostgreSQL
                // 'COPY' command understands them natively
                return returnValue;
            }

            // These are the legal gateways from boolean values to 1 or 0
            var TrueValues = new string[] { "true", "1" };
            var FalseValues = new string[] { "false", "0" };

            switch (dataType)
            {
                case "System.Boolean":
                    // Comparison trims the value and ignores case, so " True " gives 1 and "0"
                    // gives 0.
                    if (TrueValues.Contains(returnValue.Trim(), StringComparer.OrdinalIgnoreCase))
                    {
                        returnValue = "1";
                    }
                    else if (FalseValues.Contains(returnValue.Trim(), StringComparer.OrdinalIgnoreCase))
                    {
                        returnValue = "0";
                    }
                    else
                    {
                        // The dataframe sent us a value we cannot map, so log an error - this is most likely
                        // a configuration problem and the End User should review their config
                        logger.Error("Cannot parse '" + value + "', expecting boolean-equivalent value.");
                    }
                    break;
                case "System.Int32":
                case "System.Int16":
                case "System.DateTime":
                case "System.String":
                default:
                    break;
            }
            #endregion Boolean Values

            return returnValue;
        }

        /// <summary>
        /// Writes one tilde-joined line per row of the first table and returns that table's row
        /// count. The values array is reused because every row overwrites all of its entries.
        /// </summary>
        private int ProcessSourceData(StreamWriter writer, DataSet dataSet, iShareDataSource datasource)
        {

            var values = new string[dataSet.Tables[0].Columns.Count];

            // Loop over the data in the DataSet and create a temporary file
            foreach (System.Data.DataRow record in dataSet.Tables[0].Rows)
            {
                for (int i = 0; i < dataSet.Tables[0].Columns.Count; i++)
                {
                    string value = record[i].ToString();

                    values[i] = ProcessFieldForPostgres(value,
                        dataSet.Tables[0].Columns[i].DataType.ToString(),
                        datasource,
                        false);
                }

                writer.WriteLine(string.Join("~", values));
            }

            return dataSet.Tables[0].Rows.Count;
        }

        /// <summary>
        /// Writes one tilde-joined line per row and counts the rows as it goes, so the count equals
        /// the number of lines written. The reader is left at its end.
        /// </summary>
        private int ProcessSourceData(StreamWriter writer, DbDataReader reader, iShareDataSource datasource)
        {
            DbDataReader localReader;

            if (reader is NpgsqlDataReader)
            {
                localReader = reader as NpgsqlDataReader;
            }
            else if (reader is System.Data.OleDb.OleDbDataReader)
            {
                localReader = reader as System.Data.OleDb.OleDbDataReader;
            }
            else
            {
                localReader = reader;
            }

            int recordCount = 0;

            while (reader.Read())
            {
                // GetValues fills data in column order, and each value is converted using the
                // reader's own field type for that column.
                var values = new string[reader.FieldCount];
                var data = new object[reader.FieldCount];

                reader.GetValues(data);

                for (int i = 0; i < reader.FieldCount; i++)
                {
                    // Type names come from GetFieldType, the same source Import uses to build the
                    // column types, so each value and its column agree on the type.
                    values[i] = ProcessFieldForPostgres(data[i].ToString(), localReader.GetFieldType(i).ToString(), datasource, reader is NpgsqlDataReader);
                }

                writer.WriteLine(string.Join("~", values));
                recordCount++;
            }

            return recordCount;
        }

        /// <summary>
        /// Opens the connection if it is closed and reports whether that worked. Any exception
        /// counts as not open and is swallowed.
        /// </summary>
        private bool CheckConnectionState(System.Data.OleDb.OleDbConnection destConn)
        {
            bool open = false;

            try
            {
                if (destConn.State == ConnectionState.Closed)
                    destConn.Open();
                open = true;
            }
            catch
            {
                // ignore
            }
            return open;
        }

        /// <summary>
        /// Creates a Temp folder under the current working directory if needed and returns a new
        /// GUID-named .txt path inside it, so runs sharing the folder get distinct files.
        /// </summary>
        private string GetTemporaryFileName()
        {
            string fileDir = Path.Combine(Directory.GetCurrentDirectory(), "Temp") + Path.DirectorySeparatorChar;
            if (!Directory.Exists(fileDir))
                Directory.CreateDirectory(fileDir);

            // Use a GUID for a temporary filename to avoid concurrency issues
            Guid tempFileGuid = Guid.NewGuid();

            return fileDir.Replace("\\", "\\\\") + tempFileGuid.ToString() + ".txt";
        }

        /// <summary>
        /// Returns a copy of the table trimmed to at most limit rows, keeping the first rows. A
        /// null limit keeps all rows.
        /// </summary>
        private DataTable CopyDataTable(DataTable dtOrig, int? limit)
        {
            var dt = dtOrig.Copy();

            if (limit != null)
            {
                logger.Info($"Limiting data to {limit} records");
                if (dt.Rows.Count > limit)
                {
                    // Rows are removed from the end. For 10 rows and limit 3, i runs from 10 down
                    // to 4, removing indices 9 to 3 and leaving rows 0 to 2.
                    for (int i = dt.Rows.Count; i > limit; i--)
                    {
                        dt.Rows.RemoveAt(i - 1);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Loads XML from a local file if the path exists, otherwise treats it as a URL. It then
        /// optionally applies an XSL transform, parses the result into a DataSet and returns a new
        /// DataSet holding a copy of the first table, trimmed to the record limit.
        /// </summary>
        private DataSet RetrieveXML(string XmlLocation, String RecordLimit, string XmlTransform)
        {
            logger.DebugFormat("Reading XML data from {0}", XmlLocation);

            var ds = new DataSet();

            try
            {
                string xmlString = String.Empty;

                // Check whether we have a URL or a filename
                if (File.Exists(XmlLocation))
                {
                    System.IO.StreamReader file = new StreamReader(XmlLocation);
                    xmlString = file.ReadToEnd();
                    file.Close();
                }
                else
                {
                    xmlString = WebUtils.GetUrlResponse(XmlLocation);
                }

                // The transform path is resolved against the current working directory, so a
                // relative stylesheet name is looked up there.
                if (XmlTransform.Length > 0)
                {
                    try
                    {
                        xmlString = XmlUtils.PerformXslTransformation(new Uri(new Uri(Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar), XmlTransform), xmlString);
                    }
                    catch (Exception e)
                    {
                        logger.Error("Error in the Transformation");
                        throw e;
                    }
                }
                if (XmlUtils.GetDataSetFromXMLString(xmlString, ref ds))
                {
                    int? limit = null;
                    if (!String.IsNullOrEmpty(RecordLimit))
                    {
                        try
                        {
                            // A limit that does not parse as an integer is ignored, and all rows
                            // are kept.
                            limit = Convert.ToInt32(RecordLimit);
                        }
                        catch { }
                    }

                    // Only the first table is kept; Import and ProcessSourceData likewise read
                    // only Tables[0].
                    var dt = CopyDataTable(ds.Tables[0], limit);
                    DataSet ds2 = new DataSet();
                    ds2.Tables.Add(dt);

                    return ds2;
                }
                else
                {
                    var Err = "Unable to find 'item' DataTable in DataSet";
                    logger.Error(Err);
                    throw new Exception(Err);
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("Error attempting to build a DataSet from XML data: {0}", XmlLocation, ex);
                throw ex;
            }
        }

        #endregion Synchronisation Methods

        #endregion Private Methods
    }

    public class iShareDataSyncException : ApplicationException
    {
        #region Public Enums

        /// <summary>
        /// Selects the log level in the three-argument constructor: etDatabase is logged as Fatal,
        /// the other values as Error.
        /// </summary>
        public enum Types { etDatabase, etXmlOperation, etFileAccess, etRunningInfo };

        #endregion Public Enums

        #region Private Fields

        private static readonly ILog logger = log4net.LogManager.GetLogger("iShareDataSync");

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Every constructor writes to the log, so constructing the exception records it even if a
        /// caller later catches it.
        /// </summary>
        public iShareDataSyncException() : base()
        {
            logger.Error("iShareDataModule error. No detailed information provided");
        }

        public iShareDataSyncException(string err) : base(err)
        {
            logger.Error(err);
        }

        public iShareDataSyncException(string err, Types type, Exception ex) : base(err, ex)
        {
            // etDatabase is the type used for read, import and swap failures in the sync class;
            // etFileAccess is used for search index failures.
            switch (type)
            {
                case iShareDataSyncException.Types.etDatabase:
                    logger.Fatal(type.ToString() + " " + err + "\n", ex);
                    break;

                case iShareDataSyncException.Types.etXmlOperation:
                case iShareDataSyncException.Types.etFileAccess:
                case iShareDataSyncException.Types.etRunningInfo:
                    logger.Error(type.ToString() + " " + err + "\n", ex);
                    break;

                default:
                    logger.Error("Unknown DataSync error " + err, ex);
                    break;
            }
        }

        #endregion Public Constructors
    }
}
