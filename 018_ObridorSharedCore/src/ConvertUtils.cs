/*
 * Converts strings to numbers, booleans and byte arrays, and byte arrays to hex text. The number
 * and boolean parsers return zero or false instead of throwing when the text does not parse.
 */
using System;
using System.Linq;

namespace Obridor.Shared.Core
{
  /// <summary>
  /// Convert from a type to another type
  /// </summary>
  public static class ConvertUtils
  {
    public static double StringToDouble(string str)
    {
      double num = 0.0;
      double.TryParse(str, out num);
      return num;
    }

    public static int StringToInt32(string str)
    {
      int num = 0;
      int.TryParse(str, out num);
      return num;
    }

    public static bool StringToBool(string str)
    {
      bool flag = false;
      // Only a case-insensitive "true" gives true, so "1" or "yes" give false.
      if (str.Equals("true", StringComparison.OrdinalIgnoreCase))
      {
        flag = true;
      }

      return flag;
    }

    public static byte[] HexStringToByteArray(string hexString)
    {
      // Reads two characters at each even index, so "0AFF" gives 0x0A, 0xFF. The length must be
      // even.
      return Enumerable.Range(0, hexString.Length)
                       .Where(x => x % 2 == 0)
                       .Select(x => Convert.ToByte(hexString.Substring( x, 2 ), 16 ))
                       .ToArray();
    }

    public static string ByteArrayToHexString(byte[] byteArray)
    {
      return BitConverter.ToString(byteArray).Replace("-", "");
    }
  }
}
