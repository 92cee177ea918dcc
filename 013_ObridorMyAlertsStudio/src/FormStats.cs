using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Obridor.Shared.DbConnection;
using Obridor.MyAlerts.UserManager;
using log4net;

namespace Obridor.MyAlerts.Studio
{
	public class FormStats : FormBase
	{

        #region Labels

        private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.Label lblDisplayName;
        private System.Windows.Forms.GroupBox grpboxStatistics;
        private System.Windows.Forms.Label lblNoUsers;
        private System.Windows.Forms.TextBox tbNoUsers;
		private System.Windows.Forms.TextBox tbNoUserActiveLocs;
		private System.Windows.Forms.Label lblNoUserActiveLocs;
		private System.Windows.Forms.Label lblNoActiveLocs;
        private System.Windows.Forms.TextBox tbNoActiveLocs;
		private System.Windows.Forms.TextBox tbEmailsSent;
		private System.Windows.Forms.Label lblEmailsSent;
		private System.Windows.Forms.Label lblTransmittedSince;
		private System.Windows.Forms.GroupBox grpboxRegistrations;
		private System.Windows.Forms.ListView lvRegs;
		private System.Windows.Forms.ColumnHeader colMonth;
		private System.Windows.Forms.ColumnHeader colRegistered;
		private System.Windows.Forms.ColumnHeader colLeft;
		private System.Windows.Forms.Label lblMonth;
		private System.Windows.Forms.Label lblRegistered;
		private System.Windows.Forms.Label lblLeft;
		private System.Windows.Forms.Label lblTotalReg;
		private System.Windows.Forms.Label lblTotalLeft;
		private System.Windows.Forms.Label lblTotals;
		private System.Windows.Forms.GroupBox grpboxSeperator;

		#endregion

		#region Private properties

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Our handle on the main/parent application instance
		/// </summary>
		private Studio _studio;

		/// <summary>
		/// Logger for log4net
		/// </summary>
		private static readonly ILog logger = LogManager.GetLogger("Obridor.MyAlerts.Studio");

        #endregion

        #region Constructors

        public FormStats()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region InitializeComponent

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormStats));
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.lblDisplayName = new System.Windows.Forms.Label();
            this.grpboxStatistics = new System.Windows.Forms.GroupBox();
			this.tbNoUsers = new System.Windows.Forms.TextBox();
            this.lblNoUsers = new System.Windows.Forms.Label();
			this.tbNoUserActiveLocs = new System.Windows.Forms.TextBox();
			this.lblNoUserActiveLocs = new System.Windows.Forms.Label();
			this.lblNoActiveLocs = new System.Windows.Forms.Label();
            this.tbNoActiveLocs = new System.Windows.Forms.TextBox();
			this.tbEmailsSent = new System.Windows.Forms.TextBox();
			this.lblEmailsSent = new System.Windows.Forms.Label();
			this.lblTransmittedSince = new System.Windows.Forms.Label();
			this.grpboxRegistrations = new System.Windows.Forms.GroupBox();
			this.lblMonth = new System.Windows.Forms.Label();
			this.lvRegs = new System.Windows.Forms.ListView();
			this.colMonth = new System.Windows.Forms.ColumnHeader();
			this.colRegistered = new System.Windows.Forms.ColumnHeader();
			this.colLeft = new System.Windows.Forms.ColumnHeader();
			this.lblRegistered = new System.Windows.Forms.Label();
			this.lblLeft = new System.Windows.Forms.Label();
			this.lblTotalReg = new System.Windows.Forms.Label();
			this.lblTotalLeft = new System.Windows.Forms.Label();
			this.lblTotals = new System.Windows.Forms.Label();
			this.grpboxSeperator = new System.Windows.Forms.GroupBox();
            this.grpboxStatistics.SuspendLayout();
			this.grpboxRegistrations.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox4
			// 
			this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
			this.pictureBox4.Location = new System.Drawing.Point(8, 8);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(32, 32);
			this.pictureBox4.TabIndex = 1;
			this.pictureBox4.TabStop = false;
			// 
			// lblDisplayName
			// 
			this.lblDisplayName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lblDisplayName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDisplayName.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold);
			this.lblDisplayName.Location = new System.Drawing.Point(48, 12);
			this.lblDisplayName.Name = "lblDisplayName";
			this.lblDisplayName.Size = new System.Drawing.Size(638, 24);
			this.lblDisplayName.TabIndex = 0;
			this.lblDisplayName.Text = "Welcome to the MyAlerts Administrator Module";
			this.lblDisplayName.UseMnemonic = false;
			// 
			// grpboxStatistics
			// 
            this.grpboxStatistics.Controls.Add(this.tbNoUsers);
            this.grpboxStatistics.Controls.Add(this.lblNoUsers);
			this.grpboxStatistics.Controls.Add(this.tbNoUserActiveLocs);
			this.grpboxStatistics.Controls.Add(this.lblNoUserActiveLocs);
			this.grpboxStatistics.Controls.Add(this.lblNoActiveLocs);
            this.grpboxStatistics.Controls.Add(this.tbNoActiveLocs);
			this.grpboxStatistics.Controls.Add(this.tbEmailsSent);
			this.grpboxStatistics.Controls.Add(this.lblEmailsSent);
			this.grpboxStatistics.Controls.Add(this.lblTransmittedSince);
			this.grpboxStatistics.Location = new System.Drawing.Point(8, 52);
            this.grpboxStatistics.Name = "grpboxStatistics";
            this.grpboxStatistics.Size = new System.Drawing.Size(328, 176);
            this.grpboxStatistics.TabIndex = 1;
            this.grpboxStatistics.TabStop = false;
            this.grpboxStatistics.Text = "Statistics";
			// 
			// tbNoUsers
			// 
			this.tbNoUsers.Location = new System.Drawing.Point(184, 32);
			this.tbNoUsers.Name = "tbNoUsers";
			this.tbNoUsers.ReadOnly = true;
			this.tbNoUsers.Size = new System.Drawing.Size(104, 20);
			this.tbNoUsers.TabIndex = 1;
			this.tbNoUsers.Text = "";
			// 
			// lblNoUsers
			// 
			this.lblNoUsers.Location = new System.Drawing.Point(8, 32);
            this.lblNoUsers.Name = "lblNoUsers";
            this.lblNoUsers.Size = new System.Drawing.Size(172, 16);
            this.lblNoUsers.TabIndex = 0;
            this.lblNoUsers.Text = "No. of registered users:";
			// 
			// tbNoUserActiveLocs
			// 
			this.tbNoUserActiveLocs.Location = new System.Drawing.Point(184, 56);
			this.tbNoUserActiveLocs.Name = "tbNoUserActiveLocs";
			this.tbNoUserActiveLocs.ReadOnly = true;
			this.tbNoUserActiveLocs.Size = new System.Drawing.Size(104, 20);
			this.tbNoUserActiveLocs.TabIndex = 3;
			this.tbNoUserActiveLocs.Text = "";
			// 
			// lblNoUserActiveLocs
			// 
			this.lblNoUserActiveLocs.Location = new System.Drawing.Point(8, 56);
			this.lblNoUserActiveLocs.Name = "lblNoUserActiveLocs";
			this.lblNoUserActiveLocs.Size = new System.Drawing.Size(172, 16);
			this.lblNoUserActiveLocs.TabIndex = 2;
			this.lblNoUserActiveLocs.Text = "No. of users with active locations:";
			// 
			// lblNoActiveLocs
			// 
			this.lblNoActiveLocs.Location = new System.Drawing.Point(8, 80);
			this.lblNoActiveLocs.Name = "lblNoActiveLocs";
			this.lblNoActiveLocs.Size = new System.Drawing.Size(172, 16);
			this.lblNoActiveLocs.TabIndex = 4;
			this.lblNoActiveLocs.Text = "No. of active locations:";
			// 
			// tbNoActiveLocs
			// 
			this.tbNoActiveLocs.Location = new System.Drawing.Point(184, 80);
            this.tbNoActiveLocs.Name = "tbNoActiveLocs";
            this.tbNoActiveLocs.ReadOnly = true;
            this.tbNoActiveLocs.Size = new System.Drawing.Size(104, 20);
            this.tbNoActiveLocs.TabIndex = 5;
            this.tbNoActiveLocs.Text = "";
			// 
			// tbEmailsSent
			// 
			this.tbEmailsSent.Location = new System.Drawing.Point(184, 108);
			this.tbEmailsSent.Name = "tbEmailsSent";
			this.tbEmailsSent.ReadOnly = true;
			this.tbEmailsSent.Size = new System.Drawing.Size(104, 20);
			this.tbEmailsSent.TabIndex = 7;
			this.tbEmailsSent.Text = "";
			// 
			// lblEmailsSent
			// 
			this.lblEmailsSent.Location = new System.Drawing.Point(8, 112);
			this.lblEmailsSent.Name = "lblEmailsSent";
			this.lblEmailsSent.Size = new System.Drawing.Size(172, 16);
			this.lblEmailsSent.TabIndex = 6;
			this.lblEmailsSent.Text = "No. of e-mails transmitted:";
			// 
			// lblTransmittedSince
			// 
			this.lblTransmittedSince.Location = new System.Drawing.Point(8, 140);
			this.lblTransmittedSince.Name = "lblTransmittedSince";
			this.lblTransmittedSince.Size = new System.Drawing.Size(280, 16);
			this.lblTransmittedSince.TabIndex = 8;
			this.lblTransmittedSince.Text = "E-mail transmissions counted from xx.xx.xx";
			// 
			// grpboxRegistrations
			// 
			this.grpboxRegistrations.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grpboxRegistrations.Controls.Add(this.lblMonth);
			this.grpboxRegistrations.Controls.Add(this.lvRegs);
			this.grpboxRegistrations.Controls.Add(this.lblRegistered);
			this.grpboxRegistrations.Controls.Add(this.lblLeft);
			this.grpboxRegistrations.Controls.Add(this.lblTotalReg);
			this.grpboxRegistrations.Controls.Add(this.lblTotalLeft);
			this.grpboxRegistrations.Controls.Add(this.lblTotals);
			this.grpboxRegistrations.Location = new System.Drawing.Point(344, 52);
			this.grpboxRegistrations.Name = "grpboxRegistrations";
			this.grpboxRegistrations.Size = new System.Drawing.Size(340, 176);
			this.grpboxRegistrations.TabIndex = 2;
			this.grpboxRegistrations.TabStop = false;
			this.grpboxRegistrations.Text = "Registrations";
			// 
			// lblMonth
			// 
			this.lblMonth.Location = new System.Drawing.Point(12, 16);
			this.lblMonth.Name = "lblMonth";
			this.lblMonth.Size = new System.Drawing.Size(48, 16);
			this.lblMonth.TabIndex = 4;
			this.lblMonth.Text = "Month";
			// 
			// lvRegs
			// 
			this.lvRegs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvRegs.AutoArrange = false;
			this.lvRegs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					 this.colMonth,
																					 this.colRegistered,
																					 this.colLeft});
			this.lvRegs.FullRowSelect = true;
			this.lvRegs.GridLines = true;
			this.lvRegs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvRegs.Location = new System.Drawing.Point(8, 32);
			this.lvRegs.MultiSelect = false;
			this.lvRegs.Name = "lvRegs";
			this.lvRegs.Size = new System.Drawing.Size(320, 120);
			this.lvRegs.TabIndex = 3;
			this.lvRegs.View = System.Windows.Forms.View.Details;
			// 
			// colMonth
			// 
			this.colMonth.Text = "Month";
			// 
			// colRegistered
			// 
			this.colRegistered.Text = "Registered";
			this.colRegistered.Width = 70;
			// 
			// colLeft
			// 
			this.colLeft.Text = "Left";
			this.colLeft.Width = 50;
			// 
			// lblRegistered
			// 
			this.lblRegistered.Location = new System.Drawing.Point(76, 16);
			this.lblRegistered.Name = "lblRegistered";
			this.lblRegistered.Size = new System.Drawing.Size(60, 16);
			this.lblRegistered.TabIndex = 4;
			this.lblRegistered.Text = "Registered";
			// 
			// lblLeft
			// 
			this.lblLeft.Location = new System.Drawing.Point(152, 16);
			this.lblLeft.Name = "lblLeft";
			this.lblLeft.Size = new System.Drawing.Size(32, 16);
			this.lblLeft.TabIndex = 4;
			this.lblLeft.Text = "Left";
			// 
			// lblTotalReg
			// 
			this.lblTotalReg.Location = new System.Drawing.Point(88, 156);
			this.lblTotalReg.Name = "lblTotalReg";
			this.lblTotalReg.Size = new System.Drawing.Size(48, 16);
			this.lblTotalReg.TabIndex = 3;
			this.lblTotalReg.Text = "0";
			this.lblTotalReg.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblTotalLeft
			// 
			this.lblTotalLeft.Location = new System.Drawing.Point(148, 156);
			this.lblTotalLeft.Name = "lblTotalLeft";
			this.lblTotalLeft.Size = new System.Drawing.Size(40, 16);
			this.lblTotalLeft.TabIndex = 3;
			this.lblTotalLeft.Text = "0";
			this.lblTotalLeft.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblTotals
			// 
			this.lblTotals.Location = new System.Drawing.Point(16, 156);
			this.lblTotals.Name = "lblTotals";
			this.lblTotals.Size = new System.Drawing.Size(44, 16);
			this.lblTotals.TabIndex = 3;
			this.lblTotals.Text = "Totals:";
			// 
			// grpboxSeperator
			// 
			this.grpboxSeperator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grpboxSeperator.Location = new System.Drawing.Point(8, 44);
			this.grpboxSeperator.Name = "grpboxSeperator";
			this.grpboxSeperator.Size = new System.Drawing.Size(678, 4);
			this.grpboxSeperator.TabIndex = 5;
			this.grpboxSeperator.TabStop = false;
			// 
			// FormStats
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(694, 380);
			this.ControlBox = false;
			this.Controls.Add(this.grpboxSeperator);
			this.Controls.Add(this.grpboxRegistrations);
			this.Controls.Add(this.grpboxStatistics);
			this.Controls.Add(this.lblDisplayName);
			this.Controls.Add(this.pictureBox4);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "FormStats";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Edit Connection";
			this.grpboxStatistics.ResumeLayout(false);
            this.grpboxRegistrations.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region Initialisation stuff

		/// <summary>
		/// Clear all the controls of any existing data
		/// </summary>
		public override void Initialise()
		{
			// Every control update between here and the reset below happens while IgnoreChanges is
			// true.
			IgnoreChanges = true;
			tbNoUsers.Text = string.Empty;
			tbNoUserActiveLocs.Text = string.Empty;
			tbNoActiveLocs.Text = string.Empty;
			tbEmailsSent.Text = string.Empty;
			// The registration list and its totals are not reset here. GetRegistrationsStats
			// replaces them only when rows are returned.
			lblTransmittedSince.Text = string.Empty;
            grpboxStatistics.Enabled = true;

			IgnoreChanges = false;
		}	

		/// <summary>
		/// Call the various subroutines to fill in the tabs
		/// </summary>
		/// <param name="studio">Our handle on the main/parent application instance</param>
		public bool FillInForm(Studio studio)
		{
			IgnoreChanges = true;
			bool returnValue = false;
			// _studio must be set before GetStats runs, because GetEmailSinceText writes
			// FirstTransmissionDate and TransmissionDetails back to it.
			_studio = studio;
			try
			{
                // Only failures outside the getters reach this catch, such as building the
                // connection. These disable the whole statistics group.
                ObridorPGDBConnection dbconn = new ObridorPGDBConnection(_studio.MyAlertsDbConnection, "");
				GetStats(dbconn);
            }
			catch (Exception ex)
			{
				logger.Error("Connecting to the MyAlerts Database", ex);
                grpboxStatistics.Enabled = false;
			}

			IgnoreChanges = false;
			return returnValue;
		}

		#endregion

		#region Functions

		/// <summary>
		/// Gets no. of registered users from client table
		/// </summary>
		private string GetNoUsers(ObridorPGDBConnection dbconn)
		{
			// "ERROR" stays if the query returns anything other than exactly one row, or throws.
			string retVal = "ERROR";
			string sql = @"SELECT count(*) FROM myalert.tbl_user;";
			DataTable dt = null;
			try 
			{
				dt = dbconn.Retrieve(sql);
				if (dt != null && dt.Rows.Count == 1)
				{
					retVal = dt.Rows[0][0].ToString();
				}
			}
			catch (Exception ex)
			{
				retVal = "ERROR";
				logger.Error("Getting the number of users", ex);
			}
			return retVal;
		}

		/// <summary>
		/// Gets no. of users with active locations
		/// </summary>
		private string GetNoUserActiveLocs(ObridorPGDBConnection dbconn)
		{
			string retVal = "ERROR";
			string sql = @"SELECT userid FROM myalert.tbl_locations WHERE active=1 GROUP BY userid;";
			DataTable dt = null;
			try 
			{
				dt = dbconn.Retrieve(sql);
				if (dt != null)
				{
					// With GROUP BY userid, each row is one distinct user with an active location,
					// so the row count is the user count. No rows gives "0", not "ERROR".
					retVal = dt.Rows.Count.ToString();
				}
			}
			catch (Exception ex)
			{
				retVal = "ERROR";
				logger.Error("Getting the number of user with active locations", ex);
			}
			return retVal;
		}

		/// <summary>
		/// Gets no. of active locations
		/// </summary>
		private string GetNoActiveLocs(ObridorPGDBConnection dbconn)
		{
            string retVal = "ERROR";
            string sql = @"SELECT count(*) FROM myalert.tbl_locations WHERE active=1;";
            DataTable dt = null;
			try 
			{
				dt = dbconn.Retrieve(sql);
				if (dt != null && dt.Rows.Count == 1)
				{
					retVal = dt.Rows[0][0].ToString();
				}
			}
			catch (Exception ex)
			{
				retVal = "ERROR";
				logger.Error("Getting the number of active locations", ex);
			}
			return retVal;
		}

		/// <summary>
		/// Gets the number of transmissions from transmission log
		/// </summary>
		private string GetNoEmailsSent(ObridorPGDBConnection dbconn)
		{
            string retVal = "ERROR";
            string sql = @"SELECT count(*) FROM myalert.tbl_transmission_log;";
            DataTable dt = null;
			try 
			{
				dt = dbconn.Retrieve(sql);
				if (dt != null && dt.Rows.Count == 1)
				{
					int retInt = int.Parse(dt.Rows[0][0].ToString());
					// The displayed count is one less than the row count. For example, 5 log rows
					// show "4", and 0 or 1 rows show "0". A non-numeric count throws and shows
					// "ERROR".
					if (retInt > 1)
						retVal = (retInt - 1).ToString();
					else
						retVal = "0";
					
				}
			}
			catch (Exception ex)
			{
				retVal = "ERROR";
				logger.Error("Getting the transmission log details", ex);
			}
			return retVal;
		}

		/// <summary>
		/// Gets the start of the email transmission log as text
		/// </summary>
		private string GetEmailSinceText(ObridorPGDBConnection dbconn)
		{
            string retVal = "ERROR";
            string sql = @"SELECT transmission_date FROM myalert.tbl_transmission_log ORDER BY transmission_date ASC LIMIT 1;";
            DataTable dt = null;
			try 
			{
				dt = dbconn.Retrieve(sql);
				if (dt != null && dt.Rows.Count == 1)
				{
					// The value goes through ToString and is then parsed back with the current
					// culture.
					DateTime d = DateTime.Parse(dt.Rows[0][0].ToString());
					retVal = "E-mail transmissions counted from " + d.ToString("dd MMM yyyy");
					// The studio fields change only when a first transmission row exists. An empty
					// log leaves them as they were. On an exception, only FirstTransmissionDate is
					// overwritten, and TransmissionDetails is left unchanged.
					_studio.FirstTransmissionDate = retVal;
					_studio.TransmissionDetails = true;
				}
				else
					retVal = "There have been no transmissions";
			}
			catch (Exception ex)
			{
				retVal = "No transmission log information";
				_studio.FirstTransmissionDate = retVal;
				logger.Error("Getting the start of email transmission log", ex);
			}
			return retVal;
		}

		/// <summary>
		/// Gets the number of registered and leaving users every month
		/// </summary>
		private void GetRegistrationsStats(ObridorPGDBConnection dbconn)
		{
            string sql = "SELECT * FROM myalert.at_monthly_stats();";
            DataTable dt = null;
			int leftCntr = 0;
			int regsCntr = 0;
			try 
			{
				dt = dbconn.Retrieve(sql);
				if (dt != null && dt.Rows.Count > 0)
				{
					// The list is cleared only when rows come back. With no rows, the previous
					// items and totals stay on screen.
					lvRegs.Items.Clear();
					foreach (System.Data.DataRow dr in dt.Rows)
					{
						// DBNull gives an empty string, so an empty cell is left out of the total
						// but still listed. A non-numeric value throws mid-loop, which leaves the
						// list partly filled, disables it, and keeps the old totals.
						string s = dr["Registered"].ToString();
						if (s.Length > 0)
							regsCntr = regsCntr + int.Parse(s);
						s = dr["Left"].ToString();
						if (s.Length > 0)
							leftCntr = leftCntr + int.Parse(s);

						ListViewItem lvi = new ListViewItem(dr["Month"].ToString());
						lvi.SubItems.Add(dr["Registered"].ToString());
						lvi.SubItems.Add(dr["Left"].ToString());
						lvRegs.Items.Add(lvi);
					}
					lblTotalReg.Text = regsCntr.ToString();
					lblTotalLeft.Text = leftCntr.ToString();
				}
			}
			catch (Exception ex)
			{
				lvRegs.Enabled = false;
				logger.Error("Getting the registration details", ex);
			}
        }

		/// <summary>
		/// gets a single row of statistics
		/// </summary>
		private void GetStats(ObridorPGDBConnection dbconn)
		{
			// Each getter catches and logs its own failure, so one failed query shows "ERROR" in
			// its box while the rest still run.
			tbNoUsers.Text = GetNoUsers(dbconn);
			tbNoUserActiveLocs.Text = GetNoUserActiveLocs(dbconn);
			tbNoActiveLocs.Text = GetNoActiveLocs(dbconn);
			tbEmailsSent.Text = GetNoEmailsSent(dbconn);
			lblTransmittedSince.Text = GetEmailSinceText(dbconn);
            GetRegistrationsStats(dbconn);
		}
        #endregion
    }
}
