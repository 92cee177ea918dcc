using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace Obridor.Shared.DbConnection
{
    /// <summary>
    /// Interface definition that all database connection classes must implement
    /// </summary>
    public interface IObridorDatabaseConnection
    {
        string Type { get; }

        System.Collections.ObjectModel.ReadOnlyCollection<string> Signature { get; }

        string Name { get; set; }

        string Server { get; set; }

        string Instance { get; set; }

        string Database { get; set; }

        string Username { get; set; }

        string Password { get; set; }

        int Port { get; set; }

        string OLEProvider { get; set; }

        string OGRConnection { get; }

        /// <summary>
        /// Implementations decide whether a query is acceptable before it is run.
        /// </summary>
        Boolean IsSqlValid(String query);

        String DSNConnection { get; }

        /// <summary>
        /// Execute a query and return a result data table
        /// </summary>
        DataTable Retrieve(String query);

        /// <summary>
        /// Execute insert or update queries
        /// </summary>
        bool WriteBack(String query);

        /// <summary>
        /// Execute multiple statements and commit the transaction if all ok otherwise rollback
        /// </summary>
        bool Execute(String[] statements);

        /// <summary>
        /// Execute single statement and commit the transaction if all ok otherwise rollback
        /// </summary>
        bool Execute(String statement);

        /// <summary>
        /// Turns a database connection string into the form this connection type uses.
        /// </summary>
        String ConvertConnectionString(string dbConnectionString);

        bool DoesTableExist(String tableName);

        bool DoesFunctionExist(String functionName);

        String GetFunctionComment(String functionName);

        /// <summary>
        /// Names of the tables in the connected database.
        /// </summary>
        List<string> Tables { get; }

    }
}
