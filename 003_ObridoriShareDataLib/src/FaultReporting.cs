using System;
using System.Data;

#if (NETFRAMEWORK)
using log4net;
#else
using Microsoft.Extensions.Logging;
#endif

using Obridor.Shared.DbConnection;

namespace Obridor.iShareData.Lib
{
	#region    : FaultReporting  :

	public class FaultReporting
	{
		#region : Instance Fields :

		private ObridorPGDBConnection _connection;

		private static readonly ILog logger = LogManager.GetLogger("iShareDataLib" /* Log4Net QualifiedClassName - do NOT use "IShareDataLibrary.FaultReporting" */);

		#endregion


		/// <summary>
		/// Returns a new ID upon success or -1 on failure
		/// </summary>
		/// <param name="lRecordId"></param>
		/// <returns></returns>
		public long ArchiveIncidentRecordId(long lRecordId)
		{
			long lResult = 0;

			string sSQLCommand = string.Format("SELECT ishare.fl_archiveincident_recid({0});", lRecordId);

			DataTable dtResults;
			try
			{
				dtResults = _connection.Retrieve(sSQLCommand);
				lResult = long.Parse(dtResults.Rows[0][0].ToString());
			}
			catch (Exception ex)
			{
				logger.Error("ArchiveIncidentRecordId encountered an exception.", ex);
				lResult = -1;
			}

			return lResult;
		}

		/// <summary>
		/// Returns a new record id
		/// </summary>
		/// <param name="sUniqueId"></param>
		/// <returns></returns>
		public long CreateIncident(string sDescription, string sUniqueId, string sInteraction, string sType, string sAssetId, double dX, double dY)
		{
			long lResult = 0;

			// Trim our strings
			sUniqueId = sUniqueId.Trim(new char[] { '\n' }).Trim();
			sDescription = sDescription.Trim(new char[] { '\n' }).Trim();
			sInteraction = sInteraction.Trim(new char[] { '\n' }).Trim();
			sType = sType.Trim(new char[] { '\n' }).Trim();
			sAssetId = sAssetId.Trim(new char[] { '\n' }).Trim();

			string sSQLCommand = string.Format(System.Globalization.CultureInfo.InvariantCulture, "SELECT ishare.fl_createincident('{0}','{1}','{2}','{3}','{4}','{5}','{6}');", EscapeLiteral(sDescription), EscapeLiteral(sUniqueId), EscapeLiteral(sInteraction), EscapeLiteral(sType), EscapeLiteral(sAssetId), dX, dY);


			try
			{ 
				DataTable dtResults = _connection.Retrieve(sSQLCommand);
				lResult = long.Parse(dtResults.Rows[0][0].ToString());
			}
			catch (Exception ex)
			{
				logger.Error("CreateIncident encountered an exception.", ex);
				lResult = -1;
			}

			return lResult;
		}

		public long UpdateIncidentInteraction(string sUniqueId, string sInteraction)
		{
			long lResult = 0;

			// Trim uniqueId of \n characters
			sUniqueId = sUniqueId.Trim(new char[] { '\n' }).Trim();
			sInteraction = sInteraction.Trim(new char[] { '\n' }).Trim();

			string sSQLCommand = string.Format("SELECT ishare.fl_updateincident_interaction('{0}','{1}');", EscapeLiteral(sUniqueId), EscapeLiteral(sInteraction));

			try
			{
				var dtResults = _connection.Retrieve(sSQLCommand);
				lResult = long.Parse(dtResults.Rows[0][0].ToString());
			}
			catch (Exception ex)
			{
				logger.Error("UpdateIncidentInteraction encountered an exception.", ex);
				lResult = -1;
			}

			return lResult;

		}

		public long ArchiveIncidentUniqueId(string sUniqueId)
		{
			// Returns a new ID upon success or -1 on failure
			long lResult = 0;

			// Trim uniqueId of \n characters
			sUniqueId = sUniqueId.Trim(new char[] { '\n' }).Trim();

			string sSQLCommand = string.Format("SELECT ishare.fl_archiveincident_uid('{0}');", EscapeLiteral(sUniqueId));


			try
			{
				var dtResults = _connection.Retrieve(sSQLCommand);
				lResult = long.Parse(dtResults.Rows[0][0].ToString());
			}
			catch (Exception ex)
			{
				logger.Error("ArchiveIncidentUniqueId encountered an exception.", ex);
				lResult = -1;
			}

			return lResult;
		}

		/// <summary>
		/// Escapes a value for use inside a quoted SQL string literal
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return value.Replace("'", "''");
		}

		public FaultReporting(ObridorPGDBConnection connection)
		{
			_connection = connection;
		}

    }

	#endregion
}
