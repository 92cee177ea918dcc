/*
 * Holds the whole application configuration as one object graph that XmlSerializer reads and
 * writes, with one section object per area plus RootPath, Version and load and modify timestamps.
 * Clone, FromXml and Serialize move the graph to and from XML. Update merges a partial
 * configuration into this one by reflection. The path helpers turn RootPath, WebService and
 * DataShare settings into folder and file paths, and cache each resolved folder in a private
 * property the first time it is asked for. Later setting changes do not refresh those cached
 * paths.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Obridor.Shared.Config
{
    /// <summary>
    /// XmlSerializer handles only public read/write members, so the private cached path properties
    /// are never written out. A deserialized or cloned instance therefore resolves its paths again
    /// from its own settings.
    /// </summary>
    public class ConfigurationDefinition
    {
        #region HELPER METHODS

        /// <summary>
        /// Deep clone the configuration object using XML serialisation method
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        public static ConfigurationDefinition Clone(ConfigurationDefinition original)
        {
            var clone = new ConfigurationDefinition();
            using (var ms = new MemoryStream())
            {
                var xmlSerializer = new XmlSerializer(typeof(ConfigurationDefinition));
                // The round trip copies only what XmlSerializer writes, so the clone shares no
                // section objects with the original and starts with empty path caches.
                xmlSerializer.Serialize(ms, original);
                ms.Position = 0;
                clone = (ConfigurationDefinition)xmlSerializer.Deserialize(ms);
            }
            // The copied timestamps are replaced, so the clone counts as freshly loaded and
            // modified, whatever the original's times were.
            clone.LastModified = DateTime.UtcNow;
            clone.LastLoaded = DateTime.UtcNow;
            return clone;
        }

        /// <summary>
        /// XmlNodeReader lets the serializer read an already loaded XmlDocument directly. Because
        /// the default constructor runs first, elements missing from the document keep the
        /// constructor's values: new empty sections and the current time.
        /// </summary>
        public static ConfigurationDefinition FromXml(System.Xml.XmlDocument doc)
        {
            ConfigurationDefinition config = new ConfigurationDefinition();
            XmlSerializer ser = new XmlSerializer(typeof(ConfigurationDefinition));
            using (var nodeReader = new System.Xml.XmlNodeReader(doc))
            {
                config = (ConfigurationDefinition)ser.Deserialize(nodeReader);
            }
            return config;
        }
        #endregion

        /// <summary>
        /// Decides whether UpdateProperties copies a value or recurses into it. Nullable&lt;T&gt;
        /// is unwrapped, so int? counts as simple. Any type that is not a class, such as DateTime
        /// or another struct, also counts as simple, so only classes other than string are
        /// descended into.
        /// </summary>
        private bool IsSimple(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                // nullable type, check if the nested type is simple.
                return IsSimple(type.GetGenericArguments()[0]);
            }
            return type.IsPrimitive
              || type.IsEnum
              || type.Equals(typeof(string))
              || type.Equals(typeof(decimal))
              || !type.IsClass;
        }

        /// <summary>
        /// Recursive merge: a null or empty-string value in origin never overwrites target, so a
        /// partial config only changes what it sets. Likewise a value type left at its default,
        /// such as an unset int 0 or a false bool, keeps the current value.
        /// </summary>
        private void UpdateProperties(Type t, object target, object origin)
        {
            // GetProperties returns only public properties, so the private cached folder paths are
            // never merged.
            var props = t.GetProperties().Where(p => p.CanRead && p.CanWrite);
            foreach (var pi in props)
            {
                // get value of complex property
                var val = pi.GetValue(origin, null);
                if (val != null && (!pi.PropertyType.Equals(typeof(string)) || !string.IsNullOrEmpty((string)val)))
                {
                    if (IsSimple(pi.PropertyType))
                    {
                        // Worked example for an int property: an origin value of 5 is copied,
                        // while 0 equals Activator.CreateInstance(int) and is skipped. For int?,
                        // CreateInstance returns null, so a set value of 0 compares unequal and is
                        // copied. Reference types such as string pass the first test and are
                        // always copied.
                        if (!pi.PropertyType.IsValueType || !val.Equals(Activator.CreateInstance(pi.PropertyType))) pi.SetValue(target, val);
                    }
                    else
                    {
                        // The merge writes into the target's existing section object instead of
                        // replacing it, so the target keeps its own section instances and only
                        // their properties change.
                        var childTarget = pi.GetValue(target, null);
                        UpdateProperties(pi.PropertyType, childTarget, val);
                    }
                }

            }
        }

        /// <summary>
        /// GetType() makes a derived instance serialize with its own type's serializer.
        /// </summary>
        public System.Xml.XmlDocument Serialize()
        {
            var doc = new System.Xml.XmlDocument();
            var xmlSerializer = new XmlSerializer(GetType());
            using (var ms = new MemoryStream())
            {
                xmlSerializer.Serialize(ms, this);
                ms.Position = 0;
                // IgnoreWhitespace drops the serializer's indentation, so the loaded document has
                // no whitespace-only text nodes.
                var xmlReaderSettings = new System.Xml.XmlReaderSettings { IgnoreWhitespace = true };
                using (var xmlReader = System.Xml.XmlReader.Create(ms, xmlReaderSettings))
                {
                    doc.Load(xmlReader);
                }
            }
            return doc;
        }
        
        public void Update(ConfigurationDefinition partialConfig)
        {
            var configType = typeof(ConfigurationDefinition);
            // The partial's own load time is not this config's.
            var lastLoaded = LastLoaded;
            // LastLoaded and LastModified are DateTime, which counts as simple and is never
            // default after construction, so the merge copies the partial's timestamps. That is
            // why LastLoaded is saved beforehand and LastModified is set afterwards. RootPath is
            // copied through its setter, and isExternal is copied only when the partial has true,
            // so a false never clears it.
            UpdateProperties(configType, this, partialConfig);
            LastLoaded = lastLoaded;
            LastModified = DateTime.UtcNow;
        }

        /// <summary>
        /// Stays empty when no RootPath attribute is read, and RootPath-based paths then resolve
        /// against the working folder.
        /// </summary>
        private string _rootPath = string.Empty;

        /// <summary>
        /// Gives every section a non-null instance, so the path helpers and the merge recursion
        /// find existing objects to work on. External and FaultLogging are given this instance.
        /// </summary>
        public ConfigurationDefinition()
        {
            isExternal = false;
            LastLoaded = DateTime.UtcNow;
            LastModified = DateTime.UtcNow;
            ActiveDirectory = new ActiveDirectoryDefinition();
            AddressSearch = new AddressSearchDefinition();
            ObridorServices = new ObridorServicesDefinition();
            CatalogueService = new CatalogueServiceDefinition();
            DataShare = new DataShareDefinition();
            EmailServer = new EmailServerDefinition();
            External = new ExternalDefinition(this);
            FeatureServer = new FeatureServerDefinition();
            FaultLogging = new FaultLoggingDefinition(this);
            Languages = new LanguagesDefinition();
            LocationSearch = new LocationSearchDefinition();
            MapEditor = new MapEditorDefinition();
            MapProxy = new MapProxyDefinition();
            MapServer = new MapServerDefinition();
            MyAlerts = new MyAlertsDefinition();
            MyAlertsService = new MyAlertsServiceDefinition();
            OwsEditor = new OgcEditorDefinition();
            PDF = new PDFDefinition();
            PrintService = new PrintServiceDefinition();
            Replication = new ReplicationDefinition();
            Search = new SearchDefinition();
            Security = new SecurityDefinition();
            Studio = new StudioDefinition();
            Utils = new UtilsDefinition();
            Web = new WebDefinition();
            WebService = new WebServiceDefinition();
            Workflow = new WorkflowDefinition();
            WPS = new WPSDefinition();
        }

        #region getPath helpers
        
        /// <summary>
        /// Appending the separator makes Uri treat from as a folder; without it MakeRelativeUri
        /// would work from its parent. Both arguments must be absolute, since new Uri throws on a
        /// relative string. Example: from C:\app\images and to C:\app\images\a b\x.png gives "a
        /// b/x.png", with forward slashes because the URI form is unescaped.
        /// </summary>
        private string GetRelativeName(string from, string to)
        {
            if (!from.EndsWith(Path.DirectorySeparatorChar.ToString())) from = from + Path.DirectorySeparatorChar;
            var fromUri = new Uri(from);
            var toUri = new Uri(to);
            return Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString());
        }
        
        /// <summary>
        /// Set on the first call and never cleared, so a later change to WebService.SourceRootDir
        /// does not move the images folder.
        /// </summary>
        private string ImageFolderPath { get; set; }

        public string GetImagesFolderPath()
        {
            // Base the new images folder on the web service root dir rather than any existing one in the map source
            if (string.IsNullOrEmpty(ImageFolderPath))
            {
                string path = Path.Combine(WebService.SourceRootDir, "images");
                // A relative SourceRootDir is resolved against the working folder as it is at the
                // first call.
                ImageFolderPath = Path.GetFullPath(path);
            }
            return ImageFolderPath;
        }

        public string GetImagePath(string imageName)
        {
            // GetFileName drops any folders from the argument, so "icons/logo.png" maps to the
            // images folder followed by logo.png.
            return Path.Combine(GetImagesFolderPath(), Path.GetFileName(imageName));
        }

        public string GetImageName(string imagePath)
        {
            return GetRelativeName(GetImagesFolderPath(), imagePath);
        }

        public string GetImageLegacyPath(string imageName)
        {
            // The parent of the images folder is the resolved source root, where images lived
            // directly.
            return Path.Combine(Directory.GetParent(GetImagesFolderPath()).FullName, Path.GetFileName(imageName));
        }

        public string GetImageLegacyName(string imagePath)
        {
            // Relative to that parent, a file such as ...\images\logo.png is named
            // "images/logo.png".
            return GetRelativeName(Path.GetDirectoryName(GetImagesFolderPath()), imagePath);
        }

        private string MapserverTemplatesFolderPath { get; set; }

        public string GetMapserverTemplatesFolderPath()
        {
            if (string.IsNullOrEmpty(MapserverTemplatesFolderPath))
            {
                // Unlike the images folder, this path is not passed through GetFullPath, so a
                // relative SourceRootDir leaves it relative. The data transforms folder below
                // behaves the same way.
                MapserverTemplatesFolderPath = Path.Combine(WebService.SourceRootDir, "mapserver");
            }
            return MapserverTemplatesFolderPath;
        }

        public string GetMapserverTemplatePath(string templateName)
        {
            return Path.Combine(GetMapserverTemplatesFolderPath(), Path.GetFileName(templateName));
        }

        private string DataTransformsFolderPath { get; set; }

        public string GetDataTransformsFolderPath()
        {
            if (string.IsNullOrEmpty(DataTransformsFolderPath))
            {
                DataTransformsFolderPath = Path.Combine(WebService.SourceRootDir, "xml");
            }
            return DataTransformsFolderPath;
        }

        public string GetDataTransformPath(string transformName)
        {
            return Path.Combine(GetDataTransformsFolderPath(), Path.GetFileName(transformName));
        }

        public string GetDataTransformName(string transformPath)
        {
            return GetRelativeName(GetDataTransformsFolderPath(), transformPath);
        }

        private string SLDFolderPath { get; set; }

        public string GetSLDFolderPath()
        {
            if (string.IsNullOrEmpty(SLDFolderPath))
            {
                string path = Path.Combine(WebService.SourceRootDir, "SLD");
                SLDFolderPath = Path.GetFullPath(path);
            }
            return SLDFolderPath;
        }

        private string PublisherTemplatesFolderPath { get; set; }

        public string GetPublisherTemplatesFolderPath()
        {
            if (string.IsNullOrEmpty(PublisherTemplatesFolderPath))
            {
                // Base the new templates folder on the web service root dir rather than any existing one in the map source
                string path = Path.Combine(WebService.SourceRootDir, "templates");
                PublisherTemplatesFolderPath = Path.GetFullPath(path);
            }
            return PublisherTemplatesFolderPath;
        }

        private string PrintTemplatesFolderPath { get; set; }

        public string GetPrintTemplatesFolderPath()
        {
            if (string.IsNullOrEmpty(PrintTemplatesFolderPath))
            {
                // Base the new templates folder on the web service root dir rather than any existing one in the map source
                string path = Path.Combine(WebService.SourceRootDir, "print", "templates");
                PrintTemplatesFolderPath = Path.GetFullPath(path);
            }
            return PrintTemplatesFolderPath;
        }

        public string GetPrintTemplatePath(string templateName)
        {
            return Path.Combine(GetPrintTemplatesFolderPath(), Path.GetFileName(templateName));
        }

        public string GetCustomPrintTemplatesFolderPath()
        {
            string path;
            // This guard applies only to the first branch; the else branch never reads WebService.
            bool sourceRoot = this.WebService != null && !string.IsNullOrEmpty(this.WebService.SourceRootDir);
            if (string.IsNullOrEmpty(this.PDF.CustomFolder) && sourceRoot)
            {
                path = Path.Combine(this.WebService.SourceRootDir, "custom", "print", "templates");
                // Writes the derived folder back into the PDF section, so it is serialized with
                // the configuration and later calls take the else branch.
                this.PDF.CustomFolder = path;
            }
            else
            {
                // Only a rooted CustomFolder is returned. A relative CustomFolder, or an empty one
                // when there is no source root, gives "".
                if (Path.IsPathRooted(this.PDF.CustomFolder))
                    path = this.PDF.CustomFolder; 
                else
                    path = "";
            }
            return path;
        }

        public string GetCustomPrintTemplatePath(string templateName)
        {
            // When the folder is "", Path.Combine returns the bare file name, which is then
            // relative to the working folder.
            return Path.Combine(this.GetCustomPrintTemplatesFolderPath(), Path.GetFileName(templateName));
        }

        private string DataShareRootPath { get; set; }
        
        /// <summary>
        /// Resolution order: add ".xml" when there is no extension, then for a relative name prefer
        /// the file relative to the working folder, then RootPath\config\name when that file exists,
        /// else place it under RootMapSourcePath.
        /// </summary>
        public string GetDataShareRootPath()
        {
            if (string.IsNullOrEmpty(DataShareRootPath))
            {
                var dataShareFile = DataShare.ConfigFile;
                if (!Path.HasExtension(dataShareFile))
                {
                    // Example: a ConfigFile of "shares" becomes "shares.xml".
                    dataShareFile = Path.ChangeExtension(dataShareFile, "xml");
                }

                if (!Path.IsPathRooted(dataShareFile))
                {
                    // Example: with RootPath C:\obr\ this is C:\obr\config\shares.xml.
                    var parentPath = Path.Combine(RootPath, "config", dataShareFile);
                    // A name relative to the working folder (the shipped settings) is taken as it is.
                    if (File.Exists(dataShareFile))
                    {
                        dataShareFile = Path.GetFullPath(dataShareFile);
                    }
                    else if (File.Exists(parentPath))
                    {
                        dataShareFile = parentPath;
                    }
                    else
                    {
                        // This uses GetRootMapSourcePath, so the root map source is resolved if not yet cached.
                        dataShareFile = Path.Combine(GetRootMapSourcePath(), dataShareFile);
                    }
                }

                DataShareRootPath = dataShareFile;
            }
            return DataShareRootPath;
        }

        private string[] DataShareConfigNames { get; set; }

        public string[] GetDataShareConfigNames()
        {
            // An empty list counts as uncached, so a file listing no Config elements is read again
            // on each call.
            if (DataShareConfigNames == null || DataShareConfigNames.Length == 0)
            {
                var doc = XDocument.Load(GetDataShareRootPath());
                // Takes the text of each Config child of the root element, in document order.
                DataShareConfigNames = (from c in doc.Root.Elements("Config") select c.Value).ToArray();
            }
            return DataShareConfigNames;
        }

        public string GetDataShareDefaultConfigPath()
        {
            // The first listed name is the default. If none are listed, the index throws.
            var configReference = GetDataShareConfigNames()[0];
            return GetDataShareConfigPath(configReference);
        }

        public string GetDataShareConfigPath(string configName)
        {
            string path;
            if (Path.IsPathRooted(configName))
            {
                path = configName;
            }
            else
            {
                // Example: with a data share file at C:\d\share.xml, the name "main" resolves to
                // C:\d\main.xml.
                path = Path.Combine(Path.GetDirectoryName(GetDataShareRootPath()), configName);
            }

            if (!Path.HasExtension(path))
            {
                path = Path.ChangeExtension(path, "xml");
            }
            return Path.GetFullPath(path);
        }

        private string MapSourcesFolderPath { get; set; }

        public string GetMapSourcesFolderPath()
        {
            if (string.IsNullOrEmpty(MapSourcesFolderPath))
            {
                var defaultOldConfigRoot = Path.Combine(RootPath, "mapsources");
                // An existing RootPath\mapsources folder is preferred; otherwise RootPath\config
                // is used without checking that it exists.
                var configPath = (Directory.Exists(defaultOldConfigRoot))
                    ? defaultOldConfigRoot
                    : Path.Combine(RootPath, "config");
                MapSourcesFolderPath = Path.GetFullPath(configPath);
            }
            return MapSourcesFolderPath;
        }

        public string GetMapSourcePath(string name)
        {
            // The name may include subfolders; ".xml" is added only when it has no extension.
            string path = Path.Combine(GetMapSourcesFolderPath(), name);
            if (!Path.HasExtension(path))
            {
                path = Path.ChangeExtension(path, "xml");
            }
            return Path.GetFullPath(path);
        }

        public string GetMapSourceName(string path)
        {
            return GetRelativeName(GetMapSourcesFolderPath(), path);
        }

        public string GetMapSourceNameNoExtension(string path)
        {
            // Cuts at the first dot of the relative name, so "region/roads.xml" gives
            // "region/roads" and "a.b.xml" gives "a". A name without a dot makes IndexOf return
            // -1, and Substring then throws.
            return GetMapSourceName(path).Substring(0, GetMapSourceName(path).IndexOf('.'));
        }

        private string LanguagesFolderPath { get; set; }

        public string GetLanguagesFolderPath()
        {
            if (string.IsNullOrEmpty(LanguagesFolderPath))
            {
                var defaultOldLangRoot = Path.Combine(RootPath, "languages");
                // Same rule as the map sources folder: RootPath\languages if it exists, else
                // RootPath\config.
                var langPath = Directory.Exists(defaultOldLangRoot) ? defaultOldLangRoot : Path.Combine(RootPath, "config");
                LanguagesFolderPath = Path.GetFullPath(langPath);
            }
            return LanguagesFolderPath;
        }

        public string GetLanguagePath(string name)
        {
            string path = Path.Combine(GetLanguagesFolderPath(), name);
            if (!Path.HasExtension(path))
            {
                path = Path.ChangeExtension(path, "xml");
            }
            // Unlike GetMapSourcePath, the result is not passed through GetFullPath, so ".."
            // segments in the name remain.
            return path;
        }

        private string RootMapSourcePath { get; set; }

        public string GetRootMapSourcePath()
        {
            if (string.IsNullOrEmpty(RootMapSourcePath))
            {
                var rootFile = WebService.ConfigRootFile;
                if (!Path.HasExtension(rootFile))
                {
                    rootFile = Path.ChangeExtension(rootFile, "xml");
                }

                // A file that exists relative to the working folder wins. Otherwise the name is
                // placed under the map sources folder without checking that the file exists.
                if (File.Exists(rootFile))
                {
                    rootFile = Path.GetFullPath(rootFile);
                }
                else
                {
                    rootFile = Path.Combine(GetMapSourcesFolderPath(), rootFile);
                }

                RootMapSourcePath = rootFile;
            }

            return RootMapSourcePath;
        }
        #endregion
        
        public string DefaultLanguage { get; set; }
        /// <summary>
        /// Written as XML elements. FromXml keeps the stored times, while Clone and Update replace
        /// them as described there.
        /// </summary>
        public DateTime LastModified { get; set; }
        public DateTime LastLoaded { get; set; }
        /// <summary>
        /// Starts false and is set true only by the RootPath setter, by FromXml or by a merge.
        /// </summary>
        public bool isExternal { get; set; }

        /// <summary>
        /// During deserialization the setter runs only when the attribute is present, so a missing
        /// or empty RootPath leaves _rootPath empty.
        /// </summary>
        [XmlAttribute("RootPath")]
        public string RootPath
        {
            get
            {
                return _rootPath;
            }
            set
            {
                // An empty value is ignored. A value starting with "http" only marks the config
                // external and leaves the path unchanged. Otherwise a trailing backslash is
                // ensured (the system's separator), so "C:\x" becomes "C:\x\". A null value throws.
                if (value.Length > 0)
                {
                    if (value.StartsWith("http"))
                    {
                        isExternal = true;
                        return;
                    }
                    else if (value.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                    {
                        _rootPath = value;
                        return;
                    }
                    _rootPath = value + System.IO.Path.DirectorySeparatorChar;
                }
            }
        }

        [XmlAttribute("Version")]
        public string Version { get; set; }

        /// <summary>
        /// Each section is a child element. A section missing from the XML keeps the empty instance
        /// created by the constructor.
        /// </summary>
        public ActiveDirectoryDefinition ActiveDirectory { get; set; }
        public AddressSearchDefinition AddressSearch { get; set; }
        public ObridorServicesDefinition ObridorServices { get; set; }
        public CatalogueServiceDefinition CatalogueService { get; set; }
        public DataShareDefinition DataShare { get; set; }
        public EmailServerDefinition EmailServer { get; set; }
        public ExternalDefinition External { get; set; }
        public FeatureServerDefinition FeatureServer { get; set; }
        public FaultLoggingDefinition FaultLogging { get; set; }
        public LanguagesDefinition Languages { get; set; }
        public LocationSearchDefinition LocationSearch { get; set; }
        public MapProxyDefinition MapProxy { get; set; }
        public MapServerDefinition MapServer { get; set; }
        public MyAlertsDefinition MyAlerts { get; set; }
        public MyAlertsServiceDefinition MyAlertsService { get; set; }
        public PDFDefinition PDF { get; set; }
        public PrintServiceDefinition PrintService { get; set; }
        public ReplicationDefinition Replication { get; set; }
        public SearchDefinition Search { get; set; }
        public SecurityDefinition Security { get; set; }
        public StudioDefinition Studio { get; set; }
        public UtilsDefinition Utils { get; set; }
        public WebDefinition Web { get; set; }
        public WebServiceDefinition WebService { get; set; }
        public WorkflowDefinition Workflow { get; set; }
        public MapEditorDefinition MapEditor { get; set; }
        public OgcEditorDefinition OwsEditor { get; set; }
        public WPSDefinition WPS { get; set; }

    }
}
