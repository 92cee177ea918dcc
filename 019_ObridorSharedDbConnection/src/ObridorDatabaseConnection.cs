/*
 * Base class for database connections. The static factory turns a DatabaseTypeEnum into a concrete
 * connection, and only PostgreSql is supported. Connection details are kept in overridable
 * properties, and OGRConnection and DSNConnection are built by filling subclass-supplied format
 * strings with those properties. The query and schema operations throw NotImplementedException
 * until a subclass overrides them. Protected helpers validate port text and pull single values out
 * of a "Name=value;" connection string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace Obridor.Shared.DbConnection
{
	public class ObridorDatabaseConnection : IObridorDatabaseConnection
	{
		protected bool _SSL;
		protected string _SslMode = string.Empty;

		public enum DatabaseTypeEnum
		{
			None,
			PostgreSql,
			MSSQL,
			Oracle,
			OleDbDatabase
		}

		/// <summary>
		/// Only PostgreSql produces a connection, built from the given string with an empty second
		/// argument. Every other value, None included, throws NotImplementedException.
		/// </summary>
		public static IObridorDatabaseConnection GetDatabaseConnection(ObridorDatabaseConnection.DatabaseTypeEnum type, string connectionString)
		{
			IObridorDatabaseConnection connection = null;
			if (type == DatabaseTypeEnum.PostgreSql)
			{
				connection = new ObridorPGDBConnection(connectionString, "");
			}
			else
			{
				throw new NotImplementedException();
			}
			return connection;
		}

		public virtual string Type
		{
			get;
		} = "";
		/// <summary>
		/// Signature exposes this fixed list of five field names read-only, in this order.
		/// </summary>
		private ReadOnlyCollection<string> _signature = new ReadOnlyCollection<string>(new List<string>() { "Server", "Instance", "Database", "Username", "Password" });
		public virtual List<string> Tables
		{
			get;
		} = new();
		/// <summary>
		/// Both format strings default to empty, so OGRConnection and DSNConnection return an empty
		/// string until a subclass assigns them.
		/// </summary>
		protected virtual string _OGRformat	{ get; set; } = "";
		protected virtual string _DSNformat { get; set; } = "";

        public ObridorDatabaseConnection() : base()
        {
        }

        public virtual ReadOnlyCollection<string> Signature
		{
			get { return _signature; }
		}
		public virtual string Name
		{
			get;
			set;
		}
		public virtual string Server
		{
			get;
			set;
		}
		public virtual string Instance
		{
			get;
			set;
		}
		public virtual string Database
		{
			get;
			set;
		}
		public virtual string Username
		{
			get;
			set;
		}
		public virtual string Password
		{
			get;
			set;
		}
		public virtual int Port
		{
			get;
			set;
		}
		public virtual string OLEProvider
		{
			get;
			set;
		}
		public virtual string Schema
		{
			get;
			set;
		}
		public virtual string OGRConnection	{ get { return _FormatConnection(_OGRformat); } }
		public virtual string DSNConnection	{ get { return _FormatConnection(_DSNformat); } }

		/// <summary>
		/// Placeholders map by position: {0} Server, {1} Instance, {2} Database, {3} Username, {4}
		/// Password, {5} Port, {6} OLEProvider, {7} Name. For example, "host={0};port={5}" with
		/// Server "db" and Port 5432 gives "host=db;port=5432". An index above 7 makes
		/// string.Format throw FormatException.
		/// </summary>
		protected virtual string _FormatConnection(string format)	{ return string.Format(format, Server, Instance, Database, Username, Password, Port, OLEProvider, Name); }

		/// <summary>
		/// This method and the other data operations below only throw, so callers need a subclass
		/// that overrides them.
		/// </summary>
		public virtual DataTable Retrieve(string query)
		{
			throw new NotImplementedException();
		}
		public virtual bool IsSqlValid(string query)
		{
			throw new NotImplementedException();
		}

		public virtual bool WriteBack(string query)
		{
			throw new NotImplementedException();
		}

		public virtual bool Execute(string[] statements)
		{
			throw new NotImplementedException();
		}

		public virtual bool Execute(string statement)
		{
			throw new NotImplementedException();
		}

		public virtual string ConvertConnectionString(string dbConnectionString)
		{
			throw new NotImplementedException();
		}

		protected static bool IsValidPort(string portNumber)
		{
			// The regex allows only one to five digits, so int.Parse below cannot fail on null,
			// signs or overflow. The range check then accepts 1 through 65534, so "0" and "99999"
			// give false.
			bool isValid = !string.IsNullOrEmpty(portNumber) &&
				System.Text.RegularExpressions.Regex.Match(portNumber, @"^\d{1,5}$").Success;
			if (isValid) {
				int port = int.Parse(portNumber);
				isValid = (port > 0) && (port < 65535);
			}
			return isValid;
		}

		/// <summary>
		/// Returns the text between the end of paramName and the next semicolon or the end of the
		/// string, or an empty string if the name is not found. For example, "Host=db;Port=5432;"
		/// with "Port=" gives "5432". Pass the name with its "=" included, or the "=" ends up in
		/// the value.
		/// </summary>
		protected string getParamValue(string paramStr, string paramName)
		{
			string paramValue = "";
			// Only the first occurrence of paramName is used, and the value runs to the next
			// semicolon after it.
			int keyPos = paramStr.IndexOf(paramName);
			if (keyPos >= 0)
			{
				int semipos = paramStr.IndexOf(";", keyPos);
				if (semipos < 0)
					semipos = paramStr.Length;
				if (semipos > 0)
				{
					paramValue = paramStr.Substring(keyPos + paramName.Length, semipos - keyPos - paramName.Length);
				}
			}

			return paramValue;
		}

		public virtual bool DoesTableExist(string tableName)
		{
			throw new NotImplementedException();
		}

		public virtual bool DoesFunctionExist(string functionName)
		{
			throw new NotImplementedException();
		}

		public virtual string GetFunctionComment(string functionName)
		{
			throw new NotImplementedException();
		}
	}
}
