/*
 * Exposes chosen members of the application configuration as flat, editable properties for a
 * Windows Forms property grid. The Category attribute groups them into LocationSearch,
 * Replication, Studio, Web, WebService, MapEditor and SLD Style Editor sections. The class has no
 * fields: each getter reads, and each setter writes, a member reached through App.Config at the
 * moment of the call, so an edit lands on the configuration at once and no copy or save step
 * happens here. Attributes give each property its label, help text, editor and visibility, and no
 * setter validates or converts its value.
 */
using System;
using System.Linq;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel;
using Obridor.Shared.Config;

namespace Obridor.Shared.Config
{
    /// <summary>
    /// The component model consults PropertyGridSettingsConverter for this type. Because the class
    /// keeps no state of its own, every instance behaves alike and reads and writes whatever
    /// App.Config returns.
    /// </summary>
    [TypeConverter(typeof(PropertyGridSettingsConverter))]
	public class PropertyGridGeneralSettings
	{
		// LocationSearch
		// ==============

		[Category("LocationSearch")]
		[DisplayName("Abbreviations File")]
		[Description("Deprecated")]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[PropertyHidden(true)]
		public string AbbreviationsFile
		{
			// Each access walks App.Config and then LocationSearch. If either is null, the getter
			// throws a NullReferenceException instead of returning a default, and the same holds
			// for every pass-through below.
			get { return App.Config.LocationSearch.AbbreviationsFile; }
			set { App.Config.LocationSearch.AbbreviationsFile = value; }
		}

		/// <summary>
		/// The three search flags are separate booleans, and no setter here keeps them consistent.
		/// All three may be false at once, and the description says type 1 is then the one used.
		/// </summary>
		[Category("LocationSearch")]
		[DisplayName("Use Type 1")]
        [Description("If \"Use Type 1\" is set to true, then a standard tsearch (optimised text search) is performed. The default, if all of these are set to false is \"Use Type 1\". If nothing is found for type 1, type 2 and/or 3 will be performed if they are set.")]
		public bool UseType1
		{
			get { return App.Config.LocationSearch.UseType1; }
			set { App.Config.LocationSearch.UseType1 = value; }
		}

		/// <summary>
		/// This setter only stores the flag. The order in which the descriptions say the search
		/// types run is not applied by anything in this class.
		/// </summary>
		[Category("LocationSearch")]
		[DisplayName("Use Type 2")]
		[Description("Setting \"Use Type 2\" will result in a metaphone search being performed on each individual word entered in the search box if nothing is found in the tsearch")]
		public bool UseType2
		{
			get { return App.Config.LocationSearch.UseType2; }
			set { App.Config.LocationSearch.UseType2 = value; }
		}

		[Category("LocationSearch")]
		[DisplayName("Use Type 3")]
		[Description("Setting \"Use Type 3\" will result in a metaphone search being performed on all words entered in the search box (if nothing is found in metaphone individual)")]
		public bool UseType3
		{
			get { return App.Config.LocationSearch.UseType3; }
			set { App.Config.LocationSearch.UseType3 = value; }
		}

		// Replication
		// ===========

		[Category("Replication")]
		[DisplayName("Allow Local")]
		[Description("Not used")]
		[PropertyHidden(true)]
		public bool AllowLocal
		{
			// Hidden or not, each property keeps a working getter and setter, so code outside the
			// grid can still read and set it through this class.
			get { return App.Config.Replication.AllowLocal; }
            set { App.Config.Replication.AllowLocal = value; }
		}

		[Category("Replication")]
		[DisplayName("Allow Local")]
		[Description("Not used")]
		[PropertyHidden(true)]
		public bool AllowRemote
		{
			get { return App.Config.Replication.AllowRemote; }
			set { App.Config.Replication.AllowRemote = value; }
		}

		[Category("Replication")]
		[DisplayName("Allow Local")]
		[Description("Not used")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		[PropertyHidden(true)]
		public string ScriptDir
		{
			get { return App.Config.Replication.ScriptDir; }
            set { App.Config.Replication.ScriptDir = value; }
		}

		// Studio
		// ======

		[Category("Studio")]
		[DisplayName("Sync GUID When Saving")]
		[Description("Ensures ID references in MyAlerts database are up-to-date, should only be changed as directed by Obridor support staff")]
		public bool SyncGUIDWhenSaving
		{
			// Stored in the Studio section as a plain flag. The description limits changes to
			// support-directed cases, but nothing here blocks an edit.
			get { return App.Config.Studio.SyncGUIDWhenSaving; }
            set { App.Config.Studio.SyncGUIDWhenSaving = value; }
		}

		/// <summary>
		/// FileNameEditor is the standard Windows Forms editor that opens a file dialog from the
		/// grid; the chosen path reaches the setter as a plain string.
		/// </summary>
		[Category("Studio")]
		[DisplayName("Map File Definition")]
		[Description("Deprecated")]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        [PropertyHidden(true)]
		public string MapFileDef
		{

            // Studio.MapFileDef is a different member path from MapEditor.MapDefinitionFile, which
            // MapFileDefinitionFilename further down reads and writes.
            get { return App.Config.Studio.MapFileDef; }
            set { App.Config.Studio.MapFileDef = value; }
		}

		/// <summary>
		/// FileTypes receives two one-element string arrays. The cast on null gives the literal a
		/// string type, so the call binds to a DefaultFolder constructor that takes a string in
		/// that position.
		/// </summary>
		[Category("Studio")]
		[DisplayName("Text File Editor")]
		[Description("Deprecated")]
        [Editor(typeof(FileEditor), typeof(UITypeEditor))]
        [FileTypes(new string[] { "Applications" }, new string[] { "*.exe" })]
        [DefaultFolder("programFiles", (string)null)]
        [PropertyHidden(true)]
        public string TextFileEditor
        {
            get { return App.Config.Studio.TextFileEditor; }
            set { App.Config.Studio.TextFileEditor = value; }
		}

		[Category("Studio")]
		[DisplayName("Language Defintion")]
		[Description("Not used")]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[PropertyHidden(true)]
		public string LanguageDefinition
		{
            get { return App.Config.Studio.LanguageDefinition; }
            set { App.Config.Studio.LanguageDefinition = value; }
		}		

		[Category("Studio")]
		[DisplayName("My Newsletters Console")]
		[Description("Deprecated")]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[PropertyHidden(true)]
		public string MyNewslettersConsole
		{
            get { return App.Config.Studio.MyNewslettersConsole; }
            set { App.Config.Studio.MyNewslettersConsole = value; }
		}

		/// <summary>
		/// Unlike most Studio neighbours, Debug carries no PropertyHidden attribute and no editor,
		/// so the grid uses its default boolean editing.
		/// </summary>
		[Category("Studio")]
		[DisplayName("Debug")]
		[Description("Shows additional internal information in Studio that may be of use to Obridor support staff")]

		public bool Debug
		{

            get { return App.Config.Studio.Debug; }
            set { App.Config.Studio.Debug = value; }
		}

		// Web
		// ===

		// Web Cookies
		// -----------

		[Category("Web")]
		[DisplayName("Cookie expiry (days)")]
		[Description("The number of days that the user cookies last for. A zero means it will be a session cookie (deleted on browser close).")]
		public int CookieExpiry
		{
			// Any int is accepted, including negatives. Per the description, 30 would keep user
			// cookies for thirty days, while 0 makes them session cookies that end when the
			// browser closes.
			get { return App.Config.Web.CookieExpiry; }
			set { App.Config.Web.CookieExpiry = value; }
		}

		[Category("Web")]
		[DisplayName("Cookie Host")]
		[Description("Sets the domain for cookies in iShareGIS and MyHouse. Should normally be left blank")]
		public string CookieHost
		{
			// Null or empty strings are stored as given, which matches the advice in the
			// description to leave this blank.
			get { return App.Config.Web.CookieHost; }
			set { App.Config.Web.CookieHost = value; }
		}

        // Web Content
        // -----------

        [Category("Web")]
		[DisplayName("Welcome Page URL")]
		[Description("Sets the URL for a page to use to supply content when no address has been set in MyHouse/MyNearest. If not set, uses local \"atwelcome.aspx\"")]
		public string Welcome
		{
			// Two levels below Web (Web.Content). An empty value is stored as it is; the fallback
			// page named in the description is picked by whatever reads this value, not here.
			get { return App.Config.Web.Content.Welcome; }
			set { App.Config.Web.Content.Welcome = value; }
		}

		[Category("Web")]
		[DisplayName("NoPanels Page URL")]
		[Description("Sets the URL for a page to use to supply content when all panels have been deselected in MyHouse/MyNearest. If not set, uses local \"atnopanels.aspx\"")]
		public string NoPanels
		{
			get { return App.Config.Web.Content.NoPanels; }
			set { App.Config.Web.Content.NoPanels = value; }
		}

		// Web
		// ---

		[Category("Web")]
		[DisplayName("Default Print Template")]
		[Description("Specifies the default Print template to be used if none selected. If no default is entered then iShare will use the first one it finds in the web/print folder.")]
		public string DefaultPrintTemplate
		{
			get { return App.Config.Web.DefaultPrintTemplate; }
			set { App.Config.Web.DefaultPrintTemplate = value; }
		}

		[Category("Web")]
		[DisplayName("Default Tab Number")]
		[Description("Deprecated")]
        [PropertyHidden(true)]
		public int DefaultTabNumber
		{
			get { return App.Config.Web.DefaultTabNumber; }
			set { App.Config.Web.DefaultTabNumber = value; }
		}

		[Category("Web")]
		[DisplayName("Disclaimer Page")]
		[Description("Deprecated")]
		[PropertyHidden(true)]
		public string DisclaimerPage
		{
			get { return App.Config.Web.DisclaimerPage; }
			set { App.Config.Web.DisclaimerPage = value; }
		}

		[Category("Web")]
		[DisplayName("Find Nearest Distances")]
        [Description("Sets the distances available for Find Nearest searches in maps, separated by | character, format is: (distance in metres)~(displayed text for distance). Default is normally \"500~500 metres|1609~1 mile|3218~2 miles|8047~5 miles|16094~10 miles\"")]
		public string FindNearestDistances
		{
			// Stored verbatim, with no check of the | and ~ layout. For example, "500~500
			// metres|1609~1 mile" holds two entries, 500 and 1609 metres, labelled "500 metres"
			// and "1 mile". A malformed value reaches App.Config unchanged.
			get { return App.Config.Web.FindNearestDistances; }
			set { App.Config.Web.FindNearestDistances = value; }
		}

		[Category("Web")]
		[DisplayName("Find Nearest Results")]
        [Description("Sets number of results available for Find Nearest searches in maps, separated by | character, format is: (number of results)~(displayed text for number). Default is normally \"2~Two results|5~Five results|10~Ten results|25~Twenty five results|50~Fifty results\"")]
		public string FindNearestResults
		{
			// Same pipe-and-tilde form as FindNearestDistances, but the number before ~ is a
			// result count: "2~Two results|5~Five results" offers either 2 or 5 results.
			get { return App.Config.Web.FindNearestResults; }
			set { App.Config.Web.FindNearestResults = value; }
		}

		[Category("Web")]
		[DisplayName("Force Panel Config")]
		[Description("Deprecated")]
		[PropertyHidden(true)]
		public bool ForcePanelConfig
		{
			get { return App.Config.Web.ForcePanelConfig; }
			set { App.Config.Web.ForcePanelConfig = value; }
		}

		[Category("Web")]
		[DisplayName("Force Thematic")]
		[Description("Deprecated")]
		[PropertyHidden(true)]
		public bool ForceThematic
		{
			get { return App.Config.Web.ForceThematic; }
			set { App.Config.Web.ForceThematic = value; }
		}

		[Category("Web")]
		[DisplayName("Help Page")]
		[Description("Deprecated")]
		[PropertyHidden(true)]
		public string HelpPage
		{
			get { return App.Config.Web.HelpPage; }
			set { App.Config.Web.HelpPage = value; }
		}

		[Category("Web")]
		[DisplayName("Mapsource")]
        [Description("Sets MapSource for links from MyHouse and in LocalInfo responses")]
		public string MapSource
		{
			get { return App.Config.Web.MapSource; }
			set { App.Config.Web.MapSource = value; }
		}

		[Category("Web")]
		[DisplayName("Map Tips Delay")]
		[Description("Deprecated")]
		[PropertyHidden(true)]
		public int MapTipsDelay
		{
			get { return App.Config.Web.MapTipsDelay; }
			set { App.Config.Web.MapTipsDelay = value; }
		}

		[Category("Web")]
		[DisplayName("Map Page")]
		[Description("Sets the URL to MyMaps in links from MyHouse and LocalInfo responses")]
		public string MapPage
		{
			get { return App.Config.Web.MapPage; }
			set { App.Config.Web.MapPage = value; }
		}

		[Category("Web")]
		[DisplayName("Map Pixel Tolerance")]
		[Description("Specifies the search radius for an Info click on a map.")]
		public int MapPixelTolerance
		{
			// A pixel radius passed through without bounds, so 0 or a negative number is stored
			// just like a positive one.
			get { return App.Config.Web.MapPixelTolerance; }
			set { App.Config.Web.MapPixelTolerance = value; }
		}

		[Category("Web")]
		[DisplayName("Map Type")]
		[Description("Deprecated")]
		[PropertyHidden(true)]
		public string MapType
		{
			get { return App.Config.Web.MapType; }
			set { App.Config.Web.MapType = value; }
		}

		[Category("Web")]
		[DisplayName("MyArea Page")]
		[Description("Deprecated")]
		[PropertyHidden(true)]
		public string MyAreaPage
		{
			// MyArea, MyHouse, Content and Projection are sub-objects of Web, so these properties
			// go three levels deep on each access. A null sub-object makes the getter and setter
			// throw.
			get { return App.Config.Web.MyArea.Page; }
			set { App.Config.Web.MyArea.Page = value; }
		}

		[Category("Web")]
		[DisplayName("MyArea Source")]
		[Description("Deprecated")]
		[PropertyHidden(true)]
		public string MyAreaSource
		{
			get { return App.Config.Web.MyArea.Source; }
			set { App.Config.Web.MyArea.Source = value; }
		}

		[Category("Web")]
		[DisplayName("MyArea Title")]
		[Description("Deprecated")]
		[PropertyHidden(true)]
		public string MyAreaTitle
		{
			get { return App.Config.Web.MyArea.Title; }
			set { App.Config.Web.MyArea.Title = value; }
		}

        [Category("Web")]
        [DisplayName("MyHouse Page")]
        [Description("Used to create links in MyAlerts emails")]
        public string MyHousePage
        {
            get { return App.Config.Web.MyHouse.Page; }
            set { App.Config.Web.MyHouse.Page = value; }
        }

        [Category("Web")]
		[DisplayName("MyHouse Source")]
        [Description("Sets the default My House MapSource (will open at this tab when first visited)")]
        public string MyHouseSource
		{
			get { return App.Config.Web.MyHouse.Source; }
			set { App.Config.Web.MyHouse.Source = value; }
		}

		[Category("Web")]
		[DisplayName("MyHouse Title")]
		[Description("Sets heading for MyHouse/MyNearest page, but hidden by default using CSS")]
		public string MyHouseTitle
		{
			get { return App.Config.Web.MyHouse.Title; }
			set { App.Config.Web.MyHouse.Title = value; }
		}

		[Category("Web")]
		[DisplayName("MyHouse Layout XSL")]
		[Description("Can be used to override the overall layout of MyHouse/MyNearest panels")]
		public string MyHouseLayoutXsl
		{
			get { return App.Config.Web.MyHouse.LayoutXsl; }
			set { App.Config.Web.MyHouse.LayoutXsl = value; }
		}

		[Category("Web")]
		[DisplayName("MyPages Columns")]
		[Description("Denotes number of columns to display in My House, valid values are: 3, 2 and 0. 0 Is used for responsive design layouts")]
		public int MyPagesColumns
		{
			// The description allows 3, 2 or 0, but the setter stores any int. A value such as 4
			// is kept without error.
			get { return App.Config.Web.MyPagesColumns; }
			set { App.Config.Web.MyPagesColumns = value; }
		}

		[Category("Web")]
		[DisplayName("Projection SRS")]
        [Description("The SRS for the default projection to be used. Normally \"EPSG\" for British National Grid")]
        public string ProjectionSRS
        {
            get { return App.Config.Web.Projection.SRS; }
            // SRS is a string and SRID an int, held in separate members of Web.Projection. Nothing
            // here keeps the pair in agreement, so changing one leaves the other as it was.
            set { App.Config.Web.Projection.SRS = value; }
        }

        [Category("Web")]
        [DisplayName("Projection SRID")]
        [Description("The SRID for the default projection to be used. Normally \"27700\" for British National Grid")]
        public int ProjectionSRID
        {
            get { return App.Config.Web.Projection.SRID; }
            set { App.Config.Web.Projection.SRID = value; }
        }

		[Category("Web")]
		[DisplayName("Map DPI")]
		[Description("Resolution used by iShare maps for requesting map images")]
		public int DPI
		{
            // The property is named DPI but stores into Web.MapDPI, and the grid labels it "Map
            // DPI". Searches for one of these names will not find the others.
            get { return App.Config.Web.MapDPI; }
            set { App.Config.Web.MapDPI = value; }
		}

		[Category("Web")]
		[DisplayName("Info click movement ignore")]
		[Description("The number of pixels of movement allowed when clicking before info-clicks are disabled. This is primarily used for mobile devices, and too low a value can make it very difficult to perform info-clicks,")]
		public int InfoClickSlopSetting
		{
			// A pixel allowance stored without bounds. The description warns that small values
			// make info-clicks hard to perform, but no minimum is enforced here.
			get { return App.Config.Web.InfoClickSlopSetting; }
			set { App.Config.Web.InfoClickSlopSetting = value; }
		}

		[Category("Web")]
		[DisplayName("UDP Tags")]
		[Description("Deprecated")]
		[PropertyHidden(true)]
		public string UDPTags
		{
			get { return App.Config.Web.UDPTags; }
			set { App.Config.Web.UDPTags = value; }
		}

		// WebService
		// ==========

		// WebService General
        // ------------------		

		[Category("WebService")]
		[DisplayName("Source Root Directory")]
        [Description("The install folder for WebService web application")]
        [Editor(typeof(PathEditor), typeof(UITypeEditor))]
        public string SourceRootDir
        {
            // PathEditor supplies the grid editor for this folder. The setter stores the string it
            // is given and does not check that the folder exists.
            get { return App.Config.WebService.SourceRootDir; }
            set { App.Config.WebService.SourceRootDir = value; }
        }

        [Category("WebService")]
		[DisplayName("Chart Type")]
		[Description("Deprecated")]
		[PropertyHidden(true)]
		public string ChartType
		{
			get { return App.Config.WebService.ChartType; }
			set { App.Config.WebService.ChartType = value; }
		}

		[Category("WebService")]
		[DisplayName("Configuration Root File")]
		[Description("Sets the name of the XML file from which to read configured MapSource information. Do not change unless directed by Obridor support")]
		public string ConfigRootFile
		{
			// Only the file name string is stored; no file is opened or read by this setter.
			get { return App.Config.WebService.ConfigRootFile; }
			set { App.Config.WebService.ConfigRootFile = value; }
		}

		// WebService Map Images
        // ---------------------

        [Category("WebService")]
		[DisplayName("Image Format")]
		[Description("Sets the format for maps that do not return their content type. Do not change unless directed by Obridor support")]
		public string ImageFormat
		{
			// Stored under WebService.Image, beside the Transparent flag below. The format string
			// is not checked against any list of known formats.
			get { return App.Config.WebService.Image.Format; }
			set { App.Config.WebService.Image.Format = value; }
		}

		[Category("WebService")]
		[DisplayName("Image Transparent")]
		[Description("Deprecated")]
		[PropertyHidden(true)]
		public bool ImageTransparent
		{
			get { return App.Config.WebService.Image.Transparent; }
			set { App.Config.WebService.Image.Transparent = value; }
		}

		// WebService Mapserver
		// --------------------

		[Category("WebService")]
		[DisplayName("Map Image Path")]
		[Description("The folder where Mapserver saves images (must match setting in .map files)")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string MapImagePath
		{
			// Map.ImagePath is a separate member from Map.ImageURL below. The description ties
			// this folder to a matching setting in .map files, which this setter neither reads nor
			// compares.
			get { return App.Config.WebService.Map.ImagePath; }
			set { App.Config.WebService.Map.ImagePath = value; }
		}

		[Category("WebService")]
		[DisplayName("Map Image URL")]
		[Description("Deprecated")]
		[PropertyHidden(true)]
		public string MapImageURL
		{
			get { return App.Config.WebService.Map.ImageURL; }
			set { App.Config.WebService.Map.ImageURL = value; }
		}

		// WebService Data
		// ---------------

		[Category("WebService")]
		[DisplayName("RSS XSL")]
		[Description("Transform used by GetData LocalInfo requests when not set in the request")]
		public string RSSXSL
		{
			get { return App.Config.WebService.RSSXSL; }
			set { App.Config.WebService.RSSXSL = value; }
		}

		[Category("WebService")]
		[DisplayName("Use Single MyHouse")]
		[Description("If set to False, fetches all content for MyHouse in one go, otherwise will do an individual request for every single panel")]
		public bool UseSingleMyHouse
		{
			// Stored as a plain flag in the WebService section. No request is made and no panel
			// logic runs here; only code that reads the flag acts on it.
			get { return App.Config.WebService.UseSingleMyHouse; }
			set { App.Config.WebService.UseSingleMyHouse = value; }
		}

		// MapEditor
		// ==========

		[Category("MapEditor")]
		[DisplayName("Scintilla Definition Path")]
		[Description("Directory of the definitions for the map editor which are using to colour the code")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
        [DefaultFolder("studio", @"Config\ScintillaDefinitions")]
		public string ScintillaDefinitionPath
		{
			// The property ScintillaDefinitionPath maps to MapEditor.ScintillaDefinitionsPath,
			// with a plural member name. DefaultFolder passes "studio" together with a relative
			// Config subfolder.
			get { return App.Config.MapEditor.ScintillaDefinitionsPath; }
			set { App.Config.MapEditor.ScintillaDefinitionsPath = value; }
		}

		[Category("MapEditor")]
		[DisplayName("Map File Definition Filename")]
		[Description("Location of the mapfile.definition file which the editor uses to understand how a .map file is built")]
		[Editor(typeof(FileEditor), typeof(UITypeEditor))]
		[FileTypes(new string[] { "Scintilla definitions" }, new string[] { "*.definition" })]
		[DefaultFolder("studio", @"Config")]
		public string MapFileDefinitionFilename
		{
			// Stores into MapEditor.MapDefinitionFile. FileEditor gets one label and one file
			// pattern through FileTypes, and a DefaultFolder of "studio" with the relative folder
			// Config.
			get { return App.Config.MapEditor.MapDefinitionFile; }
			set { App.Config.MapEditor.MapDefinitionFile = value; }
		}

		[Category("MapEditor")]
		[DisplayName("Snippet Definition Path")]
		[Description("Directory that the snippets are stored in for the map editor")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
        [DefaultFolder("studio", @"Config\Snippets")]
		public string SnippetDefintionPath
		{
			get { return App.Config.MapEditor.SnippetDefinitionPath; }
			set { App.Config.MapEditor.SnippetDefinitionPath = value; }
		}

		// SLD Editor
		// ==========

		[Category("SLD Style Editor")]
		[DisplayName("Scintillia Definition Path")]
		[Description("Directory of the definitions for the SLD Style Editor which are using to colour the code in the SLD editor")]
		[Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string SldScintillaDefinitionPath
		{
			// The SLD pair writes to App.Config.OwsEditor, not MapEditor, so the map editor and
			// the style editor keep separate definition and snippet folders even though their
			// properties look alike. Neither SLD property carries a DefaultFolder attribute.
			get { return App.Config.OwsEditor.SldScintillaDefinitionsPath; }
			set { App.Config.OwsEditor.SldScintillaDefinitionsPath = value; }
		}

		[Category("SLD Style Editor")]
        [DisplayName("Snippet Defintion Path")]
        [Description("Directory that the snippets are stored in for the SLD Style Editor")]
        [Editor(typeof(PathEditor), typeof(UITypeEditor))]
		public string SldSnippetDefinitionPath
		{
			// Like every property above, this reads at call time, so the grid shows the current
			// value of OwsEditor.SldSnippetDefinitionPath whenever it reads the property.
			get { return App.Config.OwsEditor.SldSnippetDefinitionPath; }
			set { App.Config.OwsEditor.SldSnippetDefinitionPath = value; }
		}
	}
}
