using System.Collections;
using System.Xml;

namespace Obridor.iShareData.Lib
{
    public class LookupDataSourceCollection : CollectionBase
    {

        /// <summary>
        /// Each node's children describe one source. Sources without a UniqueField are skipped, not
        /// added.
        /// </summary>
        public void LoadNodeList(XmlNodeList oNodeList)
        {
            foreach (XmlNode node in oNodeList)
            {
                LookupDataSource lds = new LookupDataSource();

                if (lds.Load(node.ChildNodes))
                {
                    Add(lds);
                }
            }
        }

        #region Collection Code

        /// <summary>
        /// default constructor 
        /// </summary>
        public LookupDataSourceCollection()
        {
        }

        /// <summary>
        /// Add a new Source to the list
        /// </summary>
        /// <param name="lookupDs"></param>
        public void Add(LookupDataSource lookupDs)
        {
            InnerList.Add(lookupDs);
        }

        public LookupDataSource this[int index]
        {
            get { return (LookupDataSource)InnerList[index];}
            set { InnerList[index] = value; }
        }

        /// <summary>
        /// Looks up the first source with an exactly matching Name, or null if there is none.
        /// </summary>
        public LookupDataSource this[string name]
        {
            get {
                int i = 0;
                foreach (object aObject in InnerList)
                {
                    if (((LookupDataSource)aObject).Name == name)
                    {
                        return (LookupDataSource)(InnerList)[i];
                    }
                    i++;
                }
                return null;
            }
            // Replaces the first source with the same Name as the value. If there is no match,
            // nothing is added.
            set {
                int i = 0;
                foreach (object aObject in InnerList)
                {
                    if (((LookupDataSource)aObject).Name == value.Name)
                    {
                        InnerList[i] = value;
                        return;
                    }
                    i++;
                }
            }
        }
        #endregion
    }
}
