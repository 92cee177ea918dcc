namespace Obridor.Studio.Controls.AvailableBasemaps {
  partial class AvailableBasemapsControl {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.splitContainer = new Obridor.Studio.Controls.SplitContainerWithGrip.SplitContainerWithGrip();
      this.pnlAvailable = new System.Windows.Forms.Panel();
      this.tblAddRemoveControls = new System.Windows.Forms.TableLayoutPanel();
      this.btnRemove = new System.Windows.Forms.Button();
      this.btnAdd = new System.Windows.Forms.Button();
      this.lvwAvailable = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.lblAvailable = new System.Windows.Forms.Label();
      this.btnSetDefault = new System.Windows.Forms.Button();
      this.lblSelected = new System.Windows.Forms.Label();
      this.pnlSelected = new System.Windows.Forms.Panel();
      this.lvwSelected = new System.Windows.Forms.ListView();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.btnUp = new System.Windows.Forms.Button();
      this.btnDown = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
      this.splitContainer.Panel1.SuspendLayout();
      this.splitContainer.Panel2.SuspendLayout();
      this.splitContainer.SuspendLayout();
      this.pnlAvailable.SuspendLayout();
      this.tblAddRemoveControls.SuspendLayout();
      this.pnlSelected.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainer
      // 
      this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer.Location = new System.Drawing.Point(0, 0);
      this.splitContainer.Name = "splitContainer";
      // 
      // splitContainer.Panel1
      // 
      this.splitContainer.Panel1.Controls.Add(this.pnlAvailable);
      this.splitContainer.Panel1.Controls.Add(this.lblAvailable);
      // 
      // splitContainer.Panel2
      // 
      this.splitContainer.Panel2.Controls.Add(this.btnSetDefault);
      this.splitContainer.Panel2.Controls.Add(this.lblSelected);
      this.splitContainer.Panel2.Controls.Add(this.pnlSelected);
      this.splitContainer.ShowGrip = true;
      this.splitContainer.Size = new System.Drawing.Size(1032, 396);
      this.splitContainer.SplitterDistance = 521;
      this.splitContainer.SplitterWidth = 10;
      this.splitContainer.TabIndex = 0;
      // 
      // pnlAvailable
      // 
      this.pnlAvailable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlAvailable.Controls.Add(this.tblAddRemoveControls);
      this.pnlAvailable.Controls.Add(this.lvwAvailable);
      this.pnlAvailable.Location = new System.Drawing.Point(16, 18);
      this.pnlAvailable.Name = "pnlAvailable";
      this.pnlAvailable.Size = new System.Drawing.Size(502, 336);
      this.pnlAvailable.TabIndex = 4;
      // 
      // tblAddRemoveControls
      // 
      this.tblAddRemoveControls.ColumnCount = 1;
      this.tblAddRemoveControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tblAddRemoveControls.Controls.Add(this.btnRemove, 0, 1);
      this.tblAddRemoveControls.Controls.Add(this.btnAdd, 0, 0);
      this.tblAddRemoveControls.Dock = System.Windows.Forms.DockStyle.Right;
      this.tblAddRemoveControls.Location = new System.Drawing.Point(473, 0);
      this.tblAddRemoveControls.Name = "tblAddRemoveControls";
      this.tblAddRemoveControls.RowCount = 2;
      this.tblAddRemoveControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tblAddRemoveControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tblAddRemoveControls.Size = new System.Drawing.Size(29, 336);
      this.tblAddRemoveControls.TabIndex = 1;
      // 
      // btnRemove
      // 
      this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnRemove.FlatAppearance.BorderSize = 0;
      this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnRemove.Image = global::Obridor.Studio.Controls.Properties.Resources.btnRemoveRole_Image;
      this.btnRemove.Location = new System.Drawing.Point(5, 171);
      this.btnRemove.Name = "btnRemove";
      this.btnRemove.Size = new System.Drawing.Size(21, 23);
      this.btnRemove.TabIndex = 3;
      this.btnRemove.UseVisualStyleBackColor = true;
      this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
      // 
      // btnAdd
      // 
      this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnAdd.FlatAppearance.BorderSize = 0;
      this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnAdd.Image = global::Obridor.Studio.Controls.Properties.Resources.btnAddRole_Image;
      this.btnAdd.Location = new System.Drawing.Point(5, 142);
      this.btnAdd.Name = "btnAdd";
      this.btnAdd.Size = new System.Drawing.Size(21, 23);
      this.btnAdd.TabIndex = 2;
      this.btnAdd.UseVisualStyleBackColor = true;
      this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
      // 
      // lvwAvailable
      // 
      this.lvwAvailable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.lvwAvailable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
      this.lvwAvailable.FullRowSelect = true;
      this.lvwAvailable.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.lvwAvailable.HideSelection = false;
      this.lvwAvailable.Location = new System.Drawing.Point(0, 0);
      this.lvwAvailable.MultiSelect = false;
      this.lvwAvailable.Name = "lvwAvailable";
      this.lvwAvailable.ShowGroups = false;
      this.lvwAvailable.Size = new System.Drawing.Size(472, 336);
      this.lvwAvailable.TabIndex = 0;
      this.lvwAvailable.UseCompatibleStateImageBehavior = false;
      this.lvwAvailable.View = System.Windows.Forms.View.Details;
      this.lvwAvailable.SelectedIndexChanged += new System.EventHandler(this.lvwAvailable_SelectedIndexChanged);
      // 
      // columnHeader1
      // 
      this.columnHeader1.Width = 25;
      // 
      // lblAvailable
      // 
      this.lblAvailable.AutoSize = true;
      this.lblAvailable.BackColor = System.Drawing.Color.Transparent;
      this.lblAvailable.Location = new System.Drawing.Point(3, 0);
      this.lblAvailable.Name = "lblAvailable";
      this.lblAvailable.Size = new System.Drawing.Size(53, 13);
      this.lblAvailable.TabIndex = 0;
      this.lblAvailable.Text = "Available:";
      // 
      // btnSetDefault
      // 
      this.btnSetDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnSetDefault.Location = new System.Drawing.Point(408, 358);
      this.btnSetDefault.Name = "btnSetDefault";
      this.btnSetDefault.Size = new System.Drawing.Size(75, 23);
      this.btnSetDefault.TabIndex = 7;
      this.btnSetDefault.Text = "Set default";
      this.btnSetDefault.UseVisualStyleBackColor = true;
      this.btnSetDefault.Click += new System.EventHandler(this.btnSetDefault_Click);
      // 
      // lblSelected
      // 
      this.lblSelected.AutoSize = true;
      this.lblSelected.BackColor = System.Drawing.Color.Transparent;
      this.lblSelected.Location = new System.Drawing.Point(3, 0);
      this.lblSelected.Name = "lblSelected";
      this.lblSelected.Size = new System.Drawing.Size(52, 13);
      this.lblSelected.TabIndex = 1;
      this.lblSelected.Text = "Selected:";
      // 
      // pnlSelected
      // 
      this.pnlSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlSelected.Controls.Add(this.lvwSelected);
      this.pnlSelected.Controls.Add(this.tableLayoutPanel1);
      this.pnlSelected.Location = new System.Drawing.Point(3, 18);
      this.pnlSelected.Name = "pnlSelected";
      this.pnlSelected.Size = new System.Drawing.Size(480, 336);
      this.pnlSelected.TabIndex = 6;
      // 
      // lvwSelected
      // 
      this.lvwSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.lvwSelected.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
      this.lvwSelected.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.lvwSelected.HideSelection = false;
      this.lvwSelected.Location = new System.Drawing.Point(30, 0);
      this.lvwSelected.MultiSelect = false;
      this.lvwSelected.Name = "lvwSelected";
      this.lvwSelected.Size = new System.Drawing.Size(450, 336);
      this.lvwSelected.TabIndex = 0;
      this.lvwSelected.UseCompatibleStateImageBehavior = false;
      this.lvwSelected.View = System.Windows.Forms.View.Details;
      this.lvwSelected.SelectedIndexChanged += new System.EventHandler(this.lvwSelected_SelectedIndexChanged);
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 1;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel1.Controls.Add(this.btnUp, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.btnDown, 0, 1);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 2;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(28, 336);
      this.tableLayoutPanel1.TabIndex = 4;
      // 
      // btnUp
      // 
      this.btnUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btnUp.FlatAppearance.BorderSize = 0;
      this.btnUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnUp.Image = global::Obridor.Studio.Controls.Properties.Resources.btnFieldMoveUp_Image;
      this.btnUp.Location = new System.Drawing.Point(3, 142);
      this.btnUp.Name = "btnUp";
      this.btnUp.Size = new System.Drawing.Size(21, 23);
      this.btnUp.TabIndex = 4;
      this.btnUp.UseVisualStyleBackColor = true;
      this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
      // 
      // btnDown
      // 
      this.btnDown.FlatAppearance.BorderSize = 0;
      this.btnDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnDown.Image = global::Obridor.Studio.Controls.Properties.Resources.btnFieldMoveDown_Image;
      this.btnDown.Location = new System.Drawing.Point(3, 171);
      this.btnDown.Name = "btnDown";
      this.btnDown.Size = new System.Drawing.Size(21, 23);
      this.btnDown.TabIndex = 5;
      this.btnDown.UseVisualStyleBackColor = true;
      this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
      // 
      // AvailableBasemapsControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.splitContainer);
      this.Name = "AvailableBasemapsControl";
      this.Size = new System.Drawing.Size(1032, 396);
      this.splitContainer.Panel1.ResumeLayout(false);
      this.splitContainer.Panel1.PerformLayout();
      this.splitContainer.Panel2.ResumeLayout(false);
      this.splitContainer.Panel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
      this.splitContainer.ResumeLayout(false);
      this.pnlAvailable.ResumeLayout(false);
      this.tblAddRemoveControls.ResumeLayout(false);
      this.pnlSelected.ResumeLayout(false);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private SplitContainerWithGrip.SplitContainerWithGrip splitContainer;
    private System.Windows.Forms.Label lblAvailable;
    private System.Windows.Forms.Label lblSelected;
    private System.Windows.Forms.Button btnAdd;
    private System.Windows.Forms.Button btnRemove;
    private System.Windows.Forms.Button btnDown;
    private System.Windows.Forms.Button btnUp;
    private System.Windows.Forms.Panel pnlAvailable;
    private System.Windows.Forms.ListView lvwAvailable;
    private System.Windows.Forms.Panel pnlSelected;
    private System.Windows.Forms.ListView lvwSelected;
    private System.Windows.Forms.TableLayoutPanel tblAddRemoveControls;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Button btnSetDefault;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Drawing.Font boldFont;
  }
}
