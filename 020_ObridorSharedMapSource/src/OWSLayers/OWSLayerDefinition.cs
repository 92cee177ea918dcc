/*
 * Extends the base layer definition with an OWS layer's geometry, data connection, filter, query,
 * SLD and aggregate fields, all read from XML by Load. Load runs the base load first and then
 * walks the given nodes. Children of an "OWS" node fill the geometry, data, filter, query and SLD
 * members, and "Field" children of a "Fields" node that carry an Aggregate attribute add quoted
 * names to the aggregate list. FilteredQuery later joins the stored query and filter. The DSN
 * getter resolves a connection name from values Load stored, fills DataConn as a side effect and
 * caches the name, so Load must run before DSN is first read.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Obridor.Shared.MapSource.OWSLayers
{
    public class OWSLayerDefinition : Obridor.Shared.MapSource.Layers.BaseLayerDefinition
    {
        /// <summary>
        /// Keeps its default of Point (0) unless Load sees a Geometry type naming polygon, line or
        /// annotation.
        /// </summary>
        public GeometryTypeEnum GeometryType;
        /// <summary>
        /// Set only when a Geometry node has a Field child; a blank Field becomes "wkb_geometry".
        /// </summary>
        public string GeometryField = string.Empty;
        public string GeometrySource = string.Empty;
        /// <summary>
        /// Holds the raw inner XML for an "ogc" filter, or "filter(...)" around the inner XML for a
        /// "token" filter; stays empty for any other type.
        /// </summary>
        public string Filter = string.Empty;
        public string FilterType = "OGC";
        /// <summary>
        /// For a "token" filter with DefaultQuery "query(a)" and Filter "filter(b)" this gives
        /// "query(a).filter(b)". With no query it gives "filter(b)" alone. With no filter, or any
        /// other FilterType, it gives DefaultQuery unchanged, which may be empty. The comparison
        /// with "token" here is case-sensitive, while Load lowercases the type before choosing how
        /// to build Filter.
        /// </summary>
        public string FilteredQuery
        {
            get
            {
                if (this.FilterType == "token")
                {
                    if (!string.IsNullOrEmpty(Filter))
                    {
                        if (!string.IsNullOrEmpty(DefaultQuery))
                        {
                            return string.Join(".", new string[] { DefaultQuery, Filter });
                        }
                        else
                        {
                            return this.Filter;
                        }
                    }
                    else
                    {
                        return this.DefaultQuery;
                    }
                }
                else
                {
                    return this.DefaultQuery;
                }
            }
        }
        /// <summary>
        /// Load always stores this wrapped exactly once in "query(...)", or leaves it empty.
        /// </summary>
        public string DefaultQuery = string.Empty;
        /// <summary>
        /// Each entry is a field name wrapped in double quotes. The getter hands out a fresh array
        /// and the setter copies the given array into a new list, so neither side shares storage
        /// with callers.
        /// </summary>
        protected List<string> _aggregateFields = new List<string>();

        public string[] AggregateFields
        {
            get { return _aggregateFields.ToArray(); }
            set { _aggregateFields = new List<string>(value); }
        }
        
        /// <summary>
        /// Empty until DSN is first read, when it receives the MapServerConnection of the resolved
        /// connection.
        /// </summary>
        public string DataConn = string.Empty;
        /// <summary>
        /// The Connection element's name attribute, trimmed; this decides how DSN resolves the
        /// name.
        /// </summary>
        private string _DsnType = "";
        /// <summary>
        /// The Connection element's trimmed inner XML, used as the DSN when no name attribute was
        /// given.
        /// </summary>
        private string _DsnConnection = "";
        public string DataSQL = string.Empty;
        public string DataUniqueField = string.Empty;

        private string _DSN = "";

        private bool _DsnConnectionPreviouslyMade = false;
        public XmlNode SLD;
        /// <summary>
        /// The cached value is returned only if a lookup already ran and produced a non-empty name;
        /// otherwise the lookup reruns. A value assigned through the setter is therefore replaced
        /// on the next read unless a lookup has already run.
        /// </summary>
        public string DSN
        {
            get
            {
                if ((_DsnConnectionPreviouslyMade) && (!string.IsNullOrEmpty(_DSN)))
                {
                    return _DSN;
                }
                else
                {
                    // A name of "datashare", in any case, takes the DSN from the first
                    // iShareDataConfig and throws if there is none. Any other non-empty name is
                    // itself the DSN. No name means the Connection text is the DSN.
                    if (_DsnType.Equals("datashare", StringComparison.OrdinalIgnoreCase))
                    {
                        // We must look up the actual DSN in the iShareDataConfigs
                        Obridor.iShareData.Lib.iShareData ietdiShareData = new Obridor.iShareData.Lib.iShareData();
                        if (ietdiShareData.iShareDataConfigs.Length > 0)
                        {
                            Obridor.iShareData.Lib.iShareDataConfig ietdiShareDataConfig = ietdiShareData.iShareDataConfigs[0];
                            this._DSN = ietdiShareDataConfig.sDSN;
                        }
                        else
                        {
                            throw new Exception("OWSLayer.Load - No iShareDataConfigs found!");
                        }
                    }
                    else if (!string.IsNullOrEmpty(_DsnType))
                    {
                        // No config lookup needed in this case
                        _DSN = _DsnType;
                    }
                    else
                    {
                        // We don't have a type, so assume the DSN is here and not named
                        _DSN = _DsnConnection;
                    }


                    // Every uncached read asks for a MapSpur-type connection for the resolved
                    // name, so an empty result repeats this call each time.
                    Obridor.Shared.DbConnection.IObridorDatabaseConnection dbconn = Obridor.Shared.DbConnection.ObridorDatabaseConnection.GetDatabaseConnection(Obridor.Shared.DbConnection.ObridorDatabaseConnection.DatabaseTypeEnum.MapSpur, _DSN);
                    DataConn = dbconn.MapServerConnection;
                    _DsnConnectionPreviouslyMade = true;

                    return _DSN;
                }
            }
            set { _DSN = value; }
        }
        public Obridor.Shared.MapSource.Layers.ThematicInfo Thematic;

        /// <summary>
        /// The base load runs first, then only "OWS" and "Fields" nodes are handled here; the
        /// others are skipped.
        /// </summary>
        public override void Load(XmlNodeList oNodeList)
        {
            base.Load(oNodeList);

            foreach (XmlNode oNode in oNodeList)
            {
                if (oNode.Name == "OWS")
                {
                    foreach (XmlNode oLayerNode in oNode.ChildNodes)
                    {
                        if (oLayerNode.Name == "Geometry")
                        {
                            // A Geometry node with no Field child is skipped entirely, leaving
                            // type and source untouched. When Field is present, Type must be
                            // present too.
                            if (oLayerNode.SelectSingleNode("Field") != null)
                            {
                                GeometryField = oLayerNode.SelectSingleNode("Field").InnerXml.Trim();
                                if (string.IsNullOrEmpty(GeometryField))
                                {
                                    GeometryField = "wkb_geometry";
                                }
                                if (oLayerNode.SelectSingleNode("Source") != null)
                                {
                                    string source = oLayerNode.SelectSingleNode("Source").InnerXml.Trim();
                                    if (!string.IsNullOrEmpty(source))
                                    {
                                        GeometrySource = source;
                                    }
                                }
                                string sGeometryType = oLayerNode.SelectSingleNode("Type").InnerXml.Trim();
                                // This is a case-sensitive substring test on the list text, not a
                                // match against whole names. "POLYGON" is found at index 7 and
                                // passes, "Polygon" returns -1 and throws, and an empty Type
                                // returns 0 and passes, leaving GeometryType at Point.
                                if ("POINT, POLYGON, LINE, ANNOTATION".IndexOf(sGeometryType) < 0)
                                {
                                    throw new Exception("Invalid GeometryType: " + sGeometryType + " for OWSLayer");
                                }

                                // POINT matches none of these branches, so it keeps GeometryType
                                // at its current value.
                                if (sGeometryType.ToLower().Contains("polygon"))
                                {
                                    GeometryType = GeometryTypeEnum.Polygon;
                                }
                                else if (sGeometryType.ToLower().Contains("line"))
                                {
                                    GeometryType = GeometryTypeEnum.Line;
                                }
                                else if (sGeometryType.ToLower().Contains("annotation"))
                                {
                                    GeometryType = GeometryTypeEnum.Annotation;
                                }
                            }
                        }
                        else if (oLayerNode.Name == "Data")
                        {
                            // A Data node must have Connection, SQL and UniqueField children.
                            if (oLayerNode.SelectSingleNode("Connection").Attributes["name"] != null)
                            {
                                _DsnType = oLayerNode.SelectSingleNode("Connection").Attributes["name"].InnerText.Trim();
                            }
                            _DsnConnection = oLayerNode.SelectSingleNode("Connection").InnerXml.Trim();

                            // When SQL has children, only the first child's Value is used, so that
                            // child must be a text or CDATA node; an element child has a null
                            // Value.
                            if (oLayerNode.SelectSingleNode("SQL").ChildNodes.Count > 0)
                            {
                                DataSQL = oLayerNode.SelectSingleNode("SQL").ChildNodes[0].Value.Trim();
                            }
                            else 
                            {
                                DataSQL = oLayerNode.SelectSingleNode("SQL").InnerText.Trim();
                            }
                            // A blank UniqueField defaults to "ogc_fid".
                            DataUniqueField = oLayerNode.SelectSingleNode("UniqueField").InnerXml.Trim();
                            if (string.IsNullOrEmpty(DataUniqueField))
                            {
                                DataUniqueField = "ogc_fid";
                            }
                        }
                        else if (oLayerNode.Name == "Filter")
                        {
                            // Only a non-empty type attribute replaces the default "OGC". An
                            // unknown type is still recorded but leaves Filter unchanged.
                            if (oLayerNode.Attributes.GetNamedItem("type") != null) 
                            {
                                if (!string.IsNullOrEmpty(oLayerNode.Attributes.GetNamedItem("type").InnerText))
                                {
                                    this.FilterType = oLayerNode.Attributes.GetNamedItem("type").InnerText;
                                }
                            }
                            if (FilterType.ToLower() == "ogc")
                                this.Filter = oLayerNode.InnerXml.Trim();
                            else if (FilterType.ToLower() == "token")
                            {
                                this.Filter = "filter(" + oLayerNode.InnerXml.Trim() + ")";
                            }
                            
                        }
                        else if (oLayerNode.Name == "Query")
                        {
                            if ((!string.IsNullOrEmpty(oLayerNode.InnerXml.Trim())))
                            {
                                string sDefaultQuery = oLayerNode.InnerXml.Trim();
                                // The loop strips any number of outer query(...) wrappers before
                                // wrapping once: "query(query(x=1))" gives "query(x=1)", then
                                // "x=1", and is stored as "query(x=1)". A plain "x=1" is also
                                // stored as "query(x=1)".
                                Match m = Regex.Match(sDefaultQuery, @"^query\((?<query>.+?)\)$", RegexOptions.IgnoreCase);
                                while (m.Success)
                                {
                                    sDefaultQuery = m.Groups["query"].Value;
                                    m = Regex.Match(sDefaultQuery, @"^query\((?<query>.+?)\)$", RegexOptions.IgnoreCase);
                                }
                                this.DefaultQuery = "query(" + sDefaultQuery + ")";
                            }
                        }
                        else if (oLayerNode.Name == "SLD")
                        {
                            // Keeps a reference to the SLD node itself rather than its text.
                            SLD = oLayerNode;
                        }
                    }
                }

                if (oNode.Name == "Fields")
                {
                    foreach (XmlNode oFieldNode in oNode.ChildNodes)
                    {
                        // Only the presence of the Aggregate attribute counts, not its value. For
                        // example, <Field Aggregate="">name</Field> adds "\"name\"". Fields are
                        // appended, so loading again adds duplicates.
                        if (oFieldNode.Name == "Field" && oFieldNode.Attributes.GetNamedItem("Aggregate") != null)
                        {
                            _aggregateFields.Add("\"" + oFieldNode.InnerText.Trim() + "\"");
                        }
                    }
                }
            }
        }

        #region enums


        public enum GeometryTypeEnum
        {
            Point = 0,
            Polygon=1,
            Line=2,
            Annotation=3
        }

        #endregion enums
    }
}
