/*
 * Exposes service URLs and credentials from App.Config to a WinForms PropertyGrid. Every property
 * reads and writes straight through to the shared App.Config objects, so the grid edits the live
 * configuration rather than a copy. The constructor must run first: it creates any missing URI
 * definitions, records each URL's default text with a write-back delegate in DefaultValues, and
 * seeds each URL property, falling back to the default when the stored value is empty. The
 * ShouldSerialize methods tell the grid which URLs differ from their defaults, and the CSW and WPS
 * URL setters switch their credential properties to read-only unless the URL is absolute.
 * PathEditor and FileEditor supply modal folder and file pickers, steered by
 * DefaultFolderAttribute and FileTypesAttribute placed on a property.
 */
namespace Obridor.Shared.Config
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Property Grid entries for URIs
    /// </summary>
    [TypeConverter(typeof(PropertyGridSettingsConverter))]
    public class PropertyGridObridorServices
    {
        /// <summary>
        /// Keyed by property name. Each entry pairs the configured default text with a delegate
        /// that writes a string back into the matching App.Config value. Only the constructor fills
        /// it, with one entry per URL-like property.
        /// </summary>
        public Dictionary<string, DefaultValue> DefaultValues = new Dictionary<string, DefaultValue>();

        public PropertyGridObridorServices()
        {
            DefaultValues = new Dictionary<string, DefaultValue>();

            // The URI object may be absent from the loaded configuration. It is created here
            // because the next two lines dereference it for DefaultValue and Value.
            if (App.Config.AddressSearch.URI == null)
            {
                App.Config.AddressSearch.URI = new ObridorServiceURIDefinition();
            }
            // The lambda reads App.Config each time it runs, so it writes to whichever URI
            // definition is current when it is invoked, not to the one that existed at
            // construction.
            DefaultValues.Add("AddressSearchUrl", new DefaultValue(App.Config.AddressSearch.URI.DefaultValue, (s => { App.Config.AddressSearch.URI.Value = s; })));
            // Assigning through the property writes back into config. With Value empty and
            // DefaultValue "svc/search", the stored Value becomes "svc/search", so building this
            // object fills empty URLs with their defaults.
            AddressSearchUrl = !string.IsNullOrEmpty(App.Config.AddressSearch.URI.Value) ? App.Config.AddressSearch.URI.Value : App.Config.AddressSearch.URI.DefaultValue;

            if (App.Config.ObridorServices.URI == null)
            {
                App.Config.ObridorServices.URI = new ObridorServiceURIDefinition();
            }
            DefaultValues.Add("ObridorServicesCoreURL", new DefaultValue(App.Config.ObridorServices.URI.DefaultValue, (s => { App.Config.ObridorServices.URI.Value = s; })));
            // Same fallback as the address search URL. This value is the base that
            // ObridorServiceURIDefinition.GetURL resolves relative service URLs against when no
            // override is given.
            ObridorServicesCoreURL = !string.IsNullOrEmpty(App.Config.ObridorServices.URI.Value) ? App.Config.ObridorServices.URI.Value : App.Config.ObridorServices.URI.DefaultValue;

            if (App.Config.CatalogueService.URI == null)
            {
                App.Config.CatalogueService.URI = new ObridorServiceURIDefinition();
            }
            DefaultValues.Add("CSWUrl", new DefaultValue(App.Config.CatalogueService.URI.DefaultValue, (s => { App.Config.CatalogueService.URI.Value = s; })));
            // Because this assignment goes through the CSWUrl setter, it also sets the starting
            // read-only state of CSWUsername and CSWPassword.
            CSWUrl = !string.IsNullOrEmpty(App.Config.CatalogueService.URI.Value) ? App.Config.CatalogueService.URI.Value : App.Config.CatalogueService.URI.DefaultValue;

            if (App.Config.CatalogueService.LinkFormat == null)
            {
                // The link format uses its own definition type, but only its DefaultValue and
                // Value are used here.
                App.Config.CatalogueService.LinkFormat = new CSWLinkFormatDefinition();
            }
            DefaultValues.Add("MetadataLinkFormat", new DefaultValue(App.Config.CatalogueService.LinkFormat.DefaultValue, (s => { App.Config.CatalogueService.LinkFormat.Value = s; })));
            MetadataLinkFormat = !string.IsNullOrEmpty(App.Config.CatalogueService.LinkFormat.Value) ? App.Config.CatalogueService.LinkFormat.Value : App.Config.CatalogueService.LinkFormat.DefaultValue;

            if (App.Config.PDF.URI == null)
            {
                App.Config.PDF.URI = new ObridorServiceURIDefinition();
            }
            DefaultValues.Add("PDFUrl", new DefaultValue(App.Config.PDF.URI.DefaultValue, (s => { App.Config.PDF.URI.Value = s; })));
            PDFUrl = !string.IsNullOrEmpty(App.Config.PDF.URI.Value) ? App.Config.PDF.URI.Value : App.Config.PDF.URI.DefaultValue;

            if (App.Config.WPS.URI == null)
            {
                App.Config.WPS.URI = new ObridorServiceURIDefinition();
            }

            DefaultValues.Add("WPSServerURL", new DefaultValue(App.Config.WPS.URI.DefaultValue, (s => { App.Config.WPS.URI.Value = s; })));
            // As with CSWUrl, the setter also fixes the starting read-only state of WPSUsername
            // and WPSPassword.
            WPSServerURL = !string.IsNullOrEmpty(App.Config.WPS.URI.Value) ? App.Config.WPS.URI.Value : App.Config.WPS.URI.DefaultValue;
        }

        // Obridor Services Core  ==================================================

        [Category("Obridor Services Core")]
        [PropertyHidden(false)]
        [PropertyOrder(Order = 1)]
        [Tag("ASC_URI")]
        [DisplayName("URL")]
        [Description("The core URL for Obridor Services.")]
        [ReadOnly(false)]
        public string ObridorServicesCoreURL
        {
            get
            {
                // There is no null check here, so this relies on the constructor having created
                // the URI definition.
                return App.Config.ObridorServices.URI.Value;
            }
            set
            {
                App.Config.ObridorServices.URI.Value = value;
            }
        }

#pragma warning disable IDE0051 // Unused private method - is called by PropertyGrid using reflection
        /// <summary>
        /// Flips the ReadOnlyAttribute that TypeDescriptor reports for the named property by
        /// writing its private isReadOnly field through reflection, because the attribute exposes
        /// no setter. TypeDescriptor caches attributes per type, so the change applies to every
        /// instance and to later lookups. The name must match a property on this type, and that
        /// property declares its own [ReadOnly(false)] so there is an attribute of its own to
        /// change.
        /// </summary>
        private void SetPropertyReadOnly(string name, bool readOnly)
        {
            var attr = (ReadOnlyAttribute)TypeDescriptor.GetProperties(GetType())[name].Attributes[typeof(ReadOnlyAttribute)];
            var readOnlyField = attr.GetType().GetField("isReadOnly", BindingFlags.Instance | BindingFlags.NonPublic);
            readOnlyField.SetValue(attr, readOnly);
        }

        /// <summary>
        /// PropertyGrid finds ShouldSerialize&lt;PropertyName&gt; by reflection. Returning true
        /// marks the value as changed (shown in bold) and enables Reset. The comparison ignores
        /// case, so "API/Core" against a default of "api/core" counts as unchanged.
        /// </summary>
        private bool ShouldSerializeObridorServicesCoreURL()
        {
            return !App.Config.ObridorServices.URI.DefaultValue.Equals(ObridorServicesCoreURL, StringComparison.OrdinalIgnoreCase);
        }

        [Category("Obridor Services Core")]
        [PropertyHidden(false)]
        [PropertyOrder(Order = 2)]
        [DisplayName("Username")]
        [Description("The username to authenticate with Obridor Services.")]
        [ReadOnly(false)]
        public string ObridorServicesCoreUsername
        {
            get
            {
                return App.Config.ObridorServices.Username;
            }
            set
            {
                App.Config.ObridorServices.Username = value;
            }
        }

        /// <summary>
        /// PasswordPropertyText only masks the text in the grid. The value is still stored in
        /// config and returned as plain text.
        /// </summary>
        [Category("Obridor Services Core")]
        [PropertyHidden(false)]
        [PropertyOrder(Order = 3)]
        [DisplayName("Password")]
        [Description("The password to authenticate with Obridor Services.")]
        [System.ComponentModel.PasswordPropertyText(true)]
        [ReadOnly(false)]
        public string ObridorServicesCorePassword
        {
            get
            {
                return App.Config.ObridorServices.Password;
            }
            set
            {
                App.Config.ObridorServices.Password = value;
            }
        }

        // Address search  ==================================================

        [Category("Address search")]
        [PropertyHidden(true)]
        [Tag("ADDRESS_SEARCH_URI")]
        [DisplayName("URL")]
        [Description("The URL to the actual address search service. If this is a relative URL, it is appended to the Obridor Services Core URL, otherwise it will be used as-is.")]
        [ReadOnly(false)]
        public string AddressSearchUrl
        {
            get
            {
                return App.Config.AddressSearch.URI.Value;
            }
            set
            {
                App.Config.AddressSearch.URI.Value = value;
            }
        }

        /// <summary>
        /// Uses the same case-insensitive test against the default as the core URL.
        /// </summary>
        private bool ShouldSerializeAddressSearchUrl()
        {
            return !App.Config.AddressSearch.URI.DefaultValue.Equals(AddressSearchUrl, StringComparison.OrdinalIgnoreCase);
        }

        // Catalog Service  ==================================================

        [Category("Catalog Service for the Web")]
        [PropertyOrder(Order = 1)]
        [Tag("CSW_URI")]
        [DisplayName("Server Endpoint")]
        [Description("The URL for the CSW server")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        public string CSWUrl
        {
            get
            {
                return App.Config.CatalogueService.URI.Value;
            }
            set
            {
                App.Config.CatalogueService.URI.Value = value;

                // IsStandalone is true only for a non-empty, well-formed absolute URI. For a
                // relative value such as "csw", the credentials become read-only, because such a
                // URL is resolved against the core services URL.
                var isNotStandalone = !App.Config.CatalogueService.URI.IsStandalone();
                // The attribute change only shows once the grid re-reads its descriptors, which
                // RefreshProperties.All on this property triggers after an edit.
                SetPropertyReadOnly("CSWUsername", isNotStandalone);
                SetPropertyReadOnly("CSWPassword", isNotStandalone);
            }
        }

        private bool ShouldSerializeCSWUrl()
        {
            return !App.Config.CatalogueService.URI.DefaultValue.Equals(CSWUrl, StringComparison.OrdinalIgnoreCase);
        }

        [Category("Catalog Service for the Web")]
        [PropertyOrder(Order = 2)]
        [DisplayName("Service Username")]
        [Description("The username to use when logging into the CSW service (empty if URI is not a full URI)")]
        [ReadOnly(false)]
        public string CSWUsername
        {
            get
            {
                // For a relative URL the grid shows an empty value. The stored username is kept,
                // though, and is returned again once the URL becomes absolute.
                if (App.Config.CatalogueService.URI.IsStandalone())
                {
                    return App.Config.CatalogueService.CSWUsername;
                }
                return null;
            }
            set
            {
                // The value is stored whatever form the URL has, so a relative URL does not clear
                // it.
                App.Config.CatalogueService.CSWUsername = value;
            }
        }

        [Category("Catalog Service for the Web")]
        [PropertyOrder(Order = 3)]
        [DisplayName("Service Password")]
        [Description("The CSW password to use when logging into the CSW service (empty if URI is not a full URI)")]
        [System.ComponentModel.PasswordPropertyText(true)]
        [ReadOnly(false)]
        public string CSWPassword
        {
            get
            {
                if (App.Config.CatalogueService.URI.IsStandalone())
                {
                    return App.Config.CatalogueService.CSWPassword;
                }
                return null;
            }
            set
            {
                App.Config.CatalogueService.CSWPassword = value;
            }
        }

        [Category("Catalog Service for the Web")]
        [PropertyOrder(Order = 4)]
        [DisplayName("Metadata cache refresh interval")]
        [Description("The number of minutes that the metadata should be cached")]
        [ReadOnly(false)]
        public int CSWCacheInterval
        {
            get
            {
                // Any int is passed through, including zero or negative values; no range is
                // enforced here.
                return App.Config.CatalogueService.CacheInterval;
            }
            set
            {
                App.Config.CatalogueService.CacheInterval = value;
            }
        }

        [Category("Catalog Service for the Web")]
        [PropertyOrder(Order = 5)]
        [DisplayName("Metadata Link Format")]
        [Description("The format to use when constructing links to metadata pages")]
        [ReadOnly(false)]
        public string MetadataLinkFormat
        {
            get
            {
                // Relies on the constructor having created LinkFormat if it was missing.
                return App.Config.CatalogueService.LinkFormat.Value;
            }
            set
            {
                App.Config.CatalogueService.LinkFormat.Value = value;
            }
        }

        [Category("Catalog Service for the Web")]
        [PropertyOrder(Order = 6)]
        [DisplayName("Metadata Link Username")]
        [Description("The username to use when accessing links to metadata pages")]
        [ReadOnly(false)]
        public string MetadataLinkUsername
        {
            get
            {
                return App.Config.CatalogueService.LinkUsername;
            }
            set
            {
                App.Config.CatalogueService.LinkUsername = value;
            }
        }

        [Category("Catalog Service for the Web")]
        [PropertyOrder(Order = 7)]
        [DisplayName("Metadata Link Password")]
        [Description("The password to use when accessing links to metadata pages")]
        [System.ComponentModel.PasswordPropertyText(true)]
        [ReadOnly(false)]
        public string MetadataLinkPassword
        {
            get
            {
                return App.Config.CatalogueService.LinkPassword;
            }
            set
            {
                App.Config.CatalogueService.LinkPassword = value;
            }
        }

        [Category("Catalog Service for the Web")]
        [PropertyOrder(Order = 8)]
        [ReadOnly(false)]
        [DisplayName("Local Proxy Path")]
        [Description("Path on iShare website that proxies metadata record requests for iShare front-end")]
        public string LocalProxy
        {
            get
            {
                return App.Config.CatalogueService.LocalProxy;
            }
            set
            {
                App.Config.CatalogueService.LocalProxy = value;
            }
        }

        [Category("Catalog Service for the Web")]
        [PropertyOrder(Order = 9)]
        [DisplayName("Sign-in path")]
        [Description("Path + query string for sign-in to view metadata records, {0} will be replaced by URL based on Metadata Link Format")]
        [ReadOnly(false)]
        public string SigninPath
        {
            get
            {
                return App.Config.CatalogueService.SigninPath;
            }
            set
            {
                // The text is stored as entered; the {0} placeholder is not checked here.
                App.Config.CatalogueService.SigninPath = value;
            }
        }

        /// <summary>
        /// Compares the link format with its default, ignoring case. It returns true when the
        /// format has been changed.
        /// </summary>
        private bool ShouldSerializeCSWLinkFormat()
        {
            return !App.Config.CatalogueService.LinkFormat.DefaultValue.Equals(MetadataLinkFormat, StringComparison.OrdinalIgnoreCase);
        }

        // PDF  ==================================================

        [Category("PDF")]
        [PropertyHidden(false)]
        [PropertyOrder(Order = 1)]
        [DisplayName("URL")]
        [Tag("PDF_URI")]
        [Description("The URL to the actual PDF service. If this is a relative URL, it is appended to the Obridor Services Core URL, otherwise it will be used as-is.")]
        [ReadOnly(false)]
        public string PDFUrl
        {
            get
            {
                return App.Config.PDF.URI.Value;
            }
            set
            {
                App.Config.PDF.URI.Value = value;
            }
        }

        [Category("PDF")]
        [PropertyOrder(Order = 2)]
        [DisplayName("Custom Folder")]
        [Tag("PDF_CustomFolder")]
        [Description("Location for custom PDF templates and associated resources.")]
        [Editor(typeof(PathEditor), typeof(UITypeEditor))]
        [ReadOnly(false)]
        public string PDFCustomFolder
        {
            // Edited with PathEditor. Because this property has no DefaultFolderAttribute, a
            // missing or invalid folder opens the picker with no folder preselected.
            get
            {
                return App.Config.PDF.CustomFolder;
            }
            set
            {
                App.Config.PDF.CustomFolder = value;
            }
        }

        // WPS  ==================================================

        [Category("WPS")]
        [PropertyOrder(Order = 1)]
        [Tag("WPS_URI")]
        [DisplayName("Web Processing Service")]
        [Description("The URL of the WPS server iShare is to use")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        public string WPSServerURL
        {
            get
            {
                return App.Config.WPS.URI.Value;
            }
            set
            {
                App.Config.WPS.URI.Value = value;

                // Uses the same read-only switching as CSWUrl, applied to the WPS credentials.
                var isNotStandalone = !App.Config.WPS.URI.IsStandalone();
                SetPropertyReadOnly("WPSUsername", isNotStandalone);
                SetPropertyReadOnly("WPSPassword", isNotStandalone);
            }
        }

        /// <summary>
        /// Uses the same case-insensitive test against the default as the other URLs.
        /// </summary>
        private bool ShouldSerializeWPSServerURL()
        {
            return !App.Config.WPS.URI.DefaultValue.Equals(WPSServerURL, StringComparison.OrdinalIgnoreCase);
        }

        [Category("WPS")]
        [PropertyOrder(Order = 2)]
        [DisplayName("Username")]
        [Description("The username to be used for the WPS service (empty if URI is not a full URI)")]
        [ReadOnly(false)]
        public string WPSUsername
        {
            get
            {
                // Returns null for a relative WPS URL even when a username is stored.
                if (App.Config.WPS.URI.IsStandalone())
                {
                    return App.Config.WPS.Username;
                }
                return null;
            }
            set
            {
                App.Config.WPS.Username = value;
            }
        }

        [Category("WPS")]
        [PropertyOrder(Order = 3)]
        [DisplayName("Password")]
        [Description("The password to be used for the WPS service (empty if URI is not a full URI)")]
        [System.ComponentModel.PasswordPropertyText(true)]
        [ReadOnly(false)]
        public string WPSPassword
        {
            get
            {
                // Like WPSUsername, this hides a stored password while the URL is relative.
                if (App.Config.WPS.URI.IsStandalone())
                {
                    return App.Config.WPS.Password;
                }
                return null;
            }
            set
            {
                App.Config.WPS.Password = value;
            }
        }
#pragma warning restore IDE0051 // Remove unused private members
    }

    /// <summary>
    /// Allows attaching of an arbitrary string to an attribute for internal use
    /// </summary>
    public class TagAttribute : Attribute
    {
        /// <summary>
        /// Stores the string unchanged; null is accepted.
        /// </summary>
        public TagAttribute(string tag)
        {
            Tag = tag;
        }

        /// <summary>
        /// The private setter keeps the tag fixed after construction.
        /// </summary>
        public string Tag { get; private set; }
    }

    /// <summary>
    /// Provides an interface that allows you to select a folder
    /// </summary>
    public class PathEditor : UITypeEditor
    {
        /// <summary>
        /// Modal makes the grid show an ellipsis button that calls EditValue. Without a context
        /// instance, the base style is used and no button appears.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context == null || context.Instance == null)
            {
                return base.GetEditStyle(context);
            }

            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context, an instance or a service provider, the value is returned
            // unchanged and no dialog opens.
            if (context == null || context.Instance == null || provider == null)
            {
                return value;
            }

            var dialog = new FolderBrowserDialog();

            var path = (string)value;
            // A value that is empty or names a folder that does not exist is dropped. The picker
            // then starts at the property's DefaultFolderAttribute folder if that folder exists,
            // and otherwise at no folder.
            if (string.IsNullOrEmpty(path) || !System.IO.Directory.Exists(path))
            {
                path = null;
                var attrs = context.PropertyDescriptor.Attributes;
                foreach (var attr in attrs)
                {
                    // Matches the exact type, so only the first DefaultFolderAttribute counts. The
                    // loop stops there whether or not its folder exists.
                    if (attr.GetType() == typeof(DefaultFolderAttribute))
                    {
                        var defaultFolderAttribute = (DefaultFolderAttribute)attr;

                        if (string.IsNullOrEmpty(defaultFolderAttribute.Folder) || !System.IO.Directory.Exists(defaultFolderAttribute.Folder))
                        {
                            break;
                        }

                        path = defaultFolderAttribute.Folder;
                        break;
                    }
                }
            }

            // On cancel, path is returned as it stands: the original folder if it was valid, or
            // null if it was not, which clears the property.
            dialog.SelectedPath = path;
            dialog.ShowNewFolderButton = false;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                path = dialog.SelectedPath;
            }

            return path;
        }
    }

    /// <summary>
    /// Provides an interface that allows you to select a file
    /// </summary>
    public class FileEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context == null || context.Instance == null)
            {
                return base.GetEditStyle(context);
            }

            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context == null || context.Instance == null || provider == null)
            {
                return value;
            }

            var dialog = new OpenFileDialog();

            var path = (string)value;
            string initialPath = null;

            // Entries are kept as "Label|pattern" strings and later joined with "|", which is the
            // format OpenFileDialog.Filter expects.
            var filters = new List<string>();

            filters.Add("All files (*.*)|*.*");

            var attrs = context.PropertyDescriptor.Attributes;
            foreach (var attr in attrs)
            {
                if (attr.GetType() == typeof(FileTypesAttribute))
                {
                    var fileTypesAttribute = (FileTypesAttribute)attr;

                    foreach (var pairs in fileTypesAttribute.Types)
                    {
                        // For example, the pair "Templates" → "*.xml" becomes "Templates
                        // (*.xml)|*.xml".
                        filters.Add(string.Format("{0} ({1})|{1}", pairs.Key, pairs.Value));
                    }
                    // Only the first FileTypesAttribute on the property is used.
                    break;
                }
            }

            // File.Exists is false for null, empty or missing paths, so all of those fall through
            // to the default folder lookup.
            if (System.IO.File.Exists(path))
            {
                // The dialog opens in the folder that holds the current file, not on the file
                // itself.
                initialPath = System.IO.Path.GetDirectoryName(path);
            }
            else
            {
                foreach (var attr in attrs)
                {
                    if (attr.GetType() == typeof(DefaultFolderAttribute))
                    {
                        var defaultFolderAttribute = (DefaultFolderAttribute)attr;

                        if (string.IsNullOrEmpty(defaultFolderAttribute.Folder) || !System.IO.Directory.Exists(defaultFolderAttribute.Folder))
                        {
                            break;
                        }

                        initialPath = defaultFolderAttribute.Folder;
                        break;
                    }
                }
            }

            dialog.Title = "Select file...";
            dialog.InitialDirectory = initialPath;
            dialog.Filter = string.Join("|", filters.ToArray());
            // FilterIndex is 1-based. The value 2 selects the first type taken from
            // FileTypesAttribute, after the "All files" entry at index 1.
            dialog.FilterIndex = 2;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                path = dialog.FileName;
            }

            // On cancel, the original value comes back unchanged.
            return path;
        }
    }

    /// <summary>
    /// Names a starting folder for PathEditor and FileEditor. Folder is computed once, in the
    /// constructor, from a base-location key and a relative path.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal class DefaultFolderAttribute : Attribute
    {
        public string Folder { get; private set; }

        /// <summary>
        /// Leaves Folder null, which both editors treat as having no default.
        /// </summary>
        public DefaultFolderAttribute() : base() { }

        public DefaultFolderAttribute(string relativeTo, string path) : base()
        {
            string dir = null;

            // Only "studio", "root" and "programFiles" are recognised. Any other key leaves dir
            // null, so Folder is null and path is ignored.
            switch (relativeTo)
            {
                case "studio":
                    dir = AppDomain.CurrentDomain.BaseDirectory;
                    break;

                case "root":
                    dir = App.Config.RootPath;
                    break;

                case "programFiles":
                    dir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    break;

                default:
                    break;
            }

            // With an empty path, Folder is just the base folder. For example, base "C:\Program
            // Files" with path "Templates" gives "C:\Program Files\Templates"; a base that already
            // ends in "\" does not get a second one.
            if (dir != null && !string.IsNullOrEmpty(path))
            {
                if (!dir.EndsWith("\\"))
                {
                    dir += "\\";
                }
                dir += path;
            }

            Folder = dir;
        }
    }

    /// <summary>
    /// Supplies label/pattern pairs for the filter list in FileEditor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal class FileTypesAttribute : Attribute
    {
        public Dictionary<string, string> Types { get; private set; }

        /// <summary>
        /// Leaves Types null.
        /// </summary>
        public FileTypesAttribute() : base() { }

        /// <summary>
        /// keys and values are paired by index, so values needs at least as many entries as keys.
        /// Pairs with an empty label or pattern are skipped, and a repeated label makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public FileTypesAttribute(string[] keys, string[] values) : base()
        {
            Types = new Dictionary<string, string>();

            for (var i = 0; i < keys.Length; i++)
            {
                var key = keys[i];
                var val = values[i];

                if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(val))
                {
                    Types.Add(key, val);
                }
            }
        }
    }

    /// <summary>
    /// Pairs a property's default text with a delegate that writes a string into the live
    /// configuration. Both values are fixed once constructed.
    /// </summary>
    public class DefaultValue
    {
        public DefaultValue(string value, Action<string> setter)
        {
            Value = value;
            Set = setter;
        }

        public string Value { get; private set; }
        public Action<string> Set { get; private set; }
    }
}
