/*
 * Hosts the MyAlerts configuration screens inside a studio shell. The shell owns the tree view,
 * and this form owns a stack of overlapping panels, each holding one embedded child form; at most
 * one panel is visible at a time. Initialize records the root tree node, creates or reloads the
 * Studio data object and builds the child nodes. TreeNodeSelected routes each selection through
 * ShowPanel, which picks a panel from the node tag or StudioTreeNodeType and hands the child form
 * the shared state: the selected node, the root, the active index and this form. Edits flag nodes
 * dirty through SetDirtyTag, which marks labels with "*" and carries the flag up to the root;
 * saving or answering the close prompt clears the flags again.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

using log4net;

using Obridor.Shared.Config;
using Obridor.Shared.Core;
using Obridor.iShareMaps.Studio;
using Obridor.iShareMaps.Studio.Interfaces;
using Obridor.iShareMaps.Studio.About;
using Studio = Obridor.MyAlerts.Studio.Studio;

namespace Obridor.MyAlerts.Studio
{
  /// <summary>
  /// View of the application.
  /// </summary>
  public class StudioMain : StudioBaseForm
  {
    // Note: very important that the Category matches the one in appconfig file
    private static readonly ILog logger = LogManager.GetLogger( "Obridor.MyAlerts.Studio" );

    #region "Private Variables"
    /// <summary>
    /// Created on the first _initTreeNodes call and reloaded on later calls. The handlers below
    /// read it without a null check, so it must exist before any of them runs.
    /// </summary>
    private Studio                         _studio = null;
    /// <summary>
    /// Each child form is created once in the constructor and reused; ShowPanel refills whichever
    /// one it shows, so a form's contents reflect the last FillInForm call.
    /// </summary>
    private FormRoot                       _formRoot = null;
    private FormStats                      _formStats = null;
    private FormUserList                   _formUserList = null;
    private FormUser                       _formUser = null;
    private FormLocation                   _formLocation = null;
    private FormNewsletter                 _formNewsletter = null;
    private FormGeneral                    _formGeneral = null;
    private FormEmails                     _formEmails = null;
    private FormEmailDetails               _formEmailDetails = null;
    /// <summary>
    /// Set by ShowPanel and copied to each form's ActiveNodeIndex. It is -1 for the root, stats and
    /// unknown types, 0 for the user-list, user, location and newsletter types, and 1 for the two
    /// email types.
    /// </summary>
    private int                            _activeNodeIndex = -1;

    /// <summary>
    /// Root node supplied by the shell in Initialize. Its Tag must be a StudioTreeNode, because
    /// IsDirty, _initTreeNodes, AddSubNode and SetDirtyTag all cast it.
    /// </summary>
    TreeNode                               _tnRoot = null;
    /// <summary>
    /// Last node with a non-null Tag passed to TreeNodeSelected; it is the node that
    /// SetDirtyTag(bool) marks dirty.
    /// </summary>
    TreeNode                               _nodeSelected = null;
    /// <summary>
    /// Form on the currently visible panel, or null when ShowPanel hides everything. ResetDirtyTags
    /// calls its RefreshDisplay, and a successful save calls its SaveDone.
    /// </summary>
    FormBase                               _currentform = null;
    /// <summary>
    /// Set when the close prompt ends with anything other than Yes or Cancel, including when no
    /// prompt was needed. While it is set, IsDirty reports false and later close attempts pass
    /// without asking. ResetClosing clears it.
    /// </summary>
    private bool                           _bClosingIgnore = false;
    /// <summary>
    /// Written only through SignedIn. It decides whether the Users node is built and whether the
    /// root shows the root form or the stats form.
    /// </summary>
    private bool                           _bSignedIn = false;
    #endregion

    #region "Constructors"
    /// <summary>
    /// constructor
    /// </summary>
    public StudioMain()
    {
      // Required for designer support.
      InitializeComponent();

      #region "Control sub forms initaliasation"
      // Same recipe for every sub form. TopLevel must be false before a Form can be placed in
      // another control's Controls collection. Each form is shown once here, and afterwards only
      // its panel's Visible flag changes. Every panel is docked to fill the main form, so all
      // panels share one spot.
      _formRoot = new FormRoot();
      _formRoot.TopLevel = false;
      _formRoot.ResumeLayout(false);
      _formRoot.FormBorderStyle = FormBorderStyle.None;
      _formRoot.Dock = DockStyle.Fill;
      _formRoot.Show();
      panelRoot.Controls.Add( _formRoot );
      panelRoot.Dock = DockStyle.Fill;

      _formStats = new FormStats();
      _formStats.TopLevel = false;
      _formStats.ResumeLayout(false);
      _formStats.FormBorderStyle = FormBorderStyle.None;
      _formStats.Dock = DockStyle.Fill;
      _formStats.Show();
      panelStats.Controls.Add( _formStats );
      panelStats.Dock = DockStyle.Fill;
      
      _formUserList = new FormUserList();
      _formUserList.TopLevel = false;
      _formUserList.ResumeLayout(false);
      _formUserList.FormBorderStyle = FormBorderStyle.None;
      _formUserList.Dock = DockStyle.Fill;
      _formUserList.Show();
      panelUserList.Controls.Add( _formUserList );
      panelUserList.Dock = DockStyle.Fill;
      
      _formUser = new FormUser();
      _formUser.TopLevel = false;
      _formUser.ResumeLayout(false);
      _formUser.FormBorderStyle = FormBorderStyle.None;
      _formUser.Dock = DockStyle.Fill;
      _formUser.Show();
      panelUser.Controls.Add( _formUser );
      panelUser.Dock = DockStyle.Fill;
      
      _formLocation = new FormLocation();
      _formLocation.TopLevel = false;
      _formLocation.ResumeLayout(false);
      _formLocation.FormBorderStyle = FormBorderStyle.None;
      _formLocation.Dock = DockStyle.Fill;
      _formLocation.Show();
      panelLocation.Controls.Add( _formLocation );
      panelLocation.Dock = DockStyle.Fill;

      _formNewsletter = new FormNewsletter();
      _formNewsletter.TopLevel = false;
      _formNewsletter.ResumeLayout(false);
      _formNewsletter.FormBorderStyle = FormBorderStyle.None;
      _formNewsletter.Dock = DockStyle.Fill;
      _formNewsletter.Show();
      panelNewsletter.Controls.Add( _formNewsletter );
      panelNewsletter.Dock = DockStyle.Fill;

      _formGeneral = new FormGeneral();
      _formGeneral.TopLevel = false;
      _formGeneral.ResumeLayout(false);
      _formGeneral.FormBorderStyle = FormBorderStyle.None;
      _formGeneral.Dock = DockStyle.Fill;
      _formGeneral.Show();
      panelGeneral.Controls.Add( _formGeneral );
      panelGeneral.Dock = DockStyle.Fill;

      _formEmails = new FormEmails();
      _formEmails.TopLevel = false;
      _formEmails.ResumeLayout(false);
      _formEmails.FormBorderStyle = FormBorderStyle.None;
      _formEmails.Dock = DockStyle.Fill;
      _formEmails.Show();
      panelEmails.Controls.Add( _formEmails );
      panelEmails.Dock = DockStyle.Fill;

      _formEmailDetails = new FormEmailDetails();
      _formEmailDetails.TopLevel = false;
      _formEmailDetails.ResumeLayout(false);
      _formEmailDetails.FormBorderStyle = FormBorderStyle.None;
      _formEmailDetails.Dock = DockStyle.Fill;
      _formEmailDetails.Show();
      panelEmailDetails.Controls.Add( _formEmailDetails );
      panelEmailDetails.Dock = DockStyle.Fill;
      #endregion

      // Make sure no panels are visible to start with
      MakePanelVisible(null);

    }

    /// <summary>
    /// Clean up 
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose( bool disposing )
    {
      base.Dispose (disposing);
    }
    #endregion

    #region "Windows Form Designer generated code"
    /// <summary>
    /// This method is required for Windows Forms designer support.
    /// Do not delete or alter the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StudioMain));
      this.panelStats = new System.Windows.Forms.Panel();
      this.panelRoot = new System.Windows.Forms.Panel();
      this.cmenu = new System.Windows.Forms.ContextMenu();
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
      this.panelUserList = new System.Windows.Forms.Panel();
      this.panelUser = new System.Windows.Forms.Panel();
      this.panelLocation = new System.Windows.Forms.Panel();
      this.panelGeneral = new System.Windows.Forms.Panel();
      this.panelNewsletter = new System.Windows.Forms.Panel();
      this.panelBackup = new System.Windows.Forms.Panel();
      this.panelEmails = new System.Windows.Forms.Panel();
      this.panelEmailDetails = new System.Windows.Forms.Panel();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.menuItem3 = new System.Windows.Forms.MenuItem();
      this.SuspendLayout();
      // 
      // panelStats
      // 
      this.panelStats.Location = new System.Drawing.Point(48, 8);
      this.panelStats.Name = "panelStats";
      this.panelStats.Size = new System.Drawing.Size(32, 32);
      this.panelStats.TabIndex = 3;
      // 
      // panelRoot
      // 
      this.panelRoot.Location = new System.Drawing.Point(8, 8);
      this.panelRoot.Name = "panelRoot";
      this.panelRoot.Size = new System.Drawing.Size(32, 32);
      this.panelRoot.TabIndex = 0;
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
                                                                              this.menuFileSave,
                                                                              this.menuItem3,
                                                                              this.menuItem1});
      this.menuFile.Text = "&File";
      // 
      // menuFileReload
      // 
      this.menuFileReload.Enabled = false;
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
      // panelUserList
      // 
      this.panelUserList.Location = new System.Drawing.Point(8, 48);
      this.panelUserList.Name = "panelUserList";
      this.panelUserList.Size = new System.Drawing.Size(32, 32);
      this.panelUserList.TabIndex = 3;
      // 
      // panelUser
      // 
      this.panelUser.Location = new System.Drawing.Point(8, 92);
      this.panelUser.Name = "panelUser";
      this.panelUser.Size = new System.Drawing.Size(32, 32);
      this.panelUser.TabIndex = 3;
      // 
      // panelLocation
      // 
      this.panelLocation.Location = new System.Drawing.Point(48, 92);
      this.panelLocation.Name = "panelLocation";
      this.panelLocation.Size = new System.Drawing.Size(32, 32);
      this.panelLocation.TabIndex = 3;
      // 
      // panelGeneral
      // 
      this.panelGeneral.Location = new System.Drawing.Point(88, 92);
      this.panelGeneral.Name = "panelGeneral";
      this.panelGeneral.Size = new System.Drawing.Size(32, 32);
      this.panelGeneral.TabIndex = 3;
      // 
      // panelNewsletter
      // 
      this.panelNewsletter.Location = new System.Drawing.Point(128, 92);
      this.panelNewsletter.Name = "panelNewsletter";
      this.panelNewsletter.Size = new System.Drawing.Size(32, 32);
      this.panelNewsletter.TabIndex = 3;
      // 
      // panelBackup
      // 
      this.panelBackup.Location = new System.Drawing.Point(8, 132);
      this.panelBackup.Name = "panelBackup";
      this.panelBackup.Size = new System.Drawing.Size(32, 32);
      this.panelBackup.TabIndex = 3;
      // 
      // panelEmails
      // 
      this.panelEmails.Location = new System.Drawing.Point(168, 92);
      this.panelEmails.Name = "panelEmails";
      this.panelEmails.Size = new System.Drawing.Size(32, 32);
      this.panelEmails.TabIndex = 3;
      // 
      // panelEmailDetails
      // 
      this.panelEmailDetails.Location = new System.Drawing.Point(208, 92);
      this.panelEmailDetails.Name = "panelEmailDetails";
      this.panelEmailDetails.Size = new System.Drawing.Size(32, 32);
      this.panelEmailDetails.TabIndex = 3;
      // 
      // menuItem1
      // 
      this.menuItem1.Index = 3;
      this.menuItem1.Text = "Se&ttings";
      this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
      // 
      // menuItem3
      // 
      this.menuItem3.Index = 2;
      this.menuItem3.Text = "-";
      // 
      // StudioMain
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(792, 480);
      this.Controls.Add(this.panelRoot);
      this.Controls.Add(this.panelStats);
      this.Controls.Add(this.panelUserList);
      this.Controls.Add(this.panelUser);
      this.Controls.Add(this.panelLocation);
      this.Controls.Add(this.panelGeneral);
      this.Controls.Add(this.panelNewsletter);
      this.Controls.Add(this.panelBackup);
      this.Controls.Add(this.panelEmails);
      this.Controls.Add(this.panelEmailDetails);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Menu = this.mainMenu1;
      this.Name = "StudioMain";
      this.Text = "MainForm";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.StudioMain_Closing);
      this.ResumeLayout(false);

    }
    #endregion

    #region "StudioBaseForm overrides"
    /// <summary>
    /// Initialize the StudioMain form.
    /// </summary>
    public override void Initialize( IShell shell, TreeNode tn )
    {
      base.Initialize( shell, tn);

      // Nodes are built only when a shell is present. On the first call _initTreeNodes constructs
      // _studio, so the reload argument matters only on later calls.
      if( _shell != null )
      {
        _tnRoot = tn;
        _initTreeNodes(true);
      }

      // When load errors exist, _initTreeNodes skipped adding child nodes, so the user sees this
      // warning and a tree holding only the root.
      if( _studio.LoadErrors)
        AutoMessageBox.Show( "Problems with the Setup were detected", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
    }

    /// <summary>
    /// Save changes by invoking the File > Save menu item.
    /// </summary>
    /// <param name="tn"></param>
    public override void Save( TreeNode tn)
    {
      // Routes the shell's save through the same handler as File > Save and Ctrl+S, so the dirty
      // flags are reset in one place. The tn argument is not used.
      menuFileSave.PerformClick();
    }

    public override void Add( TreeNode tn )
    {
    }

    public override void Remove( TreeNode tn )
    {
    }
    public override void AfterTreeNodeEdit(TreeNode tn, string newValue)
    {
      if(newValue != null)
      {
        if( newValue!=tn.Text )
        {
          string nodeLabel = ((StudioTreeNode) tn.Tag).Tag.ToString();
        }
      }
    }

    /// <summary>
    /// The module has control over which z-ordered ContextMenu to present to the user for the
    /// given TreeNode tn.
    /// </summary>
    /// <param name="tn"></param>
    /// <returns></returns>
    public override System.Windows.Forms.ContextMenu ModuleContextMenu( TreeNode tn)
    {
      // Returns the same ContextMenu instance on every call. With setup load errors its items are
      // disabled first, and nothing here re-enables them.
      if( _studio.LoadErrors)
      {
        foreach( MenuItem mi in cmenu.MenuItems)
        {
          mi.Enabled = false;
        }
      }

      return cmenu;
    }

    /// <summary>
    /// Invoked by Studio when a TreeNode has been selected from the treeview.
    /// </summary>
    /// <param name="tn"></param>
    public override void TreeNodeSelected(TreeNode tn)
    {
      // Nodes with a null Tag are ignored, which leaves _nodeSelected, the visible panel and the
      // status bar unchanged.
      if( tn.Tag != null)
      {
        _nodeSelected = tn;
        if (tn.Tag is StudioTreeNode)
        {
          StudioTreeNode treenode = (StudioTreeNode) tn.Tag;
          // ShowPanel does nothing for an empty tag, so a null inner Tag is mapped to "ROOT"
          // rather than "". That mapping makes such a node show the root or stats panel.
          if( treenode.Tag != null )
            ShowPanel(treenode.Tag.ToString(), tn.Text, treenode.Type);
          else // needs to be something other than null
            ShowPanel("ROOT", "", treenode.Type );
        }
        else
          AutoMessageBox.Show( this, "Invalid TreeNode (No StudioTreeNode)", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );

      }
    }

    /// <summary>
    /// Reads only the root's flag. This is enough because marking any node dirty propagates the
    /// flag up to _tnRoot.
    /// </summary>
    public override bool IsDirty()
    {
      bool bDirty = false;
      if( !_bClosingIgnore)
        if( ((StudioTreeNode)_tnRoot.Tag).IsDirty)
          bDirty = true;
      return bDirty;
    }
    

    /// <summary>
    /// Marks the selected node and, through upward propagation, each of its ancestors. The
    /// bCleanChildren argument only matters when clearing.
    /// </summary>
    public void SetDirtyTag(bool bDirty)
    {
      SetDirtyTag( _nodeSelected, bDirty, true);
    }

    #endregion
    
    #region "Module specific member functions"
    /// <summary>
    /// Refresh the treeview after file load if required.
    /// </summary>
    private void DoAReload()
    {
      // BeginUpdate/EndUpdate keep the tree view from repainting on every removal and addition
      // during the rebuild. The rebuild runs _initTreeNodes(true), which makes Studio reload its
      // settings and data.
      _shell.TheTreeView.BeginUpdate();

      foreach( TreeNode root in _tnRoot.Nodes)
      {
        foreach ( TreeNode tn2 in root.Nodes )
        {
          tn2.Nodes.Clear();
        }
        root.Nodes.Clear();
      }
      _tnRoot.Nodes.Clear();
      _initTreeNodes( true );

      _shell.TheTreeView.EndUpdate();
    }

    /// <summary>
    /// Lets the shell run the same save-before-close prompt as the form's Closing event; the
    /// handler never reads its sender.
    /// </summary>
    public override void TryClosing(System.ComponentModel.CancelEventArgs e)
    {
      StudioMain_Closing(null, e);
    }
    /// <summary>
    /// Reset closing event flag
    /// </summary>
    public override void ResetClosing()
    {
      // Re-arms the close prompt and IsDirty after a close attempt that the shell did not
      // complete.
      _bClosingIgnore = false;
    }

    public void InitializeTreeNodes()
    {
      // Same rebuild as Initialize, except an existing Studio is reloaded with bReload false.
      _initTreeNodes(false);
    }

    /// <summary>
    /// Build the treenode list from scratch.
    /// Called by Initialize( )
    /// </summary>
    private void _initTreeNodes(bool bReload)
    {
      // The first call constructs Studio with this form and does not call LoadSettingsAndData
      // here; every later call reloads with the given flag.
      if( _studio == null )
      {
        _studio = new Studio(this);
      }
      else
        _studio.LoadSettingsAndData(bReload);

      // Set an icon for the root
      _tnRoot.ImageIndex = 0;
      _tnRoot.SelectedImageIndex = 0;

      // The Users node is added only when loading succeeded and the user is signed in. It becomes
      // _tnRoot.Nodes[0], which ShowPanel relies on when locating a user's position. It copies the
      // root's TypeIndex.
      if( !_studio.LoadErrors )
        if( _bSignedIn )
          try
          {
            if (_tnRoot.Tag != null)
            {
              int typeIndex = ((StudioTreeNode)_tnRoot.Tag).TypeIndex;
              
              TreeNode tn = _tnRoot.Nodes.Add("Users");
              tn.ImageIndex = 39;
              tn.SelectedImageIndex = tn.ImageIndex;

              StudioTreeNode stn = new StudioTreeNode();
              stn.Type = StudioTreeNodeType.MyAlertsUserList;
              stn.Tag = "Users";
              stn.TypeIndex = typeIndex;
              tn.Tag = stn;
            }

            // Finally open out the root.
            _tnRoot.Expand();
          }
          catch(Exception er)
          {
            // Any exception while building the node is reported with its message and stack trace.
            // Expand is inside the try block, so the root then stays collapsed.
            AutoMessageBox.Show( this, "Error when loading the configuration file\n\n" + er.Message + "\n" + er.StackTrace, 
              Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );
          }

    }


    /// <summary>
    /// Make one of the sheets visible - selected by a keyword (see ShowPanel())
    /// If the user doesn't select a layer, then none of the sheets are shown.
    /// </summary>
    /// <param name="panelVisible"></param>
    private void menuItem1_Click(object sender, System.EventArgs e)
    {
      // Fills and shows the general settings panel without changing _currentform or
      // _activeNodeIndex. A later save therefore notifies the form that was shown before.
      _formGeneral.FillInForm(_studio);
      MakePanelVisible(panelGeneral);
    }

    /// <summary>
    /// Each panel's visibility is a reference comparison with the argument, so at most one panel is
    /// visible and null hides them all. panelBackup is part of the set even though no form is
    /// placed in it.
    /// </summary>
    private void MakePanelVisible( System.Windows.Forms.Panel panelVisible )
    {
      panelRoot.Visible = ( panelVisible == panelRoot);
      panelStats.Visible = ( panelVisible == panelStats);
      panelUserList.Visible = ( panelVisible == panelUserList);
      panelUser.Visible = ( panelVisible == panelUser);
      panelLocation.Visible = ( panelVisible == panelLocation);
      panelNewsletter.Visible = ( panelVisible == panelNewsletter);
      panelGeneral.Visible = ( panelVisible == panelGeneral);
      panelBackup.Visible = ( panelVisible == panelBackup);
      panelEmails.Visible = ( panelVisible == panelEmails);
      panelEmailDetails.Visible = ( panelVisible == panelEmailDetails);
    }

    /// <summary>
    /// Determine the correct sheet and display it. Which sheet to display is decided
    /// by the node tag ("ROOT" for the root node) and otherwise by the TreeNodeType.
    /// </summary>
    /// <param name="nodeTag">Determines the sheet to display.</param>
    /// <param name="sName"></param>
    /// <param name="stnType"></param>
    private void ShowPanel( string nodeTag, string sName,
      StudioTreeNodeType stnType)
    {
      // An empty tag does nothing at all: no panel change and no status bar update.
      if( nodeTag.Length > 0 )
      {
        if( nodeTag == "ROOT")
        {
          // The root node shows different forms by sign-in state. The signed-out root form also
          // receives whether MyAlerts is installed.
          if(_bSignedIn == false)
          {
            MakePanelVisible(panelRoot);
            _activeNodeIndex=-1;
            _formRoot.Initialise();
            _formRoot.SelectedNode = _nodeSelected;
            _formRoot.ActiveNodeIndex = _activeNodeIndex;
            _formRoot.RootNode = _tnRoot;
            _formRoot.CallingForm = this;
            _formRoot.MyAlertsInstalled = _studio.MyAlertsInstalled;
            _formRoot.FillInForm(_studio);
            _currentform = _formRoot;
            _shell.EnableToolbarButtons(_NodeModuleRoot);
          }
          else
          {
            MakePanelVisible(panelStats);
            _activeNodeIndex=-1;
            _formStats.Initialise();
            _formStats.SelectedNode = _nodeSelected;
            _formStats.ActiveNodeIndex = _activeNodeIndex;
            _formStats.RootNode = _tnRoot;
            _formStats.CallingForm = this;
            _formStats.FillInForm(_studio);
            _currentform = _formStats;
            _shell.EnableToolbarButtons(_NodeModuleRoot);
          }
        }//if
        else
        {
          // Any tag other than "ROOT" is routed by the node type, not by the tag text.
          int nIndex;
          switch ( stnType )
          {
            case StudioTreeNodeType.MyAlertsUserList:
              MakePanelVisible(panelUserList);
              _activeNodeIndex=0;
              _formUserList.Initialise();
              _formUserList.SelectedNode = _nodeSelected;
              _formUserList.ActiveNodeIndex = _activeNodeIndex;
              _formUserList.RootNode = _tnRoot;
              _formUserList.CallingForm = this;
              _formUserList.FillInForm(_studio);
              _currentform = _formUserList;
              _shell.EnableToolbarButtons(_NodeFirst);
              break;
            case StudioTreeNodeType.MyAlertsUser:
              MakePanelVisible(panelUser);
              _activeNodeIndex=0;
              // The user's position among the Users node's children is passed to FillInForm. For
              // example, the third user under Users gives 2. A node that is not a direct child of
              // _tnRoot.Nodes[0] gives -1.
              nIndex=_tnRoot.Nodes[0].Nodes.IndexOf(_nodeSelected);
              _formUser.Initialise();
              _formUser.SelectedNode = _nodeSelected;
              _formUser.ActiveNodeIndex = _activeNodeIndex;
              _formUser.RootNode = _tnRoot;
              _formUser.CallingForm = this;
              _formUser.FillInForm(_studio, nIndex);
              _currentform = _formUser;
              _shell.EnableToolbarButtons(_NodeFirst);
              break;
            case StudioTreeNodeType.MyAlertsLocation:
              MakePanelVisible(panelLocation);
              _activeNodeIndex=0;
              nIndex=_tnRoot.Nodes[0].Nodes.IndexOf(_nodeSelected.Parent);
              _formLocation.Initialise();
              _formLocation.SelectedNode = _nodeSelected;
              _formLocation.ActiveNodeIndex = _activeNodeIndex;
              _formLocation.RootNode = _tnRoot;
              _formLocation.CallingForm = this;
              _formLocation.FillInForm(_studio);
              _currentform = _formLocation;
              _shell.EnableToolbarButtons(_NodeFirst);
              break;
            case StudioTreeNodeType.MyAlertsNewsletters:
              MakePanelVisible(panelNewsletter);
              _activeNodeIndex=0;
              nIndex=_tnRoot.Nodes[0].Nodes.IndexOf(_nodeSelected.Parent);
              _formNewsletter.Initialise();
              _formNewsletter.SelectedNode = _nodeSelected;
              _formNewsletter.ActiveNodeIndex = _activeNodeIndex;
              _formNewsletter.RootNode = _tnRoot;
              _formNewsletter.CallingForm = this;
              _formNewsletter.FillInForm(_studio);
              _currentform = _formNewsletter;
              _shell.EnableToolbarButtons(_NodeFirst);
              break;
            case StudioTreeNodeType.MyAlertsEmails:
              MakePanelVisible(panelEmails);
              // Both email types share active index 1, while the user-related types use 0.
              _activeNodeIndex=1;
              _formEmails.Initialise();
              _formEmails.SelectedNode = _nodeSelected;
              _formEmails.ActiveNodeIndex = _activeNodeIndex;
              _formEmails.RootNode = _tnRoot;
              _formEmails.CallingForm = this;
              _formEmails.FillInForm(_studio);
              _currentform = _formEmails;
              _shell.EnableToolbarButtons(_NodeFirst);
              break;
            case StudioTreeNodeType.MyAlertsEmailDetails:
              MakePanelVisible(panelEmailDetails);
              _activeNodeIndex=1;
              _formEmailDetails.Initialise();
              _formEmailDetails.SelectedNode = _nodeSelected;
              _formEmailDetails.ActiveNodeIndex = _activeNodeIndex;
              _formEmailDetails.RootNode = _tnRoot;
              _formEmailDetails.CallingForm = this;
              _formEmailDetails.FillInForm(_studio);
              _currentform = _formEmailDetails;
              _shell.EnableToolbarButtons(_NodeFirst);
              break;

            // An unrecognised type hides every panel and clears _currentform, but the status bar
            // text is still updated.
            default:
              MakePanelVisible(null);
              _activeNodeIndex=-1;
              _currentform = null;
              break;
          }
          ;
        }//else

        // Built from _nodeSelected, so any "*" dirty markers in labels appear in the status bar
        // too.
        _shell.TheStatusBar.Text = ConstructStatusBarString(_nodeSelected);
      }
    }
    /// <summary>
    /// Base the statusbar text on the currently selected node.
    /// </summary>
    /// <param name="tn"></param>
    private string ConstructStatusBarString(TreeNode tn)
    {
      // Returns "Example" for a null node. Otherwise it prepends each ancestor's text: a node
      // "user1" under "Users" under "My Alerts" yields "My Alerts > Users > user1".
      string sz = "Example";
      if( tn != null)
      {
        sz = tn.Text;
        for( TreeNode nParent = tn.Parent ; 
          nParent != null ; 
          nParent = nParent.Parent )
        {
          sz = nParent.Text + " > " + sz;
        }
      }
      return sz;
    }

    /// <summary>
    /// Ask user if they wish to save changes before closing.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void StudioMain_Closing(object sender, 
      System.ComponentModel.CancelEventArgs e)
    {
      // r starts as No, so a clean tree skips the prompt, reaches the final else branch and sets
      // _bClosingIgnore.
      DialogResult r = DialogResult.No;
      if(!_bClosingIgnore)
      {
        if(IsDirty())
          r= AutoMessageBox.Show( this, "Changes have not been saved, save now?", Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

        // On Yes the save is made and flags are reset, and the close continues whatever Save
        // returns.
        if(r == DialogResult.Yes)
        {
          _studio.Save();
          ResetDirtyTags();
        }
        else if(r == DialogResult.Cancel)
        {
          // Cancel leaves _bClosingIgnore unchanged, so the next close attempt prompts again.
          e.Cancel = true;
        }
        else
          _bClosingIgnore = true;
      }
    }

    /// <summary>
    /// Reset the dirty flags in the tree.
    /// </summary>
    private void ResetDirtyTags()
    {
      // Clears the root and, recursively, every descendant, then asks the visible form to redraw
      // so it drops any dirty indication.
      SetDirtyTag( _tnRoot, false, true);

      // Repaint current form
      if( _currentform!=null )
      {
        _currentform.RefreshDisplay();
      }    
    }
    #endregion

    #region "Event handlers"
    private void menuFileSave_Click(object sender, System.EventArgs e)
    {
      // Flags are cleared and the current form told only when Save reports success. A failed save
      // leaves the "*" markers in place.
      if( _studio.Save())
      {
        ResetDirtyTags();
        _currentform.SaveDone();
      }
    }
    private void menuHelpObridorOnline_Click(object sender, System.EventArgs e)
    {
      Obridor.Shared.Core.Apps.OpenObridorHelp();
    }

    /// <summary>
    /// Display the application's splash screen - nothing functional.
    /// </summary>
    private void menuHelpAbout_Click(object sender, System.EventArgs e)
    {
      // A form shown with ShowDialog is not disposed when it closes, so the About box is disposed
      // explicitly once the modal loop returns.
      Obridor.iShareMaps.Studio.About.About a = new Obridor.iShareMaps.Studio.About.About( "My Alerts" );
      a.ShowDialog( this );
      a.Dispose();
    }

    private void menuFileReload_Click(object sender, System.EventArgs e)
    {
      DoAReload();
    }
    #endregion
    
    /// <summary>
    /// Handler for Studio's log file
    /// </summary>
    private void menuViewLogsStudio_Click(object sender, System.EventArgs e)
    {
      // Each log item passes a relative path under a logs folder; how Studio.ViewLog resolves it
      // is up to that method.
      _studio.ViewLog(Path.Combine("logs", "Studio.log"));
    }

    private void menuViewLogsDataShareConsoleApp_Click(object sender, System.EventArgs e)
    {
      _studio.ViewLog(Path.Combine("logs", "iShareDataSyncConsole.log"));
    }

    /// <summary>
    /// Handler for ConsoleApp's log file
    /// </summary>
    private void menuViewLogsConsoleApp_Click(object sender, System.EventArgs e)
    {
      _studio.ViewLog(Path.Combine("logs", "ConsoleApp.log"));
    }


    #region "Context menu and contingent functions"

    private void menuAdd_Click(object sender, System.EventArgs e)
    {
      // Sub nodes can be added only below a node of type Module.
      if( _nodeSelected!=null && 
        _nodeSelected.Tag is StudioTreeNode &&
        ((StudioTreeNode)_nodeSelected.Tag).Type == 
        StudioTreeNodeType.Module )
      {
        AddSubNode();
      }
    }
    /// <summary>
    /// Add a sub node with a unique name below the selected node.
    /// </summary>
    private void AddSubNode( )
    {
      // Picks the first free name from "Sub node", "Sub node1", "Sub node2" and so on among the
      // selected node's children.
      string sTmp = "Sub node";

      // Make unique node name.
      bool bOkay = false;
      int n = 1;
      StudioTreeNode stn;
  
      // Each rename restarts the scan from the first child, so child order does not matter. With
      // children "Sub node" and "Sub node1", pass one renames to "Sub node1", pass two to "Sub
      // node2", and pass three finds no match. Then i equals Count and the loop ends.
      do
      {
        int i=0;
        for( ;i<_nodeSelected.Nodes.Count;i++)
        {
          TreeNode nTmp = _nodeSelected.Nodes[i];
          if( sTmp == nTmp.Text)
          {
            sTmp = "Sub node" + n++.ToString();
            break;
          }
        }

        if( i == _nodeSelected.Nodes.Count)
          bOkay = true;

      }
      while (!bOkay);

      // Add the node
      TreeNode node = _nodeSelected.Nodes.Add( sTmp );
      node.ImageIndex = 12;
      node.SelectedImageIndex = node.ImageIndex;

      // Set up the tag with a StudioTreeNode
      stn = new StudioTreeNode();
      // The new node is typed as a user node and shares the root's TypeIndex. SetDirtyTag(true)
      // then marks it and its ancestors with "*".
      stn.Type = StudioTreeNodeType.MyAlertsUser;
      stn.TypeIndex = ((StudioTreeNode)_tnRoot.Tag).TypeIndex;
      stn.Tag = "Sub Node";
      node.Tag = stn;

      if( !_nodeSelected.IsExpanded)
        _nodeSelected.Expand();

      SetDirtyTag( true );
    }
    #endregion


    /// <summary>
    /// Sets the node's flag and adds or removes a trailing "*" on its label. Marking dirty walks up
    /// until _tnRoot, so tn must lie under _tnRoot, and every node on the way must carry a
    /// StudioTreeNode Tag.
    /// </summary>
    private void SetDirtyTag(TreeNode tn, bool bDirty, bool bCleanChildren)
    {
      ((StudioTreeNode) tn.Tag).IsDirty = bDirty;

      // There should be no need to recount the number of
      // clean/dirty children at each level; assume that they
      // were okay on setup.

      string st = tn.Text;
      // Reads the label's last character, so the label must be non-empty for Substring to succeed.
      string s = st.Substring(st.Length-1,1);

      if(bDirty)
      {
        if( s!="*")
        {
          // clean -> dirty
          tn.Text = tn.Text + "*";
        }
      }
      else
      {
        if(s=="*")
        {
          // dirty -> clean
          tn.Text = st.Substring(0,st.Length-1);
        }
      }
    

      // Dirty travels only upward. Clean travels downward when bCleanChildren is set, and upward
      // only when all siblings are clean.
      if(bDirty)
      {
        // propagate dirty flag to root
        if( tn != _tnRoot)
          SetDirtyTag(tn.Parent, bDirty, true);
      }
      else
      {
        // clean all children of this being set to not dirty
        // works regardless of number of child layers
        if(bCleanChildren)
        {
          foreach(TreeNode tmp in tn.Nodes)
          {
            SetDirtyTag(tmp, bDirty, true);
          }
        }

        if(tn != _tnRoot)
        {
          TreeNode tnCheck = tn.Parent;
          bool bCleanParent = true;

          // tnCheck.Nodes includes tn itself, which was already cleared above, so only the
          // siblings can keep the parent dirty.
          foreach(TreeNode tmp in tnCheck.Nodes)
          {
            if(((StudioTreeNode)tmp.Tag).IsDirty)
            {
              bCleanParent = false;
              break;
            }
          }

          if(bCleanParent)
          {
            // bCleanChildren is false here so the parent is cleared without revisiting its
            // subtree. The call then repeats the sibling check one level higher.
            SetDirtyTag(tnCheck, false, false);
          }
        }
      }
    }
    #region "Properties"
    /// <summary>
    /// Write-only. _initTreeNodes reads it at build time, so it must be set before Initialize, or
    /// be followed by InitializeTreeNodes or a reload, for the Users node to appear.
    /// </summary>
    public bool SignedIn
    {
      set
      {
        _bSignedIn = value;
      }
    }
    #endregion
    #region "Data Attributes"
    // Button sets
    private static int[] _NodeModuleRoot  =
      new int[]   {1,1,0,1,0,0,0,0,0,0,0}; 

    /// <summary>
    /// Handed to the shell's EnableToolbarButtons for every non-root panel, while _NodeModuleRoot
    /// serves the root and stats panels; the shell interprets the entries.
    /// </summary>
    private static int[] _NodeFirst  =
      new int[]   {1,1,0,1,0,1,0,0,0,0,0};

    private static int[] _NodeSubItems = 
      new int[]   {1,1,0,1,0,0,1,0,0,0,0};


    private System.Windows.Forms.ContextMenu cmenu;
    private System.Windows.Forms.MainMenu mainMenu1;
    private System.Windows.Forms.MenuItem menuFile;
    private System.Windows.Forms.MenuItem menuHelp;
    private System.Windows.Forms.MenuItem menuHelpAbout;
    private System.Windows.Forms.MenuItem menuHelpObridorOnline;
    private System.Windows.Forms.MenuItem menuFileReload;
    private System.Windows.Forms.MenuItem menuView;
    private System.Windows.Forms.MenuItem menuViewLogs;
    private System.Windows.Forms.MenuItem menuViewLogsStudio;
    private System.Windows.Forms.MenuItem menuViewLogsConsoleApp;
    private System.Windows.Forms.MenuItem menuViewLogsDataShareConsoleApp;
    private System.Windows.Forms.Panel panelRoot;
    private System.Windows.Forms.Panel panelStats;
    private System.Windows.Forms.Panel panelUserList;
    private System.Windows.Forms.Panel panelUser;
    private System.Windows.Forms.Panel panelLocation;
    private System.Windows.Forms.Panel panelGeneral;
    private System.Windows.Forms.Panel panelNewsletter;
    private System.Windows.Forms.Panel panelBackup;
    private System.Windows.Forms.Panel panelEmails;
    private System.Windows.Forms.Panel panelEmailDetails;
    private System.Windows.Forms.MenuItem menuItem1;
    private System.Windows.Forms.MenuItem menuItem3;
    private System.Windows.Forms.MenuItem menuFileSave;
    #endregion
  }

}
