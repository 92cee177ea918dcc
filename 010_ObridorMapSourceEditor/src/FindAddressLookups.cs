using System;
using System.Windows.Forms;

using Obridor.Shared.MapSource.Layers;
using Obridor.iShareData.Lib;
using Obridor.Shared.Core;
using System.Xml;

namespace Obridor.MapSource.Editor
{
    /// <summary>
    /// Dialog that edits the lookup data sources of the first layer group. Row i of lstDataSources
    /// stands for _layerGroups[0].Layers[i], so every add, delete or move must change both at the
    /// same index.
    /// </summary>
    public class FindAddressLookups : BaseEditor
    {
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.ListBox lstDataSources;
        private System.Windows.Forms.Button cancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonLayerUp;
        private System.Windows.Forms.Button buttonLayerDown;
        private System.Windows.Forms.Button buttonNewLayer;
        private System.Windows.Forms.Button buttonDeleteLayer;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Button btnFields;

        private bool _dirty = false;

        public bool IsMyAlertsEnabled = false;
        private Obridor.iShareData.Lib.DataShare _isdConfig = null;

		private Obridor.Shared.MapSource.Layers.BaseLayerGroupsCollection _layerGroups = null;

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("MapSourceEditor");

        public override bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        public Obridor.iShareData.Lib.DataShare isdConfig
        {
            get { return _isdConfig; }
            set { _isdConfig = value; }
        }

        public Obridor.Shared.MapSource.Layers.BaseLayerGroupsCollection LayerGroups
        {
            get { return _layerGroups; }
            set { _layerGroups = value; }
        }

        public FindAddressLookups()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// The collection is created before loading because LoadFromXML adds groups into it. The
        /// parameterless constructor leaves it null, so LayerGroups must be set before any button
        /// is used.
        /// </summary>
        public FindAddressLookups(XmlNode node)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

			_layerGroups = new BaseLayerGroupsCollection();
            this.LoadFromXML(node);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FindAddressLookups));
            this.cancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonLayerUp = new System.Windows.Forms.Button();
            this.buttonLayerDown = new System.Windows.Forms.Button();
            this.buttonNewLayer = new System.Windows.Forms.Button();
            this.lstDataSources = new System.Windows.Forms.ListBox();
            this.buttonDeleteLayer = new System.Windows.Forms.Button();
            this.label12 = new System.Windows.Forms.Label();
            this.btnFields = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancel
            // 
            this.cancel.BackColor = System.Drawing.SystemColors.HighlightText;
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cancel.Location = new System.Drawing.Point(214, 3);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(80, 24);
            this.cancel.TabIndex = 8;
            this.cancel.Text = "Cancel";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(131, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 24);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cancel);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 184);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(394, 32);
            this.panel1.TabIndex = 11;
            // 
            // buttonLayerUp
            // 
            this.buttonLayerUp.BackColor = System.Drawing.SystemColors.Control;
            this.buttonLayerUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonLayerUp.ForeColor = System.Drawing.SystemColors.Control;
            this.buttonLayerUp.Image = ((System.Drawing.Image)(resources.GetObject("buttonLayerUp.Image")));
            this.buttonLayerUp.Location = new System.Drawing.Point(100, 64);
            this.buttonLayerUp.Name = "buttonLayerUp";
            this.buttonLayerUp.Size = new System.Drawing.Size(24, 24);
            this.buttonLayerUp.TabIndex = 70;
            this.buttonLayerUp.Click += new System.EventHandler(this.buttonLayerUp_Click);
            // 
            // buttonLayerDown
            // 
            this.buttonLayerDown.BackColor = System.Drawing.SystemColors.Control;
            this.buttonLayerDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonLayerDown.ForeColor = System.Drawing.SystemColors.Control;
            this.buttonLayerDown.Image = ((System.Drawing.Image)(resources.GetObject("buttonLayerDown.Image")));
            this.buttonLayerDown.Location = new System.Drawing.Point(100, 88);
            this.buttonLayerDown.Name = "buttonLayerDown";
            this.buttonLayerDown.Size = new System.Drawing.Size(24, 24);
            this.buttonLayerDown.TabIndex = 71;
            this.buttonLayerDown.Click += new System.EventHandler(this.buttonLayerDown_Click);
            // 
            // buttonNewLayer
            // 
            this.buttonNewLayer.BackColor = System.Drawing.SystemColors.Control;
            this.buttonNewLayer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonNewLayer.ForeColor = System.Drawing.SystemColors.Control;
            this.buttonNewLayer.Image = ((System.Drawing.Image)(resources.GetObject("buttonNewLayer.Image")));
            this.buttonNewLayer.Location = new System.Drawing.Point(100, 16);
            this.buttonNewLayer.Name = "buttonNewLayer";
            this.buttonNewLayer.Size = new System.Drawing.Size(24, 24);
            this.buttonNewLayer.TabIndex = 68;
            this.buttonNewLayer.Click += new System.EventHandler(this.buttonNewLayer_Click);
            // 
            // lstDataSources
            // 
            this.lstDataSources.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.lstDataSources.Location = new System.Drawing.Point(128, 16);
            this.lstDataSources.Name = "lstDataSources";
            this.lstDataSources.Size = new System.Drawing.Size(256, 160);
            this.lstDataSources.TabIndex = 67;
            this.lstDataSources.DoubleClick += new System.EventHandler(this.lstDataSources_DoubleClick);
            // 
            // buttonDeleteLayer
            // 
            this.buttonDeleteLayer.BackColor = System.Drawing.SystemColors.Control;
            this.buttonDeleteLayer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonDeleteLayer.ForeColor = System.Drawing.SystemColors.Control;
            this.buttonDeleteLayer.Image = ((System.Drawing.Image)(resources.GetObject("buttonDeleteLayer.Image")));
            this.buttonDeleteLayer.Location = new System.Drawing.Point(100, 40);
            this.buttonDeleteLayer.Name = "buttonDeleteLayer";
            this.buttonDeleteLayer.Size = new System.Drawing.Size(24, 24);
            this.buttonDeleteLayer.TabIndex = 69;
            this.buttonDeleteLayer.Click += new System.EventHandler(this.buttonDeleteLayer_Click);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
            System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(16, 16);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(73, 16);
            this.label12.TabIndex = 73;
            this.label12.Text = "DataSources:";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnFields
            // 
            this.btnFields.BackColor = System.Drawing.SystemColors.Control;
            this.btnFields.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnFields.ForeColor = System.Drawing.SystemColors.Control;
            this.btnFields.Image = ((System.Drawing.Image)(resources.GetObject("btnFields.Image")));
            this.btnFields.Location = new System.Drawing.Point(48, 152);
            this.btnFields.Name = "btnFields";
            this.btnFields.Size = new System.Drawing.Size(72, 24);
            this.btnFields.TabIndex = 71;
            this.btnFields.Text = "Fields...";
            this.btnFields.Click += new System.EventHandler(this.btnFields_Click);
            // 
            // FindAddressLookups
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(394, 216);
            this.Controls.Add(this.buttonLayerUp);
            this.Controls.Add(this.buttonLayerDown);
            this.Controls.Add(this.buttonNewLayer);
            this.Controls.Add(this.lstDataSources);
            this.Controls.Add(this.buttonDeleteLayer);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnFields);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindAddressLookups";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Find Address DataSources";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

		private void btnFields_Click(object sender, System.EventArgs e)
		{
			int i = lstDataSources.SelectedIndex;
			if (i == -1)
			{
				return;
			}

			// The list index is used directly as the layer index, which relies on the row-to-layer
			// alignment.
			BaseLayerDefinition layer = _layerGroups[0].Layers[i];

			// Show Fields collection
            FieldsSettingsForm fieldsForm = new FieldsSettingsForm(_isdConfig, layer, IsMyAlertsEnabled, this.ParentContainer);
            if (fieldsForm.ShowDialog(this) == DialogResult.OK)
            {
				layer.Fields = fieldsForm.FieldCtrl.layerFields;
                layer.LinkFields = fieldsForm.FieldCtrl.LinkFields;

                // The alert settings are copied only when alerts are enabled. Otherwise the rule
                // is switched off, and the other MyAlerts values keep whatever they held before.
                if (IsMyAlertsEnabled)
                {
                    layer.ApplyMyAlertsRuleToFields = fieldsForm.FieldCtrl.ApplyMyAlertsRule;
                    layer.MyAlertsCheckFieldAdd = fieldsForm.FieldCtrl.MyAlertsCheckChildAdd;
                    layer.MyAlertsCheckFieldRemove = fieldsForm.FieldCtrl.MyAlertsCheckChildRemove;
                    layer.MyAlertsCheckFieldNumber = fieldsForm.FieldCtrl.MyAlertsCheckChildNumber;
                    layer.MyAlertsUniqueField = fieldsForm.FieldCtrl.MyAlertsUniqueField;
                }
                else
                {
                    layer.ApplyMyAlertsRuleToFields = false;
                }

                // The form only ever sets the flag here; it is never cleared, so an earlier change
                // stays recorded.
                if (fieldsForm.FieldCtrl.Dirty) _dirty = true;

            }//End dialog

        }

		public void LoadFromXML(XmlNode groupsNode)
		{

			// A null or childless node leaves both the collection and the list untouched.
			if ((groupsNode == null) || (groupsNode.ChildNodes.Count == 0)) return;

		    DynamicDataSourcePlugin[] plugins = { };
		    try
		    {
		        // A failure here is logged and loading goes on.
		        plugins = Obridor.iShareData.Lib.DynamicDataSource.GetPluginList();
		    }
		    catch (Exception ex)
		    {
		        logger.Error("Unable to get the Dynamic DataSource plugin list", ex);
		    }

			foreach (XmlNode groupNode in groupsNode.SelectNodes("DataSourceGroup"))
			{
				BaseLayerGroupDefinition group = new BaseLayerGroupDefinition();
                // Every DataSourceGroup needs a Name child, because indexing [0] on an empty node
                // list throws.
                group.Name = groupNode.SelectNodes("Name")[0].InnerText;

				XmlNodeList layerNodes = groupNode.SelectNodes("LookupDataSources");
				if ((layerNodes != null) && (layerNodes.Count > 0))
				{
                    // Only the first LookupDataSources element is read. A group without one is
                    // added with no layers.
                    foreach (XmlNode node in layerNodes[0].SelectNodes("LookupDataSource"))
					{
						BaseLayerDefinition layerDef = new BaseLayerDefinition();
						layerDef.Load(node.ChildNodes);

						group.Layers.Add(layerDef);
					}
				}
				_layerGroups.Add(group);
			}

			lstDataSources.Items.Clear();
			// Only the first group is listed and edited; any further groups are kept exactly as
			// loaded.
			foreach (BaseLayerDefinition layerDef in _layerGroups[0].Layers)
			{
				try
				{
                    DynamicDataSourcePlugin plugin = null;
                        
                    // The plugin lookup runs only when a non-blank plugin path is configured.
                    // Otherwise the raw layer name is shown.
                    if (!string.IsNullOrEmpty(Obridor.Shared.Config.App.Config.Workflow.DynamicDataSourcePath.Trim()))
                   {
                       plugin = Obridor.iShareData.Lib.DynamicDataSource.GetPlugin(layerDef.Name);
                   }
 
                    if (plugin != null)
                    {
                        lstDataSources.Items.Add(plugin.DisplayName);
                    }
                    else
                    {
                        lstDataSources.Items.Add(layerDef.Name);
                    }
                }
				catch //problem with the Plugin path
				{
                    lstDataSources.Items.Add(layerDef.Name);

                    AutoMessageBox.Show(this, "There has been a problem fetching the Dynamic Datasource plugin, please check the Dynamic Datasource path in the configuration.",
                        (Application.ProductName), MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}

		private void lstDataSources_DoubleClick(object sender, System.EventArgs e)
		{
			// perform the same 'fields'
			btnFields.PerformClick();
		}

		private void buttonNewLayer_Click(object sender, System.EventArgs e)
		{
            // ensure that the group is created incase of a blank config - first time
            if (_layerGroups.Count == 0)
            {
                BaseLayerGroupDefinition group = new BaseLayerGroupDefinition();
                // This name is given only to a group created from a blank config.
                group.Name = "PropertyLookup";
                _layerGroups.Add(group);
            }

            BaseFieldsCollection ffields = new BaseFieldsCollection();
            AddDataSource addDSDlg = new AddDataSource(_isdConfig, ffields);

            addDSDlg.DisableUniqueFields();

            if (addDSDlg.ShowDialog(this) == DialogResult.OK)
            {
                // ensure there are no duplicates
                bool found = false;
                // The comparison is case-sensitive against each row's display text.
                foreach (object o in lstDataSources.Items)
                {
                    if (o.ToString() == addDSDlg.sDsName)
                    {
                        found = true;
                        break;
                    }
                }

                // Duplicate items found
                if (found)
                {
                    AutoMessageBox.Show(this, "Cannot add this datasource, datasource already added!",
                        "Duplicate items", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Create a new layer
                BaseLayerDefinition layerDef = new BaseLayerDefinition();
                layerDef.Name = addDSDlg.sDsName;
                layerDef.UniqueField = addDSDlg.sLinkField;

                // The layer is added to the model before the list row is added.
                _layerGroups[0].Layers.Add(layerDef);
                // get the dynamicDataSourcePlugin name
                try
                {
                    DynamicDataSourcePlugin plugin = null;

                    if (!string.IsNullOrEmpty(Obridor.Shared.Config.App.Config.Workflow.DynamicDataSourcePath.Trim()))
                    {
                        plugin = Obridor.iShareData.Lib.DynamicDataSource.GetPlugin(layerDef.Name);
                    }

                    if (plugin != null)
                    {
                        lstDataSources.Items.Add(plugin.DisplayName);
                    }
                    else
                    {
                        lstDataSources.Items.Add(layerDef.Name);
                    }

                    _dirty = true; //settings of the editor are now changed!!

                }
                catch //problem with the Plugin path
                {
                    lstDataSources.Items.Add(layerDef.Name);
                    _dirty = true; //settings of the editor are now changed!!
                    AutoMessageBox.Show(this, "There has been a problem fetching the Dynamic Datasource plugin, please check the Dynamic Datasource path in the configuration.",
                        (Application.ProductName), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
		}

		private void buttonDeleteLayer_Click(object sender, System.EventArgs e)
		{
			int i = lstDataSources.SelectedIndex;
			if (i == -1)
			{
				return;
			}

			lstDataSources.Items.RemoveAt(i);
			_layerGroups[0].Layers.RemoveAt(i);

            _dirty = true; //settings of the editor are now changed!!
		}

		private void buttonLayerUp_Click(object sender, System.EventArgs e)
		{
			int i = lstDataSources.SelectedIndex;
			if (i == -1)
			{
				return;
			}

			swapLayerPosition(true, i);
			swapDatasource(true, i);
            
            _dirty = true; //settings of the editor are now changed!!
		}

		private void buttonLayerDown_Click(object sender, System.EventArgs e)
		{
			int i = lstDataSources.SelectedIndex;
			if (i == -1)
			{
				return;
			}
			swapLayerPosition(false, i);
			swapDatasource(false, i);

            _dirty = true; //settings of the editor are now changed!!
		}

		private void swapDatasource(bool moveUp, int index)
		{
			// Moving the first row up or the last row down does nothing, though the calling
			// handler still marks the editor dirty.
			if (((moveUp) && (index <= 0)) || ((!moveUp) && (index >= lstDataSources.Items.Count - 1)))
			{
				return;
			}

			int newpos = (moveUp) ? -1 : 1;

			// Both rows are re-inserted as their ToString text.
			string s1 = lstDataSources.Items[index + newpos].ToString();
			string s2 = lstDataSources.Items[index].ToString();

			// Each remove is followed by an insert at the same index, so the count stays constant
			// and the second pair of indices is still valid.
			lstDataSources.Items.RemoveAt(index + newpos);
			lstDataSources.Items.Insert(index + newpos, s2);

			lstDataSources.Items.RemoveAt(index);
			lstDataSources.Items.Insert(index, s1);

			// The selection follows the moved row. For example, with index 2 moving up, rows 1 and
			// 2 swap and row 1 becomes selected, so repeated clicks keep moving the same entry.
			lstDataSources.SelectedIndex = index + newpos;
			lstDataSources.Update();
		}

        private void swapLayerPosition(bool moveUp, int index)
		{
			if (((moveUp) && (index <= 0)) || ((!moveUp) && (index >= lstDataSources.Items.Count - 1)))
			{
				return;
			}

			int newpos = (moveUp) ? -1 : 1;
            // This uses the same bounds test as swapDatasource, so the model and the list swap
            // together or not at all.
            BaseLayerDefinition layer1 = _layerGroups[0].Layers[index + newpos];
            BaseLayerDefinition layer2 = _layerGroups[0].Layers[index];

            _layerGroups[0].Layers[index] = layer1;
            _layerGroups[0].Layers[index + newpos] = layer2;
        }
    }
}
