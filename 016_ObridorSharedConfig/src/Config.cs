/*
 * Holds the settings objects for a mapping web client, its web services, images, maps, workflow
 * tools, workspaces and the central service credentials, most properties tagged with a Testable
 * attribute naming a value kind. Many numeric settings keep a nullable backing field, so the
 * getter returns a fixed default until a value is assigned. Workspaces are read from XML nodes. A
 * workspace holding a ConfigurationDefinition fragment overlays it onto a serialized copy of
 * App.Config and rebuilds its own configuration, refreshed lazily whenever App.Config reports a
 * later LastModified. Service credentials fall back to App.Config when the local value is empty
 * and the URI is not standalone.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using log4net;

namespace Obridor.Shared.Config
{
    /// <summary>
    /// This class provides the key properties and some methods to use in the Web Client.
    /// </summary>
    public class WebDefinition
    {
        /// <summary>
        /// Spatial reference pair rendered as "SRS:SRID"; with nothing assigned, ToString yields
        /// "EPSG:27700".
        /// </summary>
        public class ProjectionDefinition
        {
            /// <summary>
            /// Defaults to "EPSG" and, unlike SRID, is stored directly with no nullable fallback,
            /// so assigning null makes ToString print an empty prefix before the colon.
            /// </summary>
            private string _srs = "EPSG";
            /// <summary>
            /// Null until assigned, which lets SRID tell an unset value from an explicit one.
            /// </summary>
            private int? _srid;

            /// <summary>
            /// Returns 27700 until a value is set; any assigned integer, including 0, is returned
            /// as given.
            /// </summary>
            [Testable(Type = "Integer")]
            public int SRID
            {
                get
                {
                    return (_srid.HasValue) ? _srid.Value : 27700;
                }
                set
                {
                    _srid = value;
                }
            }
            [Testable(Type = "String")]
            public string SRS
            {
                get
                {
                    return _srs;
                }
                set
                {
                    _srs = value;
                }
            }

            /// <summary>
            /// Joins SRS and SRID with a colon, so SRS "ABC" and SRID 4 yield "ABC:4".
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0}:{1}", SRS, SRID);
            }
        }

        private string _cookieHost = string.Empty;
        /// <summary>
        /// The nullable backing fields in this class separate "never set" from a real value, so
        /// each getter substitutes its default only while the field is null. Once a setter runs,
        /// even with 0, the default no longer applies.
        /// </summary>
        private int? _cookieExpiry = null;
        private bool _CompressOgcFilters = false;

        /// <summary>
        /// Nested definitions are created eagerly, so reading Content, Projection, MyArea or
        /// MyHouse yields an object unless a setter replaced it with null.
        /// </summary>
        private ContentDefinition _Content = new ContentDefinition();
        private ProjectionDefinition _Projection = new ProjectionDefinition();


        private string _defaultPrintTemplate = string.Empty;
        private int? _defaultTabNumber = null;
        private string _disclaimerPage = string.Empty;
        private string _findNearestDistances = string.Empty;
        private string _findNearestResults = string.Empty;
        private bool _autoRefresh = false;
        private int? _refreshAfter = null;
        private bool _forcePanelConfig = false;
        private bool _forceThematic = false;
        private string _helpPage = string.Empty;
        private string _mapSource = string.Empty;
        private string _mapPage = string.Empty;
        private int? _dpi = null;
        private int? _mapPixelTolerance = null;
        private int? _infoClickSlopSetting = null;
        private int? _mapTipsDelay = null;
        private string _mapType = string.Empty;
        private MyPagesDefinition _myArea = new MyPagesDefinition();
        private MyPagesDefinition _myHouse = new MyPagesDefinition();
        private int? _myPagesColumns = null;
        private string _udpTags = string.Empty;
        private string _url = string.Empty;


        [Testable(Type = "String")]
        public string CookieHost
        {
            get
            {
                return _cookieHost;
            }
            set
            {
                _cookieHost = value;
            }
        }

        /// <summary>
        /// Falls back to 30 while unset.
        /// </summary>
        [Testable(Type = "Int32")]
        public int CookieExpiry
        {
            get
            {
                return (_cookieExpiry.HasValue) ? _cookieExpiry.Value : 30;
            }
            set
            {
                _cookieExpiry = value;
            }
        }

        [Testable(Type = "Boolean")]
        public bool CompressOgcFilters
        {
            get { return _CompressOgcFilters; }
            set { _CompressOgcFilters = value; }
        }

        [Testable(Type = "ContentDefinition")]
        public ContentDefinition Content
        {
            get { return _Content; }
            set { _Content = value; }
        }

        [Testable(Type = "ProjectionDefinition")]
        public ProjectionDefinition Projection
        {
            get { return _Projection; }
            set { _Projection = value; }
        }
        [Testable(Type = "File")]
        public string DefaultPrintTemplate
        {
            get
            {
                return _defaultPrintTemplate;
            }
            set
            {
                _defaultPrintTemplate = value;
            }
        }
        /// <summary>
        /// Falls back to 0 while unset.
        /// </summary>
        [Testable(Type = "Integer")]
        public int DefaultTabNumber
        {
            get
            {
                return (_defaultTabNumber.HasValue) ? _defaultTabNumber.Value : 0;
            }
            set
            {
                _defaultTabNumber = value;
            }
        }
        [Testable(Type = "File")]
        public string DisclaimerPage
        {
            get
            {
                return _disclaimerPage;
            }
            set
            {
                _disclaimerPage = value;
            }
        }
        [Testable(Type = "String")]
        public string FindNearestDistances
        {
            get
            {
                return _findNearestDistances;
            }
            set
            {
                _findNearestDistances = value;
            }
        }
        [Testable(Type = "String")]
        public string FindNearestResults
        {
            get
            {
                return _findNearestResults;
            }
            set
            {
                _findNearestResults = value;
            }
        }
        [Testable(Type = "Boolean")]
        public bool AutoRefresh
        {
            get
            {
                return _autoRefresh;
            }
            set
            {
                _autoRefresh = value;
            }
        }
        /// <summary>
        /// Unset reads as 30. Negative assignments are clamped, so setting -5 stores and returns 0,
        /// while 45 is kept as 45.
        /// </summary>
        [Testable(Type = "Integer")]
        public int RefreshAfter
        {
            get
            {
                return (_refreshAfter.HasValue) ? _refreshAfter.Value : 30;
            }
            set
            {
                _refreshAfter = (value < 0) ? 0 : value;
            }
        }
        [Testable(Type = "Boolean")]
        public bool ForcePanelConfig
        {
            get
            {
                return _forcePanelConfig;
            }
            set
            {
                _forcePanelConfig = value;
            }
        }
        [Testable(Type = "Boolean")]
        public bool ForceThematic
        {
            get
            {
                return _forceThematic;
            }
            set
            {
                _forceThematic = value;
            }
        }

        [Testable(Type = "File")]
        public string HelpPage
        {
            get
            {
                return _helpPage;
            }
            set
            {
                _helpPage = value;
            }
        }

        [Testable(Type = "String")]
        public string MapSource
        {
            get
            {
                return _mapSource;
            }
            set
            {
                _mapSource = value;
            }
        }
        [Testable(Type = "URL")]
        public string MapPage
        {
            get
            {
                return _mapPage;
            }
            set
            {
                _mapPage = value;
            }
        }
        /// <summary>
        /// Falls back to 72 while unset.
        /// </summary>
        [Testable(Type = "Int")]
        public int MapDPI
        {
            get
            {
                return (_dpi.HasValue) ? _dpi.Value : 72;
            }
            set
            {
                _dpi = value;
            }
        }
        /// <summary>
        /// Falls back to 0 while unset.
        /// </summary>
        [Testable(Type = "Integer")]
        public int MapPixelTolerance
        {
            get
            {
                return (_mapPixelTolerance.HasValue) ? _mapPixelTolerance.Value : 0;
            }
            set
            {
                _mapPixelTolerance = value;
            }
        }

        /// <summary>
        /// Carries no Testable attribute, unlike its neighbours; falls back to 1 while unset.
        /// </summary>
        public int InfoClickSlopSetting
        {
            get
            {
                return (_infoClickSlopSetting.HasValue) ? _infoClickSlopSetting.Value : 1;
            }
            set
            {
                _infoClickSlopSetting = value;
            }
        }

        /// <summary>
        /// Falls back to 0 while unset.
        /// </summary>
        [Testable(Type = "Integer")]
        public int MapTipsDelay
        {
            get
            {
                return (_mapTipsDelay.HasValue) ? _mapTipsDelay.Value : 0;
            }
            set
            {
                _mapTipsDelay = value;
            }
        }
        [Testable(Type = "String")]
        public string MapType
        {
            get
            {
                return _mapType;
            }
            set
            {
                _mapType = value;
            }
        }
        [Testable(Type = "MyAreaDefinition")]
        public MyPagesDefinition MyArea
        {
            get
            {
                return _myArea;
            }
            set
            {
                _myArea = value;
            }
        }
        [Testable(Type = "MyHouseDefinition")]
        public MyPagesDefinition MyHouse
        {
            get
            {
                return _myHouse;
            }
            set
            {
                _myHouse = value;
            }
        }
        public string MyHouseURL
        {
            get
            {
                return _url + "/" + _myHouse.Page;
            }
        }

        /// <summary>
        /// Falls back to 3 while unset.
        /// </summary>
        [Testable(Type = "Integer")]
        public int MyPagesColumns
        {
            get
            {
                return (_myPagesColumns.HasValue) ? _myPagesColumns.Value : 3;
            }
            set
            {
                _myPagesColumns = value;
            }
        }
        [Testable(Type = "String")]
        public string UDPTags
        {
            get
            {
                return _udpTags;
            }
            set
            {
                _udpTags = value;
            }
        }
        [Testable(Type = "URL")]
        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }
    }

    /// <summary>
    /// Holds two file-tagged settings, both empty strings until assigned.
    /// </summary>
    public class ContentDefinition
    {
        private string _welcome = string.Empty;
        private string _noPanels = string.Empty;


        [Testable(Type = "File")]
        public string Welcome
        {
            get
            {
                return _welcome;
            }
            set
            {
                _welcome = value;
            }
        }
        [Testable(Type = "File")]
        public string NoPanels
        {
            get
            {
                return _noPanels;
            }
            set
            {
                _noPanels = value;
            }
        }
    }

    /// <summary>
    /// Holds the server-side settings. Several URL setters normalize a trailing slash, and the
    /// Lookup and Locate addresses are derived from URL on every read.
    /// </summary>
    public class WebServiceDefinition
    {
        private string _sourceRootDir = string.Empty;
        private MapDefinition _map = new MapDefinition();
        private string _pdfMakerURL = string.Empty;
        private string _rssXSL = string.Empty;
        private string _url = string.Empty;
        private string _metadataWebServiceURL = string.Empty;
        private string _webstudioURL = string.Empty;
        private string _lookupServiceURL = string.Empty;
        private string _locateServiceURL = string.Empty;

        [Testable(Type = "Directory")]
        public string SourceRootDir
        {
            get
            {
                return _sourceRootDir;
            }
            set
            {
                _sourceRootDir = value;
                // A trailing separator (a backslash on Windows) is always added, so paths can be joined directly. An empty
                // string becomes the separator alone. A null value throws.
                if (!_sourceRootDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) _sourceRootDir += System.IO.Path.DirectorySeparatorChar;
            }
        }
        /// <summary>
        /// These auto-properties start as empty strings or fresh objects, so they are never null
        /// unless a caller assigns null.
        /// </summary>
        [Testable(Type = "String")]
        public string ChartType { get; set; } = string.Empty;
        [Testable(Type = "File")]
        public string ConfigRootFile { get; set; } = string.Empty;
        [Testable(Type = "ImageDefinition")]
        public ImageDefinition Image { get; set; } = new ImageDefinition();
        [Testable(Type = "MapDefinition")]
        public MapDefinition Map
        {
            get
            {
                return _map;
            }
            set
            {
                _map = value;
            }
        }
        [Testable(Type = "URL")]
        public string PDFMakerURL
        {
            get
            {
                return _pdfMakerURL;
            }
            set
            {
                _pdfMakerURL = value;
            }
        }
        [Testable(Type = "File")]
        public string RSSXSL
        {
            get
            {
                return _rssXSL;
            }
            set
            {
                _rssXSL = value;
            }
        }
        [Testable(Type = "URL")]
        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                if (value != "")
                {
                    _url = value;
                    if (!_url.EndsWith("/")) _url += "/";
                }
            }
        }

        /// <summary>
        /// Null or empty values are stored as given. Any other value gains a trailing slash if it
        /// lacks one, so a relative path can be appended without adding a separator.
        /// </summary>
        [Testable(Type = "URL")]
        public string MetadataWebServiceURL
        {
            get
            {
                return _metadataWebServiceURL;
            }
            set
            {
                _metadataWebServiceURL = value;
                if (!string.IsNullOrEmpty(_metadataWebServiceURL) && !_metadataWebServiceURL.EndsWith("/")) _metadataWebServiceURL += "/";
            }
        }

        /// <summary>
        /// Normalized the same way as MetadataWebServiceURL, so non-empty values always end in a
        /// slash.
        /// </summary>
        [Testable(Type = "URL")]
        public string WebStudioURL
        {
            get
            {
                return _webstudioURL;
            }
            set
            {
                _webstudioURL = value;
                if (!string.IsNullOrEmpty(_webstudioURL) && !_webstudioURL.EndsWith("/")) _webstudioURL += "/";
            }
        }

        [Testable(Type = "URL")]
        public string LookupServiceURL
        {
            get
            {
                // URL normally ends in a slash already, so this append runs only while URL is
                // still empty. It then assigns "/" through the URL setter, so an unset URL yields
                // "/Lookup.asmx" and leaves URL as "/" afterwards.
                if (!URL.EndsWith("/")) URL += "/";
                _lookupServiceURL = URL + "Lookup.asmx";
                return _lookupServiceURL;
            }
            set
            {
                _lookupServiceURL = value;
            }
        }

        /// <summary>
        /// Built like LookupServiceURL, from URL plus "Locate.asmx"; the setter's value is
        /// overwritten on the next read.
        /// </summary>
        [Testable(Type = "URL")]
        public string LocateServiceURL
        {
            get
            {
                if (!URL.EndsWith("/")) URL += "/";
                _locateServiceURL = URL + "Locate.asmx";
                return _locateServiceURL;
            }
            set
            {
                _locateServiceURL = value;
            }
        }

        /// <summary>
        /// Plain flag stored beside its property; false until set.
        /// </summary>
        private bool _useSingleMyHouse = false;
        [Testable(Type = "Boolean")]
        public bool UseSingleMyHouse
        {
            get
            {
                return _useSingleMyHouse;
            }
            set
            {
                _useSingleMyHouse = value;
            }
        }
    }

    /// <summary>
    /// Image output settings: a format string, empty until set, and a transparency flag, false
    /// until set.
    /// </summary>
    public class ImageDefinition
    {
        private string _format = string.Empty;
        private bool _transparent = false;

        [Testable(Type = "String")]
        public string Format
        {
            get
            {
                return _format;
            }
            set
            {
                _format = value;
            }
        }
        [Testable(Type = "Boolean")]
        public bool Transparent
        {
            get
            {
                return _transparent;
            }
            set
            {
                _transparent = value;
            }
        }
    }
    /// <summary>
    /// Holds an image directory path and an image URL, both empty until set. Neither is normalized,
    /// unlike the slash handling in WebServiceDefinition.
    /// </summary>
    public class MapDefinition
    {
        private string _imagePath = string.Empty;
        private string _imageURL = string.Empty;
        [Testable(Type = "Directory")]
        public string ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                _imagePath = value;
            }
        }
        [Testable(Type = "URL")]
        public string ImageURL
        {
            get
            {
                return _imageURL;
            }
            set
            {
                _imageURL = value;
            }
        }
    }
    /// <summary>
    /// Workflow settings: file-tagged paths that start empty, an Email definition created eagerly,
    /// and a Timeout with a default.
    /// </summary>
    public class WorkflowDefinition
    {
        private int? _timeout = null;
        [Testable(Type = "File")]
        public string ConsoleAppPath { get; set; } = string.Empty;
        [Testable(Type = "File")]
        public string SyncAppPath { get; set; } = string.Empty;
        [Testable(Type = "File")]
        public string ConTypes { get; set; } = string.Empty;
        [Testable(Type = "File")]
        public string Errors { get; set; } = string.Empty;
        [Testable(Type = "File")]
        public string NltOptions { get; set; } = string.Empty;
        [Testable(Type = "File")]
        public string Settings { get; set; } = string.Empty;
        [Testable(Type = "EmailObject")]
        public EmailDefinition Email { get; set; } = new EmailDefinition();
        /// <summary>
        /// Falls back to 500 while unset.
        /// </summary>
        [Testable(Type = "Integer")]
        public int Timeout
        {
            get
            {
                return (_timeout.HasValue) ? _timeout.Value : 500;
            }
            set
            {
                _timeout = value;
            }
        }
        [Testable(Type = "File")]
        public string DynamicDataSourcePath { get; set; } = "";
    }
    /// <summary>
    /// One workspace read from a Workspace XML node: a name, a language, two lists of map source
    /// names and an optional configuration overlay. Its Config is App.Config with that overlay
    /// applied, rebuilt when App.Config changes.
    /// </summary>
    public class WorkspaceDefinition
    {
        private static readonly ILog log = LogManager.GetLogger("MapSource");

        /// <summary>
        /// Holds the DefaultMyHouse element when present. It stays null otherwise, which makes
        /// DefaultMyHouse fall back to the MyHouse list.
        /// </summary>
        private XmlNode _defaultMyHouse = null;
        private ConfigurationDefinition _Config = null;
        /// <summary>
        /// Merges source into target in place, matching by structure. Every source attribute is
        /// imported into target's document and set by name, replacing a same-named attribute or
        /// adding a new one. Element children are paired with target's first child of the same name
        /// and merged recursively; a source element with no counterpart is skipped, so the overlay
        /// can only change nodes target already has. A text child replaces target's whole inner
        /// text, and a CDATA child replaces target's first child with a new CDATA section.
        /// </summary>
        private static void RecursiveNodeUpdate(XmlNode target, XmlNode source)
        {
            foreach (XmlAttribute xmlNode in source.Attributes)
            {
                // ImportNode is needed because XmlDocument rejects nodes owned by a different
                // document. SetNamedItem then overwrites the attribute of the same name, so source
                // values win.
                target.Attributes.SetNamedItem(target.OwnerDocument.ImportNode(xmlNode, true));
            }
            if (source.HasChildNodes)
            {
                foreach (XmlNode childNode in source.ChildNodes)
                {
                    switch (childNode.NodeType)
                    {
                        case XmlNodeType.Text:
                            // Takes source's full InnerText, not just this child's text, and
                            // setting InnerText drops all of target's existing children.
                            target.InnerText = source.InnerText;
                            break;
                        case XmlNodeType.CDATA:
                            XmlCDataSection cdata = target.OwnerDocument.CreateCDataSection(source.ChildNodes[0].InnerText);
                            // Only target's first child is removed before the new CDATA section is
                            // appended, and the new section's text comes from source's first
                            // child.
                            if (target.HasChildNodes) target.RemoveChild(target.ChildNodes[0]);
                            target.AppendChild(target.OwnerDocument.CreateCDataSection(source.ChildNodes[0].InnerText));
                            break;
                        default:
                            // Comments, whitespace and other non-element node kinds fall through
                            // here and are ignored.
                            if (childNode.NodeType != XmlNodeType.Element) break;
                            // A bare name in SelectSingleNode finds the first direct child with
                            // that name, so among repeated siblings only the first target match is
                            // updated, once for each matching source child.
                            XmlNode targetNode = target.SelectSingleNode(childNode.Name);
                            if (targetNode != null)
                            {
                                RecursiveNodeUpdate(targetNode, childNode);
                            }
                            break;
                    }
                }
            }
            else
            {
                // A childless source element has a null Value, so the matching target element has
                // its text cleared; an empty overlay element therefore blanks the setting rather
                // than leaving it untouched.
                if (source.Value == null && target.NodeType == XmlNodeType.Element)
                {
                    target.InnerText = string.Empty;
                    return;
                }
                target.Value = source.Value;
            }
        }

        /// <summary>
        /// Both lists are created before the try, so they stay non-null even when parsing fails
        /// part way. A missing name or lang attribute throws inside the try; the error is logged as
        /// Fatal and the object keeps whatever was read up to that point.
        /// </summary>
        public WorkspaceDefinition(XmlNode definition)
        {
            MyHouseMapSources = new List<string>();
            MyMapsMapSources = new List<string>();
            try
            {
                Name = definition.Attributes["name"].InnerText;
                Language = definition.Attributes["lang"].InnerText;
                _defaultMyHouse = definition.SelectSingleNode("DefaultMyHouse");
                // Names are trimmed, so whitespace around MapName text does not break the later
                // case-insensitive comparisons.
                foreach (XmlNode n in definition.SelectNodes("MyMapsMapSources/MapName"))
                {
                    MyMapsMapSources.Add(n.InnerText.Trim());
                }
                foreach (XmlNode n in definition.SelectNodes("MyHouseMapSources/MapName"))
                {
                    MyHouseMapSources.Add(n.InnerText.Trim());
                }
                // Keeps the overlay node for later rebuilds. UpdateConfig must run after this
                // assignment because it reads this node.
                _WorkspaceConfig = definition.SelectSingleNode("ConfigurationDefinition");
               
                UpdateConfig();
            }
            catch (Exception ex)
            {
                log.Fatal("Error loading the Workspace definitions:", ex);
            }
        }

        /// <summary>
        /// Builds _Config from App.Config. With a non-empty overlay, App.Config is serialized to a
        /// fresh XmlDocument, the overlay is merged onto its root element, and the result is parsed
        /// back; because each rebuild starts from a new serialization, earlier overlays do not
        /// stack. Without an overlay, the workspace gets a clone of App.Config.
        /// </summary>
        private void UpdateConfig()
        {
            if (_WorkspaceConfig != null && _WorkspaceConfig.ChildNodes.Count > 0)
            {

                    XmlDocument _Source = App.Config.Serialize();
                    // The overlay node's own attributes land on the document root and its children
                    // are matched below the root, so the fragment must mirror the layout that
                    // Serialize produces.
                    RecursiveNodeUpdate(_Source.DocumentElement, _WorkspaceConfig);
                    _Config = ConfigurationDefinition.FromXml(_Source);

            }
            else
            {
                _Config = ConfigurationDefinition.Clone(App.Config);
            }
        }
        private XmlNode _WorkspaceConfig { get; set; }
        /// <summary>
        /// Rebuilt lazily: on the first read when App.Config exists, and again whenever the cached
        /// copy's LastModified is earlier than App.Config's. Changes to the global configuration
        /// therefore reach each workspace on its next read.
        /// </summary>
        public ConfigurationDefinition Config
        {
            
            get
            {
                if (_Config == null && App.Config != null)
                {
                    UpdateConfig();
                }
                else if (_Config.LastModified < App.Config.LastModified)
                {
                    UpdateConfig();
                }
                return _Config;
            }
        }

        public string Name { get; set; }
        public string Language { get; set; }

        public List<string> MyMapsMapSources { get; set; }
        /// <summary>
        /// Case-insensitive linear scan via ToLower that stops at the first match, so "Roads"
        /// matches an entry "roads".
        /// </summary>
        public bool HasMyMapsMapSource(string mapsource)
        {
            bool _retbool = false;
            foreach (string ms in MyMapsMapSources)
            {
                if (ms.ToLower() == mapsource.ToLower())
                {
                    _retbool = true;
                    break;
                }
            }
            return _retbool;
        }
        public List<string> MyHouseMapSources { get; set; }
        /// <summary>
        /// Same case-insensitive scan as HasMyMapsMapSource, over the MyHouse list.
        /// </summary>
        public bool HasMyHouseMapSource(string mapsource)
        {
            bool _retbool = false;
            foreach (string ms in MyHouseMapSources)
            {
                if (ms.ToLower() == mapsource.ToLower())
                {
                    _retbool = true;
                    break;
                }
            }
            return _retbool;
        }
        /// <summary>
        /// First MyMaps map source in document order, or an empty string when the list is empty.
        /// </summary>
        public string DefaultSource
        {
            get
            {
                if (MyMapsMapSources.Count > 0)
                {
                    return MyMapsMapSources[0];
                }
                else
                {
                    return "";
                }
            }

        }
        /// <summary>
        /// An explicit DefaultMyHouse element wins, with its InnerText returned untrimmed.
        /// Otherwise the first MyHouse map source is returned, or an empty string when that list is
        /// empty.
        /// </summary>
        public string DefaultMyHouse
        {
            get
            {
                if (_defaultMyHouse != null)
                {
                    return _defaultMyHouse.InnerText;
                }
                else if (MyHouseMapSources.Count > 0)
                {
                    return MyHouseMapSources[0];
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// True when at least one MyMaps map source was loaded.
        /// </summary>
        public bool HasMyMaps
        {
            get
            {
                if (MyMapsMapSources.Count == 0)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// True when at least one MyHouse map source was loaded.
        /// </summary>
        public bool HasMyHouse
        {
            get
            {
                if (MyHouseMapSources.Count == 0)
                {
                    return false;
                }
                return true;
            }
        }
    }

    /// <summary>
    /// Untyped list of WorkspaceDefinition objects with lookup by position or by name. The source
    /// document is marked NonSerialized, so it is dropped when the collection is serialized.
    /// </summary>
    [Serializable]
    public class WorkspacesCollection : System.Collections.CollectionBase
    {
        private static readonly ILog log = LogManager.GetLogger("MapSource");
        [NonSerialized]
        private XmlDocument _source;

        /// <summary>
        /// Appends one workspace per Workspace node under /MapSpur/Workspaces without clearing
        /// existing entries, so loading the same document twice yields duplicates. The document is
        /// kept afterwards.
        /// </summary>
        public void LoadUp(XmlDocument sourceConfig)
        {
            foreach (XmlNode node in sourceConfig.SelectNodes("/MapSpur/Workspaces/Workspace"))
            {
                WorkspaceDefinition ws = new WorkspaceDefinition(node);
                InnerList.Add(ws);
            }
            _source = sourceConfig;
        }

        /// <summary>
        /// Looks the workspace up by name and tests both lists with an ordinal case-insensitive
        /// comparison; Find returns null when nothing matches. An unknown name makes the lookup
        /// return null, and reading its lists then throws.
        /// </summary>
        public bool WorkspaceHasMapSource(string workspaceName, string mapSourceName)
        {
            log.InfoFormat("Checking Workspace {0} has MapSource with name {1} ",workspaceName , mapSourceName);
            WorkspaceDefinition ws = this[workspaceName];
            return (ws.MyHouseMapSources.Find(
                delegate(string x) { return x.Equals(mapSourceName, StringComparison.OrdinalIgnoreCase); })!=null) || (ws.MyMapsMapSources.Find(
                delegate(string x) { return x.Equals(mapSourceName, StringComparison.OrdinalIgnoreCase); }) != null);
            
        }

        public void Add(WorkspaceDefinition wd)
        {
            InnerList.Add(wd);
        }

        public WorkspaceDefinition this[int index]
        {
            get
            {
                return ((WorkspaceDefinition)(InnerList[index]));
            }
            set
            {
                InnerList[index] = value;
            }
        }

        /// <summary>
        /// Returns null for a null or empty name, or when nothing matches. The comparison ignores
        /// case, and when names repeat the first workspace with that name wins.
        /// </summary>
        public WorkspaceDefinition this[string workspacename]
        {

            get
            {
                WorkspaceDefinition returnws = null;
                if (!string.IsNullOrEmpty(workspacename))
                {
                    for (int i = 0; i < this.Count; i++)
                    {
                        WorkspaceDefinition ws = this[i];
                        if (ws.Name.ToLower() == workspacename.ToLower())
                        {
                            returnws = ws;
                            break;
                        }
                    }
                }
                return returnws;
            }
        }
        /// <summary>
        /// Same as LoadUp but over a caller-supplied node list, so any node set can be loaded; the
        /// source document is not recorded.
        /// </summary>
        public void LoadNodeList(XmlNodeList oNodeList)
        {
            foreach (XmlNode node in oNodeList)
            {
                WorkspaceDefinition ws = new WorkspaceDefinition(node);
                InnerList.Add(ws);
            }
        }
    }
    /// <summary>
    /// Settings for talking to the central Obridor WS:
    /// the service URI and the username and password
    /// used for authenticating requests.
    /// </summary>
    public class WPSDefinition
    {
        /// <summary>
        /// Locally stored credentials; the getters below may return service-wide values instead.
        /// </summary>
        private string _username = string.Empty;
        private string _password = string.Empty;

        /// <summary>
        /// URI is created here so the getters can call IsStandalone without a null check, unless a
        /// caller later assigns null.
        /// </summary>
        public WPSDefinition()
        {
            URI = new ObridorServiceURIDefinition();
        }

        public ObridorServiceURIDefinition URI { get; set; }

        /// <summary>
        /// The local value comes first: it is returned when URI reports standalone, or when a
        /// username was assigned. Otherwise App.Config.ObridorServices supplies it, and an empty
        /// string is returned while App.Config is null.
        /// </summary>
        [Testable(Type = "String")]
        public string Username
        {
            get
            {
                // if independent, just Try and return local value
                string theUsername = string.Empty;
                if (this.URI.IsStandalone() || !string.IsNullOrEmpty(_username))
                {
                    theUsername = _username;
                }
                else
                {
                    // if connected, use service value
                    if (App.Config != null)
                    {
                        theUsername = App.Config.ObridorServices.Username;
                    }
                }
                return theUsername;
            }
            set
            {
                _username = value;
            }
        }

        /// <summary>
        /// Resolved exactly like Username. The local password wins when standalone or non-empty;
        /// otherwise the one from App.Config.ObridorServices is used, or an empty string without
        /// App.Config.
        /// </summary>
        [Testable(Type = "String")]
        public string Password
        {
            get
            {
                // if independent, just Try and return local value
                string thePassword = string.Empty;
                if (this.URI.IsStandalone() || !string.IsNullOrEmpty(_password))
                {
                    thePassword = _password;
                }
                else
                {
                    // if connected, use service value
                    if (App.Config != null)
                    {
                        thePassword = App.Config.ObridorServices.Password;
                    }
                }

                return thePassword;
            }
            set
            {
                _password = value;
            }
        }
    }

}
