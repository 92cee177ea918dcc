using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using Obridor.Shared.ConfigReader.BaseClasses;
using Obridor.Shared.Core;
using log4net;

namespace Obridor.Shared.ConfigReader
{
    /// <summary>
    /// A descriptive metadata record for layers, and also its own JSON converter. Core fields sit
    /// at the top level of the service JSON; the rest sit under "record".
    /// </summary>
    public class Metadata : JavaScriptConverterBase
    {

        // Non-IPC*G (core) Metadata items
        public string Abstract { get; private set; }
        public string AccessRights { get; private set; }
        public string Alternative { get; private set; }
        public Dictionary<string, object> BBOX { get; private set; }
        public string BBOX_WGS84 { get; private set; }
        public string Contributor { get; private set; }
        public string Coverage { get; private set; }
        public string Created { get; private set; }
        public string Creator { get; private set; }
        public string Date { get; private set; }
        public string ExternalURI { get; private set; }
        public string Format { get; private set; }
        public string Identifier { get; private set; }
        public List<Dictionary<string, object>> Identifiers { get; private set; }
        public string IsPartOf { get; private set; }
        public string Issued { get; private set; }
        public string Language { get; private set; }
        public string License { get; private set; }
        public int[] LinkedLayers { get; private set; }
        public string Modified { get; private set; }
        public string Publisher { get; private set; }
        public string RDF { get; private set; }
        public List<Dictionary<string, object>> References { get; private set; }
        public string Relation { get; private set; }
        public List<string> Rights { get; private set; }
        public string RightsHolder { get; private set; }
        public string Source { get; private set; }
        public string Spatial { get; private set; }
        public List<string> Subjects { get; private set; }
        public string Temporal { get; private set; }
        public string Title { get; private set; }
        public string Type { get; private set; }
        public List<Dictionary<string, object>> URIs { get; private set; }
             
        #region Log4Net definition
        private static readonly ILog log = LogManager.GetLogger("ConfigReader");
        #endregion

        /// <summary>
        /// Only the core items get empty values. The other strings and all lists and dictionaries
        /// stay null.
        /// </summary>
        public Metadata()
        {
            log.Debug("Metadata(empty);");
            this.Id = 0;
            this.Identifier = "";
            this.Uri = "";
            this.Title = "";
            this.Abstract = "";
            this.ExternalURI = "";
            this.LinkedLayers = new int[] { };
        }

        /// <summary>
        /// A placeholder with Id 0 that FetchMetadata fills in from uri.
        /// </summary>
        public Metadata(string uri)
        {
            log.DebugFormat("Metadata(uri: \"{0}\" with no metadata values);", uri);
            this.Id = 0;
            this.Identifier = "";
            this.Title = "";
            this.Abstract = "";
            this.Uri = uri;
            this.ExternalURI = "";
            this.LinkedLayers = new int[] { };
        }

        /// <summary>
        /// This constructor contains all non-IPPC*G (core) Metadata items.
        /// </summary>
        internal Metadata(
            int id, 
            string description, 
            int[] layerLinksIDs, 
            string accessRights,
            string alternative,
            string bbox_wgs84,
            string contributor,
            string coverage,
            string created,
            string creator,
            string date,
            string externalUri, 
            string format,
            string identifier,
            string isPartOf,
            string issued,
            string language,
            string license,
            string modified,
            string publisher,
            string rdf,
            string relation,
            string rightsHolder,
            string source,
            string spatial,
            string temporal,
            string title,
            string type,
            string uri)
        {
            log.DebugFormat("Metadata(uri: \"{0}\" with metadata values);", uri);
            
            // Core items
            this.Id = id;
            this.Uri = uri;
            this.ExternalURI = externalUri;
            this.LinkedLayers = layerLinksIDs;

            // Non-IPPC*G (core) Metadata items
            this.Abstract = description;
            this.AccessRights = accessRights;
            this.Alternative = alternative;
            // The lists and dictionaries start empty here, and Deserialize fills them afterwards
            // from the "record" object.
            this.BBOX = new Dictionary<string,object>();
            this.BBOX_WGS84 = bbox_wgs84;
            this.Contributor = contributor;
            this.Coverage = coverage;
            this.Created = created;
            this.Creator = creator;
            this.Date = date;
            this.Format = format;
            this.Identifier = identifier;
            this.Identifiers = new List<Dictionary<string, object>>();
            this.IsPartOf = isPartOf;
            this.Issued = issued;
            this.Language = language;
            this.License = license;
            this.Modified = modified;
            this.Publisher = publisher;
            this.RDF = rdf;
            this.References = new List<Dictionary<string, object>>();
            this.Relation = relation;
            this.Rights = new List<string>();
            this.RightsHolder = rightsHolder;
            this.Source = source;
            this.Spatial = spatial;
            this.Subjects = new List<string>();
            this.Temporal = temporal;
            this.Title = title;
            this.Type = type;
            this.URIs = new List<Dictionary<string, object>>();
        }

        public int Id { get; private set; }
        public string Uri { get; private set; }

        public override IEnumerable<Type> SupportedTypes { get { return new Type[] { typeof(Metadata) }; } }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            Metadata m = obj as Metadata;
           // Keys are camelCase and differ from the service keys read in Deserialize (for example
           // "id" against "record_id", "urls" against "uris"), so this converter cannot read its
           // own output back.
           return new Dictionary<string, object>
           {
                { "id", m.Id },
                { "uri", m.Uri },

                { "externalUri", m.ExternalURI },

                { "abstract", m.Abstract },
                { "accessRights", m.AccessRights },
                { "alternative", m.Alternative },
                { "bbox", m.BBOX },
                { "bbox_wgs84", m.BBOX_WGS84 },
                { "contributer", m.Contributor },
                { "coverage", m.Coverage },
                { "created", m.Created },
                { "creator", m.Creator },
                { "date", m.Date },
                { "format", m.Format },
                { "identifier", m.Identifier },
                { "Identifiers", m.Identifiers },
                { "isPartOf", m.IsPartOf },
                { "issued", m.Issued },
                { "language", m.Language },
                { "license", m.License },
                { "linkedLayers", m.LinkedLayers },
                { "modified", m.Modified },
                { "publisher", m.Publisher },
                { "rdf", m.RDF },
                { "references", m.References },
                { "relation", m.Relation },
                { "rights", m.Rights },
                { "rightsholder", m.RightsHolder },
                { "source", m.Source },
                { "spatial", m.Spatial },
                { "subjects", m.Subjects },
                { "temporal", m.Temporal },
                { "title", m.Title },
                { "type", m.Type },
                { "urls", m.URIs }
           };
        }

        /// <summary>
        /// Deserialses a string description into a Metadata object.
        /// </summary>
        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            if (type != typeof(Metadata))
                return null;

            #region Setup Metadata Object

            // Common Metadata elements
            int id = this.GetSerialisedValue<int>(dictionary, serializer, "record_id");
            
            // Ensure Metadata object is unique (metadata objects are stored in a static collection inside the ConfigReader object, 
            //  Metadata objects are created on layer parsing and in FeatureInfo object creation when a Layer ID is passed through.
            Metadata metadata = ConfigReader.Metadata.FirstOrDefault(x => x.Id.Equals(id));

            // A cached record wins. The rest of this JSON is ignored and the shared instance is
            // returned, which keeps one object per record Id, so any change to it is seen
            // everywhere it is used.
            if (metadata == null)
            {
                string uri = this.GetSerialisedValue<string>(dictionary, serializer, "resource_uri");
                string externalUri = this.GetSerialisedValue<string>(dictionary, serializer, "external_uri");
                // "layer_links_ids" is required. A missing or null key gives null, and the ToArray
                // call below then throws.
                var layerLinkIDs = this.GetSerialisedValue<ArrayList>(dictionary, serializer, "layer_links_ids");

                // Non-core Metadata elements
                Dictionary<string, object> extendedMetadata = GetSerialisedValue<Dictionary<string, object>>(dictionary, serializer, "record");
                // The "record" object is required. If it is missing, extendedMetadata is null and
                // the first lookup here throws. Keys inside it are lowercase, such as
                // "accessrights" and "ispartof".
                string description = GetSerialisedValue<string>(extendedMetadata, serializer, "abstract");
                string accessRights = GetSerialisedValue<string>(extendedMetadata, serializer, "accessrights");
                string alternative = GetSerialisedValue<string>(extendedMetadata, serializer, "alternative");
                string bbox_wgs84 = GetSerialisedValue<string>(extendedMetadata, serializer, "bbox_wgs84");
                string contributor = GetSerialisedValue<string>(extendedMetadata, serializer, "contributor");
                string coverage = GetSerialisedValue<string>(extendedMetadata, serializer, "coverage");
                string created = GetSerialisedValue<string>(extendedMetadata, serializer, "created");
                string creator = GetSerialisedValue<string>(extendedMetadata, serializer, "creator");
                string date = GetSerialisedValue<string>(extendedMetadata, serializer, "date");
                string format = GetSerialisedValue<string>(extendedMetadata, serializer, "format");
                string identifier = GetSerialisedValue<string>(extendedMetadata, serializer, "identifier");
                string isPartOf = GetSerialisedValue<string>(extendedMetadata, serializer, "ispartof");
                string issued = GetSerialisedValue<string>(extendedMetadata, serializer, "issued");
                string language = GetSerialisedValue<string>(extendedMetadata, serializer, "language");
                string license = GetSerialisedValue<string>(extendedMetadata, serializer, "license");
                string modified = GetSerialisedValue<string>(extendedMetadata, serializer, "modified");
                string publisher = GetSerialisedValue<string>(extendedMetadata, serializer, "publisher");
                string rdf = GetSerialisedValue<string>(extendedMetadata, serializer, "rdf");
                string relation = GetSerialisedValue<string>(extendedMetadata, serializer, "relation");
                string rightsHolder = GetSerialisedValue<string>(extendedMetadata, serializer, "rightsholder");
                string source = GetSerialisedValue<string>(extendedMetadata, serializer, "source");
                string spatial = GetSerialisedValue<string>(extendedMetadata, serializer, "spatial");
                string temporal = GetSerialisedValue<string>(extendedMetadata, serializer, "temporal");
                string title = GetSerialisedValue<string>(extendedMetadata, serializer, "title");
                string recordType = GetSerialisedValue<string>(extendedMetadata, serializer, "type");
                
                // ToArray(typeof(int)) works only if every element is a boxed int. For example,
                // [3, 7] becomes new int[] { 3, 7 }, but a number too large for int arrives as a
                // different numeric type and makes the conversion throw.
                metadata = new Metadata(id, description, (int[])layerLinkIDs.ToArray(typeof(int)),
                    accessRights,
                    alternative,
                    bbox_wgs84,
                    contributor,
                    coverage,
                    created,
                    creator,
                    date,
                    externalUri,
                    format,
                    identifier,
                    isPartOf,
                    issued,
                    language,
                    license,
                    modified,
                    publisher,
                    rdf,
                    relation,
                    rightsHolder,
                    source,
                    spatial,
                    temporal,
                    title,
                    recordType,
                    uri);

                // Bbox entries are copied into a fresh dictionary. A missing or empty bbox leaves
                // the empty one from the constructor.
                Dictionary<string, object> bbox = GetSerialisedValue<Dictionary<string, object>>(extendedMetadata, serializer, "bbox");
                if (bbox != null && bbox.Count > 0)
                {
                    metadata.BBOX = new Dictionary<string, object>();
                    foreach (var s in bbox)
                    {
                        metadata.BBOX.Add(s.Key, s.Value);
                    }
                }

                // This list and the ones below are appended to the empty lists the constructor
                // created on the new record, so a missing or empty list leaves them empty.
                // Elements must be JSON objects (strings for rights and subjects); any other
                // element makes the foreach cast throw.
                ArrayList identifiers = GetSerialisedValue<ArrayList>(extendedMetadata, serializer, "identifiers");
                if (identifiers != null && identifiers.Count > 0)
                {
                    this.Identifiers = new List<Dictionary<string, object>>();
                    foreach (Dictionary<string, object> i in identifiers)
                    {
                        metadata.Identifiers.Add(i);
                    }
                }

                ArrayList references = GetSerialisedValue<ArrayList>(extendedMetadata, serializer, "references");
                if (references != null && references.Count > 0)
                {
                    this.References = new List<Dictionary<string, object>>();
                    foreach (Dictionary<string, object> r in references)
                    {
                        metadata.References.Add(r);
                    }
                }

                ArrayList rights = GetSerialisedValue<ArrayList>(extendedMetadata, serializer, "rights");
                if (rights != null && rights.Count > 0)
                {
                    this.Rights = new List<string>();
                    foreach (string r in rights)
                    {
                        metadata.Rights.Add(r);
                    }
                }

                ArrayList subjects = GetSerialisedValue<ArrayList>(extendedMetadata, serializer, "subjects");
                if (subjects != null && subjects.Count > 0)
                {
                    this.Subjects = new List<string>();
                    foreach (string s in subjects)
                    {
                        metadata.Subjects.Add(s);
                    }
                }

                ArrayList uris = GetSerialisedValue<ArrayList>(extendedMetadata, serializer, "uris");
                if (uris != null && uris.Count > 0)
                {
                    this.URIs = new List<Dictionary<string, object>>();
                    foreach (Dictionary<string, object> u in uris)
                    {
                        metadata.URIs.Add(u);
                    }
                }
            }

            // The result may be a shared cached instance rather than a new one.
            return metadata;
            #endregion
        }

        /// <summary>
        /// This method gets called when the web form is serialising the web response to collect extended 
        ///     information from a layer on FeatureInfo.
        /// </summary>
        public void FetchMetadata()
        {
            // Only a placeholder with Id 0 is fetched. A record with a nonzero Id is left as it
            // is.
            if (this.Id != 0)
                return;

            Metadata metadata = ConfigReader.Metadata.FirstOrDefault(x => x.Id != 0 && x.Uri == this.Uri);
            if (metadata == null)
            {
                log.DebugFormat("Fetching Metadata: \"{0}\"", this.Uri);
                // Uri must answer with a single metadata record as JSON.
                var results = WebUtils.GetUrlResponse(Uri);
                log.DebugFormat("Fetching Metadata result\r\n{0}", results);
                JavaScriptSerializer ser = new JavaScriptSerializer();
                // Only the Metadata converter is needed, because nested values are read as plain
                // dictionaries and lists.
                ser.RegisterConverters(new JavaScriptConverterBase[] { new Metadata() });
                metadata = ser.Deserialize<Metadata>(results);
            }

            // Every field is copied. Lists and dictionaries are copied by reference, so this
            // object shares them with the fetched or cached record.
            this.Id = metadata.Id;
            this.Uri = metadata.Uri;
            this.ExternalURI = metadata.ExternalURI;
            this.Abstract = metadata.Abstract;
            this.AccessRights = metadata.AccessRights;
            this.Alternative = metadata.Alternative;
            this.BBOX = metadata.BBOX;
            this.BBOX_WGS84 = metadata.BBOX_WGS84;
            this.Contributor = metadata.Contributor;
            this.Coverage = metadata.Coverage;
            this.Created = metadata.Created;
            this.Creator = metadata.Creator;
            this.Date = metadata.Date;
            this.Format = metadata.Format;
            this.Identifier = metadata.Identifier;
            this.Identifiers = metadata.Identifiers;
            this.IsPartOf = metadata.IsPartOf;
            this.Issued = metadata.Issued;
            this.Language = metadata.Language;
            this.License =  metadata.License;
            this.Modified = metadata.Modified;
            this.Publisher = metadata.Publisher;
            this.RDF = metadata.RDF;
            this.References = metadata.References;
            this.Relation = metadata.Relation;
            this.Rights = metadata.Rights;
            this.RightsHolder = metadata.RightsHolder;
            this.Source = metadata.Source;
            this.Spatial = metadata.Spatial;
            this.Subjects = metadata.Subjects;
            this.Temporal = metadata.Temporal;
            this.Title = metadata.Title;
            this.Type = metadata.Type;
            this.URIs = metadata.URIs;
        }

        public override string ToString()
        {
            return string.Format("Metadata {0}: {1}", this.Id, this.Title);
        }
    }
}
