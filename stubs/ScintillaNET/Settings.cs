// Stand-in for ScintillaNET's display settings (lexer, styles, margins, indicators, folding,
// indentation, whitespace, configuration): kept as values, not drawn by the TextBox stand-in.
using System.Collections.Generic;
using System.Drawing;

namespace ScintillaNET
{
    public enum Lexer { Null, Container, Python, Cpp, Html, Xml, Perl, Sql, Vb, Props, Batch }
    public enum SmartIndent { None, CPP, CPP2, Simple }
    public enum WhitespaceMode { Invisible, VisibleAlways, VisibleAfterIndent }
    public enum IndicatorStyle { Plain, Squiggle, TT, Diagonal, Strike, Hidden, Box, RoundBox }

    public class Lexing
    {
        public Lexer Lexer { get; set; }
        public Dictionary<string, string> LexerLanguageMap { get; } = new Dictionary<string, string>();
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public StyleNameMap StyleNameMap { get; } = new StyleNameMap();
    }

    public class KeywordCollection
    {
        private readonly string[] _sets = new string[9];
        public string this[int index] { get { return _sets[index]; } set { _sets[index] = value; } }
    }

    /// <summary>Gives each style name its own style number, handing out a new one for a new name.</summary>
    public class StyleNameMap
    {
        private readonly Dictionary<string, int> _map = new Dictionary<string, int>();

        public int this[string name]
        {
            get
            {
                if (!_map.ContainsKey(name)) _map[name] = _map.Count;
                return _map[name];
            }
        }
    }

    public class Style
    {
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public float Size { get; set; }
    }

    public class StyleCollection
    {
        private readonly Dictionary<int, Style> _styles = new Dictionary<int, Style>();

        public Style this[int index]
        {
            get
            {
                if (!_styles.ContainsKey(index)) _styles[index] = new Style();
                return _styles[index];
            }
        }

        public Style Default => this[32];
        public Style LineNumber => this[33];
        public Style BraceLight => this[34];
        public Style BraceBad => this[35];
        public Style ControlChar => this[36];
        public Style IndentGuide => this[37];
        public Style LastPredefined => this[39];
        public Style Max => this[127];
    }

    public class Margin
    {
        public int Width { get; set; }
        public bool IsClickable { get; set; }
        public bool IsFoldMargin { get; set; }
    }

    public class MarginCollection
    {
        private readonly Margin[] _margins = { new Margin(), new Margin(), new Margin(), new Margin(), new Margin() };
        public Margin this[int index] => _margins[index];
        public Margin Margin0 => _margins[0];
        public Margin Margin1 => _margins[1];
        public Margin Margin2 => _margins[2];
    }

    public class Indicator
    {
        public Color Color { get; set; }
        public IndicatorStyle Style { get; set; }
        public bool IsDrawnUnder { get; set; }
        /// <summary>Start and end of each range the indicator is set on.</summary>
        public HashSet<KeyValuePair<int, int>> Ranges { get; } = new HashSet<KeyValuePair<int, int>>();
    }

    public class IndicatorCollection
    {
        private readonly Dictionary<int, Indicator> _indicators = new Dictionary<int, Indicator>();

        public Indicator this[int index]
        {
            get
            {
                if (!_indicators.ContainsKey(index)) _indicators[index] = new Indicator();
                return _indicators[index];
            }
        }
    }

    public class Folding { public bool IsEnabled { get; set; } }
    public class Indentation { public SmartIndent SmartIndentType { get; set; } }
    public class Whitespace { public WhitespaceMode Mode { get; set; } }

    public class ConfigurationManager
    {
        public string CustomLocation { get; set; }
        public string Language { get; set; }
        /// <summary>
        /// Configure does nothing in this stub; in ScintillaNET it loads the configuration named by
        /// Language and applies it to the control.
        /// </summary>
        public void Configure() { }
    }
}
