/*
 * Builds a list of UserDefinition stubs from a table of user id and user name, then finds an entry
 * by id with a linear scan.
 */
using System;
using System.Collections;
using System.Data;

namespace Obridor.MyAlerts.Studio
{
	public class UserCollection : System.Collections.CollectionBase
	{
		//static member(s)
		private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.MyAlerts.Studio");

		public UserCollection(Studio studio, DataTable dtUserIds)
		{
			if ((dtUserIds != null) && (dtUserIds.Rows.Count > 0))
			{
				foreach(DataRow row in dtUserIds.Rows)
				{
					// A row whose first column is not an int fails the cast; it is logged and
					// skipped, so the list can be shorter than the table.
					try
					{
						int iUserId = (int)row[0];
						string sUserName = row[1].ToString();

						UserDefinition user = new UserDefinition(iUserId, sUserName);

						this.InnerList.Add(user);
					}
					catch(Exception e)
					{
						logger.Error("Error creating UserDefinition structure", e);
					}
				}
			}
		}

		public UserDefinition GetUser(int iUserId)
		{
			// Stays null when no entry matches; the first match wins.
			UserDefinition result = null;

			foreach(UserDefinition user in this.InnerList)
			{
				if (user.UserId == iUserId)
				{
					result = user;
					break;
				}
			}

			return result;
		}
	} //end class

} //end namespace
