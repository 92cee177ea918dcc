using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Obridor.iShareData.Lib;
using Obridor.iShareMaps.Studio;
using Obridor.iShareMaps.Studio.Interfaces;
using Obridor.Shared.Core;
using Obridor.Shared.MapSource;
using Obridor.Shared.MapSource.Layers;
using static Obridor.Shared.Config.App;

namespace Obridor.MapSource.Editor
{
    /// <summary>
    /// The Studio module for map sources: one node per map source of the root config (loaded as the
    /// Security client user), each with the nodes whose panes this module has (Find Address, Log
    /// Fault). A pane is created the first time its node is selected and kept until saved.
    /// </summary>
    public class MapSourceEditor : StudioBaseForm
    {
        // Options, Save, New (off), About
        private static readonly int[] _toolbarButtons = { 1, 1, 0, 1 };

        private readonly Panel panelPane = new Panel { Dock = DockStyle.Fill };
        private readonly Dictionary<TreeNode, BaseEditor> _panes = new Dictionary<TreeNode, BaseEditor>();
        private TreeNode _nodeRoot;
        private MapSourcesCollection _mapSources;
        private DataShare _isdConfig;
        private bool _settingsDirty;
        private bool _closingIgnore;

        public MapSourceEditor()
        {
            Controls.Add(panelPane);
        }

        public override void Initialize(IShell shell, TreeNode tn)
        {
            base.Initialize(shell, tn);
            _nodeRoot = tn;
            // Initialize can run again with a new root node. The old panes are keyed by the old
            // tree's nodes, so they are disposed and dropped.
            foreach (BaseEditor pane in _panes.Values) pane.Dispose();
            _panes.Clear();
            // Each map source's MapName is used below as the node text and as SourceId, the key
            // into AllMapSourceConfigs.
            _mapSources = new MapSourcesCollection(Config.Security.ClientUserName, false);
            foreach (MapSourceDefinition ms in _mapSources)
            {
                TreeNode msNode = AddNode(tn, ms.MapName, StudioTreeNodeType.MapSource, ms.MapName);
                AddNode(msNode, "Find Address", StudioTreeNodeType.MapSourceFindAddress, ms.MapName);
                AddNode(msNode, "Log Fault", StudioTreeNodeType.MapSourceLogFault, ms.MapName);
            }
        }

        /// <summary>
        /// Child nodes carry the module's TypeIndex, so the shell routes them to this module.
        /// </summary>
        private TreeNode AddNode(TreeNode parent, string text, StudioTreeNodeType type, string mapName)
        {
            TreeNode tn = new TreeNode(text)
            {
                Tag = new StudioTreeNode { Type = type, TypeIndex = ((StudioTreeNode)parent.Tag).TypeIndex, SourceId = mapName },
            };
            parent.Nodes.Add(tn);
            return tn;
        }

        public override void TreeNodeSelected(TreeNode tn)
        {
            _shell.EnableToolbarButtons(_toolbarButtons);
            _shell.TheStatusBar.Text = tn.FullPath;
            BaseEditor pane;
            // Panes are cached per node, so unsaved edits survive moving between nodes until Save.
            // A map source node gets no pane (CreatePane returns null), so nothing is cached and
            // the loop below hides every pane.
            if (!_panes.TryGetValue(tn, out pane))
            {
                pane = CreatePane((StudioTreeNode)tn.Tag);
                if (pane != null) _panes.Add(tn, pane);
            }
            foreach (Control c in panelPane.Controls) c.Visible = c == pane;
        }

        private BaseEditor CreatePane(StudioTreeNode stn)
        {
            BaseEditor pane;
            if (stn.Type == StudioTreeNodeType.MapSourceFindAddress)
            {
                // One DataShare is created on first need and shared by every Find Address pane.
                if (_isdConfig == null) _isdConfig = new DataShare();
                XmlDocument doc = ((MapSourceConfig)_mapSources.AllMapSourceConfigs[stn.SourceId]).MsXmlDoc;
                // The element passed may be null when the map source has no FindAddress yet;
                // WriteFindAddress creates it on save.
                pane = new FindAddressLookups(doc.DocumentElement.SelectSingleNode("FindAddress"))
                {
                    isdConfig = _isdConfig,
                    IsMyAlertsEnabled = !string.IsNullOrEmpty(Config.MyAlertsService.DSN),
                };
            }
            else if (stn.Type == StudioTreeNodeType.MapSourceLogFault)
            {
                pane = new BaseEditor { Text = "Log Fault" };
                PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = new PropertyGridLogFaultSettings() };
                // Sets both flags: the pane's flag drives IsDirty, and _settingsDirty makes Save
                // call SaveConfiguration.
                grid.PropertyValueChanged += (s, e) => { _settingsDirty = true; pane.SetDirtyTag(true); };
                pane.Controls.Add(grid);
            }
            else
            {
                return null;
            }
            pane.ParentContainer = this;
            // A Form must not be top-level to be added to another control's Controls; WinForms
            // throws otherwise.
            pane.TopLevel = false;
            pane.FormBorderStyle = FormBorderStyle.None;
            pane.Dock = DockStyle.Fill;
            panelPane.Controls.Add(pane);
            pane.FirstRun = false;
            pane.Show();
            return pane;
        }

        /// <summary>
        /// Marks the module's top node (text ending "*") as holding unsaved changes, or clears it.
        /// </summary>
        public void setDirtyTag(bool isDirty)
        {
            ((StudioTreeNode)_nodeRoot.Tag).IsDirty = isDirty;
            // Trimming first keeps repeated calls from stacking stars, e.g. "Map Sources*" stays
            // "Map Sources*" when set dirty again.
            _nodeRoot.Text = _nodeRoot.Text.TrimEnd('*') + (isDirty ? "*" : "");
        }

        public override bool IsDirty()
        {
            // After the user answers No on closing, this reports clean until ResetClosing, so the
            // close is not prompted again.
            return !_closingIgnore && (((StudioTreeNode)_nodeRoot.Tag).IsDirty || _panes.Values.Any(p => p.Dirty));
        }

        /// <summary>
        /// Writes each changed Find Address pane into its map source file, and the settings when
        /// the Log Fault settings changed.
        /// </summary>
        public override void Save(TreeNode tn)
        {
            foreach (KeyValuePair<TreeNode, BaseEditor> pane in _panes)
            {
                FindAddressLookups lookups = pane.Value as FindAddressLookups;
                if (lookups != null && lookups.Dirty)
                {
                    MapSourceConfig config = (MapSourceConfig)_mapSources.AllMapSourceConfigs[((StudioTreeNode)pane.Key.Tag).SourceId];
                    // This rewrites the in-memory document; only config.Save persists it.
                    WriteFindAddress(config.MsXmlDoc, lookups.LayerGroups);
                    config.Save();
                }
                // Every pane is cleared here, including Log Fault panes, whose values go out
                // through SaveConfiguration.
                pane.Value.Dirty = false;
            }
            if (_settingsDirty) SaveConfiguration();
            _settingsDirty = false;
            setDirtyTag(false);
        }

        public override void TryClosing(CancelEventArgs e)
        {
            if (!IsDirty()) return;
            DialogResult dr = AutoMessageBox.Show(MdiParent, "Map source changes have not been saved, save now?",
                Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            // Save does not read its node argument, so null is passed.
            if (dr == DialogResult.Yes) Save(null);
            else if (dr == DialogResult.Cancel) e.Cancel = true;
            else _closingIgnore = true;
        }

        public override void ResetClosing()
        {
            _closingIgnore = false;
        }

        /// <summary>
        /// Replaces the map source's FindAddress element with the groups, in the shape
        /// FindAddressLookups.LoadFromXML and BaseLayerDefinition.Load read: DataSourceGroup (Name,
        /// LookupDataSources/LookupDataSource with Name, UniqueField, Fields, LinkFields; the MyAlerts
        /// options as attributes of LookupDataSource and Fields).
        /// </summary>
        internal static void WriteFindAddress(XmlDocument doc, BaseLayerGroupsCollection groups)
        {
            // RemoveAll drops the element's attributes as well as its children, so everything
            // under FindAddress is rebuilt from the groups.
            XmlNode findAddress = doc.DocumentElement.SelectSingleNode("FindAddress") ?? doc.DocumentElement.AppendChild(doc.CreateElement("FindAddress"));
            findAddress.RemoveAll();
            foreach (BaseLayerGroupDefinition group in groups)
            {
                XmlElement groupNode = Append(findAddress, "DataSourceGroup", null);
                Append(groupNode, "Name", group.Name);
                XmlElement lookups = Append(groupNode, "LookupDataSources", null);
                foreach (BaseLayerDefinition layer in group.Layers)
                {
                    XmlElement ds = Append(lookups, "LookupDataSource", null);
                    // This UniqueField attribute holds the MyAlerts unique field. It is separate
                    // from the UniqueField child element written below.
                    if (!string.IsNullOrEmpty(layer.MyAlertsUniqueField)) ds.SetAttribute("UniqueField", layer.MyAlertsUniqueField);
                    // The MyAlerts attributes are written only when the rule applies; their
                    // absence means the rule is off.
                    if (layer.ApplyMyAlertsRule) SetMyAlertsAttributes(ds, layer.MyAlertsCheckChildAdd, layer.MyAlertsCheckChildRemove, layer.MyAlertsCheckChildNumber);
                    Append(ds, "Name", layer.Name);
                    Append(ds, "UniqueField", layer.UniqueField);
                    XmlElement fields = Append(ds, "Fields", null);
                    if (layer.ApplyMyAlertsRuleToFields) SetMyAlertsAttributes(fields, layer.MyAlertsCheckFieldAdd, layer.MyAlertsCheckFieldRemove, layer.MyAlertsCheckFieldNumber);
                    foreach (BaseFieldDefinition field in layer.Fields)
                    {
                        XmlElement f = Append(fields, "Field", field.Name);
                        // Field attributes are copied as they are, in dictionary order.
                        foreach (KeyValuePair<string, string> att in field.Attributes) f.SetAttribute(att.Key, att.Value);
                    }
                    XmlElement links = Append(ds, "LinkFields", null);
                    foreach (LinkFieldDefinition link in layer.LinkFields)
                    {
                        XmlElement l = Append(links, "LinkField", null);
                        Append(l, "Name", link.Name);
                        Append(l, "BaseUrl", link.BaseUrl);
                        Append(l, "UniqueId", link.UniqueIdField);
                        Append(l, "Target", link.Target);
                    }
                }
            }
        }

        private static void SetMyAlertsAttributes(XmlElement e, bool childAdd, bool childRemove, bool childNumber)
        {
            e.SetAttribute("Type", "IncludeUpdate");
            // bool.ToString gives "True"/"False"; lower-casing gives the XML boolean form
            // "true"/"false".
            e.SetAttribute("ChildAdd", childAdd.ToString().ToLower());
            e.SetAttribute("ChildRemove", childRemove.ToString().ToLower());
            e.SetAttribute("ChildNumber", childNumber.ToString().ToLower());
        }

        private static XmlElement Append(XmlNode parent, string name, string text)
        {
            // The parent must be an element, not the document itself, because
            // XmlDocument.OwnerDocument is null.
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            // A null or empty value still writes the element, just empty, e.g. <Target />.
            if (!string.IsNullOrEmpty(text)) e.InnerText = text;
            parent.AppendChild(e);
            return e;
        }
    }
}
