/*
 * Exposes the shared application configuration to a WinForms PropertyGrid as one flat object, with
 * each setting mapped onto a field of one section of App.Config, such as ActiveDirectory,
 * MapServer or Security. There are no backing fields. Every getter reads the live section value at
 * the moment the grid asks, and every setter writes the edited value straight back, so grid edits
 * and changes made elsewhere through App.Config act on the same state. Component-model attributes
 * on each property supply the grid's category, label, help text and dialog editor. App.Config and
 * every section it reaches must be non-null before any property is read, because no accessor
 * checks for null.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Obridor.Shared.Config
{
	/// <summary>
	/// The grid gets this converter through TypeDescriptor rather than by inspecting the class
	/// directly, so the converter can shape how these properties are listed and turned to and from
	/// text, on top of the attributes below. An instance holds no state of its own, so two
	/// instances edit exactly the same App.Config values.
	/// </summary>
	[TypeConverter(typeof(PropertyGridSettingsConverter))]
	public class PropertyGridMasterSettings
	{
		/// <summary>
		/// DisplayName is written fully qualified throughout, so a same-named type from another
		/// imported namespace cannot be picked up in its place. The grid shows that label instead
		/// of the property name.
		/// </summary>
		[Category("ActiveDirectory")]
		[System.ComponentModel.DisplayName("Cache Duration (minutes)")]
		[Description("The number of minutes that the users are cached for")]
		public uint CacheDuration {
			// Because the type is uint, the default conversion rejects negative or fractional text
			// before the setter runs. Nothing here limits the upper end of the range.
			get { return App.Config.ActiveDirectory.CacheDuration; }
			set { App.Config.ActiveDirectory.CacheDuration = value; }
		}
		[Category("ActiveDirectory")]
		[System.ComponentModel.DisplayName("Cache enabled")]
		[Description("Whether the long-term cache is enabled (multiple requests)")]
		public bool CacheEnabled {
			// CacheEnabled and CacheDuration are stored independently. Switching the cache off
			// leaves the stored duration as it was.
			get { return App.Config.ActiveDirectory.CacheEnabled; }
			set { App.Config.ActiveDirectory.CacheEnabled = value; }
		}
		[Category("ActiveDirectory")]
		[System.ComponentModel.DisplayName("Query Against Domain")]
		[Description("Do we query the domain for the user, or just the local machine?")]
		public bool QueryAgainstDomain {
			get { return App.Config.ActiveDirectory.QueryAgainstDomain; }
			set { App.Config.ActiveDirectory.QueryAgainstDomain = value; }
		}
		[Category("ActiveDirectory")]
		[System.ComponentModel.DisplayName("Short Term Cache Duration (seconds)")]
		[Description("The number of seconds that users are cached for in the short-term cache (single request)")]
		public uint ShortTermCacheDuration {
			// Units differ inside this category: CacheDuration is labelled in minutes while this
			// value is labelled in seconds, so an entry of 5 here means five seconds.
			get { return App.Config.ActiveDirectory.ShortTermCacheDuration; }
			set { App.Config.ActiveDirectory.ShortTermCacheDuration = value; }
		}

		/// <summary>
		/// Most External paths use PathEditor, while Wkhtmltopdf below uses FileEditor. The editor
		/// only changes how the value is picked in the grid; the setter stores whatever string
		/// arrives.
		/// </summary>
		[Category("External")]
		[System.ComponentModel.DisplayName("GDAL Data Path")]
		[Description("The location of supporting files used by the gdal library")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string GdalData {
			get { return App.Config.External.GdalData; }
			set { App.Config.External.GdalData = value; }
		}
		[Category("External")]
		[System.ComponentModel.DisplayName("PROJ Library Path")]
		[Description("The location of projection library files for the gdal library")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string ProjLib
		{
			get { return App.Config.External.ProjLib; }
			set { App.Config.External.ProjLib = value; }
		}
		[Category("External")]
		[System.ComponentModel.DisplayName("OGR Path")]
		[Description("Path to the OGR binaries, e.g. ogr2ogr.exe")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string OgrPath {
			get { return App.Config.External.OgrPath; }
			set { App.Config.External.OgrPath = value; }
		}
		[Category("External")]
		[System.ComponentModel.DisplayName("GDAL Core Path")]
		[Description("Path to the GDAL core libraries")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string GdalCore {
			get { return App.Config.External.GdalCore; }
			set { App.Config.External.GdalCore = value; }
		}
		[Category("External")]
		[System.ComponentModel.DisplayName("Python Path")]
		[Description("Path to the Python directory")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string Python {
			get { return App.Config.External.PythonPath; }
			set { App.Config.External.PythonPath = value; }
		}
		/// <summary>
		/// ShpTree is marked PropertyHidden(true) yet keeps working get and set accessors, so code
		/// that assigns it still changes App.Config.External.ShpTree.
		/// </summary>
		[Category("External")]
		[PropertyHidden(true)]
		[System.ComponentModel.DisplayName("ShpTree Path")]
		[Description("Depracated")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string ShpTree {
			get { return App.Config.External.ShpTree; }
			set { App.Config.External.ShpTree = value; }
		}
		/// <summary>
		/// Nothing in the setter checks the value against the FileTypes pattern, so text typed
		/// straight into the grid cell is stored exactly as entered.
		/// </summary>
		[Category("External")]
		[System.ComponentModel.DisplayName("WKHTMLTOPDF Path")]
		[Description("Absolute path to the wkhtmltopdf.exe file")]
		[Editor(typeof(FileEditor), typeof(UITypeEditor))]
		[FileTypes(new[] {"Applications"}, new[] {"*.exe"})]
		[DefaultFolder("programFiles", "")]
		public string Wkhtmltopdf {
			get { return App.Config.External.Wkhtmltopdf; }
			set { App.Config.External.Wkhtmltopdf = value; }
		}

		[Category("Languages")]
		[System.ComponentModel.DisplayName("Base Language File Path")]
		[Description("Path to the XML file used to define language strings and their default values")]
		[Editor(typeof(FileEditor), typeof(UITypeEditor))]
		[FileTypes(new[] {"XML documents"}, new[] {"*.xml"})]
		[DefaultFolder("root", "xml")]
		public string BaseLanguageFile {
			get { return App.Config.Languages.BaseLanguageFile; }
			set { App.Config.Languages.BaseLanguageFile = value; }
		}
		/// <summary>
		/// The second FileTypes array holds a single entry whose text lists two patterns separated
		/// by a semicolon, so XSL and XSLT files share one filter entry. Its DefaultFolder
		/// arguments are the same as those on BaseLanguageFile.
		/// </summary>
		[Category("Languages")]
		[System.ComponentModel.DisplayName("Language XSL File Path")]
		[Description("Path to the XSL used to combine custom language files and their default values")]
		[Editor(typeof(FileEditor), typeof(UITypeEditor))]
		[FileTypes(new[] { "XSL templates" }, new[] { "*.xsl; *.xslt" })]
		[DefaultFolder("root", "xml")]
		public string LanguageXSLFile {
			get { return App.Config.Languages.XSLFile; }
			set { App.Config.Languages.XSLFile = value; }
		}

		/// <summary>
		/// This property, named just URL, maps to FeatureServer.URL. Other categories have their
		/// own URL settings under different property names: MapServerURL, WebURL, WebServiceURL and
		/// MyAlertsServiceURL. Each is backed by its own section field, so editing one leaves the
		/// others untouched.
		/// </summary>
		[Category("FeatureServer")]
		[System.ComponentModel.DisplayName("URL")]
		[Description("Required for feature editing in iShareGIS, otherwise not used, this is the URL to the FeatureServer webservice used to save and modify features")]
		public string URL {
			get {	return App.Config.FeatureServer.URL; }
			set {	App.Config.FeatureServer.URL = value; }
		}
		/// <summary>
		/// Inside this class the simple name Path binds to this property, so any code added here
		/// that needs System.IO.Path has to qualify it fully.
		/// </summary>
		[Category("FeatureServer")]
		[System.ComponentModel.DisplayName("Path")]
		[Description("Required for feature editing in iShareGIS, otherwise not used, this is the path to the FeatureServer installation")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string Path {
			get { return App.Config.FeatureServer.Path; }
			set { App.Config.FeatureServer.Path = value; }
		}

		/// <summary>
		/// PropertyOrder numbers restart at 1 in each category that uses them: MapProxy,
		/// MyAlertsService and Security. Categories without them carry no PropertyOrder at all.
		/// </summary>
		[Category("MapProxy")]
		[PropertyOrder(Order = 1)]
		[System.ComponentModel.DisplayName("Default tile path")]
		[Description("Path to default location to store the cached tiles")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string DefaultTilePath	{
			get { return App.Config.MapProxy.DefaultTilePath; }
			set { App.Config.MapProxy.DefaultTilePath = value; }
		}
		
		/// <summary>
		/// This Python executable is stored in MapProxy and is separate from the Python directory
		/// setting under External. The two values are not kept in step.
		/// </summary>
		[Category("MapProxy")]
		[PropertyOrder(Order = 2)]
		[System.ComponentModel.DisplayName("Python executable path")]
		[Description("Path to the Python executable to execute the MapProxy script with (typically inside a virtual environment)")]
		[Editor(typeof(FileEditor), typeof(UITypeEditor))]
		public string PythonExecutablePath {
			get { return App.Config.MapProxy.PythonExecutablePath; }
			set { App.Config.MapProxy.PythonExecutablePath = value; }
		}

		[Category("MapProxy")]
		[PropertyOrder(Order = 3)]
		[System.ComponentModel.DisplayName("MapProxy config script")]
		[Description("Path to the MapProxy.py file which is used to automatically generate the MapProxy configuration file from iShare")]
		[Editor(typeof(FileEditor), typeof(UITypeEditor))]
		public string ConfigurationScriptPath {
			get { return App.Config.MapProxy.ConfigurationScriptPath; }
			set { App.Config.MapProxy.ConfigurationScriptPath = value; }
		}

		/// <summary>
		/// This is MapServer.ImagePath, which is distinct from MapImagePath under WebService,
		/// backed by WebService.Map.ImagePath. The grid shows both, and they can hold different
		/// folders.
		/// </summary>
		[Category("MapServer")]
		[System.ComponentModel.DisplayName("Image Path")]
		[Description("Location for temporary images created by mapserver")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string ImagePath {
			get { return App.Config.MapServer.ImagePath; }
			set { App.Config.MapServer.ImagePath = value; }
		}
		[Category("MapServer")]
		[System.ComponentModel.DisplayName("Maximum Calls")]
		[Description("This is actually the maximum number of times to retry Mapserver requests if they fail. Do not change unless directed by Obridor support staff")]
		public int MaxCalls {
			// MaxCalls is a plain int with no range check in the setter, so zero or a negative
			// number entered in the grid is stored as given.
			get { return App.Config.MapServer.MaxCalls; }
			set { App.Config.MapServer.MaxCalls = value; }
		}
		[Category("MapServer")]
		[System.ComponentModel.DisplayName("Templates Path")]
		[Description("Folder under location of .map files in which to store generated template files for attribute queries. Do not change unless directed by Obridor support staff")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string TemplatesPath {
			get { return App.Config.MapServer.TemplatesPath; }
			set { App.Config.MapServer.TemplatesPath = value; }
		}
		[Category("MapServer")]
		[System.ComponentModel.DisplayName("Mapserver URL")]
		[Description("URL for the Mapserver webservice used by iShare to generate map images and most attribute data queries")]
		public string MapServerURL {
			get { return App.Config.MapServer.URL; }
			set { App.Config.MapServer.URL = value; }
		}
		[Category("MapServer")]
		[System.ComponentModel.DisplayName("Version")]
		[Description("Version of Mapserver running at MapServerURL. This is required to ensure compliant requests and compatible generated .map files")]
		public decimal Version {
			// Rounding is applied on read as well as on write. A value already in App.Config with
			// more digits, such as 7.46, is shown as 7.5, while the stored 7.46 stays untouched
			// until the setter runs. decimal.Round with no mode rounds halves to the even digit,
			// so 7.25 shows as 7.2 and 7.35 as 7.4.
			get { return decimal.Round(App.Config.MapServer.Version, 1); }
			// The setter rounds before storing, so a value read back straight after editing
			// matches what was stored, and the getter's second rounding changes nothing.
			set { App.Config.MapServer.Version = decimal.Round(value, 1); }
		}

		[Category("MyAlerts")]
		[System.ComponentModel.DisplayName("MyAlerts Enabled")]
		[Description("Flag to enable MyAlerts tab and functionality")]
		public bool MyAlertsEnabled {
			// MyAlertsEnabled and MyAlertsServiceEnabled below write two separate flags,
			// MyAlerts.enabled and MyAlertsService.enabled. Turning one on leaves the other as it
			// was.
			get { return App.Config.MyAlerts.enabled; }
			set { App.Config.MyAlerts.enabled = value;	}
		}

		[Category("MyAlertsService")]
		[PropertyOrder(Order = 1)]
		[System.ComponentModel.DisplayName("Webservice Enabled")]
		[Description("Flag to enable MyAlerts Webservice functionality")]
		public bool MyAlertsServiceEnabled {
			get { return App.Config.MyAlertsService.enabled; }
			set { App.Config.MyAlertsService.enabled = value; }
		}
		/// <summary>
		/// AppPath, ServicePath and ChangePasswordURL carry PropertyHidden and have no DisplayName
		/// or PropertyOrder. Their accessors still pass straight through to MyAlertsService, so
		/// code that assigns them still changes the configuration.
		/// </summary>
		[Category("MyAlertsService")]
		[PropertyHidden(true)]
		[Description("Deprecated")]
		public string AppPath {
			get { return App.Config.MyAlertsService.AppPath; }
			set { App.Config.MyAlertsService.AppPath = value; }
		}
		[Category("MyAlertsService")]
		[PropertyHidden(true)]
		[Description("Deprecated")]
		public string ServicePath {
			get { return App.Config.MyAlertsService.ServicePath; }
			set { App.Config.MyAlertsService.ServicePath = value; }
		}
		[Category("MyAlertsService")]
		[PropertyHidden(true)]
		[Description("Deprecated")]
		public string ChangePasswordURL {
			get { return App.Config.MyAlertsService.ChangePasswordURL; }
			set { App.Config.MyAlertsService.ChangePasswordURL = value; }
		}
		[Category("MyAlertsService")]
		[PropertyOrder(Order = 2)]
		[System.ComponentModel.DisplayName("Default URL")]
		[Description("This URL is used for the \"show on maps\" links in MyAlerts email.")]
		public string DefaultURL {
			get { return App.Config.MyAlertsService.DefaultURL; }
			set { App.Config.MyAlertsService.DefaultURL = value; }
		}
		[Category("MyAlertsService")]
		[PropertyOrder(Order = 3)]
		[System.ComponentModel.DisplayName("Webservice URL")]
		[Description("Base Path for the MyAlerts webservices")]
		public string MyAlertsServiceURL {
			get { return App.Config.MyAlertsService.URL; }
			set { App.Config.MyAlertsService.URL = value; }
		}
		[Category("MyAlertsService")]
		[PropertyOrder(Order = 4)]
		[System.ComponentModel.DisplayName("Transaction Webservice URL")]
		[Description("The URL to the MyAlerts Transaction Web Service")]
		public string TransactionWebServiceURL {
			get { return App.Config.MyAlertsService.TransactionWebServiceURL; }
			set { App.Config.MyAlertsService.TransactionWebServiceURL = value; }
		}
		[Category("MyAlertsService")]
		[PropertyOrder(Order = 5)]
		[System.ComponentModel.DisplayName("User Manager Webservice URL")]
		[Description("The URL to the MyAlerts User Manager Web Service")]
		public string UserManagerWebServiceURL {
			get { return App.Config.MyAlertsService.UserManagerWebServiceURL; }
			set { App.Config.MyAlertsService.UserManagerWebServiceURL = value; }
		}
		[Category("MyAlertsService")]
		[PropertyOrder(Order = 6)]
		[System.ComponentModel.DisplayName("Users Webservice URL")]
		[Description("The URL to the MyAlerts Users Web Service")]
		public string UsersWebServiceURL {
			get { return App.Config.MyAlertsService.UsersWebServiceURL; }
			set { App.Config.MyAlertsService.UsersWebServiceURL = value; }
		}
		/// <summary>
		/// This uses the standard FileNameEditor from System.Windows.Forms.Design, which opens a
		/// file-open dialog, and has no FileTypes filter attached. The backing field shares the
		/// name XSLFile with Languages.XSLFile, used by LanguageXSLFile, but lives in the
		/// MyAlertsService section.
		/// </summary>
		[Category("MyAlertsService")]
		[PropertyOrder(Order = 7)]
		[System.ComponentModel.DisplayName("XSL File")]
		[Description("The path to the XSL file used to style MyHouse pages")]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		public string XSLFile {
			get { return App.Config.MyAlertsService.XSLFile; }
			set { App.Config.MyAlertsService.XSLFile = value; }
		}

		/// <summary>
		/// Every Security accessor hands the stored string or flag back and forth unchanged, with
		/// no validation or transformation here.
		/// </summary>
		[Category("Security")]
		[PropertyOrder(Order = 1)]
		[System.ComponentModel.DisplayName("Client Key")]
		[Description("The client key used for generating a new session key")]
		public string ClientKey {
			get { return App.Config.Security.ClientKey; }
			set { App.Config.Security.ClientKey = value; }
		}

		[Category("Security")]
		[PropertyOrder(Order = 2)]
		[System.ComponentModel.DisplayName("Client Username")]
		[Description("The client username used for generating a new session key")]
		public string ClientUserName {
			get { return App.Config.Security.ClientUserName; }
			set { App.Config.Security.ClientUserName = value; }
		}

		/// <summary>
		/// PasswordPropertyText(true) makes the grid mask the text it displays, but the getter
		/// still returns the full string to any caller.
		/// </summary>
		[Category("Security")]
		[PropertyOrder(Order = 3)]
		[System.ComponentModel.DisplayName("Client Password")]
		[Description("The client password used for generating a new session key")]
		[PasswordPropertyText(true)]
		public string ClientPassword {
			get { return App.Config.Security.ClientPassword; }
			set { App.Config.Security.ClientPassword = value; }
		}

		/// <summary>
		/// IsNewProxy has no link in code to the ProxyURL, ProxyUser, ProxyPassword and ProxyDomain
		/// settings below; each one is stored independently.
		/// </summary>
		[Category("Security")]
		[PropertyOrder(Order = 4)]
		[System.ComponentModel.DisplayName("Is New Proxy")]
		[Description("If False, then the iShare application will attempt to connect anonymously through the proxy server details configured in Windows (if any). If set to True then iShare will use the credentials of the user account that the application (e.g. Studio, WebService, etc.) is running under to access the system's proxy server.")]
		public bool IsNewProxy {
			get { return App.Config.Security.IsNewProxy; }
			set { App.Config.Security.IsNewProxy = value; }
		}

		[Category("Security")]
		[PropertyOrder(Order = 5)]
		[System.ComponentModel.DisplayName("Proxy URL")]
		[Description("URL for the proxy server - used by DataShare")]
		public string ProxyURL {
			get { return App.Config.Security.ProxyURL; }
			set { App.Config.Security.ProxyURL = value; }
		}

		[Category("Security")]
		[PropertyOrder(Order = 6)]
		[System.ComponentModel.DisplayName("Proxy Username")]
		[Description("Username for the proxy server - used by DataShare")]
		public string ProxyUser {
			get { return App.Config.Security.ProxyUser; }
			set { App.Config.Security.ProxyUser = value; }
		}

		[Category("Security")]
		[PropertyOrder(Order = 7)]
		[System.ComponentModel.DisplayName("Proxy Password")]
		[Description("Password for the proxy server - used by DataShare")]
		[PasswordPropertyText(true)]
		public string ProxyPassword {
			get { return App.Config.Security.ProxyPassword; }
			set { App.Config.Security.ProxyPassword = value; }
		}

		[Category("Security")]
		[PropertyOrder(Order = 8)]
		[System.ComponentModel.DisplayName("Proxy Domain")]
		[Description("Domain for the proxy server - used by DataShare")]
		public string ProxyDomain {
			get { return App.Config.Security.ProxyDomain; }
			set { App.Config.Security.ProxyDomain = value; }
		}

		/// <summary>
		/// WebURL, AutoRefresh and RefreshAfter are separate fields. The interplay described for
		/// AutoRefresh is not enforced in these setters, which accept any combination of values.
		/// </summary>
		[Category("Web")]
		[System.ComponentModel.DisplayName("Web URL")]
		[Description("If set this URL should point to the iShare web application front-end. As from v5.2.10 this may be left blank")]
		public string WebURL {
			get { return App.Config.Web.URL;}
			set { App.Config.Web.URL = value;}
		}
		[Category("Web")]
		[System.ComponentModel.DisplayName("Auto Refresh")]
		[Description("If set to \"True\" this overrides the use of the WebURL, when clicking Save in Studio, and checks for updated configuration will be made at most every 30seconds (or whatever value is specified as the RefreshAfter). If set to \"False\", and you have specified the WebURL, Studio will call the web application at the specified URL to tell it to reload the configuration. No checks will be done automatically. If no WebURL has been specified then the web application's atVersion.aspx page will have to be requested manually or the Application Pool restarted, in order for the front-end to reload the application configuration.")]
		public bool AutoRefresh {
			get { return App.Config.Web.AutoRefresh;}
			set { App.Config.Web.AutoRefresh = value;}
		}
		/// <summary>
		/// RefreshAfter is a signed int with no check, so a negative entry is stored as typed.
		/// </summary>
		[Category("Web")]
		[System.ComponentModel.DisplayName("Refresh After")]
		[Description("The minimum number of seconds between checking for updates to the configuration. If this value is set to \"0\" then every request from the front-end will be preceded by asking the back-end to determine whether the current configuration is out of date.")]
		public int RefreshAfter {
			get { return App.Config.Web.RefreshAfter;}
			set { App.Config.Web.RefreshAfter = value;}
		}

		/// <summary>
		/// The category text, with its space and parentheses, is only a grouping label for the
		/// grid. The value is still stored on App.Config.Web.
		/// </summary>
		[Category("Web (Experimental)")]
		[System.ComponentModel.DisplayName("Compress OGC Filters")]
		[Description("iShare can produce OGC filters which are longer than the URL maximum length allows. This setting allows us to try and compress them to reduce that length")]
		public bool CompressOgcFilters {
			get { return App.Config.Web.CompressOgcFilters;}
			set { App.Config.Web.CompressOgcFilters = value;}
		}

		[Category("WebService")]
		[System.ComponentModel.DisplayName("Config Root File")]
		[Description("The name of the root config file that is used. It is stored in webservice/config and in this case would be iShareMaps.xml")]
		public string ConfigRootFile {
			get { return App.Config.WebService.ConfigRootFile;}
			set { App.Config.WebService.ConfigRootFile = value;}
		}
		/// <summary>
		/// This path goes two levels deep through WebService.Map, so Map must also be non-null
		/// before the grid reads or writes this property.
		/// </summary>
		[Category("WebService")]
		[System.ComponentModel.DisplayName("Map Image Path")]
		[Description("The path to the temporary directory used by MapServer")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string MapImagePath {
			get { return App.Config.WebService.Map.ImagePath;}
			set { App.Config.WebService.Map.ImagePath = value;}
		}
		/// <summary>
		/// Like the other deprecated entries, it is marked PropertyHidden but remains mapped to
		/// WebService.Map.ImageURL through working accessors.
		/// </summary>
		[Category("WebService")]
		[PropertyHidden(true)]
		[System.ComponentModel.DisplayName("Map Image URL")]
		[Description("Deprecated")]
		public string MapImageURL {
			get { return App.Config.WebService.Map.ImageURL;}
			set { App.Config.WebService.Map.ImageURL = value;}
		}
		[Category("WebService")]
		[System.ComponentModel.DisplayName("PDF Maker URL")]
		[Description("The URL of the page that is used to generate PDFs")]
		public string PDFMakerURL {
			get { return App.Config.WebService.PDFMakerURL;}
			set { App.Config.WebService.PDFMakerURL = value;}
		}
		/// <summary>
		/// No editor is attached, so the grid offers only a text box, and the setter stores
		/// whatever name is typed without checking that the file exists.
		/// </summary>
		[Category("WebService")]
		[System.ComponentModel.DisplayName("RSS XSL File")]
		[Description("This is the name of the file that is used to transform RSS feeds. This file lives in the XML folder. Only the filename is required, no path is necessary.")]
		public string RSSXSL {
			get { return App.Config.WebService.RSSXSL;}
			set { App.Config.WebService.RSSXSL = value;}
		}
		[Category("WebService")]
		[System.ComponentModel.DisplayName("Webservice URL")]
		[Description("The URL that is used to access the back-end webservices")]
		public string WebServiceURL {
			get { return App.Config.WebService.URL;}
			set { App.Config.WebService.URL = value;}
		}
		[Category("WebService")]
		[System.ComponentModel.DisplayName("Metadata WebService URL")]
		[Description("This is the URL that is used to retrieve the metadata for the layers.")]
		public string MetadataWebServiceURL {
			get { return App.Config.WebService.MetadataWebServiceURL;}
			set { App.Config.WebService.MetadataWebServiceURL = value;}
		}
		[Category("WebService")]
		[System.ComponentModel.DisplayName("Web Studio URL")]
		[Description("This is the root URL of the WebStudio application.")]
		public string WebStudioURL {
			get { return App.Config.WebService.WebStudioURL; }
			set { App.Config.WebService.WebStudioURL = value; }
		}

		/// <summary>
		/// The visible Workflow paths all use FileNameEditor, with no FileTypes or DefaultFolder
		/// attributes, unlike the External and Languages file settings.
		/// </summary>
		[Category("Workflow")]
		[System.ComponentModel.DisplayName("Console Application Path")]
		[Description("The location of the file that is used to run scheduled tasks")]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		public string ConsoleAppPath {
			get { return App.Config.Workflow.ConsoleAppPath;}
			set { App.Config.Workflow.ConsoleAppPath = value;}
		}

		[Category("Workflow")]
		[System.ComponentModel.DisplayName("Dynamic Datasource Path")]
		[Description("Path to the DynamicDataSource.py plugin")]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		public string DynamicDataSourcePath {
			get { return App.Config.Workflow.DynamicDataSourcePath; }
			set { App.Config.Workflow.DynamicDataSourcePath = value; }
		}

		[Category("Workflow")]
		[System.ComponentModel.DisplayName("Sync Application Path")]
		[Description("The location of the file that is used to synchronise data from external data sources")]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		public string SyncAppPath {
			get { return App.Config.Workflow.SyncAppPath;}
			set { App.Config.Workflow.SyncAppPath = value;}
		}
		/// <summary>
		/// Timeout is marked PropertyHidden but, unlike the deprecated entries, its description
		/// names a working setting. Its int accessors pass any value, including zero or negatives,
		/// straight through.
		/// </summary>
		[Category("Workflow")]
		[PropertyHidden(true)]
		[System.ComponentModel.DisplayName("Database timeout")]
		[Description("The number of seconds before the connection should timeout.")]
		public int Timeout { 
			get { return App.Config.Workflow.Timeout;}
			set { App.Config.Workflow.Timeout = value;}
		}
	}
}
