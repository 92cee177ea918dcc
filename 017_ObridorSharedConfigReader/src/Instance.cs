using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Obridor.Shared.ConfigReader.BaseClasses;

namespace Obridor.Shared.ConfigReader
{
    /// <summary>
    /// The site instance read from the metadata service (instance/{id}): where the digests, the CSW
    /// service, and the map sources and workspaces of the site are. Also its own JSON converter;
    /// the parameterless constructor gives the empty instance used when no service is configured.
    /// </summary>
    public class Instance : JavaScriptConverterBase
    {
        /// <summary>
        /// Every string is empty and every list is empty rather than null, so the empty instance
        /// can be read without null checks.
        /// </summary>
        public Instance()
        {
            this.Location = "";
            this.MetadataDigestUri = "";
            this.CSWServiceUri = "";
            this.MapSourceDigestUri = "";
            this.WorkspaceDigestUri = "";
            this.LayerDigestUri = "";
            this.MapSourceUris = new List<string>();
            this.WorkspaceUris = new List<string>();
        }

        public string Location { get; private set; }
        public string MetadataDigestUri { get; private set; }
        public string CSWServiceUri { get; private set; }
        public string MapSourceDigestUri { get; private set; }
        public string WorkspaceDigestUri { get; private set; }
        public string LayerDigestUri { get; private set; }
        public List<string> MapSourceUris { get; private set; }
        public List<string> WorkspaceUris { get; private set; }

        public override IEnumerable<Type> SupportedTypes { get { return new Type[] { typeof(Instance) }; } }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            // Serialize writes the property names, not the service keys that Deserialize reads, so
            // its output doesn't map back onto those keys.
            Instance i = obj as Instance;
            return new Dictionary<string, object>
            {
                { "Location", i.Location },
                { "MetadataDigestUri", i.MetadataDigestUri },
                { "CSWServiceUri", i.CSWServiceUri },
                { "MapSourceDigestUri", i.MapSourceDigestUri },
                { "WorkspaceDigestUri", i.WorkspaceDigestUri },
                { "LayerDigestUri", i.LayerDigestUri },
                { "MapSourceUris", i.MapSourceUris },
                { "WorkspaceUris", i.WorkspaceUris }
            };
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            // Only Instance is handled; for any other type this returns null.
            if (type != typeof(Instance))
                return null;

            // Missing keys keep the empty defaults.
            Instance instance = new Instance();
            instance.Location = GetSerialisedValue<string>(dictionary, serializer, "location") ?? "";
            instance.MetadataDigestUri = GetSerialisedValue<string>(dictionary, serializer, "metadata_digest_uri") ?? "";
            instance.CSWServiceUri = GetSerialisedValue<string>(dictionary, serializer, "csw_service_uri") ?? "";
            instance.MapSourceDigestUri = GetSerialisedValue<string>(dictionary, serializer, "mapsource_digest_uri") ?? "";
            instance.WorkspaceDigestUri = GetSerialisedValue<string>(dictionary, serializer, "workspace_digest_uri") ?? "";
            instance.LayerDigestUri = GetSerialisedValue<string>(dictionary, serializer, "layer_digest_uri") ?? "";
            // "mapsources" and "workspaces" are read as lists of strings, for example ["a", "b"]
            // gives two URIs.
            instance.MapSourceUris = GetSerialisedValue<List<string>>(dictionary, serializer, "mapsources") ?? new List<string>();
            instance.WorkspaceUris = GetSerialisedValue<List<string>>(dictionary, serializer, "workspaces") ?? new List<string>();
            return instance;
        }

        public override string ToString()
        {
            // For example, the location "x" gives "Instance: x".
            return string.Format("Instance: {0}", this.Location);
        }
    }
}
