using System.Drawing;
using System.Windows.Forms;

namespace Obridor.iShareData.Admin
{
	/// <summary>
	/// Asks, after a group change, whether to save and rebuild the tree now (Yes/No); the check box
	/// sets whether the question is asked again.
	/// </summary>
	public class FormSaveAndRefresh : Form
	{
		private CheckBox chkShowAgain;

		public FormSaveAndRefresh()
		{
			Text = "DataShare Groups";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(380, 120);
			Controls.Add(new Label { Location = new Point(12, 12), Size = new Size(356, 40),
				Text = "The groups have changed. Save the configuration and refresh the tree now?" });
			chkShowAgain = new CheckBox { Location = new Point(12, 56), Size = new Size(356, 20), Text = "Show this message again", Checked = true };
			Controls.Add(chkShowAgain);
			Button btnYes = new Button { Text = "Yes", DialogResult = DialogResult.Yes, Location = new Point(204, 86) };
			Button btnNo = new Button { Text = "No", DialogResult = DialogResult.No, Location = new Point(290, 86) };
			Controls.Add(btnYes);
			Controls.Add(btnNo);
			AcceptButton = btnYes;
			CancelButton = btnNo;
		}

		public bool ShowAgain
		{
			get { return chkShowAgain.Checked; }
		}
	}
}
