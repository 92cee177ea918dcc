/*
 * Holds one user's profile for display and editing, with its text fields reading "ERROR" until
 * they are filled. The (id, name) constructor makes an unloaded stub. Load, run directly or by the
 * (studio, id) constructor, first fetches the user's details from the user manager service. It
 * then fetches the registration date, last run date, schedule interval and transmission count from
 * the database, and finally the administrator flag from the security service. Each database helper
 * turns its query result into a display string. The Changed flags and Loaded are plain settable
 * state.
 */
using System;
using System.Data;
using Obridor.Shared.DbConnection;
using Obridor.MyAlerts.UserManager;

namespace Obridor.MyAlerts.Studio
{
	public class UserDefinition
	{
		//private member(s)
		private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.MyAlerts.Studio");

		private int _iUserId;
		/// <summary>
		/// Every text field starts as "ERROR", so a skipped or failed load shows a visible marker
		/// rather than null.
		/// </summary>
		private string _sFirstName = "ERROR";
		private string _sLastName = "ERROR";
		private string _sNickName = "ERROR";
		private string _sUserName = "ERROR";
		private string _sPassword = "ERROR";
		private string _sTelephone = "ERROR";
		private string _sEmail = "ERROR";
		private string _sRegistered = "ERROR";
		private string _sLastRun = "ERROR";
		private string _sInterval = "ERROR";
		private string _sContacts = "ERROR";
		private bool _bAdministrator;
		private bool _bUserDetailChanged;
		private bool _bScheduleChanged;
		private bool _bAdminChanged;
		private bool _bLoaded;
		private int _iNumLocations;
		private int _iNumActiveLocations;
		//public member(s)
		public int UserId
		{
			get { return _iUserId; }
		}

		public string FirstName
		{
			get { return _sFirstName; }
			set { _sFirstName = value; }
		}

		public string LastName
		{
			get { return _sLastName; }
			set { _sLastName = value; }
		}

		public string NickName
		{
			get { return _sNickName; }
			set { _sNickName = value; }
		}

		public string Telephone
		{
			get { return _sTelephone; }
			set { _sTelephone = value; }
		}

		public string Email
		{
			get { return _sEmail; }
			set { _sEmail = value; }
		}

		public string UserName
		{
			get { return _sUserName; }
			set { _sUserName = value; }
		}

		public string Password
		{
			get { return _sPassword; }
			set { _sPassword = value; }
		}

		public string Registered
		{
			get { return _sRegistered; }
		}

		public string LastRun
		{
			get { return _sLastRun; }
			set { _sLastRun = value; }
		}

		public string Interval
		{
			get { return _sInterval; }
			set { _sInterval = value; }
		}

		public string Contacts
		{
			get { return _sContacts; }
			set { _sContacts = value; }
		}

		public bool Administrator
		{
			get { return _bAdministrator; }
			set { _bAdministrator = value; }
		}

		public bool UserDetailChanged
		{
			get { return _bUserDetailChanged; }
			set { _bUserDetailChanged = value; }
		}

		public bool ScheduleChanged
		{
			get { return _bScheduleChanged; }
			set { _bScheduleChanged = value; }
		}

		public bool AdminChanged
		{
			get { return _bAdminChanged; }
			set { _bAdminChanged = value; }
		}

		public bool Loaded
		{
			get { return _bLoaded; }
			set { _bLoaded = value; }
		}

		public int NumLocations
		{
			get { return _iNumLocations; }
			set { _iNumLocations = value; }
		}

		public int NumActiveLocations
		{
			get { return _iNumActiveLocations; }
			set { _iNumActiveLocations = value; }
		}

		/// <summary>
		/// Only id and name are set here; Load must run before the other fields hold real values.
		/// </summary>
		public UserDefinition(int iUserId, string sUserName)
		{		
			_iUserId = iUserId;
			_sUserName = sUserName;
			_bLoaded = false;
		}

		/// <summary>
		/// The object exists even if Load fails, with default fields and Loaded still false.
		/// </summary>
		public UserDefinition(Studio studio, int iUserId)
		{		
			_iUserId = iUserId;
			Load(studio);
		}

		public void Load(Studio studio)
		{
			// Once a load succeeds, later calls do nothing; after a failure Loaded stays false, so
			// a new call retries the whole fetch.
			if (!_bLoaded)
			{
				UserManagerStructures.UserDetailsResult resultDetail = new UserConfiguration().GetUserDetails(studio.MyAlertsClientId, studio.MyAlertsSessionKey, _iUserId);

				// When the service call fails, every field keeps its "ERROR" default and only the
				// error code and description are logged.
				if (resultDetail.Success)
				{
					//Get user details
					_sFirstName = resultDetail.UserDetails.Firstname.Trim();
					_sLastName = resultDetail.UserDetails.Lastname.Trim();
					_sNickName = resultDetail.UserDetails.Nickname.Trim();
					_sTelephone = resultDetail.UserDetails.Tel.Trim();
					_sEmail = resultDetail.UserDetails.Email.Trim();
					_sUserName = resultDetail.UserDetails.Username.Trim();
					_sPassword = resultDetail.UserDetails.Password.Trim();

					// The database and admin lookups share one try, so an exception in any of them
					// leaves Loaded false while fields already assigned keep their values.
					try
					{
						ObridorPGDBConnection dbconn = new ObridorPGDBConnection(studio.MyAlertsDbConnection, "");
						_sRegistered = GetRegistered(_iUserId, dbconn);
						_sLastRun = GetLastRun(_iUserId, dbconn);
						_sInterval = GetInterval(_iUserId, dbconn);
						_sContacts = GetEmails(_iUserId, dbconn);

						UserManagerStructures.UserAdministratorResult resultAdmin = new UserSecurity().IsAdministrator(studio.MyAlertsClientId, studio.MyAlertsSessionKey, _iUserId);

						// A failed admin check is logged but does not stop the load, and
						// Administrator keeps its earlier value, which is false for a new object.
						if (resultAdmin.Success)
						{
							_bAdministrator = resultAdmin.Administrator;
						}
						else
						{
							logger.Error("Getting administrator details for user " + _iUserId.ToString() + ": " + resultAdmin.Error.Code + ", " + resultAdmin.Error.Description);
						}

						// This line is reached even when the admin check failed; only an exception
						// skips it.
						_bLoaded = true;
					}
					catch (Exception e)
					{
						logger.Error("Getting additional details for user " + _iUserId.ToString(), e);
					}
				}
				else
				{
					logger.Error("Getting user details for user " + _iUserId.ToString() + ": " + resultDetail.Error.Code + ", " + resultDetail.Error.Description);
				}
			}
		}

		/// <summary>
		/// Returns "ERROR" when the query gives no row or more than one, and "Unknown" for an empty
		/// value. It returns "UNKNOWN" when the query or the date parse throws. Otherwise it
		/// returns the date as day, abbreviated month and four-digit year.
		/// </summary>
		private string GetRegistered(int iUserId, ObridorPGDBConnection dbconn)
		{
			string sResult = "ERROR";
			string sql = "SELECT registered FROM myalert.tbl_user WHERE userid=" + _iUserId.ToString() + ";";
			DataTable dt = null;

			try
			{
				dt = dbconn.Retrieve(sql, -1);

				if ((dt != null) && (dt.Rows.Count == 1))
				{
					string str = dt.Rows[0][0].ToString();

					// A null column converts to an empty string, so it gives "Unknown" instead of
					// a parse exception.
					if (str.Length > 0)
					{
						sResult = DateTime.Parse(str).ToString("dd MMM yyyy");
					}
					else
					{
						sResult = "Unknown";
					}
				}
			}
			catch (Exception e)
			{
				sResult = "UNKNOWN";
				logger.Error("Getting the date the user registered", e);
			}

			return sResult;
		}

		/// <summary>
		/// Uses the same result scheme as GetRegistered but has no empty check, so an empty lastrun
		/// makes DateTime.Parse throw and the result becomes "UNKNOWN".
		/// </summary>
		private string GetLastRun(int iUserId, ObridorPGDBConnection dbconn)
		{
			string sResult = "ERROR";
			string sql = "SELECT lastrun FROM myalert.tbl_schedule WHERE userid=" + _iUserId.ToString() + ";";
			DataTable dt = null;

			try
			{
				dt = dbconn.Retrieve(sql, -1);

				if ((dt != null) && (dt.Rows.Count == 1))
				{
					sResult = DateTime.Parse(dt.Rows[0][0].ToString()).ToString("dd MMM yyyy");
				}
			}
			catch (Exception e)
			{
				sResult = "UNKNOWN";
				logger.Error("Getting the date MyAlerts last ran agains this user", e);
			}

			return sResult;
		}

		/// <summary>
		/// Maps the stored value to a label: "1" gives "1 Day", "7" gives "1 Week", and any other
		/// value gives "UNKNOWN". No single matching row leaves "ERROR".
		/// </summary>
		private string GetInterval(int iUserId, ObridorPGDBConnection dbconn)
		{
			string sResult = "ERROR";
			string sql = "SELECT interval FROM myalert.tbl_schedule WHERE userid=" + _iUserId.ToString() + ";";
			DataTable dt = null;

			try
			{
				dt = dbconn.Retrieve(sql, -1);

				if ((dt != null) && (dt.Rows.Count == 1))
				{
					string str = dt.Rows[0][0].ToString();
			
					if (str == "1")
					{
						sResult = "1 Day";
					}
					else if (str == "7")
					{
						sResult = "1 Week";
					}
					else
					{
						sResult = "UNKNOWN";
					}
				}
			}
			catch (Exception e)
			{
				sResult = "UNKNOWN";
				logger.Error("Getting the interval for this user", e);
			}

			return sResult;
		}

		/// <summary>
		/// count(*) returns one row, so the result is the count as text, such as "12", unless the
		/// query throws.
		/// </summary>
		private string GetEmails(int iUserId, ObridorPGDBConnection dbconn)
		{
			string sResult = "ERROR";
			string sql = "SELECT count(*) FROM myalert.tbl_transmission_log WHERE userid=" + _iUserId.ToString() + ";";
			DataTable dt = null;

			try
			{
				dt = dbconn.Retrieve(sql, -1);

				if ((dt != null) && (dt.Rows.Count == 1))
				{
					sResult = dt.Rows[0][0].ToString();
				}
			}
			catch (Exception e)
			{
				sResult = "UNKNOWN";
				logger.Error("Getting the number of transmission for this user", e);
			}

			return sResult;
		}
	} //end of class
} //end of namespace
