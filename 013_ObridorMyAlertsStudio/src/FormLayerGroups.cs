using System.Windows.Forms;

namespace Obridor.MyAlerts.Studio
{
	/// <summary>
	/// Dialog for choosing the layer groups of a location (opened from FormLocation).
	/// </summary>
	public class FormLayerGroups : Form
	{
		private Label lblLocation;
		private Button btnClose;

		public string LocationName
		{
			get { return lblLocation.Text; }
			// Setting the name also sets the dialog title; the getter reads the label back.
			set { lblLocation.Text = value; Text = "Layer groups for " + value; }
		}

		public FormLayerGroups()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblLocation = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblLocation.Location = new System.Drawing.Point(8, 12);
			this.lblLocation.Size = new System.Drawing.Size(300, 16);
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.Location = new System.Drawing.Point(232, 40);
			this.btnClose.Size = new System.Drawing.Size(76, 23);
			this.btnClose.Text = "Close";
			this.AcceptButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(316, 72);
			this.Controls.Add(this.lblLocation);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
