/*
 * Holds one rectangular marker, given by X, Y, Width and Height in decimals together with a URL
 * string. The constructor sets all five values, and nothing outside the class can change them
 * afterwards.
 */
namespace Obridor.Shared.MapSource
{
    public class AddressMarker
    {
        public AddressMarker(decimal x, decimal y, decimal width, decimal height, string url)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            URL = url;
        }

        public string URL { get; private set; }
        public decimal Width { get; private set; }
        public decimal Height { get; private set; }
        public decimal X { get; private set; }
        public decimal Y { get; private set; }

    }



}
