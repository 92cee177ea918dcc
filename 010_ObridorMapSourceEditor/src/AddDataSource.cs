using System.Windows.Forms;
using Obridor.iShareData.Lib;
using Obridor.Shared.Core;

namespace Obridor.MapSource.Editor
{
    /// <summary>
    /// Dialog that picks a data source of the active DataShare config (sDsName) and the field it
    /// links on (sLinkField, the data source's unique field by default); the unique field of the
    /// given fields can be chosen too unless DisableUniqueFields was called.
    /// </summary>
    public class AddDataSource : Form
    {
        public string sDsName = string.Empty;
        public string sLinkField = string.Empty;

        private readonly DataShare _isdConfig;
        private readonly ComboBox cboDataSource = new ComboBox { Name = "cboDataSource", DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly ComboBox cboLinkField = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly ComboBox cboUniqueField = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };

        public AddDataSource(DataShare isdConfig, BaseFieldsCollection fields)
        {
            _isdConfig = isdConfig;
            Text = "Add DataSource";
            ClientSize = new System.Drawing.Size(320, 150);
            StartPosition = FormStartPosition.CenterParent;
            foreach (iShareDataSource ds in isdConfig.GetActiveConfig().iShareDataSources) cboDataSource.Items.Add(ds.sName);
            foreach (BaseFieldDefinition field in fields) cboUniqueField.Items.Add(field.Name);
            // The handler is attached before the first source is selected at the end of the
            // constructor, so its link fields are filled.
            cboDataSource.SelectedIndexChanged += (s, e) => FillLinkFields();

            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            table.Controls.AddRange(new Control[] {
                new Label { Text = "DataSource:" }, cboDataSource,
                new Label { Text = "Link field:" }, cboLinkField,
                new Label { Text = "Unique field:" }, cboUniqueField });
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            btnOK.Click += (s, e) =>
            {
                // The choices are copied only on OK. After Cancel both stay "".
                sDsName = cboDataSource.Text;
                sLinkField = cboLinkField.Text;
            };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            // Docking runs from the last added control, so Cancel takes the right edge and OK sits
            // to its left.
            buttons.Controls.AddRange(new Control[] { btnOK, btnCancel });
            // The fill table is added before the bottom panel, so the panel docks first and the
            // table takes the space left over.
            Controls.Add(table);
            Controls.Add(buttons);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            // With no data sources nothing is selected and the link list stays empty.
            if (cboDataSource.Items.Count > 0) cboDataSource.SelectedIndex = 0;
        }

        private void FillLinkFields()
        {
            // The combo is a drop-down list, so its text is always one of the data source names.
            iShareDataSource ds = _isdConfig.GetActiveConfig().iShareDataSources[cboDataSource.Text];
            cboLinkField.Items.Clear();
            foreach (LinkFieldDefinition field in ds.Fields) cboLinkField.Items.Add(field.Name);
            // The unique field is preselected only if the source has it. Otherwise no link field
            // is chosen and sLinkField comes back "".
            cboLinkField.SelectedItem = cboLinkField.Items.Contains(ds.sUniqueField) ? ds.sUniqueField : null;
        }

        public void DisableUniqueFields()
        {
            cboUniqueField.Enabled = false;
        }
    }
}
