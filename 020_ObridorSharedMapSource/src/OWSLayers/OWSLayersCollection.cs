using System;
using System.Collections;
using System.Text;
using Obridor.Shared.Core;
using log4net;

namespace Obridor.Shared.MapSource.OWSLayers
{
	/// <summary>
	/// Functionality around the collection of OWSLayerDefinitions associated with a
	/// any of the ows mapsources
	/// </summary>
	public class OWSLayersCollection: System.Collections.CollectionBase
	{
        private static readonly ILog timerLog = LogManager.GetLogger("IntGetOWSTimer");
        /// <summary>
		/// Adds a new owsLayer
		/// </summary>
		/// <param name="owsLayer"></param>
		public void Add(OWSLayerDefinition owsLayer)
		{
            InnerList.Add(owsLayer);
		}

		/// <summary>
		/// Returns a owsLayer in the collection based on array position
		/// </summary>
		public OWSLayerDefinition this[int index]
		{
			get 
			{
                return (OWSLayerDefinition)(InnerList[index]);
			}
			set 
			{
				InnerList[index] = value;
			}
		}

        /// <summary>
        /// Matching is case-insensitive on LayerName, and the first match is returned; null means
        /// no match.
        /// </summary>
        public OWSLayerDefinition GetLayer(string layerName)
        {
            HighResolutionTimer profiler = new HighResolutionTimer();
            profiler.Start();
            // scans the collection for the OWSLayer
            OWSLayerDefinition mapsImage = null;
            for (int i = 0; i < InnerList.Count; i++)
            {
                profiler.StartInterval("FindLayer");
                // Every item must be an OWSLayerDefinition; any other type makes msd null and
                // throws on the next line.
                OWSLayerDefinition msd = InnerList[i] as OWSLayerDefinition;
                if (msd.LayerName.Equals(layerName, StringComparison.OrdinalIgnoreCase))
                {
                    timerLog.DebugFormat("FindLayer '{0}' ({1})", msd.Name, profiler.ToString(profiler.GetIntervalTimespan("FindLayer"), HighResolutionTimer.UnitsEnum.Milliseconds));
                    mapsImage = msd;
                    break;
                }
                timerLog.DebugFormat("FindLayer '{0}' ({1})", msd.Name, profiler.ToString(profiler.GetIntervalTimespan("FindLayer"), HighResolutionTimer.UnitsEnum.Milliseconds));
            }
            return mapsImage;
        }

		public override string ToString()
		{
			// The argument only sets the initial capacity; the output is each layer name followed
			// by "~", e.g. "a~b~".
			StringBuilder collectionString = new StringBuilder(this.InnerList.Count);
			foreach (OWSLayerDefinition layer in InnerList) 
			{
                collectionString.Append(layer.LayerName);
				collectionString.Append("~");
			}
			return collectionString.ToString();
		}
    }
}
