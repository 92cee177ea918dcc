using System;

using log4net;
using Npgsql;
using NpgsqlTypes;

using Obridor.Shared.Core;
using Obridor.Shared.DbConnection;

namespace Obridor.iShareData.Lib
{
	/// <summary>
	/// Interface to functionality for reporting tools
	/// </summary>
	public class Reporting
	{
        private static readonly ILog logger = LogManager.GetLogger("iShareDataLib");

        // table name tag
        private const string TABLETAG = "ASTUNTABLE";
        // table column tag
        private const string ASTUNFIELD = "ASTUNTABLEFIELD";

		/// <summary>
		/// DSN (with login details) for connecting to the database
		/// </summary>
		private string _sDSN = string.Empty;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sDSN">The database connection DSN</param>
		public Reporting(string sDSN)
		{
			_sDSN = sDSN;
		}

        /// <summary>
		/// Add an entry to a table
		/// </summary>
		/// <param name="formValues">Form values from iShareData form</param>
		/// <returns>Success or failure</returns>
		/// <remarks>
		/// table is ASTUNTABLE: and column data takes form of ASTUNTABLEFIELD:tablename:columnname
		/// </remarks>
		public int AddEntry(System.Collections.Specialized.NameValueCollection formValues)
		{
			int iResult = 0;
			string table = string.Empty;
			string cols = string.Empty;
			string values = string.Empty;
			string sTagNameColVal = string.Empty;
			string sCmdText = string.Empty;

			System.Collections.Generic.List<string> colNames = new System.Collections.Generic.List<string>();
			System.Collections.Generic.List<NpgsqlParameter> insertParams = new System.Collections.Generic.List<NpgsqlParameter>();

			// what is the table name
			foreach (string sKey in formValues.Keys)
			{
				if (sKey.ToUpper().IndexOf(TABLETAG) != -1)
				{
					// Keys with ASTUNTABLEFIELD also contain ASTUNTABLE, but they split into three
					// or more parts, so the length check below skips them. Only a key of the form
					// ASTUNTABLE:name sets the table, and the first one found wins.
					string[] sNameValue = sKey.Split(':');
					if (sNameValue.Length != 2)
						continue;
					table = sNameValue[1];
					break;
				}
			}
			if (table == string.Empty)
				return iResult;

			// now what are the columns
			sTagNameColVal = "ASTUNTABLEFIELD:" + table.ToUpper() + ":";
			foreach (string sKey in formValues.Keys)
			{
				if (sKey.ToUpper().IndexOf(sTagNameColVal) != -1)
				{
					string[] sNameValueType = sKey.Split(':');
					string value = formValues[sKey];
					string colVarName = sNameValueType[2];


					NpgsqlParameter param = new NpgsqlParameter();
					param.Value = value;
					// Names follow key order (@p0, @p1 and so on) and stay aligned with colNames
					// by index.
					param.ParameterName = "@p" + insertParams.Count;
					// A typed field is sent untyped, so PostgreSQL converts the text to the column's type.
					if (sNameValueType.Length == 4)
						param.NpgsqlDbType = NpgsqlDbType.Unknown;

					insertParams.Add(param);
					colNames.Add(string.Format("\"{0}\"", colVarName.Replace("\"", "\"\"")));
				}
			}
			if (insertParams.Count == 0)
				return iResult;


			try
			{
				// A new connection object is built from the stored DSN on every call.
				var pg = new ObridorPGDBConnection(_sDSN, "");
	

				using (NpgsqlCommand cmd = new NpgsqlCommand())
				{

					string [] varNames = new string[insertParams.Count];
					for (int i = 0; i < insertParams.Count; i++)
					{
						NpgsqlParameter local = insertParams[i];
						cmd.Parameters.Add(local);
						varNames[i] = local.ParameterName;
					}

					cols = string.Join(", ", colNames.ToArray());
					values = string.Join(", ", varNames);

					// Double quotes inside identifiers are doubled so each name stays one quoted
					// identifier, and quoting makes the table and column names case-sensitive.
					sCmdText = string.Format("INSERT INTO \"{0}\" ({1}) VALUES ({2})",
						table.Replace("\"", "\"\""), cols, values);

					cmd.CommandText = sCmdText;

					logger.DebugFormat("Attempting: {0}", sCmdText);

					if (pg != null)
						pg.ExecuteCommand(cmd);
				}

				iResult = 1;

			}
			catch (Exception ex)
			{
				// Failures are logged and swallowed, so a result of 0 means either nothing to
				// insert or an error.
				logger.Error("AddEntry encountered an exception.", ex);
				iResult = 0;
			}

			return iResult;
		}
    }
}
