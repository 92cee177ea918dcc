using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Obridor.Shared.Core;
using Obridor.Studio.Controls.SymbolParser;

namespace Obridor.Studio.Controls.SLDPickers.Symbolizers
{
    /// <summary>
    /// Styles a point: a mark (well known name or symbol), its fill colour, opacity, size and
    /// rotation, and the mark's outline. GetSLD gives the PointSymbolizer element.
    /// </summary>
    public class Point : BaseSymbolizer
    {
        private readonly GroupBox groupBox1 = new GroupBox { Dock = DockStyle.Fill };
        private readonly ComboBoxWithImage.ComboBoxWithImage cbxSymbol = new ComboBoxWithImage.ComboBoxWithImage();
        private readonly ColourPickerButton.ColourPickerButton btnColour = new ColourPickerButton.ColourPickerButton();
        private readonly ColourPickerButton.ColourPickerButton btnStrokeColour = new ColourPickerButton.ColourPickerButton();
        private readonly NumericUpDown numSize = new NumericUpDown { Minimum = 1, Maximum = 200 };
        private readonly NumericUpDown numOpacity = new NumericUpDown { Maximum = 100 };
        /// <summary>
        /// Rotation is limited to -359..359 degrees, and PointRotation checks the same range.
        /// </summary>
        private readonly NumericUpDown numRotation = new NumericUpDown { Minimum = -359, Maximum = 359 };
        private readonly NumericUpDown numStrokeWidth = new NumericUpDown { Maximum = 50 };
        private readonly NumericUpDown numStrokeOpacity = new NumericUpDown { Maximum = 100 };

        public Point()
        {
            SymbolizerLayout.Add(groupBox1, "Symbol", cbxSymbol, 0, 0, 240);
            SymbolizerLayout.Add(groupBox1, "Colour", btnColour, 0, 1, 44);
            SymbolizerLayout.Add(groupBox1, "Opacity %", numOpacity, 1, 1, 60);
            SymbolizerLayout.Add(groupBox1, "Size", numSize, 2, 1, 60);
            SymbolizerLayout.Add(groupBox1, "Rotation", numRotation, 3, 1, 60);
            SymbolizerLayout.Add(groupBox1, "Outline", btnStrokeColour, 0, 2, 44);
            SymbolizerLayout.Add(groupBox1, "Opacity %", numStrokeOpacity, 1, 2, 60);
            SymbolizerLayout.Add(groupBox1, "Width", numStrokeWidth, 2, 2, 60);
            Controls.Add(groupBox1);

            // Point always lists both bitmap and vector symbols.
            OnSymbolsUpdated += (s, e) => BasePicker.PopulateSymbolCombo(cbxSymbol, e.Symbols, e.ListItemSize, WellKnownName, true, true);
            cbxSymbol.SelectedIndexChanged += StylesChanged;
            btnColour.ColourChanged += StylesChanged;
            btnStrokeColour.ColourChanged += StylesChanged;
            numSize.ValueChanged += StylesChanged;
            numOpacity.ValueChanged += StylesChanged;
            numRotation.ValueChanged += StylesChanged;
            numStrokeWidth.ValueChanged += StylesChanged;
            numStrokeOpacity.ValueChanged += StylesChanged;
        }

        public string Title { get { return groupBox1.Text; } set { groupBox1.Text = value; } }

        /// <summary>"None" or an empty choice reads as "".</summary>
        public string WellKnownName
        {
            get { return cbxSymbol.Text.Equals("None", StringComparison.OrdinalIgnoreCase) ? "" : cbxSymbol.Text; }
            set { cbxSymbol.Text = value; }
        }

        public Color PointColour { get { return btnColour.Colour; } set { btnColour.Colour = value; } }
        public int PointOpacity { get { return (int)numOpacity.Value; } set { if (value.IsBetweenII(0, 100)) numOpacity.Value = value; } }
        public int PointSize { get { return (int)numSize.Value; } set { if (value.IsBetweenII((int)numSize.Minimum, (int)numSize.Maximum)) numSize.Value = value; } }
        /// <summary>
        /// Values outside -359..359 are ignored and the old value is kept.
        /// </summary>
        public int PointRotation { get { return (int)numRotation.Value; } set { if (value.IsBetweenII(-359, 359)) numRotation.Value = value; } }
        public Color StrokeColour { get { return btnStrokeColour.Colour; } set { btnStrokeColour.Colour = value; } }
        public int StrokeOpacity { get { return (int)numStrokeOpacity.Value; } set { if (value.IsBetweenII(0, 100)) numStrokeOpacity.Value = value; } }
        public int StrokeWidth { get { return (int)numStrokeWidth.Value; } set { if (value.IsBetweenII(0, 50)) numStrokeWidth.Value = value; } }

        public string GetSLD()
        {
            // With no symbol the Mark holds only Fill and/or Stroke, or nothing at all.
            string mark = string.IsNullOrEmpty(WellKnownName) ? "" : string.Format("<WellKnownName>{0}</WellKnownName>", System.Security.SecurityElement.Escape(WellKnownName));
            // A transparent colour leaves the fill out completely, opacity included.
            if (PointColour != Color.Transparent)
                mark += string.Format("<Fill>{0}{1}</Fill>", SymbolizerLayout.Css("fill", SymbolizerLayout.Hex(PointColour)), SymbolizerLayout.Css("fill-opacity", SymbolizerLayout.Fraction(PointOpacity)));
            // The outline needs both a colour and a width above 0.
            if (StrokeColour != Color.Transparent && StrokeWidth > 0)
                mark += string.Format("<Stroke>{0}{1}{2}</Stroke>", SymbolizerLayout.Css("stroke", SymbolizerLayout.Hex(StrokeColour)), SymbolizerLayout.Css("stroke-width", StrokeWidth.ToString()), SymbolizerLayout.Css("stroke-opacity", SymbolizerLayout.Fraction(StrokeOpacity)));
            // Size and rotation are always written, even when the Mark is empty.
            return string.Format("<PointSymbolizer><Graphic><Mark>{0}</Mark><Size>{1}</Size><Rotation>{2}</Rotation></Graphic></PointSymbolizer>", mark, PointSize, PointRotation);
        }

        /// <summary>Reads a PointSymbolizer element; values it lacks keep the controls' values.</summary>
        public void UpdateControls(XmlNode sld)
        {
            if (sld == null) return;
            XmlDocument doc = XmlUtils.CreateXmlDocument(sld.OuterXml);
            string wkn = doc.GetValueWithXPath("/PointSymbolizer/Graphic/Mark/WellKnownName").Trim();
            // A missing name selects "None", so the getter gives "" again.
            WellKnownName = string.IsNullOrEmpty(wkn) ? "None" : wkn;
            SymbolizerLayout.ReadColour(doc, "/PointSymbolizer/Graphic/Mark/Fill/CssParameter[@name = 'fill']", c => PointColour = c);
            SymbolizerLayout.ReadColour(doc, "/PointSymbolizer/Graphic/Mark/Stroke/CssParameter[@name = 'stroke']", c => StrokeColour = c);
            SymbolizerLayout.ReadPercent(doc, "/PointSymbolizer/Graphic/Mark/Fill/CssParameter[@name = 'fill-opacity']", v => PointOpacity = v);
            SymbolizerLayout.ReadPercent(doc, "/PointSymbolizer/Graphic/Mark/Stroke/CssParameter[@name = 'stroke-opacity']", v => StrokeOpacity = v);
            SymbolizerLayout.ReadInt(doc, "/PointSymbolizer/Graphic/Mark/Stroke/CssParameter[@name = 'stroke-width']", v => StrokeWidth = v);
            SymbolizerLayout.ReadInt(doc, "/PointSymbolizer/Graphic/Size", v => PointSize = v);
            SymbolizerLayout.ReadInt(doc, "/PointSymbolizer/Graphic/Rotation", v => PointRotation = v);
        }
    }

    /// <summary>
    /// Shared pieces of the Point and Fill symbolizers: laying out labelled controls in a grid
    /// and reading / writing SLD values.
    /// </summary>
    internal static class SymbolizerLayout
    {
        /// <summary>
        /// Adds a caption label and, 16px below it, the control, both into parent.
        /// </summary>
        internal static void Add(Control parent, string caption, Control control, int column, int row, int width)
        {
            // Cells are 110px wide and 44px high, offset (9, 18). Column 2, row 1 puts the caption
            // at (229, 62) and the control at (229, 78).
            int x = 9 + column * 110, y = 18 + row * 44;
            parent.Controls.Add(new System.Windows.Forms.Label { Text = caption, AutoSize = true, Location = new System.Drawing.Point(x, y) });
            control.Location = new System.Drawing.Point(x, y + 16);
            control.Size = new Size(width, 20);
            parent.Controls.Add(control);
        }

        /// <summary>
        /// Alpha is dropped, so Color.Red gives "#FF0000" whatever its transparency.
        /// </summary>
        internal static string Hex(Color c) => string.Format("#{0}{1}{2}", c.R.ToString("X2"), c.G.ToString("X2"), c.B.ToString("X2"));

        /// <summary>
        /// Invariant culture keeps a dot as the decimal point: 35 gives "0.35", never "0,35".
        /// </summary>
        internal static string Fraction(int percent) => (percent / 100.0).ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// For example, Css("fill", "#FF0000") gives &lt;CssParameter
        /// name="fill"&gt;#FF0000&lt;/CssParameter&gt;.
        /// </summary>
        internal static string Css(string name, string value) => string.Format("<CssParameter name=\"{0}\">{1}</CssParameter>", name, value);

        internal static void ReadColour(XmlDocument doc, string xpath, Action<Color> set)
        {
            string v = doc.GetValueWithXPath(xpath).Trim();
            // Only #RRGGBB is accepted. Named colours, #RGB or an empty value call nothing, so the
            // current colour stays.
            if (System.Text.RegularExpressions.Regex.IsMatch(v, "^#[0-9a-f]{6}$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                set(ColorTranslator.FromHtml(v));
        }

        internal static void ReadPercent(XmlDocument doc, string xpath, Action<int> set)
        {
            // Ceiling rounds up, so 0.355 gives 36. Values above 1 give more than 100, which the
            // property setters then ignore.
            if (float.TryParse(doc.GetValueWithXPath(xpath).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                set((int)Math.Ceiling(f * 100));
        }

        internal static void ReadInt(XmlDocument doc, string xpath, Action<int> set)
        {
            // Uses the current culture and accepts integers only: "2.5" or "" fails and the value
            // stays.
            if (int.TryParse(doc.GetValueWithXPath(xpath).Trim(), out int i))
                set(i);
        }
    }
}
