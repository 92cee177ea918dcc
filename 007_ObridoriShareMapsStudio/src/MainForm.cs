using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using log4net;
using Obridor.iShareMaps.Studio.Interfaces;
using static Obridor.Shared.Config.App;

namespace Obridor.iShareMaps.Studio
{
    /// <summary>
    /// The Studio's shell window: an MDI container hosting the modules, with the tree, toolbar,
    /// status bar and main menu they share.
    /// </summary>
    public class MainForm : Form, IShell
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.iShareMaps.Studio");

        /// <summary>
        /// The hosted modules, one top tree node each in this order: the node's text, the Type of
        /// its StudioTreeNode and the module. A module is registered with one line here.
        /// </summary>
        internal static List<(string Text, StudioTreeNodeType RootType, IModule Module)> CreateModules()
        {
            // A module's position in this list becomes its TypeIndex, and ModuleOf and
            // ActivateModule look modules up by that index, so reordering renumbers every module's
            // nodes.
            return new List<(string, StudioTreeNodeType, IModule)>
            {
                ("Languages", StudioTreeNodeType.LanguageDefinition, new Obridor.Languages.Studio.StudioMain()),
                ("Roles", StudioTreeNodeType.Roles, new Obridor.Roles.Editor.RolesEditor()),
                ("MyAlerts", StudioTreeNodeType.Module, new Obridor.MyAlerts.Studio.StudioMain()),
                ("Workflow", StudioTreeNodeType.Module, new Obridor.Workflow.Studio.WorkflowMain()),
                ("DataShare", StudioTreeNodeType.DataShare, new Obridor.iShareData.Admin.AdminMain()),
                ("Map Sources", StudioTreeNodeType.MapSource, new Obridor.MapSource.Editor.MapSourceEditor()),
            };
        }

        /// <summary>
        /// Toolbar buttons by index, as the modules' EnableToolbarButtons arrays use them.
        /// </summary>
        private static readonly string[] ToolbarButtons =
            { "Options", "Save", "New", "About", "Delete", "Add", "Remove", "Move up", "Move down", "New layer", "Expand all" };
        /// <summary>
        /// These texts are the New layer drop-down items and are passed to the module's Add. Their
        /// order is the index that EnableNewLayerMenu's items array uses.
        /// </summary>
        private static readonly string[] LayerTypes =
            { "MapSourceLayer", "MapSourceVirtualLayer", "MapSourceThematicLayer", "MapSourceOGCLayer" };

        public event EventHandler<BeforeSaveEventArgs> BeforeSave;

        public ToolStrip TheToolBar { get; set; }
        public StatusBar TheStatusBar { get; set; }
        public TreeView TheTreeView { get; set; }
        public Hashtable ConfigTable { get; } = new Hashtable();

        internal readonly List<IModule> Modules = new List<IModule>();
        internal bool RootConfigDirty;
        private int _activeModule = -1;
        private readonly ImageList treeIcons = new ImageList();
        private readonly ToolStripDropDownButton _newLayer;

        public MainForm()
        {
            Text = "iShareMaps Studio";
            IsMdiContainer = true;
            ClientSize = new Size(1024, 720);

            Menu = new MainMenu(new[]
            {
                new MenuItem("&File", new[]
                {
                    new MenuItem("&Options...", (s, e) => ShowSetup(0)),
                    new MenuItem("&Save", (s, e) => Save()),
                    new MenuItem("E&xit", (s, e) => Close()),
                }) { MergeType = MenuMerge.MergeItems },
                new MenuItem("&Help", new[] { new MenuItem("&About", (s, e) => ShowAbout()) }) { MergeType = MenuMerge.MergeItems, MergeOrder = 9 },
            });

            TheToolBar = new ToolStrip();
            foreach (string name in ToolbarButtons)
            {
                TheToolBar.Items.Add(name == "New layer" ? new ToolStripDropDownButton(name) : new ToolStripButton(name));
            }
            // "New layer" is the only button built as a drop-down, so this cast holds only while
            // it stays tenth in ToolbarButtons.
            _newLayer = (ToolStripDropDownButton)TheToolBar.Items[9];
            foreach (string layerType in LayerTypes) _newLayer.DropDownItems.Add(layerType);
            // The clicked item's text, one of LayerTypes, tells the module which layer to add.
            // Nothing happens while no module is active.
            _newLayer.DropDownItemClicked += (s, e) => ActiveModule?.Add(TheTreeView.SelectedNode, e.ClickedItem.Text);
            TheToolBar.ItemClicked += ToolBar_ItemClicked;
            // Only Options, Save and About start enabled. Buttons past the end of the array count
            // as off.
            EnableToolbarButtons(new[] { 1, 1, 0, 1 });

            // Mono's owner-drawn tree leaves the selected node's text out, so it draws the tree itself there.
            TheTreeView = new TreeView { Dock = DockStyle.Left, Width = 260, HideSelection = false,
                DrawMode = Type.GetType("Mono.Runtime") != null ? TreeViewDrawMode.Normal : TreeViewDrawMode.OwnerDrawText };
            // The modules draw extra marks from these icons by index (e.g. 51, a dependent workflow task): blank placeholders.
            for (int i = 0; i < 64; i++) treeIcons.Images.Add(new Bitmap(16, 16));
            TheTreeView.AfterSelect += (s, e) => SelectNode(e.Node);
            TheTreeView.NodeMouseClick += TreeView_NodeMouseClick;
            // Editing is allowed only when the node's module says so. A node with no module has
            // its edit cancelled.
            TheTreeView.BeforeLabelEdit += (s, e) => e.CancelEdit = ModuleOf(e.Node)?.IsTreeNodeEditable(e.Node) != true;
            TheTreeView.AfterLabelEdit += (s, e) => ModuleOf(e.Node)?.AfterTreeNodeEdit(e.Node, e.Label);
            TheTreeView.DrawNode += TreeView_DrawNode;

            TheStatusBar = new StatusBar();

            // Docking runs from the last added control back, so the status bar and toolbar span
            // the full width. The tree then fills the left between them and the splitter sits at
            // its right edge.
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(TheTreeView);
            Controls.Add(TheToolBar);
            Controls.Add(TheStatusBar);

            // The tree must exist before this, as each module builds its nodes in Initialize.
            foreach (var module in CreateModules())
            {
                RegisterModule(module.Text, module.RootType, module.Module);
            }
        }

        /// <summary>
        /// Adds the module's top node (Name = the module's class name, TypeIndex = its position)
        /// and lets the module build its children.
        /// </summary>
        private void RegisterModule(string text, StudioTreeNodeType rootType, IModule module)
        {
            TreeNode tn = new TreeNode(text)
            {
                Name = module.GetType().FullName,
                Tag = new StudioTreeNode { Type = rootType, TypeIndex = Modules.Count },
            };
            // The node and module are added before Initialize, so TypeIndex (Modules.Count before
            // the add) matches the module's index and the module finds itself registered.
            TheTreeView.Nodes.Add(tn);
            Modules.Add(module);
            module.Initialize(this, tn);
        }

        private IModule ActiveModule
        {
            // -1 means no module is active.
            get { return _activeModule >= 0 ? Modules[_activeModule] : null; }
        }

        private IModule ModuleOf(TreeNode tn)
        {
            StudioTreeNode stn = tn?.Tag as StudioTreeNode;
            // A node without a StudioTreeNode, or with an index outside Modules, has no module. It
            // is drawn by default and gets no menu or label edit.
            return stn != null && stn.TypeIndex >= 0 && stn.TypeIndex < Modules.Count ? Modules[stn.TypeIndex] : null;
        }

        private void SelectNode(TreeNode tn)
        {
            StudioTreeNode stn = tn.Tag as StudioTreeNode;
            // TypeIndex must be a valid module index here, because ActivateAndGetModule indexes
            // Modules without a check.
            if (stn != null) ActivateModule(stn.TypeIndex, tn);
        }

        #region IShell

        public void EnableToolbarButtons(int[] buttons)
        {
            for (int i = 0; i < TheToolBar.Items.Count; i++)
            {
                // For example, {1, 1, 0, 1} enables buttons 0, 1 and 3 and disables the rest.
                TheToolBar.Items[i].Enabled = i < buttons.Length && buttons[i] != 0;
            }
        }

        public IModule ActivateAndGetModule(int moduleIndex, TreeNode tn)
        {
            // On a switch, the old module is deactivated and the New layer drop-down is turned off
            // before the new module activates, so only the new module can turn it back on.
            // TreeNodeSelected runs on every selection, even within the same module.
            if (moduleIndex != _activeModule)
            {
                ActiveModule?.Deactivate();
                _activeModule = moduleIndex;
                DisableNewLayerMenu();
                Modules[moduleIndex].Activate();
            }
            Modules[moduleIndex].TreeNodeSelected(tn);
            return Modules[moduleIndex];
        }

        public void ActivateModule(int moduleIndex, TreeNode tn)
        {
            ActivateAndGetModule(moduleIndex, tn);
        }

        public TreeNode FindChildNode(TreeNode parentNode, string name)
        {
            // Returns the first child whose text matches exactly, unlike FindNodePath, which
            // ignores a trailing "*". Returns null when there is none.
            return parentNode.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == name);
        }

        public List<TreeNode> FindNodePath(string path)
        {
            return FindNodePath(null, path);
        }

        /// <summary>
        /// Matches the backslash-separated segments of path against node texts (less the "*"
        /// that marks unsaved changes), from the start node's children (or the top of the tree)
        /// down; returns the nodes matched, in order, up to the first segment that has no match.
        /// </summary>
        public List<TreeNode> FindNodePath(TreeNode startNode, string path)
        {
            List<TreeNode> chain = new List<TreeNode>();
            TreeNodeCollection nodes = startNode == null ? TheTreeView.Nodes : startNode.Nodes;
            // Empty segments are dropped, so leading, trailing or doubled backslashes do not
            // matter. An empty path gives an empty list.
            foreach (string segment in path.Split('\\').Where(s => s.Length > 0))
            {
                // For example, segment "Base" matches a node shown as "Base*".
                TreeNode match = nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text.TrimEnd('*') == segment);
                if (match == null) break;
                chain.Add(match);
                nodes = match.Nodes;
            }
            return chain;
        }

        public List<TreeNode> FindLayerNodes()
        {
            return FindAllNodesOfType(new List<StudioTreeNodeType> { StudioTreeNodeType.MapSourceLayer, StudioTreeNodeType.MapSourceVirtualLayer, StudioTreeNodeType.MapSourceThematicLayer, StudioTreeNodeType.MapSourceOGCLayer });
        }

        public List<TreeNode> FindLayerGroupNodes()
        {
            return FindAllNodesOfType(new List<StudioTreeNodeType> { StudioTreeNodeType.MapSourceLayerGroup, StudioTreeNodeType.MapSourceVirtualLayerGroup });
        }

        public List<TreeNode> FindAllNodesOfType(List<StudioTreeNodeType> types)
        {
            // Top nodes are included, and nodes come depth first with each parent before its
            // children.
            return TheTreeView.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Descendants(n)))
                .Where(n => n.Tag is StudioTreeNode && types.Contains(((StudioTreeNode)n.Tag).Type)).ToList();
        }

        public List<TreeNode> FindAllNodesOfType(TreeNode parent, List<StudioTreeNodeType> types)
        {
            // The parent itself is never included.
            return Descendants(parent).Where(n => n.Tag is StudioTreeNode && types.Contains(((StudioTreeNode)n.Tag).Type)).ToList();
        }

        private static IEnumerable<TreeNode> Descendants(TreeNode parent)
        {
            return parent.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Descendants(n)));
        }

        public TreeNode FindParentNodeOfType(TreeNode current, StudioTreeNodeType type)
        {
            return FindParentNodeOfType(current, type, false);
        }

        public TreeNode FindParentNodeOfType(TreeNode current, StudioTreeNodeType type, bool ignoreCurrent)
        {
            // With ignoreCurrent the search starts at the parent. A null current gives null.
            for (TreeNode tn = ignoreCurrent ? current?.Parent : current; tn != null; tn = tn.Parent)
            {
                if (tn.Tag is StudioTreeNode && ((StudioTreeNode)tn.Tag).Type == type) return tn;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the map source module's nodes (the module whose top node is a MapSource).
        /// </summary>
        public void RefreshMapSourceModule()
        {
            foreach (TreeNode tn in TheTreeView.Nodes)
            {
                // RegisterModule gives every top node a StudioTreeNode tag, which this cast relies
                // on.
                if (((StudioTreeNode)tn.Tag).Type != StudioTreeNodeType.MapSource) continue;
                // Children are cleared first so that Initialize rebuilds them instead of adding a
                // second copy.
                tn.Nodes.Clear();
                ModuleOf(tn).Initialize(this, tn);
            }
        }

        /// <summary>
        /// Opens the options on page index; OK writes them to the settings files.
        /// </summary>
        public void ShowSetup(int index)
        {
            using (OptionsForm options = new OptionsForm(ConfigTable) { ActivePageIndex = index })
            {
                // On Cancel, no setting is changed or written.
                if (options.ShowDialog(this) != DialogResult.OK) return;
                Config.WebService.SourceRootDir = options.SourceRootDir;
                Config.WebService.ConfigRootFile = options.ConfigRootFile;
                Config.MyAlertsService.DSN = options.MyAlertsDbConnection;
                Config.DataShare.ConfigFile = options.iShareDataConfigPath;
                Config.Workflow.SyncAppPath = options.iShareDataConsolePath;
                Config.Studio.SyncGUIDWhenSaving = options.SyncGuidsWhenSaving;
                SaveConfiguration();
            }
        }

        public void SetRootConfigDirty()
        {
            RootConfigDirty = true;
        }

        public void DisableNewLayerMenu()
        {
            _newLayer.Enabled = false;
        }

        public void EnableNewLayerMenu(int[] items)
        {
            for (int i = 0; i < _newLayer.DropDownItems.Count; i++)
            {
                _newLayer.DropDownItems[i].Enabled = i < items.Length && items[i] != 0;
            }
            // The drop-down is enabled only if at least one of its items is.
            _newLayer.Enabled = items.Any(i => i != 0);
        }

        public void DisableTreeview()
        {
            TheTreeView.Enabled = false;
        }

        public void EnableTreeview()
        {
            TheTreeView.Enabled = true;
        }

        #endregion

        /// <summary>
        /// Raises BeforeSave, saves the active module, then the root config when it is dirty.
        /// </summary>
        internal void Save()
        {
            BeforeSaveEventArgs args = new BeforeSaveEventArgs();
            // A handler can cancel the save. Its Callback runs only after the module and root
            // config are saved.
            BeforeSave?.Invoke(this, args);
            if (args.Cancel) return;
            // Only the active module saves, and only for the selected node.
            if (ActiveModule != null) ActiveModule.Save(TheTreeView.SelectedNode);
            if (RootConfigDirty) SaveRootConfig();
            args.Callback?.Invoke();
        }

        /// <summary>
        /// Writes the root config as it is on disk with the current languages.
        /// </summary>
        internal void SaveRootConfig()
        {
            try
            {
                new Obridor.Shared.MapSource.MapSourcesCollection().Save();
                // The flag is cleared only on success, so a failed save is asked about again on
                // closing.
                RootConfigDirty = false;
            }
            catch (Exception ex)
            {
                logger.Error("Saving the root config", ex);
                Obridor.Shared.Core.AutoMessageBox.Show(this, "The root configuration could not be saved:\n" + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ShowAbout()
        {
            using (About.About about = new About.About("Studio"))
            {
                about.ShowDialog(this);
            }
        }

        private void ToolBar_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            TreeNode tn = TheTreeView.SelectedNode;
            // Index 9, New layer, has no case because its drop-down items are handled by
            // DropDownItemClicked.
            switch (TheToolBar.Items.IndexOf(e.ClickedItem))
            {
                case 0: ShowSetup(0); break;
                case 1: Save(); break;
                case 2: ActiveModule?.Create(); break;
                case 3: ShowAbout(); break;
                case 4: ActiveModule?.Delete(tn); break;
                case 5: ActiveModule?.Add(tn); break;
                case 6: ActiveModule?.Remove(tn); break;
                case 7: ActiveModule?.MoveUp(tn); break;
                case 8: ActiveModule?.MoveDown(tn); break;
                case 10: TheTreeView.ExpandAll(); break;
            }
        }

        private void TreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            // Selecting first raises AfterSelect, which activates the node's module before its
            // menu is shown.
            TheTreeView.SelectedNode = e.Node;
            ModuleOf(e.Node)?.ModuleContextMenu(e.Node)?.Show(TheTreeView, e.Location);
        }

        private void TreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            IModule module = ModuleOf(e.Node);
            if (module != null) module.DrawTreeNode(sender, e, treeIcons);
            else e.DrawDefault = true;
        }

        /// <summary>
        /// Asks each module (a cancel is undone on all of them), offers to save a changed root
        /// config, then lets the modules save before quitting.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The first module that cancels stops the loop, and later modules are not asked.
            foreach (IModule module in Modules)
            {
                module.TryClosing(e);
                if (e.Cancel) break;
            }
            if (!e.Cancel && RootConfigDirty)
            {
                DialogResult answer = Obridor.Shared.Core.AutoMessageBox.Show(this, "The root configuration has changed, save now?",
                    Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (answer == DialogResult.Yes) SaveRootConfig();
                // No closes without saving. Cancel keeps the window open.
                e.Cancel = answer == DialogResult.Cancel;
            }
            if (e.Cancel)
            {
                // Every module is reset, including those never asked.
                foreach (IModule module in Modules) module.ResetClosing();
                return;
            }
            // Modules save only once nobody has cancelled.
            foreach (IModule module in Modules) module.SaveBeforeQuit();
            base.OnClosing(e);
        }
    }
}
