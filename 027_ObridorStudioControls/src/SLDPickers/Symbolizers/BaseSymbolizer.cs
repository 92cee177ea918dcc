using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using Obridor.Studio.Controls.ComboBoxWithImage;
using Obridor.Studio.Controls.FontsetParser;
using Obridor.Studio.Controls.SymbolParser;
using Obridor.Shared.Core;

namespace Obridor.Studio.Controls.SLDPickers.Symbolizers
{
    public class BaseSymbolizer : UserControl
    {
        public delegate void SymbolsUpdatedHandler(object sender, SymbolsUpdatedEventArgs e);
        public delegate void FontsUpdatedHandler(object sender, FontsUpdatedEventArgs e);
        public delegate void FieldsUpdatedHandler(object sender, FieldsUpdatedEventArgs e);
        public delegate void StylingChangedHandler(object sender, StylingChangedEventArgs e);


        public event SymbolsUpdatedHandler OnSymbolsUpdated = null;
        public event FontsUpdatedHandler OnFontsUpdated = null;
        public event FieldsUpdatedHandler OnFieldsUpdated = null;
        public event StylingChangedHandler OnStylingChanged = null;

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.Studio.Controls");

        private MapserverSymbol[] Symbols;
        private MapserverFont[] Fonts;
        private string[] Fields;
        protected MapserverSymbol currentSymbol;
        protected MapserverSymbolType currentSymbolType;

        private System.ComponentModel.IContainer components;

        private string temporaryMapfile = "";

        protected string baseXslt = "Obridor.Studio.Controls.SLDPickers.Symbolizers.Xslt.{0}.xslt";
        protected string xslt = "";

        public BaseSymbolizer()
        {
            logger.Debug("BaseSymbolizer()");
            InitializeComponent();
        }

        protected void StylesChanged(object sender, EventArgs e)
        {
            logger.Debug("StylesChanged");

            // Only a combo box sender changes the current symbol. A name not found among the
            // symbols resets the type to None. Listeners hear of every change, whatever the
            // sender.
            if (sender is ComboBoxWithImage.ComboBoxWithImage)
            {
                var value = ((ComboBoxWithImage.ComboBoxWithImage)sender).Text;

                currentSymbol = GetSymbolByName(value);

                // Get next symbol type that's selected
                if (currentSymbol != null)
                {
                    currentSymbolType = currentSymbol.Type;
                }
                else
                {
                    currentSymbolType = MapserverSymbolType.None;
                }
            }


            if (OnStylingChanged != null)
            {
                // The sender is cast to Control, so callers must pass a control.
                this.OnStylingChanged(this, new StylingChangedEventArgs(UpdateSource.Unknown, (Control)sender));
            }
        }

        /// <summary>
        /// Hides Enabled rather than overriding it, so the cascade runs only when set through a
        /// BaseSymbolizer reference. It reaches direct child controls only.
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                foreach (Control c in this.Controls)
                {
                    c.Enabled = value;
                }
            }
        }

        public void SetSymbols(MapserverSymbol[] symbols, System.Drawing.Size listItemSize)
        {
            // A null array throws here, before the field is set or any listener is told.
            logger.DebugFormat("Setting {0} symbols", symbols.Length);
            this.Symbols = symbols;
            if (OnSymbolsUpdated != null)
            {
                this.OnSymbolsUpdated(this, new SymbolsUpdatedEventArgs(symbols, listItemSize));
            }
        }



        public void SetFonts(MapserverFont[] fonts, System.Drawing.Size listItemSize)
        {
            logger.DebugFormat("Setting {0} fonts", fonts.Length);
            this.Fonts = fonts;
            if (OnFontsUpdated != null)
            {
                this.OnFontsUpdated(this, new FontsUpdatedEventArgs(fonts, listItemSize));
            }
        }

        public void SetFields(string[] fields)
        {
            logger.DebugFormat("Setting {0} fields", fields.Length);
            this.Fields = fields;
            if (OnFieldsUpdated != null)
            {
                this.OnFieldsUpdated(this, new FieldsUpdatedEventArgs(fields));
            }
        }
        public void SetTemporaryMapfile(string filename)
        {
            logger.DebugFormat("Setting temporary map file: {0}", filename);
            temporaryMapfile = filename;
        }


        /// <summary>
        /// The xslt field must name a resource embedded in this assembly. baseXslt leaves {0} for
        /// the template name. The input is only an empty Root element, so the output comes entirely
        /// from the template and the argument list.
        /// </summary>
        protected string GetSLD(XsltArgumentList al)
        {
            logger.Debug("Getting SLD");

            var mapfile = EmbeddedResources.GetEmbeddedString(Assembly.GetExecutingAssembly(), xslt);
            return XmlUtils.PerformXslTransformation(mapfile, GetEmptyXmlDocument(), "", false, al);
        }

        /// <summary>
        /// Yields a single empty element, "&lt;Root /&gt;".
        /// </summary>
        private static string GetEmptyXmlDocument()
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("Root"));
            return doc.OuterXml;
        }

        public void UpdateControls(string geometryType, XmlNode sld)
        {
        }


        /// <summary>
        /// Requires SetSymbols to have run first, because building the list from a null array
        /// throws. Names match without regard to case, the first match wins, and null comes back
        /// when none matches.
        /// </summary>
        public MapserverSymbol GetSymbolByName(String name)
        {
            List<MapserverSymbol> symbols = new List<MapserverSymbol>(Symbols);
            return symbols.Find(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

    }
}
