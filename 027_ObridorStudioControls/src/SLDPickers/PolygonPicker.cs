/*
 * Builds a polygon style by gathering the legend title, the scale denominators and the SLD
 * fragments from the fill, stroke and label symbolizer controls. These are passed as XSLT
 * parameters to the base picker's GetSLD overload. The parameterless constructor forms the
 * stylesheet text from the base format string and subscribes to the styling events. The second
 * constructor also stores MapServer symbols and fonts. DefaultSLD gives a plain red fill.
 */
namespace Obridor.Studio.Controls.SLDPickers
{
    using System;
    using System.Windows.Forms;
    using System.Xml.Xsl;
    using log4net;
    using Controls.FontsetParser;
    using Controls.SLDPickers.Symbolizers;
    using Controls.SymbolParser;
    using Controls.ZoomScaleMinMax;

    #region PolygonPicker
    public partial class PolygonPicker : BasePicker
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Studio.Controls");

        public PolygonPicker()
        {
            logger.Debug("Creating PolygonPicker() control");
            
            xslt = string.Format(baseXslt, "PolygonPicker");

            InitializeComponent();

            // Both styling events are routed to one handler, which only writes a debug log entry.
            OnStylingChanged += new StylingChangedHandler(PolygonPicker_OnStylingChanged);
            StylingControlsUpdated += new EventHandler(PolygonPicker_OnStylingChanged);

        }

        public PolygonPicker(MapserverSymbol[] symbols, MapserverFont[] fonts)
            : this()
        {
            // Chaining to this() builds the child controls and attaches the handlers before
            // Symbols and Fonts are set. This log call reads Length, so a null array throws here,
            // before anything is assigned.
            logger.DebugFormat("Creating PolygonPicker({0}, {1}) control", symbols.Length, fonts.Length);
        
            Symbols = symbols;
            Fonts = fonts;
        }

        private void PolygonPicker_OnStylingChanged(object sender, EventArgs e)
        {
            logger.Debug("PolygonPicker styling changed");
        }

        public string GetSLD()
        {
            logger.Debug("Getting PolygonPicker SLD");
            
            XsltArgumentList arguments = new XsltArgumentList();
            arguments.AddParam("min-scale-denom", "", zoomScaleMinMax.MinScaleDenominator);
            arguments.AddParam("max-scale-denom", "", zoomScaleMinMax.MaxScaleDenominator);
            arguments.AddParam("style-name", "", txtStyleName.Text);
            arguments.AddParam("fill", "", fill1.GetSLD());
            arguments.AddParam("stroke", "", stroke1.GetSLD());
            arguments.AddParam("label", "", label1.GetSLD());

            return GetSLD(arguments);
        }

        public string DefaultSLD
        {
            get
            {
                return @"<FeatureTypeStyle><Rule><PolygonSymbolizer><Fill><CssParameter name=""fill"">#FF0000</CssParameter></Fill></PolygonSymbolizer></Rule></FeatureTypeStyle>";
            }
        }
    }
    #endregion
}
