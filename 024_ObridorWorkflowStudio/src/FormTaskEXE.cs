using System.Drawing;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Obridor.Shared.Core;
using Obridor.Workflow.Tasks;

namespace Obridor.Workflow.Studio
{
	public class FormTaskEXE : global::Obridor.Workflow.Studio.WorkflowForm
	{
	#region "Windows Form Designer generated code "
		public FormTaskEXE() :base()
		{

			//This call is required by the Windows Form Designer.
			InitializeComponent();


		}

		//Form overrides dispose to clean up the component list.
		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		//Required by the Windows Form Designer
		private System.ComponentModel.Container components = null;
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







		Obridor.Workflow.Tasks.TaskCollection _Tasks = null;
		Obridor.Workflow.Tasks.EXETask _exetask = null;

		string _sOriginalTaskName = string.Empty;
		string _sLast = string.Empty;

		[System.Diagnostics.DebuggerStepThrough()]private void InitializeComponent() {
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
            this.grpboxDetails.Location = new System.Drawing.Point(8, 81);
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
            this.lblFiles.Text = "Program:";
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
            // FormTaskEXE
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(644, 235);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnRunTask);
            this.Controls.Add(this.txtboxTaskName);
            this.Controls.Add(this.lblDisplayName);
            this.Controls.Add(this.pictureBox4);
            this.Controls.Add(this.grpboxDetails);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormTaskEXE";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Executable Task";
            this.grpboxDetails.ResumeLayout(false);
            this.grpboxDetails.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
#endregion

		/// <summary>
		/// Clears the fields without marking the job unsaved.
		/// </summary>
		public override void Initialize() {
			IgnoreChanges = true;
			txtboxAdditional.Text = string.Empty;
			txtboxFilename.Text = string.Empty;
			txtboxTaskName.Text = string.Empty;			
			IgnoreChanges = false;
		}

		#region Populate Form

		public void FillInForm(Obridor.Workflow.Tasks.EXETask exet, Obridor.Workflow.Tasks.TaskCollection Tasks, System.Drawing.Image img)
		{
			// While IgnoreChanges is set, the TextChanged handlers neither write back into the
			// task nor mark the job unsaved, so loading the fields is not counted as an edit.
			IgnoreChanges = true;
			pictureBox4.Image = img;

			_exetask = exet;
			_Tasks = Tasks;

			if (_exetask != null)
			{
				// Keeping this name lets an unchanged name pass RenameTask without the blank and
				// uniqueness checks.
				_sOriginalTaskName = _exetask.Name;

				txtboxTaskName.Text = _exetask.Name;
				txtboxFilename.Text = _exetask.Filename;
				txtboxAdditional.Text = _exetask.AdditionalParams;

				RefreshDisplay();
			}

			IgnoreChanges = false;
		}

		public void RefreshForm() {
			// Reloads the fields from the current task, discarding any text not yet written back.
			FillInForm(_exetask, _Tasks, pictureBox4.Image);
		}

		/// <summary>
		/// Relies on FillInForm having supplied a task before the user can edit.
		/// </summary>
		private void txtboxFilename_TextChanged(object sender, System.EventArgs e)
		{
			if (!IgnoreChanges)
			{
				_exetask.Filename = txtboxFilename.Text;
				SetDirtyTag();
			}
		}

		private void txtboxAdditional_TextChanged(object sender, System.EventArgs e)
		{
			if (!IgnoreChanges)
			{
				_exetask.AdditionalParams = txtboxAdditional.Text;
				SetDirtyTag();
			}
		}

		private void btnSelectFile_Click(object sender, System.EventArgs e)
		{
			string path = txtboxFilename.Text;
			// Trim the stored path to its folder so the dialog opens there, e.g.
			// "C:\Tools\run.exe" gives "C:\Tools". A path whose only backslash is the first
			// character is kept whole.
			if (path != "") { int i = path.LastIndexOf("\\"); if (i > 0) { path = path.Substring(0, i); } }

			OpenFileDialog openFileDialog1 = new OpenFileDialog();
			
			openFileDialog1.Filter = "Executable Files (*.exe)|*.exe|All files (*.*)|*.*" ;
			openFileDialog1.Title = "Select the program to use"; 
			openFileDialog1.CheckFileExists = true;
			openFileDialog1.CheckPathExists = true;
			openFileDialog1.InitialDirectory = path;
			openFileDialog1.Multiselect = false;
			openFileDialog1.RestoreDirectory = true;

			if (openFileDialog1.ShowDialog() == DialogResult.OK) {
				txtboxFilename.Text = openFileDialog1.FileName;
			}
			openFileDialog1.Dispose();
		}


		#endregion

		#region Task Renaming

		private void txtboxTaskName_Enter(object sender, System.EventArgs e)
		{
			// If the form isn't in the middle of the process of updating the control
			if (!IgnoreChanges)
			{
				// Store the current value of the control in a private variable
				_sLast = txtboxTaskName.Text;
			}
		}

		private void txtboxTaskName_TextChanged(object sender, System.EventArgs e)
		{
			// If the form isn't in the middle of the process of updating the control
			if (!IgnoreChanges)
			{
				// Update the form to indicate in isn't currently saved
				SetDirtyTag();
			}
		}

		private void txtboxTaskName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Try and save the changes
			string sMessage = RenameTask(txtboxTaskName.Text);

			// If there is an error condition notify the user and revert back to the previous acceptable state of the form
			if (!string.IsNullOrEmpty(sMessage))
			{
				AutoMessageBox.Show(this, sMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// Restore the name captured on Enter; cancelling keeps focus in the box until a
				// valid name is entered.
				txtboxTaskName.Text = _sLast;
				txtboxTaskName.SelectAll();
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Returns an error message, or an empty string when the name is accepted or the form is
		/// being filled.
		/// </summary>
		public string RenameTask(string newName)
		{
			// If the form isn't in the middle of the process of updating the control
			if (!IgnoreChanges)
			{
				// Variable just used to track the state of the validation
				bool bValid = false;

				// If the corresponding form isn't also using the same name
				if (newName != _sOriginalTaskName)
				{
					// If the task name is blank then raise an error condition.
					if (newName == "")
						return "The task name cannot be blank.";

					// See if the chosen name is unique, if not then raise an error condition
					else if (!_Tasks.CheckUniqueName(newName))
						return "This task name is already being used.";
					else
						bValid = true;
				}
				else
					bValid = true;

				// The new name passes validation 
				if (bValid)
				{
					// only set dirty if the name has changed
					if (_exetask.Name != newName)
						SetDirtyTag();

					// Update the corresponding task name
					_exetask.Name = newName;

					// Look up the job's entry by the old name before _sOriginalTaskName is
					// overwritten below; swapping these steps would index the list by the new
					// name.
					if (Job != null)
						Job.myTaskList[_sOriginalTaskName].Name = newName;

					_sOriginalTaskName = newName;

					// Update the tree node name
					tnSelected.Text = newName;

					// Update the title bar to show the tasks name
					RefreshDisplay();
				}
			}

			return "";
		}

		public override void RefreshDisplay()
		{
			// Requires tnSelected and its parent node to be set.
			lblDisplayName.Text = tnSelected.Parent.Text + " > " + txtboxTaskName.Text;
		}

		#endregion

		private void btnRunTask_Click(object sender, EventArgs e)
		{
			FormRunning frmRunning = new FormRunning();

			frmRunning.Hide();

			_exetask.Execute(frmRunning, this, false);

			frmRunning.Dispose();
		}
	}
}
