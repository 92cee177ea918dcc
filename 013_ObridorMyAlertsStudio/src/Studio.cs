using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

using Obridor.Shared.Core;
using Obridor.Shared.Config;

using Obridor.iShareData.Lib;

namespace Obridor.MyAlerts.Studio
{
    /// <summary>
    /// Loads the MyAlerts settings and saves users and locations through the user manager.
    /// </summary>
    public class Studio
    {
		#region private definitions

		private string _sModuleName = String.Empty;

		// from the config file
		private string _sMAUsername = String.Empty;
		private string _sMAPassword = String.Empty;
		private string _sMAKey = String.Empty;
		private string _sMyAlertsDbConnection = String.Empty;
		private string _sMyAlertsSessionKey = String.Empty;

		// fields to export records from this date
		private string _sFirstEmailDate = String.Empty;

		private bool _bLoaded = false;

		private System.Windows.Forms.Control _myparent;
		private bool _bLoadErrors = false;
		private bool _bMyAlertsInstalled = false;
		private int _iMyAlertsClientId = 0;

		private UserCollection _ucUsers = null;
		private LocationCollection _lcLocs = null;

		private DataShare _datashare = null;		
		private bool _bDSLoaded = false;

		private bool _bTransmissionDetails = false;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor for the studio object.
		/// </summary>
		/// <param name="parent"></param>
		public Studio(System.Windows.Forms.Control parent)
		{
			_myparent = parent;

			_lcLocs = new LocationCollection();

			// A load failure does not throw. Callers check LoadErrors after construction.
			if (LoadSettingsAndData(true) == false)
			{
				_bLoadErrors = true;

				AutoMessageBox.Show(_myparent, "Errors orccured loading the Settings and Data", 
					Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		#region Class Properties 
		/// <summary>
		/// Returns the LoadError property.
		/// </summary>
		public bool LoadErrors
		{
			get { return _bLoadErrors; }
		}

		/// <summary>
		/// Returns the MyAlertsInstalled property.
		/// </summary>
		public bool MyAlertsInstalled
		{
			get { return _bMyAlertsInstalled; }
		}

		/// <summary>
		/// Returns the ModuleName property.
		/// </summary>
		public string ModuleName
		{
			get { return _sModuleName; }
		}

		/// <summary>
		/// Returns the MyAlertsUsername property.
		/// </summary>
		public string MyAlertsUsername
		{
			get { return _sMAUsername; }
		}

		/// <summary>
		/// Returns the MyAlertsPassword property.
		/// </summary>
		public string MyAlertsPassword
		{
			get { return _sMAPassword; }
		}

		/// <summary>
		/// Returns the MyAlertsKey property.
		/// </summary>
		public string MyAlertsKey
		{
			get { return _sMAKey; }
		}

		/// <summary>
		/// Returns the MyAlertsDbConnection property.
		/// </summary>
		public string MyAlertsDbConnection
		{
			get { return _sMyAlertsDbConnection; }
		}

		/// <summary>
		/// Gets and sets the MyAlertsClientId property.
		/// </summary>
		public int MyAlertsClientId
		{
			get { return _iMyAlertsClientId; }
			set { _iMyAlertsClientId = value; }
		}

		/// <summary>
		/// Gets and sets the MyAlertsSessionKey property.
		/// </summary>
		public string MyAlertsSessionKey
		{
			get { return _sMyAlertsSessionKey; }
			set { _sMyAlertsSessionKey = value; }
		}

		/// <summary>
		/// Gets and sets the FirstEmailDate property.
		/// </summary>
		public string FirstTransmissionDate
		{
			get { return _sFirstEmailDate; }
			set { _sFirstEmailDate = value; }
		}

		/// <summary>
		/// Gets and sets the Users collection.
		/// </summary>
		public UserCollection Users
		{
			get { return _ucUsers; }
			set { _ucUsers = value; }
		}

		/// <summary>
		/// Returns the Locations collection.
		/// </summary>
		public LocationCollection Locations
		{
			get { return _lcLocs; }
		}

		/// <summary>
		/// Returns the DataShare Object.
		/// </summary>
		public DataShare DataShareObj
		{
			get { return _datashare; }
		}

		/// <summary>
		/// Returns the DataShareLoaded property.
		/// </summary>
		public bool DataShareLoaded
		{
			get { return _bDSLoaded; }
		}

		/// <summary>
		/// Gets and sets the TransmissionDetails property.
		/// </summary>
		public bool TransmissionDetails
		{
			get { return _bTransmissionDetails; }
			set { _bTransmissionDetails = value; }
		}

		#endregion
		#endregion

		#region Data Loader Methods
		/// <summary>
		/// Public method that loads the data from the database and config files.
		/// </summary>
		/// <param name="bReload"></param>
		/// <returns></returns>
		public bool LoadSettingsAndData(bool bReload)
		{
			// With bReload false, settings are read only on the first call. Once loaded, later
			// calls return true without reading again.
			bool bReturn = true;

			if (!_bLoaded || bReload)
			{
				// When the module is disabled, the credentials, connection and DataShare keep
				// their previous values and MyAlertsInstalled is not reset.
				if (App.Config.MyAlerts.enabled)
				{
					_bMyAlertsInstalled = true;

					_sMAUsername = App.Config.MyAlertsService.Account.Username;
					_sMAPassword = App.Config.MyAlertsService.Account.Password;
					_sMAKey = App.Config.MyAlertsService.Account.Key;

					_sMyAlertsDbConnection = App.Config.MyAlertsService.DSN;

					_datashare = new DataShare(App.Config.GetDataShareRootPath());

					// DataShareLoaded is set only when at least one config was found. It is never
					// cleared on reload, so a later empty result leaves it true.
					if (_datashare != null &&
						_datashare.iShareDataConfigs != null &&
						_datashare.iShareDataConfigs.Length > 0)
					{
						_bDSLoaded = true;
					}
				}
				

				// if the above section does not produce errors it's all ok.
				bReturn = LoadData();

				_bLoaded = true;
			}

			return bReturn;
		}

		/// <summary>
		/// Public method to save the data to the database.
		/// </summary>
		/// <returns></returns>
		public bool Save()
		{
			bool bRet = true;

			// One user-configuration instance is shared across all users. The first user that
			// fails stops the loop, so users after it are not saved, yet the configuration is
			// still written below.
			UserManager.UserConfiguration userConfig = new UserManager.UserConfiguration();

			// save all the users
			if (this.Users != null)
			{
				foreach (UserDefinition ud in this.Users)
				{
					bRet = SaveUser(ud, userConfig);

					foreach (LocationDefinition ld in this.Locations)
					{
						if (bRet == false)
						{
							break;
						}

						if (ld.UserId == ud.UserId)
						{
							bRet = SaveLocation(ld, userConfig);
						}
					}

					if (bRet == false)
					{
						break;
					}
				}
			}

			// This runs even when a user save failed or Users is null.
			App.SaveConfiguration();

			return bRet;
		}

		/// <summary>
		/// Public method to save a particular user.
		/// </summary>
		/// <param name="userDef"></param>
		/// <returns></returns>
		public bool SaveUser(UserDefinition userDef)
		{
			bool bRet = true;

			UserManager.UserConfiguration userConfig = new UserManager.UserConfiguration();

			bRet = SaveUser(userDef, userConfig);

			// save all the locations
			if (bRet)
			{
				if (bRet)
				{
					foreach (LocationDefinition ld in this.Locations)
					{
						if (ld.UserId == userDef.UserId)
						{
							bRet = SaveLocation(ld, userConfig);
						}

						if (bRet == false)
						{
							break;
						}
					}
				}
			}

			return bRet;
		}

		/// <summary>
		/// Public method to save a particular location.
		/// </summary>
		/// <param name="locDef"></param>
		/// <returns></returns>
		public bool SaveLocation(LocationDefinition locDef)
		{
			UserManager.UserConfiguration userConfig = new UserManager.UserConfiguration();

			return SaveLocation(locDef, userConfig);
		}

		/// <summary>
		/// Public method to show a trace log.
		/// </summary>
		/// <param name="sLog"></param>
		public void ViewLog(string sLog)
		{
			// Only a path that exists is opened, in Notepad. Any other path only shows an
			// information box.
			if (File.Exists(sLog))
			{
				DoShellExecute("View Log",
					"NOTEPAD.EXE", sLog, false);
			}
			else
			{
				AutoMessageBox.Show(_myparent, "Log file '" + sLog + "' does not exist.", 
					Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Loads the Users and Locations information
		/// </summary>
		/// <returns></returns>
		private bool LoadData()
		{
			bool bReturn = true;

			return bReturn;
		}

		/// <summary>
		/// Executes a command on the shell.
		/// </summary>
		/// <param name="sFilename"></param>
		/// <param name="sArgument"></param>
		/// <param name="bDoCheck"></param>
		/// <returns></returns>
		private bool DoShellExecute(string sTaskName, string sFilename, string sArgument, bool bDoCheck)
		{
			bool bReturn = true;
			bool bOutputError = false;

			string sOutput = String.Empty;
			string sError = String.Empty;
			string sDebugErrorReport = String.Empty;

			Process myProcess = null;
			char[] cSpaceChar = " ".ToCharArray();

			try
			{
				myProcess = new Process();

				if (sArgument.IndexOfAny(cSpaceChar) > -1)
				{
					sArgument = "\"" + sArgument + "\"";
				}

				myProcess.StartInfo.FileName = sFilename;
				myProcess.StartInfo.Arguments = sArgument;
				myProcess.StartInfo.UseShellExecute = false;
				myProcess.StartInfo.RedirectStandardInput = true;
				myProcess.StartInfo.RedirectStandardOutput = true;
				myProcess.StartInfo.RedirectStandardError = true;
				myProcess.StartInfo.CreateNoWindow = true;
				myProcess.Start();

				// Output is read only when bDoCheck is set; otherwise sOutput and sError stay
				// empty and the result reflects only whether the process could be started. ViewLog
				// passes false, so it does not wait for the editor to close.
				if (bDoCheck)
				{
					// pick up the output - shows any errors from the command.
					sOutput = myProcess.StandardOutput.ReadToEnd();
					sError = myProcess.StandardError.ReadToEnd();
				}

				//File names may include the word "error", so only search for this string in the error output rather than the complete combined output
				if (sError.Length > 0)
				{
					bOutputError = true;
				}
				else if (sOutput.ToLower().IndexOf("error") != -1 || sOutput.ToLower().IndexOf("failed")!=-1)
				{
                    bOutputError = true;
				}
			}
			catch (Exception exc)
			{
				bOutputError = true;
				// suppress error.
				exc.ToString();
			}
			finally
			{
				if (bOutputError)
				{
					bReturn = false;
				}
			}

			return bReturn;
		}

		/// <summary>
		/// Save a user on a kind of pseudo-transactional basis.
		/// </summary>
		/// <param name="userDef"></param>
		/// <param name="userConfig"></param>
		/// <returns></returns>
		private bool SaveUser(UserDefinition userDef, UserManager.UserConfiguration userConfig)
		{
			bool bReturn = true;

			if (userDef.UserDetailChanged)
			{
				UserManager.UserManagerStructures.User cUser = new UserManager.UserManagerStructures.User();
				cUser.Firstname = userDef.FirstName;
				cUser.Lastname = userDef.LastName;
				cUser.Nickname = userDef.NickName;
				cUser.Email = userDef.Email;
				cUser.Tel = userDef.Telephone;
				cUser.Username = userDef.UserName;
				cUser.Password = userDef.Password;

				UserManager.UserManagerStructures.DatabaseWriteResult rsUserDetail = userConfig.SetUserDetailsAdmin(MyAlertsClientId,MyAlertsSessionKey, userDef.UserId, cUser);

				if (!rsUserDetail.Success)
				{
                    logger.Error("Error saving user details: " + rsUserDetail.Error.Code + ", " + rsUserDetail.Error.Description);

					AutoMessageBox.Show("Error saving '" + userDef.UserName + "' details: " + rsUserDetail.Error.Code + "\n\n" + rsUserDetail.Error.Description, "MyAlerts User Save",MessageBoxButtons.OK,MessageBoxIcon.Stop);

					bReturn = false;
				}
			}

			// schedule is saved ok
			if (bReturn && userDef.ScheduleChanged)
			{
				int intInterval = 0;

				// Only these two exact strings map to a day count: "1 Day" gives 1 and "1 Week"
				// gives 7. Any other value, including a different case, leaves 0, and the schedule
				// change is skipped without any error.
				if (userDef.Interval == "1 Day")
				{
					intInterval = 1;
				}
				else if (userDef.Interval == "1 Week")
				{
					intInterval = 7;
				}
				
				if (intInterval > 0)
				{
					UserManager.UserManagerStructures.DatabaseWriteResult rsSchedule = userConfig.SetUserInterval(MyAlertsClientId, MyAlertsSessionKey, userDef.UserId, intInterval);

					if (!rsSchedule.Success)
					{
                        logger.Error("Error saving user schedule: " + rsSchedule.Error.Code + ", " + rsSchedule.Error.Description);
						AutoMessageBox.Show("Error saving schedule for '" + userDef.UserName + "' details: " + rsSchedule.Error.Code + "\n\n" + rsSchedule.Error.Description, "MyAlerts User Save",MessageBoxButtons.OK, MessageBoxIcon.Stop);

						bReturn = false;
					}
				}
			}

			// administrator role includes all
			if (bReturn && userDef.AdminChanged)
			{
				UserManager.UserManagerStructures.DatabaseWriteResult cAdmin = userConfig.SetAdministrator(MyAlertsClientId, MyAlertsSessionKey,userDef.Administrator, userDef.UserId);

				if (!cAdmin.Success)
				{
                    logger.Error("Error updating administrator setting: " + cAdmin.Error.Code + ", " + cAdmin.Error.Description);

					AutoMessageBox.Show("Error updating administrator for '" + userDef.UserName + "'details: " + cAdmin.Error.Code + "\n\n" + cAdmin.Error.Description, "MyAlerts Administrator Settings",MessageBoxButtons.OK,MessageBoxIcon.Stop);

					bReturn = false;
				}
			}

			return bReturn;
		}

		/// <summary>
		/// Saves a location on a kind of pseudo-transactional basis.
		/// </summary>
		/// <param name="locDef"></param>
		/// <param name="userConfig"></param>
		/// <returns></returns>
		private bool SaveLocation(LocationDefinition locDef, UserManager.UserConfiguration userConfig)
		{
			bool bReturn = true;
            // Nothing is sent unless the location is flagged as changed. The active flag goes out
            // as 1 or 0.
            if (locDef.Changes)
            {
                int active = locDef.uld.Active ? 1 : 0;

                UserManager.UserManagerStructures.DatabaseWriteResult cLoc = userConfig.SetLocationValues(MyAlertsClientId, MyAlertsSessionKey, locDef.UserId, locDef.uld.LocationId, locDef.uld.LocationName, locDef.uld.Distance, active);

                if (!cLoc.Success)
                {
                    logger.Error("Updating user location" + locDef.uld.LocationId + ": " + cLoc.Error.Code + ", " + cLoc.Error.Description);

                    // The dialog is titled "Deleting User" although this path updates a location.
                    AutoMessageBox.Show("Error whilst updating user location '" + locDef.uld.LocationId + "': " + cLoc.Error.Code + "\n\n" + cLoc.Error.Description, "Deleting User", MessageBoxButtons.OK, MessageBoxIcon.Stop);

                    bReturn = false;
                }
			}
			return bReturn;
		}

		#endregion

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.MyAlerts.Studio");
    }
}
