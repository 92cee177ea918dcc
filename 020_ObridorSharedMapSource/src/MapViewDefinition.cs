/*
 * Describes a map's initial view and ties it to a layer definition. MapLocationDefinition passes
 * the same configuration nodes to its base layer Load and to its MapViewDefinition. The two
 * collections are typed wrappers over CollectionBase. MapViewDefinition.Load reads units, centre,
 * bounds and zoom limits from named elements. Update then fills in whichever of centre-and-zoom or
 * bounds is missing, using the other, and treats any value of exactly zero as unset.
 */
using System;
using System.Collections;
using System.Xml;
using Obridor.Shared.Core;

namespace Obridor.Shared.MapSource
{

    public class MapLocationDefinition : Obridor.Shared.MapSource.Layers.BaseLayerDefinition
    {
        public MapViewDefinition MapView = new MapViewDefinition();

        public override void Load(XmlNodeList oNodeList)
        {
            // call the standard BaseLayer Load
            base.Load(oNodeList);
            // MapView.Load reads only the view elements it knows from the same node list and
            // ignores the others.
            MapView.Load(oNodeList);
        }

        public override string ToString()
        {
            return "Base Layer:" + Environment.NewLine +
                   base.ToString() + Environment.NewLine +
                   "MapView:" + Environment.NewLine +
                   MapView.ToString();
        }
    }


    public class MapLocationsCollection : CollectionBase
    {
        public void Add(MapLocationDefinition tl)
        {
            InnerList.Add(tl);
        }

        public MapLocationDefinition this[int index]
        {
            get { return (MapLocationDefinition)InnerList[index]; }
            set { InnerList[index] = value; }
        }
    }

    [Serializable]
    public class MapViewDefinition
    {
        public string mapUnits = "METERS";

        public double x; // x position to be centered on
        public double y; // y position to be centered on

        public double minX;
        public double minY;
        public double maxX;
        public double maxY;

        /// <summary>
        /// The width of the view in map units. Update spreads it equally on both axes around the
        /// centre, or derives it from the width of the bounds.
        /// </summary>
        public double zoom;
        public double minZoom;
        public double maxZoom;

        public void Load(XmlNodeList oNodeList)
        {
            foreach (XmlNode nd in oNodeList)
            {
                if (nd.Name == "Units")
                {
                    mapUnits = nd.InnerXml.Trim();
                }
                else if (nd.Name == "Easting")
                {
                    // Values that MathUtils.IsNumeric rejects are skipped, leaving the field at
                    // its previous value, which is 0 unless set earlier.
                    if (MathUtils.IsNumeric(nd.InnerXml.Trim()))
                    {
                        x = Convert.ToDouble(nd.InnerXml.Trim());
                    }
                }
                else if (nd.Name == "Northing")
                {
                    if (MathUtils.IsNumeric(nd.InnerXml.Trim()))
                    {
                        y = Convert.ToDouble(nd.InnerXml.Trim());
                    }
                }
                else if (nd.Name == "MinX")
                {
                    if (MathUtils.IsNumeric(nd.InnerXml.Trim()))
                    {
                        minX = Convert.ToDouble(nd.InnerXml.Trim());
                    }
                }
                else if (nd.Name == "MinY")
                {
                    if (MathUtils.IsNumeric(nd.InnerXml.Trim()))
                    {
                        minY = Convert.ToDouble(nd.InnerXml.Trim());
                    }
                }
                else if (nd.Name == "MaxX")
                {
                    if (MathUtils.IsNumeric(nd.InnerXml.Trim()))
                    {
                        maxX = Convert.ToDouble(nd.InnerXml.Trim());
                    }
                }
                else if (nd.Name == "MaxY")
                {
                    if (MathUtils.IsNumeric(nd.InnerXml.Trim()))
                    {
                        maxY = Convert.ToDouble(nd.InnerXml.Trim());
                    }
                }
                else if (nd.Name == "Zoom")
                {
                    if (MathUtils.IsNumeric(nd.InnerXml.Trim()))
                    {
                        zoom = Convert.ToDouble(nd.InnerXml.Trim());
                    }
                }
                else if (nd.Name == "MinZoom")
                {
                    if (MathUtils.IsNumeric(nd.InnerXml.Trim()))
                    {
                        minZoom = Convert.ToDouble(nd.InnerXml.Trim());
                    }
                }
                else if (nd.Name == "MaxZoom")
                {
                    if (MathUtils.IsNumeric(nd.InnerXml.Trim()))
                    {
                        maxZoom = Convert.ToDouble(nd.InnerXml.Trim());
                    }
                }
            }
        }

        // decide which Extent to use
        // and if need to do any conversion
        public void Update()
        {
            // Zero marks a value as unset throughout, so a real coordinate or bound of exactly 0
            // is treated as missing.
            double l = 0;
            double b = 0;
            double r = 0;
            double t = 0;

            // Centre and zoom give a square extent with sides of length zoom: x=1000, y=500,
            // zoom=200 yields left 900, right 1100, bottom 400, top 600.
            if (x != 0 && y != 0 && zoom != 0)
            {
                l = x - zoom / 2.0;
                r = x + zoom / 2.0;
                b = y - zoom / 2.0;
                t = y + zoom / 2.0;

                // Bounds are filled only when maxX or maxY is missing, and then only the bounds
                // that are still zero. A full set of bounds is left as given.
                if (maxX == 0 || maxY == 0)
                {
                    if (minX == 0)
                    {
                        // assume a square map for now
                        minX = l;
                    }

                    if (minY == 0)
                    {
                        minY = b;
                    }

                    if (maxX == 0)
                    {
                        maxX = r;
                    }

                    if (maxY == 0)
                    {
                        maxY = t;
                    }
                }
            }
            else if (maxY != 0 && maxX != 0 && minX != 0 && minY != 0)
            {
                // Used only when the centre or zoom is missing. Min and Max accept reversed
                // bounds, so minX=300, maxX=100 gives l=100, r=300.
                l = Math.Min(minX, maxX);
                b = Math.Min(minY, maxY);
                r = Math.Max(minX, maxX);
                t = Math.Max(minY, maxY);

                // With bounds 100..300 by 50..150, the centre becomes (200, 100) and zoom becomes
                // 200; the height does not affect zoom.
                double midX = l + (r - l) / 2.0;
                double midY = b + (t - b) / 2.0;
                // The full width, as in the branch above. For l=0, r=2000
                // the zoom becomes 2000.
                double calcZoom = (r - l);


                // Only zero fields are overwritten, so a centre or zoom given in the configuration
                // is kept.
                if (x == 0) { x = midX; }
                if (y == 0) { y = midY; }
                if (zoom == 0) { zoom = calcZoom; }

            }


        }

        public override string ToString()
        {
            return "(MapUnits)" + mapUnits + " | " +
                   "(X)" + x + " | " +
                   "(Y)" + y + " | " +
                   "(MinX)" + minX + " | " +
                   "(MinY)" + minY + " | " +
                   "(MaxX)" + maxX + " | " +
                   "(MaxY)" + maxY + " | " +
                   "(Zoom)" + zoom + " | " +
                   "(MinZoom)" + minZoom + " | " +
                   "(MaxZoom)" + maxZoom;
        }
    }

    /// <summary>
    /// A typed list of view definitions. The indexer casts on read, so each stored item must be a
    /// MapViewDefinition.
    /// </summary>
    public class MapViewCollection : CollectionBase
    {
        public void Add(MapViewDefinition tl)
        {
            InnerList.Add(tl);
        }

        public MapViewDefinition this[int index]
        {
            get { return (MapViewDefinition)InnerList[index]; }
            set { InnerList[index] = value; }
        }
    }
}
