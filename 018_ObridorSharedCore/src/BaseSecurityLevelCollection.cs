using System.Collections;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Summary description for BaseSecurityLevelCollection.
    /// </summary>
    public class BaseSecurityLevelCollection : CollectionBase
    {
        #region Needed Members

        /// <summary>
        /// BaseSecurityLevelCollection constructor that does not process a "levelConfig" file
        /// </summary>
        public BaseSecurityLevelCollection()
        {
        }

        /// <summary>
        /// BaseSecurityLevelCollection constructor taking a "levelConfig" file
        /// </summary>
        public BaseSecurityLevelCollection(string levelConfig)
        {
        }

        /// <summary>
        /// Add a BaseSecurityLevelDefinition to the collection
        /// </summary>
        public void Add(BaseSecurityLevelDefnition bsld)
        {
            // No check is made on the value, so null is stored as is.
            InnerList.Add(bsld);
        }

        /// <summary>
        /// item level accessor
        /// </summary>
        public BaseSecurityLevelDefnition this[int index]
        {
            // Throws ArgumentOutOfRangeException for an index outside 0 to Count - 1.
            get { return (BaseSecurityLevelDefnition)InnerList[index]; }
            set { InnerList[index] = value; }
        }

        #endregion

        /// <summary>
        /// Not currently used
        /// </summary>
        /// <param name="configFile"></param>
        public void LoadConfig(string configFile)
        { }
    }
}
