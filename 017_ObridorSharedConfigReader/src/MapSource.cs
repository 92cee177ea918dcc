using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.ComponentModel;
using System.Xml.Serialization;
using Obridor.Shared.ConfigReader.BaseClasses;
using Obridor.Shared.Core;
using log4net;

namespace Obridor.Shared.ConfigReader
{
    /// <summary>
    /// A map source read from the configuration service. It is also its own JSON converter, so an
    /// instance made with the parameterless constructor is only used to register with a
    /// JavaScriptSerializer.
    /// </summary>
    public class MapSource : JavaScriptConverterBase
    {

        #region Log4Net definition
        private static readonly ILog log = LogManager.GetLogger("ConfigReader");
        #endregion

        /// <summary>
        /// Every constructor starts with an empty layer filter that is not applied, so Layers
        /// returns all layers until RemoveUnwantedLayers is called.
        /// </summary>
        public MapSource()
        {
            log.Debug("MapSource();");
            this.Id = 0;
            this.Name = "";
            this.Uri = "";
            LayerFilter = new int[0];
            LayerFilterApplied = false;
        }
        public MapSource(string uri)
        {
            log.DebugFormat("MapSource(\"{0}\");", uri);
            this.Id = 0;
            this.Name = "";
            this.Uri = uri;
            LayerFilter = new int[0];
            LayerFilterApplied = false;
        }
        internal MapSource(int id, string uri, string name)
        {
            log.DebugFormat("MapSource({0}, \"{1}\", \"{2}\");", id, uri, name);
            this.Id = id;
            this.Name = name;
            this.Uri = uri;
            LayerFilter = new int[0];
            LayerFilterApplied = false;
        }

        /// <summary>
        /// Used by Deserialize. The other constructors leave DisplayName null.
        /// </summary>
        internal MapSource(int id, string uri, string name, string displayName)
        {
            log.DebugFormat("MapSource({0}, \"{1}\", \"{2}\", \"{3}\");", id, uri, name, displayName);
            this.Id = id;
            this.Name = name;
            this.Uri = uri;
            this.DisplayName = displayName;
            LayerFilter = new int[0];
            LayerFilterApplied = false;
        }

        public int Id { get; protected set; }
        public string Name { get; protected set; }
        public string DisplayName { get; protected set; }
        public string Uri { get; protected set; }
        public List<string> LayerUris { get; protected set; }
        internal string LayerDigestUrl { get; set; }
        internal bool LayerFilterApplied { get; set; }
        internal int[] LayerFilter { get; set; }

        // The layers use a concept called lazy loading, where the map source URIs are
        // only added when required
        public virtual LayerCollection Layers
        {   
            // Layers are looked up by Uri on every read, and a new collection is built each time,
            // so adding to or removing from the result changes nothing stored.
            get 
            {
                var layers = ConfigReader.GetLayersForMapSource(this.Uri);
                if (layers == null)
                {
                    // A map source with no registered layers gives an empty collection, never
                    // null.
                    return new LayerCollection();
                }
                else
                {
                    if (LayerFilterApplied)
                    {
                        // Work on a copy so the filter never removes layers from the shared list.
                        var filteredLayers = new List<Layer>(layers);
                        // An applied filter that is null or empty keeps no layers. For example,
                        // RemoveUnwantedLayers(new int[0]) hides every layer, and only
                        // ClearLayerFilter brings them back.
                        if (LayerFilter != null && LayerFilter.Count() > 0)
                        {
                            // remove all filtered out layers from collection
                            filteredLayers.RemoveAll(x => !LayerFilter.Contains(x.Id));
                        }
                        else
                        {
                            // filter all layers
                            filteredLayers.Clear();
                        }
                        return new LayerCollection(filteredLayers);
                    }
                    return new LayerCollection(layers); 
                }
            } 
        }

        public override IEnumerable<Type> SupportedTypes { get { return new Type[] { typeof(MapSource) }; } }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            MapSource s = obj as MapSource;
            // Layers goes through the property, so an applied filter also limits the serialized
            // layers. The keys here differ from the service keys read in Deserialize ("Id" against
            // "mapsource_id"), so this converter cannot read its own output back.
            return new Dictionary<string, object>
            {
                { "Id", s.Id },
                { "Name", s.Name },
                { "DisplayName", s.DisplayName },
                { "Uri", s.Uri },
                { "Layers", s.Layers.ToArray() }
            };
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            // Any other type gives a null result.
            if (type != typeof(MapSource))
                return null;

            // A missing or null key gives the default value: Id 0 and null strings.
            var id = GetSerialisedValue<int>(dictionary, serializer, "mapsource_id");
            var name = GetSerialisedValue<string>(dictionary, serializer, "name");
            var displayName = GetSerialisedValue<string>(dictionary, serializer, "display_name");
            var uri = GetSerialisedValue<string>(dictionary, serializer, "resource_uri");

            var mapSource = new MapSource(id, uri, name, displayName);

            this.LayerUris = GetSerialisedValue<List<string>>(dictionary, serializer, "layers");

            // add references to the layer list (managed by a static collection within the ConfigReader class which contains all application config options)
            if (this.LayerUris != null && this.LayerUris.Count > 0)
            {
                // Each layer URI is recorded in ConfigReader's shared collection against the new
                // map source's Id.
                foreach (var uriid in this.LayerUris)
                {
                    ConfigReader.AddLayerToMapSource(mapSource.Id, uriid);
                }
            }


            return mapSource;
        }

        public virtual void FetchMapSource()
        {
            // Only an instance with Id 0, such as one built from a URI alone, is fetched. An
            // instance with a nonzero Id is taken as already loaded.
            if (this.Id != 0)
                return;

            // The shared MapSources collection is checked first, except while a refresh replaces
            // it. A web request is made only when nothing matches.
            var mapSource = ConfigReader.Refreshing ? null : ConfigReader.MapSources.FirstOrDefault(x => x.Uri == this.Uri);
            if (mapSource == null)
            {
                log.DebugFormat("Fetching MapSource: \"{0}\"", this.Uri);
                var results = WebUtils.GetUrlResponse(Uri);
                log.DebugFormat("Fetch MapSource results\r\n{0}", results);
                JavaScriptSerializer ser = new JavaScriptSerializer();
                // Every config converter is registered, so nested workspace, layer or metadata
                // objects in the response are converted as well.
                ser.RegisterConverters(new JavaScriptConverterBase[] {new Instance(), new MapSource(), new MapSourceCollection(), new Workspace(), new WorkspaceCollection(), new Layer(), new LayerCollection(), new Metadata(), new MetadataCollection()});
                mapSource = ser.Deserialize<MapSource>(results);
            }

            // Only Id, Name and DisplayName are copied. Uri is kept, and the layer links are the
            // ones Deserialize recorded in ConfigReader.
            this.Id = mapSource.Id;
            this.Name = mapSource.Name;
            this.DisplayName = mapSource.DisplayName;
        }

        /// <summary>
        /// When Layers is read, only layers whose Id is in layersToKeep are kept. The array is
        /// stored as given, so later changes to it change the filter. Null or empty hides every
        /// layer.
        /// </summary>
        public void RemoveUnwantedLayers(int[] layersToKeep)
        {
            this.LayerFilter = layersToKeep;
            LayerFilterApplied = true;
        }

        public void ClearLayerFilter()
        {
            this.LayerFilter = new int[0];
            LayerFilterApplied = false;
        }

        public override string ToString()
        {
            return string.Format("MapSource {0}: {1}", this.Id, this.Name);
        }
    }

    /// <summary>
    /// A map source built in code from a fixed list of search layers, with Id 0 and an empty Uri.
    /// </summary>
    public class SearchMapSource : MapSource
    {
        private SearchLayerCollection _layers = new SearchLayerCollection(new List<SearchLayer>());

        public SearchMapSource() : base() { }

        public SearchMapSource(string name, string displayName, IEnumerable<SearchLayer> layers) : base()
        {
            this.Id = 0;
            this.Name = name;
            this.DisplayName = displayName;
            this.Uri = "";
            _layers = new SearchLayerCollection(layers);
        }

        /// <summary>
        /// This hides the base Layers instead of overriding it. Through a MapSource reference,
        /// Layers resolves to the base property, which looks layers up by the empty Uri.
        /// </summary>
        public SearchLayerCollection Layers { get { return _layers; } }

        /// <summary>
        /// Same keys as MapSource.Serialize, but Layers here is the search layer list.
        /// </summary>
        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            SearchMapSource s = obj as SearchMapSource;
            return new Dictionary<string, object>
            {
                { "Id", s.Id },
                { "Name", s.Name },
                { "DisplayName", s.DisplayName },
                { "Uri", s.Uri },
                { "Layers", s.Layers.ToArray() }
            };
        }

        /// <summary>
        /// Left empty, so enumerating through MapSourceEnumerator never requests the empty Uri.
        /// </summary>
        public override void FetchMapSource()
        {
        }
        public override IEnumerable<Type> SupportedTypes { get { return new Type[] { typeof(SearchMapSource) }; } }
    }
}
