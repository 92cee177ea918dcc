/*
 * Builds colour ramps between two colours and writes colours as six-digit hex text.
 * ColorRampFromHex parses HTML colour strings and passes them to ColorRamp. ColorRamp blends red,
 * green and blue in straight lines and keeps both end colours exact. ColorToHexString turns a
 * colour back into RRGGBB and leaves out alpha.
 */
using System.Drawing;

namespace Obridor.Shared.Core
{
  /// Utility class for colour related interactions.
  /// 
  public class ColourUtils
  {
    public ColourUtils()
    {
    }

    /// <summary>
    /// Uses the input colours to generate a list of colours that populate a colour ramp of user specified length
    /// </summary>
    public static Color[] ColorRampFromHex( string hex1, string hex2, int steps )
    {
      var colour1 = System.Drawing.ColorTranslator.FromHtml(hex1);
      var colour2 = System.Drawing.ColorTranslator.FromHtml(hex2);
      return ColorRamp(colour1, colour2, steps);
    }

    /// <summary>
    /// Each inner slot s uses the ratio s/steps rather than s/(steps-1). For example, from red 0 to
    /// red 100 over 5 steps gives 0, 20, 40, 60, and the last slot is then set to 100.
    /// </summary>
    public static Color[] ColorRamp( Color colour1, Color colour2, int steps )
    {
      var r1 = colour1.R;
      var g1 = colour1.G;
      var b1 = colour1.B;
      // http://www.sitepoint.com/generating-color-ranges-via-javascript/
      var rStep = colour2.R - r1;
      var gStep = colour2.G - g1;
      var bStep = colour2.B - b1;

      var colors = new Color[steps];
      colors[0] = colour1;

      for ( var s = 1; s < steps - 1; ++s )
      {
        var ratio = (double)s / steps;
        // Alpha is not carried over, because FromArgb with three values gives fully opaque
        // colours.
        var newColour = Color.FromArgb((int)(r1 + rStep * ratio), (int)(g1 + gStep * ratio), (int)(b1 + bStep * ratio));
        colors[s] = newColour;
      }
      colors[steps - 1] = colour2;

      return colors;
    }

    public static string ColorToHexString( Color color )
    {
      var hex = "0123456789ABCDEF";
      var bytes = new byte[3];
      bytes[0] = color.R;
      bytes[1] = color.G;
      bytes[2] = color.B;

      var chars = new char[bytes.Length * 2];
      for ( var i = 0; i < bytes.Length; ++i )
      {
        var b = bytes[i];
        // Each channel byte becomes two uppercase digits, high nibble first, so red 10 gives "0A".
        chars[i * 2] = hex[b >> 4];
        chars[i * 2 + 1] = hex[b & 0xF];
      }
      return new string(chars);
    }
  }
}
