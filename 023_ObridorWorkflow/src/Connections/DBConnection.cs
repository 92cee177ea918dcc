/*
 * Turns stored database settings into connection strings and checks PostgreSQL targets. DBConType
 * must be assigned first: populateConnectionFormat fills its FormatStr, DSNStr and NPGStr
 * templates from the Server, Instance, Database, Username, Password and Port fields. maskPasswords
 * hides passwords in the debug log lines. Validate connects to PostgreSQL through the DSN string
 * and records which of three extensions exist in IsObridor, IsSdw and IsIshare.
 */
using Obridor.Shared.Core;
using Obridor.Workflow.ConnectionTypes;
using System.Data;
using log4net;

namespace Obridor.Workflow.Connections
{
    public class DBConnection : Connection
    {
        /// <summary>
        /// Name handed to ObridorPGDBConnection when ValidatePgConnection connects.
        /// </summary>
        private static readonly string PG_CONNECTION_NAME = "Workflow Connection";
        /// <summary>
        /// These names are both queried from pg_extension and matched against the returned rows to
        /// set the Is* flags.
        /// </summary>
        private static readonly string EXTENSION_OBRIDOR = "obridor_core";
        private static readonly string EXTENSION_ISHARE = "obridor_ishare_core";
        private static readonly string EXTENSION_SDW = "obridor_sdw";

        private static readonly ILog logger = LogManager.GetLogger("Obridor.Workflow.Core");
        public string Server = string.Empty;
        public string Instance = string.Empty;
        public string Database = string.Empty;
        public string Username = string.Empty;
        public string Password = string.Empty;
        public string Port = string.Empty;
        public bool IsIshare = false;
        public bool IsObridor = false;
        public bool IsSdw = false;

        /// <summary>
        /// Cache for NPGString; once it holds a non-empty string, later changes to the fields or to
        /// DBConType no longer affect NPGString.
        /// </summary>
        private string _npgstring = "";

        public DBConnection()
        {
            Type = "DBCon";
            Tables = new OGRTables();
        }

        public DBConnectionType DBConType;

        public override string FormatName
        {
            get
            {
                // Throws NullReferenceException when DBConType is unset, unlike the string
                // properties below, which fall back to an empty string.
                return DBConType.FormatName;
            }
        }

        /// <summary>
        /// This method bakes out the direct password into the stream - dangerous for production.
        /// This is not saved anywhere, simply returned on the fly.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="overridePassword"></param>
        /// <returns></returns>
        private string populateConnectionFormat(string format, string overridePassword)
        {
            var retVal = "";
            // Example: 'Server=|$1|;Database=|$3|;' with Server 'db1' and Database 'gis' splits
            // into five parts. 'Server=' waits in prep and $1 supplies 'db1', so the pair is
            // appended; ';Database=gis' follows the same way. The trailing ';' is added after the
            // loop, giving 'Server=db1;Database=gis;'.
            var parts = format.Split('|');

            var prep = "";
            var next = "";
            for (int i = 0; i < parts.Length; i++)
            {
                switch (parts[i])
                {
                    case "$1": next = Server; break;
                    case "$2": next = Instance; break;
                    case "$3": next = Database; break;
                    case "$4": next = Username; break;
                    // The override wins over the stored Password; when both are empty, next stays
                    // unset and the password label is not written.
                    case "$5":
                        if (!string.IsNullOrEmpty(overridePassword)){
                            next = overridePassword;
                        }
                        else if (!string.IsNullOrEmpty(Password)){
                            next = Password;
                        }
                        break;
                    case "$6": next = Port; break;
                    // Any non-token part becomes the pending label and replaces an earlier label
                    // whose field was empty, so empty fields drop out together with their labels.
                    default:
                        prep = parts[i];
                        break;
                }
                // A label is written only once a non-empty value is paired with it; both are then
                // reset for the next pair.
                if (!string.IsNullOrEmpty(prep) && !string.IsNullOrEmpty(next))
                {
                    retVal += prep + next;
                    prep = "";
                    next = "";
                }
            }

            // A trailing literal never gets a value in the loop, so it is appended here unless the
            // last part is a token.
            if (!parts[(parts.Length - 1)].Trim().StartsWith("$"))
            {
                retVal += parts[(parts.Length - 1)];
            }

            return retVal;
        }

        /// <summary>
        /// Hides the passwords in a connection string before it is logged.
        /// </summary>
        private string maskPasswords(string value, string overridePassword)
        {
            // Null or empty input is returned unchanged, before Replace is called.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Each non-empty password is replaced wherever it appears; the masked text goes only
            // to the log, and callers still receive the real value.
            if (!string.IsNullOrEmpty(Password))
            {
                value = value.Replace(Password, "********");
            }
            if (!string.IsNullOrEmpty(overridePassword))
            {
                value = value.Replace(overridePassword, "********");
            }
            return value;
        }

        public override string FormattedOutput
        {
            get
            {
                var returnValue = "";
                // Without a DBConType the result is an empty string.
                if (DBConType != null)
                {
                    returnValue = populateConnectionFormat(DBConType.FormatStr, null);
                }
                logger.Debug("FormattedOutput = " + maskPasswords(returnValue, null));
                return returnValue;
            }
        }

        public override string DSNString
        {
            get
            {
                var returnValue = "";
                if (DBConType != null)
                {
                    returnValue = populateConnectionFormat(DBConType.DSNStr, null);
                }
                logger.Debug("DSNString = " + maskPasswords(returnValue, null));
                return returnValue;
            }
        }

        public override string NPGString
        {
            get
            {
                if (string.IsNullOrEmpty(_npgstring))
                {
                    _npgstring = "";
                    var temp = "";
                    // With no stored password, one is looked up for this server, port and user
                    // through FetchPasswordFromPGPass and passed as the override, so it reaches
                    // the string but not the Password field.
                    if (string.IsNullOrEmpty(Password))
                    {
                        temp = Obridor.Shared.DbConnection.ObridorBasePGDBConnection.FetchPasswordFromPGPass(Server, Port, Username);
                    }
                    // For non-PostgreSQL connections the cache stays empty, so this getter repeats
                    // its work on every read.
                    if (this.IsPostgresql)
                    {
                        _npgstring = populateConnectionFormat(DBConType.NPGStr, temp);
                    }
                    logger.Debug("NPGString = " + maskPasswords(_npgstring, temp));
                }
                return _npgstring;
            }
        }
        public bool IsPostgresql
        {
            get
            {
                // Decided only by the type's FormatName matching 'PostgreSQL' exactly, including
                // case.
                return (this.DBConType != null && this.DBConType.FormatName == "PostgreSQL");
            }
        }
        /// <summary>
        /// Copies the connection fields and gives this instance a fresh DBConnectionType copied
        /// from the source's, so later edits to one type object do not reach the other. dbcon must
        /// not be null. The Is* flags, Tables and the cached NPGString are not copied.
        /// </summary>
        public void Copy(DBConnection dbcon)
        {
            this.Name = dbcon.Name;
            this.Type = dbcon.Type;
            this.Server = dbcon.Server;
            this.Instance = dbcon.Instance;
            this.Database = dbcon.Database;
            this.Username = dbcon.Username;
            this.Password = dbcon.Password;
            this.Port = dbcon.Port;

            ConnectionTypes.DBConnectionType newDBConType = new DBConnectionType();
            newDBConType.Copy(dbcon.DBConType);
            this.DBConType = newDBConType;
        }

        public bool Validate()
        {
            var valid = true;
            if (this.IsPostgresql)
            {
                valid = ValidatePgConnection();
            }
            else
            {
                // Non-PostgreSQL connections get no extension check: the flags are cleared and the
                // result stays true.
                this.IsIshare = this.IsSdw = this.IsObridor = false;
            }

            return valid;
        }

        private bool ValidatePgConnection ()
        {
            var dTable = new DataTable();
            var valid = false;
            var sqlstr = "SELECT extname, extversion FROM pg_extension WHERE extname IN ('" + EXTENSION_OBRIDOR + "','" + EXTENSION_SDW + "','" + EXTENSION_ISHARE + "')";
            // valid becomes true only when both the connection and the query succeed.
            try
            {
                Obridor.Shared.DbConnection.ObridorPGDBConnection aci = new Obridor.Shared.DbConnection.ObridorPGDBConnection(this.DSNString, PG_CONNECTION_NAME);
                dTable = aci.Retrieve(sqlstr, -1);
                valid = true;
            }
            catch (System.Exception exc)
            {
                // On failure the error is logged and dTable stays the empty table created above,
                // so every extension flag ends up false and false is returned.
                logger.Error("Failure to connect to PostgreSQL database when setting SPTask.Connection (name: '" + this.Name + "', DSN: '" + maskPasswords(this.DSNString, null) + "')", exc);
            }

            var exts = new string[dTable.Rows.Count];

            for (int i = 0; i < dTable.Rows.Count; i++)
            {
                exts[i] = (string)dTable.Rows[i]["extname"];
            }

            // A flag is true when its extension name appears among the returned rows; this runs
            // whether or not the query succeeded.
            this.IsObridor = (System.Array.IndexOf(exts, EXTENSION_OBRIDOR) > -1);
            this.IsSdw = (System.Array.IndexOf(exts, EXTENSION_SDW) > -1);
            this.IsIshare = (System.Array.IndexOf(exts, EXTENSION_ISHARE) > -1);

            return valid;
        }
    }
}
