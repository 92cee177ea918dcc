/*
 * Describes the kinds of connection a workflow can use. A base type holds a name, a format and an
 * input-only flag. A file kind adds a file filter. A database kind holds the '|'-separated
 * templates that a DBConnection fills in to build its connection strings, and each subclass
 * constructor stamps its own Type value.
 */
using Obridor.Shared.DbConnection;
using log4net;

namespace Obridor.Workflow.ConnectionTypes
{
    public class ConnectionType
    {
        public string Name { get; set; }
        public string Type { get; set; }    // Equates to Connection.xxx.LocalName
        public string FormatName { get; set; }
        /// <summary>
        /// Derived from InOnly, so it cannot be set directly: true gives CON_INPUT, and false, the
        /// default, gives CON_INPUTOUTPUT.
        /// </summary>
        public CONNECTION_DIRECTION Direction { get { return InOnly ? CONNECTION_DIRECTION.CON_INPUT : CONNECTION_DIRECTION.CON_INPUTOUTPUT; } }
        public bool InOnly { get; set; }
    }

    public class FileConnectionType : ConnectionType
    {
        private string _FileFilter;
        public FileConnectionType()
        {
            Type = "FileConType";
        }

        public string FileFilter
        {
            get
            {
                return _FileFilter;
            }
            set
            {
                _FileFilter = value;
            }
        }
    }

    public class DBConnectionType : ConnectionType
    {
        /// <summary>
        /// Templates read by DBConnection: FormatStr feeds FormattedOutput, DSNStr feeds DSNString
        /// and NPGStr feeds NPGString, each mixing literal text with $1-$6 field tokens.
        /// </summary>
        public string FormatStr { get; set; }
        public string DSNStr { get; set; }
        public string NPGStr { get; set; }

        public bool bServer = false;
        public bool bInstance = false;
        public bool bDatabase = false;
        public bool bUsername = false;
        public bool bPassword = false;
        public bool bPort = false;

        public DBConnectionType()
        {
            Type = "DBConType";
        }

        /// <summary>
        /// Copies every settable member of dbct, including the inherited ones, so DBConnection.Copy
        /// can give each connection its own type object; a null dbct leaves this instance
        /// unchanged.
        /// </summary>
        public void Copy(DBConnectionType dbct)
        {
            if (dbct != null)
            {
                Name = dbct.Name;
                Type = dbct.Type;
                FormatName = dbct.FormatName;
                InOnly = dbct.InOnly;
                FormatStr = dbct.FormatStr;

                bDatabase = dbct.bDatabase;
                bInstance = dbct.bInstance;
                bServer = dbct.bServer;
                bUsername = dbct.bUsername;
                bPassword = dbct.bPassword;

                NPGStr = dbct.NPGStr;
                DSNStr = dbct.DSNStr;

                bPort = dbct.bPort;
            }
        }
    }
}
