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

            // Layers from the previous parse keep their Enabled setting; layers no longer in the
            // map file are dropped. A new list is built, so passing the stored list is safe.
            List<Layer> merged = new List<Layer>();
            foreach (Layer layer in layers)
            {
                Layer previous = existing[layer.Name];
                if (previous != null)
                {
                    layer.Enabled = previous.Enabled;
                }
                merged.Add(layer);
            }
            existing.Layers = merged;
        }
    }

}
