using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using log4net;
using Obridor.Shared.Core;
using Obridor.Shared.DbConnection;
using Obridor.MyAlerts.UserManager;
using Obridor.iShareMaps.Studio.Interfaces;

namespace Obridor.MyAlerts.Studio
{
	/// <summary>
	/// Summary description for FormUserList.
	/// </summary>
	public class FormUserList : Obridor.MyAlerts.Studio.FormBase
    {
		private System.Windows.Forms.Label lblDisplayName;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btnSearch;
		private System.Windows.Forms.GroupBox grpboxSeperator;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.TextBox tbUserName;
		private System.Windows.Forms.TextBox tbFirstName;
		private System.Windows.Forms.Label lblFirstName;
		private System.Windows.Forms.TextBox tbLastName;
		private System.Windows.Forms.Label lblLastName;
		private System.Windows.Forms.Label lblNickName;
		private System.Windows.Forms.TextBox tbNickName;
		private System.Windows.Forms.TextBox tbTelephone;
		private System.Windows.Forms.Label lblTelephone;
		private System.Windows.Forms.TextBox tbEmail;
		private System.Windows.Forms.Label lblEmail;
		private System.Windows.Forms.Label lblResults;
        private System.Windows.Forms.GroupBox grpboxNotice;
        private System.Windows.Forms.Label lblNotice;
        private System.Windows.Forms.Label lblNotice1;
		private System.Windows.Forms.GroupBox grpboxSearchDetails;
		private System.Windows.Forms.RadioButton rbDetails;
		private System.Windows.Forms.RadioButton rbId;
		private System.Windows.Forms.TextBox tbUserId;
		private System.Windows.Forms.Label lblId;
		private System.Windows.Forms.GroupBox grpboxSearchId;
		private System.Windows.Forms.GroupBox grpboxSearchType;
        private System.ComponentModel.Container components;

        private static readonly ILog logger = LogManager.GetLogger("Obridor.MyAlerts.Studio");

		private Studio _studio;
		private bool _bNumberKey;

		public FormUserList() 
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
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormUserList));
			this.lblDisplayName = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btnSearch = new System.Windows.Forms.Button();
			this.lblUserName = new System.Windows.Forms.Label();
			this.grpboxSearchDetails = new System.Windows.Forms.GroupBox();
			this.tbUserName = new System.Windows.Forms.TextBox();
			this.tbFirstName = new System.Windows.Forms.TextBox();
			this.lblFirstName = new System.Windows.Forms.Label();
			this.tbLastName = new System.Windows.Forms.TextBox();
			this.lblLastName = new System.Windows.Forms.Label();
			this.lblNickName = new System.Windows.Forms.Label();
			this.tbNickName = new System.Windows.Forms.TextBox();
			this.tbTelephone = new System.Windows.Forms.TextBox();
			this.lblTelephone = new System.Windows.Forms.Label();
			this.tbEmail = new System.Windows.Forms.TextBox();
			this.lblEmail = new System.Windows.Forms.Label();
			this.grpboxSeperator = new System.Windows.Forms.GroupBox();
			this.lblResults = new System.Windows.Forms.Label();
			this.grpboxNotice = new System.Windows.Forms.GroupBox();
			this.lblNotice = new System.Windows.Forms.Label();
			this.lblNotice1 = new System.Windows.Forms.Label();
			this.rbDetails = new System.Windows.Forms.RadioButton();
			this.rbId = new System.Windows.Forms.RadioButton();
			this.tbUserId = new System.Windows.Forms.TextBox();
			this.lblId = new System.Windows.Forms.Label();
			this.grpboxSearchId = new System.Windows.Forms.GroupBox();
			this.grpboxSearchType = new System.Windows.Forms.GroupBox();
			this.grpboxSearchDetails.SuspendLayout();
			this.grpboxNotice.SuspendLayout();
			this.grpboxSearchId.SuspendLayout();
			this.grpboxSearchType.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblDisplayName
			// 
			this.lblDisplayName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblDisplayName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDisplayName.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblDisplayName.Location = new System.Drawing.Point(48, 12);
			this.lblDisplayName.Name = "lblDisplayName";
			this.lblDisplayName.Size = new System.Drawing.Size(616, 28);
			this.lblDisplayName.TabIndex = 0;
			this.lblDisplayName.Text = "Search";
			this.lblDisplayName.UseMnemonic = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(8, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 3;
			this.pictureBox1.TabStop = false;
			// 
			// btnSearch
			// 
            this.btnSearch.Location = new System.Drawing.Point(80, 320);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Size = new System.Drawing.Size(224, 23);
			this.btnSearch.TabIndex = 5;
			this.btnSearch.Text = "Search";
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// 
			// lblUserName
			// 
			this.lblUserName.Location = new System.Drawing.Point(8, 18);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(68, 16);
			this.lblUserName.TabIndex = 0;
			this.lblUserName.Text = "Username:";
			// 
			// grpboxSearchDetails
			// 
            this.grpboxSearchDetails.Controls.Add(this.tbUserName);
            this.grpboxSearchDetails.Controls.Add(this.lblUserName);
            this.grpboxSearchDetails.Controls.Add(this.tbFirstName);
            this.grpboxSearchDetails.Controls.Add(this.lblFirstName);
            this.grpboxSearchDetails.Controls.Add(this.tbLastName);
            this.grpboxSearchDetails.Controls.Add(this.lblLastName);
            this.grpboxSearchDetails.Controls.Add(this.lblNickName);
            this.grpboxSearchDetails.Controls.Add(this.tbNickName);
            this.grpboxSearchDetails.Controls.Add(this.tbTelephone);
            this.grpboxSearchDetails.Controls.Add(this.lblTelephone);
            this.grpboxSearchDetails.Controls.Add(this.tbEmail);
            this.grpboxSearchDetails.Controls.Add(this.lblEmail);
			this.grpboxSearchDetails.Location = new System.Drawing.Point(20, 100);
			this.grpboxSearchDetails.Name = "grpboxSearchDetails";
			this.grpboxSearchDetails.Size = new System.Drawing.Size(316, 164);
			this.grpboxSearchDetails.TabIndex = 3;
			this.grpboxSearchDetails.TabStop = false;
			// 
			// tbUserName
			// 
			this.tbUserName.Location = new System.Drawing.Point(76, 16);
			this.tbUserName.Name = "tbUserName";
			this.tbUserName.Size = new System.Drawing.Size(232, 20);
			this.tbUserName.TabIndex = 1;
			this.tbUserName.Text = "";
			// 
			// tbFirstName
			// 
			this.tbFirstName.Location = new System.Drawing.Point(76, 40);
			this.tbFirstName.Name = "tbFirstName";
			this.tbFirstName.Size = new System.Drawing.Size(232, 20);
			this.tbFirstName.TabIndex = 3;
			this.tbFirstName.Text = "";
			// 
			// lblFirstName
			// 
			this.lblFirstName.Location = new System.Drawing.Point(8, 42);
			this.lblFirstName.Name = "lblFirstName";
			this.lblFirstName.Size = new System.Drawing.Size(68, 16);
			this.lblFirstName.TabIndex = 2;
			this.lblFirstName.Text = "First name:";
			// 
			// tbLastName
			// 
			this.tbLastName.Location = new System.Drawing.Point(76, 64);
			this.tbLastName.Name = "tbLastName";
			this.tbLastName.Size = new System.Drawing.Size(232, 20);
			this.tbLastName.TabIndex = 5;
			this.tbLastName.Text = "";
			// 
			// lblLastName
			// 
			this.lblLastName.Location = new System.Drawing.Point(8, 66);
			this.lblLastName.Name = "lblLastName";
			this.lblLastName.Size = new System.Drawing.Size(68, 16);
			this.lblLastName.TabIndex = 4;
			this.lblLastName.Text = "Last name:";
			// 
			// lblNickName
			// 
			this.lblNickName.Location = new System.Drawing.Point(8, 90);
			this.lblNickName.Name = "lblNickName";
			this.lblNickName.Size = new System.Drawing.Size(68, 16);
			this.lblNickName.TabIndex = 6;
			this.lblNickName.Text = "Nickname:";
			// 
			// tbNickName
			// 
			this.tbNickName.Location = new System.Drawing.Point(76, 88);
			this.tbNickName.Name = "tbNickName";
			this.tbNickName.Size = new System.Drawing.Size(232, 20);
			this.tbNickName.TabIndex = 7;
			this.tbNickName.Text = "";
			// 
			// tbTelephone
			// 
			this.tbTelephone.Location = new System.Drawing.Point(76, 112);
			this.tbTelephone.Name = "tbTelephone";
			this.tbTelephone.Size = new System.Drawing.Size(232, 20);
			this.tbTelephone.TabIndex = 9;
			this.tbTelephone.Text = "";
			// 
			// lblTelephone
			// 
			this.lblTelephone.Location = new System.Drawing.Point(8, 114);
			this.lblTelephone.Name = "lblTelephone";
			this.lblTelephone.Size = new System.Drawing.Size(68, 16);
			this.lblTelephone.TabIndex = 8;
			this.lblTelephone.Text = "Telephone:";
			// 
			// tbEmail
			// 
			this.tbEmail.Location = new System.Drawing.Point(76, 136);
			this.tbEmail.Name = "tbEmail";
			this.tbEmail.Size = new System.Drawing.Size(232, 20);
			this.tbEmail.TabIndex = 11;
			this.tbEmail.Text = "";
			// 
			// lblEmail
			// 
			this.lblEmail.Location = new System.Drawing.Point(8, 138);
			this.lblEmail.Name = "lblEmail";
			this.lblEmail.Size = new System.Drawing.Size(68, 16);
			this.lblEmail.TabIndex = 10;
			this.lblEmail.Text = "E-mail:";
			// 
			// grpboxSeperator
			// 
			this.grpboxSeperator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.grpboxSeperator.Location = new System.Drawing.Point(6, 48);
			this.grpboxSeperator.Name = "grpboxSeperator";
			this.grpboxSeperator.Size = new System.Drawing.Size(656, 4);
			this.grpboxSeperator.TabIndex = 1;
			this.grpboxSeperator.TabStop = false;
			// 
			// lblResults
			// 
			this.lblResults.Location = new System.Drawing.Point(340, 64);
			this.lblResults.Name = "lblResults";
			this.lblResults.Size = new System.Drawing.Size(312, 16);
			this.lblResults.TabIndex = 7;
			// 
			// grpboxNotice
			// 
            this.grpboxNotice.Controls.Add(this.lblNotice);
            this.grpboxNotice.Controls.Add(this.lblNotice1);
            this.grpboxNotice.Location = new System.Drawing.Point(16, 352);
			this.grpboxNotice.Name = "grpboxNotice";
			this.grpboxNotice.Size = new System.Drawing.Size(320, 96);
			this.grpboxNotice.TabIndex = 6;
			this.grpboxNotice.TabStop = false;
			this.grpboxNotice.Text = "Unsaved changes";
			// 
			// lblNotice
			// 
			this.lblNotice.ForeColor = System.Drawing.Color.Red;
			this.lblNotice.Location = new System.Drawing.Point(8, 20);
			this.lblNotice.Name = "lblNotice";
			this.lblNotice.Size = new System.Drawing.Size(308, 28);
			this.lblNotice.TabIndex = 0;
			this.lblNotice.Text = "You have made changes to users that have not been saved.";
			// 
			// lblNotice1
			// 
			this.lblNotice1.Location = new System.Drawing.Point(8, 60);
			this.lblNotice1.Name = "lblNotice1";
			this.lblNotice1.Size = new System.Drawing.Size(304, 28);
			this.lblNotice1.TabIndex = 1;
			this.lblNotice1.Text = " If you choose to search again, your changes will be lost.";
			// 
			// rbDetails
			// 
			this.rbDetails.Location = new System.Drawing.Point(12, 20);
			this.rbDetails.Name = "rbDetails";
			this.rbDetails.Size = new System.Drawing.Size(104, 16);
			this.rbDetails.TabIndex = 0;
			this.rbDetails.Text = "User details";
			this.rbDetails.CheckedChanged += new System.EventHandler(this.rbDetails_CheckedChanged);
			// 
			// rbId
			// 
			this.rbId.Location = new System.Drawing.Point(132, 20);
			this.rbId.Name = "rbId";
			this.rbId.Size = new System.Drawing.Size(68, 16);
			this.rbId.TabIndex = 1;
			this.rbId.Text = "User Id";
			// 
			// tbUserId
			// 
			this.tbUserId.Location = new System.Drawing.Point(76, 16);
			this.tbUserId.Name = "tbUserId";
			this.tbUserId.Size = new System.Drawing.Size(56, 20);
			this.tbUserId.TabIndex = 1;
			this.tbUserId.Text = "";
			this.tbUserId.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbUserId_KeyDown);
			this.tbUserId.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbUserId_KeyPress);
			// 
			// lblId
			// 
			this.lblId.Location = new System.Drawing.Point(8, 18);
			this.lblId.Name = "lblId";
			this.lblId.Size = new System.Drawing.Size(48, 16);
			this.lblId.TabIndex = 0;
			this.lblId.Text = "User Id:";
			// 
			// grpboxSearchId
			// 
            this.grpboxSearchId.Controls.Add(this.tbUserId);
            this.grpboxSearchId.Controls.Add(this.lblId);
			this.grpboxSearchId.Location = new System.Drawing.Point(20, 264);
			this.grpboxSearchId.Name = "grpboxSearchId";
			this.grpboxSearchId.Size = new System.Drawing.Size(316, 44);
			this.grpboxSearchId.TabIndex = 4;
			this.grpboxSearchId.TabStop = false;
			// 
			// grpboxSearchType
			// 
            this.grpboxSearchType.Controls.Add(this.rbDetails);
            this.grpboxSearchType.Controls.Add(this.rbId);
			this.grpboxSearchType.Location = new System.Drawing.Point(20, 56);
			this.grpboxSearchType.Name = "grpboxSearchType";
			this.grpboxSearchType.Size = new System.Drawing.Size(316, 44);
			this.grpboxSearchType.TabIndex = 2;
			this.grpboxSearchType.TabStop = false;
			this.grpboxSearchType.Text = "Search Type";
			// 
			// FormUserList
			// 
			this.AcceptButton = this.btnSearch;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(668, 457);
            this.Controls.Add(this.grpboxSearchType);
            this.Controls.Add(this.grpboxSearchId);
            this.Controls.Add(this.grpboxNotice);
            this.Controls.Add(this.lblResults);
            this.Controls.Add(this.grpboxSeperator);
            this.Controls.Add(this.grpboxSearchDetails);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblDisplayName);
            this.Controls.Add(this.btnSearch);
			this.Name = "FormUserList";
			this.Text = "FormUserLsit";
			this.grpboxSearchDetails.ResumeLayout(false);
			this.grpboxNotice.ResumeLayout(false);
			this.grpboxSearchId.ResumeLayout(false);
			this.grpboxSearchType.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public override void Initialise() 
		{
		}
		
		public void FillInForm(Studio studio) 
		{
			_studio = studio;

			// The selected node's Tag must be a StudioTreeNode, or the cast throws. The notice
			// mirrors its dirty flag each time the form is filled.
			if ((((StudioTreeNode)SelectedNode.Tag).IsDirty) == true)
			{
				grpboxNotice.Visible = true;
			}
			else 
			{
				grpboxNotice.Visible = false;
			}
			// If rbDetails was unchecked, this fires rbDetails_CheckedChanged, which enables the
			// detail fields and disables the id box.
			rbDetails.Checked = true;
		}

		public override void SaveDone()
		{
			grpboxNotice.Visible = false;
		}

		/// <summary>
		/// The first clause gets WHERE and sets bWhere; later ones get AND. Clauses a then b give "
		/// WHERE a AND b".
		/// </summary>
		private string AddClause(string sClause, ref bool bWhere)
		{
			string answer = string.Empty;

			if (!bWhere) 
			{
				answer = " WHERE " + sClause;
				bWhere = true;
			}
			else
			{
				answer = " AND " + sClause;
			}

			return answer;
		}

		/// <summary>
		/// Doubles backslashes and single quotes before the value is placed inside a quoted
		/// literal, so O'Brien becomes O''Brien.
		/// </summary>
		private string EscapeLiteral(string sValue)
		{
			return sValue.Replace("\\", "\\\\").Replace("'", "''");
		}

		private string BuildSearchStringId()
		{
			int userId;
			// A failed parse leaves userId at 0, so empty or overlong text searches for userid=0.
			int.TryParse(tbUserId.Text, out userId);

			string query = "SELECT userid, username "
				+ "FROM myalert.tbl_user "
				+ "WHERE userid=" + userId.ToString();

			return query;
		}

		private string BuildSearchString() 
		{
			bool bWhere = false;

			string query = "SELECT userid, username "
							+ "FROM myalert.tbl_user";

			string clause = string.Empty;

			// Each filled field adds a case-insensitive substring match, and filled fields are
			// combined with AND. With none filled, every user is returned.
			if (tbUserName.Text.Length>0)
			{
				clause = "username ILIKE '%" + EscapeLiteral(tbUserName.Text) + "%'";
				query = query + AddClause(clause, ref bWhere);
			}

			if (tbFirstName.Text.Length>0)
			{
				clause = "firstname ILIKE '%" + EscapeLiteral(tbFirstName.Text) + "%'";
				query = query + AddClause(clause, ref bWhere);
			}

			if (tbLastName.Text.Length>0)
			{
				clause = "lastname ILIKE '%" + EscapeLiteral(tbLastName.Text) + "%'";
				query = query + AddClause(clause, ref bWhere);
			}

			if (tbNickName.Text.Length>0)
			{
				clause = "nickname ILIKE '%" + EscapeLiteral(tbNickName.Text) + "%'";
				query = query + AddClause(clause, ref bWhere);
			}

			if (tbTelephone.Text.Length>0)
			{
				clause = "tel ILIKE '%" + EscapeLiteral(tbTelephone.Text) + "%'";
				query = query + AddClause(clause, ref bWhere);
			}

			if (tbEmail.Text.Length>0)
			{
				clause = "email ILIKE '%" + EscapeLiteral(tbEmail.Text) + "%'";
				query = query + AddClause(clause, ref bWhere);
			}

			query = query + " ORDER BY lower(username);";
			
			return query;
		}

		private void DoSearch()
		{
			int count = 0;
			// Show busy cursor
			Cursor savedCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			string sQuery = string.Empty;

			if (rbDetails.Checked == true) 
			{
				sQuery = BuildSearchString();
			}
			else 
			{
				sQuery = BuildSearchStringId();
			}

			logger.Debug("Search query: " + sQuery);

			ObridorPGDBConnection myAlertsDB = new ObridorPGDBConnection(_studio.MyAlertsDbConnection, "");

			DataTable result = myAlertsDB.Retrieve(sQuery,-1);

			// With no rows, Users, Locations and the existing child nodes are all left as they
			// were; only the result label changes.
			if (result != null && result.Rows.Count>0)
			{	
				// Create a UserCollection object and initialise it from the result set
				UserCollection userCollection = new UserCollection(_studio, result);

				// Add users to Studio
				_studio.Users = userCollection;

				// Clear shared data
				_studio.Locations.Clear();

				// Add these users to the tree
				SelectedNode.Nodes.Clear();

				// Each user node takes the type index of the node the search was run from.
				int iTypeIndex = ((StudioTreeNode)SelectedNode.Tag).TypeIndex;

				foreach (UserDefinition userdef in userCollection)
				{
					TreeNode node = SelectedNode.Nodes.Add(userdef.UserName);
					node.ImageIndex = 40;
					node.SelectedImageIndex = 40;

					StudioTreeNode userNode = new StudioTreeNode();
					userNode.Type = StudioTreeNodeType.MyAlertsUser;
					userNode.Tag = userdef.UserId;
					userNode.TypeIndex = iTypeIndex;
					
					node.Tag = userNode;
				}

				SelectedNode.Expand();

				count = result.Rows.Count;
			}

			if (count > 1)
				lblResults.Text = count.ToString() + " users found";
			else if (count == 1)
				lblResults.Text = "1 user found";
			else
				lblResults.Text = "No users were found matching that criteria";

			//Restore original cursor.
			Cursor.Current = savedCursor;
		}

		private void btnSearch_Click(object sender, EventArgs e)
		{
			DialogResult answer = DialogResult.Yes;

			// The answer defaults to Yes, so a clean node searches without asking.
			if ((((StudioTreeNode)SelectedNode.Tag).IsDirty) == true)
			{			
				answer = AutoMessageBox.Show(this, 
					"You have made changes to users that have not been saved."
					+ "\n\nIf you perform the search you will loose these changes."
					+ "\n\nPerform the search?",
					"Unsaved changes", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			}

			if (answer == DialogResult.Yes)
			{
				// Clear the dirty flags
				CallingForm.SetDirtyTag(false);
				grpboxNotice.Visible = false;
				DoSearch();
			}
		}

		/// <summary>
		/// Wired only to rbDetails, but it also fires when selecting rbId unchecks rbDetails, so
		/// both boxes follow either button.
		/// </summary>
		private void rbDetails_CheckedChanged(object sender, EventArgs e)
		{
			grpboxSearchId.Enabled = rbId.Checked;
			grpboxSearchDetails.Enabled = rbDetails.Checked;
		}

		/// <summary>
		/// KeyDown runs before KeyPress, so the flag set there decides whether this character is
		/// discarded.
		/// </summary>
		private void tbUserId_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (!_bNumberKey)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Allows top-row and keypad digits plus Back and Delete; any other key makes the following
		/// KeyPress be swallowed.
		/// </summary>
		private void tbUserId_KeyDown(object sender, KeyEventArgs e)
		{
			_bNumberKey = true;
			if ((e.KeyCode < Keys.NumPad0 || e.KeyCode > Keys.NumPad9))
			{
				if((e.KeyCode < Keys.D0 || e.KeyCode > Keys.D9) 
					&& (e.KeyCode != Keys.Back
					&& e.KeyCode != Keys.Delete))
				{
					_bNumberKey = false;
				}
			}
		}
	}
}
