using System;
using System.Collections.Generic;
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
	/// Summary description for FormLocation.
	/// </summary>
	public class FormLocation : FormBase
	{
		private Label  lblDisplayName;
		private PictureBox pictureBox4;
		private GroupBox grpboxSeperator;
		private GroupBox grpboxLocation;
		private Label lblLocationId;
		private TextBox tbLocationId;
		private Label lblLocationName;
		private Label lblUniqueId;
		private Label lblGeography;
		private Label lblDistance;
		private CheckBox cbActive;
		private TextBox tbLocationName;
		private TextBox tbUniqueId;
		private TextBox tbGeography;
		private TextBox tbDistance;
		private GroupBox grpboxLayerGroups;
		private ListBox lbLayerGroups;
		private Button btnEdit;
		private Button btnSave;
		private Button btnDelete;
		private Button btnSelect;
		private System.ComponentModel.Container components = null;

		private static readonly ILog logger = LogManager.GetLogger("Obridor.MyAlerts.Studio");

		/// <summary>
		/// Set by FillInForm from the selected tree node. Every handler below reads it, so none of
		/// them may run before the form has been filled.
		/// </summary>
		private LocationDefinition _locDef = null;
		private Studio _studio = null;
		/// <summary>
		/// Set by tbDistance_KeyDown and read by tbDistance_KeyPress, which WinForms raises after
		/// KeyDown for the same keystroke.
		/// </summary>
		private bool _bNumberKey = false;

		public FormLocation()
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
				if( components != null )
					components.Dispose();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormLocation));
			this.lblDisplayName = new System.Windows.Forms.Label();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.grpboxLocation = new System.Windows.Forms.GroupBox();
			this.btnEdit = new System.Windows.Forms.Button();
			this.cbActive = new System.Windows.Forms.CheckBox();
			this.tbLocationName = new System.Windows.Forms.TextBox();
			this.lblLocationName = new System.Windows.Forms.Label();
			this.tbLocationId = new System.Windows.Forms.TextBox();
			this.lblLocationId = new System.Windows.Forms.Label();
			this.tbUniqueId = new System.Windows.Forms.TextBox();
			this.lblUniqueId = new System.Windows.Forms.Label();
			this.tbGeography = new System.Windows.Forms.TextBox();
			this.lblGeography = new System.Windows.Forms.Label();
			this.tbDistance = new System.Windows.Forms.TextBox();
			this.lblDistance = new System.Windows.Forms.Label();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.grpboxSeperator = new System.Windows.Forms.GroupBox();
			this.grpboxLayerGroups = new System.Windows.Forms.GroupBox();
			this.lbLayerGroups = new System.Windows.Forms.ListBox();
			this.btnSelect = new System.Windows.Forms.Button();
			this.grpboxLocation.SuspendLayout();
			this.grpboxLayerGroups.SuspendLayout();
			this.SuspendLayout();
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
			this.lblDisplayName.Text = "xxx > xxx";
			this.lblDisplayName.UseMnemonic = false;
			// 
			// pictureBox4
			// 
			this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
			this.pictureBox4.Location = new System.Drawing.Point(8, 8);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(32, 32);
			this.pictureBox4.TabIndex = 5;
			this.pictureBox4.TabStop = false;
			// 
			// grpboxLocation
			// 
			this.grpboxLocation.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.grpboxLocation.Controls.Add(this.btnEdit);
			this.grpboxLocation.Controls.Add(this.cbActive);
			this.grpboxLocation.Controls.Add(this.tbLocationName);
			this.grpboxLocation.Controls.Add(this.lblLocationName);
			this.grpboxLocation.Controls.Add(this.tbLocationId);
			this.grpboxLocation.Controls.Add(this.lblLocationId);
			this.grpboxLocation.Controls.Add(this.tbUniqueId);
			this.grpboxLocation.Controls.Add(this.lblUniqueId);
			this.grpboxLocation.Controls.Add(this.tbGeography);
			this.grpboxLocation.Controls.Add(this.lblGeography);
			this.grpboxLocation.Controls.Add(this.tbDistance);
			this.grpboxLocation.Controls.Add(this.lblDistance);
			this.grpboxLocation.Controls.Add(this.btnSave);
			this.grpboxLocation.Controls.Add(this.btnDelete);
			this.grpboxLocation.Location = new System.Drawing.Point(12, 56);
			this.grpboxLocation.Name = "grpboxLocation";
			this.grpboxLocation.Size = new System.Drawing.Size(676, 172);
			this.grpboxLocation.TabIndex = 2;
			this.grpboxLocation.TabStop = false;
			this.grpboxLocation.Text = "Location Details";
			// 
			// btnEdit
			// 
			this.btnEdit.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnEdit.Location = new System.Drawing.Point(228, 140);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(68, 23);
			this.btnEdit.TabIndex = 11;
			this.btnEdit.Text = "Edit";
			this.btnEdit.Click+=new EventHandler(btnEdit_Click);
			// 
			// cbActive
			// 
			this.cbActive.Enabled = false;
			this.cbActive.Location = new System.Drawing.Point(8, 136);
			this.cbActive.Name = "cbActive";
			this.cbActive.Size = new System.Drawing.Size(140, 32);
			this.cbActive.TabIndex = 10;
			this.cbActive.Text = "Whether this location is currently active";
			this.cbActive.CheckedChanged+=new EventHandler(cbActive_CheckedChanged);
			// 
			// tbLocationName
			// 
			this.tbLocationName.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.tbLocationName.Location = new System.Drawing.Point(84, 40);
			this.tbLocationName.Name = "tbLocationName";
			this.tbLocationName.ReadOnly = true;
			this.tbLocationName.Size = new System.Drawing.Size(588, 20);
			this.tbLocationName.TabIndex = 3;
			this.tbLocationName.Text = "";
			this.tbLocationName.TextChanged+=new EventHandler(tbLocationName_TextChanged);
			// 
			// lblLocationName
			// 
			this.lblLocationName.Location = new System.Drawing.Point(8, 42);
			this.lblLocationName.Name = "lblLocationName";
			this.lblLocationName.Size = new System.Drawing.Size(68, 16);
			this.lblLocationName.TabIndex = 2;
			this.lblLocationName.Text = "Name:";
			// 
			// tbLocationId
			// 
			this.tbLocationId.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.tbLocationId.Location = new System.Drawing.Point(84, 16);
			this.tbLocationId.Name = "tbLocationId";
			this.tbLocationId.ReadOnly = true;
			this.tbLocationId.Size = new System.Drawing.Size(588, 20);
			this.tbLocationId.TabIndex = 1;
			this.tbLocationId.Text = "";
			// 
			// lblLocationId
			// 
			this.lblLocationId.Location = new System.Drawing.Point(8, 18);
			this.lblLocationId.Name = "lblLocationId";
			this.lblLocationId.Size = new System.Drawing.Size(68, 16);
			this.lblLocationId.TabIndex = 0;
			this.lblLocationId.Text = "Id:";
			// 
			// tbUniqueId
			// 
			this.tbUniqueId.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.tbUniqueId.Location = new System.Drawing.Point(84, 64);
			this.tbUniqueId.Name = "tbUniqueId";
			this.tbUniqueId.ReadOnly = true;
			this.tbUniqueId.Size = new System.Drawing.Size(588, 20);
			this.tbUniqueId.TabIndex = 5;
			this.tbUniqueId.Text = "";
			// 
			// lblUniqueId
			// 
			this.lblUniqueId.Location = new System.Drawing.Point(8, 66);
			this.lblUniqueId.Name = "lblUniqueId";
			this.lblUniqueId.Size = new System.Drawing.Size(68, 16);
			this.lblUniqueId.TabIndex = 4;
			this.lblUniqueId.Text = "UPRN:";
			// 
			// tbGeography
			// 
			this.tbGeography.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.tbGeography.Location = new System.Drawing.Point(84, 88);
			this.tbGeography.Name = "tbGeography";
			this.tbGeography.ReadOnly = true;
			this.tbGeography.Size = new System.Drawing.Size(588, 20);
			this.tbGeography.TabIndex = 7;
			this.tbGeography.Text = "";
			// 
			// lblGeography
			// 
			this.lblGeography.Location = new System.Drawing.Point(8, 90);
			this.lblGeography.Name = "lblGeography";
			this.lblGeography.Size = new System.Drawing.Size(68, 16);
			this.lblGeography.TabIndex = 6;
			this.lblGeography.Text = "Geography:";
			// 
			// tbDistance
			// 
			this.tbDistance.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.tbDistance.Location = new System.Drawing.Point(84, 112);
			this.tbDistance.Name = "tbDistance";
			this.tbDistance.ReadOnly = true;
			this.tbDistance.Size = new System.Drawing.Size(588, 20);
			this.tbDistance.TabIndex = 9;
			this.tbDistance.Text = "";
			this.tbDistance.KeyDown+=new KeyEventHandler(tbDistance_KeyDown);
			this.tbDistance.KeyPress+=new KeyPressEventHandler(tbDistance_KeyPress);
			this.tbDistance.TextChanged+=new EventHandler(tbDistance_TextChanged);
			// 
			// lblDistance
			// 
			this.lblDistance.Location = new System.Drawing.Point(8, 114);
			this.lblDistance.Name = "lblDistance";
			this.lblDistance.Size = new System.Drawing.Size(68, 16);
			this.lblDistance.TabIndex = 8;
			this.lblDistance.Text = "Alert radius:";
			// 
			// btnSave
			// 
			this.btnSave.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnSave.Location = new System.Drawing.Point(304, 140);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(68, 23);
			this.btnSave.TabIndex = 12;
			this.btnSave.Text = "Save";
			this.btnSave.Click+=new EventHandler(btnSave_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnDelete.Location = new System.Drawing.Point(380, 140);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(68, 23);
			this.btnDelete.TabIndex = 13;
			this.btnDelete.Text = "Delete";
			this.btnDelete.Click+=new EventHandler(btnDelete_Click);
			// 
			// grpboxSeperator
			// 
			this.grpboxSeperator.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.grpboxSeperator.Location = new System.Drawing.Point(12, 44);
			this.grpboxSeperator.Name = "grpboxSeperator";
			this.grpboxSeperator.Size = new System.Drawing.Size(678, 4);
			this.grpboxSeperator.TabIndex = 1;
			this.grpboxSeperator.TabStop = false;
			// 
			// grpboxLayerGroups
			// 
			this.grpboxLayerGroups.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.grpboxLayerGroups.Controls.Add(this.lbLayerGroups);
			this.grpboxLayerGroups.Controls.Add(this.btnSelect);
			this.grpboxLayerGroups.Location = new System.Drawing.Point(12, 228);
			this.grpboxLayerGroups.Name = "grpboxLayerGroups";
			this.grpboxLayerGroups.Size = new System.Drawing.Size(676, 212);
			this.grpboxLayerGroups.TabIndex = 3;
			this.grpboxLayerGroups.TabStop = false;
			this.grpboxLayerGroups.Text = "Layer Groups for this location";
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
			// btnSelect
			// 
			this.btnSelect.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnSelect.Location = new System.Drawing.Point(304, 180);
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.Size = new System.Drawing.Size(68, 23);
			this.btnSelect.TabIndex = 1;
			this.btnSelect.Text = "Select";
			this.btnSelect.Visible = false;
			this.btnSelect.Click+=new EventHandler(btnSelect_Click);
			// 
			// FormLocation
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(692, 461);
			this.Controls.Add(this.grpboxLayerGroups);
			this.Controls.Add(this.grpboxLocation);
			this.Controls.Add(this.lblDisplayName);
			this.Controls.Add(this.pictureBox4);
			this.Controls.Add(this.grpboxSeperator);
			this.Name = "FormLocation";
			this.Text = "FormLocation";
			this.grpboxLocation.ResumeLayout(false);
			this.grpboxLayerGroups.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Initialises display to an empty form
		/// </summary>
		public override void Initialise()
		{
			// Suppresses the change handlers while the fields are cleared, so clearing neither
			// marks the item dirty nor alters the user's active-location count.
			IgnoreChanges = true;
			tbLocationId.Text = string.Empty;
			tbLocationName.Text = string.Empty;
			tbUniqueId.Text = string.Empty;
			tbGeography.Text = string.Empty;
			tbDistance.Text = string.Empty;
			cbActive.Checked = false;
			// FillInLayerGroups only appends, so the list must be cleared here before another
			// location is shown.
			lbLayerGroups.Items.Clear();
			ResetEditableControls();
			IgnoreChanges = false;
		}

		/// <summary>
		/// Populates the form with the values from the selected node
		/// </summary>
		public bool FillInForm(Studio studio)
		{
			bool bSuccess = true;

			IgnoreChanges = true;
			// Requires the selected node's Tag to be a StudioTreeNode whose own Tag is a
			// LocationDefinition; anything else throws an InvalidCastException.
			_locDef = (LocationDefinition)((StudioTreeNode)SelectedNode.Tag).Tag;

			tbLocationId.Text = _locDef.uld.LocationId;
			tbLocationName.Text = _locDef.uld.LocationName;
			tbUniqueId.Text = _locDef.uld.UniqueId;
			tbGeography.Text = _locDef.uld.Geography;
			tbDistance.Text = _locDef.uld.Distance.ToString();
			cbActive.Checked = _locDef.uld.Active;
			// Must be assigned before FillInLayerGroups, which reads the client id and session key
			// from it.
			_studio = studio;
			FillInLayerGroups();
			RefreshDisplay();

			IgnoreChanges = false;
			return bSuccess;
		}

		/// <summary>
		/// Set display details to current node property data
		/// </summary>
		public override void RefreshDisplay()
		{
			lblDisplayName.Text = _locDef.UserName + " > " + SelectedNode.Text;
		}

		/// <summary>
		/// Override called when a save of data has been done
		/// </summary>
		public override void SaveDone()
		{
			ResetEditableControls();
		}
			#endregion

		/// <summary>
		/// Retrieves subscriptions for this location and adds them to the ListBox
		/// </summary>
		private void FillInLayerGroups()
		{
			Obridor.MyAlerts.UserManager.UserManagerStructures.LayerGroupResult result = new UserConfiguration().GetUserLayerGroups(
				_studio.MyAlertsClientId, _studio.MyAlertsSessionKey, _locDef.UserId, _locDef.uld.LocationId);

			// On failure the list is left as it was and the rest of the form is still shown.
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
				lbLayerGroups.Items.Add(ud.LayerGroupName);
			}
		}

		/// <summary>
		/// Enables editing for the location name, radius and active flag
		/// </summary>
		private void btnEdit_Click(object sender, EventArgs e)
		{
			tbLocationName.ReadOnly = false;
			tbDistance.ReadOnly = false;
			cbActive.Enabled = true;

			// Save stays disabled until a field actually changes, at which point SetMyDirtyTag
			// enables it.
			btnEdit.Enabled = false;
			btnDelete.Enabled = false;
			btnSave.Enabled = false;
		}

		/// <summary>
		/// Saves the information for this location
		/// </summary>
		private void btnSave_Click(object sender, EventArgs e)
		{
			_studio.SaveLocation(_locDef);
			SetDirtyTag(false);
			ResetEditableControls();
		}

		/// <summary>
		/// Deletes the location
		/// </summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			TreeNode pnode;

			string strCaption = "This will permenantly remove this location for this user in MyAlerts.";
			strCaption += "\n\nAre you sure that this is what you wish to do?";
			if (MessageBox.Show(this, strCaption, "Delete MyAlerts User Location", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				if (DeleteLocation())
				{
					// Remove location from user node and locations collection
					if (_locDef.uld.Active)
					{
						// Uses the current Active value, which the checkbox handler may already
						// have changed and counted, so the two counters stay in step.
						_locDef.userDef.NumActiveLocations--;
					}
					_locDef.userDef.NumLocations--;
					_studio.Locations.Delete(_locDef);

					// Redisplay the parent node and remove this node from the treeview
					pnode = SelectedNode.Parent;
					// The parent is read first because a removed node no longer has a parent or
					// tree view.
					SelectedNode.Remove();
					pnode.TreeView.SelectedNode = pnode;
				}
			}
		}

		/// <summary>
		/// Opens a form to choose from available layer groups for this location
		/// </summary>
		private void btnSelect_Click(object sender, EventArgs e)
		{
			FormLayerGroups form = new FormLayerGroups();

			form.LocationName = tbLocationName.Text;
			form.ShowDialog();
		}

		/// <summary>
		/// Goes through all editable controls and resets the enabled and readOnly flags
		/// and enables/disables buttons as appropriate
		/// </summary>
		private void ResetEditableControls()
		{
			tbLocationName.ReadOnly = true;
			tbDistance.ReadOnly = true;
			cbActive.Enabled = false;

			btnEdit.Enabled = true;
			btnDelete.Enabled = true;
			btnSave.Enabled = false;
		}

		/// <summary>
		/// Set the dirty tag, and the save button so that this item saves when it
		/// is changed.
		/// </summary>
		private void SetMyDirtyTag()
		{
			btnSave.Enabled = true;
			SetDirtyTag(true);
		}

		/// <summary>
		/// Calls the MyAlerts service to remove the location
		/// </summary>
		private bool DeleteLocation()
		{
			bool bSuccess = true;

			DatabaseWriteResult result = new UserConfiguration().DeleteLocation(_studio.MyAlertsClientId, _studio.MyAlertsSessionKey,
				_locDef.UserId, _locDef.uld.LocationId);

			if (!result.Success)
			{
				logger.Error("Deleting user location" + _locDef.uld.LocationId + ": " + result.Error.Code + ", " + result.Error.Description);
				AutoMessageBox.Show(
					"Error whilst deleting user location '" + _locDef.uld.LocationId + "': "
					+ result.Error.Code + "\n\n" + result.Error.Description,
					"Deleting User",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				bSuccess = false;
			}
			return bSuccess;

		}

		/// <summary>
		/// The location name has been changed.
		/// </summary>
		private void tbLocationName_TextChanged(object sender, EventArgs e)
		{
			if (!IgnoreChanges)
			{
				_locDef.uld.LocationName = tbLocationName.Text;
				_locDef.Changes = true;
				SetMyDirtyTag();
			}
		}

		/// <summary>
		/// The Active checkbox has been changed.
		/// </summary>
		private void cbActive_CheckedChanged(object sender, EventArgs e)
		{
			if (!IgnoreChanges)
			{
				_locDef.uld.Active = cbActive.Checked;
				_locDef.Changes = true;
				// The count moves with every toggle, so checking and then unchecking before a save
				// returns NumActiveLocations to its starting value.
				if (cbActive.Checked)
				{
					_locDef.userDef.NumActiveLocations++;
				}
				else
				{
					_locDef.userDef.NumActiveLocations--;
				}
				SetMyDirtyTag();
			}
		}

		/// <summary>
		/// The distance has been changed.
		/// </summary>
		private void tbDistance_TextChanged(object sender, EventArgs e)
		{
			if (!IgnoreChanges)
			{
				if (tbDistance.Text.Length > 0)
				{
					// Key filtering lets through only digits, Backspace and Delete, but shifted keys
					// or pasted text can still leave non-numeric text, which is not stored; for
					// example "250" is stored as 250.0.
					double dDistance;
					if (!double.TryParse(tbDistance.Text, out dDistance))
					{
						return;
					}
					_locDef.uld.Distance = dDistance;
				}
				else
				{
					// An emptied box is stored as a radius of 0.
					_locDef.uld.Distance = 0;
				}

				_locDef.Changes = true;
				SetMyDirtyTag();
			}
		}

		/// <summary>
		/// Ensures that only numeric entries are handled by the textbox
		/// </summary>
		private void tbDistance_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Swallowing the character here, rather than in KeyDown, is what stops it from
			// reaching the text box.
			if (!_bNumberKey)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Ensures that only numeric entries are handled by the textbox
		/// </summary>
		private void tbDistance_KeyDown(object sender, KeyEventArgs e)
		{
			_bNumberKey = true;
			if ((e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)
				|| (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)
				|| (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete))
			{
				_bNumberKey = true;
			}
			else
			{
				_bNumberKey = false;
			}
		}
	}
}
