using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Obridor.Studio.Controls.SymbolParser
{
    /// <summary>
    /// Represents the symbols of a MapServer SYMBOLSET file, each drawn into a small image, as
    /// FontSet does for a FONTSET.
    /// </summary>
    public class SymbolSet : List<MapserverSymbol>
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.Studio.Controls");

        public SymbolSet(string filename) : this(filename, new Size(16, 16))
        {
        }

        public SymbolSet(string filename, Size imageSize)
        {
            logger.DebugFormat("SymbolSet(\"{0}\")", filename);
            Filename = filename;

            // Tokens are words or quoted strings; '#' starts a comment to the end of the line.
            var tokens = new List<string>();
            // The pattern is tried at each position, so a quoted string is one token even with
            // spaces or '#' inside, and '#' starts a comment only at the start of a token.
            foreach (string line in File.ReadAllLines(filename))
                foreach (Match m in Regex.Matches(line, "\"[^\"]*\"|'[^']*'|#.*$|[^\\s]+"))
                    if (!m.Value.StartsWith("#"))
                        tokens.Add(m.Value);

            for (int i = 0; i < tokens.Count; i++)
            {
                // Tokens outside SYMBOL ... END are skipped, so the SYMBOLSET keyword and its
                // closing END never start a symbol.
                if (!tokens[i].Equals("SYMBOL", StringComparison.OrdinalIgnoreCase))
                    continue;

                string name = "", image = "", character = "";
                var type = MapserverSymbolType.None;
                bool filled = false;
                var points = new List<PointF>();

                // Stops on the symbol's END or at the last token; the outer loop's i++ then steps
                // past that END.
                for (i++; i < tokens.Count && !tokens[i].Equals("END", StringComparison.OrdinalIgnoreCase); i++)
                {
                    string key = tokens[i].ToUpperInvariant();
                    // The next token, without quotes, or empty at the end of the file; each
                    // single-value key uses it up with i++.
                    string value = i + 1 < tokens.Count ? tokens[i + 1].Trim('"', '\'') : "";
                    switch (key)
                    {
                        case "NAME": name = value; i++; break;
                        case "IMAGE": image = value; i++; break;
                        case "CHARACTER": character = value; i++; break;
                        case "FILLED": filled = Regex.IsMatch(value, "^(true|on|yes)$", RegexOptions.IgnoreCase); i++; break;
                        case "TYPE": type = ParseType(value); i++; break;
                        case "POINTS":
                            // Reads X Y pairs until END and leaves i on that END, so the loop's
                            // i++ skips it and it does not close the symbol. A token that is not a
                            // number throws FormatException out of the constructor.
                            for (i++; i + 1 < tokens.Count && !tokens[i].Equals("END", StringComparison.OrdinalIgnoreCase); i += 2)
                                points.Add(new PointF(float.Parse(tokens[i], CultureInfo.InvariantCulture), float.Parse(tokens[i + 1], CultureInfo.InvariantCulture)));
                            break;
                        // ANCHORPOINT has two values, so both are stepped over.
                        case "ANCHORPOINT": i += 2; break;
                        // These values are skipped so they are not read as keys.
                        case "FONT": case "TRANSPARENT": case "ANTIALIAS": case "GAP": i++; break;
                    }
                }

                // A symbol with no NAME is dropped.
                if (!string.IsNullOrEmpty(name))
                    Add(new MapserverSymbol(name, type, Draw(type, points, filled, image, character, imageSize)));
            }

            logger.DebugFormat("Found {0} symbols", Count);
        }

        public string Filename { get; private set; }

        /// <summary>
        /// Returns a new array on each call.
        /// </summary>
        public MapserverSymbol[] Symbols { get { return ToArray(); } }

        private static MapserverSymbolType ParseType(string value)
        {
            switch (value.ToLowerInvariant())
            {
                case "pixmap": return MapserverSymbolType.PixMap;
                case "vector": return MapserverSymbolType.Vector;
                case "ellipse": return MapserverSymbolType.Ellipse;
                case "hatch": return MapserverSymbolType.Hatch;
                case "svg": return MapserverSymbolType.SVG;
                case "truetype": return MapserverSymbolType.TrueType;
                default: return MapserverSymbolType.None;
            }
        }

        /// <summary>
        /// Vector points are scaled to fit the image (a -99 -99 pair lifts the pen); pixmaps are
        /// loaded from the file, relative to the symbolset.
        /// </summary>
        private Image Draw(MapserverSymbolType type, List<PointF> points, bool filled, string image, string character, Size size)
        {
            var bitmap = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // Inset by one pixel so strokes stay in the bitmap: at 16 x 16 the box is 1,1 with
                // size 13 x 13.
                var box = new RectangleF(1, 1, size.Width - 3, size.Height - 3);
                switch (type)
                {
                    case MapserverSymbolType.PixMap:
                    case MapserverSymbolType.SVG:
                        // IMAGE is taken relative to the symbolset's folder. An SVG, or a pixmap
                        // whose file is not found, is drawn as an outlined box.
                        string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Filename)), image);
                        if (type == MapserverSymbolType.PixMap && File.Exists(file))
                            using (Image img = Image.FromFile(file))
                                g.DrawImage(img, box);
                        else
                            g.DrawRectangle(Pens.Black, box.X, box.Y, box.Width, box.Height);
                        break;
                    case MapserverSymbolType.Ellipse:
                        if (filled) g.FillEllipse(Brushes.Black, box); else g.DrawEllipse(Pens.Black, box);
                        break;
                    case MapserverSymbolType.Hatch:
                        for (float x = -size.Height; x < size.Width; x += 4)
                            g.DrawLine(Pens.Black, x, size.Height, x + size.Height, 0);
                        break;
                    case MapserverSymbolType.TrueType:
                        // Only the first character of CHARACTER is shown, or "?" when it is empty.
                        g.DrawString(string.IsNullOrEmpty(character) ? "?" : character.Substring(0, 1), SystemFonts.DefaultFont, Brushes.Black, 0, 0);
                        break;
                    case MapserverSymbolType.Vector:
                        DrawVector(g, points, filled, box);
                        break;
                }
            }
            return bitmap;
        }

        private static void DrawVector(Graphics g, List<PointF> points, bool filled, RectangleF box)
        {
            // -99 -99 pairs lift the pen and are left out of the bounds.
            var real = points.FindAll(p => p.X != -99 || p.Y != -99);
            if (real.Count == 0) return;
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (PointF p in real) { minX = Math.Min(minX, p.X); minY = Math.Min(minY, p.Y); maxX = Math.Max(maxX, p.X); maxY = Math.Max(maxY, p.Y); }
            // One scale for both axes keeps the shape. A span under 1 counts as 1, so a single
            // point or a straight line does not divide by zero. For X 0..10 and Y 0..5 in a 13 x
            // 13 box, the scale is min(1.3, 2.6) = 1.3.
            float scale = Math.Min(box.Width / Math.Max(maxX - minX, 1), box.Height / Math.Max(maxY - minY, 1));

            var path = new List<PointF>();
            foreach (PointF p in points)
            {
                if (p.X == -99 && p.Y == -99) { DrawPart(g, path, filled); path.Clear(); continue; }
                path.Add(new PointF(box.X + (p.X - minX) * scale, box.Y + (p.Y - minY) * scale));
            }
            DrawPart(g, path, filled);
        }

        private static void DrawPart(Graphics g, List<PointF> path, bool filled)
        {
            // A part of one point draws nothing, and filling needs at least three points.
            if (path.Count < 2) return;
            if (filled && path.Count > 2) g.FillPolygon(Brushes.Black, path.ToArray());
            else g.DrawLines(Pens.Black, path.ToArray());
        }
    }
}
