using log4net;
using System;
using System.Collections;
using System.Management;
using System.Text;

namespace Obridor.Shared.Core
{
    public class ADUtils
    {
        public ADUtils()
        {
        }

        /// <summary>
        /// Shared by IsUserInGroup and GetUsers: IsUserInGroup resets it, and GetUsers, including
        /// its recursive calls, appends to it.
        /// </summary>
        [ThreadStatic]
        static ArrayList foundUsers = null;
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Shared.Core");

        private static string EscapeWql(string value)
        {
            // Backslashes are doubled before quotes are escaped, so the backslash added before a
            // quote is not doubled again. For example, O'Brien becomes O\'Brien. A null value is
            // returned as null.
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        public static ArrayList GetGroups(string sDomainName)
        {
            logger.Debug("Getting groups for domain " + sDomainName);

            ArrayList myGroups = new ArrayList();
            // Selects every Win32_Group whose Domain equals the given name. Only the Name property
            // is kept.
            SelectQuery query = new SelectQuery("Win32_Group", "Domain='" + EscapeWql(sDomainName) + "'");
            try
            {
                ManagementObjectSearcher moSearch;
                moSearch = new ManagementObjectSearcher(query);
                foreach (ManagementObject moCurrentObject in moSearch.Get())
                {
                    myGroups.Add(moCurrentObject["Name"].ToString());
                    logger.Debug("found group " + moCurrentObject["Name"].ToString());
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so the caller gets the groups found before the
                // failure, possibly none.
                logger.Error("Getting groups ", e);
            }

            return myGroups;
        }

        public static bool IsGroupDefined(string sGroupName, string sDomainName)
        {
            logger.Debug("Checking group " + sGroupName + " in domain " + sDomainName + " exists");
            bool bIsGroupDefined = false;
            SelectQuery query = new SelectQuery("Win32_Group", "Domain='" + EscapeWql(sDomainName) + "'");
            try
            {
                ManagementObjectSearcher moSearch = new ManagementObjectSearcher(query);

                foreach (ManagementBaseObject mmboCurrentObject in moSearch.Get())
                {
                    ManagementObject moCurrentObject = (ManagementObject)mmboCurrentObject;
                    // The comparison ignores case because both sides are lowered. The loop stops
                    // at the first match.
                    if (moCurrentObject["Name"].ToString().ToLower() == sGroupName.ToLower())
                    {
                        logger.Debug("Group exists");
                        bIsGroupDefined = true;
                        
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and the method answers false, the same as for a missing
                // group.
                logger.Error("Checking group is defined ", e);
            }

            return bIsGroupDefined;
        } // end of IsGroupDefined

        public static bool IsUserInGroup(string sGroupName, string sDomainName, string sUserName)
        {
            logger.Debug("Checking user is in group...");
            logger.Debug("Domain = " + sDomainName);
            logger.Debug("Group = " + sGroupName);
            logger.Debug("User = " + sUserName);
            bool bUserIsInGroup = false;
            // Must be cleared before each lookup because GetUsers only appends to it.
            foundUsers = new ArrayList();
            GetUsers(sDomainName, sGroupName);
            foreach (object o in foundUsers)
            {
                // User names are compared without regard to case.
                if (((string)o).ToLower() == sUserName.ToLower())
                {
                    logger.Debug("User is in group");
                    bUserIsInGroup = true;
                    break;
                }
            }
            return bUserIsInGroup;
        }

        private static void GetUsers(string sDomainName, string sGroupName)
        {
            logger.Debug("Getting users Domain : " + sDomainName + " in group " + sGroupName);
            // Builds a WMI association filter of the form
            // GroupComponent="Win32_Group.Domain='D',Name='G'".
            StringBuilder sb = new StringBuilder("GroupComponent=");

            sb.Append('"');
            sb.Append("Win32_Group.Domain=");
            sb.Append("'");
            sb.Append(EscapeWql(EscapeWql(sDomainName)));
            sb.Append("'");
            sb.Append(",Name=");
            sb.Append("'");
            sb.Append(EscapeWql(EscapeWql(sGroupName)));
            sb.Append("'");
            sb.Append('"');

            string sQuery = sb.ToString();

            SelectQuery query = new SelectQuery("Win32_GroupUser", sQuery);
            try
            {
                ManagementObjectSearcher moSearch = new ManagementObjectSearcher(query);
                foreach (ManagementBaseObject prop in moSearch.Get())
                {
                    // PartComponent is the WMI object path of one member, either a user account or
                    // a group.
                    ManagementPath path = new ManagementPath(((ManagementObject)prop).GetPropertyValue("PartComponent").ToString());

                    if (path.ClassName == "Win32_UserAccount")
                    {
                        // For a path like Win32_UserAccount.Domain="D",Name="U", the second comma
                        // part gives U once its quotes are replaced by spaces and trimmed.
                        string[] pathParts = path.RelativePath.Split(',');
                        string sUser = pathParts[1].Substring(pathParts[1].IndexOf("=") + 1).Replace('"', ' ').Trim();
                        foundUsers.Add(sUser);
                        logger.Debug("found user " + sUser);
                    }
                    if (path.ClassName == "Win32_Group")
                    {
                        string[] pathParts = path.RelativePath.Split(',');
                        string sName = pathParts[1].Substring(pathParts[1].IndexOf("=") + 1).Replace('"', ' ').Trim();
                        // A nested group is expanded by recursing with its own domain and name, so
                        // its users count as members of the outer group too.
                        GetUsers(pathParts[0].Substring(pathParts[0].IndexOf("=") + 1).Replace('"', ' ').Trim(), sName);
                    }
                }


            }
            catch (Exception e)
            {
                // Errors are logged and swallowed; users already added to foundUsers stay there.
                logger.Error("Getting users ", e);
            }
        }
    }
}
