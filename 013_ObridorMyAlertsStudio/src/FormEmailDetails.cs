using System;
using System.Data;
using System.Windows.Forms;

using log4net;
using Obridor.iShareMaps.Studio.Interfaces;

namespace Obridor.MyAlerts.Studio
{
	/// <summary>
	/// One entry of the e-mail transmission log.
	/// </summary>
	public class FormEmailDetails : FormBase
	{
		private Label lblDisplayName;
		private PictureBox pictureBox4;
		private GroupBox grpboxSeperator;
		private GroupBox grpboxEmail;
		private TextBox tbSent;
		private TextBox tbTo;
		private TextBox tbFrom;
		private TextBox tbSmtp;
		private TextBox tbSubject;
		private TextBox tbBody;

		private static readonly ILog logger = LogManager.GetLogger("Obridor.MyAlerts.Studio");

		private EmailDefinition _emailDef = null;

		public FormEmailDetails()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblDisplayName = new System.Windows.Forms.Label();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.grpboxSeperator = new System.Windows.Forms.GroupBox();
			this.grpboxEmail = new System.Windows.Forms.GroupBox();
			this.tbSent = new System.Windows.Forms.TextBox();
			this.tbTo = new System.Windows.Forms.TextBox();
			this.tbFrom = new System.Windows.Forms.TextBox();
			this.tbSmtp = new System.Windows.Forms.TextBox();
			this.tbSubject = new System.Windows.Forms.TextBox();
			this.tbBody = new System.Windows.Forms.TextBox();
			this.grpboxEmail.SuspendLayout();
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
			// grpboxEmail
			// 
			this.grpboxEmail.Location = new System.Drawing.Point(8, 52);
			this.grpboxEmail.Name = "grpboxEmail";
			this.grpboxEmail.Size = new System.Drawing.Size(676, 320);
			this.grpboxEmail.TabStop = false;
			this.grpboxEmail.Text = "E-mail";
			string[] labels = { "Sent:", "To:", "From:", "SMTP server:", "Subject:", "Body:" };
			TextBox[] boxes = { this.tbSent, this.tbTo, this.tbFrom, this.tbSmtp, this.tbSubject, this.tbBody };
			for (int i = 0; i < boxes.Length; i++)
			{
				Label lbl = new Label();
				lbl.Location = new System.Drawing.Point(8, 22 + i * 26);
				lbl.Size = new System.Drawing.Size(80, 16);
				lbl.Text = labels[i];
				boxes[i].Location = new System.Drawing.Point(96, 20 + i * 26);
				boxes[i].Size = new System.Drawing.Size(568, 20);
				boxes[i].ReadOnly = true;
				this.grpboxEmail.Controls.Add(lbl);
				this.grpboxEmail.Controls.Add(boxes[i]);
			}
			this.tbBody.Multiline = true;
			this.tbBody.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbBody.Size = new System.Drawing.Size(568, 160);
			// 
			// FormEmailDetails
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(694, 380);
			this.Controls.Add(this.grpboxEmail);
			this.Controls.Add(this.grpboxSeperator);
			this.Controls.Add(this.lblDisplayName);
			this.Controls.Add(this.pictureBox4);
			this.Name = "FormEmailDetails";
			this.Text = "FormEmailDetails";
			this.grpboxEmail.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		public override void Initialise()
		{
			// IgnoreChanges is set while the boxes are filled, so programmatic text is not taken
			// as a user edit.
			IgnoreChanges = true;
			foreach (TextBox tb in new TextBox[] { tbSent, tbTo, tbFrom, tbSmtp, tbSubject, tbBody })
			{
				tb.Text = string.Empty;
			}
			IgnoreChanges = false;
		}

		public void FillInForm(Studio studio)
		{
			IgnoreChanges = true;
			// The node's Tag holds the EmailDefinition that FormEmails built for this log entry.
			_emailDef = (EmailDefinition)((StudioTreeNode)SelectedNode.Tag).Tag;

			try
			{
				DataTable dt = FormEmails.Retrieve(studio, "SELECT * FROM myalert.tbl_transmission_log WHERE transmissionid = @id", "id", _emailDef.TransmissionId);

				// If no row matches, the boxes keep whatever text they had before.
				if (dt.Rows.Count == 1)
				{
					DataRow dr = dt.Rows[0];
					tbSent.Text = Convert.ToDateTime(dr["transmission_date"]).ToString("dd MMM yyyy HH:mm");
					tbTo.Text = dr["toaddress"].ToString();
					tbFrom.Text = dr["fromaddress"].ToString();
					tbSmtp.Text = dr["smtp"].ToString();
					tbSubject.Text = dr["subject"].ToString();
					tbBody.Text = dr["body"].ToString();
				}
			}
			catch (Exception ex)
			{
				// On a failed query the error is logged, and the header is still refreshed below.
				logger.Error("Getting transmission " + _emailDef.TransmissionId, ex);
			}

			RefreshDisplay();
			IgnoreChanges = false;
		}

		public override void RefreshDisplay()
		{
			lblDisplayName.Text = _emailDef.UserName + " > " + SelectedNode.Text;
		}
	}
}
