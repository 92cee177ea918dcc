/*
 * Wraps one font file loaded into a private font collection, exposing its first family's name and
 * which styles that family supports, and renders sample text as an image. GetFont picks a
 * supported style, falling back when the requested one is missing. GenerateImage relies on GetFont
 * to search for the largest size at which the text fits a given box. Preview opens the font file
 * with the program the system associates with it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.IO;

using Obridor.Shared.Core;

namespace Obridor.Studio.Controls.FontsetParser
{
    public class MapserverFont : IDisposable
    {
        #region Declarations

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.Studio.Controls");

        #endregion

        #region Constructor

        public MapserverFont(string filename, string identifier)
        {
            // The file is loaded into a collection owned by this object, and only the first family
            // found in it is used; Dispose releases the collection.
            FontCollection = new PrivateFontCollection();
            FontCollection.AddFontFile(filename);

            Uri fileUri = new Uri(filename);

            Filepath = String.Format(@"{0}\", Path.GetDirectoryName(filename));
            Filename = Path.GetFileName(filename);
            Identifier = identifier;
            // GetName(0) asks for the family name in the language-neutral form, and the same value
            // fills both Name and FamilyName.
            Name = FontCollection.Families[0].GetName(0);
            FamilyName = FontCollection.Families[0].GetName(0);

            Bold = FontCollection.Families[0].IsStyleAvailable(FontStyle.Bold);
            Italic = FontCollection.Families[0].IsStyleAvailable(FontStyle.Italic);
            Regular = FontCollection.Families[0].IsStyleAvailable(FontStyle.Regular);
            Strikeout = FontCollection.Families[0].IsStyleAvailable(FontStyle.Strikeout);
            Underline = FontCollection.Families[0].IsStyleAvailable(FontStyle.Underline);
        }

        #endregion

        #region Disposing

        public void Dispose()
        {
            FontCollection.Dispose();
        }

        #endregion

        #region Properties

        public PrivateFontCollection FontCollection { get; private set; }

        public string Filepath { get; private set; } = null;

        public string Filename { get; private set; } = null;

        public string Identifier { get; private set; } = null;

        public string FamilyName { get; private set; }

        public string Name { get; private set; }

        public bool Bold { get; private set; }

        public bool Italic { get; private set; }

        public bool Regular { get; private set; }

        public bool Strikeout { get; private set; }

        public bool Underline { get; private set; }

        /// <summary>
        /// True when the family supports at least one style, which is how FontSet decides whether
        /// to keep the font.
        /// </summary>
        public bool IsValid => Bold | Italic | Regular | Strikeout | Underline;

        #endregion

        #region Methods

        public Font GetFont(float size, FontStyle style)
        {
            FontFamily family = this.FontCollection.Families[0];
            bool canCreateFont = true;

            // An unavailable style falls back in the order Regular, Bold, Italic, Underline,
            // Strikeout; if none of these is available the method returns null.
            if (!family.IsStyleAvailable(style))
            {
                if (family.IsStyleAvailable(FontStyle.Regular)) { style = FontStyle.Regular; }
                else if (family.IsStyleAvailable(FontStyle.Bold)) { style = FontStyle.Bold; }
                else if (family.IsStyleAvailable(FontStyle.Italic)) { style = FontStyle.Italic; }
                else if (family.IsStyleAvailable(FontStyle.Underline)) { style = FontStyle.Underline; }
                else if (family.IsStyleAvailable(FontStyle.Strikeout)) { style = FontStyle.Strikeout; }
                else { canCreateFont = false; }
            }

            Font f = null;
            if (canCreateFont)
            {
                f = new Font(family,
                    size,
                    style);
            }

            return f;
        }

        public override string ToString()
        {
            return FamilyName;
        }

        #region Generate Sample

        public void Preview()
        {
            
            // Filepath ends in a backslash, so combining it with the file name keeps the last
            // folder instead of replacing it.
            Uri folderUri = new Uri(Filepath, UriKind.Absolute);
            Uri programUri = new Uri(folderUri, new Uri(Filename, UriKind.Relative));

            Process.Start(programUri.LocalPath);
        }

        public Image GenerateImage(string text, Size maxSize)
        {
            return GenerateImage(text, maxSize, Color.Black);
        }

        public Image GenerateImage(string text, Size maxSize, Color colour)
        {
            if (String.IsNullOrEmpty(text))
            {
                return GenerateBlankImage(maxSize);
            }

            // Text is first drawn on a large scratch bitmap, then the measured area is copied into
            // a bitmap of exactly maxSize.
            Bitmap b = new Bitmap(1000, 1000);
            Bitmap image = null;
            int size = 8;
            SizeF s = new SizeF();

            try
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                    Font font = GetFont(size, FontStyle.Regular);
                    s = g.MeasureString(text, font);

                    // Grows the font by one point while the text still fits; for example, if sizes
                    // 8 to 14 fit and 15 does not, the loop stops at 15 and the step back below
                    // gives 14. If even size 8 is too big, the loop never runs and the text is
                    // drawn at 7.
                    while (s.Width <= maxSize.Width && s.Height <= maxSize.Height)
                    {
                        size++;
                        font?.Dispose();
                        font = GetFont(size, FontStyle.Regular);
                        s = g.MeasureString(text, font);
                    }

                    size--;

                    font?.Dispose();
                    font = GetFont(size, FontStyle.Regular);
                    s = g.MeasureString(text, font);

                    using (SolidBrush brush = new SolidBrush(colour))
                    {
                        g.DrawString(text, font, brush, 0, 0);
                    }
                    font?.Dispose();
                }

                image = new Bitmap(maxSize.Width, maxSize.Height);
                using (Graphics g = Graphics.FromImage(image))
                {
                    // The source rectangle is the measured text size rounded up, and anything
                    // wider or taller than maxSize is cut off by the destination bitmap.
                    Rectangle r = new Rectangle(0, 0, (int)Math.Ceiling(s.Width), (int)Math.Ceiling(s.Height));
                    g.DrawImage(b, 0, 0, r, GraphicsUnit.Pixel);
                }
            }
            catch (Exception ex)
            {
                // Any failure while measuring or drawing gives a white blank image of maxSize
                // instead; the scratch bitmap is disposed either way.
                logger.Debug(String.Format("Unable to generate font image: {0}", Filepath), ex);
                image = GenerateBlankImage(maxSize);
            }
            finally
            {
                b.Dispose();
            }
            return image;
        }

        public Bitmap GenerateBlankImage(Size maxSize)
        {
            //create blank image incase sample generation fails
            Bitmap blank = new Bitmap(maxSize.Width, maxSize.Height);
            using (Graphics g = Graphics.FromImage(blank))
            {
                // Fills the image with white, unlike the rendered image, whose background is left
                // as the new bitmap's default.
                g.FillRectangle(Brushes.White, 0, 0, maxSize.Width, maxSize.Height);
            }
            return blank;
        }

        #endregion

        #endregion
    }
}
