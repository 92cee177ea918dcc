using Obridor.Workflow.Connections;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml;
using log4net;
using System.Xml.Linq;
using Obridor.iShareData.Search;
using Obridor.Shared.DbConnection;
using Obridor.Shared.Core;

namespace Obridor.iShareData.Lib
{
    /// <summary>
    /// Summary description for iShareDataConfig.
    /// </summary>
    public class iShareDataConfig
    {
        /// <summary>
        /// All keys are absolute XPaths from the document root. KeyDataSource takes the data source
        /// name as {0}.
        /// </summary>
        private const string KeyDSN = "/iShareData/iShareDataBase/DSN";
        private const string KeyXSL = "/iShareData/iShareDataBase/XSL";
        private const string KeySSL = "/iShareData/iShareDataBase/SSL";
        private const string KeySslMode = "/iShareData/iShareDataBase/SslMode";
        private const string KeyDefaultSchema = "/iShareData/iShareDataBase/DefaultSchema";
        private const string KeyMaxQuery = "/iShareData/iShareDataBase/MaxQueryTimes";
        private const string KeyIncludeSrc = "/iShareData/iShareDataBase/IncludeSourceContent";
        private const string KeyMyNewsletters = "/iShareData/iShareDataBase/MyNewsletters";
        private const string KeyDataSources = "/iShareData/DataSources";
        private const string KeyGroupings = "/iShareData/DataSources/Groupings";
        private const string KeyDataSource = "/iShareData/DataSources/DataSource[Name='{0}']";
        private const string KeyClientConnection = "/iShareData/iShareDataBase/ClientConnection";

        private static readonly ILog logger = LogManager.GetLogger("iShareDataLib");
        private static readonly ILog timerLog = LogManager.GetLogger("IntGetOWSTimer");

        // Flush cached version...
        // Only caches if it's loaded in an http context!
        private static void DecacheConfig(string configPath)
        {
            // If we are in an http context (via System.Web.HttpContext.Current), remove the cached configuration
            if (System.Web.HttpContext.Current == null)
                return;

            // Check if the dictionary has already been created
            Dictionary<string, iShareDataConfig> dConfigCache = System.Web.HttpContext.Current.Cache["DataShareConfigCache"] as Dictionary<string, iShareDataConfig>;
            // Check if the configuration is in the cache and remove it
            if (dConfigCache != null && dConfigCache.ContainsKey(configPath))
            {
                // The cache is keyed by the path string exactly as passed in. The same file
                // reached through a differently spelled path is not flushed.
                logger.Info("Flushing cached DataShare configuration '" + configPath + "' for web application");
                dConfigCache.Remove(configPath);

                // The dictionary was changed in place. Assigning through the Cache indexer inserts
                // the entry again with no expiration or dependencies.
                System.Web.HttpContext.Current.Cache["DataShareConfigCache"] = dConfigCache;
            }
        }

        /// <summary>
        /// True if the client connection has been created as a new connection for this copy of DataShare
        /// </summary>
        public bool HasNewClientConnection
        {
            get; private set;
        }

        /// <summary>
        /// True if the client connection is definitely a different database to the manager connection for DataShare
        /// </summary>
        public bool IsClientConnectionUnique
        {
            get
            {
                // This compares the DSN strings only. Both connections must be set, and the
                // parameterless constructor leaves them null.
                return this.ClientConnection.DSNConnection != this.Connection.DSNConnection;
            }
        }

        /// <summary>
        /// Creates an empty DataShare configuration containing only the default tags.
        /// </summary>
        public iShareDataConfig()
        {
            // Create the xml document containing the configuration file
            appendDefaultTags();
        }

        /// <summary>
        /// Without a workflow connection, the manager connection always comes from the DSN in the
        /// file.
        /// </summary>
        public iShareDataConfig(string configFile)
            : this(configFile, null)
        { }

        /// <param name="configFile">Path Location to configuration file eg. c://inetpub/shared.webs/dynamicmap/gissettings/datashare.xml</param>
        /// <param name="datashareConnection">Optional Workflow connection to use for DataShare</param>
        public iShareDataConfig(string configFile, DBConnection datashareConnection)
        {
            var t = new HighResolutionTimer();
            t.Start();
            try
            {
                // The path is stored before loading so that error messages from GetXMLNodes can
                // name the file.
                sConfigFilePath = configFile;
                // Create the xml document containing the configuration file
                xml = new XmlDocument();
                t.StartInterval("ReadFile");
                // Navigate the xml document
                using (var configFileStream = new FileStream(sConfigFilePath, FileMode.Open, FileAccess.Read))
                using (var configReader = new StreamReader(configFileStream))
                {
                    // The stream is opened read-only with the default FileShare.Read. A file held
                    // open for writing elsewhere fails to open and is reported as a FileAccess
                    // error.
                    var configFileContents = configReader.ReadToEnd();
                    xml.LoadXml(configFileContents);
                }
                timerLog.DebugFormat("Read configuration from disk ({0})", HighResolutionTimer.ToString(t.GetIntervalTimespan("ReadFile")));

                // The connection is named "DataShare". A missing DSN element gives "" here.
                this.Connection = new ObridorPGDBConnection(GetXMLNodeValue(KeyDSN), "DataShare");
                sXSL = GetXMLNodeValue(KeyXSL);
                // GetXMLNodeValue returns "" for a missing element, so ToLower never sees null.
                // Any casing of "true" enables SSL, and anything else disables it.
                bSSL = GetXMLNodeValue(KeySSL).ToLower() == "true";
                sSslMode = GetXMLNodeValue(KeySslMode);
                sDefaultSchema = GetXMLNodeValue(KeyDefaultSchema);
                // A missing or empty value falls back to "datashare", and the next save writes
                // that value into the file.
                if (string.IsNullOrEmpty(this.sDefaultSchema))
                    sDefaultSchema = "datashare";

                // XmlNodeList's indexer returns null instead of throwing when the index is out of
                // range. A file with no ClientConnection element therefore yields null here, and
                // the client connection is treated as new.
                var configClientConnection = GetXMLNodes(KeyClientConnection)[0];
                // Save always writes a ClientConnection element. After the first save of a file,
                // this is false on every later load of it.
                this.HasNewClientConnection = (configClientConnection == null);
                if (this.HasNewClientConnection)
                {
                    // The client connection is copied from the manager DSN, so both DSNConnection
                    // strings match and IsClientConnectionUnique is false, unless Connection is
                    // replaced just below.
                    ClientConnection = new ObridorPGDBConnection(GetXMLNodeValue(KeyDSN), "iShare DataShare client (copied)");
                    if (datashareConnection != null)
                    {
                        // Because the connection uses NHibernate and might not point to the right database version, create our own connection...
                        try
                        {
                            // The new connection keeps the name of the one it replaces.
                            var temporaryConnection = new ObridorPGDBConnection(datashareConnection.DSNString, Connection.Name);
                            // Only the manager connection is replaced. The client copy above still
                            // uses the DSN from the file, so the two connections can now differ.
                            Connection = temporaryConnection;
                        }
                        catch (Exception ex)
                        {
                            // On failure the connection built from the file DSN is kept and
                            // loading carries on.
                            logger.Error(string.Format("Couldn't convert Workflow DataShare connection for use in DataShare"), ex);
                        }
                    }
                }
                else
                {
                    // Extract the settings from the config file
                    var configClientConnectionElement = System.Xml.Linq.XElement.Parse(configClientConnection.OuterXml);
                    ClientConnection = new ObridorPGDBConnection(configClientConnectionElement, "iShare DataShare client");
                }
                string maxQuery = GetXMLNodeValue(KeyMaxQuery);
                // A non-numeric value makes int.Parse throw, and the catch below turns that into a
                // FileAccess iShareDataException. An absent or empty element keeps the default of
                // 5.
                if (maxQuery != "") iMaxQueryTimes = int.Parse(maxQuery);
                string includeSrc = GetXMLNodeValue(KeyIncludeSrc);
                if (includeSrc != "") bIncludeSourceResult = includeSrc.ToLower() == "true";
                bMyNewslettersEnabled = GetXMLNodeValue(KeyMyNewsletters).ToLower() == "true";

                XmlNodeList gList = GetXMLNodes(KeyGroupings);
                if ((gList != null) && (gList.Count > 0))
                {
                    // Each Group's text is one group name.
                    foreach (XmlNode group in gList[0].SelectNodes("Group"))
                        isdGroups.Add(group.InnerText);
                }

                XmlNodeList xNodeList = GetXMLNodes(KeyDataSources);
                // Only the first DataSources element is read.
                if (xNodeList.Count > 0)
                {
                    foreach (XmlNode xNode in xNodeList[0].SelectNodes("DataSource"))
                    {
                        iShareDataSource isd = new iShareDataSource(xNode);
                        // Each loaded source gets a back-reference to this configuration.
                        isd.HdlParent = this;
                        iShareDataSources.Add(isd);
                    }
                }

                logger.Debug("Load DataShare configuration file: " + configFile);
            }
            catch (Exception e)
            {
                logger.Error("Loading iShareDataConfig", e);
                logger.Error("Stack: " + e.StackTrace);
                // Every failure during loading, including XML parse errors and bad numbers,
                // surfaces as a FileAccess error with the original exception as the inner
                // exception.
                throw new iShareDataException("Error when loading configuration file: " + configFile, iShareDataException.Types.FileAccess, e);
            }
            timerLog.DebugFormat("Loaded configuration file ({0})", t.ToString());
        }

        /// <summary>
        /// The connection for managers editing DataShare
        /// </summary>
        public ObridorPGDBConnection Connection { get; private set; }

        /// <summary>
        /// The connection that DataShare clients should use
        /// </summary>
        public ObridorPGDBConnection ClientConnection { get; private set; }

        /// <summary>
        /// The DSN to use for managing iShareData
        /// </summary>
        public void SetAdminConnectionFromDSN(string dsn)
        {
            // The name is left empty. Save writes this connection as the DSN element.
            this.Connection = new ObridorPGDBConnection(dsn, "");
        }


        /// <summary>
        /// The DSN to use for clients of DataShare (i.e. anyone not editing DataShare)
        /// </summary>
        public void SetClientConnectionFromDSN(string dsn)
        {
            // Save writes this connection as the ClientConnection fields. A DSN different from the
            // admin one makes IsClientConnectionUnique true.
            this.ClientConnection = new ObridorPGDBConnection(dsn, "");
        }

        /// <summary>
        /// A null connection gives an empty element. Type is always written as PostGres, and Port
        /// is written as text.
        /// </summary>
        private XmlElement CreateConnectionConfig(XmlDocument doc, string name, ObridorPGDBConnection connection)
        {
            var element = doc.CreateElement(name);
            if (connection != null)
            {
                element.AppendChild(XmlUtils.CreateXmlElementString("Type", "PostGres", doc));
                element.AppendChild(XmlUtils.CreateXmlElementString("Server", connection.Server, doc));
                element.AppendChild(XmlUtils.CreateXmlElementString("Database", connection.Database, doc));
                element.AppendChild(XmlUtils.CreateXmlElementString("Username", connection.Username, doc));
                element.AppendChild(XmlUtils.CreateXmlElementString("Password", connection.Password, doc));
                element.AppendChild(XmlUtils.CreateXmlElementString("Port", Convert.ToString(connection.Port), doc));
            }

            return element;
        }

        /// <summary>
        /// xml must have no root yet, because appending a second document element throws. This
        /// holds for a new document and after RemoveAll. The DSN is "" when Connection is null.
        /// </summary>
        private void appendDefaultTags()
        {
            XmlElement elemRoot = xml.CreateElement("iShareData");
            elemRoot.SetAttribute("version", "250");

            XmlElement elemlDataBase = xml.CreateElement("iShareDataBase");
            XmlElement elemDSN = xml.CreateElement("DSN");
            // You always get a DSN, as this is set to the Workflow DSN if the user doesn't point their secondary datasource here
            string dsn = this.Connection == null ? "" : this.Connection.DSNConnection;
            elemDSN.AppendChild(xml.CreateCDataSection(dsn));

            XmlElement elemXSL = xml.CreateElement("XSL");
            elemXSL.InnerText = sXSL;
            XmlElement elemSSL = xml.CreateElement("SSL");
            elemSSL.InnerText = (bSSL ? "true" : "false");
            XmlElement elemSslMode = xml.CreateElement("SslMode");
            elemSslMode.InnerText = (sSslMode);
            XmlElement elemDefaultSchema = xml.CreateElement("DefaultSchema");
            elemDefaultSchema.InnerText = (sDefaultSchema);

            // This element is always written, and it is empty when ClientConnection is null. A
            // later load therefore finds it and does not copy the manager DSN again.
            var elemClientConnection = CreateConnectionConfig(xml, "ClientConnection", this.ClientConnection);

            elemlDataBase.AppendChild(elemDSN);
            elemlDataBase.AppendChild(elemXSL);
            elemlDataBase.AppendChild(elemSSL);
            elemlDataBase.AppendChild(elemSslMode);
            elemlDataBase.AppendChild(elemDefaultSchema);
            elemlDataBase.AppendChild(elemClientConnection);

            XmlElement elemDataSources = xml.CreateElement("DataSources");
            // iShareDataBase comes before DataSources under the root.
            elemRoot.AppendChild(elemlDataBase);
            elemRoot.AppendChild(elemDataSources);
            xml.AppendChild(elemRoot);
        }

        public string sConfigFilePath = "";
        public iShareDataSourceCollection iShareDataSources = new iShareDataSourceCollection();
        public string sVersion = "";
        public string Path = "";
        public bool bSSL;
        public string sXSL = "";
        public string sSslMode = "";
        public string sDefaultSchema = "";
        /// <summary>
        /// This default is kept when MaxQueryTimes is missing or empty.
        /// </summary>
        public int iMaxQueryTimes = 5;
        public bool bIncludeSourceResult = true;
        public bool bMyNewslettersEnabled;
        public iShareDataGroups isdGroups = new iShareDataGroups();
        private XmlDocument xml = new XmlDocument();

        /// <summary>
        /// Writes common change to the xml The file. Only path and xslt that are
        /// written out at the moment
        /// </summary>
        public void Save()
        {
            // Save the XML File
            SaveAs(sConfigFilePath);
            DecacheConfig(sConfigFilePath);
        }
        /// <summary>
        /// Writes the current configuration to the file specified.
        /// </summary>
        /// <param name="fileName">File name to save the configuration as.</param>
        public void SaveAs(string fileName)
        {
            // The cache is flushed only after xml.Save succeeds. Any failure while building or
            // writing leaves the cached copy in place and is rethrown as a FileAccess
            // iShareDataException.
            try
            {
                // Create the configuration xml
                saveXmlContent();

                // Save the Configuration xml
                xml.Save(fileName);
                // Flush cached version to prevent user from overwriting new settings with an old version...
                DecacheConfig(fileName);
            }
            catch (Exception ex)
            {
                throw new iShareDataException("Error when saving the configuration file to: " + fileName, iShareDataException.Types.FileAccess, ex);
            }
        }

        //Now everything including dynamic data and wms data are encapsulated into a 
        //isd object and saved as a modified xml file.
        /// <summary>
        /// Save a new XmlConfig using the settings here, as not all settings are
        /// updated to the Xml config all the time
        /// </summary>
        private void saveXmlContent()
        {
            if (xml == null) logger.Error("XML configuration is null");

            logger.Info("Creating the XML content");
            // Saving rebuilds the whole document from the fields of this object. Any element or
            // attribute in the loaded file that has no matching field here is not written back.
            // The document is wiped first and appendDefaultTags runs before SetXMLNodeValue,
            // because SetXMLNodeValue can create a missing node only when its parent element
            // already exists.
            xml.RemoveAll();

            logger.Info("Appending default tags");
            appendDefaultTags(); //Creating the head section

            logger.Info("Setting the default tag values");
            //change all other default tag value
            SetXMLNodeValue(KeyMaxQuery, iMaxQueryTimes.ToString());
            SetXMLNodeValue(KeyIncludeSrc, (bIncludeSourceResult ? "true" : "false"));
            // This is written only when enabled. An absent element reads back as false, so false
            // needs no node.
            if (bMyNewslettersEnabled)
                SetXMLNodeValue(KeyMyNewsletters, "true");

            logger.Info("Getting the datasource nodes");
            XmlNodeList nodes = GetXMLNodes(KeyDataSources);

            XmlNode elemDataSources;

            if (nodes == null)
            {
                logger.Info("No nodes, creating them");
                XmlElement elemRoot = xml.CreateElement("iShareData");

                XmlElement elemDS = xml.CreateElement("DataSources");
                elemDataSources = elemRoot.AppendChild(elemDS);
            }
            else
                elemDataSources = nodes[0];

            elemDataSources.RemoveAll();

            if (isdGroups == null) logger.Error("ISD Groups is null");
            logger.InfoFormat("Found {0} groups", isdGroups.Count);
            // Groupings goes first inside DataSources and only when there is at least one group.
            // The constructor reads only the first Groupings element.
            if (isdGroups.Count > 0)
            {
                XmlElement elemGpList = xml.CreateElement("Groupings");
                foreach (string gpName in isdGroups)
                {
                    XmlElement elemGp = xml.CreateElement("Group");
                    elemGp.InnerText = gpName;
                    elemGpList.AppendChild(elemGp);
                }
                elemDataSources.AppendChild(elemGpList);
            }

            if (iShareDataSources == null) logger.Error("iShareDataSources is null");
            logger.InfoFormat("Found {0} iShareDataSources", iShareDataSources.Count);

            foreach (iShareDataSource isd in this.iShareDataSources)
            {
                if (isd == null) logger.Error("iShareDataSouce is null");

                XmlElement elemDS = xml.CreateElement("DataSource");

                XmlElement elemName = xml.CreateElement("Name");
                elemName.InnerText = isd.sName;

                XmlElement elemSchema = xml.CreateElement("Schema");
                // A schema carrying the "<INVALID SCHEMA" marker is written as an empty Schema
                // element. It is still appended below because sSchema is non-empty, so the marker
                // itself never reaches the file.
                elemSchema.InnerText = isd.sSchema.StartsWith("<INVALID SCHEMA") ? "": isd.sSchema;

                XmlElement elemDispName = xml.CreateElement("DisplayName");
                elemDispName.InnerText = isd.sDisplayName;

                XmlElement elemHelpInfo = xml.CreateElement("HelpInfo");
                elemHelpInfo.InnerText = isd.sHelpInfo;
                elemHelpInfo.SetAttribute("show", isd.bShowError ? "yes" : "no");

                XmlElement elemGroup = xml.CreateElement("GroupName");
                elemGroup.InnerText = isd.sGroupName;

                XmlElement elemQuery = xml.CreateElement("QueryField");
                elemQuery.InnerText = isd.sQueryField;

                XmlElement elemOrder = xml.CreateElement("FilterQueryOrderField");
                elemOrder.InnerText = isd.sFilterQueryOrderField;

                XmlElement elemNullAsNULL = xml.CreateElement("NULLAsNULL");
                // This element is appended only when the flag is true, so a stored element always
                // reads "True".
                elemNullAsNULL.InnerText = isd.bNullAsNull ? "True" : "False";

                XmlElement elemStringNullField = xml.CreateElement("StringNullField");
                elemStringNullField.InnerText = isd.sStringNullField;

                XmlElement elemNumberNullField = xml.CreateElement("NumberNullField");
                elemNumberNullField.InnerText = isd.sNumberNullField;

                XmlElement elemDateTimeNullField = xml.CreateElement("DateTimeNullField");
                elemDateTimeNullField.InnerText = isd.sDateTimeNullField;

                XmlElement elemRunCommand = xml.CreateElement("ExecuteCommand");
                elemRunCommand.InnerText = isd.bExecuteCommand ? "True" : "False";


                XmlElement elemType = xml.CreateElement("Type");
                // bool.ToString gives "True" or "False".
                elemType.SetAttribute("Internal", isd.bIsInternalDataSource.ToString());

                logger.InfoFormat("iShareDataSource Type: {0}", isd.DSType);
                elemType.SetAttribute("DSType", isd.DSType.ToString()); //"WFS"


                XmlElement elemDSN = xml.CreateElement("DSN");
                // CDATA keeps the connection string unescaped in the file.
                elemDSN.AppendChild(xml.CreateCDataSection(isd.sDSN));

                XmlElement elemSQL = xml.CreateElement("SQL");
                elemSQL.InnerText = isd.sSQL;

                elemType.AppendChild(elemDSN);
                elemType.AppendChild(elemSQL);

                // RSS settings live inside Type and are written only for RSS sources.
                if (isd.DSType == DataSourceTypes.DS_RSS)
                {
                    XmlElement elemRSS = xml.CreateElement("RSS");
                    elemRSS.InnerText = isd.XmlLocation;
                    elemType.AppendChild(elemRSS);

                    XmlElement elemRSSNum = xml.CreateElement("RSSNum");
                    elemRSSNum.InnerText = isd.Limit;
                    elemType.AppendChild(elemRSSNum);

                    XmlElement elemRSSTransformation = xml.CreateElement("RSSTransformation");
                    elemRSSTransformation.InnerText = isd.XmlTransform;
                    elemType.AppendChild(elemRSSTransformation);
                }


                XmlElement elemTables = null;
                // Tables is built only for internal merged sources and appended later under the
                // same test, so a null elemTables is never appended.
                if (isd.DSType == DataSourceTypes.DS_InternalMerged)
                {
                    if (isd.Tables == null) logger.Error("isd.Tables is null");
                    //Internal Merged Datasource's Tables can only be saved if 
                    //data source type is  InteranlMerged "Internal Merged"
                    elemTables = xml.CreateElement("Tables");
                    logger.InfoFormat("Found {0} tables", isd.Tables.Count);
                    foreach (TableDefinition table in isd.Tables)
                    {
                        XmlElement elemTable = xml.CreateElement("Table");
                        XmlAttribute attrName = xml.CreateAttribute("name");
                        attrName.InnerText = table.Name;
                        elemTable.Attributes.Append(attrName);

                        // Optional table attributes are left out when empty. These strings must
                        // not be null.
                        if (table.ParentTable.Length > 0)
                        {
                            XmlAttribute attrPTable = xml.CreateAttribute("parentTable");
                            attrPTable.InnerText = table.ParentTable;
                            elemTable.Attributes.Append(attrPTable);
                        }
                        if (table.LinkColumn.Length > 0)
                        {
                            XmlAttribute attrLinkCol = xml.CreateAttribute("linkCol");
                            attrLinkCol.InnerText = table.LinkColumn;
                            elemTable.Attributes.Append(attrLinkCol);
                        }
                        if (table.ParentColumn.Length > 0)
                        {
                            XmlAttribute attrPCol = xml.CreateAttribute("parentCol");
                            attrPCol.InnerText = table.ParentColumn;
                            elemTable.Attributes.Append(attrPCol);
                        }
                        elemTables.AppendChild(elemTable);
                    }
                }

                XmlElement elemFields = xml.CreateElement("Fields");
                if (isd.FieldsOrder.Length > 0)
                {
                    XmlAttribute attrFldOrder = xml.CreateAttribute("FieldsOrder");
                    attrFldOrder.InnerText = isd.FieldsOrder;
                    elemFields.Attributes.Append(attrFldOrder);
                }

                if (isd.Fields == null) logger.Error("isd.Fields is null");
                else
                {
                    // The array n only feeds the log line. A field without a TableName leaves its
                    // slot null, which string.Join prints as empty. Example: field "id" with no
                    // table and field "addr" in table "t1" log "Found 2 fields: , t1.addr".
                    string[] n = new string[isd.Fields.Count];
                    for (int iCol = 0; iCol < isd.Fields.Count; iCol++)
                    {
                        // Fields without a name are left out of the file entirely. They appear
                        // only in the log, as "(no field name!)".
                        if (isd.Fields[iCol].Name.Length == 0)
                            n[iCol] = "(no field name!)";
                        else
                        {
                            XmlElement elemField = xml.CreateElement("Field");
                            elemField.InnerText = isd.Fields[iCol].Name;
                            if (isd.Fields[iCol].TableName.Length > 0)
                            {
                                XmlAttribute attrTableName = xml.CreateAttribute("TableName");
                                attrTableName.InnerText = isd.Fields[iCol].TableName;
                                elemField.Attributes.Append(attrTableName);
                                n[iCol] = isd.Fields[iCol].TableName + "." + isd.Fields[iCol].Name;
                            }
                            //If field name is not blank
                            if (isd.Fields[iCol].DisplayName != "" && isd.Fields[iCol].DisplayName != isd.Fields[iCol].Name)
                            {
                                XmlAttribute attrAlias = xml.CreateAttribute("DisplayName");
                                attrAlias.InnerText = isd.Fields[iCol].DisplayName;
                                elemField.Attributes.Append(attrAlias);
                            }
                            if (isd.Fields[iCol].BaseUrl.Length > 0)
                            {
                                XmlAttribute attrBaseUrl = xml.CreateAttribute("BaseUrl");
                                attrBaseUrl.InnerText = isd.Fields[iCol].BaseUrl;
                                elemField.Attributes.Append(attrBaseUrl);
                            }
                            if (isd.Fields[iCol].Target.Length > 0)
                            {
                                XmlAttribute attrTarget = xml.CreateAttribute("Target");
                                attrTarget.InnerText = isd.Fields[iCol].Target;
                                elemField.Attributes.Append(attrTarget);
                            }
                            if (isd.Fields[iCol].UniqueIdField.Length > 0)
                            {
                                XmlAttribute attrUniqueId = xml.CreateAttribute("UniqueId");
                                attrUniqueId.InnerText = isd.Fields[iCol].UniqueIdField;
                                elemField.Attributes.Append(attrUniqueId);
                            }

                            elemFields.AppendChild(elemField);
                        }
                    }
                    logger.InfoFormat("Found {0} fields: {1}", isd.Fields.Count, string.Join(", ", n));
                }

                XmlElement elemLookupDS = xml.CreateElement("LookupDatasources");
                foreach (LookupDataSource lds in isd.LookupDataSources)
                {
                    XmlElement elemLookupDatasource = xml.CreateElement("LookupDatasource");

                    XmlElement elemName1 = xml.CreateElement("Name");
                    elemName1.InnerText = lds.Name;

                    XmlElement elemUnique = xml.CreateElement("UniqueField");
                    elemUnique.InnerText = lds.UniqueField;

                    XmlElement elemFields1 = xml.CreateElement("Fields");

                    foreach (Obridor.Shared.Core.BaseFieldDefinition fd in lds.ResultFields)
                    {
                        XmlElement elemFd = xml.CreateElement("Field");
                        elemFd.InnerText = fd.Name;

                        XmlAttribute attrDispName = xml.CreateAttribute("DisplayName");
                        attrDispName.InnerText = fd.DisplayName;
                        elemFd.Attributes.Append(attrDispName);

                        elemFields1.AppendChild(elemFd);
                    }

                    elemLookupDatasource.AppendChild(elemName1);
                    elemLookupDatasource.AppendChild(elemUnique);
                    elemLookupDatasource.AppendChild(elemFields1);

                    elemLookupDS.AppendChild(elemLookupDatasource);
                }

                XmlElement elemResults = xml.CreateElement("Results");
                // numberOfRecords is left out when it is zero or negative.
                if (isd.iNumberOfRecords > 0)
                {
                    elemResults.SetAttribute("numberOfRecords", isd.iNumberOfRecords.ToString());
                }
                // Results always holds Fields and then LookupDatasources, even when both are
                // empty.
                elemResults.AppendChild(elemFields);
                elemResults.AppendChild(elemLookupDS);

                XmlElement elemSearchFd = null;
                if (isd.SearchFields == null) logger.Error("isd.SearchFields is null");
                logger.InfoFormat("Found {0} search fields", isd.SearchFields.Count);
                // SearchFields and its search settings are written only when there is at least one
                // search field.
                if (isd.SearchFields.Count > 0)
                {
                    elemSearchFd = xml.CreateElement("SearchFields");
                    XmlAttribute attrDS = xml.CreateAttribute("DataSourceName");
                    attrDS.InnerText = isd.sSearchDataSourceName;
                    elemSearchFd.Attributes.Append(attrDS);
                    XmlAttribute attrTable = xml.CreateAttribute("TableOrViewName");
                    attrTable.InnerText = isd.sSearchTableOrViewName;
                    elemSearchFd.Attributes.Append(attrTable);
                    XmlAttribute attrIndex = xml.CreateAttribute("IndexDirectory");
                    attrIndex.InnerText = isd.sSearchIndexDirectory;
                    elemSearchFd.Attributes.Append(attrIndex);
                    XmlAttribute attrAllMatch = xml.CreateAttribute("AllMatch");
                    attrAllMatch.InnerText = isd.bAllMatch.ToString();
                    elemSearchFd.Attributes.Append(attrAllMatch);
                    XmlAttribute attrExactMatchOnly = xml.CreateAttribute("ExactMatchOnly");
                    attrExactMatchOnly.InnerText = isd.bExactMatchOnly.ToString();
                    elemSearchFd.Attributes.Append(attrExactMatchOnly);
                    XmlAttribute attrThreePassSearch = xml.CreateAttribute("ThreePassSearch");
                    attrThreePassSearch.InnerText = isd.bThreePassSearch.ToString();
                    elemSearchFd.Attributes.Append(attrThreePassSearch);
                    XmlAttribute attrCreateIndexOnDisk = xml.CreateAttribute("CreateIndexOnDisk");
                    attrCreateIndexOnDisk.InnerText = isd.bCreateIndexDiskOnly.ToString();
                    elemSearchFd.Attributes.Append(attrCreateIndexOnDisk);

                    foreach (SearchField searchFd in isd.SearchFields)
                    {
                        XmlElement elemSearchField = xml.CreateElement("SearchField");
                        XmlAttribute attrName = xml.CreateAttribute("Name");
                        attrName.InnerText = searchFd.FieldName;
                        elemSearchField.Attributes.Append(attrName);
                        XmlAttribute attrSearchType = xml.CreateAttribute("SearchType");
                        attrSearchType.InnerText = searchFd.SearchType;
                        elemSearchField.Attributes.Append(attrSearchType);
                        XmlAttribute attrRegExp = xml.CreateAttribute("RegExp");
                        attrRegExp.InnerText = searchFd.RegExp;
                        elemSearchField.Attributes.Append(attrRegExp);
                        XmlAttribute attrHighlight = xml.CreateAttribute("Highlight");
                        attrHighlight.InnerText = searchFd.Highlight ? "YES" : "NO";
                        elemSearchField.Attributes.Append(attrHighlight);

                        XmlElement elemIndex = xml.CreateElement("Index");
                        XmlAttribute attrIndexName = xml.CreateAttribute("Name");
                        attrIndexName.InnerText = searchFd.IndexName;
                        elemIndex.Attributes.Append(attrIndexName);
                        XmlAttribute attrStore = xml.CreateAttribute("Store");
                        // Store is always written as YES, whatever the field's other settings.
                        attrStore.InnerText = "YES";
                        elemIndex.Attributes.Append(attrStore);
                        XmlAttribute attrTokenized = xml.CreateAttribute("Tokenized");
                        attrTokenized.InnerText = searchFd.bTokenized ? "YES" : "NO";
                        elemIndex.Attributes.Append(attrTokenized);
                        XmlAttribute attrTermVector = xml.CreateAttribute("TermVector");
                        attrTermVector.InnerText = searchFd.bTermVector ? "YES" : "NO";
                        elemIndex.Attributes.Append(attrTermVector);
                        elemSearchField.AppendChild(elemIndex);

                        elemSearchFd.AppendChild(elemSearchField);
                    }
                }

                if (isd.Params == null) logger.Error("isd.Params is null");

                XmlElement elemCurr = xml.CreateElement("Currency");

                // Dynamic sources get "0" and every other type gets "Downloaded".
                if (isd.DSType == DataSourceTypes.DS_Dynamic)
                    elemCurr.InnerText = "0";//Any datasource aviable.
                else
                    elemCurr.InnerText = "Downloaded"; //More meaningful for the xml config file.

                // The child order of DataSource is fixed here: Name, DisplayName, Schema,
                // HelpInfo, QueryField, FilterQueryOrderField, GroupName, the null-handling
                // options, ExecuteCommand, Type, Tables, Currency, Results, SearchFields,
                // Function, Params, Views, Newsletter. Optional elements are skipped rather than
                // written empty.
                logger.Info("Composing the node");
                elemDS.AppendChild(elemName);
                elemDS.AppendChild(elemDispName);
                // Schema is appended only when set, so the invalid-schema case above still writes
                // an empty element.
                if (!string.IsNullOrEmpty(isd.sSchema))
                    elemDS.AppendChild(elemSchema);
                elemDS.AppendChild(elemHelpInfo);
                elemDS.AppendChild(elemQuery);
                elemDS.AppendChild(elemOrder);
                if (isd.sGroupName.Length > 0)
                    elemDS.AppendChild(elemGroup);
                logger.Info("Adding additional output");
                if (isd.bNullAsNull)
                    elemDS.AppendChild(elemNullAsNULL);
                if (isd.sStringNullField.Length > 0)
                    elemDS.AppendChild(elemStringNullField);
                if (isd.sNumberNullField.Length > 0)
                    elemDS.AppendChild(elemNumberNullField);
                if (isd.sDateTimeNullField.Length > 0)
                    elemDS.AppendChild(elemDateTimeNullField);
                if (isd.bExecuteCommand)
                    elemDS.AppendChild(elemRunCommand);

                elemDS.AppendChild(elemType);
                if (isd.DSType == DataSourceTypes.DS_InternalMerged)
                    elemDS.AppendChild(elemTables);
                elemDS.AppendChild(elemCurr);

                elemDS.AppendChild(elemResults);
                if (elemSearchFd != null) elemDS.AppendChild(elemSearchFd);

                if (isd.sFunction.Length > 0)
                {
                    XmlElement elemFunc = xml.CreateElement("Function");
                    elemFunc.InnerText = isd.sFunction;
                    elemDS.AppendChild(elemFunc);
                }

                logger.InfoFormat("Found {0} params", isd.Params.Count);
                if ((isd.Params != null) && (isd.Params.Count > 0))
                {
                    XmlElement elemParams = xml.CreateElement("Params");
                    foreach (ParamDefinition param in isd.Params)
                    {
                        XmlElement elemParam = xml.CreateElement("Param");

                        elemParam.InnerText = param.Example;

                        XmlAttribute attrName = xml.CreateAttribute("Name");
                        attrName.InnerText = param.Name;
                        XmlAttribute attrType = xml.CreateAttribute("Type");
                        attrType.InnerText = param.Type;
                        XmlAttribute attrDesc = xml.CreateAttribute("Description");
                        attrDesc.InnerText = param.Description;

                        // Attributes are appended in the order Type, Name, Description. The
                        // example value becomes the element text.
                        elemParam.Attributes.Append(attrType);
                        elemParam.Attributes.Append(attrName);
                        elemParam.Attributes.Append(attrDesc);

                        elemParams.AppendChild(elemParam);
                    }
                    elemDS.AppendChild(elemParams);
                }
                if (isd.viewCharts != null && isd.viewCharts.Count > 0)
                {
                    XmlElement elemCharts = xml.CreateElement("Views");
                    if (isd.viewCharts != null)
                    {
                        logger.InfoFormat("Found {0} viewCharts", isd.viewCharts.Count);
                        foreach (ViewChartDefinition vChart in isd.viewCharts)
                        {
                            XmlElement elemChart = xml.CreateElement("Chart");
                            FillInChartNodes(elemChart, vChart);
                            elemCharts.AppendChild(elemChart);
                        }
                    }

                    elemDS.AppendChild(elemCharts);
                }

                if (isd.Newsletter != null)
                {
                    XmlElement elemNL = xml.CreateElement("Newsletter");
                    if (isd.Newsletter != null)
                    {
                        logger.Info("Processing newsletter");
                        XmlElement elemNLName = xml.CreateElement("Name");
                        XmlElement elemNLId = xml.CreateElement("Id");
                        XmlElement elemTemplate = xml.CreateElement("Template");
                        XmlElement elemHyperlink = xml.CreateElement("Hyperlink");

                        elemNLName.InnerText = isd.Newsletter.Name;
                        elemNLId.InnerText = isd.Newsletter.Id;
                        elemTemplate.InnerText = isd.Newsletter.Template;
                        elemHyperlink.InnerText = isd.Newsletter.ExampleHyperLink;

                        elemNL.AppendChild(elemNLName);
                        elemNL.AppendChild(elemNLId);
                        elemNL.AppendChild(elemTemplate);
                        elemNL.AppendChild(elemHyperlink);
                    }
                    elemDS.AppendChild(elemNL);
                }
                elemDataSources.AppendChild(elemDS);
            }
            logger.Info("SaveXmlConfig complete");
        }

        /// <summary>
        /// Each chart property becomes a child element only when non-empty, in the fixed order
        /// below. An empty value is dropped rather than written empty. Every property must be
        /// non-null.
        /// </summary>
        private void FillInChartNodes(XmlElement xeChart, ViewChartDefinition vChart)
        {
            if (vChart.Name.Length > 0)
            {
                XmlElement elemNm = xml.CreateElement("Name");
                elemNm.InnerText = vChart.Name;
                xeChart.AppendChild(elemNm);
            }
            if (vChart.Type.Length > 0)
            {
                XmlElement elemTp = xml.CreateElement("Type");
                elemTp.InnerText = vChart.Type;
                xeChart.AppendChild(elemTp);
            }
            if (vChart.Chosen.Length > 0)
            {
                XmlElement elemCh = xml.CreateElement("Chosen");
                elemCh.InnerText = vChart.Chosen;
                xeChart.AppendChild(elemCh);
            }
            if (vChart.XField.Length > 0)
            {
                XmlElement elemX = xml.CreateElement("XField");
                elemX.InnerText = vChart.XField;
                xeChart.AppendChild(elemX);
            }
            if (vChart.Selected.Length > 0)
            {
                XmlElement elemSel = xml.CreateElement("Selected");
                elemSel.InnerText = vChart.Selected;
                xeChart.AppendChild(elemSel);
            }
            if (vChart.YStep.Length > 0)
            {
                XmlElement elemStep = xml.CreateElement("YStep");
                elemStep.InnerText = vChart.YStep;
                xeChart.AppendChild(elemStep);
            }
            if (vChart.Colour.Length > 0)
            {
                XmlElement elemCl = xml.CreateElement("Colour");
                elemCl.InnerText = vChart.Colour;
                xeChart.AppendChild(elemCl);
            }
            if (vChart.ShowTitle.Length > 0)
            {
                XmlElement elemST = xml.CreateElement("ShowTitle");
                elemST.InnerText = vChart.ShowTitle;
                xeChart.AppendChild(elemST);
            }
            if (vChart.ShowLegend.Length > 0)
            {
                XmlElement elemSL = xml.CreateElement("ShowLegend");
                elemSL.InnerText = vChart.ShowLegend;
                xeChart.AppendChild(elemSL);
            }
            if (vChart.Filter.Length > 0)
            {
                XmlElement elemFlt = xml.CreateElement("Filter");
                elemFlt.InnerText = vChart.Filter;
                xeChart.AppendChild(elemFlt);
            }
            if (vChart.Title.Length > 0)
            {
                XmlElement elemTtl = xml.CreateElement("Title");
                elemTtl.InnerText = vChart.Title;
                xeChart.AppendChild(elemTtl);
            }
            if (vChart.Size.Length > 0)
            {
                XmlElement elemSz = xml.CreateElement("Size");
                elemSz.InnerText = vChart.Size;
                xeChart.AppendChild(elemSz);
            }
            if (vChart.BandMin.Length > 0)
            {
                XmlElement elemBm = xml.CreateElement("BandMin");
                elemBm.InnerText = vChart.BandMin;
                xeChart.AppendChild(elemBm);
            }
            if (vChart.BandMax.Length > 0)
            {
                XmlElement elemBm = xml.CreateElement("BandMax");
                elemBm.InnerText = vChart.BandMax;
                xeChart.AppendChild(elemBm);
            }
            if (vChart.Pic.Length > 0)
            {
                XmlElement elemPic = xml.CreateElement("Pic");
                elemPic.InnerText = vChart.Pic;
                xeChart.AppendChild(elemPic);
            }
            if (vChart.NoBorder.Length > 0)
            {
                XmlElement elemNBdr = xml.CreateElement("NoBorder");
                elemNBdr.InnerText = vChart.NoBorder;
                xeChart.AppendChild(elemNBdr);
            }
            if (vChart.AxisFontSize.Length > 0)
            {
                XmlElement elemAxisSz = xml.CreateElement("AxisFontSize");
                elemAxisSz.InnerText = vChart.AxisFontSize;
                xeChart.AppendChild(elemAxisSz);
            }
            if (vChart.Simplify.Length > 0)
            {
                XmlElement elemSmpl = xml.CreateElement("Simplify");
                elemSmpl.InnerText = vChart.Simplify;
                xeChart.AppendChild(elemSmpl);
            }
            if (vChart.ShowGrid.Length > 0)
            {
                XmlElement elemGr = xml.CreateElement("ShowGrid");
                elemGr.InnerText = vChart.ShowGrid;
                xeChart.AppendChild(elemGr);
            }
        }

        /// <summary>
        /// Adds a new iShareDataSource item into the XML config file.
        /// </summary>
        public void AddDataSource()
        {
            //Creating the iShareDataSource item
            iShareDataSource isd = new iShareDataSource();
            // The source is added to the collection as well as to the XML. The XML node holds only
            // Name and DisplayName; every other setting is written by the next save, which
            // regenerates each DataSource from the collection.
            iShareDataSources.Add(isd);
            isd.sName = "Sample_DataSource";
            isd.sDisplayName = "Sample DataSource Added - by Jordan";
            //Generating and adding it to configuration file
            XmlNode elemIDS = GenerateXml(isd);
            // The indexer gives null when there is no DataSources element, and AppendChild on it
            // then throws.
            GetXMLNodes(KeyDataSources)[0].AppendChild(elemIDS);
        }

        /// <summary>
        /// Adds a new iShareDataSource item into the XML config file.
        /// </summary>
        public void AddDataSource(iShareDataSource ishareDs)
        {
            // Duplicates are judged by sDisplayName through the collection's indexer. sName is not
            // checked.
            if (iShareDataSources[ishareDs.sDisplayName] != null)
                throw new iShareDataException("Cannot add new iShareData datasource. A datasource of the same name already exists!");
            iShareDataSources.Add(ishareDs);
            //Generating and adding it to configuration file
            XmlNode elemIDS = GenerateXml(ishareDs);
            GetXMLNodes(KeyDataSources)[0].AppendChild(elemIDS);
        }
        /// <summary>
        /// Removes a certain DataBase item given its name, and clean the datasource
        /// </summary>
        /// <param name="dsName">DataSource name</param>
        public void RemoveDataSource(string dsName)
        {
            //Remove it from the collection
            int i = 0;
            // Only the first entry with a matching sDisplayName is removed. The break stops the
            // enumeration right after the removal.
            foreach (iShareDataSource isd in iShareDataSources)
            {
                if (isd.sDisplayName == dsName)
                {
                    iShareDataSources.RemoveAt(i);
                    break;
                }
                i++;
            }
            //Remove it from the XML
            XmlNodeList nodes = GetXMLNodes(KeyDataSources);
            // The XML node is matched by its Name child, while the collection entry above is
            // matched by sDisplayName. The name is quoted so that any apostrophes or double
            // quotes in it remain part of the XPath literal.
            string key = KeyDataSource.Replace("'{0}'", XPathLiteral(dsName));
            XmlNode delNode = xml.SelectSingleNode(key);
            // Only the first matching node is removed, and a missing node is ignored.
            if (delNode != null) nodes[0].RemoveChild(delNode);
        }

        private static string XPathLiteral(string value)
        {
            if (!value.Contains("'")) return "'" + value + "'";
            if (!value.Contains("\"")) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }
        /// <summary>
        /// Removes all DataBase items.
        /// </summary>
        public void RemoveAllDataSources()
        {
            iShareDataSources.Clear();
            // RemoveAll on the DataSources element also drops its Groupings. isdGroups is left
            // untouched, so the groups are written again on the next save.
            GetXMLNodes(KeyDataSources)[0].RemoveAll();
        }

        /// <summary>
        /// Gets a copy of iShareDataSource object given its name.
        /// </summary>
        /// <param name="name">Display name of the datasource</param>
        /// <returns>iShareData datasource definition</returns>
        public iShareDataSource GetDataSource(string name)
        {
            // The source is looked up through the collection's indexer by display name.
            return iShareDataSources[name];
        }
        /// <summary>
        /// Gets the index of the DataSource object given its display name.
        /// </summary>
        /// <param name="name">Display name of the datasouce</param>
        /// <returns>iShareData objects index, if not found, returns -1.</returns>
        public int GetDataSourceIndex(string name)
        {
            // This returns the first match by sDisplayName, or -1 when there is none.
            int i = 0;
            foreach (iShareDataSource isd in iShareDataSources)
            {
                if (isd.sDisplayName == name) return i;
                i++;
            }
            //Not found.
            return -1;
        }
        /// <summary>
        /// Gets a XML node list object given its Xpath in the document
        /// </summary>
        /// <param name="xmlKey">XML key</param>
        /// <returns></returns>
        private XmlNodeList GetXMLNodes(string xmlKey)
        {
            try
            {
                // The keys are absolute XPaths, so the context node does not affect the result. No
                // match gives an empty list, not null. A document with no root leaves
                // DocumentElement null, and that failure, like a bad XPath, surfaces as an
                // XmlOperation iShareDataException.
                return xml.DocumentElement.SelectNodes(xmlKey);
            }
            catch (Exception e)
            {
                throw new iShareDataException("GetXMLNodes - Key value: '" + xmlKey + "' :" + sConfigFilePath,
                    iShareDataException.Types.XmlOperation, e);
            }
        }

        /// <summary>
        /// Gets the XML node value
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        private string GetXMLNodeValue(string KeyValue)
        {
            // This returns "" for a missing element and for any error, including a document with
            // no root. Callers cannot tell an absent value from an empty one. Only the first
            // match's InnerText is used.
            string sValue = "";
            try
            {
                XmlNodeList nodes = GetXMLNodes(KeyValue);
                if (nodes.Count == 0)
                    return sValue;
                else
                    sValue = nodes.Item(0).InnerText;
            }
            catch { }

            return sValue;
        }
        /// <summary>
        /// Sets a XML node value given the Xpath nad the node value
        /// </summary>
        /// <param name="xpath">XML path</param>
        /// <param name="value">XML node value</param>
        private void SetXMLNodeValue(string xpath, string value)
        {
            try
            {
                XmlNodeList nodes = GetXMLNodes(xpath);
                XmlNode parent = nodes.Count == 0 ? null : nodes[0].ParentNode;
                // An empty value deletes the element instead of writing it empty, so reading it
                // back gives "".
                if (value == "")
                {
                    //delete the node if the node value is blank
                    if (nodes.Count > 0)
                        parent.RemoveChild(nodes[0]);
                }
                else if (nodes.Count == 0)
                {
                    //if the node does not exist create it
                    string cdataName = xpath.Substring(xpath.LastIndexOf("/") + 1);
                    // For "/iShareData/iShareDataBase/MaxQueryTimes", the new element is
                    // "MaxQueryTimes" under "/iShareData/iShareDataBase". If that parent is
                    // missing as well, nothing is written and no error is raised.
                    string parentName = xpath.Substring(0, xpath.LastIndexOf("/"));
                    XmlNodeList parentNodeList = GetXMLNodes(parentName);
                    if (parentNodeList.Count > 0)
                    {
                        XmlElement elemCDATA = xml.CreateElement(cdataName);
                        // The value is written as plain text, not CDATA as the DSN is.
                        elemCDATA.InnerText = value;
                        parentNodeList[0].AppendChild(elemCDATA);
                    }
                }
                else
                    //else update the node
                    nodes.Item(0).InnerText = value;
            }
            catch (Exception e)
            {
                throw new iShareDataException("Error when setting Xml node value: " + sConfigFilePath + ":" + xpath, iShareDataException.Types.XmlOperation, e);
            }
        }
        /// <summary>
        /// Generate a XML node given the iShareDataSource item (for NEW items only)
        /// </summary>
        /// <param name="ishareDs">iShareDataSource item</param>
        /// <returns>XmlElement with ISD item</returns>
        private XmlElement GenerateXml(iShareDataSource ishareDs)
        {
            // Only Name and DisplayName are set here. The full node is produced when
            // saveXmlContent rebuilds the document.
            XmlElement node = xml.CreateElement("DataSource");
            XmlElement name = xml.CreateElement("Name");
            name.InnerText = ishareDs.sName;
            XmlElement disp = xml.CreateElement("DisplayName");
            disp.InnerText = ishareDs.sDisplayName;
            node.AppendChild(name);
            node.AppendChild(disp);
            return node;
        }
    }
}
