/*
 * Holds lists of MapServer symbols, fonts or field names, with properties set only in the
 * constructors. The symbol and font variants also carry a list item size. Only the field variant
 * derives from EventArgs.
 */
namespace Obridor.Studio.Controls.SLDPickers.Symbolizers
{
    using System;
    using System.Drawing;
    using Controls.SymbolParser;
    using Controls.FontsetParser;

    #region SymbolsUpdatedEventArgs
    public class SymbolsUpdatedEventArgs
    {
        public SymbolsUpdatedEventArgs(MapserverSymbol[] symbols, Size listItemSize)
        {
            this.Symbols = symbols;
            this.ListItemSize = listItemSize;
        }

        /// <summary>
        /// The array is kept by reference, so any later change the caller makes to it shows through
        /// this property.
        /// </summary>
        public MapserverSymbol[] Symbols { get; private set; }
        public Size ListItemSize { get; private set; }
    }

    public class FontsUpdatedEventArgs
    {
        public FontsUpdatedEventArgs(MapserverFont[] fonts, Size listItemSize)
        {
            this.Fonts = fonts;
            this.ListItemSize = listItemSize;
        }

        public MapserverFont[] Fonts { get; private set; }
        public Size ListItemSize { get; private set; }
    }

    public class FieldsUpdatedEventArgs : EventArgs
    {
        public FieldsUpdatedEventArgs(String[] fields)
        {
            this.Fields = fields;
        }

        public String[] Fields { get; private set; }
    }
    #endregion
}
