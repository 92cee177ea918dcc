namespace Obridor.Studio.Controls.ScintillaMapEditor
{
    partial class MapEditor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapEditor));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnReloadMap = new System.Windows.Forms.ToolStripButton();
            this.btnSaveMap = new System.Windows.Forms.ToolStripButton();
            this.toolstripsep99 = new System.Windows.Forms.ToolStripSeparator();
            this.btnUndo = new System.Windows.Forms.ToolStripButton();
            this.btnRedo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnCut = new System.Windows.Forms.ToolStripButton();
            this.btnCopy = new System.Windows.Forms.ToolStripButton();
            this.btnPaste = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.lstSnippets = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnComment = new System.Windows.Forms.ToolStripButton();
            this.btnUncomment = new System.Windows.Forms.ToolStripButton();
            this.btnFormatCode = new System.Windows.Forms.ToolStripButton();
            this.btnShowAllCharacters = new System.Windows.Forms.ToolStripButton();
            this.scintilla1 = new ScintillaNET.Scintilla();
            this.ctxtmnuEditor = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuCut = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.tabctrlErrors = new System.Windows.Forms.TabControl();
            this.tabLayers = new System.Windows.Forms.TabPage();
            this.lvwLayers = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.tabErrors = new System.Windows.Forms.TabPage();
            this.lvwErrors = new System.Windows.Forms.ListView();
            this.clmLine = new System.Windows.Forms.ColumnHeader();
            this.clmMessage = new System.Windows.Forms.ColumnHeader();
            this.tabWarnings = new System.Windows.Forms.TabPage();
            this.lvwWarnings = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.wbrDescription = new System.Windows.Forms.WebBrowser();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.btnReplace = new System.Windows.Forms.ToolStripButton();
            this.btnFind = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scintilla1)).BeginInit();
            this.ctxtmnuEditor.SuspendLayout();
            this.tabctrlErrors.SuspendLayout();
            this.tabLayers.SuspendLayout();
            this.tabErrors.SuspendLayout();
            this.tabWarnings.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer3);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox1);
            this.splitContainer1.Size = new System.Drawing.Size(1644, 863);
            this.splitContainer1.SplitterDistance = 1197;
            this.splitContainer1.SplitterWidth = 8;
            this.splitContainer1.TabIndex = 2;
            this.splitContainer1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer_Paint);
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer3.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer3.Panel2.Controls.Add(this.tabctrlErrors);
            this.splitContainer3.Size = new System.Drawing.Size(1197, 863);
            this.splitContainer3.SplitterDistance = 639;
            this.splitContainer3.SplitterWidth = 15;
            this.splitContainer3.TabIndex = 1;
            this.splitContainer3.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer_Paint);
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer2.IsSplitterFixed = true;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.splitContainer2.Name = "layerContainer";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer2.Panel1.Controls.Add(this.toolStrip1);
            this.splitContainer2.Panel2.Controls.Add(this.scintilla1);
            this.splitContainer2.Size = new System.Drawing.Size(1197, 639);
            this.splitContainer2.SplitterDistance = 25;
            this.splitContainer2.SplitterWidth = 6;
            this.splitContainer2.TabIndex = 1;
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnReloadMap,
            this.btnSaveMap,
            this.toolstripsep99,
            this.btnUndo,
            this.btnRedo,
            this.toolStripSeparator5,
            this.btnFind,
            this.btnReplace,
            this.toolStripSeparator1,
            this.btnCut,
            this.btnCopy,
            this.btnPaste,
            this.toolStripSeparator2,
            this.lstSnippets,
            this.btnComment,
            this.btnUncomment,
            this.btnFormatCode,
            this.btnShowAllCharacters});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.toolStrip1.Size = new System.Drawing.Size(1197, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnReloadMap
            // 
            this.btnReloadMap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReloadMap.Image = ((System.Drawing.Image)(resources.GetObject("btnReloadMap.Image")));
            this.btnReloadMap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReloadMap.Name = "btnReloadMap";
            this.btnReloadMap.Size = new System.Drawing.Size(23, 22);
            this.btnReloadMap.Text = "&Reload";
            this.btnReloadMap.ToolTipText = "Reload map";
            this.btnReloadMap.Click += new System.EventHandler(this.btnReloadMap_Click);
            // 
            // btnSaveMap
            // 
            this.btnSaveMap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveMap.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveMap.Image")));
            this.btnSaveMap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveMap.Name = "btnSaveMap";
            this.btnSaveMap.Size = new System.Drawing.Size(23, 22);
            this.btnSaveMap.Text = "&Save";
            this.btnSaveMap.Click += new System.EventHandler(this.btnSaveMap_Click);
            // 
            // toolstripsep99
            // 
            this.toolstripsep99.Name = "toolstripsep99";
            this.toolstripsep99.Size = new System.Drawing.Size(6, 25);
            // 
            // btnUndo
            // 
            this.btnUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUndo.Image = ((System.Drawing.Image)(resources.GetObject("btnUndo.Image")));
            this.btnUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUndo.Name = "btnUndo";
            this.btnUndo.Size = new System.Drawing.Size(23, 22);
            this.btnUndo.Text = "Undo";
            this.btnUndo.Click += new System.EventHandler(this.btnUndo_Click);
            // 
            // btnRedo
            // 
            this.btnRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRedo.Image = ((System.Drawing.Image)(resources.GetObject("btnRedo.Image")));
            this.btnRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRedo.Name = "btnRedo";
            this.btnRedo.Size = new System.Drawing.Size(23, 22);
            this.btnRedo.Text = "Redo";
            this.btnRedo.Click += new System.EventHandler(this.btnRedo_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnCut
            // 
            this.btnCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCut.Image = ((System.Drawing.Image)(resources.GetObject("btnCut.Image")));
            this.btnCut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCut.Name = "btnCut";
            this.btnCut.Size = new System.Drawing.Size(23, 22);
            this.btnCut.Text = "C&ut";
            this.btnCut.Click += new System.EventHandler(this.btnCut_Click);
            // 
            // btnCopy
            // 
            this.btnCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCopy.Image = ((System.Drawing.Image)(resources.GetObject("btnCopy.Image")));
            this.btnCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new System.Drawing.Size(23, 22);
            this.btnCopy.Text = "&Copy";
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // btnPaste
            // 
            this.btnPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPaste.Image = ((System.Drawing.Image)(resources.GetObject("btnPaste.Image")));
            this.btnPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPaste.Name = "btnPaste";
            this.btnPaste.Size = new System.Drawing.Size(23, 22);
            this.btnPaste.Text = "&Paste";
            this.btnPaste.Click += new System.EventHandler(this.btnPaste_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // lstSnippets
            // 
            this.lstSnippets.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.lstSnippets.Image = ((System.Drawing.Image)(resources.GetObject("lstSnippets.Image")));
            this.lstSnippets.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.lstSnippets.Name = "lstSnippets";
            this.lstSnippets.Size = new System.Drawing.Size(29, 22);
            this.lstSnippets.Text = "Snippets";
            this.lstSnippets.ToolTipText = "Insert a snippet into the map file";
            // 
            // btnComment
            // 
            this.btnComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnComment.Image = ((System.Drawing.Image)(resources.GetObject("btnComment.Image")));
            this.btnComment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnComment.Name = "btnComment";
            this.btnComment.Size = new System.Drawing.Size(23, 22);
            this.btnComment.Text = "Comment";
            this.btnComment.ToolTipText = "Comment out the selection";
            this.btnComment.Click += new System.EventHandler(this.btnComment_Click);
            // 
            // btnUncomment
            // 
            this.btnUncomment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUncomment.Image = ((System.Drawing.Image)(resources.GetObject("btnUncomment.Image")));
            this.btnUncomment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUncomment.Name = "btnUncomment";
            this.btnUncomment.Size = new System.Drawing.Size(23, 22);
            this.btnUncomment.Text = "UnComment";
            this.btnUncomment.ToolTipText = "Un-comment out the selection";
            this.btnUncomment.Click += new System.EventHandler(this.btnUncomment_Click);
            // 
            // btnFormatCode
            // 
            this.btnFormatCode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFormatCode.Image = ((System.Drawing.Image)(resources.GetObject("btnFormatCode.Image")));
            this.btnFormatCode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFormatCode.Name = "btnFormatCode";
            this.btnFormatCode.Size = new System.Drawing.Size(23, 22);
            this.btnFormatCode.Text = "Format code";
            this.btnFormatCode.ToolTipText = "Format the map file";
            this.btnFormatCode.Click += new System.EventHandler(this.btnFormatCode_Click);
            // 
            // btnShowAllCharacters
            // 
            this.btnShowAllCharacters.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnShowAllCharacters.Image = global::Obridor.Studio.Controls.Properties.Resources.btnShowAllCharacters_Image;
            this.btnShowAllCharacters.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnShowAllCharacters.Name = "btnShowAllCharacters";
            this.btnShowAllCharacters.Size = new System.Drawing.Size(23, 22);
            this.btnShowAllCharacters.Text = "Show special characters";
            this.btnShowAllCharacters.Click += new System.EventHandler(this.btnShowAllCharacters_Click);
            // 
            // scintilla1
            // 
            this.scintilla1.BackColor = System.Drawing.Color.White;
            this.scintilla1.ContextMenuStrip = this.ctxtmnuEditor;
            this.scintilla1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scintilla1.Folding.IsEnabled = false;
            this.scintilla1.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scintilla1.Location = new System.Drawing.Point(0, 0);
            this.scintilla1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.scintilla1.Margins.Margin2.IsClickable = false;
            this.scintilla1.Margins.Margin2.IsFoldMargin = false;
            this.scintilla1.Name = "scintilla1";
            this.scintilla1.Size = new System.Drawing.Size(1197, 608);
            this.scintilla1.Styles.BraceBad.Size = 9F;
            this.scintilla1.Styles.BraceLight.Size = 9F;
            this.scintilla1.Styles.ControlChar.Size = 9F;
            this.scintilla1.Styles.Default.BackColor = System.Drawing.Color.White;
            this.scintilla1.Styles.Default.Size = 9F;
            this.scintilla1.Styles.IndentGuide.Size = 9F;
            this.scintilla1.Styles.LastPredefined.Size = 9F;
            this.scintilla1.Styles.LineNumber.Size = 9F;
            this.scintilla1.Styles.Max.Size = 9F;
            this.scintilla1.TabIndex = 0;
            // 
            // ctxtmnuEditor
            // 
            this.ctxtmnuEditor.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuEdit,
            this.toolStripSeparator3,
            this.mnuCut,
            this.mnuCopy,
            this.mnuPaste,
            this.toolStripSeparator4,
            this.mnuSelectAll});
            this.ctxtmnuEditor.Name = "ctxtmnuEditor";
            this.ctxtmnuEditor.Size = new System.Drawing.Size(209, 146);
            this.ctxtmnuEditor.Opening += new System.ComponentModel.CancelEventHandler(this.ctxtmnuEditor_Opening);
            // 
            // mnuEdit
            // 
            this.mnuEdit.Name = "mnuEdit";
            this.mnuEdit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.mnuEdit.Size = new System.Drawing.Size(208, 26);
            this.mnuEdit.Text = "Edit";
            this.mnuEdit.Click += new System.EventHandler(this.mnuEdit_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(205, 6);
            // 
            // mnuCut
            // 
            this.mnuCut.Name = "mnuCut";
            this.mnuCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.mnuCut.Size = new System.Drawing.Size(208, 26);
            this.mnuCut.Text = "Cut";
            this.mnuCut.Click += new System.EventHandler(this.mnuCut_Click);
            // 
            // mnuCopy
            // 
            this.mnuCopy.Name = "mnuCopy";
            this.mnuCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.mnuCopy.Size = new System.Drawing.Size(208, 26);
            this.mnuCopy.Text = "Copy";
            this.mnuCopy.Click += new System.EventHandler(this.mnuCopy_Click);
            // 
            // mnuPaste
            // 
            this.mnuPaste.Name = "mnuPaste";
            this.mnuPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.mnuPaste.Size = new System.Drawing.Size(208, 26);
            this.mnuPaste.Text = "Paste";
            this.mnuPaste.Click += new System.EventHandler(this.mnuPaste_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(205, 6);
            // 
            // mnuSelectAll
            // 
            this.mnuSelectAll.Name = "mnuSelectAll";
            this.mnuSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.mnuSelectAll.Size = new System.Drawing.Size(208, 26);
            this.mnuSelectAll.Text = "Select All";
            this.mnuSelectAll.Click += new System.EventHandler(this.mnuSelectAll_Click);
            // 
            // tabctrlErrors
            // 
            this.tabctrlErrors.Controls.Add(this.tabLayers);
            this.tabctrlErrors.Controls.Add(this.tabErrors);
            this.tabctrlErrors.Controls.Add(this.tabWarnings);
            this.tabctrlErrors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabctrlErrors.Location = new System.Drawing.Point(0, 0);
            this.tabctrlErrors.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabctrlErrors.Name = "tabctrlErrors";
            this.tabctrlErrors.SelectedIndex = 0;
            this.tabctrlErrors.Size = new System.Drawing.Size(1197, 209);
            this.tabctrlErrors.TabIndex = 1;
            // 
            // tabLayers
            // 
            this.tabLayers.Controls.Add(this.lvwLayers);
            this.tabLayers.Location = new System.Drawing.Point(4, 29);
            this.tabLayers.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabLayers.Name = "tabLayers";
            this.tabLayers.Size = new System.Drawing.Size(1189, 176);
            this.tabLayers.TabIndex = 2;
            this.tabLayers.Text = "Layers (0)";
            this.tabLayers.UseVisualStyleBackColor = true;
            // 
            // lvwLayers
            // 
            this.lvwLayers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader4});
            this.lvwLayers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwLayers.FullRowSelect = true;
            this.lvwLayers.Location = new System.Drawing.Point(0, 0);
            this.lvwLayers.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lvwLayers.Name = "lvwLayers";
            this.lvwLayers.Size = new System.Drawing.Size(1189, 176);
            this.lvwLayers.TabIndex = 0;
            this.lvwLayers.UseCompatibleStateImageBehavior = false;
            this.lvwLayers.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Line";
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Name";
            // 
            // tabErrors
            // 
            this.tabErrors.Controls.Add(this.lvwErrors);
            this.tabErrors.Location = new System.Drawing.Point(4, 29);
            this.tabErrors.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabErrors.Name = "tabErrors";
            this.tabErrors.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabErrors.Size = new System.Drawing.Size(1189, 175);
            this.tabErrors.TabIndex = 0;
            this.tabErrors.Text = "Errors (0)";
            this.tabErrors.UseVisualStyleBackColor = true;
            // 
            // lvwErrors
            // 
            this.lvwErrors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clmLine,
            this.clmMessage});
            this.lvwErrors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwErrors.FullRowSelect = true;
            this.lvwErrors.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvwErrors.Location = new System.Drawing.Point(4, 5);
            this.lvwErrors.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lvwErrors.Name = "lvwErrors";
            this.lvwErrors.Size = new System.Drawing.Size(1181, 165);
            this.lvwErrors.TabIndex = 0;
            this.lvwErrors.UseCompatibleStateImageBehavior = false;
            this.lvwErrors.View = System.Windows.Forms.View.Details;
            // 
            // clmLine
            // 
            this.clmLine.Text = "Line";
            // 
            // clmMessage
            // 
            this.clmMessage.Text = "Message";
            this.clmMessage.Width = 300;
            // 
            // tabWarnings
            // 
            this.tabWarnings.Controls.Add(this.lvwWarnings);
            this.tabWarnings.Location = new System.Drawing.Point(4, 29);
            this.tabWarnings.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabWarnings.Name = "tabWarnings";
            this.tabWarnings.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabWarnings.Size = new System.Drawing.Size(1189, 175);
            this.tabWarnings.TabIndex = 1;
            this.tabWarnings.Text = "Warnings (0)";
            this.tabWarnings.UseVisualStyleBackColor = true;
            // 
            // lvwWarnings
            // 
            this.lvwWarnings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2,
            this.columnHeader3});
            this.lvwWarnings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwWarnings.FullRowSelect = true;
            this.lvwWarnings.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvwWarnings.Location = new System.Drawing.Point(4, 5);
            this.lvwWarnings.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lvwWarnings.Name = "lvwWarnings";
            this.lvwWarnings.Size = new System.Drawing.Size(1181, 165);
            this.lvwWarnings.TabIndex = 1;
            this.lvwWarnings.UseCompatibleStateImageBehavior = false;
            this.lvwWarnings.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Line";
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Message";
            this.columnHeader3.Width = 300;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.wbrDescription);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(15, 15, 15, 15);
            this.groupBox1.Size = new System.Drawing.Size(439, 863);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Mapfile reference";
            // 
            // wbrDescription
            // 
            this.wbrDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbrDescription.Location = new System.Drawing.Point(15, 34);
            this.wbrDescription.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.wbrDescription.MinimumSize = new System.Drawing.Size(30, 31);
            this.wbrDescription.Name = "wbrDescription";
            this.wbrDescription.Size = new System.Drawing.Size(409, 814);
            this.wbrDescription.TabIndex = 0;
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // btnReplace
            // 
            this.btnReplace.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReplace.Image = ((System.Drawing.Image)(resources.GetObject("btnReplace.Image")));
            this.btnReplace.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReplace.Name = "btnReplace";
            this.btnReplace.Size = new System.Drawing.Size(23, 22);
            this.btnReplace.Text = "Replace";
            this.btnReplace.Click += new System.EventHandler(this.btnReplace_Click);
            // 
            // btnFind
            // 
            this.btnFind.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFind.Image = ((System.Drawing.Image)(resources.GetObject("btnFind.Image")));
            this.btnFind.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(23, 22);
            this.btnFind.Text = "Find";
            this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
            // 
            // MapEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "MapEditor";
            this.Size = new System.Drawing.Size(1644, 863);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scintilla1)).EndInit();
            this.ctxtmnuEditor.ResumeLayout(false);
            this.tabctrlErrors.ResumeLayout(false);
            this.tabLayers.ResumeLayout(false);
            this.tabErrors.ResumeLayout(false);
            this.tabWarnings.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private ScintillaNET.Scintilla scintilla1;
        private System.Windows.Forms.TabControl tabctrlErrors;
        private System.Windows.Forms.TabPage tabErrors;
        private System.Windows.Forms.ListView lvwErrors;
        private System.Windows.Forms.ColumnHeader clmLine;
        private System.Windows.Forms.ColumnHeader clmMessage;
        private System.Windows.Forms.TabPage tabWarnings;
        private System.Windows.Forms.ListView lvwWarnings;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.TabPage tabLayers;
        private System.Windows.Forms.ListView lvwLayers;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnReloadMap;
        private System.Windows.Forms.ToolStripButton btnSaveMap;
        private System.Windows.Forms.ToolStripSeparator toolstripsep99;
        private System.Windows.Forms.ToolStripButton btnCut;
        private System.Windows.Forms.ToolStripButton btnCopy;
        private System.Windows.Forms.ToolStripButton btnPaste;
        private System.Windows.Forms.ToolStripButton btnUndo;
        private System.Windows.Forms.ToolStripButton btnRedo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripDropDownButton lstSnippets;
        private System.Windows.Forms.ToolStripButton btnComment;
        private System.Windows.Forms.ToolStripButton btnUncomment;
        private System.Windows.Forms.ContextMenuStrip ctxtmnuEditor;
        private System.Windows.Forms.ToolStripMenuItem mnuEdit;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem mnuCut;
        private System.Windows.Forms.ToolStripMenuItem mnuCopy;
        private System.Windows.Forms.ToolStripMenuItem mnuPaste;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem mnuSelectAll;
        private System.Windows.Forms.WebBrowser wbrDescription;
        private System.Windows.Forms.ToolStripButton btnFormatCode;
        private System.Windows.Forms.ToolStripButton btnShowAllCharacters;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton btnFind;
        private System.Windows.Forms.ToolStripButton btnReplace;
    }
}
