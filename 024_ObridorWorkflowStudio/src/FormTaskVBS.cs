using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Obridor.Workflow.Tasks;


namespace Obridor.Workflow.Studio
{
	/// <summary>
	/// Editor for one VBSTask. Edits are written straight into the task object and the form is
	/// marked dirty.
	/// </summary>
	public class FormTaskVBS : Obridor.Workflow.Studio.WorkflowForm
	{
		private System.Windows.Forms.TextBox txtboxTaskName;
		private System.Windows.Forms.Button btnSelectFile;
		private System.Windows.Forms.TextBox txtboxFilename;
		private System.Windows.Forms.TextBox txtboxAdditional;
		private System.Windows.Forms.Label lblAdditional;
		private System.Windows.Forms.GroupBox grpboxDetails;
		private System.Windows.Forms.Label lblFiles;
		private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.Label lblDisplayName;
        private System.Windows.Forms.Button btnRunTask;
        private System.Windows.Forms.Label label1;
        
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private TaskCollection _Tasks;
		private VBSTask _vbstask;
		private string _sOriginalTaskName = string.Empty;
		/// <summary>
		/// Name held when the name box gained focus, restored if validation rejects the new name.
		/// </summary>
		private string _sLast = string.Empty;

		public FormTaskVBS()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.txtboxTaskName = new System.Windows.Forms.TextBox();
            this.txtboxFilename = new System.Windows.Forms.TextBox();
            this.btnSelectFile = new System.Windows.Forms.Button();
            this.txtboxAdditional = new System.Windows.Forms.TextBox();
            this.lblAdditional = new System.Windows.Forms.Label();
            this.grpboxDetails = new System.Windows.Forms.GroupBox();
            this.lblFiles = new System.Windows.Forms.Label();
            this.lblDisplayName = new System.Windows.Forms.Label();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.btnRunTask = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.grpboxDetails.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.SuspendLayout();
            // 
            // txtboxTaskName
            // 
            this.txtboxTaskName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtboxTaskName.Location = new System.Drawing.Point(48, 54);
            this.txtboxTaskName.Name = "txtboxTaskName";
            this.txtboxTaskName.Size = new System.Drawing.Size(547, 20);
            this.txtboxTaskName.TabIndex = 0;
            this.txtboxTaskName.Tag = "";
            this.txtboxTaskName.TextChanged += new System.EventHandler(this.txtboxTaskName_TextChanged);
            this.txtboxTaskName.Enter += new System.EventHandler(this.txtboxTaskName_Enter);
            this.txtboxTaskName.Validating += new System.ComponentModel.CancelEventHandler(this.txtboxTaskName_Validating);
            // 
            // txtboxFilename
            // 
            this.txtboxFilename.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtboxFilename.Location = new System.Drawing.Point(64, 14);
            this.txtboxFilename.Name = "txtboxFilename";
            this.txtboxFilename.Size = new System.Drawing.Size(522, 20);
            this.txtboxFilename.TabIndex = 1;
            this.txtboxFilename.Tag = "";
            this.txtboxFilename.TextChanged += new System.EventHandler(this.txtboxFilename_TextChanged);
            // 
            // btnSelectFile
            // 
            this.btnSelectFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSelectFile.Location = new System.Drawing.Point(594, 12);
            this.btnSelectFile.Name = "btnSelectFile";
            this.btnSelectFile.Size = new System.Drawing.Size(24, 24);
            this.btnSelectFile.TabIndex = 2;
            this.btnSelectFile.Text = "...";
            this.btnSelectFile.Click += new System.EventHandler(this.btnSelectFile_Click);
            // 
            // txtboxAdditional
            // 
            this.txtboxAdditional.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtboxAdditional.Location = new System.Drawing.Point(8, 56);
            this.txtboxAdditional.Multiline = true;
            this.txtboxAdditional.Name = "txtboxAdditional";
            this.txtboxAdditional.Size = new System.Drawing.Size(610, 80);
            this.txtboxAdditional.TabIndex = 4;
            this.txtboxAdditional.TextChanged += new System.EventHandler(this.txtboxAdditional_TextChanged);
            // 
            // lblAdditional
            // 
            this.lblAdditional.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblAdditional.Location = new System.Drawing.Point(8, 40);
            this.lblAdditional.Name = "lblAdditional";
            this.lblAdditional.Size = new System.Drawing.Size(120, 16);
            this.lblAdditional.TabIndex = 3;
            this.lblAdditional.Text = "Additional parameters:";
            // 
            // grpboxDetails
            // 
            this.grpboxDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpboxDetails.Controls.Add(this.lblFiles);
            this.grpboxDetails.Controls.Add(this.txtboxFilename);
            this.grpboxDetails.Controls.Add(this.btnSelectFile);
            this.grpboxDetails.Controls.Add(this.txtboxAdditional);
            this.grpboxDetails.Controls.Add(this.lblAdditional);
            this.grpboxDetails.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpboxDetails.Location = new System.Drawing.Point(8, 83);
            this.grpboxDetails.Name = "grpboxDetails";
            this.grpboxDetails.Size = new System.Drawing.Size(626, 144);
            this.grpboxDetails.TabIndex = 1;
            this.grpboxDetails.TabStop = false;
            this.grpboxDetails.Text = "Details";
            // 
            // lblFiles
            // 
            this.lblFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblFiles.Location = new System.Drawing.Point(8, 16);
            this.lblFiles.Name = "lblFiles";
            this.lblFiles.Size = new System.Drawing.Size(56, 16);
            this.lblFiles.TabIndex = 0;
            this.lblFiles.Text = "VB Script:";
            // 
            // lblDisplayName
            // 
            this.lblDisplayName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDisplayName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDisplayName.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold);
            this.lblDisplayName.Location = new System.Drawing.Point(48, 8);
            this.lblDisplayName.Name = "lblDisplayName";
            this.lblDisplayName.Size = new System.Drawing.Size(586, 32);
            this.lblDisplayName.TabIndex = 6;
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
            // btnRunTask
            // 
            this.btnRunTask.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRunTask.Image = global::Obridor.Workflow.Studio.Properties.Resources.Media_Player_32px;
            this.btnRunTask.Location = new System.Drawing.Point(601, 45);
            this.btnRunTask.Name = "btnRunTask";
            this.btnRunTask.Size = new System.Drawing.Size(36, 36);
            this.btnRunTask.TabIndex = 7;
            this.btnRunTask.UseVisualStyleBackColor = true;
            this.btnRunTask.Click += new System.EventHandler(this.btnRunTask_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Location = new System.Drawing.Point(9, 57);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Name:";
            // 
            // FormTaskVBS
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(644, 236);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtboxTaskName);
            this.Controls.Add(this.btnRunTask);
            this.Controls.Add(this.lblDisplayName);
            this.Controls.Add(this.pictureBox4);
            this.Controls.Add(this.grpboxDetails);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormTaskVBS";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "VB Script Task";
            this.grpboxDetails.ResumeLayout(false);
            this.grpboxDetails.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// IgnoreChanges keeps these clears from reaching the TextChanged handlers, which would
		/// otherwise write into _vbstask, possibly before any task is set.
		/// </summary>
		public override void Initialize()
		{
			IgnoreChanges = true;
			txtboxAdditional.Text = string.Empty;
			txtboxFilename.Text = string.Empty;
			txtboxTaskName.Text = string.Empty;
			IgnoreChanges = false;
		}

		public void FillInForm(VBSTask vbst, TaskCollection Tasks, Image img)
		{
			IgnoreChanges = true;
			pictureBox4.Image = img;

			_vbstask = vbst;
			_Tasks = Tasks;

			// With a null task the text boxes and _sOriginalTaskName keep their previous values.
			if (_vbstask != null)
			{
				_sOriginalTaskName = _vbstask.Name;
				txtboxTaskName.Text = _vbstask.Name;
				txtboxFilename.Text = _vbstask.Filename;
				txtboxAdditional.Text = _vbstask.AdditionalParams;
				RefreshDisplay();
			}
			IgnoreChanges = false;
		}

		public void RefreshForm()
		{
			this.FillInForm(_vbstask, _Tasks, pictureBox4.Image);
		}

		private void txtboxFilename_TextChanged(object sender, System.EventArgs e)
		{
			if (!IgnoreChanges)
			{
				_vbstask.Filename = txtboxFilename.Text;
				SetDirtyTag();
			}
		}

		private void txtboxAdditional_TextChanged(object sender, System.EventArgs e)
		{
			if (!IgnoreChanges)
			{
				_vbstask.AdditionalParams = txtboxAdditional.Text;
				SetDirtyTag();
			}
		}

		private void btnSelectFile_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog myOpen = new OpenFileDialog();
			string filename = txtboxFilename.Text;
			// Reduces a full path to its folder for InitialDirectory, e.g. "C:\jobs\run.vbs"
			// becomes "C:\jobs". With no backslash, or only one at the start, the text is used
			// unchanged.
			if (filename != "")
			{
				int index = filename.LastIndexOf("\\");
				if (index > 0)
				{
					filename = filename.Substring(0, index);
				}
			}

			myOpen.Filter = "VB Script Files (*.vbs)|*.vbs|All files (*.*)|*.*" ;
			myOpen.Title = "Select the VB Script file to use";
			myOpen.CheckFileExists = true;
			myOpen.CheckPathExists = true; //folder exists
			myOpen.InitialDirectory = filename;
			myOpen.Multiselect = false;    //only want 1 file selected
			myOpen.RestoreDirectory = true;  //back to current directory if the user changes it
			if (myOpen.ShowDialog() == DialogResult.OK)
			{
				// Fires txtboxFilename_TextChanged, which copies the path into the task.
				txtboxFilename.Text = myOpen.FileName;
			}
			myOpen.Dispose();
		}

		private void txtboxTaskName_Enter(object sender, System.EventArgs e)
		{
			if (!IgnoreChanges)
				_sLast = txtboxTaskName.Text;
		}

		private void txtboxTaskName_TextChanged(object sender, System.EventArgs e)
		{
			if (!IgnoreChanges)
				SetDirtyTag();

		}

		private void txtboxTaskName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A non-empty message means the name was refused: the last accepted name is restored,
			// and cancelling keeps the focus here.
			string mes = this.RenameTask(txtboxTaskName.Text);
			if (!string.IsNullOrEmpty(mes))
			{
				Obridor.Shared.Core.AutoMessageBox.Show(this, mes, 
					Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				txtboxTaskName.Text = _sLast;
				txtboxTaskName.SelectAll();
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Returns an empty string when the name is accepted, and also when IgnoreChanges is set.
		/// Keeping the original name is always allowed.
		/// </summary>
		public string RenameTask(string newName)
		{
			if (!IgnoreChanges)
			{
				bool ok = false;
				if (newName != _sOriginalTaskName) 
				{
					if (newName == "")
						return "The task name cannot be blank."; 
					if (!_Tasks.CheckUniqueName(newName)) 
						return "This task name is already being used." ; 

					ok = true;
				}
				else
				{
					ok = true;
				}

				if (ok)
				{
					if (_vbstask.Name != newName)
						SetDirtyTag();
				
					_vbstask.Name = newName;

					// myTaskList is keyed by the old name, so this lookup must happen before
					// _sOriginalTaskName is overwritten.
					if (Job != null)
						Job.myTaskList[_sOriginalTaskName].Name = newName;

					_sOriginalTaskName = newName;
					tnSelected.Text = newName;
					RefreshDisplay();
				}
			}

			return "";
		}

		public override void RefreshDisplay()
		{
			// tnSelected must have a parent node; the result looks like "Parent > Name".
			lblDisplayName.Text = tnSelected.Parent.Text + " > " + txtboxTaskName.Text;
		}

        private void btnRunTask_Click(object sender, EventArgs e)
        {
            FormRunning r = new FormRunning();
            r.Hide();
            _vbstask.Execute(r, this, false);
            r.Dispose();
        }

	}
}
