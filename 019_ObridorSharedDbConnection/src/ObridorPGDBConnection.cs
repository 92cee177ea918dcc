/*
 * Runs against PostgreSQL through Npgsql, building on ObridorBasePGDBConnection from either a DSN
 * string or an XML connection element. It replaces WriteBack so that each call opens its own
 * connection and runs one statement inside a transaction.
 */
using Npgsql;
using System;
using System.Xml.Linq;
using static Obridor.Shared.Config.App;

namespace Obridor.Shared.DbConnection
{
    public class ObridorPGDBConnection : ObridorBasePGDBConnection
    {
        /// <summary>
        /// Constructor loading from settings
        /// </summary>
        public ObridorPGDBConnection(string DSN, string applicationName = "")
            : base(DSN, true, applicationName)
        {
        }

        /// <summary>
        /// Constructor loading from xml
        /// </summary>
        public ObridorPGDBConnection(XElement connection, string applicationName)
            : base(connection, true, applicationName)
        {
        }

        /// <summary>
        /// Used to update the workflows table
        /// </summary>
        public override bool WriteBack(string sQuery)
        {
            // Declared outside the try so the finally block can close and dispose it even when
            // Open or the statement throws.
            NpgsqlConnection conn = null;
            try
            {
                logger.DebugFormat("Execute SQL statement: {0}", sQuery);
                
                conn = new NpgsqlConnection(builder.ConnectionString);
                conn.Open();
                // The statement is committed only after ExecuteNonQuery returns; if it throws,
                // Commit is skipped and the transaction is never committed before the connection
                // is disposed.
                var transaction = conn.BeginTransaction();
                var command = new NpgsqlCommand(sQuery, conn)
                {
                    CommandTimeout = Obridor.Shared.Config.App.Config.Workflow.Timeout
                };
                command.ExecuteNonQuery();
                command.Dispose();
                transaction.Commit();
                conn.Close();

                logger.Debug("Writeback SQL statement executed successfully");

                return true;
            }
            catch (Exception e)
            {
                string logErrMsg = "Error when writing the results back to database with query string: " + sQuery;
                logger.Error(logErrMsg, e);
                // Rethrows after logging, so callers see the exception and WriteBack never returns
                // false.
                throw;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

    }
}
