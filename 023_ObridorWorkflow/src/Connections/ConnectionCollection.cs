using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Obridor.Workflow.ConnectionTypes;
using Obridor.Workflow.Core;
using log4net;

namespace Obridor.Workflow.Connections
{
    /// <summary>
    /// The connection types (from the connection types file) and the connections: one file
    /// connection per file connection type, named as the type, then the database connections of
    /// the workflow file (Workflow/Connections/Connection, whose Type names a DBConType).
    /// </summary>
    public class ConnectionCollection : IEnumerable
    {
        /// <summary>
        /// Uses the Workflow.Core logger name, so load errors go with the rest of the workflow
        /// messages.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Workflow.Core");

        private readonly List<Connection> _connections = new List<Connection>();
        private readonly List<ConnectionType> _types = new List<ConnectionType>();
        /// <summary>
        /// Stays empty until Load; Save refuses to write while it is empty.
        /// </summary>
        private string _workflowFile = string.Empty;

        public int Count { get { return _connections.Count; } }

        public Connection this[int index] { get { return _connections[index]; } }

        /// <summary>
        /// The connection of that name, or null.
        /// </summary>
        public Connection this[string name] { get { return _connections.Find(c => c.Name == name); } }

        public IEnumerator GetEnumerator()
        {
            return _connections.GetEnumerator();
        }

        /// <summary>
        /// Loads the connection types, then the connections of the workflow file.
        /// </summary>
        /// <returns>0, or an Errors.ERROR_CONTYPE_* / ERROR_CONNECTION_XMLFORMAT code</returns>
        public int Load(string conTypesFile, string workflowFile)
        {
            // Both lists are cleared first. A Load that fails part way keeps only what it read
            // before the failure.
            _connections.Clear();
            _types.Clear();
            _workflowFile = workflowFile;

            if (!File.Exists(conTypesFile))
            {
                logger.Error("Connection Types file not found: " + conTypesFile);
                return Errors.ERROR_CONTYPE_FILENOTFOUND;
            }
            try
            {
                var doc = new XmlDocument();
                doc.Load(conTypesFile);
                // Elements other than DBConType and FileConType are ignored.
                foreach (XmlElement e in doc.SelectNodes("ConnectionTypes/*"))
                {
                    if (e.Name == "DBConType")
                    {
                        var t = new DBConnectionType
                        {
                            FormatStr = WorkflowFile.Text(e, "FormatStr"),
                            DSNStr = WorkflowFile.Text(e, "DSNStr"),
                            NPGStr = WorkflowFile.Text(e, "NPGStr")
                        };
                        // A field is asked for when its placeholder ($1..$6) is in a format string.
                        string all = t.FormatStr + t.DSNStr + t.NPGStr;
                        // For example, FormatStr "Server=|$1|;Database=|$3|" sets only bServer and
                        // bDatabase.
                        t.bServer = all.Contains("|$1|");
                        t.bInstance = all.Contains("|$2|");
                        t.bDatabase = all.Contains("|$3|");
                        t.bUsername = all.Contains("|$4|");
                        t.bPassword = all.Contains("|$5|");
                        t.bPort = all.Contains("|$6|");
                        _types.Add(ReadType(t, e));
                    }
                    else if (e.Name == "FileConType")
                    {
                        _types.Add(ReadType(new FileConnectionType { FileFilter = WorkflowFile.Text(e, "FileFilter") }, e));
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Connection Types file has an invalid XML format: " + conTypesFile, ex);
                return Errors.ERROR_CONTYPE_XMLFORMAT;
            }
            // The file parsed, but it had no DBConType or FileConType element.
            if (_types.Count == 0)
            {
                logger.Error("Connection Types file has no defined Connection Types: " + conTypesFile);
                return Errors.ERROR_CONTYPE_NOCONTYPES;
            }

            // File connections are listed first, so this[name] finds a file connection before a
            // database connection of the same name.
            foreach (FileConnectionType ft in _types.OfType<FileConnectionType>())
            {
                _connections.Add(new FileConnection { Name = ft.Name, FileConType = ft });
            }

            try
            {
                foreach (XmlElement e in WorkflowFile.Read(workflowFile, "Connections"))
                {
                    var dbc = new DBConnection
                    {
                        Name = WorkflowFile.Text(e, "Name"),
                        Server = WorkflowFile.Text(e, "Server"),
                        Instance = WorkflowFile.Text(e, "Instance"),
                        Database = WorkflowFile.Text(e, "Database"),
                        Username = WorkflowFile.Text(e, "Username"),
                        Password = WorkflowFile.Text(e, "Password"),
                        Port = WorkflowFile.Text(e, "Port")
                    };
                    // An unknown Type leaves DBConType null. The connection is still added, and
                    // Save writes an empty Type for it.
                    SetDBConnectionAsType(dbc, WorkflowFile.Text(e, "Type"));
                    _connections.Add(dbc);
                }
            }
            catch (Exception ex)
            {
                logger.Error("XML Format invalid loading Connections from the Workflow file: " + workflowFile, ex);
                return Errors.ERROR_CONNECTION_XMLFORMAT;
            }
            return Errors.ERROR_NOERROR;
        }

        private static ConnectionType ReadType(ConnectionType t, XmlElement e)
        {
            t.Name = WorkflowFile.Text(e, "Name");
            t.FormatName = WorkflowFile.Text(e, "FormatName");
            string inOnly = WorkflowFile.Text(e, "InOnly").Trim();
            // Only "1" or "true" (any case) count, after trimming. An empty or other value is
            // false.
            t.InOnly = inOnly == "1" || inOnly.Equals("true", StringComparison.OrdinalIgnoreCase);
            return t;
        }

        /// <summary>
        /// Writes the database connections back to the workflow file it was loaded from.
        /// </summary>
        public int Save()
        {
            // Save before Load has no file to write to.
            if (string.IsNullOrEmpty(_workflowFile))
            {
                return Errors.ERROR_CONNECTION_FILENAME;
            }
            bool ok = WorkflowFile.SaveSection(_workflowFile, "Connections", section =>
            {
                // Only database connections are written. File connections are rebuilt from the
                // types file on each Load.
                foreach (DBConnection c in _connections.OfType<DBConnection>())
                {
                    XmlElement e = WorkflowFile.Add(section, "Connection");
                    WorkflowFile.Add(e, "Name", c.Name);
                    WorkflowFile.Add(e, "Type", c.DBConType?.Name ?? string.Empty);
                    WorkflowFile.Add(e, "Server", c.Server);
                    WorkflowFile.Add(e, "Instance", c.Instance);
                    WorkflowFile.Add(e, "Database", c.Database);
                    WorkflowFile.Add(e, "Username", c.Username);
                    WorkflowFile.Add(e, "Password", c.Password);
                    WorkflowFile.Add(e, "Port", c.Port);
                }
            });
            return ok ? Errors.ERROR_NOERROR : Errors.ERROR_CONNECTION_WRITEFILE;
        }

        public int DBConnectionCount { get { return _connections.OfType<DBConnection>().Count(); } }

        /// <summary>
        /// The index counts database connections only, so it differs from the index of this[int].
        /// It throws past the end.
        /// </summary>
        public DBConnection GetDBConnection(int index)
        {
            return _connections.OfType<DBConnection>().ElementAt(index);
        }

        public void AddDBConnection(DBConnection dbc)
        {
            _connections.Add(dbc);
        }

        public void RemoveDBConnection(string name)
        {
            // Removes every database connection of that name. File connections are never removed.
            _connections.RemoveAll(c => c is DBConnection && c.Name == name);
        }

        public int ConnectionTypeCount { get { return _types.Count; } }

        public string ConnectionTypeName(int index)
        {
            return _types[index].Name;
        }

        /// <summary>
        /// "DBConType" or "FileConType".
        /// </summary>
        public string ConnectionTypeType(int index)
        {
            return _types[index].Type;
        }

        /// <summary>
        /// Gives the connection the database connection type of that name (none when unknown).
        /// </summary>
        public void SetDBConnectionAsType(DBConnection dbc, string typeName)
        {
            // The name must match exactly, including case, and only database types are searched,
            // so a file type's name gives null.
            dbc.DBConType = _types.OfType<DBConnectionType>().FirstOrDefault(t => t.Name == typeName);
        }

        public string UniqueConnectionName(string baseName)
        {
            // A name is free only when no connection of either kind has it.
            return WorkflowFile.UniqueName(baseName, n => this[n] == null);
        }
    }
}
