/*
 * Hosts the languages plugin inside a shell's tree view. Initialize keeps the shell's root node
 * and builds one child node per named language from a newly created LanguageDef. Selecting a node
 * shows one of two embedded editor panels and passes each the shared _languageDef. Adding and
 * deleting take the same path whether started from the context menu, from the shell's Add/Remove
 * calls or from the embedded form's events: a dialog, a change to _languageDef, the root config
 * marked dirty, and a full tree rebuild through DoAReload when the change reports success. Closing
 * checks the root node's dirty flag and may save through the Studio object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using log4net;
using Obridor.Languages.Core;
using Obridor.Shared.Config;
using Obridor.Shared.Core;
using Obridor.iShareMaps.Studio.Interfaces;

namespace Obridor.Languages.Studio
{
    public class StudioMain : iShareMaps.Studio.StudioBaseForm
    {
        /// <summary>
        /// One static logger, shared by all instances, under the plugin's namespace name.
        /// </summary>
        private static readonly log4net.ILog logger = LogManager.GetLogger("Obridor.Languages.Studio");

        /// <summary>
        /// Arrays handed to _shell.EnableToolbarButtons: _NodeModuleRoot when the root panel is
        /// shown, _NodeFirst when a language panel is shown. The shell decides what each position
        /// means.
        /// </summary>
        private static readonly int[] _NodeModuleRoot = new int[] { 1, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0 };
        private static readonly int[] _NodeFirst = new int[] { 1, 1, 0, 1, 0, 1, 0, 0, 0, 0, 0 };
        private static readonly int[] _NodeSubItems = new int[] { 1, 1, 0, 1, 0, 0, 1, 0, 0, 0, 0 };

        private MainMenu mainMenu1;
        private MenuItem menuFile;
        private MenuItem menuFileReload;
        private MenuItem menuFileSave;
        private MenuItem menuView;
        private MenuItem menuViewLogs;
        private MenuItem menuViewLogsConsoleApp;
        private MenuItem menuViewLogsDataShareConsoleApp;
        private MenuItem menuViewLogsStudio;
        private MenuItem menuHelp;
        private MenuItem menuHelpAbout;

        /// <summary>
        /// Built on the first _initTreeNodes call; later rebuilds reload its settings instead of
        /// creating a new one.
        /// </summary>
        private Studio _studio = null;

        private readonly frmLangDef _frmLangDef = null;
        private readonly frmLangLocal _frmLangLocal = null;

        /// <summary>
        /// The shell's node for this plugin, stored in Initialize; all language nodes are rebuilt
        /// beneath it.
        /// </summary>
        private System.Windows.Forms.TreeNode _nodeRoot = null;

        /// <summary>
        /// The last selected node that had a Tag; save, delete, panel choice and the status bar all
        /// read it.
        /// </summary>
        private System.Windows.Forms.TreeNode _nodeSelected = null;

        private MenuItem menuHelpObridorOnline;

        private System.Windows.Forms.ContextMenu cmenu;
        private System.Windows.Forms.MenuItem menuAdd;
        private System.Windows.Forms.MenuItem menuDelete;

        /// <summary>
        /// The editor form behind the visible panel, or null; the cursor changes fall back to
        /// _frmLangDef when it is null.
        /// </summary>
        private FormBase _currentform = null;

        /// <summary>
        /// While true, IsDirty reports false and closing asks nothing; ResetClosing sets it back.
        /// </summary>
        private bool _bClosingIgnore = false;

        /// <summary>
        /// Replaced on every rebuild and shared with Studio and with both editor forms.
        /// </summary>
        private Obridor.Languages.Core.LanguageDef _languageDef = null;

        /// <summary>
        /// -1 for the root and other nodes, 0 for language nodes; ResetDirtyTags changes it for a
        /// while and then restores it.
        /// </summary>
        private int _activeNodeIndex = -1;
        private System.Windows.Forms.Panel panelNode;
        private System.Windows.Forms.Panel panelLang;

		private System.ComponentModel.IContainer components;

		
        /// <summary>
        /// Constructor - Initialise the form...
        /// </summary>
        public StudioMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // The form is made a borderless, non-top-level child so that its controls can be
            // hosted inside this window.
            _frmLangDef = new frmLangDef();
            _frmLangDef.TopLevel = false;
            _frmLangDef.ResumeLayout(false);
            _frmLangDef.FormBorderStyle = FormBorderStyle.None;
            _frmLangDef.Dock = DockStyle.Fill;
            _frmLangDef.Show();

            // A WinForms control has one parent, so this moves the group box, the only control on
            // frmLangDef itself, into panelNode. The form object stays alive because it still
            // handles that box's button clicks.
            panelNode.Controls.Add(_frmLangDef.Controls[0]);
            panelNode.Controls[0].Dock = DockStyle.Fill;
            panelNode.Dock = DockStyle.Fill;

            // Routes the embedded Add and Remove buttons to the same AddLanguage and
            // DeleteLanguage paths the context menu uses.
            _frmLangDef.AddLanguage += new frmLangDef.AddLanguageHandler(_frmLangDef_AddLanguage);
            _frmLangDef.RemoveLanguage += new frmLangDef.RemoveLanguageHandler(_frmLangDef_RemoveLanguage);

            // The local-language editor is embedded the same way; its first control moves into
            // panelLang.
            this._frmLangLocal = new frmLangLocal();
            this._frmLangLocal.TopLevel = false;
            this._frmLangLocal.ResumeLayout(false);
            this._frmLangLocal.FormBorderStyle = FormBorderStyle.None;
            this._frmLangLocal.Dock = DockStyle.Fill;
            this._frmLangLocal.Show();
            this.panelLang.Controls.Add(this._frmLangLocal.Controls[0]);
            this.panelLang.Controls[0].Dock = DockStyle.Fill;
            this.panelLang.Dock = DockStyle.Fill;

            // Both panels stay hidden until showPanel picks one for a selected node.
            this.panelNode.Visible = false;
            this.panelLang.Visible = false;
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StudioMain));
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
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
            this.cmenu = new System.Windows.Forms.ContextMenu();
            this.menuAdd = new System.Windows.Forms.MenuItem();
            this.menuDelete = new System.Windows.Forms.MenuItem();
            this.panelNode = new System.Windows.Forms.Panel();
            this.panelLang = new System.Windows.Forms.Panel();
            this.SuspendLayout();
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
            this.menuFile.Text = "File";
            // 
            // menuFileReload
            // 
            this.menuFileReload.Index = 0;
            this.menuFileReload.Text = "Reload";
            this.menuFileReload.Click += new System.EventHandler(this.menuFileReload_Click);
            // 
            // menuFileSave
            // 
            this.menuFileSave.Index = 1;
            this.menuFileSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.menuFileSave.Text = "Save";
            this.menuFileSave.Click += new System.EventHandler(this.menuFileSave_Click);
            // 
            // menuView
            // 
            this.menuView.Index = 1;
            this.menuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuViewLogs});
            this.menuView.Text = "View";
            // 
            // menuViewLogs
            // 
            this.menuViewLogs.Index = 0;
            this.menuViewLogs.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuViewLogsConsoleApp,
            this.menuViewLogsDataShareConsoleApp,
            this.menuViewLogsStudio});
            this.menuViewLogs.Text = "logs";
            // 
            // menuViewLogsConsoleApp
            // 
            this.menuViewLogsConsoleApp.Index = 0;
            this.menuViewLogsConsoleApp.Text = "ConsoleApp";
            this.menuViewLogsConsoleApp.Click += new System.EventHandler(this.menuViewLogsConsoleApp_Click);
            // 
            // menuViewLogsDataShareConsoleApp
            // 
            this.menuViewLogsDataShareConsoleApp.Index = 1;
            this.menuViewLogsDataShareConsoleApp.Text = "DataShareConsoleApp";
            this.menuViewLogsDataShareConsoleApp.Click += new System.EventHandler(this.menuViewLogsDataShareConsoleApp_Click);
            // 
            // menuViewLogsStudio
            // 
            this.menuViewLogsStudio.Index = 2;
            this.menuViewLogsStudio.Text = "Studio";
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
            // cmenu
            // 
            this.cmenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAdd,
            this.menuDelete});
            // 
            // menuAdd
            // 
            this.menuAdd.Index = 0;
            this.menuAdd.Text = "Add New Map File";
            this.menuAdd.Click += new System.EventHandler(this.menuAdd_Click);
            // 
            // menuDelete
            // 
            this.menuDelete.Index = 1;
            this.menuDelete.Text = "Delete Map File";
            this.menuDelete.Click += new System.EventHandler(this.menuDelete_Click);
            // 
            // panelNode
            // 
            this.panelNode.Location = new System.Drawing.Point(32, 40);
            this.panelNode.Name = "panelNode";
            this.panelNode.Size = new System.Drawing.Size(200, 100);
            this.panelNode.TabIndex = 0;
            // 
            // panelLang
            // 
            this.panelLang.Location = new System.Drawing.Point(32, 152);
            this.panelLang.Name = "panelLang";
            this.panelLang.Size = new System.Drawing.Size(200, 100);
            this.panelLang.TabIndex = 0;
            // 
            // StudioMain
            // 
            this.ClientSize = new System.Drawing.Size(728, 474);
            this.Controls.Add(this.panelNode);
            this.Controls.Add(this.panelLang);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "StudioMain";
            this.Text = "StudioMain";
            this.ResumeLayout(false);

        }
		#endregion
		#region interface functions

    /// <summary>
    /// Initialise the Plugin Studio program.
    /// </summary>
    /// <param name="shell"></param>
    /// <param name="tn"></param>
    public override void Initialize(iShareMaps.Studio.IShell shell, TreeNode tn)
    {
      try
      {
        // The base class stores the shell; with no shell, no tree is built.
        base.Initialize(shell, tn);

        if (_shell != null)
        {
          _nodeRoot = tn;

          this.Cursor = Cursors.WaitCursor;

          // Builds the language nodes and, on the first call, creates _studio.
          _initTreeNodes();

          this.Cursor = Cursors.Default;
        }

        // _studio exists only if _initTreeNodes ran; with a null shell this line throws and the
        // catch below logs the error.
        if (this._studio.LoadErrors)
        {
            AutoMessageBox.Show("Problems with the Setup were detected",
                Application.ProductName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);

            logger.Fatal($"Problems with the Setup were detected: {Application.ProductName}");
        }
      }
      catch (Exception exc)
      {
            logger.Error($"{ErrUtils.getCurrentMethodName()}: {exc.Message}");
      }
    }

    /// <summary>
    /// Save this Plugin's data file.
    /// </summary>
    /// <param name="tn">The Plugin's root tree node.</param>
    public override void Save(TreeNode tn)
    {
      try
      {
        // Goes through the menu item so that a shell save and Ctrl+S share menuFileSave_Click; tn
        // is not used.
        menuFileSave.PerformClick();
      }
       catch (Exception exc)
       {
         logger.Error(Shared.Core.ErrUtils.getCurrentMethodName() + ": " + exc.Message);
       }
    }
    /// <summary>
    /// Add subnodes to the tree if required.
    /// </summary>
    /// <param name="tn">The Plugin's root tree node.</param>
    public override void Add(TreeNode tn)
		{
			try
			{
				// Same routing as Save: the shell's Add runs menuAdd_Click.
				menuAdd.PerformClick();
			}
			catch(Exception exc)
			{
           logger.Error(Shared.Core.ErrUtils.getCurrentMethodName() + ": " + exc.Message);
			}
		}

    /// <summary>
    /// Remove the selected language from the tree.
    /// </summary>
    /// <param name="tn">The Plugin's root tree node.</param>
    public override void Remove(TreeNode tn)
		{
			try
			{
				// The shell's Remove runs menuDelete_Click, which acts only on a selected language
				// node.
				menuDelete.PerformClick();
			}
			catch(Exception exc)
			{
        logger.Error(Shared.Core.ErrUtils.getCurrentMethodName() + ": " + exc.Message);
			}
		}
    /// <summary>
    /// Called after an edit has been done on a tree node.
    /// </summary>
    /// <param name="tn">The edited node.</param>
    /// <param name="newValue">The edit text.</param>
    public override void AfterTreeNodeEdit(TreeNode tn, string newValue)
    {
      try
      {
        if (newValue != null && newValue != tn.Text)
        {
          string key = ((iShareMaps.Studio.Interfaces.StudioTreeNode)tn.Tag).Tag.ToString(); 
        }

      }
           catch(Exception exc)
			{
                logger.Error(Shared.Core.ErrUtils.getCurrentMethodName() + ": " + exc.Message);
			}
    }

    ///<summary>
    ///Allow the Plugin's Tree Node object to set the Context Menu.
    ///</summary>
    /// <param name="tn">The Plugin's root tree node.</param>
    public override ContextMenu ModuleContextMenu(TreeNode tn)
    {
      try
      {
         // After load errors every item is disabled, but the menu is still returned.
         if (this._studio.LoadErrors)
            {
                foreach (MenuItem item in this.cmenu.MenuItems)
                {
                    item.Enabled = false;
                }
            }
            else
            {
                // Nodes whose Tag is not a StudioTreeNode get the menu as it was last set.
                if (tn.Tag is iShareMaps.Studio.Interfaces.StudioTreeNode)
                {
              
                    this.UpdateMenuContext(this.cmenu, tn);
                }
            }

			return this.cmenu;
      }
      catch(Exception exc)
			{
           logger.Error(Shared.Core.ErrUtils.getCurrentMethodName() + ": " + exc.Message);
           // A menu is returned even after an error, so the shell never receives null.
           return this.cmenu;
			}
    }

    /// <summary>
    /// Run this function when a node has been selected in the tree.
    /// </summary>
    /// <param name="tn">The selected tree node.</param>
    public override void TreeNodeSelected(TreeNode tn)
    {
      try
      {
        //test to see if the node has been tagged to say it's never been selected before
        //if so initialise the frmmain and tag as just been selected
        if (tn.Tag != null)
        {
          _nodeSelected = tn;
            
          //Check that the treenode is a valid one...
          if (tn.Tag  is iShareMaps.Studio.Interfaces.StudioTreeNode)
          {
            //You can choose to check the tag of the treenode as well (if you use it) where possible.
            //But tag checks are VERY WEAK!
            iShareMaps.Studio.Interfaces.StudioTreeNode tag = (iShareMaps.Studio.Interfaces.StudioTreeNode)tn.Tag;
            // The inner Tag picks the panel: language nodes built in _initTreeNodes carry "Lang",
            // and a null inner Tag is treated as the root.
            if (tag.Tag != null)
            {
              showPanel(tag.Tag.ToString(), tn.Text);
            }
            else
            {
              showPanel("ROOT", "");
            }
          }
          else
          {
            //Whoops!!
            AutoMessageBox.Show( this,
              "Invalid TreeNode (No StudioTreeNode)",
              Application.ProductName,
              MessageBoxButtons.OK,
              MessageBoxIcon.Error );
          }
        }
      }
      catch(Exception exc)
			{
                logger.Error(Shared.Core.ErrUtils.getCurrentMethodName() + ": " + exc.Message);
			}
    }

    public override Boolean IsDirty()
    {
      // False is also the result when closing is being ignored or when the root's Tag cast fails.
      Boolean _bRetVal = false;

      try
      {
        if (!_bClosingIgnore)
        {
          // Only the root's StudioTreeNode flag is read; child nodes are not checked.
          if (((iShareMaps.Studio.Interfaces.StudioTreeNode)(_nodeRoot.Tag)).IsDirty)
            _bRetVal = true;
        }
        return _bRetVal;
      }
       catch (Exception exc)
       {
         logger.Error(Shared.Core.ErrUtils.getCurrentMethodName() + ": " + exc.Message);
         return _bRetVal;
       }
    }

        #endregion

        #region Custom functions
        public frmLangLocal frmLangLocal()
        {
            // Returns the embedded local-language editor created in the constructor.
            return _frmLangLocal;
        }
		
		private void DoAReload() 
		{
            try
            {
                // Redraw is suspended while the whole subtree is cleared and rebuilt.
                _shell.TheTreeView.BeginUpdate();
                //Remove existing nodes...
                foreach (TreeNode node in _nodeRoot.Nodes)
                {
                    foreach (TreeNode aNode in node.Nodes)
                    {
                        aNode.Nodes.Clear();
                    }
                    node.Nodes.Clear();
                }
                _nodeRoot.Nodes.Clear();

                //Rebuild the tree..
				_initTreeNodes(); 

                _shell.TheTreeView.EndUpdate();
            }
            catch (Exception exc)
            {
                logger.Error(Shared.Core.ErrUtils.getCurrentMethodName() + ": " + exc.Message);
            }
        } 
		#endregion Custom functions

        #region helper functions
        ///<summary>
        ///To be called either from within a Studio or the StudioHost to try and close the
        ///module..
        ///</summary>
        public override void TryClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Runs the close handler with a null sender; a Cancel answer sets e.Cancel for the
                // caller to read.
                StudioMain_Closing(null, e);
            }
            catch (Exception exc)
            {
                logger.Error(Shared.Core.ErrUtils.getCurrentMethodName() + ": " + exc.Message);
            }
        }

        //To be called either from within a Studio or the StudioHost to ensure that the
        //Host and Studio application will not ask if the user wants to save changes after
        //this module has been Saved and refreshed after being closed.
        public override void ResetClosing()
        {
            try
            {
                // Turns the save prompt back on after the module has been saved and refreshed.
                _bClosingIgnore = false;
            }
            catch (Exception exc)
            {
                logger.Error(Shared.Core.ErrUtils.getCurrentMethodName() + ": " + exc.Message);
            }
        }

        private void _initTreeNodes()
        {
        
            // Creating Studio loads its state the first time; later calls reload it explicitly.
            if (_studio == null)
            {
                _studio = new Studio(this);
            }
            else
            {
                _studio.LoadSettingsAndData();
            }

            // Image 0 marks the root and image 1 a language node.
            _nodeRoot.ImageIndex = 0;
            _nodeRoot.SelectedImageIndex = 0;      

            //GoGoGo
            if (!this._studio.LoadErrors)
            {
              try
              {
                //Initialise the languageDef, Choke out on failure !
                if (_languageDef != null)
                  _languageDef.Dispose();

                _languageDef = new LanguageDef();

                // A failed load is reported, but the code goes on, still hands the definition to
                // Studio and walks langs.
                if (!_languageDef.IsOk)
                {
                    logger.Error(Shared.Core.ErrUtils.getCurrentMethodName() + ": Error while initialising the Languages collection !");
                    AutoMessageBox.Show("Error while initialising the Languages collection ! See error log for more details..");
                }
                _studio.setLanguageDef(_languageDef);

                // Each language node copies the root's TypeIndex.
                int tnType = ((iShareMaps.Studio.Interfaces.StudioTreeNode)_nodeRoot.Tag).TypeIndex;

                foreach (LanguageInstance lang in _languageDef.langs)
                {
                    // Languages with an empty name get no node, so the tree can hold fewer nodes
                    // than langs.
                    if (!Shared.Core.StringUtils.IsEmpty(lang.Name))
                    {
                        TreeNode tn = _nodeRoot.Nodes.Add(lang.Name);
                        tn.ImageIndex = 1;
                        tn.SelectedImageIndex = 1;

                        iShareMaps.Studio.Interfaces.StudioTreeNode tnn = new iShareMaps.Studio.Interfaces.StudioTreeNode();
                            tnn.Type = iShareMaps.Studio.Interfaces.StudioTreeNodeType.Lang;
                            // This string is the key showPanel switches on.
                            tnn.Tag = "Lang";
                            tnn.TypeIndex = tnType;
                            tn.Tag = tnn;
                     }
                }

                //Lets expand the root node so we can see the populated nodes..
                _nodeRoot.Expand();

              }
              catch (System.Exception ex)
              {
                    // Errors in the build are shown to the user with the stack trace rather than
                    // logged.
                    AutoMessageBox.Show(this,
                        "Error when loading the configuration file\n\n" + ex.Message + "\n" + ex.StackTrace,
                        Application.ProductName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
              }
            }
        }

        private void showPanel(string nodeTag, string sName)
        {
            // An empty tag changes neither the panels nor the status bar.
            if (nodeTag.Length > 0)
            {
                switch (nodeTag)
                {
                    case "ROOT":
                        this.panelNode.Visible = true;
                        this.panelLang.Visible = false;

                        this._activeNodeIndex = -1;

                        // Root case: the definition form is initialised, told the selection and
                        // root, and filled from the shared definition.
                        this._frmLangDef.Initialise();
		                this._frmLangDef.tnSelected = this._nodeSelected;
		                this._frmLangDef.ActiveNodeIndex = this._activeNodeIndex;
		                this._frmLangDef.nodeRoot = this._nodeRoot;
		                this._frmLangDef.FillInForm(this._languageDef);

                        this._currentform = this._frmLangDef;
		                this._shell.EnableToolbarButtons(_NodeModuleRoot);
                        // For a selected node of Module type nothing more is done; any other type
                        // enables the form and fills it again.
                        if (((iShareMaps.Studio.Interfaces.StudioTreeNode)this._nodeSelected.Tag).Type == iShareMaps.Studio.Interfaces.StudioTreeNodeType.Module)
                        {
                        }
                        else
                        {
                            this._frmLangDef.Enabled = true;
                            this._frmLangDef.FillInForm(this._languageDef);
                        }
                        break;
                    
                    case "Lang":
                        this.panelNode.Visible = false;
                        this.panelLang.Visible = true;

                        this._activeNodeIndex = 0;

                        this._frmLangLocal.Initialise();
                        this._frmLangLocal.tnSelected = this._nodeSelected;
                        // The form receives the node's position among its siblings, so the third
                        // language node gives 2, while _activeNodeIndex here is set to 0.
                        this._frmLangLocal.ActiveNodeIndex = this._nodeSelected.Index;
                        this._frmLangLocal.nodeRoot = this._nodeRoot;
                        this._frmLangLocal.FillInForm(this._languageDef);

                        this._shell.EnableToolbarButtons(_NodeFirst);
                        break;

                    // Any other tag hides both panels and clears _currentform; the toolbar is left
                    // as it was.
                    default:
                        this.panelNode.Visible = false;
                        this.panelLang.Visible = false;

                        this._activeNodeIndex = -1;

                        this._currentform = null;
                        break;
                }

                // Shows the selected node's path, for example "Languages > French".
                _shell.TheStatusBar.Text = ConstructStatusBarString(this._nodeSelected);
            }
        }

        private string ConstructStatusBarString(TreeNode tn)
        {
            // A null node returns the fixed text "Example".
            string _retVal = "Example";

            if (tn != null)
            {
                _retVal = tn.Text;
                TreeNode tmpnode = tn.Parent;
                while (tmpnode != null)
                {
                    // Prepends each ancestor: a root "Languages" with child "French" gives
                    // "Languages > French".
                    _retVal = tmpnode.Text + " > " + _retVal;
                    tmpnode = tmpnode.Parent;
                }
            }
            return _retVal;
        }

        private void StudioMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When nothing is dirty, dlgRes stays No and the last branch below runs.
            DialogResult dlgRes = DialogResult.No;

            //if this is TRUE, we don't care about dirty at all!
            if (!_bClosingIgnore)
            {
                //Ask if the user wants to save changes - Only required if the IsDirty function
                //provides specific dirty knowledge of nodes (see example)
                if (IsDirty())
                {
                    dlgRes = AutoMessageBox.Show(this,
                      "Changes have not been saved, save now?",
                      Application.ProductName,
                      MessageBoxButtons.YesNoCancel,
                      MessageBoxIcon.Question);
                }
                if (dlgRes == DialogResult.Yes)
                {
                    //Save all young man!
                    _studio.Save(_nodeSelected);
					ResetDirtyTags();
                }
                else if (dlgRes == DialogResult.Cancel)
                {
                    // Cancel keeps the module open and leaves the dirty state as it is.
                    e.Cancel = true;
                }
                else
                {
                    //just cancel the whole process whilst we're closing
                    _bClosingIgnore = true;
                }
            }
        }
		
		private void ResetDirtyTags()
		{
			// The index is saved so that it can be restored after the loop changes it.
			int tempIndex = _activeNodeIndex;
			for (int i = 0; i < _nodeRoot.Nodes.Count; i++)
            {
                _activeNodeIndex = i;
                // Each pass clears the dirty tag of the selected node while _activeNodeIndex is
                // set to i.
                Studio.setDirtyTag(_nodeSelected, false);
            }
	  
			iShareMaps.Studio.Interfaces.StudioTreeNodeType type = ((iShareMaps.Studio.Interfaces.StudioTreeNode)_nodeSelected.Tag).Type;

			Studio.setDirtyTag(_nodeSelected, false);

			_activeNodeIndex = tempIndex;
						
            // Redraws the visible editor so that it reflects the cleared flags.
            if (_currentform != null)
                _currentform.RefreshDisplay();
		}

        private void menuFileSave_Click(object sender, System.EventArgs e)
        {
            //Check whether this is a master node or a specific node to call write back...
            //Do the save...
            TreeNode node = _nodeSelected ?? _nodeRoot;
            // The dirty tag is cleared only when Save reports success.
            if (_studio.Save(node))
            {
                Studio.setDirtyTag(node, false);
            }

            iShareMaps.Studio.Interfaces.StudioTreeNodeType type = ((iShareMaps.Studio.Interfaces.StudioTreeNode)node.Tag).Type;
        }
        
        private void menuHelpObridorOnline_Click(object sender, EventArgs e)
        {
            // Opens the online help through the Apps helper.
            Apps.OpenObridorHelp();
        }

        private void menuHelpAbout_Click(object sender, System.EventArgs e)
        {
           using (iShareMaps.Studio.About.About frm = new iShareMaps.Studio.About.About("Languages"))
           {
            frm.ShowDialog(this);
            frm.Dispose();
           }
        }

        private void menuFileReload_Click(object sender, System.EventArgs e)
        {
            DoAReload();
        }

        private void menuViewLogsStudio_Click(object sender, EventArgs e)
        {
            // Each log menu passes a path relative to a logs folder to Studio.ViewLog.
            _studio.ViewLog(Path.Combine("logs", "Studio.log"));
        }

        private void menuViewLogsDataShareConsoleApp_Click(object sender, EventArgs e)
        {
            _studio.ViewLog(Path.Combine("logs", "iShareDataSyncConsole.log"));
        }

        private void menuViewLogsConsoleApp_Click(object sender, EventArgs e)
        {
            _studio.ViewLog(Path.Combine("logs", "ConsoleApp.log"));
        }
        #endregion

        #region Context menu functions
		
		private void menuAdd_Click(object sender, System.EventArgs e)
		{
			AddLanguage();
		}
		
		private void AddLanguage()
        {
            // The dialog receives the current definition; closing it with anything other than OK
            // changes nothing.
            using (frmNewLang frm = new frmNewLang (_languageDef))
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    string langName = frm.LangName;
                    string langFile = frm.LangXMLFile;

                    // The cursor is shown on the current form, or on the language definition form when none is current.
                    (_currentform ?? _frmLangDef).Cursor = Cursors.WaitCursor;	
			        // Whatever the result, the definition form is refilled and the root config is
			        // marked dirty; the tree is rebuilt only on success.
			        bool res = this._languageDef.AddNewlanguage(langName, langFile);
					_frmLangDef.FillInForm(_languageDef);
					_shell.SetRootConfigDirty();          
                    (_currentform ?? _frmLangDef).Cursor = Cursors.Default;

					if (res) DoAReload();
		        }
            }
        }
		
		private void menuUp_Select(object sender, System.EventArgs e)
		{
            iShareMaps.Studio.Interfaces.StudioTreeNodeType type = ((iShareMaps.Studio.Interfaces.StudioTreeNode)_nodeSelected.Tag).Type;
		}
		
		private void menuDn_Select(object sender, System.EventArgs e)
		{
            iShareMaps.Studio.Interfaces.StudioTreeNodeType type = ((iShareMaps.Studio.Interfaces.StudioTreeNode)_nodeSelected.Tag).Type;
		}
		
        private void menuDelete_Click(object sender, System.EventArgs e)
        {
            // Guards against no selection and against nodes without a StudioTreeNode tag.
            if (_nodeSelected == null) return;
            if (!(_nodeSelected.Tag is iShareMaps.Studio.Interfaces.StudioTreeNode)) return;
            // Only Lang nodes, the language nodes built in _initTreeNodes, can be deleted. The
            // root and other nodes return silently.
            if ((((iShareMaps.Studio.Interfaces.StudioTreeNode)_nodeSelected.Tag)).Type != iShareMaps.Studio.Interfaces.StudioTreeNodeType.Lang) return;
			
			// The node text is the lang.Name that _initTreeNodes used when it built the node.
			string name = _nodeSelected.Text;

			DeleteLanguage(name);
        }

		private void DeleteLanguage(string name)
		{
			// Answering No leaves the definition and tree untouched.
			if (AutoMessageBox.Show(this, string.Format("Are you sure you want to delete the language '{0}'?", name), "Delete language?", 
						MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
				return;
			}
            // The cursor is shown on the current form, or on the language definition form when none is current.
            (_currentform ?? _frmLangDef).Cursor = Cursors.WaitCursor;	
			// As with adding, the form is refilled and the config marked dirty whatever the
			// result; DoAReload runs only on success.
			bool res = this._languageDef.DeleteLanguage(name);

			_frmLangDef.FillInForm(_languageDef);
			_shell.SetRootConfigDirty();          
            (_currentform ?? _frmLangDef).Cursor = Cursors.Default;

			if (res) DoAReload();
		}
		
        ///<summary>
        ///This function determines what menu options are available to a node based
        ///on its type. The root node can add a language, a language node can be deleted.
        ///</summary>
        ///<param name="cmenu">
        ///The context menu.
        ///</param>
        ///<param name="tn">
        ///The TreeNode that needs to be associated with the context menu passed in.
        ///</param>
        private void UpdateMenuContext(System.Windows.Forms.Menu cmenu, System.Windows.Forms.TreeNode tn)
        {
			try
			{
                // Both handled types overwrite the designer texts. Other node types leave the
                // texts and visibility from the last call.
                switch (((iShareMaps.Studio.Interfaces.StudioTreeNode)tn.Tag).Type)
                {

                    case iShareMaps.Studio.Interfaces.StudioTreeNodeType.LanguageDefinition:
						this.cmenu.MenuItems[0].Text = "Add New Language";
						this.cmenu.MenuItems[1].Text = "Delete Language";

                        this.cmenu.MenuItems[0].Visible = true;
                        this.cmenu.MenuItems[1].Visible = false;
                        break;

					case iShareMaps.Studio.Interfaces.StudioTreeNodeType.Lang:
						this.cmenu.MenuItems[0].Text = "Add New Language";
						this.cmenu.MenuItems[1].Text = "Delete Language";
                        this.cmenu.MenuItems[0].Visible = false;
                        this.cmenu.MenuItems[1].Visible = true;
  
                        break;
						
				}
			}
      catch(Exception exc)
			{
         logger.Error(Shared.Core.ErrUtils.getCurrentMethodName() + ": " + exc.Message);
			}
        }

		#endregion

		#region Folder functions
        /// <summary>
        /// Add a new sub node to the current node.
        /// </summary>
        private void AddSubNode()
        {
            // Expands the selected node if it is collapsed and marks it dirty.
            if (!_nodeSelected.IsExpanded)
            {
                _nodeSelected.Expand();
            }
			Studio.setDirtyTag(_nodeSelected, true);
        }

        /// <summary>
        /// Deletes a sub-node from the current node.
        /// </summary>
        private void DeleteSubNode()
        {
            // The parent is captured first because a removed node no longer has a Parent.
            TreeNode parent = _nodeSelected.Parent;

            _nodeSelected.Remove();
            _nodeRoot.TreeView.SelectedNode = parent;
        }

		/// <summary>
        /// Check a node to see if any of its children are dirty.
        /// </summary>
        /// <param name="tn"></param>
        /// <returns></returns>
        private bool noDirtyChildFound(System.Windows.Forms.TreeNode tn)
        {
			// Returns true as soon as any direct child's StudioTreeNode is dirty; returns false
			// when none is, or when a child's Tag cannot be read as one.
			try
			{
				foreach (TreeNode node in tn.Nodes)
				{
					if (((iShareMaps.Studio.Interfaces.StudioTreeNode)node.Tag).IsDirty) return true;
				}
                return false;
			}
       catch(Exception exc)
			{
          logger.Error(Shared.Core.ErrUtils.getCurrentMethodName() + ": " + exc.Message);
				return false;
			}
        }

		#endregion

        #region event handlers

        protected void _frmLangDef_AddLanguage(object sender, EventArgs e)
        {
            // The embedded form's Add button ends up in the same dialog path as the context menu.
            AddLanguage();
        }

        protected void _frmLangDef_RemoveLanguage(object sender, RemoveLanguageEventArgs e)
        {
            // The name comes from the list selection in frmLangDef, so it goes through the same
            // confirmation as a tree delete.
            this.DeleteLanguage(e.Name);
        }

        #endregion

    }
}
