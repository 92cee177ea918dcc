using System;
using System.Collections.Generic;


namespace Obridor.Studio.Controls.MapViewer
{
    public class MapViewerStateControl
    {

        public MapViewerStateControl()
        {
            State = new List<MapViewerState>();
        }

        public List<MapViewerState> State { get; private set; }

        public MapViewerState this[string filename]
        {
            get
            {
                // File names compare ordinally and ignore case, so differently cased paths share
                // one state.
                return State.Find(s => s.Filename.Equals(filename, StringComparison.OrdinalIgnoreCase));
            }
        }

        public void Add(string filename, List<Layer> layers)
        {
            MapViewerState existing = this[filename];

            if (existing is null)
            {
                this.State.Add(new MapViewerState(filename, layers));
                return;
            }

            // Clearing first means AddLayer always appends, so layers from the previous parse are
            // dropped and re-added rather than merged.
            existing.Layers.Clear();
            foreach (Layer layer in layers)
            {
                existing.AddLayer(layer);
            }
        }
    }

}
