using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Obridor.iShareMaps.Studio.Interfaces;

using log4net;
using Obridor.MyAlerts.UserManager;
using Obridor.Shared.DbConnection;

namespace Obridor.MyAlerts.Studio
{
	/// <summary>
	/// Summary description for FormX.
	/// </summary>
	public class FormX : Obridor.MyAlerts.Studio.FormBase
	{
		private System.Windows.Forms.GroupBox grpboxSeperator;
		private System.Windows.Forms.Label lblDisplayName;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.ComponentModel.Container components;

        private static readonly ILog logger = LogManager.GetLogger("Obridor.MyAlerts.Studio");

		public FormX() 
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
			this.grpboxSeperator = new System.Windows.Forms.GroupBox();
			this.lblDisplayName = new System.Windows.Forms.Label();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// grpboxSeperator
			// 
			this.grpboxSeperator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.grpboxSeperator.Location = new System.Drawing.Point(8, 44);
			this.grpboxSeperator.Name = "grpboxSeperator";
			this.grpboxSeperator.Size = new System.Drawing.Size(678, 4);
			this.grpboxSeperator.TabIndex = 7;
			this.grpboxSeperator.TabStop = false;
			// 
			// lblDisplayName
			// 
			this.lblDisplayName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblDisplayName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDisplayName.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblDisplayName.Location = new System.Drawing.Point(48, 12);
			this.lblDisplayName.Name = "lblDisplayName";
			this.lblDisplayName.Size = new System.Drawing.Size(638, 24);
			this.lblDisplayName.TabIndex = 5;
			this.lblDisplayName.Text = "Title";
			this.lblDisplayName.UseMnemonic = false;
			// 
			// pictureBox4
			// 
            this.pictureBox4.Location = new System.Drawing.Point(8, 8);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(32, 32);
			this.pictureBox4.TabIndex = 6;
			this.pictureBox4.TabStop = false;
			// 
			// FormX
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(692, 373);
            this.Controls.Add(this.grpboxSeperator);
            this.Controls.Add(this.lblDisplayName);
            this.Controls.Add(this.pictureBox4);
			this.Name = "FormX";
			this.Text = "FormX";
			this.ResumeLayout(false);

		}
		#endregion

		public override void Initialise()
		{
			IgnoreChanges = true;
			IgnoreChanges = false;
		}

		public void FillInForm(Studio studio)
		{
			// RefreshDisplay runs with IgnoreChanges set, and the flag is cleared only after it
			// returns.
			IgnoreChanges = true;

			RefreshDisplay();

			IgnoreChanges = false;
		}

		public override void RefreshDisplay()
		{
			// The title copies the tree node text as is; UseMnemonic is off, so an ampersand in it
			// shows literally.
			lblDisplayName.Text = SelectedNode.Text;
		}
	}
}
