using System;
using System.Drawing;
using System.Windows.Forms;
using Obridor.Shared.Core;
using Obridor.Workflow.Connections;

namespace Obridor.Workflow.Studio
{
    /// <summary>
    /// Edits one database connection of the workflow: its name, server, database, user, password
    /// and port, each written to the connection as it is typed; Test runs ogrinfo on it.
    /// </summary>
    public class FormConnectionEdit : WorkflowForm
    {
        private readonly PictureBox pictureBox4 = new PictureBox { Location = new Point(8, 8), Size = new Size(32, 32) };
        private readonly Label lblDisplayName = new Label { Location = new Point(48, 16), Size = new Size(560, 16), Font = new Font(FontFamily.GenericSansSerif, 9f, FontStyle.Bold) };
        private readonly TextBox txtName = new TextBox();
        private readonly TextBox txtServer = new TextBox();
        private readonly TextBox txtDatabase = new TextBox();
        private readonly TextBox txtUsername = new TextBox();
        private readonly TextBox txtPassword = new TextBox { UseSystemPasswordChar = true };
        private readonly TextBox txtPort = new TextBox();
        private readonly Button btnTest = new Button { Text = "Test", Location = new Point(110, 222), Size = new Size(75, 23) };

        private DBConnection _connection;
        private ConnectionCollection _connections;
        private OgrUtils _ogrUtils;
        /// <summary>
        /// Holds the name on entering the Name box; it is put back when a new name is refused.
        /// </summary>
        private string _sLast = string.Empty;

        public FormConnectionEdit()
        {
            Text = "Connection Details";
            ClientSize = new Size(644, 300);
            Controls.Add(pictureBox4);
            Controls.Add(lblDisplayName);
            int y = 54;
            // Rows are 28 px apart from y = 54: 54, 82, 110, 138, 166, 194, so the Test button at
            // 222 sits just below the last row.
            foreach (var (label, box) in new[] { ("Name:", txtName), ("Server:", txtServer), ("Database:", txtDatabase), ("Username:", txtUsername), ("Password:", txtPassword), ("Port:", txtPort) })
            {
                Controls.Add(new Label { Text = label, Location = new Point(8, y + 3), Size = new Size(96, 16) });
                box.Location = new Point(110, y);
                box.Size = new Size(300, 20);
                box.TextChanged += Field_TextChanged;
                Controls.Add(box);
                y += 28;
            }
            txtName.Enter += (s, e) => _sLast = txtName.Text;
            txtName.Validating += Name_Validating;
            btnTest.Click += btnTest_Click;
            Controls.Add(btnTest);
        }

        public string OgrErrorConfig { get; set; } = string.Empty;

        public void InitialiseOgr(string OgrPath, string GdalDataPath, string ProjLibPath, string GdalCorePath)
        {
            _ogrUtils = new OgrUtils(OgrPath) { GDalData = GdalDataPath, ProjLib = ProjLibPath, GdalCore = GdalCorePath };
        }

        public override void Initialize()
        {
            // IgnoreChanges stops Field_TextChanged from copying the blanks into a connection and
            // marking it dirty.
            IgnoreChanges = true;
            foreach (TextBox box in new[] { txtName, txtServer, txtDatabase, txtUsername, txtPassword, txtPort })
            {
                box.Text = string.Empty;
            }
            IgnoreChanges = false;
        }

        public void FillInForm(DBConnection connection, ConnectionCollection connections, Image image)
        {
            // Set while filling in, so loading the boxes neither writes back nor marks the
            // workflow dirty.
            IgnoreChanges = true;
            _connection = connection;
            _connections = connections;
            pictureBox4.Image = image;
            txtName.Text = connection.Name;
            txtServer.Text = connection.Server;
            txtDatabase.Text = connection.Database;
            txtUsername.Text = connection.Username;
            txtPassword.Text = connection.Password;
            txtPort.Text = connection.Port;
            RefreshDisplay();
            IgnoreChanges = false;
        }

        private void Field_TextChanged(object sender, EventArgs e)
        {
            // The name is not written as typed; it only changes through Name_Validating. Any other
            // change copies all five fields together.
            if (IgnoreChanges || _connection == null || sender == txtName) return;
            _connection.Server = txtServer.Text;
            _connection.Database = txtDatabase.Text;
            _connection.Username = txtUsername.Text;
            _connection.Password = txtPassword.Text;
            _connection.Port = txtPort.Text;
            SetDirtyTag();
        }

        /// <summary>A blank name or one another connection has is refused and the last name put back.</summary>
        private void Name_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Keeping the same name passes. Otherwise this[name] would find this connection and
            // call the name taken.
            if (_connection == null || txtName.Text == _connection.Name) return;
            string mesg = string.IsNullOrEmpty(txtName.Text) ? "The connection name cannot be blank."
                : _connections[txtName.Text] != null ? "This connection name is already being used." : null;
            if (mesg != null)
            {
                AutoMessageBox.Show(this, mesg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtName.Text = _sLast;
                // Cancel keeps the focus in the Name box.
                e.Cancel = true;
                return;
            }
            _connection.Name = txtName.Text;
            // The tree node label follows the new name.
            tnSelected.Text = txtName.Text;
            SetDirtyTag();
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            // Read from OgrErrorConfig at each test, so a change to that property after
            // InitialiseOgr still applies. InitialiseOgr and FillInForm must have run first.
            _ogrUtils.ErrorConfig = OgrErrorConfig;
            bool pass = _ogrUtils.OgrInfo(_connection.FormattedOutput);
            Cursor = Cursors.Default;
            if (pass)
            {
                AutoMessageBox.Show(this, "Connection is OK.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                // When LastError is null, only the message is shown.
                using (FormTasksErrorOutput frm = new FormTasksErrorOutput("The connection has problems.\r\n\r\n" + _ogrUtils.LastError?.ErrorOutput))
                {
                    frm.ShowDialog(this);
                }
            }
        }

        public override void RefreshDisplay()
        {
            if (tnSelected == null || _connection == null) return;
            // Expects the connection's tree node to have a parent, whose text is shown first, as
            // in "Connections > name".
            lblDisplayName.Text = tnSelected.Parent.Text + " > " + _connection.Name;
        }
    }
}
