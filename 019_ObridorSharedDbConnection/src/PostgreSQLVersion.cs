/*
 * Reads a PostgreSQL server's version once, in the constructor, by running "SHOW server_version"
 * and splitting the reply into at most three integers. The properties interpret those numbers by
 * era: for major 9 and below the parts are major, minor and release, and for 10 and above they are
 * major and release only. Connection failures are logged with the password removed and then
 * rethrown. Parsing stops at the first part that is not a number, so later slots stay zero.
 */
using log4net;
using Npgsql;
using System;
using System.Data;
using System.Net.Sockets;

namespace Obridor.Shared.DbConnection
{
    public class PostgreSQLVersion
	{
    protected static ILog logger = LogManager.GetLogger("Obridor.Shared.DbConnection");

		/// <summary>
		/// Holds major, then minor or release, then release. Any slot that is never parsed stays 0.
		/// </summary>
		int[] _versionNumbers = new int[3];

		public PostgreSQLVersion(string connectionString)
		{
			string queryString = "SHOW server_version;";

			using (NpgsqlConnection postgresConnection = new NpgsqlConnection(connectionString))
      {
        try
        {
          postgresConnection.Open();
        }
        catch (NpgsqlException Ex)
        {
          // SafeConnectionString removes the password before logging, and logs an empty string if
          // the connection string cannot be parsed.
          logger.ErrorFormat("NPGSQL Connection failed using {0}", SafeConnectionString(connectionString));
          logger.ErrorFormat("NPGSQL error: {0}", Ex.Message);
          if ((Ex.InnerException != null) && (!string.IsNullOrEmpty(Ex.InnerException.Message)))
          {
            logger.ErrorFormat("NPGSQL error - more details: {0}", Ex.InnerException.Message);
          }
          throw Ex;
        }
        catch (SocketException Ex)
        {
          logger.ErrorFormat("Connection failed due to socket exception {0}", SafeConnectionString(connectionString));
          logger.ErrorFormat("Socket error: {0}", Ex.Message);
          throw Ex;
        }
        catch (System.Exception Ex)
        {
          logger.ErrorFormat("Connection failed {0}", SafeConnectionString(connectionString));
          logger.ErrorFormat("Socket error: {0}", Ex.Message);
          throw Ex;
        }

        if (postgresConnection.State == ConnectionState.Open)
        {
				// Create command
				using (NpgsqlCommand command = new(queryString, postgresConnection))
				{
					// Splitting on both '.' and ' ' separates the version from any trailing text.
					// For example, "9.6.24" gives 9, 6 and 24.
					string[] versionParts = ((string)command.ExecuteScalar()).Split(". ".ToCharArray());

					for (int i = 0; i < versionParts.Length; i++)
					{
						int curnum = 0;
						try
						{
							curnum = int.Parse(versionParts[i]);
						}
						catch (FormatException)
						{
							// Stops at the first non-numeric part, such as a parenthesised suffix
							// or an empty piece, and keeps the numbers already stored.
							return;
						}
						_versionNumbers[i] = curnum;
					}
				}
			}
		}
		}

    private static string SafeConnectionString(string connectionString)
    {
      try
      {
        NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder(connectionString);
        builder.Password = null;
        return builder.ToString();
      }
      catch (System.Exception)
      {
        return string.Empty;
      }
    }

		public int MajorNumber
		{
			get
			{
				return _versionNumbers[0];
			}
		}
		public int MinorNumber
		{
			get
			{
				int tmpVer = 0;
				// From 10 on, the second part is the release, so MinorNumber is 0.
				if (this.MajorNumber <= 9)
				{
					tmpVer = _versionNumbers[1];
				}
				return tmpVer;
			}
		}
		public int ReleaseNumber
		{
			get
			{
				int tmpVer = 0;
				if (this.MajorNumber > 9)
				{
					tmpVer = _versionNumbers[1];
				}
				else
				{
					tmpVer = _versionNumbers[2];
				}
				return tmpVer;
			}
		}
		/// <summary>
		/// For example, 9.6 gives 9.6M, and 14.5 gives 14.
		/// </summary>
		public decimal DecimalVersion
		{
			get
			{
				decimal tmpVer = 0.0M;
				if (this.MajorNumber > 9)
				{
					tmpVer = this.MajorNumber;
				}
				else
				{
					tmpVer = this.MajorNumber + (this.MinorNumber / 10M);
				}
				return tmpVer;
			}
		}
		public string Version
		{
			get
			{
				string tmpVer;
				if (this.MajorNumber > 9)
				{
					tmpVer = string.Format("{0}", this.MajorNumber);
				}
				else
				{
					tmpVer = string.Format("{0}.{1}", this.MajorNumber, this.MinorNumber);
				}
				return tmpVer;
			}
		}
		/// <summary>
		/// For example, 9.6.24 gives "9.6.24", and 14.5 gives "14.5".
		/// </summary>
		public string FullVersion
		{
			get
			{
				string tmpVer;
				if (this.MajorNumber > 9)
				{
					tmpVer = string.Format("{0}.{1}", this.MajorNumber, this.ReleaseNumber);
				}
				else
				{
					return string.Format("{0}.{1}.{2}", this.MajorNumber, this.MinorNumber, this.ReleaseNumber);
				}
				return tmpVer;
			}
		}
	}
}
