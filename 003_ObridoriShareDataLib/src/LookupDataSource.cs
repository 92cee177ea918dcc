using System;
using System.Xml;
using Obridor.Shared.Core;

namespace Obridor.iShareData.Lib
{
    /// <summary>
    /// Definiton of a DataSource
    /// </summary>
    public class LookupDataSource
    {
        /// <summary>
        /// Name of Lookup table
        /// </summary>
        public string Name = string.Empty;

        /// <summary>
        /// Displayname of Lookup table
        /// </summary>
        public string DisplayName = string.Empty;

        /// <summary>
        /// Unique field in the lookup table
        /// </summary>
        public string UniqueField = string.Empty;

        /// <summary>
        /// Array of fields to display in the results table
        /// </summary>
        public BaseFieldsCollection ResultFields = new BaseFieldsCollection();

        /// <summary>
        /// Load a DataSource from an XML node
        /// </summary>
        /// <param name="aNode">Xmlnode</param>
        /// <returns></returns>
        public bool Load(XmlNodeList aNode)
        {

            // A source is valid only if it has a UniqueField element. The collection drops sources
            // for which this stays false.
            bool bOK = false;

            // Elements are applied in document order. A DisplayName element placed before Name is
            // overwritten by Name, and one placed after wins.
            foreach (XmlNode node in aNode)
            {
                switch (node.Name)
                {
                    case "Name":
                        Name = node.InnerText;
                        DisplayName = Name;
                        // The DisplayName attribute overrides the name only when it is non-empty.
                        if (node.Attributes["DisplayName"] != null)
                        {
                            string dn = node.Attributes["DisplayName"].InnerText;
                            if (!String.IsNullOrEmpty(dn))
                            {
                                DisplayName = dn;
                            }
                        }
                        break;
                    case "DisplayName":
                        DisplayName = node.InnerText;
                        break;
                    case "UniqueField":
                        bOK = true;
                        UniqueField = node.InnerText;
                        break;
                    case "Fields":
                        ResultFields.LoadNodeList(node.ChildNodes);
                        break;

                }
            }
            return bOK;
        }

        #region Methods
        /// <summary>
        /// Returns the index of the first field whose name matches exactly, case included, or -1 if
        /// none does. A null name throws on Length.
        /// </summary>
        public int GetFieldIndex(string fieldName)
        {
            int idx = -1;
            if (fieldName.Length == 0 || ResultFields.Count == 0)
            {
                return idx;
            }

            for (int i = 0; i < ResultFields.Count; i++)
            {
                if (ResultFields[i].Name == fieldName)
                {
                    idx = i;
                    break;
                }
            }
            return idx;
        }
        #endregion
    }
}
