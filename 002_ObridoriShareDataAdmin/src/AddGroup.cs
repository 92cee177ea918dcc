using System;
using System.Drawing;
using System.Windows.Forms;
using Obridor.Shared.Core;

namespace Obridor.iShareData.Admin
{
	/// <summary>
	/// Asks for a group name; OK is taken only for a name that is not blank and not one of Existing.
	/// </summary>
	public class AddGroup : Form
	{
		private TextBox tbName;

		public AddGroup()
		{
			Text = "Group Name";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(320, 84);
			Controls.Add(new Label { Location = new Point(8, 14), Size = new Size(80, 16), Text = "Group Name:" });
			tbName = new TextBox { Location = new Point(90, 12), Size = new Size(220, 20) };
			Controls.Add(tbName);
			Button btnOK = new Button { Text = "OK", Location = new Point(150, 50) };
			btnOK.Click += btnOK_Click;
			Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, 50) };
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
		}

		public string NewGroupName
		{
			get { return tbName.Text.Trim(); }
			set { tbName.Text = value; }
		}

		/// <summary>
		/// The names the new one must differ from; null for none.
		/// </summary>
		public string[] Existing { get; set; }

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (NewGroupName.Length == 0)
			{
				AutoMessageBox.Show(this, "The group name cannot be blank", "Error in Group Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else if (Existing != null && Array.IndexOf(Existing, NewGroupName) >= 0)
			{
				AutoMessageBox.Show(this, "Another group already has this name", "Error in Group Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				DialogResult = DialogResult.OK;
			}
		}
	}
}
