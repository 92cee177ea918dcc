using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web;
using System.Xml;

using Obridor.iShareData.Lib;
using Obridor.Shared.Core;

using log4net;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Obridor.Shared.MapSource.Layers
{
    [Serializable]
    public class BaseLayerDefinition
    {
        /// <summary>
        /// Can be null, because the parameterless constructor never sets it. Role checks that need
        /// the map source return false in that case.
        /// </summary>
        private MapSourceConfig _ms;  // back reference to the MapSourceConfig object, if not null
        private static readonly ILog log = LogManager.GetLogger("MapSource.Layers");
        private string _layerName = "";
        private string _layerGroupName = string.Empty;
        private string _layerGroupID = string.Empty;
        private string _link = string.Empty;
        /// <summary>
        /// Set from the isNewLayer attribute in Load, or by the setter on IsNewLayer.
        /// </summary>
        protected bool _isNewLayer = false;    // Will be flagged as true if the layer is generated not through a MapXML file

        #region differences from BaseLayerDefn
        /// <summary>
        /// The name of the layer to be displayed.
        /// </summary>
        public string DisplayName;
        #endregion

        #region same as BaseLayerDefn

        public string SQL = string.Empty;


        /// <summary>
        /// The file name of the layer - this can also be a zip file.
        /// </summary>
        public string LayerFilePath;

        /// <summary>
        /// String name of the layer.
        /// </summary>
        public string LayerName
        {

            get { return _layerName; }
            set
            {
                // Null is stored as an empty string, so the getter never returns null.
                if (string.IsNullOrEmpty(value))
                    value = "";
                _layerName = value;
            }
        }

        public string LayerGroupName
        {
            get { return _layerGroupName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;
                _layerGroupName = value;
            }
        }

        public string LayerGroupID
        {
            get { return _layerGroupID; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;
                _layerGroupID = value;
            }
        }

        /// <summary>
        /// Link to another layer that contains the fields.
        /// </summary>
        public string Link
        {
            get { return _link; }
            set { _link = value; }
        }

        /// <summary>
        /// Help text from the server
        /// </summary>
        public string HelpInfo;

        /// <summary>
        /// Loaded Data Sources
        /// </summary>
        public LookupDataSourceCollection LookupDataSources = new LookupDataSourceCollection();

        /// <summary>
        /// Search radius (metres).
        /// </summary>
        public double PointSearch;

        /// <summary>
        /// Buffer radius (metres).
        /// </summary>
        public double BufferSearch;

        /// <summary>
        /// True if layer can be activated.
        /// </summary>
        public bool CanBeActivated;

        /// <summary>
        /// The fields of the PointInfo or URLPointInfo layer that
        /// we need to display to the user.
        /// </summary>
        public BaseFieldsCollection Fields = new BaseFieldsCollection();

        /// <summary>
        /// The linked fields to display to the user.
        /// </summary>
        public LinkFieldsCollection LinkFields = new LinkFieldsCollection();

        /// <summary>
        /// Text to be included at the top of the info.
        /// </summary>
        public string Header = string.Empty;

        /// <summary>
        /// Text to be included at the end of the info.
        /// </summary>
        public string Footer = string.Empty;

        /// <summary>
        /// The image to display on the website legend.
        /// </summary>
        public string LegendImageFile = "images/legend/blank.gif";

        /// <summary>
        /// The field to be used to link wiki search string.
        /// </summary>
        public string SearchField = string.Empty;

        /// <summary>
        /// The field to be used to decide whether or not the url voodoo should be used to construct the EndPage URL
        /// </summary>
        public string URLField = string.Empty;

		/// <summary>
		/// Is this layer visible?
		/// </summary>
		public bool IsVisible;

        /// <summary>
        /// Filter to be applied.
        /// </summary>
        public string ShowMy = string.Empty;

        /// <summary>
        /// Filters associated with the layer.
        /// </summary>
        public BaseFilterParamCollection Filters = new BaseFilterParamCollection();

        /// <summary>
        /// The type of layer.
        /// </summary>
        public string Type = "base";


        /// <summary>
        /// Set to true if this layer allows aggregations through *any* fields.
        /// </summary>
        public bool canAggregate = false;

        /// <summary>
        /// True if we should apply rule for Include Update
        /// </summary>
        public bool ApplyMyAlertsRule;
        /// <summary>
        /// True if we are checking for number of child being updated
        /// </summary>
        public bool MyAlertsCheckChildNumber;
        /// <summary>
        /// TRUE if new child being added will trigger an alert
        /// </summary>
        public bool MyAlertsCheckChildAdd;
        /// <summary>
        /// TRUE if child being removed will trigger an alert
        /// </summary>
        public bool MyAlertsCheckChildRemove;

        /// <summary>
        /// The field that should be used to verify fields
        /// </summary>
        public string UniqueField = string.Empty;

        /// <summary>
        /// The unique field that should be used to verify MyAlerts fields
        /// </summary>
        public string MyAlertsUniqueField = string.Empty;

        /// <summary>
        /// True if we should apply rule for Include Update on individual fields
        /// </summary>
        public bool ApplyMyAlertsRuleToFields;
        /// <summary>
        /// True if we are checking for number of field being updated
        /// </summary>
        public bool MyAlertsCheckFieldNumber;
        /// <summary>
        /// TRUE if new field being added will trigger an alert
        /// </summary>
        public bool MyAlertsCheckFieldAdd;
        /// <summary>
        /// TRUE if field being removed will trigger an alert
        /// </summary>
        public bool MyAlertsCheckFieldRemove;

        /// <summary>
        /// Tolerance for MyAlerts spatial searching.
        /// </summary>
        public double MyAlertsSpatialTolerance;

        /// <summary>
        /// Label for end page, for the summary info slightly hacky
        /// </summary>
        public string EndPage = string.Empty;

        /// <summary>
        /// Field in fault layer that must be populated to allow the fault to be editable.
        /// </summary>
        public bool IsFaultLayer;

        /// <summary>
        /// Property to indicate if this layer is editable by the Infomap user - overriding constructors can use this value.
        /// </summary>
        public bool IsEditable;

        /// <summary>
        /// Property to indicate whether this layer should be marked dirty after load - to be used where the data has changed loading (say through MxMapSourceLoader.updateLayerInfo
        /// </summary>
        protected bool _dirtyOnLoad = false;

        /// <summary>
        /// Name of the unqiue ID used to generate friendly URLs
        /// </summary>
        public string UniqueIDInURL = string.Empty;

        /// <summary>
        /// Name of the asset parameter required for asset assoication forms
        /// </summary>
        public string AssetParamName = string.Empty;

        /// <summary>
        /// A list of roles that this layer is made visible to.
        /// </summary>
        public LayerRoleCollection LayerRoles = new LayerRoleCollection();
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public BaseLayerDefinition() { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ms">a reference to the MapSource that this layer is associated with (maybe null?)</param>
        public BaseLayerDefinition(MapSourceConfig ms)
        {
            _ms = ms;
        }

        /// <summary>
        /// The MapSourceConfig object that was used to create this layer.
        /// </summary>
        public MapSourceConfig MapSource
        {
            get { return _ms; }
        }


        #region MapLayerDefn
        /// <summary>
        /// Flag to indicate the layer is created rather than loaded from a MapXML file 
        /// </summary>
        public bool IsNewLayer
        {
            get { return _isNewLayer; }
            set { _isNewLayer = value; }
        }

        #region same as BaseLayerDefn
        /// <summary>
        /// The display name of the layer - may be changed by web application code.
        /// </summary>
        public string Name
        {
            // Name and DisplayName share one field, so setting either one changes both.
            get { return (DisplayName); }
            set { DisplayName = value; }
        }

        #endregion

        /// <summary>
        /// Reading this clears the flag, so only the first read after Load returns true.
        /// </summary>
        public bool DirtyOnLoad
        {
            get
            {
                bool dol = _dirtyOnLoad;
                _dirtyOnLoad = false; 
                return dol;
            }
        }


        /// <summary>
        /// True if any of the roles associated with this layer have edit rights.
        /// </summary>
        /// <returns></returns>
        public bool CanBeEdited()
        {
            bool canBeEdited = false;
            // This looks only at the configured roles, not the current user. IsEditable is
            // required, and at least one role must have the edit flag.
            if (IsEditable && LayerRoles.Count > 0)
            {
                foreach (LayerRoleDefinition layerRole in LayerRoles)
                {
                    if (layerRole.Edit)
                    {
                        canBeEdited = true;
                        break;
                    }
                }
            }
            return canBeEdited;
        }

        /// <summary>
        /// True if current user has permission to edit this layer.
        /// </summary>
        public bool CanBeEditedByRoles()
        {
            bool canBeEdited = false;
            if (_ms != null && IsEditable && LayerRoles.Count > 0 )
            {
                foreach (LayerRoleDefinition layerRole in LayerRoles)
                {
                    if (layerRole.Edit)
                    {
                        // An administrator passes as soon as any role with edit rights exists. A
                        // later role that fails can reset the result only until a role passes,
                        // because the loop stops at the first pass.
                        bool roleAllowsEdit = _ms.UserCanAssume(layerRole) || _ms.UserIsAdministrator;  
                        canBeEdited = roleAllowsEdit;
                        if(roleAllowsEdit)
                        {
                            log.DebugFormat("Layer {0} can be edited by user currently associated with MapSource {1}",  this.Name, _ms.MapName);
                            break;
                        }
                    }
                }
            }

            return canBeEdited;
        }
        #endregion

        #region CreateThematic
        /// <remarks>
        /// Method needed for consistency throughout infomap where a thematic layer can be generated without MapXML,
        /// i.e. through Add_Layer function (OGCControllerBase.cs / MapController.cs)
        /// </remarks>
        public static MapSource.OGCLayers.OGCThematicLayerDefinition Create(string layerName, string displayName, double pointSearch)
        {
            // Builds a thematic layer in code rather than from map XML. The constructor argument
            // marks it as a new layer.
            return new MapSource.OGCLayers.OGCThematicLayerDefinition(true)
            {
                Name = displayName,
                LayerName = layerName,
                CanBeActivated = true,
                PointSearch = pointSearch,
                // DSN must be set to the Webservice data source in all circumstances where this method is used
                DSN = "Webservices"
            };
        }

        #region Load
        /// <summary>
        /// Loads the layer information from XML element.
        /// </summary>
        /// <param name="oNodeList">XMLNodeList containing the layer information.</param>
        public virtual void Load(XmlNodeList oNodeList)
        {
			// Parent Node
			XmlNode oParentNode = oNodeList[0].ParentNode;

            // This reads oNodeList[0] without checking it, so an empty list throws here before any
            // parsing.
            if (oParentNode != null)
            {
                var isNewLayer = oParentNode.Attributes["isNewLayer"];
                this._isNewLayer = isNewLayer != null && isNewLayer.Value.Equals("true", StringComparison.OrdinalIgnoreCase);

                var isEditable = oParentNode.Attributes["isEditable"];
                // With no isEditable attribute, IsEditable keeps its current value and the layer
                // is marked dirty, so the caller is expected to fill in edit rights later.
                if(isEditable == null)
                {
                    // this mechanism needed for isEditable for LayerGroups w/o a GUID - which will be
                    // the case for all custom/user maps
                    this._dirtyOnLoad = true;
                }
                else
                    this.IsEditable = isEditable.Value.Equals("true", StringComparison.OrdinalIgnoreCase);
             
                foreach (XmlAttribute att in oParentNode.Attributes)
                {
                    try
                    {
                        switch (att.Name)
                        {

                            // Does this Group support MyAlerts checking
                            case "UniqueField":
                                this.MyAlertsUniqueField = att.InnerText;
                                break;
                            // Tolearance for MyAlerts spatial checking
                            case "Tolerance":
                                // An empty Tolerance gives 0. Text that is not a number throws,
                                // the catch swallows it, and the old tolerance stays.
                                this.MyAlertsSpatialTolerance = string.IsNullOrEmpty(att.InnerText.Trim()) ? 0.0 : double.Parse(att.InnerText.Trim());
                                break;
                            case "Type":
                                // As with the group, the presence of Type is enough to turn the
                                // rule on, whatever its value.
                                this.ApplyMyAlertsRule = true;
                                break;
                            // Check Child Number
                            case "ChildNumber":
                                this.MyAlertsCheckChildNumber = att.InnerText.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;
                                break;
                            // Check Child Add
                            case "ChildAdd":
                                this.MyAlertsCheckChildAdd = att.InnerText.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;
                                break;
                            // Check Child Remove
                            case "ChildRemove":
                                this.MyAlertsCheckChildRemove = att.InnerText.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;
                                break;
                        }
                    }
                    catch {} ;
                }
            }

            // This assumes a grandparent exists. If the layer element is the document root, _pp is
            // null and the next line throws.
            XmlNode _pp = oNodeList[0].ParentNode.ParentNode;

            // The group name and GUID are taken only when the layer sits directly inside a
            // LayerGroup element.
            if (_pp.Name == "LayerGroup")
            {
                XmlNode name = _pp.SelectSingleNode("Name");
                XmlNode guid = _pp.Attributes.GetNamedItem("guid");

                if (guid != null)
                {
                    LayerGroupID = guid.InnerText;
                }

                if (name != null)
                {
                    LayerGroupName = name.InnerText;
                }
            }

            foreach(XmlNode Node in oNodeList)
            {
                // Every child is parsed in its own try block. A bad number or a missing node
                // leaves that one field at its previous value and loading carries on.
                try
                {
                    if (Node.Name == "Name")
                    {
                        Name = Node.InnerText.Trim();
                    }
                    else if (Node.Name == "LayerName")
                    {
                        LayerName = Node.InnerText.Trim();
                        // When a link attribute is present, Link is set to the layer name text,
                        // not to the attribute's value.
                        if (Node.Attributes["link"] != null)
                            Link = Node.InnerText.Trim();
                        if (Node.Attributes["sql"] != null)
                            SQL = Node.Attributes["sql"].Value.Trim();
                    }
                    else if (Node.Name == "HelpInfo")
                        HelpInfo = Node.InnerText.Trim();
                    else if (Node.Name == "Header")
                        Header = Node.InnerXml.Trim();
                    else if (Node.Name == "Footer")
                        Footer = Node.InnerXml.Trim();
                    else if (Node.Name == "Type")
                        Type = Node.InnerText.Trim();
                    else if (Node.Name == "Fields")
                    {
                        // Does the Fields element have the extra myAlert checks
                        if (Node.Attributes.Count > 0)
                        {
                            foreach (XmlAttribute att in Node.Attributes)
                            {
                                try
                                {
                                    switch (att.Name)
                                    {
                                        // Check Child Number
                                        case "ChildNumber":
                                            this.MyAlertsCheckFieldNumber = att.InnerText.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;
                                            break;
                                        // Check Child Add
                                        case "ChildAdd":
                                            this.MyAlertsCheckFieldAdd = att.InnerText.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;
                                            break;
                                        // Check Child Remove
                                        case "ChildRemove":
                                            this.MyAlertsCheckFieldRemove = att.InnerText.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;
                                            break;
                                        case "Type":
                                            this.ApplyMyAlertsRuleToFields = true;
                                            break;
                                    }
                                }
                                catch { } ;
                            }
                        }

                        // iterate through the fields looking to used the aggregate attribute
                        foreach (XmlNode fieldNode in Node.ChildNodes)
                        {
                            // canAggregate becomes true if any field has aggregate="true"
                            // (trimmed, case ignored). It is never turned back to false by a later
                            // field.
                            if (!canAggregate && fieldNode.Attributes.Count > 0 && fieldNode.Attributes["aggregate"] != null && !String.IsNullOrEmpty(fieldNode.Attributes["aggregate"].InnerText.Trim()) && fieldNode.Attributes["aggregate"].InnerText.Trim().ToLower() == "true")
                            {
                                canAggregate = true;
                            }
                        }
                        Fields.LoadNodeList(Node.ChildNodes);
                    }
                    else if (Node.Name == "LinkFields")
                        LinkFields.LoadNodeList(Node.ChildNodes);
                    else if (Node.Name == "LegendImage")
                        LegendImageFile = Node.InnerText.Trim();
                    else if (Node.Name == "SearchField")
                        SearchField = Node.InnerText.Trim();
                    else if (Node.Name == "URLField")
                        URLField = Node.InnerText.Trim();
                    else if (Node.Name == "PointInfoSearch")
                        PointSearch = System.Convert.ToDouble(Node.InnerText.Trim());
                    else if (Node.Name == "BufferSearch")
                        BufferSearch = System.Convert.ToDouble(Node.InnerText.Trim());
                    else if (Node.Name == "CanBeActivated")
                        CanBeActivated = Node.InnerText.Trim() == "true";
                    else if (Node.Name == "IsVisible")
                        IsVisible = (Node.InnerText.Trim() == "true") ? true : false;
                    else if (Node.Name == "ShowMy")
                        ShowMy = Node.SelectNodes("Name")[0].InnerText.Trim();
                    else if (Node.Name == "LookupDataSources")
                        LookupDataSources.LoadNodeList(Node.ChildNodes);
                    else if (Node.Name == "Type")
                        Type = Node.InnerText.Trim();
                    else if (Node.Name == "UniqueField")
                        UniqueField = Node.InnerText.Trim();
                    else if (Node.Name == "EndPage")
                        EndPage = Node.InnerText.Trim();
                    else if (Node.Name == "UniqueIDInURL")
                        UniqueIDInURL = Node.InnerText.Trim();
                    else if (Node.Name == "AssetParamName")
                        AssetParamName = Node.InnerText.Trim();
                    else if (Node.Name == "Filters")
                    {
                        foreach (XmlNode aNode in Node.ChildNodes)
                        {
                            string name = "";
                            string value = "";
                            foreach (XmlNode childNode in aNode.ChildNodes)
                            {
                                if (childNode.Name == "Name")
                                    name = childNode.InnerText.Trim();
                                else if (childNode.Name == "Value")
                                    value = childNode.InnerText.Trim();
                            }
                            // A filter is added even when its Name or Value is missing, with an
                            // empty string in that place. GenerateFilterString skips such filters
                            // later.
                            Filters.Add(new BaseFilterParamDefinition(name, value));
                        }
                    }
                    else if (Node.Name == "Roles")
                    {
                        // The roles are replaced rather than merged, so only the last Roles
                        // element counts.
                        LayerRoles = new LayerRoleCollection();

                        foreach (XmlNode roleNode in Node)
                        {
                            if (roleNode.Name.Equals("Role"))
                            {
                                string role = roleNode.InnerText;
                                bool edit = false; // default of not permitted to edit even if Edit attribute absent
                                // This looks up edit with no namespace. Only the value "true"
                                // gives edit rights, with case ignored under the current culture.
                                if (roleNode.Attributes["edit", ""] != null)
                                {
                                    edit = roleNode.Attributes["edit"].Value.Equals("true", StringComparison.CurrentCultureIgnoreCase);
                                }
                                LayerRoles.AddRole(role, edit);
                            }
                        }
                    }
                }
                catch {} ;
            }
        }
        #endregion

        #region GenerateFilterString
        /// <summary>
        /// Creates the wms_filter string from the BaseFieldParamCollection that this layer contains.
        /// </summary>
        /// <returns></returns>
        public string GenerateFilterString()
        {
            string filter = "";
            foreach (BaseFilterParamDefinition bfp in Filters)
            {
                if (!string.IsNullOrEmpty(bfp.FilterName) && !string.IsNullOrEmpty(bfp.FilterValue))
                {
                    // Every pair starts with "&", for example "&a=1&b=2", so the result can be
                    // appended to an existing query string. Values are not URL-encoded.
                    filter += "&" + bfp.FilterName + "=" + bfp.FilterValue;
                }
            }
            return filter;
        }
        #endregion

        #region DropFields
        /// <summary>
        /// Returns comma separated field name string
        /// </summary>
        /// <returns></returns>
        public virtual string CommaSeparatedFields()
        {
            if (this.Fields.Count == 0) return "";
            string fieldstring = string.Empty;

            // Each item is cast to string as it is enumerated, so this only works if the
            // collection yields strings.
            foreach (string fld in this.Fields)
            {
                fieldstring += fld + ",";
            }
            // Removes the trailing comma. The empty case returns earlier, so the length is always
            // at least 1 here.
            fieldstring = fieldstring.Remove(fieldstring.Length - 1, 1);

            return fieldstring;
        }
        #endregion

        /// <summary>
        /// Brief description of layer information.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "(Name)" + Name +
                   " | (LayerGroup) " + LayerGroupName +
                   " | (LayerName)" + LayerName;
        }


        #endregion

        #region RoleHelpers
        public void RemoveRole(string role)
        {
            if (LayerRoles.Exists(role))
            {
                LayerRoles.RemoveRole(role);
            }
        }

        /// <summary>
        /// Creates XML representation for layer roles
        /// </summary>
        /// <param name="definition">Layer definition object</param>
        /// <param name="doc">Parent XML Doc object</param>
        /// <returns>XML element representing Roles collection</returns>
        public static XmlNode GenerateRolesXml(BaseLayerDefinition definition, XmlDocument doc)
        {
            XmlElement rolesElement = null;

            // Returns null when there are no roles as well, so callers must handle null either
            // way.
            if (doc == null || definition == null)
            {
                return null;
            }

            if (definition.LayerRoles.Count > 0)
            {
                rolesElement = doc.CreateElement("Roles");

                foreach (LayerRoleDefinition layerRole in definition.LayerRoles)
                {
                    XmlElement roleElement = doc.CreateElement("Role");

                    // The edit attribute is written only when it is true, which matches Load
                    // treating a missing edit attribute as false.
                    if (layerRole.Edit)
                    {
                        XmlAttribute editAtt = doc.CreateAttribute("edit");
                        editAtt.Value = "true";

                        roleElement.Attributes.Append(editAtt);
                    }
                    roleElement.InnerText = layerRole.Role;
                    rolesElement.AppendChild(roleElement);
                }
            }
            return rolesElement;
        }
        #endregion
    }

    [Serializable]
    public class BaseLayersCollection : Collection<BaseLayerDefinition>
    {
        public BaseLayerDefinition this[string name]
        {
            get
            {
                // The name matches LayerName exactly (case-sensitive) or DisplayName with case
                // ignored, and the first match in order wins. Returns null when nothing matches.
                return this.FirstOrDefault(layer => (layer.LayerName == name) || (!string.IsNullOrEmpty(layer.DisplayName) && layer.DisplayName.Equals(name, StringComparison.OrdinalIgnoreCase)));
            }
            set
            {
                // The setter matches on LayerName only. A name that matches just a DisplayName
                // adds a new layer instead of replacing one.
                int index = IndexOf(this.FirstOrDefault(layer => layer.LayerName == name));

                if (index == -1)
                {
                    Add(value);
                }
                else
                {
                    SetItem(index, value);
                }
            }
        }

        public bool HasRoles()
        {
            foreach (BaseLayerDefinition layer in this)
            {
                if (layer.LayerRoles.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class CachedLayerDefinitionWrapper<T>
    {
        private string Key = "";
        private DateTime Timestamp = DateTime.MinValue;

        public CachedLayerDefinitionWrapper(string key, T layer, DateTime timestamp)
        {
            this.Key = key;
            this.Layer = layer;
            this.Timestamp = timestamp;
        }

        public T Layer { get; private set; }

        public bool IsValid(DateTime timestamp)
        {
            // The cached copy is stale once its stamp is older than the one given. An equal stamp
            // still counts as valid.
            if (Timestamp < timestamp)
            {
                return false;
            }
            return true;
        }
        public bool IsValid(string filename)
        {
            // A missing file makes the cache invalid, and so does a file written after the stamp.
            if (!System.IO.File.Exists(filename))
            {
                return false;
            }
            if (System.IO.File.GetLastWriteTime(filename) > Timestamp)
            {
                return false;
            }
            return true;
        }
    }

    #region BaseFilterParamDefinition
    /// <summary>
    /// If you want to apply a filter to any layer, you must do so with the MapLayer definition.
    /// </summary>
    [Serializable]
    public class BaseFilterParamDefinition
    {
        /// <summary>
        /// Filter name.
        /// </summary>
        public string FilterName;

        /// <summary>
        /// Filter value.
        /// </summary>
        public string FilterValue;

        /// <summary>
        /// Default construtor.
        /// </summary>
        public BaseFilterParamDefinition()
        {
            FilterName = "";
            FilterValue = "";
        }

        /// <summary>
        /// Construtor.
        /// </summary>
        public BaseFilterParamDefinition(string fName, string fValue)
        {
            FilterName = fName;
            FilterValue = fValue;
        }
    }
    #endregion

    #region BaseFilterParamCollection
    /// <summary>
    /// A collection of base filter paramaters.
    /// </summary>
    [Serializable]
    public class BaseFilterParamCollection : CollectionBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public BaseFilterParamCollection()
        {
        }

        /// <summary>
        /// Adds a filter parameter definition to the collection.
        /// </summary>
        /// <param name="filterParam">The filter parameter definition to add.</param>
        public void Add(BaseFilterParamDefinition filterParam)
        {
            InnerList.Add(filterParam);
        }

        /// <summary>
        /// Gets or sets the filter parameter definition to from the 
        /// collection by indexer.
        /// </summary>
        /// <param name="index">The index of the collection to get.</param>
        public BaseFilterParamDefinition this[int index]
        {
            get { return (BaseFilterParamDefinition)InnerList[index]; }
            set { InnerList[index] = value; }
        }
    }

    #endregion

    public class LayerRoleCollection
    {
        List<LayerRoleDefinition> roles = new List<LayerRoleDefinition>();

        public LayerRoleCollection()
        {
        }

        public void AddRole(string role, bool edit)
        {
            AddRole(new LayerRoleDefinition(role, edit));
        }

        public void AddRole(LayerRoleDefinition layerRole)
        {
            // Role names are unique, ignoring case. Adding a role again replaces the old entry,
            // including its edit flag.
            LayerRoleDefinition existing = roles.Find(r => r.Role.Equals(layerRole.Role, StringComparison.CurrentCultureIgnoreCase));

            if (existing != null)
            {
                roles.Remove(existing);
            }
            roles.Add(layerRole);
            // The list is kept sorted by role name, so enumeration and the generated Roles XML
            // come out in a fixed order.
            roles.Sort((r1, r2) => r1.Role.CompareTo(r2.Role));
        }

        public void RemoveRole(string role)
        {
            // This match ignores case, like Exists.
            LayerRoleDefinition layerRole = roles.Find(r => r.Role.Equals(role, StringComparison.CurrentCultureIgnoreCase));
            if (layerRole == null) return;
            roles.Remove(layerRole);
        }

        public bool Exists(string role)
        {
            return roles.Find(r => r.Role.Equals(role, StringComparison.CurrentCultureIgnoreCase)) != null;
        }

        public bool CanEdit(string role)
        {
            LayerRoleDefinition layerRole = roles.Find(r => r.Role.Equals(role, StringComparison.CurrentCultureIgnoreCase));
            if (layerRole == null) return false;
            return layerRole.Edit;
        }

        public LayerRoleDefinition this[int index]
        {
            get
            {
                // An index out of range returns null instead of throwing.
                if (index < 0 || index >= roles.Count) return null;
                return roles[index];
            }
        }

        public int Count
        {
            get
            {
                return roles.Count;
            }
        }

        /// <summary>
        /// Exposes the list's own enumerator so foreach works without an IEnumerable interface.
        /// </summary>
        public List<LayerRoleDefinition>.Enumerator GetEnumerator()
        {
            return roles.GetEnumerator();
        }
    }
}
