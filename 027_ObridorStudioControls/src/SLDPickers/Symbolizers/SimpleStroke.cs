/*
 * Edits the stroke part of an SLD symbolizer through a colour button, a width spinner, a
 * transparency spinner and a dash-array box that the designer leaves hidden. UpdateControls resets
 * the form and then loads values from the Stroke parameters of a line or polygon symbolizer.
 * GetSLD reads the values back through the properties and passes them as XSLT parameters to the
 * base class. Edits to each control go to the base StylesChanged handler, and
 * Stroke_OnStylingChanged links opacity to whether the colour has been cleared. Each property
 * reports a neutral value (Transparent, 0 or empty) while its control is disabled.
 */
#pragma warning disable CS1591

#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using log4net;
using Obridor.Shared.Config;
using System.Linq;
using System.Text.RegularExpressions;
using Obridor.Studio.Controls.SymbolParser;
using Obridor.Shared.Core;

#endregion

namespace Obridor.Studio.Controls.SLDPickers.Symbolizers
{
    public partial class SimpleStroke : BaseSymbolizer
    {

        private static readonly ILog logger = LogManager.GetLogger("Obridor.Studio.Controls");

        /// <summary>
        /// Set when a colour change leaves the button Transparent, so that the next real colour
        /// restores full opacity once.
        /// </summary>
        private bool colourCleared = false;

        public SimpleStroke()
        {
            logger.Debug("Creating Stroke() control");

            xslt = string.Format(baseXslt, "Stroke");

            this.OnSymbolsUpdated += new BaseSymbolizer.SymbolsUpdatedHandler(Stroke_OnSymbolsUpdated);

            // The control events below must be wired after InitializeComponent, because that call
            // creates the controls they subscribe to.
            this.InitializeComponent();

            this.OnStylingChanged += Stroke_OnStylingChanged;
            btnColour.ColourChanged += new ColourPickerButton.ColourPickerButton.ColourChangedHandler(StylesChanged);
            numWidth.ValueChanged += StylesChanged;
            numTransparency.ValueChanged += StylesChanged;
            // The dash box reports only when it loses focus, not on each keystroke.
            txtDashArray.LostFocus += StylesChanged;
        }

        protected  void Stroke_OnStylingChanged(object sender, StylingChangedEventArgs e)
        {
            //e.Sender is the control that the event originated from
            logger.Debug("Stroke styling changed");

            //Handle the providing the dash array entry box enabled state
            txtDashArray.Enabled = true;

            //Handle the stroke opacity (if the control that generated the event is the colour button and the button also
            //has an empty colour)
            if (e.Sender == btnColour)
            {
                // The flag is checked before the colour, so clearing and then picking a colour
                // round-trips. Example: clear gives StrokeOpacity 0 (spinner 100) and raises the
                // flag; picking red gives StrokeOpacity 100 (spinner 0) and lowers it. Each change
                // moves numTransparency, whose ValueChanged is also wired to StylesChanged.
                if (colourCleared == true && btnColour.Colour != Color.Transparent)
                {
                    //Colour picker button has just had the clear colour button pressed, set the styling to opaque
                    this.StrokeOpacity = 100;
                    colourCleared = false;
                }
                else if (btnColour.Colour == Color.Transparent)
                {
                    //Colour picker button text box has an empty colour so make the stroke opacity invisible
                    this.StrokeOpacity = 0;
                    colourCleared = true;
                }
            }
        }

        private void Stroke_OnSymbolsUpdated(Object sender, SymbolsUpdatedEventArgs e)
        {
            logger.Debug("Stroke symbols updated");
        }

        /// <summary>
        /// Only times the call and logs the symbol count; the size argument is not used and no list
        /// is built.
        /// </summary>
        private void PopulateSymbolImageList(MapserverSymbol[] symbols, Size listItemSize)
        {
            HighResolutionTimer t = new HighResolutionTimer();
            t.Start();

            logger.DebugFormat("Populating SimpleStroke symbols list with {0} symbols (no work)", symbols.Length);

            t.Stop();

            logger.DebugFormat("PopulateSymbolImageList (SimpleStroke) took: {0}", t.ToString());
        }

        /// <summary>
        /// Sets neutral values: transparent colour, width 0, opacity 100 (spinner 0) and an empty
        /// dash array. The setters for well-known name and size ignore their input.
        /// </summary>
        private void ClearForm()
        {
            this.WellKnownName = "";
            this.StrokeColour = Color.Transparent;
            this.StrokeWidth = 0;
            this.StrokeSize = 0;
            this.StrokeOpacity = 100;
            this.DashArray = "";
        }

        public string Title
        {
            get { return groupBox1.Text; }
            set { groupBox1.Text = value; }
        }

        /// <summary>
        /// Always reads as empty and ignores assignment, so GetSLD always sends an empty well-known
        /// name.
        /// </summary>
        public string WellKnownName
        {
            get { return ""; }
            set { ;  }
        }

        public Color StrokeColour
        {
            get { return (btnColour.Enabled == false) ? Color.Transparent : btnColour.Colour; }
            set { btnColour.Colour = value; }
        }

        public int StrokeWidth
        {
            get { return (numWidth.Enabled == false) ? 0 : (int)numWidth.Value; }
            set
            {
                // A value that fails IsBetweenII against the spinner's Minimum and Maximum (0 and
                // 500 in the designer) is dropped, and the current value is kept.
                if (value.IsBetweenII((int)numWidth.Minimum, (int)numWidth.Maximum))
                {
                    numWidth.Value = value;
                }
            }
        }

        public int StrokeSize
        {
            get { return 0; }
            set { ; }
        }

        public int StrokeOpacity
        {
            // The spinner holds transparency, so opacity is its complement. Example: opacity 75 is
            // stored as 25, and 100 - 25 gives 75 back. Both ranges are 0 to 100 (the
            // NumericUpDown defaults), so the same bounds can check the setter.
            get { return (numTransparency.Enabled == false) ? 0 : 100 - (int)numTransparency.Value; }
            set
            {
                if (value.IsBetweenII((int)numTransparency.Minimum, (int)numTransparency.Maximum))
                {
                    numTransparency.Value = (decimal)(100 - value);
                }
            }
        }

        public string DashArray
        {
            get
            {
                if (txtDashArray.Enabled == false)
                {
                    return "";
                }

                // Accepts only whole pairs of one-to-three-digit numbers separated by whitespace.
                // "5 3" and "5 3 10 2" pass; "5", "5 3 7" or "5,3" return empty.
                if (Regex.Match(txtDashArray.Text.Trim(), "^(\\d{1,3}\\s\\d{1,3}\\s?)+$").Success == false)
                {
                    return "";
                }

                return txtDashArray.Text.Trim();
            }
            set
            {
                if (Regex.Match(value.Trim(), "^(\\d{1,3}\\s\\d{1,3})?$").Success == false)
                {
                    this.txtDashArray.Text = "";
                }

                // The box ends up holding the trimmed value; the pair rule is applied only when
                // the getter reads it. A null value throws on Trim.
                this.txtDashArray.Text = value.Trim();
            }
        }

        public string GetSLD()
        {
            logger.Debug("Getting Stroke SLD");

            XsltArgumentList xsltArgs = new XsltArgumentList();
            xsltArgs.AddParam("well-known-name", "", this.WellKnownName);

            if (StrokeColour != Color.Transparent)
            {
                // The colour is written as uppercase #RRGGBB and alpha is dropped; for example
                // RGB(0,128,255) gives "#0080FF". A transparent or disabled colour leaves the
                // parameter out.
                xsltArgs.AddParam("colour", "", String.Format("#{0}{1}{2}", StrokeColour.R.ToString("X2"),
                    StrokeColour.G.ToString("X2"), StrokeColour.B.ToString("X2")));
            }

            xsltArgs.AddParam("width", "", this.StrokeWidth);
            xsltArgs.AddParam("size", "", this.StrokeSize);
            xsltArgs.AddParam("opacity", "", this.StrokeOpacity);
            xsltArgs.AddParam("dash-array", "", this.DashArray);

            return base.GetSLD(xsltArgs);
        }

        public void UpdateControls(GeometryTables.GeometryTypeEnum type, System.Xml.XmlNode sld)
        {
            logger.Debug("Updating Stroke controls");

            // Clearing first means that any parameter missing from the SLD, or any null sld,
            // leaves the form at its neutral values.
            this.ClearForm();

            if (sld == null)
            {
                return;
            }

            //Doesn't account for shortcut hex colour definitions
            Regex re = new Regex("^#[0-9a-f]{6}$", RegexOptions.IgnoreCase);

            XmlDocument sldout = XmlUtils.CreateXmlDocument(sld.OuterXml);

            string strColour = "";
            string strWidth = "";
            string strOpacity = "";
            string strDash = "";

            // Is this sld from the advanced SLD editor?  If so, the GraphicStroke node will exist
            string parentNode = (type == GeometryTables.GeometryTypeEnum.Line) ? "LineSymbolizer" : "PolygonSymbolizer";

            // A Mark under GraphicStroke decides where the values are read. If it is present, they
            // come from the Mark's own Stroke; otherwise they come from the symbolizer's direct
            // Stroke CssParameters.
            if (XmlUtils.NodeExists(sldout, String.Format("/{0}/Stroke/GraphicStroke/Graphic/Mark/WellKnownName", parentNode)))
            {
                string wellKnownName = XmlUtils.GetValueWithXPath(sldout, String.Format("/{0}/Stroke/GraphicStroke/Graphic/Mark/WellKnownName", parentNode));
                strColour = XmlUtils.GetValueWithXPath(sldout, String.Format("/{0}/Stroke/GraphicStroke/Graphic/Mark/Stroke/CssParameter[@name = 'stroke']", parentNode));
                strWidth = XmlUtils.GetValueWithXPath(sldout, String.Format("/{0}/Stroke/GraphicStroke/Graphic/Mark/Stroke/CssParameter[@name = 'stroke-width']", parentNode));
                strOpacity = XmlUtils.GetValueWithXPath(sldout, String.Format("/{0}/Stroke/GraphicStroke/Graphic/Mark/Stroke/CssParameter[@name = 'stroke-opacity']", parentNode));
                strDash = XmlUtils.GetValueWithXPath(sldout, String.Format("/{0}/Stroke/GraphicStroke/Graphic/Mark/Stroke/CssParameter[@name = 'stroke-dasharray']", parentNode));
            }
            else
            {
                strColour = XmlUtils.GetValueWithXPath(sldout, String.Format("/{0}/Stroke/CssParameter[@name = 'stroke']", parentNode));
                strWidth = XmlUtils.GetValueWithXPath(sldout, String.Format("/{0}/Stroke/CssParameter[@name = 'stroke-width']", parentNode));
                strOpacity = XmlUtils.GetValueWithXPath(sldout, String.Format("/{0}/Stroke/CssParameter[@name = 'stroke-opacity']", parentNode));
                strDash = XmlUtils.GetValueWithXPath(sldout, String.Format("/{0}/Stroke/CssParameter[@name = 'stroke-dasharray']", parentNode));
            }

            this.StrokeSize = 0;

            // Only six-digit hex colours are taken: "#00ff00" sets the button, while "#0f0" or a
            // named colour leaves it Transparent.
            if (re.Match(strColour.Trim()).Success)
            {
                btnColour.Colour = ColorTranslator.FromHtml(strColour.Trim());
            }

            int width = 0;

            // A width such as "2.5" fails integer parsing and leaves the width at 0.
            if (int.TryParse(strWidth.Trim(), out width))
            {
                this.StrokeWidth = width;
            }

            float opacity = 100f;

            if (float.TryParse(strOpacity.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out opacity))
            {
                // The SLD gives opacity as a fraction, which is scaled to a percent and rounded
                // up: 0.333 becomes 34 and 0.5 becomes 50. A value above 1, such as 1.5, gives
                // 150; this fails the range check, so opacity stays at 100.
                this.StrokeOpacity = (int)Math.Ceiling(opacity * 100);
            }

            this.DashArray = strDash;
        }
    }
}
