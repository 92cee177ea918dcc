using System.Collections;

namespace Obridor.iShareData.Lib
{
    /// <summary>
    /// A typed list of iShareDataSource entries.
    /// </summary>
    public class iShareDataSourceCollection : CollectionBase
    {
        public void Add(iShareDataSource ishareDs)
        {
            InnerList.Add(ishareDs);
        }

        public iShareDataSource this[int index]
        {
            get
            {
                return (iShareDataSource)InnerList[index];
            }
            set
            {
                InnerList[index] = value;
            }
        }

        /// <summary>
        /// Matches sDisplayName or sName and returns the first match. No match returns null.
        /// </summary>
        public iShareDataSource this[string name]
        {
            get
            {
                int i = 0;
                foreach (iShareDataSource iShareDS in InnerList)
                {
                    if (iShareDS.sDisplayName == name || iShareDS.sName == name)
                    {
                        return (iShareDataSource)InnerList[i];
                    }
                    i++;
                }
                return null;
            }
            // Replaces the first entry with the same sName. No match adds nothing, and a null
            // value throws.
            set
            {
                int i = 0;
                foreach (iShareDataSource iShareDS in InnerList)
                {
                    if (iShareDS.sName == value.sName)
                    {
                        InnerList[i] = value;
                        return;
                    }
                    i++;
                }
            }
        }
    }
}
