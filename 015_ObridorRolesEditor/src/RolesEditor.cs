/*
 * Runs a roles editor form inside the studio shell, which hands it a root tree node through
 * Initialize and then forwards selection, save, add, remove and close requests to it. Save, Add
 * and Remove are turned into clicks on this form's menu items, so shell actions and menu actions
 * follow the same checks. Selecting a node picks which panel is shown: only the root's FormNode is
 * shown, embedded in panelNode, and the tree path goes to the status bar. Unsaved state lives in
 * the root StudioTreeNode's IsDirty flag, mirrored by a trailing "*" on the root's text. The
 * closing handler, IsDirty and ResetClosing share _bClosingIgnore to decide whether a close should
 * prompt.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel ; 
using log4net;
using Obridor.Shared.Core;
using Obridor.Shared.MapSource;

using Obridor.iShareMaps.Studio;
using Obridor.iShareMaps.Studio.About;
using Obridor.iShareMaps.Studio.Interfaces;

namespace Obridor.Roles.Editor
{
	/// <summary>
	/// Roles editor hosted in the studio shell.
	/// </summary>
	public class RolesEditor : StudioBaseForm
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Roles.Editor");

        // Forms associated with tree nodes
        private FormNode _formNode = null;

        // Please use these with the context.. if indent levels are inconsistent then object formatting
        // becomes quite odd and error prone
        // Module Root
        private static int[] _NodeModuleRoot = new int[] { 1, 1, 0,
                                                           1, 0, 0,
                                                               0, 0, 0,
                                                               0, 0};
        private static int[] _NodeFirst = new int[]      { 1, 1, 0,
                                                           1, 0, 1,
                                                               0, 0, 0,
                                                               0, 0};
        private static int[] _NodeSubItems = new int[]   { 1, 1, 0,
                                                           1, 0, 0,
                                                               1, 0, 0,
                                                               0, 0};

        /// <summary>
        /// Index of the active child node, or -1 for none; showPanel resets it to -1, and
        /// ResetDirtyTags moves it only for the length of its loop.
        /// </summary>
        private int _activeNodeIndex = -1;
        /// <summary>
        /// Set only in Initialize when a shell is present; IsDirty, setDirtyTag, DoAReload and
        /// AddSubNode read it, and all but setDirtyTag use it without a null check, so Initialize
        /// must have run first.
        /// </summary>
        private System.Windows.Forms.TreeNode _nodeRoot;
        /// <summary>
        /// Last selected node whose Tag was non-null; AddSubNode, DeleteSubNode and the status bar
        /// text all work on it.
        /// </summary>
        private System.Windows.Forms.TreeNode _nodeSelected;
        /// <summary>
        /// The form currently shown in panelNode, or null when the panel is hidden; ResetDirtyTags
        /// refreshes it.
        /// </summary>
        private FormBase _currentform;
        /// <summary>
        /// Set once a close has gone ahead without saving, so IsDirty reports false and later
        /// closing checks do not prompt again; ResetClosing clears it.
        /// </summary>
        private bool _bClosingIgnore;
        private System.Windows.Forms.ContextMenu cmenu;
        private System.Windows.Forms.MenuItem menuDelete;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuFile;
        private System.Windows.Forms.MenuItem menuHelp;
        private System.Windows.Forms.MenuItem menuHelpAbout;
        private System.Windows.Forms.MenuItem menuHelpObridorOnline;
        private System.Windows.Forms.MenuItem menuFileReload;
        private System.Windows.Forms.Panel panelNode;
        private System.Windows.Forms.MenuItem menuView;
        private System.Windows.Forms.MenuItem menuViewLogs;
        private System.Windows.Forms.MenuItem menuViewLogsStudio;
        private System.Windows.Forms.MenuItem menuViewLogsConsoleApp;
        private System.Windows.Forms.MenuItem menuViewLogsDataShareConsoleApp;
        private System.Windows.Forms.MenuItem menuAdd;
        private System.Windows.Forms.MenuItem menuFileSave;

        public RolesEditor()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // TopLevel must be false before a Form can be added to another control's Controls,
            // otherwise WinForms refuses the Add.
            _formNode = new FormNode();
            _formNode.TopLevel = false;
            _formNode.ResumeLayout(false);
            _formNode.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            _formNode.Dock = System.Windows.Forms.DockStyle.Fill;
            _formNode.Show();

            panelNode.Controls.Add(_formNode);
            panelNode.Dock = System.Windows.Forms.DockStyle.Fill;
            // The panel stays hidden until showPanel is called for the root node.
            panelNode.Visible = false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RolesEditor));
            this.panelNode = new System.Windows.Forms.Panel();
            this.cmenu = new System.Windows.Forms.ContextMenu();
            this.menuAdd = new System.Windows.Forms.MenuItem();
            this.menuDelete = new System.Windows.Forms.MenuItem();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuFileReload = new System.Windows.Forms.MenuItem();
            this.menuFileSave = new System.Windows.Forms.MenuItem();
            this.menuView = new System.Windows.Forms.MenuItem();
            this.menuViewLogs = new System.Windows.Forms.MenuItem();
            this.menuViewLogsConsoleApp = new System.Windows.Forms.MenuItem();
            this.menuViewLogsDataShareConsoleApp = new System.Windows.Forms.MenuItem();
            this.menuViewLogsStudio = new System.Windows.Forms.MenuItem();
            this.menuHelp = new System.Windows.Forms.MenuItem();
            this.menuHelpAbout = new System.Windows.Forms.MenuItem();
            this.menuHelpObridorOnline = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // panelNode
            // 
            this.panelNode.Location = new System.Drawing.Point(8, 8);
            this.panelNode.Name = "panelNode";
            this.panelNode.Size = new System.Drawing.Size(32, 32);
            this.panelNode.TabIndex = 0;
            // 
            // cmenu
            // 
            this.cmenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAdd,
            this.menuDelete});
            // 
            // menuAdd
            // 
            this.menuAdd.Index = 0;
            this.menuAdd.Text = "Add";
            this.menuAdd.Click += new System.EventHandler(this.menuAdd_Click);
            // 
            // menuDelete
            // 
            this.menuDelete.Index = 1;
            this.menuDelete.Text = "Delete";
            this.menuDelete.Click += new System.EventHandler(this.menuDelete_Click);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile,
            this.menuView,
            this.menuHelp});
            // 
            // menuFile
            // 
            this.menuFile.Index = 0;
            this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFileReload,
            this.menuFileSave});
            this.menuFile.Text = "&File";
            // 
            // menuFileReload
            // 
            this.menuFileReload.Index = 0;
            this.menuFileReload.Text = "&Reload";
            this.menuFileReload.Click += new System.EventHandler(this.menuFileReload_Click);
            // 
            // menuFileSave
            // 
            this.menuFileSave.Index = 1;
            this.menuFileSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.menuFileSave.Text = "&Save";
            this.menuFileSave.Click += new System.EventHandler(this.menuFileSave_Click);
            // 
            // menuView
            // 
            this.menuView.Index = 1;
            this.menuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuViewLogs});
            this.menuView.Text = "&View";
            // 
            // menuViewLogs
            // 
            this.menuViewLogs.Index = 0;
            this.menuViewLogs.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuViewLogsConsoleApp,
            this.menuViewLogsDataShareConsoleApp,
            this.menuViewLogsStudio});
            this.menuViewLogs.Text = "&Logs";
            // 
            // menuViewLogsConsoleApp
            // 
            this.menuViewLogsConsoleApp.Index = 0;
            this.menuViewLogsConsoleApp.Text = "&ConsoleApp";
            this.menuViewLogsConsoleApp.Click += new System.EventHandler(this.menuViewLogsConsoleApp_Click);
            // 
            // menuViewLogsDataShareConsoleApp
            // 
            this.menuViewLogsDataShareConsoleApp.Index = 1;
            this.menuViewLogsDataShareConsoleApp.Text = "&DataShareConsoleApp";
            this.menuViewLogsDataShareConsoleApp.Click += new System.EventHandler(this.menuViewLogsDataShareConsoleApp_Click);
            // 
            // menuViewLogsStudio
            // 
            this.menuViewLogsStudio.Index = 2;
            this.menuViewLogsStudio.Text = "&Studio";
            this.menuViewLogsStudio.Click += new System.EventHandler(this.menuViewLogsStudio_Click);
            // 
            // menuHelp
            // 
            this.menuHelp.Index = 2;
            this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuHelpAbout,
            this.menuHelpObridorOnline});
            this.menuHelp.Text = "&Help";
            // 
            // menuHelpAbout
            // 
            this.menuHelpAbout.Index = 0;
            this.menuHelpAbout.Shortcut = System.Windows.Forms.Shortcut.F1;
            this.menuHelpAbout.Text = "&About";
            this.menuHelpAbout.Click += new System.EventHandler(this.menuHelpAbout_Click);
            // 
            // menuHelpObridorOnline
            // 
            this.menuHelpObridorOnline.Index = 1;
            this.menuHelpObridorOnline.Text = "Obridor &online";
            this.menuHelpObridorOnline.Click += new System.EventHandler(this.menuHelpObridorOnline_Click);
            // 
            // RolesEditor
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(792, 480);
            this.Controls.Add(this.panelNode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "RolesEditor";
            this.Text = "Roles Editor";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.StudioMain_Closing);
            this.ResumeLayout(false);

		}
		#endregion

        #region Not Altered from Studio... as is..
        /// <summary>
        /// I have written out the specific behaviour for the menu options so that you know what you don't need to see
        /// </summary>
        /// <param name="shell"></param>
        /// <param name="tn"></param>
        public override void Initialize(Obridor.iShareMaps.Studio.IShell shell, System.Windows.Forms.TreeNode tn)
        {
            base.Initialize(shell, tn);

            // _shell is read after the base call, so the root node is kept and the tree built only
            // when a shell is available.
            if (_shell != null)
            {
                _nodeRoot = tn;
                _initTreeNodes();
            }
        }

        /// <summary>
        /// Going through PerformClick means a shell save and Ctrl+S both reach menuFileSave_Click,
        /// which writes only when IsDirty is true.
        /// </summary>
        public override void Save(System.Windows.Forms.TreeNode tn)
        {
            // If a save job (like any shell action) has got to the editor, 
            // then its going to be a global save.
            this.menuFileSave.PerformClick();
        }

        /// <summary>
        /// The tn argument is not used; menuAdd_Click checks _nodeSelected instead, so an add
        /// happens only when the selected node is of type Roles.
        /// </summary>
        public override void Add(System.Windows.Forms.TreeNode tn)
		{
			// If an add job (like any shell action) has got to the editor, 
			// then its going to be a menu action
			this.menuAdd.PerformClick();
		}

        /// <summary>
        /// As with Add, tn is not used and menuDelete_Click decides on _nodeSelected, deleting only
        /// Customer nodes.
        /// </summary>
        public override void Remove(System.Windows.Forms.TreeNode tn)
		{
			// If a remove job (like any shell action) has got to the editor, 
			// then its going to be a delete action
			this.menuDelete.PerformClick();
		}
        #endregion

        public override void AfterTreeNodeEdit(System.Windows.Forms.TreeNode tn, string newValue)
		{
            if (newValue != null)
            {
                if (newValue != tn.Text)
                {
                    string s = (((StudioTreeNode)tn.Tag).Tag).ToString();
                }
            }
        }

        public override void TreeNodeSelected(System.Windows.Forms.TreeNode tn)
        {
            // Nodes with a null Tag are ignored entirely, so the previous selection, panel and
            // status bar stay as they were.
            if (tn.Tag != null)
            {
                _nodeSelected = tn;
                if (tn.Tag is StudioTreeNode)
                {
                    StudioTreeNode stn = (StudioTreeNode)tn.Tag;
                    // A StudioTreeNode with no Tag of its own is treated as the root; any other
                    // Tag string is passed to showPanel, where only "ROOT" shows the form.
                    if (stn.Tag != null)
                    {
                        string s = (stn.Tag).ToString();
                            showPanel(s, tn.Text);
                    }
                    else
                    {
                        showPanel("ROOT", "");
                    }
                }
                else
                {
                    AutoMessageBox.Show(this, "Invalid TreeNode (No StudioTreeNode)",
                        System.Windows.Forms.Application.ProductName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        #region dirtyness
		/// <summary>
		/// Reads only the root StudioTreeNode's IsDirty flag; child nodes are not consulted.
		/// </summary>
		public override bool IsDirty()
		{
   			// returns false if closing application is to be ignored
			bool bDirty = false ;

			// return true if closing application is OK and project has been amended i.e. dirty
			if (!_bClosingIgnore)
			{
                if (((StudioTreeNode)_nodeRoot.Tag).IsDirty)
                {
                    bDirty = true;
                }
			}
			return bDirty;		
		}

		public void setDirtyTag(bool bDirty)
		{
			setDirtyTag(bDirty, false);
		}

		/// <summary>
		/// Sets the root's dirty flag and keeps the trailing "*" in step with it; bFirstLevel is
		/// not used. For "Roles", true gives "Roles*" and a second true leaves it unchanged because
		/// the last character is already "*"; false then gives "Roles". The root text must be
		/// non-empty, since its last character is read.
		/// </summary>
		public void setDirtyTag(bool bDirty, bool bFirstLevel)
		{
            // This is the Roles editor, no need to flag a first level node...
            if (_nodeRoot != null)
			{
				string s = string.Empty ;
				string q = string.Empty ;
                ((StudioTreeNode)_nodeRoot.Tag).IsDirty = bDirty;
                s = _nodeRoot.Text;
                q = s.Substring(s.Length - 1, 1);
				if (q != "*" & bDirty)
				{
                    _nodeRoot.Text = _nodeRoot.Text + "*";
				}
				else if (q == "*" & !bDirty)
				{
                    _nodeRoot.Text = _nodeRoot.Text.Substring(0, s.Length - 1);
                }
			}
		}
        #endregion

        #region Reload
        /// <summary>
        /// This just reloads the tree nodes
        /// </summary>
        private void DoAReload()
        {
            // BeginUpdate/EndUpdate stop the tree view redrawing for each node while it is emptied
            // and rebuilt.
            _shell.TheTreeView.BeginUpdate();
            // Clean out the treenodes
            foreach (TreeNode tnModule in _nodeRoot.Nodes)
            {
                // Grandchildren, then children, then the root's own children are cleared before
                // _initTreeNodes rebuilds under the same root node.
                foreach (TreeNode tnTyped in tnModule.Nodes)
                {
                    tnTyped.Nodes.Clear();
                }
                tnModule.Nodes.Clear();
            }

            _nodeRoot.Nodes.Clear();

            _initTreeNodes();
            _shell.TheTreeView.EndUpdate();
        }

        #endregion

        #region Node Management

        private void _initTreeNodes()
        {
        }

        /// <summary>
        /// Picks a child name not already used under the selected node, trying "Sub node", then
        /// "Sub node1", "Sub node2" and so on, and rescanning from the start after each rename. For
        /// children "Sub node" and "Sub node1": the first pass renames to "Sub node1", the second
        /// to "Sub node2", and the third finds no match. The comparison is case-sensitive.
        /// </summary>
        private void AddSubNode()
        {
            string sNewNodeName = "Sub node";
            bool bLoop = false;
            int iCtr = 1;

            do
            {
                int iX = 0;
                for (iX = 0; iX < _nodeSelected.Nodes.Count; iX++)
                {
                    TreeNode tnChild = _nodeSelected.Nodes[iX];
                    if (sNewNodeName == tnChild.Text)
                    {
                        sNewNodeName = "Sub node" + (iCtr++).ToString();
                        // Breaking leaves iX below Count, so the test after the for loop keeps
                        // bLoop false and the scan runs again with the new name.
                        break;
                    }
                }
                if (iX == _nodeSelected.Nodes.Count)
                {
                    // No match, so..
                    bLoop = true;
                }

            } while (bLoop == false);

            TreeNode tn = _nodeSelected.Nodes.Add(sNewNodeName);
            tn.ImageIndex = 12;
            tn.SelectedImageIndex = 12;
            StudioTreeNode stn = new StudioTreeNode();
            // New nodes are Customer type, which is the type menuDelete_Click requires, so they
            // can be deleted but cannot have children of their own added; TypeIndex is copied from
            // the root.
            stn.Type = StudioTreeNodeType.Customer;
            stn.TypeIndex = ((StudioTreeNode)_nodeRoot.Tag).TypeIndex;
            // This Tag is non-empty and not "ROOT", so selecting the new node later hides the
            // panel.
            stn.Tag = "Sub Node";
            tn.Tag = stn;
            if (_nodeSelected.IsExpanded == false)
            {
                _nodeSelected.Expand();
            }
            setDirtyTag(true);


        }

        private void DeleteSubNode()
        {
            // The parent is read before Remove, because a removed node no longer has a Parent or a
            // TreeView; for the same reason the selection is set through _nodeRoot.TreeView.
            TreeNode tnParent = _nodeSelected.Parent;
            _nodeSelected.Remove();
            _nodeRoot.TreeView.SelectedNode = tnParent;
            setDirtyTag(true);
        }

        #endregion

        /// <summary>
        /// Open the correct node form
        /// </summary>
        /// <param name="nodeTag"></param>
        /// <param name="sName"></param>
        private void showPanel(string nodeTag, string sName)
        {
            // An empty tag changes nothing, not even the status bar.
            if (nodeTag.Length > 0)
            {
                // For the root, FormNode is given this editor, the clicked node, the root and the
                // active index before FillInForm, and the toolbar buttons are set from
                // _NodeModuleRoot.
                if (nodeTag == "ROOT")
                {
                    panelNode.Visible = true;
                    _activeNodeIndex = -1;
                    _formNode.CallingForm = this;
                    _formNode.Initialise();
                    _formNode.tnSelected = _nodeSelected; // passes in the exact treenode that has been clicked on
                    _formNode.ActiveNodeIndex = _activeNodeIndex;
                    _formNode.nodeRoot = _nodeRoot;      // passes in the root node for the customStudioTreeNode
                    _formNode.FillInForm("Hello World!");
                    _currentform = _formNode;
                    _shell.EnableToolbarButtons(_NodeModuleRoot);
                }
                else
                {
                    // Any other tag hides the form and clears _currentform, so ResetDirtyTags has
                    // nothing to refresh.
                    panelNode.Visible = false;
                    _activeNodeIndex = -1;
                    _currentform = null;
                }
                _shell.TheStatusBar.Text = ConstructStatusBarString(_nodeSelected);
            }
        }

        /// <summary>
        /// Builds up statusbar text
        /// </summary>
        /// <param name="tn"></param>
        /// <returns></returns>
        private string ConstructStatusBarString(TreeNode tn)
        {
            // Builds the path from the root down by prepending each ancestor, so a child "Sub
            // node" under "Roles" gives "Roles > Sub node"; a null node gives "Example".
            string sStatus = "Example";
            if (tn != null)
            {
                sStatus = tn.Text;
                TreeNode tnAncestor = tn.Parent;
                while (tnAncestor != null)
                {
                    sStatus = tnAncestor.Text + " > " + sStatus;
                    tnAncestor = tnAncestor.Parent;
                }
            }
            return sStatus;
        }

        /// <summary>
        /// Event handler for the form closing event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StudioMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // dr starts as No, so a clean editor closes without a prompt and still sets
            // _bClosingIgnore.
            DialogResult dr = DialogResult.No;

            if (!_bClosingIgnore)
            {
                if (IsDirty())
                {
                    dr = AutoMessageBox.Show(this, "Changes have not been saved, save now?",
                        System.Windows.Forms.Application.ProductName,
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                }
                // Yes saves, clears the dirty marks and lets the close go ahead without setting
                // _bClosingIgnore.
                if (dr == DialogResult.Yes)
                {
                    menuFileSave_Click(this, EventArgs.Empty);
                    ResetDirtyTags();
                    return;
                }

                // Cancel stops the close and leaves _bClosingIgnore unset, so the next close
                // attempt prompts again.
                if (dr == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                // Reached on No or when nothing was dirty; from now on IsDirty returns false until
                // ResetClosing.
                _bClosingIgnore = true ;
            }
        }	


        /// <summary>
        /// Lets the shell run the same prompt with its own CancelEventArgs; the null sender is not
        /// read.
        /// </summary>
        public override void TryClosing (System.ComponentModel.CancelEventArgs e )
        {
            StudioMain_Closing(null, e);
        }

        /// <summary>
        /// setDirtyTag works only on _nodeRoot, so each pass clears the same root flag and star,
        /// and with no child nodes nothing is cleared here; the saved index is restored afterwards.
        /// </summary>
        private void ResetDirtyTags()
        {
            int iSaveActiveNodeIndex = _activeNodeIndex;

            for (int n = 0; n < _nodeRoot.Nodes.Count; n++)
            {
                _activeNodeIndex = n;
                setDirtyTag(false);  
            }
            _activeNodeIndex = iSaveActiveNodeIndex;
            if (_currentform != null)
            {
                _currentform.RefreshDisplay();
            }
        }

        /// <summary>
        /// Clears the flag set by a close that went ahead, so IsDirty and the closing prompt work
        /// again.
        /// </summary>
        public override void ResetClosing()
        {
            _bClosingIgnore = false;
        }

        #region Menu Event handlers

        /// <summary>
        /// Does nothing unless IsDirty is true, which includes the case where _bClosingIgnore is
        /// set. After FormNode writes the root config and map sources, both the editor's and the
        /// form's dirty marks are cleared and the form is refreshed.
        /// </summary>
        private void menuFileSave_Click(object sender, EventArgs e)
        {
            if (IsDirty())
            {
                _formNode.SaveRootConfig();
                _formNode.SaveMapSources();
                setDirtyTag(false);
                _formNode.setDirtyTag(false);
                _formNode.RefreshScreen();
            }
        }

        private void menuHelpObridorOnline_Click(object sender, System.EventArgs e)
        {
            Obridor.Shared.Core.Apps.OpenObridorHelp();
        }

        private void menuHelpAbout_Click(object sender, System.EventArgs e)
        {
            // The About dialog is modal and disposed as soon as it closes.
            About frmAbout = new About("Roles Editor");
            frmAbout.ShowDialog(this);
            frmAbout.Dispose();
            frmAbout = null;
        }
        
        private void menuFileReload_Click(object sender, System.EventArgs e)
        {
            DoAReload();
        }


        private void menuViewLogsStudio_Click(object sender, EventArgs e)
        {
            // The path is relative, so it is resolved against the process's current directory
            // rather than the executable's folder.
            ViewLog(Path.Combine("logs", "Studio.log"));
        }

        private void menuViewLogsDataShareConsoleApp_Click(object sender, EventArgs e)
        {
            ViewLog(Path.Combine("logs", "iShareDataSyncConsole.log"));
        }

        private void menuViewLogsConsoleApp_Click(object sender, EventArgs e)
        {
            ViewLog(Path.Combine("logs", "ConsoleApp.log"));
        }

        // Opens a log in Notepad, or says that it does not exist, as the other modules' View > Logs do.
        private void ViewLog(string sLog)
        {
            // File.Exists resolves the relative path against the current directory, and Notepad
            // receives the same relative path.
            if (File.Exists(sLog))
            {
                Apps.OpenNotepad(sLog);
            }
            else
            {
                AutoMessageBox.Show(this, "Log file '" + sLog + "' does not exist.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }


        /// <summary>
        /// Add a child node - reacts to menu item item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void menuAdd_Click(object sender, System.EventArgs e)
		{
			// The add should always provide a visual cue to the user of the action...
            if (_nodeSelected != null &&
                _nodeSelected.Tag is StudioTreeNode &&
                ((StudioTreeNode)_nodeSelected.Tag).Type == StudioTreeNodeType.Roles)
            {
                // Adding is allowed only under a Roles-type node; any other selection, or none,
                // does nothing.
                AddSubNode();
            }
        }

        /// <summary>
        /// Delete the seleted node - reacts to menu item click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void menuDelete_Click(object sender, System.EventArgs e)
		{
            // The delete should always provide a visual cue to the user of the action...
            if (_nodeSelected != null &&
                _nodeSelected.Tag is StudioTreeNode &&
                ((StudioTreeNode)_nodeSelected.Tag).Type == StudioTreeNodeType.Customer) 
            {
                // Only Customer-type nodes, such as those AddSubNode creates, can be deleted, so
                // the root and Roles nodes cannot be removed this way.
                DeleteSubNode();
            }
		}
        #endregion        
    }
}
