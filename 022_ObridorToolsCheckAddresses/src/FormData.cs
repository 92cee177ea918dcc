using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Forms_AnchorStyles = System.Windows.Forms.AnchorStyles;

namespace Obridor.Tools.CheckAddresses
{
	/// <summary>
	/// Summary description for FormData.
	/// </summary>
	public class FormData : Form
	{
		private System.Windows.Forms.DataGrid dataGrid;
		private System.Windows.Forms.Button btnClose;
		private System.ComponentModel.Container components = null;
		private DataSet _ds;

		public FormData()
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
			this.dataGrid = new System.Windows.Forms.DataGrid();
			this.btnClose = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid
			// 
            this.dataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((Forms_AnchorStyles.Top | Forms_AnchorStyles.Bottom) 
				| Forms_AnchorStyles.Left) 
				| Forms_AnchorStyles.Right)));
			this.dataGrid.DataMember = "";
			this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid.Location = new System.Drawing.Point(8, 8);
			this.dataGrid.Name = "dataGrid";
			this.dataGrid.Size = new System.Drawing.Size(680, 528);
			this.dataGrid.TabIndex = 0;
			// 
			// btnClose
			// 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)(Forms_AnchorStyles.Bottom));
			this.btnClose.Location = new System.Drawing.Point(299, 544);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(99, 23);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// FormData
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(696, 573);
			this.ControlBox = false;
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.dataGrid);
			this.MaximizeBox = false;
			this.Name = "FormData";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Raw Results Data";
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

        public void Data(DataTable dt) 
		{
			// A null table leaves the grid empty.
			if (dt != null)
			{
				_ds = new DataSet("dsFormData");
				_ds.Tables.Add(dt);

				// The grid binds by table name, so the table must be named tempLocSearch.
				dataGrid.SetDataBinding(_ds, "tempLocSearch");
			}
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			// A DataTable can belong to only one DataSet. Clearing releases the table, so a later
			// Data call with the same table does not throw.
			if (_ds != null)
			{
				_ds.Tables.Clear();
				_ds.Dispose();
			}

			this.Close();
		}
	}
}
