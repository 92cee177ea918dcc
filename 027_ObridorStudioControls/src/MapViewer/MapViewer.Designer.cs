using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

using Obridor.Studio.Controls.SplitContainerWithGrip;

namespace Obridor.Studio.Controls.MapViewer
{
	partial class MapViewer
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mapContainer = new Obridor.Studio.Controls.SplitContainerWithGrip.SplitContainerWithGrip();
			this.layerContainer = new System.Windows.Forms.SplitContainer();
			this.layerControl = new System.Windows.Forms.FlowLayoutPanel();
			this.browserPanel = new System.Windows.Forms.Panel();
			this.browserControl = new Obridor.Studio.Controls.Webbrowser.Webbrowser();
			this.mainPanel = new System.Windows.Forms.Panel();
			this.mapContainer.Panel1.SuspendLayout();
			this.mapContainer.Panel2.SuspendLayout();
			this.mapContainer.SuspendLayout();
			this.layerContainer.Panel1.SuspendLayout();
			this.layerContainer.SuspendLayout();
			this.browserPanel.SuspendLayout();
			this.mainPanel.SuspendLayout();
			this.SuspendLayout();
            // 
            // mapContainer
            // 
            this.mapContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mapContainer.Location = new System.Drawing.Point(0, 0);
            this.mapContainer.Name = "mapContainer";
            // 
            // mapContainer.Panel1
            // 
            this.mapContainer.Panel1.Controls.Add(this.layerContainer);
            this.mapContainer.Panel1MinSize = 200;
            // 
            // mapContainer.Panel2
            // 
            this.mapContainer.Panel2.Controls.Add(this.browserPanel);
            this.mapContainer.ShowGrip = true;
            this.mapContainer.Size = new System.Drawing.Size(847, 499);
            this.mapContainer.SplitterDistance = 200;
            this.mapContainer.SplitterWidth = 5;
            this.mapContainer.TabIndex = 1;
            // 
            // layerContainer
            // 
            this.layerContainer.BackColor = System.Drawing.SystemColors.Control;
            this.layerContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layerContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.layerContainer.IsSplitterFixed = true;
            this.layerContainer.Location = new System.Drawing.Point(0, 0);
            this.layerContainer.Name = "layerContainer";
            this.layerContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // layerContainer.Panel1
            // 
            this.layerContainer.Panel1.AutoScroll = true;
            this.layerContainer.Panel1.Controls.Add(this.layerControl);
            this.layerContainer.Panel2Collapsed = true;
            this.layerContainer.Size = new System.Drawing.Size(200, 499);
            this.layerContainer.SplitterDistance = 464;
            this.layerContainer.SplitterWidth = 5;
            this.layerContainer.TabIndex = 3;
            // 
            // layerControl
            // 
            this.layerControl.AutoScroll = true;
            this.layerControl.BackColor = System.Drawing.SystemColors.Control;
            this.layerControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layerControl.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.layerControl.Location = new System.Drawing.Point(0, 0);
            this.layerControl.MinimumSize = new System.Drawing.Size(175, 0);
            this.layerControl.Name = "layerControl";
            this.layerControl.Size = new System.Drawing.Size(200, 499);
            this.layerControl.TabIndex = 0;
            this.layerControl.WrapContents = false;
            // 
            // browserPanel
            // 
            this.browserPanel.Controls.Add(this.browserControl);
            this.browserPanel.Location = new System.Drawing.Point(0, 0);
            this.browserPanel.Name = "browserPanel";
            this.browserPanel.Size = new System.Drawing.Size(642,499);
            this.browserPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browserPanel.TabIndex = 2;
            this.browserPanel.BackColor = System.Drawing.Color.FromArgb(255, 128, 128, 255);
            // 
            // browserControl
            // 
            this.browserControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.browserControl.MinimumSize = new System.Drawing.Size(200, 200);
            this.browserControl.Name = "browserControl";
            this.browserControl.Size = new System.Drawing.Size(638, 495);
            this.browserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browserControl.TabIndex = 1;
            this.browserControl.BackColor = System.Drawing.Color.FromArgb(255, 255, 128, 128);
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.mapContainer);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = "panel1";
            this.mainPanel.Size = new System.Drawing.Size(847, 499);
            this.mainPanel.TabIndex = 3;
            // 
            // MapViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainPanel);
            this.Name = "MapViewer";
            this.Size = new System.Drawing.Size(847, 499);
			this.mapContainer.Panel1.ResumeLayout(false);
			this.mapContainer.Panel2.ResumeLayout(false);
			this.mapContainer.ResumeLayout(false);
			this.layerContainer.Panel1.ResumeLayout(false);
			this.layerContainer.ResumeLayout(false);
			this.browserPanel.ResumeLayout(false);
			this.mainPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private Obridor.Studio.Controls.SplitContainerWithGrip.SplitContainerWithGrip mapContainer;
		private System.Windows.Forms.Panel mainPanel;
		private System.Windows.Forms.FlowLayoutPanel layerControl;
		private System.Windows.Forms.SplitContainer layerContainer;
		private System.Windows.Forms.Panel browserPanel;
		private Obridor.Studio.Controls.Webbrowser.Webbrowser browserControl;
		private BackgroundWorker bgw;

		public string URL
		{
			get
			{
				return _url;
			}
			set
			{
				_url = value;
			}
		}
		private string _url = "";
		private System.Threading.Timer pauseTimer;

		public void GoCallBack(object stateinfo)
		{
			pauseTimer.Dispose();
			Go();
		}
        public void Go()
        {
            if (!string.IsNullOrEmpty(_url))
			{
				browserControl.NavigateTo(_url);
			}
        }

        public void ShowLoading()
		{
			Application.DoEvents();
		}

		public void HideLoading()
		{
			Application.DoEvents();
		}

	}
}
