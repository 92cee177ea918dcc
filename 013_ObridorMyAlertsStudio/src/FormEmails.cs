using System;
using System.Data;
using System.Windows.Forms;

using log4net;
using Npgsql;
using Obridor.Shared.DbConnection;
using Obridor.iShareMaps.Studio.Interfaces;

namespace Obridor.MyAlerts.Studio
{
	/// <summary>
	/// The e-mail transmission log of one user; each entry also becomes a node below the
	/// user's "E-mails" node, shown by FormEmailDetails.
	/// </summary>
	public class FormEmails : FormBase
	{
		private Label lblDisplayName;
		private PictureBox pictureBox4;
		private GroupBox grpboxSeperator;
		private Label lblSince;
		private ListView lvEmails;
		private ColumnHeader colDate;
		private ColumnHeader colTo;
		private ColumnHeader colSubject;

		private static readonly ILog logger = LogManager.GetLogger("Obridor.MyAlerts.Studio");

		private EmailDefinition _emailDef = null;

		public FormEmails()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblDisplayName = new System.Windows.Forms.Label();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.grpboxSeperator = new System.Windows.Forms.GroupBox();
			this.lblSince = new System.Windows.Forms.Label();
			this.lvEmails = new System.Windows.Forms.ListView();
			this.colDate = new System.Windows.Forms.ColumnHeader();
			this.colTo = new System.Windows.Forms.ColumnHeader();
			this.colSubject = new System.Windows.Forms.ColumnHeader();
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
			// lblSince
			// 
			this.lblSince.Location = new System.Drawing.Point(8, 56);
			this.lblSince.Name = "lblSince";
			this.lblSince.Size = new System.Drawing.Size(676, 16);
			// 
			// lvEmails
			// 
			this.lvEmails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lvEmails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colDate, this.colTo, this.colSubject });
			this.lvEmails.FullRowSelect = true;
			this.lvEmails.GridLines = true;
			this.lvEmails.Location = new System.Drawing.Point(8, 76);
			this.lvEmails.MultiSelect = false;
			this.lvEmails.Name = "lvEmails";
			this.lvEmails.Size = new System.Drawing.Size(676, 296);
			this.lvEmails.View = System.Windows.Forms.View.Details;
			this.colDate.Text = "Sent";
			this.colDate.Width = 120;
			this.colTo.Text = "To";
			this.colTo.Width = 200;
			this.colSubject.Text = "Subject";
			this.colSubject.Width = 340;
			// 
			// FormEmails
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(694, 380);
			this.Controls.Add(this.lvEmails);
			this.Controls.Add(this.lblSince);
			this.Controls.Add(this.grpboxSeperator);
			this.Controls.Add(this.lblDisplayName);
			this.Controls.Add(this.pictureBox4);
			this.Name = "FormEmails";
			this.Text = "FormEmails";
			this.ResumeLayout(false);
		}
		#endregion

		public override void Initialise()
		{
			IgnoreChanges = true;
			lvEmails.Items.Clear();
			lblSince.Text = string.Empty;
			IgnoreChanges = false;
		}

		public void FillInForm(Studio studio)
		{
			IgnoreChanges = true;
			_emailDef = (EmailDefinition)((StudioTreeNode)SelectedNode.Tag).Tag;
			// This shows the earliest transmission date the studio holds.
			lblSince.Text = studio.FirstTransmissionDate;

			try
			{
				// Rows come newest first, and the child nodes are added in the same order.
				DataTable dt = Retrieve(studio, "SELECT transmissionid, transmission_date, toaddress, subject FROM myalert.tbl_transmission_log"
					+ " WHERE userid = @userid ORDER BY transmission_date DESC", "userid", _emailDef.UserId);
				// Child nodes are built only on the first fill, so refilling adds none twice.
				// Entries logged later get list rows but no nodes.
				bool bAddNodes = SelectedNode.Nodes.Count == 0;

				foreach (DataRow dr in dt.Rows)
				{
					string sSent = Convert.ToDateTime(dr["transmission_date"]).ToString("dd MMM yyyy HH:mm");
					ListViewItem lvi = new ListViewItem(sSent);
					lvi.SubItems.Add(dr["toaddress"].ToString());
					lvi.SubItems.Add(dr["subject"].ToString());
					// Rows are appended here, so Initialise must clear the list before each fill
					// or rows repeat.
					lvEmails.Items.Add(lvi);

					if (bAddNodes)
					{
						TreeNode node = SelectedNode.Nodes.Add(sSent);
						node.ImageIndex = SelectedNode.ImageIndex;
						node.SelectedImageIndex = node.ImageIndex;

						StudioTreeNode stn = new StudioTreeNode();
						stn.Type = StudioTreeNodeType.MyAlertsEmailDetails;
						// The transmission id is kept as a string and is the key FormEmailDetails
						// queries by.
						stn.Tag = new EmailDefinition(_emailDef.UserId, _emailDef.UserName, dr["transmissionid"].ToString());
						// Copying TypeIndex lets the shell route the new node back to this module.
						stn.TypeIndex = ((StudioTreeNode)SelectedNode.Tag).TypeIndex;
						node.Tag = stn;
					}
				}
			}
			catch (Exception ex)
			{
				logger.Error("Getting the transmission log for user " + _emailDef.UserId.ToString(), ex);
			}

			RefreshDisplay();
			IgnoreChanges = false;
		}

		public override void RefreshDisplay()
		{
			lblDisplayName.Text = _emailDef.UserName + " > " + SelectedNode.Text;
		}

		/// <summary>
		/// Runs a query on the MyAlerts database with one value given as a parameter.
		/// </summary>
		internal static DataTable Retrieve(Studio studio, string sql, string name, object value)
		{
			DataTable dt = new DataTable();

			using (NpgsqlConnection conn = new ObridorPGDBConnection(studio.MyAlertsDbConnection, "").CreateConnection())
			using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
			{
				// The value is sent as a query parameter rather than spliced into the SQL text.
				cmd.Parameters.AddWithValue(name, value);
				conn.Open();
				using (NpgsqlDataReader reader = cmd.ExecuteReader())
				{
					// The table is loaded before the connection is disposed, so it stays usable
					// afterwards.
					dt.Load(reader);
				}
			}

			return dt;
		}
	}
}
