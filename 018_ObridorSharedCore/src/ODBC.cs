using System;
using System.IO;
using System.Web;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Reads ODBC data source details from the HKEY_LOCAL_MACHINE ODBC.INI registry keys.
    /// </summary>
    public static class ODBC
    {
        public static string GetODBCDatasourceName(string connectionString)
        {
            // This is a specific connection pattern,
            if (connectionString.IndexOf("MSDASQL.1", StringComparison.OrdinalIgnoreCase) == -1)
            {
                // Only connection strings naming MSDASQL.1, in any case, are read; anything else
                // gives null. A null connectionString throws.
                return null;
            }

            // This is the part after the '='
            var options = new System.Collections.Generic.Dictionary<string, string>();
            foreach (var item in connectionString.Split(";".ToCharArray()))
            {
                if (item.Length > 0)
                {
                    // Splits on every '=', so only the text up to a second '=' is kept as the
                    // value. An item without '=' throws, and a repeated key makes Add throw.
                    var pair = item.Split("=".ToCharArray());
                    options.Add(pair[0], pair[1]);
                }
            }

            // The key must match exactly, with the same case and no surrounding spaces.
            if (options.ContainsKey("Data Source"))
            {
                return options["Data Source"];
            }
            return null;
        }
        
        /// <summary>
        /// Assesses a DSN name to see if the connection string fits the required pattern
        /// - this can potentially be many many things, but we only attempt to check th required
        /// values for postgres.
        /// 
        /// </summary>
        /// <param name="dataSourceName"></param>
        /// <returns></returns>
        public static bool ODBCConnectionExists(string dataSourceName)
        {
            // If there isn't a datasource then the Registry check will blow up.
            if (string.IsNullOrEmpty(dataSourceName))
            {
                return false;
            }
            // The data source name is appended to the ODBC.INI path as given.
            return Registry.SubKeyExists(@"HKEY_LOCAL_MACHINE\SOFTWARE\ODBC\ODBC.INI\" + dataSourceName);
        }

        /// <summary>
        /// Extracts the common connection elements, which might easily be different
        /// for a non-postgres database.
        /// </summary>
        /// <param name="dataSourceName"></param>
        /// <returns></returns>
        public static (string serverName, string databaseName, string userID, string password, int port) GetODBCConnectionDetails(string dataSourceName)
        {
            var rootPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\ODBC\ODBC.INI\" + dataSourceName;
            // Each value is URL-decoded, so '+' becomes a space and %xx escapes are decoded.
            var serverName = HttpUtility.UrlDecode(Registry.GetKeyValue($@"{rootPath}\Servername", ""));
            var databaseName = HttpUtility.UrlDecode(Registry.GetKeyValue($@"{rootPath}\Database", ""));
            var userID = HttpUtility.UrlDecode(Registry.GetKeyValue($@"{rootPath}\Username", ""));
            var password = HttpUtility.UrlDecode(Registry.GetKeyValue($@"{rootPath}\Password", ""));
            var port = 5432;
            if (int.TryParse(HttpUtility.UrlDecode(Registry.GetKeyValue($@"{rootPath}\Port", "")), out var parsedPort)) port = parsedPort;
            return (serverName, databaseName, userID, password, port);
        }

        /// <summary>
        /// Extracts the odbc driver type from the registry
        /// Typically psqlodbc or SQL Server
        /// </summary>
        /// <param name="dataSourceName"></param>
        /// <returns></returns>
        public static string GetODBCDatabaseType(string dataSourceName)
        {
            var rootPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\ODBC\ODBC.INI\" + dataSourceName;
            // The Driver value is URL-decoded like the connection details.
            var databaseType = HttpUtility.UrlDecode(Registry.GetKeyValue($@"{rootPath}\Driver", ""));
            if (string.IsNullOrEmpty(databaseType))
            {
                return "";
            }
            var databaseTypeName = Path.GetFileNameWithoutExtension(databaseType.ToLower());
            // Case-sensitive substring tests on the full Driver value, so only lowercase psqlodbc,
            // sqlserver or msodbcsql match.
            if (databaseType.IndexOf(@"psqlodbc") > -1)
            {
                return "POSTGRES";
            }
            if (databaseType.IndexOf(@"sqlserver") > -1 || databaseType.IndexOf(@"msodbcsql") > -1)
            {
                return "SQL SERVER";
            }
            return "";
        }
    }
}
