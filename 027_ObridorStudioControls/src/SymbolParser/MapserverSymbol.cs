using System.Drawing;

namespace Obridor.Studio.Controls.SymbolParser
{
    public enum MapserverSymbolType { None, PixMap, Vector, Ellipse, Hatch, SVG, TrueType }

    /// <summary>
    /// One SYMBOL of a MapServer symbolset: its name, type and a small drawing of it.
    /// </summary>
    public class MapserverSymbol
    {
        public MapserverSymbol(string name, MapserverSymbolType type, Image graphic)
        {
            Name = name;
            Type = type;
            Graphic = graphic;
        }

        public string Name { get; private set; }
        public MapserverSymbolType Type { get; private set; }
        public Image Graphic { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
