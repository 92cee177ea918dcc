/*
 * Holds one base map's settings and fills them from the child elements of its configuration node.
 * Load matches each child node by element name and reads its text or attributes. Each node is
 * handled in its own try block, so a failing node is logged and the rest still load. After the
 * loop, the parent element's type attribute selects WMS or WMTS. Lists are only appended to, so
 * loading the same instance twice duplicates URIs and matrices.
 */
using static Obridor.Shared.Config.App;
using log4net;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Obridor.Shared.MapSource
{
    [Serializable]
    public class BaseMapDefinition
    {
        public enum BaseMapTypeEnum { WMS, WMTS }
        public string DisplayName = string.Empty;
        public string Name = string.Empty;
        public string Description = string.Empty;
        public string IconImage = string.Empty;
        public string Copyright = string.Empty;
        public string Watermark = string.Empty;
        /// <summary>
        /// Filled from the URI element by splitting on '|'. Entries are not trimmed, and an empty
        /// part becomes an empty entry.
        /// </summary>
        public List<string> URI = new List<string>();
        public string WMSUri = string.Empty;
        public List<string> TileCaches = new List<string>();
        /// <summary>
        /// Holds tile matrix names from the MatrixSet. It has nine entries when the set lists nine
        /// matrices or none; otherwise it has whatever the set lists.
        /// </summary>
        public List<string> Matrix = new List<string>();
        public BaseMapTypeEnum BaseMapType;
        public string TileCachePath = string.Empty;
        public string Scales = String.Empty;
        public string Format = string.Empty;
        public string Style = string.Empty;
        public string TileMatrixName = string.Empty;
        /// <summary>
        /// Stays KVP unless an Options type attribute of REST changes it.
        /// </summary>
        public string WmtsType = MapSourceConfig.KVP_WMTS_TYPE;

        /// <summary>
        /// Becomes MATRICES_OPTION_SPECIFY only when the MatrixSet lists a count other than zero or
        /// nine.
        /// </summary>
        public string TileMatrices = MapSourceConfig.MATRICES_OPTION_ALL;
        /// <summary>
        /// Null means no print DPI. It is set to null when the Printing dpi attribute is empty, or
        /// when dpi is absent and hidpi is not "true".
        /// </summary>
        public int? PrintDPI = MapSourceConfig.DEFAULT_PRINT_DPI;

        public bool CacheBasemap = false;
        public string CacheBasemapTilePath = "";
        public bool Editor = false;
        private static readonly ILog log = LogManager.GetLogger("BaseMapDefinition");

        public BaseMapDefinition()
        {
            URI = new List<string>();
            TileCaches = new List<string>();
            Matrix = new List<string>();
        }

        /// <summary>
        /// aNode must hold at least one node, because after the loop the type attribute is read
        /// from the parent of its first node, outside any try block.
        /// </summary>
        public void Load(XmlNodeList aNode)
        {
            foreach (XmlNode node in aNode)
            {
                try
                {
                    if (node.Name == "Name")
                    {
                        this.Name = node.InnerXml.Trim();
                    }
                    else if (node.Name == "Description")
                    {
                        this.Description = node.InnerXml.Trim();
                    }
                    else if (node.Name == "IconImage")
                    {
                        this.IconImage = node.InnerXml.Trim();
                    }
                    else if (node.Name == "Copyright")
                    {
                        this.Copyright = node.InnerXml.Trim();
                    }
                    else if (node.Name == "Watermark")
                    {
                        this.Watermark = node.InnerXml.Trim();
                    }
                    else if (node.Name == "URI")
                    {
                        // For example, "a|b| c" gives three entries: "a", "b" and " c".
                        foreach (string uriEntries in node.InnerText.Split('|'))
                        {
                            URI.Add(uriEntries);
                        }
                    }
                    else if (node.Name == "WMS")
                    {
                        WMSUri = node.InnerText.Trim();
                    }
                    else if (node.Name == "Scales")
                    {
                        this.Scales = node.InnerXml.Trim();
                    }
                    else if (node.Name == "Options")
                    {
                        if (node.Attributes["format"] != null)
                        {
                            this.Format = node.Attributes["format"].InnerXml.Trim();
                        }

                        if (node.Attributes["style"] != null)
                        {
                            this.Style = node.Attributes["style"].InnerXml.Trim();
                        }

                        // Only a MatrixSet that is the first child of Options is read; one placed
                        // after other children is ignored.
                        if (node.FirstChild != null && node.FirstChild.Name == "MatrixSet")
                        {
                            XmlNode matrixSet = node.SelectSingleNode("MatrixSet");
                            // A MatrixSet without a name attribute throws here. The node's catch
                            // logs it, and the type attribute below is not read for this node.
                            TileMatrixName = node.FirstChild.Attributes["name"].InnerXml.Trim();
                            // Exactly nine Matrix entries count as the full set, and zero means
                            // the nine defaults are used. Any other count is kept as a chosen
                            // subset.
                            if (matrixSet.SelectNodes("Matrix").Count == 9)
                            {
                                TileMatrices = MapSourceConfig.MATRICES_OPTION_ALL;
                                foreach (XmlNode oNode in matrixSet.SelectNodes("Matrix"))
                                {
                                    this.Matrix.Add(oNode.InnerXml.Trim());
                                }
                            }
                            else if (matrixSet.SelectNodes("Matrix").Count == 0)  // xml where didnt provide a Matrix member (would be the default config)
                            {
                                TileMatrices = MapSourceConfig.MATRICES_OPTION_ALL;
                                var defaultMatrices = new List<string> // default list of Matrix
                                {
                                    "EPSG:27700:1", "EPSG:27700:2", "EPSG:27700:3", "EPSG:27700:4", "EPSG:27700:5", "EPSG:27700:6", "EPSG:27700:7", "EPSG:27700:8", "EPSG:27700:9"
                                };
                                foreach (var item in defaultMatrices)
                                {
                                    this.Matrix.Add(item);
                                }
                            }
                            else
                            {
                                TileMatrices = MapSourceConfig.MATRICES_OPTION_SPECIFY;
                                foreach (XmlNode oNode in matrixSet.SelectNodes("Matrix"))
                                {
                                    this.Matrix.Add(oNode.InnerXml.Trim());
                                }
                            }
                        }

                        if (node.Attributes["type"] != null)
                        {
                            // An empty type counts as KVP. The match is case-sensitive, and any
                            // value other than KVP, empty or REST leaves WmtsType unchanged.
                            if (node.Attributes["type"].Value == "KVP" || node.Attributes["type"].Value == "")
                            {
                                WmtsType = MapSourceConfig.KVP_WMTS_TYPE;
                            }
                            else if (node.Attributes["type"].Value == "REST")
                            {
                                WmtsType = MapSourceConfig.REST_WMTS_TYPE;
                            }
                        }

                    }
                    else if (node.Name == "Printing")
                    {
                        int? tmpPrintDpi = null;
                        // hidpi matters only when no dpi attribute is present, and it must be the
                        // lower-case text true.
                        if (node.Attributes["hidpi"] != null && node.Attributes["hidpi"].Value == "true")
                            tmpPrintDpi = MapSourceConfig.DEFAULT_PRINT_DPI;

                        if (node.Attributes["dpi"] != null)
                        {
                            if (String.IsNullOrEmpty(node.Attributes["dpi"].Value) == true)
                                PrintDPI = null;
                            else
                                PrintDPI = int.Parse(node.Attributes["dpi"].Value);
                        }
                        else
                        {
                            PrintDPI = tmpPrintDpi;
                        }
                    }
                    else if (node.Name == "Caching")
                    {
                        // Unlike hidpi, enabled is matched ignoring case, so "TRUE" also turns
                        // caching on. A missing attribute turns it off.
                        if (node.Attributes["enabled"] != null && node.Attributes["enabled"].Value.Equals("true", StringComparison.OrdinalIgnoreCase))
                        {
                            this.CacheBasemap = true;
                        }
                        else
                        {
                            this.CacheBasemap = false;
                        }

                        // The element's text is stored as the tile path whether or not caching is
                        // enabled.
                        this.CacheBasemapTilePath = node.InnerText;
                    }
                }
                catch (Exception e)
                {
                    // Name may still be empty here if the Name element comes after the failing
                    // node.
                    log.ErrorFormat("Failed to load XML node {1} in Base Map Source {0}", Name, node.Name);
                    log.Error(e);
                }
            }

            foreach (XmlAttribute attribute in aNode[0].ParentNode.Attributes)
            {
                if (attribute.Name.Equals("type"))
                {
                    // look up WMS or WMTS in the enum
                    this.BaseMapType = BaseMapTypeEnum.WMS;
                    // Parsing ignores case, so "wmts" gives WMTS. A value that names no enum
                    // member, such as "tms", leaves WMS set above. Without any type attribute, the
                    // field keeps its default, WMS.
                    try
                    {
                        this.BaseMapType = (BaseMapTypeEnum)Enum.Parse(typeof(BaseMapTypeEnum), attribute.InnerXml.Trim(), true);
                    }
                    catch
                    {
                    }
                }
            }
        }

    }
}
