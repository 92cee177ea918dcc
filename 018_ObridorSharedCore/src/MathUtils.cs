using System.Globalization;
using System.Security.Cryptography;

namespace Obridor.Shared.Core
{
    public static class MathUtils
    {
        public static bool IsNumeric(string value)
        {
            double d;
            return double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out d);
        }

        public static bool IsOdd(int value) { return value % 2 != 0; }

        /// <summary>True when value lies between min and max, both included.</summary>
        public static bool IsBetweenII(this int value, int min, int max) { return value >= min && value <= max; }

        /// <summary>A random whole number from 0 to max, both included.</summary>
        public static int GetRandomNumber(int max)
        {
            byte[] bytes = new byte[4];
            using (var rng = new RNGCryptoServiceProvider()) rng.GetBytes(bytes);
            return (int)(System.BitConverter.ToUInt32(bytes, 0) % ((uint)max + 1));
        }
    }
}
