/*
 * Holds the settings for one searchable data source: names, index folder, DSN, match flags and the
 * list of SearchField definitions. It is filled either from a data source XML node or from a
 * standalone config file. The data source node supplies settings through child elements and a
 * SearchFields element, while the config file supplies them as attributes of its root. Indexer and
 * Searcher read the field list to decide which columns are queried, indexed, stored and shown.
 */
using System;
using System.Xml;

namespace Obridor.iShareData.Search
{
    public class SearchConfig
    {
        public string ConfigFilePath { get; } = string.Empty;
        public string DataSourceName = string.Empty;
        public string UniqueField = string.Empty;
        public string IndexDirectory { get; set; } = string.Empty;
        public string TableOrViewName = string.Empty;
        public string DSN = string.Empty;

        /// <summary>
        /// Field definitions in XML order; the column order of Searcher result tables follows this
        /// list.
        /// </summary>
        public SearchFieldCollection searchFields = new SearchFieldCollection();
        public bool AllMatch { get; set; }
        public bool ThreePassSearch { get; set; }
        public bool ExactMatchOnly { get; set; }

         /// <summary>
         /// Set only by Load; Save writes it back, so Save needs the file-based constructor.
         /// </summary>
         private XmlDocument xmlConfig;
        private const string KeySearchFields = "/SearchFields";

        /// <summary>
        /// ConfigFilePath is set only after Load succeeds.
        /// </summary>
        public SearchConfig(string configFile)
        {
            Load(configFile);

            ConfigFilePath = configFile;
        }

        public SearchConfig(XmlNode xmlDataSource)
        {
            LoadFromiShareDataSource(xmlDataSource);
        }

        public SearchConfig()
        {

        }

        /// <summary>
        /// Requires a SearchFields child element, otherwise it throws. DisplayName, Name and the
        /// IndexDirectory attribute must also exist, or a NullReferenceException results. AllMatch
        /// defaults to true when absent and the other two flags default to false; each flag is true
        /// only when its text equals true in any case. Child nodes that yield an empty field Name
        /// are skipped.
        /// </summary>
        public void LoadFromiShareDataSource(XmlNode xmlDataSource)
        {
            XmlNode xmlSearchFields = xmlDataSource.SelectSingleNode("SearchFields");

            if (xmlSearchFields != null)
            {

                DataSourceName = xmlDataSource.SelectSingleNode("DisplayName").InnerText;

                if (xmlSearchFields.Attributes["AllMatch"] != null)
                {
                    AllMatch = (xmlSearchFields.Attributes["AllMatch"].InnerText.ToLower() == "true");
                }
                else
                {
                    AllMatch = true;
                }

                if (xmlSearchFields.Attributes["ThreePassSearch"] != null)
                {
                    ThreePassSearch = (xmlSearchFields.Attributes["ThreePassSearch"].InnerText.ToLower() == "true");
                }
                else
                {
                    ThreePassSearch = false;
                }

                if (xmlSearchFields.Attributes["ExactMatchOnly"] != null)
                {
                    ExactMatchOnly = (xmlSearchFields.Attributes["ExactMatchOnly"].InnerText.ToLower() == "true");
                }
                else
                {
                    ExactMatchOnly = false;
                }

                if (xmlDataSource.SelectSingleNode("UniqueField") != null)
                {
                    UniqueField = xmlDataSource.SelectSingleNode("UniqueField").InnerText;
                }

                TableOrViewName = xmlDataSource.SelectSingleNode("Name").InnerText;

                IndexDirectory = xmlSearchFields.Attributes["IndexDirectory"].InnerText;

                XmlNodeList xmlNodes = xmlSearchFields.ChildNodes;
                if (xmlNodes.Count > 0)
                {
                    foreach (XmlNode node in xmlNodes)
                    {
                        SearchField field = new SearchField(node);
                        if (!string.IsNullOrEmpty(field.FieldName))
                        {
                            searchFields.Add(field);
                        }
                    }

                }

            }
            else
            {
                throw new Exception("iShareDataSource configuration is not searchable");
            }
        }

        /// <summary>
        /// Parses the file and lets GetXMLNodes fill the settings from the root element. It then
        /// adds one SearchField per SearchField child of the first matched node, without skipping
        /// unnamed ones.
        /// </summary>
        public void Load(string configFile)
        {

            xmlConfig = new XmlDocument();
            xmlConfig.Load(configFile);

            XmlNodeList xmlNodes = GetXMLNodes(KeySearchFields);

            if (xmlNodes.Count > 0)
            {

                foreach (XmlNode xmlSearchFields in xmlNodes[0].SelectNodes("SearchField"))
                {
                    SearchField myField = new SearchField(xmlSearchFields);
                    searchFields.Add(myField);
                }
            }

        }

        /// <summary>
        /// The absolute path /SearchFields matches only when the document's root element is named
        /// SearchFields. The DataSourceName, IndexDirectory, TableOrViewName and DSN attributes are
        /// required. If one is missing, the exception's Source is rewritten with the key and file
        /// path and the exception is rethrown.
        /// </summary>
        private XmlNodeList GetXMLNodes(string xmlKey)
        {
            try
            {
                XmlNode xmlRoot = xmlConfig.DocumentElement;

                // Retrieve basic values
                DataSourceName = xmlRoot.Attributes["DataSourceName"].InnerText;
                IndexDirectory = xmlRoot.Attributes["IndexDirectory"].InnerText;

                if (xmlRoot.Attributes["AllMatch"] != null)
                {
                    AllMatch = (xmlRoot.Attributes["AllMatch"].InnerText.ToLower() == "true");
                }
                else
                {
                    AllMatch = true;
                }

                if (xmlRoot.Attributes["ThreePassSearch"] != null)
                {
                    ThreePassSearch = (xmlRoot.Attributes["ThreePassSearch"].InnerText.ToLower() == "true");
                }
                else
                {
                    ThreePassSearch = false;
                }

                if (xmlRoot.Attributes["ExactMatchOnly"] != null)
                {
                    ExactMatchOnly = (xmlRoot.Attributes["ExactMatchOnly"].InnerText.ToLower() == "true");
                }
                else
                {
                    ExactMatchOnly = false;
                }


                if (xmlRoot.Attributes["UniqueField"] != null)
                {
                    UniqueField = xmlRoot.Attributes["UniqueField"].InnerText;
                }

                TableOrViewName = xmlRoot.Attributes["TableOrViewName"].InnerText;

                DSN = xmlRoot.Attributes["DSN"].InnerText;

                // Get XMLNodeList
                return xmlRoot.SelectNodes(xmlKey);
            }
            catch (Exception ex)
            {
                ex.Source = "GetXMLNodes - No key value: '" + xmlKey + "' :" + ConfigFilePath;
                throw;
            }

        }

        public bool CompareCRC(string otherFile)
        {
            return true;
        }

        /// <summary>
        /// Writes the loaded document back to the file it came from, returning true when it does
        /// not throw.
        /// </summary>
        public bool Save()
        {
            xmlConfig.Save(ConfigFilePath);
            return true;
        }

    }
}
