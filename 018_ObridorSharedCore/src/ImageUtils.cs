using System.Drawing;

namespace Obridor.Shared.Core
{
  public class ImageUtils
  {
    public ImageUtils()
    {
    }


    static readonly log4net.ILog log = log4net.LogManager.GetLogger("ImageUtils");

    /// <summary>
    /// Returns {width, height}. A width of 0 means no wrapping, and the measured single-line width
    /// is used. Otherwise text wraps to the given width and only the height is measured.
    /// </summary>
    static int[] calculateDimensions( string text, Font font, int width )
    {
      var dimensions = new int[2];

      //first, create a dummy bitmap just to get a graphics object
      Image img = new Bitmap(1, 1);
      Graphics drawing = Graphics.FromImage(img);

      //measure the string to see how big the image needs to be
      if ( width == 0 )
      {
        // Convert.ToInt32 rounds the measured float to the nearest whole pixel instead of
        // truncating it.
        dimensions[1] = System.Convert.ToInt32(drawing.MeasureString(text, font).Height);
        dimensions[0] = System.Convert.ToInt32(drawing.MeasureString(text, font).Width);
      }
      else
      {
        dimensions[1] = System.Convert.ToInt32(drawing.MeasureString(text, font, width).Height);
        dimensions[0] = width;
      }

      drawing.Dispose();
      img.Dispose();

      return dimensions;
    }

    /// <summary>
    /// Accepts a colour with or without a leading '#'. A null or empty value falls back to
    /// defaultValue.
    /// </summary>
    static System.Drawing.Color getColor( string colour, string defaultValue )
    {
      if ( string.IsNullOrEmpty(colour) )
      {
        colour = defaultValue;
      }
      string html = ( colour.StartsWith("#") ) ? colour : "#" + colour;

      return ColorTranslator.FromHtml(html);
    }

    /// <summary>
    /// Draws text on a background filled with backColour, which is white by default, in foreColour,
    /// which is black by default. The caller owns the returned image and must dispose it.
    /// </summary>
    static public Image TextToImage( string text, string fontname, int fontsize, int width, string foreColour, string backColour )
    {
      log.Debug("TextToImage");
      //create a font object 
      Font font = new Font(fontname, fontsize);

      var dimensions = calculateDimensions(text, font, width);

      //create a new image of the right size
      Image img = new Bitmap(dimensions[0], dimensions[1]);

      Color clrF = getColor(foreColour, "#000000");
      Color clrB = getColor(backColour, "#FFFFFF");

      SolidBrush forecolour = new SolidBrush(clrF);

      PointF point = new PointF(0,  0);
      SizeF size = new SizeF(dimensions[0], dimensions[1]);
      RectangleF rect = new RectangleF(point, size);

      using ( Graphics drawing = Graphics.FromImage(img) )
      {
        drawing.Clear(clrB);
        // ClearType smoothing blends the glyph edges with the background fill, so the background
        // colour affects the edge pixels.
        drawing.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        drawing.DrawString(text, font, forecolour, rect);
      }
      forecolour.Dispose();
      font.Dispose();

      //return the image
      return img;
    }


    /// <summary>
    /// Unlike TextToImage, the colours are hex strings without '#'. With no back colour the
    /// background is left transparent. Single-bit rendering gives hard edges with no blended
    /// pixels.
    /// </summary>
    static public Bitmap TextToBitmap( string text, string fontname, int fontsize, int width, string forecolour, string backcolour )
    {
      log.Debug("TextToBitmap");
      //create a font object 
      Font font = new Font(fontname, fontsize);

      var dimensions = calculateDimensions(text, font, width);

      //create a new image of the right size
      Bitmap img = new Bitmap(dimensions[0], dimensions[1]);
      Graphics drawing = Graphics.FromImage(img);

      if ( string.IsNullOrEmpty(forecolour) )
      {
        forecolour = "000000";
      }

      //Set the back colour if one was specified
      if ( !string.IsNullOrEmpty(backcolour) )
      {
        // The '#' is always prefixed, so a value that already starts with '#' fails to parse.
        drawing.Clear(ColorTranslator.FromHtml("#" + backcolour));
      }

      //set the rendering to a 1 bit depth
      drawing.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

      using ( SolidBrush brush = new SolidBrush(ColorTranslator.FromHtml("#" + forecolour)) )
      {
        drawing.DrawString(text, font, brush, new RectangleF(0, 0, dimensions[0], dimensions[1]));
      }
      drawing.Flush();
      drawing.Save();
      drawing.Dispose();
      font.Dispose();

      //return the image
      return img;
    }

  }
}
