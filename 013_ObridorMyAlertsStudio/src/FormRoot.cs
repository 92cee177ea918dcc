using System;
using System.Windows.Forms;

using log4net;
using Obridor.Shared.Core;
using Obridor.MyAlerts.UserManager;

namespace Obridor.MyAlerts.Studio
{
	/// <summary>
	/// The module's root sheet before signing in: signs the Studio in to the MyAlerts user manager
	/// with the account from the settings and gives the client id and session key to the studio.
	/// </summary>
	public class FormRoot : FormBase
	{
		private Label lblDisplayName;
		private PictureBox pictureBox4;
		private GroupBox grpboxSeperator;
		private GroupBox grpboxSignIn;
		private Label lblUsername;
		private TextBox tbUsername;
		private Label lblPassword;
		private TextBox tbPassword;
		private Button btnSignIn;
		private Label lblStatus;

		private static readonly ILog logger = LogManager.GetLogger("Obridor.MyAlerts.Studio");

		private Studio _studio = null;
		private bool _bMyAlertsInstalled = false;

		public bool MyAlertsInstalled { get { return _bMyAlertsInstalled; } set { _bMyAlertsInstalled = value; } }

		public FormRoot()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblDisplayName = new System.Windows.Forms.Label();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.grpboxSeperator = new System.Windows.Forms.GroupBox();
			this.grpboxSignIn = new System.Windows.Forms.GroupBox();
			this.lblUsername = new System.Windows.Forms.Label();
			this.tbUsername = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.btnSignIn = new System.Windows.Forms.Button();
			this.lblStatus = new System.Windows.Forms.Label();
			this.grpboxSignIn.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblDisplayName
			// 
			this.lblDisplayName.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.lblDisplayName.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold);
			this.lblDisplayName.Location = new System.Drawing.Point(48, 12);
			this.lblDisplayName.Name = "lblDisplayName";
			this.lblDisplayName.Size = new System.Drawing.Size(638, 24);
			this.lblDisplayName.Text = "MyAlerts Administrator Module";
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
			// grpboxSignIn
			// 
			this.grpboxSignIn.Controls.Add(this.lblUsername);
			this.grpboxSignIn.Controls.Add(this.tbUsername);
			this.grpboxSignIn.Controls.Add(this.lblPassword);
			this.grpboxSignIn.Controls.Add(this.tbPassword);
			this.grpboxSignIn.Controls.Add(this.btnSignIn);
			this.grpboxSignIn.Location = new System.Drawing.Point(8, 56);
			this.grpboxSignIn.Name = "grpboxSignIn";
			this.grpboxSignIn.Size = new System.Drawing.Size(328, 116);
			this.grpboxSignIn.TabIndex = 0;
			this.grpboxSignIn.TabStop = false;
			this.grpboxSignIn.Text = "Sign in to MyAlerts";
			// 
			// lblUsername
			// 
			this.lblUsername.Location = new System.Drawing.Point(8, 26);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new System.Drawing.Size(80, 16);
			this.lblUsername.Text = "Username:";
			// 
			// tbUsername
			// 
			this.tbUsername.Location = new System.Drawing.Point(96, 24);
			this.tbUsername.Name = "tbUsername";
			this.tbUsername.Size = new System.Drawing.Size(220, 20);
			this.tbUsername.TabIndex = 1;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(8, 54);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(80, 16);
			this.lblPassword.Text = "Password:";
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new System.Drawing.Point(96, 52);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new System.Drawing.Size(220, 20);
			this.tbPassword.TabIndex = 2;
			// 
			// btnSignIn
			// 
			this.btnSignIn.Location = new System.Drawing.Point(236, 82);
			this.btnSignIn.Name = "btnSignIn";
			this.btnSignIn.Size = new System.Drawing.Size(80, 23);
			this.btnSignIn.TabIndex = 3;
			this.btnSignIn.Text = "Sign in";
			this.btnSignIn.Click += new System.EventHandler(this.btnSignIn_Click);
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(8, 184);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(600, 32);
			// 
			// FormRoot
			// 
			this.AcceptButton = this.btnSignIn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(694, 380);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.grpboxSignIn);
			this.Controls.Add(this.grpboxSeperator);
			this.Controls.Add(this.lblDisplayName);
			this.Controls.Add(this.pictureBox4);
			this.Name = "FormRoot";
			this.Text = "FormRoot";
			this.grpboxSignIn.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		public override void Initialise()
		{
			IgnoreChanges = true;
			lblStatus.Text = string.Empty;
			IgnoreChanges = false;
		}

		public void FillInForm(Studio studio)
		{
			IgnoreChanges = true;
			_studio = studio;
			// The fields are prefilled from the studio's MyAlerts account settings.
			tbUsername.Text = studio.MyAlertsUsername;
			tbPassword.Text = studio.MyAlertsPassword;
			// Sign-in stays disabled while MyAlerts is not enabled in the settings.
			grpboxSignIn.Enabled = _bMyAlertsInstalled;
			if (!_bMyAlertsInstalled)
			{
				lblStatus.Text = "MyAlerts is not enabled in the settings.";
			}
			IgnoreChanges = false;
		}

		private void btnSignIn_Click(object sender, EventArgs e)
		{
			UserManagerStructures.SessionKeyResult result = new UserSecurity(_studio.MyAlertsDbConnection).CreateSessionKey(tbUsername.Text, tbPassword.Text, _studio.MyAlertsKey);

			// On failure the studio stays signed out, and the status line shows the error code and
			// description.
			if (!result.Success)
			{
				logger.Error("Signing in to MyAlerts: " + result.Error.Code + ", " + result.Error.Description);
				lblStatus.Text = "Signing in failed: " + result.Error.Code + " " + result.Error.Description;
				return;
			}

			// The client id and session key are stored first, so they are in place when the tree
			// is rebuilt and reselected.
			_studio.MyAlertsClientId = result.ClientId;
			_studio.MyAlertsSessionKey = result.SessionKey;
			CallingForm.SignedIn = true;
			CallingForm.InitializeTreeNodes();
			// Show the statistics sheet in place of this one.
			CallingForm.TreeNodeSelected(RootNode);
		}
	}
}
