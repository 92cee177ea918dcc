using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using log4net;
using Obridor.Shared.Core;
using Obridor.Shared.MapSource.Layers;
using Obridor.Shared.MapSource.OGCLayers;
using Obridor.Shared.Config;

namespace Obridor.Shared.MapSource
{
    /// <summary>
    /// One map source file, &lt;MapSourcesFolder&gt;/&lt;name&gt;.xml: the roles a user needs to see it
    /// (/*/Roles/Role; a user who can assume any one of them may see it, none means everyone may),
    /// its layers (every Layer element, with its own Roles), the StartupView and, for a base map
    /// source, the BaseMapDefinition root.
    /// </summary>
    public class MapSourceConfig
    {
        public const string KVP_WMTS_TYPE = "KVP";
        public const string REST_WMTS_TYPE = "REST";
        public const string MATRICES_OPTION_ALL = "All";
        public const string MATRICES_OPTION_SPECIFY = "Specify";
        public const int DEFAULT_PRINT_DPI = 300;

        private static readonly ILog log = LogManager.GetLogger("MapSource");

        private readonly AuthenticatedUser _user;
        private readonly string _path;
        private BaseLayersCollection _layers;
        private OGCLayersCollection _ogcLayers;
        private readonly Dictionary<BaseLayerDefinition, XmlNode> _layerNodes = new Dictionary<BaseLayerDefinition, XmlNode>();

        public XmlDocument MsXmlDoc { get; private set; }
        public string MapName { get; private set; }
        public List<string> Roles { get; } = new List<string>();
        public BaseMapDefinition BaseMapDef { get; } = new BaseMapDefinition();
        public MapViewDefinition StartupView { get; } = new MapViewDefinition();

        /// <summary>
        /// A name of the form "credentials:name" loads the map source for the user those
        /// credentials name; a plain name loads it for an anonymous user.
        /// </summary>
        public MapSourceConfig(string name)
            : this(name.Substring(name.LastIndexOf(':') + 1), new AuthenticatedUser(name.Substring(0, Math.Max(name.LastIndexOf(':'), 0))))
        {
        }

        /// <summary>
        /// Throws MapSourceSecurityException when the map source has roles and the user can assume
        /// none of them. A missing file leaves MsXmlDoc null.
        /// </summary>
        public MapSourceConfig(string name, AuthenticatedUser user)
        {
            _user = user ?? new AuthenticatedUser(string.Empty);
            MapName = name;
            _path = File.Exists(name) ? Path.GetFullPath(name) : App.Config.GetMapSourcePath(name);
            if (!File.Exists(_path))
            {
                log.WarnFormat("MapSource file not found: {0}", _path);
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(_path);
            Load(doc);
            if (HasRoles() && !Roles.Exists(_user.CanAssume))
            {
                throw new MapSourceSecurityException(string.Format("User '{0}' may not see MapSource '{1}'", _user.Credentials, name));
            }
        }

        public MapSourceConfig(XmlDocument doc)
        {
            _user = new AuthenticatedUser(string.Empty);
            MapName = string.IsNullOrEmpty(doc.BaseURI) ? string.Empty : Path.GetFileNameWithoutExtension(new Uri(doc.BaseURI).LocalPath);
            Load(doc);
        }

        private void Load(XmlDocument doc)
        {
            MsXmlDoc = doc;
            // Role elements with children (Name, Group) are the root file's role definitions, not
            // roles a user needs.
            foreach (XmlNode role in doc.DocumentElement.SelectNodes("Roles/Role[not(*)]"))
            {
                Roles.Add(role.InnerText.Trim());
            }
            XmlNode baseMap = doc.SelectSingleNode("/BaseMapDefinition");
            if (baseMap != null && baseMap.HasChildNodes)
            {
                BaseMapDef.Load(baseMap.ChildNodes);
            }
            XmlNode view = doc.DocumentElement.SelectSingleNode("StartupView");
            if (view != null)
            {
                StartupView.Load(view.ChildNodes);
                StartupView.Update();
            }
        }

        public string GUID
        {
            get { return MsXmlDoc == null ? null : XmlUtils.GetXmlAttributeValue(MsXmlDoc.DocumentElement, "guid"); }
        }

        /// <summary>
        /// The version attribute of the root element, e.g. 604; 0 when it has none.
        /// </summary>
        public int Version
        {
            get { return MsXmlDoc == null ? 0 : ConvertUtils.StringToInt32(XmlUtils.GetXmlAttributeValue(MsXmlDoc.DocumentElement, "version")); }
        }

        /// <summary>
        /// The name with every character other than letters, digits, '_' and '-' made '_'.
        /// </summary>
        public string SafeName
        {
            get { return Regex.Replace(MapName, @"[^A-Za-z0-9_\-]", "_"); }
        }

        public bool UserIsAdministrator
        {
            get { return _user.IsAdministrator(); }
        }

        public bool UserCanAssume(LayerRoleDefinition layerRole)
        {
            return _user.CanAssume(layerRole.Role);
        }

        public bool HasRoles()
        {
            return Roles.Count > 0;
        }

        /// <summary>
        /// True when the map source or any of its layers holds a Roles element, even an empty one.
        /// </summary>
        public bool HasRolesRootNode()
        {
            return MsXmlDoc != null && MsXmlDoc.SelectSingleNode("//Roles") != null;
        }

        /// <summary>
        /// Removes the role from the map source's own roles (not from its layers).
        /// </summary>
        public void DeleteRoles(string role)
        {
            foreach (XmlNode node in MsXmlDoc.DocumentElement.SelectNodes("Roles/Role"))
            {
                if (node.InnerText.Trim() == role)
                    node.ParentNode.RemoveChild(node);
            }
            Roles.RemoveAll(r => r == role);
        }

        /// <summary>
        /// Replaces the roles of the named layer, in memory and in the document.
        /// </summary>
        public void SetLayerRoles(string layerName, LayerRoleCollection roles)
        {
            BaseLayerDefinition layer = Layers()[layerName];
            layer.LayerRoles = roles;
            XmlNode layerNode = _layerNodes[layer];
            XmlNode rolesNode = BaseLayerDefinition.GenerateRolesXml(layer, MsXmlDoc) ?? MsXmlDoc.CreateElement("Roles");
            XmlNode oldRoles = layerNode.SelectSingleNode("Roles");
            if (oldRoles != null)
                layerNode.ReplaceChild(rolesNode, oldRoles);
            else
                layerNode.AppendChild(rolesNode);
        }

        /// <summary>
        /// Every Layer element of the map source, read once; layers of Type "ows" are OGC layers.
        /// </summary>
        public BaseLayersCollection Layers()
        {
            if (_layers == null)
            {
                _layers = new BaseLayersCollection();
                _ogcLayers = new OGCLayersCollection();
                if (MsXmlDoc != null)
                {
                    foreach (XmlNode node in MsXmlDoc.SelectNodes("//Layer"))
                    {
                        BaseLayerDefinition layer;
                        if (XmlUtils.GetXMLNodeValue(node, "Type").Trim() == "ows")
                        {
                            OGCLayerDefinition ogcLayer = new OGCLayerDefinition(this);
                            _ogcLayers.Add(ogcLayer);
                            layer = ogcLayer;
                        }
                        else
                        {
                            layer = new BaseLayerDefinition(this);
                        }
                        layer.Load(node.ChildNodes);
                        _layers.Add(layer);
                        _layerNodes[layer] = node;
                    }
                }
            }
            return _layers;
        }

        public OGCLayersCollection OGCLayers
        {
            get
            {
                Layers();
                return _ogcLayers;
            }
        }

        public XmlNodeList GetXMLNodes(string xpath)
        {
            return MsXmlDoc == null ? null : MsXmlDoc.SelectNodes(xpath);
        }

        public string GetXmlAttributeValue(XmlNode node, string attribute)
        {
            return XmlUtils.GetXmlAttributeValue(node, attribute);
        }

        /// <summary>
        /// Writes the document back to the file it was loaded from.
        /// </summary>
        public void Save()
        {
            if (MsXmlDoc != null && !string.IsNullOrEmpty(_path))
            {
                MsXmlDoc.Save(_path);
            }
        }
    }
}
