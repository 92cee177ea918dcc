namespace Obridor.MyAlerts.UserManager
{
	using System;
	using System.Data;
	using Npgsql;
	using Obridor.Shared.DbConnection;

	/// <summary>
	/// Client sign-in and session checks for the user manager, kept in myalert.tbl_client and
	/// myalert.tbl_session. A client's session key is good for every user; a user's own session
	/// key (myalert.tbl_user.sessionkey) is good for that user.
	/// </summary>
	public class UserSecurity
	{
		private ObridorPGDBConnection dbConn;
		private UserManagerStructures structures = new UserManagerStructures();

		private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("UserSecurity");

		public UserSecurity() : this(Obridor.Shared.Config.App.Config.MyAlertsService.DSN)
		{
		}

		public UserSecurity(string connectionString)
		{
			dbConn = new ObridorPGDBConnection(connectionString, "");
		}

		/// <summary>
		/// Signs a client in with its user name, password and key; gives its client id and a new session key.
		/// </summary>
		public UserManagerStructures.SessionKeyResult CreateSessionKey(string username, string password, string key)
		{
			UserManagerStructures.SessionKeyResult result = new UserManagerStructures.SessionKeyResult();

			try
			{
				// Exactly one matching client row is needed; zero rows, or more than one, gives
				// the authentication error. The stored password is compared with the md5 of the
				// one given.
				DataTable dt = Query("SELECT clientid FROM myalert.tbl_client WHERE username = @username AND password = md5(@password) AND key = @key",
					"username", username, "password", password, "key", key);

				if (dt.Rows.Count != 1)
				{
					result.Error = structures.ClientAuthenticationError();
					return result;
				}

				int clientId = Convert.ToInt32(dt.Rows[0][0]);
				// The database makes the key as an md5 of a random number and the clock time, and
				// RETURNING hands it back in the same statement.
				dt = Query("INSERT INTO myalert.tbl_session (clientid, sessionkey) VALUES (@clientid, md5(random()::text || clock_timestamp()::text)) RETURNING sessionkey",
					"clientid", clientId);

				result.ClientId = clientId;
				result.SessionKey = dt.Rows[0][0].ToString();
				result.Success = true;
				result.Error = structures.BlankError();
			}
			catch (Exception exc)
			{
				logger.Error("Error creating a session key", exc);
				result.Error = structures.SessionKeyCreateError();
			}

			return result;
		}

		public bool ValidSession(int clientId, int userId, string sessionKey)
		{
			try
			{
				// A session is valid with the client's key for any user, or with the user's own
				// key when userId isn't 0 and the client exists. With userId 0, only client keys
				// count.
				DataTable dt = Query("SELECT 1 FROM myalert.tbl_session WHERE clientid = @clientid AND sessionkey = @key"
					+ " UNION SELECT 1 FROM myalert.tbl_user WHERE @userid <> 0 AND userid = @userid AND sessionkey = @key"
					+ " AND EXISTS (SELECT 1 FROM myalert.tbl_client WHERE clientid = @clientid)",
					"clientid", clientId, "userid", userId, "key", sessionKey ?? "");

				// One row or more means valid; UNION folds a key found in both tables into a
				// single row.
				return dt.Rows.Count > 0;
			}
			catch (Exception exc)
			{
				logger.Error("Error checking the session key", exc);
				// A database error counts as an invalid session.
				return false;
			}
		}

		public UserManagerStructures.UserAdministratorResult IsAdministrator(int clientId, string sessionKey, int userId)
		{
			UserManagerStructures.UserAdministratorResult result = new UserManagerStructures.UserAdministratorResult();

			// An invalid session returns SessionKeyError with Success left false and no query
			// made.
			if (!ValidSession(clientId, userId, sessionKey))
			{
				result.Error = structures.SessionKeyError();
				return result;
			}

			try
			{
				DataTable dt = Query("SELECT administrator FROM myalert.tbl_user WHERE userid = @userid", "userid", userId);

				// No row for the user gives UserNotFoundError.
				if (dt.Rows.Count == 1)
				{
					result.Administrator = Convert.ToBoolean(dt.Rows[0][0]);
					result.Success = true;
					result.Error = structures.BlankError();
				}
				else
				{
					result.Error = structures.UserNotFoundError();
				}
			}
			catch (Exception exc)
			{
				logger.Error("Error finding if user " + userId.ToString() + " is an administrator", exc);
				result.Error = structures.IsAdministrator();
			}

			return result;
		}

		/// <summary>
		/// Runs sql with its values given as name, value pairs.
		/// </summary>
		private DataTable Query(string sql, params object[] nameValues)
		{
			DataTable dt = new DataTable();

			// Each call opens its own connection, so the two statements in CreateSessionKey don't
			// run in one transaction.
			using (NpgsqlConnection conn = dbConn.CreateConnection())
			using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
			{
				// nameValues must come as name, value pairs; an odd count throws on the last name.
				for (int i = 0; i < nameValues.Length; i += 2)
				{
					cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
				}

				conn.Open();
				using (NpgsqlDataReader reader = cmd.ExecuteReader())
				{
					dt.Load(reader);
				}
			}

			return dt;
		}
	}
}
