/*
 * Holds a map view position as longitude, latitude and zoom level, with a check for the all-zero
 * state. The parameterless constructor sets all three to zero, so a fresh instance reports Empty
 * as true.
 */
using System;

namespace Obridor.Studio.Controls.MapViewer
{
    public class MapState
    {
        public MapState()
        {
            this.Longitude = 0f;
            this.Latitude = 0f;
            this.Zoom = 0;
        }

        /// <summary>
        /// The float arguments are widened to the Double properties.
        /// </summary>
        public MapState(float longitude, float latitude, int zoom)
        {
            this.Longitude = longitude;
            this.Latitude = latitude;
            this.Zoom = zoom;
        }

        public Double Longitude { get; set; }
        public Double Latitude { get; set; }
        public int Zoom { get; set; }

        /// <summary>
        /// True only when all three values are exactly zero, so a view at longitude 0, latitude 0
        /// and zoom 0 also counts as empty.
        /// </summary>
        public bool Empty
        {
            get
            {
                return ((Longitude == 0) && (Latitude == 0) && (Zoom == 0));
            }
        }
    }
}
