/*
 * Keeps the application's configuration in static, process-wide state, loaded once when the type
 * is first used. A settings value beginning with http makes the static constructor fetch settings
 * and languages from a remote server; otherwise the local settings file names a paths file and an
 * active data file, which are deserialized and merged into Config before the root map source,
 * workspaces and languages load. RemoteIsNewer polls the server against Config.LastLoaded,
 * SaveConfiguration writes Config back through two embedded stylesheets, and the proxy helpers
 * apply Config's proxy settings to outgoing requests.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.Xml.XPath;

using System.Reflection;
using Obridor.Languages.Core;
using System.Linq;
using System.Runtime.Serialization;
using System.Net;
using log4net;

namespace Obridor.Shared.Config
{
    /// <summary>
    /// Defines the configuration class
    /// </summary>
    [Serializable]
    public class App
    {
        public enum context
        {
            InternalWeb,
            ExternalWeb,
            InternalApp
        }
        private static readonly ILog log = LogManager.GetLogger("Config");
        /// <summary>
        /// Starts as an empty collection; each local or remote load replaces it wholesale.
        /// </summary>
        public static Obridor.Languages.Core.LanguagesCollection Languages = new Obridor.Languages.Core.LanguagesCollection();
        /// <summary>
        /// Replaced only by a local load; a remote load leaves this initial empty collection in
        /// place.
        /// </summary>
        public static WorkspacesCollection Workspaces = new WorkspacesCollection();
        /// <summary>
        /// XML of the root map source read during a local load; an empty document when that file is
        /// missing, and never assigned by a remote load.
        /// </summary>
        public static XmlDocument Source { get; private set; }
        /// <summary>
        /// Unix time in whole seconds of the last successful local load; stays 0 when only a remote
        /// load has run.
        /// </summary>
        private static int _timestamp = 0;
        private static string _configFile = string.Empty;
        private static string _sPathsFile = string.Empty;
        /// <summary>
        /// Workspace name used by the last remote load, empty when none was given; it is set before
        /// the fetches, so it also reflects an attempt that later failed.
        /// </summary>
        private static string _CurrentWorkspaceName = String.Empty;
        private static string _sDataFile = string.Empty;
        /// <summary>
        /// Merged configuration that callers read; after a local load it is the very same object as
        /// Data, because MergeConfigs returns the data definition itself.
        /// </summary>
        public static ConfigurationDefinition Config = null;
        private static ConfigurationDefinition Data = null;
        /// <summary>
        /// Definition read from the paths file; its listed values are copied onto Config during the
        /// merge.
        /// </summary>
        private static ConfigurationDefinition Paths = null;
        /// <summary>
        /// Folder under which data configurations live, read from the root attribute of
        /// Settings/data; empty until GetConfigFilePaths runs.
        /// </summary>
        public static string sDataRoot = string.Empty;
        /// <summary>
        /// Name of the selected data configuration; GetConfigFilePaths uses it to pick the data
        /// file path.
        /// </summary>
        public static string sActiveSetting = string.Empty;
        /// <summary>
        /// Names of all config entries under Settings/data in document order; null until the
        /// settings file has been read.
        /// </summary>
        public static string[] sDataList;
        /// <summary>
        /// Each save stage gets up to this many tries 500 ms apart, so a single stage can wait
        /// about 10 seconds before giving up.
        /// </summary>
        private const int iRetryAttempts = 20;

        public static int Timestamp
        {
            get { return _timestamp; }
        }

        public static string PathsFile
        {
            get { return _sPathsFile; }
        }

        public static string DataFile
        {
            get { return _sDataFile; }
        }

        /// <summary>
        /// Runs once, on first use of any App member; the case-insensitive http test routes a
        /// remote settings location to LoadRemoteConfiguration. An exception escaping here reaches
        /// callers as a TypeInitializationException and leaves the type unusable for the rest of
        /// the AppDomain.
        /// </summary>
        static App()
        {
            log.Debug("Calling App constructor");
            if (ConfigFile.StartsWith("http",StringComparison.InvariantCultureIgnoreCase))
            {
                LoadRemoteConfiguration();
            }
            else
            {
                LoadConfiguration();
            }

        }

        #region Proxy
        /// <summary>
        /// Uses the app level proxy configuration information to configure the IWebProxy on HttpWebRequests
        /// </summary>
        /// <param name="req"></param>
        public static void SetRequestProxy(ref HttpWebRequest req)
        {
            // Read once so both branches below agree on whether the new proxy format, with
            // explicit credentials, is in use.
            bool bNewProxy = Config.Security.IsNewProxy;

            // Inside a web request the proxy comes prebuilt from application state under the key
            // Proxy, and with the new format its credentials come from the key ProxyCredentials;
            // those entries must already be stored there.
            if (HttpContext.Current != null)
            {
                HttpApplicationState application = HttpContext.Current.Application;

                if (bNewProxy)
                {
                    req.Proxy = (IWebProxy)application["Proxy"];
                    // always authenticate if new config format
                    req.Proxy.Credentials = (ICredentials)application["ProxyCredentials"];
                }
                else
                {
                    // Old-format proxies get no credentials assigned here.
                    req.Proxy = (IWebProxy)application["Proxy"];
                }
            }
            else
            {
                // Outside a web request a new WebProxy is built from Config on every call; the
                // true argument bypasses the proxy for local addresses, and the bypass list is
                // empty.
                string sURL = Config.Security.ProxyURL;
                if (bNewProxy)
                {
                    string sProxyUser = Config.Security.ProxyUser.Trim();
                    string sProxyPassword = Config.Security.ProxyPassword.Trim();
                    string sProxyDomain = Config.Security.ProxyDomain.Trim();
                    NetworkCredential objCredentials = null;
                    // A domain that is blank after trimming selects the credential without a
                    // domain.
                    if (string.IsNullOrEmpty(sProxyDomain))
                    {
                        objCredentials = new NetworkCredential(sProxyUser, sProxyPassword);
                    }
                    else
                    {
                        objCredentials = new NetworkCredential(sProxyUser, sProxyPassword, sProxyDomain);
                    }
                    req.Proxy = new WebProxy(sURL, true, Array.Empty<string>(), objCredentials);
                }
                else
                {
                    req.Proxy = new WebProxy(sURL, true, Array.Empty<string>());
                }
            }
        }

        /// <summary>
        /// Same construction as the non-web branch of the overload above, but for any WebRequest;
        /// it does not consult application state, so each call builds a fresh WebProxy from Config.
        /// </summary>
        public static void SetRequestProxy(ref WebRequest req)
        {
            bool bNewProxy = Config.Security.IsNewProxy;
            string sURL = Config.Security.ProxyURL;
            if (bNewProxy)
            {
                string sProxyUser = Config.Security.ProxyUser.Trim();
                string sProxyPassword = Config.Security.ProxyPassword.Trim();
                string sProxyDomain = Config.Security.ProxyDomain.Trim();
                NetworkCredential objCredentials = null;
                if (string.IsNullOrEmpty(sProxyDomain))
                {
                    objCredentials = new NetworkCredential(sProxyUser, sProxyPassword);
                }
                else
                {
                    objCredentials = new NetworkCredential(sProxyUser, sProxyPassword, sProxyDomain);
                }
                req.Proxy = new WebProxy(sURL, true, new String[] { }, objCredentials);
            }
            else
            {
                req.Proxy = new WebProxy(sURL, true, new String[] { });
            }
        }
        #endregion

        #region Configuration Management
        /// <summary>
        /// Returns the named workspace's configuration when the name is non-empty and the lookup
        /// yields a workspace; an empty name or a lookup returning null both fall back to the
        /// application-wide App.Config.
        /// </summary>
        public static ConfigurationDefinition GetConfig(string workspaceName)
        {
            ConfigurationDefinition config = App.Config;

            if (!string.IsNullOrEmpty(workspaceName))
            {
                WorkspaceDefinition workspace = App.Workspaces[workspaceName];
                if (workspace != null)
                {
                    config = workspace.Config;
                }
            }
            return config;
        }


        /// <summary>
        /// Checks if a remote config is newer than the one currently in memory
        /// Always causes a request, so this should be called sparingly!
        /// </summary>
        /// <param name="workspaceName"></param>
        /// <returns></returns>
        public static bool RemoteIsNewer(string workspaceName)
        {
            ConfigurationDefinition config = GetConfig(workspaceName);

            // Stays false when there is no configuration, auto refresh is off, the server answers
            // 304, or the max-age window has not elapsed.
            bool isNewer = false;
            if (config != null)
            {
                // Only configurations with AutoRefresh on are polled; otherwise no request is
                // sent.
                if (config.Web.AutoRefresh)
                {
                    // For http locations ConfigFile always ends in '/', so the ping handler
                    // resolves beside the remote configuration pages.
                    HttpWebRequest req = WebRequest.Create(String.Format("{0}admin.ashx?service=ping", ConfigFile)) as HttpWebRequest;

                    // A HEAD request with If-Modified-Since set to the last load time lets the
                    // server answer 304 when nothing changed; the workspace header scopes the
                    // check to one workspace.
                    req.Method = "HEAD";
                    req.IfModifiedSince = config.LastLoaded;
                    req.Headers.Add("X-OBRIDOR_WORKSPACE", workspaceName);


                    HttpWebResponse resp;
                    try
                    {
                        resp = req.GetResponse() as HttpWebResponse;
                    }
                    catch (WebException we)
                    {
                        // HttpWebRequest raises 304 and other non-success statuses as
                        // WebException; a response with status below 400 is recovered and handled
                        // like a normal one, while no response or a 4xx/5xx status is rethrown.
                        resp = we.Response as HttpWebResponse;
                        if (resp == null || (int)resp.StatusCode > 399)
                        {
                            throw;
                        }
                    }

                    // The using covers only the if/else chain that follows, disposing the response
                    // once its headers have been read.
                    using (resp)
                    if (resp.Headers["X-iShare-Auto-Refresh"] == "off")
                    {
                        // The server can switch polling off for this configuration; later calls
                        // then return false without a request.
                        config.Web.AutoRefresh = false;
                    }
                    else if (resp.StatusCode != HttpStatusCode.NotModified)
                    {
                        // Scans the comma-separated Cache-Control directives for max-age; maxage
                        // stays 0 when none matches, and 'no-cache, max-age=300' yields 300.
                        string[] cachecontrol = resp.Headers["Cache-Control"].Split(',');
                        int maxage = 0;

                        for (int i = 0; i < cachecontrol.Length; i++)
                        {
                            string item = cachecontrol[i].Trim();
                            if (item.StartsWith("max-age=", StringComparison.OrdinalIgnoreCase))
                            {
                                // int.Parse throws on a non-numeric value, and that exception
                                // propagates to the caller.
                                maxage = int.Parse(item.Split('=')[1]);
                                break;
                            }
                        }

                        // The remote copy counts only once its max-age has elapsed since
                        // Last-Modified: Last-Modified 10:00 UTC with max-age 300 gives a cut-off
                        // of 10:05 UTC, and before then isNewer stays false.
                        DateTime normalisedRemote = resp.LastModified.ToUniversalTime().AddSeconds(maxage);
                        if (normalisedRemote < DateTime.Now.ToUniversalTime())
                        {
                            // Both sides are compared in UTC; the loaders store LastLoaded as UTC.
                            isNewer = resp.LastModified.ToUniversalTime() > config.LastLoaded.ToUniversalTime();

                            log.Debug(string.Format("Remote Last-Modified: {0} vs. Local Last-Modified: {1}"
                                , resp.LastModified.ToLocalTime()
                                , config.LastLoaded.ToLocalTime()));
                        }

                        // RefreshAfter takes the server's max-age whether or not the cut-off has
                        // passed.
                        config.Web.RefreshAfter = maxage;
                    }
                }
            }
            return isNewer;
        }

        /// <summary>
        /// Fetches application settings and language texts from the remote server and replaces
        /// Config and Languages; Workspaces, Source and Timestamp are left untouched. Both requests
        /// carry the same optional wor parameter.
        /// </summary>
        public static void LoadRemoteConfiguration(string workspacename) 
        {
            try
            {
                log.Info("Loading remote configuration: " + ConfigFile);
                string SettingsURL = String.Empty, LanguagesURL = String.Empty;
                // A null or empty name requests the default settings; otherwise the name is
                // appended as wor and recorded in _CurrentWorkspaceName.
                if (String.IsNullOrEmpty(workspacename))
                {
                    SettingsURL = ConfigFile + "IntGetData.aspx?RequestType=AppConfig";
                    LanguagesURL = ConfigFile + "IntGetData.aspx?RequestType=Languages";
                    _CurrentWorkspaceName = String.Empty;
                }
                else
                {
                    SettingsURL = ConfigFile + "IntGetData.aspx?RequestType=AppConfig&wor=" + workspacename;
                    LanguagesURL = ConfigFile + "IntGetData.aspx?RequestType=Languages&wor=" + workspacename;
                    _CurrentWorkspaceName = workspacename;
                }

                string json = string.Empty;
                //Load configuration settings
                json = getRemoteContent(SettingsURL);

                // The response body is parsed as XML and deserialized into
                // ConfigurationDefinition.
                XmlSerializer ser = new XmlSerializer(typeof(ConfigurationDefinition));                
                Config = (ConfigurationDefinition)ser.Deserialize(new StringReader(json));
                // RootPath is overwritten with the remote base location, replacing any value the
                // server sent.
                Config.RootPath = ConfigFile;

                // ensure this is a remote configuration not accidentally the main source.
                if (!Config.isExternal)
                {
                    // The thrown exception goes through the outer catch, which also unloads the
                    // AppDomain.
                    log.DebugFormat("Expected remote configuration, but it says it is not (loaded from {0})", Config.RootPath);
                    throw new Exception("Root path must be URI for external application");
                }

                log.Debug("External RootPath: " + Config.RootPath);



                //Load languages
                json = getRemoteContent(LanguagesURL);
              
                // Languages are read with DataContractSerializer rather than XmlSerializer,
                // through a reader that prohibits DTDs and resolves no external resources; a
                // document containing a DTD throws instead of loading.
                DataContractSerializer js = new DataContractSerializer(typeof(Obridor.Languages.Core.LanguagesCollection));
                using (StringReader sr = new StringReader(json))
                {
                    using (XmlTextReader reader = new XmlTextReader(sr))
                    {
                        reader.DtdProcessing = DtdProcessing.Prohibit;
                        reader.XmlResolver = null;
                        Languages = (Obridor.Languages.Core.LanguagesCollection)js.ReadObject(reader);
                    }
                }

                // Stamped in UTC only after both fetches succeed; RemoteIsNewer sends this value
                // as If-Modified-Since.
                Config.LastLoaded =  DateTime.Now.ToUniversalTime();

            }
            catch (Exception ex)
            {
                // Any failure is logged, ASP.NET is asked to unload the AppDomain so the
                // application restarts and loads again, and the exception is rethrown to the
                // caller.
                log.Fatal("An error occurred while attempting to read the configuration",ex);
                HttpRuntime.UnloadAppDomain();
                throw;
            }
        }

        /// <summary>
        /// Inside a web request uses the workspace name kept in application state under
        /// 'workspace'; outside one, loads without a workspace.
        /// </summary>
        public static void LoadRemoteConfiguration() 
        {
            if (HttpContext.Current != null)
            {
                LoadRemoteConfiguration((String)HttpContext.Current.Application["workspace"]);
            }
            else
            {
                LoadRemoteConfiguration(null);
            }

        }

        /// <summary>
        /// Performs a plain GET and returns the whole body as text, with StreamReader's default
        /// encoding detection; any failure is logged with the URL and rethrown.
        /// </summary>
        private static string getRemoteContent(string url)
        {   
            string data = string.Empty;            
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                WebResponse response = request.GetResponse();
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    data = reader.ReadToEnd();
                    reader.Close();
                }                
            }
            catch (Exception)
            {
                log.Fatal("Application Error calling: " + url);
                throw;
            }
            return data;
        }



        /// <summary>
        /// Save the configuration back to the configuration file(s)
        /// </summary>
        public static void SaveConfiguration()
        {
            // Paths is written first; both calls serialize the same merged Config and differ only
            // in target file and stylesheet, so the stylesheet shapes what reaches each file.
            SaveConfiguration(_sPathsFile,"paths");
            SaveConfiguration(_sDataFile,"data");
        }

        /// <summary>
        /// Runs four stages, each retried on IOException only: re-read the file names from the
        /// settings file, open the target, serialize Config to a string, then transform into the
        /// target. A stage that fails 20 times rethrows its last IOException; any other exception
        /// goes straight to the outer catch, which logs and rethrows.
        /// </summary>
        private static void SaveConfiguration(string sFileName, string sFileType)
        {
            log.Debug("Saving configuration to " + sFileName);
            bool bExit = false;
            int iRetryAttempt = 0;

            XmlSerializer ser = null;
            TextWriter tw = null;
            IOException ioex = null;

            try
            {
                while (!bExit && iRetryAttempt < iRetryAttempts)
                {
                    try
                    {
                        // Re-reading the settings file refreshes the shared path fields,
                        // sDataRoot, sActiveSetting and sDataList.
                        GetConfigFilePaths();
                        bExit = true;
                    }
                    catch (IOException ioe)
                    {
                        iRetryAttempt++;
                        log.Debug("Attempt to GetConfigFilePaths failed. Retrying.. Attempt: " + iRetryAttempt);
                        System.Threading.Thread.Sleep(500);
                        ioex = ioe;
                    }
                }
                // The counter equals the limit only when every try failed; a success exits with a
                // lower count.
                if (iRetryAttempt == iRetryAttempts && iRetryAttempt > 0) throw ioex;

                bExit = false;
                iRetryAttempt = 0;

                while (!bExit && iRetryAttempt < iRetryAttempts)
                {
                    try
                    {
                        ser = new System.Xml.Serialization.XmlSerializer(typeof(ConfigurationDefinition));
                        // Opening with append false truncates the target at once, so the file
                        // holds no settings until the transform stage writes and closes it.
                        tw = new StreamWriter(sFileName, false);
                        bExit = true;
                    }
                    catch (IOException ioe)
                    {
                        iRetryAttempt++;
                        log.Debug("Attempt to write configuration definition failed (1). Retrying.. Attempt: " + iRetryAttempt.ToString());
                        System.Threading.Thread.Sleep(500);
                        ioex = ioe;
                    }
                }
                if (iRetryAttempt == iRetryAttempts && iRetryAttempt > 0) throw ioex;

                // Config is serialized into memory first, so the transform reads one complete XML
                // string.
                StringWriter sw = new StringWriter();
                string xmlOut = null;
                bExit = false;
                iRetryAttempt = 0;

                while (!bExit && iRetryAttempt < iRetryAttempts)
                {
                    try
                    {
                        ser.Serialize(sw, Config);
                        sw.Flush();
                        xmlOut = sw.ToString();
                        sw.Close();
                        bExit = true;
                    }
                    catch (IOException ioe)
                    {
                        iRetryAttempt++;
                        log.Debug("Attempt to write configuration definition failed (2). Retrying.. Attempt: " + iRetryAttempt.ToString());
                        System.Threading.Thread.Sleep(500);
                        ioex = ioe;
                    }
                }
                if (iRetryAttempt == iRetryAttempts && iRetryAttempt > 0) throw ioex;

                bExit = false;
                iRetryAttempt = 0;
                
                while (!bExit && iRetryAttempt < iRetryAttempts)
                {
                    try
                    {
                        // Case-insensitive check: 'paths' picks Paths.xslt and any other type
                        // picks Data.xslt.
                        if (sFileType.ToLower() == "paths")
                        {
                            TransformXSL(xmlOut, GetStyleSheet("Paths.xslt"), tw);
                        }
                        else
                        {
                            TransformXSL(xmlOut, GetStyleSheet("Data.xslt"), tw);
                        }
                        // Closing the writer flushes the transformed output to disk and releases
                        // the file.
                        tw.Close();
                        ser = null;
                        tw = null;
                        bExit = true;
                    }
                    catch (IOException ioe)
                    {
                        iRetryAttempt++;
                        log.Debug("Attempt to write configuration definition failed (3). Retrying.. Attempt: " + iRetryAttempt.ToString());
                        System.Threading.Thread.Sleep(500);
                        ioex = ioe;
                    }
                }
                if (iRetryAttempt == iRetryAttempts && iRetryAttempt > 0) throw ioex;

            }
            catch (Exception e)
            {
                log.Error("Error saving configuration" + e.InnerException + " " + e.Message + " " + e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Parses the serialized XML into an XPathDocument and applies the stylesheet with no
        /// arguments, writing into twOut; the caller closes the writer.
        /// </summary>
        private static void TransformXSL(string sXML, XslCompiledTransform xslt, System.IO.TextWriter twOut)
        {
            XPathDocument doc = new XPathDocument(new XmlTextReader(new StringReader(sXML)));
            xslt.Transform(doc, null, twOut);
        }

        /// <summary>
        /// Compiles an embedded stylesheet whose resource name is the executing assembly's name
        /// plus the identifier, so 'Paths.xslt' in an assembly called A resolves to 'A.Paths.xslt';
        /// the stylesheet is compiled afresh on every call.
        /// </summary>
        private static XslCompiledTransform GetStyleSheet(string sIdentifier)
        {

            XslCompiledTransform xslt = new XslCompiledTransform();
            XmlReader docreader;
            string sMapSourceName = string.Empty;
            sMapSourceName = Assembly.GetExecutingAssembly().GetName().Name + "." + sIdentifier;
            docreader = new XmlTextReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(sMapSourceName));
            xslt.Load(docreader);
            return xslt;
        }

        /// <summary>
        /// Returns the text of /MapSpur/DefaultLanguage from the root map source, or an empty
        /// string when the file is missing, the node is absent or empty, or reading fails; errors
        /// are logged and swallowed, so a bad file does not stop the load.
        /// </summary>
        private static string GetDefaultLanguage(string sourceConfigPath)
        {
            string defaultLang = "";
            if (!File.Exists(sourceConfigPath))
            {
                return defaultLang;
            }
            XmlDocument source = new XmlDocument();
            // Neither the document nor the reader resolves external resources.
            source.XmlResolver = null;
            try
            {
                XmlReaderSettings readerSetting = new XmlReaderSettings();
                readerSetting.XmlResolver = null;
                using (XmlReader sourceRdr = XmlReader.Create(sourceConfigPath, readerSetting))
                {
                    source.Load(sourceRdr);
                }
                XmlNode nodeDefaultLang = source.SelectSingleNode("/MapSpur/DefaultLanguage");
                if (nodeDefaultLang != null && !String.IsNullOrEmpty(nodeDefaultLang.InnerText))
                {
                    defaultLang = nodeDefaultLang.InnerText;
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error while fetching default language from {0}. Ignoring.\r\n{1}", sourceConfigPath, ex.Message);
            }
            return defaultLang;
        }

        /// <summary>
        /// Reads the whole file as text and parses it; a missing file is logged as fatal but yields
        /// an empty document instead of throwing, while malformed XML throws from LoadXml.
        /// </summary>
        private static XmlDocument LoadRootMapSource(string sourceConfigPath)
        {
            XmlDocument source = new XmlDocument();
            string xmlString = null;
            if (System.IO.File.Exists(sourceConfigPath))
            {
                using (StreamReader sr = System.IO.File.OpenText(sourceConfigPath))
                {
                    xmlString = sr.ReadToEnd();
                }
                source.LoadXml(xmlString);
            }
            else
            {
                log.FatalFormat("Cannot find WebService source file: {0}", sourceConfigPath);
            }
            return source;
        }

        /// <summary>
        /// Load the configuration from the configuration files
        /// </summary>
        public static void LoadConfiguration()
        {
            log.InfoFormat("Loading local configuration: {0}", ConfigFile);

            try
            {
                // Order matters: GetConfigFilePaths fills _sPathsFile and _sDataFile, which the
                // two loads read, and the merge needs both results.
                GetConfigFilePaths();                     //Read the configuration file and shows the name of the path and data file
                Paths = LoadConfigFile(_sPathsFile, Paths);    //Load the paths file
                Data = LoadConfigFile(_sDataFile, Data);       //Load the data file
                Config = MergeConfigs(Data, Paths);       //Merge the Paths and Data files

                log.Debug("Internal RootPath: " + Config.RootPath);
                log.Debug("Internal RootPath: " + Config.RootPath);
                // RootPath comes from the paths file; a missing folder aborts the load through the
                // catch below.
                if (!Directory.Exists(Config.RootPath))
                {
                    throw new Exception("Root path doesn't exist:" + Config.RootPath);
                }
                // Replaced before the source is read, so a failure after this point leaves an
                // empty collection.
                Workspaces = new WorkspacesCollection();

                string sourceConfigPath = Config.GetRootMapSourcePath();
                // An absent source file gives an empty document here, and LoadUp then receives it.
                Source = LoadRootMapSource(sourceConfigPath);
                // load workspace settings
                Workspaces.LoadUp(Source);
                // load language from sources transform and overrides, but not from worspaces
                Languages = new Obridor.Languages.Core.LanguagesCollection(Config.GetDataTransformsFolderPath(), sourceConfigPath);

                // Read separately from the same file; a failure here is ignored and leaves an
                // empty default.
                Config.DefaultLanguage = GetDefaultLanguage(sourceConfigPath);

                // Whole seconds since the Unix epoch in UTC, truncated to int; a load 90.7 seconds
                // past the epoch stores 90.
                _timestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

            }

            catch (Exception ex)
            {
                // Same failure handling as the remote load: log, unload the AppDomain, rethrow.
                log.Fatal("An error occurred while attempting to read the configuration", ex);
                HttpRuntime.UnloadAppDomain();
                throw;
            }

        }

        /// <summary>
        /// Rewrites the selectedDataConfig text in the settings file and saves it; nothing is
        /// reloaded, so the new choice takes effect at the next LoadConfiguration. The element must
        /// already exist, since a null node makes the assignment throw, and the name should match a
        /// config entry or the next load cannot find the data file.
        /// </summary>
        public static void SetActiveDataConfig(string sActiveConfig)
        {
            XmlDocument XMLDoc = new XmlDocument();
            XMLDoc.Load(App.ConfigFile);
            XMLDoc.SelectSingleNode("/Settings/selectedDataConfig").InnerText = sActiveConfig;
            XMLDoc.Save(App.ConfigFile);
        }

        /// <summary>
        /// Copies a data file into a new folder named after the configuration under sDataRoot and
        /// registers it under /Settings/data as a config element with name and path attributes;
        /// root R, name N and file F.xml give R\N\F.xml. sDataRoot must already be set by a load,
        /// and File.Copy throws when the target exists, before the settings file is touched.
        /// </summary>
        public static void AddNewDataConfig(string sFileToCopy, string sNewConfigurationName)
        {
            try
            {
                System.IO.Directory.CreateDirectory(App.sDataRoot + "\\" + sNewConfigurationName);
                System.IO.File.Copy(sFileToCopy, App.sDataRoot + "\\" + sNewConfigurationName + "\\" + System.IO.Path.GetFileName(sFileToCopy));

                XmlDocument settings = new XmlDocument();
                settings.Load(App.ConfigFile);
                XmlElement config = settings.CreateElement("config");
                XmlAttribute configName = settings.CreateAttribute("name");
                configName.Value = sNewConfigurationName;
                XmlAttribute configPath = settings.CreateAttribute("path");
                configPath.Value = App.sDataRoot + "\\" + sNewConfigurationName + "\\" + System.IO.Path.GetFileName(sFileToCopy);
                config.Attributes.Append(configName);
                config.Attributes.Append(configPath);
                // The new entry's name attribute is what GetConfigFilePaths later matches against
                // selectedDataConfig.
                settings.SelectSingleNode("/Settings/data").AppendChild(config);
                settings.Save(App.ConfigFile);
            }
            catch (Exception e)
            {
                log.Error("Error adding new Data configuration" + e.InnerException + " " + e.Message + " " + e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Deserializes one file into a new definition; the incoming config argument is only a
        /// variable to assign, and its previous value is discarded. LastModified takes the file's
        /// UTC write time and LastLoaded the current UTC time.
        /// </summary>
        private static ConfigurationDefinition LoadConfigFile(string sFileName, ConfigurationDefinition config)
        {
            try
            {
                log.Debug("Loading configuration file: " + sFileName);
                XmlSerializer ser = new XmlSerializer(typeof(ConfigurationDefinition));
                using (FileStream fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read))
                {
                    config = (ConfigurationDefinition)ser.Deserialize(fs);
                }
            }
            catch (Exception ex)
            {
                log.DebugFormat("Error loading configuration file: \n {0}\n{1}\n{2}", ex.InnerException, ex.Message, ex.StackTrace);
                throw;
            }
            FileInfo info = new FileInfo(sFileName);
            config.LastModified = info.LastWriteTimeUtc;
            config.LastLoaded = DateTime.UtcNow;

            return config;
        }

        /// <summary>
        /// Starts from the data definition and overwrites each listed setting with the value from
        /// the paths definition; the returned object is data itself, changed in place, so Data and
        /// Config refer to the same instance afterwards. Every nested section used here must be
        /// non-null in both definitions or the copy throws, and settings not listed keep their
        /// data-file values.
        /// </summary>
        private static ConfigurationDefinition MergeConfigs(ConfigurationDefinition data, ConfigurationDefinition paths)
        {
            log.Debug("MergeConfigs: creating new configuration definition");
            ConfigurationDefinition config = new ConfigurationDefinition();
            log.Debug("MergeConfigs: merging Data and Paths settings");
            config = data;
            config.RootPath = paths.RootPath;
            config.ActiveDirectory.CacheDuration = paths.ActiveDirectory.CacheDuration;
            config.ActiveDirectory.CacheEnabled = paths.ActiveDirectory.CacheEnabled;
            config.ActiveDirectory.QueryAgainstDomain = paths.ActiveDirectory.QueryAgainstDomain;
            config.ActiveDirectory.ShortTermCacheDuration = paths.ActiveDirectory.ShortTermCacheDuration;
            config.AddressSearch.URI = paths.AddressSearch.URI;
            config.ObridorServices.URI = paths.ObridorServices.URI;
            config.ObridorServices.Username = paths.ObridorServices.Username;
            config.ObridorServices.Password = paths.ObridorServices.Password;
            config.CatalogueService.URI = paths.CatalogueService.URI;
            config.CatalogueService.CSWUsername = paths.CatalogueService.CSWUsername;
            config.CatalogueService.CSWPassword = paths.CatalogueService.CSWPassword;
            config.CatalogueService.CacheInterval = paths.CatalogueService.CacheInterval;
            config.CatalogueService.LinkFormat = paths.CatalogueService.LinkFormat;
            config.CatalogueService.LinkUsername = paths.CatalogueService.LinkUsername;
            config.CatalogueService.LinkPassword = paths.CatalogueService.LinkPassword;
            config.CatalogueService.LocalProxy = paths.CatalogueService.LocalProxy;
            config.CatalogueService.SigninPath = paths.CatalogueService.SigninPath;
            config.EmailServer.EnableSSL = paths.EmailServer.EnableSSL;
            config.EmailServer.Host = paths.EmailServer.Host;
            config.EmailServer.Username = paths.EmailServer.Username;
            config.EmailServer.Password = paths.EmailServer.Password;
            config.EmailServer.Port = paths.EmailServer.Port;
            config.External.GdalData = paths.External.GdalData;
            config.External.ProjLib = paths.External.ProjLib;
            config.External.OgrPath = paths.External.OgrPath;
            config.External.GdalCore = paths.External.GdalCore;
            config.External.PythonPath = paths.External.PythonPath;
            config.External.ShpTree = paths.External.ShpTree;
            config.External.Wkhtmltopdf = paths.External.Wkhtmltopdf;
            config.FeatureServer.URL = paths.FeatureServer.URL;
            config.FeatureServer.Path = paths.FeatureServer.Path;
            config.Languages.BaseLanguageFile = paths.Languages.BaseLanguageFile;
            config.Languages.XSLFile = paths.Languages.XSLFile;
            config.MapEditor.MapDefinitionFile = paths.MapEditor.MapDefinitionFile;
            config.MapEditor.ScintillaDefinitionsPath = paths.MapEditor.ScintillaDefinitionsPath;
            config.MapEditor.SnippetDefinitionPath = paths.MapEditor.SnippetDefinitionPath;
            config.MapProxy.PythonExecutablePath = paths.MapProxy.PythonExecutablePath;
            config.MapProxy.ConfigurationScriptPath = paths.MapProxy.ConfigurationScriptPath;
            config.MapProxy.DefaultTilePath = paths.MapProxy.DefaultTilePath;
            config.MapServer.ImagePath = paths.MapServer.ImagePath;
            config.MapServer.TemplatesPath = paths.MapServer.TemplatesPath;
            config.MapServer.URL = paths.MapServer.URL;
            config.MapServer.Version = paths.MapServer.Version;
            config.OwsEditor.SldSnippetDefinitionPath = paths.OwsEditor.SldSnippetDefinitionPath;
            config.OwsEditor.SldScintillaDefinitionsPath = paths.OwsEditor.SldScintillaDefinitionsPath;
            config.PDF.URI = paths.PDF.URI;
            config.PDF.CustomFolder = paths.PDF.CustomFolder;
            config.MyAlerts.enabled = paths.MyAlerts.enabled;
            config.MyAlertsService.enabled = paths.MyAlertsService.enabled;
            config.MyAlertsService.AppPath = paths.MyAlertsService.AppPath;
            config.MyAlertsService.Debug.enabled = paths.MyAlertsService.Debug.enabled;
            config.MyAlertsService.Debug.CacheFile = paths.MyAlertsService.Debug.CacheFile;
            config.MyAlertsService.Debug.SnapFile = paths.MyAlertsService.Debug.SnapFile;
            config.MyAlertsService.ServicePath = paths.MyAlertsService.ServicePath;
            config.MyAlertsService.TransactionWebServiceURL = paths.MyAlertsService.TransactionWebServiceURL;
            config.MyAlertsService.UserManagerWebServiceURL = paths.MyAlertsService.UserManagerWebServiceURL;
            config.MyAlertsService.UsersWebServiceURL = paths.MyAlertsService.UsersWebServiceURL;
            config.Web.URL = paths.Web.URL;
            config.Web.AutoRefresh = paths.Web.AutoRefresh;
            config.Web.RefreshAfter = paths.Web.RefreshAfter;
            config.WebService.Map.ImagePath = paths.WebService.Map.ImagePath;
            config.WebService.Map.ImageURL = paths.WebService.Map.ImageURL;
            config.WebService.RSSXSL = paths.WebService.RSSXSL;
            config.WebService.URL = paths.WebService.URL;
            config.WebService.MetadataWebServiceURL = paths.WebService.MetadataWebServiceURL;
            config.WebService.WebStudioURL = paths.WebService.WebStudioURL;
            config.Workflow.ConsoleAppPath = paths.Workflow.ConsoleAppPath;
            config.Workflow.DynamicDataSourcePath = paths.Workflow.DynamicDataSourcePath;
            config.Workflow.SyncAppPath = paths.Workflow.SyncAppPath;
            config.WPS.URI = paths.WPS.URI;
            config.WPS.Username = paths.WPS.Username;
            config.WPS.Password = paths.WPS.Password;
            // LastModified becomes the latest of the settings file, data file and paths file write
            // times: with 09:00, 10:00 and 08:00 it is 10:00.
            FileInfo info = new FileInfo(ConfigFile);
            DateTime[] dates = new DateTime[3] { info.LastWriteTimeUtc, data.LastModified, paths.LastModified };
            config.LastModified = dates.OrderByDescending(i => i).First();
            config.LastLoaded = DateTime.UtcNow;
            return config;
        }

        /// <summary>
        /// Reads the settings file named by ConfigFile and fills the shared fields in dependency
        /// order: paths file, selected configuration name, the data file chosen by that name, data
        /// root, then the list of all configuration names. Each missing element or attribute is
        /// caught, logged as fatal and rethrown as an Exception naming the XPath that failed;
        /// fields set before the failing step keep their new values.
        /// </summary>
        private static void GetConfigFilePaths()
        {
            try
            {
                using (FileStream fs = new FileStream(ConfigFile, FileMode.Open, FileAccess.Read))
                {
                    // get all paths and filenames
                    XmlDocument XMLdoc = new XmlDocument();
                    XMLdoc.Load(fs);

                    try
                    {
                        _sPathsFile = XMLdoc.SelectSingleNode("Settings/paths").Attributes["file"].Value;
                    }
                    catch (Exception ex)
                    {
                        string notreadingpaths = string.Format("Unable to read \"Settings/paths\" from \"{0}\"", ConfigFile);
                        log.Fatal(notreadingpaths, ex);
                        throw new Exception(notreadingpaths, ex);
                    }
                    log.Debug("Paths file set to " + _sPathsFile);

                    try
                    {
                        sActiveSetting = XMLdoc.SelectSingleNode("Settings/selectedDataConfig").InnerText;
                    }
                    catch (Exception ex)
                    {
                        string notreadingsettings = string.Format("Unable to read \"Settings/selectedDataConfig\" from \"{0}\"", ConfigFile);
                        log.Fatal(notreadingsettings, ex);
                        throw new Exception(notreadingsettings, ex);
                    }
                    log.Debug("Active setting is " + sActiveSetting);

                    try
                    {
                        // Picks the config entry whose name attribute equals the selected name;
                        // with selectedDataConfig 'Live', the path attribute of
                        // config[@name='Live'] becomes _sDataFile.
                        _sDataFile = XMLdoc.SelectSingleNode("Settings/data/config[@name='" + sActiveSetting + "']").Attributes["path"].Value;
                    }
                    catch (Exception ex)
                    {
                        string notreadingdata = string.Format("Unable to read \"Settings/data/config[@name='{0}']\" from \"{1}\"", sActiveSetting, ConfigFile);
                        log.Fatal(notreadingdata, ex);
                        throw new Exception(notreadingdata, ex);
                    }
                    log.Debug("Data file is " + _sDataFile);

                    try
                    {
                        sDataRoot = XMLdoc.SelectSingleNode("Settings/data").Attributes["root"].Value;
                    }
                    catch (Exception ex)
                    {
                        string notreadingdataroot = string.Format("Unable to read \"Settings/data\" from \"{0}\"", ConfigFile);
                        log.Fatal(notreadingdataroot, ex);
                        throw new Exception(notreadingdataroot, ex);
                    }
                    log.Info("Data root set to " + sDataRoot);

                    sDataList = GetDataList(XMLdoc);
                    log.Debug("Data list loaded");
                }
            }
            catch (Exception ex)
            {
                log.Error("Error getting configuration settings. " + ex.InnerException + " " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Collects the name attribute of every config element anywhere below Settings/data, nested
        /// ones included, in document order; an element without a name attribute makes Value throw.
        /// </summary>
        private static string[] GetDataList(XmlDocument XMLdoc)
        {
            ArrayList dataList = new ArrayList();
            foreach (XmlNode dataConfig in XMLdoc.SelectNodes("Settings/data//config"))
            {
                dataList.Add(dataConfig.Attributes["name"].Value);
            }
            return (string[])dataList.ToArray(typeof(string));
        }

        #endregion

        #region static getters/setters
        public static string CurrentWorkspaceName
        {
            get { return _CurrentWorkspaceName; }
        }

        /// <summary>
        /// Lazily reads the iShare.config app setting and caches it; only an empty cache triggers a
        /// read, and a missing setting throws from StartsWith, is logged as fatal and is rethrown.
        /// </summary>
        public static String ConfigFile
        {
            get
            {
                if (string.IsNullOrEmpty(_configFile))
                {
                    try
                    {
                        _configFile = ConfigurationManager.AppSettings["iShare.config"];
                        if (_configFile.StartsWith("http") && !_configFile.EndsWith("/"))
                        {
                            // A value beginning with http gets a trailing '/', so page names
                            // appended elsewhere, such as IntGetData.aspx or admin.ashx, form a
                            // path beneath it rather than joining its last segment.
                            _configFile += "/"; // can't cope without terminating /
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Fatal("Configuration file load error:"+ex.Source, ex);
                        throw;
                    }
                }
                return _configFile;
            }
        }

        #endregion
    }
}
