using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obridor.iShareData.Admin
{
	/// <summary>
	/// User interface only to allow user to arrange and maintain groups of data source / views.
	/// </summary>
	public class EditGroups : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lbGroups;
		private System.Windows.Forms.GroupBox grpboxGroups;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnEdit;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Record if any changes have been made to the select box. This 
        /// allows us to decide if we need to do any refreshing.
        /// </summary>
        private bool _bChanges;

        /// <summary>
        /// Passed in list of existing data sources definitions
        /// </summary>
        public Obridor.iShareData.Lib.iShareDataSourceCollection _iShareDataSources;

		public EditGroups()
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EditGroups));
            this.btnAdd = new System.Windows.Forms.Button();
            this.lbGroups = new System.Windows.Forms.ListBox();
            this.grpboxGroups = new System.Windows.Forms.GroupBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.grpboxGroups.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnAdd
            // 
            this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAdd.ForeColor = System.Drawing.SystemColors.Control;
            this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
            this.btnAdd.Location = new System.Drawing.Point(328, 16);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(22, 22);
            this.btnAdd.TabIndex = 1;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // lbGroups
            // 
            this.lbGroups.Location = new System.Drawing.Point(8, 20);
            this.lbGroups.Name = "lbGroups";
            this.lbGroups.Size = new System.Drawing.Size(300, 225);
            this.lbGroups.TabIndex = 0;
            this.lbGroups.DoubleClick += new System.EventHandler(this.btnEdit_Click);
            this.lbGroups.SelectedIndexChanged += new System.EventHandler(this.lbGroups_SelectedIndexChanged);
            // 
            // grpboxGroups
            // 
            this.grpboxGroups.Controls.Add(this.lbGroups);
            this.grpboxGroups.Location = new System.Drawing.Point(4, 8);
            this.grpboxGroups.Name = "grpboxGroups";
            this.grpboxGroups.Size = new System.Drawing.Size(316, 252);
            this.grpboxGroups.TabIndex = 0;
            this.grpboxGroups.TabStop = false;
            this.grpboxGroups.Text = "Groups";
            // 
            // btnDelete
            // 
            this.btnDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDelete.ForeColor = System.Drawing.SystemColors.Control;
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.Location = new System.Drawing.Point(328, 44);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(22, 22);
            this.btnDelete.TabIndex = 2;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnUp
            // 
            this.btnUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUp.ForeColor = System.Drawing.SystemColors.Control;
            this.btnUp.Image = ((System.Drawing.Image)(resources.GetObject("btnUp.Image")));
            this.btnUp.Location = new System.Drawing.Point(328, 100);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(22, 22);
            this.btnUp.TabIndex = 4;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDown.ForeColor = System.Drawing.SystemColors.Control;
            this.btnDown.Image = ((System.Drawing.Image)(resources.GetObject("btnDown.Image")));
            this.btnDown.Location = new System.Drawing.Point(328, 128);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(22, 22);
            this.btnDown.TabIndex = 5;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(143, 268);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "OK";
            // 
            // btnEdit
            // 
            this.btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnEdit.ForeColor = System.Drawing.SystemColors.Control;
            this.btnEdit.Image = ((System.Drawing.Image)(resources.GetObject("btnEdit.Image")));
            this.btnEdit.Location = new System.Drawing.Point(328, 72);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(22, 22);
            this.btnEdit.TabIndex = 3;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // EditGroups
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(360, 297);
            this.ControlBox = false;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.grpboxGroups);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnEdit);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditGroups";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DataShare Groups";
            this.grpboxGroups.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region Window Get/Set

        /// <summary>
        /// Property: Groups
        /// Get all the group items (excluding the sub-set ones)
        /// </summary>
        public Obridor.iShareData.Lib.iShareDataGroups Groups
        {
            // Built in list order, so moves made with Up and Down set the order of the returned
            // groups.
            get
            {
                Obridor.iShareData.Lib.iShareDataGroups grp = new Obridor.iShareData.Lib.iShareDataGroups();

                for(int i=0; i<lbGroups.Items.Count; i++)
                {
                    grp.Add(lbGroups.Items[i].ToString());
                }

                return grp;
            }
            set
            {
                Obridor.iShareData.Lib.iShareDataGroups arr = value as Obridor.iShareData.Lib.iShareDataGroups;

                lbGroups.Items.Clear();
                if((arr != null) && (arr.Count > 0))
                {
                    foreach(string sGroup in arr)
                    {
                        lbGroups.Items.Add(sGroup);
                    }
                    // Selecting the first entry raises SelectedIndexChanged, which sets the button
                    // states. A null or empty value leaves nothing selected, and the buttons that
                    // need a selection are disabled.
                    lbGroups.SelectedIndex = 0;
                }
                else
                {
                    lbGroups_SelectedIndexChanged(lbGroups, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Set the existing data sources
        /// </summary>
        public Obridor.iShareData.Lib.iShareDataSourceCollection iShareDataSources
        {
            set
            {
                _iShareDataSources = value;
            }
        }

        /// <summary>
        /// Property: Changes
        /// Give calling app to understand if any changes have happened to the list box
        /// </summary>
        public bool Changes
        {
            // Set true by any accepted add, rename, delete or move, and never reset by this class.
            get { return _bChanges; }
        }
		#endregion


		/// <summary>
		/// Up and Down are enabled only where a neighbour exists in that direction, because the
		/// move handlers index the neighbour without bounds checks.
		/// </summary>
		private void lbGroups_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int length = lbGroups.Items.Count;
			int index = lbGroups.SelectedIndex;

			if(index == -1)
			{
				btnUp.Enabled = false;
				btnDown.Enabled = false;
				btnDelete.Enabled = false;
				btnEdit.Enabled = false;
			}
			else
			{
				btnDelete.Enabled = true;
				btnEdit.Enabled = true;
				if(index == 0)
				{
					btnUp.Enabled = false;
					btnDown.Enabled = (length > 1);
				}
				else if(index == length-1)
				{
					btnDown.Enabled = false;
					if(length > 1)
					{
						btnUp.Enabled = true;
					}
				}
				else // inbetween
				{
					btnUp.Enabled = true;
					btnDown.Enabled = true;
				}
			}
		}

        /// <summary>
        /// Event: btnAdd_Click
        /// </summary>
        private void btnAdd_Click(object sender, System.EventArgs e)
        {
            Obridor.Shared.Core.ArrayUtils au = new Obridor.Shared.Core.ArrayUtils();
            // Stays null when the list is empty, so Existing then receives null.
            string[] arrField = null;
            //Create an array of all existing group names
            for(int i=0; i<lbGroups.Items.Count; i++)
            {
                arrField = (string[]) au.ExpandArray(arrField,lbGroups.Items[i]);
            }
            //Open a dialog box and pass the array of group names to it
            //If the user accepts this new name, add it to the existing list
            AddGroup dlgAddGrp = new AddGroup();
            dlgAddGrp.Existing = arrField;
            if(dlgAddGrp.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                // New groups are appended at the end. Their position only changes through Up and
                // Down.
                lbGroups.Items.Add(dlgAddGrp.NewGroupName);
                btnDown.Enabled = (lbGroups.SelectedIndex != -1);
                _bChanges = true;
            }
            dlgAddGrp.Dispose();
        }

        /// <summary>
        /// Event: btnDelete_Click
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            if (lbGroups.SelectedIndex == -1)
            {
                return;
            }
            // The name is read before RemoveAt because afterwards the selected index points at a
            // different entry. It is needed below to clear matching group references.
            string sToDelete = lbGroups.Items[lbGroups.SelectedIndex].ToString();
            lbGroups.Items.RemoveAt(lbGroups.SelectedIndex);
            if(lbGroups.Items.Count > 0)
            {
                //Set the index to the first item in the list
                lbGroups.SelectedIndex = 0;
            }
            else
            {
                btnDelete.Enabled = false;
                btnEdit.Enabled = false;
            }
            //The existing sources need to have their references to this 
            //Group Name deleted - so just set any that match to 'blank'
            foreach(Obridor.iShareData.Lib.iShareDataSource ds in _iShareDataSources)
            {
                if(ds.sGroupName == sToDelete)
                {
                    ds.sGroupName = String.Empty;
                }
            }
            _bChanges = true;
        }

        /// <summary>
        /// Event: btnEdit_Click
        /// </summary>
        private void btnEdit_Click(object sender, System.EventArgs e)
        {
            if (lbGroups.SelectedIndex == -1)
            {
                return;
            }
            string[] arrField = null;
            int indexOfExisting = lbGroups.SelectedIndex;
            // Kept so that data sources still using the old name can be moved to the new one once
            // the dialog is accepted.
            string sOriginalName = lbGroups.Items[indexOfExisting].ToString();
            //Create an array of all existing group names
            for(int iI=0; iI<lbGroups.Items.Count; iI++)
            {
                // The entry being edited is left out, so its own current name is not among the
                // names passed as existing.
                if(iI != indexOfExisting)
                {
                    arrField = (string[]) new Obridor.Shared.Core.ArrayUtils().ExpandArray(arrField,lbGroups.Items[iI]);
                }
            }
            //Open a dialog box and pass the array of group names to it
            //If the user accepts this new name, add it to the existing list
            AddGroup dlgAddGrp = new AddGroup();
            dlgAddGrp.NewGroupName = lbGroups.Items[indexOfExisting].ToString();
            dlgAddGrp.Existing = arrField;
            if (dlgAddGrp.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                // Replaced in place, so the renamed group keeps its position.
                lbGroups.Items[indexOfExisting] = dlgAddGrp.NewGroupName;
                _bChanges = true;
                //The data sources that were referring to the original name
                //Must now be made to refer to the new name
                foreach (Obridor.iShareData.Lib.iShareDataSource ds in _iShareDataSources)
                {
                    if (ds.sGroupName == sOriginalName)
                    {
                        ds.sGroupName = dlgAddGrp.NewGroupName;
                    }
                }
            }
            dlgAddGrp.Dispose();
        }

        /// <summary>
        /// Event: btnUp_Click
        /// </summary>
        private void btnUp_Click(object sender, System.EventArgs e)
        {
            // Assumes the selection is not the top item. Up is enabled only when the index is
            // above 0, and at index 0 Items[index-1] would throw.
            int index = lbGroups.SelectedIndex;
            string bufAbove = lbGroups.Items[index-1].ToString();
            string bufHighlight = lbGroups.Items[index].ToString();

            lbGroups.Items[index-1] = bufHighlight;
            lbGroups.Items[index] = bufAbove;

            // The selection follows the moved item. For example, moving the entry at index 2 swaps
            // items 1 and 2 and then selects 1.
            lbGroups.SelectedIndex = lbGroups.SelectedIndex - 1;
            _bChanges = true;
        }

        /// <summary>
        /// Event: btnDown_Click
        /// </summary>
        private void btnDown_Click(object sender, System.EventArgs e)
        {
            // Assumes the selection is not the last item. Down is disabled there, and
            // Items[index+1] would run past the end.
            int index = lbGroups.SelectedIndex;
            string bufHighlight = lbGroups.Items[index].ToString();
            string bufBelow = lbGroups.Items[index+1].ToString();

            lbGroups.Items[index] = bufBelow;
            lbGroups.Items[index+1] = bufHighlight;

            lbGroups.SelectedIndex = lbGroups.SelectedIndex + 1;
            _bChanges = true;
        }
    }
}
