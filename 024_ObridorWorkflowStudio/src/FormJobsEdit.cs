using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using Obridor.iShareMaps.Studio;
using Obridor.Workflow.Jobs;
using Obridor.Workflow.Tasks;
using Microsoft.Win32.TaskScheduler;
using Obridor.Workflow.Core;
using Obridor.Shared.Core;
using Obridor.Shared.Config;
using StudioTreeNode = Obridor.iShareMaps.Studio.Interfaces.StudioTreeNode;
using StudioTreeNodeType = Obridor.iShareMaps.Studio.Interfaces.StudioTreeNodeType;
using Task = Obridor.Workflow.Tasks.Task;
using TaskCollection = Obridor.Workflow.Tasks.TaskCollection;
using Obridor.iShareData.Lib;
using Obridor.Workflow.Studio.Resources;

namespace Obridor.Workflow.Studio
{
    public class FormJobsEdit : WorkflowForm
	{
        /// <summary>
        /// IsUndefinedRunTime treats this value and DateTime.MinValue as "no run time", shown as
        /// "Never".
        /// </summary>
        private static readonly DateTime SCHEDULER_MIN_TIME = new DateTime(1999, 11, 30, 0, 0, 0);
		private System.Windows.Forms.ListBox lboxTasks;
		private System.Windows.Forms.TextBox txtboxJobName;
		private System.Windows.Forms.Button btnDependant;
		private System.Windows.Forms.GroupBox grpboxTasks;
		private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.Label lblDisplayName;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnMoveUp;
		private System.Windows.Forms.Button btnMoveDown;
		private System.Windows.Forms.Button btnRunTask;
		private System.Windows.Forms.Button btnTaskAdd;
		private System.Windows.Forms.Button btnTaskRemove;
		private System.Windows.Forms.Button btnTaskProperties;
		private System.Windows.Forms.Button btnTaskSync;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.ListBox lstTaskSchedule;
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Stores whether errors were encountered whilst loading or initialising the job and its tasks.
		/// </summary>
		private bool _problems = false;

        /// <summary>
        /// The logger is named after the namespace, so every class in it logs under one name.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace);

        // Store scheduled tasks in case several with same name (in different Folder)
        private List<string> _ScheduledTasks = new List<string>();
        // Store the path to the console app so scheduled tasks can be created without relying on the current form
        private string _consoleAppPath = string.Empty;

		// Allow parent form to pass in login credentials if present and valid for source-agnostic scheduling
        public string SchedulerUsername = string.Empty;

        public string SchedulerPassword = string.Empty;

        // For proper renaming of jobs and renameable scheduled tasks
        private string _originalJobName = string.Empty;

        // Handy store for new job name before validation and rename complete
        private string _lastJobName = string.Empty;
        private GroupBox groupBox2;
		private Button btnLayersDelete;
		private Button btnLayersAdd;
		private ListBox lboxLayers;
		private ToolTip toolTip1;
        public Label lblLabels_3;
        public TextBox txtTaskFlags;
        public Label lblLabels_0;
        public Label lblLabels_1;
        public TextBox txtTaskProgram;
        public TextBox txtTaskCommandLine;
        public TextBox txtTaskLastRunTime;
        public TextBox txtTaskNextRunTime;
        public Label lblLabels_4;
        public Label lblLabels_5;
        private IShell _shell = null;
        private TreeNode _nodeRoot = null;
        private Job _job = null;
        private JobCollection _jobs = null;
        private TaskCollection _tasks = null;
        private AdditionalTaskCollection _otherTasks = null;

        /// <summary>
        /// This is set when the console path is unusable and cleared by FillInForm once a valid
        /// path is passed.
        /// </summary>
        public bool Problems { get { return _problems; } }

        /// <summary>
        /// Returns the node at the job level of Workflow\Jobs\&lt;name&gt;, or null when the path
        /// resolves to fewer than three nodes.
        /// </summary>
        private TreeNode GetJobNode(string name)
        {
            logger.DebugFormat("Getting tree node {0}", name);

            List<TreeNode> myTNJ = _shell.FindNodePath(string.Format(@"Workflow\Jobs\{0}", name));
            TreeNode myTN = null;
            if (myTNJ.Count > 2)
            {
                myTN = myTNJ[2];
            }
            else
            {
                logger.DebugFormat("Tree node {0} not found", name);
            }
            return myTN;
        }

        /// <summary>
        /// An empty or missing console path disables task creation and sets Problems. File.Exists
        /// returns false for null, so a null path is caught too.
        /// </summary>
        public FormJobsEdit()
        {
            InitializeComponent();

            _consoleAppPath = App.Config.Workflow.ConsoleAppPath;

            if (_consoleAppPath == "" || !System.IO.File.Exists(_consoleAppPath))
            {
                logger.ErrorFormat("Console Application configuration is missing or incorrect\n\nWorkflowConsolePath = {0}", _consoleAppPath);

                string mesg = string.Format("Console Application configuration is missing or incorrect\n\nWorkflowConsolePath = {0}", _consoleAppPath);

                AutoMessageBox.Show(this, mesg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                
                _problems = true;
                btnTaskAdd.Enabled = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormJobsEdit));
			this.lboxTasks = new System.Windows.Forms.ListBox();
			this.txtboxJobName = new System.Windows.Forms.TextBox();
			this.btnDependant = new System.Windows.Forms.Button();
			this.grpboxTasks = new System.Windows.Forms.GroupBox();
			this.btnMoveDown = new System.Windows.Forms.Button();
			this.btnMoveUp = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.lblDisplayName = new System.Windows.Forms.Label();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.btnRunTask = new System.Windows.Forms.Button();
			this.btnTaskAdd = new System.Windows.Forms.Button();
			this.btnTaskRemove = new System.Windows.Forms.Button();
			this.btnTaskProperties = new System.Windows.Forms.Button();
			this.btnTaskSync = new System.Windows.Forms.Button();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.lblLabels_3 = new System.Windows.Forms.Label();
			this.txtTaskFlags = new System.Windows.Forms.TextBox();
			this.lblLabels_0 = new System.Windows.Forms.Label();
			this.lblLabels_1 = new System.Windows.Forms.Label();
			this.txtTaskProgram = new System.Windows.Forms.TextBox();
			this.txtTaskCommandLine = new System.Windows.Forms.TextBox();
			this.txtTaskLastRunTime = new System.Windows.Forms.TextBox();
			this.txtTaskNextRunTime = new System.Windows.Forms.TextBox();
			this.lblLabels_4 = new System.Windows.Forms.Label();
			this.lblLabels_5 = new System.Windows.Forms.Label();
			this.lstTaskSchedule = new System.Windows.Forms.ListBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.btnLayersDelete = new System.Windows.Forms.Button();
			this.btnLayersAdd = new System.Windows.Forms.Button();
			this.lboxLayers = new System.Windows.Forms.ListBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.grpboxTasks.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// lboxTasks
			// 
			this.lboxTasks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lboxTasks.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.lboxTasks.Location = new System.Drawing.Point(8, 16);
			this.lboxTasks.Name = "lboxTasks";
			this.lboxTasks.Size = new System.Drawing.Size(591, 147);
			this.lboxTasks.TabIndex = 2;
			this.lboxTasks.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lboxTasks_DrawItem);
			this.lboxTasks.SelectedIndexChanged += new System.EventHandler(this.lboxTasks_SelectedIndexChanged);
			// 
			// txtboxJobName
			// 
			this.txtboxJobName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtboxJobName.Location = new System.Drawing.Point(48, 54);
			this.txtboxJobName.Name = "txtboxJobName";
			this.txtboxJobName.Size = new System.Drawing.Size(547, 20);
			this.txtboxJobName.TabIndex = 0;
			this.txtboxJobName.TextChanged += new System.EventHandler(this.JobName_TextChanged);
			this.txtboxJobName.Enter += new System.EventHandler(this.JobName_Enter);
			this.txtboxJobName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.JobName_KeyPress);
			this.txtboxJobName.Validating += new System.ComponentModel.CancelEventHandler(this.JobName_Validating);
			this.txtboxJobName.Validated += new System.EventHandler(this.JobName_Validated);
			// 
			// btnDependant
			// 
			this.btnDependant.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnDependant.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDependant.Location = new System.Drawing.Point(8, 168);
			this.btnDependant.Name = "btnDependant";
			this.btnDependant.Size = new System.Drawing.Size(194, 24);
			this.btnDependant.TabIndex = 7;
			this.btnDependant.Click += new System.EventHandler(this.Dependent_Click);
			// 
			// grpboxTasks
			// 
			this.grpboxTasks.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpboxTasks.Controls.Add(this.btnMoveDown);
			this.grpboxTasks.Controls.Add(this.btnMoveUp);
			this.grpboxTasks.Controls.Add(this.btnDelete);
			this.grpboxTasks.Controls.Add(this.btnAdd);
			this.grpboxTasks.Controls.Add(this.lboxTasks);
			this.grpboxTasks.Controls.Add(this.btnDependant);
			this.grpboxTasks.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpboxTasks.Location = new System.Drawing.Point(8, 83);
			this.grpboxTasks.Name = "grpboxTasks";
			this.grpboxTasks.Size = new System.Drawing.Size(631, 199);
			this.grpboxTasks.TabIndex = 1;
			this.grpboxTasks.TabStop = false;
			this.grpboxTasks.Text = "Tasks";
			this.grpboxTasks.Enter += new System.EventHandler(this.grpboxTasks_Enter);
			// 
			// btnMoveDown
			// 
			this.btnMoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnMoveDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnMoveDown.ForeColor = System.Drawing.SystemColors.Control;
			this.btnMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveDown.Image")));
			this.btnMoveDown.Location = new System.Drawing.Point(599, 88);
			this.btnMoveDown.Name = "btnMoveDown";
			this.btnMoveDown.Size = new System.Drawing.Size(24, 23);
			this.btnMoveDown.TabIndex = 6;
			this.toolTip1.SetToolTip(this.btnMoveDown, "Move the task down in the order of processing.");
			this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
			// 
			// btnMoveUp
			// 
			this.btnMoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnMoveUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnMoveUp.ForeColor = System.Drawing.SystemColors.Control;
			this.btnMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveUp.Image")));
            this.btnMoveUp.Location = new System.Drawing.Point(599, 64);
            this.btnMoveUp.Name = "btnMoveUp";
			this.btnMoveUp.Size = new System.Drawing.Size(24, 23);
			this.btnMoveUp.TabIndex = 5;
			this.toolTip1.SetToolTip(this.btnMoveUp, "Move the task up in the order of processing.");
			this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnDelete.ForeColor = System.Drawing.SystemColors.Control;
			this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
			this.btnDelete.Location = new System.Drawing.Point(599, 40);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(24, 24);
			this.btnDelete.TabIndex = 4;
			this.toolTip1.SetToolTip(this.btnDelete, "Remove a task from the job.");
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnAdd.ForeColor = System.Drawing.SystemColors.Control;
			this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
			this.btnAdd.Location = new System.Drawing.Point(599, 16);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(24, 23);
			this.btnAdd.TabIndex = 3;
			this.toolTip1.SetToolTip(this.btnAdd, "Add a new task to the job.");
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// lblDisplayName
			// 
			this.lblDisplayName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblDisplayName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDisplayName.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblDisplayName.Location = new System.Drawing.Point(48, 8);
			this.lblDisplayName.Name = "lblDisplayName";
			this.lblDisplayName.Size = new System.Drawing.Size(585, 32);
			this.lblDisplayName.TabIndex = 2;
			this.lblDisplayName.Text = "Job";
			this.lblDisplayName.UseMnemonic = false;
			// 
			// pictureBox4
			// 
			this.pictureBox4.Location = new System.Drawing.Point(8, 8);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(38, 38);
			this.pictureBox4.TabIndex = 2;
			this.pictureBox4.TabStop = false;
			// 
			// btnRunTask
			// 
			this.btnRunTask.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnRunTask.Image = Properties.Resources.Media_Player_32px;
			this.btnRunTask.Location = new System.Drawing.Point(601, 45);
			this.btnRunTask.Name = "btnRunTask";
			this.btnRunTask.Size = new System.Drawing.Size(36, 36);
			this.btnRunTask.TabIndex = 1;
			this.btnRunTask.UseVisualStyleBackColor = true;
			this.btnRunTask.Click += new System.EventHandler(this.btnRunTask_Click);
			// 
			// btnTaskAdd
			// 
			this.btnTaskAdd.BackColor = System.Drawing.SystemColors.Control;
			this.btnTaskAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnTaskAdd.ForeColor = System.Drawing.SystemColors.Control;
			this.btnTaskAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnTaskAdd.Image")));
			this.btnTaskAdd.Location = new System.Drawing.Point(12, 19);
			this.btnTaskAdd.Name = "btnTaskAdd";
			this.btnTaskAdd.Size = new System.Drawing.Size(21, 21);
			this.btnTaskAdd.TabIndex = 8;
			this.toolTip1.SetToolTip(this.btnTaskAdd, "Create a new scheduled task for this job.");
			this.btnTaskAdd.UseVisualStyleBackColor = false;
			this.btnTaskAdd.Click += new System.EventHandler(this.btnTaskAdd_Click);
			// 
			// btnTaskRemove
			// 
			this.btnTaskRemove.BackColor = System.Drawing.SystemColors.Control;
			this.btnTaskRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnTaskRemove.ForeColor = System.Drawing.SystemColors.Control;
			this.btnTaskRemove.Image = ((System.Drawing.Image)(resources.GetObject("btnTaskRemove.Image")));
			this.btnTaskRemove.Location = new System.Drawing.Point(12, 45);
			this.btnTaskRemove.Name = "btnTaskRemove";
			this.btnTaskRemove.Size = new System.Drawing.Size(21, 21);
			this.btnTaskRemove.TabIndex = 9;
			this.toolTip1.SetToolTip(this.btnTaskRemove, "Delete this scheduled task.");
			this.btnTaskRemove.UseVisualStyleBackColor = false;
			this.btnTaskRemove.Click += new System.EventHandler(this.btnTaskRemove_Click);
			// 
			// btnTaskProperties
			// 
			this.btnTaskProperties.BackColor = System.Drawing.SystemColors.Control;
			this.btnTaskProperties.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnTaskProperties.ForeColor = System.Drawing.SystemColors.Control;
			this.btnTaskProperties.Image = ((System.Drawing.Image)(resources.GetObject("btnTaskProperties.Image")));
			this.btnTaskProperties.Location = new System.Drawing.Point(12, 97);
			this.btnTaskProperties.Name = "btnTaskProperties";
			this.btnTaskProperties.Size = new System.Drawing.Size(21, 21);
			this.btnTaskProperties.TabIndex = 11;
			this.toolTip1.SetToolTip(this.btnTaskProperties, "Show this scheduled task.");
			this.btnTaskProperties.UseVisualStyleBackColor = false;
			this.btnTaskProperties.Click += new System.EventHandler(this.btnTaskProperties_Click);
			// 
			// btnTaskSync
			// 
			this.btnTaskSync.BackColor = System.Drawing.SystemColors.Control;
			this.btnTaskSync.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnTaskSync.ForeColor = System.Drawing.SystemColors.Control;
			this.btnTaskSync.Image = ((System.Drawing.Image)(resources.GetObject("btnTaskSync.Image")));
			this.btnTaskSync.Location = new System.Drawing.Point(12, 71);
			this.btnTaskSync.Name = "btnTaskSync";
			this.btnTaskSync.Size = new System.Drawing.Size(21, 21);
			this.btnTaskSync.TabIndex = 10;
			this.toolTip1.SetToolTip(this.btnTaskSync, "Run this scheduled task.");
			this.btnTaskSync.UseVisualStyleBackColor = false;
			this.btnTaskSync.Click += new System.EventHandler(this.btnTaskSync_Click);
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.lblLabels_3);
			this.groupBox4.Controls.Add(this.txtTaskFlags);
			this.groupBox4.Controls.Add(this.lblLabels_0);
			this.groupBox4.Controls.Add(this.lblLabels_1);
			this.groupBox4.Controls.Add(this.txtTaskProgram);
			this.groupBox4.Controls.Add(this.txtTaskCommandLine);
			this.groupBox4.Controls.Add(this.txtTaskLastRunTime);
			this.groupBox4.Controls.Add(this.txtTaskNextRunTime);
			this.groupBox4.Controls.Add(this.lblLabels_4);
			this.groupBox4.Controls.Add(this.lblLabels_5);
			this.groupBox4.Controls.Add(this.lstTaskSchedule);
			this.groupBox4.Controls.Add(this.btnTaskProperties);
			this.groupBox4.Controls.Add(this.btnTaskRemove);
			this.groupBox4.Controls.Add(this.btnTaskSync);
			this.groupBox4.Controls.Add(this.btnTaskAdd);
			this.groupBox4.Location = new System.Drawing.Point(8, 288);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(631, 147);
			this.groupBox4.TabIndex = 12;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Scheduler";
			this.groupBox4.Enter += new System.EventHandler(this.groupBox4_Enter);
			// 
			// lblLabels_3
			// 
			this.lblLabels_3.BackColor = System.Drawing.SystemColors.Control;
			this.lblLabels_3.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblLabels_3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLabels_3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblLabels_3.Location = new System.Drawing.Point(362, 91);
			this.lblLabels_3.Name = "lblLabels_3";
			this.lblLabels_3.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblLabels_3.Size = new System.Drawing.Size(48, 13);
			this.lblLabels_3.TabIndex = 24;
			this.lblLabels_3.Text = "Flags:";
			this.lblLabels_3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtTaskFlags
			// 
			this.txtTaskFlags.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTaskFlags.BackColor = System.Drawing.SystemColors.Control;
			this.txtTaskFlags.Cursor = System.Windows.Forms.Cursors.Default;
			this.txtTaskFlags.ForeColor = System.Drawing.SystemColors.ControlText;
			this.txtTaskFlags.Location = new System.Drawing.Point(362, 107);
			this.txtTaskFlags.Name = "txtTaskFlags";
			this.txtTaskFlags.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtTaskFlags.Size = new System.Drawing.Size(261, 20);
			this.txtTaskFlags.TabIndex = 17;
			// 
			// lblLabels_0
			// 
			this.lblLabels_0.BackColor = System.Drawing.SystemColors.Control;
			this.lblLabels_0.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblLabels_0.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLabels_0.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblLabels_0.Location = new System.Drawing.Point(362, 13);
			this.lblLabels_0.Name = "lblLabels_0";
			this.lblLabels_0.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblLabels_0.Size = new System.Drawing.Size(64, 13);
			this.lblLabels_0.TabIndex = 36;
			this.lblLabels_0.Text = "Program File:";
			this.lblLabels_0.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLabels_1
			// 
			this.lblLabels_1.BackColor = System.Drawing.SystemColors.Control;
			this.lblLabels_1.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblLabels_1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLabels_1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblLabels_1.Location = new System.Drawing.Point(362, 52);
			this.lblLabels_1.Name = "lblLabels_1";
			this.lblLabels_1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblLabels_1.Size = new System.Drawing.Size(80, 13);
			this.lblLabels_1.TabIndex = 38;
			this.lblLabels_1.Text = "Command Line:";
			this.lblLabels_1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtTaskProgram
			// 
			this.txtTaskProgram.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTaskProgram.BackColor = System.Drawing.SystemColors.Control;
			this.txtTaskProgram.Cursor = System.Windows.Forms.Cursors.Default;
			this.txtTaskProgram.ForeColor = System.Drawing.SystemColors.ControlText;
			this.txtTaskProgram.Location = new System.Drawing.Point(362, 29);
			this.txtTaskProgram.Name = "txtTaskProgram";
			this.txtTaskProgram.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtTaskProgram.Size = new System.Drawing.Size(122, 20);
			this.txtTaskProgram.TabIndex = 13;
			// 
			// txtTaskCommandLine
			// 
			this.txtTaskCommandLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTaskCommandLine.BackColor = System.Drawing.SystemColors.Control;
			this.txtTaskCommandLine.Cursor = System.Windows.Forms.Cursors.Default;
			this.txtTaskCommandLine.ForeColor = System.Drawing.SystemColors.ControlText;
			this.txtTaskCommandLine.Location = new System.Drawing.Point(362, 68);
			this.txtTaskCommandLine.Name = "txtTaskCommandLine";
			this.txtTaskCommandLine.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtTaskCommandLine.Size = new System.Drawing.Size(122, 20);
			this.txtTaskCommandLine.TabIndex = 15;
			// 
			// txtTaskLastRunTime
			// 
			this.txtTaskLastRunTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTaskLastRunTime.BackColor = System.Drawing.SystemColors.Control;
			this.txtTaskLastRunTime.Cursor = System.Windows.Forms.Cursors.Default;
			this.txtTaskLastRunTime.ForeColor = System.Drawing.SystemColors.ControlText;
			this.txtTaskLastRunTime.Location = new System.Drawing.Point(490, 29);
			this.txtTaskLastRunTime.Name = "txtTaskLastRunTime";
			this.txtTaskLastRunTime.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtTaskLastRunTime.Size = new System.Drawing.Size(133, 20);
			this.txtTaskLastRunTime.TabIndex = 14;
			// 
			// txtTaskNextRunTime
			// 
			this.txtTaskNextRunTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTaskNextRunTime.BackColor = System.Drawing.SystemColors.Control;
			this.txtTaskNextRunTime.Cursor = System.Windows.Forms.Cursors.Default;
			this.txtTaskNextRunTime.ForeColor = System.Drawing.SystemColors.ControlText;
			this.txtTaskNextRunTime.Location = new System.Drawing.Point(490, 68);
			this.txtTaskNextRunTime.Name = "txtTaskNextRunTime";
			this.txtTaskNextRunTime.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtTaskNextRunTime.Size = new System.Drawing.Size(133, 20);
			this.txtTaskNextRunTime.TabIndex = 16;
			// 
			// lblLabels_4
			// 
			this.lblLabels_4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblLabels_4.BackColor = System.Drawing.SystemColors.Control;
			this.lblLabels_4.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblLabels_4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLabels_4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblLabels_4.Location = new System.Drawing.Point(490, 13);
			this.lblLabels_4.Name = "lblLabels_4";
			this.lblLabels_4.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblLabels_4.Size = new System.Drawing.Size(72, 13);
			this.lblLabels_4.TabIndex = 32;
			this.lblLabels_4.Text = "Last Runtime:";
			this.lblLabels_4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLabels_5
			// 
			this.lblLabels_5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblLabels_5.BackColor = System.Drawing.SystemColors.Control;
			this.lblLabels_5.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblLabels_5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLabels_5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblLabels_5.Location = new System.Drawing.Point(490, 52);
			this.lblLabels_5.Name = "lblLabels_5";
			this.lblLabels_5.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblLabels_5.Size = new System.Drawing.Size(72, 13);
			this.lblLabels_5.TabIndex = 34;
			this.lblLabels_5.Text = "Next Runtime:";
			this.lblLabels_5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lstTaskSchedule
			// 
			this.lstTaskSchedule.BackColor = System.Drawing.SystemColors.Control;
			this.lstTaskSchedule.Location = new System.Drawing.Point(39, 19);
			this.lstTaskSchedule.Name = "lstTaskSchedule";
			this.lstTaskSchedule.Size = new System.Drawing.Size(317, 108);
			this.lstTaskSchedule.TabIndex = 12;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.btnLayersDelete);
			this.groupBox2.Controls.Add(this.btnLayersAdd);
			this.groupBox2.Controls.Add(this.lboxLayers);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(8, 441);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(631, 98);
			this.groupBox2.TabIndex = 13;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Layers";
            this.groupBox2.Visible = false;
            this.groupBox2.Enter += new System.EventHandler(this.groupBox2_Enter);
			// 
			// btnLayersDelete
			// 
			this.btnLayersDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnLayersDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnLayersDelete.ForeColor = System.Drawing.SystemColors.Control;
			this.btnLayersDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnLayersDelete.Image")));
			this.btnLayersDelete.Location = new System.Drawing.Point(599, 40);
			this.btnLayersDelete.Name = "btnLayersDelete";
			this.btnLayersDelete.Size = new System.Drawing.Size(24, 24);
			this.btnLayersDelete.TabIndex = 20;
			this.toolTip1.SetToolTip(this.btnLayersDelete, "Remove an associated layer from this job.");
			// 
			// btnLayersAdd
			// 
			this.btnLayersAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnLayersAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnLayersAdd.ForeColor = System.Drawing.SystemColors.Control;
			this.btnLayersAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnLayersAdd.Image")));
			this.btnLayersAdd.Location = new System.Drawing.Point(599, 16);
			this.btnLayersAdd.Name = "btnLayersAdd";
			this.btnLayersAdd.Size = new System.Drawing.Size(24, 23);
			this.btnLayersAdd.TabIndex = 19;
			this.toolTip1.SetToolTip(this.btnLayersAdd, "Associate a layer to this job.");
			this.btnLayersAdd.Click += new System.EventHandler(this.btnLayersAdd_Click);
			// 
			// lboxLayers
			// 
			this.lboxLayers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lboxLayers.Location = new System.Drawing.Point(8, 16);
			this.lboxLayers.Name = "lboxLayers";
			this.lboxLayers.Size = new System.Drawing.Size(591, 69);
			this.lboxLayers.TabIndex = 18;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(9, 57);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(38, 13);
			this.label1.TabIndex = 14;
			this.label1.Text = "Name:";
			// 
			// FormJobsEdit
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(644, 550);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnRunTask);
			this.Controls.Add(this.txtboxJobName);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.lblDisplayName);
			this.Controls.Add(this.pictureBox4);
			this.Controls.Add(this.grpboxTasks);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MinimumSize = new System.Drawing.Size(610, 50);
			this.Name = "FormJobsEdit";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Job Details";
			this.grpboxTasks.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

        /// <summary>
        /// Must be called before FillInForm. It sets the shell and root node used for tree lookups
        /// and builds _otherTasks, which RefreshTasks reads.
        /// </summary>
        public void Initialize(IShell shell, TreeNode tn)
        {
            IgnoreChanges = true;
            _shell = shell;
            _nodeRoot = tn;

            txtboxJobName.Text = string.Empty;
            lboxTasks.Items.Clear();

            _otherTasks = new AdditionalTaskCollection();
            // DataShare errors are logged inside AddDataShareTasks, so _otherTasks may be empty
            // here but is not null.
            AddDataShareTasks(_otherTasks); 

            IgnoreChanges = false;
        }

		/// <summary>
		/// Adds the job's layers to the job form.
		/// </summary>
		private void PopulateLayersListbox()
		{
			if(_job == null) return;

			lboxLayers.Items.Clear();
            foreach (JobLayer jl in _job.Layers)
			{
				lboxLayers.Items.Add(jl);
			}
		}

        /// <summary>
        /// The list is built afresh from the active DataShare configuration on every call, using
        /// the same "&lt;name&gt; [DataShare]" format as AddDataShareTasks so names match. Unlike
        /// AddDataShareTasks, it lets exceptions through.
        /// </summary>
        private List<AdditionalTask> GetAdditionalTasks()
        {
            List<AdditionalTask> lstTasks = new List<AdditionalTask>();

            DataShare ds = new DataShare();

            if (ds != null)
            {
                foreach (iShareDataSource main in ds.GetActiveConfig().iShareDataSources)
                {
                    //Will create tasks such as "sDisplayName() [DataShare]"
                    string name = string.Format("{0} [DataShare]", main.sDisplayName);

                    AdditionalTask task = new AdditionalTask();
                    task.Name = name;
                    lstTasks.Add(task);
                }
            }
            return lstTasks;

        }


        /// <summary>
        /// The node's tag takes its TypeIndex from the root node's tag, so _nodeRoot must carry a
        /// StudioTreeNode.
        /// </summary>
        private TreeNode CreateAdditionalTaskTreeNode(AdditionalTask task)
        {
            TreeNode myTNRoot = _nodeRoot;
            int typeIndexRoot = ((StudioTreeNode)myTNRoot.Tag).TypeIndex;
            int imageIndex = 1;

            TreeNode myTNChild = new TreeNode(task.Name)
            {
                ImageIndex = imageIndex,
                SelectedImageIndex = imageIndex
            };
            StudioTreeNode myTagChild = new StudioTreeNode();
            myTagChild.Type = StudioTreeNodeType.DataShareTask;
            myTagChild.Tag = "DataShareTask";
            myTagChild.TypeIndex = typeIndexRoot;
            myTNChild.Tag = myTagChild;

            return myTNChild;
        }
		/// <summary>Assembles and fills the form for the selected job.</summary>
		/// <param name="job">Job to be loaded.</param>
		/// <param name="tasks">Tasks collection to get the tasks from.</param>
		public void FillInForm(Job job, TaskCollection tasks, JobCollection allJobs, System.Drawing.Image img, string consoleAppPath)
		{
            // IgnoreChanges stops handlers raised by filling the controls from acting on the job;
            // RefreshTasks clears it part way through.
            IgnoreChanges = true;
			_job = job;
            _jobs = allJobs;
            _tasks = tasks;

            // This is the baseline for name validation and for finding the scheduled task to
            // rename. It changes only after a successful rename.
            _originalJobName = job.Name;

            // Standard stuff
            txtboxJobName.Text = job.Name;
			pictureBox4.Image = img;

            // Fill in the tasks & select the 1st one
            RefreshTasks(0);
            // With no tasks no selection event is raised, so the per-task buttons are disabled
            // here instead.
            if (lboxTasks.Items.Count > 0)
            {
                lboxTasks.SelectedIndex = 0;
            }
            else
            {
                btnDependant.Enabled = false;
                btnMoveDown.Enabled = false;
                btnMoveUp.Enabled = false;
                btnDelete.Enabled = false;
            }

            // Update details when the user edits tasks
            RefreshDisplay();

            // Fill in the layers that are associated with this job
            PopulateLayersListbox();

            _consoleAppPath = consoleAppPath;

            // Only a valid path clears Problems and re-enables task creation; an invalid one
            // leaves the state set by the constructor.
            if (!string.IsNullOrEmpty(_consoleAppPath) && System.IO.File.Exists(_consoleAppPath))
            {
                _problems = false;
                btnTaskAdd.Enabled = true;
            }

            RefreshTaskList();
            IgnoreChanges = false;
        }

        public void RefreshForm()
        {
            FillInForm(_job, _tasks, _jobs, pictureBox4.Image, _consoleAppPath);
        }

		#region "Jobs Task-listbox button events"
		/// <summary>Adds a task to the job's process queue.</summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
            // Only tasks not used by any job, this one included, are offered, together with the
            // DataShare tasks. The chosen names come back joined by '~'. Each name is appended as
            // an entry that depends on the previous task, and its tree node is placed under the
            // job.
            FormJobsTasks formTasks = new FormJobsTasks();


            List<Task> roottasks = new List<Task>();

            // The tasks are copied so that the removals below leave _tasks unchanged.
            foreach (Task task in this._tasks)
            {
                roottasks.Add(task);
            }


            // Iterate through each job
            foreach (Job job in this._jobs)
            {
                // Iterate through each job task
                foreach (TaskEntry entry in job.myTaskList)
                {
                    // Iterate through each previous task in the set
                    foreach (Task task in this._tasks)
                    {
                        // Remove all of those associated with the previous task
                        if (entry.Name.Equals(task.Name))
                        {
                            roottasks.Remove(task);
                        }
                    }
                }
            }


            TaskCollection cln = new TaskCollection();
            roottasks.ForEach(tsk => {
                cln.Add(tsk);
            });


            // Show the unassigned tasks together with the additional (DataShare) tasks
            formTasks.Update(cln, this._otherTasks);


            DialogResult res = formTasks.ShowDialog(this);
            formTasks.Dispose();

            if (res == DialogResult.OK)
            {
                // The chosen task names are returned separated by '~'
                string[] taskNames = formTasks.GetTaskNameChosen().Split('~');
                foreach (string taskName in taskNames)
                {
                    TaskEntry te = new TaskEntry();
                    te.Name = taskName;
                    te.isDependent = true;
                    _job.myTaskList.Add(te);

                    //Find the workflow name in the jobs
                    int setByIndex = _job.myTaskList.Count - 1;

                    // Update the display
                    RefreshTasks(setByIndex);
                    btnDelete.Enabled = true;

                    // Add the Task node to the end of the Job's Tasks sub-node
                    List<TreeNode> searchNodes = _shell.FindNodePath(string.Format(@"Workflow\Jobs\{0}", _job.Name));
                    // The job path must resolve to at least three levels: [1] holds "Unassigned
                    // tasks" and [2] is the job. If it does not, the method returns, and names
                    // after this one are not added.
                    if (searchNodes.Count < 3)
                    {
                        return;
                    }
                    TreeNode myTNWorkflowName = searchNodes[1];
                    TreeNode myTNJobName = searchNodes[2];

                    // Remove the task footer from the instance of the Job's Unassigned (orphaned)
                    // Tasks sub-node whilst doing so
                    TreeNode myTNUnassignedTasks = _shell.FindChildNode(myTNWorkflowName, "Unassigned tasks");
					if(myTNJobName != null)
					{                        
						// DataShare names are matched by suffix, ignoring case. They have no node
						// under "Unassigned tasks", so a new node is built for them.
						if (te.Name.ToLower().EndsWith("[datashare]"))
						{
                            AdditionalTask task = GetAdditionalTasks().Find(delegate(AdditionalTask tsk)
                            {
                                return te.Name.StartsWith(tsk.Name);
                            });
							myTNJobName.Nodes.Add(CreateAdditionalTaskTreeNode(task));
						}
						else
						{
							// An ordinary task keeps its existing node. It is detached from
							// "Unassigned tasks" and appended under the job, so the tree order
							// follows myTaskList.
							TreeNode myTNNewTaskEntry = _shell.FindChildNode(myTNUnassignedTasks, te.Name);
							if(myTNNewTaskEntry != null)
							{
								myTNNewTaskEntry.Remove();
								myTNJobName.Nodes.Add(myTNNewTaskEntry);
							}
						}
					}
                    SetDirtyTag();
				}
            }
        }



		/// <summary>Deletes a task from the job's active list.</summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
            if (lboxTasks.SelectedIndex != -1)
            {
                int iLastSelectedIndex = lboxTasks.SelectedIndex;

                // External visible changes
                string taskName = _job.myTaskList[iLastSelectedIndex].Name;
                _job.myTaskList.Remove(taskName);

                // Update the display
                RefreshTasks(iLastSelectedIndex);


                // Remove the task node from the end of the Job's Tasks sub-node
                List<TreeNode> searchNodes = _shell.FindNodePath(string.Format(@"Workflow\Jobs\{0}\{1}", _job.Name, taskName));
                if (searchNodes.Count < 4)
                {
                    return;
                }
                TreeNode myTNWorkflowName = searchNodes[1];
                TreeNode myTNTaskEntry = searchNodes[3];

                // Move the removed task (instance of Task) as a task footer over to the
                // Job's Unassigned (orphaned) Tasks sub-node
                TreeNode myTNUnassignedTaskSet = _shell.FindChildNode(myTNWorkflowName, "Unassigned tasks");

                // A DataShare node is discarded because btnAdd_Click builds a new one whenever it
                // is added again. Ordinary nodes go back to "Unassigned tasks" so they can be
                // offered again.
                if (taskName.ToLower().EndsWith("[datashare]"))
                {
                    // Datashare entries should just be deleted rather than added to unassigned tasks
                    myTNTaskEntry.Remove();
                }
                else
                {
                    myTNTaskEntry.Remove();
                    myTNUnassignedTaskSet.Nodes.Add(myTNTaskEntry);
                }
                
                SetDirtyTag();
            }

            // As there aren't any tasks, any related buttons are to be disabled
			if(_job.myTaskList.Count == 0)
			{
                btnDependant.Enabled = false;
                btnMoveDown.Enabled = false;
                btnMoveUp.Enabled = false;
                btnDelete.Enabled = false;
			}
		}

		/// <summary>Refreshes the job task listbox and updates the task buttons' status.</summary>
		/// <param name="iIndex">Zero-based index of the listbox item to selected after the refresh.</param>
		private void RefreshTasks(int iIndex)
		{
            // The list is rebuilt in myTaskList order, so a listbox index is also the index into
            // myTaskList and into the job node's tree children. The index is clamped to
            // 0..Count-1; for example, 5 with three items selects 2. An empty list leaves nothing
            // selected.
            IgnoreChanges = true;
			lboxTasks.BeginUpdate();
			lboxTasks.Items.Clear();
            foreach (TaskEntry te in _job.myTaskList)
			{
                // An entry is labelled " [ERROR]" when CheckUniqueName reports its name as unique
                // in _tasks and it is not one of the DataShare tasks.
                bool bExists = _tasks.CheckUniqueName(te.Name);
				string sTaskLabel = te.Name;

				if(bExists && !_otherTasks.CheckExists(te.Name))
				{
                    sTaskLabel += " [ERROR]";
				}
                if (te.isDependent) sTaskLabel += " (Depends on previous task)";
				lboxTasks.Items.Add(sTaskLabel);
			}
            // This is cleared before the selection is set so that lboxTasks_SelectedIndexChanged
            // runs and sets the task buttons. It also ends any IgnoreChanges set by a caller,
            // including FillInForm.
            IgnoreChanges = false;
            lboxTasks.EndUpdate();
            if (lboxTasks.Items.Count > 0)
            {
                if (iIndex < 0)
                    iIndex = 0;
                if (iIndex >= lboxTasks.Items.Count)
                    iIndex = lboxTasks.Items.Count - 1;
                lboxTasks.SelectedIndex = iIndex;
            }
		}

		/// <summary>Colours items in the task listbox red if they are in error.</summary>
		private void lboxTasks_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			if(e.Index != -1)
			{
				e.DrawBackground();
				e.DrawFocusRectangle();
                System.Drawing.Brush brushFontColour = new System.Drawing.SolidBrush(e.ForeColor);
                // Red drawing depends on the exact " [ERROR]" text that RefreshTasks appends, so
                // change both together.
                if (lboxTasks.Items[e.Index].ToString().IndexOf(" [ERROR]") != -1)
                    brushFontColour = System.Drawing.Brushes.Red;
				e.Graphics.DrawString(((ListBox)sender).Items[e.Index].ToString(), e.Font, brushFontColour, e.Bounds, System.Drawing.StringFormat.GenericDefault);
			}
		}

		/// <summary>Moves a task (for processing order) up the job process queue.</summary>
		private void btnMoveUp_Click(object sender, System.EventArgs e)
		{
			// The button is disabled at index 0, so the target index is never negative.
			if(lboxTasks.SelectedIndex != -1)
			{
				int iLastSelectedIndex = lboxTasks.SelectedIndex;

                // Fiddle the data layer
                _job.myTaskList.MoveUp(iLastSelectedIndex);

                // Update the display
                RefreshTasks(iLastSelectedIndex - 1);


                // Move the Task node up a place within the Job's Tasks sub-node
                List<TreeNode> searchNodes = _shell.FindNodePath(string.Format(@"Workflow\Jobs\{0}\", _job.Name));
                if (searchNodes.Count < 3)
                {
                    return;
                }
                TreeNode myTNJobName = searchNodes[2];

                // The child index matches the list index only while add, delete and move keep the
                // tree children in myTaskList order.
                TreeNode myTNTaskEntryToMove = myTNJobName.Nodes[iLastSelectedIndex];
                myTNTaskEntryToMove.Remove();
                myTNJobName.Nodes.Insert(iLastSelectedIndex - 1, myTNTaskEntryToMove);
                SetDirtyTag();
			}
		}

		/// <summary>Moves a task (for processing order) down the job process queue.</summary>
		private void btnMoveDown_Click(object sender, System.EventArgs e)
		{
            // The button is disabled on the last item, so the target index stays within the list.
            if (lboxTasks.SelectedIndex != -1)
            {
                int iLastSelectedIndex = lboxTasks.SelectedIndex;

                // Fiddle the data layer
                _job.myTaskList.MoveDown(iLastSelectedIndex);

                // Update the display
                RefreshTasks(iLastSelectedIndex + 1);


                // Move the Task node down a place within the Job's Tasks sub-node
                List<TreeNode> searchNodes = _shell.FindNodePath(string.Format(@"Workflow\Jobs\{0}\", _job.Name));
                if (searchNodes.Count < 3)
                {
                    return;
                }
                TreeNode myTNJobName = searchNodes[2];
                TreeNode myTNTaskEntryToMove = myTNJobName.Nodes[iLastSelectedIndex];
                myTNTaskEntryToMove.Remove();
                myTNJobName.Nodes.Insert(iLastSelectedIndex + 1, myTNTaskEntryToMove);
                SetDirtyTag();
			}
		}

		#endregion

		#region "Job name box events & rename job methods"
		/// <summary>
		/// Remember the job name before a change is made for potential rollback purposes.
		/// </summary>
        private void JobName_Enter(object sender, EventArgs e)
        {
            // While IgnoreChanges is set, the text is being filled by the form rather than typed,
            // so it is not remembered.
            if (IgnoreChanges) return;
            _lastJobName = txtboxJobName.Text;
        }

        private void JobName_TextChanged(object sender, EventArgs e)
        {
        }

        private void JobName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
            // A name equal to the last loaded or renamed one needs no check. This also lets the
            // box be reset to it without a prompt.
            if (txtboxJobName.Text == _originalJobName)
            {// Box reset when form is refreshed
                return;
            }

            string mesg = ValidateJobName(txtboxJobName.Text);
            if (!string.IsNullOrEmpty(mesg))
            {
                // A message rather than an error, and the change is rolled back
                AutoMessageBox.Show(this, mesg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtboxJobName.Text = _lastJobName;

                txtboxJobName.SelectAll();
                // Cancelling keeps focus in the box, so Validated, and with it RenameJob, never
                // runs for a rejected name.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Moving focus away and back makes Enter raise Validating and Validated without leaving
        /// the name box.
        /// </summary>
        private void JobName_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Jump straight out
			if(e.KeyChar == '\r')
			{
				lboxTasks.Focus();
				(sender as TextBox).Focus();
			}
		}

        /// <summary>
        /// This runs only when Validating was not cancelled. On failure the box returns to the name
        /// it held when it last gained focus.
        /// </summary>
        private void JobName_Validated(object sender, System.EventArgs e)
        {
            string mesg = RenameJob(txtboxJobName.Text);
            if (!string.IsNullOrEmpty(mesg))
            {
                // A message rather than an error, and the change is rolled back
                AutoMessageBox.Show(this, mesg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtboxJobName.Text = _lastJobName;
                txtboxJobName.SelectAll();
            }
        }

        /// <summary>
        /// Returns an empty string when the name is acceptable or while IgnoreChanges is set, and
        /// otherwise a message for the user. A blank name is reported before a duplicate.
        /// </summary>
        public string ValidateJobName(string jobName)
        {
            string sCaption = string.Empty;

            // Don't run all this more than once for each job entry (when coming back from
            // OK pressed rejected) 
            if (IgnoreChanges) return sCaption;


            if (string.IsNullOrEmpty(jobName))
            {
                sCaption = "The job name cannot be blank.";
            }

            // Check for a duplicate jobs
            else if (!_jobs.CheckUniqueName(jobName))
            {
                sCaption = "This job name is already being used.";
            }

            return sCaption;
        }


        /// <summary>
        /// Changes the display names and internal names of the job collection entry and Studio treenode.
        /// </summary>
        /// <param name="newName">The new job name.</param>
        public string RenameJob(string newName)
        {
            // Name hasn't changed; do nothing
            if (_job.Name == newName  || IgnoreChanges)
            {
                // An empty return means success or nothing to do; any other return is a message to
                // show.
                return string.Empty;
            }

            string problemMesg;

            // Validate that the name has changed (revalidate in case user has clicked OK button after rejecting
            // changes at the job name box stage) and does not already exist
            if (newName != _originalJobName)
            {
                // This check is repeated here because RenameJob is public and can be reached
                // without passing through Validating.
                string mesg = ValidateJobName(newName);
                if (!string.IsNullOrEmpty(mesg))
                {
                    return mesg;
                }                
            }


            // With a scheduled task, the rename recreates it and saves the whole job collection at
            // once, so the scheduler and the saved configuration agree. Without one, the change is
            // only marked unsaved. IgnoreChanges is held through the prompt and the rename so that
            // focus changes caused by the message box return straight out of ValidateJobName and
            // RenameJob.
            if (_ScheduledTasks.Count > 0)
            {
                // Deleting the existing scheduled task and re-creating a new one is much cleaner than renaming it
                IgnoreChanges = true;
                AutoMessageBox.Show(this, "As the Workflow Job '" + _originalJobName + "' is being renamed to '" + newName + "', the associated Windows Scheduled Task will be recreated with the new Job name with the iShare scheduler username, and the old version will be deleted.\n\n\nThe entire Workflow configuration will also be saved to ensure that it remains synchronised with the scheduled task. This includes any other currently unsaved changes (e.g. to other Jobs, etc.).\n\n\nYou may need to enter the password for the Scheduled Task user " + SchedulerUsername + " before it will work.");
                try
                {
                    RenameScheduledTask(_originalJobName, newName, SchedulerUsername, SchedulerPassword);
                }
                catch (Exception ex)
                {
                    // Only these codes get a specific message; any other failure points to the
                    // log, which receives the full exception below.
                    switch (ex.HResult)
                    {
                        case -2147024891: // 0x80070005
                            problemMesg = "Access denied - does the current user have sufficient permissions to delete the existing Scheduled Task or create a new one?";
                            break;
                        case -2147024816: // 0x80070050
                        case -2147024713: // 0x800700B7
                            problemMesg = "A Scheduled Task with that name already exists.";
                            break;
                        default:
                            problemMesg = "Unknown error - check log for details.";
                            break;
                    }

                    string mesg = "Failed to rename Scheduled Task to '" + newName + "' - reverting Job name to '" + _originalJobName + "'.\n\n\nReason: " + problemMesg;
                    // Both the job and the box revert to the original name. The tree node text is
                    // assigned only after a successful rename, so it needs no rollback.
                    txtboxJobName.Text = _job.Name = _originalJobName;

                    logger.Error(mesg, ex);
                    return mesg;
                }
                finally
                {
                    IgnoreChanges = false;
                }
            }

            // Inside job data object
            tnSelected.Text = _job.Name = _originalJobName = newName;

            // Outside display data object
            if (_ScheduledTasks.Count > 0)
            {
                // RefreshTaskList looks the task up by _job.Name, so it must run after the new
                // name is assigned.
                RefreshTaskList();

                _jobs.Save();
            }
            else
            {
                SetDirtyTag();
            }

            return string.Empty;
        }
		#endregion

		#region "Task Details & dependant box events"
		/// <summary>Updates the task buttons to suit the newly selected task.</summary>
		private void lboxTasks_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            if (!IgnoreChanges)
			{
                btnDelete.Enabled = true;
                int index = lboxTasks.SelectedIndex;
                // The selected index is also the index into myTaskList, as kept by RefreshTasks.
                TaskEntry te = _job.myTaskList[index];
                // ONLY if there is a previous task
                if (index > 0)
                {
                    btnMoveUp.Enabled = true;
                    btnDependant.Enabled = true;
                    if (te.isDependent)
                    {
                        btnDependant.Text = Strings.MAKE_INDEPENDENT;
                    }
                    else
                    {
                        btnDependant.Text = Strings.MAKE_DEPENDENT;
                    }
                }

                // Is the first Task in the collection
                if (index == 0)
                {
                    this.btnDependant.Enabled = false;
                    this.btnMoveUp.Enabled = false;
                    // The first task has no predecessor, so the button text is reset to its
                    // default.
                    btnDependant.Text = Strings.MAKE_DEPENDENT;
                }

                // Is the final Task in the collection
                if (index == _job.myTaskList.Count - 1)
                {
                    btnMoveDown.Enabled = false;
                }
                else
                {
                    btnMoveDown.Enabled = true;
                }
			}
		}

		/// <summary>Toggles the selected task between being dependent on, or independent of, its preceeding task.</summary>
		private void Dependent_Click(object sender, System.EventArgs e)
		{
            // The button is enabled only for index > 0; the tree refresh redraws the job's nodes
            // after the flag changes.
            int lastIndex = lboxTasks.SelectedIndex;
            TaskEntry te = _job.myTaskList[lastIndex];

			if(te.isDependent)
			{
				te.isDependent = false;
			}
			else
			{
				te.isDependent = true;
			}
            RefreshTasks(lastIndex);

            GetJobNode(_job.Name).Nodes[lastIndex].TreeView.Refresh();
			SetDirtyTag();
		}

		#endregion

        /// <summary>
        /// Adds a task for each data source of the active DataShare configuration to the given collection.
        /// </summary>
        private void AddDataShareTasks(AdditionalTaskCollection OtherTasks)
        {
            // Errors, including failures reading the DataShare configuration, are logged and
            // swallowed; tasks added before the failure are kept.
            try
            {
                DataShare ds = new DataShare();

                if (ds != null)
                {
                    foreach (iShareDataSource main in ds.GetActiveConfig().iShareDataSources)
                    {
                        //Will create tasks such as "sDisplayName() [DataShare]"
                        string task = string.Format("{0} [DataShare]", main.sDisplayName);

                        AdditionalTask newTask = new AdditionalTask();
                        newTask.Name = task;
                        OtherTasks.Add(newTask);
                    }
                }
            }
            catch (Exception exAll)
            {
                logger.Error("Error add the datashare tasks", exAll);
            }
        }

	    /// <summary>
        /// Update the header with the job name, as this may change between displays now we have renaming existing jobs
	    /// </summary>
	    public override void RefreshDisplay()
	    {
            // The header is "<parent node text> > <job name>"; for example, a parent "Jobs" and a
            // name "Nightly" give "Jobs > Nightly".
            if (tnSelected == null || string.IsNullOrEmpty(txtboxJobName.Text)) return;
		    lblDisplayName.Text = tnSelected.Parent.Text + " > " + txtboxJobName.Text;
	    }

        #region Scheduler Section

        /// <summary>
        /// An empty clone name gets " clone" appended, so "Nightly" becomes "Nightly clone". The
        /// copy is always made with the configured scheduler credentials, whatever user owned the
        /// original; a mismatch is only logged.
        /// </summary>
        private Microsoft.Win32.TaskScheduler.Task CloneScheduledTask(TaskService service, Microsoft.Win32.TaskScheduler.Task task, string cloneName)
        {
            if (string.IsNullOrEmpty(cloneName))
            {
                cloneName = task.Name + " clone";
            }

            logger.Debug("Task UserId: '" + task.Definition.Principal.UserId + "'. Configured scheduler username: '" + SchedulerUsername + "'");

            if (task.Definition.Principal.UserId != SchedulerUsername)
            {
                logger.Debug("Cloned Scheduled Task will be created using configured scheduler username");
            }

            // The clone goes into the same folder as the original.
            return Scheduling.CopyTask(service, task, task.Folder, cloneName, SchedulerUsername, SchedulerPassword);
        }


        /// <summary>
        /// Task Scheduler offers no rename, so the task is copied under the new name, its
        /// description's job line is updated, and only then is the old task deleted. If anything
        /// throws before the delete, the old task stays in place. Returns null when the names match
        /// or no task exists for the old name; the user has already been told of the second case.
        /// </summary>
        private Microsoft.Win32.TaskScheduler.Task RenameScheduledTask(string oldJobName, string newJobName, string username, string password)
        {
            // Test harmless set - user has cancelled job name editing
            if (oldJobName == newJobName) return null;

            Microsoft.Win32.TaskScheduler.Task cloneTask = null;

            using (TaskService ts = Scheduling.GetTaskService())
            {
                Microsoft.Win32.TaskScheduler.Task oldTask = WorkflowScheduling.GetSingleTaskForJob(ts, oldJobName);

                if (oldTask == null)
                {
                    // Report the error so the user does not carry on with a rename that cannot succeed
                    AutoMessageBox.Show(this, "Cannot rename Scheduled Task; old task not found or Task Scheduler unavailable.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    logger.ErrorFormat("'RenameScheduledTask()' exiting as Task '{0}' not found. Full exception report should be logged somewhere above this message.", oldJobName);
                    return null;
                }

                logger.Debug("Cloning and then deleting ScheduledTask '" + oldJobName + "' as one cannot simply rename to '" + newJobName + "'.");
                cloneTask = CloneScheduledTask(ts, oldTask, newJobName);

                // set the 'Job:' line in the Description to match the name of the job
                WorkflowScheduling.SetJobNameInTask(cloneTask, newJobName, username, password);

                // Finished with old task
                oldTask.Folder.DeleteTask(oldTask.Name, true);
                logger.Info("Scheduled Task " + oldTask.Name + " deleted");
            }

            return cloneTask;
        }

	    #endregion

        /// <summary>
        /// Runs the workflow job.
        /// </summary>
        private void btnRunTask_Click(object sender, EventArgs e)
        {
            // The progress form is passed to Execute and disposed once Execute returns.
            FormRunning frm = new FormRunning();
            frm.Hide();

            this._job.Execute(frm, this, false);

            frm.Dispose();
        }

        /// <summary>
        /// Creates a scheduled task for this job and opens it in the editor.
        /// </summary>
        private void btnTaskAdd_Click(object sender, EventArgs e)
        {
            // Whether creation succeeds or not, the list is refreshed so the add button reflects
            // the scheduler's actual state.
            Microsoft.Win32.TaskScheduler.Task scheduledTask = null;
            try
            {
                scheduledTask = Studio.CreateScheduledTask(this, _job.Name, _consoleAppPath, SchedulerUsername, SchedulerPassword);
            }
            catch (Exception ex)
            {
                string mesg;
                // An access-denied code in the message gets a hint to run as administrator; any
                // other message is shown as it is.
                if (ex.Message.IndexOf("0x80070005", StringComparison.OrdinalIgnoreCase) > -1)
                {
                    mesg = "There has been a problem saving the task, but running Studio as administrator should fix it";
                }
                else
                {
                    mesg = ex.Message;
                }
                logger.Error(mesg, ex);
                AutoMessageBox.Show(this, string.Format("An error occurred while creating the task: {0}", mesg), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            if (scheduledTask != null)
            {
                scheduledTask.ShowEditor();
            }
            RefreshTaskList();
        }

        /// <summary>
        /// Deletes the scheduled task of this job after confirmation.
        /// </summary>
        private void btnTaskRemove_Click(object sender, EventArgs e)
        {
            if (_ScheduledTasks.Count > 0)
            {
                string taskName = _ScheduledTasks[0];
                string question = string.Format("Are you sure that you wish to delete {0}?\n\nNote: If you remove this entry then the job will no longer be run and data will no longer be synchronised.", taskName);
                if (MessageBox.Show(this, question, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    using (TaskService ts = Scheduling.GetTaskService())
                    {
                        // The task is found by name across the workflow task folders and deleted
                        // from its own folder.
                        Scheduling.GetTask(ts, WorkflowScheduling.TASK_FOLDER_NAMES, taskName).Folder.DeleteTask(taskName, true);
                    }
                    RefreshTaskList();
                }
            }
        }

        /// <summary>
        /// Runs the scheduled task of this job now.
        /// </summary>
        private void btnTaskSync_Click(object sender, EventArgs e)
        {
            if (_ScheduledTasks.Count > 0)
            {
                // The task is looked up by name again and disposed after Run.
                using (Microsoft.Win32.TaskScheduler.Task scheduledTask = WorkflowScheduling.GetTask(_ScheduledTasks[0]))
                {
                    if (scheduledTask != null)
                    {
                        scheduledTask.Run();
                    }
                }
                RefreshTaskList();
            }
        }

        private void btnTaskProperties_Click(object sender, EventArgs e)
        {
            ShowTaskProperties();
        }

        /// <summary>
        /// Initialise the Scheduler detail boxes
        /// </summary>
        public override void Initialize()
        {
            // Only the detail fields are blanked; the scheduler buttons keep their state.
            txtTaskProgram.Text = "";
            txtTaskCommandLine.Text = "";
            txtTaskFlags.Text = "";
            txtTaskLastRunTime.Text = "";
            txtTaskNextRunTime.Text = "";
            lstTaskSchedule.Items.Clear();
        }

        /// <summary>
        /// Either sentinel value means the scheduler has no run time to show.
        /// </summary>
        private bool IsUndefinedRunTime(DateTime runTime)
        {
            return (DateTime.Equals(runTime, SCHEDULER_MIN_TIME) || DateTime.Equals(runTime, DateTime.MinValue));
        }

        /// <summary>
        /// Set the text in the scheduler section to reflect the task provided.
        /// </summary>
        /// <param name="scheduledTask"></param>
        private void ShowScheduledTask(Microsoft.Win32.TaskScheduler.Task scheduledTask)
        {
            if (scheduledTask == null)
            {
                return;
            }
            TaskDefinition def = scheduledTask.Definition;
            // The first action must be an ExecAction; the cast throws otherwise.
            ExecAction action = (ExecAction)scheduledTask.Definition.Actions[0];

            txtTaskProgram.Text = action.Path;
            txtTaskCommandLine.Text = action.Arguments;

            if (IsUndefinedRunTime(scheduledTask.LastRunTime))
            {
                txtTaskLastRunTime.Text = "Never";
            }
            else
            {
                txtTaskLastRunTime.Text = scheduledTask.LastRunTime.ToString();
            }

            if (IsUndefinedRunTime(scheduledTask.NextRunTime))
            {
                txtTaskNextRunTime.Text = "Never";
            }
            else
            {
                txtTaskNextRunTime.Text = scheduledTask.NextRunTime.ToString();
            }

            string[] flags = Scheduling.GetFlagsForTask(scheduledTask);
            txtTaskFlags.Text = String.Join(", ", flags);

            lstTaskSchedule.Items.Clear();
            if (def.Triggers.Count > 0)
            {
                foreach (Trigger x in def.Triggers)
                {
                    lstTaskSchedule.Items.Add(x.ToString());
                }
            }
        }

        /// <summary>
        /// Updates task detail fields from tasks in Task Scheduler, or just shows "not found-type" info
        /// (e.g. after a job rename).
        /// </summary>
        private void RefreshTaskList()
        {
            // Without a job name the fields keep their previous contents.
            if (string.IsNullOrEmpty(_job.Name)) return;

            RefreshDisplay();


            // Blank fields
            Initialize();

            // No tasks linked to instance of job
            _ScheduledTasks.Clear();

            // Search for schedule tasks
            try
            {
                Microsoft.Win32.TaskScheduler.Task scheduledTask = WorkflowScheduling.GetSingleTaskForJob(_job.Name);

                if (scheduledTask != null)
                {
                    // Show the details of the first task found
                    if (_ScheduledTasks.Count == 0)
                    {
                        ShowScheduledTask(scheduledTask);
                    }

                    // Only one scheduled task is tracked per job, so later code always reads index
                    // 0.
                    _ScheduledTasks.Add(scheduledTask.Name);
                }

                // Only one scheduled task may be created per job
                btnTaskAdd.Enabled = _ScheduledTasks.Count == 0;
            }
            catch (Exception exAll)
            {
                logger.Error("Error accessing the Windows Scheduled Tasks", exAll);

                this.btnTaskRemove.Enabled = false;
                AutoMessageBox.Show(this, "Error accessing the Windows Scheduled Tasks" + "\n\n" + exAll.ToString(), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            // Remove, run and properties are enabled only when a task was found; after an error
            // the list is empty, so all three are disabled.
            this.btnTaskRemove.Enabled = this.btnTaskSync.Enabled = this.btnTaskProperties.Enabled = (_ScheduledTasks.Count > 0);
        }

        private void ShowTaskProperties()
        {
            if (this._ScheduledTasks.Count > 0)
            {
                string taskName = this._ScheduledTasks[0];

                logger.Debug("Getting properties of Scheduled Task " + taskName);

                using (Microsoft.Win32.TaskScheduler.Task scheduledTask = WorkflowScheduling.GetTask(taskName))
                {
                    TaskPropertiesControl tpc = new TaskPropertiesControl();
                    tpc.Initialize(scheduledTask);
                    // Fields are refreshed only when the editor reports that changes were saved.
                    bool resUpdate = scheduledTask.ShowEditor();
                    if (resUpdate)
                    {
                        ShowScheduledTask(scheduledTask);
                    }
                }
            }
        }

        private void ddlScheduledTasks_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Blank fields
            Initialize();

            if (this._ScheduledTasks.Count > 0)
            {
                this.btnTaskRemove.Enabled = true;
                if (!_problems)
                {
                    this.btnTaskSync.Enabled = true;
                }
                this.btnTaskProperties.Enabled = true;

                using (Microsoft.Win32.TaskScheduler.Task scheduledTask = WorkflowScheduling.GetTask(_ScheduledTasks[0]))
                {
                    // Overwrite with new information
                    ShowScheduledTask(scheduledTask);
                }
            }
        }

        /// <summary>
        /// Display a form used to add an existing layer in the _layers object to this job. 
        /// </summary>
        private void btnLayersAdd_Click(object sender, EventArgs e)
        {
            FormJobLayersAdd frmAdd = new FormJobLayersAdd(); 

            frmAdd.ShowDialog(this);
        }

		private void groupBox2_Enter(object sender, EventArgs e)
		{

		}

        private void groupBox4_Enter(object sender, EventArgs e)
        {

        }

        private void grpboxTasks_Enter(object sender, EventArgs e)
        {

        }
    }
}
