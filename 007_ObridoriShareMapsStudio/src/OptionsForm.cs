using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Obridor.Shared.Config;
using Obridor.Shared.Core;
using ADODB;
using MSDASC;

namespace Obridor.iShareMaps.Studio
{
    /// <summary>
    /// Summary description for OptionsForm.
    /// </summary>
    public class OptionsForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TabPage tabPageMapSourceEditor;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.RadioButton rdoLiveServer;
        private System.Windows.Forms.GroupBox grpTest;
        private System.Windows.Forms.Label labelConnectTestWS;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox grpLive;
        private System.Windows.Forms.Label labelConnectLiveWS;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtTestSourceRoot;
        private System.Windows.Forms.TextBox txtLiveSourceRoot;
        private System.Windows.Forms.Button btnSelectTestUrl;
        private System.Windows.Forms.Button btnSelectTestSourceRoot;
        private System.Windows.Forms.Button btnSelectLiveSourceRoot;
        private System.Windows.Forms.Button btnSelectLiveUrl;

        public string SourceRootDir
        {
            get { return txtSourceRootDir.Text; }
            set { txtSourceRootDir.Text = value; }
        }
        public string ConfigRootFile
        {
            get { return txtConfigRootFile.Text; }
            set { txtConfigRootFile.Text = value; }
        }
        public string MyAlertsDbConnection
        {
            get { return txtMyAlertsDbConn.Text; }
            set { txtMyAlertsDbConn.Text = value; }
        }
        public string TestSourceRoot
        {
            get { return txtTestSourceRoot.Text; }
            set { txtTestSourceRoot.Text = value; }
        }
        public string TestRootUrl
        {
            get { return txtTestRootUrl.Text; }
            set { txtTestRootUrl.Text = value; }
        }
        public string LiveSourceRoot
        {
            get { return txtLiveSourceRoot.Text; }
            set { txtLiveSourceRoot.Text = value; }
        }
        public string LiveRootUrl
        {
            get { return txtLiveRootUrl.Text; }
            set { txtLiveRootUrl.Text = value; }
        }
        public string iShareDataConfigPath
        {
            get { return txtConfigFilePath.Text; }
            set { txtConfigFilePath.Text = value; }
        }
        public string iShareDataConsolePath
        {
            get { return txtConsolePath.Text; }
            set { txtConsolePath.Text = value; }
        }
        public bool LiveActive
        {
            get { return rdoLiveServer.Checked; }
            // Both radio buttons are set so they never show the same state, and their
            // CheckedChanged handlers enable the matching group box.
            set
            {
                rdoLiveServer.Checked = value;
                rdoTestServer.Checked = !value;
            }
        }
        public bool SyncGuidsWhenSaving
        {
            get { return this.chkSyncWhenSaving.Checked; }
            set { this.chkSyncWhenSaving.Checked = value; }
        }

        /// <summary>
        /// Index of the tab to select on load: 0 is MapSourceEditor, 1 is Data Share, 2 is Work
        /// Flow. Set it before the form is shown.
        /// </summary>
        public int ActivePageIndex = -1;

        public OptionsForm()
        {
            // Mono scales the dialog by its wider substitute font and stretches the anchored
            // group boxes past the tab page, out of reach; it keeps the designed layout there.
            if (Type.GetType("Mono.Runtime") != null) AutoScale = false;
            InitializeComponent();
        }
        public OptionsForm(System.Collections.Hashtable configTable) : this()
        {
            _configTable = configTable;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        private System.Collections.Hashtable _configTable;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private System.Windows.Forms.TabControl tabControlOptions;
        private System.Windows.Forms.TabPage tabPageDataShare;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button btnSelectConfig;
        private System.Windows.Forms.TextBox txtConfigFilePath;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnSelectConsole;
        private System.Windows.Forms.TextBox txtConsolePath;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TabPage tabPageWorkflow;
        private System.Windows.Forms.RadioButton rdoTestServer; 
        private System.Windows.Forms.TextBox txtTestRootUrl;
        private System.Windows.Forms.TextBox txtLiveRootUrl;
        private System.ComponentModel.Container components = null;
        private FolderBrowserDialog folderBrowserDialog1;
        private GroupBox groupBox1;
        private Label label8;
        private Label label9;
        private TextBox txtSourceRootDir;
        private TextBox txtConfigRootFile;
        private Button btnSelectSourceRootDir;
        private GroupBox groupBox4;
        private Label label7;
        private TextBox txtMyAlertsDbConn;
        private Button btnSelectMyAlertsDb;
        private CheckBox chkSyncWhenSaving;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
            this.tabControlOptions = new System.Windows.Forms.TabControl();
            this.tabPageMapSourceEditor = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.chkSyncWhenSaving = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtMyAlertsDbConn = new System.Windows.Forms.TextBox();
            this.btnSelectMyAlertsDb = new System.Windows.Forms.Button();
            this.rdoTestServer = new System.Windows.Forms.RadioButton();
            this.rdoLiveServer = new System.Windows.Forms.RadioButton();
            this.grpTest = new System.Windows.Forms.GroupBox();
            this.labelConnectTestWS = new System.Windows.Forms.Label();
            this.btnSelectTestUrl = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtTestRootUrl = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtTestSourceRoot = new System.Windows.Forms.TextBox();
            this.btnSelectTestSourceRoot = new System.Windows.Forms.Button();
            this.grpLive = new System.Windows.Forms.GroupBox();
            this.labelConnectLiveWS = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtLiveRootUrl = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtLiveSourceRoot = new System.Windows.Forms.TextBox();
            this.btnSelectLiveSourceRoot = new System.Windows.Forms.Button();
            this.btnSelectLiveUrl = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtConfigRootFile = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtSourceRootDir = new System.Windows.Forms.TextBox();
            this.btnSelectSourceRootDir = new System.Windows.Forms.Button();
            this.tabPageDataShare = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.btnSelectConfig = new System.Windows.Forms.Button();
            this.txtConfigFilePath = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnSelectConsole = new System.Windows.Forms.Button();
            this.txtConsolePath = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tabPageWorkflow = new System.Windows.Forms.TabPage();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.tabControlOptions.SuspendLayout();
            this.tabPageMapSourceEditor.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.grpTest.SuspendLayout();
            this.grpLive.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageDataShare.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlOptions
            // 
            this.tabControlOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlOptions.Controls.Add(this.tabPageMapSourceEditor);
            this.tabControlOptions.Controls.Add(this.tabPageDataShare);
            this.tabControlOptions.Controls.Add(this.tabPageWorkflow);
            this.tabControlOptions.Location = new System.Drawing.Point(8, 8);
            this.tabControlOptions.Name = "tabControlOptions";
            this.tabControlOptions.SelectedIndex = 0;
            this.tabControlOptions.Size = new System.Drawing.Size(488, 290);
            this.tabControlOptions.TabIndex = 0;
            // 
            // tabPageMapSourceEditor
            // 
            this.tabPageMapSourceEditor.Controls.Add(this.groupBox4);
            this.tabPageMapSourceEditor.Controls.Add(this.rdoTestServer);
            this.tabPageMapSourceEditor.Controls.Add(this.rdoLiveServer);
            this.tabPageMapSourceEditor.Controls.Add(this.grpTest);
            this.tabPageMapSourceEditor.Controls.Add(this.grpLive);
            this.tabPageMapSourceEditor.Controls.Add(this.groupBox1);
            this.tabPageMapSourceEditor.Location = new System.Drawing.Point(4, 22);
            this.tabPageMapSourceEditor.Name = "tabPageMapSourceEditor";
            this.tabPageMapSourceEditor.Size = new System.Drawing.Size(480, 264);
            this.tabPageMapSourceEditor.TabIndex = 0;
            this.tabPageMapSourceEditor.Text = "MapSourceEditor";
            // 
            // groupBox4
            // 
            this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox4.Controls.Add(this.chkSyncWhenSaving);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.Controls.Add(this.txtMyAlertsDbConn);
            this.groupBox4.Controls.Add(this.btnSelectMyAlertsDb);
            this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox4.Location = new System.Drawing.Point(8, 144);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(456, 104);
            this.groupBox4.TabIndex = 9;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "MyAlerts Database";
            // 
            // chkSyncWhenSaving
            // 
            this.chkSyncWhenSaving.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkSyncWhenSaving.Location = new System.Drawing.Point(96, 64);
            this.chkSyncWhenSaving.Name = "chkSyncWhenSaving";
            this.chkSyncWhenSaving.Size = new System.Drawing.Size(320, 24);
            this.chkSyncWhenSaving.TabIndex = 3;
            this.chkSyncWhenSaving.Text = "Sync MapSource/Layergroup GUIDs when saving";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(16, 32);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(64, 13);
            this.label7.TabIndex = 0;
            this.label7.Text = "Connection:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtMyAlertsDbConn
            // 
            this.txtMyAlertsDbConn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMyAlertsDbConn.Location = new System.Drawing.Point(96, 32);
            this.txtMyAlertsDbConn.Name = "txtMyAlertsDbConn";
            this.txtMyAlertsDbConn.ReadOnly = true;
            this.txtMyAlertsDbConn.Size = new System.Drawing.Size(320, 20);
            this.txtMyAlertsDbConn.TabIndex = 1;
            // 
            // btnSelectMyAlertsDb
            // 
            this.btnSelectMyAlertsDb.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnSelectMyAlertsDb.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSelectMyAlertsDb.ForeColor = System.Drawing.SystemColors.Control;
            this.btnSelectMyAlertsDb.Image = ((System.Drawing.Image)(resources.GetObject("btnSelectMyAlertsDb.Image")));
            this.btnSelectMyAlertsDb.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnSelectMyAlertsDb.Location = new System.Drawing.Point(420, 30);
            this.btnSelectMyAlertsDb.Name = "btnSelectMyAlertsDb";
            this.btnSelectMyAlertsDb.Size = new System.Drawing.Size(21, 21);
            this.btnSelectMyAlertsDb.TabIndex = 2;
            this.btnSelectMyAlertsDb.Click += new System.EventHandler(this.btnSelectMyAlertsDb_Click);
            // 
            // rdoTestServer
            // 
            this.rdoTestServer.BackColor = System.Drawing.SystemColors.Control;
            this.rdoTestServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rdoTestServer.Location = new System.Drawing.Point(8, 176);
            this.rdoTestServer.Name = "rdoTestServer";
            this.rdoTestServer.Size = new System.Drawing.Size(88, 16);
            this.rdoTestServer.TabIndex = 7;
            this.rdoTestServer.Text = "Test Server";
            this.rdoTestServer.UseVisualStyleBackColor = false;
            this.rdoTestServer.Visible = false;
            this.rdoTestServer.CheckedChanged += new System.EventHandler(this.rdoTestServer_CheckedChanged);
            // 
            // rdoLiveServer
            // 
            this.rdoLiveServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rdoLiveServer.Location = new System.Drawing.Point(8, 176);
            this.rdoLiveServer.Name = "rdoLiveServer";
            this.rdoLiveServer.Size = new System.Drawing.Size(88, 16);
            this.rdoLiveServer.TabIndex = 6;
            this.rdoLiveServer.Text = "Live";
            this.rdoLiveServer.Visible = false;
            this.rdoLiveServer.CheckedChanged += new System.EventHandler(this.rdoLiveServer_CheckedChanged);
            // 
            // grpTest
            // 
            this.grpTest.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpTest.Controls.Add(this.labelConnectTestWS);
            this.grpTest.Controls.Add(this.btnSelectTestUrl);
            this.grpTest.Controls.Add(this.label1);
            this.grpTest.Controls.Add(this.txtTestRootUrl);
            this.grpTest.Controls.Add(this.label3);
            this.grpTest.Controls.Add(this.txtTestSourceRoot);
            this.grpTest.Controls.Add(this.btnSelectTestSourceRoot);
            this.grpTest.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpTest.Location = new System.Drawing.Point(24, 192);
            this.grpTest.Name = "grpTest";
            this.grpTest.Size = new System.Drawing.Size(440, 128);
            this.grpTest.TabIndex = 9;
            this.grpTest.TabStop = false;
            this.grpTest.Visible = false;
            // 
            // labelConnectTestWS
            // 
            this.labelConnectTestWS.Location = new System.Drawing.Point(24, 104);
            this.labelConnectTestWS.Name = "labelConnectTestWS";
            this.labelConnectTestWS.Size = new System.Drawing.Size(352, 16);
            this.labelConnectTestWS.TabIndex = 4;
            this.labelConnectTestWS.Text = "Connecting to webservice, please wait...";
            this.labelConnectTestWS.Visible = false;
            // 
            // btnSelectTestUrl
            // 
            this.btnSelectTestUrl.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnSelectTestUrl.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSelectTestUrl.ForeColor = System.Drawing.SystemColors.Control;
            this.btnSelectTestUrl.Image = ((System.Drawing.Image)(resources.GetObject("btnSelectTestUrl.Image")));
            this.btnSelectTestUrl.Location = new System.Drawing.Point(404, 78);
            this.btnSelectTestUrl.Name = "btnSelectTestUrl";
            this.btnSelectTestUrl.Size = new System.Drawing.Size(21, 21);
            this.btnSelectTestUrl.TabIndex = 3;
            this.btnSelectTestUrl.Click += new System.EventHandler(this.btnSelectTestUrl_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Source Root:";
            // 
            // txtTestRootUrl
            // 
            this.txtTestRootUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTestRootUrl.Location = new System.Drawing.Point(24, 80);
            this.txtTestRootUrl.Name = "txtTestRootUrl";
            this.txtTestRootUrl.Size = new System.Drawing.Size(376, 20);
            this.txtTestRootUrl.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 64);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(49, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Root Url:";
            // 
            // txtTestSourceRoot
            // 
            this.txtTestSourceRoot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTestSourceRoot.Location = new System.Drawing.Point(24, 32);
            this.txtTestSourceRoot.Name = "txtTestSourceRoot";
            this.txtTestSourceRoot.Size = new System.Drawing.Size(376, 20);
            this.txtTestSourceRoot.TabIndex = 1;
            // 
            // btnSelectTestSourceRoot
            // 
            this.btnSelectTestSourceRoot.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnSelectTestSourceRoot.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSelectTestSourceRoot.ForeColor = System.Drawing.SystemColors.Control;
            this.btnSelectTestSourceRoot.Image = ((System.Drawing.Image)(resources.GetObject("btnSelectTestSourceRoot.Image")));
            this.btnSelectTestSourceRoot.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnSelectTestSourceRoot.Location = new System.Drawing.Point(404, 30);
            this.btnSelectTestSourceRoot.Name = "btnSelectTestSourceRoot";
            this.btnSelectTestSourceRoot.Size = new System.Drawing.Size(21, 21);
            this.btnSelectTestSourceRoot.TabIndex = 2;
            this.btnSelectTestSourceRoot.Click += new System.EventHandler(this.btnSelectTestSourceRoot_Click);
            // 
            // grpLive
            // 
            this.grpLive.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpLive.Controls.Add(this.labelConnectLiveWS);
            this.grpLive.Controls.Add(this.label2);
            this.grpLive.Controls.Add(this.txtLiveRootUrl);
            this.grpLive.Controls.Add(this.label4);
            this.grpLive.Controls.Add(this.txtLiveSourceRoot);
            this.grpLive.Controls.Add(this.btnSelectLiveSourceRoot);
            this.grpLive.Controls.Add(this.btnSelectLiveUrl);
            this.grpLive.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpLive.Location = new System.Drawing.Point(24, 192);
            this.grpLive.Name = "grpLive";
            this.grpLive.Size = new System.Drawing.Size(440, 128);
            this.grpLive.TabIndex = 8;
            this.grpLive.TabStop = false;
            this.grpLive.Visible = false;
            // 
            // labelConnectLiveWS
            // 
            this.labelConnectLiveWS.Location = new System.Drawing.Point(24, 104);
            this.labelConnectLiveWS.Name = "labelConnectLiveWS";
            this.labelConnectLiveWS.Size = new System.Drawing.Size(360, 16);
            this.labelConnectLiveWS.TabIndex = 3;
            this.labelConnectLiveWS.Text = "Connecting to webservice, please wait...";
            this.labelConnectLiveWS.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(16, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Source Root:";
            // 
            // txtLiveRootUrl
            // 
            this.txtLiveRootUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLiveRootUrl.Location = new System.Drawing.Point(24, 80);
            this.txtLiveRootUrl.Name = "txtLiveRootUrl";
            this.txtLiveRootUrl.Size = new System.Drawing.Size(376, 20);
            this.txtLiveRootUrl.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label4.Location = new System.Drawing.Point(16, 64);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(49, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Root Url:";
            // 
            // txtLiveSourceRoot
            // 
            this.txtLiveSourceRoot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLiveSourceRoot.Location = new System.Drawing.Point(24, 32);
            this.txtLiveSourceRoot.Name = "txtLiveSourceRoot";
            this.txtLiveSourceRoot.Size = new System.Drawing.Size(376, 20);
            this.txtLiveSourceRoot.TabIndex = 1;
            // 
            // btnSelectLiveSourceRoot
            // 
            this.btnSelectLiveSourceRoot.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnSelectLiveSourceRoot.BackColor = System.Drawing.SystemColors.Control;
            this.btnSelectLiveSourceRoot.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSelectLiveSourceRoot.ForeColor = System.Drawing.SystemColors.Control;
            this.btnSelectLiveSourceRoot.Image = ((System.Drawing.Image)(resources.GetObject("btnSelectLiveSourceRoot.Image")));
            this.btnSelectLiveSourceRoot.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnSelectLiveSourceRoot.Location = new System.Drawing.Point(404, 30);
            this.btnSelectLiveSourceRoot.Name = "btnSelectLiveSourceRoot";
            this.btnSelectLiveSourceRoot.Size = new System.Drawing.Size(21, 21);
            this.btnSelectLiveSourceRoot.TabIndex = 2;
            this.btnSelectLiveSourceRoot.UseVisualStyleBackColor = false;
            this.btnSelectLiveSourceRoot.Click += new System.EventHandler(this.btnSelectLiveSourceRoot_Click);
            // 
            // btnSelectLiveUrl
            // 
            this.btnSelectLiveUrl.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnSelectLiveUrl.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSelectLiveUrl.ForeColor = System.Drawing.SystemColors.Control;
            this.btnSelectLiveUrl.Image = ((System.Drawing.Image)(resources.GetObject("btnSelectLiveUrl.Image")));
            this.btnSelectLiveUrl.Location = new System.Drawing.Point(404, 78);
            this.btnSelectLiveUrl.Name = "btnSelectLiveUrl";
            this.btnSelectLiveUrl.Size = new System.Drawing.Size(21, 21);
            this.btnSelectLiveUrl.TabIndex = 2;
            this.btnSelectLiveUrl.Click += new System.EventHandler(this.btnSelectLiveUrl_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.txtConfigRootFile);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.txtSourceRootDir);
            this.groupBox1.Controls.Add(this.btnSelectSourceRootDir);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(8, 16);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(456, 112);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "MapSource config";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(8, 32);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(86, 13);
            this.label8.TabIndex = 0;
            this.label8.Text = "Source Root Dir:";
            // 
            // txtConfigRootFile
            // 
            this.txtConfigRootFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtConfigRootFile.Location = new System.Drawing.Point(96, 70);
            this.txtConfigRootFile.Name = "txtConfigRootFile";
            this.txtConfigRootFile.Size = new System.Drawing.Size(320, 20);
            this.txtConfigRootFile.TabIndex = 1;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 72);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(85, 13);
            this.label9.TabIndex = 0;
            this.label9.Text = "Root Config File:";
            // 
            // txtSourceRootDir
            // 
            this.txtSourceRootDir.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSourceRootDir.Location = new System.Drawing.Point(96, 32);
            this.txtSourceRootDir.Name = "txtSourceRootDir";
            this.txtSourceRootDir.Size = new System.Drawing.Size(320, 20);
            this.txtSourceRootDir.TabIndex = 1;
            // 
            // btnSelectSourceRootDir
            // 
            this.btnSelectSourceRootDir.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnSelectSourceRootDir.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSelectSourceRootDir.ForeColor = System.Drawing.SystemColors.Control;
            this.btnSelectSourceRootDir.Image = ((System.Drawing.Image)(resources.GetObject("btnSelectSourceRootDir.Image")));
            this.btnSelectSourceRootDir.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnSelectSourceRootDir.Location = new System.Drawing.Point(420, 30);
            this.btnSelectSourceRootDir.Name = "btnSelectSourceRootDir";
            this.btnSelectSourceRootDir.Size = new System.Drawing.Size(21, 21);
            this.btnSelectSourceRootDir.TabIndex = 2;
            this.btnSelectSourceRootDir.Click += new System.EventHandler(this.btnSelectSourceRootDir_Click);
            // 
            // tabPageDataShare
            // 
            this.tabPageDataShare.Controls.Add(this.groupBox3);
            this.tabPageDataShare.Controls.Add(this.groupBox2);
            this.tabPageDataShare.Location = new System.Drawing.Point(4, 22);
            this.tabPageDataShare.Name = "tabPageDataShare";
            this.tabPageDataShare.Size = new System.Drawing.Size(480, 264);
            this.tabPageDataShare.TabIndex = 1;
            this.tabPageDataShare.Text = "Data Share";
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.btnSelectConfig);
            this.groupBox3.Controls.Add(this.txtConfigFilePath);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox3.Location = new System.Drawing.Point(12, 16);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(456, 72);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Root Configuration File";
            // 
            // btnSelectConfig
            // 
            this.btnSelectConfig.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnSelectConfig.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSelectConfig.Location = new System.Drawing.Point(424, 24);
            this.btnSelectConfig.Name = "btnSelectConfig";
            this.btnSelectConfig.Size = new System.Drawing.Size(24, 22);
            this.btnSelectConfig.TabIndex = 3;
            this.btnSelectConfig.Text = "...";
            this.btnSelectConfig.Click += new System.EventHandler(this.btnSelectConfig_Click);
            // 
            // txtConfigFilePath
            // 
            this.txtConfigFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtConfigFilePath.Location = new System.Drawing.Point(96, 25);
            this.txtConfigFilePath.Name = "txtConfigFilePath";
            this.txtConfigFilePath.Size = new System.Drawing.Size(320, 20);
            this.txtConfigFilePath.TabIndex = 2;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(6, 23);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(80, 23);
            this.label5.TabIndex = 1;
            this.label5.Text = "Root Config:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.btnSelectConsole);
            this.groupBox2.Controls.Add(this.txtConsolePath);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox2.Location = new System.Drawing.Point(12, 96);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(456, 72);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Synchroniser";
            // 
            // btnSelectConsole
            // 
            this.btnSelectConsole.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnSelectConsole.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSelectConsole.Location = new System.Drawing.Point(424, 24);
            this.btnSelectConsole.Name = "btnSelectConsole";
            this.btnSelectConsole.Size = new System.Drawing.Size(24, 22);
            this.btnSelectConsole.TabIndex = 3;
            this.btnSelectConsole.Text = "...";
            this.btnSelectConsole.Click += new System.EventHandler(this.btnSelectConsole_Click);
            // 
            // txtConsolePath
            // 
            this.txtConsolePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtConsolePath.Location = new System.Drawing.Point(96, 25);
            this.txtConsolePath.Name = "txtConsolePath";
            this.txtConsolePath.Size = new System.Drawing.Size(320, 20);
            this.txtConsolePath.TabIndex = 2;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(6, 25);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(82, 23);
            this.label6.TabIndex = 1;
            this.label6.Text = "Sync Console:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabPageWorkflow
            // 
            this.tabPageWorkflow.Location = new System.Drawing.Point(4, 22);
            this.tabPageWorkflow.Name = "tabPageWorkflow";
            this.tabPageWorkflow.Size = new System.Drawing.Size(480, 264);
            this.tabPageWorkflow.TabIndex = 2;
            this.tabPageWorkflow.Text = "Work Flow";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(420, 306);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(340, 306);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            // 
            // OptionsForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(506, 336);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tabControlOptions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "OptionsForm";
            this.Load += new System.EventHandler(this.OptionsForm_Load);
            this.tabControlOptions.ResumeLayout(false);
            this.tabPageMapSourceEditor.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.grpTest.ResumeLayout(false);
            this.grpTest.PerformLayout();
            this.grpLive.ResumeLayout(false);
            this.grpLive.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPageDataShare.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private void OptionsForm_Load(object sender, System.EventArgs e)
        {
            // If any read throws, that field and every one after it keep their previous text, and
            // the form still opens.
            try
            {
                // ActivePageIndex is ignored when it is -1 or past the last tab, so the form opens
                // on the first tab instead of throwing from SelectedIndex.
                if (ActivePageIndex >= 0 && ActivePageIndex < tabControlOptions.TabCount)
                {
                    tabControlOptions.SelectedIndex = ActivePageIndex;
                }

                // Load overwrites these six fields from App.Config, so values set through the
                // matching properties before showing the form are replaced.
                txtConfigFilePath.Text = App.Config.DataShare.ConfigFile;
                txtConsolePath.Text = App.Config.Workflow.SyncAppPath;
                this.SourceRootDir = App.Config.WebService.SourceRootDir;
                this.ConfigRootFile = App.Config.WebService.ConfigRootFile;
                this.MyAlertsDbConnection = App.Config.MyAlertsService.DSN;
                this.SyncGuidsWhenSaving = App.Config.Studio.SyncGUIDWhenSaving;
            }
            catch(Exception)
            {
            }
        }

        private void btnSelectConfig_Click(object sender, System.EventArgs e)
        {
            // config file must be in the source's config dir
            string mapSrcConfigDir = Path.Combine(App.Config.WebService.SourceRootDir,"config");
            // The folder comes from the saved App.Config root, not from txtSourceRootDir. For
            // example, a root of C:\maps gives C:\maps\config.
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "XML File(*.xml)|*.xml";
            openFileDialog1.InitialDirectory = mapSrcConfigDir;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The test ignores case and passes when the config folder path appears anywhere in
                // the chosen file path.
                if (openFileDialog1.FileName.ToLower().IndexOf(mapSrcConfigDir.ToLower()) == -1)
                {
                    AutoMessageBox.Show("File must be in the directory: " + mapSrcConfigDir, "File selection error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // PathUtils.GetConfigPath decides the stored form of the path from the saved root
                // and the chosen file.
                txtConfigFilePath.Text = PathUtils.GetConfigPath(App.Config.WebService.SourceRootDir, openFileDialog1.FileName); 
            }
        }

        private void btnSelectConsole_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "Executable File(*.exe)|*.exe";

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The full path is stored exactly as chosen in the dialog.
                txtConsolePath.Text = openFileDialog1.FileName;
            }
        }

        private void btnSelectTestSourceRoot_Click(object sender, EventArgs e)
        {
            // folderBrowserDialog1 is shared by three buttons, so each one starts the dialog at
            // its own text box's path. Only existing folders can be picked.
            folderBrowserDialog1.SelectedPath = txtTestSourceRoot.Text;
            folderBrowserDialog1.ShowNewFolderButton = false;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtTestSourceRoot.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btnSelectTestUrl_Click(object sender, EventArgs e)
        {
            // Update() repaints the label now, before the check below runs on the UI thread;
            // without it the label would only appear after the check returns.
            labelConnectTestWS.Visible = true; // setup for showing connection progress
            labelConnectTestWS.Update();

            bool statusOK = TestWSUrl(txtTestRootUrl.Text);

            if (statusOK)
            {
                txtTestRootUrl.ForeColor = Color.Black;
                labelConnectTestWS.Text = "Connection to web service established succefully";
            }
            else // web service configuration error!
            {
                txtTestRootUrl.ForeColor = Color.Red;
                labelConnectTestWS.Text = "Connection failed. Please make sure the web service is available!";
            }
        }

        private void btnSelectLiveSourceRoot_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.SelectedPath = txtLiveSourceRoot.Text;
            folderBrowserDialog1.ShowNewFolderButton = false;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtLiveSourceRoot.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btnSelectLiveUrl_Click(object sender, EventArgs e)
        {
            // Update() repaints the label now, before the check below runs on the UI thread;
            // without it the label would only appear after the check returns.
            labelConnectLiveWS.Visible = true; // setup for showing connection progress
            labelConnectLiveWS.Update();

            bool statusOK = TestWSUrl(txtLiveRootUrl.Text);

            if (statusOK)
            {
                txtLiveRootUrl.ForeColor = Color.Black;
                labelConnectLiveWS.Text = "Connection to web service established succefully";
            }
            else // web service configuration error!
            {
                txtLiveRootUrl.ForeColor = Color.Red;
                labelConnectLiveWS.Text = "Connection failed. Please make sure the web service is available!";
            }
        }

        private bool TestWSUrl(string url)
        {
            try
            {
                if (!url.EndsWith("/"))
                {
                    url += "/";
                }

                return (true);
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message + System.Environment.NewLine + ex.StackTrace;
                return (false);
            }
        }

        private void rdoTestServer_CheckedChanged(object sender, EventArgs e)
        {
            // The Test group box is enabled only while its radio button is checked.
            grpTest.Enabled = rdoTestServer.Checked;
        }

        private void rdoLiveServer_CheckedChanged(object sender, EventArgs e)
        {
            // The Live group box is enabled only while its radio button is checked.
            grpLive.Enabled = rdoLiveServer.Checked;
        }

        private void btnSelectSourceRootDir_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.SelectedPath = txtSourceRootDir.Text;
            folderBrowserDialog1.ShowNewFolderButton = false;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtSourceRootDir.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btnSelectMyAlertsDb_Click(object sender, EventArgs e)
        {
            DataLinksClass dl = new DataLinksClass();
            ConnectionClass conn = new ConnectionClass();
            object connObj = conn;
            // The current connection string is put into the dialog so it opens showing the
            // existing settings.
            conn.ConnectionString = this.txtMyAlertsDbConn.Text;
            bool success = false;
            try
            {
                // connObj refers to the same object as conn, so the edits made in the dialog are
                // read back from conn.ConnectionString afterwards.
                success = dl.PromptEdit(ref connObj);
            }
            catch
            {
                // retry with an empty connection string if the current one is invalid
                conn.ConnectionString = "";
                success = dl.PromptEdit(ref connObj);
            }
            // success is false when the dialog is dismissed without OK, so the text box keeps its
            // old value.
            if (success)
            {
                // The text box is read-only, so this dialog and the MyAlertsDbConnection setter
                // are the only ways to change the connection string.
                this.txtMyAlertsDbConn.Text = conn.ConnectionString;
            }
        }
    }
}
