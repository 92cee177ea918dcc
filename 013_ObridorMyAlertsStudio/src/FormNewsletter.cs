using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using log4net;
using log4net.Config;

using Obridor.Shared.Core;
using Obridor.iShareMaps.Studio.Interfaces;

using Obridor.MyAlerts.UserManager;
using static Obridor.MyAlerts.UserManager.UserManagerStructures;

namespace Obridor.MyAlerts.Studio
{
	/// <summary>
	/// Summary description for FormNewsletter.
	/// </summary>
	public class FormNewsletter : FormBase
	{
		private static readonly ILog logger = LogManager.GetLogger("Obridor.MyAlerts.Studio");

		private GroupBox grpboxSeperator;
		private Label	lblDisplayName;
		private PictureBox pictureBox4;

		private GroupBox grpboxLayerGroups;
		private ListBox lbLayerGroups;
		private Button btnSelect;

		private System.ComponentModel.Container components = null;
		private LocationDefinition _locDef = null;

		public FormNewsletter()
		{
			InitializeComponent();
		}

			#region "Overrides for base"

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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormNewsletter));
			this.grpboxSeperator = new System.Windows.Forms.GroupBox();
			this.lblDisplayName = new System.Windows.Forms.Label();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.grpboxLayerGroups = new System.Windows.Forms.GroupBox();
			this.btnSelect = new System.Windows.Forms.Button();
			this.lbLayerGroups = new System.Windows.Forms.ListBox();
			this.grpboxLayerGroups.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpboxSeperator
			// 
			this.grpboxSeperator.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.grpboxSeperator.Location = new System.Drawing.Point(8, 44);
			this.grpboxSeperator.Name = "grpboxSeperator";
			this.grpboxSeperator.Size = new System.Drawing.Size(678, 4);
			this.grpboxSeperator.TabIndex = 1;
			this.grpboxSeperator.TabStop = false;
			// 
			// lblDisplayName
			// 
			this.lblDisplayName.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lblDisplayName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDisplayName.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold);
			this.lblDisplayName.Location = new System.Drawing.Point(48, 12);
			this.lblDisplayName.Name = "lblDisplayName";
			this.lblDisplayName.Size = new System.Drawing.Size(638, 24);
			this.lblDisplayName.TabIndex = 0;
			this.lblDisplayName.Text = "xxx > Newsletters";
			this.lblDisplayName.UseMnemonic = false;
			// 
			// pictureBox4
			// 
			this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
			this.pictureBox4.Location = new System.Drawing.Point(8, 8);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(32, 32);
			this.pictureBox4.TabIndex = 6;
			this.pictureBox4.TabStop = false;
			// 
			// grpboxLayerGroups
			// 
			this.grpboxLayerGroups.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.grpboxLayerGroups.Controls.Add(this.btnSelect);
			this.grpboxLayerGroups.Controls.Add(this.lbLayerGroups);
			this.grpboxLayerGroups.Location = new System.Drawing.Point(8, 56);
			this.grpboxLayerGroups.Name = "grpboxLayerGroups";
			this.grpboxLayerGroups.Size = new System.Drawing.Size(676, 208);
			this.grpboxLayerGroups.TabIndex = 2;
			this.grpboxLayerGroups.TabStop = false;
			this.grpboxLayerGroups.Text = "Newsletters subscribed to";
			// 
			// btnSelect
			// 
			this.btnSelect.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnSelect.Location = new System.Drawing.Point(301, 180);
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.TabIndex = 1;
			this.btnSelect.Text = "Select";
			this.btnSelect.Visible = false;
			this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
			// 
			// lbLayerGroups
			// 
			this.lbLayerGroups.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lbLayerGroups.Location = new System.Drawing.Point(8, 16);
			this.lbLayerGroups.Name = "lbLayerGroups";
			this.lbLayerGroups.Size = new System.Drawing.Size(660, 160);
			this.lbLayerGroups.Sorted = true;
			this.lbLayerGroups.TabIndex = 0;
			// 
			// FormNewsletter
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(692, 373);
			this.Controls.Add(this.grpboxLayerGroups);
			this.Controls.Add(this.grpboxSeperator);
			this.Controls.Add(this.lblDisplayName);
			this.Controls.Add(this.pictureBox4);
			this.Name = "FormNewsletter";
			this.Text = "FormNewsletter";
			this.grpboxLayerGroups.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Initialises display to an empty form
		/// </summary>
		public override void Initialise()
		{
			IgnoreChanges = true;
			// FillInLayerGroups only appends, so clearing here stops the previous user's
			// newsletters from remaining in the list.
			lbLayerGroups.Items.Clear();
			IgnoreChanges = false;
		}

		/// <summary>
		/// Populates the form with the values from the selected node
		/// </summary>
		public void FillInForm(Studio studio)
		{
			IgnoreChanges = true;
			// Same precondition as FormLocation: the selected node's Tag chain must end in a
			// LocationDefinition.
			_locDef = (LocationDefinition)((StudioTreeNode)SelectedNode.Tag).Tag;

			FillInLayerGroups(studio);
			RefreshDisplay();

			IgnoreChanges = false;
		}

		/// <summary>
		/// Set display details to current node property data
		/// </summary>
		public override void RefreshDisplay()
		{
			lblDisplayName.Text = _locDef.UserName + " > " + SelectedNode.Text;
		}
			#endregion

		/// <summary>
		/// Retrieves newsletter subscriptions for this user and adds them to the ListBox
		/// </summary>
		private void FillInLayerGroups(Studio studio)
		{
			// Queries by user with an empty location id; newsletters are then picked out by map
			// source below.
			Obridor.MyAlerts.UserManager.UserManagerStructures.LayerGroupResult result = new UserConfiguration().GetUserLayerGroups(
				studio.MyAlertsClientId, studio.MyAlertsSessionKey, _locDef.UserId, string.Empty);

			if (!result.Success)
			{
				logger.Error("Getting LayerGroups for " + _locDef.uld.LocationId + ": " + result.Error.Code + ", " + result.Error.Description);
				AutoMessageBox.Show(this,
					"Error getting LayerGroups: " + result.Error.Code + "\n\n" + result.Error.Description,
					"Location LayerGroups",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}

			foreach(UserLayerGroupDefinition ud in result.LayerGroups)
			{
				// Only groups from the "MyNewsletters" map source are listed, and all others are
				// skipped.
				if (ud.MapSourceId == "MyNewsletters")
				{
					foreach (Obridor.iShareData.Lib.NewsletterLayerGroup ld 
						in studio.DataShareObj.Client(null).AvailableNewletters)
					{
						// Names come from the available-newsletter list, matched by LayerGroupId.
						// A subscribed id with no match is not shown, and only the first match is
						// added.
						if (ld.LayerGroupId == ud.LayerGroupId)
						{
							lbLayerGroups.Items.Add(ld.LayerGroupName);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Opens a form to choose from available layer groups for this location
		/// </summary>
		private void btnSelect_Click(object sender, EventArgs e)
		{
			AutoMessageBox.Show("Dialog to choose the layergroups");
		}
	}
}
