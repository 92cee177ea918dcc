using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Obridor.Shared.Core;

namespace Obridor.Studio.Controls.SLDPickers.Symbolizers
{
    /// <summary>
    /// Styles a polygon fill: a plain colour and opacity, or, when a symbol is chosen, a graphic
    /// fill of that symbol at FillSize with its own outline. GetSLD gives the Fill element.
    /// </summary>
    public class Fill : BaseSymbolizer
    {
        private readonly GroupBox groupBox1 = new GroupBox { Dock = DockStyle.Fill };
        private readonly ComboBoxWithImage.ComboBoxWithImage cbxSymbol = new ComboBoxWithImage.ComboBoxWithImage();
        private readonly ColourPickerButton.ColourPickerButton btnColour = new ColourPickerButton.ColourPickerButton();
        private readonly ColourPickerButton.ColourPickerButton btnStrokeColour = new ColourPickerButton.ColourPickerButton();
        private readonly NumericUpDown numOpacity = new NumericUpDown { Maximum = 100 };
        private readonly NumericUpDown numSize = new NumericUpDown { Minimum = 1, Maximum = 200 };
        private readonly NumericUpDown numStrokeWidth = new NumericUpDown { Maximum = 50 };
        private readonly NumericUpDown numStrokeOpacity = new NumericUpDown { Maximum = 100 };
        private readonly TextBox txtDashArray = new TextBox();

        public Fill()
        {
            SymbolizerLayout.Add(groupBox1, "Colour", btnColour, 0, 0, 44);
            SymbolizerLayout.Add(groupBox1, "Opacity %", numOpacity, 1, 0, 60);
            SymbolizerLayout.Add(groupBox1, "Symbol", cbxSymbol, 0, 1, 240);
            SymbolizerLayout.Add(groupBox1, "Symbol size", numSize, 2, 1, 60);
            SymbolizerLayout.Add(groupBox1, "Symbol outline", btnStrokeColour, 0, 2, 44);
            SymbolizerLayout.Add(groupBox1, "Opacity %", numStrokeOpacity, 1, 2, 60);
            SymbolizerLayout.Add(groupBox1, "Width", numStrokeWidth, 2, 2, 60);
            SymbolizerLayout.Add(groupBox1, "Dash array", txtDashArray, 3, 2, 80);
            Controls.Add(groupBox1);

            // The combo is refilled on every symbol update, passing the current name and the
            // bitmap/vector filters.
            OnSymbolsUpdated += (s, e) => BasePicker.PopulateSymbolCombo(cbxSymbol, e.Symbols, e.ListItemSize, WellKnownName, ShowBitmaps, ShowVectors);
            cbxSymbol.SelectedIndexChanged += StylesChanged;
            btnColour.ColourChanged += StylesChanged;
            btnStrokeColour.ColourChanged += StylesChanged;
            numOpacity.ValueChanged += StylesChanged;
            numSize.ValueChanged += StylesChanged;
            numStrokeWidth.ValueChanged += StylesChanged;
            numStrokeOpacity.ValueChanged += StylesChanged;
            // The dash array is taken on leaving the box rather than on each key, so partial text
            // doesn't restyle.
            txtDashArray.LostFocus += StylesChanged;
        }

        public string Title { get { return groupBox1.Text; } set { groupBox1.Text = value; } }
        public bool ShowBitmaps { get; set; } = true;
        public bool ShowVectors { get; set; } = true;

        public string WellKnownName
        {
            // "None" in any case reads as "", which makes GetSLD write a plain fill instead of a
            // graphic fill.
            get { return cbxSymbol.Text.Equals("None", StringComparison.OrdinalIgnoreCase) ? "" : cbxSymbol.Text; }
            set { cbxSymbol.Text = value; }
        }

        public Color FillColour { get { return btnColour.Colour; } set { btnColour.Colour = value; } }
        /// <summary>
        /// Values failing the range check are ignored and the old value stays, since NumericUpDown
        /// throws outside Minimum..Maximum.
        /// </summary>
        public int FillOpacity { get { return (int)numOpacity.Value; } set { if (value.IsBetweenII(0, 100)) numOpacity.Value = value; } }
        /// <summary>
        /// Checked against the control's own limits of 1 to 200.
        /// </summary>
        public int FillSize { get { return (int)numSize.Value; } set { if (value.IsBetweenII((int)numSize.Minimum, (int)numSize.Maximum)) numSize.Value = value; } }
        public Color StrokeColour { get { return btnStrokeColour.Colour; } set { btnStrokeColour.Colour = value; } }
        public int StrokeOpacity { get { return (int)numStrokeOpacity.Value; } set { if (value.IsBetweenII(0, 100)) numStrokeOpacity.Value = value; } }
        public int StrokeWidth { get { return (int)numStrokeWidth.Value; } set { if (value.IsBetweenII(0, 50)) numStrokeWidth.Value = value; } }
        public string StrokeDashArray { get { return txtDashArray.Text.Trim(); } set { txtDashArray.Text = value; } }

        public string GetSLD()
        {
            // A transparent colour writes no CssParameters. Without a symbol this gives
            // "<Fill></Fill>"; with one, the mark gets no inner Fill.
            string colour = FillColour == Color.Transparent ? "" : SymbolizerLayout.Css("fill", SymbolizerLayout.Hex(FillColour)) + SymbolizerLayout.Css("fill-opacity", SymbolizerLayout.Fraction(FillOpacity));
            if (string.IsNullOrEmpty(WellKnownName))
                return string.Format("<Fill>{0}</Fill>", colour);

            string stroke = "";
            // The outline is written only with a colour and a width above 0, so width 0 drops it
            // even when a colour is set.
            if (StrokeColour != Color.Transparent && StrokeWidth > 0)
                stroke = string.Format("<Stroke>{0}{1}{2}{3}</Stroke>", SymbolizerLayout.Css("stroke", SymbolizerLayout.Hex(StrokeColour)), SymbolizerLayout.Css("stroke-width", StrokeWidth.ToString()),
                    SymbolizerLayout.Css("stroke-opacity", SymbolizerLayout.Fraction(StrokeOpacity)), string.IsNullOrEmpty(StrokeDashArray) ? "" : SymbolizerLayout.Css("stroke-dasharray", StrokeDashArray));
            // Only the symbol name is free text, so only it is escaped. FillOpacity 50 is written
            // as fill-opacity 0.5.
            return string.Format("<Fill><GraphicFill><Graphic><Mark><WellKnownName>{0}</WellKnownName>{1}{2}</Mark><Size>{3}</Size></Graphic></GraphicFill></Fill>",
                System.Security.SecurityElement.Escape(WellKnownName), string.IsNullOrEmpty(colour) ? "" : "<Fill>" + colour + "</Fill>", stroke, FillSize);
        }

        /// <summary>Reads a PolygonSymbolizer element; values it lacks keep the controls' values.</summary>
        public void UpdateControls(XmlNode sld)
        {
            if (sld == null) return;
            XmlDocument doc = XmlUtils.CreateXmlDocument(sld.OuterXml);
            string mark = "/PolygonSymbolizer/Fill/GraphicFill/Graphic/Mark";
            string wkn = doc.GetValueWithXPath(mark + "/WellKnownName").Trim();
            // A missing name selects "None", so the plain-fill path is used.
            WellKnownName = string.IsNullOrEmpty(wkn) ? "None" : wkn;
            // The fill is read from the mark's inner Fill when there is a symbol and from the
            // outer Fill otherwise, matching what GetSLD writes.
            string fill = string.IsNullOrEmpty(wkn) ? "/PolygonSymbolizer/Fill" : mark + "/Fill";
            SymbolizerLayout.ReadColour(doc, fill + "/CssParameter[@name = 'fill']", c => FillColour = c);
            SymbolizerLayout.ReadPercent(doc, fill + "/CssParameter[@name = 'fill-opacity']", v => FillOpacity = v);
            SymbolizerLayout.ReadInt(doc, "/PolygonSymbolizer/Fill/GraphicFill/Graphic/Size", v => FillSize = v);
            SymbolizerLayout.ReadColour(doc, mark + "/Stroke/CssParameter[@name = 'stroke']", c => StrokeColour = c);
            SymbolizerLayout.ReadPercent(doc, mark + "/Stroke/CssParameter[@name = 'stroke-opacity']", v => StrokeOpacity = v);
            SymbolizerLayout.ReadInt(doc, mark + "/Stroke/CssParameter[@name = 'stroke-width']", v => StrokeWidth = v);
            // Unlike the values above, this is always assigned, so a missing dash array clears the
            // box.
            StrokeDashArray = doc.GetValueWithXPath(mark + "/Stroke/CssParameter[@name = 'stroke-dasharray']").Trim();
        }
    }
}
