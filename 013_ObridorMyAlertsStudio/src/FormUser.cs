using System;
using System.Collections;
using System.Windows.Forms;

using log4net;
using Obridor.Shared.Core;
using Obridor.iShareMaps.Studio.Interfaces;
using Obridor.MyAlerts.UserManager;
using static Obridor.MyAlerts.UserManager.UserManagerStructures;

namespace Obridor.MyAlerts.Studio
{
	/// <summary>
	/// One user: details, interval and administrator flag, saved through the studio. Fills the
	/// user's node with its locations, its newsletters and its e-mails.
	/// </summary>
	public class FormUser : FormBase
	{
		private Label lblDisplayName;
		private PictureBox pictureBox4;
		private GroupBox grpboxSeperator;
		private GroupBox grpboxDetails;
		private GroupBox grpboxAlerts;
		private TextBox tbFirstName;
		private TextBox tbLastName;
		private TextBox tbNickName;
		private TextBox tbUserName;
		private TextBox tbEmail;
		private TextBox tbTelephone;
		private TextBox tbRegistered;
		private TextBox tbLastRun;
		private TextBox tbContacts;
		private TextBox tbLocations;
		private ComboBox cbInterval;
		private CheckBox cbAdministrator;
		private Button btnSave;

		private static readonly ILog logger = LogManager.GetLogger("Obridor.MyAlerts.Studio");

		private Studio _studio = null;
		private UserDefinition _userDef = null;

		public FormUser()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblDisplayName = new System.Windows.Forms.Label();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.grpboxSeperator = new System.Windows.Forms.GroupBox();
			this.grpboxDetails = new System.Windows.Forms.GroupBox();
			this.grpboxAlerts = new System.Windows.Forms.GroupBox();
			this.tbFirstName = new System.Windows.Forms.TextBox();
			this.tbLastName = new System.Windows.Forms.TextBox();
			this.tbNickName = new System.Windows.Forms.TextBox();
			this.tbUserName = new System.Windows.Forms.TextBox();
			this.tbEmail = new System.Windows.Forms.TextBox();
			this.tbTelephone = new System.Windows.Forms.TextBox();
			this.tbRegistered = new System.Windows.Forms.TextBox();
			this.tbLastRun = new System.Windows.Forms.TextBox();
			this.tbContacts = new System.Windows.Forms.TextBox();
			this.tbLocations = new System.Windows.Forms.TextBox();
			this.cbInterval = new System.Windows.Forms.ComboBox();
			this.cbAdministrator = new System.Windows.Forms.CheckBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.grpboxDetails.SuspendLayout();
			this.grpboxAlerts.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblDisplayName
			// 
			this.lblDisplayName.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.lblDisplayName.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold);
			this.lblDisplayName.Location = new System.Drawing.Point(48, 12);
			this.lblDisplayName.Name = "lblDisplayName";
			this.lblDisplayName.Size = new System.Drawing.Size(638, 24);
			this.lblDisplayName.UseMnemonic = false;
			// 
			// pictureBox4
			// 
			this.pictureBox4.Location = new System.Drawing.Point(8, 8);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(32, 32);
			this.pictureBox4.TabStop = false;
			// 
			// grpboxSeperator
			// 
			this.grpboxSeperator.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.grpboxSeperator.Location = new System.Drawing.Point(8, 44);
			this.grpboxSeperator.Name = "grpboxSeperator";
			this.grpboxSeperator.Size = new System.Drawing.Size(678, 4);
			this.grpboxSeperator.TabStop = false;
			// 
			// grpboxDetails
			// 
			this.grpboxDetails.Location = new System.Drawing.Point(8, 52);
			this.grpboxDetails.Name = "grpboxDetails";
			this.grpboxDetails.Size = new System.Drawing.Size(328, 188);
			this.grpboxDetails.TabIndex = 1;
			this.grpboxDetails.TabStop = false;
			this.grpboxDetails.Text = "User Details";
			AddField(this.grpboxDetails, "First name:", this.tbFirstName, 0, false);
			AddField(this.grpboxDetails, "Last name:", this.tbLastName, 1, false);
			AddField(this.grpboxDetails, "Nickname:", this.tbNickName, 2, false);
			AddField(this.grpboxDetails, "Username:", this.tbUserName, 3, true);
			AddField(this.grpboxDetails, "E-mail:", this.tbEmail, 4, false);
			AddField(this.grpboxDetails, "Telephone:", this.tbTelephone, 5, false);
			// 
			// grpboxAlerts
			// 
			this.grpboxAlerts.Location = new System.Drawing.Point(344, 52);
			this.grpboxAlerts.Name = "grpboxAlerts";
			this.grpboxAlerts.Size = new System.Drawing.Size(340, 188);
			this.grpboxAlerts.TabIndex = 2;
			this.grpboxAlerts.TabStop = false;
			this.grpboxAlerts.Text = "MyAlerts";
			AddField(this.grpboxAlerts, "Registered:", this.tbRegistered, 0, true);
			AddField(this.grpboxAlerts, "Last run:", this.tbLastRun, 1, true);
			AddField(this.grpboxAlerts, "E-mails sent:", this.tbContacts, 3, true);
			AddField(this.grpboxAlerts, "Locations:", this.tbLocations, 4, true);
			// 
			// cbInterval
			// 
			Label lblInterval = new Label();
			lblInterval.Location = new System.Drawing.Point(8, 22 + 2 * 26);
			lblInterval.Size = new System.Drawing.Size(80, 16);
			lblInterval.Text = "Interval:";
			this.grpboxAlerts.Controls.Add(lblInterval);
			this.cbInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbInterval.Items.AddRange(new object[] { "1 Day", "1 Week" });
			this.cbInterval.Location = new System.Drawing.Point(96, 20 + 2 * 26);
			this.cbInterval.Name = "cbInterval";
			this.cbInterval.Size = new System.Drawing.Size(220, 21);
			this.cbInterval.SelectedIndexChanged += new System.EventHandler(this.cbInterval_SelectedIndexChanged);
			this.grpboxAlerts.Controls.Add(this.cbInterval);
			// 
			// cbAdministrator
			// 
			this.cbAdministrator.Location = new System.Drawing.Point(8, 20 + 5 * 26);
			this.cbAdministrator.Name = "cbAdministrator";
			this.cbAdministrator.Size = new System.Drawing.Size(300, 24);
			this.cbAdministrator.Text = "Administrator";
			this.cbAdministrator.CheckedChanged += new System.EventHandler(this.cbAdministrator_CheckedChanged);
			this.grpboxAlerts.Controls.Add(this.cbAdministrator);
			// 
			// btnSave
			// 
			this.btnSave.Enabled = false;
			this.btnSave.Location = new System.Drawing.Point(8, 248);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(80, 23);
			this.btnSave.Text = "Save";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// FormUser
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(694, 380);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.grpboxAlerts);
			this.Controls.Add(this.grpboxDetails);
			this.Controls.Add(this.grpboxSeperator);
			this.Controls.Add(this.lblDisplayName);
			this.Controls.Add(this.pictureBox4);
			this.Name = "FormUser";
			this.Text = "FormUser";
			this.grpboxDetails.ResumeLayout(false);
			this.grpboxAlerts.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// A label and its text box on row nRow of a group box; editable boxes mark the user changed.
		/// </summary>
		private void AddField(GroupBox group, string sLabel, TextBox tb, int nRow, bool bReadOnly)
		{
			Label lbl = new Label();
			lbl.Location = new System.Drawing.Point(8, 22 + nRow * 26);
			lbl.Size = new System.Drawing.Size(80, 16);
			lbl.Text = sLabel;
			tb.Location = new System.Drawing.Point(96, 20 + nRow * 26);
			tb.Size = new System.Drawing.Size(220, 20);
			tb.ReadOnly = bReadOnly;
			if (!bReadOnly)
			{
				tb.TextChanged += new System.EventHandler(this.tbDetails_TextChanged);
			}
			group.Controls.Add(lbl);
			group.Controls.Add(tb);
		}
		#endregion

		public override void Initialise()
		{
			// Clearing the controls raises their change events, and the handlers would copy the
			// blanks into the user and enable Save; IgnoreChanges makes them skip.
			IgnoreChanges = true;
			foreach (TextBox tb in new TextBox[] { tbFirstName, tbLastName, tbNickName, tbUserName, tbEmail, tbTelephone, tbRegistered, tbLastRun, tbContacts, tbLocations })
			{
				tb.Text = string.Empty;
			}
			// -1 leaves no interval selected.
			cbInterval.SelectedIndex = -1;
			cbAdministrator.Checked = false;
			btnSave.Enabled = false;
			IgnoreChanges = false;
		}

		/// <summary>
		/// Shows user nIndex of the studio's users (the position of its node below "Users").
		/// </summary>
		public void FillInForm(Studio studio, int nIndex)
		{
			// Filling the controls raises TextChanged, SelectedIndexChanged and CheckedChanged;
			// IgnoreChanges stops those from writing back into the user and marking it dirty.
			IgnoreChanges = true;
			_studio = studio;
			_userDef = (UserDefinition)((IList)studio.Users)[nIndex];
			_userDef.Load(studio);

			// Child nodes are built only on the first visit, so showing the user again neither
			// duplicates the location nodes nor adds their definitions to the studio's locations a
			// second time.
			if (SelectedNode.Nodes.Count == 0)
			{
				AddChildNodes();
			}

			FillInControls();
			RefreshDisplay();
			// Save follows the node's dirty flag, so edits left unsaved on an earlier visit keep
			// Save enabled.
			btnSave.Enabled = ((StudioTreeNode)SelectedNode.Tag).IsDirty;
			IgnoreChanges = false;
		}

		public override void RefreshDisplay()
		{
			lblDisplayName.Text = SelectedNode.Text;
		}

		public override void SaveDone()
		{
			btnSave.Enabled = false;
		}

		private void FillInControls()
		{
			tbFirstName.Text = _userDef.FirstName;
			tbLastName.Text = _userDef.LastName;
			tbNickName.Text = _userDef.NickName;
			tbUserName.Text = _userDef.UserName;
			tbEmail.Text = _userDef.Email;
			tbTelephone.Text = _userDef.Telephone;
			tbRegistered.Text = _userDef.Registered;
			tbLastRun.Text = _userDef.LastRun;
			tbContacts.Text = _userDef.Contacts;
			// The counts are set in AddChildNodes, which runs first on the first visit, giving
			// text such as "5 (3 active)".
			tbLocations.Text = _userDef.NumLocations.ToString() + " (" + _userDef.NumActiveLocations.ToString() + " active)";
			// An interval that is neither "1 Day" nor "1 Week" gives -1, so nothing is selected.
			cbInterval.SelectedIndex = cbInterval.Items.IndexOf(_userDef.Interval);
			cbAdministrator.Checked = _userDef.Administrator;
		}

		/// <summary>
		/// The user's locations, then "Newsletters" and "E-mails", below the user's node.
		/// </summary>
		private void AddChildNodes()
		{
			UserLocationResult result = new UserConfiguration().GetUserLocations(_studio.MyAlertsClientId, _studio.MyAlertsSessionKey, _userDef.UserId);

			// On failure the counts keep their old values, and the "Newsletters" and "E-mails"
			// nodes are still added below.
			if (!result.Success)
			{
				logger.Error("Getting locations for user " + _userDef.UserId.ToString() + ": " + result.Error.Code + ", " + result.Error.Description);
				AutoMessageBox.Show(this, "Error getting locations: " + result.Error.Code + "\n\n" + result.Error.Description,
					"User Locations", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				// The counts are reset so that they match only the locations just read.
				_userDef.NumLocations = 0;
				_userDef.NumActiveLocations = 0;
				foreach (UserLocationDefinition uld in result.Locations)
				{
					LocationDefinition locDef = new LocationDefinition(_userDef, uld);
					_studio.Locations.Add(locDef);
					AddChildNode(uld.LocationName, StudioTreeNodeType.MyAlertsLocation, locDef);
					_userDef.NumLocations++;
					if (uld.Active)
					{
						_userDef.NumActiveLocations++;
					}
				}
			}

			AddChildNode("Newsletters", StudioTreeNodeType.MyAlertsNewsletters, new LocationDefinition(_userDef, new UserLocationDefinition()));
			AddChildNode("E-mails", StudioTreeNodeType.MyAlertsEmails, new EmailDefinition(_userDef.UserId, _userDef.UserName, string.Empty));
		}

		private void AddChildNode(string sText, StudioTreeNodeType type, object tag)
		{
			TreeNode node = SelectedNode.Nodes.Add(sText);
			node.ImageIndex = 41;
			node.SelectedImageIndex = node.ImageIndex;

			StudioTreeNode stn = new StudioTreeNode();
			stn.Type = type;
			stn.Tag = tag;
			// Each child node takes the user node's TypeIndex.
			stn.TypeIndex = ((StudioTreeNode)SelectedNode.Tag).TypeIndex;
			node.Tag = stn;
		}

		private void SetMyDirtyTag()
		{
			btnSave.Enabled = true;
			SetDirtyTag(true);
		}

		/// <summary>
		/// A change to any editable box copies all five editable fields; the user name is read-only
		/// and is never copied back.
		/// </summary>
		private void tbDetails_TextChanged(object sender, EventArgs e)
		{
			if (!IgnoreChanges)
			{
				_userDef.FirstName = tbFirstName.Text;
				_userDef.LastName = tbLastName.Text;
				_userDef.NickName = tbNickName.Text;
				_userDef.Email = tbEmail.Text;
				_userDef.Telephone = tbTelephone.Text;
				_userDef.UserDetailChanged = true;
				SetMyDirtyTag();
			}
		}

		private void cbInterval_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!IgnoreChanges)
			{
				_userDef.Interval = cbInterval.Text;
				_userDef.ScheduleChanged = true;
				SetMyDirtyTag();
			}
		}

		private void cbAdministrator_CheckedChanged(object sender, EventArgs e)
		{
			if (!IgnoreChanges)
			{
				_userDef.Administrator = cbAdministrator.Checked;
				_userDef.AdminChanged = true;
				SetMyDirtyTag();
			}
		}

		/// <summary>
		/// Saves the user and its locations, then reads the user back from the database.
		/// </summary>
		private void btnSave_Click(object sender, EventArgs e)
		{
			// If the save fails, the change flags and the dirty state stay as they are, so Save
			// stays enabled for another try.
			if (_studio.SaveUser(_userDef))
			{
				_userDef.UserDetailChanged = false;
				_userDef.ScheduleChanged = false;
				_userDef.AdminChanged = false;
				SetDirtyTag(false);
				btnSave.Enabled = false;

				IgnoreChanges = true;
				// Loaded is cleared so that Load reads the user again, and the refill runs under
				// IgnoreChanges so it doesn't mark the user dirty again.
				_userDef.Loaded = false;
				_userDef.Load(_studio);
				FillInControls();
				IgnoreChanges = false;
			}
		}
	}
}
