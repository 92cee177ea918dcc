/*
 * Hosts a workflow editor as a studio module: the shell hands Initialize a root tree node, and the
 * module builds child nodes for connections, jobs, the tasks inside each job and an "Unassigned
 * tasks" group from the collections held by the Studio object. Selecting a node makes one of
 * several borderless, docked edit forms visible and asks Studio to load the chosen item into it.
 * Context-menu and main-menu handlers add, copy, delete, rename, reorder and run items, changing
 * the Studio collections and the tree nodes in step. Edits flag the active top-level group and the
 * root as dirty and append a trailing "*" to their text; closing, saving and reloading read or
 * clear those flags. Initialize has to run before any tree or menu handler, because they all use
 * _shell, _nodeRoot and studio.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obridor.iShareData.Lib;
using Obridor.iShareMaps.Studio;
using Obridor.iShareMaps.Studio.About;
using Obridor.iShareMaps.Studio.Interfaces;
using static Obridor.Shared.Config.App;
using Obridor.Shared.Core;
using Obridor.Workflow.Connections;
using Obridor.Workflow.ConnectionTypes;
using Obridor.Workflow.Core;
using Obridor.Workflow.Jobs;
using Obridor.Workflow.Tasks;

namespace Obridor.Workflow.Studio
{
  /// <summary>
  /// Studio module form; every handler below expects Initialize to have set up the shell, the root
  /// node and the studio object first.
  /// </summary>
  public class WorkflowMain : Obridor.iShareMaps.Studio.StudioBaseForm
  {
    private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.Workflow.Studio");
    
    
    /// <summary>
    /// Holds the loaded connections, tasks and jobs. _initTreeNodes creates it on its first call
    /// and reloads it in place on later calls.
    /// </summary>
    public Studio studio;
    /// <summary>
    /// Edit forms are created once in the constructor and each one is hosted in its own panel. The
    /// same instance is reused for every node of its kind, and Studio refills it on each selection.
    /// </summary>
    private readonly FormConnectionEdit _formConnection;
    private readonly FormTaskSDT _formTaskSDT;
    private readonly FormTaskSP _formTaskSP;
    private readonly FormTaskVBS _formTaskVBS;
    private readonly FormTaskEXE _formTaskEXE;
    private readonly FormJobsEdit _formJob;
    private readonly FormNode _formNode;
    /// <summary>
    /// Tree node handed in by the shell. Its StudioTreeNode tag supplies the TypeIndex that is
    /// copied into every child node's tag, and its direct children are the groups that setDirtyTag
    /// marks.
    /// </summary>
    private TreeNode _nodeRoot;
    /// <summary>
    /// Last node passed to TreeNodeSelected with a non-null Tag. Delete, New Task, Run and the
    /// dirty marking act on this node, not on whatever the shell tree view has selected now.
    /// </summary>
    private TreeNode _nodeSelected;
    /// <summary>
    /// Form shown by the most recent showPanel call. The rename handler casts it to the concrete
    /// form for the node being renamed, so that node must have been selected, and its form shown,
    /// beforehand.
    /// </summary>
    private WorkflowForm _currentform;

    /// <summary>
    /// Becomes true once closing has been settled without a Yes/Cancel answer. From then on further
    /// Closing calls skip the prompt and IsDirty returns false, until ResetClosing clears the flag.
    /// </summary>
    private bool _bClosingIgnore = false;
    /// <summary>
    /// Position in _nodeRoot.Nodes of the group that setDirtyTag marks, or -1 for none, in which
    /// case setDirtyTag does nothing. showPanel sets 0 for a connection and 1 for jobs and tasks,
    /// which matches the order in which _initTreeNodes adds "Connections" and then "Jobs".
    /// </summary>
    private int _activeNodeIndex = -1;
    /// <summary>
    /// Eleven-entry flag arrays that showPanel passes to _shell.EnableToolbarButtons, one array per
    /// kind of selected node; the shell interprets each position.
    /// </summary>
    private static readonly int[] _NodeModuleRoot = new int[]    { 1, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0 };
    private static readonly int[] _NodeConnections = new int[]   { 1, 1, 0, 1, 0, 1, 0, 0, 0, 0, 0 };
    private static readonly int[] _NodeConnectionEntry = new int[]{ 1, 1, 0, 1, 0, 1, 1, 0, 0, 0, 0 };
    private static readonly int[] _NodeTasks = new int[]         { 1, 1, 0, 1, 0, 1, 0, 0, 0, 0, 0 };
    private static readonly int[] _NodeJobs = new int[]          { 1, 1, 0, 1, 0, 1, 0, 0, 0, 0, 0 };
    /// <summary>
    /// Used for a job and for all four task kinds alike.
    /// </summary>
    private static readonly int[] _NodeJobEntry = new int[]      { 1, 1, 0, 1, 0, 1, 1, 1, 1, 0, 0 };

    
    /// <summary>
    /// Designer-created controls; InitializeComponent builds and wires them.
    /// </summary>
    private Panel panel1;
    private TreeView treeViewWorkFlow;
    private Panel panelMain;
    private Panel panelConnection;
    private Panel panelJob;
    private Panel panelTaskSP;
    private Panel panelTaskVBS;
    private Panel panelTaskEXE;
    private Panel panelTaskSDT;
    private Panel panelScheduler;
    private ContextMenu cmenuWorkflow;
    private MenuItem menuNewConnection;
    private MenuItem menuNewTask;
    private MenuItem menuNewJob;
    private MenuItem menuDelete;
    private MainMenu mainMenu1;
    private MenuItem menuFile;
    private MenuItem menuHelp;
    private MenuItem menuHelpAbout;
    private MenuItem menuHelpObridorOnline;
    private MenuItem menuFileReload;
    private Panel panelNode;
    private ImageList imageListNodes;
    private MenuItem menuSep1;
    private MenuItem menuRun;
    private MenuItem menuSep2;
    private MenuItem menuView;
    private MenuItem menuViewLogs;
    private MenuItem menuViewLogsStudio;
    private MenuItem menuViewLogsConsoleApp;
    private MenuItem menuViewLogsDataShareConsoleApp;
    private ImageList imageListConnections;
    private ImageList imageListTasks;
    private MenuItem menuDuplicateExistingTask;
    private MenuItem menuItem1;
    private MenuItem menuItem2;
    private MenuItem mnuTaskUp;
    private MenuItem mnuTaskDown;
    private MenuItem mnuAddExistingTask;
    private MenuItem menuRemoveTask;
    private IContainer components;
    private MenuItem menuRename;
    private MenuItem menuFileSave;

    /// <summary>
    /// InitializeComponent must come first, because the panels that receive the embedded forms are
    /// created there. Each form then gets the same sequence of steps before it joins its panel.
    /// </summary>
    public WorkflowMain()
    {
			// IMPORTANT LOAD ORDER IS CRITICAL
										// Required for Designer support
      InitializeComponent();

			// Connection dialog
      _formConnection = new FormConnectionEdit();
      // A Form has to stop being top-level before WinForms will accept it as a child control.
      // Adding it to a panel while it is still top-level raises an exception.
      _formConnection.TopLevel = false;
      _formConnection.ResumeLayout(false);
      // Without a border and docked to Fill, the form covers its panel. Show makes the form itself
      // visible, so from here on the panel's Visible property alone decides whether it can be
      // seen.
      _formConnection.FormBorderStyle = FormBorderStyle.None;
      _formConnection.Dock = DockStyle.Fill;
      _formConnection.Show();
      panelConnection.Controls.Add(_formConnection);
			// Task SDT dialog
      _formTaskSDT = new FormTaskSDT();
      _formTaskSDT.TopLevel = false;
      _formTaskSDT.ResumeLayout(false);
      _formTaskSDT.FormBorderStyle = FormBorderStyle.None;
      _formTaskSDT.Dock = DockStyle.Fill;
      _formTaskSDT.Show();
      panelTaskSDT.Controls.Add(_formTaskSDT);
			// Task Stored Procedure dialog
      _formTaskSP = new FormTaskSP();
      _formTaskSP.TopLevel = false;
      _formTaskSP.ResumeLayout(false);
      _formTaskSP.FormBorderStyle = FormBorderStyle.None;
      _formTaskSP.Dock = DockStyle.Fill;
      _formTaskSP.Show();
      panelTaskSP.Controls.Add(_formTaskSP);
			// Task VBS dialog
      _formTaskVBS = new FormTaskVBS();
      _formTaskVBS.TopLevel = false;
      _formTaskVBS.ResumeLayout(false);
      _formTaskVBS.FormBorderStyle = FormBorderStyle.None;
      _formTaskVBS.Dock = DockStyle.Fill;
      _formTaskVBS.Show();
      panelTaskVBS.Controls.Add(_formTaskVBS);
			// Task EXE dialog
      _formTaskEXE = new FormTaskEXE();
      _formTaskEXE.TopLevel = false;
      _formTaskEXE.ResumeLayout(false);
      _formTaskEXE.FormBorderStyle = FormBorderStyle.None;
      _formTaskEXE.Dock = DockStyle.Fill;
      _formTaskEXE.Show();
      panelTaskEXE.Controls.Add(_formTaskEXE);
			// Job dialog
      _formJob = new FormJobsEdit();
      _formJob.TopLevel = false;
      _formJob.ResumeLayout(false);
      _formJob.FormBorderStyle = FormBorderStyle.None;
      _formJob.Dock = DockStyle.Fill;
      _formJob.Show();
      panelJob.Controls.Add(_formJob);
			// workflow config dialog
      _formNode = new FormNode();
      _formNode.TopLevel = false;
      _formNode.ResumeLayout(false);
      _formNode.FormBorderStyle = FormBorderStyle.None;
      _formNode.Dock = DockStyle.Fill;
      _formNode.Show();
      panelNode.Controls.Add(_formNode);
			// Only show 1 panel/valid edit form at a time
      panelConnection.Visible = false;
      panelTaskSDT.Visible = false;
      panelTaskSP.Visible = false;
      panelTaskVBS.Visible = false;
      panelTaskEXE.Visible = false;
      panelJob.Visible = false;
      panelScheduler.Visible = false;
      panelNode.Visible = false;
    }

    #region Built in events
    /// <summary>
    /// Standard designer disposal; components owns the main menu and the three image lists created
    /// with it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    
    /// <summary>
    /// Designer-generated layout. Every edit panel is docked to Fill over the same client area, so
    /// visibility decides which one shows. The context menu items are registered here in a fixed
    /// order, but ModuleContextMenu finds them with IndexOf, so reordering them here does not break
    /// it.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkflowMain));
      this.treeViewWorkFlow = new System.Windows.Forms.TreeView();
      this.panel1 = new System.Windows.Forms.Panel();
      this.panelMain = new System.Windows.Forms.Panel();
      this.panelScheduler = new System.Windows.Forms.Panel();
      this.panelTaskSDT = new System.Windows.Forms.Panel();
      this.panelTaskSP = new System.Windows.Forms.Panel();
      this.panelTaskVBS = new System.Windows.Forms.Panel();
      this.panelTaskEXE = new System.Windows.Forms.Panel();
      this.panelConnection = new System.Windows.Forms.Panel();
      this.panelJob = new System.Windows.Forms.Panel();
      this.panelNode = new System.Windows.Forms.Panel();
      this.cmenuWorkflow = new System.Windows.Forms.ContextMenu();
      this.menuRun = new System.Windows.Forms.MenuItem();
      this.menuSep1 = new System.Windows.Forms.MenuItem();
      this.menuNewConnection = new System.Windows.Forms.MenuItem();
      this.menuNewJob = new System.Windows.Forms.MenuItem();
      this.menuNewTask = new System.Windows.Forms.MenuItem();
      this.mnuAddExistingTask = new System.Windows.Forms.MenuItem();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.menuDuplicateExistingTask = new System.Windows.Forms.MenuItem();
      this.menuRemoveTask = new System.Windows.Forms.MenuItem();
      this.menuRename = new System.Windows.Forms.MenuItem();
      this.menuSep2 = new System.Windows.Forms.MenuItem();
      this.menuDelete = new System.Windows.Forms.MenuItem();
      this.menuItem2 = new System.Windows.Forms.MenuItem();
      this.mnuTaskUp = new System.Windows.Forms.MenuItem();
      this.mnuTaskDown = new System.Windows.Forms.MenuItem();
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
      this.imageListNodes = new System.Windows.Forms.ImageList(this.components);
      this.imageListConnections = new System.Windows.Forms.ImageList(this.components);
      this.imageListTasks = new System.Windows.Forms.ImageList(this.components);
      this.SuspendLayout();
      // 
      // treeViewWorkFlow
      // 
      this.treeViewWorkFlow.Location = new System.Drawing.Point(7, 10);
      this.treeViewWorkFlow.Name = "treeViewWorkFlow";
      this.treeViewWorkFlow.Size = new System.Drawing.Size(200, 312);
      this.treeViewWorkFlow.TabIndex = 9;
      // 
      // panel1
      // 
      this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(792, 900);
      this.panel1.TabIndex = 8;
      // 
      // panelMain
      // 
      this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelMain.Location = new System.Drawing.Point(0, 0);
      this.panelMain.Name = "panelMain";
      this.panelMain.Size = new System.Drawing.Size(792, 900);
      this.panelMain.TabIndex = 7;
      // 
      // panelScheduler
      // 
      this.panelScheduler.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelScheduler.Location = new System.Drawing.Point(0, 0);
      this.panelScheduler.Name = "panelScheduler";
      this.panelScheduler.Size = new System.Drawing.Size(792, 900);
      this.panelScheduler.TabIndex = 6;
      // 
      // panelTaskSDT
      // 
      this.panelTaskSDT.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelTaskSDT.Location = new System.Drawing.Point(0, 0);
      this.panelTaskSDT.Name = "panelTaskSDT";
      this.panelTaskSDT.Size = new System.Drawing.Size(792, 900);
      this.panelTaskSDT.TabIndex = 1;
      // 
      // panelTaskSP
      // 
      this.panelTaskSP.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelTaskSP.Location = new System.Drawing.Point(0, 0);
      this.panelTaskSP.Name = "panelTaskSP";
      this.panelTaskSP.Size = new System.Drawing.Size(792, 900);
      this.panelTaskSP.TabIndex = 5;
      // 
      // panelTaskVBS
      // 
      this.panelTaskVBS.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelTaskVBS.Location = new System.Drawing.Point(0, 0);
      this.panelTaskVBS.Name = "panelTaskVBS";
      this.panelTaskVBS.Size = new System.Drawing.Size(792, 900);
      this.panelTaskVBS.TabIndex = 2;
      // 
      // panelTaskEXE
      // 
      this.panelTaskEXE.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelTaskEXE.Location = new System.Drawing.Point(0, 0);
      this.panelTaskEXE.Name = "panelTaskEXE";
      this.panelTaskEXE.Size = new System.Drawing.Size(792, 900);
      this.panelTaskEXE.TabIndex = 2;
      // 
      // panelConnection
      // 
      this.panelConnection.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelConnection.Location = new System.Drawing.Point(0, 0);
      this.panelConnection.Name = "panelConnection";
      this.panelConnection.Size = new System.Drawing.Size(792, 900);
      this.panelConnection.TabIndex = 3;
      // 
      // panelJob
      // 
      this.panelJob.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelJob.Location = new System.Drawing.Point(0, 0);
      this.panelJob.Name = "panelJob";
      this.panelJob.Size = new System.Drawing.Size(792, 900);
      this.panelJob.TabIndex = 4;
      // 
      // panelNode
      // 
      this.panelNode.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelNode.Location = new System.Drawing.Point(0, 0);
      this.panelNode.Name = "panelNode";
      this.panelNode.Size = new System.Drawing.Size(792, 900);
      this.panelNode.TabIndex = 0;
      // 
      // cmenuWorkflow
      // 
      this.cmenuWorkflow.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuRun,
            this.menuSep1,
            this.menuNewConnection,
            this.menuNewJob,
            this.menuNewTask,
            this.mnuAddExistingTask,
            this.menuItem1,
            this.menuDuplicateExistingTask,
            this.menuRemoveTask,
            this.menuRename,
            this.menuSep2,
            this.menuDelete,
            this.menuItem2,
            this.mnuTaskUp,
            this.mnuTaskDown});
      // 
      // menuRun
      // 
      this.menuRun.Index = 0;
      this.menuRun.Text = "Run";
      this.menuRun.Click += new System.EventHandler(this.menuRun_Click);
      // 
      // menuSep1
      // 
      this.menuSep1.Index = 1;
      this.menuSep1.Text = "-";
      // 
      // menuNewConnection
      // 
      this.menuNewConnection.Index = 2;
      this.menuNewConnection.Text = "New Connection";
      this.menuNewConnection.Click += new System.EventHandler(this.menuNewConnection_Click);
      // 
      // menuNewJob
      // 
      this.menuNewJob.Index = 3;
      this.menuNewJob.Text = "New Job";
      this.menuNewJob.Click += new System.EventHandler(this.menuNewJob_Click);
      // 
      // menuNewTask
      // 
      this.menuNewTask.Index = 4;
      this.menuNewTask.Text = "New Task";
      this.menuNewTask.Click += new System.EventHandler(this.menuNewTask_Click);
      // 
      // mnuAddExistingTask
      // 
      this.mnuAddExistingTask.Index = 5;
      this.mnuAddExistingTask.Text = "Add Existing Task";
      this.mnuAddExistingTask.Click += new System.EventHandler(this.mnuAddExistingTask_Click);
      // 
      // menuItem1
      // 
      this.menuItem1.Index = 6;
      this.menuItem1.Text = "-";
      // 
      // menuDuplicateExistingTask
      // 
      this.menuDuplicateExistingTask.Index = 7;
      this.menuDuplicateExistingTask.Text = "Copy Task";
      this.menuDuplicateExistingTask.Click += new System.EventHandler(this.menuDuplicateExistingTask_Click);
      // 
      // menuRemoveTask
      // 
      this.menuRemoveTask.Index = 8;
      this.menuRemoveTask.Text = "Remove Task";
      this.menuRemoveTask.Click += new System.EventHandler(this.menuRemoveTask_Click);
      // 
      // menuRename
      // 
      this.menuRename.Index = 9;
      this.menuRename.Text = "Rename";
      this.menuRename.Click += new System.EventHandler(this.menuRename_Click);
      // 
      // menuSep2
      // 
      this.menuSep2.Index = 10;
      this.menuSep2.Text = "-";
      // 
      // menuDelete
      // 
      this.menuDelete.Index = 11;
      this.menuDelete.Text = "Delete";
      this.menuDelete.Click += new System.EventHandler(this.menuDelete_Click);
      // 
      // menuItem2
      // 
      this.menuItem2.Index = 12;
      this.menuItem2.Text = "-";
      // 
      // mnuTaskUp
      // 
      this.mnuTaskUp.Index = 13;
      this.mnuTaskUp.Shortcut = System.Windows.Forms.Shortcut.CtrlU;
      this.mnuTaskUp.Text = "Up";
      this.mnuTaskUp.Click += new System.EventHandler(this.mnuTaskUp_Click);
      // 
      // mnuTaskDown
      // 
      this.mnuTaskDown.Index = 14;
      this.mnuTaskDown.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
      this.mnuTaskDown.Text = "Down";
      this.mnuTaskDown.Click += new System.EventHandler(this.mnuTaskDown_Click);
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
      // imageListNodes
      // 
      this.imageListNodes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListNodes.ImageStream")));
      this.imageListNodes.TransparentColor = System.Drawing.Color.Transparent;
      this.imageListNodes.Images.SetKeyName(0, "");
      this.imageListNodes.Images.SetKeyName(1, "");
      this.imageListNodes.Images.SetKeyName(2, "");
      this.imageListNodes.Images.SetKeyName(3, "");
      this.imageListNodes.Images.SetKeyName(4, "");
      // 
      // imageListConnections
      // 
      this.imageListConnections.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListConnections.ImageStream")));
      this.imageListConnections.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(208)))), ((int)(((byte)(200)))));
      this.imageListConnections.Images.SetKeyName(0, "");
      this.imageListConnections.Images.SetKeyName(1, "");
      this.imageListConnections.Images.SetKeyName(2, "");
      this.imageListConnections.Images.SetKeyName(3, "wfs.png");
      // 
      // imageListTasks
      // 
      this.imageListTasks.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTasks.ImageStream")));
      this.imageListTasks.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(208)))), ((int)(((byte)(200)))));
      this.imageListTasks.Images.SetKeyName(0, "");
      this.imageListTasks.Images.SetKeyName(1, "");
      this.imageListTasks.Images.SetKeyName(2, "");
      this.imageListTasks.Images.SetKeyName(3, "");
      // 
      // WorkflowMain
      // 
      this.ClientSize = new System.Drawing.Size(792, 900);
      this.Controls.Add(this.panelNode);
      this.Controls.Add(this.panelTaskSDT);
      this.Controls.Add(this.panelTaskVBS);
      this.Controls.Add(this.panelTaskEXE);
      this.Controls.Add(this.panelConnection);
      this.Controls.Add(this.panelJob);
      this.Controls.Add(this.panelTaskSP);
      this.Controls.Add(this.panelScheduler);
      this.Controls.Add(this.panelMain);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.treeViewWorkFlow);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Menu = this.mainMenu1;
      this.Name = "WorkflowMain";
      this.Text = "MainForm";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.WorkflowMain_Closing);
      this.ResumeLayout(false);

    }
    #endregion

    #region iShareMaps.Studio.IModule Implementation
    
    /// <summary>
    /// Entry point called by the shell with the module's root node. When a shell is available it
    /// builds the tree and subscribes to label edits, and then it warns if Studio reported setup
    /// problems.
    /// </summary>
    public override
    void Initialize(IShell shell, TreeNode tn)
    {
      // Runs first so that _shell is in place before it is tested and before _initTreeNodes uses
      // it for path lookups.
      base.Initialize(shell, tn);
      if (_shell != null)
      {
					// Set the root node
        _nodeRoot = tn;
					// Initialize all the tree nodes
        _initTreeNodes();
                // Renames typed into the shell tree are routed to TheTreeView_AfterLabelEdit.
                // Editing is started only through menuRename_Click, which switches LabelEdit on.
                _shell.TheTreeView.AfterLabelEdit += new NodeLabelEditEventHandler(TheTreeView_AfterLabelEdit);
      }

      // When LoadErrors is set, _initTreeNodes has built no child nodes, so after this warning the
      // user sees only the root.
      if (studio.LoadErrors == true)
      {
        AutoMessageBox.Show(
          @"Problems with the Setup were detected",
					Application.ProductName, 
          MessageBoxButtons.OK,
          MessageBoxIcon.Exclamation);
      }
    }

    /// <summary>
    /// Shell-initiated saves go through the File &gt; Save handler, so they follow the same path as
    /// Ctrl+S.
    /// </summary>
    public override
    void Save(TreeNode tn)
    {
      menuFileSave.PerformClick();
    }
    /// <summary>
    /// Maps the node kind to one of the "new item" handlers. A group node and any of its children
    /// both create an item of that kind. A job entry creates a new job. Other kinds, or a node
    /// without a tag, do nothing.
    /// </summary>
    public override
    void Add(TreeNode tn)
    {
      if (tn != null && tn.Tag != null)
      {
        switch (((StudioTreeNode)tn.Tag).Type)
        {
          // Connection group or a single connection.
          case Obridor.iShareMaps.Studio.Interfaces.StudioTreeNodeType.WorkflowConnectionParent:
          case Obridor.iShareMaps.Studio.Interfaces.StudioTreeNodeType.WorkflowConnection:
            menuNewConnection.PerformClick();
            break;

          case Obridor.iShareMaps.Studio.Interfaces.StudioTreeNodeType.WorkflowTaskParent:
          case Obridor.iShareMaps.Studio.Interfaces.StudioTreeNodeType.WorkflowTask:
            menuNewTask.PerformClick();
            break;

          case Obridor.iShareMaps.Studio.Interfaces.StudioTreeNodeType.WorkflowJobParent:
          case Obridor.iShareMaps.Studio.Interfaces.StudioTreeNodeType.WorkflowJob:
          // A job entry counts as a job here, so adding from it creates a new job rather than a
          // task.
          case Obridor.iShareMaps.Studio.Interfaces.StudioTreeNodeType.JobEntry:
            menuNewJob.PerformClick();
            break;

          // Any other node kind is ignored.
          default:
            break;
        }
      }
    }

    /// <summary>
    /// Ignores tn. The delete handler acts on _nodeSelected, so the shell has to have reported the
    /// selection through TreeNodeSelected first.
    /// </summary>
    public override
    void Remove(TreeNode tn)
    {
      menuDelete.PerformClick();
    }

    /// <summary>
    /// Acts only when a non-null value differs from the current text. tn.Tag must be a
    /// StudioTreeNode with a non-null Tag, otherwise the cast or ToString throws.
    /// </summary>
    public override
    void AfterTreeNodeEdit(TreeNode tn, string newValue)
    {
      if (newValue != null
        && newValue != tn.Text)
      {
        switch (((StudioTreeNode)tn.Tag).Tag.ToString())
        {
          case "Job": break;
        }
      }
    }
    #endregion
    #region Tree and Form Methods
    /// <summary>
    /// Builds the module's part of the tree under _nodeRoot. It is called from Initialize and from
    /// DoAReload, which clears the old children first.
    /// </summary>
    private void _initTreeNodes()
    {
      // The first call constructs Studio with this form and the shell. Later calls reload settings
      // and data into the same instance.
      if (studio == null)
      {
        studio = new Studio(this, _shell);
      }
      else
      {
        // Reload path used by DoAReload.
        studio.LoadSettingsAndData(_shell);
      }

      // The root uses image 0 whether or not loading succeeded.
      _nodeRoot.ImageIndex = 0;
      _nodeRoot.SelectedImageIndex = 0;
      // The window title comes from the loaded workflow name.
      this.Text = studio.WorkflowName;
      // On load errors nothing is built under the root, and ModuleContextMenu disables every menu
      // item.
      if (!studio.LoadErrors)
      {
        try
        {
          // We should have already loaded Connections/Tasks/Jobs in the Studio by now
          // Now we need to create the tree nodes for the Connections and the Jobs

          #region Check for duplicate task names
          Dictionary<string, int> taskNames = new Dictionary<string, int>();
          // Only the first task with a given name is recorded. Each later one with the same name
          // triggers a message but stays in studio.Tasks; every later dictionary keyed by task
          // name therefore counts that name once.
          foreach (Task tsk in studio.Tasks)
          {
            if (!taskNames.ContainsKey(tsk.Name))
            {
              taskNames.Add(tsk.Name, 0);
            }
            else
            {
              // Informational only; loading continues after this message.
              AutoMessageBox.Show(
                this,
                string.Format("Unable to add task \"{0}\" as it already exists", tsk.Name), 
                Application.ProductName,
                MessageBoxButtons.OK, 
                MessageBoxIcon.Exclamation);
            }
          } 
          #endregion
          // A root node without a tag casts to null, and then no child nodes are built.
          if (((StudioTreeNode)_nodeRoot.Tag) != null)
          {
            #region Workflow Root Node
            // Every node built below copies this TypeIndex. "Connections" is added before "Jobs",
            // so the two groups sit at indexes 0 and 1, which _activeNodeIndex, ResetDirtyTags and
            // the dirty marking rely on.
            int iWorkflowType = ((StudioTreeNode)_nodeRoot.Tag).TypeIndex;
            // Connections
            TreeNode nodeConnection = _nodeRoot.Nodes.Add("Connections");
            nodeConnection.ImageIndex = 20;  // 'the group icon'
            nodeConnection.SelectedImageIndex = 20;
            StudioTreeNode stnConnection = new StudioTreeNode();
            stnConnection.Type = StudioTreeNodeType.WorkflowConnectionParent;
            stnConnection.Tag = "Connections";
            stnConnection.TypeIndex = iWorkflowType;
            nodeConnection.Tag = stnConnection;
            // One child node per DB connection in collection order, each tagged "Connection",
            // which is the string showPanel, ModuleContextMenu and the delete handler switch on.
            if (studio.Connections.DBConnectionCount > 0)
            {
              for (int i = 0; i < studio.Connections.DBConnectionCount; i++)
              {
                DBConnection dbc = studio.Connections.GetDBConnection(i);
                TreeNode nodeDBConnection = nodeConnection.Nodes.Add(dbc.Name);
                nodeDBConnection.ImageIndex = 20;  // item icon
                nodeDBConnection.SelectedImageIndex = 20;
                stnConnection = new StudioTreeNode();
                stnConnection.Type = StudioTreeNodeType.WorkflowConnection;
                stnConnection.Tag = "Connection";
                stnConnection.TypeIndex = iWorkflowType;
                nodeDBConnection.Tag = stnConnection;
              }
            }

            // Jobs
            TreeNode nodeJobs = _nodeRoot.Nodes.Add("Jobs"); nodeJobs.Name = nodeJobs.Text;
            // The Jobs group gets its Name set so that it can be found by key; PopulateJobs
            // locates it through the "Workflow\Jobs" path.
            nodeJobs.ImageIndex = 2; // 'the group icon'
            nodeJobs.SelectedImageIndex = 2;
            stnConnection = new StudioTreeNode();
            stnConnection.Type = StudioTreeNodeType.WorkflowJobParent;
            stnConnection.Tag = "Jobs";
            stnConnection.TypeIndex = iWorkflowType;
            nodeJobs.Tag = stnConnection;
            // Job nodes and shared-task highlighting are built only when jobs exist.
            // PopulateUnusedTasks runs regardless, so the "Unassigned tasks" group is created even
            // for a workflow with no jobs.
            if (studio.Jobs.Count > 0)
            {
              PopulateJobs();
              HighlightSharedTasks();
            }

            // Runs after PopulateJobs, so it inserts the unassigned group at index 0, ahead of the
            // job nodes already added.
            PopulateUnusedTasks(); 
            #endregion
          }
          // Only the root is expanded; the groups start collapsed.
          _nodeRoot.Expand();
        }
        catch (Exception exc)
        {
          // Any exception while building nodes is reported with its stack trace. Nodes added
          // before the failure stay in the tree.
          AutoMessageBox.Show(this,
            "Error when loading the configuration file\n\n" +
            exc.Message +
            "\n" +
            exc.StackTrace,
            Application.ProductName, 
            MessageBoxButtons.OK, 
            MessageBoxIcon.Stop);
        }
      }
    }

    /// <summary>
    /// Adds one node per job under the Jobs folder and fills each one with its tasks. The DataShare
    /// task list is built once here and shared across all jobs.
    /// </summary>
    private void PopulateJobs()
    {
      int iWorkflowType = ((StudioTreeNode)_nodeRoot.Tag).TypeIndex;
      List<TreeNode> matches = _shell.FindNodePath("Workflow\\Jobs");
      // The code takes index 1 of the path matches as the Jobs folder, so it needs at least two
      // matches and otherwise does nothing.
      if (matches.Count < 2)
      {
        return;
      }
      TreeNode nodeJobs = matches[1];  // jobs folder

      // Building the DataShare list reads the active DataShare configuration, so it is done once
      // for all jobs rather than once per job.
      List<AdditionalTask> additionalTasks = GetAdditionalTasks();

      foreach (Job job in studio.Jobs)
      {
        // A job node is added only when the Jobs folder has no child keyed by the job's name.
        if (nodeJobs.Nodes[job.Name] == null)
        {
          TreeNode nodeJob = nodeJobs.Nodes.Add(job.Name);
          nodeJob.ImageIndex = 2;  // item icon
          nodeJob.SelectedImageIndex = 2;
          StudioTreeNode stnJob = new StudioTreeNode();
          stnJob.Type = StudioTreeNodeType.WorkflowJob;
          stnJob.Tag = "Job";
          stnJob.TypeIndex = iWorkflowType;
          nodeJob.Tag = stnJob;
        }

        // Runs for every job, whether its node was just created or already existed, because
        // PopulateJobsTasks clears and rebuilds the job's children.
        PopulateJobsTasks(job.Name, additionalTasks);
      }
    }

    /// <summary>
    /// Returns a dictionary containing all tasks in the workflow with the number of times each is used in the jobs.
    /// </summary>
    private Dictionary<string, int> GetTaskUsageCount()
    {
      // Every task name starts at zero, then each task entry in every job whose name is a workflow
      // task adds one. Example: task "A" listed in Job1 and Job2 gives 2, and task "B" in no job
      // gives 0. Entries that name no workflow task, such as DataShare entries, are not counted.
      List<Task> wfTasks = GetWorkflowTasks();
      Dictionary<string, int> tasks = new Dictionary<string, int>();
      foreach (Task tsk in wfTasks)
      {
        if (!tasks.ContainsKey(tsk.Name))
        {
          tasks.Add(tsk.Name, 0);
        }
      }

      foreach (Job job in studio.Jobs)
      {
        foreach (TaskEntry te in job.myTaskList)
        {
          if (tasks.ContainsKey(te.Name))
          {
            tasks[te.Name]++;
          }
        }
      }
      return tasks;
    }

    /// <summary>
    /// Copies studio.Tasks into a new list, so callers can change the list without touching the
    /// collection.
    /// </summary>
    private List<Task> GetWorkflowTasks()
    {
      List<Task> tasks = new List<Task>();
      foreach (Task tsk in studio.Tasks)
      {
        tasks.Add(tsk);
      }
      return tasks;
    }

    /// <summary>
    /// Copies the connections into a new list in the same way.
    /// </summary>
    public List<Connection> GetWorkflowConnections()
    {
      List<Connection> cons = new List<Connection>();
      foreach (Connection con in studio.Connections)
      {
        cons.Add(con);
      }
      return cons;
    }

    /// <summary>
    /// Builds a list of tasks to be used to identify them as an ishare data source task
    /// </summary>
    private List<AdditionalTask> GetAdditionalTasks()
    {
      // Builds the list fresh from the active DataShare configuration on every call. Each name is
      // the source's display name plus " [DataShare]"; PopulateJobsTasks prefix-matches that
      // suffix, TreeNodeSelected strips it, and mnuAddExistingTask_Click tests for it.
      List<AdditionalTask> dataSourceTasks = new List<AdditionalTask>();
      DataShare dataShare = new DataShare();
      if (dataShare != null)
      {
        foreach (iShareDataSource ids in dataShare.GetActiveConfig().iShareDataSources)
        {
          // Example: a source displayed as "Parcels" yields "Parcels [DataShare]".
          string taskName = ids.sDisplayName + " [DataShare]";
          AdditionalTask dataSourceTask = new AdditionalTask();
          dataSourceTask.Name = taskName;
          dataSourceTasks.Add(dataSourceTask);
        }
      }

      return dataSourceTasks;
    }

    /// <summary>
    /// Locates tasks that are used more than once and highlights them in red in the explorer window
    /// </summary>
    private void HighlightSharedTasks()
    {
      // Collects the names of tasks used by more than one job entry, then colours those task nodes
      // red under every job node that contains them.
      List<string> tasks = new List<string>();
      Dictionary<string, int> taskCounts = GetTaskUsageCount();

      // First locate any tasks that are used more than once
      foreach (string taskName in taskCounts.Keys)
      {
        // Only counts above one qualify; a task used once, or not at all, is left alone.
        if (taskCounts[taskName] > 1 && !tasks.Contains(taskName))
        {
          tasks.Add(taskName);
        }
      }

      // Then highlight them
      foreach (Job job in studio.Jobs)
      {
        // Find the job node 
        List<TreeNode> matches = _shell.FindNodePath(string.Format("Workflow\\Jobs\\{0}\\", job.Name));
        // Index 2 of the path matches is taken as the job node, so at least three matches are
        // needed; a job whose node cannot be found is skipped.
        if (matches.Count < 3)
        {
          continue;
        }
        
        // Locate the child tasks node and loop through all the tasks looking for
        // items we need to highlight
        TreeNode nodeTasks = matches[2];
        // Each shared name is searched below this job, and only the first matching node is
        // coloured.
        foreach (string taskName in tasks)
        {
          // Search below the job node for the task
          var matchingTasks = _shell.FindNodePath(nodeTasks, taskName);
          if (matchingTasks.Count > 0)
          {
            // Set its color to red to highlight
            matchingTasks[0].BackColor = Color.Red;
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds one job's child nodes from its task list, in list order, so the child order matches
    /// the entry order that MoveTaskUp and MoveTaskDown use as indexes.
    /// </summary>
    private void PopulateJobsTasks(string jobName, List<AdditionalTask> additionalTasks)
    {
      List<TreeNode> matches = _shell.FindNodePath(string.Format(@"Workflow\Jobs\{0}\", jobName));
      // Needs root, Jobs folder and job node on the path; otherwise it returns and nothing is
      // cleared.
      if (matches.Count < 3)
      {
        return;
      }
      TreeNode nodeJob = matches[2];  // Job
      // All existing children are removed first, so repeated calls do not duplicate nodes.
      nodeJob.Nodes.Clear();

      // studio.Jobs is indexed by job name here; the job is assumed to exist because its node was
      // found.
      foreach (TaskEntry te in studio.Jobs[jobName].myTaskList)
      {
        Task task = studio.Tasks[te.Name];
        // A workflow task gets a node only the first time its name appears in this job. A repeated
        // name, or a name that is not a workflow task, falls through to the DataShare lookup.
        if (task != null && _shell.FindChildNode(nodeJob, te.Name) == null)
        {
          nodeJob.Nodes.Add(CreateWorkflowTaskTreeNode(task));
        }
        else
        {
          // A DataShare entry matches when its name starts with a source's "<name> [DataShare]".
          // An entry that matches neither a task nor a source gets no node.
          AdditionalTask taskDataSource = additionalTasks.Find(tsk => te.Name.StartsWith(tsk.Name));
          if (taskDataSource != null)
          {
            nodeJob.Nodes.Add(CreateAdditionalTaskTreeNode(taskDataSource));
          }
        }
      }
    }

    /// <summary>
    /// Populates the Unused Tasks
    /// </summary>
    private void PopulateUnusedTasks()
    {
      // Finds tasks with zero job entries and makes sure each one has a node under "Unassigned
      // tasks", creating that group when it is missing.
      int iWorkflowType = ((StudioTreeNode)_nodeRoot.Tag).TypeIndex;
      List<string> uTasks = new List<string>();
      // iterate all tasks
      Dictionary<string, int> taskCounts = GetTaskUsageCount();
      // Keys with a count of zero are tasks that no job lists.
      foreach (string key in taskCounts.Keys)
      {
        if (taskCounts[key] == 0)
        {
          uTasks.Add(key);
        }
      }

      // Locate the 'Unassigned tasks' group node
      List<TreeNode> matches = _shell.FindNodePath(@"Workflow\Jobs\Unassigned tasks");
      // Fewer than two matches means the Jobs folder itself was not found, so nothing is done.
      if (matches.Count < 2)
      {
        return;
      }
      TreeNode nodeJobs = matches[1];  // group folder node
      // A third match is the existing unassigned group; otherwise the path stopped at the Jobs
      // folder and the group must be created.
      TreeNode nodeUnassignedTasks = matches.Count > 2 ? matches[2] : null;
      // The new group gets its own tag, "UnassignedTasks", which ModuleContextMenu uses to allow
      // New Task on it.
      if (nodeUnassignedTasks == null)
      {
        nodeUnassignedTasks = new TreeNode("Unassigned tasks");
        nodeUnassignedTasks.ImageIndex = 21;  // 'the directory tasks icon'
        nodeUnassignedTasks.SelectedImageIndex = 21;
        StudioTreeNode stnTask = new StudioTreeNode();
        stnTask.Type = StudioTreeNodeType.WorkflowTaskParent;
        stnTask.Tag = "UnassignedTasks";
        stnTask.TypeIndex = iWorkflowType;
        nodeUnassignedTasks.Tag = stnTask;
        // Inserted at index 0 so the group comes before every job. That is why jobs at tree index
        // 1 cannot move up and why tree index minus one gives a job's position in studio.Jobs.
        nodeJobs.Nodes.Insert(0, nodeUnassignedTasks);
      }
      if (uTasks.Count > 0)
      {
        foreach (string tskName in uTasks)
        {
          Task task = studio.Tasks[tskName];
          // Adds a node only when the group does not already have one with that name, so repeated
          // calls are harmless. Nodes for tasks that have since been assigned are not removed
          // here.
          if (_shell.FindChildNode(nodeUnassignedTasks, task.Name) == null)
            nodeUnassignedTasks.Nodes.Add(CreateWorkflowTaskTreeNode(task));
        }
      }
    }

    /// <summary>
    /// Selects the tree node for a task: it is looked for under the first job whose entries name
    /// it, or under "Unassigned tasks" when no job does.
    /// </summary>
    private void SelectTaskNode(string taskName)
    {
      Task task = studio.Tasks[taskName];
      Job job = null;
      // Stops at the first job found. A task listed by several jobs is therefore selected under
      // the earliest job in collection order.
      foreach (Job wfJob in studio.Jobs)
      {
        foreach (TaskEntry te in wfJob.myTaskList)
        {
          if (te.Name.Equals(task.Name))
          {
            job = wfJob;
            break;
          }
        }
        if (job != null) break;
      }
      // The match chosen is the first path node whose Name starts with the task name; task nodes
      // built by CreateWorkflowTaskTreeNode have Name equal to Text. If none matches, the
      // selection is set to null.
      TreeNode matchingNode = _shell.FindNodePath(
        job == null ? string.Format(@"Workflow\Jobs\Unassigned tasks\{0}", task.Name) :
                      string.Format(@"Workflow\Jobs\{0}\{1}", job.Name, task.Name))
                      .Find(tn => tn.Name.StartsWith(task.Name));

      // Setting SelectedNode on the shell tree view changes the highlighted node.
      _shell.TheTreeView.SelectedNode = matchingNode;
    }

    /// <summary>
    /// Builds a node for a workflow task, with the icon chosen by the task's type string and a
    /// StudioTreeNode tag.
    /// </summary>
    private TreeNode CreateWorkflowTaskTreeNode(Task task)
    {
      int iWorkflowType = ((StudioTreeNode)_nodeRoot.Tag).TypeIndex;
      // 'the task icon'  - defaulting to internal task icon
      int iIconImageIndex = 21;

      TreeNode treeNode = new TreeNode(task.Name);
      // Name is copied from Text so that key lookups and SelectTaskNode's Name.StartsWith test can
      // find the node.
      treeNode.Name = treeNode.Text;
      // Unknown type strings keep the default icon 21.
      if (task.Type == "SDTTask")
      {
        iIconImageIndex = 24;
      }
      else if (task.Type == "SPTask")
      {
        iIconImageIndex = 25;
      }
      else if (task.Type == "VBSTask")
      {
        iIconImageIndex = 26;
      }
      else if (task.Type == "EXETask")
      {
        iIconImageIndex = 27;
      }
      treeNode.ImageIndex = iIconImageIndex;  // item icon
      treeNode.SelectedImageIndex = iIconImageIndex;
      StudioTreeNode stn = new StudioTreeNode();
      stn.Type = StudioTreeNodeType.WorkflowTask;
      // The type string becomes the tag, so it is what showPanel, ModuleContextMenu,
      // menuDelete_Click and the rename handler switch on. A task whose Type is none of the four
      // known strings opens the summary form when selected.
      stn.Tag = task.Type;
      stn.TypeIndex = iWorkflowType;
      treeNode.Tag = stn;

      return treeNode;
    }

    /// <summary>
    /// Builds a node for a DataShare source entry inside a job.
    /// </summary>
    private TreeNode CreateAdditionalTaskTreeNode(AdditionalTask task)
    {
      int iWorkflowType = ((StudioTreeNode)_nodeRoot.Tag).TypeIndex;
      int iIconImageIndex = 1;  // 'the DataShare Task icon' 
      TreeNode treeNode = new TreeNode(task.Name);

      treeNode.ImageIndex = iIconImageIndex;  // item icon
      treeNode.SelectedImageIndex = iIconImageIndex;

      StudioTreeNode stn = new StudioTreeNode();
      // The DataShareTask type makes TreeNodeSelected hand the node to the data admin module
      // instead of opening a panel here.
      stn.Type = StudioTreeNodeType.DataShareTask;
      stn.Tag = "DataShareTask";
      stn.TypeIndex = iWorkflowType;
      treeNode.Tag = stn;

      return treeNode;
    }

    /// <summary>
    /// Returns the single shared context menu after enabling, hiding and relabelling its items for
    /// the clicked node. Item state and text persist between calls, so every relevant item is set
    /// on each call.
    /// </summary>
    public override System.Windows.Forms.ContextMenu ModuleContextMenu(System.Windows.Forms.TreeNode tn)
    {
      // With load errors every item is disabled, including separators.
      if (studio.LoadErrors)
      {
        foreach (MenuItem mi in cmenuWorkflow.MenuItems)
        {
          mi.Enabled = false;
        }
      }
      else
      {
        if (tn.Tag is StudioTreeNode)
        {
          #region Workflow TreeNodes
          // Everything starts off; the first switch turns on what a node kind allows, and the
          // second turns off moves the node's position rules out.
          bool bDelete = false;
          bool bAllowRun = false;
          bool bAllowAddConnection = false;
          bool bAllowAddTask = false;
          bool bAllowAddJob = false;
          bool bCanDuplicateExistingTask = false;
          bool bCanRemoveTask = false;
          bool bCanMoveTaskUp = false;
          bool bCanMoveTaskDown = false;
          bool bShowExistingTask = false;
          bool bAllowRename = false;
          string sDeleteMenuText = string.Empty;
          string sRunMenuText = string.Empty;

          // Nodes whose StudioTreeNode has a null Tag, such as the root, match no case and leave
          // every flag false.
          StudioTreeNode stn = (StudioTreeNode)tn.Tag;
          if (stn.Tag != null)
          {
            switch (stn.Tag.ToString())
            {
              case "UnassignedTasks":
                bAllowAddConnection = false;
                bAllowAddTask = true;
                break;
              case "Jobs":
                bAllowAddJob = true;
                break;
              case "Job":
                bDelete = true;
                sDeleteMenuText = "Delete Job";
                bAllowRun = true;
                sRunMenuText = "Run Job " + tn.Text;
                bAllowAddJob = false;
                bAllowAddTask = true;
                bCanDuplicateExistingTask = true;
                bShowExistingTask = true;
                bAllowRename = true;
                // The shared Rename item is relabelled for jobs and tasks. For other kinds it is
                // hidden, so its stale text is never seen.
                menuRename.Text = "Rename Job";
                bCanMoveTaskUp = true;
                bCanMoveTaskDown = true;
                break;
              case "VBSTask":
              case "SPTask":
              case "SDTTask":
              case "EXETask":
                bDelete = true;
                sDeleteMenuText = "Delete Task";
                bAllowRun = true;
                sRunMenuText = "Run Task " + tn.Text;
                bAllowAddTask = false;
                bCanMoveTaskUp = true;
                bCanMoveTaskDown = true;
                bCanRemoveTask = true;
                menuRemoveTask.Text = "Remove Task";
                bAllowRename = true;
                menuRename.Text = "Rename Task";
                break;
              case "DataShareTask":
                bDelete = false;
                sDeleteMenuText = "Delete Task";
                bAllowRun = false;
                sRunMenuText = "Run Task " + tn.Text;
                bAllowAddTask = true;
                bCanMoveTaskUp = true;
                bCanMoveTaskDown = true;
                bCanRemoveTask = true;
                menuRemoveTask.Text = "Remove Datashare Task";
                break;
              case "Connection":
                bDelete = true;
                sDeleteMenuText = "Delete Connection";
                bAllowRun = false;
                bAllowAddConnection = true;
                break;
              case "Connections":
                bAllowAddConnection = true;
                break;
            }

            // Position rules. Example: in a job with tasks at indexes 0, 1 and 2, the task at 0
            // can only go down and the task at 2 can only go up.
            switch (stn.Tag.ToString())
            {
              // make sure they can move tasks up and down
              case "VBSTask":
              case "SPTask":
              case "SDTTask":
              case "EXETask":
              case "DataShareTask":
                // Tasks in the unassigned group cannot be moved or removed; this break leaves the
                // switch early.
                if (tn.Parent.Text.Equals("Unassigned tasks", StringComparison.CurrentCultureIgnoreCase))
                {
                  bCanMoveTaskUp = false;
                  bCanMoveTaskDown = false;
                  bCanRemoveTask = false;
                  break;
                }
                // Top and bottom children cannot move past their ends.
                if (tn.Index == 0)
                {
                  bCanMoveTaskUp = false;
                }

                if (tn.Index == tn.Parent.Nodes.Count - 1)
                {
                  bCanMoveTaskDown = false;
                }
                break;

              // Same for jobs
              case "Job":
                #region stop any movement of the groups
                // Index 0 under the Jobs folder is the "Unassigned tasks" group, so the first job,
                // at index 1, cannot go up.
                if (tn.Index <= 1)
                  bCanMoveTaskUp = false;

                if (tn.Index == tn.Parent.Nodes.Count - 1)
                  bCanMoveTaskDown = false;
                #endregion
                break;
            }
          }

          // Delete and Run get node-specific text while enabled and their plain text while
          // disabled.
          int index = cmenuWorkflow.MenuItems.IndexOf(menuDelete);
          if (index != -1)
          {
            if (bDelete == true)
            {
              cmenuWorkflow.MenuItems[index].Enabled = true;
              cmenuWorkflow.MenuItems[index].Text = sDeleteMenuText;
            }
            else
            {
              cmenuWorkflow.MenuItems[index].Enabled = false;
              cmenuWorkflow.MenuItems[index].Text = "Delete";
            }
          }

          index = cmenuWorkflow.MenuItems.IndexOf(menuRun);
          if (index != -1)
          {
            if (bAllowRun == true)
            {
              cmenuWorkflow.MenuItems[index].Enabled = true;
              cmenuWorkflow.MenuItems[index].Text = sRunMenuText;
            }
            else
            {
              cmenuWorkflow.MenuItems[index].Enabled = false;
              cmenuWorkflow.MenuItems[index].Text = "Run";
            }
          }

          index = cmenuWorkflow.MenuItems.IndexOf(menuNewConnection);
          if (bAllowAddConnection == false)
            cmenuWorkflow.MenuItems[index].Enabled = false;
          else
            cmenuWorkflow.MenuItems[index].Enabled = true;

          index = cmenuWorkflow.MenuItems.IndexOf(menuNewTask);
          if (bAllowAddTask == false)
            cmenuWorkflow.MenuItems[index].Enabled = false;
          else
            cmenuWorkflow.MenuItems[index].Enabled = true;

          // The copy submenu is rebuilt every time the menu opens, so it always lists the current
          // jobs and their tasks.
          index = cmenuWorkflow.MenuItems.IndexOf(menuDuplicateExistingTask);
          PopulateMenuWithJobsAndTasks(cmenuWorkflow.MenuItems[index]);
          cmenuWorkflow.MenuItems[index].Enabled = bCanDuplicateExistingTask;

          index = cmenuWorkflow.MenuItems.IndexOf(menuRemoveTask);
          cmenuWorkflow.MenuItems[index].Enabled = bCanRemoveTask;

          index = cmenuWorkflow.MenuItems.IndexOf(menuNewJob);
          if (bAllowAddJob == false)
            cmenuWorkflow.MenuItems[index].Enabled = false;
          else
            cmenuWorkflow.MenuItems[index].Enabled = true;

          // Rename is hidden rather than disabled for nodes that cannot be renamed.
          index = cmenuWorkflow.MenuItems.IndexOf(menuRename);
          if (bAllowRename == false)
            cmenuWorkflow.MenuItems[index].Visible = false;
          else
            cmenuWorkflow.MenuItems[index].Visible = true;

          index = cmenuWorkflow.MenuItems.IndexOf(mnuTaskUp);
          if (bCanMoveTaskUp == false)
            cmenuWorkflow.MenuItems[index].Enabled = false;
          else
            cmenuWorkflow.MenuItems[index].Enabled = true;

          index = cmenuWorkflow.MenuItems.IndexOf(mnuTaskDown);
          if (bCanMoveTaskDown == false)
            cmenuWorkflow.MenuItems[index].Enabled = false;
          else
            cmenuWorkflow.MenuItems[index].Enabled = true;

          index = cmenuWorkflow.MenuItems.IndexOf(mnuAddExistingTask);
          if (bShowExistingTask == false)
            cmenuWorkflow.MenuItems[index].Enabled = false;
          else
            cmenuWorkflow.MenuItems[index].Enabled = true;

          #endregion
        }
        else
        {
          cmenuWorkflow.MenuItems[0].Enabled = false;
          cmenuWorkflow.MenuItems[0].Text = "Delete";
        }
      }
      return cmenuWorkflow;
    }

    /// <summary>
    /// Renames a task entry inside its parent job's task list and updates the node text. Jobs and
    /// other kinds are ignored, and the Task object in studio.Tasks keeps its name.
    /// </summary>
    public override void RenameTreeNode(TreeNode node, string newName)
    {
      if (node.Text == newName)
      {
        return;
      }
      StudioTreeNode stn = node.Tag as StudioTreeNode;
      if (stn != null && stn.Tag != null)
      {
        // Only task nodes are handled, and their parent text is taken as the job name; a parent
        // that is not a job gives a null job and an early return.
        if (stn.Type == StudioTreeNodeType.WorkflowTask || stn.Type == StudioTreeNodeType.DataShareTask)
        {
          string currentJob = node.Parent.Text;
          Job job = studio.Jobs[currentJob];
          if (job == null)
          {
            return;
          }
          // The entry is found by its current name, which is still node.Text at this point, so
          // this has to run before the node text changes.
          job.myTaskList[node.Text].Name = newName;

          node.Text = newName;

          // Marks both the node's own tag and the active group and root.
          stn.IsDirty = true;
          setDirtyTag(true);
        }
      }
    }

    /// <summary>
    /// Lets the tree draw each node normally and, for a task entry flagged as dependent inside a
    /// job, also draws image 51 of treeIcons 16 pixels left of the node bounds.
    /// </summary>
    public override void DrawTreeNode(object sender, DrawTreeNodeEventArgs e, ImageList treeIcons)
    {
      // Set first, so default drawing happens on every early return below.
      e.DrawDefault = true;

      // Skip if not a task
      StudioTreeNode stn = e.Node.Tag as StudioTreeNode;
      if (stn == null || stn.Tag == null || (stn.Type != StudioTreeNodeType.WorkflowTask && stn.Type != StudioTreeNodeType.DataShareTask))
      {
        return;
      }

      string currentJob = e.Node.Parent.Text;
      // Unassigned tasks belong to no job, so there is no entry to check.
      if (currentJob == "Unassigned tasks")
      {
        return;
      }
      // The entry is found through the parent job's name and the node text. Entries added by
      // mnuAddExistingTask_Click carry isDependent = true; the other add paths set it to false.
      TaskEntry te = studio.Jobs[currentJob].myTaskList[e.Node.Text];
      if (te == null)
      {
        return;
      }

      // Only dependent entries get the extra image.
      if (te.isDependent)
      {
        e.Graphics.DrawImage(
          treeIcons.Images[51],
          new PointF(e.Bounds.Left - 16, e.Bounds.Top));
      }
    }

    /// <summary>
    /// Populates a MenuItem with a list of all the jobs and tasks, where the top level items are jobs and the child items are tasks.
    /// The tasks are identified by a reference to the task, so any task with the same name will be thought of as the same
    /// </summary>
    private void PopulateMenuWithJobsAndTasks(MenuItem menu)
    {
      // One top-level item per job, holding a child for each entry that names a workflow task.
      // DataShare entries are left out, and jobs left with no child are dropped. Each child's Text
      // is the task name that menuDuplicateExistingTask_Click copies.
      List<MenuItem> items = new List<MenuItem>();
      foreach (Job job in studio.Jobs)
      {
        items.Add(new MenuItem(job.Name));
        // A job listing the same task twice gets two identical children.
        foreach (TaskEntry te in job.myTaskList)
        {
          // If task name is one of the tasks in the workflow
          if (studio.Tasks[te.Name] != null)
          { 
            // conventional task.
            MenuItem mi = new MenuItem(te.Name, new EventHandler(menuDuplicateExistingTask_Click));
            items[items.Count - 1].MenuItems.Add(mi);
          }
        }
        // IsParent is false when no child was added, so the job item is dropped.
        if (!items[items.Count - 1].IsParent) // we want to remove ones which dont have any task items
        {
          items.RemoveAt(items.Count - 1);
        }
      }

      // remove old event handlers on the child items
      foreach (MenuItem mi in menu.MenuItems)
      {
        // The detach works with a new delegate instance because delegates compare equal when they
        // share target and method.
        foreach (MenuItem child in mi.MenuItems)
        {
          child.Click -= new EventHandler(menuDuplicateExistingTask_Click);
        }
      }
      
      // clear parent menu items and rebuild with items
      menu.MenuItems.Clear();
      // The menu is replaced wholesale rather than patched.
      items.ForEach(mi => menu.MenuItems.Add(mi));
    }

    /// <summary>
    /// Records the selection and opens the matching edit panel. For a DataShare entry it hands the
    /// selection to the data admin module instead. Nodes without a Tag are ignored, and a Tag that
    /// is not a StudioTreeNode shows an error.
    /// </summary>
    public override void TreeNodeSelected(TreeNode tn)
    {
      if (tn.Tag != null)
      {
        _nodeSelected = tn;
        if (tn.Tag is StudioTreeNode)
        {
          StudioTreeNode stn = (StudioTreeNode)tn.Tag;
          // A null inner tag marks the module root, which gets the workflow summary panel.
          if (stn.Tag == null)
          {
            showPanel("Workflow", "Workflow");
            return;
          }
          // Show the correct panel and load the panel with correct data
          if (stn.Type == StudioTreeNodeType.DataShareTask)
          {
            // Walks up to the top of the tree, then scans the tree view's top-level nodes for the
            // data admin module's node by its Name.
            TreeNode root = tn;
            while (root.Parent != null)
            {
              root = root.Parent;
            }
            for (int ti = 0; ti < root.TreeView.Nodes.Count; ti++)
            {
              TreeNode childNode = root.TreeView.Nodes[ti];
              // The module is activated at its top-level position ti, so its configuration is
              // loaded before a node is selected in it.
              if (childNode.Name == "Obridor.iShareData.Admin.AdminMain")
              {
                // activate data manager to ensure config loaded
                IModule dataManager = _shell.ActivateAndGetModule(ti, childNode);

                // Cuts the text at the "[datashare]" suffix, matched case-insensitively, and trims
                // it. Example: "Parcels [DataShare]" gives "Parcels", which is then found by a
                // case-insensitive search under the module node.
                string srcName = tn.Text.Substring(0, tn.Text.ToLower().IndexOf("[datashare]")).Trim();
                TreeNode sourceNode = GetTaskNode(childNode, srcName);

                // If the source has no node there, nothing is selected, but this method still
                // returns without opening a local panel.
                if (sourceNode != null)
                  dataManager.TreeNodeSelected(sourceNode);

                return;
              }

            }
            return;
          }
          // Every other node kind opens a panel keyed by its tag string, with the node text as the
          // item name.
          showPanel(stn.Tag.ToString(), tn.Text);
        }
        else
        {
          AutoMessageBox.Show(this,
            "Invalid TreeNode (No StudioTreeNode)",
						Application.ProductName,
            MessageBoxButtons.OK,
            MessageBoxIcon.Stop);
        }
      }
    }

    /// <summary>
    /// Depth-first search that tests each child before descending into it and returns the first
    /// case-insensitive text match, or null.
    /// </summary>
    public TreeNode GetTaskNode(TreeNode parent, string taskName)
    {
      TreeNode node = null;
      foreach (TreeNode child in parent.Nodes)
      {
        if (child.Text.Equals(taskName, StringComparison.OrdinalIgnoreCase))
        {
          node = child;
          break;
        }
        if (child.Nodes.Count > 0)
        {
          node = GetTaskNode(child, taskName);
          if (node != null) break;
        }
      }
      return node;
    }
    /// <summary>
    /// Reports unsaved changes by checking the dirty flag of each direct child of the root. Once
    /// closing has been settled it always returns false.
    /// </summary>
    public override
    bool IsDirty()
    {
      bool bRet = false;
      // Each direct child must carry a StudioTreeNode tag, or the cast yields null and the IsDirty
      // read throws.
      if (!_bClosingIgnore)
      {
        foreach (TreeNode tn in _nodeRoot.Nodes)
        {
          if (((StudioTreeNode)tn.Tag).IsDirty == true)
          {
            bRet = true;
            break;
          }
        }
      }
      return bRet;
    }
    /// <summary>
    /// Shows the one panel that fits nodeTag, has Studio load the item named sName into its form,
    /// sets the toolbar flags and records which group later edits should mark dirty. An empty tag
    /// does nothing.
    /// </summary>
    private void showPanel(string nodeTag, string sName)
    {
      // Each branch below repeats the full visibility list, so adding a panel means updating every
      // branch.
      if (nodeTag.Length > 0)
      {
        int iTabPage = 0;
        Image img;
        switch (nodeTag)
        {
          case "Connection":
            panelConnection.Visible = true;
            panelTaskSDT.Visible = false;
            panelTaskSP.Visible = false;
            panelTaskVBS.Visible = false;
            panelTaskEXE.Visible = false;
            panelJob.Visible = false;
            panelScheduler.Visible = false;
            panelNode.Visible = false;
            // Connections are group 0 under the root.
            _activeNodeIndex = 0;

            img = new Bitmap(imageListNodes.Images[1]);
            studio.EditConnection(sName, _formConnection, _nodeSelected, _activeNodeIndex, _nodeRoot, img);
            _currentform = _formConnection;
            _shell.EnableToolbarButtons(_NodeConnectionEntry);
            break;
          case "SDTTask":
            panelConnection.Visible = false;
            panelTaskSDT.Visible = true;
            panelTaskSP.Visible = false;
            panelTaskVBS.Visible = false;
            panelTaskEXE.Visible = false;
            panelJob.Visible = false;
            panelScheduler.Visible = false;
            panelNode.Visible = false;

            // Tasks live under jobs, so task edits mark the Jobs group, index 1.
            _activeNodeIndex = 1;

            img = new Bitmap(imageListNodes.Images[2]);
            studio.EditSDTTask(sName, _formTaskSDT, _nodeSelected, _activeNodeIndex, _nodeRoot, img);
            _currentform = _formTaskSDT;
            _shell.EnableToolbarButtons(_NodeJobEntry);
            break;
          case "SPTask":
            panelConnection.Visible = false;
            panelTaskSDT.Visible = false;
            panelTaskSP.Visible = true;
            panelTaskVBS.Visible = false;
            panelTaskEXE.Visible = false;
            panelJob.Visible = false;
            panelScheduler.Visible = false;
            panelNode.Visible = false;

            _activeNodeIndex = 1;

            img = new Bitmap(imageListNodes.Images[2]);
            studio.EditSPTask(sName, _formTaskSP, _nodeSelected, _activeNodeIndex, _nodeRoot, img);
            _currentform = _formTaskSP;
            _shell.EnableToolbarButtons(_NodeJobEntry);
            break;
          case "VBSTask":
            panelConnection.Visible = false;
            panelTaskSDT.Visible = false;
            panelTaskSP.Visible = false;
            panelTaskVBS.Visible = true;
            panelTaskEXE.Visible = false;
            panelJob.Visible = false;
            panelScheduler.Visible = false;
            panelNode.Visible = false;

            _activeNodeIndex = 1;

            img = new Bitmap(imageListNodes.Images[2]);
            studio.EditVBSTask(sName, _formTaskVBS, _nodeSelected, _activeNodeIndex, _nodeRoot, img);
            _currentform = _formTaskVBS;
            _shell.EnableToolbarButtons(_NodeJobEntry);
            break;
          case "EXETask":
            panelConnection.Visible = false;
            panelTaskSDT.Visible = false;
            panelTaskSP.Visible = false;
            panelTaskVBS.Visible = false;
            panelTaskEXE.Visible = true;
            panelJob.Visible = false;
            panelScheduler.Visible = false;
            panelNode.Visible = false;

            _activeNodeIndex = 1;

            img = new Bitmap(imageListNodes.Images[2]);
            studio.EditEXETask(sName, _formTaskEXE, _nodeSelected, _activeNodeIndex, _nodeRoot, img);
            _currentform = _formTaskEXE;
            _shell.EnableToolbarButtons(_NodeJobEntry);
            break;
          case "Job":
            panelConnection.Visible = false;
            panelTaskSDT.Visible = false;
            panelTaskSP.Visible = false;
            panelTaskVBS.Visible = false;
            panelTaskEXE.Visible = false;
            panelJob.Visible = true;
            panelScheduler.Visible = false;
            panelNode.Visible = false;
            _activeNodeIndex = 1;

            // Image 4 of imageListNodes is the header image for a job, where tasks use image 2.
            img = new Bitmap(imageListNodes.Images[4]);
            studio.EditJob(sName, _formJob, _nodeSelected, _activeNodeIndex, _nodeRoot, img);
            _currentform = _formJob;
            _shell.EnableToolbarButtons(_NodeJobEntry);
            break;
          // Group nodes and the root share the summary form. Any tag not listed, such as
          // "UnassignedTasks", falls here too, with no text and image 0.
          default:
            panelConnection.Visible = false;
            panelTaskSDT.Visible = false;
            panelTaskSP.Visible = false;
            panelTaskVBS.Visible = false;
            panelTaskEXE.Visible = false;
            panelJob.Visible = false;
            panelScheduler.Visible = false;
            panelNode.Visible = true;
            // -1 means edits made while the summary form is shown mark no group.
            _activeNodeIndex = -1;
            _formNode.DisplayOptions(false);
            string sText = string.Empty;

            switch (nodeTag)
            {
              case "Workflow":
                iTabPage = 0;
                sText = "Please choose the items you wish to view or edit in the list by clicking on the Connections, Tasks or Jobs";
                _shell.EnableToolbarButtons(_NodeModuleRoot);
                _formNode.DisplayOptions(true);

                _formNode.Initialize();
                break;
              case "Connections":
                iTabPage = 1;
                sText = "Please choose a connection you wish to view or edit in the list";
                _shell.EnableToolbarButtons(_NodeConnections);
                break;
              case "Tasks":
                iTabPage = 2;
                sText = "Please choose a task you wish to view or edit in the list";
                _shell.EnableToolbarButtons(_NodeTasks);
                break;
              case "Jobs":
                iTabPage = 4;
                sText = "Please choose a job you wish to view or edit in the list";
                _shell.EnableToolbarButtons(_NodeJobs);
                break;
            }

            // iTabPage doubles as the index of the header image in imageListNodes.
            img = new Bitmap(imageListNodes.Images[iTabPage]);
            studio.FillInFormNode(_formNode, _nodeSelected, _activeNodeIndex, _nodeRoot, sText, img);
            _currentform = _formNode;
            break;
        }
        // The status bar shows the selected node's full tree path.
        _shell.TheStatusBar.Text = ConstructStatusBarString(_nodeSelected); 
      }
    }

    /// <summary>
    /// Prefixes the text of each ancestor, joined with " &gt; ". Example: task "Load" in job
    /// "Nightly" gives "&lt;root text&gt; &gt; Jobs &gt; Nightly &gt; Load". With no node it
    /// returns "Workflow".
    /// </summary>
    private string ConstructStatusBarString(TreeNode tn)
    {
      string sStatus = "Workflow";
      if (tn != null)
      {
        sStatus = tn.Text;

        TreeNode node = tn.Parent;
        while (node != null)
        {
          sStatus = node.Text + " > " + sStatus;
          node = node.Parent;
        }
      }
      return sStatus;
    }

    private void displayPanel(string panel)
    {
      string[] cPanelList = {
        "panelConnection",
        "panelJob",
        "panelTaskSDT",
        "panelTaskSP",
        "panelTaskVBS",
        "panelTaskEXE",
        "panelScheduler"};
    }
    #endregion

    #region Menu events
    /// <summary>
    /// After a Yes answer, deletes the selected connection, task or job from the Studio collections
    /// and from the tree.
    /// </summary>
    private void menuDelete_Click(object sender, System.EventArgs e)
    {
      if (_nodeSelected != null &&
        _nodeSelected.Tag is StudioTreeNode)
      {
        switch (((StudioTreeNode)_nodeSelected.Tag).Tag.ToString())
        {
          case "Connection":
            if (AutoMessageBox.Show(this,
					    string.Format("Are you sure you want to delete Connection '{0}'", _nodeSelected.Text),
							Application.ProductName, 
              MessageBoxButtons.YesNo,
              MessageBoxIcon.Question) == DialogResult.Yes)
            {
              setDirtyTag(true);
              studio.Connections.RemoveDBConnection(_nodeSelected.Text);
              _nodeSelected.Remove();
            }
            break;

          // DataShareTask is listed here, but ModuleContextMenu keeps Delete disabled for it.
          case "SPTask":
          case "VBSTask":
          case "SDTTask":
          case "EXETask":
          case "DataShareTask":
            if (AutoMessageBox.Show(this,
              string.Format("Are you sure you want to delete Task '{0}'", _nodeSelected.Text),
							Application.ProductName, 
              MessageBoxButtons.YesNo,
              MessageBoxIcon.Question) == DialogResult.Yes)
            {
              setDirtyTag(true);
              // When the parent is a job, that job's entry is removed first; if the job has no
              // entry of that name the whole delete stops before anything is removed.
              string jobName = _nodeSelected.Parent.Text;
              Job job = studio.Jobs[jobName];
              if (job != null)
              {
                if (job.myTaskList[_nodeSelected.Text] == null)
                {
                  return;
                }
                job.myTaskList.Remove(_nodeSelected.Text);
              }

              // Deleting removes the task definition from the workflow, unlike Remove Task, which
              // only unassigns it.
              studio.Tasks.Remove(_nodeSelected.Text);
              _nodeSelected.Remove();
            }
            break;

          case "Job":
            if (AutoMessageBox.Show(this,
              string.Format("Are you sure you want to delete Job '{0}'", _nodeSelected.Text),
							Application.ProductName, 
              MessageBoxButtons.YesNo,
              MessageBoxIcon.Question) == DialogResult.Yes)
            {
              // The name is captured before the node is removed.
              string jobName = _nodeSelected.Text;
              setDirtyTag(true);
              studio.Jobs.Remove(jobName);
              _nodeSelected.Remove();

              // Remove any scheduled tasks for the job
              using (Microsoft.Win32.TaskScheduler.TaskService ts = Scheduling.GetTaskService())
              {
                // After the job is gone, every scheduled task that WorkflowScheduling reports for
                // this job name is deleted from its scheduler folder.
                foreach (Microsoft.Win32.TaskScheduler.Task task in WorkflowScheduling.GetTasksForJob(jobName))
                {
                  task.Folder.DeleteTask(task.Name, true);
                }
              }
            }
            break;
        }
      }
    }
    
    /// <summary>
    /// Lets the user pick a DB connection type, then adds a uniquely named connection of that type
    /// to Studio and the tree and selects it.
    /// </summary>
    private void menuNewConnection_Click(object sender, System.EventArgs e)
    {
      FormConnectionChooseType fct = new FormConnectionChooseType();
      DBConnection dbc = null;

      for (int i = 0; i < studio.Connections.ConnectionTypeCount; i++)
      {
        Image img = null;

        // Only types reported as "DBConType" are offered. The icon is taken from
        // imageListConnections at the type's own index, so icon order has to follow type order,
        // and types beyond the list get no icon.
        if (studio.Connections.ConnectionTypeType(i) == "DBConType")
        {
          if (i < imageListConnections.Images.Count)
          {
            img = new Bitmap(imageListConnections.Images[i]);
          }
          fct.AddConnName(studio.Connections.ConnectionTypeName(i), img);
        }
      }
      fct.ReSizeDlg();

      // The chosen type is read before the dialog is disposed, and the connection is built only on
      // OK.
      DialogResult dr = fct.ShowDialog(this);
      if (dr == DialogResult.OK)
      {
        dbc = new DBConnection();
        studio.Connections.SetDBConnectionAsType(dbc, studio.Connections.ConnectionTypeName(fct.TypeChosen));
        // The unique name is derived from the connection type's name.
        dbc.Name = studio.Connections.UniqueConnectionName(dbc.DBConType.Name);
      }
      fct.Dispose();

      if (dr == DialogResult.OK)
      {
        studio.Connections.AddDBConnection(dbc);

        TreeNode nodeConnections = null;
        // StartsWith matches the group even when its text carries a trailing "*".
        foreach (TreeNode node in _nodeRoot.Nodes)
        {
          if (node.Text.StartsWith("Connections"))
          {
            nodeConnections = node;
            break;
          }
        }
        // If the group is missing it is recreated, but without a StudioTreeNode tag.
        if (nodeConnections == null)
        {
          nodeConnections = _nodeRoot.Nodes.Add("Connections");
        }
        if (nodeConnections != null)
        {
          _nodeRoot.Expand();
          TreeNode nodeConnection = nodeConnections.Nodes.Add(dbc.Name);
          nodeConnection.ImageIndex = 20;  // item icon
          nodeConnection.SelectedImageIndex = 20;
          StudioTreeNode stnDBConnection = new StudioTreeNode();
          stnDBConnection.Type = StudioTreeNodeType.WorkflowConnection;
          stnDBConnection.Tag = "Connection";
          stnDBConnection.TypeIndex = ((StudioTreeNode)_nodeRoot.Tag).TypeIndex;
          nodeConnection.Tag = stnDBConnection;

          nodeConnections.Expand();
          nodeConnection.Expand();
          nodeConnection.TreeView.SelectedNode = nodeConnection;
          setDirtyTag(true);
        }
        else
        {
          AutoMessageBox.Show(this,
            "Cannot add a new Connection - Problem with the TreeNodes",
						Application.ProductName,
            MessageBoxButtons.OK,
            MessageBoxIcon.Stop);
        }
      }
    }

    /// <summary>
    /// Lets the user pick a task type, adds a uniquely named task to Studio, and places it either
    /// in the selected job or in the unassigned group before selecting it.
    /// </summary>
    private void menuNewTask_Click(object sender, System.EventArgs e)
    {
      string sType = "";
      FormTasksType ftt = new FormTasksType();
      for (int i = 0; i < imageListTasks.Images.Count; i++)
      {
        Image img = new Bitmap(imageListTasks.Images[i]);
        ftt.AddTaskBitmap(i, img);
      }
      // Tells the dialog whether any DB connection exists; SP and SDT tasks are given
      // studio.Connections.
      if (studio.Connections.DBConnectionCount == 0)
      {
        ftt.DBConnections = false;
      }
      else
      {
        ftt.DBConnections = true;
      }
      DialogResult dr = ftt.ShowDialog(this);
      if (dr == DialogResult.OK)
      {
        sType = ftt.TypeChosen;
      }

      ftt.Dispose();
      if (dr == DialogResult.OK)
      {
        // Named from the type string. If the dialog returns a type not handled below, no task is
        // added.
        string taskName = studio.Tasks.UniqueTaskName(sType);
        switch (sType)
        {
          case "SPTask":
            SPTask spt = new SPTask();
            spt.Name = taskName;
            spt.Connections = studio.Connections;
            studio.Tasks.Add(spt);
            break;

          case "VBSTask":
            VBSTask vbs = new VBSTask();
            vbs.Name = taskName;
            studio.Tasks.Add(vbs);
            break;

          case "SDTTask":
            SDTTask sdt = new SDTTask();
            sdt.Name = taskName;
            sdt.Connections = studio.Connections;
            studio.Tasks.Add(sdt);
            break;

          case "EXETask":
            EXETask exe = new EXETask();
            exe.Name = taskName;
            studio.Tasks.Add(exe);
            break;

        }
        // The task is already in studio.Tasks here whether or not the selected node qualifies.
        if (_nodeSelected.Tag is StudioTreeNode)
        {
          StudioTreeNode stn = (StudioTreeNode)_nodeSelected.Tag;
          // With a job selected, a non-dependent entry is appended and the job's children are
          // rebuilt, so the new node lands at the end in list order.
          if (stn.Type == StudioTreeNodeType.WorkflowJob)
          {
            string jobname = _nodeSelected.Text;
            Job job = studio.Jobs[jobname];
            TaskEntry te = new TaskEntry();
            te.Name = taskName;
            te.isDependent = false;
            job.myTaskList.Add(te);

            // Fully refresh the job window
            PopulateJobsTasks(jobname, GetAdditionalTasks());
          }
          else
          {
            // From any other node the task stays unassigned and gets a node in that group.
            PopulateUnusedTasks();
          }

          // Selection happens after the node exists, so SelectTaskNode can find it.
          SelectTaskNode(taskName);

          setDirtyTag(true);
        }
        else
        {
          AutoMessageBox.Show(this,
            "Cannot add a new Task - Problem with the TreeNodes",
						Application.ProductName,
            MessageBoxButtons.OK,
            MessageBoxIcon.Stop);
        }
      }
    }

    /// <summary>
    /// Click handler for the children built by PopulateMenuWithJobsAndTasks: it copies the named
    /// task, gives the copy a unique name and adds it to the job currently selected in the tree.
    /// </summary>
    private void menuDuplicateExistingTask_Click(object sender, System.EventArgs e)
    {
      // The sender's text is the task name, because each child item was built with the task name
      // as its text.
      var menu = (MenuItem)sender;
      string taskName = menu.Text;
      Task taskToDuplicate = studio.Tasks[taskName];

      // The copy goes to the job currently selected in the tree; ModuleContextMenu enables this
      // submenu only for job nodes.
      string currentJob = _shell.TheTreeView.SelectedNode.Text; // ID the selected job - this is the job we wish to copy the task to
      Job currentJobObj = studio.Jobs[currentJob];

      // Create a copy of the task
      Task newTask;
      // The copy is made through the matching type's Copy method; any other type shows a warning
      // and nothing changes.
      if (taskToDuplicate is SDTTask)
      {
        newTask = new SDTTask();
        ((SDTTask)newTask).Copy((SDTTask)taskToDuplicate);
      }
      else if (taskToDuplicate is VBSTask)
      {
        newTask = new VBSTask();
        ((VBSTask)newTask).Copy((VBSTask)taskToDuplicate);
      }
      else if (taskToDuplicate is EXETask)
      {
        newTask = new EXETask();
        ((EXETask)newTask).Copy((EXETask)taskToDuplicate);
      }
      else if (taskToDuplicate is SPTask)
      {
        newTask = new SPTask();
        ((SPTask)newTask).Copy((SPTask)taskToDuplicate);
      }
      else
      {
        AutoMessageBox.Show("Unable to copy that task as it's of an unknown type",
            "Unknown task type",
            MessageBoxButtons.OK,
            MessageBoxIcon.Warning);
        return;
      }

      // Ensure it has a unique name
      string newTaskName = string.Format("{0} copy", newTask.Name);
      // The base name is newTask.Name as left by Copy, plus " copy". Example: "Load copy" is tried
      // first, then "Load copy (1)", "Load copy (2)" and so on until one is free.
      if (!studio.Tasks.CheckUniqueName(newTaskName))
      {
        for (int i = 1; i < int.MaxValue; i++)
        {
          string nameTry = string.Format("{0} ({1})", newTaskName, i);
          if (studio.Tasks.CheckUniqueName(nameTry))
          {
            newTaskName = nameTry;
            break;
          }
        }
      }
      newTask.Name = newTaskName;

      // Add it to the workflow
      studio.Tasks.Add(newTask);

      // Add a reference to the new task in the selected job
      TaskEntry te = new TaskEntry();
      te.Name = newTask.Name;
      te.isDependent = false;
      // The new entry is not dependent and is appended, so the node added below, also at the end,
      // keeps tree order matching list order.
      currentJobObj.myTaskList.Add(te);

      // Add to the tree node
      int iIconImageIndex = 21;
      TreeNode nodeWfTask = _shell.TheTreeView.SelectedNode.Nodes.Add(te.Name);
      if (newTask is SDTTask)
      {
        iIconImageIndex = 24;
      }
      else if (newTask is SPTask)
      {
        iIconImageIndex = 25;
      }
      else if (newTask is VBSTask)
      {
        iIconImageIndex = 26;
      }
      else if (newTask is EXETask)
      {
        iIconImageIndex = 27;
      }

      nodeWfTask.ImageIndex = iIconImageIndex;
      nodeWfTask.SelectedImageIndex = iIconImageIndex;
      StudioTreeNode stn = new StudioTreeNode();
      stn.Type = StudioTreeNodeType.WorkflowTask;
      // The tag string follows the same type mapping as CreateWorkflowTaskTreeNode.
      stn.Tag = newTask is SDTTask ? "SDTTask" : newTask is SPTask ? "SPTask" : 
                newTask is VBSTask ? "VBSTask" : "EXETask";
      stn.TypeIndex = ((StudioTreeNode)_shell.TheTreeView.SelectedNode.Tag).TypeIndex;

      nodeWfTask.Tag = stn;
      nodeWfTask.TreeView.SelectedNode = nodeWfTask;

      setDirtyTag(true);
      Console.Write("Hello World!");
    }

    /// <summary>
    /// Adds a uniquely named job at the end of studio.Jobs and the Jobs folder and selects it.
    /// </summary>
    private void menuNewJob_Click(object sender, System.EventArgs e)
    {
      // "New Job" is the base name; UniqueJobName makes it distinct from existing jobs.
      string jobName = studio.Jobs.UniqueJobName("New Job");

      Job job = new Job();
      job.Name = jobName;
      studio.Jobs.Add(job);

      TreeNode nodeJobs = null;
      // StartsWith matches the folder even with a trailing "*".
      foreach (TreeNode node in _nodeRoot.Nodes)
      {
        if (node.Text.StartsWith("Jobs"))
        {
          nodeJobs = node;
          break;
        }
      }
      if (nodeJobs == null)
      {
        nodeJobs = _nodeRoot.Nodes.Add("Jobs");
      }
      if (nodeJobs != null)
      {
        _nodeRoot.Expand();
        // Appending keeps tree index minus one equal to the job's position in studio.Jobs, which
        // MoveJobUp and MoveJobDown depend on.
        TreeNode nodeJob = nodeJobs.Nodes.Add(jobName);
        nodeJob.ImageIndex = 2;  // item icon
        nodeJob.SelectedImageIndex = 2;
        StudioTreeNode stnJob = new StudioTreeNode();
        stnJob.Type = StudioTreeNodeType.WorkflowJob;
        stnJob.Tag = "Job";
        stnJob.TypeIndex = ((StudioTreeNode)_nodeRoot.Tag).TypeIndex;
        nodeJob.Tag = stnJob;

        nodeJobs.Expand();
        nodeJob.Expand();
        nodeJob.TreeView.SelectedNode = nodeJob;
        setDirtyTag(true);
      }
      else
      {
        AutoMessageBox.Show(this,
          "Cannot add a new Job - Problem with the TreeNodes",
					Application.ProductName, 
          MessageBoxButtons.OK,
          MessageBoxIcon.Stop);
      }
    }

    /// <summary>
    /// Runs the selected job or task through Studio, with a wait cursor shown meanwhile.
    /// </summary>
    private void menuRun_Click(object sender, System.EventArgs e)
    {
      if (_nodeSelected != null &&
        _nodeSelected.Tag is StudioTreeNode)
      {
        Cursor currentCursor = Cursor;
        Cursor = Cursors.WaitCursor;
        // Lets the cursor change paint before the run occupies the UI thread.
        Application.DoEvents();

        StudioTreeNode stn = (StudioTreeNode)_nodeSelected.Tag;
        // The tag string tells RunNode whether the node is a job or which task type it is.
        studio.RunNode(this, _nodeSelected.Text, stn.Tag.ToString());

        Cursor = currentCursor;
      }
    }
    #endregion

    /// <summary>
    /// Copies form settings into the configuration, asks about unsaved changes, and saves, cancels
    /// or lets the close go ahead; TryClosing calls it too, with a null sender.
    /// </summary>
    private void WorkflowMain_Closing(object sender, CancelEventArgs e)
    {
      DialogResult dr = DialogResult.No;
      if (!_bClosingIgnore)
      {
        // Runs on every close attempt, so edited e-mail and Python settings reach the
        // configuration whether or not the workflow is saved.
        CopySettingsToConfig();
        if (IsDirty())
        {
          dr = AutoMessageBox.Show(this,
            @"Workflow changes have not been saved, save now?",
						Application.ProductName,
            MessageBoxButtons.YesNoCancel,
            MessageBoxIcon.Question);
        }
        // Yes saves; a failed save cancels the close, and a successful one clears the dirty
        // markers.
        if (dr == DialogResult.Yes)
        {
          if (studio.Save())
          {
            ResetDirtyTags();
          }
          else
          {
            // The close is stopped so that unsaved changes are not dropped.
            e.Cancel = true;
          }
          return;
        }
        else if (dr == DialogResult.Cancel)
        {
          e.Cancel = true;
          return;
        }
        // Reached on No or when nothing is dirty; later Closing calls and IsDirty then skip the
        // check until ResetClosing.
        _bClosingIgnore = true;
      }
    }

    #region Save and set tagdirtyflags methods
    /// <summary>
    /// Copies the e-mail, SMTP host and Python path fields from the summary form into the shared
    /// configuration in memory; menuFileSave_Click persists them.
    /// </summary>
    private void CopySettingsToConfig()
    {
        Config.Workflow.Email.From = _formNode.sFrom;
        Config.Workflow.Email.To = _formNode.sTo;
        Config.Workflow.Email.CC = _formNode.sCC;
        Config.EmailServer.Host = _formNode.sSMTP;
        Config.Workflow.Email.Subject = _formNode.sSubject;
        Config.External.PythonPath = _formNode.sPythonPath;
    }

    /// <summary>
    /// Sets the dirty flag of the group at _activeNodeIndex and of the root, and adds or removes
    /// one trailing "*" on their text. Example: "Jobs" becomes "Jobs*" when dirty, "Jobs*" goes
    /// back to "Jobs" when clean, and text already in the wanted state is left unchanged.
    /// </summary>
    public void setDirtyTag(bool bDirty)
    {
      if (_activeNodeIndex != -1 && _nodeRoot != null && 
        _activeNodeIndex < _nodeRoot.Nodes.Count)
      {
        string s;
        string strEnd;

        // The index was already checked against the node count, so this group exists.
        if (_nodeRoot.Nodes[_activeNodeIndex] != null)
        {
          ((StudioTreeNode)_nodeRoot.Nodes[_activeNodeIndex].Tag).IsDirty = bDirty;
          s = _nodeRoot.Nodes[_activeNodeIndex].Text;
          strEnd = s.Substring(s.Length - 1, 1);
          // Both sides of the non-short-circuit & are always evaluated; here that only costs a
          // comparison.
          if (strEnd != "*" & bDirty)
          {
            _nodeRoot.Nodes[_activeNodeIndex].Text = _nodeRoot.Nodes[_activeNodeIndex].Text + "*";
          }
          else if (strEnd == "*" & !bDirty)
          {
            _nodeRoot.Nodes[_activeNodeIndex].Text =
              _nodeRoot.Nodes[_activeNodeIndex].Text.Substring(0, s.Length - 1);
          }
        }
        ((StudioTreeNode)_nodeRoot.Tag).IsDirty = bDirty;
        // The root is marked whenever the index check passed.
        s = _nodeRoot.Text;
        strEnd = s.Substring(s.Length - 1, 1);
        if (strEnd != "*" & bDirty)
        {
          _nodeRoot.Text = _nodeRoot.Text + "*";
        }
        else if (strEnd == "*" & !bDirty)
        {
          _nodeRoot.Text = _nodeRoot.Text.Substring(0, s.Length - 1);
        }
      }
    }

    /// <summary>
    /// Clears every node under the root and rebuilds it with _initTreeNodes, which reloads Studio's
    /// data in place.
    /// </summary>
    private void DoAReload()
    {
      // BeginUpdate stops the shell tree from repainting while it is rebuilt; EndUpdate at the end
      // redraws it once.
      _shell.TheTreeView.BeginUpdate();

      // Grandchildren, then children, then the root's children are cleared before the rebuild.
      foreach (TreeNode rootNodes in _nodeRoot.Nodes)
      {
        foreach (TreeNode childNode in rootNodes.Nodes)
        {
          childNode.Nodes.Clear();
        }
        rootNodes.Nodes.Clear();
      }
      _nodeRoot.Nodes.Clear();
      _initTreeNodes();
      _shell.TheTreeView.EndUpdate();
    }
    #endregion

    /// <summary>
    /// Shell-initiated close; it can cancel through e just like a window close.
    /// </summary>
    public override void TryClosing(CancelEventArgs e)
    {
      WorkflowMain_Closing(null, e);
    }

    /// <summary>
    /// Re-arms the unsaved-changes check after a close was settled but did not happen.
    /// </summary>
    public override void ResetClosing()
    {
      this._bClosingIgnore = false;
    }

    /// <summary>
    /// Clears the dirty markers of groups 0, 1 and 2 and of the root, then refreshes the form on
    /// show.
    /// </summary>
    private void ResetDirtyTags()
    {
      int nodeIndex = _activeNodeIndex;

      // _activeNodeIndex is repointed for each call and restored afterwards; setDirtyTag ignores
      // index 2 when the root has only its two groups.
      _activeNodeIndex = 0;
      setDirtyTag(false);

      _activeNodeIndex = 1;
      setDirtyTag(false);

      _activeNodeIndex = 2;
      setDirtyTag(false);

      _activeNodeIndex = nodeIndex;

      // The form on show redraws after the save.
      var currentForm = _currentform as WorkflowForm;
      if (currentForm != null)
      {
        currentForm.RefreshDisplay();
      }
    }

    /// <summary>
    /// Dirty markers are cleared only when the workflow save succeeds. Settings are copied and the
    /// configuration saved either way.
    /// </summary>
    private void menuFileSave_Click(object sender, EventArgs e)
    {
      if (studio.Save())
      {
        ResetDirtyTags();
      }
      // The e-mail and Python settings are written to the configuration with the workflow.
      CopySettingsToConfig();
      SaveConfiguration();
    }

    private void menuHelpObridorOnline_Click(object sender, System.EventArgs e)
    {
      Apps.OpenObridorHelp();
    }

    private void menuHelpAbout_Click(object sender, System.EventArgs e)
    {
      // The About form is shown modally and disposed once it closes.
      var frmAbout = new About("Workflow");
      frmAbout.ShowDialog(this);
      frmAbout.Dispose();
    }

    private void menuFileReload_Click(object sender, System.EventArgs e)
    {
      DoAReload();
    }

    private void menuViewLogsStudio_Click(object sender, EventArgs e)
    {
      // Each log item passes a relative path under "logs" to Studio's log viewer.
      studio.ViewLog(Path.Combine("logs", "Studio.log"));
    }

    private void menuViewLogsDataShareConsoleApp_Click(object sender, EventArgs e)
    {
      studio.ViewLog(Path.Combine("logs", "iShareDataSyncConsole.log"));
    }

    private void menuViewLogsConsoleApp_Click(object sender, EventArgs e)
    {
      studio.ViewLog(Path.Combine("logs", "ConsoleApp.log"));
    }

    /// <summary>
    /// Moves a task entry one place up in its job's list and moves its node to the matching tree
    /// index, which requires tree order and list order to agree.
    /// </summary>
    private void MoveTaskUp(TreeNode tn)
    {
      // parent tn will be the Job node
      string jobName = tn.Parent.Text;
      Job job = studio.Jobs[jobName];
      if (job == null)
      {
        return;
      }
      // Looked up by name, so when a job lists the same name twice the first entry is the one
      // moved.
      TaskEntry te = job.myTaskList[tn.Text];
      if (te == null)
      {
        return;
      }
      int index = 0;
      // The index is found by reference, giving the entry's position in the list.
      for (int i = 0; i < job.myTaskList.Count; i++)
      {
        if (job.myTaskList[i] == te)
        {
          index = i;
          break;
        }
      }
      // The first entry cannot move up.
      if (index == 0)
      {
        return;
      }

      // Example: [A, B, C] with C at index 2 becomes [A, C, B] in the list.
      job.myTaskList.MoveUp(index);
      _shell.TheTreeView.SuspendLayout();
      // move up the tree view
      TreeNode nodeParent = tn.Parent;
      // Removing C leaves [A, B], and inserting at index 1 gives [A, C, B], matching the list.
      tn.Remove();
      nodeParent.Nodes.Insert(index - 1, tn);
      _shell.TheTreeView.SelectedNode = tn;
      _shell.TheTreeView.ResumeLayout();
      setDirtyTag(true);
    }

    /// <summary>
    /// Mirror of MoveTaskUp for one step down.
    /// </summary>
    private void MoveTaskDown(TreeNode tn)
    {
      string jobName = tn.Parent.Text;
      Job job = studio.Jobs[jobName];
      if (job == null)
      {
        return;
      }
      TaskEntry te = job.myTaskList[tn.Text];
      if (te == null)
      {
        return;
      }
      int index = 0;
      for (int i = 0; i < job.myTaskList.Count; i++)
      {
        if (job.myTaskList[i] == te)
        {
          index = i;
          break;
        }
      }

      // The last entry cannot move down.
      if (index == job.myTaskList.Count - 1)
      {
        return;
      }

      job.myTaskList.MoveDown(index);
      _shell.TheTreeView.SuspendLayout();
      // move down the tree view
      TreeNode nodeParent = tn.Parent;
      // Example: moving A in [A, B, C] removes it to leave [B, C], then inserting at 1 gives [B,
      // A, C], matching MoveDown(0).
      tn.Remove();
      nodeParent.Nodes.Insert(index + 1, tn);
      _shell.TheTreeView.SelectedNode = tn;
      _shell.TheTreeView.ResumeLayout();
      setDirtyTag(true);
    }

    /// <summary>
    /// Moves a job node up one place and the job one place up in studio.Jobs.
    /// </summary>
    private void MoveJobUp(TreeNode tn)
    {
      // Index 0 is the unassigned group, so a job at index 1 stays put.
      if (tn.Index <= 1)
      {
            return;
      }
      int index = tn.Index;
      TreeNode nodeParent = tn.Parent;
      tn.Remove();
      nodeParent.Nodes.Insert(index - 1, tn);
      tn.TreeView.SelectedNode = tn;

      // Tree index minus one is the job's position in studio.Jobs. Example: a node at tree index 3
      // moves the job at position 2 up.
      studio.Jobs.MoveUp(index - 1);
      setDirtyTag(true);
    }

    /// <summary>
    /// Moves a job node down one place and the job one place down in studio.Jobs.
    /// </summary>
    private void MoveJobDown(TreeNode tn)
    {
      if (tn.Index == tn.Parent.Nodes.Count - 1)
      {
        return;
      }
      int index = tn.Index;
      TreeNode nodeParent = tn.Parent;
      tn.Remove();
      nodeParent.Nodes.Insert(index + 1, tn);
      tn.TreeView.SelectedNode = tn;

      // The same offset applies: a node at tree index 2 moves the job at position 1 down.
      studio.Jobs.MoveDown(index - 1);
      setDirtyTag(true);
    }

    /// <summary>
    /// Dispatches by node kind to the task or job move; any other kind is ignored.
    /// </summary>
    public override void MoveUp(TreeNode tn)
    {
      StudioTreeNode stn = tn.Tag as StudioTreeNode;
      if (stn.Type == StudioTreeNodeType.DataShareTask || stn.Type == StudioTreeNodeType.WorkflowTask)
      {
        MoveTaskUp(tn);
      }
      else if (stn.Type == StudioTreeNodeType.WorkflowJob)
      {
        MoveJobUp(tn);
      }
    }

    /// <summary>
    /// Down-move counterpart of MoveUp.
    /// </summary>
    public override void MoveDown(TreeNode tn)
    {
      StudioTreeNode stn = tn.Tag as StudioTreeNode;
      if (stn.Type == StudioTreeNodeType.DataShareTask || stn.Type == StudioTreeNodeType.WorkflowTask)
      {
        MoveTaskDown(tn);
      }
      else if (stn.Type == StudioTreeNodeType.WorkflowJob)
      {
        MoveJobDown(tn);
      }
    }

    /// <summary>
    /// Uses the tree view's current selection, not _nodeSelected; Ctrl+U and Ctrl+D trigger these
    /// handlers too.
    /// </summary>
    private void mnuTaskUp_Click(object sender, System.EventArgs e)
    {
      if (_shell.TheTreeView.SelectedNode == null) return;
      MoveUp(_shell.TheTreeView.SelectedNode);
    }

    private void mnuTaskDown_Click(object sender, System.EventArgs e)
    {
      if (_shell.TheTreeView.SelectedNode == null) return;
      MoveDown(_shell.TheTreeView.SelectedNode);
    }

    /// <summary>
    /// Offers the unassigned tasks plus every DataShare source, then appends each chosen one to the
    /// selected job as a dependent entry and moves or creates its node.
    /// </summary>
    private void mnuAddExistingTask_Click(object sender, System.EventArgs e)
    {
      FormJobsTasks frmJobTask = new FormJobsTasks();
      // Candidates start as all tasks; any task named by an entry in any job is removed, leaving
      // the unassigned ones.
      List<Task> currentTasks = new List<Task>();
      foreach (Task tempT in studio.Tasks)
      {
        currentTasks.Add(tempT);
      }
      // Names are compared exactly, as elsewhere.
      foreach (Job job in studio.Jobs)
      {
        foreach (TaskEntry te in job.myTaskList)
        {
          foreach (Task task in studio.Tasks)
          {
            if (te.Name.Equals(task.Name))
            {
              currentTasks.Remove(task);
            }
          }
        }
      }

      TaskCollection taskCol = new TaskCollection();
      currentTasks.ForEach(tsk => taskCol.Add(tsk));

      // Same name format as GetAdditionalTasks, here collected into the collection type the dialog
      // expects.
      AdditionalTaskCollection dataSourceTasks = new AdditionalTaskCollection();
      DataShare ds = new DataShare();
      if (ds != null)
      {
        foreach (iShareDataSource ids in ds.GetActiveConfig().iShareDataSources)
        {
          string taskName = ids.sDisplayName + " [DataShare]";
          AdditionalTask dataSourceTask = new AdditionalTask();
          dataSourceTask.Name = taskName;
          dataSourceTasks.Add(dataSourceTask);
        }
      }

      frmJobTask.Update(taskCol, dataSourceTasks);
      DialogResult dr = frmJobTask.ShowDialog(this);
      frmJobTask.Dispose();
      if (dr == DialogResult.OK)
      {
        // The chosen names come back in one string separated by '~'.
        foreach (string str in frmJobTask.GetTaskNameChosen().Split('~'))
        {
          TaskEntry te = new TaskEntry();
          te.Name = str;
          // Entries added here are flagged dependent, which DrawTreeNode shows with an extra
          // image.
          te.isDependent = true;

          // ID the selected job
          string currentJob = _shell.TheTreeView.SelectedNode.Text;
          // The target is the job whose node is selected in the tree.
          Job job = studio.Jobs[currentJob];
          job.myTaskList.Add(te);

          List<TreeNode> matches = _shell.FindNodePath(string.Format(@"Workflow\Jobs\{0}\", job.Name));
          if (matches.Count < 3)
          {
            return;
          }
          // The unassigned group is found under the Jobs folder, because regular tasks are moved
          // from there.
          TreeNode nodeJobs = matches[1];  // Jobs folder
          TreeNode nodeJob = matches[2];  // Job
          TreeNode nodeUnassignedJobs = _shell.FindChildNode(nodeJobs, "Unassigned tasks");

          if (nodeJob != null)
          {
            // The suffix is tested case-insensitively; DataShare choices get a new node built from
            // the matching source.
            if (te.Name.ToLower().EndsWith("[datashare]"))
            {
              // Find it in the additional tasks
              AdditionalTask dataSourceTask = GetAdditionalTasks().Find(tsk => te.Name.StartsWith(tsk.Name));
              nodeJob.Nodes.Add(CreateAdditionalTaskTreeNode(dataSourceTask));
            }
            else
            {
              // A regular task's existing node is moved out of the unassigned group; when no node
              // is found, the entry is still added but no node moves.
              TreeNode nodeTask = _shell.FindChildNode(nodeUnassignedJobs, te.Name);
              if (nodeTask != null)
              {
                nodeTask.Remove();
                nodeJob.Nodes.Add(nodeTask);
              }
            }
          }
        }
        setDirtyTag(true);
      }
    }

    /// <summary>
    /// Takes the selected task out of its job without deleting the task definition.
    /// </summary>
    private void menuRemoveTask_Click(object sender, EventArgs e)
    {
      TreeNode node = _shell.TheTreeView.SelectedNode;
      if(node.Tag == null) return;

      StudioTreeNode stn = (StudioTreeNode)node.Tag;
      string jobName = node.Parent.Text;
      string taskName = node.Text;
      switch (stn.Type)
      {
        // A DataShare entry is removed from the job list and its node is dropped.
        case StudioTreeNodeType.DataShareTask:
          // Remove the data share task from the job
          Job dataShareJob = studio.Jobs[jobName];
          if (dataShareJob == null)
          {
            return;
          }
          dataShareJob.myTaskList.Remove(taskName);
          node.Parent.Nodes.Remove(node);
          setDirtyTag(true);
          break;

        // The node needs the job path to resolve so that the unassigned group can be found under
        // the Jobs folder.
        case StudioTreeNodeType.WorkflowTask:
          List<TreeNode> matches = _shell.FindNodePath(string.Format(@"Workflow\Jobs\{0}\", jobName));
          if (matches.Count < 3)
          {
            return;
          }
          TreeNode nodeJobs = matches[1];  // Jobs folder
          TreeNode nodeUnassignedJobs =  _shell.FindChildNode(nodeJobs, "Unassigned tasks");

          // Remove the task from the job
          Job job = studio.Jobs[jobName];
          if (job != null)
          {
            if (job.myTaskList[taskName] == null)
            {
              return;
            }
            // The node moves to the unassigned group, and the task stays in studio.Tasks.
            job.myTaskList.Remove(taskName);
            node.Parent.Nodes.Remove(node);
            nodeUnassignedJobs.Nodes.Add(node);
            setDirtyTag(true);
          }
          break;
      }
    }

    /// <summary>
    /// Starts in-place editing on a job or workflow task node; the result is handled in
    /// TheTreeView_AfterLabelEdit.
    /// </summary>
    private void menuRename_Click(object sender, EventArgs e)
    {
      if (_shell.TheTreeView.SelectedNode == null)
        return;

      TreeNode node = _shell.TheTreeView.SelectedNode;
      StudioTreeNode stn = node.Tag as StudioTreeNode;

      // check if able to rename the node
      if (stn == null)
        return;
      if (stn.Type != StudioTreeNodeType.WorkflowJob && stn.Type != StudioTreeNodeType.WorkflowTask)
        return;

      // LabelEdit is switched on only for this edit; every exit path of the after-edit handler
      // switches it off again.
      _shell.TheTreeView.LabelEdit = true;
      node.BeginEdit();
    }

    #region Rename Task
    /// <summary>
    /// Validates a finished label edit and passes the new name to the form on show, cancelling the
    /// edit when the form reports a problem.
    /// </summary>
    protected void TheTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
    {
      if (e.Node == null)
        return;
      TreeNode t = e.Node;

      // WinForms passes a null label when the user cancels without changing anything; empty labels
      // are rejected too.
      if (string.IsNullOrEmpty(e.Label))
      {
        e.CancelEdit = true;
        _shell.TheTreeView.LabelEdit = false;
        return;
      }

      // An unchanged name, compared case-sensitively, is treated as a cancel.
      if (e.Node.Text.Equals(e.Label, StringComparison.Ordinal))
      {
        e.CancelEdit = true;
        _shell.TheTreeView.LabelEdit = false;
        return;
      }

      StudioTreeNode stn = t.Tag as StudioTreeNode;

      // check if able to rename the node
      if (stn == null)
      {
        e.CancelEdit = true;
        _shell.TheTreeView.LabelEdit = false;        
        return;
      }
      // Only jobs and workflow tasks can be renamed; other nodes keep their text.
      if (stn.Type != StudioTreeNodeType.WorkflowJob && stn.Type != StudioTreeNodeType.WorkflowTask)
      {
        e.CancelEdit = true;
        _shell.TheTreeView.LabelEdit = false;        
        return;
      }

      if (stn.Type == StudioTreeNodeType.WorkflowJob)
      {
        // The form on show must be the job form for this node. A non-empty message means the
        // rename was refused, and cancelling the edit keeps the old text.
        string message = ((FormJobsEdit)_currentform).RenameJob(e.Label);
        if (!string.IsNullOrEmpty(message))
        {
          AutoMessageBox.Show(this, 
            message,
            Application.ProductName,
            MessageBoxButtons.OK,
            MessageBoxIcon.Warning);
          e.CancelEdit = true;
          _shell.TheTreeView.LabelEdit = false;
          return;
        }
        ((FormJobsEdit)_currentform).RefreshForm();
      }
      else
      {
        string message = "";
        // The lower-cased tag picks the task form to cast, which must be the form shown for this
        // node.
        switch (stn.Tag.ToString().ToLower())
        {
          case "vbstask":
            message = ((FormTaskVBS)_currentform).RenameTask(e.Label);
            break;

          case "sptask":
            message = ((FormTaskSP)_currentform).RenameTask(e.Label);
            break;

          case "sdttask":
            message = ((FormTaskSDT)_currentform).RenameTask(e.Label);
            break;

          case "exetask":
            message = ((FormTaskEXE)_currentform).RenameTask(e.Label);
            break;
        }
        if (!string.IsNullOrEmpty(message))
        {
          AutoMessageBox.Show(this, 
            message,
            Application.ProductName,
            MessageBoxButtons.OK,
            MessageBoxIcon.Warning);
          e.CancelEdit = true;
          _shell.TheTreeView.LabelEdit = false;
          return;

        }
        switch (stn.Tag.ToString().ToLower())
        {
          case "vbstask":
            ((FormTaskVBS)_currentform).RefreshForm();
            break;

          case "sptask":
            ((FormTaskSP)_currentform).RefreshForm();
            break;

          case "sdttask":
            ((FormTaskSDT)_currentform).RefreshForm();
            break;

          case "exetask":
            ((FormTaskEXE)_currentform).RefreshForm();
            break;
        }
        
      }
      // Reached only on success; the tree view keeps the new label because the edit was not
      // cancelled.
      _shell.TheTreeView.LabelEdit = false;
    }

    #endregion
  }

}
