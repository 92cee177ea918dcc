using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Collections.Specialized;
using Obridor.Shared.Config;
using Obridor.Shared.Core;
using Obridor.Shared.DbConnection;
using log4net;

namespace Obridor.iShareData.Lib
{
	/// <summary>
	/// This class provides data sharing to our application and partners
	/// </summary>
	public class iShareData
	{
		private string _sRootConfigFile = string.Empty;
		private string _sConfigRoot = string.Empty;

		//static instance of iShareData object
		public static iShareData Config
		{
			// The instance is rebuilt, and every config file re-read, whenever App.Timestamp
			// differs from the stamp saved at the last build. Callers that kept the old instance
			// go on using its settings.
			get
			{
				// reload the config settings if there is no instance or a new
				// application timestamp is detected
				if (_isd == null || _appStamp != Obridor.Shared.Config.App.Timestamp)
				{
					logger.Info("Setting iShareData config instance");

					_isd = new iShareData();
					_appStamp = Obridor.Shared.Config.App.Timestamp;
				}

				logger.Debug("Retrieving static iShareData config");
				return _isd;
			}
		}

		//an xml doc that contains all the root config 
		private XmlDocument xmlRootConfig;

		/// <summary>
		/// this is a collection of all the iShareData
		/// configurations available
		/// </summary>
		public iShareDataConfig[] iShareDataConfigs;

		/// <summary>
		/// this is a local location search object for speed consideration
		/// </summary>
		private LocationSearch _locationsearch;

		/// <summary>
		/// This is a local FaultReporting obj for FaultReport use
		/// </summary>
		private FaultReporting _faultreporting;

		/// <summary>
		/// This is a local reporting obj for the use of Reporting
		/// </summary>
		private Reporting _reporting;

		public iShareData()
		{

			this.loadSettings();

			// The root file is <SourceRootDir>/config/<ConfigFile>, with ".xml" appended unless
			// the name already ends with it in any case. For example, "C:\src" and "DataShare"
			// give "C:\src\config\DataShare.xml".
			string rootConfig = System.IO.Path.Combine(System.IO.Path.Combine(_sConfigRoot, "config"), _sRootConfigFile);

			if (!rootConfig.ToUpper().EndsWith(".XML"))
			{
				rootConfig += ".xml";
			}

			if (System.IO.File.Exists(rootConfig))
			{
				this.loadFromRootConfig(rootConfig);
			}
			else
			{
				string sMsg = "Root config file: " + rootConfig + " does not exist.";
				logger.Error(sMsg);
				// A missing root file is fatal here. The (string, int) constructor only logs it.
				throw new iShareDataException("Configuration file: " + rootConfig + " for Data Share is not found!");
			}

		}

		/// <summary>
		/// perform initialization. 
		/// </summary>
		/// <remarks>
		/// <para>
		/// Note that if configFile is empty ("") then configFile will NOT
		/// be loaded properly. Use the no-med param constructor instead.</para>
		/// </remarks>
		public iShareData( string configFile )
		{
			this.loadSettings();

			// An empty name still yields one default config, so index 0 exists for lookups without
			// a path. A non-empty name that doesn't exist makes Load do nothing, which leaves
			// iShareDataConfigs unset.
			if( configFile == "" )
			{
				this._sRootConfigFile = "";
				this.iShareDataConfigs = new iShareDataConfig[1];
				this.iShareDataConfigs[0] = new iShareDataConfig();
			}
			else //we have configured with configFile
			{
				this.Load(configFile);
			}


		}

		/// <summary>
		/// These arguments replace whatever loadSettings read, so the shared settings are not
		/// needed for this constructor.
		/// </summary>
		public iShareData(string siShareDataConfig, string sSourceRootDir)
		{
			//set the config file setting: config file directory and file name.

			this.loadSettings();

			// note that we're overriding the default
			// settings here:
			this._sRootConfigFile = siShareDataConfig;
			this._sConfigRoot     = sSourceRootDir;

			string rootConfig = System.IO.Path.Combine(System.IO.Path.Combine(_sConfigRoot, "config"), _sRootConfigFile);

			if (!rootConfig.ToUpper().EndsWith(".XML"))
			{
				rootConfig += ".xml";
			}

			if( System.IO.File.Exists(rootConfig))
			{
				this.loadFromRootConfig(rootConfig);
			}
			else
			{
				string sMsg = "Root config file: " + rootConfig + " does not exist.";
				logger.Error(sMsg);
				throw new iShareDataException("Configuration file: " + rootConfig + " for Data Share is not found!");
			}
		}

		/// <summary>
		/// perform intialization with a root config file
		/// the reserved parameter is to distinguish
		/// this constructor with the (string configFile)
		/// </summary>
		/// <param name="rootConfig"></param>
		/// <param name="reserved"></param>
		public iShareData( string rootConfig, int reserved )
		{
			// loadSettings is not called here. If the file is missing, iShareDataConfigs stays
			// null and the error is only logged.
			if (System.IO.File.Exists(rootConfig))
			{
				this.loadFromRootConfig(rootConfig);
			}
			else
			{
				logger.Error("Root config file: " + rootConfig + " does not exist");
			}
		}
		
		/// <summary>
		/// This fills iShareDataConfigs from the &lt;Config&gt; entries under the first
		/// &lt;Configurations&gt; element, in file order.
		/// </summary>
		private void loadFromRootConfig(string rootConfig)
		{
			logger.DebugFormat("Load root config file: {0}", rootConfig);
			SystemUtils.LogCurrentStackTrace(logger, 10);
			HighResolutionTimer htRF = new HighResolutionTimer();
			htRF.Start();
			
			// the config folder is the folder named "config"
			// in the root config path
			string configFolder = rootConfig.Substring(0, rootConfig.LastIndexOf("config")+6);
			
			//STEP 1: read the root config file
			xmlRootConfig = new XmlDocument();
			
			using( FileStream fs = new FileStream(rootConfig, FileMode.Open, FileAccess.Read) )
			{
				using( System.IO.StreamReader sr = new StreamReader(fs) )
				{
					string xmlContents = sr.ReadToEnd();
					xmlRootConfig.LoadXml(xmlContents);
				}
			}

			//STEP 2: iterate through all the configuration
			// files listed in the root config file and
			// load them from the config folder.
			XmlNodeList nodes =  xmlRootConfig.SelectNodes("Configurations");

			if (nodes.Count > 0)
			{
				int idx = 0;

				XmlNodeList newNodes =  nodes[0].SelectNodes("Config");
				// The array is sized for every entry, but idx only advances for files that exist.
				// Entries that are skipped leave null slots at the end, and index 0 is the first
				// file actually found.
				this.iShareDataConfigs = new iShareDataConfig[newNodes.Count];

				foreach (object node in newNodes)
				{
					string configFileName = ((XmlNode)node).InnerText;
					string configFile = System.IO.Path.Combine(configFolder, configFileName);
					string chkFile = configFile;

					// ".xml" is matched anywhere in the name, not only at the end. Trailing
					// backslashes are dropped before appending, so "Asset\" becomes "Asset.xml".
					if (configFile.ToUpper().IndexOf(".XML") == -1)
					{
						chkFile = configFile.TrimEnd("\\".ToCharArray()) + ".xml";
					}

					if (System.IO.File.Exists(chkFile))
					{
						iShareDataConfig isConfig = new iShareDataConfig(chkFile);
						// Path holds the entry text as written, without the appended ".xml". The
						// path prefix of a dsName is compared against this value.
						isConfig.Path = configFileName;
						this.iShareDataConfigs.SetValue(isConfig, idx);
						idx++;
						logger.DebugFormat("Data Share Configuration file loaded: {0}",chkFile);
					}
					else
					{
						string sMsg = "Error when loading configuration. Data Share Configuration file: \"" 
							+ chkFile
							+ "\" not found.";

						logger.Error(sMsg);
					}
				}
			}

			timerLog.DebugFormat("Time to load root config ({0})", htRF.ToString());
		}

		/// <summary>
		/// (re)-load a [configFile] for a new instance of iShareData.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Note that this method can be used on
		/// an existing instances.</para>
		/// </remarks>
		/// <param name="configFile"></param>
		public void Load( string configFile )
		{
			if( System.IO.File.Exists(configFile))
			{
				this._sRootConfigFile = configFile;
				this.iShareDataConfigs = new iShareDataConfig[1];
				iShareDataConfig isConfig = new iShareDataConfig(configFile);
				this.iShareDataConfigs[0] = isConfig;
			}
		}

		/// <summary>
		/// gets the iShareDataConfig object given a DataSource name
		/// </summary>
		/// <param name="dsName"></param>
		/// <returns></returns>
		private iShareDataConfig GetiShareDataConfig(string dsName, out string isdDsName)
		{
			//This returns the appropriate dataconfig based on the namespace in dsName:
			//Example: OperationalData;or OperationalData/Bay/
			iShareDataConfig config = null;

			// Only the last slash splits the name: "OperationalData/Bay/Asset" gives path
			// "OperationalData/Bay" and name "Asset". The path match is exact and case-sensitive,
			// and the result is null when no config has that Path. A trailing slash gives an empty
			// name, which callers treat as "not found".
			int slashpos = dsName.LastIndexOf("/");
			if( slashpos == -1 ) //this is the sources in the root config i.e. dsName contains nothing like PATH/
			{
				config = this.iShareDataConfigs[0];
				isdDsName = dsName;
			}
			else //the data source is one level lower than the root config folder: dsName is PATH/something e.g. OperationalData/ or /bay/
			{
				isdDsName = dsName.Substring(slashpos+1); //now isdDsName contains 'something'

				string path = dsName.Substring(0, slashpos);
				foreach (iShareDataConfig cfg in this.iShareDataConfigs)
				{
					if( cfg.Path == path) //the path supplied in dsName is the path matches the one in the object
					{
						config = cfg;
						break;
					}
				}
			}
			return config;
		}

		/// <summary>
		/// This method is an overload of Search except it doesn't accept the sOrderBy parameters
		/// </summary>
		/// <param name="dsName"></param>
		/// <param name="sSearchTerm"></param>
		/// <param name="iPage"></param>
		/// <param name="iPageRecs"></param>
		/// <returns></returns>
		public iShareDataSet Search(string dsName, string sSearchTerm, int iPage, int iPageRecs)
		{
			return Search(dsName, sSearchTerm, "", false, iPage, iPageRecs);
		}


		public iShareDataSet Search(string dsName, string sSearchTerm, string sOrderBy, bool bAscDesc, int iPage, int iPageRecs)
		{
			//returns dataset
			//dsname parameter can be of the form: parentnamespace/dsName

			iShareDataConfig isdCur = null;
			string isdDs = string.Empty;

			iShareDataSet isdsQueryResult = null;
			isdCur = GetiShareDataConfig(dsName, out isdDs);

			// An unknown config or an empty source name returns null without throwing. Only a
			// missing or unsearchable source throws.
			if( isdCur != null && isdDs != "")
			{
				//use isdDs string NOT dsName here.
				iShareDataSource ds = isdCur.GetDataSource(isdDs);
				if( ds != null && ds.bSearchable )
				{
					System.Data.DataTable dtRes = new Obridor.iShareData.Search.Searcher(ds.xmlDataSource).Search(sSearchTerm, sOrderBy, bAscDesc, iPage, iPageRecs);
					
					isdsQueryResult = new iShareDataSet();
					iShareDataTable isdt = new iShareDataTable();
					isdt.RawTableContent = dtRes;
					isdsQueryResult.Add(isdt);
				}
				else 
				{
					// Throw an exception if we're not enabled for searching (throw information to web service)
					// Get exception detials from the datasource object:
					if ( ds == null )
					{
						throw new Exception ("iShareDataSource is null with name: " + isdDs);
					}

					if ( !ds.bSearchable ) 
					{
						throw new Exception ("iShareDataSource " + ds.sName + " is not Searchable");
					}
				}
			}

			return isdsQueryResult;
		}

		/// <summary>
		/// This methods re-index the search index
		/// </summary>
		/// <param name="dsName">The search should insert a new index for</param>
		/// <returns></returns>
		public bool SearchIndexRebuild(string dsName)
		{

			iShareDataConfig isdCur = null;
			string isdDs = string.Empty;

			isdCur = GetiShareDataConfig(dsName, out isdDs);
			if( isdCur != null && isdDs != "")
			{
				//use isdDs string NOT dsName here.
				iShareDataSource ds = isdCur.GetDataSource(isdDs);
				if( ds != null && ds.bSearchable )
				{
					// A new connection is opened from the source's own DSN rather than the
					// config's shared Connection.
					ObridorPGDBConnection conn = new ObridorPGDBConnection(ds.sDSN, "");
					bool bIndexed = new Obridor.iShareData.Search.Indexer(ds.xmlDataSource,ds.sSQL, conn).CreateIndex();
					ds = null;
					isdCur = null;
					return bIndexed;
				}
				else 
				{
					if ( ds == null )
					{
						logger.Fatal("Couldn't 'GetDataSource' Data share config: " + dsName);
					}
					else if ( !ds.bSearchable ) 
					{
						logger.Fatal("Data source not searchable: " + dsName);
					}
					else
					{
						logger.Fatal("Major issue with Data share config: " + dsName);
					}
					return false;
				}
			}
			{
				// This is reached only when the config or name lookup failed, since both branches
				// above return.
				logger.Fatal("Data share  config doesn't exist:" + dsName);
			}

			return false;
		}

		/// <summary>
		/// This method is an overload of FilterQuery and doesn't accept the bflatten parameters
		/// It will default to True, which flattens the geometry
		/// </summary>
		/// <param name="dsName"></param>
		/// <param name="sFilter"></param>
		/// <param name="sOrderBy"></param>
		/// <param name="bOrderAsc"></param>
		/// <param name="iPage"></param>
		/// <param name="iPageRecs"></param>
		/// <returns></returns>
		public iShareDataSet FilterQuery(string dsName,string sFilter, string sOrderBy, bool bOrderAsc, int iPage, int iPageRecs)
		{
			return FilterQuery(dsName, sFilter, sOrderBy, bOrderAsc, iPage, iPageRecs, true);
		}

		/// <summary>
		/// Run a SQL query. The filter string contains 'criteria' in the format {"fieldname1": "="value1", "fieldname2" ="value2"}
		/// This is converted to a SQL query by the iShareDataSource object.
		/// </summary>
		/// <param name="dsName">The DataSource name.</param>
		/// <returns>.</returns>
		public iShareDataSet FilterQuery(string dsName,string sFilter, string sOrderBy, bool bOrderAsc, int iPage, int iPageRecs,bool bFlatten)
		{
			iShareDataConfig isdCur = null;
			string isdds = string.Empty;
			iShareDataSet isdsQueryResult = null;

			isdCur = GetiShareDataConfig(dsName, out isdds);

			if ( isdCur != null && isdds != "" )
			{
				iShareDataSource ds = isdCur.GetDataSource(isdds);

				if (ds != null)
				{
					ObridorPGDBConnection conn = new ObridorPGDBConnection(ds.sDSN, "");
					// The config's limit is copied onto the source before every query, so changing
					// it in the config applies to the next call.
					ds.queryRecursionLimit = isdCur.iMaxQueryTimes ; 

					// Internal source types go through MergeFilterQuery, which takes no bFlatten.
					// The flag therefore only affects the other types.
					if(ds.DSType == DataSourceTypes.DS_Internal || ds.DSType == DataSourceTypes.DS_InternalExec || ds.DSType == DataSourceTypes.DS_InternalFunction || ds.DSType == DataSourceTypes.DS_InternalMerged)
					{
						isdsQueryResult = ds.MergeFilterQuery(conn, sFilter, sOrderBy, bOrderAsc, iPage, iPageRecs);
					}
					else
					{
						isdsQueryResult = ds.FilterQuery(conn, sFilter, sOrderBy, bOrderAsc, iPage, iPageRecs, bFlatten);
					}
				}
			}
			// return the result.
			return isdsQueryResult;
		}

		public DataTable SQLQuery(string SQL)
		{
			// query using the supplied SQL parameter

			string dsName = string.Empty;
			// An empty name always resolves to config 0. A non-empty DSN field replaces that
			// config's connection for this call only.
			iShareDataConfig isdCur = GetiShareDataConfig("", out dsName);

			ObridorPGDBConnection dbconn = null;

			if(string.IsNullOrEmpty(this.DSN))
			{
				dbconn = isdCur.Connection;
			}
			else
			{
				dbconn = new ObridorPGDBConnection(this.DSN, "");
			}

			DataTable dtRes = dbconn.Retrieve(SQL, -1);

			isdCur = null;

			return dtRes;
		}


		/// <summary>
		/// Runs a .Query on the field with the fieldValue
		/// Example: Query("Trees","UniqueID=255") will return the trees point
		///          with UniqueID=255
		/// </summary>
		/// <returns></returns>
		public iShareDataSet Query(string dsName, string fieldValue)
		{
			logger.Debug("Query entrance- dsName: " + dsName + "; fieldValue: " + fieldValue);

			iShareDataConfig isdCur = null;
			string isdds = string.Empty;

			iShareDataSet isdsQueryResult = null;

			isdCur = GetiShareDataConfig(dsName, out isdds);

			// the "" is a sign of no iShareConfig has been found...
			if ( isdCur != null && isdds != "" )
			{
				iShareDataSource ds = isdCur.GetDataSource(isdds);
				if( ds != null )
				{
					ds.queryRecursionLimit = isdCur.iMaxQueryTimes;

					// Unlike FilterQuery, this uses the config's shared Connection and not one
					// built from the source's DSN.
					isdsQueryResult = ds.Query(isdCur.Connection, fieldValue);
				}
				else
				{
					logger.Info("Failed to get DataSource for '" + isdds + "'");
				}
			}

			logger.Debug("Query exit");

			return isdsQueryResult;
		}

		/// <summary>
		/// Returns an empty DataSet.
		/// </summary>
		/// <returns></returns>
		public DataSet MultiQuery()
		{
			//these operations aren't actually database operations.

			DataSet dsRes = new DataSet();

			return dsRes;
		}


		/// <summary>
		/// Gets the primary datasource
		/// May be null if settings miss-configured
		/// </summary>
		/// <param name="dsName"></param>
		/// <returns>the DataSoure ref object with the name</returns>
		public iShareDataSource DataSource(string dsName)
		{
			//The point of this function is actually getting iShareDataConfig 
			//which contains all the datasources information based on the namespace
			//given by 'dsName' parameter, and then return specifically the iShareDataSource obj
			//with a given name.

			iShareDataSource ds;

			try
			{
				// The lookup goes through the iShareDataSources indexer rather than GetDataSource.
				// Any exception, including one from a null dsName, is logged and turned into a
				// null result.
				int pos = dsName.LastIndexOf("/");
				if( pos == -1 )
				{
					ds = this.iShareDataConfigs[0].GetDataSource(dsName);
				}
				else
				{
					string path = dsName.Substring(0, pos);
					string name = dsName.Substring(pos+1);
					ds = null;
					foreach (iShareDataConfig cfg in this.iShareDataConfigs)
					{
						if (cfg.Path == path)
						{
							ds = cfg.iShareDataSources[name];

							break; //stop at the first encounter of the namespace
						}
					}
				}
			}
			catch(Exception x)
			{
				logger.Error("DataSoure: " + dsName + " could not be found.", x);
				ds = null; //since dstName could be an invalid infomation!
				
			}

			return ds;
		}

		/// <summary>
		/// This method helps to work out which 'dataconfig' contains the dsName
		/// </summary>
		/// <param name="dsName"></param>
		/// <returns></returns>
		private iShareDataConfig getDataShareConfig(string dsName)
		{
			iShareDataConfig validConfig;

			int slash = dsName.LastIndexOf("/");
			if( slash == -1 ) //this is the sources in the root config i.e. dsName contains nothing like PATH/
			{
				validConfig = this.iShareDataConfigs[0];
			}
			else
			{
				string path = dsName.Substring(0, slash);
				validConfig = null;
				foreach (iShareDataConfig ds in this.iShareDataConfigs)
				{
					if( ds.Path == path) //the path supplied in dsName is the path matches the one in the object
					{
						validConfig = ds;
						break;
					}
				}
			}

			return validConfig;
		}

		/// <summary>
		/// This method gets the iShareDataConfig object
		/// using the path (e.g. iShareData/PGIS/Asset)
		/// of the iShareDataConfig
		/// </summary>
		/// <param name="path"></param>
		private iShareDataConfig getiShareDataConfig(string path)
		{
			foreach (iShareDataConfig ds in this.iShareDataConfigs)
			{
				// This comparison ignores case, unlike the exact Path matches in the other
				// lookups.
				if( ds.Path.ToUpper() == path.ToUpper() )
				{
					return ds;
				}
			}
			return null;
		}

		/// <summary>
		/// This is an overloaded methd for LocationSearch which doesn't accept the RedoRank or GetTotals parameters
		/// </summary>
		/// <param name="SearchString"></param>
		/// <param name="DataType"></param>
		/// <param name="SearchType"></param>
		/// <param name="Offset"></param>
		/// <param name="PageSize"></param>
		/// <returns></returns>
		public iShareDataSet LocationSearch(string SearchString, string DataType, string SearchType, int Offset, int PageSize)
		{
			return LocationSearch(SearchString, DataType, SearchType, Offset, PageSize, false);
		}

		/// <summary>
		/// This is an overloaded method for LocationSearch which doesn'accept the GetTotals parameter
		/// </summary>
		/// <param name="SearchString"></param>
		/// <param name="DataType"></param>
		/// <param name="SearchType"></param>
		/// <param name="Offset"></param>
		/// <param name="PageSize"></param>
		/// <param name="bRedoRank"></param>
		/// <returns></returns>
		public iShareDataSet LocationSearch(string SearchString, string DataType, string SearchType, int Offset, int PageSize, bool bRedoRank)
		{
			return LocationSearch(SearchString, DataType, SearchType, Offset, PageSize, bRedoRank, false);
		}

		/// <summary>
		/// This is the main location search method. It will create a search object if one doesn't already
		/// exist, then perform the call. dataType is the name of the iShareDataSource used in the search.
		/// </summary>
		/// <param name="searchString"></param>
		/// <param name="dataType"></param>
		/// <param name="searchType"></param>
		/// <param name="offset"></param>
		/// <param name="pageSize"></param>
		/// <param name="redoRank"></param>
		/// <param name="getTotals"></param>
		/// <returns></returns>
		public iShareDataSet LocationSearch(string searchString, string dataType, string searchType, int offset, int pageSize, bool redoRank, bool getTotals)
		{
			iShareDataSet isdsLocationResult = null;
			// "ALL" in any case becomes an empty type, which QueryLocation receives as "no type
			// filter".
			if (dataType.ToUpper() == "ALL") // no specific dataType
			{
				dataType = ""; //set as empty, we'll check for this in the query execution
			}
			logger.Info("Location lookup type: " + dataType);


			// The searcher is created once per instance on config 0's connection and reused
			// afterwards. A rebuilt Config instance starts with a new one.
			if (this._locationsearch == null)
			{
				// we are using the first iShareData config ...it should be the same statement
				// but when it is not then I think there could trouble...
				this._locationsearch = new LocationSearch(this.iShareDataConfigs[0].Connection);
			}

			if (this._locationsearch != null)
			{
				isdsLocationResult = this._locationsearch.QueryLocation(searchString, searchType, dataType, offset, pageSize, redoRank, getTotals);
			}
			else
			{
				logger.Error("LocationSearch cannot instantiate.");
			}

			return isdsLocationResult;
		}
		
		public long LocationSearchTotal()
		{
			long iTotalRecords = 0;

			if (this._locationsearch == null)
			{
				// we are using the first iShareData config ...it should be the same statement
				// but when it is not then I think there could trouble...
				this._locationsearch = new LocationSearch(this.iShareDataConfigs[0].Connection);
			}

			if (this._locationsearch != null)
			{
				iTotalRecords = this._locationsearch.GetTotalNumberOfRecords();
			}
			
			return iTotalRecords;
		}

		/// <summary>
		/// This method creates a new fault report using a local FaultReporting object
		/// </summary>
		/// <param name="sDescription"></param>
		/// <param name="sUniqueId"></param>
		/// <param name="sInteraction"></param>
		/// <param name="sType"></param>
		/// <param name="sAssetId"></param>
		/// <param name="dX"></param>
		/// <param name="dY"></param>
		/// <returns></returns>
		public long FaultReportCreateIncident(string sDescription, string sUniqueId, string sInteraction, string sType, string sAssetId, double dX, double dY)
		{
			// -1 is returned only when no FaultReporting object exists. Otherwise the value comes
			// from CreateIncident.
			long lRecordId = -1;

			if (this._faultreporting == null)
			{
				this._faultreporting = new FaultReporting(this.iShareDataConfigs[0].Connection);
			}

			if (this._faultreporting != null)
			{
				lRecordId = this._faultreporting.CreateIncident(sDescription, sUniqueId, sInteraction, sType, sAssetId, dX, dY);
			}
			else
			{
				logger.Error("FaultReporting cannot instantiate.");
			}

			return lRecordId;
		}

		public long FaultReportUpdateIncidentInteraction(string sUniqueId, string sInteraction)
		{
			long lRecordId = -1;

			if (this._faultreporting == null)
			{
				this._faultreporting = new FaultReporting(this.iShareDataConfigs[0].Connection);
			}

			if (this._faultreporting != null)
			{
				lRecordId = this._faultreporting.UpdateIncidentInteraction(sUniqueId, sInteraction);
			}
			else
			{
				logger.Error("FaultReporting cannot instantiate.");
			}

			return lRecordId;
		}

		public long FaultReportArchiveIncident(long lRecordId)
		{
			long lResult = -1;

			if (this._faultreporting == null)
			{
				this._faultreporting = new FaultReporting(this.iShareDataConfigs[0].Connection);
			}

			if (this._faultreporting != null)
			{
				lResult = this._faultreporting.ArchiveIncidentRecordId(lRecordId);
			}
			else
			{
				logger.Error("FaultReporting cannot instantiate.");
			}

			return lResult;
		}

		public long FaultReportArchiveIncident(string sUniqueId)
		{
			long lRecordId = -1;

			if (this._faultreporting == null)
			{
				this._faultreporting = new FaultReporting(this.iShareDataConfigs[0].Connection);
			}

			if (this._faultreporting != null)
			{
				lRecordId = this._faultreporting.ArchiveIncidentUniqueId(sUniqueId);
			}
			else
			{
				logger.Error("FaultReporting cannot instantiate.");
			}

			return lRecordId;
		}

		public int ReportingAddEntry(NameValueCollection colNameValue)
		{
			int iResult = 0;

			if (this._reporting == null)
			{
				// The cast throws InvalidCastException if config 0's Connection is not an
				// ObridorDatabaseConnection.
				this._reporting = new Reporting(((ObridorDatabaseConnection)this.iShareDataConfigs[0].Connection).DSNConnection);
			}

			if (this._reporting != null)
			{
				iResult = this._reporting.AddEntry(colNameValue);
			}
			else
			{
				logger.Error("Reporting cannot instantiate");
			}

			return iResult;
		}

         public NewsletterLayerGroupCollection GetDSNewslettersAvailable()
         {
             NewsletterLayerGroupCollection MyNewsletters = null;
             // Only config 0 is scanned. The result is null, not an empty collection, when the
             // feature is off or no source has a newsletter.
             if (this.iShareDataConfigs[0].bMyNewslettersEnabled == true)
             {
                 foreach (iShareDataSource isDataSource in iShareDataConfigs[0].iShareDataSources)
                 {
                     if (isDataSource.Newsletter != null)
                     {
                         if (MyNewsletters == null)
                         {
                             MyNewsletters = new NewsletterLayerGroupCollection();
                         }
                         NewsletterLayerGroup nlgroup = new NewsletterLayerGroup();
                         nlgroup.LayerGroupId = isDataSource.Newsletter.Id;
                         nlgroup.LayerGroupName = isDataSource.Newsletter.Name;
                         nlgroup.MapSourceId = "MyNewsletters";
                         MyNewsletters.Add(nlgroup);
                     }
                 }
             }
             return MyNewsletters;
         }

		#region private methods

		#region *** implementation specific - ***
		/// <summary>
		/// Failures are swallowed, so both fields stay empty. The root path then becomes
		/// "config.xml", relative to the working directory.
		/// </summary>
		private void loadSettings()
		{
			// use the Obridor.Shared config settings that were
			// loaded by the web-server (or otherwise).
			try
			{
				this._sRootConfigFile = Obridor.Shared.Config.App.Config.DataShare.ConfigFile;
				this._sConfigRoot = Obridor.Shared.Config.App.Config.WebService.SourceRootDir;
			}
			catch
			{
			}
		}
		#endregion
		#endregion

		private static readonly ILog logger = LogManager.GetLogger("iShareDataLib");
		private static readonly ILog timerLog = LogManager.GetLogger("GetOWSTimer");
		#region "static members"
		private static int _appStamp = 0;
		private static iShareData _isd = null;
		#endregion
		/// <summary>
		/// Only SQLQuery reads this. When it is set, it takes precedence over config 0's connection
		/// there.
		/// </summary>
		public string DSN = string.Empty;

	}//end of class iShareData
}
