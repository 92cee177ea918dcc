using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Net;
using Obridor.Shared.MapSource.Layers;
using log4net;
using System.Security.Principal;
using Obridor.Shared.Core;
using Obridor.Languages.Core;
using Obridor.Shared.Config;

namespace Obridor.Shared.MapSource 
{
   /// <summary>
   /// Collection for containing MapSourceDefinitionsCollections.
   /// </summary>
   public class MapSourcesCollection : CollectionBase
   {
      private static readonly ILog log = LogManager.GetLogger("MapSource");
      private static readonly HighResolutionTimer timer = new HighResolutionTimer();

      #region Properties

      //all MapSourceConfigs, including those in the LogFault and Base MapSources collections

      /// <summary>
      /// Cache of all the MapSource configurations that have been instantiated since this 
      /// instance of the collection. The key is the mapSourceName and the value 
      /// is the corresponding MapSourceConfig object, giving access to the layers collection
      /// and the raw xml documentation of the map source
      /// </summary>
      private System.Collections.Hashtable _allMapSourceConfigs = new System.Collections.Hashtable();
      /// <summary>
      /// Provide read-only access to the collection of mapsource configurations
      /// </summary>
      public System.Collections.Hashtable AllMapSourceConfigs
      {
         get { return _allMapSourceConfigs; }
      }

      /// <summary>
      /// Cache of MyMaps MapSources, these are the MapSources as configured in the root app cnfig with the modified flag
      /// set for the currentlyu logged in user.
      /// </summary>
      private Dictionary<string, MapSourceDefinition> _myMapsMapSources = new Dictionary<string,MapSourceDefinition>(StringComparer.InvariantCultureIgnoreCase);
      
      /// <summary>
      /// Expose readonly collection of the MyMaps MapSources for viewmaps
      /// </summary>
      public Dictionary<string, MapSourceDefinition> MyMapsMapSources
      {
          get { return _myMapsMapSources; }
      }

      /// <summary>
      /// Collection of XMLNodes that represent the containing xml document of the MapSource
      /// </summary>
      private XmlDocument _configXmlDoc = null;
      /// <summary>
      /// The containing document of the application config.
      /// </summary>
      public XmlDocument ConfigXmlDoc
      {
         get
         {
            // The document is loaded once and then cached. Later reads, including the one in
            // LoadMapSourcesCollection, return the same instance until the collection is rebuilt.
            if (_configXmlDoc != null)
               return _configXmlDoc;
            
            _configXmlDoc = new XmlDocument();
            try
            {
               // Check if we are using a web config
               if (appConfig.IndexOf("http") >= 0)
               {
                  _configXmlDoc = getXml(appConfig);
               }
               else
               {
                  _configXmlDoc = new XmlDocument();
                  // FileShare.Read lets other readers open the file while it is loaded.
                  FileStream fs = File.Open(appConfig, FileMode.Open, FileAccess.Read, FileShare.Read);
                  XmlReader rdr = XmlReader.Create(fs);
                  _configXmlDoc.Load(rdr);
                  fs.Close();
               }
            }
            catch (Exception ex)
            {
               // Load failures from either branch are wrapped with the config location, so the
               // caller can tell which file failed.
               throw new MapSourceException("MapSourcesCollection : Error with the loading of the root application config:"+appConfig + Environment.NewLine + ex.Message, ex);
            }

            return _configXmlDoc;
         }
      }

      /// <summary>
      /// The location of the app config file (or web location)
      /// </summary>
      public string appConfig
      {
         get; private set;
      }

      /// <summary>
      /// Collection of XmlNode objects under the My Map Sources section of the mapSource.config file
      /// </summary>
      private XmlNode _mapSourcesRoot;
      /// <summary>
      /// Collection of XmlNode objects under the Log Fault Map Sources section of the mapSource.config file
      /// </summary>
      private XmlNode _logFaultRoot;
      /// <summary>
      /// The Base Map Sources section of the mapSource.config file
      /// </summary>
      private XmlNode _baseMapRoot;
      /// <summary>
      /// Roles defined in the root application config file
      /// </summary>
      private XmlNode _rolesRoot;
      private XmlNode _mySourcesNode;
      private MapSourceDefinition[] _myHouses;
      private ArrayList _logFaultMapSources;
      private ArrayList _baseMapMapSources;
      private ArrayList _roles;
      private string _mySourcesName;
      private string _defaultMyHouseName;
      private bool _isIterative = false;
      private MapSourceConfig _mySourcesMapSource=null;
      /// <summary>
      /// The mapsources available as My Houses
      /// </summary>
      public MapSourceDefinition[] MyHouses 
      { 
         get { return _myHouses; } 
         set { _myHouses = value; }
      }
      public ArrayList LogFaultMapSources { get { return _logFaultMapSources; } }
      public ArrayList BaseMapMapSources { get { return _baseMapMapSources; } }
      public ArrayList Roles { get { return _roles; } }
      /// <summary>
      /// The filename to save the list of Mapsources in
      /// </summary>
      public string MySourcesName { get { return _mySourcesName; } set { _mySourcesName = value; } }
      public string DefaultMyHouseName { get { return _defaultMyHouseName; } set { _defaultMyHouseName = value; } }
      #endregion

      /// <summary>
      /// Loads all mapsource configurations and returns true if
      /// any of them contain the role specified otherwise false.
      /// </summary>
      /// <param name="sRoleName">Role Name</param>
      /// <returns></returns>
      public bool RoleIsInUse(string sRoleName)
      {
         bool bRoleIsUsed = false;
         // Only configs cached by earlier loads are examined. Call a load method first or the
         // answer is always false.
         foreach (string mapName in _allMapSourceConfigs.Keys)
         {
            MapSourceConfig msConfig = (MapSourceConfig) _allMapSourceConfigs[mapName];
            BaseLayersCollection layersCollection = msConfig.Layers();

            if (msConfig.HasRoles())
            {
               foreach (string role in msConfig.Roles) 
               {
                  // The role match here is case-sensitive, while RemoveRole matches layer roles
                  // ignoring case.
                  if (role == sRoleName)
                  {
                     bRoleIsUsed = true;
                     break;
                  }
               }

               if (bRoleIsUsed)
                  break;
            }

            if (!bRoleIsUsed && layersCollection.HasRoles())
            {
               foreach (BaseLayerDefinition layerDefinition in msConfig.Layers())
               {
                  if (layerDefinition.LayerRoles.Exists(sRoleName))
                  {
                     bRoleIsUsed = true;
                     break;
                  }
               }

               if (bRoleIsUsed)
                  break;
            }
         }

         return bRoleIsUsed;
      }

      /// <summary>
      /// Save any mapsources that have roles at mapsource or layer level, but have no role node
      /// </summary>
      public void SaveAllMapSourcesWithRoles()
      {
         foreach (string mapName in _allMapSourceConfigs.Keys)
         {
            MapSourceConfig msConfig = (MapSourceConfig) _allMapSourceConfigs[mapName];
            // Only configs that report a roles root node are saved. All others are left untouched.
            if (msConfig.HasRolesRootNode()) 
            {
                msConfig.Save();
            }
         }
      }


      /// <summary>
      /// Gets an xml document from a specified file.
      /// </summary>
      /// <param name="sourceFile">Location of an xml file</param>
      /// <returns>An XmlDocument</returns>
      private XmlDocument getXml(string sourceFile)
      {
         // DTD processing is turned off before Load so that a remote document cannot pull in a
         // DTD.
         XmlTextReader reader = new XmlTextReader(WebRequest.Create(sourceFile).GetResponse().GetResponseStream());
         reader.DtdProcessing = DtdProcessing.Prohibit;
         XmlDocument xmlDoc = new XmlDocument();
         xmlDoc.Load(reader);
         return xmlDoc;
      }

      public MapSourcesCollection(string appConfigFile)
      {
          // sometimes we need to make reference to a particular alternative app config file
          appConfig = appConfigFile;
      }

    /// <summary>
    /// Creates the mapsources collection and specifies whether iterative mapsources are to be used or not.
    /// </summary>
    /// <param name="isIterative"></param>
      public MapSourcesCollection(bool isIterative)
      {
          _isIterative = isIterative;
      }
      public MapSourcesCollection()
      {
          LoadMapSourcesCollection(string.Empty);
      }

      public MapSourcesCollection(string credentials, bool sDummy)
      {
          LoadMapSourcesCollection(new AuthenticatedUser(credentials));

      }

      public MapSourcesCollection(AuthenticatedUser user)
      {
          LoadMapSourcesCollection(user);
      }

    /// <summary>
    /// Save any changed information
    /// </summary>
      public void Save()
      {
          // Save writes nothing when the config came from a web location or the file has since
          // gone away. It also writes nothing when the document was never loaded.
          if (_configXmlDoc != null && File.Exists(appConfig))
          {
              // Rebuilds the Languages section before writing, so any hand edits to that section
              // are replaced.
              UpdateLanguages(_configXmlDoc);

              _configXmlDoc.Save(appConfig);
              if (_mySourcesMapSource != null)
              {
                  _mySourcesMapSource.Save();
              }
          }
      }


      public void SaveAs(string fileName) {
          if (_configXmlDoc != null && File.Exists(appConfig))
          {
              // Unlike Save, this does not rebuild the Languages section. It still requires the
              // original appConfig file to exist.
              _configXmlDoc.Save(fileName);
              if (_mySourcesMapSource != null)
              {
                  _mySourcesMapSource.Save();
              }
          }
      }

      private XmlDocument UpdateLanguages(XmlDocument doc)
      {
          var sb = new StringBuilder();
          // The language files are read from beside the root map source (LanguagesCollection).
          string folder = Path.GetDirectoryName(App.Config.GetRootMapSourcePath()).ToLowerInvariant();
          foreach (LanguageInstance language in App.Languages)
          {
              if (String.IsNullOrEmpty(language.OverrideFilename) || String.IsNullOrEmpty(language.Name))
              {
                  log.Warn("Could not add the language as the override filename or name are empty");
              }
              else
              {
                  // Both paths are lowercased, so the folder check ignores letter case. The test
                  // is a plain prefix match on the full path.
                  string filePath = Path.GetFullPath(language.OverrideFilename).ToLowerInvariant();
                  if (!filePath.StartsWith(folder))
                  {
                      log.WarnFormat("Could not add language '{0}' as the override file is not in the source root directory {1}", filePath, folder);
                  }
                  else
                  {
                      log.DebugFormat("Adding language '{0}' with override file '{1}'", language.Name, language.OverrideFilename);
                      // Names are inserted as raw text into InnerXml, so characters such as '<' or
                      // '&' in a name change the XML or make the assignment throw.
                      sb.Append(String.Format("<Language><LanguageDefinition>{0}</LanguageDefinition><DisplayName>{1}</DisplayName></Language>",Path.GetFileNameWithoutExtension(language.OverrideFilename), language.Name));
                  }
              }
          }
          // Throws if the document has no /MapSpur/Languages element, because SelectSingleNode
          // returns null.
          doc.SelectSingleNode("/MapSpur/Languages").InnerXml = sb.ToString();
          return doc;
      }


      public void LoadMapSourcesCollection()
      {
          LoadMapSourcesCollection(string.Empty);
      }
      public void LoadMapSourcesCollection(string credentials)
      {
          AuthenticatedUser user = new AuthenticatedUser(credentials);
          LoadMapSourcesCollection(user);
      }

      /// <summary>
      /// This method loads a mapsource collection from the root config file using the optional credentials
      /// The user could be anonymous or homed somewhere in a hierarchy and may have access to all or just a 
      /// subset of the mapsources in the root config file. Some mapsources will not contain roles (which are role
      /// requirement sets that must be fulfilled for the user to view the mapsource). In this case the mapsource is assumed
      /// to be viewable by that user.
      /// </summary>
      /// <param name="user">Authenticated user</param>
      public void LoadMapSourcesCollection(AuthenticatedUser user)
      {

         timer.Start();

        // Null or empty credentials count as an anonymous user for logging.
        if (user == null || string.IsNullOrEmpty(user.Credentials)) {
            log.Debug("LoadMapSourcesCollection: anonymous.");
        } else {
            log.DebugFormat("LoadMapSourcesCollection using credentials: {0}", user.Credentials);
        }

        // Falls back to the application's root config path when no file was given to the
        // constructor.
        if (string.IsNullOrEmpty(appConfig))
        {
            appConfig = App.Config.GetRootMapSourcePath();
        }

         // The side lists are recreated and the base list from Add is cleared on each load.
         InnerList.Clear();
         _myMapsMapSources.Clear();
         _logFaultMapSources = new ArrayList();
         _baseMapMapSources = new ArrayList();
         _roles = new ArrayList();
         _configXmlDoc = this.ConfigXmlDoc;
         bool bFirstLevelMapSourceOk; // flag tells whether or not to proceed according to security.

         XmlNode defaultMyHouse = _configXmlDoc.SelectSingleNode("/MapSpur/DefaultMyHouse");
         if (defaultMyHouse != null)
            DefaultMyHouseName = defaultMyHouse.InnerText;

         // Assumes that if DefaultMyHouse has any attribute, the MySources attribute is among
         // them. Any other attribute alone makes the indexer return null and this line throw.
         if (defaultMyHouse != null && defaultMyHouse.Attributes.Count > 0 && defaultMyHouse.Attributes["MySources"].Value.Length > 0)
         {
            MySourcesName = defaultMyHouse.Attributes["MySources"].InnerText;
            try
            {
                // A security failure leaves MySources unset. LoadMyHouseMapSources then falls back
                // to the single default My House.
                _mySourcesMapSource = new MapSourceConfig(MySourcesName, user);
                // Only the first config loaded under a given name is kept in the cache, so later
                // loads for another user never replace it.
                if (_allMapSourceConfigs[MySourcesName] == null)
                    _allMapSourceConfigs.Add(MySourcesName, _mySourcesMapSource);
            }
            catch (MapSourceSecurityException mse)
            {
                log.WarnFormat("Couldn't load MySources because of security error: {0}", mse.Message);
                _mySourcesMapSource = null;
            }

         }
         else
         {
            _mySourcesMapSource = null;
         }

         try
         {
            XmlElement docEle = _configXmlDoc.DocumentElement;
            // Reuses the defaultMyHouse variable to hold the MapSources section node.
            defaultMyHouse = _configXmlDoc.SelectSingleNode("/MapSpur/MapSources");
            _mapSourcesRoot = defaultMyHouse;
            XmlNodeList mapSourcesInternalList = docEle.SelectNodes("/MapSpur/MapSources/MapSource");

            for (int i = 0; i < mapSourcesInternalList.Count; i++)
            {
               MapSourceDefinition mapSourceDef = new MapSourceDefinition();
               bFirstLevelMapSourceOk = false;
                XmlNodeList mapSourceChildNodes = mapSourcesInternalList.Item(i).ChildNodes;
               foreach (XmlNode node in mapSourceChildNodes)
               {
                  if (node.Name == "MapName")
                  {
                     mapSourceDef.MapName = node.InnerText.Trim();
                     // Just in case the configured MapSource name contains credentials, remove them
                     if (mapSourceDef.MapName.IndexOf(":") > -1)
                     {
                         log.WarnFormat("Invalid mapsource name (contains username and domain). Removing credentials and saving: {0}", mapSourceDef.MapName);
                         mapSourceDef.MapName = mapSourceDef.MapName.Substring(mapSourceDef.MapName.LastIndexOf(":") + 1);
                         
                         // remove credentials and save changes to config
                         node.InnerText = mapSourceDef.MapName;
                         // Saves the whole document straight to appConfig, even when it was loaded
                         // over http.
                         ConfigXmlDoc.Save(appConfig);
                     }
                     MapSourceConfig mapSourceConfig; ;
                     try
                     {
                         mapSourceConfig = new MapSourceConfig(mapSourceDef.MapName, user);
                         bFirstLevelMapSourceOk = true;
                     }
                     catch (MapSourceSecurityException mse)
                     {
                        // not fatal but log it anyway and dont add the mapsource def for this node if user credentials 
                        // lack permissions to read the map source.
                        log.InfoFormat("Unable to load MyMaps MapSource because of security restriction: {0}", mse.Message);
                        // The break leaves the child-node loop with the ok flag still false, so
                        // this map source is not added. Any DisplayName, HelpInfo or IconImage
                        // children after MapName are never read.
                        break;
                     }
                     catch (Exception ex)
                     {
                        log.ErrorFormat("Exception thrown when loading MyMaps MapSource {1} with credentials: {0}. Exception follows:\n{2}", 
                            user.Credentials, mapSourceDef.MapName, ex);
                        break;
                     }

                     if (_allMapSourceConfigs[mapSourceDef.MapName] == null)
                        _allMapSourceConfigs.Add(mapSourceDef.MapName, mapSourceConfig);
                     
                     mapSourceDef.GUID = mapSourceConfig.GUID;
                     // Name is taken from the node text, which is the cleaned name when
                     // credentials were removed above.
                     mapSourceDef.Name = node.InnerText.Trim();
                  }
                  else if (node.Name == "DisplayName")
                     mapSourceDef.DisplayName = node.InnerText.Trim();
                  else if (node.Name == "HelpInfo")
                     mapSourceDef.HelpInfo = node.InnerText.Trim();
                  else if (node.Name == "IconImage")
                     mapSourceDef.IconImage = node.InnerText.Trim();
               }

                // Only the exact text "true", in any letter case, hides a map source. Any other
                // value leaves it visible.
                if (mapSourcesInternalList.Item(i).Attributes["IsHidden"] != null &&
                    mapSourcesInternalList.Item(i).Attributes["IsHidden"].Value.ToLower() == "true"
                    )
                {
                    mapSourceDef.IsHidden = true;
                }

               if (bFirstLevelMapSourceOk)
               {
                  try
                  {
                     Add(mapSourceDef);
                     // The dictionary is case-insensitive. A second MapSource whose name differs
                     // only in case throws, and the throw ends the whole load.
                     _myMapsMapSources.Add(mapSourceDef.MapName, mapSourceDef);
                  }
                  catch (Exception ex)
                  {
                     log.FatalFormat("Exception adding configuration\r\n{0} to internal MyMaps cache", ex.Message);
                     throw;
                  }
               }
            }

            _logFaultRoot = _configXmlDoc.SelectSingleNode("/MapSpur/LogFaultSources");
            XmlNodeList logFaultMapSourcesInternalList = _configXmlDoc.SelectNodes("/MapSpur/LogFaultSources/MapSource");
            for (int i = 0; i < logFaultMapSourcesInternalList.Count; i++)
            {
               MapSourceDefinition mapSourceDef = new MapSourceDefinition();                
               foreach (XmlNode node in logFaultMapSourcesInternalList.Item(i).ChildNodes)
               {
                  switch (node.Name)
                  {
                     case "MapName":
                        mapSourceDef.MapName = node.InnerText.Trim();
                        break;
                     case "DisplayName":
                        mapSourceDef.DisplayName = node.InnerText.Trim();
                        break;
                     case "HelpInfo":
                        mapSourceDef.HelpInfo = node.InnerText.Trim();
                        break;
                     case "IconImage":
                        mapSourceDef.IconImage = node.InnerText.Trim();
                        break;
                  }
               }
               try
               {
                  // Loaded without the user, so here only the document's own security check
                  // decides whether the fault-reporting source is listed. The config object itself
                  // is discarded.
                  new MapSourceConfig(mapSourceDef.MapName);
                  _logFaultMapSources.Add(mapSourceDef);
               }
               catch(MapSourceSecurityException mse)
               {
                  // not fatal but log it anyway and dont add the mapsource def for this node if user credentials 
                  // lack permissions to read the map source
                  log.InfoFormat("Unable to load Logger MapSource {0} due to security restriction: {1}",mapSourceDef.MapName, mse.Message);
               }
            }

            _baseMapRoot = _configXmlDoc.SelectSingleNode("/MapSpur/BaseMapSources");
            if (_baseMapRoot != null)
            {
               XmlNodeList baseMapSourcesInternalList = _configXmlDoc.SelectNodes("/MapSpur/BaseMapSources/BaseMapSource");
               
               for (int i = 0; i < baseMapSourcesInternalList.Count; i++)
               {
                   MapSourceDefinition mapSourceDef = new MapSourceDefinition();
                  try
                  {
                      foreach (XmlNode node in baseMapSourcesInternalList.Item(i).ChildNodes)
                      {
                          if (node.Name == "MapName")
                          {
                              mapSourceDef.MapName = node.InnerText.Trim();
                              mapSourceDef.Name = node.InnerText.Trim();
                              // Any failure, including a security one, drops only this base map.
                              // The catch below only logs it at debug level.
                              MapSourceConfig mapSourceConfig = new MapSourceConfig(mapSourceDef.MapName, user);
                              mapSourceDef.GUID = mapSourceConfig.GUID;
                          }
                          else if (node.Name == "DisplayName")
                             mapSourceDef.DisplayName = node.InnerText.Trim();
                      }
                      _baseMapMapSources.Add(mapSourceDef);
                  }
                  catch
                  {
                      log.DebugFormat("{0} baseMapSource not added", mapSourceDef.Name);
                  }
               }
            }


            try
            {
               _rolesRoot = _configXmlDoc.SelectSingleNode("/MapSpur/Roles");
               if (_rolesRoot != null)
               {
                  // The path has no leading slash, but it is evaluated from the document node, so
                  // it matches the same elements as "/MapSpur/Roles/Role".
                  XmlNodeList rolesInternalList = _configXmlDoc.SelectNodes("MapSpur/Roles/Role");
                  foreach (XmlNode node in rolesInternalList)
                  {
                     RoleDefinition rd = new RoleDefinition();
                     rd.Load(node);
                     log.DebugFormat("Adding {0} to roles", rd.Name);
                     _roles.Add(rd);
                  }
               }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Problem loading roles: {0}", ex.ToString());
                throw;
            }

            try
            {
                _mySourcesNode = _configXmlDoc.DocumentElement.SelectSingleNode("/MapSpur/DefaultMyHouse");
                // An empty file name makes LoadMyHouseMapSources keep the MySources config already
                // set above.
                LoadMyHouseMapSources(string.Empty, user);
            }
            catch (Exception e)
            {
                log.Error("Problem loading My House section: " + e.ToString());
                throw;
            }

         }
         catch (Exception e)
         {
            // The wrapper message carries the stack trace, and the inner exception passed on is
            // the caught exception's own inner one, so the caught exception's type and message are
            // not kept.
            throw new MapSourceException("LoadMapSourcesCollection error: "+e.StackTrace, e.InnerException);
         }
      }

      public void LoadMyHouseMapSources(string mySourcesFile)
      {
          LoadMyHouseMapSources(mySourcesFile, string.Empty);
      }
      public void LoadMyHouseMapSources(string mySourcesFile, string credentials)
      {
          AuthenticatedUser user = new AuthenticatedUser(credentials);
          LoadMyHouseMapSources(mySourcesFile, user);
      }

    /// <summary>
    /// Loads the MyHouses from the root config file and this method can take a user as optional parameter.
    /// </summary>
    /// <param name="mySourcesFile"></param>
    /// <param name="user"></param>
      public void LoadMyHouseMapSources(string mySourcesFile, AuthenticatedUser user)
      {
         string defaultMyHouseName;
            try
            {
                log.Debug("Getting MySources file");
                //if empty string supplied then use mySources and mySourcesPath from mapsource.config file
                if (!string.IsNullOrEmpty(mySourcesFile))
                {
                    _mySourcesMapSource = getMySources(mySourcesFile);
                }
            }
            catch(Exception e)
            {
                // Log for fault tolerance
                log.Error("Error getting MySources MapSource: " + e.ToString());
            }
         
         if (_mySourcesMapSource != null)
         {
             try
             {
                 log.Debug("MySources MapSource exists");
                 // Sized for every layer, but layers that fail the file check, fail the security
                 // check or have no document leave their slot empty. The array is trimmed to the
                 // filled count below.
                 _myHouses = new MapSourceDefinition[_mySourcesMapSource.Layers().Count];
                 int i = 0;
                 MapSourceDefinition[] trimmedMyHouses;

                 foreach (BaseLayerDefinition layer in _mySourcesMapSource.Layers())
                 {
                     MapSourceDefinition myHouse = new MapSourceDefinition();
                     // HelpInfo on a MySources layer holds the name of the map source it points
                     // to. Layers whose file is missing are skipped without an error.
                     if (layer.HelpInfo != null && CheckMapSourceExists(layer.HelpInfo))
                     {
                         try
                         {
                             MapSourceConfig mapSourceConfig = new MapSourceConfig(layer.HelpInfo, user);
                             if (_allMapSourceConfigs[layer.HelpInfo] == null)
                                 _allMapSourceConfigs.Add(layer.HelpInfo, mapSourceConfig);
                             if (mapSourceConfig.MsXmlDoc != null)
                             {
                                 myHouse.MapName = layer.HelpInfo;
                                 myHouse.DisplayName = layer.Name;
                                 myHouse.IconImage = layer.LegendImageFile;
                                 myHouse.HelpInfo = layer.HelpInfo;
                                 myHouse.GUID = mapSourceConfig.GUID;
                                 _myHouses[i] = myHouse;
                                 i++;

                             }
                         }
                         catch (MapSourceSecurityException mse)
                         {
                             log.InfoFormat("MapSource {0} not loaded due to security restrictions: {1}", layer.HelpInfo, mse.Message);
                         }
                     }
                 }
                 // copy the array at the correct bounds
                 trimmedMyHouses = new MapSourceDefinition[i];
                 for (int ci = 0; ci < i; ci++)
                 {
                     MapSourceDefinition cm = _myHouses[ci];
                     trimmedMyHouses[ci] = cm;
                 }
                 _myHouses = trimmedMyHouses;
            }
             catch (Exception ex)
             {
                 log.ErrorFormat("Failed to set My House MapSources: {0}", ex);
                 // Rethrowing the exception object resets its stack trace to this line.
                 throw ex;
             }
         }
         else
         {
             try
             {
                 log.Debug("MySources MapSource is null!");
                 //no My Houses file, use the default My House supplied as mapsource name
                 _myHouses = new MapSourceDefinition[1];
                 MapSourceDefinition myHouse = new MapSourceDefinition();
                 // Reads DefaultMyHouse from the document. If that element is missing this throws,
                 // and the exception is logged and rethrown.
                 defaultMyHouseName = _defaultMyHouse;
                 myHouse.MapName = _defaultMyHouse;

                 MapSourceConfig mapSourceConfig = new MapSourceConfig(_defaultMyHouse, user);
                 // If there is no document, the entry keeps only MapName and is still stored as
                 // the single My House.
                 if (mapSourceConfig.MsXmlDoc != null)
                 {
                     myHouse.DisplayName = myHouse.MapName;
                     myHouse.IconImage = "";
                     myHouse.HelpInfo = "";
                     myHouse.GUID = mapSourceConfig.GUID;
                 }
                 _myHouses[0] = myHouse;
             }
             catch (Exception e)
             {
                 log.Error("Failed to set My House MapSources: " + e.ToString());
                 throw;
             }
         }
      }

      /// <summary>
      /// A relative path is resolved against the map-sources folder. A name without an extension is
      /// checked as ".xml".
      /// </summary>
      private bool CheckMapSourceExists(string path)
      {
         string fileToLoad;
         if (Path.IsPathRooted(path))
            fileToLoad = path;
         else
            fileToLoad = Path.Combine(App.Config.GetMapSourcesFolderPath(), path);

         if (!Path.HasExtension(fileToLoad)) {
            fileToLoad = Path.ChangeExtension(fileToLoad, "xml");
         }

         return File.Exists(fileToLoad);
      }

      /// <summary>
      /// Gets the mapsource that should be the first one viewed by the GIS application
      /// </summary>
      public MapSourceDefinition DefaultMapSource
      {
         get
         {
            try
            {
               // The name lookup never throws for an unknown name. It returns a new empty
               // definition instead.
               return this[_defaultSource];
            }
            catch (Exception ex)
            {
            throw new MapSourceException("DefaultMapSource : " + _defaultSource, ex);
            }
         }
      }

      public string DefaultSource
      {
         get
         {
            return _defaultSource;
         }
         set
         {
            _defaultSource = value;
         }
      }

      /// <summary>
      /// The name of the default mapsource
      /// </summary>
      private string _defaultSource
      {
         get
         {
            string defaultMapSource = string.Empty;
            try
            {
               // Throws, wrapped, when DefaultMapSource is missing, because Item(0) returns null.
               defaultMapSource = _configXmlDoc.DocumentElement.SelectNodes("/MapSpur/DefaultMapSource").Item(0).InnerText;
               return defaultMapSource;
            }
            catch (Exception ex)
            {
               throw new MapSourceException("DefaultMapSource : " + defaultMapSource, ex);
            }
         }
         set
         {
            try
            {
               XmlNode defaultMapSource = _configXmlDoc.DocumentElement.SelectSingleNode("/MapSpur/DefaultMapSource");
               // The setter does nothing when the element is missing. It does not create one.
               if (defaultMapSource != null) {
                  defaultMapSource.InnerText = value;
               }
            }
            catch (Exception ex)
            {
               throw new MapSourceException("DefaultMapSource : " + value, ex);
            }
         }
      }

      /// <summary>
      /// The actual name of the selected default My House
      /// </summary>
      private string _defaultMyHouse
      {
         get
         {
            string defaultMyHouse = string.Empty;

            try
            {
               defaultMyHouse = _configXmlDoc.DocumentElement.SelectNodes("/MapSpur/DefaultMyHouse").Item(0).InnerText;
               return defaultMyHouse;
            }
            catch (Exception ex)
            {
               throw new MapSourceException("DefaultMyHouse : " + defaultMyHouse, ex);
            }
         }
      }

      /// <summary>
      /// Gets the mapsource for the selected default My House 
      /// </summary>
      public MapSourceDefinition DefaultMyHouse
      {
         get
         {
            try
            {
               return this[_defaultMyHouse];
            }
            catch (Exception ex)
            {
               throw new MapSourceException("DefaultMyHouse : " + _defaultMyHouse, ex);
            }
         }
      }

    private MapSourceConfig getMySources(string sourceName) {
        string tmpSourceName = sourceName;
        MapSourceConfig tmpMapsource = null;
        try {
            // Only an empty name falls back to the MySources attribute. If that attribute is
            // missing, the null reference is caught below and null is returned.
            if (sourceName == "" && _mySourcesNode != null) {
                tmpSourceName = _mySourcesNode.Attributes["MySources"].Value;
                _defaultMyHouseName = _mySourcesNode.InnerText;
            }
            if (!string.IsNullOrEmpty(tmpSourceName)) {
                _mySourcesName = tmpSourceName;
                tmpMapsource = new MapSourceConfig(tmpSourceName);
                if (_allMapSourceConfigs[tmpSourceName] == null)
                    _allMapSourceConfigs.Add(tmpSourceName, tmpMapsource);
            }
        }
        catch (Exception streamEx) {
            // must tolerate the fact that there might be no MySources configured.
            log.Debug("No mySources attribute found in /MapSpur/MyHouseMapSource/", streamEx.InnerException);
        }
        return tmpMapsource;
    }

    private MapSourceConfig getMySources(string sourceName, string sCredentials) {
        string tmpSourceName = sourceName;
        MapSourceConfig tmpMapsource = null;
        try {
            if (sourceName == "" && _mySourcesNode != null) {
                tmpSourceName = _mySourcesNode.Attributes["MySources"].Value;
                _defaultMyHouseName = _mySourcesNode.InnerText;
            }
            if (!string.IsNullOrEmpty(tmpSourceName)) {
                _mySourcesName = tmpSourceName;
                try {
                    // The credentials string is put in front of the source name to form the name
                    // loaded here. Security failures return null.
                    tmpMapsource = new MapSourceConfig(sCredentials + tmpSourceName);
                    if (_allMapSourceConfigs[tmpSourceName] == null)
                        _allMapSourceConfigs.Add(tmpSourceName, tmpMapsource);
                } catch(MapSourceSecurityException) {
                    // Not fatal and already Warned about this.
                }
            }
        } catch (Exception streamEx) {
            // must tolerate the fact that there might be no MySources configured.
            log.Debug("No mySources attribute found in /MapSpur/MyHouseMapSource/", streamEx.InnerException);
        }
        return tmpMapsource;
    }

    /// <summary>
    /// Inserts a new MapSource in the correct position for the My Sources
    /// </summary>
    /// <param name="ms">MapSourde Definition Object</param>
      public void InsertNewMapSource(MapSourceDefinition ms)
      {
         // Does nothing before a load has found the MapSources section. The new entry has no
         // IsHidden attribute, so it loads as visible.
         if (_mapSourcesRoot != null && ms != null)
         {
            XmlElement mapSource = _configXmlDoc.CreateElement("MapSource");
            XmlElement mapName = _configXmlDoc.CreateElement("MapName");
            mapName.InnerText = ms.MapName;
            XmlElement displayName = _configXmlDoc.CreateElement("DisplayName");
            displayName.InnerText = ms.DisplayName;

            mapSource.AppendChild(mapName);
            mapSource.AppendChild(displayName);

            _mapSourcesRoot.AppendChild(mapSource);
         }
      }

      /// <summary>
      /// Insert a new LogFault Map Source
      /// </summary>
      /// <param name="ms">MapSource Definition Object</param>
      public void InsertNewLogFaultMapSource(MapSourceDefinition ms)
      {
         if (_logFaultRoot != null && ms != null)
         {
            XmlElement mapSource = _configXmlDoc.CreateElement("MapSource");
            XmlElement mapName = _configXmlDoc.CreateElement("MapName");
            mapName.InnerText = ms.MapName;
            XmlElement displayName = _configXmlDoc.CreateElement("DisplayName");
            displayName.InnerText = ms.DisplayName;

            mapSource.AppendChild(mapName);
            mapSource.AppendChild(displayName);

            _logFaultRoot.AppendChild(mapSource);
         }
      }

      /// <summary>
      /// Insert a BaseMap Map Source
      /// </summary>
      /// <param name="ms">MapSource Definition Object</param>
      public void InsertNewBaseMapMapSource(MapSourceDefinition ms)
      {
         // Create the BaseMap Root if it does not exist
         if (_baseMapRoot == null)
         {
            // Creates the section when it is missing, unlike the MapSources and fault-reporting
            // inserts, which do nothing without their section.
            XmlElement BaseMapSources = _configXmlDoc.CreateElement("BaseMapSources");
            _configXmlDoc.SelectSingleNode("/MapSpur").AppendChild(BaseMapSources);
            _baseMapRoot = BaseMapSources;
         }

         if (ms != null)
         {
            XmlElement baseMapSource = _configXmlDoc.CreateElement("BaseMapSource");
            XmlElement mapName = _configXmlDoc.CreateElement("MapName");
            mapName.InnerText = ms.MapName;
            XmlElement displayName = _configXmlDoc.CreateElement("DisplayName");
            displayName.InnerText = ms.DisplayName;

            baseMapSource.AppendChild(mapName);
            baseMapSource.AppendChild(displayName);

            _baseMapRoot.AppendChild(baseMapSource);
         }
      }

      /// <summary>
      /// Insert a new Role
      /// </summary>
      public void InsertNewRole(RoleDefinition rd)
      {
         // Create the Root if it does not exist
         if (_rolesRoot == null)
         {
            XmlElement Roles = _configXmlDoc.CreateElement("Roles");
            _configXmlDoc.SelectSingleNode("/MapSpur").AppendChild(Roles);
            _rolesRoot = Roles;
         }

         if (rd != null)
         {
            XmlElement role = _configXmlDoc.CreateElement("Role");
            XmlElement name = _configXmlDoc.CreateElement("Name");
            name.InnerText = rd.Name;
            XmlElement group = _configXmlDoc.CreateElement("Group");
            group.InnerText = rd.Group;

            role.AppendChild(name);
            role.AppendChild(group);

            _rolesRoot.AppendChild(role);
         }
      }

      /// <summary>
      /// Remove a Role
      /// </summary>
      public void RemoveRole(int index)
      {
          string roleName = string.Empty;
         // An index outside the role list returns null from the node list, so nothing is removed.
         // The role name then stays empty for the pass below.
         if (_rolesRoot != null && index!=-1)
         {
             XmlNodeList children = _rolesRoot.SelectNodes("Role");
             if (children[index] != null)
             {
                 roleName = children[index].SelectSingleNode("Name").InnerText;

               _rolesRoot.RemoveChild(children[index]);
             }
          }

         // Remove this role from all mapsources:
         foreach (string mapName in _allMapSourceConfigs.Keys)
         {
            MapSourceConfig msConfig = (MapSourceConfig)_allMapSourceConfigs[mapName];
            if (msConfig.HasRoles())
               msConfig.DeleteRoles(roleName);
            BaseLayersCollection layersCollection = msConfig.Layers();

            if (layersCollection.HasRoles())
            {
               foreach(BaseLayerDefinition layerDefinition in layersCollection )
               {
                  LayerRoleCollection newRoles = new LayerRoleCollection();

                  foreach (LayerRoleDefinition roleDef in layerDefinition.LayerRoles)
                  {
                     // Layer roles are compared ignoring case and the filtered set replaces the
                     // layer's roles, so layers that never had the role are rewritten too.
                     if (!roleDef.Role.Equals(roleName, StringComparison.OrdinalIgnoreCase))
                        newRoles.AddRole(roleDef);
                  }
                  // Set the roles.
                  msConfig.SetLayerRoles(layerDefinition.Name, newRoles);
               }
            }
         }
      }

      /// <summary>
      /// Modify a Role
      /// </summary>
      public void ModifyRole(int index, string sRoleName, string sGroupName)
      {
         if (_rolesRoot != null && index!=-1)
         {
            XmlNodeList children = _rolesRoot.SelectNodes("Role");
                if (children[index] != null)
                {
                    // Throws if the Role has no Name or Group child. InsertNewRole always writes
                    // both.
                    children[index].SelectSingleNode("Name").InnerText = sRoleName;
                    children[index].SelectSingleNode("Group").InnerText = sGroupName;
                }
         }
      }
      /// <summary>
      /// Removes a MapSource from the mapSources.config file and updates the current object in memory
      /// </summary>
      /// <param name="index">The index of the item within the collection to be removed</param>
      public void RemoveMapSource(int index)
      {
         if (_mapSourcesRoot != null && index != -1)
         {
            XmlNodeList children = _mapSourcesRoot.SelectNodes("MapSource");
            // Index counts only MapSource elements, so it matches the file order and not the
            // in-memory list, which leaves out entries the user cannot see.
            if (children[index] != null)
            {
               _mapSourcesRoot.RemoveChild(children[index]);
            }
         }
      }

      /// <summary>
      /// Removes a LogFaultMapSource from the mapSources.config file and updates the current object in memory
      /// </summary>
      /// <param name="index">The index of the item within the collection to be removed</param>
      public void RemoveLogFaultMapSource(int index)
      {
         if (_logFaultRoot != null && index != -1)
         {
            XmlNodeList children = _logFaultRoot.SelectNodes("MapSource");
            if (children[index] != null)
            {
               _logFaultRoot.RemoveChild(children[index]);
            }
         }
      }

      /// <summary>
      /// Removes a BaseMapMapSource from the mapSources.config file and updates the current object in memory
      /// </summary>
      /// <param name="index">The index of the item within the collection to be removed</param>
      public void RemoveBaseMapMapSource(int index)
      {
         if (_baseMapRoot != null && index != -1)
         {
            XmlNodeList children = _baseMapRoot.SelectNodes("BaseMapSource");
            if (children[index] != null)
            {
               _baseMapRoot.RemoveChild(children[index]);
            }
         }
      }
      /// <summary>
      /// Modifies a MapSource in the mapSources.config file and the current object in memory
      /// </summary>
      /// <param name="index">The index of the item within the collection to be changed</param>
      /// <param name="msName">New name of the MapSource</param>
      /// <param name="displayName">New display name of the MapSource</param>
      public void ModifyMapSource(int index, string msName, string displayName)
      {
         if (_mapSourcesRoot != null && index != -1)
         {
            XmlNodeList children = _mapSourcesRoot.SelectNodes("MapSource");
            if (children[index] != null)
            {
               // Throws when MapName or DisplayName is missing. InsertNewMapSource always writes
               // both.
               children[index].SelectSingleNode("MapName").InnerText = msName;
               children[index].SelectSingleNode("DisplayName").InnerText = displayName;
            }
         }
      }
      /// <summary>
      /// Modifies a MapSource in the mapSources.config file and the current object in memory
      /// </summary>
      /// <param name="index">The index of the item within the collection to be changed</param>
      /// <param name="msName">New name of the MapSource</param>
      /// <param name="displayName">New display name of the MapSource</param>
      /// <param name="bIsHidden">visibility of the MapSource in the MyMaps list</param>
      public void ModifyMapSource(int index, string msName, string displayName, bool bIsHidden)
      {
          if (_mapSourcesRoot != null && index != -1)
          {
              XmlNodeList children = _mapSourcesRoot.SelectNodes("MapSource");
              if (children[index] != null)
              {
                  children[index].SelectSingleNode("MapName").InnerText = msName;
                  children[index].SelectSingleNode("DisplayName").InnerText = displayName;

                  if (children[index].Attributes["IsHidden"] == null)
                  {
                      // hidden attribute doesnt exit so create it
                      XmlAttribute attrib = _configXmlDoc.CreateAttribute("IsHidden");
                      // Written as lowercase "true" or "false" so the loader's check reads it
                      // back.
                      attrib.Value = bIsHidden.ToString().ToLower();
                      children[index].Attributes.Append(attrib);
                  }
                  else
                  {
                      children[index].Attributes["IsHidden"].Value = bIsHidden.ToString().ToLower();
                  }
              }
          }
      }
      /// <summary>
      /// Modifies a BaseMapSource in the mapSources.config file and the current object in memory
      /// </summary>
      /// <param name="index">The index of the item within the collection to be changed</param>
      /// <param name="bmsName">New name of the BaseMapSource</param>
      /// <param name="displayName">New display name of the BaseMapSource</param>
      public void ModifyBaseMapSource(int index, string bmsName, string displayName)
      {
         if (_baseMapRoot != null && index != -1)
         {
            XmlNodeList children = _baseMapRoot.SelectNodes("BaseMapSource");
            if (children[index] != null)
            {
               children[index].SelectSingleNode("MapName").InnerText = bmsName;
               children[index].SelectSingleNode("DisplayName").InnerText = displayName;
            }
         }
      }

      /// <summary>
      /// Modifies a LogFaultMapSource in the mapSources.config file and the current object in memory
      /// </summary>
      /// <param name="index">The index of the item within the collection to be changed</param>
      /// <param name="msName">New name of the MapSource</param>
      /// <param name="displayName">New display name of the MapSource</param>
      public void ModifyLogFaultMapSource(int index, string msName, string displayName)
      {
         if (_logFaultRoot != null && index != -1)
         {
            XmlNodeList children = _logFaultRoot.SelectNodes("MapSource");
            if (children[index] != null)
            {
               children[index].SelectSingleNode("MapName").InnerText = msName;
               children[index].SelectSingleNode("DisplayName").InnerText = displayName;
            }
         }
      }
      /// <summary>
      /// Moves a MapSource in the mapSources.config file and the current object in memory up or down one positon
      /// </summary>
      /// <param name="index">The index of the item within the collection to be moved</param>
      public void ChangeMapSourceOrder(bool up, int index, bool logFault)
      {
         // Reads the definition before the bounds check, so an index outside the in-memory list
         // throws here even when the early return below would have applied.
         ArrayList memoryList = logFault == true ? _logFaultMapSources : InnerList;
         MapSourceDefinition tempMapSourceDef = (MapSourceDefinition)memoryList[index];
         // The XML nodes and the in-memory entries are swapped in either the fault-reporting or
         // the main section.
         XmlNode mapSourcesRoot =  logFault == true ? _logFaultRoot : _mapSourcesRoot;
         XmlNodeList children = mapSourcesRoot.SelectNodes("MapSource");
         // Moving the first entry up or the last entry down has no neighbour to swap with, so the
         // call does nothing.
         if ((up && index <= 0) || (!up && index >= (children.Count - 1)))
            return; //No Node to Move

         XmlNode selectedNode = children[index];

         if (up)
         {
            XmlNode nodeAbove = children[index - 1];
            // ReplaceChild detaches nodeAbove from its old slot and puts it where selectedNode
            // was. InsertBefore then puts selectedNode back in front of it. Example: children A,B
            // at index 1 moving up gives B,A.
            mapSourcesRoot.ReplaceChild(nodeAbove, selectedNode);
            mapSourcesRoot.InsertBefore(selectedNode, nodeAbove);

            memoryList[index] = memoryList[index - 1];
            memoryList[index - 1] = tempMapSourceDef;
         }
         else
         {
            XmlNode nodeBelow = children[index + 1];
            // Mirrors the upward move. nodeBelow takes selectedNode's slot and selectedNode is put
            // back after it, so A,B at index 0 moving down gives B,A.
            mapSourcesRoot.ReplaceChild(nodeBelow, selectedNode);
            mapSourcesRoot.InsertAfter(selectedNode, nodeBelow);

            memoryList[index] = memoryList[index + 1];
            memoryList[index + 1] = tempMapSourceDef;
         }
      }

      /// <summary>
      /// Moves a LogFaultMapSource in the mapSources.config file and the current object in memory up or down one positon
      /// </summary>
      /// <param name="index">The index of the item within the collection to be moved</param>
      public void ChangeLogFaultMapSourceOrder(bool up, int index)
      {
         // Swaps entries in LogFaultMapSources so it stays in step with the XML order.
         MapSourceDefinition tempMapSourceDef = (MapSourceDefinition)_logFaultMapSources[index];

         XmlNodeList children = _logFaultRoot.SelectNodes("MapSource");
         if ((up && index <= 0) || (!up && index >= (children.Count - 1)))
            return; //No Node to Move

         XmlNode selectedNode = children[index];

         if (up)
         {
            XmlNode nodeAbove = children[index - 1];
            _logFaultRoot.ReplaceChild(nodeAbove, selectedNode);
            _logFaultRoot.InsertBefore(selectedNode, nodeAbove);

            _logFaultMapSources[index] = _logFaultMapSources[index - 1];
            _logFaultMapSources[index - 1] = tempMapSourceDef;
         }
         else
         {
            XmlNode nodeBelow = children[index + 1];
            _logFaultRoot.ReplaceChild(nodeBelow, selectedNode);
            _logFaultRoot.InsertAfter(selectedNode, nodeBelow);

            _logFaultMapSources[index] = _logFaultMapSources[index + 1];
            _logFaultMapSources[index + 1] = tempMapSourceDef;
         }
      }

      /// <summary>
      /// Sets the MySources entry in the confiog file
      /// </summary>
      /// <param name="mysources">Filename for MySources</param>
      /// <param name="defaultMyHouse">The default myhouse view</param>
      public void SetMySources(string mysources, string defaultMyHouse)
      {
         // Depends on the DefaultMyHouse node found during the load. Before a load, or when that
         // element is missing, nothing is written.
         if (_mySourcesNode != null)
         {
            _mySourcesNode.InnerText = defaultMyHouse;
            if (_mySourcesNode.Attributes["MySources"] != null)
               _mySourcesNode.Attributes["MySources"].InnerText = mysources;
            else
            {
               XmlAttribute mySourceAttr = _configXmlDoc.CreateAttribute("MySources");
               mySourceAttr.InnerText = mysources;
               _mySourcesNode.Attributes.Append(mySourceAttr);
            }
         }
      }

      /// <summary>
      /// Gets the collections for all the layers within the MySources MapSourceConfig
      /// </summary>
      public MapSourceConfig MySourcesMapSource
      {
         get
         {
            return _mySourcesMapSource;
         }
      }

      /// <summary>
      /// Add another MapSource to the collection
      /// </summary>
      /// <param name="ms">MapSource to be inserted in the collection</param>
      public void Add(MapSourceDefinition ms)
      {
         InnerList.Add(ms);
      }
      /// <summary>
      /// Gets the mapsource at the given index
      /// </summary>
      public MapSourceDefinition this[int index]
      {
         get { return ((MapSourceDefinition)InnerList[index]); }
         set { InnerList[index] = value; }
      }
      /// <summary>
      /// Gets the mapsource for the given mapsource name
      /// </summary>
      public MapSourceDefinition this[string mapSource]
      {
         get
         {
            // Unknown names give a new empty definition rather than null, so callers can't tell a
            // miss from a hit by a null check.
            MapSourceDefinition returnMapSource = new MapSourceDefinition();
            foreach (MapSourceDefinition ms in InnerList)
            {
               // The first entry whose MapName matches wins.
               if (StringUtils.IsEqual(ms.MapName, mapSource))
               {
                  returnMapSource = ms;
                  break;
               }
            }
            return returnMapSource;
         }
      }
   }
}
