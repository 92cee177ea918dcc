using System.Collections;

namespace Obridor.Shared.Core
{
    public class ADSecurityUtils
    {
        private BaseSecurityLevelCollection _securityLevels;
        public ADSecurityUtils()
        {
            _securityLevels = new BaseSecurityLevelCollection(@"C:\test.xml");
        }

        /// <summary>
        /// Returns -1 whatever user name is passed.
        /// </summary>
        public int GetCurrentUserSecurityLevel(string curUser)
        {
            int iSecLevel = -1;

            return iSecLevel;
        }

        /// <summary>
        /// Returns a new empty list for any group name.
        /// </summary>
        public ArrayList GetUsersFromLocalgroup(string localGroupName)
        {
            ArrayList aList = new ArrayList();

            return aList;
        }
    }
}
