using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32.TaskScheduler;
using log4net;

namespace Obridor.Workflow.Studio
{
	public class FormConnectionChooseType : System.Windows.Forms.Form
	{
		public FormConnectionChooseType() {
			InitializeComponent();
			// Only the first row starts visible. It is also checked, which matches TypeChosen's
			// default of 0.
			rbType2.Visible = false;
			rbType3.Visible = false;
			rbType4.Visible = false;
			rbType5.Visible = false;
			rbType6.Visible = false;
		}
		protected override void Dispose( bool disposing ) {
			if (disposing)  {
				if (components != null)  {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.rbType1 = new System.Windows.Forms.RadioButton();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.rbType3 = new System.Windows.Forms.RadioButton();
			this.rbType2 = new System.Windows.Forms.RadioButton();
			this.gbTypes = new System.Windows.Forms.GroupBox();
			this.rbType4 = new System.Windows.Forms.RadioButton();
			this.rbType5 = new System.Windows.Forms.RadioButton();
			this.rbType6 = new System.Windows.Forms.RadioButton();
			this.pBox1 = new System.Windows.Forms.PictureBox();
			this.pBox2 = new System.Windows.Forms.PictureBox();
			this.pBox3 = new System.Windows.Forms.PictureBox();
			this.pBox4 = new System.Windows.Forms.PictureBox();
			this.pBox5 = new System.Windows.Forms.PictureBox();
			this.pBox6 = new System.Windows.Forms.PictureBox();
			this.gbTypes.SuspendLayout();
			this.SuspendLayout();
			// 
			// rbType1
			// 
			this.rbType1.Checked = true;
			this.rbType1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbType1.Location = new System.Drawing.Point(8, 16);
			this.rbType1.Name = "rbType1";
			this.rbType1.Size = new System.Drawing.Size(90, 24);
			this.rbType1.TabIndex = 0;
			this.rbType1.TabStop = true;
			this.rbType1.Text = "rbType1";
			this.rbType1.CheckedChanged += new System.EventHandler(this.rbType1_CheckedChanged);
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(192, 8);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(192, 40);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// rbType3
			// 
			this.rbType3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbType3.Location = new System.Drawing.Point(8, 96);
			this.rbType3.Name = "rbType3";
			this.rbType3.Size = new System.Drawing.Size(90, 24);
			this.rbType3.TabIndex = 2;
			this.rbType3.Text = "rbType3";
			this.rbType3.CheckedChanged += new System.EventHandler(this.rbType3_CheckedChanged);
			// 
			// rbType2
			// 
			this.rbType2.Location = new System.Drawing.Point(8, 56);
			this.rbType2.Name = "rbType2";
			this.rbType2.Size = new System.Drawing.Size(90, 24);
			this.rbType2.TabIndex = 1;
			this.rbType2.Text = "rbType2";
			this.rbType2.CheckedChanged += new System.EventHandler(this.rbType2_CheckedChanged);
			// 
			// gbTypes
			// 
			this.gbTypes.Controls.Add(this.rbType1);
			this.gbTypes.Controls.Add(this.rbType3);
			this.gbTypes.Controls.Add(this.rbType2);
			this.gbTypes.Controls.Add(this.rbType4);
			this.gbTypes.Controls.Add(this.rbType5);
			this.gbTypes.Controls.Add(this.rbType6);
			this.gbTypes.Controls.Add(this.pBox1);
			this.gbTypes.Controls.Add(this.pBox2);
			this.gbTypes.Controls.Add(this.pBox3);
			this.gbTypes.Controls.Add(this.pBox4);
			this.gbTypes.Controls.Add(this.pBox5);
			this.gbTypes.Controls.Add(this.pBox6);
			this.gbTypes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbTypes.Location = new System.Drawing.Point(8, 8);
			this.gbTypes.Name = "gbTypes";
			this.gbTypes.Size = new System.Drawing.Size(168, 256);
			this.gbTypes.TabIndex = 0;
			this.gbTypes.TabStop = false;
			this.gbTypes.Text = "Types available:";
			// 
			// rbType4
			// 
			this.rbType4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbType4.Location = new System.Drawing.Point(8, 136);
			this.rbType4.Name = "rbType4";
			this.rbType4.Size = new System.Drawing.Size(90, 24);
			this.rbType4.TabIndex = 3;
			this.rbType4.Text = "rbType4";
			this.rbType4.CheckedChanged += new System.EventHandler(this.rbType4_CheckedChanged);
			// 
			// rbType5
			// 
			this.rbType5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbType5.Location = new System.Drawing.Point(8, 176);
			this.rbType5.Name = "rbType5";
			this.rbType5.Size = new System.Drawing.Size(90, 24);
			this.rbType5.TabIndex = 4;
			this.rbType5.Text = "rbType5";
			this.rbType5.CheckedChanged += new System.EventHandler(this.rbType5_CheckedChanged);
			// 
			// rbType6
			// 
			this.rbType6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbType6.Location = new System.Drawing.Point(8, 216);
			this.rbType6.Name = "rbType6";
			this.rbType6.Size = new System.Drawing.Size(90, 24);
			this.rbType6.TabIndex = 5;
			this.rbType6.Text = "rbType6";
			this.rbType6.CheckedChanged += new System.EventHandler(this.rbType6_CheckedChanged);
			// 
			// pBox1
			// 
			this.pBox1.Location = new System.Drawing.Point(120, 16);
			this.pBox1.Name = "pBox1";
			this.pBox1.Size = new System.Drawing.Size(32, 32);
			this.pBox1.TabIndex = 3;
			this.pBox1.TabStop = false;
			// 
			// pBox2
			// 
			this.pBox2.Location = new System.Drawing.Point(120, 56);
			this.pBox2.Name = "pBox2";
			this.pBox2.Size = new System.Drawing.Size(32, 32);
			this.pBox2.TabIndex = 3;
			this.pBox2.TabStop = false;
			// 
			// pBox3
			// 
			this.pBox3.Location = new System.Drawing.Point(120, 96);
			this.pBox3.Name = "pBox3";
			this.pBox3.Size = new System.Drawing.Size(32, 32);
			this.pBox3.TabIndex = 3;
			this.pBox3.TabStop = false;
			// 
			// pBox4
			// 
			this.pBox4.Location = new System.Drawing.Point(120, 136);
			this.pBox4.Name = "pBox4";
			this.pBox4.Size = new System.Drawing.Size(32, 32);
			this.pBox4.TabIndex = 3;
			this.pBox4.TabStop = false;
			// 
			// pBox5
			// 
			this.pBox5.Location = new System.Drawing.Point(120, 176);
			this.pBox5.Name = "pBox5";
			this.pBox5.Size = new System.Drawing.Size(32, 32);
			this.pBox5.TabIndex = 3;
			this.pBox5.TabStop = false;
			// 
			// pBox6
			// 
			this.pBox6.Location = new System.Drawing.Point(120, 216);
			this.pBox6.Name = "pBox6";
			this.pBox6.Size = new System.Drawing.Size(32, 32);
			this.pBox6.TabIndex = 3;
			this.pBox6.TabStop = false;
			// 
			// FormConnectionChooseType
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(274, 295);
			this.ControlBox = false;
			this.Controls.Add(this.gbTypes);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormConnectionChooseType";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Connection Type";
			this.gbTypes.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Private Members
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox gbTypes;
		private System.Windows.Forms.RadioButton rbType1;
		private System.Windows.Forms.RadioButton rbType2;
		private System.Windows.Forms.RadioButton rbType3;
		private System.Windows.Forms.RadioButton rbType4;
		private System.Windows.Forms.RadioButton rbType5;
		private System.Windows.Forms.RadioButton rbType6;
		private System.Windows.Forms.PictureBox pBox1;
		private System.Windows.Forms.PictureBox pBox2;
		private System.Windows.Forms.PictureBox pBox3;
		private System.Windows.Forms.PictureBox pBox4;
		private System.Windows.Forms.PictureBox pBox5;
		private System.Windows.Forms.PictureBox pBox6;
		private int				_iNum;
		private int				_iChosen;
		private System.ComponentModel.Container components;
		#endregion

		#region Public Interface
		public int TypeChosen {
			get { return _iChosen; }
			set { _iChosen = value; }
		}

		public void AddConnName(string sName, Image img) {
			// Each call fills the next row in order, so _iNum is the zero-based row the name and
			// image go into.
			switch (_iNum) {
				case 0:
					this.rbType1.Text = sName;
					this.rbType1.Visible = true;
					this.pBox1.Image = img;
					break;
				case 1:
					this.rbType2.Text = sName;
					this.rbType2.Visible = true;
					this.pBox2.Image = img;
					break;
				case 2:
					this.rbType3.Text = sName;
					this.rbType3.Visible = true;
					this.pBox3.Image = img;
					break;
				case 3:
					this.rbType4.Text = sName;
					this.rbType4.Visible = true;
					this.pBox4.Image = img;
					break;
				case 4:
					this.rbType5.Text = sName;
					this.rbType5.Visible = true;
					this.pBox5.Image = img;
					break;
				case 5:
					this.rbType6.Text = sName;
					this.rbType6.Visible = true;
					this.pBox6.Image = img;
					break;
			}
			// Counts every call, including ones past the sixth, which fill no row.
			_iNum ++;
		}

		public void ReSizeDlg() {
			int iReduce = 0;
			if (_iNum != 6 ) {
				// Row pitch is rbType2.Top - rbType1.Top, 56 - 16 = 40 px. With three types, (6 -
				// 3) * 40 = 120 px is cut from both form and group box, leaving the group box 136
				// px tall. Call once, after the last AddConnName.
				iReduce = (6 - _iNum) * (rbType2.Top - rbType1.Top);
				this.Height -= iReduce;
				this.gbTypes.Height -= iReduce;
			}
		}
		#endregion
		/// <summary>
		/// Indices are zero-based and match the order of AddConnName calls.
		/// </summary>
		private void rbType1_CheckedChanged(object sender, System.EventArgs e) {
			TypeChosen = 0;
		}
		private void rbType2_CheckedChanged(object sender, System.EventArgs e) {
			TypeChosen = 1;
		}

		private void rbType3_CheckedChanged(object sender, System.EventArgs e) {
			TypeChosen = 2;
		}

		private void rbType4_CheckedChanged(object sender, System.EventArgs e) {
			TypeChosen = 3;
		}

		private void rbType5_CheckedChanged(object sender, System.EventArgs e) {
			TypeChosen = 4;
		}

		private void rbType6_CheckedChanged(object sender, System.EventArgs e) {
			TypeChosen = 5;
		}

		/// <summary>
		/// Cancel closes through the DialogResult set in the designer, while OK sets its result
		/// here.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e) {
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}
	}
}
