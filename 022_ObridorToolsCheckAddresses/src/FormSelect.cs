using System;
using System.Drawing;
using System.Windows.Forms;
using Forms_AnchorStyles = System.Windows.Forms.AnchorStyles;

namespace Obridor.Tools.CheckAddresses
{
	/// <summary>
	/// Summary description for FormSelect.
	/// </summary>
	public class FormSelect : Form
	{
		private System.ComponentModel.Container components = null;

		public FormSelect()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		private string _sChosen = string.Empty;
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormSelect));
			this.lbValues = new System.Windows.Forms.ListBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbValues
			// 
			this.lbValues.Anchor = ((System.Windows.Forms.AnchorStyles)((((Forms_AnchorStyles.Top | Forms_AnchorStyles.Bottom) 
				| Forms_AnchorStyles.Left) 
				| Forms_AnchorStyles.Right)));
			this.lbValues.Location = new System.Drawing.Point(8, 8);
			this.lbValues.Name = "lbValues";
			this.lbValues.Size = new System.Drawing.Size(614, 264);
			this.lbValues.TabIndex = 0;
			this.lbValues.DoubleClick += new System.EventHandler(this.lbValues_DoubleClick);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)(Forms_AnchorStyles.Bottom));
			this.btnOk.Location = new System.Drawing.Point(276, 286);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(80, 24);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// FormSelect
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(632, 317);
			this.ControlBox = false;
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.lbValues);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormSelect";
			this.Text = "FormSelect";
			this.ResumeLayout(false);

		}
		#endregion

		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.ListBox lbValues;

		/// <summary>
		/// The first value added becomes the selection and the default result, so GetValue returns
		/// it even if the user changes nothing. Before any value is added, GetValue returns an
		/// empty string.
		/// </summary>
		public void AddValue(string s)
		{
			lbValues.Items.Add(s);
			if (lbValues.Items.Count == 1)
			{
				_sChosen = s;
				lbValues.SelectedIndex = 0;
			}
		}
		public string GetValue()
		{
			return _sChosen;
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// The highlighted item, which may differ from the first, becomes the result.
			// ControlBox is off, so the dialog has no close button; OK or a double-click ends it.
			if (lbValues.SelectedIndex >= 0)
				_sChosen = lbValues.Items[lbValues.SelectedIndex].ToString();
			this.Close();
		}

		private void lbValues_DoubleClick(object sender, System.EventArgs e)
		{
			if (lbValues.SelectedIndex >= 0)
				_sChosen = lbValues.Items[lbValues.SelectedIndex].ToString();
			this.Close();
		}
	}
}
