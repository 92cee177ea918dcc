using System.Linq;
using System.Windows.Forms;
using Obridor.iShareData.Lib;
using Obridor.Shared.Core;
using Obridor.Shared.MapSource.Layers;

namespace Obridor.MapSource.Editor
{
    /// <summary>
    /// Dialog over a FieldsControl: picks the fields a lookup data source shows and its MyAlerts
    /// options. OK with changes marks the MapSourceEditor dirty.
    /// </summary>
    public class FieldsSettingsForm : Form
    {
        public FieldsControl FieldCtrl;

        public FieldsSettingsForm(DataShare isdConfig, BaseLayerDefinition layer, bool isMyAlertsEnabled, MapSourceEditor editor)
        {
            Text = "Fields - " + layer.Name;
            ClientSize = new System.Drawing.Size(380, 320);
            StartPosition = FormStartPosition.CenterParent;
            // The data source is looked up by the layer's name. Without a DataShare config the
            // list shows only the layer's fields.
            FieldCtrl = new FieldsControl(isdConfig == null ? null : isdConfig.GetDataSource(layer.Name), layer, isMyAlertsEnabled) { Dock = DockStyle.Fill };
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.AddRange(new Control[] { btnOK, btnCancel });
            Controls.Add(FieldCtrl);
            Controls.Add(buttons);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FormClosed += (s, e) =>
            {
                // Only OK after a change marks the editor dirty. A null editor is allowed.
                if (DialogResult == DialogResult.OK && FieldCtrl.Dirty && editor != null) editor.setDirtyTag(true);
            };
        }
    }

    /// <summary>
    /// The fields of a lookup data source: the DataShare data source's fields, checked where the
    /// layer shows them (the layer's own order first), and the MyAlerts options of its fields.
    /// </summary>
    public class FieldsControl : UserControl
    {
        private readonly BaseLayerDefinition _layer;
        private readonly CheckedListBox lstFields = new CheckedListBox { Name = "lstFields", Dock = DockStyle.Fill, CheckOnClick = true };
        private readonly CheckBox chkApplyRule = new CheckBox { Text = "Apply MyAlerts rule", Width = 170 };
        private readonly CheckBox chkChildAdd = new CheckBox { Text = "Field added", Width = 170 };
        private readonly CheckBox chkChildRemove = new CheckBox { Text = "Field removed", Width = 170 };
        private readonly CheckBox chkChildNumber = new CheckBox { Text = "Number of fields", Width = 170 };
        private readonly ComboBox cboUniqueField = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 170 };

        public bool Dirty;

        public FieldsControl(iShareDataSource dataSource, BaseLayerDefinition layer, bool isMyAlertsEnabled)
        {
            _layer = layer;
            // The layer's fields come first, checked, in the layer's order.
            foreach (BaseFieldDefinition field in layer.Fields) lstFields.Items.Add(field.Name, true);
            if (dataSource != null)
            {
                foreach (LinkFieldDefinition field in dataSource.Fields)
                {
                    // Data source fields the layer lacks follow unchecked. Names match
                    // case-sensitively, so no name is listed twice.
                    if (!lstFields.Items.Contains(field.Name)) lstFields.Items.Add(field.Name, false);
                }
            }
            // The blank entry means no unique field. It is chosen when the layer's unique field is
            // not in the list.
            cboUniqueField.Items.Add(string.Empty);
            // The combo copies the list as it is now.
            cboUniqueField.Items.AddRange(lstFields.Items.Cast<object>().ToArray());
            cboUniqueField.SelectedItem = cboUniqueField.Items.Contains(layer.MyAlertsUniqueField) ? layer.MyAlertsUniqueField : string.Empty;
            chkApplyRule.Checked = layer.ApplyMyAlertsRuleToFields;
            chkChildAdd.Checked = layer.MyAlertsCheckFieldAdd;
            chkChildRemove.Checked = layer.MyAlertsCheckFieldRemove;
            chkChildNumber.Checked = layer.MyAlertsCheckFieldNumber;

            FlowLayoutPanel myAlerts = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 180, FlowDirection = FlowDirection.TopDown, Enabled = isMyAlertsEnabled };
            myAlerts.Controls.AddRange(new Control[] { chkApplyRule, chkChildAdd, chkChildRemove, chkChildNumber, new Label { Text = "MyAlerts unique field:", AutoSize = true }, cboUniqueField });
            Controls.Add(lstFields);
            Controls.Add(myAlerts);

            // The handlers are attached after the initial values are set, so filling the form does
            // not set Dirty.
            lstFields.ItemCheck += (s, e) => Dirty = true;
            foreach (CheckBox chk in new[] { chkApplyRule, chkChildAdd, chkChildRemove, chkChildNumber }) chk.CheckedChanged += (s, e) => Dirty = true;
            cboUniqueField.SelectedIndexChanged += (s, e) => Dirty = true;
        }

        /// <summary>
        /// The checked fields in list order; a field the layer had keeps its definition.
        /// </summary>
        public BaseFieldsCollection layerFields
        {
            get
            {
                BaseFieldsCollection fields = new BaseFieldsCollection();
                // Checked items come in list order, so unchecking and rechecking keeps a field's
                // place.
                foreach (string name in lstFields.CheckedItems)
                {
                    // A new BaseFieldDefinition is made only for a field the layer did not have.
                    fields.Add(_layer.Fields.Cast<BaseFieldDefinition>().FirstOrDefault(f => f.Name == name) ?? new BaseFieldDefinition(name));
                }
                return fields;
            }
        }

        public LinkFieldsCollection LinkFields
        {
            // Returns the layer's own collection, which this control does not edit.
            get { return _layer.LinkFields; }
        }

        public bool ApplyMyAlertsRule
        {
            get { return chkApplyRule.Checked; }
        }

        public bool MyAlertsCheckChildAdd
        {
            get { return chkChildAdd.Checked; }
        }

        public bool MyAlertsCheckChildRemove
        {
            get { return chkChildRemove.Checked; }
        }

        public bool MyAlertsCheckChildNumber
        {
            get { return chkChildNumber.Checked; }
        }

        public string MyAlertsUniqueField
        {
            // Returns "" when the blank entry is chosen.
            get { return (string)cboUniqueField.SelectedItem; }
        }
    }
}
