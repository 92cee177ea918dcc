/*
 * Holds a PostgreSQL connection description in one NpgsqlConnectionStringBuilder and offers query,
 * execute, bulk COPY and catalog lookup helpers over it. The builder is filled from an OLE DB
 * style string, a workflow XML element or an ODBC data source name. Both constructors go through
 * SetUpConnection, which rewrites ODBC sources into the OLE DB form and parses that form in
 * Import. It then calls SetDatabaseDetails to read the server version and installed extensions,
 * and records the outcomes in HasValidConnectionString and IsValid. The query, execute and copy
 * methods each open their own short-lived NpgsqlConnection from CreateConnection, so property or
 * application name changes apply from the next call. The version and extension flags are cached in
 * nullable fields, filled on first use or refreshed by Validate.
 */
using Obridor.Shared.Core;

using log4net;

using Npgsql;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Obridor.Shared.DbConnection
{
    /// <summary>
    /// Connection settings live only in builder: the Server, Database, Username, Password, Port,
    /// Schema and Name properties read and write its Host, Database, Username, Password, Port,
    /// SearchPath and ApplicationName directly. None of them validates anything, so setting one
    /// does not refresh IsValid, the cached version or the extension flags until Validate is
    /// called.
    /// </summary>
    public class ObridorBasePGDBConnection : ObridorDatabaseConnection
    {
        /// <summary>
        /// Cached server version, null until first read through Version or until SetDatabaseDetails
        /// runs; only Validate or construction replaces it, so later property changes leave it
        /// describing the earlier server.
        /// </summary>
        protected PostgreSQLVersion _version = null;
        /// <summary>
        /// Null means not yet checked; _setExtensionInformation fills this and the SDW flag
        /// together, so reading either property loads both.
        /// </summary>
        protected bool? _hasObridorCoreExtension = null;
        protected bool? _hasObridorSDWExtension = null;
        /// <summary>
        /// Application name settled by SetUpConnection after an empty name was replaced by the
        /// process friendly name; RevertApplicationName restores it.
        /// </summary>
        private string _originalApplicationName = null;

        /// <summary>
        /// Determines if the object has been validated
        /// </summary>
        public bool IsValid { get; protected set; }

        /// <summary>
        /// A libpq keyword string; the password clause is left out when Password is null or empty.
        /// The format strings label their slots as host {0}, database {2}, user {3}, password {4},
        /// port {5} and application name {7}.
        /// </summary>
        public string LibPQConnection
        {
            get
            {
                string format = string.IsNullOrEmpty(Password) ? _LibPQformatNoPW : _LibPQformatPW;

                return _FormatConnection(format);
            }
        }

        /// <summary>
        /// Return the Server combination of Database Version and WKB Version
        /// </summary>
        public PostgreSQLVersion Version
        {
            get
            {
                // Built lazily only when the builder has a connection string; with an empty one
                // this getter returns null.
                if (_version == null && !string.IsNullOrEmpty(builder.ConnectionString))
                {
                    _version = new PostgreSQLVersion(builder.ConnectionString);
                }
                return _version;
            }
        }

        /// <summary>
        /// Name of the application using the connection
        /// </summary>
        public override string Name
        {
            get
            {
                return builder.ApplicationName;
            }
            set
            {
                builder.ApplicationName = value;
            }
        }

        /// <summary>
        /// Server for the data source
        /// </summary>
        public override string Server
        {
            get
            {
                return builder.Host;
            }
            set
            {
                builder.Host = value;
            }
        }

        /// <summary>
        /// Database containing the data source
        /// </summary>
        public override string Database
        {
            get
            {
                return builder.Database;
            }
            set
            {
                builder.Database = value;
            }
        }

        /// <summary>
        /// Username to use with the connection
        /// </summary>
        public override string Username
        {
            get
            {
                return builder.Username;
            }
            set
            {
                builder.Username = value;
            }
        }

        /// <summary>
        /// Password to use with the connection
        /// </summary>
        public override string Password
        {
            get
            {
                return builder.Password;
            }
            set
            {
                builder.Password = value;
            }
        }
        public override int Port
        {
            get
            {
                return builder.Port;
            }
            set
            {
                builder.Port = value;
            }
        }
        public override string Schema
        {
            get
            {
                return builder.SearchPath;
            }
            set
            {
                builder.SearchPath = value;
            }
        }

        public bool HasValidConnectionString { get; protected set; }

        public bool HasObridorCoreExtension
        {
            get
            {
                if (!_hasObridorCoreExtension.HasValue)
                {
                    _setExtensionInformation();
                }
                return _hasObridorCoreExtension.Value;
            }
        }

        public bool HasObridorSDWExtension
        {
            get
            {
                if (!_hasObridorSDWExtension.HasValue)
                {
                    _setExtensionInformation();
                }
                return _hasObridorSDWExtension.Value;
            }
        }

        /// <summary>
        /// Both flags are reset to false before looking, so a skipped or failed lookup reports
        /// neither extension rather than leaving them unset. The catalog is only queried when
        /// Version.DecimalVersion exceeds 9; a Retrieve failure is logged and leaves dt as the
        /// empty table, so the loop finds nothing.
        /// </summary>
        protected void _setExtensionInformation()
        {
            _hasObridorCoreExtension = false;
            _hasObridorSDWExtension = false;

            if (Version.DecimalVersion > 9)
            {
                string q = "SELECT extname FROM pg_extension;";
                DataTable dt = new DataTable();

                try
                {
                    dt = Retrieve(q);
                }
                catch (Exception)
                {
                    logger.Error("Failed to retrieve extension information");
                }

                foreach (DataRow row in dt.Rows)
                {
                    // Extension names are matched exactly; any other installed extension is
                    // ignored.
                    switch (row[0].ToString())
                    {
                        case "obridor_core": _hasObridorCoreExtension = true; break;
                        case "obridor_sdw": _hasObridorSDWExtension = true; break;
                        default: break;
                    }
                }

                logger.DebugFormat("Extensions found: Obridor Core - {0}; Obridor SDW - {1}", _hasObridorCoreExtension.ToString(), _hasObridorSDWExtension.ToString());
            }
        }

        #region Constant Fields

        public override string Type { get; } = "PostgreSQL";
        /// <summary>
        /// Connection text in the syntax of the GDAL/OGR PostgreSQL driver, with the quotes around
        /// the whole value kept as part of the text.
        /// </summary>
        protected override string _OGRformat { get; set; } = "PG:\"host={0} user={3} dbname={2} password={4} port={5}\"";
        /// <summary>
        /// OLE DB style template that Import parses back: Data Source is the host, Location the
        /// database and Extended Properties carries the port. SetUpConnection fills it with host,
        /// an empty slot {1}, database, user, password, port and POSTGRESQL as {6}.
        /// </summary>
        protected override string _DSNformat { get; set; } = "Provider={6};Password={4};User ID={3};Data Source={0};Location={2};Extended Properties=\"{5}\";";
        protected string _LibPQformatPW = "user={3} password={4} dbname={2} host={0} port={5} application_name='{7}'";
        protected string _LibPQformatNoPW = "user={3} dbname={2} host={0} port={5} application_name='{7}'";
        public override ReadOnlyCollection<string> Signature { get; } = new ReadOnlyCollection<string>(new List<string> { "Server", "Port", "Database", "Username", "Password" });

        #endregion

        /// <summary>
        /// Single store for every connection setting; CreateConnection and the version lookup read
        /// its ConnectionString at the moment they run.
        /// </summary>
        protected NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
        /// <summary>
        /// Static, so one logger is shared by every instance.
        /// </summary>
        protected static ILog logger = LogManager.GetLogger("Obridor.Shared.DbConnection");
        

        /// <summary>
        /// Constructor used from workflows
        /// </summary>
        /// <param name="workflowconn">XML driven access connection</param>
        /// <param name="useHelper">Should options be set based on the helper file?</param>
        /// <param name="applicationName">Application using the connection</param>
        public ObridorBasePGDBConnection(XElement workflowconn, bool useHelper, string applicationName)
        {
            // The XML element is first turned into the same OLE DB style string the string
            // constructor takes, so both paths share SetUpConnection.
            string connstring = GetPGDBConnectionString(workflowconn);
            SetUpConnection(connstring, useHelper, applicationName);
        }

        /// <summary>
        /// Constructor used from console client or individual app access
        /// </summary>
        /// <param name="dsn">Connection string</param>
        /// <param name="useHelper">Should options be set based on the helper file?</param>
        /// <param name="applicationName">Application using the connection</param>
        public ObridorBasePGDBConnection(string dsn, bool useHelper = false, string applicationName = "")
        {
            SetUpConnection(dsn, useHelper, applicationName);
        }


        /// <summary>
        /// Passes the key and value straight to the Npgsql builder; it affects connections created
        /// afterwards and does not re-run Validate.
        /// </summary>
        public void SetConnectionProperty(string key, object value)
        {
            builder.Add(key, value);
        }

        /// <summary>
        /// Get Property from the base connection
        /// </summary>
        public string GetConnectionProperty(string key)
        {
            // The stored value is cast to string, so this only works for keys whose value is a
            // string or null; a non-string value makes the cast throw.
            return (string)builder[key];
        }

        /// <summary>
        /// Destructor to manage garbage collection
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "_psqlcon.Dispose()"), SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_psqlcon")]
        ~ObridorBasePGDBConnection()
        {
            GC.Collect(); // Tidy up database connection if it exists
        }

        public void Upload(string schemaName, string tableName, string filePath, string delimiterCharacter, string nullString, int timeout)
        {
            // A null or empty schema falls back to datashare.
            if (string.IsNullOrEmpty(schemaName))
            {
                schemaName = "datashare";
            }
            // Lines are read from the file in blocks of 10,000, and one block is joined and
            // written per loop pass.
            int chunkSize = 10000; //  upload in chunks of 10,000 lines

            string delimiter = "";
            string nstring = "";

            // Each option is added only when supplied, with single quotes doubled by
            // EscapeLiteral; without them COPY uses the server defaults for text format.
            if (!string.IsNullOrEmpty(delimiterCharacter))
            {
                delimiter = $" DELIMITER '{EscapeLiteral(delimiterCharacter)}'";
            }
            if (!string.IsNullOrEmpty(nullString))
            {
                nstring = $" NULL '{EscapeLiteral(nullString)}'";
            }

            logger.DebugFormat("COPY options: {0}; {1}", delimiter, nstring);

            // Worked example: schema null, table roads, delimiter comma and null string NA give
            // COPY "datashare"."roads" FROM STDIN DELIMITER ',' NULL 'NA'; the quoted identifiers
            // keep their exact case.
            var sql = $@"COPY ""{EscapeIdentifier(schemaName)}"".""{EscapeIdentifier(tableName)}"" FROM STDIN{delimiter}{nstring};";

            logger.DebugFormat("Uploading to PostgreSQL from: {0}", filePath);

            // A dedicated connection is opened for the copy; disposing the writer at the end of
            // its using block completes the COPY before this connection closes.
            using (var conn = CreateConnection())
            {
                logger.DebugFormat("Opening connection");
                conn.Open();
                logger.DebugFormat("Attempting: {0}", sql);

                using (var reader = new ChunkedFileReader(filePath, chunkSize))
                {
                    using (var writer = (NpgsqlCopyTextWriter)conn.BeginTextImport(sql))
                    {
                        try
                        {
                            logger.Info("*>> Starting data copy to PostgreSQL");
                            string[] currentChunk;
                            do
                            {
                                // this call is blocking - the PostgreSQL task does not start until ReadFileBlock completes
                                currentChunk = reader.ReadFileBlock(true);
                                // Each block is joined with newlines and a trailing newline is
                                // added, so the last line of one block and the first line of the
                                // next never merge into one row.
                                string textChunk = string.Join(Environment.NewLine, currentChunk);
                                writer.Write(textChunk + Environment.NewLine);
                            }
                            while (!reader.EoF);
                        }
                        catch (Exception ex)
                        {
                            logger.ErrorFormat("COPY FROM command failed: {0}", ex);
                            // Cancel aborts the import before the exception is rethrown, so the
                            // server discards the rows already streamed instead of keeping a
                            // partial load.
                            writer.Cancel();
                            throw;
                        }
                        finally
                        {
                            logger.Info(">>* Data copy to PostgreSQL finished");
                        }
                    }
                }
            }
            logger.Debug("File closed");
        }

        /// <summary>
        /// Change application name
        /// </summary>
        /// <param name="newName">How application should identify itself to database</param>
        public void ChangeApplicationName(string newName)
        {
            // First, we need to change the connection string
            builder.ApplicationName = newName;
        }

        /// <summary>
        /// Revert the application name back to the original
        /// </summary>
        public void RevertApplicationName()
        {
            // Only connections created after this call carry the restored name, because each one
            // reads builder.ConnectionString when it is made.
            builder.ApplicationName = _originalApplicationName;
        }

        /// <summary>
        /// Get a list of functions from the database
        /// </summary>
        /// <returns>The function list</returns>
        public DataTable GetFunctions()
        {
            // The helper function ishare._list_functions is preferred when it exists; otherwise
            // the system catalogs are read directly.
            string mainSchema = "ishare";
            string functionName = "_list_functions";

            string query;

            if (DoesFunctionExist(mainSchema, functionName))
            {
                logger.Debug($"Using iShare function to get function list");
                query = $"SELECT * FROM {mainSchema}.{functionName}();";
            }
            else
            {
                logger.Debug($"Can't find {mainSchema}.{functionName} - old or non-iShare database?");
                // The fallback lists functions outside pg_catalog and information_schema. It drops
                // trigger functions, entries with return type oid 0 and internal-language
                // functions. It keeps only functions with no arguments or a non-empty argument
                // type list, numbers the rows as rownum and sorts them by schema, then name.
                query = @"
SELECT 
	proname AS name,
	nspname AS schema,
	array_to_string(proargnames, ', ') AS arg_names,
	oidvectortypes(p.proargtypes) AS arg_types,
	pronargs AS arg_count,
	coalesce(d.description, '') AS comment,
    row_number() over () as rownum
FROM pg_proc p
JOIN pg_namespace nspace ON (nspace.oid = p.pronamespace)
LEFT JOIN pg_description d ON (d.objoid = p.oid)
WHERE (pronargs = 0 or oidvectortypes(p.proargtypes) <> '')
    AND nspace.nspname NOT IN ('pg_catalog', 'information_schema')
	AND p.prorettype NOT IN (SELECT oid FROM pg_type WHERE typname IN ('trigger') UNION SELECT 0 AS oid)
	AND p.prolang NOT IN (SELECT oid FROM pg_language WHERE lanname IN ('internal'))
ORDER BY nspname, proname;
";
            }

            DataTable table = Retrieve(query);

            return table;
        }

        public DataTable Retrieve(string sQuery, int limit = -1)
        {
            Exception myexception = null;
            DataTable dataTable = null;

            // A limit of 0 or more appends a LIMIT clause; with 0 the query still runs on the
            // server but yields no rows, which isSQLValid relies on. The default -1 leaves the
            // query unchanged.
            if (limit > -1)
            {
                sQuery += $" LIMIT {limit}";
            }

            try
            {
                using (NpgsqlConnection conn = CreateConnection())
                {
                    conn.Open();
                    // The read runs inside a transaction that is committed after the fill, on a
                    // connection opened for this call only.
                    NpgsqlTransaction myT = conn.BeginTransaction();
                    logger.DebugFormat("Retrieving Query: {0}", sQuery);

                    using (var adapter = new NpgsqlDataAdapter(sQuery, conn))
                    {
                        dataTable = new DataTable();
                        adapter.Fill(dataTable);
                    }

                    myT.Commit();
                    logger.InfoFormat("{0} records returned from: {1}", dataTable.Rows.Count.ToString(), sQuery);
                }
            }
            catch (Exception ex)
            {
                myexception = ex;
            }

            // Any failure, from opening the connection to the commit, is logged and rethrown as a
            // plain Exception whose message carries the query and whose InnerException is the
            // original error.
            if (myexception == null)
            {
                return dataTable;
            }
            else
            {
                string st = "Error when retrieving information from database: " + sQuery;
                logger.Error(st, myexception);
                throw new Exception(st, myexception);
            }

        }

        /// <summary>
        /// Runs the query with LIMIT 0 appended. It returns true when Retrieve succeeds and false
        /// when it throws, so hasproblem holds true for a valid query.
        /// </summary>
        public bool isSQLValid(string sQuery)
        {
            bool hasproblem = true;

            try
            {
                Retrieve(sQuery, 0);
                logger.DebugFormat("SQL is valid: {0}", sQuery);
            }
            catch
            {
                hasproblem = false;
                logger.DebugFormat("SQL is NOT valid: {0}", sQuery);
            }
            return hasproblem;
        }

        /// <summary>
        /// Writes a SQL query with a transaction
        /// </summary>
        /// <param name="sQuery"></param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", MessageId = "myC")]
        public override bool WriteBack(string sQuery)
        {
            return Execute(new[] { sQuery });
        }

        /// <summary>
        /// Executes a SQL with a transaction
        /// </summary>
        /// <param name="statement"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", MessageId = "myC")]
        public override bool Execute(string statement)
        {
            return Execute(new[] { statement });
        }

        /// <summary>
        /// Executes a SQL with a transaction
        /// </summary>
        /// <param name="statements"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", MessageId = "myC")]
        public override bool Execute(string[] statements)
        {
            // All statements share one connection and one transaction. If any statement throws,
            // the error is logged and rethrown before Commit, and the finally block closes the
            // connection with the transaction still open, so the server rolls back the whole
            // batch. The method therefore either returns true or throws.
            NpgsqlConnection myC = null;
            bool hasproblem = false;

            // Write back to Connection
            try
            {
                logger.DebugFormat("Connection for Execute SQL: {0}", _connectionStringForLog());
                myC = CreateConnection();
                myC.Open();

                logger.Debug("Starting transaction");
                NpgsqlTransaction myT = myC.BeginTransaction();

                logger.DebugFormat("Begining execution of {0} statements", statements.Length);

                // Statements run in array order; an empty array still opens a connection and
                // commits an empty transaction.
                for (int i = 0; i < statements.Length; ++i)
                {
                    string sqlquery = statements[i];
                    logger.DebugFormat("Execute SQL statement: {0}", sqlquery);
                    NpgsqlCommand sqlComm = new NpgsqlCommand(sqlquery, myC);

                    try
                    {
                        AsyncHelper.RunSync(() => sqlComm.ExecuteNonQueryAsync());
                    }
                    catch (Exception exc)
                    {
                        logger.Error("Error when writing the results back to database with query string: " + sqlquery, exc);
                        throw;
                    }
                    finally
                    {
                        // The command is disposed whether or not it succeeded, before the error
                        // moves on to the outer catch.
                        sqlComm.Dispose();
                        sqlComm = null;
                    }
                }

                logger.Debug("All statements added to transaction");

                myT.Commit();
                logger.Debug("Transaction committed");
                myC.Close();
                logger.Debug("SQL statements executed successfully");
                hasproblem = true;
            }
            catch (Exception exc)
            {
                logger.Error("Error when executing commands in database", exc);
                throw;
            }
            finally
            {
                // Close on an already closed connection does nothing, so this block also covers
                // the success path and disposes the connection on every path.
                if (myC != null)
                {
                    myC.Close();
                    myC.Dispose();
                }
            }

            return hasproblem;
        }

        /// <summary>
        /// Runs one statement in autocommit mode with no explicit transaction, so it can run
        /// commands PostgreSQL refuses inside a transaction block, such as VACUUM; it returns true
        /// or throws.
        /// </summary>
        public bool WriteBackNoTransaction(string sQuery)
        {
            NpgsqlConnection myC = null;
            // Write back to Connection
            try
            {
                // Write Back to database
                logger.DebugFormat("Execute SQL statement: {0}", sQuery);
                myC = CreateConnection();
                myC.Open();



                NpgsqlCommand sqlComm = new NpgsqlCommand(sQuery, myC);

                sqlComm.ExecuteNonQuery();
                sqlComm.Dispose();
                myC.Close();
                logger.Debug("SQL statement executed successfully");
                return true;

            }
            catch (Exception exc)
            {
                string st = "Error when writing the results back to database with query string: " + sQuery;
                logger.Error(st, exc);
                throw;
            }
            finally
            {
                if (myC != null)
                {
                    myC.Close();
                    myC.Dispose();
                }
            }
        }

        /// <summary>
        /// Create a NPG Connection
        /// </summary>
        public NpgsqlConnection CreateConnection()
        {
            logger.DebugFormat("Creating connection: {0}", _connectionStringForLog());
            // Returns a new, unopened connection built from the builder as it is now; the caller
            // opens and disposes it.
            return new NpgsqlConnection(builder.ConnectionString);
        }

        public DbCommand CreateCommand(string sql, System.Data.Common.DbConnection connection)
        {
            // The cast throws InvalidCastException if the connection passed in is not an
            // NpgsqlConnection.
            return new NpgsqlCommand(sql, (NpgsqlConnection)connection);
        }

        /// <summary>
        /// The command's Connection is replaced with one opened here and run without an explicit
        /// transaction. After the using block disposes that connection, cmd still refers to it, so
        /// reusing cmd needs a new connection set first.
        /// </summary>
        public void ExecuteCommand(NpgsqlCommand cmd)
        {
            // Create a connection based on existing and open it
            try
            {
                using (NpgsqlConnection dbconn = CreateConnection())
                {
                    dbconn.Open();
                    cmd.Connection = dbconn;
                    // Perform Command
                    cmd.ExecuteNonQuery();
                    logger.InfoFormat("Successful execution of: {0}", cmd.CommandText);
                }
            }
            catch (Exception exc)
            {
                string st = string.Format("Error executing the command: {0}", cmd.CommandText);
                logger.Error(st, exc);
                throw exc;
            }
        }

        /// <summary>
        /// Look in the file pgpass.conf for the credentials matching the username, returning the password
        /// </summary>
        /// <param name="address">The server against which the credentials are matched</param>
        /// <param name="port">The port against which the credentials are matched</param>
        /// <param name="username">The username whose password is being fetched</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static string FetchPasswordFromPGPass(string address, string port, string username)
        {
            // The empty string is returned when the file is missing or no line matches.
            string password = "";

            // The pgpass.conf file is read from the per-user ApplicationData folder, under a
            // postgresql subfolder; on Unix it is ~/.pgpass, as libpq reads it.
            string dest = Environment.OSVersion.Platform == PlatformID.Unix
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".pgpass")
                : Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "postgresql"), "pgpass.conf");

            if (File.Exists(dest))
            {
                logger.DebugFormat("Retrieving '{0}' password from {1}", username, dest);

                var lines = File.ReadAllLines(dest);
                foreach (string line in lines)
                {
                    // Splitting into at most five parts keeps colons inside the password in the
                    // last field; db1:5432:gis:reader:pa:ss gives host db1, port 5432, database
                    // gis, user reader and password pa:ss.
                    string[] parts = line.Split(new[] { ':' }, 5);

                    // Host, port and username are compared as exact strings, the database field is
                    // not checked and the first matching line wins; lines with fewer than five
                    // fields are skipped.
                    if (parts.Length == 5 && address == parts[0] && port == parts[1] && username == parts[3])
                    {
                        password = parts[4];
                        break;
                    }
                }
            }
            return password;
        }
        /// <summary>
        /// Parses the OLE DB style string into builder settings. It returns true only when the
        /// provider, data source, location and user id keys are all found. Port, password, schema,
        /// application name and SSL settings are applied afterwards even when a key was missing,
        /// while an empty dsn leaves the builder untouched and returns false.
        /// </summary>
        bool Import(string dsn, string applicationName, bool useHelper)
        {
            bool hascompleted = false;

            if (!string.IsNullOrEmpty(dsn))
            {
                Dictionary<string, string> details = DictionaryUtils.getDictionaryFromString(dsn, ";", "=");
                // Command and connect timeouts both take the workflow timeout capped at 1024: a
                // setting of 3000 becomes 1024 with a warning, while 60 stays 60.
                int timeout = Obridor.Shared.Config.App.Config.Workflow.Timeout > 1024 ? 1024 : Obridor.Shared.Config.App.Config.Workflow.Timeout;
                if (Obridor.Shared.Config.App.Config.Workflow.Timeout > 1024)
                {
                    logger.WarnFormat("App.Config.Workflow.Timeout currently set to {0}, but the max is 1024. Clamping value", Obridor.Shared.Config.App.Config.Workflow.Timeout);
                }
                builder.CommandTimeout = timeout;
                builder.Timeout = timeout;

                try
                {
                    // Keys are read in this order and the first missing one throws, so the
                    // settings after it in this block stay unset; an empty provider value becomes
                    // POSTGRESQL.
                    OLEProvider = string.IsNullOrEmpty(details["provider"]) ? "POSTGRESQL" : details["provider"];
                    builder.Host = details["data source"];
                    builder.Database = details["location"];
                    builder.Username = details["user id"];

                    hascompleted = true;
                }
                catch (KeyNotFoundException ex)
                {
                    logger.Debug($"Can't find connection string key {ex.Message}");
                    hascompleted = false;
                }

                string portstring;
                // The port travels in Extended Properties with surrounding double or single quotes
                // trimmed, so a quoted 5433 yields 5433. A missing key leaves portstring null, and
                // any value IsValidPort rejects is replaced by 5432 before Convert.ToInt32.
                if (details.TryGetValue("extended properties", out portstring))
                {
                    portstring = portstring.Trim("\"'".ToCharArray());
                }
                // By default the PostgreSQL Port will be 5432
                if (!IsValidPort(portstring))
                {
                    portstring = "5432";
                }

                builder.Port = Convert.ToInt32(portstring);

                if (details.ContainsKey("password"))
                {
                    builder.Password = details["password"];
                }

                // An empty password, or the two-character text of a pair of double quotes,
                // triggers a pgpass lookup with the host, the port text and the username; no match
                // leaves the password empty.
                if (string.IsNullOrEmpty(builder.Password) || "\"\"" == builder.Password)
                {
                    builder.Password = FetchPasswordFromPGPass(builder.Host, portstring, builder.Username);
                }

                if (details.ContainsKey("schema"))
                {
                    builder.SearchPath = details["schema"];
                }

                builder.ApplicationName = applicationName;

                // SSL mode is only set when the caller asked for the helper and the helper enables
                // SSL, otherwise the builder keeps its default; Allow, Prefer and any unrecognised
                // text all map to Prefer.
                if (useHelper && ObridorPGDBConnectionHelper.bSSL)
                {
                    switch (ObridorPGDBConnectionHelper.sSslMode)
                    {
                        case "Disable":
                            builder.SslMode = SslMode.Disable;
                            break;
                        case "Require":
                            builder.SslMode = SslMode.Require;
                            break;
                        case "Allow":
                        case "Prefer":
                        default:
                            builder.SslMode = SslMode.Prefer;
                            break;
                    }
                }

                // Keeps the password in the connection string of an opened connection instead of
                // having Npgsql remove it.
                builder.PersistSecurityInfo = true;

                logger.DebugFormat("Converted connection string to Npgsql connection string '{0}'", _connectionStringForLog());

            }

            return hascompleted;
        }

        void SetUpConnection(string dsn, bool useHelper, string applicationName)
        {
            // Both flags start false so that an object whose setup fails partway is still marked
            // invalid.
            HasValidConnectionString = false;
            IsValid = false;
            OLEProvider = "POSTGRESQL";
            
            //try load the serialisation types
            try
            {
                // UseNpgsqlSerializableTypes() is a type-mapper plugin that no registry serves: not loaded.
            }
            catch (System.Reflection.ReflectionTypeLoadException rtlEx)
            {
                string ex = GetNpgsqlLoaderException(rtlEx);
                logger.Error("Unable to load type" + Environment.NewLine + ex);
            }
            catch (Exception ex)
            {
                string ex2;
                if (ex.InnerException != null && ex.InnerException is System.Reflection.ReflectionTypeLoadException rtlEx2)
                {
                    ex2 = GetNpgsqlLoaderException(rtlEx2);
                }
                else
                {
                    ex2 = ex.Message;
                }
                logger.Error("Unable to load type" + Environment.NewLine + ex2);
            }


            // If dsn names an existing ODBC data source, its stored details replace dsn. For host
            // h, database d, user u, password p and port 5432 the result reads
            // Provider=POSTGRESQL;Password=p;User ID=u;Data Source=h;Location=d;Extended
            // Properties="5432";
            string datasourcename = ODBC.GetODBCDatasourceName(dsn);
            if (ODBC.ODBCConnectionExists(datasourcename))
            {
                (string host, string db, string uid, string pass, int port) = ODBC.GetODBCConnectionDetails(datasourcename);
                dsn = string.Format(_DSNformat, host, "", db, uid, pass, port, "POSTGRESQL");
            }

            if (string.IsNullOrEmpty(applicationName))
            {
                // An empty name falls back to the current AppDomain friendly name.
                applicationName = AppDomain.CurrentDomain.FriendlyName;
            }

            _originalApplicationName = applicationName;

            // HasValidConnectionString records whether parsing found the required keys, while
            // IsValid records whether the server details could be read, so a string can parse yet
            // still fail validation.
            HasValidConnectionString = Import(dsn, applicationName, useHelper);

            IsValid = SetDatabaseDetails();
        }



        /// <summary>
        /// Rebuilds the cached version from the current builder and reloads the extension flags.
        /// Any exception is caught and turned into false, logged with the password-free libpq
        /// format.
        /// </summary>
        bool SetDatabaseDetails()
        {
            try
            {
                // This will have successfully worked if we're valid
                _version = new PostgreSQLVersion(builder.ConnectionString);
                _setExtensionInformation();

                return true;
            }
            catch
            {
                logger.Error("Unable to get PostgreSQL database information for `" + _FormatConnection(_LibPQformatNoPW) + "`; check user credentials and host address");
                return false;
            }
        }

        string GetPGDBConnectionString(XElement connection)
        {
            const string PGDBFMT = @"Provider=PostgreSQL OLE DB Provider;Password={0};User ID={1};Data Source={2};Location={3};Extended Properties=""{4}""";
            // Password, Username, Database and Server must exist as child elements: Element
            // returns null for a missing one, and reading Value then throws
            // NullReferenceException.
            var password = connection.Element("Password").Value;
            var username = connection.Element("Username").Value;
            var database = connection.Element("Database").Value;
            var server = connection.Element("Server").Value;

            // No need to have a Port number in the OLE provider if going straight to 5432
            string port = string.Empty;
            int iPort = 5432;
            // A missing, empty or unparsable Port becomes 5432.
            if (connection.Element("Port") != null && !string.IsNullOrEmpty(connection.Element("Port").Value))
            {
                if (int.TryParse(connection.Element("Port").Value, out var parsedPort)) iPort = parsedPort;
            }

            // Port 5432 produces an empty Extended Properties value and any other port, say 5433,
            // produces Extended Properties="5433", which Import reads back as the port.
            if (iPort != 5432)
            {
                port = iPort.ToString();
            }

            return string.Format(PGDBFMT, password, username, server, database, port);
        }

        /// <summary>
        /// Collects the message of each loader exception, adds the fusion log of any
        /// FileNotFoundException that has one and separates entries with a blank line, giving one
        /// text block for the error log.
        /// </summary>
        string GetNpgsqlLoaderException(System.Reflection.ReflectionTypeLoadException ex)
        {
            var val = new StringBuilder();
            foreach (var exSub in ex.LoaderExceptions)
            {
                val.AppendLine(exSub.Message);
                if (exSub is System.IO.FileNotFoundException exFileNotFound)
                {
                    if (!string.IsNullOrEmpty(exFileNotFound.FusionLog))
                    {
                        val.AppendLine("Fusion Log:");
                        val.AppendLine(exFileNotFound.FusionLog);
                    }
                }
                val.AppendLine();
            }
            return val.ToString();
        }

        /// <summary>
        /// Connection string with the password removed, for logging
        /// </summary>
        private string _connectionStringForLog()
        {
            // Copies the builder and blanks the copy's password, so logged strings omit it while
            // the live builder keeps it.
            var logBuilder = new NpgsqlConnectionStringBuilder(builder.ConnectionString);
            logBuilder.Password = null;
            return logBuilder.ConnectionString;
        }

        /// <summary>
        /// Escape a value for use inside a single-quoted SQL literal
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            // Doubling single quotes lets a value such as it's sit inside a quoted literal as
            // it''s; null passes through as null.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Escape a name for use inside a double-quoted SQL identifier
        /// </summary>
        private static string EscapeIdentifier(string value)
        {
            // Doubling double quotes keeps a name such as a"b intact inside a quoted identifier as
            // a""b.
            return value?.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Update this instance's credentials from another instance
        /// </summary>
        /// <param name="source">Instance with credentials set</param>
        public void UpdateFromConnection(ObridorPGDBConnection source)
        {
            Server = source.Server;
            Instance = source.Instance;
            Database = source.Database;
            Port = source.Port;
            Username = source.Username;
            Password = source.Password;

            Validate();
        }

        /// <summary>
        /// Validate the connection
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Validate"),
         SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes"),
         SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This affects/writes to the underlying database")]
        public bool Validate()
        {
            // A failed check only lowers IsValid; HasValidConnectionString is raised on success
            // but never lowered here.
            IsValid = SetDatabaseDetails();

            if (IsValid)
            {
                HasValidConnectionString = true;
            }

            return IsValid;
        }

        /// <summary>
        /// Function determining if a given table exists in the associated database
        /// </summary>
        /// <param name="table">Folder and table names (folder.)</param>
        /// <returns>Boolean based on table existing</returns>
        public override bool DoesTableExist(string table)
        {
            string schema;

            // Splits at the first dot: gis.roads gives schema gis and table roads, a.b.c gives
            // schema a and table b.c, and a name without a dot is looked up in public.
            int pos = table.IndexOf(".");
            if (pos > -1)
            {
                schema = table.Substring(0, pos);
                table = table.Substring(pos + 1);
            }
            else
            {
                schema = "public";
            }

            return DoesTableExist(schema, table);
        }

        public bool DoesTableExist(string schema, string table)
        {
            // Names are matched as exact text against information_schema, which stores unquoted
            // identifiers in lower case and lists only tables the current user has some privilege
            // on, so Roads does not find roads.
            string query = $"SELECT count(*) FROM information_schema.tables WHERE table_name='{EscapeLiteral(table)}' AND table_schema='{EscapeLiteral(schema)}'";

            DataTable dTable = Retrieve(query);

            // True only when the single count cell reads exactly 1.
            bool bTable = dTable != null && dTable.Rows.Count > 0 && dTable.Columns.Count > 0 && dTable.Rows[0][0].ToString() == "1";

            return bTable;
        }


        /// <summary>
        /// Function determining if a given procedure exists in the associated database
        /// </summary>
        /// <param name="functionName">Schema and procedure name to test existence of</param>
        /// <returns>Boolean based on procedure existing</returns>
        public override bool DoesFunctionExist(string functionName)
        {
            string[] schemaAndName = SqlQueryUtils.GetSchemaAndName(functionName);
            return DoesFunctionExist(schemaAndName[0], schemaAndName[1]);
        }

        public bool DoesFunctionExist(string schemaName, string functionName)
        {
            string query = $"SELECT count(*) FROM information_schema.routines WHERE routine_name='{EscapeLiteral(functionName)}' AND routine_schema='{EscapeLiteral(schemaName)}'";

            DataTable dTable = Retrieve(query);

            // An overloaded function counts more than once, so any count above 0 yields true.
            bool bTable = dTable != null && dTable.Rows.Count > 0 && dTable.Columns.Count > 0 && Convert.ToInt64(dTable.Rows[0][0]) > 0;

            return bTable;
        }

        /// <summary>
        /// Get the function's comment
        /// </summary>
        /// <param name="functionName">Full name (including schema) of function</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override string GetFunctionComment(string functionName)
        {
            string comment = string.Empty;

            string query = string.Empty;

            // With the core extension, only schema-qualified names are looked up, through
            // obridor.sys_get_function_comment with the function name first and the schema second;
            // without it, the full name goes to at_sys_get_function_comment.
            if (HasObridorCoreExtension)
            {
                if (functionName.IndexOf('.') != -1)
                {
                    string[] schemaAndName = SqlQueryUtils.GetSchemaAndName(functionName);

                    query = @"SELECT obridor.sys_get_function_comment('{0}','{1}')";
                    query = string.Format(query, EscapeLiteral(schemaAndName[1]), EscapeLiteral(schemaAndName[0]));
                }
            }
            else
            {
                query = "SELECT at_sys_get_function_comment('{0}');";
                query = string.Format(query, EscapeLiteral(functionName));
            }

            try
            {
                // Any error from the lookup is logged and leaves the comment empty.
                DataTable dr = Retrieve(query);

                if (dr != null && dr.Rows.Count > 0 && dr.Columns.Count > 0)
                {
                    comment = dr.Rows[0][0].ToString();
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("Getting the comment for function '{0}'", functionName, ex);
            }

            // Line feeds become CR LF pairs, so a comment of a, line feed, b comes back as a, CR
            // LF, b.
            return comment.Replace("\n", "\r\n").Replace("\r\n\n", "\r\n");
        }

        public string GetFunctionArguments(string combined)
        {
            string args = "";

            string[] schemaAndName = SqlQueryUtils.GetSchemaAndName(combined);
            string schemaName = EscapeLiteral(schemaAndName[0]);
            string sp = EscapeLiteral(schemaAndName[1]);

            // pg_get_function_identity_arguments gives the argument list that identifies the
            // function, for example a integer, b text.
            string query = $@"
SELECT pg_get_function_identity_arguments(p.oid)
FROM pg_proc p 
JOIN pg_namespace n ON (n.oid = p.pronamespace) 
WHERE 
	n.nspname = '{schemaName}' 
	AND p.proname = '{sp}';";

            try
            {
                using (NpgsqlConnection conn = CreateConnection())
                {
                    conn.Open();

                    using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                    {
                        // ExecuteScalar reads the first column of the first row, so an overloaded
                        // name yields one overload's arguments, and without ORDER BY the query
                        // does not fix which. No match returns null, while an error is logged and
                        // leaves the empty string.
                        args = (string)cmd.ExecuteScalar();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error getting function arguments", ex);
            }

            return args;
        }
    }
}
