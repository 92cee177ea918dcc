// Stand-in for the metadata REST service and the CSW catalogue that 017 ConfigReader reads (the real
// servers cannot be had here). A small HttpListener server over a folder of JSON records
// (<folder>/<kind>/<id>.json, kind = instance, workspace, mapsource, layer, metadata), re-read on
// every request. Records hold ids; the answers carry resource URIs built from this server's address.
//   GET|HEAD instance/{id}                  the instance: digest URIs, map source and workspace URIs
//   GET workspaces[/{name or id}]           workspace list (filtered by name or id)
//   GET workspace/{id}[/layer?q=]           one workspace, or its map sources' layers matching q
//   GET mapsources, mapsource/{id}          map source list, one map source
//   GET mapsource/{id}/metadata?metadata_search=   metadata linked to its layers, matching the words
//   GET layers?q=, layer/{id}               layers whose name or display name hold q, one layer
//   GET metadata?metadata_search=, metadata/{id}, csw/{id}, csw/{id}/metadata?metadata_search=
//   HEAD api/last-modified                  304 when If-Modified-Since is not older than the records
// Lists come as {"meta": {"total_count": n}, "objects": [...]}; matching ignores case.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace MetadataService
{
    public class MetadataServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private readonly string folder;

        public string BaseUrl { get; private set; }

        /// <summary>Starts serving the records folder on localhost; port 0 takes a free port.</summary>
        public MetadataServer(string recordsFolder, int port)
        {
            folder = recordsFolder;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = string.Format("http://localhost:{0}/", port);
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(x => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string[] parts = request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string query = (request.QueryString["q"] ?? request.QueryString["metadata_search"] ?? "").ToLowerInvariant();
            object body = null;
            try
            {
                if (parts.Length == 2 && parts[0] == "api" && parts[1] == "last-modified")
                {
                    DateTime modified = Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories)
                        .Select(f => File.GetLastWriteTimeUtc(f)).DefaultIfEmpty(DateTime.MinValue).Max();
                    modified = modified.AddTicks(-(modified.Ticks % TimeSpan.TicksPerSecond));
                    DateTime since;
                    string header = request.Headers["If-Modified-Since"];
                    response.AddHeader("Last-Modified", modified.ToString("R"));
                    response.StatusCode = header != null && DateTime.TryParse(header, null, System.Globalization.DateTimeStyles.AdjustToUniversal, out since) && modified <= since ? 304 : 200;
                }
                else
                {
                    body = Route(parts, query);
                    response.StatusCode = body == null ? 404 : 200;
                }
            }
            catch (Exception ex)
            {
                response.StatusCode = 500;
                body = new Dictionary<string, object> { { "error", ex.Message } };
            }
            if (body != null && request.HttpMethod != "HEAD")
            {
                byte[] bytes = Encoding.UTF8.GetBytes(json.Serialize(body));
                response.ContentType = "application/json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            response.Close();
        }

        private object Route(string[] p, string q)
        {
            string kind = p.Length > 0 ? p[0] : "";
            int id = 0;
            if (p.Length > 1) int.TryParse(p[1], out id);
            switch (kind)
            {
                case "instance":
                    return p.Length == 2 ? One("instance", "instance_id", id) : null;
                case "workspaces":
                    return List(Records("workspace").Where(w => p.Length == 1
                        || string.Equals(w["name"] as string, System.Uri.UnescapeDataString(p[1]), StringComparison.OrdinalIgnoreCase)
                        || w["workspace_id"].ToString() == p[1]), "workspace");
                case "workspace":
                    if (p.Length == 3 && p[2] == "layer")
                    {
                        var workspace = Records("workspace").FirstOrDefault(w => (int)w["workspace_id"] == id);
                        if (workspace == null) return null;
                        var layerIds = Records("mapsource").Where(m => Ids(workspace["mapsources"]).Contains((int)m["mapsource_id"]))
                            .SelectMany(m => Ids(m["layers"]));
                        return List(MatchingLayers(q).Where(l => layerIds.Contains((int)l["layer_id"])), "layer");
                    }
                    return p.Length == 2 ? One("workspace", "workspace_id", id) : null;
                case "mapsources":
                    return List(Records("mapsource"), "mapsource");
                case "mapsource":
                    if (p.Length == 3 && p[2] == "metadata")
                    {
                        var mapsource = Records("mapsource").FirstOrDefault(m => (int)m["mapsource_id"] == id);
                        if (mapsource == null) return null;
                        var layerIds = Ids(mapsource["layers"]);
                        return List(MatchingMetadata(q).Where(m => Ids(m["layer_links_ids"]).Any(layerIds.Contains)), "metadata");
                    }
                    return p.Length == 2 ? One("mapsource", "mapsource_id", id) : null;
                case "layers":
                    return List(MatchingLayers(q), "layer");
                case "layer":
                    return p.Length == 2 ? One("layer", "layer_id", id) : null;
                case "metadata":
                    return p.Length == 1 ? List(MatchingMetadata(q), "metadata") : One("metadata", "record_id", id);
                case "csw":
                    if (p.Length == 3 && p[2] == "metadata") return List(MatchingMetadata(q), "metadata");
                    return p.Length == 2 ? new Dictionary<string, object> {
                        { "csw_service_id", id }, { "resource_uri", Uri("csw", id) }, { "metadata_digest_uri", Uri("csw", id) + "/metadata" } } : null;
            }
            return null;
        }

        private IEnumerable<Dictionary<string, object>> MatchingLayers(string q)
        {
            return Records("layer").Where(l => q == "" || Words(l["name"]).Concat(Words(l["display_name"])).Any(w => w.Contains(q)));
        }

        private IEnumerable<Dictionary<string, object>> MatchingMetadata(string q)
        {
            return Records("metadata").Where(m => q == "" || Words(m["record"]).Any(w => w.Contains(q)));
        }

        /// <summary>Every string value inside a record, lowercased.</summary>
        private static IEnumerable<string> Words(object value)
        {
            if (value is string) return new[] { ((string)value).ToLowerInvariant() };
            if (value is IDictionary<string, object>) return ((IDictionary<string, object>)value).Values.SelectMany(Words);
            if (value is IEnumerable) return ((IEnumerable)value).Cast<object>().SelectMany(Words);
            return new string[0];
        }

        private static List<int> Ids(object list)
        {
            return list == null ? new List<int>() : ((IEnumerable)list).Cast<object>().Select(Convert.ToInt32).ToList();
        }

        private List<Dictionary<string, object>> Records(string kind)
        {
            string dir = Path.Combine(folder, kind);
            if (!Directory.Exists(dir)) return new List<Dictionary<string, object>>();
            return Directory.GetFiles(dir, "*.json").OrderBy(f => f)
                .Select(f => json.Deserialize<Dictionary<string, object>>(File.ReadAllText(f))).ToList();
        }

        private Dictionary<string, object> One(string kind, string idKey, int id)
        {
            var record = Records(kind).FirstOrDefault(r => Convert.ToInt32(r[idKey]) == id);
            return record == null ? null : Expand(kind, record);
        }

        private Dictionary<string, object> List(IEnumerable<Dictionary<string, object>> records, string kind)
        {
            var objects = records.Select(r => Expand(kind, r)).ToList();
            return new Dictionary<string, object> {
                { "meta", new Dictionary<string, object> { { "total_count", objects.Count } } },
                { "objects", objects } };
        }

        private string Uri(string kind, int id)
        {
            return string.Format("{0}{1}/{2}", BaseUrl, kind, id);
        }

        /// <summary>Turns a stored record into its answer: ids of linked records become their URIs.</summary>
        private Dictionary<string, object> Expand(string kind, Dictionary<string, object> record)
        {
            var result = new Dictionary<string, object>(record);
            switch (kind)
            {
                case "instance":
                    object csw;
                    bool hasCsw = record.TryGetValue("csw_service_id", out csw) && csw != null;
                    result["csw_service_uri"] = hasCsw ? Uri("csw", Convert.ToInt32(csw)) : "";
                    result["metadata_digest_uri"] = hasCsw ? BaseUrl + "metadata" : "";
                    result["mapsource_digest_uri"] = BaseUrl + "mapsources";
                    result["workspace_digest_uri"] = BaseUrl + "workspaces";
                    result["layer_digest_uri"] = BaseUrl + "layers";
                    result["mapsources"] = Ids(record["mapsources"]).Select(i => Uri("mapsource", i)).ToList();
                    result["workspaces"] = Ids(record["workspaces"]).Select(i => Uri("workspace", i)).ToList();
                    return result;
                case "workspace":
                    result["resource_uri"] = Uri(kind, (int)record["workspace_id"]);
                    result["mapsources"] = Ids(record["mapsources"]).Select(i => Uri("mapsource", i)).ToList();
                    return result;
                case "mapsource":
                    result["resource_uri"] = Uri(kind, (int)record["mapsource_id"]);
                    result["layers"] = Ids(record["layers"]).Select(i => Uri("layer", i)).ToList();
                    return result;
                case "layer":
                    result["resource_uri"] = Uri(kind, (int)record["layer_id"]);
                    return result;
                default:
                    result["resource_uri"] = Uri(kind, (int)record["record_id"]);
                    return result;
            }
        }
    }
}
