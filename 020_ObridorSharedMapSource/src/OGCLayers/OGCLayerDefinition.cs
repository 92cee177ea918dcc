using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using Obridor.Shared.Core;
using static Obridor.Shared.Core.GeometryTables;
using Obridor.Shared.Config;
using Obridor.Shared.DbConnection;
using Obridor.Shared.MapSource.Layers;
using System.Text.RegularExpressions;
using static Obridor.Shared.Core.Security;

namespace Obridor.Shared.MapSource.OGCLayers
{
    /// <summary>
    /// Definition of an OGC layer
    /// </summary>
    public class OGCLayerDefinition : BaseLayerDefinition
    {
        public SerializableDictionary<string, XElement> WorkflowConnections { get; private set; } = new SerializableDictionary<string, XElement>();

        private XmlNode _sld;
        
        /// <summary>
        /// Type of the geometric features
        /// </summary>
        [XmlIgnore]
        public GeometryTypeEnum GeometryType { get; private set; }

        /// <summary>
        /// Whether each feature is a multi-feature type
        /// </summary>
        [XmlIgnore]
        public bool GeometryIsMulti { get; private set; }
        public string UniqueName
        {
            get
            {
                if (this.MapSource != null)
                {
                    string appPoolName = System.Environment.GetEnvironmentVariable("APP_POOL_ID");
                    string name = this.MapSource.SafeName;
                    // For example, pool "P", SafeName "m" and layer "roads" give "P--m--roads".
                    // When APP_POOL_ID is unset, the first part is empty.
                    return string.Format("{0}--{1}--{2}", appPoolName, name, LayerName);
                }
                else return null;
            }
        }

        #region config

        public ThematicInfo Thematic;

        public string GeometryField = string.Empty;
        public string GeometrySource = string.Empty;
        public string Filter = string.Empty;
        public string FilterType = "OGC";
        public string DefaultQuery = string.Empty;
        private string _DSN = "";
        public string DataConn = string.Empty;
        private bool _DSNChanged = false;

        public string Abstract = "";
        public string KeywordList = "";

        protected List<string> _aggregateFields = new List<string>();

        public SqlQueryUtils.SqlTypeEnum SourceType = SqlQueryUtils.SqlTypeEnum.UNKNOWN;
        public string DataSQL = string.Empty;
        public string DataUniqueField = string.Empty;
        public string FilteredQuery
        {
            get
            {
                // Only a token filter is combined with the query, and only when FilterType is
                // exactly "token" in lower case. For example, DefaultQuery "query(x)" and Filter
                // "filter(y)" give "query(x).filter(y)". An OGC filter is not part of this value.
                if (FilterType == "token" && !string.IsNullOrEmpty(Filter))
                {
                    if (!string.IsNullOrEmpty(DefaultQuery))
                        return string.Join("."
                            , DefaultQuery, Filter);
                    else return Filter;
                }
                else
                    return DefaultQuery;
            }
        }

        public string[] AggregateFields
        {
            // Both the getter and the setter copy the list, so callers never share the internal
            // one. Setting null throws.
            get {return _aggregateFields.ToArray();}
            set
            {
                _aggregateFields = new List<string>(value);
            }
        }

        public XmlNode SLD
        {
            get
            {
                // The default style is built once per geometry type and cached. For UNKNOWN no
                // default exists, so the getter returns null and builds again on every access.
                if (_sld == null)
                {
                    string strSLD = "";
                    switch (GeometryType)
                    {
                        case GeometryTypeEnum.Point:
                            strSLD = @"<FeatureTypeStyle><Rule><Name>.</Name><PointSymbolizer><Graphic><Mark><WellKnownName>square</WellKnownName><Fill><CssParameter name=""fill"">#000000</CssParameter><CssParameter name=""fill-opacity"">1</CssParameter></Fill></Mark><Size>7</Size><Rotation>0</Rotation></Graphic></PointSymbolizer></Rule></FeatureTypeStyle>";
                            break;
                        case GeometryTypeEnum.LineString:
                            strSLD = @"<FeatureTypeStyle><Rule><Name>.</Name><LineSymbolizer><Stroke><CssParameter name=""stroke"">#000000</CssParameter><CssParameter name=""stroke-width"">4</CssParameter><CssParameter name=""stroke-opacity"">1</CssParameter></Stroke></LineSymbolizer><LineSymbolizer><Stroke><CssParameter name=""stroke"">#FFFFFF</CssParameter><CssParameter name=""stroke-width"">2</CssParameter><CssParameter name=""stroke-opacity"">1</CssParameter></Stroke></LineSymbolizer></Rule></FeatureTypeStyle>";
                            break;
                        case GeometryTypeEnum.Polygon:
                            strSLD = @"<FeatureTypeStyle><Rule><Name>.</Name><PolygonSymbolizer><Fill><CssParameter name=""fill"">#FFFFFF</CssParameter><CssParameter name=""fill-opacity"">1</CssParameter></Fill><Stroke><CssParameter name=""stroke"">#000000</CssParameter><CssParameter name=""stroke-width"">2</CssParameter><CssParameter name=""stroke-opacity"">1</CssParameter></Stroke></PolygonSymbolizer></Rule></FeatureTypeStyle>";
                            break;
                    }
                    if (!string.IsNullOrEmpty(strSLD))
                    {
                        XmlDocument oXD = new XmlDocument();
                        oXD.LoadXml(strSLD);
                        // The cached value is the document node, not the FeatureTypeStyle element.
                        _sld = oXD.SelectSingleNode("/");
                    }
                }
                return _sld;
            }
            set
            {
                _sld = value;
            }
        }

        #endregion config


        #region constructors
        /// <summary>
        /// Basic constructor
        /// </summary>
        public OGCLayerDefinition() : base()
        {
            // Starting from UNKNOWN, not multi, means there is no default SLD until a geometry
            // type is set.
            SetGeometryDefinitionFromString("unknown");
        }

        public OGCLayerDefinition(MapSourceConfig msc) : base(msc)
        {
            SetGeometryDefinitionFromString("unknown");
        }

        public OGCLayerDefinition(bool newLayer)
        {
            _isNewLayer = newLayer;
            SetGeometryDefinitionFromString("unknown");
        }
        #endregion constructors


        #region properties

        public string DSN
        {
            get { return _DSN; }
            set
            {
                _DSN = value;
            }
        }

        public bool DSNChanged
        {
            get
            {
                return _DSNChanged;
            }
        }
        
        #endregion
        public void SetSourceType()
        {
            // A simple schema.table query is looked up in the database, and an unknown table gives
            // UNKNOWN. Any other statement is treated as plain SQL. Without a MapSource the table is
            // not looked up, giving UNKNOWN.
            var schemaTable = SqlQueryUtils.GetSchemaTableFromSimpleQuery(DataSQL);
            if (!string.IsNullOrEmpty(schemaTable))
            {

                GeometryTable gt = MapSource == null ? null : SqlQueryUtils.GetTable(GetPostgresConnectionString(WorkflowConnections,DSN,MapSource.Version), schemaTable);
                if (gt != null)
                    SourceType = gt.TableType;
                else SourceType = SqlQueryUtils.SqlTypeEnum.UNKNOWN;
            }
            else SourceType = SqlQueryUtils.SqlTypeEnum.SQL;
        }

        /// <summary>
        /// Load Layer definition
        /// </summary>
        /// <param name="oNodeList"></param>
        public override void Load(XmlNodeList oNodeList)
        {
            base.Load(oNodeList);
            // The connection list is reloaded from the workflow settings on every Load, before the
            // Data section needs it.
            WorkflowConnections = LoadWorkflowConnections();

            foreach (XmlNode xmlNode in oNodeList)
            {
                if (xmlNode.Name == "OWS")
                {
                    foreach (XmlNode child in xmlNode.ChildNodes)
                    {
                        switch (child.Name)
                        {
                            case "Geometry":
                                #region Geometry
                                // The geometry is read only when Field is present, and then Type
                                // must be present too. An empty Field becomes "wkb_geometry", and
                                // multi is set only by the exact text "True".
                                if (child.SelectSingleNode("Field") != null)
                                {
                                    GeometryField = child.SelectSingleNode("Field").InnerXml.Trim();
                                    if (string.IsNullOrEmpty(GeometryField))
                                        GeometryField = "wkb_geometry";
                                    if (child.SelectSingleNode("Source") != null)
                                    {
                                        string source = child.SelectSingleNode("Source").InnerXml.Trim();
                                        if (!string.IsNullOrEmpty(source))
                                            GeometrySource = source;
                                    }
                                    string geometryTypeName = child.SelectSingleNode("Type").InnerXml.Trim();
                                    bool geometryIsMulti = false;
                                    if (child.SelectSingleNode("Type").Attributes["multi"] != null)
                                        geometryIsMulti = (child.SelectSingleNode("Type").Attributes["multi"].Value == "True");
                                    SetGeometryDefinition(geometryTypeName, geometryIsMulti);
                                }
                                #endregion Geometry
                                break;
                            case "Data":
                                #region Data
                                // A Connection node is required. When it has no name attribute,
                                // the layer uses "Webservices".
                                if (child.SelectSingleNode("Connection").Attributes["name"] != null)
                                {
                                    _DSN = child.SelectSingleNode("Connection").Attributes["name"].InnerText.Trim();
                                }
                                else
                                {
                                    _DSN = "Webservices";
                                }
                                // A Connection name that is neither "Webservices" nor a known
                                // workflow connection is treated as a raw connection string. It is
                                // matched against the workflow connections by server, port,
                                // database, user and password, and the layer keeps the matching
                                // connection's name, or "" when nothing matches. DSNChanged
                                // records that the value in memory now differs from the file.
                                if (!_DSN.Equals("Webservices", StringComparison.OrdinalIgnoreCase) && !WorkflowConnections.ContainsKey(_DSN))
                                {
                                    //we need to flag that the layer config is different in memory from how it is declared on file
                                    _DSNChanged = true;
                                    //it is a db connection string not yet set up as a workflow connection, so look for a matching workflow connection
                                    if (!WorkflowConnections.ContainsKey(_DSN))
                                    {
                                        XElement element = ConvertConnectionStringToXElement("", _DSN);
                                        var matchingWorkFlowConnection = FindMatchingWorkflowConnection(WorkflowConnections, element);
                                        if (matchingWorkFlowConnection != null)
                                        {
                                            _DSN = matchingWorkFlowConnection.Element("Name").Value;
                                        }
                                        else
                                        {
                                            //if we can't find a matching connection, clear it. Which will lead to layer problems
                                            _DSN = "";
                                        }
                                    }
                                }
                                // The first child's value (for example a CDATA section) is
                                // preferred over InnerText.
                                if (child.SelectSingleNode("SQL").ChildNodes.Count > 0)
                                    DataSQL = child.SelectSingleNode("SQL").ChildNodes[0].Value.Trim();
                                else
                                    DataSQL = child.SelectSingleNode("SQL").InnerText.Trim();
                                // The source type comes from the tableType attribute, or else the
                                // older type attribute, in upper case. A missing attribute
                                // (NullReferenceException) or an unknown name (ArgumentException)
                                // falls back to SetSourceType. That fallback queries the database,
                                // so it relies on the DSN and WorkflowConnections resolved above,
                                // and on MapSource being set.
                                try
                                {
                                    //stored in a tableType attribute
                                    if (child.SelectSingleNode("SQL").Attributes["tableType"] != null)
                                    {
                                        SourceType = (SqlQueryUtils.SqlTypeEnum)Enum.Parse(typeof(SqlQueryUtils.SqlTypeEnum), child.SelectSingleNode("SQL").Attributes["tableType"].Value.ToUpper());
                                    }
                                    else
                                    {
                                        //old style type attribute
                                        SourceType = (SqlQueryUtils.SqlTypeEnum)Enum.Parse(typeof(SqlQueryUtils.SqlTypeEnum), child.SelectSingleNode("SQL").Attributes["type"].Value.ToUpper());
                                    }
                                }
                                catch (ArgumentException) { SetSourceType(); }
                                catch (NullReferenceException) { SetSourceType(); }


                                // Only a Postgres table source can be edited. Views, plain SQL and
                                // UNKNOWN stay read-only.
                                IsEditable = SourceType == SqlQueryUtils.SqlTypeEnum.POSTGRESTABLE;

                                // A UniqueField node is required. An empty value becomes
                                // "ogc_fid".
                                DataUniqueField = child.SelectSingleNode("UniqueField").InnerXml.Trim();
                                if (string.IsNullOrEmpty(DataUniqueField))
                                    DataUniqueField = "ogc_fid";
                                #endregion Data
                                break;
                            case "Filter":
                                if (child.Attributes.GetNamedItem("type") != null && !string.IsNullOrEmpty(child.Attributes.GetNamedItem("type").InnerText))
                                    FilterType = child.Attributes.GetNamedItem("type").InnerText;
                                // The type is compared here without regard to case. A type other
                                // than ogc or token leaves Filter at its earlier value.
                                if (FilterType.ToLower() == "ogc")
                                    Filter = child.InnerXml.Trim();
                                else if (FilterType.ToLower() == "token")
                                    Filter = @"filter(" + child.InnerXml.Trim() + @")";

                                break;
                            case "Query":
                                if (!string.IsNullOrEmpty(child.InnerXml.Trim()))
                                {
                                    string content = child.InnerXml.Trim();
                                    // Nested query(...) wrappers are peeled until none is left and
                                    // then exactly one is put back. For example, "query(query(a))"
                                    // and "a" both become "query(a)".
                                    Match m = Regex.Match(content, @"^query\((?<query>.+?)\)$", RegexOptions.IgnoreCase);
                                    while (m.Success)
                                    {
                                        content = m.Groups["query"].Value;
                                        m = Regex.Match(content, @"^query\((?<query>.+?)\)$", RegexOptions.IgnoreCase);
                                    }
                                    DefaultQuery = @"query(" + content + @")";
                                }
                                break;
                            case "SLD":
                                SLD = child;
                                break;
                        }
                    }
                }
                else if (xmlNode.Name == "Fields")
                {
                    foreach (XmlNode child in xmlNode.ChildNodes)
                    {
                        switch (child.Name)
                        {
                            case "Field":
                                #region Field
                                XmlNode aggAttr = child.Attributes.GetNamedItem("aggregate");
                                // The aggregate flag is read without regard to case. Fields are
                                // appended, so loading again adds duplicates.
                                if (aggAttr != null && !string.IsNullOrEmpty(aggAttr.InnerText.Trim()) && aggAttr.InnerText.Trim().ToLower() == "true")
                                    _aggregateFields.Add(child.InnerText.Trim());
                                #endregion Field
                                break;
                        }
                    }
                } 
                else if (xmlNode.Name == "Thematic")
                {
                    Thematic = new ThematicInfo();
                    Thematic.Load(xmlNode.ChildNodes);
                }
                else if (xmlNode.Name == "Abstract")
                {
                    // Abstract takes the node's own value, or else its first child's value.
                    if (xmlNode.Value != null) Abstract = xmlNode.Value;
                    else if (xmlNode.ChildNodes.Count > 0) Abstract = xmlNode.ChildNodes[0].Value;
                }
                else if (xmlNode.Name == "KeywordList")
                {
                    if (xmlNode.Value != null) KeywordList = xmlNode.Value;
                    else if (xmlNode.ChildNodes.Count > 0) KeywordList = xmlNode.ChildNodes[0].Value;
                }
            }
        }
        public static SerializableDictionary<string, XElement> LoadWorkflowConnections()
        {
            SerializableDictionary<string, XElement> connections = new SerializableDictionary<string, XElement>();
            connections.Clear();
            XDocument oDoc = XDocument.Load(App.Config.Workflow.Settings);
            // The elements are copied into a list before the loop adds Port children to them, so
            // the enumeration does not walk the tree while it changes.
            foreach (XElement element in new List<XElement>(oDoc.Descendants("Connections").Elements()))
            {
                string name = element.Element("Name").Value;
                if (element.Element("Type").Value.Equals("Postgres", StringComparison.OrdinalIgnoreCase))
                {
                    // The default port 5432 is written into the shared element itself, so every
                    // later connection string sees it. Only Postgres connections are kept. Entries
                    // without a name are skipped, and for a repeated name the first entry wins.
                    if (element.Element("Port") == null)
                        element.Add(new XElement("Port", "5432")); //a blank connection can be added by QML without port set and without this
                    else if (string.IsNullOrEmpty(element.Element("Port").Value))
                        element.Element("Port").Value = "5432";
                    if (!string.IsNullOrEmpty(name) && !connections.ContainsKey(name))
                    {
                        connections.Add(name, element);
                    }
                }
            }
            return connections;
        }
        public static XElement ConvertConnectionStringToXElement(string name, string connectionString)
        {
            string type = "Postgres";
            string server = "";
            string port = "5432";
            string database = "";
            string username = "";
            string password = "";

            // Entries are split on ';' and then '='. Keys are matched without regard to case but
            // are not trimmed, and a value holding '=' is kept whole. For example,
            // "Server=db1;Port=5433;Database=gis;User Id=u;Password=p" gives Server db1, Port
            // 5433, Database gis, Username u and Password p.
            string[] connStringEntries = connectionString.Split(";".ToCharArray());
            foreach (string connStringEntry in connStringEntries)
            {
                string[] keyValue = connStringEntry.Split(new[] { '=' }, 2);
                switch (keyValue[0].ToLower())
                {
                    case "data source":
                    case "server":
                    case "host":
                        server = (keyValue.Length > 1) ? keyValue[1].Trim() : "";
                        break;
                    case "location":
                    case "database":
                        database = (keyValue.Length > 1) ? keyValue[1].Trim() : "";
                        break;
                    case "username":
                    case "user id":
                        username = (keyValue.Length > 1) ? keyValue[1].Trim() : "";
                        break;
                    case "password":
                        password = (keyValue.Length > 1) ? keyValue[1].Trim() : "";
                        break;
                    case "port":
                    case "extended properties":
                        // An "extended properties" value is read as the port, with its surrounding
                        // quotes removed. An empty value falls back to 5432.
                        port = (keyValue.Length > 1) ? keyValue[1].Trim().Trim("\"".ToCharArray()) : "5432";
                        if (string.IsNullOrEmpty(port))
                            port = "5432";
                        break;
                }
            }

            XDocument oConnection = new XDocument();
            oConnection.Add(new XElement("Connection"
                , new XElement("Name", name)
                , new XElement("Type", type)
                , new XElement("Server", server)
                , new XElement("Database", database)
                , new XElement("Username", username)
                , new XElement("Password", password)
                , new XElement("Port", port)
                ));
            return oConnection.Root;
        }
        public static string GetDataShareConnectionString()
        {
            //handle ishare old stylelayers
            string connStr = ObridorPGDBConnectionHelper.IShareDataBaseConnectionString;
            // The legacy data connection string must be configured, or loading the layer fails.
            if (string.IsNullOrEmpty(connStr))
                throw new Exception("iShare database connection not found when loading layer");
            return connStr;
        }

        private static XElement FindMatchingWorkflowConnection(Dictionary<string, XElement> workflowConnections, XElement element)
        {
            string server   = (element.Element("Server") != null) ? element.Element("Server").Value : "";
            string port     = (element.Element("Port") != null) ? element.Element("Port").Value : "";
            string database = (element.Element("Database") != null) ? element.Element("Database").Value : "";
            string username = (element.Element("Username") != null) ? element.Element("Username").Value : "";
            string password = (element.Element("Password") != null) ? element.Element("Password").Value : "";

            foreach (XElement connection in workflowConnections.Values)
            {
                string workflowServer   = (connection.Element("Server") != null)   ? connection.Element("Server").Value : "";
                string workflowPort     = (connection.Element("Port") != null)     ? connection.Element("Port").Value : "";
                string workflowDatabase = (connection.Element("Database") != null) ? connection.Element("Database").Value : "";
                string workflowUsername = (connection.Element("Username") != null) ? connection.Element("Username").Value : "";
                string workflowPassword = (connection.Element("Password") != null) ? connection.Element("Password").Value : "";

                // Server and port are compared without regard to case; database, user and password
                // must match exactly. A missing element counts as "". The first match in
                // dictionary order is returned.
                if (workflowServer.Equals(server, StringComparison.OrdinalIgnoreCase)
                    && workflowPort.Equals(port, StringComparison.OrdinalIgnoreCase)
                    && workflowDatabase.Equals(database, StringComparison.Ordinal)
                    && workflowUsername.Equals(username, StringComparison.Ordinal)
                    && workflowPassword.Equals(password, StringComparison.Ordinal))
                {
                    return connection;
                }
            }
            return null;
        }

        public static void AddConnectionToWorkflow(XElement element)
        {
            XDocument oDoc = XDocument.Load(App.Config.Workflow.Settings);
            // The document root must be a Connections element, since Element looks only at the
            // root. Loading, on the other hand, searches Connections at any depth.
            oDoc.Element("Connections").Add(element);
            oDoc.Save(App.Config.Workflow.Settings);
        }

        /// <summary>
        /// This returns the database name if it is free, else the first free name from name_0 to
        /// name_999, e.g. "gis" becomes "gis_0". It returns "" when all 1000 are taken.
        /// </summary>
        public static string GenerateNewConnectionName(Dictionary<string, XElement> workflowConnections, XElement element)
        {
            string name = element.Element("Database").Value;
            if (!workflowConnections.ContainsKey(name))
            {
                return name;
            }
            string format = string.Format("{0}_{{0}}", name);
            for (int i = 0; i < 1000; i++)
            {
                string newName = string.Format(format, i);
                if (!workflowConnections.ContainsKey(newName))
                {
                    return newName;
                }
            }
            return "";
        }

        public static string GetMapserverConnectionString(Dictionary<string, XElement> workflowConnections, string dsn, int mapsourceVersion)
        {
            dsn = HandleOldVersion(workflowConnections, dsn, mapsourceVersion);
            // An unknown connection name gives an empty string instead of throwing.
            if (!workflowConnections.ContainsKey(dsn))
            {
                return string.Empty;
            }
            XElement element = workflowConnections[dsn];
            return GetConnectionString(
                "host"
                , "port"
                , "dbname"
                , "application_name"
                , "user"
                , "password"
                , " "
                , element
                , "Mapserver"
                );
        }

        public static string GetPostgresConnectionString(Dictionary<string, XElement> workflowConnections, string dsn, int mapsourceVersion)
        {
            dsn = HandleOldVersion(workflowConnections, dsn, mapsourceVersion);
            if (!workflowConnections.ContainsKey(dsn))
            {
                return string.Empty;
            }
            XElement element = workflowConnections[dsn];
            return GetConnectionString(
                "Server"
                , "Port"
                , "Database"
                , "ApplicationName"
                , "User ID"
                , "Password"
                , ";"
                , element
                );
        }

        private static string HandleOldVersion(Dictionary<string, XElement> workflowConnections, string connectionName, int mapsourceVersion)
        {
            // Before map source version 604, the name "DataShare" refers to the "Webservices"
            // connection, but only when that connection exists.
            if (connectionName == "DataShare" && mapsourceVersion < 604 && workflowConnections.ContainsKey("Webservices"))
            {
                connectionName = "Webservices";
            }

            return connectionName;
        }

        private static string GetConnectionString(string server, string port, string db, string app, string user, string pass, string sep, XElement connection)
        {
                // Unless a name is passed, the connection reports the AppDomain's friendly name as
                // its application name.
                return GetConnectionString(server, port, db, app, user, pass, sep, connection, AppDomain.CurrentDomain.FriendlyName);
        }

        private static string GetConnectionString(string server, string port, string db, string app, string user, string pass, string sep, XElement connection,string applicationName)
        {
            string password = connection.Element("Password").Value;
            List<string> aliases = new List<string>();
            aliases.Add(server);
            aliases.Add(port);
            aliases.Add(db);
            aliases.Add(app);
            aliases.Add(user);
            // The password pair is left out when the password is empty or is the two-character
            // text "". The format then has five placeholders, and the password argument is not
            // used.
            if (!string.IsNullOrEmpty(password) && "\"\"" != password)
            {
                aliases.Add(pass);
            }
            string[] array = new string[aliases.Count];
            for (int i = 0; i < array.Length; i++)
            {
                // Each alias becomes a numbered placeholder, e.g. "host={0}". Joined with " ", the
                // Mapserver form reads "host={0} port={1} dbname={2} application_name={3} user={4}
                // password={5}". The placeholder numbers follow the order of the Format arguments
                // below.
                array[i] = string.Format("{0}={{{1}}}", aliases[i], i);
            }
            string text = string.Join(sep, array);
            int portVal = 5432;
            if (connection.Element("Port") != null &&
                !string.IsNullOrEmpty(connection.Element("Port").Value))
            {
                // A missing, empty or non-numeric Port gives 5432.
                if (int.TryParse(connection.Element("Port").Value, out var parsedPort)) portVal = parsedPort;
            }
            return string.Format(text
              , connection.Element("Server").Value
              , portVal
              , connection.Element("Database").Value
              , applicationName
              , connection.Element("Username").Value
              , password);
        }

        #region statics

        public static OGCLayerDefinition LayerFromXML(string xml)
        {
            XmlDocument oXD = XmlUtils.CreateXmlDocument(xml);
            OGCLayerDefinition oLayer = new OGCLayerDefinition();
            XmlNodeList oNL = oXD.SelectNodes("/Layer");
            oLayer.Load(oNL);

            return oLayer;
        }

        public void SetGeometryDefinition(string geometryName, bool isMulti)
        {
            GeometryTypeEnum geometryType = GeometryTypeEnum.UNKNOWN;
            try
            {
                geometryType = (GeometryTypeEnum)Enum.Parse(typeof(GeometryTypeEnum), geometryName, true);
            }
            catch (ArgumentException)
            {
            }
            SetGeometryDefinition(geometryType, isMulti);
        }

        public void SetGeometryDefinitionFromString(string geometryName)
        {
            GeometryTypeEnum geometryType = GeometryTypeEnum.UNKNOWN;
            bool isMulti = false;
            if (geometryName.EndsWith("point", StringComparison.InvariantCultureIgnoreCase))
            {
                geometryType = GeometryTypeEnum.Point;
            }
            else if (geometryName.EndsWith("line", StringComparison.InvariantCultureIgnoreCase))
            {
                geometryType = GeometryTypeEnum.LineString;
            }
            else if (geometryName.EndsWith("polygon", StringComparison.InvariantCultureIgnoreCase))
            {
                geometryType = GeometryTypeEnum.Polygon;
            }
            if (geometryType != GeometryTypeEnum.UNKNOWN && geometryName.StartsWith("multi", StringComparison.InvariantCultureIgnoreCase))
            {
                isMulti = true;
            }
            SetGeometryDefinition(geometryType, isMulti);
        }

        public virtual void SetGeometryDefinition(Obridor.Shared.Core.GeometryTables.GeometryTypeEnum type, bool isMulti)
        {
            string symboliserName = "";
            GeometryType = type;
            GeometryIsMulti = isMulti;
            if (GeometryType == GeometryTypeEnum.Point)
                symboliserName = "PointSymbolizer";
            else if (GeometryType == GeometryTypeEnum.LineString)
                symboliserName = "LineSymbolizer";
            else if (GeometryType == GeometryTypeEnum.Polygon)
                symboliserName = "PolygonSymbolizer";
            // For a Point, LineString or Polygon type, an SLD that lacks that type's symbolizer
            // element is dropped, so the getter rebuilds the default for the new type. For UNKNOWN
            // the name is "", which every SLD contains, so nothing is dropped. Within OWS, an SLD
            // element read before Geometry can therefore be discarded, while one read after it is
            // always kept.
            if (SLD != null && !SLD.OuterXml.Contains(symboliserName))
                SLD = null; //reset the SLD 
        }

        /// <summary>
        /// Returns the WFS query for this layer (wrapped to filter out by the specified viewparams
        /// </summary>
        /// <param name="viewParams"></param>
        /// <returns></returns>
        public string GetViewParamsSQL(List<string> viewParams)
        {
            // The caller's list is changed in place, with ##GeometryField## replaced by the
            // geometry column. The list should not be empty, or WHERE has no condition.
            for (int i = 0; i < viewParams.Count; i++)
                viewParams[i] = viewParams[i].Replace("##GeometryField##", GeometryField);

            string query = SqlQueryUtils.IsQueryNotValidTable(DataConn, DataSQL) ? DataSQL : string.Format("SELECT * FROM {0}",DataSQL);
            if(SourceType != SqlQueryUtils.SqlTypeEnum.SQL)
                query = string.Format("SELECT * FROM {0}", query);
            // For viewParams ["a=1","b=2"] and query Q, this gives "(SELECT * FROM (SELECT * FROM
            // (Q) viewparams_inner) viewparams_outer WHERE a=1 AND b=2)".
            string result = string.Format("(SELECT * FROM (SELECT * FROM ({0}) viewparams_inner) viewparams_outer WHERE {1})"
            , query //innermost 
            , string.Join(" AND ", viewParams.ToArray())
            ); 

            return result;
        }
        #endregion statics
    }

    /// <summary>
    /// Collection 
    /// </summary>
    public class OGCLayersCollection : Collection<OGCLayerDefinition>
    {
        private static readonly log4net.ILog timerLog =
            log4net.LogManager.GetLogger("OGCLayersCollection");

        /// <summary>
        /// Basic constructor
        /// </summary>
        public OGCLayersCollection()
        {
        }

        /// <summary>
        /// returns the specified layer
        /// </summary>
        /// <param name="layerName"></param>
        /// <returns></returns>
        public OGCLayerDefinition GetLayer(string layerName)
        {
            HighResolutionTimer srht = new HighResolutionTimer();
            srht.Start();
            srht.StartInterval("FindLayer");
            // The match ignores case, and the first match wins. The result is null when no layer
            // matches, and a null layerName throws. The timer serves only the debug log.
            OGCLayerDefinition layer = this.FirstOrDefault<OGCLayerDefinition>(candidate => candidate.LayerName.ToLower() == layerName.ToLower());
            if (layer == null)
            {
                timerLog.DebugFormat("Unable to find layer '{0}' ({1})"
                    , layerName
                    , HighResolutionTimer.ToString(srht.GetIntervalTimespan("FindLayer"), HighResolutionTimer.UnitsEnum.Milliseconds));
            }
            else
            {
                timerLog.DebugFormat("FindLayer '{0}' ({1})"
                    , layer.Name
                    , HighResolutionTimer.ToString(srht.GetIntervalTimespan("FindLayer"), HighResolutionTimer.UnitsEnum.Milliseconds));
            }
            srht.Stop();
            return layer;
        }

        /// <summary>
        /// Generates a string with all the layer names, in order, separated with '~' marks
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Every name, including the last, is followed by '~'. An empty collection gives "".
            StringBuilder sb = new StringBuilder(this.Count);
            foreach (OGCLayerDefinition layer in this)
            {
                sb.Append(layer.LayerName);
                sb.Append("~");
            }
            return sb.ToString();
        }
    }
}
