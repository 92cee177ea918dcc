using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obridor.iShareData.Lib;
using Obridor.Shared.Core;
using Obridor.Shared.DbConnection;
using Obridor.Workflow.Connections;
using Obridor.Workflow.Tasks;
using log4net;

namespace Obridor.Workflow.Studio
{
    public class FormTaskSP : WorkflowForm
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Workflow.Studio");
        private PictureBox pictureBox4;
        private Label lblDisplayName;
        private TextBox txtboxTaskName;
        private ComboBox functionSelector;
        private ComboBox connectionSelector;
        private GroupBox grpboxSyncSettings;
        private Label lblComment;
        private TextBox txtboxComment;
        private ListView listView;
        private ColumnHeader colNum;
        private ColumnHeader colName;
        private ColumnHeader colType;
        private ColumnHeader colExample;
        private ColumnHeader colDescription;
        private Label label8;
        private Button btnRunTask;
        private TextBox txtParamValue;
        private Label lblValue;
        private SplitContainer spltParameterList;
        private Label labelNo;
        private Label labelDescription;
        private Label labelName;
        private Label labelType;
        private Label labelExample;
        private SplitContainer spltEditParameter;
        private SplitContainer spltComment;
        private Obridor.Studio.Controls.SplitContainerWithGrip.SplitContainerWithGrip splitContainerWithGrip1;
        private Obridor.Studio.Controls.SplitContainerWithGrip.SplitContainerWithGrip splitContainerWithGrip2;
        private Dictionary<string, Dictionary<int, StoredProcedure>> _StoredProcedures = new Dictionary<string, Dictionary<int, StoredProcedure>>();
        private Dictionary<string, DataTable> _Schemas = new Dictionary<string, DataTable>();
        private TaskCollection _Tasks;
        private SPTask _sptask;
        private bool _bConnectionValid = false;
        private string _sInvalidConnStr = string.Empty;
        private StoredProcedure currentSP;
        private Label label1;
        private ComboBox timeoutSelector;
        private Label connectionLabel;
        private OgrUtils _ogrUtils;
        private string _sOriginalTaskName = string.Empty;
        private string _sLast = string.Empty;
        private ComboBox filterSelector;
        private const string _SELECT_WORKFLOW_FILTERS_ITEM = "- Workflow -";
        private const string _SELECT_ISHARE_FILTERS_ITEM = "- iShare -";
        private Label lblStoredProc;
        private ParamCollection _params;
        private ParamCollection _paramsComment;
        private string _comment = string.Empty;
        private System.ComponentModel.Container components = null;

        public FormTaskSP()
        {
            InitializeComponent();

            // Subscribed after InitializeComponent, so on each edit txtParam1Example_TextChanged
            // runs first and writes the new text into the list row, and this handler then rebuilds
            // AdditionalParams from all rows. If the two handlers ran the other way round,
            // AdditionalParams would keep the value from before the keystroke.
            this.txtParamValue.TextChanged += new EventHandler(this.txtParamValue_TextChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.connectionLabel = new System.Windows.Forms.Label();
            this.timeoutSelector = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.grpboxSyncSettings = new System.Windows.Forms.GroupBox();
            this.splitContainerWithGrip1 = new Obridor.Studio.Controls.SplitContainerWithGrip.SplitContainerWithGrip();
            this.spltParameterList = new System.Windows.Forms.SplitContainer();
            this.labelNo = new System.Windows.Forms.Label();
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.labelType = new System.Windows.Forms.Label();
            this.labelExample = new System.Windows.Forms.Label();
            this.listView = new System.Windows.Forms.ListView();
            this.colNum = new System.Windows.Forms.ColumnHeader();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colType = new System.Windows.Forms.ColumnHeader();
            this.colExample = new System.Windows.Forms.ColumnHeader();
            this.colDescription = new System.Windows.Forms.ColumnHeader();
            this.splitContainerWithGrip2 = new Obridor.Studio.Controls.SplitContainerWithGrip.SplitContainerWithGrip();
            this.spltEditParameter = new System.Windows.Forms.SplitContainer();
            this.lblValue = new System.Windows.Forms.Label();
            this.txtParamValue = new System.Windows.Forms.TextBox();
            this.spltComment = new System.Windows.Forms.SplitContainer();
            this.lblComment = new System.Windows.Forms.Label();
            this.txtboxComment = new System.Windows.Forms.TextBox();
            this.btnRunTask = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.functionSelector = new System.Windows.Forms.ComboBox();
            this.txtboxTaskName = new System.Windows.Forms.TextBox();
            this.lblStoredProc = new System.Windows.Forms.Label();
            this.filterSelector = new System.Windows.Forms.ComboBox();
            this.lblDisplayName = new System.Windows.Forms.Label();
            this.connectionSelector = new System.Windows.Forms.ComboBox();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.grpboxSyncSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerWithGrip1)).BeginInit();
            this.splitContainerWithGrip1.Panel1.SuspendLayout();
            this.splitContainerWithGrip1.Panel2.SuspendLayout();
            this.splitContainerWithGrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spltParameterList)).BeginInit();
            this.spltParameterList.Panel1.SuspendLayout();
            this.spltParameterList.Panel2.SuspendLayout();
            this.spltParameterList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerWithGrip2)).BeginInit();
            this.splitContainerWithGrip2.Panel1.SuspendLayout();
            this.splitContainerWithGrip2.Panel2.SuspendLayout();
            this.splitContainerWithGrip2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spltEditParameter)).BeginInit();
            this.spltEditParameter.Panel1.SuspendLayout();
            this.spltEditParameter.Panel2.SuspendLayout();
            this.spltEditParameter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spltComment)).BeginInit();
            this.spltComment.Panel1.SuspendLayout();
            this.spltComment.Panel2.SuspendLayout();
            this.spltComment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.SuspendLayout();
            // 
            // connectionLabel
            // 
            this.connectionLabel.AutoSize = true;
            this.connectionLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.connectionLabel.Location = new System.Drawing.Point(13, 83);
            this.connectionLabel.Name = "connectionLabel";
            this.connectionLabel.Size = new System.Drawing.Size(64, 13);
            this.connectionLabel.TabIndex = 7;
            this.connectionLabel.Text = "Connection:";
            this.connectionLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // timeoutSelector
            // 
            this.timeoutSelector.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.timeoutSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.timeoutSelector.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.timeoutSelector.FormattingEnabled = true;
            this.timeoutSelector.Items.AddRange(new object[] {
            "15 seconds",
            "30 seconds",
            "1 minute",
            "2 minutes",
            "5 minutes",
            "10 minutes",
            "15 minutes",
            "30 minutes",
            "45 minutes",
            "1 hour",
            "2 hours",
            "3 hours",
            "4 hours",
            "5 hours"});
            this.timeoutSelector.Location = new System.Drawing.Point(479, 80);
            this.timeoutSelector.Name = "timeoutSelector";
            this.timeoutSelector.Size = new System.Drawing.Size(123, 21);
            this.timeoutSelector.TabIndex = 3;
            this.timeoutSelector.SelectedIndexChanged += new System.EventHandler(this.cmbTimeout_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Location = new System.Drawing.Point(424, 83);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 19);
            this.label1.TabIndex = 6;
            this.label1.Text = "Timeout:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // grpboxSyncSettings
            // 
            this.grpboxSyncSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpboxSyncSettings.Controls.Add(this.splitContainerWithGrip1);
            this.grpboxSyncSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpboxSyncSettings.Location = new System.Drawing.Point(13, 134);
            this.grpboxSyncSettings.Name = "grpboxSyncSettings";
            this.grpboxSyncSettings.Size = new System.Drawing.Size(640, 597);
            this.grpboxSyncSettings.TabIndex = 6;
            this.grpboxSyncSettings.TabStop = false;
            this.grpboxSyncSettings.Text = "Parameters";
            // 
            // splitContainerWithGrip1
            // 
            this.splitContainerWithGrip1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerWithGrip1.Location = new System.Drawing.Point(3, 16);
            this.splitContainerWithGrip1.Name = "splitContainerWithGrip1";
            this.splitContainerWithGrip1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerWithGrip1.Panel1
            // 
            this.splitContainerWithGrip1.Panel1.Controls.Add(this.spltParameterList);
            // 
            // splitContainerWithGrip1.Panel2
            // 
            this.splitContainerWithGrip1.Panel2.Controls.Add(this.splitContainerWithGrip2);
            this.splitContainerWithGrip1.ShowGrip = true;
            this.splitContainerWithGrip1.Size = new System.Drawing.Size(634, 578);
            this.splitContainerWithGrip1.SplitterDistance = 129;
            this.splitContainerWithGrip1.SplitterWidth = 10;
            this.splitContainerWithGrip1.TabIndex = 19;
            // 
            // spltParameterList
            // 
            this.spltParameterList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spltParameterList.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.spltParameterList.IsSplitterFixed = true;
            this.spltParameterList.Location = new System.Drawing.Point(0, 0);
            this.spltParameterList.Name = "spltParameterList";
            this.spltParameterList.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // spltParameterList.Panel1
            // 
            this.spltParameterList.Panel1.Controls.Add(this.labelNo);
            this.spltParameterList.Panel1.Controls.Add(this.labelDescription);
            this.spltParameterList.Panel1.Controls.Add(this.labelName);
            this.spltParameterList.Panel1.Controls.Add(this.labelType);
            this.spltParameterList.Panel1.Controls.Add(this.labelExample);
            this.spltParameterList.Panel1MinSize = 15;
            // 
            // spltParameterList.Panel2
            // 
            this.spltParameterList.Panel2.Controls.Add(this.listView);
            this.spltParameterList.Size = new System.Drawing.Size(634, 129);
            this.spltParameterList.SplitterDistance = 25;
            this.spltParameterList.TabIndex = 17;
            // 
            // labelNo
            // 
            this.labelNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelNo.Location = new System.Drawing.Point(4, 5);
            this.labelNo.Name = "labelNo";
            this.labelNo.Size = new System.Drawing.Size(20, 12);
            this.labelNo.TabIndex = 6;
            this.labelNo.Text = "#";
            // 
            // labelDescription
            // 
            this.labelDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelDescription.Location = new System.Drawing.Point(324, 5);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(64, 16);
            this.labelDescription.TabIndex = 10;
            this.labelDescription.Text = "Description";
            // 
            // labelName
            // 
            this.labelName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelName.Location = new System.Drawing.Point(24, 5);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(72, 16);
            this.labelName.TabIndex = 7;
            this.labelName.Text = "Name";
            // 
            // labelType
            // 
            this.labelType.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelType.Location = new System.Drawing.Point(144, 5);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(32, 16);
            this.labelType.TabIndex = 8;
            this.labelType.Text = "Type";
            // 
            // labelExample
            // 
            this.labelExample.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelExample.Location = new System.Drawing.Point(204, 5);
            this.labelExample.Name = "labelExample";
            this.labelExample.Size = new System.Drawing.Size(52, 16);
            this.labelExample.TabIndex = 9;
            this.labelExample.Text = "Value";
            // 
            // listView
            // 
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colNum,
            this.colName,
            this.colType,
            this.colExample,
            this.colDescription});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(634, 100);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
            // 
            // colNum
            // 
            this.colNum.Text = "No";
            this.colNum.Width = 20;
            // 
            // colName
            // 
            this.colName.Text = "Name";
            this.colName.Width = 120;
            // 
            // colType
            // 
            this.colType.Text = "Type";
            // 
            // colExample
            // 
            this.colExample.Text = "Example";
            this.colExample.Width = 120;
            // 
            // colDescription
            // 
            this.colDescription.Text = "Description";
            this.colDescription.Width = 300;
            // 
            // splitContainerWithGrip2
            // 
            this.splitContainerWithGrip2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerWithGrip2.Location = new System.Drawing.Point(0, 0);
            this.splitContainerWithGrip2.Name = "splitContainerWithGrip2";
            this.splitContainerWithGrip2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerWithGrip2.Panel1
            // 
            this.splitContainerWithGrip2.Panel1.Controls.Add(this.spltEditParameter);
            // 
            // splitContainerWithGrip2.Panel2
            // 
            this.splitContainerWithGrip2.Panel2.Controls.Add(this.spltComment);
            this.splitContainerWithGrip2.ShowGrip = true;
            this.splitContainerWithGrip2.Size = new System.Drawing.Size(634, 439);
            this.splitContainerWithGrip2.SplitterDistance = 308;
            this.splitContainerWithGrip2.SplitterWidth = 10;
            this.splitContainerWithGrip2.TabIndex = 20;
            // 
            // spltEditParameter
            // 
            this.spltEditParameter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spltEditParameter.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.spltEditParameter.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.spltEditParameter.IsSplitterFixed = true;
            this.spltEditParameter.Location = new System.Drawing.Point(0, 0);
            this.spltEditParameter.Name = "spltEditParameter";
            this.spltEditParameter.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // spltEditParameter.Panel1
            // 
            this.spltEditParameter.Panel1.Controls.Add(this.lblValue);
            this.spltEditParameter.Panel1MinSize = 15;
            // 
            // spltEditParameter.Panel2
            // 
            this.spltEditParameter.Panel2.Controls.Add(this.txtParamValue);
            this.spltEditParameter.Size = new System.Drawing.Size(634, 308);
            this.spltEditParameter.SplitterDistance = 25;
            this.spltEditParameter.TabIndex = 18;
            // 
            // lblValue
            // 
            this.lblValue.AutoSize = true;
            this.lblValue.BackColor = System.Drawing.SystemColors.Control;
            this.lblValue.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblValue.Location = new System.Drawing.Point(3, 7);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(78, 13);
            this.lblValue.TabIndex = 16;
            this.lblValue.Text = "Edit parameter:";
            // 
            // txtParamValue
            // 
            this.txtParamValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtParamValue.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtParamValue.Location = new System.Drawing.Point(0, 0);
            this.txtParamValue.Multiline = true;
            this.txtParamValue.Name = "txtParamValue";
            this.txtParamValue.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtParamValue.Size = new System.Drawing.Size(634, 279);
            this.txtParamValue.TabIndex = 1;
            this.txtParamValue.TextChanged += new System.EventHandler(this.txtParam1Example_TextChanged);
            this.txtParamValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtParamValue_KeyPress);
            // 
            // spltComment
            // 
            this.spltComment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spltComment.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.spltComment.IsSplitterFixed = true;
            this.spltComment.Location = new System.Drawing.Point(0, 0);
            this.spltComment.Name = "spltComment";
            this.spltComment.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // spltComment.Panel1
            // 
            this.spltComment.Panel1.Controls.Add(this.lblComment);
            this.spltComment.Panel1MinSize = 15;
            // 
            // spltComment.Panel2
            // 
            this.spltComment.Panel2.Controls.Add(this.txtboxComment);
            this.spltComment.Size = new System.Drawing.Size(634, 121);
            this.spltComment.SplitterDistance = 25;
            this.spltComment.TabIndex = 17;
            // 
            // lblComment
            // 
            this.lblComment.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblComment.BackColor = System.Drawing.Color.Transparent;
            this.lblComment.Location = new System.Drawing.Point(7, 0);
            this.lblComment.Name = "lblComment";
            this.lblComment.Size = new System.Drawing.Size(56, 15);
            this.lblComment.TabIndex = 14;
            this.lblComment.Text = "Comment:";
            // 
            // txtboxComment
            // 
            this.txtboxComment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtboxComment.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtboxComment.Location = new System.Drawing.Point(0, 0);
            this.txtboxComment.Multiline = true;
            this.txtboxComment.Name = "txtboxComment";
            this.txtboxComment.ReadOnly = true;
            this.txtboxComment.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtboxComment.Size = new System.Drawing.Size(634, 92);
            this.txtboxComment.TabIndex = 7;
            // 
            // btnRunTask
            // 
            this.btnRunTask.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRunTask.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnRunTask.Image = global::Obridor.Workflow.Studio.Properties.Resources.Media_Player_32px;
            this.btnRunTask.Location = new System.Drawing.Point(608, 54);
            this.btnRunTask.Name = "btnRunTask";
            this.btnRunTask.Size = new System.Drawing.Size(45, 48);
            this.btnRunTask.TabIndex = 1;
            this.btnRunTask.UseVisualStyleBackColor = true;
            this.btnRunTask.Click += new System.EventHandler(this.btnRunTask_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label8.Location = new System.Drawing.Point(39, 57);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(38, 13);
            this.label8.TabIndex = 4;
            this.label8.Text = "Name:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // functionSelector
            // 
            this.functionSelector.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.functionSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.functionSelector.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.functionSelector.FormattingEnabled = true;
            this.functionSelector.Location = new System.Drawing.Point(278, 107);
            this.functionSelector.MinimumSize = new System.Drawing.Size(96, 0);
            this.functionSelector.Name = "functionSelector";
            this.functionSelector.Size = new System.Drawing.Size(375, 21);
            this.functionSelector.TabIndex = 5;
            this.functionSelector.SelectionChangeCommitted += new System.EventHandler(this.functionSelector_SelectionChangeCommitted);
            this.functionSelector.Leave += new System.EventHandler(this.functionSelector_Leave);
            // 
            // txtboxTaskName
            // 
            this.txtboxTaskName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtboxTaskName.Location = new System.Drawing.Point(83, 54);
            this.txtboxTaskName.Name = "txtboxTaskName";
            this.txtboxTaskName.Size = new System.Drawing.Size(519, 20);
            this.txtboxTaskName.TabIndex = 0;
            this.txtboxTaskName.TextChanged += new System.EventHandler(this._TxtboxTaskName_TextChanged);
            this.txtboxTaskName.Enter += new System.EventHandler(this._TxtboxTaskName_Enter);
            this.txtboxTaskName.Validating += new System.ComponentModel.CancelEventHandler(this._TxtboxTaskName_Validating);
            // 
            // lblStoredProc
            // 
            this.lblStoredProc.AutoSize = true;
            this.lblStoredProc.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblStoredProc.Location = new System.Drawing.Point(26, 110);
            this.lblStoredProc.Name = "lblStoredProc";
            this.lblStoredProc.Size = new System.Drawing.Size(51, 13);
            this.lblStoredProc.TabIndex = 2;
            this.lblStoredProc.Text = "Function:";
            this.lblStoredProc.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // filterSelector
            // 
            this.filterSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.filterSelector.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.filterSelector.ForeColor = System.Drawing.SystemColors.WindowText;
            this.filterSelector.FormattingEnabled = true;
            this.filterSelector.Location = new System.Drawing.Point(83, 107);
            this.filterSelector.Name = "filterSelector";
            this.filterSelector.Size = new System.Drawing.Size(189, 21);
            this.filterSelector.TabIndex = 4;
            this.filterSelector.SelectedIndexChanged += new System.EventHandler(this.filterSelector_SelectedIndexChanged);
            // 
            // lblDisplayName
            // 
            this.lblDisplayName.AutoEllipsis = true;
            this.lblDisplayName.AutoSize = true;
            this.lblDisplayName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDisplayName.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold);
            this.lblDisplayName.Location = new System.Drawing.Point(56, 12);
            this.lblDisplayName.Name = "lblDisplayName";
            this.lblDisplayName.Size = new System.Drawing.Size(62, 26);
            this.lblDisplayName.TabIndex = 0;
            this.lblDisplayName.Text = "Task";
            this.lblDisplayName.UseMnemonic = false;
            // 
            // connectionSelector
            // 
            this.connectionSelector.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.connectionSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.connectionSelector.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.connectionSelector.Location = new System.Drawing.Point(83, 80);
            this.connectionSelector.MinimumSize = new System.Drawing.Size(72, 0);
            this.connectionSelector.Name = "connectionSelector";
            this.connectionSelector.Size = new System.Drawing.Size(335, 21);
            this.connectionSelector.TabIndex = 2;
            this.connectionSelector.SelectedIndexChanged += new System.EventHandler(this.ConnectionsSelector_SelectedIndexChanged);
            // 
            // pictureBox4
            // 
            this.pictureBox4.Location = new System.Drawing.Point(12, 12);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(38, 38);
            this.pictureBox4.TabIndex = 3;
            this.pictureBox4.TabStop = false;
            // 
            // FormTaskSP
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(665, 756);
            this.ControlBox = false;
            this.Controls.Add(this.filterSelector);
            this.Controls.Add(this.connectionLabel);
            this.Controls.Add(this.timeoutSelector);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.grpboxSyncSettings);
            this.Controls.Add(this.btnRunTask);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.functionSelector);
            this.Controls.Add(this.txtboxTaskName);
            this.Controls.Add(this.lblStoredProc);
            this.Controls.Add(this.lblDisplayName);
            this.Controls.Add(this.connectionSelector);
            this.Controls.Add(this.pictureBox4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MinimumSize = new System.Drawing.Size(530, 0);
            this.Name = "FormTaskSP";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Stored Procedure Task";
            this.grpboxSyncSettings.ResumeLayout(false);
            this.splitContainerWithGrip1.Panel1.ResumeLayout(false);
            this.splitContainerWithGrip1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerWithGrip1)).EndInit();
            this.splitContainerWithGrip1.ResumeLayout(false);
            this.spltParameterList.Panel1.ResumeLayout(false);
            this.spltParameterList.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spltParameterList)).EndInit();
            this.spltParameterList.ResumeLayout(false);
            this.splitContainerWithGrip2.Panel1.ResumeLayout(false);
            this.splitContainerWithGrip2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerWithGrip2)).EndInit();
            this.splitContainerWithGrip2.ResumeLayout(false);
            this.spltEditParameter.Panel1.ResumeLayout(false);
            this.spltEditParameter.Panel1.PerformLayout();
            this.spltEditParameter.Panel2.ResumeLayout(false);
            this.spltEditParameter.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spltEditParameter)).EndInit();
            this.spltEditParameter.ResumeLayout(false);
            this.spltComment.Panel1.ResumeLayout(false);
            this.spltComment.Panel2.ResumeLayout(false);
            this.spltComment.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spltComment)).EndInit();
            this.spltComment.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public void InitialiseOgr(string OgrPath, string GdalDataPath, string ProjLibPath, string GdalCorePath)
        {
            // Only the first call takes effect. Later paths are ignored.
            if (_ogrUtils == null)
            {
                _ogrUtils = new OgrUtils(OgrPath);
                _ogrUtils.ProjLib = ProjLibPath;
                _ogrUtils.GDalData = GdalDataPath;
                _ogrUtils.GdalCore = GdalCorePath;
            }
        }

        public override void Initialize()
        {
            IgnoreChanges = true;

            connectionSelector.Items.Clear();
            txtboxTaskName.Text = string.Empty;
            functionSelector.Text = string.Empty;
            txtboxComment.Text = string.Empty;

            IgnoreChanges = false;
        }

        public void FillInForm(SPTask task, TaskCollection allTasks, Image image)
        {
            // Control changes made while filling the form must not mark the task dirty or run the
            // selection handlers.
            IgnoreChanges = true;

            pictureBox4.Image = image;
            _sptask = task;
            _Tasks = allTasks;

            if (_sptask != null)
            {
                _sOriginalTaskName = _sptask.Name;
                txtboxTaskName.Text = _sptask.Name;

                // A stored name such as "ishare.f()" is kept as "ishare.f".
                if (_sptask.StoredProc.EndsWith("()"))
                {
                    _sptask.StoredProc = _sptask.StoredProc.Substring(0, _sptask.StoredProc.Length - 2);
                }
                if (string.IsNullOrEmpty(_sptask.ConnectionName))
                {
                    if (connectionSelector.Items.Count > 0) //Choose the first connection option if there isn't already one selected
                    {
                        var sConnection = connectionSelector.Items[0].ToString();
                        _sptask.ConnectionName = sConnection;
                        _sptask.Connection = (DBConnection)_sptask.UpdateConnection(sConnection);
                        connectionSelector.SelectedIndex = 0;
                    }
                }
                else
                {
                    int nConnIndex;
                    nConnIndex = connectionSelector.FindStringExact(_sptask.ConnectionName);
                    // A saved connection that is no longer offered is kept visible as a
                    // placeholder entry instead of being replaced. This runs under IgnoreChanges,
                    // so selecting the placeholder does not raise the selection handler.
                    if (nConnIndex < 0)
                    {
                        _bConnectionValid = false;
                        _sInvalidConnStr = _sptask.ConnectionName;
                        string sInv = "UNKNOWN CONNECTION <" + _sptask.ConnectionName + ">";
                        connectionSelector.Items.Add(sInv);
                        nConnIndex = connectionSelector.FindString(sInv);
                    }
                    else
                    {
                        _bConnectionValid = RefreshConnection();
                    }
                    connectionSelector.SelectedIndex = nConnIndex;
                }

                // Seconds are shown in the largest whole unit, rounded down. 90 shows as "1
                // minute", 7200 as "2 hours", and 5400 as "1 hour".
                if (_sptask.Timeout != 0)
                {
                    string szDefTimeout;
                    if (_sptask.Timeout >= 3600)
                    {
                        var nHours = _sptask.Timeout / 3600;
                        szDefTimeout = string.Format("{0} hour{1}", nHours, nHours > 1 ? "s" : "");
                    }
                    else if (_sptask.Timeout >= 60)
                    {
                        var nMins = _sptask.Timeout / 60;
                        szDefTimeout = string.Format("{0} minute{1}", nMins, nMins > 1 ? "s" : "");
                    }
                    else
                    {
                        szDefTimeout = string.Format("{0} second{1}", _sptask.Timeout, _sptask.Timeout > 1 ? "s" : "");
                    }
                    timeoutSelector.Text = szDefTimeout;
                }
                else
                {
                    // A zero timeout is replaced by one hour, 3600 seconds.
                    timeoutSelector.Text = "1 hour";
                    _sptask.Timeout = 3600;
                }
            }

            if (_bConnectionValid)
            {
                // Assumes RefreshConnection has already created the function list for this DSN.
                currentSP = StoredProcedure.GuessProcedure(_StoredProcedures[_sptask.Connection.DSNString].Values.ToList(), _sptask.FunctionSchema, _sptask.FunctionName, _sptask.AdditionalParams);
                RefreshDisplay();
                FillSchemaList();
                _FillFunctionList();
                PopulateFunctionDetails();
            }
            IgnoreChanges = false;
        }

        private bool RefreshConnection()
        {
            var bConnectionvalid = _sptask.ValidateConnection();

            // Functions are fetched only once per DSN string. Later switches back to the same
            // connection reuse the cached list.
            if (bConnectionvalid && (!_StoredProcedures.Keys.Contains(_sptask.Connection.DSNString) || _StoredProcedures[_sptask.Connection.DSNString] == null))
            {
                GetStoredProcedures(_sptask.Connection.DSNString);
            }
            bConnectionvalid = bConnectionvalid && _StoredProcedures.ContainsKey(_sptask.Connection.DSNString);

            return bConnectionvalid;
        }

        protected void PopulateFunctionDetails()
        {
            string szParamList;
            ParamCollection paramsTmp;
            ParamCollection paramsComment;

            if (!_bConnectionValid) { return; }


            if (currentSP == null)
            {
                string filter = filterSelector.Text.Trim();
                // The two pseudo filters stand for functions in the "ishare" schema, which
                // FillSchemaList hides behind them.
                if (filter == _SELECT_WORKFLOW_FILTERS_ITEM || filter == _SELECT_ISHARE_FILTERS_ITEM)
                {
                    filter = "ishare";
                }
                ObridorPGDBConnection dbConnection = new ObridorPGDBConnection(_sptask.Connection.DSNString, "");
                // With no matched procedure, the name is built from the filter and the typed text,
                // e.g. "ishare.wkf_run".
                _sptask.StoredProc = string.Format("{0}.{1}", filter, functionSelector.Text.Trim());
                _comment = dbConnection.GetFunctionComment(_sptask.StoredProc);
                szParamList = dbConnection.GetFunctionArguments(_sptask.StoredProc);
            }
            else
            {
                szParamList = currentSP.GetArgumentsAsString();
                _comment = currentSP.Comment;
                _sptask.StoredProc = currentSP.GetFullName();
            }

            paramsTmp = BuildParamsNew(szParamList);

            paramsComment = BuildParams(_comment);

            _params = paramsTmp;
            _paramsComment = paramsComment;
            // If the comment describes fewer parameters than the signature has, the signature list
            // stands in for it. This keeps the counts equal, so FillParamsListView copies
            // descriptions by index without going out of range.
            if (_params.Count > _paramsComment.Count)
            {
                _paramsComment = _params;
            }

            logger.Info("Loaded param collection.");

            bool bHasNonEditableParam = false;
            foreach (ParamDefinition param in _params)
            {
                if (!param.CanEdit)
                {
                    bHasNonEditableParam = true;
                }
            }

            FillParamsListView();

            // One non-editable parameter disables the whole parameter group, not just that row.
            if (bHasNonEditableParam)
            {
                grpboxSyncSettings.Enabled = false;
                txtParamValue.TextChanged -= this.txtParam1Example_TextChanged;
                txtParamValue.TextChanged -= this.txtParamValue_TextChanged;
                txtParamValue.Text = "A non-editable field in this stored procedure prevents editing";
                txtParamValue.TextChanged += this.txtParam1Example_TextChanged;
                txtParamValue.TextChanged += this.txtParamValue_TextChanged;
                return;
            }

            if (listView.Items.Count == 0)
            {
                grpboxSyncSettings.Enabled = false;
                txtParamValue.Text = "No parameters needed for this stored procedure";
                return;
            }

            if (listView.Items.Count > 0)
            {
                listView.Items[0].Selected = true;
                listView.Enabled = true;
                grpboxSyncSettings.Enabled = true;
            }
            else
            {
                grpboxSyncSettings.Enabled = false;
            }

            PopulateFunctionComment();
        }

        protected void PopulateFunctionComment()
        {
            if (_comment.IndexOf("Comment:") == -1)
            {
                txtboxComment.Text = "No comment supplied";
                return;
            }
            // 8 is the length of "Comment:", so only the text after that marker is shown.
            txtboxComment.Text = _comment.Substring(_comment.IndexOf("Comment:") + 8).Trim();
        }

        public void RefreshForm()
        {
            FillInForm(_sptask, _Tasks, pictureBox4.Image);
        }

        public void AddConnection(string sConnectionName)
        {
            IgnoreChanges = true;
            connectionSelector.Items.Add(sConnectionName);
            IgnoreChanges = false;
        }

        private void ConnectionsSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IgnoreChanges) return;

            var sConnection = connectionSelector.Items[connectionSelector.SelectedIndex].ToString();

            // 20 is the length of "UNKNOWN CONNECTION <", the placeholder added by FillInForm.
            // Selecting it does not touch the task's saved connection name.
            if (sConnection.Length > 20 && sConnection.StartsWith("UNKNOWN CONNECTION <")) //Missing connections are allowed to remain,
            {                                                                              // so they are only marked as invalid here
                _bConnectionValid = false;
            }
            else
            {
                _sptask.ConnectionName = sConnection;
                _sptask.Connection = (DBConnection)_sptask.UpdateConnection(sConnection);

                _bConnectionValid = RefreshConnection();

                if (_bConnectionValid)
                {
                    FillSchemaList();
                    _FillFunctionList();
                    PopulateFunctionDetails();
                }
            }

            SetDirtyTag();
        }

        private void BtnTestConnection_Click(object sender, EventArgs e)
        {
            // The original cursor is restored on every return path below.
            var cursor = this.Cursor;
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            if (_sptask.Connection == null)
            {
                this.Cursor = cursor;
                return;
            }
            if (_ogrUtils == null)
            {
                this.Cursor = cursor;
                AutoMessageBox.Show(this, "Problems with the OgrUtils.", System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (!_ogrUtils.CheckOgrCommands())
            {
                this.Cursor = cursor;
                AutoMessageBox.Show(this, "Unable to find the OGR commands", System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            var ogrstr = _sptask.Connection.FormattedOutput;
            var ok = _ogrUtils.OgrInfo(ogrstr);
            this.Cursor = cursor;
            if (ok)
            {
                AutoMessageBox.Show(this, "Connection is OK.", System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                AutoMessageBox.Show(this, "Connection failed.\n" + ogrstr, System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void _TxtboxTaskName_Enter(object sender, EventArgs e)
        {
            // The name on entry is kept so that a rejected rename can restore it.
            if (!IgnoreChanges) _sLast = txtboxTaskName.Text;
        }

        private void _TxtboxTaskName_TextChanged(object sender, EventArgs e)
        {
            if (!IgnoreChanges) SetDirtyTag();
        }

        private void _TxtboxTaskName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string sErrorMsg;

            sErrorMsg = RenameTask(txtboxTaskName.Text);

            if (!string.IsNullOrEmpty(sErrorMsg))
            {
                AutoMessageBox.Show(this, sErrorMsg, System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Restoring the old text and cancelling keeps focus in the box until a valid name
                // is entered.
                txtboxTaskName.Text = _sLast;
                txtboxTaskName.SelectAll();
                e.Cancel = true;
            }
        }

        public string RenameTask(string newName)
        {
            string errorMessage = "";

            if (IgnoreChanges) return errorMessage;

            // Keeping the current name is always accepted, so the task's own name does not fail
            // the uniqueness check.
            if (newName != _sOriginalTaskName)
            {
                if (newName == "")
                {
                    errorMessage = "The task name cannot be blank.";
                }
                else if (!_Tasks.CheckUniqueName(newName))
                {
                    errorMessage = "This task name is already being used.";
                }
            }
            if (string.IsNullOrWhiteSpace(errorMessage)) //The new name is OK
            {
                if (_sptask.Name != newName) SetDirtyTag();
                _sptask.Name = newName;
                if (Job != null)
                {
                    // The lookup uses the old name, so it must run before _sOriginalTaskName is
                    // updated below.
                    Job.myTaskList[_sOriginalTaskName].Name = newName;
                }
                _sOriginalTaskName = newName;
                tnSelected.Text = newName;
                RefreshDisplay();
            }

            return errorMessage;
        }

        private void FillSchemaList()
        {
            List<string> schemas = new List<string>();
            foreach (DataRow row in _Schemas[_sptask.Connection.DSNString].Rows)
            {
                string schema = row["schema"].ToString();
                // The "ishare" schema and schemas starting with '_' never appear by name. Their
                // functions are reached only through the pseudo items, and those are added only
                // for iShare connections.
                if (schema == "ishare" || schema.StartsWith("_"))
                {
                    continue; //Skip in favour of "- iShare -" filter item below
                }
                schemas.Add(row["schema"].ToString());
            }
            filterSelector.Items.Clear();
            if (_sptask.Connection.IsIshare)
            {
                filterSelector.Items.Add(_SELECT_WORKFLOW_FILTERS_ITEM);
                filterSelector.Items.Add(_SELECT_ISHARE_FILTERS_ITEM);
            }
            if (schemas.Count > 0)
            {
                filterSelector.Items.AddRange(schemas.ToArray());
            }
            // For a dictionary, FirstOrDefault yields a default pair when nothing matches, and its
            // Value is null.
            var spCurrent = _StoredProcedures[_sptask.Connection.DSNString].FirstOrDefault(x => x.Value.Schema == _sptask.FunctionSchema
                && x.Value.Name == _sptask.FunctionName).Value;
            string szFilter = _sptask.FunctionSchema; //the selected schema name
            if (spCurrent == null) //_sptask.FunctionName does not exist in the dropdown
            {
                if (szFilter == "ishare")
                {
                    // Functions in "ishare" whose names start with "wkf_" belong under "- Workflow
                    // -". All others in that schema belong under "- iShare -".
                    if (_sptask.FunctionName.StartsWith("wkf_"))
                    {
                        szFilter = _SELECT_WORKFLOW_FILTERS_ITEM;
                    }
                    else
                    {
                        szFilter = _SELECT_ISHARE_FILTERS_ITEM;
                    }
                }
            }
            else
            {
                if (_sptask.Connection.IsIshare)
                {
                    if (spCurrent.Schema == "ishare")
                    {
                        if (spCurrent.Name.StartsWith("wkf_"))
                        {
                            //Then redirect to the workflow function
                            szFilter = _SELECT_WORKFLOW_FILTERS_ITEM;
                        }
                        else
                        {
                            szFilter = _SELECT_ISHARE_FILTERS_ITEM;
                        }
                    }
                }
            }
            filterSelector.Text = szFilter;
        }

        private void _FillFunctionList()
        {
            // With no functions loaded, the function selector is left as it was.
            if (_StoredProcedures[_sptask.Connection.DSNString].Count == 0)
            {
                return;
            }

            string currentFunction = _sptask.FunctionName;
            // An empty filter is treated as "- Workflow -".
            string filter = string.IsNullOrEmpty(filterSelector.Text) ? _SELECT_WORKFLOW_FILTERS_ITEM : filterSelector.Text;
            Dictionary<int, string> values = new Dictionary<int, string>();
            string prev = string.Empty;
            int prevSuffix = 0;
            foreach (KeyValuePair<int, StoredProcedure> pair in _StoredProcedures[_sptask.Connection.DSNString])
            {
                bool include = false;
                StoredProcedure sp = pair.Value;
                switch (filter)
                {
                    case _SELECT_WORKFLOW_FILTERS_ITEM:
                        include = sp.Category == StoredProcedure.CategoryType.WORKFLOW;
                        break;
                    case _SELECT_ISHARE_FILTERS_ITEM:
                        include = sp.Category == StoredProcedure.CategoryType.ISHARE;
                        break;
                    default:
                        include = sp.Schema == filter;
                        break;
                }
                if (include)
                {
                    string name = sp.Name;
                    if (name == prev)
                    {
                        ++prevSuffix;
                        // Consecutive equal names get one more trailing space each, so overloads
                        // show as distinct entries. Three "foo" overloads become "foo", "foo " and
                        // "foo  ".
                        name = string.Format("{0}{1}", name, new string(' ', prevSuffix));
                    }
                    else
                    {
                        prevSuffix = 0;
                        prev = name;
                    }

                    values.Add(sp.rownum, name);
                }
            }
            // The DataSource is cleared first because a bound ComboBox does not allow its Items to
            // be changed.
            functionSelector.DataSource = null;
            functionSelector.Items.Clear();
            if (values.Count > 0)
            {
                functionSelector.DataSource = new BindingSource(values, null);
                functionSelector.DisplayMember = "Value";
                functionSelector.ValueMember = "Key";
                if (currentSP == null)
                {
                    functionSelector.Text = currentFunction;
                }
                else
                {
                    functionSelector.SelectedValue = currentSP.rownum;
                    functionSelector.Text = currentSP.Name;
                    // If the current function's rownum is not in the filtered list, currentSP is
                    // dropped and the details are fetched again by schema and typed name.
                    if (functionSelector.SelectedIndex == -1)
                    {
                        currentSP = null;
                        PopulateFunctionDetails(); //Reset the params list
                    }
                }
            }
        }

        private void GetStoredProcedures(string sConn)
        {
            if (string.IsNullOrWhiteSpace(sConn)) { return; }
            ObridorPGDBConnection dbConnection = new ObridorPGDBConnection(_sptask.Connection.DSNString, "");
            // The entry for this DSN exists before the query runs, and is removed again if
            // fetching fails.
            if (!_StoredProcedures.ContainsKey(sConn) || _StoredProcedures[sConn] == null)
            {
                _StoredProcedures[sConn] = new Dictionary<int, StoredProcedure>();
            }
            else
            {
                _StoredProcedures[sConn].Clear();
            }
            try
            {
                using (DataView dv = new DataView(dbConnection.GetFunctions()))
                {
                    // In a DataView filter only '*' and '%' are wildcards, so this drops functions
                    // whose names start with an underscore.
                    dv.RowFilter = "name NOT LIKE '_%'";
                    // Sorting by schema and name puts overloads of one function next to each
                    // other, and the name suffixing in _FillFunctionList relies on that.
                    dv.Sort = "schema ASC, name ASC, arg_count ASC";
                    foreach (DataRowView drv in dv)
                    {
                        int rownum = int.Parse(drv["rownum"].ToString());
                        string name = drv["name"].ToString();
                        string schema = drv["schema"].ToString();
                        string paramNames = drv["arg_names"].ToString();
                        string paramDataTypes = drv["arg_types"].ToString();
                        string comment = drv["comment"].ToString();
                        int argCount = int.Parse(drv["arg_count"].ToString());
                        // A function whose argument lists the constructor rejects is logged and
                        // skipped, so it does not stop the rest from loading.
                        try
                        {
                            StoredProcedure sp = new StoredProcedure(rownum, schema, name, paramNames, paramDataTypes, comment);
                            _StoredProcedures[sConn].Add(rownum, sp);
                        }
                        catch (ArgumentException)
                        {
                            logger.ErrorFormat("Failed to add {0} to list of available functions due to a problem with arguments", name);
                        }
                    }
                    // Schemas are taken from the filtered view without duplicates, so a schema
                    // holding only underscore-named functions is not listed.
                    DataTable schemas = dv.ToTable(true, "schema");
                    _Schemas[sConn] = schemas;
                }
            }
            catch (Exception ex)
            {
                _StoredProcedures.Remove(sConn);
                // The port error is recognised only by this text in the exception message.
                if (ex.Message.IndexOf("PORT=[Numeric]") > -1) //Wrong port
                {
                    logger.Error("Invalid port number detected when fetching functions", ex);
                    AutoMessageBox.Show(this, "The port number of the connection is invalid, please check it and try again", System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                else
                {
                    logger.Error("Error when fetching functions", ex);
                    AutoMessageBox.Show(this, "There was an error while fetching the functions", System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            finally
            {
                dbConnection = null;
            }
        }

        public override void RefreshDisplay()
        {
            // Requires tnSelected and its parent node to be set.
            lblDisplayName.Text = tnSelected.Parent.Text + " > " + txtboxTaskName.Text;
        }

        private void functionSelector_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // SelectedValue is the rownum key, because ValueMember is "Key".
            currentSP = _StoredProcedures[_sptask.Connection.DSNString][(int)functionSelector.SelectedValue];
            if (!IgnoreChanges)
            {
                // Values typed for the previous function do not fit the new signature, so they are
                // cleared on a user choice.
                _sptask.AdditionalParams = "";
            }
            // Changing the filter here raises filterSelector_SelectedIndexChanged, which can
            // refill the function list before the details are loaded below.
            switch (currentSP.Category)
            {
                case StoredProcedure.CategoryType.WORKFLOW:
                    filterSelector.SelectedItem = _SELECT_WORKFLOW_FILTERS_ITEM;
                    break;
                case StoredProcedure.CategoryType.ISHARE:
                    filterSelector.SelectedItem = _SELECT_ISHARE_FILTERS_ITEM;
                    break;
                default:
                    filterSelector.SelectedItem = currentSP.Schema;
                    break;
            }
            PopulateFunctionDetails();
        }

        private void functionSelector_Leave(object sender, EventArgs e)
        {
            PopulateFunctionDetails();
        }

        private void splitContainer1_Paint(object sender, PaintEventArgs e)
        {
            var split = sender as SplitContainer;
            
            Point[] p = new Point[3];

            int w = split.Width;
            int h = split.Height;
            int d = split.SplitterDistance;
            int sw = split.SplitterWidth;

            
            if (split.Orientation ==
                Orientation.Horizontal)
            {
                // Three dots are drawn 10 px apart, centred on the splitter. With width 634,
                // distance 129 and splitter width 10, they sit at x 307, 317 and 327 at y 134.
                p[0] = new Point(w / 2, d + sw / 2);
                p[1] = new Point(p[0].X - 10, p[0].Y);
                p[2] = new Point(p[0].X + 10, p[0].Y);
            }
            else
            {
                p[0] = new Point(d + sw / 2, h / 2);
                p[1] = new Point(p[0].X, p[0].Y - 10);
                p[2] = new Point(p[0].X, p[0].Y + 10);
            }

            foreach (Point item in p)
            {
                Point pt = item;
                pt.Offset(-2, -2);
                e.Graphics.FillEllipse(SystemBrushes.ControlDark,
                    new Rectangle(pt, new Size(3, 3)));
                // A light dot shifted one pixel over the dark one gives the raised grip look.
                pt.Offset(1, 1);
                e.Graphics.FillEllipse(SystemBrushes.ControlLight,
                    new Rectangle(pt, new Size(3, 3)));
            }
        }

        /// <summary>
        /// Parses a comma-separated argument list into names and types. An empty or null list means
        /// no parameters and disables the list view.
        /// </summary>
        private ParamCollection BuildParamsNew(string sParamList)
        {
            ParamCollection localParams = new ParamCollection();

            var parameterTypes = ParamDefinition.EditableTypes;

            if (string.IsNullOrEmpty(sParamList)) // It takes no parameters
            {
                listView.Enabled = false;
            }
            else
            {
                foreach (var param in sParamList.Split(','))
                {
                    ParamDefinition paramDefinition = new ParamDefinition();
                    var piece = param.Trim();
                    // The first type in EditableTypes that the piece ends with wins, ignoring
                    // case, so the order of that list decides overlapping matches. If "integer" is
                    // listed, "p_id integer" gives name "p_id" and type "integer".
                    var matchedType = parameterTypes.Find(t => piece.EndsWith(t, StringComparison.OrdinalIgnoreCase));
                    var paramName = "";
                    if (!string.IsNullOrEmpty(matchedType))
                    {
                        paramDefinition.Type = matchedType;
                        if (piece.Length > matchedType.Length)
                        {
                            paramName = piece.Substring(0, piece.Length - matchedType.Length).Trim();
                            paramDefinition.Name = paramName;
                        }
                    }
                    else
                    {
                        var words = piece.Split(' ');
                        // For three or more words, everything after the first word becomes the
                        // type. "ts timestamp with time zone" gives name "ts" and type "timestamp
                        // with time zone".
                        if (words.Length > 2)
                        {
                            // Pattern: timestamp with time zone
                            // Mimic: Pattern 1-> timestamp
                            //        Pattern 2-> with time zone
                            var wordSet = new List<string>(words);
                            wordSet.RemoveAt(0);
                            words[1] = string.Join(" ", wordSet.ToArray());
                        }
                        if (words.Length >= 2)
                        {
                            paramDefinition.Name = words[0];
                            paramDefinition.Type = words[1];
                        }
                        // A single word is taken as a type with no name, and the list shows the
                        // row number in its place.
                        if (words.Length == 1)
                        {
                            // Pattern: text
                            // Mimic: Pattern 1-> text
                            //        Pattern 2-> it is used as (text[] or text) in some types.
                            paramDefinition.Type = words[0];
                        }
                    }
                    localParams.Add(paramDefinition);
                }
                listView.Enabled = true;
            }

            return localParams;
        }

        /// <summary>
        /// Reads the parameter block of a function comment: "Params:N" and then one line per
        /// parameter, "ParamK:" followed by four ':'-separated fields. A missing line, a malformed
        /// line, or N of zero or less gives an empty collection and also clears the list and the
        /// edit box.
        /// </summary>
        private ParamCollection BuildParams(string sComment)
        {
            bool bSuccess = true;
            var pc = new ParamCollection();

            int nParams = 0;

            if (sComment.IndexOf("Params:") == -1)
            {
                bSuccess = false;
            }

            if (bSuccess)
            {
                // 7 is the length of "Params:", so only the text after it, up to the first CR, is
                // parsed as the count.
                var strParam = sComment.Substring(sComment.IndexOf("Params:") + 7);
                if (strParam.IndexOf("\r") > 0)
                {
                    strParam = strParam.Substring(0, strParam.IndexOf("\r"));
                }
                try
                {
                    nParams = int.Parse(strParam);
                    if (nParams <= 0) bSuccess = false;
                }
                catch
                {
                    bSuccess = false;
                }
            }

            if (bSuccess)
            {
                for (int i = 0; i < nParams; i++)
                {
                    var sParamNum = (i + 1).ToString();
                    var szParam = "Param" + sParamNum + ":";
                    var szParamFull = string.Empty;
                    if (sComment.IndexOf(szParam) > -1)
                    {
                        szParamFull = sComment.Substring(sComment.IndexOf(szParam));
                    }

                    if (szParamFull == string.Empty)
                    {
                        bSuccess = false;
                        break;
                    }
                    if (szParamFull.IndexOf("\r") > -1)
                    {
                        szParamFull = szParamFull.Substring(0, szParamFull.IndexOf("\r"));
                    }
                    var tok = szParamFull.Split(':');
                    // Each line, cut at its first CR, must split on ':' into exactly five parts:
                    // the "ParamK" label and four fields. A field containing ':' fails the whole
                    // block.
                    if (tok.Length != 5)
                    {
                        bSuccess = false;
                        break;
                    }
                    // Fields 1 and 2 are passed in swapped order. Field 4 is the last one on the
                    // line.
                    var pi = new ParamDefinition(tok[2], tok[1], tok[3], tok[4]);
                    pc.Add(pi);
                }
            }

            if (bSuccess)
            {
                listView.Enabled = true;
            }
            else
            {
                listView.Items.Clear();
                pc = new ParamCollection();
                listView.Enabled = false;
                txtParamValue.Text = string.Empty;
            }

            return pc;
        }

        private void FillParamsListView()
        {
            listView.Items.Clear();
            string[] examples = StoredProcedure.ParseParameters(_sptask.AdditionalParams);
            int i;
            string[] offlineExamples = new string[_params.Count];
            // Stored values are matched to parameters by position. Extra stored values are
            // dropped, and parameters without one stay null, which is shown as an empty string
            // below.
            for (i = 0; i < _params.Count && i < examples.Length; i++)
            {
                offlineExamples[i] = examples[i].ToString();
            }
            int nCtr;
            nCtr = 1;
            foreach (ParamDefinition pdef in _params)
            {
                // Descriptions are copied only when both lists have the same length. A comment
                // that lists more parameters than the signature gives no descriptions at all.
                if (_paramsComment.Count == _params.Count)
                {
                    pdef.Description = _paramsComment[nCtr - 1].Description;
                }
                pdef.Example = offlineExamples[nCtr - 1] == null ? string.Empty : offlineExamples[nCtr - 1];
                var item = new ListViewItem(nCtr.ToString() + ".");
                item.SubItems.Add(pdef.Name);
                item.SubItems.Add(pdef.Type);
                // Leading and trailing '$' are trimmed for display because non-integer values are
                // stored dollar-quoted, so "$$abc$$" shows as "abc".
                item.SubItems.Add(pdef.Example.Trim(new char[] { '$' }));
                item.SubItems.Add(pdef.Description);
                listView.Items.Add(item);
                if (nCtr == 1)
                {
                    txtParamValue.Text = pdef.Example.Trim(new char[] { '$' });
                }
                nCtr++;
            }
        }

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Loading the selected row's value into the edit box must not mark the task dirty or
            // rebuild AdditionalParams, so change handling is suppressed until the end.
            IgnoreChanges = true;
            if (listView.SelectedIndices.Count > 0)
            {
                int row = listView.SelectedIndices[0];
                string paramName = string.Empty;
                if (listView.Items[row].SubItems[1].Text.Trim().Length > 0)
                {
                    paramName = "'" + listView.Items[row].SubItems[1].Text.Trim() + "'";
                }
                else
                {
                    paramName = listView.Items[row].Text;
                }
                lblValue.Text = "Edit parameter " + paramName + ":";
                txtParamValue.Text = listView.Items[row].SubItems[3].Text.Trim(new char[] { '$' });
                txtParamValue.Enabled = true;
            }
            else
            {
                txtParamValue.Enabled = false;
            }
            IgnoreChanges = false;
        }

        private void txtParam1Example_TextChanged(object sender, EventArgs e)
        {
            if (listView.Items.Count == 0)
            {
                return;
            }

            // With nothing selected, the edit goes to row 0. _params can be indexed by row because
            // FillParamsListView adds exactly one row per parameter, in order.
            int nRow = 0;
            if (listView.SelectedIndices.Count > 0)
            {
                nRow = listView.SelectedIndices[0];
            }
            listView.Items[nRow].SubItems[3].Text = txtParamValue.Text;
            _params[nRow].Example = txtParamValue.Text;
            if (!IgnoreChanges) SetDirtyTag();
        }

        private void txtParamValue_TextChanged(object sender, EventArgs e)
        {
            if (IgnoreChanges) return;

            string[] exampleValues = new string[listView.Items.Count];
            for (int i = 0; i < listView.Items.Count; i++)
            {
                var subItems = listView.Items[i].SubItems;
                string format;
                // Only a row whose type is exactly "integer" is passed bare, and every other value
                // is wrapped in PostgreSQL dollar quotes. Rows (integer, 5) and (text, abc) give
                // AdditionalParams "5,$$abc$$".
                if (subItems[2].Text.Equals("integer", StringComparison.OrdinalIgnoreCase))
                {
                    format = "{0}";
                }
                else
                {
                    format = "$${0}$$";
                }
                exampleValues[i] = string.Format(format, subItems[3].Text);
            }
            _sptask.AdditionalParams = string.Join(",", exampleValues);
        }

        private void txtParamValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (listView.Items.Count == 0)
            {
                return;
            }

            int nRow = 0;
            if (listView.SelectedIndices.Count > 0)
            {
                nRow = listView.SelectedIndices[0];
            }

            if (listView.Items[nRow].SubItems[2].Text.Equals("integer", StringComparison.OrdinalIgnoreCase))
            {
                // Backspace (8) is always allowed. Any other key is rejected if the text with that
                // key appended would not parse as an int, so "12" followed by 'a' is refused.
                if (e.KeyChar == 8) { return; }
                int tempInt = 0;
                if (!int.TryParse(txtParamValue.Text + e.KeyChar.ToString(), out tempInt))
                {
                    e.Handled = true;
                }
            }
        }

        private void btnRunTask_Click(object sender, EventArgs e)
        {
            var formRunner = new FormRunning();
            formRunner.Hide();
            _sptask.Execute(formRunner, this, false);
            formRunner.Dispose();
        }

        private void cmbTimeout_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IgnoreChanges) { return; }
            var text = timeoutSelector.SelectedItem.ToString();
            System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"^\d{1,}");
            var result = rx.Match(text);
            if (result.Success)
            {
                // The leading number is scaled by the unit word. "15 seconds" gives 15, "2
                // minutes" gives 120, and "3 hours" gives 10800.
                var timeout = int.Parse(result.Value);
                if (text.IndexOf("minute") > -1)
                {
                    timeout = timeout * 60;
                }
                else if (text.IndexOf("hour") > -1)
                {
                    timeout = timeout * 3600;
                }
                _sptask.Timeout = timeout;
            }
            SetDirtyTag();
        }

        private void filterSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IgnoreChanges) { return; }

            string schema = (string)filterSelector.SelectedItem;

            //Do nothing if the schema isn't actually changing
            if (schema == _SELECT_WORKFLOW_FILTERS_ITEM && _sptask.FunctionSchema == "ishare" && _sptask.FunctionName.StartsWith("wkf_"))
            {
                //No actual change to the schema if we switch between "ishare" and "- Workflow -"
                return;
            }
            if (schema == _SELECT_ISHARE_FILTERS_ITEM && _sptask.FunctionSchema == "ishare" && !_sptask.FunctionName.StartsWith("wkf_"))
            {
                //No actual change to the schema if we switch between "ishare" and "- iShare -"
                return;
            }
            if (schema == _sptask.FunctionName)
            {
                return;
            }

            _FillFunctionList();
            PopulateFunctionDetails();
        }
    }
}
