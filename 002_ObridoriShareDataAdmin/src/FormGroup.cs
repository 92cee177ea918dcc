using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Obridor.Shared.Core;
using Obridor.iShareData.Lib;

namespace Obridor.iShareData.Admin
{
	public class FormGroup : FormAdminBase
	{
		#region Controls
		private System.Windows.Forms.PictureBox pbox1;
		private System.Windows.Forms.Label lblMain;
		private System.Windows.Forms.GroupBox grpboxGroup;
		private System.Windows.Forms.Label lblGroupName;
		private System.Windows.Forms.TextBox tbGroupName;
		#endregion
		 
		private System.ComponentModel.Container components = null;

		private iShareDataConfig _isdc = null;
		private int _iIndex;
		private string _sOriginalName = string.Empty;

		#region Initialisation
		public FormGroup()
		{
			InitializeComponent();
		}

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

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormGroup));
			this.pbox1 = new System.Windows.Forms.PictureBox();
			this.lblMain = new System.Windows.Forms.Label();
			this.grpboxGroup = new System.Windows.Forms.GroupBox();
			this.tbGroupName = new System.Windows.Forms.TextBox();
			this.lblGroupName = new System.Windows.Forms.Label();
			this.grpboxGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// pbox1
			// 
			this.pbox1.Image = ((System.Drawing.Image)(resources.GetObject("pbox1.Image")));
			this.pbox1.Location = new System.Drawing.Point(8, 8);
			this.pbox1.Name = "pbox1";
			this.pbox1.Size = new System.Drawing.Size(32, 32);
			this.pbox1.TabIndex = 25;
			this.pbox1.TabStop = false;
			// 
			// lblMain
			// 
			this.lblMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMain.Location = new System.Drawing.Point(48, 8);
			this.lblMain.Name = "lblMain";
			this.lblMain.Size = new System.Drawing.Size(836, 32);
			this.lblMain.TabIndex = 24;
			this.lblMain.Text = "Data Share Grouping";
			// 
			// grpboxGroup
			// 
			this.grpboxGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.grpboxGroup.Controls.Add(this.tbGroupName);
			this.grpboxGroup.Controls.Add(this.lblGroupName);
			this.grpboxGroup.Location = new System.Drawing.Point(8, 48);
			this.grpboxGroup.Name = "grpboxGroup";
			this.grpboxGroup.Size = new System.Drawing.Size(880, 48);
			this.grpboxGroup.TabIndex = 26;
			this.grpboxGroup.TabStop = false;
			this.grpboxGroup.Text = "Group Settings";
			// 
			// tbGroupName
			// 
			this.tbGroupName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.tbGroupName.Location = new System.Drawing.Point(84, 16);
			this.tbGroupName.Name = "tbGroupName";
			this.tbGroupName.Size = new System.Drawing.Size(788, 20);
			this.tbGroupName.TabIndex = 1;
			this.tbGroupName.Text = "";
			this.tbGroupName.Validating += new System.ComponentModel.CancelEventHandler(this.tbGroupName_Validating);
			this.tbGroupName.TextChanged += new System.EventHandler(this.tbGroupName_TextChanged);
			this.tbGroupName.Enter += new System.EventHandler(this.tbGroupName_Enter);
			// 
			// lblGroupName
			// 
			this.lblGroupName.Location = new System.Drawing.Point(8, 20);
			this.lblGroupName.Name = "lblGroupName";
			this.lblGroupName.Size = new System.Drawing.Size(72, 16);
			this.lblGroupName.TabIndex = 0;
			this.lblGroupName.Text = "Group Name:";
			// 
			// FormGroup
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(894, 475);
			this.ControlBox = false;
			this.Controls.Add(this.grpboxGroup);
			this.Controls.Add(this.pbox1);
			this.Controls.Add(this.lblMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "FormGroup";
			this.Text = "FormGroup";
			this.grpboxGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public void InitializeForm()
		{
			// Programmatic text changes must not mark the form dirty.
			IgnoreChanges = true;

			tbGroupName.Text = string.Empty;

			IgnoreChanges = false;
		}

		public void FillInForm(iShareDataConfig isdc)
		{
			IgnoreChanges = true;

			_isdc = isdc;

			tbGroupName.Text = tnSelected.Text;

			//We'll need this later, saves working out a new one all the time
			_iIndex = 0;
			// Position of the first entry equal to the selected node's text, used when the rename
			// is written back.
			foreach (string s in _isdc.isdGroups)
			{
				if (s == tnSelected.Text)
				{
					break;
				}
				_iIndex++;
			}

			IgnoreChanges = false;
		}

		private void tbGroupName_Enter(object sender, System.EventArgs e)
		{
			_sOriginalName = tbGroupName.Text;
		}

		private void tbGroupName_TextChanged(object sender, System.EventArgs e)
		{
			if (!IgnoreChanges)
			{
				SetDirtyTag();
			}
		}

		private void tbGroupName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!IgnoreChanges)
			{
				//Make sure that the name is still valid
				bool bOK = true;

				//Name will be changed
				if (_sOriginalName != tbGroupName.Text)
				{
					if (tbGroupName.Text.Length == 0)
					{
						AutoMessageBox.Show(this, "The group name cannot be blank", "Error in Group Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						// Cancelling keeps focus in the box, and the original name is put back.
						e.Cancel = true;
						tbGroupName.Text = _sOriginalName;
						tbGroupName.SelectAll();
						bOK = false;
					}
					else
					{
						// The group's own entry cannot match here, because the text already
						// differs from the original name; the comparison is case-sensitive.
						foreach (string s in _isdc.isdGroups)
						{
							if (s == tbGroupName.Text)
							{
								AutoMessageBox.Show(this, "Another group alread has this name", "Error in Group Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								e.Cancel = true;
								tbGroupName.Text = _sOriginalName;
								tbGroupName.SelectAll();
								bOK = false;
								break;
							}
						}
					}

					if (bOK)
					{
						tnSelected.Text = tbGroupName.Text;
						_isdc.isdGroups[_iIndex] = tbGroupName.Text;

						//lets switch all the members
						foreach (iShareDataSource isds in _isdc.iShareDataSources)
						{
							// Members are found by the old name, so _sOriginalName must still hold
							// it at this point.
							if (isds.sGroupName == _sOriginalName)
							{
								isds.sGroupName = tbGroupName.Text;
							}
						}

						if (CallingForm.WarnOnGroups)
						{
							FormSaveAndRefresh frm = new FormSaveAndRefresh();
							DialogResult drOne = frm.ShowDialog(this);
							// The opt-out is kept whichever button was pressed.
							if (!frm.ShowAgain)
							{
								CallingForm.WarnOnGroups = false;
							}
							if (drOne == DialogResult.Yes)
							{
								CallingForm.SaveAndRefresh();
							}
						}
					}
				}
			}
		}

	}
}
