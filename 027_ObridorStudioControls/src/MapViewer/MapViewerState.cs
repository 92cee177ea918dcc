/*
 * Holds one map file's viewer state: its file name, its layers and a MapState created new at
 * construction. Layers are matched by name, ignoring case under the current culture; AddLayer uses
 * the same match to either append a layer or update the one already stored.
 */
using Obridor.Studio.Controls.ScintillaMapEditor;
using System;
using System.Collections.Generic;

namespace Obridor.Studio.Controls.MapViewer
{
    public class MapViewerState
    {
        private DomElement _MapDom;
        private List<Layer> _Layers = new List<Layer>();

        public MapViewerState(string filename, List<Layer> layers)
        {
            Filename = filename;
            // The caller's list object itself is stored, not a copy, so later changes through
            // either reference are shared.
            _Layers = layers;
            MapState = new MapState();
        }

        public string Filename { get; private set; }

        public MapState MapState { get; set; }

        public List<Layer> Layers
        {
            get
            {
                return _Layers;
            }
            set
            {
                _Layers = value;
            }
        }

        public List<string> _Log { get; set; }

        public Layer this[string name]
        {
            get
            {
                // Returns null when no name matches; with duplicate names, the first in list order
                // wins.
                return Layers.Find(l => l.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
            }
        }

        public void AddLayer(Layer layer)
        {
            Layer existing = Layers.Find(l => l.Name.Equals(layer.Name, StringComparison.CurrentCultureIgnoreCase));

            if (existing is null)
            {
                Layers.Add(layer);
                return;
            }

            // Only the three line numbers are copied; the stored object stays in the list, so its
            // Enabled flag and other properties are kept.
            existing.StartLineNumber = layer.StartLineNumber;
            existing.EndLineNumber = layer.EndLineNumber;
            existing.StateLineNumber = layer.StateLineNumber;
        }

        public void DisableLayer(string layerName)
        {
            // An unknown name makes the indexer return null, so this line throws a
            // NullReferenceException.
            this[layerName].Enabled = false;
        }

        public DomElement MapDom
        {
            set
            {
                _MapDom = value;
            }
        }
    }
}
