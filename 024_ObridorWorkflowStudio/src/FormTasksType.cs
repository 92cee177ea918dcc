using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Obridor.Workflow.Tasks;


namespace Obridor.Workflow.Studio
{
	/// <summary>
	/// Dialog that asks which kind of task to create; the caller reads the choice from TypeChosen
	/// once the dialog returns OK.
	/// </summary>
	public class FormTasksType : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.RadioButton rbType1;
		private System.Windows.Forms.RadioButton rbType2;
		private System.Windows.Forms.RadioButton rbType3;
		private System.Windows.Forms.RadioButton rbType4;
		private System.Windows.Forms.GroupBox gbTypes;
		private System.Windows.Forms.PictureBox pBox1;
		private System.Windows.Forms.PictureBox pBox2;
        private System.Windows.Forms.PictureBox pBox3;
        private System.Windows.Forms.PictureBox pBox4;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Must match the button the designer checks (rbType1), since no CheckedChanged fires for
		/// that initial state.
		/// </summary>
		private string _sTask = "SDTTask";

		public FormTasksType()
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
			this.rbType1 = new System.Windows.Forms.RadioButton();
			this.rbType2 = new System.Windows.Forms.RadioButton();
			this.rbType3 = new System.Windows.Forms.RadioButton();
			this.rbType4 = new System.Windows.Forms.RadioButton();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.gbTypes = new System.Windows.Forms.GroupBox();
			this.pBox1 = new System.Windows.Forms.PictureBox();
			this.pBox2 = new System.Windows.Forms.PictureBox();
			this.pBox3 = new System.Windows.Forms.PictureBox();
			this.pBox4 = new System.Windows.Forms.PictureBox();
			this.gbTypes.SuspendLayout();
			this.SuspendLayout();
			// 
			// rbType1
			// 
			this.rbType1.Checked = true;
			this.rbType1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbType1.Location = new System.Drawing.Point(8, 16);
			this.rbType1.Name = "rbType1";
			this.rbType1.Size = new System.Drawing.Size(152, 24);
			this.rbType1.TabIndex = 0;
			this.rbType1.TabStop = true;
			this.rbType1.Text = "Spatial Data Transformation";
			this.rbType1.CheckedChanged += new System.EventHandler(this.rbType1_CheckedChanged);
			// 
			// rbType2
			// 
			this.rbType2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbType2.Location = new System.Drawing.Point(8, 56);
			this.rbType2.Name = "rbType2";
			this.rbType2.Size = new System.Drawing.Size(112, 24);
			this.rbType2.TabIndex = 1;
			this.rbType2.Text = "Stored Procedure";
			this.rbType2.CheckedChanged += new System.EventHandler(this.rbType2_CheckedChanged);
			// 
			// rbType3
			// 
			this.rbType3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbType3.Location = new System.Drawing.Point(8, 96);
			this.rbType3.Name = "rbType3";
			this.rbType3.Size = new System.Drawing.Size(152, 24);
			this.rbType3.TabIndex = 2;
			this.rbType3.Text = "VB Script";
			this.rbType3.CheckedChanged += new System.EventHandler(this.rbType3_CheckedChanged);
			// 
			// rbType4
			// 
			this.rbType4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbType4.Location = new System.Drawing.Point(8, 136);
			this.rbType4.Name = "rbType4";
			this.rbType4.Size = new System.Drawing.Size(152, 24);
			this.rbType4.TabIndex = 2;
			this.rbType4.Text = "Program";
			this.rbType4.CheckedChanged += new System.EventHandler(this.rbType4_CheckedChanged);
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(32, 192);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(120, 192);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// gbTypes
			// 
			this.gbTypes.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.pBox1,
																				  this.pBox2,
																				  this.pBox3,
																				  this.pBox4,
																				  this.rbType1,
																				  this.rbType2,
																				  this.rbType3,
																				  this.rbType4});
			this.gbTypes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbTypes.Location = new System.Drawing.Point(8, 8);
			this.gbTypes.Name = "gbTypes";
			this.gbTypes.Size = new System.Drawing.Size(208, 176);
			this.gbTypes.TabIndex = 0;
			this.gbTypes.TabStop = false;
			this.gbTypes.Text = "Types available:";
			// 
			// pBox1
			// 
			this.pBox1.Location = new System.Drawing.Point(168, 16);
			this.pBox1.Name = "pBox1";
			this.pBox1.Size = new System.Drawing.Size(32, 32);
			this.pBox1.TabIndex = 6;
			this.pBox1.TabStop = false;
			// 
			// pBox2
			// 
			this.pBox2.Location = new System.Drawing.Point(168, 56);
			this.pBox2.Name = "pBox2";
			this.pBox2.Size = new System.Drawing.Size(32, 32);
			this.pBox2.TabIndex = 5;
			this.pBox2.TabStop = false;
			// 
			// pBox3
			// 
			this.pBox3.Location = new System.Drawing.Point(168, 96);
			this.pBox3.Name = "pBox3";
			this.pBox3.Size = new System.Drawing.Size(32, 32);
			this.pBox3.TabIndex = 4;
			this.pBox3.TabStop = false;
			// 
			// pBox4
			// 
			this.pBox4.Location = new System.Drawing.Point(168, 136);
			this.pBox4.Name = "pBox4";
			this.pBox4.Size = new System.Drawing.Size(32, 32);
			this.pBox4.TabIndex = 4;
			this.pBox4.TabStop = false;
			// 
			// FormTasksType
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(226, 223);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.gbTypes,
																		  this.btnOK,
																		  this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormTasksType";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Task Type";
			this.gbTypes.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public string TypeChosen
		{
			get
			{
				return _sTask;
			}
		}

		/// <summary>
		/// These handlers run on both check and uncheck and never test Checked, so _sTask holds
		/// whichever handler ran last.
		/// </summary>
		private void rbType1_CheckedChanged(object sender, System.EventArgs e)
		{
			_sTask = "SDTTask";
		}

		private void rbType2_CheckedChanged(object sender, System.EventArgs e)
		{
			_sTask = "SPTask";
		}

		private void rbType3_CheckedChanged(object sender, System.EventArgs e)
		{
			_sTask = "VBSTask";
		}

		private void rbType4_CheckedChanged(object sender, System.EventArgs e)
		{
			_sTask = "EXETask";
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Passing false greys out the stored procedure option and its picture.
		/// </summary>
		public bool DBConnections
		{
			set
			{
				rbType2.Enabled = value;
				pBox2.Enabled = value;
			}
		}

        /// <summary>
        /// Index 0 to 3 maps to pBox1 to pBox4 in order; any other index is ignored.
        /// </summary>
        public void AddTaskBitmap(int index, Image img)
        {
            switch (index)
            {
                case 0:
                    pBox1.Image = img;
                    break;
                case 1:
                    pBox2.Image = img;
                    break;
                case 2:
                    pBox3.Image = img;
                    break;
                case 3:
                    pBox4.Image = img;
                    break;
            }
        }

	}
}
