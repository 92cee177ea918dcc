using System.Collections.Generic;
using System.Linq;
using Obridor.Shared.ConfigReader.BaseClasses;

namespace Obridor.Shared.ConfigReader
{
    /// <summary>
    /// Map sources. Enumerating goes through MapSourceEnumerator, which fetches each map source's
    /// details as it becomes Current.
    /// </summary>
    public class MapSourceCollection : ConfigReaderCollection<MapSource>, IEnumerable<MapSource>
    {
        public MapSourceCollection() : base() { }
        public MapSourceCollection(IEnumerable<MapSource> items) : base(items) { }

        public new IEnumerator<MapSource> GetEnumerator()
        {
            return new MapSourceEnumerator(new List<MapSource>((ICollection<MapSource>)this));
        }

        public IEnumerable<MapSource> Filter(string uri)
        {
            return this.Where(m => m.Uri == uri);
        }

        /// <summary>
        /// Keeps only the map sources holding at least one of the given layers. Each kept map source
        /// is replaced by a copy whose Layers show only those layers, so the cached map sources
        /// stay unfiltered.
        /// </summary>
        public void RestrictByLayers(LayerCollection layers)
        {
            List<MapSource> kept = new List<MapSource>();
            foreach (MapSource mapSource in this)
            {
                int[] layerIds = mapSource.Layers.Where(l => layers.Any(r => r != null && r.Id == l.Id)).Select(l => l.Id).ToArray();
                if (layerIds.Length > 0)
                {
                    MapSource restricted = new MapSource(mapSource.Id, mapSource.Uri, mapSource.Name, mapSource.DisplayName);
                    restricted.RemoveUnwantedLayers(layerIds);
                    kept.Add(restricted);
                }
            }
            Clear();
            AddRange(kept);
        }
    }

    /// <summary>
    /// The map sources found by the local metadata search (SearchMapSource items).
    /// </summary>
    public class SearchMapSourceCollection : MapSourceCollection
    {
        public SearchMapSourceCollection() : base() { }
        public SearchMapSourceCollection(IEnumerable<MapSource> items) : base(items) { }
    }

    public class WorkspaceCollection : ConfigReaderCollection<Workspace>
    {
        public WorkspaceCollection() : base() { }
        public WorkspaceCollection(IEnumerable<Workspace> items) : base(items) { }

        public IEnumerable<Workspace> Filter(int id)
        {
            return this.Where(w => w.Id == id);
        }
    }

    public class LayerCollection : ConfigReaderCollection<Layer>
    {
        public LayerCollection() : base() { }
        public LayerCollection(IEnumerable<Layer> items) : base(items) { }
    }

    public class SearchLayerCollection : ConfigReaderCollection<SearchLayer>
    {
        public SearchLayerCollection() : base() { }
        public SearchLayerCollection(IEnumerable<SearchLayer> items) : base(items) { }
    }

    public class MetadataCollection : ConfigReaderCollection<Metadata>
    {
        public MetadataCollection() : base() { }
        public MetadataCollection(IEnumerable<Metadata> items) : base(items) { }
    }
}
