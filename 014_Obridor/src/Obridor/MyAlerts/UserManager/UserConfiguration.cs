namespace Obridor.MyAlerts.UserManager
{
	using System;
	using System.Data;
	using Obridor.Shared.DbConnection;

	public class UserConfiguration
	{
		#region


		private UserSecurity security;
		private ObridorPGDBConnection dbConn;
		private UserManagerStructures structures;
		/// <summary>
		/// These result objects are instance fields reused by every call on the same instance. A
		/// call sets only some members, so the rest keep whatever an earlier call left there. The
		/// result handed back is the same object each time, so a caller that keeps it sees later
		/// calls change it.
		/// </summary>
		private UserManagerStructures.UserDetailsResult _userDetailsResult = new UserManagerStructures.UserDetailsResult();
		private UserManagerStructures.DatabaseWriteResult _writeResult = new UserManagerStructures.DatabaseWriteResult();
		private UserManagerStructures.UserLocationResult _userLocationResult = new UserManagerStructures.UserLocationResult();
		private UserManagerStructures.UserCreateResult _userCreateResult = new UserManagerStructures.UserCreateResult();
		private UserManagerStructures.PanelsResult _panelsResult = new UserManagerStructures.PanelsResult();
		private UserManagerStructures.LocationAddResult _locationAddResult = new UserManagerStructures.LocationAddResult();
		private UserManagerStructures.LayerGroupResult _layerGroupResult = new UserManagerStructures.LayerGroupResult();
		private UserManagerStructures.UserScheduleResult _userScheduleResult = new UserManagerStructures.UserScheduleResult();
		private UserManagerStructures.UserIntervalResult _userIntervalResult = new UserManagerStructures.UserIntervalResult();
		private UserManagerStructures.LocationExistResult _locationExistResult = new UserManagerStructures.LocationExistResult();
		private UserManagerStructures.DeleteUserResult _deleteUserResult = new UserManagerStructures.DeleteUserResult();

		private readonly string _sUserDetailsSQL				= "SELECT * FROM at_uc_userdetails({0});";
		private readonly string _sUserDetailsUpdateSQL			= "SELECT * FROM at_uc_userdetailsupdate('{0}','{1}','{2}','{3}','{4}','{5}',{6});";
		private readonly string _sUserDetailsUpdateAdminSQL		= "SELECT * FROM at_uc_userdetailsupdateadmin('{0}','{1}','{2}','{3}','{4}',{5});";
		private readonly string _sUserLocationSQL				= "SELECT * FROM at_uc_userlocation({0});";
		private readonly string _sUserSingleLocationSQL			= "SELECT * FROM at_uc_usersinglelocation({0},'{1}');";
		private readonly string _sUserIdSQL						= "SELECT * FROM at_uc_userid('{0}');";
		private readonly string _sUserCreateSQL					= "SELECT * FROM at_uc_usercreate('{0}','{1}','{2}','{3}','{4}','{5}','{6}');";
		private readonly string _sUserDeleteSQL					= "SELECT * FROM at_uc_userdelete('{0}','{1}');";
		private readonly string _sUserDeleteAdminSQL			= "SELECT * FROM at_uc_userdeleteadmin('{0}');";
		private readonly string _sUserEmailCheckSQL				= "SELECT * FROM at_uc_useremailcheck('{0}');";
		private readonly string _sUsernameCheckSQL				= "SELECT * FROM at_uc_usernamecheck('{0}');";
		private readonly string _sUserLayerGroupListSQL			= "SELECT * FROM at_uc_userlayergrouplist({0},'{1}');";
		private readonly string _sUserLayerGroupExistSQL		= "SELECT * FROM at_uc_userlayergroupexist({0},'{1}','{2}','{3}');";
		private readonly string _sUserLayerGroupAddSQL			= "SELECT * FROM at_uc_userlayergroupadd({0},'{1}','{2}','{3}','{4}','{5}');";
		private readonly string _sUserLayerGroupDeleteSQL		= "SELECT * FROM at_uc_userlayergroupdelete({0},'{1}','{2}','{3}');";
		private readonly string _sAddLocationSQL				= "SELECT * FROM at_uc_addlocation({0},{1},'{2}','{3}','{4}');";
		private readonly string _sDeleteLocationSQL				= "SELECT * FROM at_uc_deletelocation({0},'{1}');";
		private readonly string _sLocationValueSQL				= "SELECT * FROM at_uc_locationvalue('{0}',{1},{2},'{3}');";
		private readonly string _sAllTodayUsersSQL				= "SELECT * FROM at_uc_alltodayusers('{0}','{1}');";
		private readonly string _sAllUsersSQL					= "SELECT * FROM at_uc_allusers('{0}');";
		private readonly string _sUserScheduleSQL				= "SELECT * FROM at_uc_userschedule({0});";
		private readonly string _sLastRunSQL					= "SELECT at_uc_lastrun('{0}',{1});";
		private readonly string _sLastRunCreateSQL				= "SELECT * FROM at_uc_lastruncreate({0},{1},'{2}','{3}');";
		private readonly string _sUserIntervalSQL				= "SELECT * FROM at_uc_userinterval({0});";
		private readonly string _sSetUserIntervalSQL			= "SELECT * FROM at_uc_setuserinterval({0},{1});";
		private readonly string _sUserSessionKeySQL				= "SELECT * FROM at_uc_usersessionkey({0});";
		private readonly string _sLocationXYExistSQL			= "SELECT * FROM at_uc_locationxyexist({0},'{1}');";
		private readonly string _sLocationIdExistSQL			= "SELECT * FROM at_uc_locationidexist({0},'{1}');";
		private readonly string _sGetLayergroupName				= "SELECT * FROM at_uc_getlayergroupname('{0}');";
		private readonly string _sGetMapSourceName				= "SELECT * FROM at_uc_getmapsourcename('{0}');";
		private readonly string _sUpdatePasswordSQL				= "SELECT * FROM at_uc_updatepassword({0},'{1}','{2}');";
		private readonly string _sSetUserDefaultLocationSQL		= "SELECT * FROM at_uc_setdefaultlocation({0},'{1}');";
		private readonly string _sGetUserDefaultLocationSQL		= "SELECT * FROM at_uc_getdefaultlocation({0});";
		private readonly string _sSetUserPanelsSQL				= "SELECT * FROM at_uc_setuserpanels({0},'{1}');";
		private readonly string _sGetUserPanelsSQL				= "SELECT * FROM at_uc_getuserpanels({0});";
		private readonly string _sAddTransmissionEntry			= "SELECT * FROM at_uc_addtransmission({0},'{1}','{2}','{3}','{4}','{5}','{6}');";
		private readonly string _sSetAdministratorSQL			= "SELECT * FROM at_uc_setadministrator({0},{1});";
		private readonly string _sResetPasswordSQL				= "SELECT * FROM at_uc_resetpassword('{0}','{1}');";
		private readonly string _sCheckTokenValidSQL			= "SELECT * FROM at_uc_checktokenvalid('{0}');";

		#endregion

		#region constructor

		/// <summary>
		/// Takes the connection string from the application config. UserSecurity is built with its
		/// own parameterless constructor rather than from this string.
		/// </summary>
		public UserConfiguration()
		{
			this.security		= new UserSecurity();

			string	connectionString;

			connectionString	= this.loadSettings();

			this.structures		= new UserManagerStructures();

			dbConn				= new ObridorPGDBConnection(connectionString, "");
		}

		/// <summary>
		/// The same connection string is used both for session checks and for the database calls.
		/// </summary>
		public UserConfiguration(string connectionString)
		{
			this.security		= new UserSecurity(connectionString);

			dbConn				= new ObridorPGDBConnection(connectionString, "");

			this.structures		= new UserManagerStructures();
		}

		#endregion

		#region Configuration

		/// <summary>
		/// Returns the MyAlerts DSN from the shared config. On any error it logs and returns empty
		/// text, and the parameterless constructor then builds the connection from that empty
		/// string.
		/// </summary>
		public string loadSettings()
		{
			string settings = "";
			try {

				settings = Obridor.Shared.Config.App.Config.MyAlertsService.DSN;

			} catch (Exception ex) {
				logger.Error("An error occurred when loading the configuration options", ex);
			}
			return settings;
		}

		#endregion

		#region Location Exists

		public UserManagerStructures.LocationExistResult LocationExist(int clientId, string sessionKey, int userId, string geography,string uniqueId)
		{
			if(this.security.ValidSession(clientId,0,sessionKey))
			{
				DataTable	dttResult;
				string		sLocationIdExistSQL	= this._sLocationIdExistSQL;
				string		sLocationXYExistSQL = this._sLocationXYExistSQL;

				string		sql					= String.Empty;

				dttResult		= new DataTable();

				// uniqueId takes precedence over geography. When both are empty, sql stays empty
				// and no query runs. The fresh empty table then falls into the not-exists branch
				// with LocationExist false. Success is not assigned in that branch.
				if (uniqueId != "")
					sql				= string.Format(sLocationIdExistSQL, userId, this.ProtectQuotes(uniqueId));
				else if (geography != "")
					sql				= string.Format(sLocationXYExistSQL, userId, this.ProtectQuotes(geography));

				try
				{
					if (uniqueId != "")
						dttResult			= this.dbConn.Retrieve(sql);
					else if (geography != "")
						dttResult			= this.dbConn.Retrieve(sql);

					// A row whose first cell is blank counts as not found, the same as no rows at
					// all.
					if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
					{		 
						this._locationExistResult.Success	= true;
						this._locationExistResult.Error		= this.structures.BlankError();

						// The detail lookup always goes by uniqueId, even when the existence check
						// above matched by geography.
						sql			= string.Format(this._sUserSingleLocationSQL, userId, this.ProtectQuotes(uniqueId));

						dttResult	= this.dbConn.Retrieve(sql);

						if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
						{
							this._locationExistResult.LocationExist	= true;
							this._locationExistResult.UserLocation	= new UserManagerStructures.UserLocationDefinition();

							DataRow dr	= dttResult.Rows[0];

							this._locationExistResult.UserLocation.LocationId	= dr["locationid"].ToString();
							this._locationExistResult.UserLocation.LocationName	= dr["locationname"].ToString();
							this._locationExistResult.UserLocation.TypeId		= Convert.ToInt32(dr["typeid"].ToString());
							this._locationExistResult.UserLocation.Geography	= dr["geography"].ToString();
							this._locationExistResult.UserLocation.UniqueId		= dr["uniqueid"].ToString();
							
							// A blank distance is stored as 0 rather than left unset.
							if(dr["distance"].ToString() != "")
							{
								this._locationExistResult.UserLocation.Distance = Convert.ToDouble(dr["distance"].ToString());
							}
							else
							{
								this._locationExistResult.UserLocation.Distance = 0;
							}

							// Any non-zero active value counts as active. A non-numeric value
							// throws and ends up in the catch below.
							if(Convert.ToInt32(dr["active"].ToString()) == 0)
							{
								this._locationExistResult.UserLocation.Active = false;
							}
							else
							{
								this._locationExistResult.UserLocation.Active = true;
							}
						}
						else
						{
							logger.Error("Location exists but no UniqueID attached");

							this._locationExistResult.Success	= false;
							this._locationExistResult.Error		= this.structures.LocationExistError();
						}
					}
					else
					{
						this._locationExistResult.Error			= this.structures.BlankError();
						this._locationExistResult.LocationExist	= false;
					}
				}
				catch(Exception exc)
				{
					logger.Error("Error checking if user's location exist", exc);

					this._locationExistResult.Success	= false;
					this._locationExistResult.Error		= this.structures.LocationExistError();
				}
				finally
				{
					dttResult.Dispose();
				}
				return this._locationExistResult;
			}
			else
			{
				this._locationExistResult.Error	= this.structures.SessionKeyError();
			}

			return this._locationExistResult;
		}

		#endregion

		#region User Details

		public UserManagerStructures.UserDetailsResult GetUserDetails(int clientId, string sessionKey, int userId)
		{
			if(this.security.ValidSession(clientId, 0, sessionKey))
			{
				DataTable	dttResult;

				string		sql				= string.Empty;

				dttResult		= new DataTable();

				try
				{
					sql				= string.Format(this._sUserDetailsSQL, userId);
					dttResult		= this.dbConn.Retrieve(sql);

					UserManagerStructures.User user = new UserManagerStructures.User();

					if(dttResult.Rows.Count > 0)
					{
						// When several rows come back, the last one wins. Each value is trimmed.
						foreach(DataRow dr in dttResult.Rows)
						{
							user.Firstname	= dr["firstname"].ToString().Trim();
							user.Lastname	= dr["lastname"].ToString().Trim();
							user.Email		= dr["email"].ToString().Trim();
							user.Nickname	= dr["nickname"].ToString().Trim();
							user.Tel		= dr["tel"].ToString().Trim();
							user.Username	= dr["username"].ToString().Trim();
							user.Password	= dr["password"].ToString().Trim();

							this._userDetailsResult.UserDetails	= user;
							this._userDetailsResult.Success		= true;
							this._userDetailsResult.Error		= this.structures.BlankError();
						}
					}
					else
					{
						this._userDetailsResult.UserDetails	= new UserManagerStructures.User();
						this._userDetailsResult.Success		= false;
						this._userDetailsResult.Error	= this.structures.NoDetailsError();
					}
				}
				catch(Exception exc)
				{
					logger.Error("Error getting user details for userid " + userId.ToString(),exc);

					this._userDetailsResult.Error		= this.structures.UserDetailsError();
				}
				finally
				{
					dttResult.Dispose();
				}

				return this._userDetailsResult;
			}
			else
			{
				this._userDetailsResult.Error	= this.structures.SessionKeyError();
			}

			return this._userDetailsResult;
		}

		#endregion

		#region User Schedule

		public UserManagerStructures.UserScheduleResult GetUserSchedule(int clientId, string sessionKey, string workspace)
		{
			if(this.security.ValidSession(clientId,0,sessionKey))
			{
				DataTable	dttResult;

				string		sql				= String.Empty;

				dttResult		= new DataTable();


				// create today date
				DateTime dtTodayDate			= DateTime.Now;
				// The date comes from local time, with no zero padding, as Year-Month-Day. Rows
				// are selected by this date together with the workspace.
				string	 sTodayDate				= dtTodayDate.Year.ToString() + "-" + dtTodayDate.Month.ToString() + "-" + dtTodayDate.Day.ToString();

				try
				{
					sql						= string.Format(this._sAllTodayUsersSQL, sTodayDate, this.ProtectQuotes(workspace));
					dttResult				= this.dbConn.Retrieve(sql);

					UserManagerStructures.UserScheduleDefinition uscChildItem;
					UserManagerStructures.UserScheduleCollection uscItems	= new UserManagerStructures.UserScheduleCollection();

					foreach(DataRow dr in dttResult.Rows)
					{

							uscChildItem			= new UserManagerStructures.UserScheduleDefinition();
							uscChildItem.UserId		= Convert.ToInt32(dr["userid"].ToString());
							uscChildItem.Interval	= Convert.ToInt32(dr["interval"].ToString());
							// lastrun is parsed with the current culture. A row with an unparsable
							// or empty value throws, and the whole list fails rather than just
							// that row.
							uscChildItem.LastRun	= Convert.ToDateTime(dr["lastrun"].ToString());
							uscChildItem.Workspace	= dr["workspace"].ToString();
							uscItems.Add(uscChildItem);
					}

					this._userScheduleResult.UserSchedule		= uscItems;
					this._userScheduleResult.Success			= true;
					this._userScheduleResult.Error				= this.structures.BlankError();
				}
				catch(Exception exc)
				{
					logger.Error("Error getting My Alerts Schedule", exc);

					this._userScheduleResult.Error				= this.structures.SetScheduleError();
					// The stack trace and source are appended to the error text that goes back to
					// the caller.
					this._userScheduleResult.Error.Description	+= System.Environment.NewLine + exc.StackTrace;
					this._userScheduleResult.Error.Description	+= System.Environment.NewLine + exc.Source;
					this._userScheduleResult.Success			= false;
				}
				finally
				{
					dttResult.Dispose();
				}

				return this._userScheduleResult;
			}
			else
			{
				this._userScheduleResult.Error		= this.structures.SessionKeyError();
				this._userScheduleResult.Success	= false;
			}

			return this._userScheduleResult;
		}

		public UserManagerStructures.UserScheduleResult GetFullUserList(int iClientId, string sSessionKey)
		{
			if(this.security.ValidSession(iClientId,0,sSessionKey))
			{
				DataTable	dttResult;

				string		sql				= String.Empty;

				dttResult		= new DataTable();

				// create a date 8 days from today for the purpose of this listing
				DateTime dtTodayDate			= DateTime.Now.AddDays(8);
				string	 sTodayDate				= dtTodayDate.Year.ToString() + "-" + dtTodayDate.Month.ToString() + "-" + dtTodayDate.Day.ToString();

				try
				{
					sql						= string.Format(this._sAllUsersSQL, sTodayDate);
					dttResult				= this.dbConn.Retrieve(sql);

					UserManagerStructures.UserScheduleDefinition uscChildItem;
					UserManagerStructures.UserScheduleCollection uscItems	= new UserManagerStructures.UserScheduleCollection();

					// Unlike GetUserSchedule, Workspace is not filled in for these items.
					foreach(DataRow dr in dttResult.Rows)
					{

						uscChildItem			= new UserManagerStructures.UserScheduleDefinition();
						uscChildItem.UserId		= Convert.ToInt32(dr["userid"].ToString());
						uscChildItem.Interval	= Convert.ToInt32(dr["interval"].ToString());
						uscChildItem.LastRun	= Convert.ToDateTime(dr["lastrun"].ToString());
						uscItems.Add(uscChildItem);
					}

					this._userScheduleResult.UserSchedule		= uscItems;
					this._userScheduleResult.Success			= true;
					this._userScheduleResult.Error				= this.structures.BlankError();
				}
				catch(Exception exc)
				{
					logger.Error("Error getting My Alerts Schedule", exc);

					this._userScheduleResult.Error				= this.structures.SetScheduleError();
					this._userScheduleResult.Error.Description	+= System.Environment.NewLine + exc.StackTrace;
					this._userScheduleResult.Error.Description	+= System.Environment.NewLine + exc.Source;
					this._userScheduleResult.Success			= false;
				}
				finally
				{
					dttResult.Dispose();
				}

				return this._userScheduleResult;
			}
			else
			{
				this._userScheduleResult.Error		= this.structures.SessionKeyError();
				this._userScheduleResult.Success	= false;
			}

			return this._userScheduleResult;
		}

		#endregion

		#region Set User Details

		public UserManagerStructures.DatabaseWriteResult SetUserDetails(int iClientId, string sSessionKey, int iUserId, UserManagerStructures.User umsUser)
		{
			this._writeResult.Success	= false;
			if(security.ValidSession(iClientId,0,sSessionKey))
			{
				if(umsUser.Email == "" || umsUser.Password == "")
				{
					this._writeResult.Error	= this.structures.RequiredFieldsError();
				}
				else
				{
					// 0 means no user has this email, or the lookup failed. Either way the update
					// proceeds.
					int emailUserId	 = this.GetEmailUserId(umsUser.Email);

					// Taking an email already held by another user is refused. Keeping one's own
					// email passes because emailUserId equals iUserId.
					if(emailUserId != 0 && emailUserId != iUserId)
					{
						this._writeResult.Error	= this.structures.EmailExistError();
					}
					else
					{
						try
						{
							DataTable dttResult	= new DataTable();

							// Argument order must match the template: password, email, first name,
							// last name, tel, nickname, then the unquoted numeric user id.
							string sql			= string.Format(this._sUserDetailsUpdateSQL, this.ProtectQuotes(umsUser.Password), this.ProtectQuotes(umsUser.Email), this.ProtectQuotes(umsUser.Firstname), this.ProtectQuotes(umsUser.Lastname), this.ProtectQuotes(umsUser.Tel), this.ProtectQuotes(umsUser.Nickname), iUserId);
							dttResult			= this.dbConn.Retrieve(sql);

							// Status codes from at_uc_userdetailsupdate: "0" means updated, "1"
							// means user not found, "2" means the password did not match. Any
							// other value, or no row, gives the generic update error.
							if(dttResult.Rows.Count > 0)
							{
								if(dttResult.Rows[0][0].ToString() == "0")
								{
									this._writeResult.Success	= true;
									this._writeResult.Error		= this.structures.BlankError();
								}
								else if(dttResult.Rows[0][0].ToString() == "1")
								{
									this._writeResult.Error		= this.structures.UserNotFoundError();
								}
								else if(dttResult.Rows[0][0].ToString() == "2")
								{
									this._writeResult.Error		= this.structures.InvalidPasswordForUserError();
								}
								else
								{
									this._writeResult.Error		= this.structures.UserDetailsUpdateError();
								}
							}
							else
							{
								this._writeResult.Error		= this.structures.UserDetailsUpdateError();
							}
						}
						catch(Exception exc)
						{
							logger.Error("Error updating the user details",exc);

							this._writeResult.Error	= this.structures.UserDetailsUpdateError();
						}
					}
				}
			}
			else
			{
				this._writeResult.Error	= this.structures.SessionKeyError();
			}

			return this._writeResult;
		}

		/// <summary>
		/// Called by administrator to set the user details.
		/// </summary>
		public UserManagerStructures.DatabaseWriteResult SetUserDetailsAdmin(int iClientId, string sSessionKey, int iUserId, UserManagerStructures.User umsUser)
		{
			this._writeResult.Success	= false;
			if(security.ValidSession(iClientId,0,sSessionKey))
			{
				// Both email and password must be non-empty before anything is written. An empty
				// value fails with RequiredFieldsError without touching the database.
				if(umsUser.Email == "" || umsUser.Password == "")
				{
					this._writeResult.Error	= this.structures.RequiredFieldsError();
				}
				else
				{
					int emailUserId	 = this.GetEmailUserId(umsUser.Email);

					if(emailUserId != 0 && emailUserId != iUserId)
					{
						this._writeResult.Error	= this.structures.EmailExistError();
					}
					else
					{
						try
						{
							DataTable dttResult	= new DataTable();

							// The admin template takes no password. Email, names, tel and nickname
							// are quoted, and the user id is the unquoted last parameter.
							string sql			= string.Format(this._sUserDetailsUpdateAdminSQL, this.ProtectQuotes(umsUser.Email), 
																this.ProtectQuotes(umsUser.Firstname), this.ProtectQuotes(umsUser.Lastname), this.ProtectQuotes(umsUser.Tel), 
																this.ProtectQuotes(umsUser.Nickname), iUserId);

							dttResult			= this.dbConn.Retrieve(sql);

							// The admin update knows "0" (updated) and "1" (user not found). It
							// has no password-mismatch code.
							if(dttResult.Rows.Count > 0)
							{
								if(dttResult.Rows[0][0].ToString() == "0")
								{
									this._writeResult.Success	= true;
									this._writeResult.Error		= this.structures.BlankError();
								}
								else if(dttResult.Rows[0][0].ToString() == "1")
								{
									this._writeResult.Error		= this.structures.UserNotFoundError();
								}
								else
								{
									this._writeResult.Error		= this.structures.UserDetailsUpdateError();
								}
							}
							else
							{
								this._writeResult.Error		= this.structures.UserDetailsUpdateError();
							}
						}
						catch(Exception exc)
						{
							logger.Error("Error updating the user details",exc);

							this._writeResult.Error	= this.structures.UserDetailsUpdateError();
						}
					}
				}
			}
			else
			{
				this._writeResult.Error	= this.structures.SessionKeyError();
			}

			return this._writeResult;
		}

		/// <summary>
		/// Returns the user id owning the email, or 0 when there is none or the query fails. Errors
		/// are only logged.
		/// </summary>
		private int GetEmailUserId(string sEmail)
		{
			int			emailUserId		= 0;
			string		sql				= String.Empty;

			DataTable	dttResult		= new DataTable();

			try
			{
				sql				= string.Format(this._sUserEmailCheckSQL,this.ProtectQuotes(sEmail));
				dttResult		= this.dbConn.Retrieve(sql);

				if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
				{
					emailUserId	= Convert.ToInt32(dttResult.Rows[0][0].ToString());
				}
			}
			catch(Exception exc)
			{
				logger.Error("Error getting UserId for email address",exc);
			}
			finally
			{
				dttResult.Dispose();
			}

			return emailUserId;
		}

		/// <summary>
		/// Check to see if the email address exists
		/// </summary>
		private bool CheckEmail(string email)
		{
			DataTable	dttResult;
			string		sql;

			dttResult		= new DataTable();

			try
			{
				sql = string.Format(this._sUserEmailCheckSQL,this.ProtectQuotes(email));

				dttResult = this.dbConn.Retrieve(sql);

				if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch(Exception exc)
			{
				logger.Error("Error checking user email",exc);

				return false;
			}
			finally
			{
				dttResult.Dispose();
			}
		}

		/// <summary>
		/// Same contract as CheckEmail, for usernames. The catch drops the exception object, so the
		/// log carries no details.
		/// </summary>
		private bool CheckUsername(string username)
		{
			DataTable	dttResult;
			string		sql;

			dttResult		= new DataTable();

			try
			{
				sql			= string.Format(this._sUsernameCheckSQL,this.ProtectQuotes(username));

				dttResult	= this.dbConn.Retrieve(sql);

				if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				logger.Error("Error checking username");

				return false;
			}
			finally
			{
				dttResult.Dispose();
			}
		}

		#endregion

		#region Create User

		public UserManagerStructures.UserCreateResult CreateUser(int clientId,string sessionKey, UserManagerStructures.User uc, string workspace)
		{
			if(this.security.ValidSession(clientId,0,sessionKey))
			{
				// Checks run in this order: required fields, email taken, username taken. Only the
				// first failure is reported.
				if(uc.Username == "" || uc.Email == "")
				{
					this._userCreateResult.Error	= this.structures.RequiredFieldsError();
				}
				else if(this.CheckEmail(uc.Email))
				{
					this._userCreateResult.Error	= this.structures.EmailExistError();
				}
				else if(this.CheckUsername(uc.Username))
				{
					this._userCreateResult.Error	= this.structures.UsernameExistError();
				}
				else
				{
					try
					{
						string	sql;

						// Values are quoted here with Replace instead of ProtectQuotes. A null
						// field throws, and the catch below turns that into UserCreateError.
						sql	= string.Format(this._sUserCreateSQL,	uc.Firstname.Replace("'","''"), uc.Lastname.Replace("'","''"), 
																	uc.Nickname.Replace("'","''"), uc.Email.Replace("'","''"), 
																	uc.Tel.Replace("'","''"), uc.Username.Replace("'","''"), 
																	uc.Password.Replace("'","''"));

						this.dbConn.WriteBack(sql);

						this._userCreateResult.Success	= true;
						// The new id is found again by email. This relies on the email being
						// unique, which the CheckEmail step above enforces. 0 comes back if the
						// lookup fails.
						this._userCreateResult.UserId	= this.getUserIdFromEmail(uc.Email);
						this._userCreateResult.Error	= this.structures.BlankError();

						// An empty workspace is turned into null before the schedule row is
						// created.
						if(workspace != null && workspace.Length == 0)
						{
							workspace = null;
						}

						// This writes into the shared _writeResult, not _userCreateResult. A
						// failure here does not change the create result.
						this.SetLastRun(clientId,sessionKey,this._userCreateResult.UserId, workspace);
					}
					catch(Exception exc)
					{
						logger.Error("Error creating user with email '" + uc.Email,exc);

						this._userCreateResult.Success	= false;
						this._userCreateResult.Error	= this.structures.UserCreateError();
					}
				}
			}
			else
			{
				this._userCreateResult.Error	= this.structures.SessionKeyError();
			}
			return this._userCreateResult;
		}

		#endregion

		#region Delete User

		public UserManagerStructures.DeleteUserResult DeleteUser(int clientId, string sessionKey, string sEmail, string sPassword)
		{
			if(this.security.ValidSession(clientId,0,sessionKey))
			{
				int			id;
				DataTable	dttResult;
				string		sql;

				// The id is read before the delete runs. Once the row is gone the same lookup
				// would return 0, and UserId is only returned on success.
				id				= this.getUserIdFromEmail(sEmail);
				dttResult		= new DataTable();

				sql				= string.Format(this._sUserDeleteSQL,this.ProtectQuotes(sEmail),this.ProtectQuotes(sPassword));
				// Retrieve is not inside a try here, so an exception from it reaches the caller,
				// and the shared result keeps its earlier values.
				dttResult		= this.dbConn.Retrieve(sql);

				if(dttResult.Rows.Count > 0)
				{
					// Status codes from at_uc_userdelete: "0" means deleted, "1" means email not
					// found, "2" means wrong password. Both 1 and 2 map to the same error for the
					// caller, and only the log tells them apart. Any other value gives the generic
					// delete error.
					string returnValue = dttResult.Rows[0][0].ToString();

					if(returnValue == "0")
					{
						this._deleteUserResult.Success	= true;
						this._deleteUserResult.Error	= this.structures.BlankError();
						this._deleteUserResult.UserId	= id;
					}
					else if(returnValue == "1" || returnValue == "2")
					{
						if(returnValue == "1")
						{
							logger.Error("Unable to delete user, as email address was not found in the user table");
						}
						else
						{
							logger.Error("Unable to delete user, as incorrect password was supplied");
						}

						this._deleteUserResult.Error	= this.structures.EmailOrPasswordError();
					}
					else
					{
						this._deleteUserResult.Error	= this.structures.UserDeleteError();
					}
				}
				else
				{
					this._deleteUserResult.Error		= this.structures.UserDeleteError();
				}
			}
			else
			{
				this._deleteUserResult.Error			= this.structures.SessionKeyError();
			}

			return this._deleteUserResult;
		}

		public UserManagerStructures.DeleteUserResult DeleteUser(int clientId, string sessionKey, string sEmail)
		{
			if(this.security.ValidSession(clientId,0,sessionKey))
			{
				int			id;
				DataTable	dttResult;
				string		sql;

				// Looked up before the admin delete for the same reason as the other overload.
				// Here only "1" (email not found) is recognised besides "0".
				id				= this.getUserIdFromEmail(sEmail);
				dttResult		= new DataTable();

				sql				= string.Format(this._sUserDeleteAdminSQL, this.ProtectQuotes(sEmail));
				dttResult		= this.dbConn.Retrieve(sql);

				if(dttResult.Rows.Count > 0)
				{
					string returnValue = dttResult.Rows[0][0].ToString();

					if(returnValue == "0")
					{
						this._deleteUserResult.Success	= true;
						this._deleteUserResult.Error	= this.structures.BlankError();
						this._deleteUserResult.UserId	= id;
					}
					else if(returnValue == "1")
					{
						if(returnValue == "1")
						{
							logger.Error("Unable to delete user, as email address was not found in the user table");
						}

						this._deleteUserResult.Error	= this.structures.EmailOrPasswordError();
					}
					else
					{
						this._deleteUserResult.Error	= this.structures.UserDeleteError();
					}
				}
				else
				{
					this._deleteUserResult.Error		= this.structures.UserDeleteError();
				}
			}
			else
			{
				this._deleteUserResult.Error			= this.structures.SessionKeyError();
			}

			return this._deleteUserResult;
		}

		public int	getUserIdFromEmail(string email)
		{
			DataTable	dttResult;
			string		sql;
			int			id	= 0;

			dttResult		= new DataTable();

			try
			{
				sql			= string.Format(this._sUserIdSQL,this.ProtectQuotes(email));

				dttResult	= this.dbConn.Retrieve(sql);

				if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
				{
					id		= Convert.ToInt32(dttResult.Rows[0][0].ToString());
				}
			}
			catch(Exception exc)
			{
				logger.Error("Error getting User Id from Email address '" + email + "'",exc);
			}
			finally
			{
				dttResult.Dispose();
			}

			return id;
		}

		#endregion

		#region User Location

		public UserManagerStructures.UserLocationResult GetUserLocations(int clientId, string sessionKey, int userId)
		{
			DataTable	dttResult		= new DataTable();

			if(this.security.ValidSession(clientId,0,sessionKey))
			{
				try
				{
					string		sql				= string.Format(this._sUserLocationSQL,userId);

					dttResult					= this.dbConn.Retrieve(sql);

					// No rows, or a blank first cell, still count as success and return an empty
					// collection.
					if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
					{
						this._userLocationResult.Error	= this.structures.BlankError();

						UserManagerStructures.UserLocationDefinition uldChildItem;
						UserManagerStructures.UserLocationCollection ulcItems	= new UserManagerStructures.UserLocationCollection();

						foreach(DataRow dr in dttResult.Rows)
						{
							uldChildItem				= new UserManagerStructures.UserLocationDefinition();
							uldChildItem.LocationId		= dr["locationid"].ToString();
							uldChildItem.LocationName	= dr["locationname"].ToString();
							uldChildItem.TypeId			= Convert.ToInt32(dr["typeid"].ToString());
							uldChildItem.Geography		= dr["geography"].ToString();
							uldChildItem.UniqueId		= dr["uniqueid"].ToString();
							
							if(dr["distance"].ToString() != "")
							{
								uldChildItem.Distance = Convert.ToDouble(dr["distance"].ToString());
							}
							else
							{
								uldChildItem.Distance = 0;
							}

							if(Convert.ToInt32(dr["active"].ToString())  == 0)
							{
								uldChildItem.Active		= false;
							}
							else
							{
								uldChildItem.Active		= true;
							}


							ulcItems.Add(uldChildItem);
						}

						this._userLocationResult.Locations= ulcItems;
						this._userLocationResult.Success	= true;
						this._userLocationResult.Error		= this.structures.BlankError();
					}
					else
					{
						this._userLocationResult.Locations= new UserManagerStructures.UserLocationCollection();
						this._userLocationResult.Success	= true;
						this._userLocationResult.Error		= this.structures.BlankError();
					}
				}
				catch(Exception exc)
				{
					logger.Error("Error retrieving locations for userid '" + userId.ToString() + "'",exc);

					this._userLocationResult.Error		= this.structures.UserLocationSearchError();
				}
				finally
				{
					dttResult.Dispose();
				}

				return this._userLocationResult;
			}
			else
			{
				this._userLocationResult.Error			= this.structures.SessionKeyError();
			}

			return this._userLocationResult;
		}

		#endregion

		#region User Layer Group

		/// <summary>
		/// True when the user already has this layer group, map source and location combination. A
		/// query error returns false, so SetUserLayerGroup goes on and tries the insert.
		/// </summary>
		private bool LayerGroupExist(int userId, string layerGroupId, string mapsourceId, string locationId)
		{
			string		sql			= "";
			DataTable	dttResult	= new DataTable();

			try
			{
				sql				= string.Format(this._sUserLayerGroupExistSQL,userId,this.ProtectQuotes(layerGroupId),this.ProtectQuotes(mapsourceId),this.ProtectQuotes(locationId));
				dttResult		= this.dbConn.Retrieve(sql);

				if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch(Exception exc)
			{
				logger.Error("Error checking if layer group exists for user id " + userId.ToString(),exc);

				return false;
			}
		}

		public	UserManagerStructures.LayerGroupResult GetUserLayerGroups(int clientId, string sessionKey, int userId, string locationId)
		{
			if(this.security.ValidSession(clientId,0,sessionKey))
			{
				DataTable	dttResult;

				string		sql				= "";

				dttResult		= new DataTable();

				try
				{
					sql				= string.Format(this._sUserLayerGroupListSQL,userId,this.ProtectQuotes(locationId));

					dttResult		= this.dbConn.Retrieve(sql);

					this._layerGroupResult.Error	= this.structures.BlankError();
					this._layerGroupResult.UserId	= userId;
					this._layerGroupResult.Success	= true;

					UserManagerStructures.UserLayerGroupDefinition ulgdChildItem;
					UserManagerStructures.UserLayerGroupCollection ulgcItems	= new UserManagerStructures.UserLayerGroupCollection();

					// Each row costs two extra queries to resolve names. An unknown or failing id
					// gives an empty name rather than an error.
					foreach(DataRow dr in dttResult.Rows)
					{
						ulgdChildItem				= new UserManagerStructures.UserLayerGroupDefinition();
						ulgdChildItem.LayerGroupId	= dr["layergroupid"].ToString();
						ulgdChildItem.LocationId	= dr["locationid"].ToString();
						ulgdChildItem.MapSourceId	= dr["mapsourceid"].ToString();
						ulgdChildItem.LayerGroupName=	this.getLayergroupNameFromID(ulgdChildItem.LayerGroupId);
						ulgdChildItem.MapSourceName	= this.getMapsourceNameFromID(ulgdChildItem.MapSourceId);

						ulgcItems.Add(ulgdChildItem);
					}

					this._layerGroupResult.LayerGroups	= ulgcItems;
				}
				catch(Exception exc)
				{
					logger.Error("Error getting layer groups",exc);

					this._layerGroupResult.Error	= this.structures.UserLayerGroupSearchError();
				}
				finally
				{
					dttResult.Dispose();
				}
				return this._layerGroupResult;
			}
			else
			{
				this._layerGroupResult.Error = this.structures.SessionKeyError();
			}

			return this._layerGroupResult;
		}

		public UserManagerStructures.DatabaseWriteResult SetUserLayerGroup(int clientId,string sessionKey, int userId, string layerGroupId, string mapsourceId, string locationId)
		{

			if(this.security.ValidSession(clientId,0,sessionKey))
			{
				// The existence check comes first so that the same combination is not added twice.
				// A duplicate returns UserLayerGroupExistError.
				if(!this.LayerGroupExist(userId, layerGroupId, mapsourceId, locationId))
				{
					try
					{
						string sql;
						// The last two template parameters are always filled with empty strings.
						sql		=	string.Format(this._sUserLayerGroupAddSQL, userId, this.ProtectQuotes(layerGroupId), this.ProtectQuotes(mapsourceId), this.ProtectQuotes(locationId), "", "");
						this.dbConn.WriteBack(sql);

						this._writeResult.Success		= true;
						this._writeResult.Error			= this.structures.BlankError();
					}
					catch(Exception exc)
					{
						logger.Error("Error adding layer group for userid '" + userId.ToString() + "'",exc);

						this._writeResult.Success		= false;
						this._writeResult.Error			= this.structures.UserLayerGroupSetError();
					}
				}
				else
				{
					this._writeResult.Error		= this.structures.UserLayerGroupExistError();
					this._writeResult.Success	= false;
				}
			}
			else
			{
				this._writeResult.Error = this.structures.SessionKeyError();
			}
			return this._writeResult;
		}

		public UserManagerStructures.DatabaseWriteResult DeleteUserLayerGroup(int clientId, string sessionKey, int userId, string layerGroupId, string mapSourceId, string locationId)
		{
			if(this.security.ValidSession(clientId,0,sessionKey))
			{
				string		sql				= "";

				try
				{
					sql				= string.Format(this._sUserLayerGroupDeleteSQL,userId,this.ProtectQuotes(layerGroupId),this.ProtectQuotes(mapSourceId),this.ProtectQuotes(locationId));
					this.dbConn.WriteBack(sql);

					this._writeResult.Error = this.structures.BlankError();
					this._writeResult.Success = true;
				}
				catch(Exception exc)
				{
					logger.Error("Error deleting Layer Group " + layerGroupId + " for user " + Convert.ToString(userId),exc);

					this._writeResult.Error = this.structures.UserLayerGroupDeleteError();
					this._writeResult.Success = false;
				}
			}
			else
			{
				this._writeResult.Error = this.structures.SessionKeyError();
			}

			return this._writeResult;
		}

		#endregion

		#region Locations

		public UserManagerStructures.LocationAddResult AddLocation(int clientId, string sessionKey, int userId, int typeId, string geography, string uniqueId)
		{
			if(this.security.ValidSession(clientId,0,sessionKey))
			{
				DataTable	dttResult;

				dttResult		= new DataTable();
				string		sql;
				// The location id is generated here, written with the row, and returned to the
				// caller. It is only meaningful when the write succeeds.
				string		newLocationId	= Guid.NewGuid().ToString();

				try
				{
					sql		= string.Format(this._sAddLocationSQL, userId, typeId, this.ProtectQuotes(geography),newLocationId,this.ProtectQuotes(uniqueId));
					this.dbConn.WriteBack(sql);

					this._locationAddResult.Success			= true;
					this._locationAddResult.LocationId		= newLocationId;
					this._locationAddResult.Error			= this.structures.BlankError();
				}
				catch(Exception exc)
				{
					logger.Error("Error adding location for user id " + userId.ToString(), exc);

					this._locationAddResult.Success		= false;
					this._locationAddResult.Error			= this.structures.UserLocationAddError();
				}
			}
			else
			{
				this._locationAddResult.Error	= this.structures.SessionKeyError();
			}
			return this._locationAddResult;
		}

		public UserManagerStructures.DatabaseWriteResult DeleteLocation(int clientId, string sessionKey, int userId, string locationId)
		{
			if(this.security.ValidSession(clientId,0,sessionKey))
			{
				string sql;

				try
				{
					sql = string.Format(this._sDeleteLocationSQL,userId,this.ProtectQuotes(locationId));
					this.dbConn.WriteBack(sql);

					this._writeResult.Success = true;
					this._writeResult.Error = this.structures.BlankError();
				}
				catch(Exception exc)
				{
					logger.Error("Error deleting user location", exc);

					this._writeResult.Success = false;
					this._writeResult.Error = this.structures.LocationDeleteError();
				}
			}
			else
			{
				this._writeResult.Success	= false;
				this._writeResult.Error		= this.structures.SessionKeyError();
			}
			return this._writeResult;
		}

		public UserManagerStructures.DatabaseWriteResult SetLocationValues(int iClientId, string sSessionKey, int iUserId, string sLocationId, string sLocationName, double dfDistance, int iActive)
		{
			if(this.security.ValidSession(iClientId,0,sSessionKey))
			{
				string sql;

				try
				{
					// Argument order follows the template: name, distance, active flag, then the
					// location id. Distance and active are written unquoted.
					sql	=string.Format(this._sLocationValueSQL, sLocationName.Replace("'","''"), dfDistance, iActive, this.ProtectQuotes(sLocationId));
					this.dbConn.WriteBack(sql);

					this._writeResult.Success	= true;
					this._writeResult.Error		= this.structures.BlankError();
				}
				catch(Exception exc)
				{
					logger.Error("Error setting location values for location '" + sLocationId + "'", exc);
					this._writeResult.Error	= this.structures.UserLocationValueSetError();
					this._writeResult.Success	= false;
				}
			}
			else
			{
				this._writeResult.Error		= this.structures.SessionKeyError();
				this._writeResult.Success	= false;
			}
			return this._writeResult;
		}

		#endregion

		#region User Interval

		public UserManagerStructures.DatabaseWriteResult SetUserInterval(int clientId, string sessionKey, int userId, int interval)
		{
			if(this.security.ValidSession(clientId,0,sessionKey))
			{
				try
				{
					string sql;
					// The interval comes first because at_uc_setuserinterval takes the interval
					// before the user id.
					sql		=	string.Format(this._sSetUserIntervalSQL, interval, userId);

					this.dbConn.WriteBack(sql);

					this._writeResult.Error		= this.structures.BlankError();
					this._writeResult.Success	= true;
				}
				catch(Exception exc)
				{
					logger.Error("Error setting user my alerts interval",exc);

					this._writeResult.Error		= this.structures.UserIntervalSetError();
					this._writeResult.Success = false;
				}
			}
			else
			{
				this._writeResult.Error		= this.structures.SessionKeyError();
			}

			return this._writeResult;
		}

		public UserManagerStructures.UserIntervalResult GetUserInterval(int clientId, string sessionKey, int userId)
		{
			if(this.security.ValidSession(clientId,0,sessionKey))
			{
				DataTable	dttResult				= new DataTable();

				try
				{
					string sql;

					sql								= string.Format(this._sUserIntervalSQL, userId);
					dttResult						= this.dbConn.Retrieve(sql);

					// A missing row, or a blank first cell, is an error here. This differs from
					// GetUserLocations, which treats it as an empty success.
					if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
					{
						this._userIntervalResult.Interval	= Convert.ToInt32(dttResult.Rows[0]["interval"].ToString());
						this._userIntervalResult.Success	= true;
						this._userIntervalResult.LastRun	= Convert.ToDateTime(dttResult.Rows[0]["lastrun"].ToString());
						this._userIntervalResult.Error		= this.structures.BlankError();
					}
					else
					{
						this._userIntervalResult.Error	= this.structures.UserIntervalGetError();
					}
				}
				catch(Exception exc)
				{
					logger.Error("An error occurs when trying to get user interval", exc);

					this._userIntervalResult.Error		= this.structures.UserIntervalGetError();
				}
			}
			else
			{
				this._userIntervalResult.Error			= this.structures.SessionKeyError();
			}

			return this._userIntervalResult;
		}

		#endregion

		#region User Session Key

		public UserManagerStructures.UserLoginResult GetUserSessionKey(int clientId, string sessionKey, int userId)
		{
			// A new result object is made for each call, so this method does not share state with
			// earlier calls.
			UserManagerStructures.UserLoginResult rsResult	= new UserManagerStructures.UserLoginResult();
			DataTable	dttResult		= new DataTable();

			// Validated with the user id rather than 0.
			if(this.security.ValidSession(clientId,userId,sessionKey))
			{
				try
				{
					string sql				= string.Format(this._sUserSessionKeySQL, userId);
					dttResult				= this.dbConn.Retrieve(sql);

					if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
					{
						rsResult.SessionKey		= dttResult.Rows[0][0].ToString();
						rsResult.Error			= this.structures.BlankError();
						rsResult.Success		= true;
					}
					else
					{
						rsResult.SessionKey		= "";
						rsResult.Error			= this.structures.UserSessionKeyError();
					}
				}
				catch(Exception exc)
				{
					logger.Error("Error getting user session key", exc);

					rsResult.Error				= this.structures.UserSessionKeyError();
				}
			}
			else
			{
				rsResult.Error					= this.structures.SessionKeyError();
			}

			return rsResult;
		}

		#endregion

		#region Last Run

		public UserManagerStructures.DatabaseWriteResult SetLastRun(int clientId, string sessionKey, int userId, string workspace)
		{
			string	sql				= String.Empty;
			string	sLastRunSQL		= String.Empty;
			string	sLastRunCreateSQL = String.Empty; 

			// Unlike most methods here, the session is validated together with userId.
			if(this.security.ValidSession(clientId,userId,sessionKey))
			{
				DataTable dttResult			= new DataTable();

				// Default interval used only when the user has no schedule row yet.
				double	  dfInterval		= 1;

				try
				{
					sql			= string.Format(this._sUserScheduleSQL,userId);
					dttResult	= this.dbConn.Retrieve(sql);

					// A schedule row with a non-blank first cell means update its last run.
					// Otherwise a new row is created with the interval and the workspace.
					if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
					{
						dfInterval	= Convert.ToDouble(dttResult.Rows[0]["interval"].ToString());
					}

					DateTime tmNow	= System.DateTime.Now;
					// Month and day are not zero-padded, so the ninth day of the third month ends
					// in "-3-9".
					string sTimeNow	= tmNow.Year.ToString() + "-" + tmNow.Month.ToString() + "-" + tmNow.Day.ToString();

					if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
					{
						sLastRunSQL		= string.Format(this._sLastRunSQL, sTimeNow, userId);
					}
					else
					{
						sLastRunCreateSQL	= string.Format(this._sLastRunCreateSQL, userId, dfInterval, sTimeNow, this.ProtectQuotes(workspace));
					}

					if(dttResult.Rows.Count>0 && dttResult.Rows[0][0].ToString() != "")
					{
						try
						{
							this.dbConn.WriteBack(sLastRunSQL);

							this._writeResult.Success	= true;
							this._writeResult.Error		= this.structures.BlankError();
						}
						catch
						{
							this._writeResult.Success	= false;
							this._writeResult.Error		= this.structures.UserNextRunError();
						}

					}
					else
					{
						try
						{
							this.dbConn.WriteBack(sLastRunCreateSQL);
							this._writeResult.Success	= true;
							this._writeResult.Error		= this.structures.BlankError();
						}
						catch
						{

							this._writeResult.Success	= false;
							this._writeResult.Error		= this.structures.UserNextRunError();
						}
					}
				}
				catch
				{
				}
			}
			else
			{
				this._writeResult.Error	= this.structures.SessionKeyError();
			}

			return this._writeResult;
		}

		#endregion

		#region Update Password

		public UserManagerStructures.DatabaseWriteResult UpdatePassword(int iClientId, string sSessionKey, int iUserId, string sOldPassword, string sNewPassword)
		{
			this._writeResult.Success	= false;
			if(this.security.ValidSession(iClientId, iUserId, sSessionKey))
			{
				DataTable	dttResult				= new DataTable();

				try
				{
					string sql				= string.Format(this._sUpdatePasswordSQL,iUserId,this.ProtectQuotes(sOldPassword),this.ProtectQuotes(sNewPassword));
					dttResult				= this.dbConn.Retrieve(sql);

					// Status codes from at_uc_updatepassword: "0" means changed, "1" means user
					// not found, "2" means the old password did not match. A missing row, several
					// rows or any other value gives UpdatePasswordError.
					if(dttResult.Rows.Count != 1 || dttResult.Rows[0][0] == null)
					{
						this._writeResult.Error	= this.structures.UpdatePasswordError();
					}
					else if(dttResult.Rows[0][0].ToString() == "1")
					{
						this._writeResult.Error = this.structures.UserNotFoundError();
					}
					else if(dttResult.Rows[0][0].ToString() == "2")
					{
						this._writeResult.Error = this.structures.InvalidPasswordForUserError();
					}
					else if(dttResult.Rows[0][0].ToString() == "0")
					{
						this._writeResult.Success	= true;
						this._writeResult.Error		= this.structures.BlankError();
					}
					else
					{
						this._writeResult.Error = this.structures.UpdatePasswordError();
					}
				}
				catch(Exception exc)
				{
					logger.Error("Error updating the password", exc);
					this._writeResult.Error = this.structures.UpdatePasswordError();
				}
			}
			else
			{
				this._writeResult.Error	= this.structures.SessionKeyError();
			}

			return this._writeResult;
		}

		public UserManagerStructures.DatabaseWriteResult ResetPassword(int iClientId, string sSessionKey, string sToken, string sNewPassword)
		{
			this._writeResult.Success	= false;
			if(this.security.ValidSession(iClientId, 0, sSessionKey))
			{
				DataTable dttResult;

				dttResult = new DataTable();

				try
				{
					string sql = string.Format(this._sResetPasswordSQL, this.ProtectQuotes(sToken), this.ProtectQuotes(sNewPassword));
					dttResult = this.dbConn.Retrieve(sql);

					// Status codes from at_uc_resetpassword: "0" means reset, "1" means the token
					// is bad or expired. "2" and anything else give the generic reset error.
					if(dttResult.Rows.Count != 1 || dttResult.Rows[0][0] == null)
					{
						this._writeResult.Error = this.structures.ResetPasswordError();
					}
					else if(dttResult.Rows[0][0].ToString() == "1")
					{
						this._writeResult.Error = this.structures.BadOrExpiredTokenError();
					}
					else if(dttResult.Rows[0][0].ToString() == "2")
					{
						this._writeResult.Error = this.structures.ResetPasswordError();
					}
					else if(dttResult.Rows[0][0].ToString() == "0")
					{
						this._writeResult.Success	= true;
						this._writeResult.Error		= this.structures.BlankError();
					}
					else
					{
						this._writeResult.Error = this.structures.ResetPasswordError();
					}
				}
				catch(Exception exc)
				{
					logger.Error("Error updating the password", exc);
					this._writeResult.Error	= this.structures.ResetPasswordError();
				}
			}
			else
			{
				this._writeResult.Error	= this.structures.SessionKeyError();
			}

			return this._writeResult;
		}

		public UserManagerStructures.DatabaseWriteResult CheckToken(int iClientId, string sSessionKey, string sToken)
		{
			this._writeResult.Success	= false;
			if(this.security.ValidSession(iClientId, 0, sSessionKey))
			{
				DataTable	dttResult = new DataTable();

				// Preset so that every path except a "0" result reports a bad or expired token,
				// including the caught exception.
				this._writeResult.Error = this.structures.BadOrExpiredTokenError();

				try
				{
					string sql	= string.Format(this._sCheckTokenValidSQL, this.ProtectQuotes(sToken));
					dttResult	= this.dbConn.Retrieve(sql);

					// Rows[0] is read without a row count check. An empty result throws, and the
					// catch leaves the BadOrExpiredTokenError set above. A first cell of "0" is
					// the only value treated as a valid token.
					if(dttResult.Rows[0][0] != null && dttResult.Rows[0][0].ToString() == "0")
					{
						this._writeResult.Success	= true;
						this._writeResult.Error		= this.structures.BlankError();
					}
				}
				catch(Exception exc)
				{
					logger.Error("Error checking token", exc);
				}
			}
			else
			{
				this._writeResult.Error	= this.structures.SessionKeyError();
			}

			return this._writeResult;
		}

		#endregion

		#region Get Layergroup Name From ID

		private string getLayergroupNameFromID(string id)
		{
			string layergroupName = "";

			try
			{
				string		sql;
				string		sGetLayergroupName;
				DataTable	dttResult;

				sGetLayergroupName	= this._sGetLayergroupName;
				sql					= string.Format(sGetLayergroupName, this.ProtectQuotes(id));
				dttResult			= this.dbConn.Retrieve(sql);

				if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
				{
					layergroupName	= dttResult.Rows[0]["layergroupname"].ToString(); 
				}
			}
			catch
			{
			}

			return layergroupName;
		}

		#endregion

		#region Get Mapsource Name From ID

		private string getMapsourceNameFromID(string id)
		{
			string mapsourceName	= "";

			try
			{
				string sql;
				string sGetMapSourceName;
				System.Data.DataTable dttResult;

				sGetMapSourceName	= this._sGetMapSourceName;
				sql = string.Format(sGetMapSourceName, this.ProtectQuotes(id));
				dttResult = this.dbConn.Retrieve(sql);

				if(dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() != "")
				{
					mapsourceName	= dttResult.Rows[0]["mapsourcename"].ToString(); 
				}
			}
			catch
			{
			}

			return mapsourceName;
		}

		#endregion

		#region Save Layergroup Names

		public bool SaveLayergroupNames(string layergroupGUID, string layergroupName)
		{

			return false;
		}

		#endregion

		#region Save Mapsource Names

		public bool SaveMapsourceNames(string mapsourceGUID, string mapsourceName)
		{
	
			return false;
		}

		#endregion

		#region User Default Location

		/// <summary>
		/// Gets the user's default location.
		/// </summary>
		public UserManagerStructures.LocationAddResult GetUsersDefaultLocation(int iClientId, string sSessionKey, int iUserId)
		{
			if(this.security.ValidSession(iClientId,iUserId,sSessionKey))
			{
				DataTable	dttResult		= new DataTable();

				string		sql				= "";

				try
				{
					sql				= string.Format(this._sGetUserDefaultLocationSQL, iUserId);
					dttResult		= this.dbConn.Retrieve(sql);

					// No row is still a success, with LocationId set to empty text.
					if(dttResult != null && dttResult.Rows.Count > 0)
					{
						this._locationAddResult.LocationId = dttResult.Rows[0][0].ToString();
					}
					else
					{
						this._locationAddResult.LocationId = "";
					}

					this._locationAddResult.Success	= true;
					this._locationAddResult.Error	= this.structures.BlankError();
				}
				catch(Exception exc)
				{
					logger.Error("Error getting the user's default location",exc);
					this._locationAddResult.Error = this.structures.GetUsersDefaultLocation();
				}
			}
			else
			{
				this._locationAddResult.Error = this.structures.SessionKeyError();
			}
			return this._locationAddResult;
		}

		public UserManagerStructures.DatabaseWriteResult SetUsersDefaultLocation(int iClientId, string sSessionKey, int iUserId, string sLocationId)
		{
			this._writeResult.Success	= false;
			if(this.security.ValidSession(iClientId,iUserId,sSessionKey))
			{
				DataTable	dttResult		= new DataTable();

				string		sql				= "";

				try
				{
					sql				= string.Format(this._sSetUserDefaultLocationSQL, iUserId, this.ProtectQuotes(sLocationId));
					dttResult		= this.dbConn.Retrieve(sql);

					// Only a first cell of "0" counts as success.
					if(dttResult != null && dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() == "0")
					{
						this._writeResult.Success = true;
						this._writeResult.Error	= this.structures.BlankError();
					}
					else
					{
						this._writeResult.Error = this.structures.SetUsersDefaultLocation();
					}
				}
				catch(Exception exc)
				{
					logger.Error("Error setting the user's default location",exc);
					this._writeResult.Error = this.structures.SetUsersDefaultLocation();
				}
			}
			else
			{
				this._writeResult.Error = this.structures.SessionKeyError();
			}
			return this._writeResult;
		}

		#endregion

		#region User Panels

		public UserManagerStructures.PanelsResult GetUsersPanels(int iClientId, string sSessionKey, int iUserId)
		{
			if(this.security.ValidSession(iClientId,iUserId,sSessionKey))
			{
				DataTable	dttResult		= new DataTable();

				string		sql				= "";

				try
				{
					sql				= string.Format(this._sGetUserPanelsSQL, iUserId);
					dttResult		= this.dbConn.Retrieve(sql);

					// With no row, Panels is not assigned and keeps whatever an earlier call left
					// in it, yet the call still reports success.
					if(dttResult != null && dttResult.Rows.Count > 0)
					{
						this._panelsResult.Panels = dttResult.Rows[0][0].ToString();
					}

					this._panelsResult.Success	= true;
					this._panelsResult.Error	= this.structures.BlankError();
				}
				catch(Exception exc)
				{
					logger.Error("Error getting the user's panels",exc);
					this._panelsResult.Error = this.structures.GetUsersPanels();
				}
			}
			else
			{
				this._panelsResult.Error = this.structures.SessionKeyError();
			}
			return this._panelsResult;
		}

		public UserManagerStructures.DatabaseWriteResult SetUsersPanels(int iClientId, string sSessionKey, int iUserId, string sPanels)
		{
			this._writeResult.Success	= false;
			if(this.security.ValidSession(iClientId,iUserId,sSessionKey))
			{
				DataTable	dttResult		= new DataTable();

				string		sql				= "";

				try
				{
					sql				= string.Format(this._sSetUserPanelsSQL, iUserId, this.ProtectQuotes(sPanels));
					dttResult		= this.dbConn.Retrieve(sql);

					// Success only when the first cell is "0".
					if(dttResult != null && dttResult.Rows.Count > 0 && dttResult.Rows[0][0].ToString() == "0")
					{
						this._writeResult.Success = true;
						this._writeResult.Error	= this.structures.BlankError();
					}
					else
					{
						this._writeResult.Error = this.structures.SetUsersPanels();
					}
				}
				catch(Exception exc)
				{
					logger.Error("Error setting the user's panels",exc);
					this._writeResult.Error = this.structures.SetUsersPanels();
				}
			}
			else
			{
				this._writeResult.Error = this.structures.SessionKeyError();
			}
			return this._writeResult;
		}

		#endregion

		#region Transmissions

		public UserManagerStructures.DatabaseWriteResult	AddTrnasmissionEntry(int iClientId,string sSessionKey, int iUserId, string sToAddress, string sFromAddress, string sSMTP, string sSubject, string sEmailBody)
		{
			this._writeResult.Success	= false;
			if(this.security.ValidSession(iClientId,0,sSessionKey))
			{
				try
				{		
					string		sql				= "";

					Guid		newId			= Guid.NewGuid();
					bool		bResult			= true;

					sToAddress					= this.ProtectQuotes(sToAddress);
					sFromAddress				= this.ProtectQuotes(sFromAddress);
					sSMTP						= this.ProtectQuotes(sSMTP);
					sSubject					= this.ProtectQuotes(sSubject);
					sEmailBody					= this.ProtectQuotes(sEmailBody);

					// Argument order must match the template: user id, to, from, SMTP, subject,
					// body, then the new GUID as the last parameter.
					sql							= string.Format(this._sAddTransmissionEntry,iUserId,sToAddress,sFromAddress,sSMTP,sSubject,sEmailBody,newId.ToString());

					DataTable	dttResult		= this.dbConn.Retrieve(sql);
					
					// Success requires exactly one row whose first cell is "1". A null table, no
					// rows or several rows all count as failure.
					if(dttResult == null || dttResult.Rows == null ||dttResult.Rows.Count != 1)
					{
						bResult		= false;
					}
					else
					{
						if(dttResult.Rows[0][0].ToString() != "1")
						{
							bResult = false;
						}
					}

					if(bResult)
					{
						this._writeResult.Success	= true;
						this._writeResult.Error		= this.structures.BlankError();
					}
					else
					{
						this._writeResult.Error		= this.structures.TransmissionLogAddition();
					}
				}
				catch(Exception exc)
				{
					logger.Error("Error adding to the transmission log",exc);
					this._writeResult.Error = this.structures.TransmissionLogAddition();
				}
			}
			else
			{
				this._writeResult.Error = this.structures.SessionKeyError();
			}

			return this._writeResult;
		}

		/// <summary>
		/// Doubles every single quote so a value stays inside its '...' literal in the SQL
		/// templates, e.g. it's becomes it''s. Null comes back as null, and string.Format writes a
		/// null argument as empty text, so a null value reaches the database as ''.
		/// </summary>
		private string	ProtectQuotes(string sRaw)
		{
			if(sRaw == null)
			{
				return null;
			}

			return sRaw.Replace("'", "''");
		}

		#endregion

		#region Administrators

		public UserManagerStructures.DatabaseWriteResult SetAdministrator(int clientId, string sessionKey, bool admin, int userId)
		{
			this._writeResult.Success	= false;
			// Validated with the target user id.
			if(this.security.ValidSession(clientId, userId, sessionKey))
			{
				DataTable	dttResult	= null;

				// The flag is written as the SQL literals true or false.
				string		sql			= String.Format(this._sSetAdministratorSQL, admin ? "true" : "false" , userId);

				try
				{
					dttResult				= this.dbConn.Retrieve(sql);

					// Success here requires exactly one row whose first cell is "1". This differs
					// from the other writers in this class, which treat "0" as success.
					if(dttResult == null || dttResult.Rows.Count != 1 || dttResult.Rows[0][0].ToString() != "1")
					{
						this._writeResult.Error = this.structures.SetAdministrator();
					}
					else
					{
						this._writeResult.Success	= true;
						this._writeResult.Error		= this.structures.BlankError();
					}
				}
				catch(Exception exc)
				{
					logger.Error("Error attempting to set administrator for user: " + userId.ToString(), exc);
					this._writeResult.Error = this.structures.SetAdministrator();
				}
				finally
				{
					if(dttResult != null)
					{
						dttResult.Dispose();
					}
				}
			}
			else
			{
				this._writeResult.Error = this.structures.SessionKeyError();
			}

			return this._writeResult;
		}

		#endregion

		#region Logger

		/// <summary>
		/// This field is static, so every instance shares one logger named "UserConfiguration".
		/// </summary>
		private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("UserConfiguration");

		#endregion
	}
}
