using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using Obridor.Shared.ConfigReader.BaseClasses;
using Obridor.Shared.Core;
using log4net;

namespace Obridor.Shared.ConfigReader
{
    /// <summary>
    /// A workspace from the configuration service, and also its own JSON converter. Its map sources
    /// are held in ConfigReader's shared collection, not on the object.
    /// </summary>
    public class Workspace : JavaScriptConverterBase
    {
        public Workspace()
        {
            log.Debug("Workspace();");
            this.Id = 0;
            this.Name = "";
            this.Uri = "";
        }

        public Workspace(string uri)
        {
            log.DebugFormat("Workspace(\"{0}\");", uri);
            this.Id = 0;
            this.Name = "";
            this.Uri = uri;
        }

        internal Workspace(int id, string uri, string name)
        {
            log.DebugFormat("Workspace({0}, \"{1}\", \"{2}\");", id, uri, name);
            this.Id = id;
            this.Name = name;
            this.Uri = uri;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public string Uri { get; private set; }

        public List<MapSource> MapSources
        {
            get
            {
                // Looked up by Id on every read and returned as a new list, so adding to the
                // result does not register a map source.
                var mapSources = ConfigReader.GetMapSourcesForWorkspace(this.Id);
                if (mapSources == null)
                {
                    return new List<MapSource>();
                }
                else
                {
                    return mapSources.ToList();
                }
            }
        }

        #region Log4Net definition
        private static readonly ILog log = LogManager.GetLogger("ConfigReader");
        #endregion

        public override IEnumerable<Type> SupportedTypes { get { return new Type[] { typeof(Workspace) }; } }


        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            Workspace w = obj as Workspace;
            // Map sources are not serialized, only Id, Name and Uri.
            return new Dictionary<string, object>
            {
                { "Id", w.Id },
                { "Name", w.Name },
                { "Uri", w.Uri },
            };
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            if (type != typeof(Workspace))
                return null;

            // A missing or null key gives Id 0 and a null name or uri.
            var id = GetSerialisedValue<int>(dictionary, serializer, "workspace_id");
            var name = GetSerialisedValue<string>(dictionary, serializer, "name");
            var uri = GetSerialisedValue<string>(dictionary, serializer, "resource_uri");

            var workspace = new Workspace(id, uri, name);

            var mapSources = GetSerialisedValue<List<string>>(dictionary, serializer, "mapsources");

            // add references to the layer list (managed by a static collection within the ConfigReader class which contains all application config options)
            if (mapSources != null && mapSources.Count > 0)
            {
                // Each map source URI is recorded in ConfigReader against the new workspace's Id.
                foreach (var uriid in mapSources)
                {
                    ConfigReader.AddMapSourceToWorkspace(workspace.Id, uriid);
                }
            }


            return workspace;
        }

        public void FetchWorkspace()
        {
            // Same rule as FetchMapSource: only placeholders with Id 0 are fetched.
            if (this.Id != 0)
                return;

            var workspace = ConfigReader.Refreshing ? null : ConfigReader.Workspaces.FirstOrDefault(x => x.Uri == this.Uri);
            if (workspace == null)
            {
                log.DebugFormat("Fetching Workspace: \"{0}\"", this.Uri);
                var results = WebUtils.GetUrlResponse(Uri);
                log.DebugFormat("Fetching Workspace result\r\n{0}", results);
                JavaScriptSerializer ser = new JavaScriptSerializer();
                ser.RegisterConverters(new JavaScriptConverterBase[] {new Instance(), new MapSource(), new MapSourceCollection(), new Workspace(), new WorkspaceCollection(), new Layer(), new LayerCollection(), new Metadata(), new MetadataCollection()});
                workspace = ser.Deserialize<Workspace>(results);
            }

            // Uri is kept, and the map source links come from Deserialize registering them in
            // ConfigReader.
            this.Id = workspace.Id;
            this.Name = workspace.Name;
        }

        public override string ToString()
        {
            return string.Format("Workspace {0}: {1}", this.Id, this.Name);
        }
    }

}
