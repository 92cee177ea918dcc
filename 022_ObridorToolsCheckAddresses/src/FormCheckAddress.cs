using System;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Obridor.iShareData.Lib;
using Obridor.Shared.Core;
using Obridor.Shared.Version;
using log4net;
using Forms_AnchorStyles = System.Windows.Forms.AnchorStyles;

namespace Obridor.Tools.CheckAddresses
{
	/// <summary>
	/// Main address checker form.
	/// </summary>
	public class FormCheckAddress : Form
	{
		private System.ComponentModel.Container components = null;

		private Obridor.iShareData.Lib.DataShareClient datashareClient = null;
		private bool _bIgnoreChanges = false;

		private static readonly ILog logger
			= LogManager.GetLogger("CheckAddresses");

		private string _sConfigPath = string.Empty;
        /// <summary>
        /// Total match count reported by the last search, which can exceed the rows shown.
        /// </summary>
        private int iNumRecs = 0;
		/// <summary>
		/// Upper bound on the rows requested per search and on the count shown in lblNo.
		/// </summary>
		const int ciDisplay = 500;
		private System.Windows.Forms.RichTextBox txtboxResults;
		private System.Windows.Forms.Label lblNo;
		private System.Windows.Forms.TextBox txtboxFind;
		private System.Windows.Forms.Button btnFind;
		private System.Windows.Forms.CheckBox chkboxRedoRank;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuFileClose;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuHelpVersion;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.TextBox txtboxType;
		private bool _bWorking = false;
        private DataTable _dtResults = null;
		private System.Windows.Forms.Label lblFind;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Label lblTime;
        private System.Windows.Forms.Label lblDS;
		private System.Windows.Forms.MenuItem menuFileReload;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.MenuItem menuOptionsShow;
		private System.Windows.Forms.MenuItem menuOptionsNumRecords;

		public FormCheckAddress()
		{
			//
			// Required for Windows Form Designer support
			//
			// Mono would scale the saved size by its wider substitute font on every start, and the
			// form saves it back: the form keeps its designed scale there.
			if (Type.GetType("Mono.Runtime") != null) AutoScale = false;
			InitializeComponent();

			// Set defaultstatus
            lblStatus.Text = "Waiting...";

			// The ConfigFile app setting names the file holding both the data-source list and the
			// saved window bounds. Without that setting, CheckAddresses.config is used.
			_sConfigPath = ConfigurationManager.AppSettings.Get("ConfigFile");
			if (_sConfigPath == null)
			{
				_sConfigPath = "CheckAddresses.config";
			}
	
			Initialize();
            // A failed load leaves datashareClient null and disables the search controls. The Type
            // default is filled in only after a successful load.
            if (!LoadDataShare())
            {
                // disable controls
                btnFind.Enabled = false;
                txtboxFind.Enabled = false;
                chkboxRedoRank.Enabled = false;
                txtboxType.Enabled = false;
                return;
            }
            else
            {
                txtboxType.Text = "Property";
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if (components != null)
                {
					components.Dispose();
                }
            }

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormCheckAddress));
			this.txtboxFind = new System.Windows.Forms.TextBox();
			this.btnFind = new System.Windows.Forms.Button();
			this.txtboxResults = new System.Windows.Forms.RichTextBox();
			this.lblNo = new System.Windows.Forms.Label();
			this.chkboxRedoRank = new System.Windows.Forms.CheckBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuFileClose = new System.Windows.Forms.MenuItem();
			this.menuFileReload = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.menuOptionsNumRecords = new System.Windows.Forms.MenuItem();
			this.menuOptionsShow = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuHelpVersion = new System.Windows.Forms.MenuItem();
			this.txtboxType = new System.Windows.Forms.TextBox();
			this.lblType = new System.Windows.Forms.Label();
			this.lblFind = new System.Windows.Forms.Label();
			this.lblStatus = new System.Windows.Forms.Label();
			this.lblTime = new System.Windows.Forms.Label();
			this.lblDS = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// txtboxFind
			// 
			this.txtboxFind.Anchor = ((System.Windows.Forms.AnchorStyles)(((Forms_AnchorStyles.Top | Forms_AnchorStyles.Left) 
				| Forms_AnchorStyles.Right)));
			this.txtboxFind.Location = new System.Drawing.Point(56, 8);
			this.txtboxFind.Name = "txtboxFind";
			this.txtboxFind.Size = new System.Drawing.Size(216, 20);
			this.txtboxFind.TabIndex = 1;
			this.txtboxFind.Text = "";
			this.txtboxFind.TextChanged += new System.EventHandler(this.txtboxFind_TextChanged);
			// 
			// btnFind
			// 
			this.btnFind.Anchor = ((System.Windows.Forms.AnchorStyles)((Forms_AnchorStyles.Top | Forms_AnchorStyles.Right)));
			this.btnFind.Location = new System.Drawing.Point(280, 6);
			this.btnFind.Name = "btnFind";
			this.btnFind.Size = new System.Drawing.Size(56, 24);
			this.btnFind.TabIndex = 4;
			this.btnFind.Text = "Find";
			this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
			// 
			// txtboxResults
			// 
			this.txtboxResults.AcceptsTab = true;
			this.txtboxResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((Forms_AnchorStyles.Top | Forms_AnchorStyles.Bottom) 
				| Forms_AnchorStyles.Left) 
				| Forms_AnchorStyles.Right)));
			this.txtboxResults.Location = new System.Drawing.Point(8, 56);
			this.txtboxResults.Name = "txtboxResults";
			this.txtboxResults.ReadOnly = true;
			this.txtboxResults.ScrollBars = RichTextBoxScrollBars.Vertical;
			this.txtboxResults.Size = new System.Drawing.Size(496, 324);
			this.txtboxResults.TabIndex = 6;
			this.txtboxResults.Text = "";
			// 
			// lblNo
			// 
			this.lblNo.Anchor = ((System.Windows.Forms.AnchorStyles)((Forms_AnchorStyles.Top | Forms_AnchorStyles.Right)));
			this.lblNo.Location = new System.Drawing.Point(368, 8);
			this.lblNo.Name = "lblNo";
			this.lblNo.Size = new System.Drawing.Size(136, 16);
			this.lblNo.TabIndex = 5;
			// 
			// chkboxRedoRank
			// 
			this.chkboxRedoRank.Anchor = ((System.Windows.Forms.AnchorStyles)((Forms_AnchorStyles.Bottom | Forms_AnchorStyles.Left)));
			this.chkboxRedoRank.Checked = true;
			this.chkboxRedoRank.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkboxRedoRank.Location = new System.Drawing.Point(8, 388);
			this.chkboxRedoRank.Name = "chkboxRedoRank";
			this.chkboxRedoRank.Size = new System.Drawing.Size(104, 16);
			this.chkboxRedoRank.TabIndex = 7;
			this.chkboxRedoRank.Text = "Redo rank";
			this.chkboxRedoRank.Click += new System.EventHandler(this.btnFind_Click);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile,
            this.menuOptions,
            this.menuHelp});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFileClose,
            this.menuFileReload});
			this.menuFile.Text = "&File";
			// 
			// menuFileClose
			// 
			this.menuFileClose.Index = 0;
			this.menuFileClose.Text = "&Close";
			this.menuFileClose.Click += new System.EventHandler(this.menuFileClose_Click);
			// 
			// menuFileReload
			// 
			this.menuFileReload.Index = 1;
			this.menuFileReload.Text = "&Reload";
			this.menuFileReload.Click += new System.EventHandler(this.menuFileReload_Click);
			
			// 
			// menuOptions
			// 
			this.menuOptions.Index = 1;
			this.menuOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuOptionsNumRecords,
			this.menuOptionsShow});
			this.menuOptions.Text = "&Options";
			// 
			// menuOptionsNumRecords
			// 
			this.menuOptionsNumRecords.Index = 0;
			this.menuOptionsNumRecords.Text = "&Number records";
			this.menuOptionsNumRecords.Click += new System.EventHandler(this.menuOptionsNumRecords_Click);

			// 
			// menuOptionsShow
			// 
			this.menuOptionsShow.Index = 1;
			this.menuOptionsShow.Text = "&Show DataTable";
			this.menuOptionsShow.Click += new System.EventHandler(this.menuOptionsShow_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 2;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuHelpVersion});
			this.menuHelp.Text = "&Help";
			// 
			// menuHelpVersion
			// 
			this.menuHelpVersion.Index = 0;
			this.menuHelpVersion.Text = "&Version";
			this.menuHelpVersion.Click += new System.EventHandler(this.menuHelpVersion_Click);
			// 
			// txtboxType
			// 
			this.txtboxType.Anchor = ((System.Windows.Forms.AnchorStyles)(((Forms_AnchorStyles.Top | Forms_AnchorStyles.Left) 
				| Forms_AnchorStyles.Right)));
			this.txtboxType.Location = new System.Drawing.Point(56, 32);
			this.txtboxType.Name = "txtboxType";
			this.txtboxType.Size = new System.Drawing.Size(216, 20);
			this.txtboxType.TabIndex = 3;
			this.txtboxType.Text = "";
			// 
			// lblType
			// 
			this.lblType.Location = new System.Drawing.Point(8, 34);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(40, 16);
			this.lblType.TabIndex = 2;
			this.lblType.Text = "Type:";
			// 
			// lblFind
			// 
			this.lblFind.Location = new System.Drawing.Point(8, 10);
			this.lblFind.Name = "lblFind";
			this.lblFind.Size = new System.Drawing.Size(40, 16);
			this.lblFind.TabIndex = 0;
			this.lblFind.Text = "Find:";
			// 
			// lblStatus
			// 
			this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((Forms_AnchorStyles.Bottom | Forms_AnchorStyles.Right)));
			this.lblStatus.Location = new System.Drawing.Point(320, 388);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(184, 16);
			this.lblStatus.TabIndex = 9;
			// 
			// lblTime
			// 
			this.lblTime.Anchor = ((System.Windows.Forms.AnchorStyles)((Forms_AnchorStyles.Top | Forms_AnchorStyles.Right)));
			this.lblTime.Location = new System.Drawing.Point(288, 32);
			this.lblTime.Name = "lblTime";
			this.lblTime.Size = new System.Drawing.Size(216, 16);
			this.lblTime.TabIndex = 5;
			// 
			// lblDS
			// 
			this.lblDS.Anchor = ((System.Windows.Forms.AnchorStyles)(((Forms_AnchorStyles.Bottom | Forms_AnchorStyles.Left) 
				| Forms_AnchorStyles.Right)));
			this.lblDS.Location = new System.Drawing.Point(120, 392);
			this.lblDS.Name = "lblDS";
			this.lblDS.Size = new System.Drawing.Size(192, 16);
			this.lblDS.TabIndex = 10;
			// 
			// FormCheckAddress
			// 
            this.AcceptButton = this.btnFind;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(512, 409);
			this.Controls.Add(this.lblDS);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.chkboxRedoRank);
			this.Controls.Add(this.txtboxFind);
			this.Controls.Add(this.txtboxType);
			this.Controls.Add(this.lblNo);
			this.Controls.Add(this.txtboxResults);
			this.Controls.Add(this.btnFind);
			this.Controls.Add(this.lblFind);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.lblTime);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "FormCheckAddress";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Obridor Technology Address Checker for Location Search";
			this.Resize += new System.EventHandler(this.FormCheckAddress_Resize);
			this.Move += new System.EventHandler(this.FormCheckAddress_Move);
			this.ResumeLayout(false);

		}
		#endregion
		#region Main methods

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new FormCheckAddress());
		}

		#endregion
		#region Main functionlaity

		private bool LoadDataShare()
		{
			// load the datashare config
			bool bDataLoaded = true;
			string sConfigPath = string.Empty;
			string[] ai = XmlUtils.GetAppConfigSettings("iShareDataConfigPath", _sConfigPath);
            if ((ai != null) && (ai.Length > 0))
            {
                if (ai.Length == 1)
                {
                    sConfigPath = ai[0];
                }
                else
                {
                    // With several configured sources the user picks one. The first entry is
                    // preselected, so it is used if the selection is left unchanged.
                    FormSelect fs = new FormSelect();
                    foreach (string s in ai)
                    {
                        fs.AddValue(s);
                    }
                    fs.ShowDialog();
                    sConfigPath = fs.GetValue();
                    fs.Dispose();
                }

                try
                {
                    iShareDataConfig iShareDataConfig = new DataShare(sConfigPath).GetActiveConfig();
                    this.datashareClient = new DataShareClient(iShareDataConfig, iShareDataConfig.ClientConnection);
                    // Shows only the file name after the last backslash: "C:\data\ds.config" gives
                    // "ds.config". With no backslash, LastIndexOf returns -1 and the whole path is
                    // shown.
                    lblDS.Text = sConfigPath.Substring(sConfigPath.LastIndexOf(@"\") + 1);
                }
                catch
                {
                    AutoMessageBox.Show("Fatal Error Loading iShareData. Please see the logs for more details.",
                               Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    bDataLoaded = false;
                }
            }
            // Also reached when no entry was configured or the selection came back empty. Any of
            // the three failures makes this method return false.
            if (sConfigPath == string.Empty)
            {
                AutoMessageBox.Show("No iShareDataConfigPath entry in configuration!",
                          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                bDataLoaded = false;
            }
            else if (!File.Exists(sConfigPath))
            {
                AutoMessageBox.Show(string.Format("iShareDataConfigPath entry problem!\n\nFile {0} doesn't exist!", sConfigPath),
                          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                bDataLoaded = false;
            }
            return bDataLoaded;
		}

        private void DoFind(string szFind)
        {
            string szResult = String.Empty;
            string szType = txtboxType.Text;
            string szField = string.Empty;

            int iAttempts = 0;
            int iSearchLevel = 0;
			// A search requested while one is already running is dropped, and the result text and
			// counts keep their earlier values.
			if (!_bWorking)
			{
				_bWorking = true;
				Cursor cOld = Cursor;
				Cursor = Cursors.WaitCursor;
				try
				{
				szField = "Location";

				// boolean to say if to force a redo rank on the search
				bool bRedoRank = chkboxRedoRank.Checked;

				DateTime dt1 = DateTime.Now;
                // Requests rows from offset 0 up to ciDisplay (500). The timing around this call
                // covers only the search, not the formatting or display.
                iShareDataSet resultSet = datashareClient.LocationSearch(szFind, szType, szField, 0, ciDisplay, bRedoRank);
                DateTime dt2 = DateTime.Now;
                if (resultSet != null)
                {
                    if (resultSet.Count > 0)
                    {
                        iShareDataTable resultTable = resultSet[0];

                        _dtResults = resultTable.RawTableContent;

                        // Total, Attempts and Level must all be present as integer text in the
                        // table's extended properties. A missing key gives null here, and the call
                        // throws. Total is the full match count and can exceed the at most 500
                        // rows returned.
                        iNumRecs = Int32.Parse(_dtResults.ExtendedProperties["Total"].ToString());
                        iAttempts = Int32.Parse(_dtResults.ExtendedProperties["Attempts"].ToString());
                        iSearchLevel = Int32.Parse(_dtResults.ExtendedProperties["Level"].ToString());

                        int iResult = 1;
                        foreach (DataRow dr in _dtResults.Rows)
                        {
                            // Each line reads "n [col 0](col 6) - col 2"; for example, the third
                            // row gives "3 [a](b) - c". WriteOut colours the text between the
                            // square brackets, and turns any <b> tags in the columns into blue
                            // bold.
                            szResult += string.Format("{0} [{3}]({1}) - {2}\n", iResult++, dr[6], dr[2], dr[0]);
                        }
                    }
                    else
                    {
                        iNumRecs = 0;
                    }
                }
                else
                {
                    iNumRecs = 0;
                }

				// For example, 1234 total matches shows "500 of 1234 Records".
				if (iNumRecs > ciDisplay)
				{
					lblNo.Text = string.Format("{0} of {1} Records", ciDisplay, iNumRecs);
					szResult = szResult.TrimEnd("\n".ToCharArray());
				}
				else
				{
					lblNo.Text = string.Format("{0} Records", iNumRecs);
				}

				TimeSpan ts = dt2 - dt1;
				// For example, "16ms on 2 attempts (1)". DateTime.Now has coarse resolution, so
				// fast searches may show 0ms or jump in steps of several milliseconds.
				lblTime.Text = ts.TotalMilliseconds.ToString() + "ms on " + iAttempts.ToString() + " attempts (" + iSearchLevel.ToString() + ")";

				txtboxResults.Rtf = WriteOut(szResult);
				}
				finally
				{
				Cursor = cOld;
				_bWorking = false;
				}
			}
		}

		/// <summary>
		/// Resets the status after any edit, so Finished only stands for unchanged search text.
		/// </summary>
		private void txtboxFind_TextChanged(object sender, System.EventArgs e)
		{
			lblStatus.Text = "Waiting...";
		}

		/// <summary>
		/// Also handles the Redo rank checkbox's Click, which fires after Checked toggles, so
		/// changing the box reruns the current search with the new setting. Enter triggers this
		/// too, because btnFind is the AcceptButton.
		/// </summary>
		private void btnFind_Click(object sender, System.EventArgs e)
		{
            lblStatus.Text = "Running...";

			DoFind(txtboxFind.Text);

			lblStatus.Text = "Finished.";
		}

		private void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
		{
			DoFind(txtboxFind.Text);
		}

		// take the horrendous rtf and change all bold text
		private string WriteOut(string szResult)
		{
			string szRet = string.Empty;
			// \fs17 is in half-points, which gives 8.5 pt text.
			string szRtfHead =
                @"{\rtf1\ansi\deff0{\fonttbl{\f0\fnil\fcharset0 Microsoft Sans Serif;}}" +
                @"{\colortbl ;\red0\green0\blue255;\red0\green128\blue128;}" +
                @"\viewkind4\uc1\pard\lang2057\f0\fs17 ";
            // Example: "1 [a] <b>x</b>\n" becomes "1 [\cf2\b a\cf0\b0 ] \cf1\b x\cf0\b0 \par\n".
            // \cf1 selects blue and \cf2 teal from the colour table, and \cf0 returns to the
            // default colour. None of the inserted codes contain a bracket or a newline, so the
            // replacements do not feed each other.
            szResult = szResult.Replace("<b>", "\\cf1\\b ");
            szResult = szResult.Replace("</b>", "\\cf0\\b0 ");
            szResult = szResult.Replace("\n", "\\par\n");
            szResult = szResult.Replace("[", "[\\cf2\\b ");
            szResult = szResult.Replace("]", "\\cf0\\b0 ]");
           
			szRet = szRtfHead + szResult + @"}";

			return szRet;
		}


		#endregion
		#region Window Properties & Initialization

		private void Initialize()
		{
			// Suppresses SavePositionSize while the saved bounds are applied. Setting Location
			// fires Move, which would otherwise write the current size over the saved Width and
			// Height before they are read below.
			_bIgnoreChanges = true;
			// Move to saved position
			int x = int.Parse(XmlUtils.GetAppConfigSetting("PosX", this._sConfigPath, "0"));
			// int.Parse throws if a stored value is not integer text.
			int y = int.Parse(XmlUtils.GetAppConfigSetting("PosY", _sConfigPath, "0"));

			this.Location = new Point(x, y);

			// set saved size
			int width = int.Parse(XmlUtils.GetAppConfigSetting("Width", _sConfigPath, "500"));
			int height = int.Parse(XmlUtils.GetAppConfigSetting("Height", _sConfigPath, "500"));
			if (Menu != null)
			{
				// For example, a saved height of 500 with a 20-pixel menu bar gives 480. Menu is
				// assigned in InitializeComponent, so this always applies here.
				height -= SystemInformation.MenuHeight;
			}

			Size = new Size(width, height);
			_bIgnoreChanges = false;
		}

		private void FormCheckAddress_Move(object sender, System.EventArgs e)
		{
			if (!_bIgnoreChanges)
			{
				SavePositionSize();
			}
		}

		private void FormCheckAddress_Resize(object sender, System.EventArgs e)
		{
			if (!_bIgnoreChanges)
			{
				SavePositionSize();
			}
		}

		private void SavePositionSize()
		{
			// Only normal-state bounds are stored, so a minimized or maximized window never
			// overwrites the restored position and size. Every Move or Resize event, including
			// each step of a drag, rewrites all four settings.
			if (this.WindowState == FormWindowState.Normal)
			{
				// size
				XmlUtils.ChangeAppConfigSetting("PosX", this.Location.X.ToString(), _sConfigPath);
				XmlUtils.ChangeAppConfigSetting("PosY", Location.Y.ToString(), _sConfigPath);
				XmlUtils.ChangeAppConfigSetting("Width", Size.Width.ToString(), _sConfigPath);
				XmlUtils.ChangeAppConfigSetting("Height", Size.Height.ToString(), _sConfigPath);
			}
		}
		#endregion
		#region Menu

		private void menuFileClose_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void menuHelpVersion_Click(object sender, System.EventArgs e)
		{
			AutoMessageBox.Show(Obridor.Shared.Version.Version.FileVersions, "Versions",
							MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void menuFileReload_Click(object sender, System.EventArgs e)
		{
			if (!LoadDataShare())
			{
				// disable controls
				btnFind.Enabled = false;
				txtboxFind.Enabled = false;
				chkboxRedoRank.Enabled = false;
				txtboxType.Enabled = false;
				return;
			}
            else
            {
                btnFind.Enabled = true;
                txtboxFind.Enabled = true;
                chkboxRedoRank.Enabled = true;
                txtboxType.Enabled = true;
                txtboxType.Text = "Property";
            }
		}

		private void menuOptionsNumRecords_Click(object sender, System.EventArgs e)
		{
			if (datashareClient == null)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			// Blocks the UI thread for the count query, with the wait cursor shown meanwhile.
			long iNum = datashareClient.LocationSearchTotal();
			this.Cursor = Cursors.Default;
			AutoMessageBox.Show(string.Format("Total Number of records is {0}", iNum),
							Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void menuOptionsShow_Click(object sender, System.EventArgs e)
		{
			if (_dtResults != null)
			{
				// call the data
				FormData fd = new FormData();
				// FormData adds this table to its own DataSet and removes it on Close, so the same
				// table can be shown again.
				fd.Data(_dtResults);
				fd.ShowDialog();
				fd.Dispose();
			}
			else
			{
				AutoMessageBox.Show("No data to display",
							Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		#endregion
	}
}
