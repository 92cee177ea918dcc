using System.Collections;
using System.Xml;

namespace Obridor.iShareData.Lib
{
    /// <summary>
    /// Summary description for ParamCollection.
    /// 
    /// A list of ParamDefinitions
    /// 
    /// </summary>
    public class ParamCollection : CollectionBase
    {
    
        #region Constructors
        public ParamCollection()
		{
		}
        #endregion

        #region Properties
        /// <summary>
        /// Returns null when the collection is empty. Otherwise, an index out of range throws.
        /// </summary>
        public ParamDefinition this[int iIndex]
        {
            
            get {
                ParamDefinition result = null;
               
                if (Count > 0) {
                    result = (ParamDefinition)InnerList[iIndex];
                }
                return result;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Given the 'Params' node in the XML config file for a report - process all 'Param' entries
        /// </summary>
        public void Load(XmlNode xnParams)
        {
            // Child nodes that ParamDefinition.Load rejects are skipped, so Count can be lower
            // than the number of child elements.
            if (xnParams != null && xnParams.ChildNodes != null)
            {
                foreach (XmlNode xnNode in xnParams.ChildNodes)
                {
                    ParamDefinition apd = new ParamDefinition();
                    if (apd.Load(xnNode))
                    {
                        Add(apd);
                    }
                }
            }
        }

        /// <summary>
        /// add a single new param definition
        /// </summary>
        public void Add(ParamDefinition param)
        {
            InnerList.Add(param);
        }
        #endregion
    }
}
