/*
 * Edits a label (text symbolizer) style. The constructor wires the font and field update events
 * and sends a change in any input to StylesChanged. The properties convert between the spin boxes,
 * lists and colour buttons and plain values, and GetSLD and UpdateControls turn those values into
 * XML and back. The font and field lists must be filled through the update events before
 * FontIdentifier, FontFilename or Field can select anything. Choosing the "None" field disables
 * every other input, and most getters then report neutral values instead of what the controls
 * hold.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
using log4net;
using Obridor.Studio.Controls.FontsetParser;
using Obridor.Shared.Core;
using Obridor.Studio.Controls.ColouredComboBox;
using System.Drawing.Text;
using System.Globalization;

namespace Obridor.Studio.Controls.SLDPickers.Symbolizers
{
    public partial class Label : BaseSymbolizer
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Studio.Controls");

        public Label()
        {
            logger.Debug("Creating Label() control");
            
            // String.Format fills the {0} placeholders of baseXslt with "Label" to build this
            // instance's transform.
            xslt = String.Format(baseXslt, "Label");
            // Update the field
            OnFontsUpdated += new FontsUpdatedHandler(Label_OnFontsUpdated);
            // Both handlers fill lstFont and cbxField, which exist only once InitializeComponent
            // on the next line has run.
            OnFieldsUpdated += new FieldsUpdatedHandler(Label_OnFieldsUpdated);

            InitializeComponent();

            // This is subscribed ahead of StylesChanged on the same event, so the inputs are
            // enabled or disabled before StylesChanged runs for a new field choice.
            cbxField.SelectedIndexChanged += new EventHandler(this.cbxField_SelectedIndexChanged);
            // This default is set before any StylesChanged handler is attached, so it raises no
            // style change. The text matches one of the nine designer items, so the drop-down list
            // selects it.
            lstAnchorPoint.Text = "middle-centre";

            #region Map the controls to their events so that checking the preview button updates when a style changes

            cbxField.SelectedIndexChanged += new System.EventHandler(this.StylesChanged);
            lstFont.SelectedIndexChanged += new System.EventHandler(this.StylesChanged);
            btnColour.ColourChanged += new Obridor.Studio.Controls.ColourPickerButton.ColourPickerButton.ColourChangedHandler(this.StylesChanged);
            numSize.ValueChanged += new System.EventHandler(this.StylesChanged);
            numRotation.ValueChanged += new System.EventHandler(this.StylesChanged);
            lstAnchorPoint.SelectedIndexChanged += new EventHandler(this.StylesChanged);
            numDisplacementX.ValueChanged += new EventHandler(this.StylesChanged);
            numDisplacementY.ValueChanged += new EventHandler(this.StylesChanged);
            numHaloSize.ValueChanged += new System.EventHandler(this.StylesChanged);
            btnHaloColour.ColourChanged += new Obridor.Studio.Controls.ColourPickerButton.ColourPickerButton.ColourChangedHandler(this.StylesChanged);

            #endregion
        }

        /// <summary>
        /// Picking "None", in any letter case, disables the nine other inputs, and any other field
        /// enables them again. Their getters check Enabled, so a disabled form reads as empty
        /// strings, zeros, Transparent, a centred anchor and a zero displacement.
        /// </summary>
        private void cbxField_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool enableControls = true;

            if (cbxField.Text.Equals("none", StringComparison.OrdinalIgnoreCase))
            {
                enableControls = false;
            };

            lstFont.Enabled = enableControls;
            btnColour.Enabled = enableControls;
            numSize.Enabled = enableControls;
            numRotation.Enabled = enableControls;
            lstAnchorPoint.Enabled = enableControls;
            numDisplacementX.Enabled = enableControls;
            numDisplacementY.Enabled = enableControls;
            numHaloSize.Enabled = enableControls;
            btnHaloColour.Enabled = enableControls;
        }

        /// <summary>
        /// Rebuilds the font list from e.Fonts. Each font gets a normal preview and a grey one for
        /// the disabled state, both drawn at the list's width by its ItemHeight (40 in the
        /// designer). Fonts whose normal preview is null are left out, and the first suitable entry
        /// is then selected.
        /// </summary>
        void Label_OnFontsUpdated(object sender, FontsUpdatedEventArgs e)
        {
            logger.Debug("Label fonts updated");

            lstFont.Items.Clear();
            foreach (MapserverFont aMS in e.Fonts)
            {
                ComboBoxWithImage.ComboBoxItem aBmpLI = new ComboBoxWithImage.ComboBoxItem();
                aBmpLI.Value = "";
                aBmpLI.Tag = aMS;
                aBmpLI.Image = aMS.GenerateImage(aMS.FamilyName, new Size(lstFont.Width, lstFont.ItemHeight));
                aBmpLI.DisabledImage = aMS.GenerateImage(aMS.FamilyName, new Size(lstFont.Width, lstFont.ItemHeight), Color.Gray);

                if (aBmpLI.Image != null)
                {
                    lstFont.Items.Add(aBmpLI);
                }
            }
            SelectFirstFontInList();
        }

        /// <summary>
        /// Rebuilds the field list with a red "None" entry first and the field names after it.
        /// Selecting index 0 picks "None", which raises cbxField_SelectedIndexChanged and disables
        /// the other inputs until a real field is chosen. The Count check always passes because
        /// "None" was just added.
        /// </summary>
        void Label_OnFieldsUpdated(object sender, FieldsUpdatedEventArgs e)
        {
            logger.Debug("Label fields updated");

            cbxField.Items.Clear();
            ColouredComboBoxItem colouredComboBoxItem = new ColouredComboBoxItem("None", Color.Red);
            cbxField.Items.Add(colouredComboBoxItem);
            foreach (string item in e.Fields)
            {
                colouredComboBoxItem = new ColouredComboBoxItem(item);
                cbxField.Items.Add(colouredComboBoxItem);
            }

            if (cbxField.Items.Count > 0)
            {
                cbxField.SelectedIndex = 0;
            }
        }

        public Dictionary<string, string> GetFontList()
        {
            Dictionary<string, string> fontList = new Dictionary<string, string>();

            return fontList;
        }
        /// <summary>
        /// Restores the defaults: the "None" field, size 8, zero rotation, halo size and
        /// displacement, and a middle-centre anchor through SetAnchorPoint("", ""). Both colours
        /// become Transparent so GetSLD omits them. The empty identifier and filename fall through
        /// to the first font unless some font's identifier is itself empty.
        /// </summary>
        private void ClearForm()
        {
            Field = "None";
            FontIdentifier = "";
            FontFilename = "";
            FontSize = 8;
            FontColour = Color.Transparent;
            FontRotation = 0;
            HaloSize = 0;
            HaloColour = Color.Transparent;
            SetAnchorPoint("", "");
            Displacement = System.Drawing.Point.Empty;
        }
        public string Title
        {
            get { return groupBox1.Text; }
            set { groupBox1.Text = value; }
        }
        /// <summary>
        /// Reads the shown text, or "" when the list is disabled. Setting looks for an item whose
        /// ToString() equals the value exactly, with case counting. With no match it falls back to
        /// index 0, which after Label_OnFieldsUpdated is the "None" entry.
        /// </summary>
        public string Field
        {
            get
            {
                if (!cbxField.Enabled) return "";
                else
                {
                    return cbxField.Text;
                }
            }
            set
            {
                for (int i = 0; i < cbxField.Items.Count; i++)
                {
                    if (cbxField.Items[i].ToString().Equals(value))
                    {
                        cbxField.Text = value;
                        return;
                    }
                }
                // none of the select items matched the one provided so select the first one in the list
                if (cbxField.Items.Count > 0) cbxField.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Reads the Identifier of the selected font. It returns "" when the list is disabled or
        /// empty, or when the selected item's Tag is not a MapserverFont. Setting does nothing
        /// until Label_OnFontsUpdated has filled the list, so fonts must arrive before
        /// UpdateControls or the SLD's font is not applied. An unknown identifier selects the first
        /// font.
        /// </summary>
        public string FontIdentifier
        {
            get
            {
                if (!lstFont.Enabled) return "";
                if (lstFont.Items.Count == 0) return "";
                if ((lstFont.Items[lstFont.SelectedIndex] == null)) return "";
                if ((lstFont.Items[lstFont.SelectedIndex].Tag == null) || !(lstFont.Items[lstFont.SelectedIndex].Tag is MapserverFont)) return "";
                return ((MapserverFont)lstFont.Items[lstFont.SelectedIndex].Tag).Identifier;
            }
            set
            {
                // We need the font list loaded before we can do this
                if ((lstFont == null)) return;
                if (lstFont.Items.Count == 0) return;
                for (int i = 0; i < lstFont.Items.Count; i++)
                {
                    ComboBoxWithImage.ComboBoxItem cbItem = (ComboBoxWithImage.ComboBoxItem)lstFont.Items[i];
                    if (cbItem.Tag is MapserverFont && ((MapserverFont)cbItem.Tag).Identifier.Equals(value))
                    {
                        lstFont.SelectedIndex = i;
                        return;
                    }
                }
                // none of the select items matched the one provided so as a default we select the first font in the list
                SelectFirstFontInList();
            }
        }
        /// <summary>
        /// Uses the same checks as FontIdentifier but returns the family name. There is no setter,
        /// so the selection is changed through FontIdentifier or FontFilename.
        /// </summary>
        public string FontFamily
        {
            get
            {
                if (!lstFont.Enabled) return "";
                if (lstFont.Items.Count == 0) return "";
                if ((lstFont.Items[lstFont.SelectedIndex] == null)) return "";
                if ((lstFont.Items[lstFont.SelectedIndex].Tag == null) || !(lstFont.Items[lstFont.SelectedIndex].Tag is MapserverFont)) return "";
                return ((MapserverFont)lstFont.Items[lstFont.SelectedIndex].Tag).FamilyName;
            }
        }

        /// <summary>
        /// Matches on the font's Filename instead of its Identifier. A null or empty value, or one
        /// that no font has, selects the first font, and an empty list leaves the selection
        /// untouched.
        /// </summary>
        public string FontFilename
        {
            get
            {
                if (!lstFont.Enabled) return "";
                if (lstFont.Items.Count == 0) return "";
                if ((lstFont.Items[lstFont.SelectedIndex] == null)) return "";
                if ((lstFont.Items[lstFont.SelectedIndex].Tag == null) || !(lstFont.Items[lstFont.SelectedIndex].Tag is MapserverFont)) return "";
                return ((MapserverFont)lstFont.Items[lstFont.SelectedIndex].Tag).Filename;
            }
            set
            {
                // We need the font list loaded before we can do this
                if ((lstFont == null)) return;
                if (lstFont.Items.Count == 0) return;
                if (string.IsNullOrEmpty(value))
                {
                    SelectFirstFontInList();
                    return;
                }
                for (int i = 0; i < lstFont.Items.Count; i++)
                {
                    ComboBoxWithImage.ComboBoxItem cbItem = (ComboBoxWithImage.ComboBoxItem)lstFont.Items[i];
                    if (cbItem.Tag is MapserverFont && ((MapserverFont)cbItem.Tag).Filename.Equals(value))
                    {
                        lstFont.SelectedIndex = i;
                        return;
                    }
                }
                // none of the select items matched the one provided so as a default we select the first
                SelectFirstFontInList();
            }
        }

        /// <summary>
        /// Selects the first item whose Tag text is not "group" in any case. Items from
        /// Label_OnFontsUpdated carry MapserverFont tags, so for those the MapserverFont's
        /// ToString() decides. If no item qualifies, the selection stays as it was.
        /// </summary>
        private void SelectFirstFontInList()
        {
            for (int i = 0; i < lstFont.Items.Count; i++)
            {
                if (!(lstFont.Items[i].Tag.ToString().Equals("group", StringComparison.OrdinalIgnoreCase)))
                {
                    lstFont.SelectedIndex = i;
                    return;
                }
            }            
        }

        /// <summary>
        /// Reads 0 when the size box is disabled. Setting ignores values that the IsBetweenII check
        /// rejects against the box's Minimum and Maximum (6 and 240 in the designer), so the
        /// previous size stays.
        /// </summary>
        public int FontSize
        {
            get
            {
                if (!numSize.Enabled) return 0;
                return (int)numSize.Value;
            }
            set { if (value.IsBetweenII((int)numSize.Minimum, (int)numSize.Maximum)) numSize.Value = value; }
        }
        /// <summary>
        /// Reads Transparent when the colour button is disabled, which GetSLD treats as no fill.
        /// Setting writes to the button whatever its state.
        /// </summary>
        public Color FontColour
        {
            get
            {
                if (!btnColour.Enabled) return Color.Transparent;
                return btnColour.Colour;
            }
            set { btnColour.Colour = value; }
        }
        /// <summary>
        /// Unlike the other getters this one ignores Enabled, so the rotation is reported even when
        /// the field is "None". In the setter C#'s % keeps the sign, so 725 becomes 5 and -370
        /// becomes -10.
        /// </summary>
        public int FontRotation
        {
            get { return (int)numRotation.Value; }
            // A whole turn or more is brought into the spin box's -359 to 359 range.
            set { numRotation.Value = value % 360; }
        }
        /// <summary>
        /// Reads 0 when disabled. Setting ignores values that IsBetweenII rejects against the box's
        /// limits: a Maximum of 24 from the designer and NumericUpDown's default Minimum of 0.
        /// </summary>
        public int HaloSize
        {
            get 
            {
                if (!numHaloSize.Enabled) return 0;
                return (int)numHaloSize.Value; 
            }
            set { if (value.IsBetweenII((int)numHaloSize.Minimum, (int)numHaloSize.Maximum)) numHaloSize.Value = value; }
        }
        /// <summary>
        /// Works like FontColour but for the halo button. Transparent makes GetSLD leave out
        /// halo-colour.
        /// </summary>
        public Color HaloColour
        {
            get
            {
                if (!btnHaloColour.Enabled) return Color.Transparent;
                return btnHaloColour.Colour;
            }
            set { btnHaloColour.Colour = value; }
        }

        /// <summary>
        /// Turns SLD-style words into the fractional anchor that AnchorPoint uses. X runs from 0
        /// (left) to 1 (right) and Y from 0 (bottom) to 1 (top). Matching ignores case, and any
        /// unrecognised word, "" included, stays 0.5. For example ("Top", "right") gives (1, 1),
        /// shown as "top-right".
        /// </summary>
        public void SetAnchorPoint(string vertical, string horizontal)
        {
            PointF aPointF = new PointF(0.5f, 0.5f);

            switch (vertical.ToLower())
            {
                case "top":
                    aPointF.Y = 1.0f;
                    break;
                case "bottom":
                    aPointF.Y = 0.0f;
                    break;
            }
            switch (horizontal.ToLower())
            {
                case "left":
                    aPointF.X = 0.0f;
                    break;
                case "right":
                    aPointF.X = 1.0f;
                    break;
            }
            AnchorPoint = aPointF;
        }

        /// <summary>
        /// The getter scans the list text for the words, so "top-left" gives (0, 1). A disabled
        /// list reads as the centre (0.5, 0.5).
        /// </summary>
        public PointF AnchorPoint
        {
            get 
            {
                if (!lstAnchorPoint.Enabled) return new PointF(0.5f, 0.5f);
                string anchorPoint = lstAnchorPoint.Text.ToLower();
                PointF floatPoint = new PointF(0.5f, 0.5f);
                if (anchorPoint.Contains("left")) floatPoint.X = 0.0f;
                else if (anchorPoint.Contains("right")) 
                    floatPoint.X = 1.0f;

                if (anchorPoint.Contains("top")) 
                    floatPoint.Y = 1.0f;
                else if (anchorPoint.Contains("bottom"))
                    floatPoint.Y = 0.0f;
                return floatPoint;
            }
            // A coordinate below 0.5 becomes bottom or left, one above it becomes top or right,
            // and only exactly 0.5 gives middle or centre, so (0.2, 0.8) shows as "top-left". Each
            // of the nine joined strings is an item in lstAnchorPoint, so setting Text selects it.
            set
            {
                string[] elements = new string[] { "", "" };
                if (value.Y < 0.5f) elements[0] = "bottom";
                else if (value.Y > 0.5f) elements[0] = "top";
                else elements[0] = "middle";

                if (value.X < 0.5f) elements[1] = "left";
                else if (value.X > 0.5f) elements[1] = "right";
                else elements[1] = "centre";
                lstAnchorPoint.Text = string.Join("-", elements);
            }
        }

        /// <summary>
        /// Reads (0, 0) when either box is disabled. The setter passes values straight to
        /// NumericUpDown.Value, which throws ArgumentOutOfRangeException for values outside the
        /// designer's range of -500 to 500.
        /// </summary>
        public System.Drawing.Point Displacement
        {
            get 
            {
                if (!numDisplacementX.Enabled || !numDisplacementY.Enabled)
                    return new System.Drawing.Point(0, 0);
                return new System.Drawing.Point(Convert.ToInt32(numDisplacementX.Value), Convert.ToInt32(numDisplacementY.Value));
            }
            set
            {
                numDisplacementX.Value = value.X;
                numDisplacementY.Value = value.Y;
            }
        }

        /// <summary>
        /// Collects the current values as XSLT parameters with empty namespace URIs and passes them
        /// to the GetSLD overload that takes the argument list. Every value comes from a property
        /// getter, so a "None" field yields the neutral values, except for rotation.
        /// </summary>
        public string GetSLD()
        {
            logger.Debug("Getting Label SLD");

            /* Get a list of parameters */
            XsltArgumentList xsltArgs = new XsltArgumentList();
            xsltArgs.AddParam("field", "", Field);

            xsltArgs.AddParam("font-family", "", FontIdentifier);
            xsltArgs.AddParam("font-size", "", FontSize);
            // Make sure the colour is formatted correctly
            if (FontColour != Color.Transparent)
                xsltArgs.AddParam("font-fill", "", string.Format("#{0}{1}{2}", FontColour.R.ToString("X2"), FontColour.G.ToString("X2"), FontColour.B.ToString("X2")));

            xsltArgs.AddParam("font-rotation", "", FontRotation);

            xsltArgs.AddParam("halo-size", "", HaloSize);
            // Now get the Halo Colour and make sure it is formatted correctly
            if (HaloColour != Color.Transparent)
                xsltArgs.AddParam("halo-colour", "", string.Format("#{0}{1}{2}", HaloColour.R.ToString("X2"), HaloColour.G.ToString("X2"), HaloColour.B.ToString("X2")));

            xsltArgs.AddParam("anchor-point-x", "", AnchorPoint.X);
            xsltArgs.AddParam("anchor-point-y", "", AnchorPoint.Y);
            xsltArgs.AddParam("displacement-x", "", Displacement.X);
            xsltArgs.AddParam("displacement-y", "", Displacement.Y);
            /* And generate the node with the parameters */
            return GetSLD(xsltArgs);
        }

        /// <summary>
        /// Loads a TextSymbolizer node into the controls. ClearForm runs first, so a null node
        /// leaves the defaults, and any value below that fails its check keeps its default. The
        /// node is copied into a new document from its OuterXml, so the absolute /TextSymbolizer
        /// paths work wherever the node sat in its own document.
        /// </summary>
        public void UpdateControls(XmlNode sld)
        {
            logger.Debug("Updaing Label controls");

            ClearForm();

            if (sld == null)    return;

            Regex aColourRegex = new Regex("^#[0-9a-f]{6}$", RegexOptions.IgnoreCase);

            XmlDocument aDoc = XmlUtils.CreateXmlDocument(sld.OuterXml);

            string field = aDoc.GetValueWithXPath("/TextSymbolizer/Label/PropertyName");
            string fontFamilyAsString = aDoc.GetValueWithXPath("/TextSymbolizer/Font/CssParameter[@name = 'font-family']");
            string fontSizeAsString = aDoc.GetValueWithXPath("/TextSymbolizer/Font/CssParameter[@name = 'font-size']");
            string fontRotationAsString = aDoc.GetValueWithXPath("/TextSymbolizer/LabelPlacement/PointPlacement/Rotation");
            string anchorPointXAsString = aDoc.GetValueWithXPath("/TextSymbolizer/LabelPlacement/PointPlacement/AnchorPoint/AnchorPointX");
            string anchorPointYAsString = aDoc.GetValueWithXPath("/TextSymbolizer/LabelPlacement/PointPlacement/AnchorPoint/AnchorPointY");
            string displacementXAsString = aDoc.GetValueWithXPath("/TextSymbolizer/LabelPlacement/PointPlacement/Displacement/DisplacementX");
            string displacementYAsString = aDoc.GetValueWithXPath("/TextSymbolizer/LabelPlacement/PointPlacement/Displacement/DisplacementY");
            string fillColour = aDoc.GetValueWithXPath("/TextSymbolizer/Fill/CssParameter[@name = 'fill']");
            string haloSizeAsString = aDoc.GetValueWithXPath("/TextSymbolizer/Halo/Radius");
            string haloColour = aDoc.GetValueWithXPath("/TextSymbolizer/Halo/Fill/CssParameter[@name = 'fill']");

            // Field is set first, and choosing "None" disables the other inputs at once through
            // cbxField_SelectedIndexChanged. The setters below still write their values, because
            // none of them check Enabled.
            this.Field = field.Trim();
            // The SLD's font-family holds what GetSLD wrote from FontIdentifier, so it is matched
            // by identifier, not by family name.
            this.FontIdentifier = fontFamilyAsString.Trim();
            int fontSize = 10;
            // int.TryParse accepts only whole numbers, so a size such as "10.5" is rejected and
            // the size 8 from ClearForm stays.
            if (int.TryParse(fontSizeAsString.Trim(), out fontSize))
                this.FontSize = fontSize;

            int rotation = 0;
            if (int.TryParse(fontRotationAsString.Trim(), out rotation))
                this.FontRotation = rotation;

            float anchorPointX = 0.5f, anchorPointY = 0.5f;
            // Both anchor coordinates must parse, using the invariant culture so that "0.5" reads
            // the same everywhere. If either fails, the centre anchor from ClearForm stays.
            if (float.TryParse(anchorPointXAsString.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out anchorPointX) && float.TryParse(anchorPointYAsString.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out anchorPointY))
                this.AnchorPoint = new PointF(anchorPointX, anchorPointY);

            int displacementX = 0, displacementY = 0;
            // Both displacement values must parse as whole numbers, or neither is applied.
            if (int.TryParse(displacementXAsString.Trim(), out displacementX) && int.TryParse(displacementYAsString.Trim(), out displacementY))
                this.Displacement = new System.Drawing.Point(displacementX, displacementY);

            // Only a six-digit #rrggbb value in either case passes, such as "#ff8000". Three-digit
            // or named colours are ignored, and the fill stays Transparent. The button is written
            // directly, as the FontColour setter does.
            if (aColourRegex.Match(fillColour.Trim()).Success)
                btnColour.Colour = System.Drawing.ColorTranslator.FromHtml(fillColour.Trim());
            int haloSize = 0;
            // The halo radius must be a whole number, and HaloSize then applies its own range
            // check.
            if (int.TryParse(haloSizeAsString.Trim(), out haloSize))
                this.HaloSize = haloSize;
            if (aColourRegex.Match(haloColour.Trim()).Success)
                btnHaloColour.Colour = System.Drawing.ColorTranslator.FromHtml(haloColour.Trim());
        }
    }
}
