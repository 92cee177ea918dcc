/*
 * Reads map configuration from a remote config web service and from the local XML config, and
 * keeps a static cache of map sources, workspaces, layers, metadata and a CSW service.
 * PopulateStaticData rebuilds that cache, and the public properties hand it out as freshly sorted
 * collections. CreateInstance fetches the root instance record, and PopulateStaticData reads every
 * digest URI and per-item URI from it. CheckIfNeedToRefreshData and SettingsChanged decide when a
 * refresh runs, and a flag guarded by a lock keeps two refreshes from overlapping. Search merges
 * live service queries, the cached layers and SearchLocalMetadata's scan of the local XML into one
 * MapSourceCollection, with every JSON read going through a JavaScriptSerializer set up with the
 * custom converters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml;

using log4net;

using Obridor.Shared.Config;
using Obridor.Shared.ConfigReader.BaseClasses;
using Obridor.Shared.Core;
using Obridor.Shared.MapSource;
using Obridor.Shared.MapSource.Layers;
using Obridor.Shared.MapSource.OGCLayers;

using System.Web.Configuration;

namespace Obridor.Shared.ConfigReader
{
    public static class ConfigReader
    {
        /// <summary>
        /// Initializes the <see cref="ConfigReader"/> class.
        /// </summary>
        static ConfigReader()
        {
            // Stays at this placeholder until PopulateStaticData records the name of the method
            // that called it.
            LastUpdatedBy = "nothing";
            log.Debug("ConfigReader constructed");
        }

        #region Public methods

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <returns>The instance that best matches the fetch criteria specified</returns>
        public static Instance CreateInstance()
        {
            log.Debug("CreateInstance();");
            // Defaults to instance 1, the same id PopulateStaticData requests, with an empty query
            // and fetchAllRecords off.
            return ConfigReader.CreateInstance(1, "", false);
        }

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <returns>The instance that best matches the fetch criteria specified</returns>
        public static Instance CreateInstance(int instanceId)
        {
            log.DebugFormat("CreateInstance(\"{0}\");", instanceId);
            // Uses the caller's id with the other defaults of the full overload: an empty query
            // and fetchAllRecords false.
            return ConfigReader.CreateInstance(instanceId, "", false);
        }

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>The instance that best matches the fetch criteria specified</returns>
        public static Instance CreateInstance(string query)
        {
            log.DebugFormat("CreateInstance(\"{0}\");", query);
            return ConfigReader.CreateInstance(1, query, false);
        }

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="fetchAllRecords">if set to <c>true</c> [fetch all records].</param>
        /// <returns>The instance that best matches the fetch criteria specified</returns>
        public static Instance CreateInstance(bool fetchAllRecords)
        {
            log.DebugFormat("CreateInstance({0});", fetchAllRecords);
            return ConfigReader.CreateInstance(1, "", fetchAllRecords);
        }

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <param name="query">The query.</param>
        /// <param name="fetchAllRecords">if set to <c>true</c> [fetch all records].</param>
        /// <returns>The instance that best matches the fetch criteria specified</returns>
        public static Instance CreateInstance(int instanceId, string query, bool fetchAllRecords)
        {
            log.DebugFormat("CreateInstance({0}, \"{1}\", {2});", instanceId, query, fetchAllRecords);

            // See if the Config package is configured with a WebService
            string baseWebServiceURL = string.IsNullOrEmpty(Config.App.Config.WebService.MetadataWebServiceURL) ? "" : Config.App.Config.WebService.MetadataWebServiceURL;
            // A missing service URL returns a default Instance at once, so on this path the caller
            // gets an object back rather than null.
            if (string.IsNullOrEmpty(baseWebServiceURL))
            {
                log.Info("Config WebService not configured - metadata unavailable to iShare");
                return new Instance();
            }

            string serialisedMessage = "";
            JavaScriptSerializer jsonSerializer = null;
            // UrlUtils performs the data fetch below, while the availability probe uses WebUtils.
            UrlUtils urlUtils = new UrlUtils();

            // Check that the Configuration web service is avialable, if it is we will use this to fetch a list of WebServices
            bool webServiceAvailable = true;
            log.InfoFormat("Config WebService to be used: {0}", baseWebServiceURL);
            try
            {
                // The probe appends instance/{id} directly to the base URL, so the configured URL
                // needs its trailing slash; a base ending in /api/ with id 1 requests
                // /api/instance/1.
                HttpStatusCode responseStatus = WebUtils.GetResponseCode(string.Format("{0}instance/{1}", baseWebServiceURL, instanceId));
                if (responseStatus != HttpStatusCode.OK)
                {
                    log.DebugFormat("iShareConfig webservice returned a {0} code", responseStatus);
                    webServiceAvailable = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure of the probe, such as a connection error, is logged at debug level
                // and treated like a non-OK status, so the default Instance is returned below
                // instead of the exception reaching the caller.
                log.Debug(string.Format("Unable to communicate with the iShareConfig webservice on {0}", baseWebServiceURL), ex);
                webServiceAvailable = false;
            }

            // The instance JSON is fetched and deserialized only when a URL is configured and the
            // probe answered 200.
            if (webServiceAvailable)
            {
                // Here the URL comes from Uri's relative resolution rather than concatenation: a
                // base ending in /cfg/ plus instance/1 gives /cfg/instance/1, while a base ending
                // in /cfg without the slash would replace that segment and give /instance/1.
                Uri fullUrlUri = new Uri(new Uri(Config.App.Config.WebService.MetadataWebServiceURL), string.Format("instance/{0}", instanceId));
                string fullUrl = fullUrlUri.ToString();
                string cacheFileName = string.Format("{0}.json", StringUtils.GenerateHash(fullUrl));

                // Check the Web-Studio site and if not modified, read the stored response from the last request
                if (string.IsNullOrEmpty(serialisedMessage))
                {
                    log.DebugFormat("Fetching instance data from: {0}", fullUrlUri);
                    serialisedMessage = urlUtils.GetUrlResponse(fullUrl,
                        false);
                    if (string.IsNullOrEmpty(serialisedMessage))
                    {
                        // An empty reply is only logged; the empty string still goes on to
                        // Deserialize below.
                        log.Error("No data was returned from the ConfigWebService (Error?)");
                    }
                }

                jsonSerializer = new JavaScriptSerializer();
                // Lifts the serializer's default length cap so that large instance payloads do not
                // fail deserialization.
                jsonSerializer.MaxJsonLength = Int32.MaxValue;
                // These converter instances are registered so the serializer can map the JSON onto
                // Instance and the nested map source, workspace, layer and metadata types; every
                // deserializing method in this class registers the same nine.
                jsonSerializer.RegisterConverters(
                    new BaseClasses.JavaScriptConverterBase[] { 
                        new Instance(), 
                        new MapSource(), 
                        new MapSourceCollection(), 
                        new Workspace(), 
                        new WorkspaceCollection(),
                        new Layer(),
                        new LayerCollection(),
                        new Metadata(),
                        new MetadataCollection()
                });
                // The nested URI lists and digest URIs in the returned Instance are what
                // PopulateStaticData walks to rebuild the cache.
                return jsonSerializer.Deserialize<Instance>(serialisedMessage);
            }
            else
            {
                // Return a dummy instance with only defaults in it
                return new Instance();
            }
        }

        /// <summary>
        /// Searches the specified query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        public static MapSourceCollection Search(string query)
        {
            // Times the whole search; the total is logged just before the result is returned.
            HighResolutionTimer stopWatch = new HighResolutionTimer();
            stopWatch.Start();

            // One serializer is built here and reused for both the layer and the metadata replies
            // below.
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            jsonSerializer.MaxJsonLength = Int32.MaxValue;
            jsonSerializer.RegisterConverters(new JavaScriptConverterBase[] {
                new Instance(),
                new MapSource(),
                new MapSourceCollection(),
                new Workspace(),
                new WorkspaceCollection(),
                new Layer(),
                new LayerCollection(),
                new Metadata(),
                new MetadataCollection()
            });
            UrlUtils utils = new UrlUtils();

            LayerCollection layerResults = new LayerCollection();

            // A non-empty workspace name switches the search to workspace scope: the workspace id
            // and its map source ids are looked up from the config service before any search runs.
            string wsName = WorkspaceUtils.WorkspaceName;
            // If we are a proxy and we have a ws Id, restrict results further...
            string searchUrl = "";
            string serialisedMessage = "";
            // -1 means no workspace was resolved, and in that case workspaceMapsourceIds stays
            // empty.
            int workspaceId = -1;
            List<int> workspaceMapsourceIds = new List<int>();
            if (!string.IsNullOrEmpty(wsName))
            {
                // GetWorkspaceId returns -1 when the service knows no such workspace, which skips
                // the map source id lookup here and the layer search below.
                workspaceId = GetWorkspaceId(wsName);
                if (workspaceId > -1)
                {
                    workspaceMapsourceIds = new List<int>(GetWorkspaceMapsourceIds(wsName));
                }
            }
            // The layer search runs when there is no workspace at all or when the workspace
            // resolved; for a named but unknown workspace it is skipped, so layerResults gets
            // entries only from local metadata later.
            if (string.IsNullOrEmpty(wsName) || workspaceId > -1)
            {
                // Perform a layer search
                searchUrl = string.Format("{0}?q={1}",
                    (workspaceId > -1 ? string.Format("{0}/workspace/{1}/layer", Config.App.Config.WebService.MetadataWebServiceURL, workspaceId) : LayerDigestUri),
                    HttpUtility.UrlEncode(query));
                // The query is URL-encoded, so workspace 7 with the query 'river flood' gives
                // {base}/workspace/7/layer?q=river+flood; without a workspace the layer digest URI
                // is the base.
                log.DebugFormat("Performing layer search query: \"{0}\"", searchUrl);
                serialisedMessage = utils.GetUrlResponse(searchUrl);
                log.DebugFormat("Received results:\r\n{0}", serialisedMessage);
                if (!string.IsNullOrEmpty(serialisedMessage))
                {
                    layerResults = new LayerCollection(jsonSerializer.Deserialize<LayerCollection>(serialisedMessage));
                }
            }

            // Starts empty so the linked-layer loop below always has a collection to enumerate,
            // even when no metadata query runs.
            MetadataCollection metaResults = new MetadataCollection();
            if (string.IsNullOrEmpty(wsName))
            {
                // Check against the CSW service
                searchUrl = string.Format("{0}?metadata_search={1}", cswService.MetadataDigestUri, HttpUtility.UrlEncode(query));
                log.DebugFormat("Performing metadata search query: \"{0}\"", searchUrl);
                serialisedMessage = utils.GetUrlResponse(searchUrl);
                log.DebugFormat("Received results\r\n{0}", serialisedMessage);

                if (!string.IsNullOrEmpty(serialisedMessage))
                {
                    // The ?? fallback keeps metaResults non-null when the reply deserializes to
                    // null.
                    metaResults = jsonSerializer.Deserialize<MetadataCollection>(serialisedMessage) ?? new MetadataCollection();
                }
            }
            else
            {
                // Check against the MapSources in the current workspace
                if (workspaceId > -1)
                {
                    // Sends one metadata request per map source in the workspace, each timed under
                    // the reused MapSourceMetadata interval name, and merges the hits from all of
                    // them into metaResults.
                    foreach (int mapsourceId in workspaceMapsourceIds)
                    {
                        searchUrl = string.Format("{0}/mapsource/{1}/metadata?metadata_search={2}", Config.App.Config.WebService.MetadataWebServiceURL, mapsourceId, HttpUtility.UrlEncode(query));
                        log.DebugFormat("Performing mapsource metadata query: \"{0}\"", searchUrl);
                        stopWatch.StartInterval("MapSourceMetadata");
                        serialisedMessage = utils.GetUrlResponse(searchUrl);
                        log.DebugFormat("Results received\r\n{0}", serialisedMessage);
                        if (!string.IsNullOrEmpty(serialisedMessage))
                        {
                            metaResults.AddRange(jsonSerializer.Deserialize<MetadataCollection>(serialisedMessage));
                        }
                        log.DebugFormat("MapSource metadata query took: {0}", HighResolutionTimer.ToString(stopWatch.GetIntervalTimespan("MapSourceMetadata")));
                    }
                }
            }

            // Metadata hits pull in the layers they link to, looked up by id in the cached Layers;
            // an id already in layerResults is skipped so each layer appears once, and an id
            // missing from the cache is dropped.
            foreach (Metadata meta in metaResults)
            {
                foreach (int layerId in meta.LinkedLayers)
                {
                    // Check if it's already in the list!
                    if (layerResults.FirstOrDefault(x => x.Id == layerId) == null)
                    {
                        Layer linkedLayer = GetLayerById(layerId);
                        if (linkedLayer != null)
                        {
                            layerResults.Add(linkedLayer);
                        }
                    }
                }
            }

            //---------------
            // LOCAL METADATA
            // This section checks local Layer metadata (the raw Config data wont contain this)
            //---------------
            // Firstly grab the full list of MapSources
            MapSourceCollection mapSourceResults;
            // With no resolved workspace, including a named workspace the service did not find,
            // the candidates are every cached map source; otherwise they are that workspace's map
            // sources, and First throws InvalidOperationException unless the cached Workspaces
            // contain the id.
            if (workspaceId == -1)
            {
                mapSourceResults = MapSources;
            }
            else
            {
                mapSourceResults = new MapSourceCollection(Workspaces.Filter(workspaceId).First().MapSources);
            }
            // Loop through the search results and add back any Layers the config doesnt know about
            // and also add any local metadata
            foreach (SearchMapSource resultMapSource in SearchLocalMetadata(query))
            {
                // Check if mapsource already present
                MapSource configMapSource = mapSourceResults.FirstOrDefault(m => m.Name.Equals(resultMapSource.Name));
                // Local hits are matched to cached map sources by exact Name, then each local
                // layer to a cached layer by exact Name; local hits with no cached counterpart are
                // ignored.
                if (configMapSource != null)
                {
                    // Loop through the layers returned and check if the layer should be added
                    foreach (SearchLayer layer in resultMapSource.Layers)
                    {
                        Layer configLayer = configMapSource.Layers.FirstOrDefault(lyr => lyr.Name.Equals(layer.Name));
                        if (configLayer != null)
                        {
                            // Add to results
                            if (layerResults.FirstOrDefault(lyr => lyr.Id.Equals(configLayer.Id)) == null)
                            {
                                // A layer may already be in the results from the service queries,
                                // so it is added only when its id is new, but its local abstract
                                // and keywords are set in either case.
                                layerResults.Add(configLayer);
                            }
                            // Set its metadata
                            configMapSource.Layers.FirstOrDefault(lyr => lyr.Id.Equals(configLayer.Id)).SetLocalMetadata(layer.LayerAbstract, layer.LayerKeywords);
                        }
                    }
                }
            }

            // RestrictByLayers receives the combined service, linked and local hits, and
            // mapSourceResults is then the object returned to the caller.
            mapSourceResults.RestrictByLayers(layerResults);

            log.DebugFormat("ConfigReader.Search total time: {0}", stopWatch);
            stopWatch.Stop();

            return mapSourceResults;
        }

        /// <summary>
        /// Gets the workspace id.
        /// </summary>
        /// <param name="wsName">Name of the ws.</param>
        /// <returns></returns>
        private static int GetWorkspaceId(string wsName)
        {
            // Looks the workspace up by its URL-encoded name under the workspace digest URI, so
            // 'Planning Dept' requests {digest}/Planning+Dept, and returns the id of the first
            // workspace in the reply.
            UrlUtils utils = new UrlUtils();

            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            jsonSerializer.MaxJsonLength = Int32.MaxValue;
            jsonSerializer.RegisterConverters(new JavaScriptConverterBase[] {
                new Instance(),
                new MapSource(),
                new MapSourceCollection(),
                new Workspace(),
                new WorkspaceCollection(),
                new Layer(),
                new LayerCollection(),
                new Metadata(),
                new MetadataCollection()
            });

            // Perform a layer search
            string searchUrl = string.Format("{0}/{1}",
                WorkspaceDigestUri,
                HttpUtility.UrlEncode(wsName));
            log.DebugFormat("Performing Workspace lookup query: \"{0}\"", searchUrl);
            string serialisedMessage = utils.GetUrlResponse(searchUrl);
            log.DebugFormat("Received results\r\n{0}", serialisedMessage);
            WorkspaceCollection wsResults = jsonSerializer.Deserialize<WorkspaceCollection>(serialisedMessage);

            // -1 is the value Search tests with workspaceId > -1, so an id returned by the service
            // is expected to be zero or more.
            if (wsResults == null || wsResults.Count == 0)
            {
                log.ErrorFormat("A workspace is set, but no workspaces are being returned by the config web service");
                return -1;
            }
            return wsResults[0].Id;
        }

        /// <summary>
        /// Gets the ids of the mapsources in the workspace.
        /// </summary>
        /// <param name="wsName">Name of the ws.</param>
        /// <returns></returns>
        private static int[] GetWorkspaceMapsourceIds(string wsName)
        {
            // Sends the same name lookup as GetWorkspaceId, but collects the ids of every map
            // source in every workspace returned, not just the first, and keeps duplicates found
            // across workspaces.
            UrlUtils utils = new UrlUtils();

            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            jsonSerializer.MaxJsonLength = Int32.MaxValue;
            jsonSerializer.RegisterConverters(new JavaScriptConverterBase[] {
                new Instance(),
                new MapSource(),
                new MapSourceCollection(),
                new Workspace(),
                new WorkspaceCollection(),
                new Layer(),
                new LayerCollection(),
                new Metadata(),
                new MetadataCollection()
            });

            // Perform a layer search
            string searchUrl = string.Format("{0}/{1}",
                WorkspaceDigestUri,
                HttpUtility.UrlEncode(wsName));
            log.DebugFormat("Performing Workspace lookup query: \"{0}\"", searchUrl);
            string serialisedMessage = utils.GetUrlResponse(searchUrl);
            log.DebugFormat("Received results\r\n{0}", serialisedMessage);
            WorkspaceCollection wsResults = jsonSerializer.Deserialize<WorkspaceCollection>(serialisedMessage);
            
            if (wsResults == null || wsResults.Count == 0)
            {
                log.ErrorFormat("A workspace is set, but no workspaces are being returned by the config web service");
                // An empty array rather than null lets Search build its list and loop over it
                // without a null check.
                return new int[0];
            }
            List<int> mapsourceIds = new List<int>();
            foreach (Workspace ws in wsResults)
            {
                foreach(MapSource mapsource in ws.MapSources)
                {
                    mapsourceIds.Add(mapsource.Id);
                }
            }
            return mapsourceIds.ToArray();
        }

        /// <summary>
        /// Searches the local metadata.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        public static SearchMapSourceCollection SearchLocalMetadata(string query)
        {
            // Scans the local XML config for map sources whose layers contain the query text,
            // ignoring case; Search merges these hits into its own results.
            HighResolutionTimer stopWatch = new HighResolutionTimer();
            stopWatch.Start();

            // LocalMetadataSearch spans the whole scan, and each log line below reports the time
            // elapsed since this start.
            stopWatch.StartInterval("LocalMetadataSearch");

            log.DebugFormat("Start local metadata search at time: {0}", HighResolutionTimer.ToString(stopWatch.GetIntervalTimespan("LocalMetadataSearch")));

            // Load the Workspaces config
            Config.WorkspacesCollection workspaces = new Config.WorkspacesCollection();

            SearchMapSourceCollection results = new SearchMapSourceCollection();
            log.DebugFormat("Instantiated ConfigReader MapSources for local metadata search: {0}", HighResolutionTimer.ToString(stopWatch.GetIntervalTimespan("LocalMetadataSearch")));
            // The query is lowered once here and compared with lowered text below, so 'Flood' and
            // 'flood' match the same layers.
            string queryLower = query.ToLower();
            // Workspace scoping here comes from App.CurrentWorkspaceName, which is a different
            // source from the WorkspaceUtils.WorkspaceName that Search uses.
            string wsName = App.CurrentWorkspaceName;
            MapSourcesCollection securedMapSources = new MapSourcesCollection(MapSourceSecurity.MapSourcePrefix, false);
            log.DebugFormat("Fetched authorized MapSources for local metadata search at request time: {0}", HighResolutionTimer.ToString(stopWatch.GetIntervalTimespan("LocalMetadataSearch"), HighResolutionTimer.UnitsEnum.Milliseconds));

            //---------------------
            // Load the MapSources
            //---------------------
            MapSourceConfig msConfig = new MapSourceConfig(Config.App.Config.WebService.ConfigRootFile);
            // When a workspace name is set, workspace membership is loaded from the same root
            // document so that WorkspaceHasMapSource can apply the filter inside the loop.
            if (wsName != string.Empty)
            {
                workspaces.LoadUp(msConfig.MsXmlDoc);
                log.DebugFormat("Loaded workspace for local metadata search at request time: {0}", HighResolutionTimer.ToString(stopWatch.GetIntervalTimespan("LocalMetadataSearch"), HighResolutionTimer.UnitsEnum.Milliseconds));
            }

            // Iterate through the MapSources
            log.DebugFormat("Finished fetching MapSources for local metadata search at request time: {0}", HighResolutionTimer.ToString(stopWatch.GetIntervalTimespan("LocalMetadataSearch"), HighResolutionTimer.UnitsEnum.Milliseconds));
            // Each MapSource node must have both a MapName and a DisplayName to be considered;
            // when a workspace is set, it must also belong to that workspace.
            foreach (XmlNode xmlNode in msConfig.MsXmlDoc.SelectNodes("/MapSpur/MapSources/MapSource"))
            {
                string uniqueName = XmlUtils.GetValueFromNode(xmlNode.SelectSingleNode("MapName"));
                string displayName = XmlUtils.GetValueFromNode(xmlNode.SelectSingleNode("DisplayName"));

                bool MapSourceGood = (!string.IsNullOrEmpty(uniqueName) && !string.IsNullOrEmpty(displayName));
                // If we're hosting a workspace show only MapSources in that workspace
                bool WorkspaceNotCheckedOrContainsMapSource = ((string.IsNullOrEmpty(wsName)) || workspaces.WorkspaceHasMapSource(wsName, uniqueName));
                if (MapSourceGood && WorkspaceNotCheckedOrContainsMapSource)
                {
                    List<SearchLayer> layerResults = new List<SearchLayer>();
                    // Security.  Need to double check that user is allowed to see mapsource
                    log.DebugFormat("Instantiate MapSource \"{0}\" for Layer checking at request time: {1}", uniqueName, HighResolutionTimer.ToString(stopWatch.GetIntervalTimespan("LocalMetadataSearch"), HighResolutionTimer.UnitsEnum.Milliseconds));
                    // The as cast gives null when the entry is not a MapSourceConfig; then no
                    // layers are checked, layerResults stays empty and the map source is left out
                    // of the results.
                    MapSourceConfig mapSourceConfig = securedMapSources.AllMapSourceConfigs[uniqueName] as MapSourceConfig;
                    if (mapSourceConfig != null)
                    {
                        stopWatch.StartInterval("MapSourceLoop");
                        log.DebugFormat("Loop through MapSource \"{0}\" Layers for local metadata search at request time: {1}", uniqueName, HighResolutionTimer.ToString(stopWatch.GetIntervalTimespan("LocalMetadataSearch"), HighResolutionTimer.UnitsEnum.Milliseconds));
                        // Iterate through the layers
                        BaseLayersCollection layers = mapSourceConfig.Layers();
                        OGCLayersCollection ogcLayersCollection = mapSourceConfig.OGCLayers;
                        foreach (BaseLayerDefinition layer in layers)
                        {
                            stopWatch.StartInterval("LayerLoop");
                            // Layers typed ows carry OGC metadata, looked up by LayerName in the
                            // map source's OGC collection; a layer with no entry there is logged
                            // and skipped.
                            if (layer.Type == "ows")
                            {
                                OGCLayerDefinition ogcLayer = ogcLayersCollection.GetLayer(layer.LayerName);
                                if (ogcLayer == null)
                                {
                                    log.ErrorFormat("Layer {0} supposedly OGC Layer but not returned in OGCLayerCollection", layer.LayerName);
                                    continue;
                                }
                                // Append all fields together for ease of searching
                                if (string.Join(" ", ogcLayer.Abstract, ogcLayer.KeywordList, ogcLayer.DisplayName).ToLower().Contains(queryLower))
                                {
                                    // The test above joins Abstract, KeywordList and DisplayName
                                    // with spaces, so 'flood' matches the abstract 'Flood zones';
                                    // a query can also match across a join, e.g. 'zones water'
                                    // against the abstract 'Flood zones' followed by the keywords
                                    // 'water,risk'.
                                    SearchLayer l = new SearchLayer(layer.LayerName, layer.DisplayName);
                                    // Keywords are split on commas without trimming, so 'water,
                                    // risk' becomes 'water' and ' risk'.
                                    l.SetLocalMetadata(ogcLayer.Abstract, new List<string>(ogcLayer.KeywordList.Split(',')));
                                    layerResults.Add(l);
                                }
                            }
                            else
                            {
                                // Must be a plain layer with no metadata - just search display name
                                if (layer.DisplayName.ToLower().Contains(queryLower))
                                {
                                    // Non-OGC layers have no abstract or keywords, so only their
                                    // display name is searched and the hit carries no local
                                    // metadata.
                                    layerResults.Add(new SearchLayer(layer.LayerName, layer.DisplayName));
                                }
                            }
                            log.DebugFormat("Looped through Layer \"{0}\", took {1}; loop ended at request time: {2}", uniqueName, HighResolutionTimer.ToString(stopWatch.GetIntervalTimespan("LayerLoop"), HighResolutionTimer.UnitsEnum.Milliseconds), HighResolutionTimer.ToString(stopWatch.GetIntervalTimespan("LocalMetadataSearch"), HighResolutionTimer.UnitsEnum.Milliseconds));
                            // The interval is removed before the next layer starts another one
                            // under the same name.
                            stopWatch.RemoveInterval("LayerLoop");
                        }
                        log.DebugFormat("Looped through MapSource \"{0}\" Layers took {1}; loop ended at request time: {2}", uniqueName, HighResolutionTimer.ToString(stopWatch.GetIntervalTimespan("MapSourceLoop"), HighResolutionTimer.UnitsEnum.Milliseconds), HighResolutionTimer.ToString(stopWatch.GetIntervalTimespan("LocalMetadataSearch"), HighResolutionTimer.UnitsEnum.Milliseconds));
                        stopWatch.RemoveInterval("MapSourceLoop");
                    }
                    // Map sources with no matching layers are dropped, so each SearchMapSource
                    // returned holds at least one layer.
                    if (layerResults.Count > 0)
                    {
                        results.Add(new SearchMapSource(uniqueName, displayName, layerResults));
                    }
                    else
                    {
                        log.DebugFormat("No Layers found in MapSource '{0}' that contain '{1}'", displayName, queryLower);
                    }
                }
            }
            log.DebugFormat("Local metadata search finished, time taken: {0}", HighResolutionTimer.ToString(stopWatch.GetIntervalTimespan("LocalMetadataSearch"), HighResolutionTimer.UnitsEnum.Milliseconds));
            stopWatch.RemoveInterval("LocalMetadataSearch");
            stopWatch.Stop();

            return results;
        }

        /// <summary>
        /// Serializes the object to JSON string.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static string SerializeObject(object obj)
        {
            // Unlike the readers, this serializer also knows the Search* types, so it can write
            // both SearchLocalMetadata results and the cached config types; the two
            // RegisterConverters calls add to a single converter set.
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            jsonSerializer.MaxJsonLength = Int32.MaxValue;
            jsonSerializer.RegisterConverters(new JavaScriptConverterBase[] {
                new SearchMapSourceCollection(),
                new SearchMapSource(),
                new SearchLayerCollection(),
                new SearchLayer()
            });
            jsonSerializer.RegisterConverters(new JavaScriptConverterBase[] { 
                new Instance(),
                new MapSource(),
                new MapSourceCollection(),
                new Workspace(),
                new WorkspaceCollection(),
                new Layer(),
                new LayerCollection(),
                new Metadata(),
                new MetadataCollection()
            });

            StringBuilder sb = new StringBuilder();
            // Serialize writes straight into the StringBuilder, and its text is the JSON returned.
            jsonSerializer.Serialize(obj, sb);
            return sb.ToString();
        }

        #endregion Public methods

        #region Public properties

        /// <summary>
        /// Gets the CSW service.
        /// </summary>
        /// <value>
        /// The CSW service.
        /// </value>
        public static CSWService CSWService { get { return cswService; } }

        /// <summary>
        /// Gets the map source digest URI.
        /// </summary>
        /// <value>
        /// The map source digest URI.
        /// </value>
        public static string MapSourceDigestUri { get { return mapsourceDigestUri; } }

        /// <summary>
        /// Gets the map sources.
        /// </summary>
        /// <value>
        /// The map sources.
        /// </value>
        public static MapSourceCollection MapSources { get { return new MapSourceCollection(mapsources.OrderBy(x => x.Name).ToList()); } }

        /// <summary>
        /// Gets the workspace digest URI.
        /// </summary>
        /// <value>
        /// The workspace digest URI.
        /// </value>
        public static string WorkspaceDigestUri { get { return workspaceDigestUri; } }

        /// <summary>
        /// Gets the map spur workspaces.
        /// </summary>
        /// <value>
        /// The map spur workspaces.
        /// </value>
        public static WorkspaceCollection Workspaces { get { return new WorkspaceCollection(workspaces.OrderBy(x => x.Name).ToList()); } }

        /// <summary>
        /// Gets the layer digest URI.
        /// </summary>
        /// <value>
        /// The layer digest URI.
        /// </value>
        public static string LayerDigestUri { get { return layerDigestUri; } }
        
        /// <summary>
        /// Gets the layers.
        /// </summary>
        /// <value>
        /// The layers.
        /// </value>
        public static LayerCollection Layers { get { return new LayerCollection(layers.OrderBy(x => x.DisplayName).ToList()); } }

        /// <summary>
        /// Gets the metadata URI.
        /// </summary>
        /// <value>
        /// The metadata URI.
        /// </value>
        public static string MetadataDigestUri { get { return metadataDigestUri; } }
        
        /// <summary>
        /// Gets the metadata.
        /// </summary>
        /// <value>
        /// The metadata.
        /// </value>
        public static MetadataCollection Metadata { get { return new MetadataCollection(metadata.OrderBy(x => x.Title).ToList()); } }
        
        /// <summary>
        /// Adds the map source to workspace.
        /// </summary>
        /// <param name="workspaceId">The workspace identifier.</param>
        /// <param name="mapsourceUri">The mapsource URI.</param>
        public static void AddMapSourceToWorkspace(int workspaceId, string mapsourceUri)
        {
            // The list for a workspace is created on first use, and a URI already present is not
            // added again, so repeated calls with the same pair leave one entry.
            if (!MapSourceWorkspaceHierarchy.ContainsKey(workspaceId))
            {
                MapSourceWorkspaceHierarchy.Add(workspaceId, new List<string>());
            }
            if (MapSourceWorkspaceHierarchy[workspaceId].Contains(mapsourceUri))
            {
                return;
            }
            MapSourceWorkspaceHierarchy[workspaceId].Add(mapsourceUri);
        }

        /// <summary>
        /// Gets the map sources for workspace.
        /// </summary>
        /// <param name="workspaceId">The workspace identifier.</param>
        /// <returns></returns>
        public static IEnumerable<MapSource> GetMapSourcesForWorkspace(int workspaceId)
        {
            // An unknown workspace gives null rather than an empty sequence; a known one gives a
            // lazy filter over the sorted MapSources read at call time, matched by Uri against the
            // workspace's list when enumerated.
            if (!MapSourceWorkspaceHierarchy.ContainsKey(workspaceId)) return null;
            return MapSources.Where(o => MapSourceWorkspaceHierarchy[workspaceId].Contains(o.Uri));
        }

        /// <summary>
        /// Adds the layer to map source.
        /// </summary>
        /// <param name="mapsourceId">The mapsource identifier.</param>
        /// <param name="layerUri">The layer URI.</param>
        public static void AddLayerToMapSource(int mapsourceId, string layerUri)
        {
           // Follows the same rules as AddMapSourceToWorkspace: the list is created on first use
           // and a duplicate layer URI is ignored.
           if (!LayerMapSourceHierarchy.ContainsKey(mapsourceId))
            {
                LayerMapSourceHierarchy.Add(mapsourceId, new List<string>());
            }
            if (LayerMapSourceHierarchy[mapsourceId].Contains(layerUri))
            {
                return;
            }
            LayerMapSourceHierarchy[mapsourceId].Add(layerUri);
        }

        /// <summary>
        /// Gets the layers for map source.
        /// </summary>
        /// <param name="mapsourceId">The mapsource identifier.</param>
        /// <returns></returns>
        public static IEnumerable<Layer> GetLayersForMapSource(int mapsourceId)
        {
            // Returns null for a map source id never passed to AddLayerToMapSource; otherwise a
            // lazy filter, matched by Uri, over the sorted Layers read at call time.
            if (!LayerMapSourceHierarchy.ContainsKey(mapsourceId)) return null;
            return Layers.Where(o => LayerMapSourceHierarchy[mapsourceId].Contains(o.Uri));
        }

        /// <summary>
        /// Gets the layers for map source.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns></returns>
        public static IEnumerable<Layer> GetLayersForMapSource(string uri)
        {
            // Find the mapsource
            List<MapSource> sources = new List<MapSource>(MapSources.Filter(uri));
            // No map source matching the URI gives an empty list, but a matched map source with no
            // recorded layers falls through to the id overload and returns null.
            if (sources.Count == 0) return new List<Layer>();

            // When several map sources match the URI, only the first one's id is used.
            return GetLayersForMapSource(sources[0].Id);
        }

        /// <summary>
        /// Searches the sorted Layers one by one and gives null when no cached layer has this id,
        /// which Search treats as a link to drop.
        /// </summary>
        public static Layer GetLayerById(int layerId)
        {
            return Layers.FirstOrDefault(x => x.Id.Equals(layerId));
        }

        /// <summary>
        /// Gets the layers by identifier.
        /// </summary>
        /// <param name="layerIds">The layer ids.</param>
        /// <returns></returns>
        public static IEnumerable<Layer> GetLayersById(int[] layerIds)
        {
            // Keeps the cached layers whose id appears in layerIds, ignores ids with no cached
            // layer, follows the display-name order of Layers and is evaluated lazily.
            return Layers.Where(x => layerIds.Contains(x.Id));
        }

        /// <summary>
        /// Gets the layer by name.
        /// </summary>
        /// <param name="ms">The ms.</param>
        /// <param name="layerName">Name of the layer.</param>
        /// <returns></returns>
        public static Layer GetLayerByName(MapSource ms, string layerName)
        {
            // A null map source is logged and returns null, the same result as a layer that is not
            // found, so callers cannot tell the two cases apart from the return value.
            if (ms == null)
            {
                log.DebugFormat("MapSource not found");
                return null;
            }
            log.DebugFormat("Finding Layer {0} in MapSource {1}", layerName, ms.Name);
            // Name matching is exact and case-sensitive.
            Layer l = ms.Layers.FirstOrDefault(x => x.Name.Equals(layerName));
            if (l == null)
            {
                log.DebugFormat("Layer not found");
                return l;
            }
            log.DebugFormat("Layer found");
            return l;
        }
        /// <summary>
        /// Gets the static data last refresh date time.
        /// </summary>
        /// <value>
        /// The static data last refresh date time.
        /// </value>
        public static DateTime StaticDataLastRefresh { get { return LastRefreshDateTime; }}

        /// <summary>
        /// Gets the last updated by.
        /// </summary>
        /// <value>
        /// The last updated by.
        /// </value>
        public static string LastUpdatedBy { get; private set; }
        #endregion Public properties

        #region Implementation - refreshing stuff
        
        public static void SettingsChanged()
        {
            // A refresh runs only when a catalogue URI is configured and differs from the current
            // CSW service's URI; if the configured URI A is already the cached service's URI,
            // nothing is reloaded.
            if (string.IsNullOrEmpty(Config.App.Config.CatalogueService.URI.Value) ||
                Config.App.Config.CatalogueService.URI.Value.Equals(CSWService.ServiceUri))
            {
                // Don't refresh, either not configured for metadata, or the URI hasnt changed
                log.Debug("ConfigReader detected change in configuration, but will not populate static data due to not having one or more URI");
                log.DebugFormat("CatalogueService.URI: '{0}'; CSWService.ServiceURI: '{1}'", Config.App.Config.CatalogueService.URI.Value, CSWService.ServiceUri);
            } 
            else
            {
                PopulateStaticData();
            }
        }

        public static void PopulateStaticData()
        {
            // The flag is tested and set inside the lock, so of two callers arriving together one
            // refreshes and the other returns at once instead of waiting.
            lock (refreshLock) {
                if (refreshing) {
                    log.InfoFormat("Populating static data cancelled - refresh already in progress");
                    return;
                }
                refreshing = true;
            }
            // StackFrame(1) is the caller's frame, so LastUpdatedBy records the name of the
            // calling method, e.g. SettingsChanged when called from there.
            StackFrame frame = new StackFrame(1);
            MethodBase method = frame.GetMethod();
            Type type = method.DeclaringType;
            LastUpdatedBy = method.Name;

            // Everything below runs in one try, so a failure is logged and the refresh stops
            // part-way: collections already replaced keep their new values, later ones keep the
            // old, and LastRefreshDateTime is not advanced, so the next CheckIfNeedToRefreshData
            // still compares against the older time.
            try {
                log.DebugFormat("Populating static data");
                JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
                jsonSerializer.MaxJsonLength = Int32.MaxValue;
                jsonSerializer.RegisterConverters(new JavaScriptConverterBase[] {
                    new Instance(),
                    new MapSource(),
                    new MapSourceCollection(),
                    new Workspace(),
                    new WorkspaceCollection(),
                    new Layer(),
                    new LayerCollection(),
                    new Metadata(),
                    new MetadataCollection()
                });

                UrlUtils utils = new UrlUtils();

                // Create the main instance
                Instance iShareInstance = CreateInstance(1);
                // CreateInstance(1) can return a default Instance when the service is unset or
                // unreachable, and its digest URIs and URI lists then drive every step below.
                log.DebugFormat("Populating static data, instance location: {0}", iShareInstance.Location);

                // Metadata is fetched only when the web service URL, the instance's CSW URI and
                // the metadata digest URI are all set; otherwise the cache is reset to empty.
                metadataDigestUri = iShareInstance.MetadataDigestUri;
                if (string.IsNullOrEmpty(Config.App.Config.WebService.MetadataWebServiceURL) ||
                string.IsNullOrEmpty(iShareInstance.CSWServiceUri) ||
                    string.IsNullOrEmpty(metadataDigestUri)) {
                    log.Info("Not populating metadata collection");
                    log.DebugFormat("Creating empty MetadataCollection (metadata URL: '{0}', CSW URI: '{1}', Metadata Digest: '{2}'",
                        Config.App.Config.WebService.MetadataWebServiceURL, iShareInstance.CSWServiceUri, metadataDigestUri);
                    metadata = new MetadataCollection();
                }
                else {
                    log.Info("Populating metadata collection");
                    log.DebugFormat("Metadata digest URI: {0}", metadataDigestUri);
                    // A 404 from the digest counts as no metadata and gives an empty collection;
                    // any other WebException is rethrown to the outer catch, which ends the rest
                    // of the refresh.
                    try {
                        // Retrieve the metadata from Web-Studio
                        string serialisedMessage = WebUtils.GetUrlResponse(metadataDigestUri);
                        metadata = jsonSerializer.Deserialize<MetadataCollection>(serialisedMessage);
                    }
                    catch (WebException exx) {
                        if (((HttpWebResponse)exx.Response).StatusCode == HttpStatusCode.NotFound) {
                            log.Debug("A 404 error was returned, which probably means no metadata available");
                        }
                        else {
                            throw;
                        }
                        metadata = new MetadataCollection();
                    }
                    log.DebugFormat("Found {0} metadata records", metadata.Count);
                }

                // The CSW service is reset to a default one first and replaced only when both the
                // web service URL and the instance's CSW URI are set; SettingsChanged later
                // compares its ServiceUri with the configured catalogue URI.
                cswService = new CSWService();
                if (!string.IsNullOrEmpty(Config.App.Config.WebService.MetadataWebServiceURL) &&
                    !string.IsNullOrEmpty(iShareInstance.CSWServiceUri)) {
                    cswService = new CSWService(iShareInstance.CSWServiceUri);
                    log.DebugFormat("Populating static data, CSW URI: {0}", cswService.ServiceUri);
                }

                // Get the map sources
                mapsourceDigestUri = iShareInstance.MapSourceDigestUri;
                log.DebugFormat("Populating static data, MapSource digest URI: {0}", mapsourceDigestUri);
                // New map sources are fetched one by one into a local collection and swapped in
                // with a single assignment, so readers of MapSources see either the old set or the
                // complete new one, never a partial list.
                MapSourceCollection newMapSources = new MapSourceCollection();
                foreach (string uri in iShareInstance.MapSourceUris) {
                    log.DebugFormat("Populating static data, MapSource URI: {0}", uri);
                    MapSource mapSource = new MapSource(uri);
                    mapSource.FetchMapSource();
                    newMapSources.Add(mapSource);
                }
                mapsources = newMapSources;

                // Get the workspaces
                workspaceDigestUri = iShareInstance.WorkspaceDigestUri;
                log.DebugFormat("Populating static data, Workspace digest URI: {0}", workspaceDigestUri);
                // Workspaces follow the same fetch-then-swap pattern as the map sources above.
                WorkspaceCollection newWorkspaces = new WorkspaceCollection();
                foreach (string uri in iShareInstance.WorkspaceUris) {
                    log.DebugFormat("Populating static data, Workspace URI: {0}", uri);
                    Workspace workspace = new Workspace(uri);
                    workspace.FetchWorkspace();
                    newWorkspaces.Add(workspace);
                }
                workspaces = newWorkspaces;

                // Get the layers
                layerDigestUri = iShareInstance.LayerDigestUri;
                // Layers need the same web service URL and CSW URI as metadata, plus the layer
                // digest URI; an empty reply from the digest also gives an empty collection.
                if (string.IsNullOrEmpty(Config.App.Config.WebService.MetadataWebServiceURL) ||
                    string.IsNullOrEmpty(iShareInstance.CSWServiceUri) ||
                    string.IsNullOrEmpty(layerDigestUri)) {
                    log.Info("Not populating layer collection");
                    log.DebugFormat("Creating empty LayerCollection (metadata URL: '{0}', CSW URI: '{1}', Layer Digest: '{2}'",
                        Config.App.Config.WebService.MetadataWebServiceURL, iShareInstance.CSWServiceUri, layerDigestUri);
                    layers = new LayerCollection();
                }
                else {
                    log.Info("Populating layer collection");
                    log.DebugFormat("Layer digest URI: {0}", layerDigestUri);
                    // Retrieve the data layers from Web-Studio
                    string serialisedMessage = utils.GetUrlResponse(layerDigestUri);
                    if (string.IsNullOrEmpty(serialisedMessage)) {
                        log.Error("No data was received from the ConfigWebService (Error?)");
                        layers = new LayerCollection();
                    }
                    else {
                        layers = jsonSerializer.Deserialize<LayerCollection>(serialisedMessage);
                    }
                    log.InfoFormat("Found {0} layers in digest", layers.Count);
                }

                // Update the last refresh date time
                LastRefreshDateTime = DateTime.Now.ToUniversalTime();
                log.DebugFormat("Populating static data,  last refresh date set to: {0}", LastRefreshDateTime);
            }
            catch (Exception ex) {
                log.Error("Error while refreshing ConfigReader static data", ex);
            }
            // Reached after success or after a caught failure, so a failed refresh does not block
            // later ones.
            refreshing = false;
            log.DebugFormat("Populating static data,  finished refreshing");
        }

        /// <summary>
        /// Checks if need to refresh data.
        /// </summary>
        /// <param name="useBackgroundThread">if set to <c>true</c> [use background thread].</param>
        public static void CheckIfNeedToRefreshData(bool useBackgroundThread)
        {
            // Nothing is checked unless a config is loaded, AutoRefresh is on and a WebStudioURL
            // is set.
            if (Config.App.Config == null) {
                return;
            }

            if (!Config.App.Config.Web.AutoRefresh) {
                return;
            }

            if (string.IsNullOrEmpty(Config.App.Config.WebService.WebStudioURL)) {
                return;
            }

            // The app has been configured to check for new configuration/metadata/layer updates
            // and automatically refresh the static data.  Use the HTTP request to ask
            // Web-Studio if the base site has changed, if it hasnt changed since our last
            // static update we can skip refreshing the static data.
            HttpWebRequest request = WebRequest.Create(string.Format("{0}api/last-modified", Config.App.Config.WebService.WebStudioURL)) as HttpWebRequest;
            // The path is appended without a separator, so WebStudioURL needs its trailing slash;
            // a HEAD request with If-Modified-Since lets the server answer 304 without a body.
            request.Method = "HEAD";
            request.IfModifiedSince = LastRefreshDateTime;
            HttpWebResponse response;
            try {
                // HttpWebRequest raises a WebException for a 304 reply, so the catch below
                // recovers the response from the exception.
                response = request.GetResponse() as HttpWebResponse;
            }
            catch (WebException ex) {
                // Timeouts, failures with no response and any status of 400 or above are rethrown
                // to the caller; 3xx replies, including 304, go on to the status check.
                if (ex.Status == WebExceptionStatus.Timeout) {
                    throw;
                }
                response = (HttpWebResponse)ex.Response;
                if (response == null)
                    throw;
                if ((int)response.StatusCode > 399)
                    throw;
            }
            // We're only interested in the StatusCode.  Getting the ResponseStream
            // would cause unnecessary network traffic.
            if (response.StatusCode != HttpStatusCode.NotModified) {
                // Any status other than 304, such as 200, means the site changed since the last
                // refresh and triggers PopulateStaticData, either queued on the thread pool so
                // this call returns at once or run inline.
                log.Debug("Metadata has changed, refreshing the static data");
                if (useBackgroundThread) {
                    ThreadPool.QueueUserWorkItem(x =>
                    {
                        PopulateStaticData();
                    });
                }
                else {
                    PopulateStaticData();
                }
            } 
            else {
                log.Debug("Metadata not modified");
            }
            // Closing the response releases the connection; the body is never read.
            response.Close();
        }

        #endregion Implementation - refreshing stuff

        #region Implementation - managing heirarchies

        /// <summary>
        /// Tested and set under refreshLock by PopulateStaticData, and exposed read-only through
        /// Refreshing.
        /// </summary>
        private static bool refreshing = false;
        private static readonly object refreshLock = new object();
        internal static bool Refreshing { get { return refreshing; } }
        /// <summary>
        /// Holds DateTime.MinValue until the first complete refresh; PopulateStaticData sets it in
        /// UTC and CheckIfNeedToRefreshData sends it as If-Modified-Since.
        /// </summary>
        private static DateTime LastRefreshDateTime = DateTime.MinValue;
        /// <summary>
        /// These starting values make the public properties return empty collections, empty URIs
        /// and a default CSW service before the first refresh.
        /// </summary>
        private static CSWService cswService = new CSWService();
        private static string mapsourceDigestUri = "";
        private static MapSourceCollection mapsources = new MapSourceCollection();
        private static string workspaceDigestUri = "";
        private static WorkspaceCollection workspaces = new WorkspaceCollection();
        private static string layerDigestUri = "";
        private static LayerCollection layers = new LayerCollection();
        private static string metadataDigestUri = "";
        private static MetadataCollection metadata = new MetadataCollection();

        // MapSource heirarchies
        private static Dictionary<int, List<string>> MapSourceWorkspaceHierarchy = new Dictionary<int, List<string>>();
        /// <summary>
        /// Both hierarchy maps link a numeric id to a list of URIs; they are written only by
        /// AddMapSourceToWorkspace and AddLayerToMapSource, and PopulateStaticData does not reset
        /// them.
        /// </summary>
        private static Dictionary<int, List<string>> LayerMapSourceHierarchy = new Dictionary<int, List<string>>();
        /// <summary>
        /// All log output of this class goes to the logger named ConfigReader.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("ConfigReader");

        #endregion Implementation - managing heirarchies
    }
}
