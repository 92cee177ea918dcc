using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Obridor.Languages;
using System.Resources;

namespace Obridor.Shared.Config
{
    public class Settings : Form
    {
        #region Public Constructors

        public Settings()
        {
            InitializeComponent();
            PopulateFields();
        }

        #endregion

        #region Private Methods

        private void PopulateMaster()
        {
            propertyGridMaster.SelectedObject = new PropertyGridMasterSettings();
            propertyGridMaster.ExpandAllGridItems();
            SelectFirstProperty(propertyGridMaster);
            // Clears the border set in the designer code. The services label is not reset and
            // keeps its border.
            lblMasterSettings.BorderStyle = BorderStyle.None;
            lblMasterSettings.Text = "The settings below are the 'Master Settings' for the whole iShare configuration. These should not need to be changed post installation.";
        }

        private void PopulateGeneral()
        {
            propertyGridGeneral.SelectedObject = new PropertyGridGeneralSettings();
            propertyGridGeneral.ExpandAllGridItems();
            SelectFirstProperty(propertyGridGeneral);
            lblGeneralSettings.BorderStyle = BorderStyle.None;
            lblGeneralSettings.Text = "The settings below are general iShare configuration settings.";
        }

        private void PopulateObridorServices()
        {
            propertyGridObridorServices.SelectedObject = new PropertyGridObridorServices();
            // The handler is attached here, not in the designer code. Calling this method a second
            // time would add another handler and show each warning twice.
            propertyGridObridorServices.PropertyValueChanged += propertyGridObridorServices_PropertyValueChanged;
            propertyGridObridorServices.ExpandAllGridItems();
            SelectFirstProperty(propertyGridObridorServices);
        }

        private void PopulateFields()
        {
            PopulateMaster();
            PopulateGeneral();
            PopulateObridorServices();
        }

        private void SelectFirstProperty(System.Windows.Forms.PropertyGrid grid)
        {
            // Leaves the selection unchanged when the grid has none, or when the selected item has
            // fewer than two ancestors.
            if (grid.SelectedGridItem == null)
            {
                return;
            }

            GridItem gi = grid.SelectedGridItem;
            if (gi.Parent == null)
            {
                return;
            }

            GridItem parentItem = gi.Parent;
            if (parentItem.Parent == null)
            {
                 return;
            }

            // Climbs two levels from the selected item. With categorized sorting this reaches the
            // root, so the items sorted here are the category rows. Sorting by label selects the
            // alphabetically first one: of 'General' and 'Advanced' it picks 'Advanced'.
            List<GridItem> lgi = new List<GridItem>(parentItem.Parent.GridItems.Cast<GridItem>());
            lgi.Sort((left, right) => left.Label.CompareTo(right.Label));
            if (lgi.Count > 0)
            {
                lgi[0].Select();
            }
        }
        #endregion

        #region Windows Form Designer generated code

        private Button btnOK;

        private Button btnCancel;

        private TabControl tabControl1;

        private TabPage tabPageGeneral;

        private TabPage tabPageMaster;

        private System.Windows.Forms.PropertyGrid propertyGridMaster;

        private Label lblMasterSettings;

        private System.Windows.Forms.PropertyGrid propertyGridGeneral;

        private Label lblGeneralSettings;

        private TabPage tabPageServices;

        private Label lblObridorServices;

        private System.Windows.Forms.PropertyGrid propertyGridObridorServices;


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.lblGeneralSettings = new System.Windows.Forms.Label();
            this.propertyGridGeneral = new System.Windows.Forms.PropertyGrid();
            this.tabPageMaster = new System.Windows.Forms.TabPage();
            this.lblMasterSettings = new System.Windows.Forms.Label();
            this.propertyGridMaster = new System.Windows.Forms.PropertyGrid();
            this.tabPageServices = new System.Windows.Forms.TabPage();
            this.lblObridorServices = new System.Windows.Forms.Label();
            this.propertyGridObridorServices = new System.Windows.Forms.PropertyGrid();
            this.tabControl1.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.tabPageMaster.SuspendLayout();
            this.tabPageServices.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(272, 444);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(357, 444);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPageGeneral);
            this.tabControl1.Controls.Add(this.tabPageMaster);
            this.tabControl1.Controls.Add(this.tabPageServices);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(418, 426);
            this.tabControl1.TabIndex = 6;
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.lblGeneralSettings);
            this.tabPageGeneral.Controls.Add(this.propertyGridGeneral);
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Size = new System.Drawing.Size(410, 400);
            this.tabPageGeneral.TabIndex = 0;
            this.tabPageGeneral.Text = "General Settings";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            // 
            // lblGeneralSettings
            // 
            this.lblGeneralSettings.Anchor = (System.Windows.Forms.AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.lblGeneralSettings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblGeneralSettings.Location = new System.Drawing.Point(0, 0);
            this.lblGeneralSettings.Name = "lblGeneralSettings";
            this.lblGeneralSettings.Size = new System.Drawing.Size(410, 32);
            this.lblGeneralSettings.TabIndex = 7;
            // 
            // propertyGridGeneral
            // 
            this.propertyGridGeneral.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right));
            this.propertyGridGeneral.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGridGeneral.Location = new System.Drawing.Point(0, 35);
            this.propertyGridGeneral.Name = "propertyGridGeneral";
            this.propertyGridGeneral.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGridGeneral.Size = new System.Drawing.Size(410, 365);
            this.propertyGridGeneral.TabIndex = 6;
            this.propertyGridGeneral.ToolbarVisible = false;
            // 
            // tabPageMaster
            // 
            this.tabPageMaster.Controls.Add(this.lblMasterSettings);
            this.tabPageMaster.Controls.Add(this.propertyGridMaster);
            this.tabPageMaster.Location = new System.Drawing.Point(4, 22);
            this.tabPageMaster.Name = "tabPageMaster";
            this.tabPageMaster.Size = new System.Drawing.Size(410, 400);
            this.tabPageMaster.TabIndex = 1;
            this.tabPageMaster.Text = "Master Settings";
            this.tabPageMaster.UseVisualStyleBackColor = true;
            // 
            // lblMasterSettings
            // 
            this.lblMasterSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMasterSettings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblMasterSettings.Location = new System.Drawing.Point(0, 0);
            this.lblMasterSettings.Name = "lblMasterSettings";
            this.lblMasterSettings.Size = new System.Drawing.Size(410, 32);
            this.lblMasterSettings.TabIndex = 6;
            // 
            // propertyGridMaster
            // 
            this.propertyGridMaster.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right));
            this.propertyGridMaster.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGridMaster.Location = new System.Drawing.Point(0, 35);
            this.propertyGridMaster.Name = "propertyGridMaster";
            this.propertyGridMaster.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGridMaster.Size = new System.Drawing.Size(410, 365);
            this.propertyGridMaster.TabIndex = 5;
            this.propertyGridMaster.ToolbarVisible = false;
            // 
            // tabPageServices
            // 
            this.tabPageServices.Controls.Add(this.lblObridorServices);
            this.tabPageServices.Controls.Add(this.propertyGridObridorServices);
            this.tabPageServices.Location = new System.Drawing.Point(4, 22);
            this.tabPageServices.Name = "tabPageServices";
            this.tabPageServices.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageServices.Size = new System.Drawing.Size(410, 400);
            this.tabPageServices.TabIndex = 2;
            this.tabPageServices.Text = "External Services";
            this.tabPageServices.UseVisualStyleBackColor = true;
            // 
            // lblObridorServices
            // 
            this.lblObridorServices.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblObridorServices.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblObridorServices.Location = new System.Drawing.Point(0, 0);
            this.lblObridorServices.Name = "lblObridorServices";
            this.lblObridorServices.Size = new System.Drawing.Size(410, 46);
            this.lblObridorServices.TabIndex = 8;
            this.lblObridorServices.Text = "The settings below apply to the requests made to External Services. If it is an Obridor service, then it will use the Obridor Core URL and the service URL, otherwise it will use just the service URL.";
            // 
            // propertyGridObridorServices
            // 
            this.propertyGridObridorServices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyGridObridorServices.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGridObridorServices.Location = new System.Drawing.Point(0, 49);
            this.propertyGridObridorServices.Name = "propertyGridObridorServices";
            this.propertyGridObridorServices.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGridObridorServices.Size = new System.Drawing.Size(410, 351);
            this.propertyGridObridorServices.TabIndex = 7;
            this.propertyGridObridorServices.ToolbarVisible = false;
            this.propertyGridObridorServices.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.propertyGridObridorServices_SelectedGridItemChanged);
            // 
            // Settings
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(442, 492);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(450, 500);
            this.Name = "Settings";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "iShare Settings";
            this.tabControl1.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageMaster.ResumeLayout(false);
            this.tabPageServices.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private void propertyGridObridorServices_SelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
        {
            // Category rows have no PropertyDescriptor and are skipped. The row being left is
            // handled before the row being entered.
            if (e.OldSelection != null && e.OldSelection.PropertyDescriptor != null)
            {
                SelectionOff(e.OldSelection);
            }
            if (e.NewSelection != null && e.NewSelection.PropertyDescriptor != null)
            {
                SelectionOn(e.NewSelection);
            }
        }
        
        private void SelectionOff(GridItem item)
        {
            string propName = item.PropertyDescriptor.Name;
            // Assumes the grid still holds the PropertyGridObridorServices object set in
            // PopulateObridorServices. Any other object makes this cast throw.
            Dictionary<string, DefaultValue> defaultValues = ((PropertyGridObridorServices)propertyGridObridorServices.SelectedObject).DefaultValues;
            string val = (item.Value == null ? "" : item.Value.ToString());
            // Only properties listed in DefaultValues take part in the swap. All others are left
            // untouched.
            if (!defaultValues.ContainsKey(propName))
            {
                return;
            }

            // Leaving a blank field whose property has a non-empty default hands that default to
            // Set. With an empty default, the blank stays as it is.
            if (string.IsNullOrEmpty(val) && !string.IsNullOrEmpty(defaultValues[propName].Value))
            {
                defaultValues[propName].Set(defaultValues[propName].Value);
                return;
            }
            
            if (!string.IsNullOrEmpty(val) && !string.IsNullOrEmpty(defaultValues[propName].Value))
            {
                if (val.Equals(defaultValues[propName].Value, StringComparison.OrdinalIgnoreCase))
                {
                    defaultValues[propName].Set(defaultValues[propName].Value);
                }
                return;
            }
        }
        
        private void SelectionOn(GridItem item)
        {
            string propName = item.PropertyDescriptor.Name;
            Dictionary<string, DefaultValue> defaultValues = ((PropertyGridObridorServices)propertyGridObridorServices.SelectedObject).DefaultValues;
            if (!defaultValues.ContainsKey(propName))
            {
                return;
            }

            if (item.Value == null)
            {
                defaultValues[propName].Set("");
                item.Select();
            }
            // Entering a field that still holds its default, ignoring case, hands an empty string
            // to Set.
            if (item.Value.ToString().Equals(defaultValues[propName].Value, StringComparison.OrdinalIgnoreCase))
            {
                defaultValues[propName].Set("");
                item.Select();
                return;
            }
            item.Select();
        }

        private void propertyGridObridorServices_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            bool ok = true;
            string message = "";
            Attribute a = e.ChangedItem.PropertyDescriptor.Attributes[typeof(TagAttribute)];
            string tag = "";
            if (a is TagAttribute)
            {
                tag = ((TagAttribute)a).Tag;
            }
            // A property without a TagAttribute gives an empty tag, matches no case and is not
            // checked.
            switch (tag.ToLower())
            {
                case "asc_uri":
                    // It must be HTTP or HTTPS
                    Uri uri;
                    // The core address must be absolute. The service entries below may be relative
                    // because they are taken relative to it.
                    if (!Uri.TryCreate(e.ChangedItem.Value.ToString(), UriKind.Absolute, out uri))
                    {
                        ok = false;
                        message = "The Obridor Services Core URI must be a valid absolute URL";
                    }
                    // The ok test comes first so that uri, which is null after a failed parse, is
                    // never read.
                    if (ok && (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    {
                        ok = false;
                        message = "The Obridor Services Core URI must be either HTTP or HTTPS";
                    }
                    break;
                case "address_search_uri":
                    // It can be relative as it is relative to the Obridor Core URI
                    if (!Uri.TryCreate(e.ChangedItem.Value.ToString(), UriKind.RelativeOrAbsolute, out uri))
                    {
                        ok = false;
                        message = "The Address Search URI must be a valid URL";
                    }
                    if (ok && uri.IsAbsoluteUri && (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    {
                        ok = false;
                        message = "The Address Search URI must be either HTTP or HTTPS";
                    }
                    // Relative entries beginning with '/' or '../' are rejected: 'search/find'
                    // passes, but '/search' and '../search' do not.
                    if (ok && !uri.IsAbsoluteUri && (e.ChangedItem.Value.ToString().StartsWith("/") || e.ChangedItem.Value.ToString().StartsWith("../")))
                    {
                        ok = false;
                        message = "The Address Search URI must not start with either '/' or '../'";
                    }
                    break;
                case "csw_uri":
                    // It can be relative as it is relative to the Obridor Core URI
                    if (!Uri.TryCreate(e.ChangedItem.Value.ToString(), UriKind.RelativeOrAbsolute, out uri))
                    {
                        ok = false;
                        message = "The CSW URI must be a valid URL";
                    }
                    if (ok && uri.IsAbsoluteUri && (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    {
                        ok = false;
                        message = "The CSW URI must be either HTTP or HTTPS";
                    }
                    if (ok && !uri.IsAbsoluteUri && (e.ChangedItem.Value.ToString().StartsWith("/") || e.ChangedItem.Value.ToString().StartsWith("../")))
                    {
                        ok = false;
                        message = "The CSW URI must not start with either '/' or '../'";
                    }
                    break;
                case "pdf_uri":
                    // It can be relative as it is relative to the Obridor Core URI
                    if (!Uri.TryCreate(e.ChangedItem.Value.ToString(), UriKind.RelativeOrAbsolute, out uri))
                    {
                        ok = false;
                        message = "The PDF URI must be a valid URL";
                    }
                    if (ok && uri.IsAbsoluteUri && (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    {
                        ok = false;
                        message = "The PDF URI must be either HTTP or HTTPS";
                    }
                    if (ok && !uri.IsAbsoluteUri && (e.ChangedItem.Value.ToString().StartsWith("/") || e.ChangedItem.Value.ToString().StartsWith("../")))
                    {
                        ok = false;
                        message = "The PDF URI must not start with either '/' or '../'";
                    }
                    break;
                case "wps_uri":
                    // It can be relative as it is relative to the Obridor Core URI
                    if (!Uri.TryCreate(e.ChangedItem.Value.ToString(), UriKind.RelativeOrAbsolute, out uri))
                    {
                        ok = false;
                        message = "The WPS URI must be a valid URL";
                    }
                    if (ok && uri.IsAbsoluteUri && (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    {
                        ok = false;
                        message = "The WPS URI must be either HTTP or HTTPS";
                    }
                    if (ok && (!uri.IsAbsoluteUri && (e.ChangedItem.Value.ToString().StartsWith("/") || e.ChangedItem.Value.ToString().StartsWith("../"))))
                    {
                        ok = false;
                        message = "The WPS URI must not start with either '/' or '../'";
                    }
                    break;
            }

            // The edited value is kept even when invalid; the user is only warned. The message is
            // set only together with ok being false.
            if (!ok && !string.IsNullOrEmpty(message))
            {
                MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }
}
