using log4net;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using Obridor.Shared.Core;
using Obridor.Studio.Controls.ComboBoxWithImage;
using Obridor.Studio.Controls.FontsetParser;
using Obridor.Studio.Controls.FormColourPicker;
using Obridor.Studio.Controls.SLDPickers.Symbolizers;
using Obridor.Studio.Controls.SymbolParser;
using Obridor.Studio.Controls.ZoomScaleMinMax;

namespace Obridor.Studio.Controls.SLDPickers
{
    public partial class BasePicker : UserControl
    {
        // Events and Delegates
        public delegate void StylingChangedHandler(object sender, StylingChangedEventArgs e);

        /// <summary>
        /// Raised only while UpdateSLDOnChange is true. The sender is always this picker and the
        /// source is always UpdateSource.Controls.
        /// </summary>
        public event StylingChangedHandler OnStylingChanged;
        public event EventHandler StylingControlsUpdated;

        protected MapserverSymbol[] Symbols;
        protected MapserverFont[] Fonts;
        protected string[] Fields;
        protected string TemporaryMapfile = String.Empty;

        /// <summary>
        /// xslt holds the resource name that GetSLD transforms with. It stays empty here, so a
        /// subclass must set it before GetSLD is called.
        /// </summary>
        protected String baseXslt = "Obridor.Studio.Controls.SLDPickers.Xslt.{0}.xslt";
        protected String xslt = string.Empty;

        private static readonly ILog logger = LogManager.GetLogger("Obridor.Studio.Controls");
        
        // Constructor
        public BasePicker()
        {
            logger.Debug("Creating BasePicker() control");
            
            // Subscribed before InitializeComponent so that the child controls the designer adds
            // are wired as well. Only direct children raise these events.
            ControlAdded += new ControlEventHandler(BasePicker_ControlAdded);
            ControlRemoved += new ControlEventHandler(BasePicker_ControlRemoved);
            
            InitializeComponent();

            Updating = false;
            UpdateSLDOnChange = true;
        }

        // Event handlers
        void BasePicker_ControlAdded(object sender, ControlEventArgs e)
        {
            // The order matters: a BaseSymbolizer is tested first, so only its own styling event
            // is wired. Text boxes and scale controls feed the same path through the handlers
            // below.
            if (e.Control is Obridor.Studio.Controls.SLDPickers.Symbolizers.BaseSymbolizer)
                ((Obridor.Studio.Controls.SLDPickers.Symbolizers.BaseSymbolizer)e.Control).OnStylingChanged += new Obridor.Studio.Controls.SLDPickers.Symbolizers.BaseSymbolizer.StylingChangedHandler(BasePicker_OnStylingChanged);
            
            else if (e.Control is TextBox)
                ((TextBox)e.Control).TextChanged += new EventHandler(BasePicker_TextChanged);

            else if (e.Control is Obridor.Studio.Controls.ZoomScaleMinMax.ZoomScaleMinMax){
                ((Obridor.Studio.Controls.ZoomScaleMinMax.ZoomScaleMinMax)e.Control).ValueChanged += new Obridor.Studio.Controls.ZoomScaleMinMax.ZoomScaleMinMax.ValueChangedEventHandler(BasePicker_ValueChanged);
            }
        }

        void BasePicker_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Routed through BasePicker_OnStylingChanged so the UpdateSLDOnChange gate also
            // applies to scale and text changes.
            BasePicker_OnStylingChanged(this, new StylingChangedEventArgs(UpdateSource.Controls, (Control)sender));
        }

        void BasePicker_TextChanged(object sender, EventArgs e)
        {
            BasePicker_OnStylingChanged(this, new StylingChangedEventArgs(UpdateSource.Controls, (Control)sender));
        }

        void BasePicker_ControlRemoved(object sender, ControlEventArgs e)
        {
            if (e.Control is Obridor.Studio.Controls.SLDPickers.Symbolizers.BaseSymbolizer)
                ((Obridor.Studio.Controls.SLDPickers.Symbolizers.BaseSymbolizer)e.Control).OnStylingChanged -= new Obridor.Studio.Controls.SLDPickers.Symbolizers.BaseSymbolizer.StylingChangedHandler(BasePicker_OnStylingChanged);
            else if (e.Control is TextBox)
                ((TextBox)e.Control).TextChanged -= new EventHandler(BasePicker_TextChanged);
        }

        /// <summary>
        /// Drops every change while UpdateControls is loading values, so filling controls from XML
        /// does not come back as an edit. The incoming args are not passed on; fresh args are built
        /// with sender cast to Control.
        /// </summary>
        protected void BasePicker_OnStylingChanged(object sender, StylingChangedEventArgs e)
        {
            if (UpdateSLDOnChange == false)
                return;
            if (OnStylingChanged != null)
                OnStylingChanged(this, new StylingChangedEventArgs(UpdateSource.Controls, (Control)sender));
        }

        // Properties
        public new Boolean Enabled
        {
            get{
                return base.Enabled;
            }
            set{
                base.Enabled = value;
                foreach (Control ctrl in this.Controls)
                    ctrl.Enabled = value;
            }
        }

        // Methods
        public void SetSymbols(MapserverSymbol[] symbols, System.Drawing.Size listItemSize)
        {
            // The array is pushed to each direct BaseSymbolizer child first and then kept for
            // later use. A null array throws at Length.
            logger.DebugFormat("Setting {0} symbols", symbols.Length);
            
            foreach (Control ctrl in this.Controls)
                if (ctrl is Obridor.Studio.Controls.SLDPickers.Symbolizers.BaseSymbolizer)
                    ((Obridor.Studio.Controls.SLDPickers.Symbolizers.BaseSymbolizer)ctrl).SetSymbols(symbols, listItemSize);
            Symbols = symbols;
        }
        
        public void SetFonts(MapserverFont[] fonts, System.Drawing.Size listItemSize)
        {
            logger.DebugFormat("Setting {0} fonts", fonts.Length);
            
            foreach (Control ctrl in this.Controls)
                if (ctrl is Obridor.Studio.Controls.SLDPickers.Symbolizers.BaseSymbolizer)
                    ((Obridor.Studio.Controls.SLDPickers.Symbolizers.BaseSymbolizer)ctrl).SetFonts(fonts, listItemSize);
            Fonts = fonts;
        }
        
        public void SetFields(string[] fields)
        {
            logger.DebugFormat("Setting {0} fields", fields.Length);
            
            // Only Label symbolizers take field names.
            foreach (Control ctrl in this.Controls)
                if (ctrl is Obridor.Studio.Controls.SLDPickers.Symbolizers.Label)
                    ((Obridor.Studio.Controls.SLDPickers.Symbolizers.Label)ctrl).SetFields(fields);
            Fields = fields;
        }

        public void SetTemporaryMapfile(String filename)
        {
            logger.DebugFormat("Setting temporary map file: {0}", filename);

            foreach (Control ctrl in this.Controls)
                if (ctrl is Obridor.Studio.Controls.SLDPickers.Symbolizers.BaseSymbolizer)
                    ((Obridor.Studio.Controls.SLDPickers.Symbolizers.BaseSymbolizer)ctrl).SetTemporaryMapfile(filename);
            TemporaryMapfile = filename;
        }

        /// <summary>
        /// Returns a document with an empty Root element. It serves only as transform input, since
        /// the output is built from the XSLT parameters.
        /// </summary>
        public static string GetEmptyXmlDocument()
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("Root"));
            return doc.OuterXml;
        }

        /// <summary>
        /// geometryType is lower-cased into the resource name, so "Point" gives
        /// "...Export-point.xslt". If the resource is missing, the error is logged and an empty
        /// string is returned.
        /// </summary>
        protected string GetSLDExportXSLT(string geometryType)
        {
            string exportXslt = "";

            // point|line|polygon
            var resourceName = string.Format("Obridor.Studio.Controls.SLDPickers.Xslt.Export-{0}.xslt", geometryType.ToLower());

            try
            {
                exportXslt = EmbeddedResources.GetEmbeddedString(Assembly.GetExecutingAssembly(), resourceName);
            }
            catch
            {
                logger.ErrorFormat("Can't access embedded resource '{0}'", resourceName);
            }

            return exportXslt;
        }

        public virtual string DefaultSLD()
        {
            return string.Empty;
        }

        /// <summary>
        /// The transform runs over the empty Root document, so all style content has to come from
        /// xslParams.
        /// </summary>
        protected string GetSLD(XsltArgumentList xslParams)
        {
            logger.Debug("Getting BasePicker SLD");

            string returnSld = XmlUtils.PerformXslTransformation(
                EmbeddedResources.GetEmbeddedString(Assembly.GetExecutingAssembly(), xslt),
                GetEmptyXmlDocument(),"",false,xslParams
                );

            return returnSld;
        }

        /// <summary>
        /// Returns true when the SLD cannot be proven to fit the import schema. Any failure to load
        /// or compile the schema, or to read or validate the SLD, counts as advanced.
        /// </summary>
        public bool IsSLDAdvanced(string sld)
        {
            logger.Debug("Checking if SLD is advanced");
            
            bool advancedSLD = false;
            
            var xsdString = EmbeddedResources.GetEmbeddedString(Assembly.GetExecutingAssembly(), "Obridor.Studio.Controls.SLDPickers.Xsd.Import.xsd");
            
            // Imported and included schemas are resolved from embedded resources under the
            // External prefix.
            var schemas = new XmlSchemaSet { XmlResolver = new ResourceXmlResolver(Assembly.GetExecutingAssembly(), "Obridor.Studio.Controls.SLDPickers.Xsd.External") };
            // The Unique Particle Attribution check is turned off, so schemas with ambiguous
            // content models still compile.
            schemas.CompilationSettings.EnableUpaCheck = false;
            var settings = new XmlReaderSettings
            {
                ValidationType = ValidationType.Schema,
                Schemas = schemas
            };

            // Compile the schema using the xsd string
            using (StringReader arrayReader = new StringReader(xsdString))
                using (XmlReader arrayXmlReader = XmlReader.Create(arrayReader))
                    try
                    {
                        settings.Schemas.Add(null, arrayXmlReader);
                    }
                    catch (Exception ex)
                    {
                        logger.ErrorFormat("Exception parsing XSD: {0}", ex.Message);
                        advancedSLD = true;	//so if we can't read the xsd (ie. it contains errors) then we treat the sld as advanced, prevents us loading sld that contain errors)
                    }

            if (!advancedSLD)
            {
                try
                {
                    settings.Schemas.Compile();
                }
                catch (Exception ex)
                {
                    logger.ErrorFormat("Exception compiling the schemas: {0}", ex.Message);
                    advancedSLD = true;
                }
            }

            if (!advancedSLD)
            {
                // now lets validate the sldstring we created earlier (or passed in)

                settings.ValidationType = ValidationType.Schema;
                // The handler throws on every validation event, warnings included. The first
                // problem therefore ends the read, and the catch below marks the SLD as advanced.
                settings.ValidationEventHandler += new ValidationEventHandler(settings_ValidationEventHandler);

                //remove any xmlns declarations for logging (and other) namespaces, the variants of which cause other schemas to error depending on what references they use
                var pattern = "\\s?xmlns:(?<prefix>[^=]+)=\"(?<namespace>[^\"]+)\"";
                // Matches prefixed declarations only, such as xmlns:se="...". A default
                // xmlns="..." has no colon and stays in the text.
                MatchCollection matches = Regex.Matches(sld, pattern, RegexOptions.IgnoreCase);

                //build list of namespace declarations
                var namespaces = new Dictionary<string, string>();
                // ogc is seeded first, and the first declaration of each prefix wins. A later ogc
                // or duplicate prefix in the SLD is ignored.
                namespaces.Add("ogc","http://www.opengis.net/ogc");
                foreach (Match match in matches)
                {
                    var namespacePrefix = match.Groups["prefix"].Value;
                    var namespaceNamespace = match.Groups["namespace"].Value;
                    if(!namespaces.Keys.Contains(namespacePrefix))
                        namespaces.Add(namespacePrefix,namespaceNamespace);
                }

                //remove from string
                for (int mc = matches.Count-1;mc>=0;mc-- )
                    sld = String.Format("{0}{1}",sld.Substring(0,matches[mc].Index),sld.Substring(matches[mc].Index+matches[mc].Length));
                
                // Compile the sld string into xml and pass it to our XmlValidatingReader
                using (StringReader sldReader = new StringReader(sld))
                {
                    try
                    {
                        XmlNamespaceManager nsManager = new XmlNamespaceManager(new NameTable());
                        // The first prefix goes into the initial scope and each later one into a
                        // pushed scope. No scope is ever popped, so all of them stay visible to
                        // the reader.
                        int i = 0;
                        foreach(var key in namespaces.Keys) 
                        {
                            if (i++ > 0) nsManager.PushScope();
                            nsManager.AddNamespace(key, namespaces[key]);
                        }
                        // The parser context supplies the prefixes whose declarations were cut
                        // from the text, so prefixed element names still resolve.
                        var context = new XmlParserContext(null, nsManager, null, XmlSpace.None);
                        var sldXmlReader = XmlReader.Create(sldReader,settings,context);
                        // Reads to the end so the whole document is validated, not just its first
                        // element.
                        while (sldXmlReader.Read()) { }
                    }
                    catch (Exception ex)
                    {
                        logger.ErrorFormat("Exception parsing SLD: {0}", ex.Message);
                        advancedSLD = true;
                    }
                }
            }

            return advancedSLD;
        }

        // raised for each validation problem while the SLD is read; turns it into an exception
        void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            logger.DebugFormat("Error found when checking SLD: [{0}, {1}] {2}: {3}", e.Exception.LineNumber, e.Exception.LinePosition, e.Severity.ToString(), e.Message);
            throw new Exception(string.Format("[{0}, {1}] {2}: {3}", e.Exception.LineNumber, e.Exception.LinePosition, e.Severity.ToString(), e.Message));
        }

        /// <summary>
        /// If the SLD does not parse, the method returns with no control changed and
        /// StylingControlsUpdated not raised. The XPaths are absolute, so FeatureTypeStyle must be
        /// the document element.
        /// </summary>
        public void UpdateControls(GeometryTables.GeometryTypeEnum type, string sld)
        {
            logger.Debug("Updating BasePicker controls");
            
            XmlDocument doc = null;
            // Attempt to parse the supplied SLD
            try
            {
                doc = XmlUtils.CreateXmlDocument(sld);
            }
            catch (Exception)
            {
                return;
            }
            // Iterate trough all controls and update him, if it's necassery.
            XmlNode root = doc.SelectSingleNode("/");
            // While these flags are set, change events from the children are swallowed by
            // BasePicker_OnStylingChanged.
            Updating = true;
            UpdateSLDOnChange = false;
            foreach (Control ctrl in this.Controls)
            {
                if (ctrl is TextBox)
                {
                    // Every TextBox gets the same rule name. An empty name or "." leaves the box
                    // as it is.
                    String value = XmlUtils.GetValueWithXPath(doc, "/FeatureTypeStyle/Rule/Name");
                    if (!String.IsNullOrEmpty(value) && !value.Equals("."))
                        ctrl.Text = value;
                }

                if (ctrl is Obridor.Studio.Controls.ZoomScaleMinMax.ZoomScaleMinMax)
                {
                    var minNode = root.SelectSingleNode("/FeatureTypeStyle/Rule/MinScaleDenominator");
                    var maxNode = root.SelectSingleNode("/FeatureTypeStyle/Rule/MaxScaleDenominator");
                    
                    
                    // A missing or empty scale node leaves the control's current value in place.
                    if (minNode!=null)
                    {
                        var value = minNode.InnerText;
                        if (!String.IsNullOrEmpty(value))
                        {
                            ((Obridor.Studio.Controls.ZoomScaleMinMax.ZoomScaleMinMax)ctrl).MinScaleDenominator = value;
                        }       
                    }
                    
                    if (maxNode != null)
                    {
                        var value = maxNode.InnerText;
                        if (!String.IsNullOrEmpty(value))
                        {
                            ((Obridor.Studio.Controls.ZoomScaleMinMax.ZoomScaleMinMax)ctrl).MaxScaleDenominator = value;
                            ctrl.Parent.Focus();
                        }

                    }
                }

                if (ctrl is Obridor.Studio.Controls.SLDPickers.Symbolizers.BaseSymbolizer)
                {
                    // Point
                    if ((ctrl.Parent is PointPicker) && type == GeometryTables.GeometryTypeEnum.point)
                    {
                        if (ctrl is Obridor.Studio.Controls.SLDPickers.Symbolizers.Point)
                            ((Obridor.Studio.Controls.SLDPickers.Symbolizers.Point)ctrl).UpdateControls(root.SelectSingleNode("/FeatureTypeStyle/Rule/PointSymbolizer"));
                        else if (ctrl is Obridor.Studio.Controls.SLDPickers.Symbolizers.Label)
                            ((Obridor.Studio.Controls.SLDPickers.Symbolizers.Label)ctrl).UpdateControls(root.SelectSingleNode("/FeatureTypeStyle/Rule/TextSymbolizer"));
                    }
                    // Line
                    else if ((ctrl.Parent is LinePicker) && type == GeometryTables.GeometryTypeEnum.line)
                    {
                        // SimpleStroke is tested before Stroke, so a control that is both reads
                        // the second LineSymbolizer. XPath positions start at 1.
                        if (ctrl is Obridor.Studio.Controls.SLDPickers.Symbolizers.SimpleStroke)
                            ((Obridor.Studio.Controls.SLDPickers.Symbolizers.SimpleStroke)ctrl).UpdateControls(type, root.SelectSingleNode("/FeatureTypeStyle/Rule/LineSymbolizer[2]")); // for shadowing
                        else if (ctrl is Obridor.Studio.Controls.SLDPickers.Symbolizers.Stroke)
                            ((Obridor.Studio.Controls.SLDPickers.Symbolizers.Stroke)ctrl).UpdateControls(type, root.SelectSingleNode("/FeatureTypeStyle/Rule/LineSymbolizer[1]")); // stroke
                        else if (ctrl is Obridor.Studio.Controls.SLDPickers.Symbolizers.Label)
                            ((Obridor.Studio.Controls.SLDPickers.Symbolizers.Label)ctrl).UpdateControls(root.SelectSingleNode("/FeatureTypeStyle/Rule/TextSymbolizer"));
                    }
                    // Polygon
                    else if ((ctrl.Parent is PolygonPicker) && type == GeometryTables.GeometryTypeEnum.polygon)
                    {
                        if (ctrl is Obridor.Studio.Controls.SLDPickers.Symbolizers.Fill)
                            ((Obridor.Studio.Controls.SLDPickers.Symbolizers.Fill)ctrl).UpdateControls(root.SelectSingleNode("/FeatureTypeStyle/Rule/PolygonSymbolizer"));
                        else if (ctrl is Obridor.Studio.Controls.SLDPickers.Symbolizers.SimpleStroke)
                            ((Obridor.Studio.Controls.SLDPickers.Symbolizers.SimpleStroke)ctrl).UpdateControls(type, root.SelectSingleNode("/FeatureTypeStyle/Rule/PolygonSymbolizer"));
                        else if (ctrl is Obridor.Studio.Controls.SLDPickers.Symbolizers.Label)
                            ((Obridor.Studio.Controls.SLDPickers.Symbolizers.Label)ctrl).UpdateControls(root.SelectSingleNode("/FeatureTypeStyle/Rule/TextSymbolizer"));
                    }
                }
            }
            // Raised before UpdateSLDOnChange is restored, so anything a handler changes here does
            // not raise OnStylingChanged.
            if (StylingControlsUpdated != null)
                StylingControlsUpdated(this, new EventArgs());
            UpdateSLDOnChange = true;
            Updating = false;
        }

        public bool Updating { get; private set; }
        public bool UpdateSLDOnChange { get; private set; }

        public static void PopulateSymbolCombo(Obridor.Studio.Controls.ComboBoxWithImage.ComboBoxWithImage combo, MapserverSymbol[] symbols, System.Drawing.Size listItemSize, String defaultSelection, Boolean showBitmaps, Boolean showVectors)
        {
            // "None" is always added first with a blank 16x16 image. The list is therefore never
            // empty, and the count check below always passes.
            List<ComboBoxItem> items = new List<ComboBoxItem>();

            logger.DebugFormat("Starting symbol combobox load");

            // Add combobox items from symbol list based on symbol type
            combo.Items.Clear();
            combo.Items.AddGroup("Bitmap");
            combo.Items.AddGroup("Vector");
            combo.ItemHeight = listItemSize.Height;
            items.Add(new ComboBoxItem(
                "None",
                new Bitmap(16, 16),
                MapserverSymbolType.None,""
                ));

            // PixMap symbols appear only with showBitmaps, and the listed vector kinds only with
            // showVectors. Any other type is skipped. A null array throws here.
            foreach (MapserverSymbol symbol in symbols)
            {
                if (symbol.Type == MapserverSymbolType.PixMap && showBitmaps == true)
                    items.Add(new ComboBoxItem(
                        symbol.Name,
                        symbol.Graphic,
                        "Bitmap"
                    ));
                else if ((symbol.Type == MapserverSymbolType.Vector ||
                    symbol.Type == MapserverSymbolType.Ellipse ||
                    symbol.Type == MapserverSymbolType.Hatch ||
                    symbol.Type == MapserverSymbolType.SVG||
                    symbol.Type == MapserverSymbolType.TrueType) 
                    && showVectors==true)
                    items.Add(new ComboBoxItem(
                        symbol.Name,
                        symbol.Graphic,
                        "Vector"
                    ));
            }
            combo.Items.AddRange(items);
            if (combo.Items.Count > 0){
                if (String.IsNullOrEmpty(defaultSelection))
                    combo.SelectedIndex = 0;
                else
                    combo.Text = defaultSelection;
            }
            logger.Debug("Finished symbol combobox load");
        }
    }
}
