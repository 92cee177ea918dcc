using System;
using System.IO;
using System.Xml;
using System.Data.SqlClient;

#if (NETFRAMEWORK)
using log4net;
#else
using Microsoft.Extensions.Logging;
#endif

using System.Linq;

using System.Data.OleDb;

using Obridor.Shared.DbConnection;
using Obridor.Shared.Config;

namespace Obridor.iShareData.Lib
{
    public class DataShare
    {

        private static readonly log4net.ILog logger = LogManager.GetLogger("DataShare");

        private static readonly log4net.ILog timerLog = LogManager.GetLogger("DataShareTimer");

        public iShareDataConfig[] iShareDataConfigs;
        private XmlDocument xmlRootConfig;
        private int _activeConfig;

        public DataShare() : this(null)
        {
        }

        public DataShare(string rootConfig)
        {
            if (rootConfig == null)
            {
                rootConfig = Obridor.Shared.Config.App.Config.GetDataShareRootPath();
                logger.Info("Using configured DataShare rootpath");
            }

            if (rootConfig == "")
            {
                iShareDataConfig conf = new iShareDataConfig();

                iShareDataConfigs = new iShareDataConfig[1] { conf };
                return;
            }

            if (File.Exists(rootConfig))
            {
                LoadFromRootConfig(rootConfig);
                return;
            }
            else
            {
                logger.ErrorFormat("Root config file: " + rootConfig + " does not exist");
                throw new iShareDataException("Configuration file: " + rootConfig + " for DataShare is not found!");
            }
        }

        public iShareDataConfig GetActiveConfig()
        {
            return iShareDataConfigs[_activeConfig];
        }

        private void LoadFromRootConfig(string rootConfig)
        {
            logger.DebugFormat("Load root config file: {0}", rootConfig);
            Obridor.Shared.Core.SystemUtils.LogCurrentStackTrace(logger);

            Obridor.Shared.Core.HighResolutionTimer tToTimer = new Obridor.Shared.Core.HighResolutionTimer();
            tToTimer.Start();

            xmlRootConfig = new XmlDocument();

            using (FileStream fs = new FileStream(rootConfig, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    string textXML = sr.ReadToEnd();
                    xmlRootConfig.LoadXml(textXML);
                }
            }

            Obridor.Workflow.Connections.ConnectionCollection cons =
                new Obridor.Workflow.Connections.ConnectionCollection();

            cons.Load(App.Config.Workflow.ConTypes, App.Config.Workflow.Settings);

            Obridor.Workflow.Connections.DBConnection pgdbconn = cons["DataShare"] as Obridor.Workflow.Connections.DBConnection;

            // Load the Configurations
            XmlNodeList configurationsNodes = xmlRootConfig.SelectNodes("Configurations");

            if (configurationsNodes.Count > 0)
            {
                int i = 0;

                XmlNodeList configNodes = configurationsNodes[0].SelectNodes("Config");
                iShareDataConfigs = new iShareDataConfig[configNodes.Count];

                foreach (XmlNode config in configNodes)
                {
                    string sDSPath = config.InnerText;

                    string sfullPath = Obridor.Shared.Config.App.Config.GetDataShareConfigPath(sDSPath);
                    if (!File.Exists(sfullPath))
                    {
                        logger.ErrorFormat(
                            "Error when loading configuration. " +
                            "Data Share Configuration file: {0} not found.", sfullPath);
                    }
                    else
                    {
                        iShareDataConfig iDSConfig = new iShareDataConfig(sfullPath, pgdbconn)
                        {
                            Path = sDSPath
                        };
                        iShareDataConfigs.SetValue(iDSConfig, i);

                        i += 1;

                        logger.DebugFormat("Data Share Configuration file loaded: {0}", sfullPath);

                    }
                }
            }

            timerLog.DebugFormat("Time to load root config ({0})", tToTimer);
        }

        private static void UpdateDatashareConnection(ObridorPGDBConnection oldConnection,
            Obridor.Workflow.Connections.ConnectionCollection connections)
        {
        }


		#region      : GetDatasourceForDatasource   :

		private iShareDataConfig GetDatashareconfigForDatasource(string datasourceNameWithPath, out string datasourceName)
		{
			iShareDataConfig datashareConfig = null;

			int iDSFilenameStart = datasourceNameWithPath.LastIndexOf("/");

			// No path
			if (iDSFilenameStart == -1)
			{
				datashareConfig = GetActiveConfig(); ;
				datasourceName = datasourceNameWithPath;
				return datashareConfig;
			}

			datasourceName = datasourceNameWithPath.Substring(iDSFilenameStart + 1);
			string sDataSourceConfigPath = datasourceNameWithPath.Substring(0, iDSFilenameStart);

			// Check we've found the correct DSConfig for the ds's path
			foreach (iShareDataConfig dsconfig in iShareDataConfigs)
			{
				if (dsconfig.Path == sDataSourceConfigPath)
				{
					datashareConfig = dsconfig;
					break;
				}
			}

			return datashareConfig;
		}

		#endregion



		#region     : SearchIndexRebuild   :

		/// <summary>
		/// Purely used for administrative/testing purposes to rebuild a Lucene index 
		/// </summary>
		/// <param name="dsName"></param>
		/// <returns></returns>
		public bool SearchIndexRebuild(string dsName)
        {
			var dsConfig	= GetDatashareconfigForDatasource(dsName, out string dataSourceName);

			if (dsConfig == null || String.IsNullOrEmpty(dataSourceName))
			{
				logger.Fatal("DataShare config doesn't understand " + dsName);
				return false;
			}

			var ds = dsConfig.GetDataSource(dataSourceName);

			if (ds != null && ds.bSearchable )
			{
				return new Search.Indexer(ds.xmlDataSource, ds.sSQL, dsConfig.Connection).CreateIndex();
			}
			else if (ds == null)
			{
				logger.Fatal("No DataSource config found for " + dsName + " ");
			}
			else if (!ds.bSearchable)
			{
				logger.Fatal("DataSource not searchable: " + dsName);
			}
			else
			{
				logger.Fatal("Seemingly impossible error when trying to load DataSource: " + dsName);
			}

			return false;

		}

		public iShareDataSource GetDataSource(string dsName)
		{
			// dataSourceName could be a named full path
			try
			{
				var datashareConfig = GetDatashareconfigForDatasource(dsName, out string dataSourceName);

				if (datashareConfig == null)
					return null;

				return datashareConfig.iShareDataSources[dataSourceName];
			}
			catch (Exception ex)
			{
				logger.Error("DataSource: " + dsName + " could not be found in any DataShare configuration.", ex);
				return null;
			}

		}

		#endregion


		public DataShareClient Client(iShareDataConfig config = null)
        {
            if (config == null)
                config = GetActiveConfig();

            return new DataShareClient(config, config.Connection);
        }

    }

    public class DataShareClient
    {
		private static readonly log4net.ILog logger = LogManager.GetLogger("DataShareClient");

		#region Fields

		private readonly ObridorPGDBConnection _connection;
        private readonly int _recursionLimit;
        private readonly iShareDataSourceCollection _dataSources;
		private static int __lastUpdated = 0;
		private static DataShareClient __client = null;
		private readonly bool _newslettersEnabled;

		// Component fields
		private LocationSearch _locationsearch;
		private FaultReporting _faultreporting;
		private Reporting _reporting;
		#endregion

		public static DataShareClient Active
		{
			get
			{
				if (__client == null || __lastUpdated != App.Timestamp)
				{
					logger.Info("Loading active DataShare configuration");

					DataShare ds = new DataShare();
					iShareDataConfig config = ds.GetActiveConfig();

					logger.Info("Creating active DataShare client");

					__client = new DataShareClient(config, config.ClientConnection);
					__lastUpdated = App.Timestamp;
				}
				logger.Debug("Retrieving active DataShare client");
				return __client;
			}
		}

		/// <summary>
		/// Create a new DataShare Client using the supplied Connection
		/// </summary>
		/// <param name="config">iShareDataConfig instance</param>
		public DataShareClient(iShareDataConfig config, ObridorPGDBConnection connection)
        {

            if (config == null)
            {
                logger.Fatal("No configuration supplied for DataShareClient!");
                throw new ArgumentNullException("config");
            }

            if (connection == null)
            {
                logger.Fatal("No connection supplied for DataShareClient!");
                throw new ArgumentNullException("connection");
            }

            _connection = connection;
            _recursionLimit = config.iMaxQueryTimes;
            _dataSources = config.iShareDataSources;
            _newslettersEnabled = config.bMyNewslettersEnabled;

            logger.Debug("DataShareClient created from " + config.Path);
        }

        public iShareDataSource GetDataSource(string name)
        {
            iShareDataSource ds = _dataSources[name];

            if (ds == null)
                logger.Error("No DataSource name found called " + name);

            return ds;
        }

        public iShareDataSourceCollection DataSources
        {
            get
            {
                return _dataSources;
            }
        }

        public ObridorPGDBConnection Connection
        {
            get
            {
                return _connection;
            }
        }

        public iShareDataSet Search(string datasourceName, string term, int pageNumber, int recordsPerPage)
        {
            return Search(datasourceName, term, "", false, pageNumber, recordsPerPage);
        }

        public iShareDataSet Search(string datasourceName, string term, string orderBy, bool ascending, int pageNumber, int recordsPerPage)
        {
            iShareDataSource dataSourceinfo = GetDataSource(datasourceName);

            if (dataSourceinfo == null)
                throw new Exception("'" + datasourceName + "' DataSource cannot be found for DataShare Lucene search");

            if (!dataSourceinfo.bSearchable)
                throw new Exception("'" + dataSourceinfo.sName + "' DataSource is not searchable");

            var dtResult = new Search.Searcher(dataSourceinfo.xmlDataSource).Search(term, orderBy, ascending, pageNumber, recordsPerPage);

            iShareDataSet dsRecords = new iShareDataSet();
            iShareDataTable dtblRecords = new iShareDataTable();

            // Set raw content for output
            dtblRecords.RawTableContent = dtResult;

            // Add results to dataset
            dsRecords.Add(dtblRecords);

            return dsRecords;
        }

        public iShareDataSet FilterQuery(string datasourceName, string filter, string orderBy, bool ascending, int pageNumber, int recordsPerPage)
        {
            return FilterQuery(datasourceName, filter, orderBy, ascending, pageNumber, recordsPerPage, true);
        }

        public iShareDataSet FilterQuery(string datasourceName, string filter, string orderBy, bool ascending, int pageNumber, int recordsPerPage, bool bFlatten)
        {
            iShareDataSet dsResults = null;

            iShareDataSource dataSourceinfo = GetDataSource(datasourceName);

            if (dataSourceinfo != null)
            {
                dataSourceinfo.queryRecursionLimit = _recursionLimit;

                DataSourceTypes dsType = dataSourceinfo.DSType;
				if (dsType == DataSourceTypes.DS_InternalExec ||
					dsType == DataSourceTypes.DS_Internal ||
					dsType == DataSourceTypes.DS_InternalFunction ||
					dsType == DataSourceTypes.DS_InternalMerged
				)
				{
					dsResults = dataSourceinfo.MergeFilterQuery(
						_connection, filter, orderBy, ascending, pageNumber, recordsPerPage);
				}
				else
				{
					dsResults = dataSourceinfo.FilterQuery(
						_connection, filter, orderBy, ascending, pageNumber, recordsPerPage, bFlatten);
				}
            }
            else
            {
                logger.Error("FilterQuery not attempted, missing DataSource");
            }

            return dsResults;
        }

        public iShareDataSet Query(string datasourceName, string fieldValue)
        {
            logger.Debug("Query -- datasourceName: " + datasourceName + "; fieldValue: " + fieldValue);

            iShareDataSet dsResults = null;

            iShareDataSource dataSourceinfo = GetDataSource(datasourceName);

            if (dataSourceinfo == null)
				logger.Error("Query not attempted, missing DataSource");
            else
            {
                dataSourceinfo.queryRecursionLimit = _recursionLimit;

                dsResults = dataSourceinfo.Query(_connection, fieldValue);
            }

            logger.Debug("Query exit");
            return dsResults;
        }

        public iShareDataSet LocationSearch(string searchString, string dataType, string searchType, int offset, int pageSize)
        {
            return LocationSearch(searchString, dataType, searchType, offset, pageSize, false);
        }

        public iShareDataSet LocationSearch(string searchString, string dataType, string searchType, int offset, int pageSize, bool redoRank)
        {
            return LocationSearch(searchString, dataType, searchType, offset, pageSize, redoRank, false);
        }

        public iShareDataSet LocationSearch(string searchString, string dataType, string searchType, int offset, int pageSize, bool redoRank, bool getTotals)
        {
            iShareDataSet datasetResults = null;

            if (dataType.ToUpper() == "ALL")
                dataType = "";

            logger.Info("Location lookup type: '" + dataType + "'");

            if (_locationsearch == null)
            {
                _locationsearch = new LocationSearch(_connection);
            }

            if (_locationsearch == null)
                logger.Error("LocationSearch cannot instantiate.");
            else
                datasetResults = _locationsearch.QueryLocation(searchString, searchType, dataType, offset, pageSize, redoRank, getTotals);

            return datasetResults;
        }

        public long LocationSearchTotal()
        {
            long iResult = 0;

            if (_locationsearch == null)
            {
                _locationsearch = new LocationSearch(_connection);
            }

            if (_locationsearch != null)
                iResult = _locationsearch.GetTotalNumberOfRecords();

            return iResult;
        }

		#region    : FaultReporting   :

		/// <summary>
		/// Returns a new ID upon success or -1 on failure
		/// </summary>
		/// <param name="description"></param>
		/// <param name="uniqueId"></param>
		/// <param name="interaction"></param>
		/// <param name="type"></param>
		/// <param name="assetId"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public long FaultReportCreateIncident(string description, string uniqueId, string interaction, string type, string assetId, double x, double y)
		{
			long lResult = -1;

			if (_faultreporting == null)
			{
				_faultreporting = new FaultReporting(_connection);
			}

			if (_faultreporting == null)
				logger.Error("FaultReporting cannot instantiate.");
			else
				lResult = _faultreporting.CreateIncident(description, uniqueId, interaction, type, assetId, x, y);

			return lResult;
		}

		public long FaultReportUpdateIncidentInteraction(string uniqueId, string interaction)
		{
			long lResult = -1;

			if (_faultreporting == null)
			{
				_faultreporting = new FaultReporting(_connection);
			}

			if (_faultreporting == null)
				logger.Error("FaultReporting cannot instantiate.");
			else
				lResult = _faultreporting.UpdateIncidentInteraction(uniqueId, interaction);

			return lResult;
		}

		public long FaultReportArchiveIncident(long recordId)
		{
			long lResult = -1;

			if (_faultreporting == null)
			{
				_faultreporting = new FaultReporting(_connection);
			}

			if (_faultreporting == null)
				logger.Error("FaultReporting cannot instantiate.");
			else
				lResult = _faultreporting.ArchiveIncidentRecordId(recordId);

			return lResult;
		}

		public long FaultReportArchiveIncident(string uniqueId)
		{
			long lResult = -1;

			if (_faultreporting == null)
			{
				_faultreporting = new FaultReporting(_connection);
			}

			if (_faultreporting == null)
				logger.Error("FaultReporting cannot instantiate.");
			else
				lResult = _faultreporting.ArchiveIncidentUniqueId(uniqueId);

			return lResult;
		}

		#endregion


		#region : Reporting :

		/// <summary>
		/// ReportingAddEntry
		/// </summary>
		/// <returns>Returns a new ID upon success or 0 on failure</returns>
		public int ReportingAddEntry(System.Collections.Specialized.NameValueCollection keyedValues)
		{
			int iResult = 0;

			if (_reporting == null)
			{
				_reporting = new Reporting(_connection.DSNConnection);
			}

			if (_reporting == null)
				logger.Error("Reporting cannot instantiate");
			else
				iResult = _reporting.AddEntry(keyedValues);

			return iResult;

		}

		#endregion  : Reporting :

		public NewsletterLayerGroupCollection AvailableNewletters
        {
            get
            {
                NewsletterLayerGroupCollection nlgcResult = new NewsletterLayerGroupCollection();

                if (_newslettersEnabled == true)
					foreach (iShareDataSource ds in _dataSources)
					{
						if (ds.Newsletter != null)
						{
							if (nlgcResult == null)
								nlgcResult = new NewsletterLayerGroupCollection();

							// Add Newsletter to layer group collection result                            
							NewsletterLayerGroup nlgTemp = new NewsletterLayerGroup
							{
								LayerGroupId = ds.Newsletter.Id,
								LayerGroupName = ds.Newsletter.Name,
                                // Newsletters always go into a layer group calls MyNewsletters
                                MapSourceId = "MyNewsletters"
                            };							
							nlgcResult.Add(nlgTemp);
						}
					}

                return nlgcResult;
            }
        }

    }
}
