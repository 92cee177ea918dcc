using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using log4net;
using Obridor.Shared.Core;

namespace Obridor.Studio.Controls.ConfigureDBConn
{
	public class ConfigureDBConn : UserControl
	{
		private static readonly log4net.ILog logger = LogManager.GetLogger("Obridor.Studio.Controls");

		public bool HasRequired = false;
		private string[] _connections = null; // A reference to the list of already used connection names
		private Obridor.Shared.DbConnection.ObridorDatabaseConnection _config = null; // A reference to the connection config class
		private OgrUtils _ogrUtils = null; // An optional copy of the OGR Utilities class

		private TextBox[] _requiredText = new TextBox[] { };
		private string _sLast = string.Empty;

		public ConfigureDBConn()
		{
			InitializeComponent();
			// Windows draws FlatStyle.System labels without their padding; Mono pads them, and the
			// 12 px top padding puts the text below the 20 px label, so it is dropped there.
			if (Type.GetType("Mono.Runtime") != null)
				foreach (Label label in Panel.Controls.OfType<Label>()) label.Padding = Padding.Empty;

			this.ConnectionTest.Click += new EventHandler(this.ConnectionText_Click);
			this.ConnectionRefresh.Click += new EventHandler(this.ConnectionRefresh_Click);

			this.PortNumber.TextChanged += new EventHandler(this.PortNumber_ValueChanged);
			this.ServerAddress.TextChanged += new EventHandler(this.ServerAddress_TextChanged);
			this.Username.TextChanged += new EventHandler(this.Username_TextChanged);
			this.Password.TextChanged += new EventHandler(this.Password_TextChanged);
			this.DatabaseName.TextChanged += new EventHandler(this.DatabaseName_TextChanged);
			this.ConnectionName.Enter += new EventHandler(this.ConnectionName_Enter);
			this.ConnectionName.TextChanged += new EventHandler(this.ConnectionName_TextChanged);
			this.ConnectionName.Validating += new CancelEventHandler(this.ConnectionName_Validating);
		}
        public event EventHandler Changed;

        /// <summary>
        /// HasRequired is true only when every required box has text. With no required boxes it
        /// stays true.
        /// </summary>
        private void ConfigChanged(EventArgs e)
        {
            bool isEmpty = false;
            for (int i = 0; i < _requiredText.Length; i++)
            {
                isEmpty = string.IsNullOrEmpty(_requiredText[i].Text);
                if (isEmpty)
                    break;
            }
            HasRequired = (!isEmpty);
            //Raise the Changed event
            Changed?.Invoke(this, e);
        }

        public string OgrErrorConfig
        {
            set
            {
                // OgrUtils is only created by the first connection test. Before that, the value is
                // logged and dropped.
                if (_ogrUtils == null)
                {
                    logger.Error("Attempting to set ErrorConfig on null OgrUtils");
                    return;
                }
                _ogrUtils.ErrorConfig = value;
            }
        }

        public void Initialize()
		{
			lbName.Focus();

			ConnectionName.ResetText();
			ServerAddress.ResetText();
			DatabaseName.ResetText();
			Username.ResetText();
			Password.ResetText();
			// The port minimum is 1, so 1 is the lowest value the box accepts.
			PortNumber.Value = 1;
		}

		public bool LoadConnection(Obridor.Shared.DbConnection.ObridorDatabaseConnection config, string[] connections = null, string descriptor = "Connection")
		{
			if (config == null)
				return false;

			Box.Text = descriptor;

			_config = config;
			_connections = connections;
			Initialize();

			System.Collections.Generic.List<TextBox> reqText = new System.Collections.Generic.List<TextBox>();

			ConnectionName.Text = config.Name;
			// The name box is enabled, and required, only when a list of used names is supplied.
			// Otherwise it is hidden and left out of the required set.
			if (ConnectionName.Enabled = (connections != null)) // ConnectionName being enabled depends on the connections list being supplied
			{
				ConnectionName.Show();
				reqText.Add(ConnectionName);
			}
			else
			{
				ConnectionName.Hide();
			}

			// The connection signature decides which fields apply. Each enabled text field becomes
			// required. The port is never added to the required set.
			if (ServerAddress.Enabled = config.Signature.Contains("Server"))
			{
				ServerAddress.Text = config.Server;
				reqText.Add(ServerAddress);
			}
			if (DatabaseName.Enabled = config.Signature.Contains("Database"))
			{
				DatabaseName.Text = config.Database;
				reqText.Add(DatabaseName);
			}
			if (Username.Enabled = config.Signature.Contains("Username"))
			{
				Username.Text = config.Username;
				reqText.Add(Username);
			}
			if (Password.Enabled = config.Signature.Contains("Password"))
			{
				Password.Text = config.Password;
				reqText.Add(Password);
			}
			if (PortNumber.Enabled = config.Signature.Contains("Port"))
			{
				PortNumber.Value = config.Port;
			}
			// Each row with an enabled non-label control gets 26 pixels and every other row
			// collapses to 0. With the design sizes (control 200, panel 130) the chrome is 70, so
			// four visible rows give a height of 104 + 70 = 174.
			int height = 0;
			int minimumheight = this.Height - Panel.Height;
			for (int r = 0; r < Panel.RowCount; r++)
			{
				RowStyle style = Panel.RowStyles[r];
				style.Height = 0;

				for (int c = 0; c < Panel.ColumnCount; c++)
				{
					Control control = Panel.GetControlFromPosition(c, r);
					// Labels are skipped so a row holding only a label collapses. Checking stops
					// at the first hit, so the server and port row counts once.
					if (control != null && !(control is Label) && control.Enabled) // skip controls
					{
						style.Height = 26;
						height += 26;
						break;
					}
				}
			}

			this.Height = height + minimumheight;
			// This runs after the row heights are set, so disabling the name here does not
			// collapse its row.
			if (string.IsNullOrEmpty(config.Type))
			{
				Text = "Unknown Connection Type";
				ConnectionName.Enabled = false;
				ConnectionTest.Enabled = false;
			}
			else
			{
				Text = config.Type + " Connection";
			}

			// Until this assignment, ConfigChanged still checks the previous required set. That
			// includes calls raised by the name text set above.
			_requiredText = reqText.ToArray();

			return true;
		}

		#region Listening to Connection Config Form Events
		// Listening to Connection Config Form Events

		private void ServerAddress_TextChanged(object sender, EventArgs e)
		{
			// The focus check means only user edits write back to the config and raise Changed.
			// Text filled in by LoadConnection does neither.
			if (ServerAddress.Focused)
			{
				_config.Server = ServerAddress.Text;
				ConfigChanged(e);
			}
		}

		private void DatabaseName_TextChanged(object sender, EventArgs e)
		{
			if (DatabaseName.Focused)
			{
				_config.Database = DatabaseName.Text;
				ConfigChanged(e);
			}
		}

		private void PortNumber_ValueChanged(object sender, EventArgs e)
		{
			if (PortNumber.ContainsFocus)
			{
				// The designer range 1 to 65535 keeps this cast within int.
				_config.Port = (int)PortNumber.Value;
				ConfigChanged(e);
			}
		}

		private void Username_TextChanged(object sender, EventArgs e)
		{
			if (Username.Focused)
			{
				_config.Username = Username.Text;
				ConfigChanged(e);
			}
		}

		private void Password_TextChanged(object sender, EventArgs e)
		{
			if (Password.Focused)
			{
				_config.Password = Password.Text;
				ConfigChanged(e);
			}
		}
		#endregion

		#region Listening to Connection Name Events
		// Listening to Connection Name Events

		private void ConnectionName_Enter(object sender, EventArgs e)
		{
			// The name held on entry is kept so a rejected edit can be put back.
			_sLast = ConnectionName.Text;
		}

		private void ConnectionName_TextChanged(object sender, EventArgs e)
		{
			ConfigChanged(e);
		}

		private void ConnectionName_Validating(object sender, CancelEventArgs e)
		{			
			bool isChanged = false;
			// An unchanged name skips both checks, so a connection is never flagged as a duplicate
			// of its own entry.
			if (ConnectionName.Text != _config.Name)
			{
				if (string.IsNullOrEmpty(ConnectionName.Text))
				{
                    AutoMessageBox.Show(this, "This name cannot be blank", Application.ProductName,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					e.Cancel = true;
					ConnectionName.Text = _sLast;
					ConnectionName.SelectAll();
				}
				else if (_connections != null && Array.IndexOf(_connections, ConnectionName.Text) > -1)
				{
                    AutoMessageBox.Show(this, "This name is already being used", Application.ProductName,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					e.Cancel = true;
					ConnectionName.Text = _sLast;
					ConnectionName.SelectAll();
				}
				else
				{
					isChanged = true;
				}
			}

			// Changed is raised before the config name is updated, so handlers still read the old
			// name.
			if (isChanged == true)
			{
				ConfigChanged(e);
				_config.Name = ConnectionName.Text;
			}
		}
		#endregion

		private void ConnectionText_Click(object sender, EventArgs e)
		{
			var saveCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;

            // The OGR utilities are created on first use from the application's external tool
            // paths and reused after that.
            if (_ogrUtils == null)
                _ogrUtils = new OgrUtils(Obridor.Shared.Config.App.Config.External.OgrPath) {
                    GdalCore = Obridor.Shared.Config.App.Config.External.GdalCore,
                    GDalData = Obridor.Shared.Config.App.Config.External.GdalData,
                    ProjLib = Obridor.Shared.Config.App.Config.External.ProjLib
                };

			if (_ogrUtils != null)
			{
				if (!_ogrUtils.CheckOgrCommands())
				{
					// The wait cursor is restored before any message box, so the dialog never
					// shows a busy cursor.
					this.Cursor = saveCursor;
                    AutoMessageBox.Show(this, "Unable to find the OGR commands", Application.ProductName,
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}

				string query = _config.OGRConnection;

				bool pass = _ogrUtils.OgrInfo(query);
				this.Cursor = saveCursor;
				if (pass)
				{
                    AutoMessageBox.Show(this, "Connection is OK.", Application.ProductName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				else
                {
                    if (AutoMessageBox.Show(this, "The connection has problems.\n\nWould you like more details?",
                        Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // The failing command is shown with the captured error output. The form is
                        // disposed once its modal dialog closes.
                        var frm = new ErrorOutput("COMMAND: " + query + " \r\n-- \r\n" + _ogrUtils.LastError.ErrorOutput);
                        frm.ShowDialog();
                        frm.Dispose();
                        return;
                    }
                }
			}
			else
			{
				this.Cursor = saveCursor;
                AutoMessageBox.Show(this, "Problems with OGR.", Application.ProductName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		private void ConnectionRefresh_Click(object sender, EventArgs e)
		{
			// Clearing the cached tables leaves them to be read again from the connection.
			_config.Tables.Clear();
		}

		#region WinForms Designer
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.Box = new System.Windows.Forms.GroupBox();
            this.Password = new System.Windows.Forms.TextBox();
            this.Panel = new System.Windows.Forms.TableLayoutPanel();
            this.lbServer = new System.Windows.Forms.Label();
            this.lbName = new System.Windows.Forms.Label();
            this.PortNumber = new System.Windows.Forms.NumericUpDown();
            this.labelPort = new System.Windows.Forms.Label();
            this.ConnectionName = new System.Windows.Forms.TextBox();
            this.ServerAddress = new System.Windows.Forms.TextBox();
            this.DatabaseName = new System.Windows.Forms.TextBox();
            this.ConnectionRefresh = new System.Windows.Forms.Button();
            this.lbDatabase = new System.Windows.Forms.Label();
            this.ConnectionTest = new System.Windows.Forms.Button();
            this.lbUsername = new System.Windows.Forms.Label();
            this.lbPassword = new System.Windows.Forms.Label();
            this.Username = new System.Windows.Forms.TextBox();
            this.Box.SuspendLayout();
            this.Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PortNumber)).BeginInit();
            this.SuspendLayout();
            // 
            // Box
            // 
            this.Box.AutoSize = true;
            this.Box.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Box.Controls.Add(this.Panel);
            this.Box.Controls.Add(this.ConnectionRefresh);
            this.Box.Controls.Add(this.ConnectionTest);
            this.Box.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Box.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Box.Location = new System.Drawing.Point(0, 0);
            this.Box.Name = "Box";
            this.Box.Size = new System.Drawing.Size(300, 200);
            this.Box.TabIndex = 4;
            this.Box.TabStop = false;
            this.Box.Text = "Connection";
            // 
            // Password
            // 
            this.Password.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Password.Location = new System.Drawing.Point(71, 107);
            this.Password.Name = "Password";
            this.Password.Size = new System.Drawing.Size(112, 20);
            this.Password.TabIndex = 10;
            // 
            // Panel
            // 
            this.Panel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Panel.AutoSize = true;
            this.Panel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Panel.ColumnCount = 4;
            this.Panel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 68F));
            this.Panel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.Panel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.Panel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 68F));
            this.Panel.Controls.Add(this.lbName, 0, 0);
            this.Panel.Controls.Add(this.PortNumber, 3, 1);
            this.Panel.Controls.Add(this.ServerAddress, 1, 1);
            this.Panel.Controls.Add(this.Password, 1, 4);
            this.Panel.Controls.Add(this.labelPort, 2, 1);
            this.Panel.Controls.Add(this.lbPassword, 0, 4);
            this.Panel.Controls.Add(this.ConnectionName, 1, 0);
            this.Panel.Controls.Add(this.DatabaseName, 1, 2);
            this.Panel.Controls.Add(this.lbDatabase, 0, 2);
            this.Panel.Controls.Add(this.lbServer, 0, 1);
            this.Panel.Controls.Add(this.lbUsername, 0, 3);
            this.Panel.Controls.Add(this.Username, 1, 3);
            this.Panel.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.Panel.Location = new System.Drawing.Point(6, 19);
            this.Panel.MaximumSize = new System.Drawing.Size(6000, 130);
            this.Panel.MinimumSize = new System.Drawing.Size(5, 0);
            this.Panel.Name = "Panel";
            this.Panel.RowCount = 5;
            this.Panel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.Panel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.Panel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.Panel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.Panel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.Panel.Size = new System.Drawing.Size(288, 130);
            this.Panel.TabIndex = 5;
            // 
            // lbServer
            // 
            this.lbServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbServer.Location = new System.Drawing.Point(3, 32);
            this.lbServer.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lbServer.Name = "lbServer";
            this.lbServer.Padding = new System.Windows.Forms.Padding(0, 12, 0, 0);
            this.lbServer.Size = new System.Drawing.Size(62, 20);
            this.lbServer.TabIndex = 2;
            this.lbServer.Text = "Server:";
            this.lbServer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbName
            // 
            this.lbName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbName.Location = new System.Drawing.Point(3, 6);
            this.lbName.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lbName.Name = "lbName";
            this.lbName.Padding = new System.Windows.Forms.Padding(0, 12, 0, 0);
            this.lbName.Size = new System.Drawing.Size(62, 20);
            this.lbName.TabIndex = 0;
            this.lbName.Text = "Name:";
            this.lbName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PortNumber
            // 
            this.PortNumber.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PortNumber.Location = new System.Drawing.Point(223, 29);
            this.PortNumber.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.PortNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.PortNumber.Name = "PortNumber";
            this.PortNumber.Size = new System.Drawing.Size(62, 20);
            this.PortNumber.TabIndex = 5;
            this.PortNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelPort
            // 
            this.labelPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPort.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelPort.Location = new System.Drawing.Point(189, 32);
            this.labelPort.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.labelPort.Name = "labelPort";
            this.labelPort.Padding = new System.Windows.Forms.Padding(0, 12, 0, 0);
            this.labelPort.Size = new System.Drawing.Size(28, 20);
            this.labelPort.TabIndex = 4;
            this.labelPort.Text = "Port:";
            this.labelPort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ConnectionName
            // 
            this.ConnectionName.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Panel.SetColumnSpan(this.ConnectionName, 3);
            this.ConnectionName.Location = new System.Drawing.Point(71, 3);
            this.ConnectionName.Name = "ConnectionName";
            this.ConnectionName.Size = new System.Drawing.Size(214, 20);
            this.ConnectionName.TabIndex = 1;
            // 
            // ServerAddress
            // 
            this.ServerAddress.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ServerAddress.Location = new System.Drawing.Point(71, 29);
            this.ServerAddress.Name = "ServerAddress";
            this.ServerAddress.Size = new System.Drawing.Size(112, 20);
            this.ServerAddress.TabIndex = 3;
            // 
            // DatabaseName
            // 
            this.DatabaseName.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DatabaseName.Location = new System.Drawing.Point(71, 55);
            this.DatabaseName.Name = "DatabaseName";
            this.DatabaseName.Size = new System.Drawing.Size(112, 20);
            this.DatabaseName.TabIndex = 6;
            // 
            // ConnectionRefresh
            // 
            this.ConnectionRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ConnectionRefresh.Location = new System.Drawing.Point(182, 170);
            this.ConnectionRefresh.Name = "ConnectionRefresh";
            this.ConnectionRefresh.Size = new System.Drawing.Size(112, 24);
            this.ConnectionRefresh.TabIndex = 12;
            this.ConnectionRefresh.Text = "Refresh Connection";
            // 
            // lbDatabase
            // 
            this.lbDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbDatabase.Location = new System.Drawing.Point(3, 58);
            this.lbDatabase.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lbDatabase.Name = "lbDatabase";
            this.lbDatabase.Padding = new System.Windows.Forms.Padding(0, 12, 0, 0);
            this.lbDatabase.Size = new System.Drawing.Size(62, 20);
            this.lbDatabase.TabIndex = 5;
            this.lbDatabase.Text = "Database:";
            this.lbDatabase.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ConnectionTest
            // 
            this.ConnectionTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ConnectionTest.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ConnectionTest.Location = new System.Drawing.Point(64, 170);
            this.ConnectionTest.Name = "ConnectionTest";
            this.ConnectionTest.Size = new System.Drawing.Size(112, 24);
            this.ConnectionTest.TabIndex = 11;
            this.ConnectionTest.Text = "Test Connection";
            // 
            // lbUsername
            // 
            this.lbUsername.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbUsername.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbUsername.Location = new System.Drawing.Point(13, 84);
            this.lbUsername.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lbUsername.Name = "lbUsername";
            this.lbUsername.Padding = new System.Windows.Forms.Padding(0, 12, 0, 0);
            this.lbUsername.Size = new System.Drawing.Size(52, 20);
            this.lbUsername.TabIndex = 7;
            this.lbUsername.Text = "Username:";
            this.lbUsername.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbPassword
            // 
            this.lbPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbPassword.Location = new System.Drawing.Point(9, 110);
            this.lbPassword.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lbPassword.Name = "lbPassword";
            this.lbPassword.Padding = new System.Windows.Forms.Padding(0, 12, 0, 0);
            this.lbPassword.Size = new System.Drawing.Size(56, 20);
            this.lbPassword.TabIndex = 9;
            this.lbPassword.Text = "Password:";
            this.lbPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Username
            // 
            this.Username.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Username.Location = new System.Drawing.Point(71, 81);
            this.Username.Name = "Username";
            this.Username.Size = new System.Drawing.Size(112, 20);
            this.Username.TabIndex = 8;
            // 
            // ConfigureDBConn
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Box);
            this.MinimumSize = new System.Drawing.Size(300, 88);
            this.Name = "ConfigureDBConn";
            this.Size = new System.Drawing.Size(300, 200);
            this.Box.ResumeLayout(false);
            this.Box.PerformLayout();
            this.Panel.ResumeLayout(false);
            this.Panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PortNumber)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        private System.ComponentModel.IContainer components;
        private Button ConnectionRefresh;
        private GroupBox Box;
		private Button ConnectionTest;
		private Label labelPort;
		private NumericUpDown PortNumber;
		private Label lbName;
		private TextBox ConnectionName;
		private TextBox ServerAddress;
		private Label lbServer;
		private Label lbDatabase;
		private TextBox DatabaseName;
		private TextBox Username;
		private Label lbUsername;
		private TextBox Password;
		private Label lbPassword;
		private TableLayoutPanel Panel;
		#endregion
    }
}
