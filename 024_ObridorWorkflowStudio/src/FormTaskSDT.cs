/*
 * Edits one spatial data transform task in a WinForms form. FillInForm copies the task's
 * connections, table or file values and option flags into the controls, and most control events
 * write each change back both to the SDTTask and to an OgrUtils instance, whose BuildOgrString
 * result fills the expert box. The base form's IgnoreChanges flag is raised around every
 * programmatic fill, so handlers neither write half-loaded values back nor call SetDirtyTag.
 * OgrDirectory creates the OgrUtils, so it must be set before the other Ogr setters. Connection
 * and geometry names that are not found are kept as placeholder items, so the original names
 * survive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Obridor.Shared.Config;
using Obridor.Shared.Core;
using Obridor.Workflow.Core;
using Obridor.Workflow.Tasks;
using log4net;
using Task = Obridor.Workflow.Tasks.Task;

namespace Obridor.Workflow.Studio
{
    /// <summary>
    /// The Task details form
    /// </summary>
    public class FormTaskSDT : WorkflowForm
    {
        // Static instance of the logger
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Workflow.Studio");

        #region Controls


        /// <summary>
        /// The task name
        /// </summary>
        private TextBox txtboxTaskName;
        /// <summary>
        /// The source text heading
        /// </summary>
        private Label lblSrcText;
        /// <summary>
        /// The source table layer
        /// </summary>
        private TextBox sourceTableLayer;
        /// <summary>
        /// The source connection
        /// </summary>
        private ComboBox cmbboxSrcCons;
        /// <summary>
        /// The source test connection button
        /// </summary>
        private Button btnSrcTestCon;
        /// <summary>
        /// The source groupbox
        /// </summary>
        private GroupBox grpboxSource;
        /// <summary>
        /// The source select file button
        /// </summary>
        private Button btnSrcSelectFile;
        
        
        /// <summary>
        /// The output connections groupbox
        /// </summary>
        private GroupBox grpboxOutput;
        /// <summary>
        /// The destination connection
        /// </summary>
        private ComboBox cmbboxDestCons;
        /// <summary>
        /// The destination text heading
        /// </summary>
        private Label lblDestText;
        /// <summary>
        /// The destination table layer
        /// </summary>
        private TextBox destinationTableLayer;
        /// <summary>
        /// The destination test connection button
        /// </summary>
        private Button btnDestTestCon;
        /// <summary>
        /// The destination select file button
        /// </summary>
        private Button btnDestSelectFile;

        /// <summary>
        /// The skip failures checkbox
        /// </summary>
        private CheckBox chkboxSkipFailures;
        /// <summary>
        /// The force geometry checkbox
        /// </summary>
        private CheckBox chkboxForceGeometry;
        /// <summary>
        /// The projection british national grid checkbox
        /// </summary>
        private CheckBox chkboxProjectionBNG;
        /// <summary>
        /// The SQL statement textbox
        /// </summary>
        private TextBox txtboxSQLStatement;
        /// <summary>
        /// The SQL statement checkbox
        /// </summary>
        private CheckBox chkboxSqlStatement;

        /// <summary>
        /// The expert mode checkbox
        /// </summary>
        private CheckBox chkboxExpertMode;
        /// <summary>
        /// The additional options textbox
        /// </summary>
        private TextBox txtboxAdditional;
        /// <summary>
        /// The additional options heading
        /// </summary>
        private Label lblAdditional;
        /// <summary>
        /// The geometry combo box
        /// </summary>
        private ComboBox cmbboxGeometry;
        /// <summary>
        /// The textbox showing the geenrated OGR
        /// </summary>
        private TextBox txtboxGeneratedOGR;

        /// <summary>
        /// The test task button
        /// </summary>
        private Button btnTestTask;
        /// <summary>
        /// The panel1 
        /// </summary>
        private Panel panel1;
        /// <summary>
        /// The panel2 
        /// </summary>
        private Panel panel2;
        /// <summary>
        /// The splitter
        /// </summary>
        private Splitter splitter1;
        /// <summary>
        /// The panel3 
        /// </summary>
        private Panel panel3;
        /// <summary>
        /// The options groupbox
        /// </summary>
        private GroupBox groupOptions;
        /// <summary>
        /// The expert mode groupbox
        /// </summary>
        private GroupBox groupExpert;
        /// <summary>
        /// The task icon
        /// </summary>
        private PictureBox pictureBox4;
        /// <summary>
        /// The display name text
        /// </summary>
        private Label lblDisplayName;
        /// <summary>
        /// The overwrite table radio button
        /// </summary>
        private RadioButton rbOverwrite;
        /// <summary>
        /// The action groupbox
        /// </summary>
        private GroupBox grpboxAction;
        /// <summary>
        /// The append to table radio button
        /// </summary>
        private RadioButton rbAppend;
        /// <summary>
        /// Source list of tables
        /// </summary>
        private ComboBox sourceTableLayerSelector;
        /// <summary>
        /// Destination list of tables
        /// </summary>
        private ComboBox destinationTableLayerSelector;
        /// <summary>
        /// The disappeared features groupbox
        /// </summary>
        private GroupBox groupDissapeared;

        /// <summary>
        /// The where statement text box
        /// </summary>
        private TextBox txtboxWhereStatement;
        /// <summary>
        /// The where statement checkbox
        /// </summary>
        private CheckBox chkboxWhereStatement;
        /// <summary>
        /// The input encoding combo box
        /// </summary>
        private ComboBox cmbboxInputEncoding;
        /// <summary>
        /// The inout encoding text
        /// </summary>
        private Label label1;
        /// <summary>
        /// The Run Task Button
        /// </summary>
        private Button btnRunTask;
        /// <summary>
        /// The name
        /// </summary>
        private Label label2;
        /// <summary>
        /// Specifies the use of a legacy column convention of 'wkb_geometry'
        /// </summary>
        private CheckBox chkboxLegacyGeometryColumnName;
        /// <summary>
        /// Carries the task's bPreserveCase flag into OgrUtils.PreserveCase. Initialize ticks it by
        /// default. UpdateDestValueSettings enables it only for DBCon destinations and disables it
        /// for file destinations.
        /// </summary>
        private CheckBox chkboxPreserveCase;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private readonly System.ComponentModel.Container components = null;

        #endregion Controls

        /// <summary>
        /// The Tasks collection that is the parent of this task
        /// </summary>
        private TaskCollection _Tasks;

        /// <summary>
        /// The task that is being edited.
        /// </summary>
        private SDTTask _sdttask;
        
        /// <summary>
        /// The OgrUtils Object
        /// </summary>
        private OgrUtils _ogrUtils;

        /// <summary>
        /// A flag to prevent multiple loads of the geometry lookup file
        /// </summary>
        private bool _bNltLoaded;

        /// <summary>
        /// The strings from the nlt file
        /// </summary>
        private string[] saNltOptions;
        /// <summary>
        /// The invalid source name
        /// </summary>
        private string _sInvalidSource = string.Empty;
        /// <summary>
        /// The invalid destination name
        /// </summary>
        private string _sInvalidDest = string.Empty;
        /// <summary>
        /// The invalid geometry
        /// </summary>
        private string _sInvalidGeometry = string.Empty;
        /// <summary>
        /// A flag to identify whether the source data was found
        /// </summary>
        private bool _bSourceValid = true;
        /// <summary>
        /// A flag to identify whether the destination data was found
        /// </summary>
        private bool _bDestValid = true;
        /// <summary>
        /// A flag to identify whether the forced geometry was found
        /// </summary>
        private bool _bGeometryValid = true;
        /// <summary>
        /// The original name of the task
        /// </summary>
        private string _sOriginalTaskName = string.Empty;
        /// <summary>
        ///  The last task's name
        /// </summary>
        private string _sLast = string.Empty;

        /// <summary>
        /// Specifies the default initial directory of destination data
        /// </summary>
        private string _DestDirectory = string.Empty;
        /// <summary>
        /// Specifies the default initial directory of source data
        /// </summary>
        private string _SourceDirectory = string.Empty;

        /// <summary>
        /// Specifies the collection of Input data encodings for the Sdt 
        /// </summary>
        private List<string> _InputEncodingFormats = new List<string>();

        /// <summary>
        /// Constructor for the FormTask
        /// </summary>
        public FormTaskSDT()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //Disable certain sections until they are selected
            cmbboxGeometry.Enabled = false;

            //SQL stuff disabled until later
            txtboxSQLStatement.Enabled = false;
            // The WHERE box stays disabled until its checkbox is ticked. Both
            // chkboxWhereStatement_CheckedChanged and FillInForm re-enable it.
            txtboxWhereStatement.Enabled = false;
            // Only chkboxExpertMode_CheckedChanged enables the additional-parameters box.
            // FillInForm sets its text but not Enabled, so a loaded task's parameters appear
            // read-only until expert mode is ticked.
            txtboxAdditional.Enabled = false;

            //Buttons invisible until used
            btnSrcSelectFile.Visible = false;
            // All four connection buttons start hidden. UpdateSourceValueSettings and
            // UpdateDestValueSettings show the file picker for FileCon and the Test button for
            // DBCon, so none appears before a connection type is known.
            btnSrcTestCon.Visible = false;
            btnDestSelectFile.Visible = false;
            btnDestTestCon.Visible = false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here. The child controls are disposed by the
            // base Form disposal that follows.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtboxTaskName = new System.Windows.Forms.TextBox();
            this.lblSrcText = new System.Windows.Forms.Label();
            this.sourceTableLayer = new System.Windows.Forms.TextBox();
            this.cmbboxSrcCons = new System.Windows.Forms.ComboBox();
            this.btnSrcTestCon = new System.Windows.Forms.Button();
            this.grpboxSource = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbboxInputEncoding = new System.Windows.Forms.ComboBox();
            this.btnSrcSelectFile = new System.Windows.Forms.Button();
            this.sourceTableLayerSelector = new System.Windows.Forms.ComboBox();
            this.grpboxOutput = new System.Windows.Forms.GroupBox();
            this.destinationTableLayerSelector = new System.Windows.Forms.ComboBox();
            this.cmbboxDestCons = new System.Windows.Forms.ComboBox();
            this.lblDestText = new System.Windows.Forms.Label();
            this.destinationTableLayer = new System.Windows.Forms.TextBox();
            this.btnDestTestCon = new System.Windows.Forms.Button();
            this.btnDestSelectFile = new System.Windows.Forms.Button();
            this.chkboxSkipFailures = new System.Windows.Forms.CheckBox();
            this.chkboxForceGeometry = new System.Windows.Forms.CheckBox();
            this.chkboxProjectionBNG = new System.Windows.Forms.CheckBox();
            this.txtboxSQLStatement = new System.Windows.Forms.TextBox();
            this.chkboxSqlStatement = new System.Windows.Forms.CheckBox();
            this.chkboxExpertMode = new System.Windows.Forms.CheckBox();
            this.txtboxGeneratedOGR = new System.Windows.Forms.TextBox();
            this.txtboxAdditional = new System.Windows.Forms.TextBox();
            this.lblAdditional = new System.Windows.Forms.Label();
            this.cmbboxGeometry = new System.Windows.Forms.ComboBox();
            this.btnTestTask = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel2 = new System.Windows.Forms.Panel();
            this.groupOptions = new System.Windows.Forms.GroupBox();
            this.chkboxLegacyGeometryColumnName = new System.Windows.Forms.CheckBox();
            this.grpboxAction = new System.Windows.Forms.GroupBox();
            this.rbOverwrite = new System.Windows.Forms.RadioButton();
            this.rbAppend = new System.Windows.Forms.RadioButton();
            this.txtboxWhereStatement = new System.Windows.Forms.TextBox();
            this.chkboxWhereStatement = new System.Windows.Forms.CheckBox();
            this.groupExpert = new System.Windows.Forms.GroupBox();
            this.lblDisplayName = new System.Windows.Forms.Label();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.groupDissapeared = new System.Windows.Forms.GroupBox();
            this.btnRunTask = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.chkboxPreserveCase = new System.Windows.Forms.CheckBox();
            this.grpboxSource.SuspendLayout();
            this.grpboxOutput.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupOptions.SuspendLayout();
            this.grpboxAction.SuspendLayout();
            this.groupExpert.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.groupDissapeared.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtboxTaskName
            // 
            this.txtboxTaskName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtboxTaskName.Location = new System.Drawing.Point(56, 54);
            this.txtboxTaskName.Name = "txtboxTaskName";
            this.txtboxTaskName.Size = new System.Drawing.Size(534, 20);
            this.txtboxTaskName.TabIndex = 0;
            this.txtboxTaskName.TextChanged += new System.EventHandler(this.txtboxTaskName_TextChanged);
            this.txtboxTaskName.Enter += new System.EventHandler(this.txtboxTaskName_Enter);
            this.txtboxTaskName.Validating += new System.ComponentModel.CancelEventHandler(this.txtboxTaskName_Validating);
            // 
            // lblSrcText
            // 
            this.lblSrcText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSrcText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblSrcText.Location = new System.Drawing.Point(8, 40);
            this.lblSrcText.Name = "lblSrcText";
            this.lblSrcText.Size = new System.Drawing.Size(134, 16);
            this.lblSrcText.TabIndex = 1;
            this.lblSrcText.Text = "Table:";
            // 
            // sourceTableLayer
            // 
            this.sourceTableLayer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sourceTableLayer.Location = new System.Drawing.Point(7, 56);
            this.sourceTableLayer.Name = "sourceTableLayer";
            this.sourceTableLayer.Size = new System.Drawing.Size(151, 20);
            this.sourceTableLayer.TabIndex = 2;
            this.sourceTableLayer.TextChanged += new System.EventHandler(this.txtboxSrcValue_TextChanged);
            // 
            // cmbboxSrcCons
            // 
            this.cmbboxSrcCons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbboxSrcCons.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbboxSrcCons.Location = new System.Drawing.Point(6, 16);
            this.cmbboxSrcCons.Name = "cmbboxSrcCons";
            this.cmbboxSrcCons.Size = new System.Drawing.Size(200, 21);
            this.cmbboxSrcCons.TabIndex = 0;
            this.cmbboxSrcCons.SelectedIndexChanged += new System.EventHandler(this.cmbboxSrcCons_SelectedIndexChanged);
            // 
            // btnSrcTestCon
            // 
            this.btnSrcTestCon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSrcTestCon.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSrcTestCon.ForeColor = System.Drawing.SystemColors.Control;
            this.btnSrcTestCon.Location = new System.Drawing.Point(164, 95);
            this.btnSrcTestCon.Name = "btnSrcTestCon";
            this.btnSrcTestCon.Size = new System.Drawing.Size(42, 25);
            this.btnSrcTestCon.TabIndex = 5;
            this.btnSrcTestCon.Text = "Test";
            this.btnSrcTestCon.Click += new System.EventHandler(this.btnSrcTestCon_Click);
            // 
            // grpboxSource
            // 
            this.grpboxSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpboxSource.Controls.Add(this.label1);
            this.grpboxSource.Controls.Add(this.cmbboxInputEncoding);
            this.grpboxSource.Controls.Add(this.cmbboxSrcCons);
            this.grpboxSource.Controls.Add(this.lblSrcText);
            this.grpboxSource.Controls.Add(this.sourceTableLayer);
            this.grpboxSource.Controls.Add(this.btnSrcTestCon);
            this.grpboxSource.Controls.Add(this.btnSrcSelectFile);
            this.grpboxSource.Controls.Add(this.sourceTableLayerSelector);
            this.grpboxSource.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpboxSource.Location = new System.Drawing.Point(12, 0);
            this.grpboxSource.Name = "grpboxSource";
            this.grpboxSource.Size = new System.Drawing.Size(212, 126);
            this.grpboxSource.TabIndex = 0;
            this.grpboxSource.TabStop = false;
            this.grpboxSource.Text = "Connection";
            this.grpboxSource.Enter += new System.EventHandler(this.grpboxSource_Enter);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Location = new System.Drawing.Point(8, 79);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(124, 16);
            this.label1.TabIndex = 7;
            this.label1.Text = "Input encoding:";
            // 
            // cmbboxInputEncoding
            // 
            this.cmbboxInputEncoding.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbboxInputEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbboxInputEncoding.FormattingEnabled = true;
            this.cmbboxInputEncoding.Location = new System.Drawing.Point(6, 98);
            this.cmbboxInputEncoding.Name = "cmbboxInputEncoding";
            this.cmbboxInputEncoding.Size = new System.Drawing.Size(152, 21);
            this.cmbboxInputEncoding.TabIndex = 6;
            this.cmbboxInputEncoding.SelectedIndexChanged += new System.EventHandler(this.cmbboxInputEncoding_SelectedIndexChanged);
            // 
            // btnSrcSelectFile
            // 
            this.btnSrcSelectFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSrcSelectFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSrcSelectFile.Location = new System.Drawing.Point(164, 53);
            this.btnSrcSelectFile.Name = "btnSrcSelectFile";
            this.btnSrcSelectFile.Size = new System.Drawing.Size(42, 24);
            this.btnSrcSelectFile.TabIndex = 4;
            this.btnSrcSelectFile.Text = "...";
            this.btnSrcSelectFile.Click += new System.EventHandler(this.btnSrcSelectFile_Click);
            // 
            // sourceTableLayerSelector
            // 
            this.sourceTableLayerSelector.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sourceTableLayerSelector.Location = new System.Drawing.Point(6, 56);
            this.sourceTableLayerSelector.Name = "sourceTableLayerSelector";
            this.sourceTableLayerSelector.Size = new System.Drawing.Size(152, 21);
            this.sourceTableLayerSelector.Sorted = true;
            this.sourceTableLayerSelector.TabIndex = 3;
            this.sourceTableLayerSelector.SelectedIndexChanged += new System.EventHandler(this.sourceTableLayerSelectorValue_SelectedIndexChanged);
            this.sourceTableLayerSelector.TextChanged += new System.EventHandler(this.sourceTableLayerSelectorValue_TextChanged);
            this.sourceTableLayerSelector.Leave += new System.EventHandler(this.sourceTableLayerSelectorValue_SelectedIndexChanged);
            // 
            // grpboxOutput
            // 
            this.grpboxOutput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpboxOutput.Controls.Add(this.destinationTableLayerSelector);
            this.grpboxOutput.Controls.Add(this.cmbboxDestCons);
            this.grpboxOutput.Controls.Add(this.lblDestText);
            this.grpboxOutput.Controls.Add(this.destinationTableLayer);
            this.grpboxOutput.Controls.Add(this.btnDestTestCon);
            this.grpboxOutput.Controls.Add(this.btnDestSelectFile);
            this.grpboxOutput.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpboxOutput.Location = new System.Drawing.Point(0, 0);
            this.grpboxOutput.Name = "grpboxOutput";
            this.grpboxOutput.Size = new System.Drawing.Size(405, 88);
            this.grpboxOutput.TabIndex = 0;
            this.grpboxOutput.TabStop = false;
            this.grpboxOutput.Text = "Output";
            // 
            // destinationTableLayerSelector
            // 
            this.destinationTableLayerSelector.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.destinationTableLayerSelector.Location = new System.Drawing.Point(6, 56);
            this.destinationTableLayerSelector.Name = "destinationTableLayerSelector";
            this.destinationTableLayerSelector.Size = new System.Drawing.Size(393, 21);
            this.destinationTableLayerSelector.Sorted = true;
            this.destinationTableLayerSelector.TabIndex = 3;
            this.destinationTableLayerSelector.SelectedIndexChanged += new System.EventHandler(this.destinationTableLayerSelector_SelectedIndexChanged);
            this.destinationTableLayerSelector.TextChanged += new System.EventHandler(this.destinationTableLayerSelector_TextChanged);
            this.destinationTableLayerSelector.Leave += new System.EventHandler(this.destinationTableLayerSelector_SelectedIndexChanged);
            // 
            // cmbboxDestCons
            // 
            this.cmbboxDestCons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbboxDestCons.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbboxDestCons.Location = new System.Drawing.Point(6, 16);
            this.cmbboxDestCons.Name = "cmbboxDestCons";
            this.cmbboxDestCons.Size = new System.Drawing.Size(393, 21);
            this.cmbboxDestCons.TabIndex = 0;
            this.cmbboxDestCons.SelectedIndexChanged += new System.EventHandler(this.cmbboxDestCons_SelectedIndexChanged);
            // 
            // lblDestText
            // 
            this.lblDestText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDestText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDestText.Location = new System.Drawing.Point(8, 40);
            this.lblDestText.Name = "lblDestText";
            this.lblDestText.Size = new System.Drawing.Size(498, 16);
            this.lblDestText.TabIndex = 1;
            this.lblDestText.Text = "Table:";
            // 
            // destinationTableLayer
            // 
            this.destinationTableLayer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.destinationTableLayer.Location = new System.Drawing.Point(6, 56);
            this.destinationTableLayer.Name = "destinationTableLayer";
            this.destinationTableLayer.Size = new System.Drawing.Size(393, 20);
            this.destinationTableLayer.TabIndex = 2;
            this.destinationTableLayer.TextChanged += new System.EventHandler(this.txtboxDestValue_TextChanged);
            // 
            // btnDestTestCon
            // 
            this.btnDestTestCon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDestTestCon.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnDestTestCon.Location = new System.Drawing.Point(544, 56);
            this.btnDestTestCon.Name = "btnDestTestCon";
            this.btnDestTestCon.Size = new System.Drawing.Size(40, 24);
            this.btnDestTestCon.TabIndex = 5;
            this.btnDestTestCon.Text = "Test";
            this.btnDestTestCon.Click += new System.EventHandler(this.btnDestTestCon_Click);
            // 
            // btnDestSelectFile
            // 
            this.btnDestSelectFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDestSelectFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnDestSelectFile.Location = new System.Drawing.Point(544, 56);
            this.btnDestSelectFile.Name = "btnDestSelectFile";
            this.btnDestSelectFile.Size = new System.Drawing.Size(40, 24);
            this.btnDestSelectFile.TabIndex = 4;
            this.btnDestSelectFile.Text = "...";
            this.btnDestSelectFile.Click += new System.EventHandler(this.btnDestSelectFile_Click);
            // 
            // chkboxSkipFailures
            // 
            this.chkboxSkipFailures.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkboxSkipFailures.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkboxSkipFailures.Location = new System.Drawing.Point(254, 104);
            this.chkboxSkipFailures.Name = "chkboxSkipFailures";
            this.chkboxSkipFailures.Size = new System.Drawing.Size(96, 24);
            this.chkboxSkipFailures.TabIndex = 6;
            this.chkboxSkipFailures.Text = "Skip Failures";
            this.chkboxSkipFailures.CheckedChanged += new System.EventHandler(this.chkboxSkipFailures_CheckedChanged);
           
            // 
            // chkboxForceGeometry
            // 
            this.chkboxForceGeometry.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkboxForceGeometry.Location = new System.Drawing.Point(200, 14);
            this.chkboxForceGeometry.Name = "chkboxForceGeometry";
            this.chkboxForceGeometry.Size = new System.Drawing.Size(104, 24);
            this.chkboxForceGeometry.TabIndex = 1;
            this.chkboxForceGeometry.Text = "Force Geometry:";
            this.chkboxForceGeometry.CheckedChanged += new System.EventHandler(this.chkboxForceGeometry_CheckedChanged);
            // 
            // chkboxProjectionBNG
            // 
            this.chkboxProjectionBNG.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkboxProjectionBNG.Location = new System.Drawing.Point(8, 14);
            this.chkboxProjectionBNG.Name = "chkboxProjectionBNG";
            this.chkboxProjectionBNG.Size = new System.Drawing.Size(184, 24);
            this.chkboxProjectionBNG.TabIndex = 0;
            this.chkboxProjectionBNG.Text = "Projection as British National Grid";
            this.chkboxProjectionBNG.CheckedChanged += new System.EventHandler(this.chkboxProjectionBNG_CheckedChanged);
            // 
            // txtboxSQLStatement
            // 
            this.txtboxSQLStatement.Location = new System.Drawing.Point(112, 16);
            this.txtboxSQLStatement.Multiline = true;
            this.txtboxSQLStatement.Name = "txtboxSQLStatement";
            this.txtboxSQLStatement.Size = new System.Drawing.Size(24, 16);
            this.txtboxSQLStatement.TabIndex = 1;
            this.txtboxSQLStatement.TextChanged += new System.EventHandler(this.txtboxSQLStatement_TextChanged);
            // 
            // chkboxSqlStatement
            // 
            this.chkboxSqlStatement.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkboxSqlStatement.Location = new System.Drawing.Point(16, 16);
            this.chkboxSqlStatement.Name = "chkboxSqlStatement";
            this.chkboxSqlStatement.Size = new System.Drawing.Size(96, 16);
            this.chkboxSqlStatement.TabIndex = 0;
            this.chkboxSqlStatement.Text = "SQL statement";
            this.chkboxSqlStatement.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.chkboxSqlStatement.CheckedChanged += new System.EventHandler(this.chkboxSqlStatement_CheckedChanged);
            
            // 
            // chkboxExpertMode
            // 
            this.chkboxExpertMode.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkboxExpertMode.Location = new System.Drawing.Point(8, 16);
            this.chkboxExpertMode.Name = "chkboxExpertMode";
            this.chkboxExpertMode.Size = new System.Drawing.Size(280, 16);
            this.chkboxExpertMode.TabIndex = 0;
            this.chkboxExpertMode.Text = "Show expert mode";
            this.chkboxExpertMode.CheckedChanged += new System.EventHandler(this.chkboxExpertMode_CheckedChanged);
            // 
            // txtboxGeneratedOGR
            // 
            this.txtboxGeneratedOGR.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtboxGeneratedOGR.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtboxGeneratedOGR.Location = new System.Drawing.Point(8, 32);
            this.txtboxGeneratedOGR.Multiline = true;
            this.txtboxGeneratedOGR.Name = "txtboxGeneratedOGR";
            this.txtboxGeneratedOGR.ReadOnly = true;
            this.txtboxGeneratedOGR.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtboxGeneratedOGR.Size = new System.Drawing.Size(610, 64);
            this.txtboxGeneratedOGR.TabIndex = 1;
            // 
            // txtboxAdditional
            // 
            this.txtboxAdditional.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtboxAdditional.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtboxAdditional.Location = new System.Drawing.Point(8, 112);
            this.txtboxAdditional.Multiline = true;
            this.txtboxAdditional.Name = "txtboxAdditional";
            this.txtboxAdditional.Size = new System.Drawing.Size(610, 40);
            this.txtboxAdditional.TabIndex = 3;
            this.txtboxAdditional.TextChanged += new System.EventHandler(this.txtboxAdditional_TextChanged);
            // 
            // lblAdditional
            // 
            this.lblAdditional.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblAdditional.Location = new System.Drawing.Point(8, 96);
            this.lblAdditional.Name = "lblAdditional";
            this.lblAdditional.Size = new System.Drawing.Size(120, 16);
            this.lblAdditional.TabIndex = 2;
            this.lblAdditional.Text = "Additional parameters:";
           
            // 
            // cmbboxGeometry
            // 
            this.cmbboxGeometry.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbboxGeometry.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbboxGeometry.Location = new System.Drawing.Point(304, 16);
            this.cmbboxGeometry.Name = "cmbboxGeometry";
            this.cmbboxGeometry.Size = new System.Drawing.Size(308, 21);
            this.cmbboxGeometry.TabIndex = 2;
            this.cmbboxGeometry.SelectedIndexChanged += new System.EventHandler(this.cmbboxGeometry_SelectedIndexChanged);
            // 
            // btnTestTask
            // 
            this.btnTestTask.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTestTask.Location = new System.Drawing.Point(8, 491);
            this.btnTestTask.Name = "btnTestTask";
            this.btnTestTask.Size = new System.Drawing.Size(112, 24);
            this.btnTestTask.TabIndex = 4;
            this.btnTestTask.Text = "Test Task";
            this.btnTestTask.Visible = false;
            this.btnTestTask.Click += new System.EventHandler(this.btnTestTask_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.splitter1);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Location = new System.Drawing.Point(0, 83);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(642, 129);
            this.panel1.TabIndex = 1;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.grpboxOutput);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(227, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(415, 129);
            this.panel3.TabIndex = 2;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(224, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 129);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.grpboxSource);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(224, 129);
            this.panel2.TabIndex = 0;
            // 
            // groupOptions
            // 
            this.groupOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupOptions.Controls.Add(this.chkboxPreserveCase);
            this.groupOptions.Controls.Add(this.chkboxLegacyGeometryColumnName);
            this.groupOptions.Controls.Add(this.grpboxAction);
            this.groupOptions.Controls.Add(this.chkboxForceGeometry);
            this.groupOptions.Controls.Add(this.chkboxProjectionBNG);
            this.groupOptions.Controls.Add(this.cmbboxGeometry);
            this.groupOptions.Controls.Add(this.chkboxSkipFailures);
            this.groupOptions.Controls.Add(this.txtboxWhereStatement);
            this.groupOptions.Controls.Add(this.chkboxWhereStatement);
            this.groupOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupOptions.Location = new System.Drawing.Point(12, 218);
            this.groupOptions.Name = "groupOptions";
            this.groupOptions.Size = new System.Drawing.Size(620, 144);
            this.groupOptions.TabIndex = 2;
            this.groupOptions.TabStop = false;
            this.groupOptions.Text = "Options";
      
            // 
            // chkboxLegacyGeometryColumnName
            // 
            this.chkboxLegacyGeometryColumnName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkboxLegacyGeometryColumnName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkboxLegacyGeometryColumnName.Location = new System.Drawing.Point(341, 104);
            this.chkboxLegacyGeometryColumnName.Name = "chkboxLegacyGeometryColumnName";
            this.chkboxLegacyGeometryColumnName.Size = new System.Drawing.Size(186, 24);
            this.chkboxLegacyGeometryColumnName.TabIndex = 7;
            this.chkboxLegacyGeometryColumnName.Text = "Legacy Geometry Column Name";
            this.chkboxLegacyGeometryColumnName.CheckedChanged += new System.EventHandler(this.chkboxLegacyGeometryColumnName_CheckedChanged);
            // 
            // grpboxAction
            // 
            this.grpboxAction.Controls.Add(this.rbOverwrite);
            this.grpboxAction.Controls.Add(this.rbAppend);
            this.grpboxAction.Location = new System.Drawing.Point(8, 96);
            this.grpboxAction.Name = "grpboxAction";
            this.grpboxAction.Size = new System.Drawing.Size(240, 40);
            this.grpboxAction.TabIndex = 5;
            this.grpboxAction.TabStop = false;
            this.grpboxAction.Text = "Action";
            // 
            // rbOverwrite
            // 
            this.rbOverwrite.Location = new System.Drawing.Point(8, 16);
            this.rbOverwrite.Name = "rbOverwrite";
            this.rbOverwrite.Size = new System.Drawing.Size(120, 16);
            this.rbOverwrite.TabIndex = 0;
            this.rbOverwrite.Text = "Overwrite layer";
            this.rbOverwrite.CheckedChanged += new System.EventHandler(this.rbs_CheckedChanged);
            // 
            // rbAppend
            // 
            this.rbAppend.Location = new System.Drawing.Point(128, 16);
            this.rbAppend.Name = "rbAppend";
            this.rbAppend.Size = new System.Drawing.Size(104, 16);
            this.rbAppend.TabIndex = 1;
            this.rbAppend.Text = "Append to layer";
            this.rbAppend.CheckedChanged += new System.EventHandler(this.rbs_CheckedChanged);
            // 
            // txtboxWhereStatement
            // 
            this.txtboxWhereStatement.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtboxWhereStatement.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtboxWhereStatement.Location = new System.Drawing.Point(80, 40);
            this.txtboxWhereStatement.Multiline = true;
            this.txtboxWhereStatement.Name = "txtboxWhereStatement";
            this.txtboxWhereStatement.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtboxWhereStatement.Size = new System.Drawing.Size(532, 56);
            this.txtboxWhereStatement.TabIndex = 4;
            this.txtboxWhereStatement.TextChanged += new System.EventHandler(this.txtboxWhereStatement_TextChanged);
            // 
            // chkboxWhereStatement
            // 
            this.chkboxWhereStatement.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkboxWhereStatement.Location = new System.Drawing.Point(8, 40);
            this.chkboxWhereStatement.Name = "chkboxWhereStatement";
            this.chkboxWhereStatement.Size = new System.Drawing.Size(72, 32);
            this.chkboxWhereStatement.TabIndex = 3;
            this.chkboxWhereStatement.Text = "WHERE statement";
            this.chkboxWhereStatement.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.chkboxWhereStatement.CheckedChanged += new System.EventHandler(this.chkboxWhereStatement_CheckedChanged);
           
            // 
            // groupExpert
            // 
            this.groupExpert.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupExpert.Controls.Add(this.txtboxGeneratedOGR);
            this.groupExpert.Controls.Add(this.txtboxAdditional);
            this.groupExpert.Controls.Add(this.lblAdditional);
            this.groupExpert.Controls.Add(this.chkboxExpertMode);
            this.groupExpert.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupExpert.Location = new System.Drawing.Point(8, 371);
            this.groupExpert.Name = "groupExpert";
            this.groupExpert.Size = new System.Drawing.Size(626, 160);
            this.groupExpert.TabIndex = 3;
            this.groupExpert.TabStop = false;
            this.groupExpert.Text = "Expert mode";
           
            // 
            // lblDisplayName
            // 
            this.lblDisplayName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDisplayName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDisplayName.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold);
            this.lblDisplayName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDisplayName.Location = new System.Drawing.Point(48, 8);
            this.lblDisplayName.Name = "lblDisplayName";
            this.lblDisplayName.Size = new System.Drawing.Size(586, 32);
            this.lblDisplayName.TabIndex = 0;
            this.lblDisplayName.Text = "Task";
            this.lblDisplayName.UseMnemonic = false;
            // 
            // pictureBox4
            // 
            this.pictureBox4.Location = new System.Drawing.Point(8, 8);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(38, 38);
            this.pictureBox4.TabIndex = 5;
            this.pictureBox4.TabStop = false;
            // 
            // groupDissapeared
            // 
            this.groupDissapeared.Controls.Add(this.txtboxSQLStatement);
            this.groupDissapeared.Controls.Add(this.chkboxSqlStatement);
            this.groupDissapeared.Enabled = false;
            this.groupDissapeared.Location = new System.Drawing.Point(304, 491);
            this.groupDissapeared.Name = "groupDissapeared";
            this.groupDissapeared.Size = new System.Drawing.Size(160, 40);
            this.groupDissapeared.TabIndex = 5;
            this.groupDissapeared.TabStop = false;
            this.groupDissapeared.Text = "Disappeared";
            this.groupDissapeared.Visible = false;
            // 
            // btnRunTask
            // 
            this.btnRunTask.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRunTask.Image = global::Obridor.Workflow.Studio.Properties.Resources.Media_Player_32px;
            this.btnRunTask.Location = new System.Drawing.Point(598, 45);
            this.btnRunTask.Name = "btnRunTask";
            this.btnRunTask.Size = new System.Drawing.Size(36, 36);
            this.btnRunTask.TabIndex = 7;
            this.btnRunTask.UseVisualStyleBackColor = true;
            this.btnRunTask.Click += new System.EventHandler(this.btnRunTask_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(12, 57);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(38, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Name:";
            
            // 
            // chkboxPreserveCase
            // 
            this.chkboxPreserveCase.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkboxPreserveCase.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkboxPreserveCase.Location = new System.Drawing.Point(516, 104);
            this.chkboxPreserveCase.Name = "chkboxPreserveCase";
            this.chkboxPreserveCase.Size = new System.Drawing.Size(96, 24);
            this.chkboxPreserveCase.TabIndex = 8;
            this.chkboxPreserveCase.Text = "Preserve Case";
            this.chkboxPreserveCase.CheckedChanged += new System.EventHandler(this.chkboxPreserveCase_CheckedChanged);
            // 
            // FormTaskSDT
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(644, 528);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnRunTask);
            this.Controls.Add(this.txtboxTaskName);
            this.Controls.Add(this.groupDissapeared);
            this.Controls.Add(this.lblDisplayName);
            this.Controls.Add(this.pictureBox4);
            this.Controls.Add(this.groupExpert);
            this.Controls.Add(this.groupOptions);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnTestTask);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormTaskSDT";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Spatial Data Transform Task";
            this.Resize += new System.EventHandler(this.FormTaskSDT_Resize);
            this.grpboxSource.ResumeLayout(false);
            this.grpboxSource.PerformLayout();
            this.grpboxOutput.ResumeLayout(false);
            this.grpboxOutput.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.groupOptions.ResumeLayout(false);
            this.groupOptions.PerformLayout();
            this.grpboxAction.ResumeLayout(false);
            this.groupExpert.ResumeLayout(false);
            this.groupExpert.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.groupDissapeared.ResumeLayout(false);
            this.groupDissapeared.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Update the path to the nls file
        /// </summary>
        /// <value>The NLS options filename.</value>
        public string nltOptionsFilename { set { GetGeometryOptions(value); } }
        

        /// <summary>
        /// Update the ogr directory
        /// </summary>
        /// <value>The ogr directory.</value>
        public string OgrDirectory { set { _ogrUtils = new OgrUtils(value); } }

        /// <summary>
        /// Stores the list reference as given, without copying it. Initialize fills
        /// cmbboxInputEncoding from this list, so it must be set before Initialize for any
        /// encodings to appear.
        /// </summary>
        public List<string> InputEncodingFormats { set { _InputEncodingFormats = value; } }

        /// <summary>
        /// Update the ogrutils error config
        /// </summary>
        /// <value>The ogr error config.</value>
        public string OgrErrorConfig
        {
            set { 
                // OgrDirectory is the only place an OgrUtils is created. Setting this before
                // OgrDirectory logs an error and drops the value, while the other Ogr setters
                // below skip silently in the same case.
                if(_ogrUtils == null)
                {
                    logger.Error("Attempting to set ErrorConfig on null OgrUtils");
                    return;
                }
                // Stored on the current OgrUtils only. Setting OgrDirectory again creates a fresh
                // OgrUtils, which loses this value and the GDal, proj, gdalcore and shptree
                // settings, so they must be set again after it.
                _ogrUtils.ErrorConfig = value;
            }
        }
        /// <summary>
        /// Set the GDal Data Directory.
        /// </summary>
        /// <value>The ogr g dal data directory.</value>
        public string OgrGDalDataDirectory { set { if (_ogrUtils != null) { _ogrUtils.GDalData = value; } } }

        /// <summary>
        /// Set the directory of the proj libraries
        /// </summary>
        /// <value>The ogr proj lib directory.</value>
        public string OgrProjLibDirectory { set { if (_ogrUtils != null) { _ogrUtils.ProjLib = value; } } }

        /// <summary>
        /// Sets the location of the 'gdalcore' directory that holds all the GDal plugin libraries. If not set then GDal cannot load additional plugins, i.e. ESRI File Geodatabase and HTTP support.
        /// </summary>
        /// <value>The GDal plugins directory.</value>
        public string GdalCoreDirectory { set { if (_ogrUtils != null) { _ogrUtils.GdalCore = value; } } }

        /// <summary>
        /// Set the path to the Shp tree application
        /// </summary>
        /// <value>The shptree directory.</value>
        public string ShptreeDirectory { set { if (_ogrUtils != null) { _ogrUtils.ShptreeDir = value; } } }

        /// <summary>
        /// Initialize the form
        /// </summary>
        public override void Initialize()
        {
            // The flag stays raised for the whole reset, so the CheckedChanged and TextChanged
            // events fired by these assignments do not write into _sdttask or call SetDirtyTag.
            // _sdttask may still be null or may belong to the previous task at this point.
            IgnoreChanges = true;
            txtboxTaskName.Text = string.Empty;
            cmbboxSrcCons.Items.Clear();
            sourceTableLayer.Text = string.Empty;
            sourceTableLayerSelector.Text = string.Empty;
            cmbboxDestCons.Items.Clear();
            destinationTableLayer.Text = string.Empty;
            destinationTableLayerSelector.Text = string.Empty;
            chkboxExpertMode.Checked = false;
            chkboxForceGeometry.Checked = false;
            chkboxProjectionBNG.Checked = false;
            // Preserve Case is the only option ticked by default. Expert mode, force geometry,
            // projection, legacy column name, skip failures, SQL and WHERE are all cleared.
            chkboxPreserveCase.Checked = true;
            chkboxLegacyGeometryColumnName.Checked = false;
            chkboxSkipFailures.Checked = false;
            chkboxSqlStatement.Checked = false;
            chkboxWhereStatement.Checked = false;
            cmbboxGeometry.Enabled = false;
            txtboxSQLStatement.Enabled = false;
            txtboxWhereStatement.Enabled = false;
            txtboxAdditional.Enabled = false;
            // Emptying the geometry list here means it must be refilled afterwards. Setting
            // nltOptionsFilename again repopulates it from the cached saNltOptions once the file
            // has been read successfully.
            cmbboxGeometry.Items.Clear();
            txtboxSQLStatement.Text = string.Empty;
            txtboxWhereStatement.Text = string.Empty;
            txtboxAdditional.Text = string.Empty;
            txtboxGeneratedOGR.Text = string.Empty;
            // Overwrite is the default action, which matches the _ogrUtils.Overwrite = true reset
            // below.
            rbOverwrite.Checked = true;

            //Clear combobox options and set to the default values.
            cmbboxInputEncoding.Items.Clear();
            // The encoding list is rebuilt from _InputEncodingFormats each time. With an empty
            // list nothing is selected and the box stays blank.
            foreach (string encoding in _InputEncodingFormats)
            {
                cmbboxInputEncoding.Items.Add(encoding);
            }

            if (cmbboxInputEncoding.Items.Count > 0)
            {
                cmbboxInputEncoding.SelectedIndex = 0;
                cmbboxInputEncoding.Text = cmbboxInputEncoding.SelectedItem.ToString();
            }

            // Changes are accepted again from here. The reset below assigns OgrUtils properties
            // directly and touches no controls, so no handler runs during it.
            IgnoreChanges = false;
            if (_ogrUtils != null)
            {
                // Blanks the connection, name, format and option fields, so a previous task's
                // values cannot carry into the next command string. PreserveCase and
                // SDTInputFileEncoding are not reset here; UpdateOgrUtils sets them when a task is
                // filled in.
                _ogrUtils.AdditionalParams = string.Empty;
                _ogrUtils.DestConnection = string.Empty;
                _ogrUtils.DestFormat = string.Empty;
                _ogrUtils.DestIsFileBased = false;
                _ogrUtils.DestName = string.Empty;
                _ogrUtils.ForceGeometry = string.Empty;
                _ogrUtils.NewLayerName = string.Empty;
                _ogrUtils.ProjectionBNG = string.Empty;
                _ogrUtils.GeometryColumnName = string.Empty;
                _ogrUtils.SkipFailures = false;
                _ogrUtils.SourceConnection = string.Empty;
                _ogrUtils.SourceIsFileBased = false;
                _ogrUtils.SourceName = string.Empty;
                _ogrUtils.SourceType = string.Empty;
                _ogrUtils.SQLStatement = string.Empty;
                _ogrUtils.WhereStatement = string.Empty;
                _ogrUtils.Overwrite = true;
            }
        }

        /// <summary>
        /// After a test run on the GDal connection this allows the refreshed table/file/feature list to reload into the source and destination tables/file/feature comboboxes.
        /// </summary>
        /// <param name="cmbox">The CMBOX.</param>
        /// <param name="tables">The tables.</param>
        private void DoFillTablesFromConnection(ComboBox cmbox, OGRTables tables)
        {
            // The combobox is cleared first, so a refill replaces the list rather than appending
            // to it. Each entry is the table's ToConciseString text, and that is the text later
            // copied into SourceValue or DestValue when an entry is picked.
            cmbox.Items.Clear();
            foreach (OGRTable o in tables)
            {
                cmbox.Items.Add(o.ToConciseString());
            }
        }

        /// <summary>
        /// Update the options for the source value depending on the source connection type
        /// </summary>
        /// <param name="sType">Connection type (DBCon, FileCon, Unknown)</param>
        private void UpdateSourceValueSettings(string sType)
        {
            // The type is compared exactly and case-sensitively. Any other value, including the
            // empty string FillInForm passes for a null connection, takes the last branch and
            // hides every value control.
            if (sType == "DBCon")
            {
                lblSrcText.Text = "Table:";
                btnSrcSelectFile.Visible = false;
                btnSrcTestCon.Visible = true;
                // The textbox and the selector overlap at the same spot, so only one is shown at a
                // time. Their TextChanged handlers mirror each other's text, so the task value is
                // the same whichever one is edited.
                sourceTableLayer.Visible = false;
                sourceTableLayerSelector.Visible = true;

                // Tables are fetched only when the connection's cached list is empty, so switching
                // back to a connection reuses its earlier list. A connection that really has no
                // tables is queried again on every switch.
                if (_sdttask.SourceConnection.Tables.Count == 0)
                {
                    _sdttask.SourceConnection.Tables.Clear();
                    _sdttask.SourceConnection.Tables = OGRTables.GetTables(_ogrUtils, _sdttask.SourceConnection.FormattedOutput);
                }

                DoFillTablesFromConnection(sourceTableLayerSelector, _sdttask.SourceConnection.Tables);
            }
            else if (sType == "FileCon")
            {
                lblSrcText.Text = "Filename:";
                btnSrcSelectFile.Visible = true;
                btnSrcTestCon.Visible = false;
                sourceTableLayer.Visible = true;
                sourceTableLayerSelector.Visible = false;
            }
            else
            {
                lblSrcText.Text = "Unknown Connection Type";
                btnSrcSelectFile.Visible = false;
                btnSrcTestCon.Visible = false;
                sourceTableLayer.Visible = false;
                sourceTableLayerSelector.Visible = false;
            }
        }

        /// <summary>
        /// Update the options for the destination value depending on the destination connection type
        /// </summary>
        /// <param name="sType">Connection type (DBCon, FileCon, Unknown)</param>
        private void UpdateDestValueSettings(string sType)
        {
            if (sType == "DBCon")
            {
                lblDestText.Text = "Table:";
                btnDestSelectFile.Visible = false;
                btnDestTestCon.Visible = true;
                destinationTableLayer.Visible = false;
                destinationTableLayerSelector.Visible = true;
                // A database destination makes Preserve Case and the overwrite/append choice
                // available. The FileCon branch below turns both off again.
                chkboxPreserveCase.Enabled = true;
                grpboxAction.Enabled = true;

                if (_sdttask.DestConnection.Tables.Count == 0)
                {
                    _sdttask.DestConnection.Tables.Clear();
                    _sdttask.DestConnection.Tables = OGRTables.GetTables(_ogrUtils, _sdttask.DestConnection.FormattedOutput);
                }
                
                // Only tables whose Schema is not public, compared ignoring case, are offered as
                // destinations; the full list stays cached on the connection. Example: a table in
                // schema PUBLIC is dropped, while one in schema work is kept.
                OGRTables ogrNoPgTables = new OGRTables();
                foreach(OGRTable ogrTable in _sdttask.DestConnection.Tables)
                {
                    if (!ogrTable.Schema.Equals("public", StringComparison.OrdinalIgnoreCase))
                    {
                        ogrNoPgTables.Add(ogrTable);
                    }
                }
                
                DoFillTablesFromConnection(destinationTableLayerSelector, ogrNoPgTables);
            }
            else if (sType == "FileCon")
            {
                lblDestText.Text = "Filename:";
                btnDestSelectFile.Visible = true;
                btnDestTestCon.Visible = false;
                destinationTableLayer.Visible = true;
                destinationTableLayerSelector.Visible = false;
                // A file destination always uses Overwrite. The action group is disabled and
                // rbOverwrite is checked, which outside IgnoreChanges also runs rbs_CheckedChanged
                // and sets the task's bOverwrite and OgrUtils.Overwrite to true.
                chkboxPreserveCase.Enabled = false;
                grpboxAction.Enabled = false;
                rbOverwrite.Checked = true;
            }
            else
            {
                lblDestText.Text = "Unknown Connection Type";
                btnDestSelectFile.Visible = false;
                btnDestTestCon.Visible = false;
                destinationTableLayer.Visible = false;
                destinationTableLayerSelector.Visible = false;
            }
           
        }

        /// <summary>
        /// Update the OGrUtils with the relevant information from the task.
        /// </summary>
        private void UpdateOgrUtils()
        {
            // Copies the whole task state into OgrUtils in one pass. FillInForm calls it last,
            // because the per-control handlers were suppressed by IgnoreChanges while the form was
            // being filled.
            if (_ogrUtils != null)
            {
                // Connection settings are copied only for a side whose connection name was found.
                // For an unknown connection, OgrUtils keeps the values it already held, while
                // SourceName is refreshed in every case.
                if (_bSourceValid)
                {
                    _ogrUtils.SourceConnection = _sdttask.SourceConnection.FormattedOutput;
                    _ogrUtils.SourceIsFileBased = _sdttask.SourceConnection.Type.Equals("FileCon");
                    _ogrUtils.SourceType = _sdttask.SourceConnection.FormatName;
                }
                _ogrUtils.SourceName = _sdttask.SourceValue;

                if (_bDestValid)
                {
                    _ogrUtils.DestConnection = _sdttask.DestConnection.FormattedOutput;
                    _ogrUtils.DestFormat = _sdttask.DestConnection.FormatName;
                }

                // The destination target is mapped only when both sides are valid. A file
                // destination goes into DestName with NewLayerName empty, and a database
                // destination goes into NewLayerName with DestName empty, as the console runs it.
                if (_bSourceValid && _bDestValid)
                {
                    _ogrUtils.DestIsFileBased = _sdttask.DestConnection.Type.Equals("FileCon");
                    if (_ogrUtils.DestIsFileBased)
                    {
                        _ogrUtils.DestName = _sdttask.DestValue;
                        _ogrUtils.NewLayerName = string.Empty;
                    }
                    else
                    {
                        _ogrUtils.DestName = string.Empty;
                        _ogrUtils.NewLayerName = _sdttask.DestValue;
                    }
                }

                _ogrUtils.SkipFailures = _sdttask.bSkipFailures;
                _ogrUtils.PreserveCase = _sdttask.bPreserveCase;
                // The flag becomes a command-line fragment, -a_srs with EPSG:27700, including its
                // leading space. The same literal appears in chkboxProjectionBNG_CheckedChanged,
                // so a change to one must be made in the other as well.
                if (_sdttask.bProjectionBNG)
                {
                    _ogrUtils.ProjectionBNG = " -a_srs \"EPSG:27700\"";
                }
                else
                {
                    _ogrUtils.ProjectionBNG = string.Empty;
                }

                // Turns the flag into the -lco GEOMETRY_NAME=wkb_geometry fragment, with a leading
                // space. chkboxLegacyGeometryColumnName_CheckedChanged uses the identical literal,
                // so the two must stay in step.
                if (_sdttask.bLegacyGeometryColumnName)
                {
                    _ogrUtils.GeometryColumnName = " -lco GEOMETRY_NAME=wkb_geometry";
                }
                else
                {
                    _ogrUtils.GeometryColumnName = string.Empty;
                }

                // When the stored geometry was not among the loaded options,
                // OgrUtils.ForceGeometry is left untouched. The unknown name then never reaches
                // the command, and the previous value remains.
                if (_bGeometryValid)
                {
                    if (_sdttask.bForceGeometry)
                    {
                        _ogrUtils.ForceGeometry = _sdttask.ForceGeometry;
                    }
                    else
                    {
                        _ogrUtils.ForceGeometry = string.Empty;
                    }
                }

                // OgrUtils.SQLStatement is only assigned when the use flag is on. When the flag is
                // off it is not cleared here, so it keeps the empty value from Initialize or
                // whatever a handler last set.
                if (_sdttask.bUseSQLStatement)
                {
                    _ogrUtils.SQLStatement = _sdttask.SQLStatement;
                }

                // The where statement follows the same rule.
                if (_sdttask.bUseWhereStatement)
                {
                    _ogrUtils.WhereStatement = _sdttask.WhereStatement;
                }
                
                // Additional parameters are copied whether or not expert mode is ticked, so text
                // saved with the task still reaches the command.
                _ogrUtils.AdditionalParams = _sdttask.AdditionalParams;

                // Add the task's input encoding as an instruction on the SDT's OGRUtils config
                _ogrUtils.SDTInputFileEncoding = _sdttask.InputEncoding;

                // Overwrite is taken from the task flag, not read from the radio buttons.
                _ogrUtils.Overwrite = _sdttask.bOverwrite;
            }   
        }

        /// <summary>
        /// Fill the form in with the task.
        /// </summary>
        /// <param name="sdttask">The task.</param>
        /// <param name="Tasks">The collection that the task resides in.</param>
        /// <param name="img">The image</param>
        public void FillInForm(SDTTask sdttask, TaskCollection Tasks, Image img)
        {
                // Everything up to UpdateOgrUtils runs with IgnoreChanges raised. Setting
                // SelectedIndex, Text and Checked therefore fires no handler, and the task and
                // OgrUtils are updated explicitly instead.
                IgnoreChanges = true;
                pictureBox4.Image = img;
                _Tasks = Tasks;
                _sdttask = sdttask;
                // With a null task the controls are left as they were; only the icon and the
                // collection are stored.
                if (_sdttask != null)
                {
                    // RenameTask uses _sOriginalTaskName as the key into Job.myTaskList and as the
                    // baseline for detecting a rename, so it must be taken from the task before
                    // any editing.
                    _sOriginalTaskName = _sdttask.Name;
                    txtboxTaskName.Text = _sdttask.Name;
                    // RefreshDisplay reads tnSelected.Parent, so the caller must have set the tree
                    // node before filling the form.
                    RefreshDisplay();

                    //Source bits
                    int pos;
                    // A task without a source connection name is given the first listed
                    // connection, and that choice is written to the task. Connections must
                    // therefore be added with AddSourceConnection before FillInForm. With an empty
                    // list the task stays unset.
                    if (_sdttask.SourceConnectionName == "")
                    {
                        if (cmbboxSrcCons.Items.Count > 0)
                        {
                            string sSrcDefault = cmbboxSrcCons.Items[0].ToString();
                            _sdttask.SourceConnectionName = sSrcDefault;
                            _sdttask.SourceConnection = _sdttask.UpdateConnection(sSrcDefault);
                            cmbboxSrcCons.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        // A name that is no longer listed is shown as a placeholder and remembered
                        // in _sInvalidSource. Example: Roads becomes the item UNKNOWN CONNECTION
                        // <Roads>, and selecting it later writes Roads back to the task rather
                        // than the placeholder text.
                        pos = cmbboxSrcCons.FindStringExact(_sdttask.SourceConnectionName);
                        if (pos < 0)
                        {
                            _bSourceValid = false;
                            _sInvalidSource = _sdttask.SourceConnectionName;
                            string s = "UNKNOWN CONNECTION <" + _sdttask.SourceConnectionName + ">";
                            cmbboxSrcCons.Items.Add(s);
                            // FindString returns the first item that starts with the placeholder
                            // text, which gives the index of the entry just appended.
                            pos = cmbboxSrcCons.FindString(s);
                        }
                        else if (_sdttask.SourceConnection != null)
                        {
                            _bSourceValid = true;
                        }
                        else
                        {
                            _bSourceValid = false;
                        }
                        cmbboxSrcCons.SelectedIndex = pos;
                    }

                    // A null connection is passed as an empty type, which hides all the source
                    // value controls.
                    UpdateSourceValueSettings(_sdttask.SourceConnection == null ? string.Empty : _sdttask.SourceConnection.Type);
                    // Both the textbox and the selector receive the value, because which of them
                    // is visible depends on the connection type just applied.
                    sourceTableLayer.Text = _sdttask.SourceValue;
                    sourceTableLayerSelector.Text = _sdttask.SourceValue;

                    //Destination bit
                    if (_sdttask.DestConnectionName == "")
                    {
                        // Destination defaulting follows the same rules as the source: item 0 for
                        // an unnamed connection, and a placeholder plus _sInvalidDest for an
                        // unlisted one.
                        if (cmbboxDestCons.Items.Count > 0)
                        {
                            string sDestDefault = cmbboxDestCons.Items[0].ToString();
                            _sdttask.DestConnectionName = sDestDefault;
                            _sdttask.DestConnection = _sdttask.UpdateConnection(sDestDefault);
                            cmbboxDestCons.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        pos = cmbboxDestCons.FindStringExact(_sdttask.DestConnectionName);
                        if (pos < 0)
                        {
                            _bDestValid = false;
                            _sInvalidDest = _sdttask.DestConnectionName;
                            string s = "UNKNOWN CONNECTION <" + _sdttask.DestConnectionName + ">";
                            cmbboxDestCons.Items.Add(s);
                            pos = cmbboxDestCons.FindString(s);
                        }
                        else if (_sdttask.DestConnection != null)
                        {
                            _bDestValid = true;
                        }
                        else
                        {
                            _bDestValid = false;
                        }
                        cmbboxDestCons.SelectedIndex = pos;
                    }

                    // Applies the destination type before the value is shown. For a file
                    // destination this also forces rbOverwrite, but the radio handler is
                    // suppressed, so the task's bOverwrite is not changed.
                    UpdateDestValueSettings(_sdttask.DestConnection == null ? string.Empty : _sdttask.DestConnection.Type);
                    destinationTableLayer.Text = _sdttask.DestValue;
                    destinationTableLayerSelector.Text = _sdttask.DestValue;

                // Default setting of tasks
                //rbs_CheckChanged is fired twice - once for overwrite and once for append
                if(_sdttask.bOverwrite)
                {
                    // Under IgnoreChanges the radio handlers do nothing, so only the buttons
                    // change here and the task flag stays as loaded.
                    rbOverwrite.Checked = true;
                }
                else
                {
                    rbAppend.Checked = true;
                }

                chkboxSkipFailures.Checked = _sdttask.bSkipFailures;
                chkboxPreserveCase.Checked = _sdttask.bPreserveCase;

                // The projection, legacy column, force geometry, SQL and WHERE boxes are only ever
                // ticked here, never cleared. A form refilled for another task relies on
                // Initialize having cleared them first.
                if (_sdttask.bProjectionBNG)
                {
                    chkboxProjectionBNG.Checked = true;
                }

                if (_sdttask.bLegacyGeometryColumnName)
                {
                    chkboxLegacyGeometryColumnName.Checked = true;
                }

                if (_sdttask.bForceGeometry)
                {
                    chkboxForceGeometry.Checked = true;
                    cmbboxGeometry.Enabled = true;
                    // The stored geometry is matched against the options loaded from the nlt file.
                    // Example: a value X that is not in the file becomes the item UNKNOWN GEOMETRY
                    // <X>, and _bGeometryValid becomes false, so UpdateOgrUtils keeps it out of
                    // OgrUtils.
                    pos = cmbboxGeometry.FindStringExact(_sdttask.ForceGeometry);
                    if (pos < 0)
                    {
                        _bGeometryValid = false;
                        _sInvalidGeometry = _sdttask.ForceGeometry;
                        string s = "UNKNOWN GEOMETRY <" + _sdttask.ForceGeometry + ">";
                        cmbboxGeometry.Items.Add(s);
                        pos = cmbboxGeometry.FindString(s);
                    }
                    else
                    {
                        _bGeometryValid = true;
                    }
                    cmbboxGeometry.SelectedIndex = pos;
                }

                if (_sdttask.bUseSQLStatement)
                {
                    chkboxSqlStatement.Checked = true;
                    // The text is assigned while changes are ignored, so
                    // txtboxSQLStatement_TextChanged does not run. The statement reaches OgrUtils
                    // through UpdateOgrUtils instead.
                    txtboxSQLStatement.Text = _sdttask.SQLStatement;
                    txtboxSQLStatement.Enabled = true;
                }

                if (_sdttask.bUseWhereStatement)
                {
                    chkboxWhereStatement.Checked = true;
                    txtboxWhereStatement.Text = _sdttask.WhereStatement;
                    txtboxWhereStatement.Enabled = true;
                }

                // Always restored, so a task with no additional parameters empties the box.
                txtboxAdditional.Text = _sdttask.AdditionalParams;

                // A task with no stored encoding is shown as UTF8. The encoding handler is
                // suppressed here, so the task's InputEncoding itself is not written.
                if (string.IsNullOrEmpty(_sdttask.InputEncoding))
                {
                    cmbboxInputEncoding.SelectedItem = "UTF8";
                }
                else
                {
                    cmbboxInputEncoding.SelectedItem = _sdttask.InputEncoding;
                }
            }

            // Runs after every control is filled, so OgrUtils reflects the loaded task. The expert
            // box is not rebuilt here; it updates on the next handled change.
            UpdateOgrUtils();
            IgnoreChanges = false;
        }

        /// <summary>
        /// Refreshes the form.
        /// </summary>
        public void RefreshForm()
        {
            // Refills the form from the task, collection and icon it already holds, without
            // calling Initialize first.
            FillInForm(_sdttask, _Tasks, pictureBox4.Image);
        }

        /// <summary>
        /// Fills the geometry options.
        /// </summary>
        /// <param name="sFilename">The filename.</param>
        private void GetGeometryOptions(string sFilename)
        {
            // The nlt XML is read at most once. The first load that finds entries caches the
            // strings in saNltOptions and sets _bNltLoaded, and later calls refill the combobox
            // from that cache without touching the file.
            if (!_bNltLoaded)
            {
                if (File.Exists(sFilename))
                {
                    XmlDocument xmldoc = new XmlDocument();
                    logger.Info("Loading the geometries from file:" + sFilename);
                    try
                    {
                        xmldoc.Load(sFilename);
                        // Expects a root element nltTypes holding nltType elements, and each inner
                        // text becomes one option. Example: a root with two nltType children A and
                        // B adds A and B. A file with a different root name adds nothing.
                        XmlNodeList xmlnl = xmldoc.SelectNodes("nltTypes");
                        if (xmlnl.Count > 0)
                        {
                            IgnoreChanges = true;
                            XmlNodeList xmlnlnode = xmlnl[0].SelectNodes("nltType");
                            foreach (XmlNode xmlnode in xmlnlnode)
                            {
                                cmbboxGeometry.Items.Add(xmlnode.InnerText);
                            }

                            // If the file has no nltType entries, the flag stays false and the
                            // next call reads the file again. Every item already in the combobox,
                            // not only the new ones, is copied into the cache.
                            if (xmlnlnode.Count > 0)
                            {
                                //Copy the options to the options array
                                saNltOptions = new string[cmbboxGeometry.Items.Count];
                                for (int n = 0; n < cmbboxGeometry.Items.Count; n++)
                                {
                                    saNltOptions[n] = cmbboxGeometry.Items[n].ToString();
                                }

                                //Select the first item in the dropdown box.
                                cmbboxGeometry.SelectedIndex = 0;

                                //Set the flag to say we are initialised.
                                _bNltLoaded = true;
                            }

                            // IgnoreChanges is left false afterwards whatever it was before, in
                            // this branch and in the cached one. Set nltOptionsFilename outside
                            // any block that relies on the flag staying raised.
                            IgnoreChanges = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Load and parse failures are only logged. _bNltLoaded stays false, so a
                        // later call tries the file again.
                        logger.Error("Error loading the geometries", ex);
                    }
                }
                else
                {
                    logger.Error("The geometry file wasn't found: " + sFilename);
                }
            }
            else
            {
                // saNltOptions is assigned before _bNltLoaded becomes true, so it is non-null
                // here. Items are added without clearing, which relies on the combobox having been
                // emptied, as Initialize does.
                if (saNltOptions.Length > 0)
                {
                    //Already initialized but have to fill the combo from the stored options.
                    IgnoreChanges = true;
                    foreach (string o in saNltOptions)
                    {
                        cmbboxGeometry.Items.Add(o);
                    }

                    //Select the first item in the dropdown box.
                    cmbboxGeometry.SelectedIndex = 0;

                    IgnoreChanges = false;
                }
            }
        }

        /// <summary>
        /// Add a source connection to the list.
        /// </summary>
        /// <param name="sConnectionName">Name of the s connection.</param>
        public void AddSourceConnection(string sConnectionName)
        {
            // Items are appended in call order, and the list is not sorted. FillInForm uses item 0
            // as the default source for a task with no connection name.
            IgnoreChanges = true;
            cmbboxSrcCons.Items.Add(sConnectionName);
            IgnoreChanges = false;
        }

        /// <summary>
        /// Add a destination connection to the list.
        /// </summary>
        /// <param name="sConnectionName">Name of the s connection.</param>
        public void AddDestinationConnection(string sConnectionName)
        {
            // Same as the source list. Item 0 becomes the default destination in FillInForm.
            IgnoreChanges = true;
            cmbboxDestCons.Items.Add(sConnectionName);
            IgnoreChanges = false;
        }

        /// <summary>
        /// Updates the expert box.
        /// </summary>
        private void UpdateExpertBox()
        {
            // The preview is shown only while expert mode is ticked and OgrUtils exists; otherwise
            // the box is emptied. It uses the same BuildOgrString(true) call as the failure-detail
            // dialogs.
            if (chkboxExpertMode.Checked && _ogrUtils != null)
            {
                // Include any instructions for the task e.g. Delivery Schema, in the outputstring
                txtboxGeneratedOGR.Text = _ogrUtils.BuildOgrString(true);
            }
            else
            {
                txtboxGeneratedOGR.Text = "";
            }
        }

        /// <summary>
        /// Test button pressed on the source connection
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnSrcTestCon_Click(object sender, EventArgs e)
        {
            // The source is tested by pointing OgrUtils at a temporary destination and running
            // Ogr2OgrTest. The destination fields of OgrUtils are overwritten for the test and put
            // back afterwards from the task.
            if (_sdttask.SourceConnection != null && _ogrUtils != null)
            {
                //Show that we are trying to do something ......
                Cursor oCursor = Cursor;
                // The previous cursor is saved so that every branch can restore it before showing
                // a message box.
                Cursor = Cursors.WaitCursor;

                if (_ogrUtils != null)
                {
                    if (!_ogrUtils.CheckOgrCommands())
                    {
                        Cursor = oCursor;
                        AutoMessageBox.Show(this, "Unable to find the Ogr commands", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        // A new GUID-based name each time means repeated tests never reuse a file.
                        // The temporary file is not deleted here.
                        string sTempFilename = GetTemporaryTabFileName();
                        _ogrUtils.DestFormat = "MapInfo File";
                        _ogrUtils.DestConnection = string.Empty;
                        _ogrUtils.DestName = sTempFilename;
                        _ogrUtils.NewLayerName = string.Empty;
                        _ogrUtils.Overwrite = true;

                        //Check the source data and return figures from the construct of the layer/table
                        bool bSrcTest = _ogrUtils.Ogr2OgrTest();

                        Cursor = oCursor;
                        if (bSrcTest)
                        {
                            //Given the source wth a temporary desyination and it works.
                            AutoMessageBox.Show(this, "The Source connection is OK", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            // The details combine the string rebuilt by BuildOgrString, which
                            // still holds the temporary destination, with the output captured in
                            // LastRunningOutput.
                            if (AutoMessageBox.Show(this, "The source connection has problems.\n\nWould you like more details?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                string sCommand = _ogrUtils.BuildOgrString(true);
                                string sOutput = _ogrUtils.LastRunningOutput.ToString();
                                using (FormTasksErrorOutput frmTasksErrorOutput = new FormTasksErrorOutput(string.Format("{0} \r\n\r\n {1}", sCommand, sOutput)))
                                {
                                    frmTasksErrorOutput.ShowDialog();
                                }
                            }
                        }

                        // IF destination has been set.
                        if (_bDestValid)
                        {
                            // Restores the real destination after the test. When _bDestValid is
                            // false, the temporary .tab settings remain in OgrUtils until the next
                            // destination change or UpdateOgrUtils.
                            _ogrUtils.DestFormat = _sdttask.DestConnection.FormatName;
                            _ogrUtils.DestConnection = _sdttask.DestConnection.FormattedOutput;
                            _ogrUtils.Overwrite = rbOverwrite.Checked;

                            if (_bSourceValid && _bDestValid)
                            {
                                // Unlike UpdateOgrUtils, a DBCon destination whose value equals
                                // the source value goes into DestName here. Example: source and
                                // destination both roads on a DBCon connection give DestName roads
                                // and an empty NewLayerName.
                                if (_sdttask.DestConnection.Type == "DBCon" && _sdttask.SourceValue != _sdttask.DestValue)
                                {
                                    _ogrUtils.DestName = string.Empty;
                                    _ogrUtils.NewLayerName = _sdttask.DestValue;
                                }
                                else
                                {
                                    _ogrUtils.DestName = _sdttask.DestValue;
                                    _ogrUtils.NewLayerName = string.Empty;
                                }
                            }
                        }
                    }
                }
                else
                {
                    Cursor = oCursor;
                    AutoMessageBox.Show(this, "Problems with the OgrUtils", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Select file button pressed for source
        /// </summary>
        /// <param name="sender">The source.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnSrcSelectFile_Click(object sender, EventArgs e)
        {
            //Check that the data from the textbox corresponds to a valid location
            string txt = sourceTableLayer.Text;
            // The dialog opens in the folder of the current value, else in the last folder picked
            // here, else in the executable's folder. Example: C:\data\roads.shp opens in C:\data.
            // A value with no backslash is passed whole.
            if (txt != "")
            {
                int pos = txt.LastIndexOf(@"\");
                if (pos > 0)
                    txt = txt.Substring(0, pos);
            }
            else
            {
                txt = _SourceDirectory;

                if (string.IsNullOrEmpty(txt))
                {
                    string exe = System.Windows.Forms.Application.ExecutablePath;
                    exe = exe.Substring(0, exe.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
                    txt = exe;
                }
            }

            // The connection's own filter comes first, and an All files entry is always appended.
            // FileFilter must use the OpenFileDialog description|pattern form, or assigning Filter
            // throws.
            string sFilter = _sdttask.SourceConnection.FileFilter;
            if (sFilter.Length > 0)
                sFilter = sFilter + "|All files (*.*)|*.*";
            else
                sFilter = "All files (*.*)|*.*";

            OpenFileDialog oFileDlg = new OpenFileDialog();
            oFileDlg.Filter = sFilter;
            oFileDlg.Title = "Select the file to use";
            // The source dialog accepts only existing files. The destination dialog turns this
            // check off so that a new output name can be typed.
            oFileDlg.CheckFileExists = true;
            oFileDlg.CheckPathExists = true;
            oFileDlg.InitialDirectory = txt;
            oFileDlg.Multiselect = false;
            oFileDlg.RestoreDirectory = true;
            if (oFileDlg.ShowDialog() == DialogResult.OK)
            {
                // Outside IgnoreChanges, setting the text runs txtboxSrcValue_TextChanged, which
                // copies the path into the task, the selector and OgrUtils.
                sourceTableLayer.Text = oFileDlg.FileName;

                //Set the default folder.
                int pos = oFileDlg.FileName.LastIndexOf(@"\");
                if (pos > -1)
                {
                    // The remembered folder is used the next time the textbox is empty.
                    _SourceDirectory = oFileDlg.FileName.Substring(0, pos);
                }
            }
            oFileDlg.Dispose();
        }

        /// <summary>
        /// Test button on the destination connection
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnDestTestCon_Click(object sender, EventArgs e)
        {
            // The destination is checked with OgrInfo, not with Ogr2OgrTest. The arguments are -al
            // -summary, then the connection's FormattedOutput, then the textbox value when it has
            // one.
            if (_sdttask.DestConnection != null)
            {
                //Show that we are trying to do something ......
                Cursor oCursor = Cursor;
                Cursor = Cursors.WaitCursor;

                if (_ogrUtils != null)
                {
                    if (!_ogrUtils.CheckOgrCommands())
                    {
                        Cursor = oCursor;
                        AutoMessageBox.Show(this, "Unable to find the Ogr commands", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        string sParam = "-al -summary " + _sdttask.DestConnection.FormattedOutput;
                        if (destinationTableLayer.Text.Length > 0)
                        {
                            // Example: with the value out.tab, OgrInfo receives -al -summary, the
                            // connection text, and then out.tab.
                            sParam = sParam + " " + destinationTableLayer.Text;
                        }
                    
                        bool bDestTest = _ogrUtils.OgrInfo(sParam);

                        Cursor = oCursor;
                        if (bDestTest)
                        {
                            AutoMessageBox.Show(this, "The Destination connection is OK", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            if (AutoMessageBox.Show(this, "The destination connection has problems.\n\nWould you like more details?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                // The details show the BuildOgrString command, not the OgrInfo
                                // arguments that were actually run, together with
                                // LastRunningOutput.
                                string sCommand = _ogrUtils.BuildOgrString(true);
                                string sOutput = _ogrUtils.LastRunningOutput.ToString();
                                using (FormTasksErrorOutput frmTasksErrorOutput = new FormTasksErrorOutput(string.Format("{0} \r\n\r\n {1}", sCommand, sOutput)))
                                {
                                    frmTasksErrorOutput.ShowDialog();
                                }
                            }
                        }
                    }
                }
                else
                {
                    Cursor = oCursor;
                    AutoMessageBox.Show(this, "Problems with the OgrUtils", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Clicking on the files icon next to the destination value textbox
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnDestSelectFile_Click(object sender, EventArgs e)
        {
            // Picks the start folder by the same rules as the source picker, using _DestDirectory
            // as the remembered folder.
            string txt = destinationTableLayer.Text;
            if (txt != "")
            {
                int pos = txt.LastIndexOf(@"\");
                if (pos > 0)
                    txt = txt.Substring(0, pos);
            }
            else
            {
                txt = _DestDirectory;
                if (string.IsNullOrEmpty(txt))
                {
                    string exe = System.Windows.Forms.Application.ExecutablePath;
                    exe = exe.Substring(0, exe.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
                    txt = exe;
                }
            }

            string sFilter = _sdttask.DestConnection.FileFilter;
            if (sFilter.Length > 0)
                sFilter = sFilter + "|All files (*.*)|*.*";
            else
                sFilter = "All files (*.*)|*.*";

            OpenFileDialog oFileDlg = new OpenFileDialog();
            oFileDlg.Filter = sFilter;
            oFileDlg.Title = "Select the file to use";
            oFileDlg.CheckFileExists = false;
            oFileDlg.CheckPathExists = true;
            oFileDlg.InitialDirectory = txt;
            oFileDlg.Multiselect = false;
            oFileDlg.RestoreDirectory = true;
            if (oFileDlg.ShowDialog() == DialogResult.OK)
            {
                // Setting the text runs txtboxDestValue_TextChanged, which updates the task, the
                // selector, the OgrUtils name fields and the preview.
                destinationTableLayer.Text = oFileDlg.FileName;

                //Set the default folder.
                int pos = oFileDlg.FileName.LastIndexOf(@"\");
                if (pos > -1)
                {
                    _DestDirectory = oFileDlg.FileName.Substring(0, pos);
                }
            }
            oFileDlg.Dispose();
        }

        /// <summary>
        /// When the source data value changes
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void txtboxSrcValue_TextChanged(object sender, EventArgs e)
        {
            // The selector is updated inside its own IgnoreChanges block. Its TextChanged handler
            // therefore does not copy the text straight back, so the two controls do not loop.
            if (!IgnoreChanges)
            {
                _sdttask.SourceValue = sourceTableLayer.Text;

                IgnoreChanges = true;
                sourceTableLayerSelector.Text = sourceTableLayer.Text;
                IgnoreChanges = false;
                if (_ogrUtils != null)
                {
                    _ogrUtils.SourceName = sourceTableLayer.Text;
                }
                UpdateExpertBox();
                SetDirtyTag();
            }
        }

        /// <summary>
        /// When source source value from the dropdown changes
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void sourceTableLayerSelectorValue_TextChanged(object sender, EventArgs e)
        {
            // Typing in the selector only forwards to the textbox, whose handler stores the value.
            // While changes are ignored nothing happens, and that is how the echo from the textbox
            // is stopped.
            if (!IgnoreChanges)
            {
                sourceTableLayer.Text = sourceTableLayerSelector.Text;
            }
        }

        /// <summary>
        /// Update the ogr utils dest value based on the dest type
        /// </summary>
        private void UpdateOgrUtilsDestValueField()
        {
            // Called after every destination value or connection change, so the name fields always
            // match the current destination type.
            if (_ogrUtils != null)
            {
                // As in UpdateOgrUtils, a database destination fills NewLayerName here, and
                // anything else fills DestName. It reads the textbox rather than the task value.
                if (_sdttask.DestConnection != null && _sdttask.DestConnection.Type == "DBCon")
                {
                    _ogrUtils.DestName = string.Empty;
                    _ogrUtils.NewLayerName = destinationTableLayer.Text;
                }
                else
                {
                    _ogrUtils.DestName = destinationTableLayer.Text;
                    _ogrUtils.NewLayerName = string.Empty;
                }
            }
        }
        /// <summary>
        /// When the destination value is changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void txtboxDestValue_TextChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                // The task value is stored first, then the selector mirror, then the OgrUtils name
                // fields, and only then the preview, so the preview shows the new name.
                _sdttask.DestValue = destinationTableLayer.Text;

                IgnoreChanges = true;
                destinationTableLayerSelector.Text = destinationTableLayer.Text;
                IgnoreChanges = false;

                UpdateOgrUtilsDestValueField();
                UpdateExpertBox();
                SetDirtyTag();
            }
        }

        /// <summary>
        /// When the destination value selection from the dropdown
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void destinationTableLayerSelector_TextChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                destinationTableLayer.Text = destinationTableLayerSelector.Text;
            }
        }

        /// <summary>
        /// Skip failures checkbox changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void chkboxSkipFailures_CheckedChanged(object sender, EventArgs e)
        {
            // Like the other option handlers, this writes the new state to the task and to
            // OgrUtils, rebuilds the preview and calls SetDirtyTag, and only outside
            // IgnoreChanges.
            if (!IgnoreChanges)
            {
                _sdttask.bSkipFailures = chkboxSkipFailures.Checked;
                if (_ogrUtils != null)
                {
                    _ogrUtils.SkipFailures = chkboxSkipFailures.Checked;
                }
                UpdateExpertBox();
                SetDirtyTag();
            }
        }
        
        /// <summary>
        /// When the expert mode checkbox changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void chkboxExpertMode_CheckedChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                // Expert mode is not stored on the task and does not call SetDirtyTag. It only
                // shows the preview and allows editing of additional parameters.
                txtboxAdditional.Enabled = chkboxExpertMode.Checked;
                UpdateExpertBox();
            }
        }

        /// <summary>
        /// When the sql statement checkbox changes 
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void chkboxSqlStatement_CheckedChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                // Unticking keeps the typed SQL in the task and in the textbox but clears it from
                // OgrUtils. Ticking again sends the textbox text back.
                _sdttask.bUseSQLStatement = chkboxSqlStatement.Checked;
                txtboxSQLStatement.Enabled = chkboxSqlStatement.Checked;
                if (_ogrUtils != null)
                {
                    if (chkboxSqlStatement.Checked)
                    {
                        _ogrUtils.SQLStatement = txtboxSQLStatement.Text;
                    }
                    else
                    {
                        _ogrUtils.SQLStatement = string.Empty;
                    }
                }
                UpdateExpertBox();
                SetDirtyTag();
            }
        }

        /// <summary>
        /// When the where statement checkbox changes 
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void chkboxWhereStatement_CheckedChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                // Same rule as the SQL checkbox: the statement text survives unticking, and only
                // OgrUtils is cleared.
                _sdttask.bUseWhereStatement = chkboxWhereStatement.Checked;
                txtboxWhereStatement.Enabled = chkboxWhereStatement.Checked;
                if (_ogrUtils != null)
                {
                    if (chkboxWhereStatement.Checked)
                    {
                        _ogrUtils.WhereStatement = txtboxWhereStatement.Text;
                    }
                    else
                    {
                        _ogrUtils.WhereStatement = string.Empty;
                    }
                }
                UpdateExpertBox();
                SetDirtyTag();
            }
        }

        /// <summary>
        /// When the project changes
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void chkboxProjectionBNG_CheckedChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                // Uses the same -a_srs fragment as UpdateOgrUtils, so the two literals must match.
                _sdttask.bProjectionBNG = chkboxProjectionBNG.Checked;
                if (_ogrUtils != null)
                {
                    if (chkboxProjectionBNG.Checked)
                    {
                        _ogrUtils.ProjectionBNG = " -a_srs \"EPSG:27700\"";
                    }
                    else
                    {
                        _ogrUtils.ProjectionBNG = string.Empty;
                    }
                }
                UpdateExpertBox();
                SetDirtyTag();
            }
        }

        /// <summary>
        /// When the LegacyGeometryColumnName State changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void chkboxLegacyGeometryColumnName_CheckedChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                // Uses the same -lco fragment as UpdateOgrUtils, so the two literals must match.
                _sdttask.bLegacyGeometryColumnName = chkboxLegacyGeometryColumnName.Checked;
                if (_ogrUtils != null)
                {
                    if (chkboxLegacyGeometryColumnName.Checked)
                    {
                        _ogrUtils.GeometryColumnName = " -lco GEOMETRY_NAME=wkb_geometry";
                    }
                    else
                    {
                        _ogrUtils.GeometryColumnName = string.Empty;
                    }
                }

                UpdateExpertBox();
                SetDirtyTag();
            }
        }

        /// <summary>
        /// When the SQL statement text is changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void txtboxSQLStatement_TextChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                // The textbox is enabled only while its checkbox is ticked, so user edits here
                // reach the task and OgrUtils only when the statement is in use.
                _sdttask.SQLStatement = txtboxSQLStatement.Text;
                if (_ogrUtils != null)
                {
                    _ogrUtils.SQLStatement = txtboxSQLStatement.Text;
                }
                UpdateExpertBox();
                SetDirtyTag();
            }
        }

        /// <summary>
        /// When the where statement text is changed 
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void txtboxWhereStatement_TextChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                _sdttask.WhereStatement = txtboxWhereStatement.Text;
                if (_ogrUtils != null)
                {
                    _ogrUtils.WhereStatement = txtboxWhereStatement.Text;
                }
                UpdateExpertBox();
                SetDirtyTag();
            }
        }

        /// <summary>
        /// When the additional params textbox is changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void txtboxAdditional_TextChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                // Typed text is stored at once. Expert mode only decides whether the box can be
                // edited.
                _sdttask.AdditionalParams = txtboxAdditional.Text;
                if (_ogrUtils != null)
                {
                    _ogrUtils.AdditionalParams = txtboxAdditional.Text;
                }
                UpdateExpertBox();
                SetDirtyTag();
            }

        }

        /// <summary>
        /// When the Force Geometry checkbox is changed 
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void chkboxForceGeometry_CheckedChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                _sdttask.bForceGeometry = chkboxForceGeometry.Checked;
                cmbboxGeometry.Enabled = chkboxForceGeometry.Checked;

                // With no selection the first option is used. Example: with options A and B and
                // SelectedIndex -1, ticking sends A to both the task and OgrUtils. The task's
                // ForceGeometry is also written on unticking, while OgrUtils gets an empty string.
                int iIndex = cmbboxGeometry.SelectedIndex < 0 ? 0 : cmbboxGeometry.SelectedIndex;
                if (cmbboxGeometry.Items.Count > 0)
                {
                    _sdttask.ForceGeometry = cmbboxGeometry.Items[iIndex].ToString();
                }

                if (_ogrUtils != null)
                {
                    if (chkboxForceGeometry.Checked && cmbboxGeometry.Items.Count > 0)
                    {
                        _ogrUtils.ForceGeometry = cmbboxGeometry.Items[iIndex].ToString();
                    }
                    else
                    {
                        _ogrUtils.ForceGeometry = string.Empty;
                    }
                }
                UpdateExpertBox();
                SetDirtyTag();
            }
        }

        /// <summary>
        /// When the force geometry selection has changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void cmbboxGeometry_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                // Placeholders are recognised by the 18-character prefix UNKNOWN GEOMETRY <, so
                // the length test needs at least one more character. Example: UNKNOWN GEOMETRY <X>
                // is 20 characters long and restores X to the task, while OgrUtils gets no forced
                // geometry.
                string sGeometry = cmbboxGeometry.Items[cmbboxGeometry.SelectedIndex].ToString();
                if (sGeometry.Length>18 && sGeometry.StartsWith("UNKNOWN GEOMETRY <"))
                {
                    _bGeometryValid = false;
                    sGeometry = _sInvalidGeometry;
                }
                else
                {
                    _bGeometryValid = true;
                }

                _sdttask.ForceGeometry = sGeometry;
                if (_ogrUtils != null)
                {
                    if (_bGeometryValid)
                    {
                        _ogrUtils.ForceGeometry = sGeometry;
                    }
                    else
                    {
                        _ogrUtils.ForceGeometry = string.Empty;
                    }
                }
                UpdateExpertBox();
                SetDirtyTag();
            }
        }

        /// <summary>
        /// When the source connection selection has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void cmbboxSrcCons_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                string sType = "";
                // Placeholders are recognised by the 20-character prefix UNKNOWN CONNECTION <.
                // Example: UNKNOWN CONNECTION <Roads> is 26 characters long, so it is treated as a
                // placeholder, and Roads is recovered from _sInvalidSource instead of being parsed
                // from the text.
                string sSourceConnectionName = cmbboxSrcCons.Items[cmbboxSrcCons.SelectedIndex].ToString();

                if (sSourceConnectionName.Length>20 && sSourceConnectionName.StartsWith("UNKNOWN CONNECTION <"))
                {
                    _bSourceValid = false;
                    sSourceConnectionName = _sInvalidSource;
                }
                else
                {
                    _bSourceValid = true;
                }

                _sdttask.SourceConnectionName = sSourceConnectionName;
                // For a name not marked invalid, the result is used below without a null check.
                // UpdateConnection is therefore expected to return a connection for every listed
                // name.
                _sdttask.SourceConnection = _sdttask.UpdateConnection(sSourceConnectionName);

                if (_bSourceValid && _ogrUtils != null)
                {
                    _ogrUtils.SourceConnection = _sdttask.SourceConnection.FormattedOutput;
                    _ogrUtils.SourceIsFileBased = _sdttask.SourceConnection.Type.Equals("FileCon");
                    _ogrUtils.SourceType = _sdttask.SourceConnection.FormatName;
                }

                // The destination name fields are re-derived too, from the destination type and
                // the textbox, before the preview is rebuilt.
                UpdateOgrUtilsDestValueField();

                UpdateExpertBox();

                if (_sdttask.SourceConnection != null)
                {
                    sType = _sdttask.SourceConnection.Type;
                }

                // A DBCon source loads its table list here, from the cache or by a GetTables
                // query, and fills the selector.
                UpdateSourceValueSettings(sType);
                SetDirtyTag();
            }
        }

        /// <summary>
        /// When the destination connection selection has changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void cmbboxDestCons_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                string sType = "";
                // Mirrors the source handler, using _sInvalidDest for the placeholder and
                // _bDestValid for the flag.
                string sDestConnectionName = cmbboxDestCons.Items[cmbboxDestCons.SelectedIndex].ToString();
                if (sDestConnectionName.Length>20 && sDestConnectionName.StartsWith("UNKNOWN CONNECTION <"))
                {
                    _bDestValid = false;
                    sDestConnectionName = _sInvalidDest;
                }
                else
                {
                    _bDestValid = true;
                }

                _sdttask.DestConnectionName = sDestConnectionName;
                _sdttask.DestConnection = _sdttask.UpdateConnection(sDestConnectionName);

                UpdateOgrUtilsDestValueField();
                UpdateExpertBox();

                if (_sdttask.DestConnection != null)
                {
                    sType = _sdttask.DestConnection.Type;
                }

                if (_bDestValid && _ogrUtils != null)
                {
                    _ogrUtils.DestConnection = _sdttask.DestConnection.FormattedOutput;
                    _ogrUtils.DestFormat = _sdttask.DestConnection.FormatName;
                    // Uses the same FileCon test as UpdateOgrUtils to decide whether the
                    // destination is file based.
                    _ogrUtils.DestIsFileBased = _sdttask.DestConnection.Type == "FileCon";
                }

                UpdateDestValueSettings(sType);
                SetDirtyTag();
            }
        }

        /// <summary>
        /// When the task name textbox gets focus
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void txtboxTaskName_Enter(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                // Saves the name on entry, so that txtboxTaskName_Validating can put it back when
                // a rename is rejected.
                _sLast = txtboxTaskName.Text;
            }
        }

        /// <summary>
        /// When the task name text changes
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void txtboxTaskName_TextChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                // Typing only calls SetDirtyTag. The name itself is applied by RenameTask when the
                // box is validated on leaving.
                SetDirtyTag();
            }
        }

        /// <summary>
        /// When one of the overwrite/append
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void rbs_CheckedChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                // Both radio buttons share this handler, so it runs for the button being cleared
                // and for the one being set. Reading rbOverwrite.Checked gives the same result
                // both times.
                if(rbOverwrite.Checked)
                { 
                    _ogrUtils.Overwrite = true;
                    _sdttask.bOverwrite = true;
                } else
                {
                    _ogrUtils.Overwrite = false;
                    _sdttask.bOverwrite = false;
                }

                UpdateExpertBox();
                SetDirtyTag();
            }
        }
        /// <summary>
        /// Checks for duplicated task name. When task name textbox valdiates
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CancelEventArgs"/> instance containing the event data.</param>
        private void txtboxTaskName_Validating(object sender, CancelEventArgs e)
        {
            // An error message restores the name saved on Enter and cancels validation, which
            // keeps focus in the box until an accepted name is entered.
            string sError = RenameTask(txtboxTaskName.Text);
            if (!string.IsNullOrEmpty(sError))
            {
                AutoMessageBox.Show(this, sError, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtboxTaskName.Text = _sLast;
                txtboxTaskName.SelectAll();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// When the task name has changed
        /// </summary>
        /// <param name="newName">The task name.</param>
        /// <returns>string.</returns>
        public string RenameTask(string newName)
        {
            // Returns an empty string on success, or when changes are ignored, and a message
            // otherwise. A name equal to _sOriginalTaskName skips the blank and uniqueness checks.
            // Example: an empty name returns the blank-name message and changes nothing.
            if (!IgnoreChanges)
            {
                bool bOkName;
                if (newName != _sOriginalTaskName)
                {
                    if (newName == "")
                    {
                        return "The task name cannot be blank";
                    }

                    // Uniqueness is decided by the parent collection. The task's own current name
                    // never gets here, because an unchanged name takes the other branch.
                    if (_Tasks.CheckUniqueName(newName))
                    {
                        bOkName = true;
                    }
                    else
                    {
                        return "This task name is already being used";
                    }
                }
                else
                {
                    bOkName = true;
                }

                if (bOkName)
                {
                    if (_sdttask.Name != newName)
                    {
                        // SetDirtyTag is called only when the name really differs from the one
                        // stored on the task.
                        SetDirtyTag();
                    }
                    _sdttask.Name = newName;
                    if (Job != null)
                    {
                        // myTaskList is looked up by the old name, so _sOriginalTaskName must
                        // change only after this line. Swapping the two lines would look up the
                        // new name.
                        Job.myTaskList[_sOriginalTaskName].Name = newName;
                    }
                    _sOriginalTaskName = newName;
                    // The tree node text and the heading both follow the new name.
                    tnSelected.Text = newName;
                    RefreshDisplay();
                }
            }
            return "";
        }

        /// <summary>
        /// When the test task button is pressed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnTestTask_Click(object sender, EventArgs e)
        {
            // Checks run in order, each only while bConOk is still true: OgrUtils exists, both
            // connections are valid, the source file exists, the OGR commands are found, both
            // values are set, and a file destination has an extension. The first failure shows its
            // message and stops the rest.
            bool bConOk = _ogrUtils != null;
            Cursor oldCursor = Cursor;

            if (bConOk)
            {
                Cursor = Cursors.WaitCursor;
            }
            else
            {
                AutoMessageBox.Show(this, "Problems with the OgrUtils", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (bConOk)
            {
                if (!_bSourceValid || !_bDestValid)
                {
                    bConOk = false;
                    Cursor = oldCursor;
                    AutoMessageBox.Show(this, "One of the connections is not valid", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            if (bConOk)
            {
                // Only file sources are checked on disk. A DBCon source value is a table name and
                // goes straight on.
                if (_sdttask.SourceConnection.Type.Equals("FileCon") && !File.Exists(_sdttask.SourceValue))
                {
                    bConOk = false;
                    Cursor = oldCursor;
                    AutoMessageBox.Show(this, "Source File does not exists!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            if (bConOk)
            {
                if (!_ogrUtils.CheckOgrCommands())
                {
                    Cursor = oldCursor;
                    bConOk = false;
                    AutoMessageBox.Show(this, "Unable to find the Ogr commands", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            if (bConOk)
            {
                // A blank source is reported before a blank destination. When both are blank, only
                // the source message appears.
                if (_sdttask.SourceValue == string.Empty || _sdttask.DestValue == string.Empty)
                {
                    Cursor = oldCursor;
                    bConOk = false;
                    string sValue;
                    if (_sdttask.SourceValue == string.Empty)
                    {
                        sValue = "Source value blank!";
                    }
                    else
                    {
                        sValue = "Destination value blank!";
                    }
                    AutoMessageBox.Show(this, sValue, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            if (bConOk)
            {
                if (_sdttask.DestConnection.Type.Equals("FileCon"))
                {
                    // IndexOf searches the whole path for a dot. Example: C:\out\roads fails,
                    // while C:\out\roads.tab passes.
                    if (_sdttask.DestValue.IndexOf(".") == -1)
                    {
                        Cursor = oldCursor;
                        bConOk = false;
                        AutoMessageBox.Show(this, "Destination Filename has no type (e.g. '.MAP')", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }

            if (bConOk)
            {
                // Runs Ogr2OgrTest with the destination settings already held in OgrUtils, and the
                // cursor is restored before any result is shown.
                bool bTestOk = _ogrUtils.Ogr2OgrTest();
                Cursor = oldCursor;
                if (bTestOk)
                {
                    AutoMessageBox.Show(this, "The test worked OK", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    if (AutoMessageBox.Show(this, "The test has failed.\n\nWould you like more details?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        string sCommand = _ogrUtils.BuildOgrString(true);
                        string sOutput = _ogrUtils.LastRunningOutput.ToString();
                        using (FormTasksErrorOutput frmTasksErrorOutput = new FormTasksErrorOutput(string.Format("{0} \r\n\r\n {1}", sCommand, sOutput)))
                        {
                            frmTasksErrorOutput.ShowDialog();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generates a filename in the windows temporary folder
        /// </summary>
        /// <returns>path\guid.tab</returns>
        private string GetTemporaryTabFileName()
        {
            // GetTempPath ends with a directory separator, so the GUID name is appended directly,
            // giving the temp folder followed by a GUID and .tab.
            return Path.GetTempPath() + Guid.NewGuid().ToString() + ".tab";
        }

        /// <summary>
        /// When the form is resized
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void FormTaskSDT_Resize(object sender, EventArgs e)
        {
            // The source panel is docked left and the output panel fills the rest, so half the
            // form width splits the two groups. Example: a width of 650 gives a source panel 325
            // wide.
            panel2.Width = Width / 2;
        }

        /// <summary>
        /// Refreshes the display.
        /// </summary>
        public override void RefreshDisplay()
        {
            // Needs tnSelected and its Parent to be set. Example: a parent node Job A and the name
            // Load give the heading Job A > Load.
            lblDisplayName.Text = tnSelected.Parent.Text + " > " + txtboxTaskName.Text;
        }

        /// <summary>
        /// When the destination table has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void destinationTableLayerSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When the source connection name is exactly DataShare, picking a destination whose
            // text starts with public. clears the selection. Otherwise the text becomes the
            // textbox text and DestValue. This also runs on Leave and ignores IgnoreChanges.
            if (_sdttask.SourceConnectionName == "DataShare" && destinationTableLayerSelector.Text.StartsWith("public."))
            {
                destinationTableLayerSelector.SelectedIndex = -1;
            }
            else
            {
                // Setting the textbox also runs txtboxDestValue_TextChanged, which updates
                // OgrUtils and the preview and calls SetDirtyTag while changes are accepted.
                destinationTableLayer.Text = destinationTableLayerSelector.Text;
                _sdttask.DestValue = destinationTableLayerSelector.Text;
            }
        }

        /// <summary>
        /// When the source table has changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void sourceTableLayerSelectorValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Not guarded by IgnoreChanges: SourceValue is written directly. The textbox update
            // reaches OgrUtils and the preview through txtboxSrcValue_TextChanged only while
            // changes are accepted.
            sourceTableLayer.Text = sourceTableLayerSelector.Text;
            _sdttask.SourceValue = sourceTableLayerSelector.Text;
        }

        /// <summary>
        /// When the inputencoding option is changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void cmbboxInputEncoding_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(!IgnoreChanges && _sdttask != null)
            {
                // The encoding is stored on the task only, and SetDirtyTag is not called.
                // OgrUtils.SDTInputFileEncoding is refreshed by UpdateOgrUtils.
                _sdttask.InputEncoding = cmbboxInputEncoding.Text;
            }
        }
        /// <summary>
        /// When the run button has been pressed 
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnRunTask_Click(object sender, EventArgs e)
        {
            using(FormRunning frmRunning = new FormRunning())
            {
                // The task runs through its own Execute with a hidden FormRunning and this form as
                // arguments. The using block disposes the running form when Execute returns.
                frmRunning.Hide();
                _sdttask.Execute(frmRunning, this, false);
            }
        }

        /// <summary>
        /// When the enter event is fired on the groupBox surrounding Source connection
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void grpboxSource_Enter(object sender, EventArgs e)
        {

        }

        private void chkboxPreserveCase_CheckedChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges)
            {
                // UpdateDestValueSettings enables this checkbox only for DBCon destinations, so
                // users can toggle it only there. The handler follows the usual pattern of task,
                // then OgrUtils, then preview, then SetDirtyTag.
                _sdttask.bPreserveCase = chkboxPreserveCase.Checked;
                if (_ogrUtils != null)
                {
                    _ogrUtils.PreserveCase = chkboxPreserveCase.Checked;
                }

                UpdateExpertBox();
                SetDirtyTag();
            }
        }
    }
}
