/*
 * Lets an administrator choose which columns of a data source are shown, in what order, and with
 * what display name and link settings, and shows a live preview of the result. FillInForm gets the
 * column names in a way that depends on the source type, then fills the "available" and "shown"
 * list views, drops field definitions that are not shown, and builds the preview. The add, remove
 * and move handlers then edit _datasource.Fields, the lookup ResultFields and FieldsOrder so they
 * stay in step with the shown list, and most of them rebuild the preview. InitializeForm resets
 * the controls, and FillInForm must run before any handler, since the handlers read _datasource
 * and _datashareConfig.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using log4net;
using System.IO;
using Obridor.Shared.Core;
using Obridor.iShareData.Lib;


namespace Obridor.iShareData.Admin
{
	/// <summary>
	/// Field page of the admin tool. It uses the inherited IgnoreChanges flag and SetDirtyTag
	/// method throughout: the flag is raised while code fills controls, so change handlers do not
	/// copy those values back into the data source, and SetDirtyTag is called after user edits.
	/// </summary>
	public class FormFields : FormAdminBase
	{
		#region Variables

		private static readonly ILog logger = LogManager.GetLogger("FormFields");
		#region Controls
		#region "Form Controls"
		private System.Windows.Forms.Button btnFieldMoveDown;
		private System.Windows.Forms.Button btnFieldMoveUp;
		private System.Windows.Forms.Button btnRemoveField;
		private System.Windows.Forms.Button btnAddField;
		private System.Windows.Forms.ListView lstViewAvailableFields;
		private System.Windows.Forms.ListView lstViewFields;
		private System.Windows.Forms.GroupBox grpBoxFieldSettings;
		private System.Windows.Forms.ComboBox comboLinkField;
		private System.Windows.Forms.CheckBox chkLinkField;
		private System.Windows.Forms.TextBox txtFieldDisplayName;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.TextBox txtFieldBaseUrl;
		private System.Windows.Forms.TextBox txtFieldTarget;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Label labelFieldTitle;
		private System.Windows.Forms.DataGrid dataGridPreview;
		#endregion
		private System.Windows.Forms.ColumnHeader colHdrAvailFields;
		private System.Windows.Forms.ColumnHeader colHdrFields;
		/// <summary>
		/// Both list views share this image list. Image index 0 marks a column of the data source
		/// itself, and 1 marks a lookup field whose Tag holds the lookup data source name. Handlers
		/// branch on this index to decide whether to edit Fields or a lookup's ResultFields.
		/// </summary>
		private System.Windows.Forms.ImageList imageListFields;
		#region "UI Controls"
		private System.Windows.Forms.GroupBox groupBoxFields;
		private System.Windows.Forms.GroupBox groupBoxPreview;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox txtFieldName;
		private System.Windows.Forms.Label labelAvailable;
		private System.Windows.Forms.Label labelView;
		#endregion
		private System.ComponentModel.IContainer components;
		#endregion

		/// <summary>
		/// The data source being edited. FillInForm sets it, and the handlers change its Fields,
		/// FieldsOrder, lookup ResultFields and cached dtHold in place.
		/// </summary>
		private iShareDataSource _datasource;
		/// <summary>
		/// Supplies the shared connection for the internal and RSS types, and the named data
		/// sources that lookup fields are read from.
		/// </summary>
		private iShareDataConfig _datashareConfig;
		/// <summary>
		/// Database access for Standard, Internal, InternalMerged and RSS sources. FillInForm
		/// disposes it and creates a new one only in those branches. refreshDataPreview reads it
		/// only for the first three types.
		/// </summary>
		private IShareDbInfo _dbInfo;
		/// <summary>
		/// Column names offered by the current source. It is null when an RSS response yields no
		/// table, and an empty array for unhandled source types.
		/// </summary>
		private string[] _curSrcTableColumns;
		/// <summary>
		/// Index of the shown-list item whose settings were last loaded, or -1. Removing or moving
		/// an item resets it.
		/// </summary>
		int _preFieldIndex = -1;
		/// <summary>
		/// Last display name accepted by txtFieldDisplayName_Validating; an invalid entry is rolled
		/// back to this value.
		/// </summary>
		private string _displayNameBeforeEdit = string.Empty;
		#endregion

		#region Constructors & Destructor
		public FormFields()
		{
			InitializeComponent();
		}
        #endregion
        #region Methods
        /// Clean up any resources being used.
        protected override void Dispose( bool disposing )
		{
			// Only managed components from the designer container are disposed here; the base
			// class then finishes disposal.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region "Windows Form Designer generated code"
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormFields));
            this.groupBoxFields = new System.Windows.Forms.GroupBox();
            this.labelAvailable = new System.Windows.Forms.Label();
            this.btnFieldMoveDown = new System.Windows.Forms.Button();
            this.btnFieldMoveUp = new System.Windows.Forms.Button();
            this.btnRemoveField = new System.Windows.Forms.Button();
            this.btnAddField = new System.Windows.Forms.Button();
            this.lstViewAvailableFields = new System.Windows.Forms.ListView();
            this.colHdrAvailFields = new System.Windows.Forms.ColumnHeader();
            this.imageListFields = new System.Windows.Forms.ImageList(this.components);
            this.lstViewFields = new System.Windows.Forms.ListView();
            this.colHdrFields = new System.Windows.Forms.ColumnHeader();
            this.labelView = new System.Windows.Forms.Label();
            this.grpBoxFieldSettings = new System.Windows.Forms.GroupBox();
            this.comboLinkField = new System.Windows.Forms.ComboBox();
            this.chkLinkField = new System.Windows.Forms.CheckBox();
            this.txtFieldDisplayName = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.txtFieldBaseUrl = new System.Windows.Forms.TextBox();
            this.txtFieldTarget = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.txtFieldName = new System.Windows.Forms.TextBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.labelFieldTitle = new System.Windows.Forms.Label();
            this.groupBoxPreview = new System.Windows.Forms.GroupBox();
            this.dataGridPreview = new System.Windows.Forms.DataGrid();
            this.groupBoxFields.SuspendLayout();
            this.grpBoxFieldSettings.SuspendLayout();
            this.groupBoxPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxFields
            // 
            this.groupBoxFields.Controls.Add(this.labelAvailable);
            this.groupBoxFields.Controls.Add(this.btnFieldMoveDown);
            this.groupBoxFields.Controls.Add(this.btnFieldMoveUp);
            this.groupBoxFields.Controls.Add(this.btnRemoveField);
            this.groupBoxFields.Controls.Add(this.btnAddField);
            this.groupBoxFields.Controls.Add(this.lstViewAvailableFields);
            this.groupBoxFields.Controls.Add(this.lstViewFields);
            this.groupBoxFields.Controls.Add(this.labelView);
            this.groupBoxFields.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxFields.Location = new System.Drawing.Point(8, 48);
            this.groupBoxFields.Name = "groupBoxFields";
            this.groupBoxFields.Size = new System.Drawing.Size(356, 224);
            this.groupBoxFields.TabIndex = 1;
            this.groupBoxFields.TabStop = false;
            this.groupBoxFields.Text = "Fields";
            // 
            // labelAvailable
            // 
            this.labelAvailable.Location = new System.Drawing.Point(8, 16);
            this.labelAvailable.Name = "labelAvailable";
            this.labelAvailable.Size = new System.Drawing.Size(100, 16);
            this.labelAvailable.TabIndex = 0;
            this.labelAvailable.Text = "Available Fields:";
            // 
            // btnFieldMoveDown
            // 
            this.btnFieldMoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFieldMoveDown.BackColor = System.Drawing.SystemColors.Control;
            this.btnFieldMoveDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnFieldMoveDown.ForeColor = System.Drawing.SystemColors.Control;
            this.btnFieldMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("btnFieldMoveDown.Image")));
            this.btnFieldMoveDown.Location = new System.Drawing.Point(324, 112);
            this.btnFieldMoveDown.Name = "btnFieldMoveDown";
            this.btnFieldMoveDown.Size = new System.Drawing.Size(24, 24);
            this.btnFieldMoveDown.TabIndex = 7;
            this.btnFieldMoveDown.Click += new System.EventHandler(this.btnFieldMoveDown_Click);
            // 
            // btnFieldMoveUp
            // 
            this.btnFieldMoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFieldMoveUp.BackColor = System.Drawing.SystemColors.Control;
            this.btnFieldMoveUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnFieldMoveUp.ForeColor = System.Drawing.SystemColors.Control;
            this.btnFieldMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("btnFieldMoveUp.Image")));
            this.btnFieldMoveUp.Location = new System.Drawing.Point(324, 88);
            this.btnFieldMoveUp.Name = "btnFieldMoveUp";
            this.btnFieldMoveUp.Size = new System.Drawing.Size(24, 24);
            this.btnFieldMoveUp.TabIndex = 6;
            this.btnFieldMoveUp.Click += new System.EventHandler(this.btnFieldMoveUp_Click);
            // 
            // btnRemoveField
            // 
            this.btnRemoveField.BackColor = System.Drawing.SystemColors.Control;
            this.btnRemoveField.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRemoveField.ForeColor = System.Drawing.SystemColors.Control;
            this.btnRemoveField.Image = ((System.Drawing.Image)(resources.GetObject("btnRemoveField.Image")));
            this.btnRemoveField.Location = new System.Drawing.Point(152, 112);
            this.btnRemoveField.Name = "btnRemoveField";
            this.btnRemoveField.Size = new System.Drawing.Size(20, 24);
            this.btnRemoveField.TabIndex = 5;
            this.btnRemoveField.Click += new System.EventHandler(this.btnRemoveField_Click);
            // 
            // btnAddField
            // 
            this.btnAddField.BackColor = System.Drawing.SystemColors.Control;
            this.btnAddField.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAddField.ForeColor = System.Drawing.SystemColors.Control;
            this.btnAddField.Image = ((System.Drawing.Image)(resources.GetObject("btnAddField.Image")));
            this.btnAddField.Location = new System.Drawing.Point(152, 88);
            this.btnAddField.Name = "btnAddField";
            this.btnAddField.Size = new System.Drawing.Size(20, 24);
            this.btnAddField.TabIndex = 3;
            this.btnAddField.Click += new System.EventHandler(this.btnAddField_Click);
            // 
            // lstViewAvailableFields
            // 
            this.lstViewAvailableFields.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lstViewAvailableFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colHdrAvailFields});
            this.lstViewAvailableFields.Location = new System.Drawing.Point(8, 32);
            this.lstViewAvailableFields.MultiSelect = false;
            this.lstViewAvailableFields.Name = "lstViewAvailableFields";
            this.lstViewAvailableFields.Size = new System.Drawing.Size(136, 184);
            this.lstViewAvailableFields.SmallImageList = this.imageListFields;
            this.lstViewAvailableFields.TabIndex = 2;
            this.lstViewAvailableFields.View = System.Windows.Forms.View.SmallIcon;
            this.lstViewAvailableFields.DoubleClick += new System.EventHandler(this.lstViewAvailableFields_DoubleClick);
            this.lstViewAvailableFields.SelectedIndexChanged += new System.EventHandler(this.lstViewAvailableFields_SelectedIndexChanged);
            // 
            // colHdrAvailFields
            // 
            this.colHdrAvailFields.Width = 200;
            // 
            // imageListFields
            // 
            this.imageListFields.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListFields.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListFields.ImageStream")));
            this.imageListFields.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // lstViewFields
            // 
            this.lstViewFields.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lstViewFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colHdrFields});
            this.lstViewFields.HideSelection = false;
            this.lstViewFields.Location = new System.Drawing.Point(180, 32);
            this.lstViewFields.MultiSelect = false;
            this.lstViewFields.Name = "lstViewFields";
            this.lstViewFields.Size = new System.Drawing.Size(136, 184);
            this.lstViewFields.SmallImageList = this.imageListFields;
            this.lstViewFields.TabIndex = 4;
            this.lstViewFields.View = System.Windows.Forms.View.SmallIcon;
            this.lstViewFields.DoubleClick += new System.EventHandler(this.lstViewFields_DoubleClick);
            this.lstViewFields.SelectedIndexChanged += new System.EventHandler(this.lstViewFields_SelectedIndexChanged);
            // 
            // colHdrFields
            // 
            this.colHdrFields.Width = 200;
            // 
            // labelView
            // 
            this.labelView.Location = new System.Drawing.Point(180, 16);
            this.labelView.Name = "labelView";
            this.labelView.Size = new System.Drawing.Size(100, 16);
            this.labelView.TabIndex = 1;
            this.labelView.Text = "View Fields:";
            // 
            // grpBoxFieldSettings
            // 
            this.grpBoxFieldSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpBoxFieldSettings.Controls.Add(this.comboLinkField);
            this.grpBoxFieldSettings.Controls.Add(this.chkLinkField);
            this.grpBoxFieldSettings.Controls.Add(this.txtFieldDisplayName);
            this.grpBoxFieldSettings.Controls.Add(this.label16);
            this.grpBoxFieldSettings.Controls.Add(this.label17);
            this.grpBoxFieldSettings.Controls.Add(this.txtFieldBaseUrl);
            this.grpBoxFieldSettings.Controls.Add(this.txtFieldTarget);
            this.grpBoxFieldSettings.Controls.Add(this.label20);
            this.grpBoxFieldSettings.Controls.Add(this.labelName);
            this.grpBoxFieldSettings.Controls.Add(this.txtFieldName);
            this.grpBoxFieldSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpBoxFieldSettings.Location = new System.Drawing.Point(368, 48);
            this.grpBoxFieldSettings.Name = "grpBoxFieldSettings";
            this.grpBoxFieldSettings.Size = new System.Drawing.Size(520, 224);
            this.grpBoxFieldSettings.TabIndex = 2;
            this.grpBoxFieldSettings.TabStop = false;
            this.grpBoxFieldSettings.Text = "Field setting";
            // 
            // comboLinkField
            // 
            this.comboLinkField.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboLinkField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboLinkField.Location = new System.Drawing.Point(8, 120);
            this.comboLinkField.Name = "comboLinkField";
            this.comboLinkField.Size = new System.Drawing.Size(504, 21);
            this.comboLinkField.TabIndex = 5;
            this.comboLinkField.SelectedIndexChanged += new System.EventHandler(this.comboLinkField_SelectedIndexChanged);
            // 
            // chkLinkField
            // 
            this.chkLinkField.Location = new System.Drawing.Point(8, 104);
            this.chkLinkField.Name = "chkLinkField";
            this.chkLinkField.Size = new System.Drawing.Size(104, 14);
            this.chkLinkField.TabIndex = 4;
            this.chkLinkField.Text = "Link this field";
            this.chkLinkField.Click += new System.EventHandler(this.TextChangedGeneral);
            this.chkLinkField.CheckedChanged += new System.EventHandler(this.chkLinkField_CheckedChanged);
            // 
            // txtFieldDisplayName
            // 
            this.txtFieldDisplayName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFieldDisplayName.Location = new System.Drawing.Point(8, 80);
            this.txtFieldDisplayName.Name = "txtFieldDisplayName";
            this.txtFieldDisplayName.Size = new System.Drawing.Size(504, 20);
            this.txtFieldDisplayName.TabIndex = 3;
            this.txtFieldDisplayName.Text = "";
            this.txtFieldDisplayName.Validating += new System.ComponentModel.CancelEventHandler(this.txtFieldDisplayName_Validating);
            this.txtFieldDisplayName.TextChanged += new System.EventHandler(this.FieldTextChanged);
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(8, 144);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(59, 14);
            this.label16.TabIndex = 6;
            this.label16.Text = "Base URL:";
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(8, 64);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(78, 14);
            this.label17.TabIndex = 2;
            this.label17.Text = "Display Name:";
            // 
            // txtFieldBaseUrl
            // 
            this.txtFieldBaseUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFieldBaseUrl.Location = new System.Drawing.Point(8, 160);
            this.txtFieldBaseUrl.Name = "txtFieldBaseUrl";
            this.txtFieldBaseUrl.Size = new System.Drawing.Size(504, 20);
            this.txtFieldBaseUrl.TabIndex = 7;
            this.txtFieldBaseUrl.Text = "";
            this.txtFieldBaseUrl.TextChanged += new System.EventHandler(this.FieldTextChanged);
            // 
            // txtFieldTarget
            // 
            this.txtFieldTarget.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFieldTarget.Location = new System.Drawing.Point(8, 200);
            this.txtFieldTarget.Name = "txtFieldTarget";
            this.txtFieldTarget.Size = new System.Drawing.Size(504, 20);
            this.txtFieldTarget.TabIndex = 9;
            this.txtFieldTarget.Text = "";
            this.txtFieldTarget.TextChanged += new System.EventHandler(this.FieldTextChanged);
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(8, 184);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(40, 14);
            this.label20.TabIndex = 8;
            this.label20.Text = "Target:";
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(8, 24);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(78, 16);
            this.labelName.TabIndex = 0;
            this.labelName.Text = "Name:";
            // 
            // txtFieldName
            // 
            this.txtFieldName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFieldName.Enabled = false;
            this.txtFieldName.Location = new System.Drawing.Point(8, 40);
            this.txtFieldName.Name = "txtFieldName";
            this.txtFieldName.Size = new System.Drawing.Size(504, 20);
            this.txtFieldName.TabIndex = 1;
            this.txtFieldName.Text = "";
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
            this.pictureBox3.Location = new System.Drawing.Point(8, 8);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(36, 36);
            this.pictureBox3.TabIndex = 7;
            this.pictureBox3.TabStop = false;
            // 
            // labelFieldTitle
            // 
            this.labelFieldTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelFieldTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
            this.labelFieldTitle.Location = new System.Drawing.Point(48, 8);
            this.labelFieldTitle.Name = "labelFieldTitle";
            this.labelFieldTitle.Size = new System.Drawing.Size(840, 32);
            this.labelFieldTitle.TabIndex = 0;
            this.labelFieldTitle.Text = "Field Information";
            // 
            // groupBoxPreview
            // 
            this.groupBoxPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxPreview.Controls.Add(this.dataGridPreview);
            this.groupBoxPreview.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxPreview.Location = new System.Drawing.Point(8, 276);
            this.groupBoxPreview.Name = "groupBoxPreview";
            this.groupBoxPreview.Size = new System.Drawing.Size(880, 276);
            this.groupBoxPreview.TabIndex = 3;
            this.groupBoxPreview.TabStop = false;
            this.groupBoxPreview.Text = "Data Preview";
            // 
            // dataGridPreview
            // 
            this.dataGridPreview.AllowSorting = false;
            this.dataGridPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridPreview.DataMember = "";
            this.dataGridPreview.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGridPreview.Location = new System.Drawing.Point(4, 16);
            this.dataGridPreview.Name = "dataGridPreview";
            this.dataGridPreview.ReadOnly = true;
            this.dataGridPreview.Size = new System.Drawing.Size(872, 256);
            this.dataGridPreview.TabIndex = 0;
            // 
            // FormFields
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(894, 575);
            this.ControlBox = false;
            this.Controls.Add(this.grpBoxFieldSettings);
            this.Controls.Add(this.groupBoxPreview);
            this.Controls.Add(this.groupBoxFields);
            this.Controls.Add(this.labelFieldTitle);
            this.Controls.Add(this.pictureBox3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormFields";
            this.ShowInTaskbar = false;
            this.Text = "FormFields";
            this.groupBoxFields.ResumeLayout(false);
            this.grpBoxFieldSettings.ResumeLayout(false);
            this.groupBoxPreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridPreview)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

		public void InitializeForm()
		{
			// The flag stays raised while text boxes and the checkbox are cleared, so their change
			// handlers do not write empty values into the data source.
			IgnoreChanges = true;
			// set start values
			_preFieldIndex = -1;

			this.lstViewAvailableFields.Items.Clear();
			this.lstViewFields.Items.Clear();
			// The selection is cleared before the items, so the combo never points at an entry
			// that is being removed.
			this.comboLinkField.SelectedIndex = -1;
			this.comboLinkField.Items.Clear();
			this.txtFieldName.Text = string.Empty;
			this.txtFieldDisplayName.Text = string.Empty;
			this.txtFieldBaseUrl.Text = string.Empty;
			this.txtFieldTarget.Text = string.Empty;
			this.chkLinkField.Checked = false;

			// set the data grid
			this.dataGridPreview.DataSource = null;

			// textboxes
			this.comboLinkField.Enabled = false;
			this.txtFieldBaseUrl.Enabled = false;
			this.txtFieldDisplayName.Enabled = false;
			this.chkLinkField.Enabled = false;
			this.txtFieldTarget.Enabled = false;

			// buttons
			this.btnAddField.Enabled = false;
			this.btnRemoveField.Enabled = false;
			this.btnFieldMoveUp.Enabled = false;
			this.btnFieldMoveDown.Enabled = false;
			IgnoreChanges = false;
		}

		/// <summary>
		/// Does nothing but lower IgnoreChanges when datasource is null. Otherwise the order
		/// matters: column names are loaded first, the combo and both lists are filled from them,
		/// stale definitions are pruned, and only then is the preview built from the pruned Fields.
		/// </summary>
		public void FillInForm(iShareDataSource datasource, iShareDataConfig datashareConfig)
		{
			if(datasource != null)
			{
				// The current cursor is saved so it can be restored once the possibly slow queries
				// and fetches finish.
				Cursor cur = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				this._datasource = datasource;
				_datashareConfig = datashareConfig;

				IgnoreChanges = true;
				this.labelFieldTitle.Text = _datasource.sDisplayName + " > Field Information";

				// Drops the connection object of the previously edited source before any branch
				// replaces it.
				_dbInfo?.Dispose();
				// getting the column names for the Source Table or SQL statement
				if(datasource.DSType == DataSourceTypes.DS_Standard)
				{
					// Standard sources use their own DSN, while the internal types below use the
					// configuration's shared connection.
					_dbInfo = new IShareDbInfo(datasource.sDSN);
					_curSrcTableColumns = getFieldListStandard(_dbInfo, datasource.sSQL);
				}					
				// getting the column names for the Source Table or SQL statement
				else if(datasource.DSType == DataSourceTypes.DS_Internal || datasource.DSType == DataSourceTypes.DS_InternalMerged)
				{
					_dbInfo = new IShareDbInfo(datashareConfig.Connection);
					_curSrcTableColumns = getFieldListStandard(_dbInfo, datasource.sSQL);
				}
				// getting the column names for the Source Table or SQL statement
				else if(datasource.DSType == DataSourceTypes.DS_InternalExec)
				{
					// dtHold caches the fetched table on the data source, so the query or function
					// runs only when nothing is cached yet; refreshDataPreview reuses the same
					// cache.
					if(datasource.dtHold == null)
						datasource.dtHold = this.getDataTableIntExc(datasource.sSQL, datashareConfig.Connection);

					_curSrcTableColumns = getFieldListFromDT(datasource.dtHold);					
				}
				// getting the column names for the Source Table or SQL statement
				else if(datasource.DSType == DataSourceTypes.DS_InternalFunction)
				{
					if(datasource.dtHold == null)
						datasource.dtHold = this.getDataTableIntFn(datasource.sName, datasource.sFunction, datasource.Params, datashareConfig.Connection);

					_curSrcTableColumns = getFieldListFromDT(datasource.dtHold);					
				}
				else if (datasource.DSType == DataSourceTypes.DS_Dynamic)
				{
					// Dynamic sources take their column list from the field definitions they
					// already hold, so the available list can only offer names that are already in
					// Fields.
					List<string> allFields = new List<string>();
					foreach (LinkFieldDefinition linkField in datasource.Fields)
					{
						allFields.Add(linkField.Name);
					}
					_curSrcTableColumns = allFields.ToArray();
				}
				else if(datasource.DSType == DataSourceTypes.DS_RSS)
				{
					_dbInfo = new IShareDbInfo(datashareConfig.Connection);

					// The XML response is cached on the data source and fetched only while it is
					// empty. A path that exists as a local file is read from disk; any other
					// location is requested as a URL.
					if(datasource.XmlResponse.Length == 0)
					{
						if(File.Exists(datasource.XmlLocation))
						{
							StreamReader objReader = new StreamReader(datasource.XmlLocation);
							datasource.XmlResponse = objReader.ReadToEnd();
							objReader.Close();
						}
						else
							datasource.XmlResponse = WebUtils.GetUrlResponse(datasource.XmlLocation,false,0);

						if(datasource.XmlTransform.Length > 0 && datasource.XmlResponse.Length > 0)
						{
                            try
                            {
                                // The transform path is resolved against the working directory.
                                // The trailing separator is needed for Uri resolution: with the
                                // working directory C:\app and XmlTransform xsl\feed.xsl the
                                // result is C:\app\xsl\feed.xsl, whereas without the separator the
                                // final "app" segment would be replaced.
                                datasource.XmlResponse = XmlUtils.PerformXslTransformation(new Uri(new Uri(Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar), datasource.XmlTransform), datasource.XmlResponse, "", true);
                            }
                            catch
                            {
                                AutoMessageBox.Show(this, "Problem encountered with the transformation", "RSS Transformation", MessageBoxButtons.OK, MessageBoxIcon.Error);
								// After a failed transform the response is emptied, so the parse
								// below finds no table and both lists stay empty.
								datasource.XmlResponse = string.Empty;
							}
						}
					}

					// This stays null unless the XML parses into at least one table; only the
					// first table's columns are used.
					_curSrcTableColumns = null;
					DataSet dsPreview = new DataSet();
					if(XmlUtils.GetDataSetFromXMLString(datasource.XmlResponse, ref dsPreview))
					{
						if(dsPreview.Tables.Count > 0)
						{
							_curSrcTableColumns = getFieldListFromDT(dsPreview.Tables[0]);
						}
					}					
				}
				else
				{
					this._curSrcTableColumns = new string[0];
				}

				// checkLinkFieldCollection runs only when columns were found, so a source that
				// returned nothing does not have all its field definitions deleted.
				updateComboLinkedField(false);
				updateCheckListFields();
				if(_curSrcTableColumns != null && _curSrcTableColumns.Length > 0)
					checkLinkFieldCollection();
				refreshDataPreview();

				// Selecting the first shown item raises lstViewFields_SelectedIndexChanged, which
				// fills the settings panel and lowers IgnoreChanges itself before the final reset
				// below.
				if(lstViewFields.Items.Count > 0)
				{
					lstViewFields.Items[0].Selected = true;
					lstViewFields.Select();
				}
				Cursor.Current = cur;
			}
			IgnoreChanges = false;
		}

        /// <summary>
        /// Index 0 is always a blank entry meaning "no link column", and the source columns follow
        /// from index 1; chkLinkField_CheckedChanged relies on this layout.
        /// </summary>
        private void updateComboLinkedField(bool keepCurrent)
        {			
			comboLinkField.Items.Clear();
			comboLinkField.Items.Add(string.Empty);

			if(_curSrcTableColumns != null)
			{
				foreach(string colName in _curSrcTableColumns)
				{
					comboLinkField.Items.Add(colName);
				}
			}
		}

		/// <summary>
		/// Rebuilds both lists from scratch. Every source column (image 0) and every field of each
		/// lookup source (image 1, tagged with the lookup name) starts as available, then the
		/// fields in use are moved into the shown list. When FieldsOrder is set it decides the
		/// shown order, for example "NAME,Town,ADDR" gives exactly that order. Otherwise all Fields
		/// come first, followed by the lookup result fields.
		/// </summary>
		private void updateCheckListFields()
		{
			lstViewAvailableFields.Items.Clear();
			lstViewFields.Items.Clear();

			if(this._curSrcTableColumns == null)
			{
				return;
			}

			foreach(string colName in _curSrcTableColumns)
			{
				ListViewItem item = new ListViewItem(colName,0);
				lstViewAvailableFields.Items.Add(item);					
			}

			// Lookup fields are read from the configuration's data source with the same name as
			// the lookup, not from the lookup's own ResultFields.
			foreach(LookupDataSource lds in _datasource.LookupDataSources)
			{
				string dsName = lds.Name;
				foreach(LinkFieldDefinition field in _datashareConfig.iShareDataSources[dsName].Fields)
				{
					ListViewItem item = new ListViewItem(field.Name, 1);
					item.Tag = lds.Name;
					lstViewAvailableFields.Items.Add(item);
				}
			}

			if(this._datasource.FieldsOrder != null && this._datasource.FieldsOrder.Length > 0)
			{
				string[] fieldsAvail = _datasource.FieldsOrder.Split(',');

				foreach(string field in fieldsAvail)
				{
					// Each name in FieldsOrder is matched first against the source field
					// definitions, and only when none matches against the lookup result fields.
					// Names that match neither are skipped, and Fields entries missing from
					// FieldsOrder stay available and are later pruned by checkLinkFieldCollection.
					bool bFound = false;
					foreach(LinkFieldDefinition linkField in _datasource.Fields)
					{						
						if(field == linkField.Name)
						{
							this.removeFieldFromAvailable(linkField.Name, 0);
							bFound = true;
							break;
						}
					}
					if(!bFound)
					{
						foreach(LookupDataSource lds in _datasource.LookupDataSources)
						{
							foreach(BaseFieldDefinition lookupField in lds.ResultFields)
							{
								if(field == lookupField.Name)
								{
									// A selected lookup field that its lookup source no longer
									// offers is removed from ResultFields. The break right after
									// the removal stops the enumeration of the collection that was
									// just changed.
									if(!this.removeFieldFromAvailable(lookupField.Name, 1))
									{
										// doesnt exist anymore
										lds.ResultFields.Remove(lookupField.Name);
									}
									break;
								}
							}
						}

					}
				}
			}
			else
			{
				// remove both link and look up fields
				foreach(LinkFieldDefinition linkField in _datasource.Fields)
				{
					this.removeFieldFromAvailable(linkField.Name, 0);
				}

				// do the lookup that currently exist in the data source seperately
				foreach(LookupDataSource lds in _datasource.LookupDataSources)
				{
					foreach(BaseFieldDefinition lookupField in lds.ResultFields)
					{
						this.removeFieldFromAvailable(lookupField.Name, 1);
					}
				}
			}
		}

		/// <summary>
		/// gets the field names from the current datasource 
		/// </summary>
		/// <returns></returns>
		private string[] getDataSourceResultFields()
		{
			return getDataSourceResultFields(false);
		}

		/// <summary>
		/// Builds a list of names in Fields order, with no duplicates or empty strings. Each field
		/// contributes its name, or its display name when bDisplayName is true, followed by its
		/// UniqueIdField. Example with display names: A ("Alpha", link "ID") and B ("", link "ID")
		/// give ["Alpha","ID"]. Lookup fields are not included.
		/// </summary>
		private string[] getDataSourceResultFields(bool bDisplayName)
		{
			Queue resultQueue = new Queue();

			for(int i = 0; i < _datasource.Fields.Count; i++)
			{
				if(bDisplayName) // use the display name instead
				{
					if(!resultQueue.Contains(_datasource.Fields[i].DisplayName) && _datasource.Fields[i].DisplayName != "")
						resultQueue.Enqueue(_datasource.Fields[i].DisplayName);
				}
				else
				{
					if(!resultQueue.Contains(_datasource.Fields[i].Name) && _datasource.Fields[i].Name != "")
						resultQueue.Enqueue(_datasource.Fields[i].Name);
				}

				if(!resultQueue.Contains(_datasource.Fields[i].UniqueIdField) && _datasource.Fields[i].UniqueIdField != "")
					resultQueue.Enqueue(_datasource.Fields[i].UniqueIdField);
			}
			// Queue.ToArray keeps insertion order, so the array follows the Fields order.
			string[] resultArray = new string[resultQueue.Count];
			resultQueue.ToArray().CopyTo(resultArray,0);
			resultQueue = null;

			return resultArray;
		}

		/// <summary>
		/// Moves the first available item that matches both the text and the image index to the end
		/// of the shown list, keeping its Tag. The image check keeps a source column and a lookup
		/// field with the same name apart. Returns false when nothing matches.
		/// </summary>
		private bool removeFieldFromAvailable(string removedItem, int imageIndex)
		{
			bool removed = false;
			for(int i = 0; i < lstViewAvailableFields.Items.Count; i++)
			{
				if(removedItem == lstViewAvailableFields.Items[i].Text && lstViewAvailableFields.Items[i].ImageIndex == imageIndex)
				{
					ListViewItem selItem = new ListViewItem(removedItem, lstViewAvailableFields.Items[i].ImageIndex);
					selItem.Tag = lstViewAvailableFields.Items[i].Tag;
					lstViewFields.Items.Add(selItem);

					lstViewAvailableFields.Items.RemoveAt(i);
					removed = true;
					break;
				}
			}
			return removed;
		}

		#region data preview

		/// <summary>
		/// Fetches sample rows for the source type, trims them, applies link and naming settings,
		/// and orders the columns by the current display names before binding them to the grid. For
		/// source types not handled here the table stays null.
		/// </summary>
		private void refreshDataPreview()
		{			
			DataTable dtPreview = null;
			// getting data
			if(_datasource.DSType == DataSourceTypes.DS_Standard
				|| _datasource.DSType == DataSourceTypes.DS_Internal || _datasource.DSType == DataSourceTypes.DS_InternalMerged)
			{
				// Database types query fresh sample rows on every refresh rather than using the
				// dtHold cache.
				dtPreview = _dbInfo.GetSampleData(_datasource.sSQL);
			}
			else if(_datasource.DSType == DataSourceTypes.DS_RSS)
			{
				if(_datasource.dtHold == null || _datasource.bNeedsUpdating)
				{
					// RSS rows come from the XML response cached by FillInForm; bNeedsUpdating
					// forces a rebuild of the cached table.
					_datasource.dtHold = GetSampleDataRSS(_datasource.XmlResponse);
					_datasource.bNeedsUpdating = false;
				}
				dtPreview = _datasource.dtHold;
			}
			else if(_datasource.DSType == DataSourceTypes.DS_InternalExec)
			{
				if(_datasource.dtHold == null || _datasource.bNeedsUpdating)
				{
					_datasource.dtHold = this.getDataTableIntExc(_datasource.sSQL, _datashareConfig.Connection);
					_datasource.bNeedsUpdating = false;
				}
				dtPreview = _datasource.dtHold;
			}
			else if(_datasource.DSType == DataSourceTypes.DS_InternalFunction)
			{
				if(_datasource.dtHold == null || _datasource.bNeedsUpdating)
				{
					_datasource.dtHold = this.getDataTableIntFn(_datasource.sName, _datasource.sFunction, 
						_datasource.Params, _datashareConfig.Connection);
					_datasource.bNeedsUpdating = false;
				}
				dtPreview = _datasource.dtHold;
			}
			else if (_datasource.DSType == DataSourceTypes.DS_Dynamic)
			{
				if (_datasource.dtHold == null || _datasource.bNeedsUpdating)
				{
					DataSet ds = null;
					try
					{
						// When the plugin preview has no tables, dtHold and bNeedsUpdating stay as
						// they were, so the next refresh tries again. On an exception the user is
						// warned and the earlier cached table, if any, is shown.
						ds = DynamicDataSource.PreviewPlugin(DynamicDataSource.GetPlugin(_datasource.sName));
						if (ds.Tables.Count > 0)
						{
							_datasource.dtHold = ds.Tables[0];
							_datasource.bNeedsUpdating = false;
						}
					}
					catch
					{
						AutoMessageBox.Show(this, "There was a problem retrieving the sample data from the data source", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					finally
					{
						if (ds != null)
						{
							ds.Dispose();
						}
					}
				}
				dtPreview = _datasource.dtHold;
			}
			// For the cached types dtPreview is the dtHold table itself, so trimming and geometry
			// conversion change the cached copy too.
			SanitizeSampleData(dtPreview);
			// The order string is built from display names and link columns, and the columns are
			// reordered by it only after the two data source calls, which take the table by ref
			// and may replace it.
			string curOrderString = StringUtils.Concat(getDataSourceResultFields(true),",");
						
			// need to identify fields that will be links
			_datasource.SetLinkFields(ref dtPreview, _datasource.Fields);

			// identring field names if required
			_datasource.RefineFieldNames(ref dtPreview, _datasource.Fields);

			DataUtils.ReorderTableFields(ref dtPreview, curOrderString);

			// An empty order string leaves the grid without a table, and a single name narrows it
			// to that one column.
			SyncFieldsWithPreview(ref dtPreview, curOrderString);
            dataGridPreview.DataSource = dtPreview;
		}

		/// <summary>
		/// if its got just one field then the field list & the datagrid must be the same
		/// </summary>
		/// <param name="destTable"></param>
		/// <param name="sFieldsDisplayOrder"></param>
		private void SyncFieldsWithPreview(ref DataTable destTable, string sFieldsDisplayOrder)
		{
            if (sFieldsDisplayOrder.Length == 0)
            {
                destTable = null;
                return;
            }

			if(destTable != null && sFieldsDisplayOrder.IndexOf(",") == -1)
			{
				// reinit the datatable
				DataTable newtable = new DataTable(destTable.TableName);

				foreach(object key in destTable.ExtendedProperties.Keys)
					newtable.ExtendedProperties.Add(key, destTable.ExtendedProperties[key]);

				DataColumn col = destTable.Columns[sFieldsDisplayOrder];
				newtable.Columns.Add(new DataColumn(col.ColumnName, col.DataType));

				foreach(DataRow curRow in destTable.Rows)
				{
					DataRow newRow = newtable.NewRow();
					newRow[col.ColumnName] = curRow[col];
					newtable.Rows.Add(newRow);
				}

				destTable = newtable;
			}
		}

        /// <summary>
        /// Replaces a column with a string column of the same name and position that holds each
        /// value's text. Text over 200 characters is cut to 196 plus " ...", so a 250-character
        /// value becomes exactly 200. A temporary "__name__" column is used because both columns
        /// exist at once; it takes the real name only after the original is removed.
        /// </summary>
        private void _ReplacePostGISGeometry(DataTable table, string name)
        {
            DataColumn column = table.Columns[name];
            int ordinal = column.Ordinal;
            DataColumn newColumn = new DataColumn(string.Format("__{0}__", name), typeof(string));
            table.Columns.Add(newColumn);
            foreach (DataRow row in table.Rows)
            {
                string value = row[column].ToString();
                if (value.Length > 200)
                {
                    value = value.Substring(0, 196) + " ...";
                }
                row[newColumn] = value;
            }
            newColumn.SetOrdinal(ordinal);
            table.Columns.Remove(column);
            newColumn.ColumnName = name;
        }

        /// <summary>
        /// Cuts string values longer than 200 characters to their first 200, treating DBNull as
        /// empty. Columns whose type is in the Npgsql serializable namespace are only collected in
        /// the loop and converted afterwards, because replacing columns while enumerating
        /// dt.Columns is not allowed. A null or empty table leaves the list empty, so nothing is
        /// converted.
        /// </summary>
        private void SanitizeSampleData(DataTable dt)
        {
            List<string> geometryColumnNames = new List<string>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataColumn column in dt.Columns)
                {
                    if (column.DataType.Equals(typeof(System.String)))
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            string text = "";
                            if (row[column] is DBNull == false)
                            {
                                text = (string)row[column];
                            }
                            if (text.Length > 200)
                            {
                                row[column] = text.Substring(0, 200);
                            }
                        }
                    }
                    else if (column.DataType.Namespace == "Obridor.Shared.NpgsqlSerializableTypes")
                    {
                        geometryColumnNames.Add(column.ColumnName);
                    }
                }
            }
            foreach (string name in geometryColumnNames)
            {
                _ReplacePostGISGeometry(dt, name);
            }
        }

		#endregion

		/// <summary>
		/// Stores the shown list as a comma-joined string, lookup fields included, and skips items
		/// with empty text. For example, items NAME and Town give "NAME,Town". An empty list stores
		/// "". updateCheckListFields reads this string back to rebuild the order.
		/// </summary>
		private void updateFieldsOrder()
		{
			if(lstViewFields.Items.Count > 0)
			{
				string strFields = string.Empty;
				for(int i=0;i<lstViewFields.Items.Count;++i)
				{
					if(lstViewFields.Items[i].Text.Length > 0)
					{
						strFields += lstViewFields.Items[i].Text + ",";
					}
				}

				if(strFields.Length>0)
				{
					strFields = strFields.Substring(0,strFields.Length-1);
				}

				_datasource.FieldsOrder = strFields;
			}
			else
			{
				_datasource.FieldsOrder = "";
			}
		}

		/// <summary>
		/// Swaps text, image and tag between the item at index and its neighbour above (moveUp) or
		/// below. The ListViewItem objects stay in place, so the caller must reselect the
		/// neighbour, and the neighbour must exist.
		/// </summary>
		private void swapFieldOrder(bool moveUp, int index)
		{
			int coef = moveUp? -1 : 1;
			string sTmp = lstViewFields.Items[index+coef].Text;
			int imageIndexTmp = lstViewFields.Items[index+coef].ImageIndex;
			object tagTmp = lstViewFields.Items[index+coef].Tag;

			string _sTm = lstViewFields.Items[index].Text;
			int _imageIndexTmp = lstViewFields.Items[index].ImageIndex;
			object _tagTmp = lstViewFields.Items[index].Tag;

			lstViewFields.Items[index].Text = sTmp;
			lstViewFields.Items[index].ImageIndex = imageIndexTmp;
			lstViewFields.Items[index].Tag = tagTmp;

			lstViewFields.Items[index+coef].Text = _sTm;
			lstViewFields.Items[index+coef].ImageIndex = _imageIndexTmp;
			lstViewFields.Items[index+coef].Tag = _tagTmp;
		}

		/// <summary>
		/// Returns a copy of the first table parsed from the XML, trimmed by the loop below, or
		/// null on failure. A failed parse or an exception, including a parse that yields no
		/// tables, is logged rather than thrown.
		/// </summary>
		public DataTable GetSampleDataRSS(string sRSSResponse)
		{
			DataTable dtSampleData = null;
		
			try
			{
				DataSet dsTemp = new DataSet();
				DataTable tempTable;
				if(XmlUtils.GetDataSetFromXMLString(sRSSResponse, ref dsTemp))
				{
					tempTable = dsTemp.Tables[0];

					if(tempTable != null)
					{
						// delete all record after 20 (if there is that many)
						if(tempTable.Rows.Count > 20)
						{
							// The loop removes from the end down to index 19. A 25-row table keeps
							// rows 0–18, which is 19 rows, while a table of exactly 20 rows is
							// left whole.
							for(int i = tempTable.Rows.Count; i > 19; i--)
							{
								tempTable.Rows.RemoveAt(i-1);
							}
						}

						// copy result to return object
						dtSampleData = tempTable.Copy();
					}
				}
				else
				{
					logger.Error("Getting sample data for the XML Feed");
				}
			}
			catch(Exception ex)
			{
				logger.Error("Getting sample data for RSS Feed", ex);
			}
			
			return dtSampleData;
		}

		/// <summary>
		/// Deletes field definitions whose name is not in the shown list, such as fields left out
		/// of FieldsOrder or whose column has disappeared. They are collected first so that Fields
		/// is not changed while it is being enumerated.
		/// </summary>
		private void checkLinkFieldCollection()
		{
			ArrayList tempList = new ArrayList();
			foreach(LinkFieldDefinition field in _datasource.Fields)
			{
				bool datasourceExistsInListView = false;
				for(int i=0;i<this.lstViewFields.Items.Count;++i)
				{
					if(field.Name == this.lstViewFields.Items[i].Text)
					{
						datasourceExistsInListView = true;
						break;
					}
				}
				if(!datasourceExistsInListView)
				{
					tempList.Add(field);
				}
			}

			if(tempList.Count > 0)
			{
				for(int j=0;j<tempList.Count;++j)
				{
					this._datasource.Fields.Remove((LinkFieldDefinition)(tempList[j]));
				}
			}
		}

		#region Events

		/// <summary>
		/// Copies the selected available item to the end of the shown list. A source column also
		/// gets a new LinkFieldDefinition at the end of Fields, so Fields and the shown list keep
		/// the same relative order. A lookup field is added to its lookup's ResultFields with its
		/// name as both arguments, and that branch changes only ResultFields.
		/// </summary>
		private void btnAddField_Click(object sender, System.EventArgs e)
		{
			int selIndex = -1;
			if(lstViewAvailableFields.SelectedIndices.Count > 0)
				selIndex = lstViewAvailableFields.SelectedIndices[0];
			
			if(selIndex!=-1)
			{
				string curItem = lstViewAvailableFields.Items[selIndex].Text;
				ListViewItem selItem = new ListViewItem(curItem,lstViewAvailableFields.Items[selIndex].ImageIndex);
				selItem.Tag = lstViewAvailableFields.Items[selIndex].Tag;

				lstViewFields.Items.Add(selItem);

				if(lstViewAvailableFields.Items[selIndex].ImageIndex == 0)
				{
					LinkFieldDefinition newLinkField = new LinkFieldDefinition();
					newLinkField.Name = curItem;
					_datasource.Fields.Add(newLinkField);

					updateFieldsOrder();
					refreshDataPreview();
				}
				else
				{
					string datasourceName = lstViewAvailableFields.Items[selIndex].Tag.ToString();
					string lookupFieldName = lstViewAvailableFields.Items[selIndex].Text;
					LookupDataSource curLookup = _datasource.GetLookupByName(datasourceName);
					if(curLookup != null)
					{
						curLookup.ResultFields.Add(new BaseFieldDefinition(lookupFieldName,lookupFieldName));
					}
				}				
				// The available item is removed only after its text, image and tag have been read.
				lstViewAvailableFields.Items.RemoveAt(selIndex);
				SetDirtyTag();
			}
		}

		/// <summary>
		/// Moves the selected shown item back to the available list and removes its definition. For
		/// source columns, the definition is removed only when GetFieldIndex returns an index below
		/// Fields.Count.
		/// </summary>
		private void btnRemoveField_Click(object sender, System.EventArgs e)
		{
			int symIndex = -1;
			if(lstViewFields.SelectedIndices.Count > 0)
				symIndex = lstViewFields.SelectedIndices[0];

			if(symIndex != -1)
			{
				_preFieldIndex = -1;
				ListViewItem symItem = new ListViewItem(lstViewFields.Items[symIndex].Text, lstViewFields.Items[symIndex].ImageIndex);
				symItem.Tag = lstViewFields.Items[symIndex].Tag;
				lstViewAvailableFields.Items.Add(symItem);

				if(lstViewFields.Items[symIndex].ImageIndex == 0)
				{
					int indexInDatasource = _datasource.GetFieldIndex(lstViewFields.Items[symIndex].Text);
					if(indexInDatasource < _datasource.Fields.Count)
						_datasource.Fields.RemoveAt(indexInDatasource);
				
					// The item leaves the shown list before updateFieldsOrder runs, so the new
					// order no longer contains it.
					lstViewFields.Items.RemoveAt(symIndex);

					updateFieldsOrder();
					refreshDataPreview();
				}
				else if(lstViewFields.Items[symIndex].ImageIndex == 1)// lookup
				{
					// Lookup items carry the lookup data source name in their Tag, which is used
					// to find the ResultFields entry to drop.
					string datasourceName = lstViewFields.Items[symIndex].Tag.ToString();
					LookupDataSource curLookup = _datasource.GetLookupByName(datasourceName);
					if(curLookup != null)
					{
						curLookup.ResultFields.Remove(lstViewFields.Items[symIndex].Text);
					}

					lstViewFields.Items.RemoveAt(symIndex);
				}
				else
				{
					lstViewFields.Items.RemoveAt(symIndex);
				}

				SetDirtyTag();
			}
		}

		/// <summary>
		/// Example: shown list [A,B,C] with B selected. After the swap the list is [B,A,C], item 0
		/// is selected, and FieldsOrder becomes "B,A,C". The top item is not moved.
		/// </summary>
		private void btnFieldMoveUp_Click(object sender, System.EventArgs e)
		{
			int symIndex = -1;
			if(lstViewFields.SelectedIndices.Count > 0)
				symIndex = lstViewFields.SelectedIndices[0];

			if(symIndex != -1 && symIndex != 0)
			{
				// Fields holds only source columns, so the definition is swapped with the previous
				// entry in Fields only when the neighbouring list item is also a source column.
				if(lstViewFields.Items[symIndex].ImageIndex == 0 && lstViewFields.Items[symIndex-1].ImageIndex == 0)
				{
					int curIndex = _datasource.GetFieldIndex(lstViewFields.Items[symIndex].Text);
					LinkFieldDefinition tempFieldDefn = _datasource.Fields[curIndex-1];
					LinkFieldDefinition currentFieldDefn = _datasource.Fields[curIndex];
					_datasource.Fields[curIndex-1] = currentFieldDefn;
					_datasource.Fields[curIndex] = tempFieldDefn;
				}

				swapFieldOrder(true, symIndex);
				_preFieldIndex = -1;
				// Selecting the item at its new position raises
				// lstViewFields_SelectedIndexChanged, which reloads the settings panel for the
				// moved field.
				lstViewFields.Items[symIndex-1].Selected = true;
				
				SetDirtyTag();
				updateFieldsOrder();
				refreshDataPreview();
			}
		}

		private void btnFieldMoveDown_Click(object sender, System.EventArgs e)
		{
			int symIndex = -1;
			if(lstViewFields.SelectedIndices.Count > 0)
				symIndex = lstViewFields.SelectedIndices[0];

			// The last item cannot move down, and with no selection nothing happens.
			if(symIndex != -1 && symIndex != this.lstViewFields.Items.Count - 1)
			{
				// Fields holds only source columns, so the definition is swapped with the next
				// entry in Fields only when the neighbouring list item is also a source column.
				if(lstViewFields.Items[symIndex].ImageIndex == 0 && lstViewFields.Items[symIndex+1].ImageIndex == 0)
				{
					int curIndex = _datasource.GetFieldIndex(lstViewFields.Items[symIndex].Text);
					LinkFieldDefinition tempFieldDefn = _datasource.Fields[curIndex+1];
					LinkFieldDefinition currentFieldDefn = _datasource.Fields[curIndex];
					_datasource.Fields[curIndex+1] = currentFieldDefn;
					_datasource.Fields[curIndex] = tempFieldDefn;
				}

				swapFieldOrder(false, symIndex);
				_preFieldIndex = -1;
				lstViewFields.Items[symIndex + 1].Selected = true;
				
				SetDirtyTag();
				updateFieldsOrder();
				refreshDataPreview();
			}
		}

		private void lstViewAvailableFields_DoubleClick(object sender, System.EventArgs e)
		{
			// A double-click acts like the Add button, so the same handler does the work.
			btnAddField.PerformClick();
		}

		private void lstViewFields_DoubleClick(object sender, System.EventArgs e)
		{
			btnRemoveField.PerformClick();
		}

		/// <summary>
		/// Add stays off because the focus is on the shown list. Up is off on the first row and
		/// Down on the last row, so a list with one item disables both.
		/// </summary>
		private void EnableButtons(int iIndex)
		{
			btnAddField.Enabled = false;
			btnRemoveField.Enabled = true;
			if (iIndex==0)
			{
				btnFieldMoveUp.Enabled = false;
			}
			else 
			{
				btnFieldMoveUp.Enabled = true;
			}

			if (iIndex == lstViewFields.Items.Count-1)
			{
				btnFieldMoveDown.Enabled = false;
			}
			else
			{
				btnFieldMoveDown.Enabled = true;
			}
		}

		private void lstViewFields_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The flag stays raised while the panel is filled, so setting the text boxes and
			// checkbox does not fire writes back into Fields through FieldTextChanged or
			// comboLinkField_SelectedIndexChanged.
			IgnoreChanges = true;
			if(lstViewFields.SelectedIndices.Count > 0)
			{
				int symIndex = lstViewFields.SelectedIndices[0];
				if(symIndex != -1)
				{
					EnableButtons(symIndex);
					IgnoreChanges = true;
					if(lstViewFields.Items[symIndex].ImageIndex == 0)
					{
						int inDSIndex = _datasource.GetFieldIndex(lstViewFields.Items[symIndex].Text);
						this.txtFieldName.Text = _datasource.Fields[inDSIndex].Name;
						// A field counts as linked exactly when its UniqueIdField is not empty.
						// Setting Checked also runs chkLinkField_CheckedChanged, which only
						// enables the link controls while the flag is raised.
						this.chkLinkField.Checked = (_datasource.Fields[inDSIndex].UniqueIdField.Length > 0) ? true : false;
						this.txtFieldDisplayName.Text = _datasource.Fields[inDSIndex].DisplayName;
						this._displayNameBeforeEdit = txtFieldDisplayName.Text;
						this.txtFieldTarget.Text = _datasource.Fields[inDSIndex].Target;
						if(_datasource.Fields[inDSIndex].UniqueIdField.Length > 0)
						{							
							// With the DropDownList style, setting Text selects the combo entry
							// whose text matches the stored column name.
							this.comboLinkField.Text = _datasource.Fields[inDSIndex].UniqueIdField;
							this.txtFieldBaseUrl.Text = _datasource.Fields[inDSIndex].BaseUrl;
						}
						else
						{
							this.comboLinkField.SelectedIndex = -1;
							this.txtFieldBaseUrl.Text = "";
						}
						this.grpBoxFieldSettings.Enabled = true;
						this.txtFieldDisplayName.Enabled = true;
						this.chkLinkField.Enabled = true;
					}
					else if(lstViewFields.Items[symIndex].ImageIndex == 1)
					{
						// get the original display value
						string dsName = lstViewFields.Items[symIndex].Tag.ToString();
						iShareDataSource lookupDS = _datashareConfig.iShareDataSources[lstViewFields.Items[symIndex].Tag.ToString()];
						string originalDisplayValue = string.Empty;
						if(lookupDS != null)
						{
							foreach(LinkFieldDefinition field in lookupDS.Fields)
							{
								if(field.Name == lstViewFields.Items[symIndex].Text)
								{
									originalDisplayValue = field.DisplayName;
									break;
								}
							}
						}

						LookupDataSource curLookup = _datasource.GetLookupByName(dsName);
						
						
						if(curLookup!= null)
						{
							int lookupIndex = curLookup.GetFieldIndex(lstViewFields.Items[symIndex].Text);

							// For lookup fields, a display name defined on the lookup's own data
							// source takes priority and is copied into the ResultFields entry.
							// Otherwise the entry's existing display name is shown.
							if(originalDisplayValue.Length == 0)
							{
								if(lookupIndex >= 0)
								{
									BaseFieldDefinition lookupFieldDef = curLookup.ResultFields[lookupIndex];
									this.txtFieldDisplayName.Text = lookupFieldDef.DisplayName;
								}
							}
							else
							{
								if(lookupIndex >= 0)
								{
									curLookup.ResultFields[lookupIndex].DisplayName = originalDisplayValue;
									this.txtFieldDisplayName.Text = originalDisplayValue;
								}
							}
						}
						// Lookup fields cannot be edited here, so the whole settings group is
						// disabled.
						this.grpBoxFieldSettings.Enabled = false;
					}
					IgnoreChanges = false;
					_preFieldIndex = symIndex;
				}
			}
			else
			{
				// With nothing selected, the remove and move buttons are turned off and the panel
				// is cleared and disabled.
				this.btnRemoveField.Enabled = false;
				this.btnFieldMoveUp.Enabled = false;
				this.btnFieldMoveDown.Enabled = false;
				this.txtFieldName.Text = string.Empty;
				this.txtFieldDisplayName.Text = string.Empty;
				this.chkLinkField.Checked = false;
				this.txtFieldBaseUrl.Text = string.Empty;
				this.txtFieldTarget.Text = string.Empty;
				this.grpBoxFieldSettings.Enabled = false;
			}

			IgnoreChanges = false;

		}

		private void lstViewAvailableFields_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Add is enabled only while an available item is selected.
			if(lstViewAvailableFields.SelectedIndices.Count > 0)
			{
				int selIndex = lstViewAvailableFields.SelectedIndices[0];
				if(selIndex != -1)
				{
					this.btnAddField.Enabled = true;
					return;
				}
			}
			this.btnAddField.Enabled = false;
		}

		private void chkLinkField_CheckedChanged(object sender, System.EventArgs e)
		{
			// The combo, base URL and target boxes can be edited only while the field is marked as
			// a link.
			this.comboLinkField.Enabled = this.chkLinkField.Checked;
			this.txtFieldBaseUrl.Enabled = this.chkLinkField.Checked;
			this.txtFieldTarget.Enabled = this.chkLinkField.Checked;
			
			if(!IgnoreChanges)
			{
				// This runs only on a user toggle. Checking the box selects the first real column
				// at index 1, or the blank entry if there is none. Unchecking selects the blank
				// entry and clears the URL and target. Those changes fire
				// comboLinkField_SelectedIndexChanged and FieldTextChanged, which copy the values
				// into the field definition.
				if(this.chkLinkField.Checked)
				{
					// ensure that there is first a selection made
					if(this.comboLinkField.Items.Count > 1)
						this.comboLinkField.SelectedIndex = 1;
					else
						this.comboLinkField.SelectedIndex = 0;
				}
				else
				{
					// ensure that there is first a selection made
					this.comboLinkField.SelectedIndex = 0;
					this.txtFieldBaseUrl.Text = string.Empty;
					txtFieldTarget.Text = string.Empty;
				}
			}
		}

		/// <summary>
		/// Attached to the checkbox Click event; it only marks the page dirty, while CheckedChanged
		/// does the actual work.
		/// </summary>
		private void TextChangedGeneral(object sender, System.EventArgs e)
		{
			if(!IgnoreChanges)
			{
				this.SetDirtyTag();
			}
		}

		/// <summary>
		/// Shared by the display name, base URL and target boxes. On each user edit it copies all
		/// four settings, including the combo's link column, into the selected source field
		/// definition, then rebuilds the preview. For lookup items only the dirty mark and the
		/// preview refresh happen.
		/// </summary>
		private void FieldTextChanged(object sender, System.EventArgs e)
		{
			if(!IgnoreChanges)
			{
				// the following will modify the primary data source object
				int selIndex = lstViewFields.SelectedIndices[0];
				if(lstViewFields.Items[selIndex].ImageIndex == 0)
				{
					// Validate() can raise txtFieldDisplayName_Validating, which may roll back the
					// display name before it is copied.
					Validate();
					int inDSIndex = _datasource.GetFieldIndex(lstViewFields.Items[selIndex].Text);
					_datasource.Fields[inDSIndex].DisplayName = this.txtFieldDisplayName.Text;
					_datasource.Fields[inDSIndex].UniqueIdField = this.comboLinkField.Text;
					_datasource.Fields[inDSIndex].BaseUrl = this.txtFieldBaseUrl.Text;
					_datasource.Fields[inDSIndex].Target = this.txtFieldTarget.Text;
				}
				
				SetDirtyTag();

				refreshDataPreview();
			}
		}

		/// <summary>
		/// Stores the chosen link column on the selected field. Choosing the blank entry stores "",
		/// which makes the field count as unlinked the next time it is selected.
		/// </summary>
		private void comboLinkField_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!IgnoreChanges)
			{
				// the following will modify the primary data source object
				int selIndex = lstViewFields.SelectedIndices[0];
				int inDSIndex = _datasource.GetFieldIndex(lstViewFields.Items[selIndex].Text);

				_datasource.Fields[inDSIndex].UniqueIdField = comboLinkField.Text;
				
				SetDirtyTag();

				refreshDataPreview();
			}
		}

		/// <summary>
		/// A check runs only when the display name differs from the last accepted one and is not
		/// empty, so clearing the name is always accepted. A rejected name is rolled back rather
		/// than cancelling the event, so focus can still leave the box. The rollback fires
		/// FieldTextChanged, which copies the restored name back into the field.
		/// </summary>
		private void txtFieldDisplayName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(this._displayNameBeforeEdit != this.txtFieldDisplayName.Text && this.txtFieldDisplayName.Text != "")
			{
				if(!ValidationUtils.ValidLayerFieldName(this.txtFieldDisplayName.Text))
				{
					AutoMessageBox.Show(this, "Display Name must not start with a number and can only contain alphanumeric characters, underscore, hyphen or spaces. Maximum length 32 characters","Validation Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
					txtFieldDisplayName.Text = _displayNameBeforeEdit;
					txtFieldDisplayName.SelectionStart = txtFieldDisplayName.Text.Length;
					return;
				}

				// The accepted name becomes the new baseline for the next comparison.
				_displayNameBeforeEdit = this.txtFieldDisplayName.Text;
			}
		}
		#endregion

		#endregion
	}
}
