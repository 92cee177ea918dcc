using System;
using System.Collections;
using System.Data;

namespace Obridor.MyAlerts.UserManager
{
	#region UserManagerStructures
	public class UserManagerStructures
	{
		#region Result Envelopes
		/// <summary>
		/// Every result envelope pairs Success with an Error. Error stays null until the producer
		/// assigns one, such as BlankError on success.
		/// </summary>
		public class DatabaseWriteResult
		{
			public ErrorCode Error;
			public bool Success;
		} 

		public class LocationExistResult
		{
			public ErrorCode Error;
			public bool Success;
			public bool LocationExist;
			/// <summary>
			/// Filled with the matching location when LocationExist is true.
			/// </summary>
			public UserLocationDefinition  UserLocation;
		} 

		public class LocationAddResult
		{
			public ErrorCode Error;
			public bool Success;
			public string LocationId; 
		} 

		public class PanelsResult
		{
			public ErrorCode Error;
			public bool Success;
			/// <summary>
			/// The panel set is carried as a single string.
			/// </summary>
			public string Panels;
		} 

		public class UserIntervalResult
		{
			public ErrorCode Error;
			public bool Success;
			public int Interval;
			/// <summary>
			/// Defaults to DateTime.MinValue when the producer leaves it unset.
			/// </summary>
			public DateTime LastRun;
		} 

		public class SessionKeyResult
		{
			public ErrorCode Error;
			public bool Success;
			/// <summary>
			/// Starts empty rather than null, so a caller that reads the key after a failure gets
			/// "".
			/// </summary>
			public string SessionKey = "";
			public int ClientId;
		}

		public class UserAuthenticationResult
		{
			public ErrorCode Error;
			public bool Success;
			/// <summary>
			/// Starts empty rather than null, like the other key fields.
			/// </summary>
			public string AuthenticationKey = "";
			public int UserId;
		}

		public class UserLoginResult
		{
			public ErrorCode Error;
			public bool Success;
			/// <summary>
			/// Starts empty rather than null, so a failed login still yields a non-null key.
			/// </summary>
			public string SessionKey = "";
			public int UserId;
		}

		public class SessionLoginResult
		{
			public ErrorCode Error;
			public bool Success;
			public string Cookie;
			/// <summary>
			/// Returns a new ErrorCode with the same Code and Description, so later edits to either
			/// object do not affect the other. It does not assign the copy to Error. A null
			/// argument throws NullReferenceException.
			/// </summary>
			public ErrorCode CopyError(ErrorCode ErrorFrom)
			{
				 
				ErrorCode errorto = new ErrorCode ();
				errorto.Code = ErrorFrom.Code ;
				errorto.Description = ErrorFrom.Description;
				return errorto;
			}
		}

		/// <summary>
		/// Every field is text, with numeric ids and flags included, and each starts as an empty
		/// string rather than null, so unset values read as "".
		/// </summary>
		public class SessionDecryptUserResult
		{
			public ErrorCode Error;
			public bool Success;
			public string ClientId = string.Empty;
			public string ClientSessionKey = string.Empty;
			public string UserId = string.Empty;
			public string UserSessionKey = string.Empty;
			public string Username = string.Empty;
			public string Firstname = string.Empty;
			public string Nickname = string.Empty;
			public string RememberMe = string.Empty;
			public string UserLoggedIn = string.Empty;
		}

		/// <summary>
		/// This envelope has no Success flag; callers must judge the outcome from Error and from
		/// whether configuration is set.
		/// </summary>
		public class ConfigurationResult
		{
			public ErrorCode Error;
			public DataSet configuration ;
		}

		public class UserDetailsResult
		{
			public ErrorCode Error;
			public bool Success;
			/// <summary>
			/// Carries the User record, including its Password field, so this envelope holds
			/// whatever password value the producer puts in it.
			/// </summary>
			public User   UserDetails;
		}

		public class UserAdministratorResult
		{
			public ErrorCode Error;
			public bool Success;
			public bool Administrator;
		}


		/// <summary>
		/// Plain record of one saved location. Strings default to null, numbers to 0, and Active to
		/// false.
		/// </summary>
		public class UserLocationDefinition
		{
			public string LocationId;
			public string LocationName;
			public int TypeId;
			public string Geography;
			public string UniqueId;
			public double Distance;
			public bool Active;
		} 
		/// <summary>
		/// Holds UserLocationDefinition entries in insertion order, reachable by position or by
		/// LocationId.
		/// </summary>
		public class UserLocationCollection:System.Collections.CollectionBase
		{

			public void Add (UserLocationDefinition ul)
			{
				this.InnerList.Add(ul);
			}
			/// <summary>
			/// Positional access goes straight to the inner ArrayList, so an index outside
			/// 0..Count-1 throws ArgumentOutOfRangeException.
			/// </summary>
			public UserLocationDefinition this[int index]
			{
				get 
				{
					 
					return ((UserLocationDefinition)InnerList[index]);
				}
				set
				{
					InnerList[index]= value;
				}
			}
			/// <summary>
			/// Lookup by LocationId. The getter never returns null: if no entry matches, it returns
			/// a new, empty definition, so test LocationId rather than null to detect a miss. With
			/// duplicate ids, the first match in list order wins.
			/// </summary>
			public UserLocationDefinition this[string l]
			{
				get 
				{
					UserLocationDefinition ul=new UserLocationDefinition();
					foreach (UserLocationDefinition o in this.InnerList)
					{
						if (Obridor.Shared.Core.StringUtils.IsEqual(o.LocationId,l))
						{
							ul=o;
							break;
						}
					}
					return ul;
				}
				// The setter replaces only the first entry whose LocationId matches. If none
				// matches it does nothing, so it never adds an entry; use Add for new locations.
				set
				{
					int ii=0;
					foreach (object o in this.InnerList)
					{
						// Every stored item is cast here. An entry of another type added through
						// the IList interface of CollectionBase throws InvalidCastException, and a
						// null entry throws on the LocationId read.
						if (Obridor.Shared.Core.StringUtils.IsEqual(((UserLocationDefinition)o).LocationId,l))
						{
							this.InnerList[ii]=value;
							break;
						}	
						ii++;
					}
				}
			}
		}

		public class UserLocationResult
		{
			public ErrorCode Error;
			public bool Success;
			public UserLocationCollection Locations;
		}

		/// <summary>
		/// Plain record of one layer group, tied to a location through LocationId.
		/// </summary>
		public class UserLayerGroupDefinition
		{
			public string LayerGroupId;
			public string LayerGroupName;
			public string MapSourceId;
			public string MapSourceName;
			public string LocationId;
		} 
		/// <summary>
		/// Holds UserLayerGroupDefinition entries in insertion order, reachable by position or by
		/// LayerGroupId.
		/// </summary>
		public class UserLayerGroupCollection:System.Collections.CollectionBase
		{

			public void Add (UserLayerGroupDefinition lg)
			{
				this.InnerList.Add(lg);
			}
			public UserLayerGroupDefinition this[int index]
			{
				get 
				{
					 
					return ((UserLayerGroupDefinition)InnerList[index]);
				}
				set
				{
					InnerList[index]= value;
				}
			}
			/// <summary>
			/// Lookup by LayerGroupId. A miss returns a new, empty definition, never null. With
			/// duplicate ids, the first match in list order wins.
			/// </summary>
			public UserLayerGroupDefinition this[string l]
			{
				get 
				{
					UserLayerGroupDefinition lg=new  UserLayerGroupDefinition();
					foreach (UserLayerGroupDefinition o in this.InnerList)
					{
						if (Obridor.Shared.Core.StringUtils.IsEqual(o.LayerGroupId,l))
						{
							lg=o;
							break;
						}
					}
					return lg;
				}
				// The setter replaces only the first matching entry and silently does nothing when
				// no id matches; it never appends.
				set
				{
					int ii=0;
					foreach (object o in this.InnerList)
					{
						if (Obridor.Shared.Core.StringUtils.IsEqual(((UserLayerGroupDefinition)o).LayerGroupId,l))
						{
							this.InnerList[ii]=value;
							break;
						}
						ii++;
					}
				}
			}
		}

		public class LayerGroupResult
		{
			public ErrorCode Error;
			public bool Success;
			public int UserId;
			public UserLayerGroupCollection LayerGroups;
		}
  
		/// <summary>
		/// Plain record of one user schedule. LastRun defaults to DateTime.MinValue until set.
		/// </summary>
		public class UserScheduleDefinition
		{
			public int UserId;
 			public int Interval;
 			public DateTime LastRun;
			public string Workspace;
  
		} 
		/// <summary>
		/// Holds UserScheduleDefinition entries in insertion order, reachable by position or by
		/// user id.
		/// </summary>
		public class UserScheduleCollection:System.Collections.CollectionBase
		{

			public void Add(UserScheduleDefinition us)
			{
				this.InnerList.Add(us);
			}
			public UserScheduleDefinition this[int index]
			{
				get 
				{
					 
					return ((UserScheduleDefinition)InnerList[index]);
				}
				set
				{
					InnerList[index]= value;
				}
			}
			/// <summary>
			/// The key is compared with the UserId converted to text by Convert.ToString, so pass
			/// the id in that form; for UserId 42 the key is "42". A miss returns a new definition
			/// with UserId 0, never null.
			/// </summary>
			public UserScheduleDefinition this[string l]
			{
				get 
				{
					UserScheduleDefinition us=new UserScheduleDefinition();
					foreach (UserScheduleDefinition o in this.InnerList)
					{
						if (Obridor.Shared.Core.StringUtils.IsEqual(Convert.ToString(o.UserId),l))
						{
							us=o;
							break;
						}
					}
					return us;
				}
				// The setter replaces only the first entry whose UserId text matches and does
				// nothing on a miss; it never appends.
				set
				{
					int ii=0;
					foreach (object o in this.InnerList)
					{
						if (Obridor.Shared.Core.StringUtils.IsEqual(Convert.ToString(((UserScheduleDefinition)o).UserId),l))
						{
							this.InnerList[ii]=value;
							break;
						}
						ii++;
					}
				}
			}
		}

		public class UserScheduleResult
		{
			public ErrorCode Error;
			public bool Success;
			public UserScheduleCollection UserSchedule;
		}

		/// <summary>
		/// Plain record of user details. Every field is null until assigned.
		/// </summary>
		public class User
		{
			public string Firstname;
			public string Lastname;
			public string Nickname;
			public string Email;
			public string Tel;
			public string Username;
			public string Password;
		}

		public class UserCreateResult
		{
			public ErrorCode Error;
			public bool Success;
			public int UserId;
		}

		public class DeleteUserResult
		{
			public ErrorCode Error;
			public bool Success;
			public int UserId;
		}





		#endregion
		
		#region ErrorCodes
		//=================================================================================================
		// Provides: Standard error codes for the whole system. These will be used in the result set to tell interfaces what the problem is
		//=================================================================================================
		public class ErrorCode
		{
			/// <summary>
			/// A code from the numbered series below. An empty Code together with an empty
			/// Description, as produced by BlankError, means no error.
			/// </summary>
			public string Code;
			public string Description;
		}
		//-------------------------------------------------------------------------------------------------

		//=================================================================================================
		// BlankError
		// Provides:
		//	A blank error code sent back when there is no problem!
		//-------------------------------------------------------------------------------------------------
		public ErrorCode BlankError()
		{
			// A new instance on every call, so a caller may change the fields it gets back without
			// affecting other results.
			ErrorCode error = new ErrorCode();
			error.Code = "";
			error.Description = "";
			return error;
		}

		//=================================================================================================
		// SessionKeyError
		// Provides:
		//	An error code returned when an invalid session key is passed to the function.
		// Remarks:
		//	This will be the common error returned in cases where the session key is required.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode SessionKeyError()
		{
			ErrorCode error = new ErrorCode();
			// Codes run in order from 1001 to 1055, one per factory method and none repeated. Give
			// a new error the next unused number so that codes stay unique.
			error.Code = "1001";
			error.Description = "Invalid Session Key Provided";
			return error;
		}

		//=================================================================================================
		// UserDetailsError
		// Provides:
		//	An error code returned when an error occurs gettring user details information.
		// Remarks:
		//	This will be the common error returned in cases where user details are requested.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserDetailsError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1002";
			error.Description = "Error Retrieving User Details";
			return error;
		}

		//=================================================================================================
		// NoDetailsError
		// Provides:
		//	An error code returned when user detail information is not found.
		// Remarks:
		//	This will be the common error returned in cases where user details are requested.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode NoDetailsError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1003";
			error.Description = "No User Details Found";
			return error;
		}

		//=================================================================================================
		// SetScheduleError
		// Provides:
		//	An error code returned when error occurs trying to set the schedule.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode SetScheduleError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1004";
			error.Description = "Error Setting Schedule for the User";
			return error;
		}

		//=================================================================================================
		// EmailExistError
		// Provides:
		//	An error code returned when email address already exist in the database
		//-------------------------------------------------------------------------------------------------
		public ErrorCode EmailExistError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1005";
			error.Description = "This E-mail address already exists";
			return error;
		}

		//=================================================================================================
		// UsernameExistError
		// Provides:
		//	An error code returned when username name already exist in the database
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UsernameExistError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1006";
			error.Description = "This username already exists";
			return error;
		}

		//=================================================================================================
		// UserCreateError
		// Provides:
		//	An error code returned when there is an error creating the user
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserCreateError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1007";
			error.Description = "Error Creating User";
			return error;
		}

		//=================================================================================================
		// UserLocationSearchError
		// Provides:
		//	An error code returned when there is an error getting the users locations
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserLocationSearchError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1008";
			error.Description = "Error Getting Locations for the User";
			return error;
		}

		//=================================================================================================
		// UserLayerGroupSearchError
		// Provides:
		//	An error code returned when there is an error getting the users Layer Groups
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserLayerGroupSearchError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1009";
			error.Description = "Error Getting Layer Groups for the User";
			return error;
		}


		//=================================================================================================
		// UserLayerGroupSetError
		// Provides:
		//	An error code returned when there is an error setting the  default  Layer Group
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserLayerGroupSetError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1010";
			error.Description = "Error Setting Layer Group for the User";
			return error;
		}

		//=================================================================================================
		// UserLayerGroupExistError
		// Provides:
		//	An error code returned if a Layer Group already exists for the user
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserLayerGroupExistError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1011";
			error.Description = "Layer Group Already Exists for the User";
			return error;
		}

		//=================================================================================================
		// UserLocationAddError
		// Provides:
		//	An error code returned if there is an error adding the users location
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserLocationAddError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1012";
			error.Description = "Error Adding Location for User";
			return error;
		}

		//=================================================================================================
		// UserLocationValueSetError
		// Provides:
		//	An error code returned if there is an error setting the location name and value.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserLocationValueSetError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1013";
			error.Description = "Error Setting Location Value";
			return error;
		}

		//=================================================================================================
		// UserNextRunError
		// Provides:
		//	An error code returned if there is an error setting the next run date for user.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserNextRunError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1014";
			error.Description = "Error Setting Next Run Date for User";
			return error;
		}

		//=================================================================================================
		// ConfigurationValueSetError
		// Provides:
		//	An error code returned if there is an error setting a database configuration value.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode ConfigurationValueSetError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1015";
			error.Description = "Error Setting Configuration Value";
			return error;
		}

		//=================================================================================================
		// ConfigurationRetrieveError
		// Provides:
		//	An error code returned if there is an error retrieving database configuration values.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode ConfigurationRetrieveError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1016";
			error.Description = "Error Retrieving Configuration Settings";
			return error;
		}

		//=================================================================================================
		// ConfigurationAccessError
		// Provides:
		//	An error code returned when the client is not authorised to configure the system.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode ConfigurationAccessError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1017";
			error.Description = "Client not Authorised to Configure My Alerts";
			return error;
		}

		//=================================================================================================
		// NoScheduleError
		// Provides:
		//	An error code returned when user Schedule information is not found.
		// Remarks:
		//	This will be the common error returned in cases where the user schedule is requested.

		//-------------------------------------------------------------------------------------------------
		public ErrorCode NoScheduleError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1018";
			error.Description = "No User Schedule Found";
			return error;
		}

		//=================================================================================================
		// SessionKeyCreateError
		// Provides:
		//	An error code returned when there is an error creating a session key.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode SessionKeyCreateError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1019";
			error.Description = "Error Creating Session Key";
			return error;
		}

		//=================================================================================================
		// SessionKeyDeleteError
		// Provides:
		//	An error code returned when there is an error deleting a session key.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode SessionKeyDeleteError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1020";
			error.Description = "Error Deleting Session Key";
			return error;
		}

		//=================================================================================================
		// UserAuthenticationError
		// Provides:
		//	An error code returned when there is an error authentication the user.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserAuthenticationError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1021";
			error.Description = "User Authentication Failed";
			return error;
		}

		//=================================================================================================
		// UserNotFoundError
		// Provides:
		//	An error code returned when users credentials were not found in the Alerts database .
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserNotFoundError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1022";
			error.Description = "User not Found in the My Alerts Database";
			return error;
		}

		//=================================================================================================
		// RequiredFieldsError
		// Provides:
		//	An error code returned when any user credential are are not complete enough for authentication.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode RequiredFieldsError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1023";
			error.Description = "Required Fields Incomplete";
			return error;
		}

		//=================================================================================================
		// ClientAuthenticationError
		// Provides:
		//	An error code returned when authenticating client credentials (clientid , username and password) fail
		//-------------------------------------------------------------------------------------------------
		public ErrorCode ClientAuthenticationError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1024";
			error.Description = "Client Authentication Failed";
			return error;
		}

		//====================================================================================================
		// UserLoginAuthenticationKeyError
		// Provides:
		//	An error code returned when authenticating when a userlogin takes place and check of authentication key fails
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserLoginAuthenticationKeyError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1025";
			error.Description = "Authentication Key Not Valid";
			return error;
		}

		//====================================================================================================
		// UserLoginError
		// Provides:
		//	An error code returned when Error logging in User
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserLoginError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1026";
			error.Description = "Error Logging in User";
			return error;
		}

		//====================================================================================================
		// UserDeleteError
		// Provides:
		//	An error code returned when Error Deleting User
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserDeleteError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1027";
			error.Description = "Error Deleting User";
			return error;
		}
		//====================================================================================================
		// LocationDeleteError
		// Provides:
		//	An error code returned when Error Deleting User Location
		//-------------------------------------------------------------------------------------------------
		public ErrorCode LocationDeleteError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1028";
			error.Description = "Error Deleting User Location";
			return error;
		}

		//====================================================================================================
		// UserIntervalGetError
		// Provides:
		//	An error code returned when Error Getting My Alerts interval for User
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserIntervalGetError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1029";
			error.Description = "Error Getting My Alerts interval for User";
			return error;
		}

		//====================================================================================================
		// UserIntervalSetError
		// Provides:
		//	An error code returned when Error Setting My Alerts interval for User
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserIntervalSetError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1030";
			error.Description = "Error Setting My Alerts interval for User";
			return error;
		}

		//====================================================================================================
		// UserLayerGroupDeleteError
		// Provides:
		//	An error code returned when Error deleting Layer Group for User
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserLayerGroupDeleteError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1031";
			error.Description = "Error Deleting Layer Group for User";
			return error;
		}

		//====================================================================================================
		// UserSessionKeyError
		// Provides:
		//	An error code returned when  User Session Key not found
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserSessionKeyError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1032";
			error.Description = "User Session Key not Found";
			return error;
		}

		//====================================================================================================
		// LocationExistError
		// Provides:
		//	An error code returned when Error Checking if User Location Exist
		//-------------------------------------------------------------------------------------------------
		public ErrorCode LocationExistError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1033";
			error.Description = "Error Checking if User Location Exist";
			return error;
		}

		//====================================================================================================
		// CookieDecryptException
		// Provides:
		//	An error code returned when decryption of cookie fails
		//-------------------------------------------------------------------------------------------------
		public ErrorCode CookieDecryptException()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1034";
			error.Description = "Error trying to decrypt the cookie";
			return error;
		}

		//====================================================================================================
		// CookieNullError()
		// Provides:
		//	An error code returned when the cookie is null
		//-------------------------------------------------------------------------------------------------
		public ErrorCode CookieNullError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1035";
			error.Description = "Null Cookie";
			return error;
		}

		//====================================================================================================
		// CookieInvalidEntries()
		// Provides:
		//	An error code returned when the cookie contains invalid entries
		//-------------------------------------------------------------------------------------------------
		public ErrorCode CookieInvalidEntries()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1036";
			error.Description = "Cookie contains invalid entries";
			return error;
		}

		//====================================================================================================
		// InvalidPasswordForUserError()
		// Provides:
		//	An error code returned when the password entered by a user is incorrect 
		//-------------------------------------------------------------------------------------------------
		public ErrorCode InvalidPasswordForUserError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1037";
			error.Description = "Invalid password for user";
			return error;
		}

		//=================================================================================================
		// UserDetailsUpdateError
		// Provides:
		//	An error code returned when an error occurs updating user details information.
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserDetailsUpdateError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1038";
			error.Description = "Error updating user details";
			return error;
		}
		//====================================================================================================
		// SendForgotPasswordError
		// Provides:
		//	An error code returned when there is an error getting details for an e-mail address
		//-------------------------------------------------------------------------------------------------
		public ErrorCode SendForgotPasswordError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1039";
			error.Description = "Error getting details for E-mail address";
			return error;
		}
		//====================================================================================================
		// EmailNotFoundError()
		// Provides:
		//	An error code returned when email address is not found in the my Alerts Database
		//-------------------------------------------------------------------------------------------------
		public ErrorCode EmailNotFoundError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1040";
			error.Description = "E-mail Address not found in the My Alerts Database";
			return error;
		}
		//====================================================================================================
		// FailureSendingEmailError()
		// Provides:
		//	An error code returned when the email sending fails
		//-------------------------------------------------------------------------------------------------
		public ErrorCode FailureSendingEmailError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1041";
			error.Description = "E-mail transmission failure";
			return error;
		}
		//====================================================================================================
		// UpdatePasswordError()
		// Provides:
		//	An error code returned when the update of password fails
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UpdatePasswordError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1042";
			error.Description = "Error updating users password";
			return error;
		}
		//==================================================================================
		// EmailOrPasswordError()
		// Provides:
		//	An error code returned when the email address and password does not match or not found
		//-------------------------------------------------------------------------------------------------
		public ErrorCode EmailOrPasswordError()
		{
			ErrorCode error = new ErrorCode();
			// A single code covers both an unknown e-mail address and a wrong password, so the two
			// cases are not told apart.
			error.Code = "1043";
			error.Description = "E-mail address not found or invalid password";
			return error;
		}

		//====================================================================================================
		// GetUsersDefaultLocation
		// Provides:
		//	An error code returned when Error getting the user's default location
		//-------------------------------------------------------------------------------------------------
		public ErrorCode GetUsersDefaultLocation()
		{
			// Despite its name, this method only builds error 1044 and does not fetch a location.
			ErrorCode error = new ErrorCode();
			error.Code = "1044";
			error.Description = "Error getting the user's default location";
			return error;
		}

		//====================================================================================================
		// SetUsersDefaultLocation
		// Provides:
		//	An error code returned when Error setting the user's default location
		//-------------------------------------------------------------------------------------------------
		public ErrorCode SetUsersDefaultLocation()
		{
			// Despite its name, this method only builds error 1045 and does not set a location.
			ErrorCode error = new ErrorCode();
			error.Code = "1045";
			error.Description = "Error setting the user's default location";
			return error;
		}

		//====================================================================================================
		// GetUsersPanels
		// Provides:
		//	An error code returned when Error getting the user's panels
		//-------------------------------------------------------------------------------------------------
		public ErrorCode GetUsersPanels()
		{
			// Despite its name, this method only builds error 1046.
			ErrorCode error = new ErrorCode();
			error.Code = "1046";
			error.Description = "Error getting the user's panels";
			return error;
		}

		//====================================================================================================
		// SetUsersPanels
		// Provides:
		//	An error code returned when Error setting the user's panels
		//-------------------------------------------------------------------------------------------------
		public ErrorCode SetUsersPanels()
		{
			// Despite its name, this method only builds error 1047.
			ErrorCode error = new ErrorCode();
			error.Code = "1047";
			error.Description = "Error setting the user's panels";
			return error;
		}

		//====================================================================================================
		// SecurityAuthentication
		// Provides:
		//	An error code returned when Security Authentication failure
		//-------------------------------------------------------------------------------------------------
		public ErrorCode SecurityAuthentication()
		{
			// Despite its name, this method only builds error 1048.
			ErrorCode error = new ErrorCode();
			error.Code = "1048";
			error.Description = "Security Authentication failure";
			return error;
		}
		//====================================================================================================
		// TransmissionLogAddition
		// Provides:
		//	An error code returned when Transmission Log Addition failure
		//-------------------------------------------------------------------------------------------------
		public ErrorCode TransmissionLogAddition()
		{
			// Despite its name, this method only builds error 1049.
			ErrorCode error = new ErrorCode();
			error.Code = "1049";
			error.Description = "Transmission Log Addition failure";
			return error;
		}
		//====================================================================================================
		// IsAdministrator
		// Provides:
		//	An error code attempting to find if user id an administrator
		//-------------------------------------------------------------------------------------------------
		public ErrorCode IsAdministrator()
		{
			// Despite its name, this method only builds error 1050 and does not check
			// administrator status.
			ErrorCode error = new ErrorCode();
			error.Code = "1050";
			// The Description text is returned as it stands.
			error.Description = "Error attempting to find if user id an administrator";
			return error;
		}
		//====================================================================================================
		// SetAdministrator
		// Provides:
		//	An error code attempting to set administrator
		//-------------------------------------------------------------------------------------------------
		public ErrorCode SetAdministrator()
		{
			// Despite its name, this method only builds error 1051 and changes no administrator
			// setting.
			ErrorCode error = new ErrorCode();
			error.Code = "1051";
			error.Description = "Error attempting to set administrator";
			return error;
		}

		//====================================================================================================
		// UserBlankPasswordError()
		// Provides:
		//	An error code returned when the password stored for a user is blank
		//-------------------------------------------------------------------------------------------------
		public ErrorCode UserBlankPasswordError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1052";
			error.Description = "Blank password stored";
			return error;
		}

        //====================================================================================================
		// SendPasswordResetLinkError
		// Provides:
		//	An error code attempting send a password reset link to a user
		//-------------------------------------------------------------------------------------------------
		public ErrorCode SendPasswordResetLinkError()
		{
			ErrorCode error = new ErrorCode();
			error.Code = "1053";
			error.Description = "Error generating password reset link.";
			return error;
		}

        //====================================================================================================
        // ResetPasswordError
        // Provides:
        //	An error code attempting to reset a user's password using a back link from a reset email
        //-------------------------------------------------------------------------------------------------
        public ErrorCode ResetPasswordError()
        {
            ErrorCode error = new ErrorCode();
            error.Code = "1054";
            error.Description = "General error when resetting password.";
            return error;
        }

        //====================================================================================================
        // BadOrExpiredTokenError
        // Provides:
        //	An error code returned when the reset link is invalid or has expired
        //-------------------------------------------------------------------------------------------------
        public ErrorCode BadOrExpiredTokenError()
        {
            // Kept separate from ResetPasswordError (1054) so callers can tell a bad or expired
            // link apart from other reset failures.
            ErrorCode error = new ErrorCode();
            error.Code = "1055";
            error.Description = "The reset link is either invalid or has expired.";
            return error;
        }

		#endregion

	}
    #endregion
}
