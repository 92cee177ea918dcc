using System;
using System.Windows.Forms;
using Obridor.Shared.Core;
using Obridor.Shared.MapSource;

namespace Obridor.Roles.Editor
{
    /// <summary>
    /// Lists the roles (Name, Group) of the root config and adds, renames and removes them
    /// through the map sources collection, which also takes a removed role out of the map sources.
    /// </summary>
    public class FormNode : FormBase
    {
        public RolesEditor CallingForm;
        public TreeNode tnSelected;
        public int ActiveNodeIndex = -1;
        public TreeNode nodeRoot;

        internal MapSourcesCollection _mapSources;
        private bool _dirty;

        /// <summary>
        /// The list rows are kept in the same order as _mapSources.Roles, and the handlers use a
        /// row index directly as a role index.
        /// </summary>
        private readonly ListView lvRoles = new ListView();
        private readonly TextBox txtName = new TextBox();
        private readonly TextBox txtGroup = new TextBox();
        private readonly Button btnAdd = new Button();
        private readonly Button btnModify = new Button();
        private readonly Button btnRemove = new Button();

        public FormNode()
        {
            GroupBox gb = new GroupBox { Text = "Roles", Dock = DockStyle.Fill };
            lvRoles.SetBounds(8, 20, 360, 300);
            lvRoles.View = View.Details;
            lvRoles.FullRowSelect = true;
            lvRoles.HideSelection = false;
            lvRoles.MultiSelect = false;
            lvRoles.Columns.Add("Name", 170);
            lvRoles.Columns.Add("Group", 170);
            lvRoles.SelectedIndexChanged += (s, e) =>
            {
                // Deselecting also raises this event; with nothing selected the text boxes keep
                // their last values.
                if (lvRoles.SelectedIndices.Count == 0) return;
                RoleDefinition rd = (RoleDefinition)_mapSources.Roles[lvRoles.SelectedIndices[0]];
                txtName.Text = rd.Name;
                txtGroup.Text = rd.Group;
            };
            gb.Controls.Add(new Label { Text = "Name", Left = 380, Top = 22, Width = 50 });
            gb.Controls.Add(new Label { Text = "Group", Left = 380, Top = 52, Width = 50 });
            txtName.SetBounds(432, 20, 180, 20);
            txtGroup.SetBounds(432, 50, 180, 20);
            btnAdd.SetBounds(432, 84, 75, 23);
            btnAdd.Text = "Add";
            btnAdd.Click += (s, e) => AddRole(txtName.Text.Trim(), txtGroup.Text.Trim());
            btnModify.SetBounds(432, 114, 75, 23);
            btnModify.Text = "Rename";
            // -1 means nothing is selected, and ModifyRole and RemoveRole ignore it.
            btnModify.Click += (s, e) => ModifyRole(lvRoles.SelectedIndices.Count == 0 ? -1 : lvRoles.SelectedIndices[0], txtName.Text.Trim(), txtGroup.Text.Trim());
            btnRemove.SetBounds(432, 144, 75, 23);
            btnRemove.Text = "Remove";
            btnRemove.Click += (s, e) => RemoveRole(lvRoles.SelectedIndices.Count == 0 ? -1 : lvRoles.SelectedIndices[0]);
            gb.Controls.AddRange(new Control[] { lvRoles, txtName, txtGroup, btnAdd, btnModify, btnRemove });
            Controls.Add(gb);
        }

        /// <summary>
        /// Loads the root config and its map sources the first time, as the Studio's Security client user
        /// (as the Map Source Editor does), so role-restricted map sources count in RoleIsInUse.
        /// </summary>
        public void Initialise()
        {
            // Only the first call loads; later calls keep the loaded collection together with its
            // unsaved changes.
            if (_mapSources == null) _mapSources = new MapSourcesCollection(Obridor.Shared.Config.App.Config.Security.ClientUserName, false);
        }

        public void FillInForm(string text)
        {
            // The list is rebuilt in the order of Roles so that row and role indexes stay equal.
            lvRoles.Items.Clear();
            foreach (RoleDefinition rd in _mapSources.Roles)
            {
                lvRoles.Items.Add(new ListViewItem(new[] { rd.Name, rd.Group }));
            }
        }

        internal void AddRole(string name, string group)
        {
            // An empty name or one already listed is refused. The match is exact and
            // case-sensitive, so names that differ only in case are both allowed.
            if (name.Length == 0 || IndexOf(name) >= 0)
            {
                AutoMessageBox.Show(this, "Enter a role name that is not in the list.", "Roles", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            RoleDefinition rd = new RoleDefinition { Name = name, Group = group };
            _mapSources.InsertNewRole(rd);
            _mapSources.Roles.Add(rd);
            Changed();
        }

        internal void ModifyRole(int index, string name, string group)
        {
            // Keeping the role's own name, to change only its group, is allowed; a name held by
            // another role is ignored without a message.
            if (index < 0 || name.Length == 0 || (IndexOf(name) >= 0 && IndexOf(name) != index)) return;
            // The collection is called while Roles[index] still holds the old name and group.
            _mapSources.ModifyRole(index, name, group);
            RoleDefinition rd = (RoleDefinition)_mapSources.Roles[index];
            rd.Name = name;
            rd.Group = group;
            Changed();
        }

        /// <summary>
        /// A role the map sources use is removed from them too, once the user agrees.
        /// </summary>
        internal void RemoveRole(int index)
        {
            if (index < 0) return;
            string name = ((RoleDefinition)_mapSources.Roles[index]).Name;
            // A role no map source uses is removed without asking; a role in use is removed only
            // after Yes.
            if (_mapSources.RoleIsInUse(name) &&
                AutoMessageBox.Show(this, string.Format("The role '{0}' is used by map sources. Remove it from them as well?", name), "Roles",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            // The collection is called while the role is still at index in Roles, and only then is
            // it taken out of the list.
            _mapSources.RemoveRole(index);
            _mapSources.Roles.RemoveAt(index);
            Changed();
        }

        private int IndexOf(string name)
        {
            for (int i = 0; i < _mapSources.Roles.Count; i++)
            {
                if (((RoleDefinition)_mapSources.Roles[i]).Name == name) return i;
            }
            return -1;
        }

        private void Changed()
        {
            setDirtyTag(true);
            // CallingForm can be null, and then only this form is marked dirty.
            CallingForm?.setDirtyTag(true);
            RefreshScreen();
        }

        public void SaveRootConfig()
        {
            _mapSources.Save();
        }

        public void SaveMapSources()
        {
            _mapSources.SaveAllMapSourcesWithRoles();
        }

        public void setDirtyTag(bool bDirty)
        {
            _dirty = bDirty;
        }

        public void RefreshScreen()
        {
            FillInForm(null);
        }

        public override void RefreshDisplay()
        {
            RefreshScreen();
        }
    }
}
