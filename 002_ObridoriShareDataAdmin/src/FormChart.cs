using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Obridor.iShareData.Lib;


namespace Obridor.iShareData.Admin
{
	/// <summary>
	/// Editor for the chart definition of a data source.
	/// </summary>
	public class FormChart : FormAdminBase
	{

        #region Win Forms Code


		private System.Windows.Forms.PictureBox pbox1;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.GroupBox groupBoxSettings;
		private System.Windows.Forms.TextBox txtboxChartName;
		private System.Windows.Forms.Label labelChartName;
		private System.Windows.Forms.Button btnSample;
		private System.Windows.Forms.PropertyGrid propertyGrid1;
		private System.Windows.Forms.PictureBox pboxSample;
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.GroupBox groupBoxSplitter;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.GroupBox groupBoxSample;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormChart()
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
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormChart));
            this.labelTitle = new System.Windows.Forms.Label();
            this.pbox1 = new System.Windows.Forms.PictureBox();
            this.groupBoxSettings = new System.Windows.Forms.GroupBox();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.txtboxChartName = new System.Windows.Forms.TextBox();
            this.labelChartName = new System.Windows.Forms.Label();
            this.pboxSample = new System.Windows.Forms.PictureBox();
            this.btnSample = new System.Windows.Forms.Button();
            this.labelMessage = new System.Windows.Forms.Label();
            this.groupBoxSplitter = new System.Windows.Forms.GroupBox();
            this.groupBoxSample = new System.Windows.Forms.GroupBox();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.groupBoxSettings.SuspendLayout();
            this.groupBoxSplitter.SuspendLayout();
            this.groupBoxSample.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelTitle.Location = new System.Drawing.Point(48, 8);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(844, 32);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "DataSource Title";
            // 
            // pbox1
            // 
            this.pbox1.Image = ((System.Drawing.Image)(resources.GetObject("pbox1.Image")));
            this.pbox1.Location = new System.Drawing.Point(8, 8);
            this.pbox1.Name = "pbox1";
            this.pbox1.Size = new System.Drawing.Size(36, 36);
            this.pbox1.TabIndex = 10;
            this.pbox1.TabStop = false;
            // 
            // groupBoxSettings
            // 
            this.groupBoxSettings.Controls.Add(this.propertyGrid1);
            this.groupBoxSettings.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBoxSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxSettings.Location = new System.Drawing.Point(3, 16);
            this.groupBoxSettings.Name = "groupBoxSettings";
            this.groupBoxSettings.Size = new System.Drawing.Size(275, 365);
            this.groupBoxSettings.TabIndex = 0;
            this.groupBoxSettings.TabStop = false;
            this.groupBoxSettings.Text = "Settings";
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyGrid1.CommandsVisibleIfAvailable = true;
            this.propertyGrid1.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.propertyGrid1.LargeButtons = false;
            this.propertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGrid1.Location = new System.Drawing.Point(4, 16);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(266, 345);
            this.propertyGrid1.TabIndex = 0;
            this.propertyGrid1.Text = "propertyGrid1";
            this.propertyGrid1.ViewBackColor = System.Drawing.SystemColors.Window;
            this.propertyGrid1.ViewForeColor = System.Drawing.SystemColors.WindowText;
            this.propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid1_PropertyValueChanged);
            // 
            // txtboxChartName
            // 
            this.txtboxChartName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtboxChartName.Location = new System.Drawing.Point(76, 48);
            this.txtboxChartName.Name = "txtboxChartName";
            this.txtboxChartName.Size = new System.Drawing.Size(816, 20);
            this.txtboxChartName.TabIndex = 2;
            this.txtboxChartName.Text = "";
            this.txtboxChartName.Validating += new System.ComponentModel.CancelEventHandler(this.txtboxChartName_Validating);
            this.txtboxChartName.TextChanged += new System.EventHandler(this.txtboxChartName_TextChanged);
            this.txtboxChartName.Enter += new System.EventHandler(this.txtboxChartName_Enter);
            // 
            // labelChartName
            // 
            this.labelChartName.Location = new System.Drawing.Point(8, 52);
            this.labelChartName.Name = "labelChartName";
            this.labelChartName.Size = new System.Drawing.Size(68, 16);
            this.labelChartName.TabIndex = 1;
            this.labelChartName.Text = "Chart Name:";
            // 
            // pboxSample
            // 
            this.pboxSample.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pboxSample.Location = new System.Drawing.Point(4, 40);
            this.pboxSample.Name = "pboxSample";
            this.pboxSample.Size = new System.Drawing.Size(594, 320);
            this.pboxSample.TabIndex = 0;
            this.pboxSample.TabStop = false;
            // 
            // btnSample
            // 
            this.btnSample.Location = new System.Drawing.Point(4, 16);
            this.btnSample.Name = "btnSample";
            this.btnSample.TabIndex = 0;
            this.btnSample.Text = "Sample";
            this.btnSample.Click += new System.EventHandler(this.btnSample_Click);
            // 
            // labelMessage
            // 
            this.labelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelMessage.Location = new System.Drawing.Point(84, 20);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(514, 16);
            this.labelMessage.TabIndex = 1;
            // 
            // groupBoxSplitter
            // 
            this.groupBoxSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSplitter.Controls.Add(this.groupBoxSample);
            this.groupBoxSplitter.Controls.Add(this.splitter1);
            this.groupBoxSplitter.Controls.Add(this.groupBoxSettings);
            this.groupBoxSplitter.Location = new System.Drawing.Point(4, 68);
            this.groupBoxSplitter.Name = "groupBoxSplitter";
            this.groupBoxSplitter.Size = new System.Drawing.Size(888, 384);
            this.groupBoxSplitter.TabIndex = 3;
            this.groupBoxSplitter.TabStop = false;
            // 
            // groupBoxSample
            // 
            this.groupBoxSample.Controls.Add(this.btnSample);
            this.groupBoxSample.Controls.Add(this.labelMessage);
            this.groupBoxSample.Controls.Add(this.pboxSample);
            this.groupBoxSample.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxSample.Location = new System.Drawing.Point(282, 16);
            this.groupBoxSample.Name = "groupBoxSample";
            this.groupBoxSample.Size = new System.Drawing.Size(603, 365);
            this.groupBoxSample.TabIndex = 2;
            this.groupBoxSample.TabStop = false;
            this.groupBoxSample.Text = "Sample";
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(278, 16);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(4, 365);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // FormChart
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(894, 475);
            this.ControlBox = false;
            this.Controls.Add(this.groupBoxSplitter);
            this.Controls.Add(this.labelChartName);
            this.Controls.Add(this.txtboxChartName);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.pbox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormChart";
            this.Text = "FormChart";
            this.groupBoxSettings.ResumeLayout(false);
            this.groupBoxSplitter.ResumeLayout(false);
            this.groupBoxSample.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

#endregion

        #region Private Attributes

        private Obridor.iShareData.Lib.iShareDataSource _datasource;
        private Obridor.iShareData.Lib.iShareDataConfig _datashareConfig;
        private Obridor.iShareData.Lib.IShareDbInfo _dbInfo;

        /// <summary>
        /// Column names from the source data, handed to the chart property substitute.
        /// </summary>
        private string[] _curSrcTableColumns;

        // The chart object from the DataSource object
        private Obridor.iShareData.Lib.ViewChartDefinition _vChart; 

        // The chart substitute object - this is the interface to 'PropertyGrid'
        private Obridor.iShareData.Lib.ViewChartProperties _vChartProps;

        // The original chart name before we allow any edit to it
        private string _sOriginalName = string.Empty;

        #endregion

        #region Public Methods


        /// <summary>
        /// Method: InitializeForm
        /// When developing this form, the designer kept setting all controls
        /// Back to 'empty' on any update - So put all ini code into this method.
        /// </summary>
        public void InitializeForm()
        {
            // Keeps the resets below from marking the form dirty.
            IgnoreChanges = true;
            txtboxChartName.Text = String.Empty;
            labelMessage.Text = "Press the 'Sample' button to see how your chart will appear with the default setting.";
            pboxSample.Image = null;
            IgnoreChanges = false;
        }


        /// <summary>
        /// Method: FillInForm()
        /// </summary>
        public void FillInForm(Obridor.iShareData.Lib.iShareDataSource datasource, Obridor.iShareData.Lib.iShareDataConfig datashareConfig, string sChartName)
        {
            if(datasource != null)
            {
                // The previous cursor is restored at the end of this block.
                Cursor curCur = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                _datasource = datasource;
                _datashareConfig = datashareConfig;

                // Set while filling, so that TextChanged does not mark the form dirty and
                // Validating skips the name checks for text set here.
                IgnoreChanges = true; // Stop events happening

                // set up form
                labelTitle.Text = _datasource.sDisplayName + " > Chart Information"; 

                // 1. Prepare the list of fields that are in the data
                _dbInfo?.Dispose();
                if (datasource.DSType == DataSourceTypes.DS_Standard) // 1
                {
                    //Get a connection that takes the datasource's database as default
                    _dbInfo = new IShareDbInfo(datasource.sDSN);
                    _curSrcTableColumns = getFieldListStandard(_dbInfo, datasource.sSQL);
                }
                else if (datasource.DSType == DataSourceTypes.DS_Internal) // 2
                {
                    //SRAT hotspots are stored in the same database as the data sources - so use that as the default connection
                    _dbInfo = new IShareDbInfo(datashareConfig.Connection);
                    _curSrcTableColumns = getFieldListStandard(_dbInfo, datasource.sSQL);
                }
                else if (datasource.DSType == DataSourceTypes.DS_RSS) // 5
                {
                    // The feed is fetched only when no response is held. The result is kept on the
                    // data source, so later opens reuse it.
                    if (datasource.XmlResponse.Length == 0)
                    {
                        datasource.XmlResponse = Obridor.Shared.Core.WebUtils.GetUrlResponse(datasource.XmlLocation, false, 0);
                    }
                    _curSrcTableColumns = getFieldListRSS(datasource.XmlResponse);
                }
                else if (datasource.DSType == DataSourceTypes.DS_InternalExec) // 3
                {
                    // The table is loaded only once and then kept on the data source for later
                    // opens.
                    if (datasource.dtHold == null)
                    {
                        datasource.dtHold = getDataTableIntExc(datasource.sSQL,datashareConfig.Connection);
                    }
                    _curSrcTableColumns = getFieldListFromDT(datasource.dtHold);
                }
                else if (datasource.DSType == DataSourceTypes.DS_InternalFunction) // 4
                {
                    if (datasource.dtHold == null)
                    {
                        datasource.dtHold = getDataTableIntFn(datasource.sName, datasource.sFunction, datasource.Params,datashareConfig.Connection);
                    }
                    _curSrcTableColumns = getFieldListFromDT(datasource.dtHold);
                }
                else
                {
                    // Other source types get an empty array, so ViewChartProperties receives a
                    // list rather than null.
                    _curSrcTableColumns = new string[0]; // No Fields
                }
                

                // 2. Get the chart definition
                _vChart = datasource.viewCharts[sChartName];
                // The name box is filled only when a chart with this name exists.
                if (_vChart != null)
                {
                    txtboxChartName.Text = sChartName;
                    _sOriginalName = sChartName;
                }
      
                // 3. Attach the chart definition to the chart substitute class                
                _vChartProps = new Obridor.iShareData.Lib.ViewChartProperties(_vChart,_curSrcTableColumns);
                
                // 4. Insert this class into the property grid
                this.propertyGrid1.SelectedObject = _vChartProps;
                
                Cursor.Current = curCur;

            }

            // Sits outside the null check, so events are re-enabled even for a null data source;
            // the rest of the form is then left as it was.
            IgnoreChanges = false; // Allow events to fire again
        }

        #endregion

        #region Event Handling Methods

        /// <summary>
        /// Event: propertyGrid1_PropertyValueChanged
        /// Save the modified view when a value in the grid changes - we cannot directly edit the chart 
        /// Object because the grid uses the special property class instead. Update the modified view 
        /// into the data source object (passed by reference so the changes stay out in the main app)
        /// </summary>
        private void propertyGrid1_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {

            // The grid edits a ViewChartProperties substitute rather than the chart itself. The
            // definition is therefore rebuilt from it and stored on the data source under the
            // chart's current name, which the name box may have changed since the substitute was made.
            string sName = _vChart.Name;
            _vChart = _vChartProps.Result();
            _vChart.Name = sName;
            _datasource.viewCharts[sName] = _vChart;

            this.SetDirtyTag();
        }

        //Generate the chart image, which is sent back as a byte array
        //This is then converted back into an image and put in the picture box for display
        private void btnSample_Click(object sender, System.EventArgs e)
        {
            Cursor curCur = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            bool _debug = false;
            byte[] returnByte = null;
            //Prep the arguments for the chart call...include our chart name to make sure we send only the
            //associated chart printout.
            string[] sArray = null;
            // The data source name goes first, and ToParams adds the chart's own settings after
            // it.
            sArray = (string[]) new Obridor.Shared.Core.ArrayUtils().ExpandArray(sArray, "datasource="+_datasource.sName);
            sArray = (_vChart != null ? _vChart : _vChartProps.Result()).ToParams(sArray);
            Obridor.iShareData.Lib.iShareDataChart ic = new Obridor.iShareData.Lib.iShareDataChart();
            string sResult = ic.DoChart(ref _debug, sArray, ref returnByte);
            // A non-empty result is shown as the message and no image is loaded. An empty one
            // means returnByte holds the image bytes.
            if (sResult.Length > 0)
            {
                labelMessage.Text = sResult;
            }
            else
            {
                labelMessage.Text = string.Empty;

                //Change the byte array to a Bitmap and load it into the picturebox
                MemoryStream bufMem = new MemoryStream(returnByte);
                // A Bitmap built from a stream needs that stream open for its whole life, so
                // bufMem must not be disposed while the image is shown.
                Bitmap bm = new Bitmap(bufMem);
                pboxSample.Image = bm;

            }
            Cursor.Current = curCur;
        }


        /// <summary>
        /// Event Handler: txtboxChartName_Enter
        /// Records the 'original' chart name to allow validation later
        /// </summary>
        private void txtboxChartName_Enter(object sender, System.EventArgs e)
        {
            // Validating compares against this value and restores it when a new name is rejected,
            // so it is taken on Enter, before any typing, as well as when a chart is shown or renamed.
            _sOriginalName = txtboxChartName.Text;
        }


        /// <summary>
        /// Event Handler: txtboxChartName_TextChanged
        /// </summary>
        private void txtboxChartName_TextChanged(object sender, System.EventArgs e)
        {
            // Text set by code while IgnoreChanges is true does not mark the form dirty.
            if (!IgnoreChanges)
            {
                this.SetDirtyTag();
            }
        }

        /// <summary>
        /// Event Handler: txtboxChartName_Validating
        /// </summary>
        private void txtboxChartName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(!IgnoreChanges)
            {
                bool ok = true;
                // An unchanged name skips the checks. Otherwise the loop below would find the
                // chart's own name and reject it.
                if (_sOriginalName != txtboxChartName.Text)
                {
                    if (txtboxChartName.Text == string.Empty)
                    {
                        Obridor.Shared.Core.AutoMessageBox.Show(this, "The chart name cannot be blank", "Duplicate Chart Name", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        // Cancelling keeps focus in the text box, and the text is put back to the
                        // name it had on entry.
                        e.Cancel = true;
                        txtboxChartName.Text = _sOriginalName;
                        txtboxChartName.SelectAll();
                        ok = false;
                    }
                    else
                    {
                        foreach (Obridor.iShareData.Lib.ViewChartDefinition viewchart in _datasource.viewCharts)
                        {
                            if (txtboxChartName.Text == viewchart.Name)
                            {
                                Obridor.Shared.Core.AutoMessageBox.Show(this, "Another chart alread has this name", "Duplicate Chart Name", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                e.Cancel = true;
                                txtboxChartName.Text = _sOriginalName;
                                txtboxChartName.SelectAll();
                                ok = false;
                                break;
                            }
                        }
                    }
                }
                // Also reached when the name is unchanged, in which case the tree node and the
                // chart are given the same text again.
                if (ok)
                {
                    // OK, change the tree text
                    tnSelected.Text = txtboxChartName.Text;

                    // We have allowed a specific chart to change its name,
                    // so the chart definition takes the new name too
                    _vChart.Name = txtboxChartName.Text;
                    _sOriginalName = txtboxChartName.Text;
                }

            }

        }

        #endregion

    }
}
