using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Obridor.Shared.ConfigReader.BaseClasses;
using log4net;

namespace Obridor.Shared.ConfigReader
{
    /// <summary>
    /// A layer from the configuration service's layer digest, and also its own JSON converter. The
    /// local metadata (abstract and keywords from the map source file) is set by the search.
    /// </summary>
    public class Layer : JavaScriptConverterBase
    {
        private static readonly ILog log = LogManager.GetLogger("ConfigReader");

        /// <summary>
        /// LayerAbstract stays null until SetLocalMetadata is called, while the keywords start as
        /// an empty list.
        /// </summary>
        public Layer()
        {
            this.Id = 0;
            this.Name = "";
            this.DisplayName = "";
            this.Uri = "";
            this.LayerKeywords = new List<string>();
        }

        internal Layer(int id, string uri, string name, string displayName) : this()
        {
            // Each layer built from the digest is logged at debug level.
            log.DebugFormat("Layer({0}, \"{1}\", \"{2}\", \"{3}\");", id, uri, name, displayName);
            this.Id = id;
            this.Uri = uri;
            this.Name = name;
            this.DisplayName = displayName;
        }

        public int Id { get; protected set; }
        public string Name { get; protected set; }
        public string DisplayName { get; protected set; }
        public string Uri { get; protected set; }
        public string LayerAbstract { get; protected set; }
        public List<string> LayerKeywords { get; protected set; }

        /// <summary>
        /// The whole keyword list is replaced, and the given list is stored as passed.
        /// </summary>
        public void SetLocalMetadata(string layerAbstract, List<string> layerKeywords)
        {
            this.LayerAbstract = layerAbstract;
            this.LayerKeywords = layerKeywords;
        }

        public override IEnumerable<Type> SupportedTypes { get { return new Type[] { typeof(Layer) }; } }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            Layer l = obj as Layer;
            return new Dictionary<string, object>
            {
                { "Id", l.Id },
                { "Name", l.Name },
                { "DisplayName", l.DisplayName },
                { "Uri", l.Uri },
                { "LayerAbstract", l.LayerAbstract },
                { "LayerKeywords", l.LayerKeywords }
            };
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            if (type != typeof(Layer))
                return null;

            // The digest keys are layer_id, resource_uri, name and display_name. The abstract and
            // keywords aren't read from the digest; SetLocalMetadata sets them later.
            return new Layer(
                GetSerialisedValue<int>(dictionary, serializer, "layer_id"),
                GetSerialisedValue<string>(dictionary, serializer, "resource_uri"),
                GetSerialisedValue<string>(dictionary, serializer, "name"),
                GetSerialisedValue<string>(dictionary, serializer, "display_name"));
        }

        public override string ToString()
        {
            // For example, Id 12 and Name "roads" give "Layer 12: roads".
            return string.Format("Layer {0}: {1}", this.Id, this.Name);
        }
    }

    /// <summary>
    /// A layer found by the local metadata search in a map source file, with Id 0 and no Uri.
    /// </summary>
    public class SearchLayer : Layer
    {
        public SearchLayer() : base() { }

        /// <summary>
        /// Only the names are set; from these constructors Id stays 0 and Uri stays empty.
        /// </summary>
        public SearchLayer(string name, string displayName) : base()
        {
            this.Name = name;
            this.DisplayName = displayName;
        }

        /// <summary>
        /// Serialize here leaves out Id and Uri, which this type's constructors leave as 0 and
        /// empty.
        /// </summary>
        public override IEnumerable<Type> SupportedTypes { get { return new Type[] { typeof(SearchLayer) }; } }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            SearchLayer l = obj as SearchLayer;
            return new Dictionary<string, object>
            {
                { "Name", l.Name },
                { "DisplayName", l.DisplayName },
                { "LayerAbstract", l.LayerAbstract },
                { "LayerKeywords", l.LayerKeywords }
            };
        }
    }
}
