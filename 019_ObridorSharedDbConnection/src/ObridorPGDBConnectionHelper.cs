/*
 * Holds DataShare connection settings, read from an XML configuration file, in static fields, and
 * checks or adds the connection entries that other configuration files need. The static
 * constructor loads the SSL flag, SSL mode and DSN on first use of the class, and Refresh reloads
 * them. EnsureDataShareConnectionExists follows the root config file to the DataShare file and
 * shows a message box when its DSN is missing or invalid. EnsureRequiredWorkflowConnectionsExist
 * loads the workflow file once and hands it to two helpers that add DataShare and Webservices
 * entries when absent, each rewriting the file after an addition.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Obridor.Shared.Core;
using static Obridor.Shared.Config.App;
using log4net;

namespace Obridor.Shared.DbConnection
{
    public class ObridorPGDBConnectionHelper
    {
        /// <summary>
        /// Filled by LoadConfig from the default DataShare config; they keep their initial false
        /// and empty values if loading fails before reaching them.
        /// </summary>
        public static bool bSSL = false;
        public static string sSslMode = string.Empty;
        public static string IShareDataBaseConnectionString = string.Empty;

        /// <summary>
        /// XPath paths into the default DataShare config document, read by LoadConfig.
        /// </summary>
        private static string KeySSL = "iShareData/iShareDataBase/SSL";
        private static string KeySSLMode = "iShareData/iShareDataBase/SslMode";
        private static string KeyDSN = "iShareData/iShareDataBase/DSN";

        private static ILog logger = null;

        /// <summary>
        /// Runs once, before the first access to any static member, so the public fields are
        /// already loaded when read.
        /// </summary>
        static ObridorPGDBConnectionHelper()
        {
            logger = LogManager.GetLogger("ObridorDbConnection");
            LoadConfig();
        }

        /// <summary>
        /// Loads the settings from the configuration
        /// </summary>
        private static void LoadConfig()
        {
            logger.Debug("Calling connection helper, loading " + Obridor.Shared.Config.App.Config.GetDataShareRootPath());

            try
            {
                // Each field is assigned in turn, so an exception partway, such as a missing node
                // making InnerText throw, leaves the earlier fields updated and the later ones at
                // their previous values; the exception is only logged.
                XmlDocument xmldoc = loadDefaultConfig();
                // Compared after lowercasing, so "True" or "TRUE" give true, while any other text,
                // such as "1" or "yes", gives false.
                ObridorPGDBConnectionHelper.bSSL = xmldoc.SelectSingleNode(KeySSL).InnerText.ToLower() == "true" ? true : false;
                ObridorPGDBConnectionHelper.sSslMode = xmldoc.SelectSingleNode(KeySSLMode).InnerText;
                ObridorPGDBConnectionHelper.IShareDataBaseConnectionString = xmldoc.SelectSingleNode(KeyDSN).InnerText;
            }
            catch (Exception ex)
            {
                logger.Error("Problem loading datashare config file", ex);
            }
            logger.Debug("");
        }

        /// <summary>
        /// Reload the database configuration
        /// </summary>
        public static void Refresh()
        {
            // Overwrites the static fields in place; a caller that copied a value earlier keeps
            // the old string.
            logger.Debug("Reloading datashare configuration file");
            LoadConfig();
        }

        /// <summary>
        /// Load the current configuration
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202")]
        private static XmlDocument loadDefaultConfig()
        {
            // Any failure to open, read or parse this file propagates to LoadConfig, which catches
            // and logs it.
            string iShareDataXml = Obridor.Shared.Config.App.Config.GetDataShareDefaultConfigPath();

            StreamReader sr = null;
            FileStream fs = null;

            XmlDocument xmldoc = new XmlDocument();

            try
            {
                fs = new FileStream(iShareDataXml, FileMode.Open, FileAccess.Read);

                sr = new StreamReader(fs);
                string xmlString = sr.ReadToEnd();

                xmldoc.LoadXml(xmlString);

            }
            finally
            {
                //Ensure open file is closed
                if (null != sr) { sr.Close(); }
                // Closing the reader also closes the stream it wraps, so the stream is closed a
                // second time here, which is the case the CA2202 suppression covers.
                if (null != fs) { fs.Close(); }
            }

            return xmldoc;
        }

        public static void EnsureDataShareConnectionExists()
        {
            logger.Debug("Checking for DataShare connection");

            var iShareDataRootFileName = Obridor.Shared.Config.App.Config.GetDataShareRootPath();

            // With no root file the check is skipped with only a log entry and no message box.
            if (!File.Exists(iShareDataRootFileName))
            {
                logger.ErrorFormat("Unable to check for DataShare connection as the iShareDataRoot config file doesn't exist", iShareDataRootFileName);
                return;
            }

            XDocumentUtils iShareDataRootParent = null;
            using (StreamReader sr = new StreamReader(iShareDataRootFileName))
            {
                iShareDataRootParent = XDocumentUtils.Create(sr, LoadOptions.None);
            }

            var iShareDataRootDir = Path.GetDirectoryName(Path.GetFullPath(iShareDataRootFileName));

            var datashareFilenameLeaf = iShareDataRootParent.XPathSelectElement("Configurations/Config").Value;
            // The Config value from the root file is combined with the root file's folder and its
            // extension forced to .xml: for C:\cfg\root.xml and a Config value of sub\share.txt
            // this gives C:\cfg\sub\share.xml. An absolute Config value replaces the folder,
            // because Path.Combine keeps a rooted second part.
            var datashareFilename = Path.GetFullPath(Path.ChangeExtension(Path.Combine(iShareDataRootDir, datashareFilenameLeaf), ".xml"));

            XDocumentUtils dataShareConfig = null;
            // No existence check is made for this file, so a missing DataShare file makes the
            // StreamReader constructor throw to the caller.
            using (StreamReader sr = new StreamReader(datashareFilename))
            {
                dataShareConfig = XDocumentUtils.Create(sr, LoadOptions.None);
            }

            // Starts true so that a missing DSN element or an empty DSN shows the warning without
            // building a connection.
            bool connectionNeedsToBeAdded = true;

            var connectionElement = dataShareConfig.XPathSelectElement("iShareData/iShareDataBase/DSN");
            if (connectionElement != null
                && !String.IsNullOrEmpty(connectionElement.Value))
            {
                var connection = new ObridorPGDBConnection(connectionElement.Value, "");
                // Validity is whatever HasValidConnectionString of the new ObridorPGDBConnection
                // reports for the DSN text.
                connectionNeedsToBeAdded = !connection.HasValidConnectionString;
            }

            if (connectionNeedsToBeAdded)
            {
                logger.Error("DataShare connection is missing or invalid");
                // The warning only informs the user; no file is written or changed.
                AutoMessageBox.Show("The DataShare database connection is missing or invalid.",
                    "DataShare connection is missing or invalid",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
        }

        /// <summary>
        /// Ensure that the workflow xml configuration file contains the required datasources/connections i.e Datashare and Webservices. Will automically create these connections in the workflow xml configuration file if missing
        /// </summary>
        public static void EnsureRequiredWorkflowConnectionsExist()
        {
            var workflowFileName = Obridor.Shared.Config.App.Config.Workflow.Settings;
            var iShareDataRootFileName = Obridor.Shared.Config.App.Config.GetDataShareRootPath();

            logger.Debug("Checking for workflow DataShare connection");

            // Both files must exist; if either is missing the method logs and returns without
            // touching anything.
            if (!File.Exists(workflowFileName))
            {
                logger.ErrorFormat("Unable to check for workflow DataShare entries as the workflow config file doesn't exist: '{0}'", workflowFileName);
                return;
            }

            if (!File.Exists(iShareDataRootFileName))
            {
                logger.ErrorFormat("Unable to check for workflow DataShare entries as the iShareDataRoot config file doesn't exist", iShareDataRootFileName);
                return;
            }

            XDocumentUtils workflow = null;
            using (StreamReader sr = new StreamReader(workflowFileName))
            {
                workflow = XDocumentUtils.Create(sr);
            }

            // Both helpers receive the same in-memory document, so when the DataShare entry is
            // added and written first, the Webservices step adds to that document and its later
            // write keeps both entries. DataShare goes in with AddFirst and Webservices with Add,
            // so after both run DataShare is the first of the Connections children and Webservices
            // the last.
            EnsureDatashareWorkflowConnectionExists(workflow, workflowFileName, iShareDataRootFileName);
            EnsureWebservicesWorkflowConnectionExists(workflow, workflowFileName, iShareDataRootFileName);
        }

        /// <summary>
        /// Ensure that the workflow xml configuration file contains the required datasource in the connections eleemnt i.e Datashare. Will automically create these connection in the workflow xml configuration file if missing
        /// </summary>
        private static void EnsureDatashareWorkflowConnectionExists(XDocumentUtils workflow, string workflowFileName, string iShareDataRootFileName)
        {
            //Check if workflow DataShare connection exists in Connections node and if yes, just return.
            if (workflow.XPathSelectElement("Workflow/Connections/Connection[Name = 'DataShare']") != null)
            {
                // The XPath compares the Name child's text exactly, so a connection named
                // 'datashare' does not count and another entry would be added.
                logger.Debug("Workflow DataShare connection exists");
                return;
            }

            logger.Info("Workflow configuration doesn't contain a DataShare entry. Creating one");

            //Otherwise, try to use iShareData.xml connection.

            //Get iSharedata.xml (client (webservices) Connection)
            XDocumentUtils iShareDataRootParent = null;
            using (StreamReader sr = new StreamReader(iShareDataRootFileName))
            {
                iShareDataRootParent = XDocumentUtils.Create(sr);
            }

            var datashareFilenameLeaf = iShareDataRootParent.XPathSelectElement("Configurations/Config").Value;
            // Unlike EnsureDataShareConnectionExists, this method takes the DataShare file path
            // from GetDataShareConfigPath.
            var datashareFilename = Obridor.Shared.Config.App.Config.GetDataShareConfigPath(datashareFilenameLeaf);

            if (!File.Exists(datashareFilename))
            {
                logger.ErrorFormat("Unable to check for workflow DataShare entry as the datashare config file doesn't exist", datashareFilename);
                return;
            }

            XDocumentUtils iShareData = null;
            using (StreamReader sr = new StreamReader(datashareFilename))
            {
                iShareData = XDocumentUtils.Create(sr);
            }

            //Using DSN ConnectionString to create into workflow one
            var dsnConnectionString = iShareData.XPathSelectElement("iShareData/iShareDataBase/DSN").Value;

            //Divide DSNConnectionString into connectionStringParts 
            var connectionStringParts = new List<string>(dsnConnectionString.Split(';'));
            // The DSN is split on ';' into key=value segments, with keys lowercased and values
            // kept as written. Keys are not trimmed, so "Data Source = db" stores "data source "
            // and fails the required-key check. For example "Data Source=db1;Location=gis;User
            // ID=u;Password=p;Extended Properties=5433;" yields five entries, and the trailing
            // empty segment is skipped.
            var partDict = new Dictionary<string, string>();
            connectionStringParts.ForEach(x =>
            {
                if (!String.IsNullOrEmpty(x))
                {
                    string[] keyValue = x.Split(new[] { '=' }, 2);
                    // Everything after the first '=' is kept as the value. A segment with no '=' throws
                    // IndexOutOfRangeException, and a key that repeats throws ArgumentException
                    // from Add.
                    partDict.Add(keyValue[0].ToLower(), keyValue[1]);
                }
            });

            //Validate connection strings
            if (partDict.ContainsKey("data source") && partDict.ContainsKey("location")
                                                    && partDict.ContainsKey("user id")
                                                    && partDict.ContainsKey("password")
                                                    && partDict.ContainsKey("extended properties"))
            {
                //Create Connection in workflow with correct connections
                workflow.XPathSelectElement("Workflow/Connections").AddFirst(
                       new XElement("Connection",
                           new XElement("Name", "DataShare"),
                           new XElement("Type", "PostGres"),
                           new XElement("Server", partDict["data source"]),
                           new XElement("Database", partDict["location"]),
                           new XElement("Username", partDict["user id"]),
                           new XElement("Password", partDict["password"]),
                           new XElement("Port", Regex.Match(partDict["extended properties"], @"^\d{2,5}$").Success
                               ? partDict["extended properties"]
                               : "5432")
                        )
                    );

                // The entry just added needed all five keys, and its Port took the Extended
                // Properties value only when the whole value is two to five digits, so "5433" is
                // kept while "1" or "port=5433" becomes 5432. The whole document is then
                // serialized and the StreamWriter overwrites the workflow file.
                var xmlHeaderStr = workflow.FormattedXML;

                using (StreamWriter writer = new StreamWriter(workflowFileName))
                {
                    writer.Write(xmlHeaderStr);
                }

                logger.DebugFormat("Workflow DataShare connection successfully added to '" + datashareFilename + "'");

            }
            else
            {
                //Unable to create Connection in workflow xml as the datashare connection in incorrect format or lacking required credentials
                logger.Error("Can't create Workflow Connection from the DataShare connection string");
                // Reached when any of the five keys is missing; the workflow file is left
                // unchanged and the Webservices step still runs afterwards.
                AutoMessageBox.Show("Unable to create a Workflow Connection from the DataShare connection string as it's not in the correct format or doesn't contain all the necessary values.",
                    Application.ProductName,
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Adds a Webservices connection built from the DataShare file's ClientConnection element
        /// when the workflow has none, appending it after existing connections and rewriting the
        /// workflow file.
        /// </summary>
        private static void EnsureWebservicesWorkflowConnectionExists(XDocumentUtils workflow, string workflowFileName, string iShareDataRootFileName)
        {
            //Check if Webservices Connection exists in Connections node and if yes, just return.
            if (workflow.XPathSelectElement("Workflow/Connections/Connection[Name = 'Webservices']") != null)
            {
                logger.Debug("Workflow Webservices connection exists");
                return;
            }

            logger.Info("Workflow configuration doesn't contain a Webservices entry. Creating one");

            //Otherwise, try to use DataShare (client connection )

            //Get iSharedata.xml (client (webservices) Connection)
            XDocumentUtils iShareDataRootParent = null;
            using (StreamReader sr = new StreamReader(iShareDataRootFileName))
            {
                iShareDataRootParent = XDocumentUtils.Create(sr);
            }

            var datashareFilenameLeaf = iShareDataRootParent.XPathSelectElement("Configurations/Config").Value;
            var datashareFilename = Obridor.Shared.Config.App.Config.GetDataShareConfigPath(datashareFilenameLeaf);

            // A missing DataShare file or ClientConnection element ends the method with only a log
            // entry, leaving the workflow unchanged.
            if (!File.Exists(datashareFilename))
            {
                logger.ErrorFormat("Unable to check for Workflow Webservices entry as the DataShare config file doesn't exist", datashareFilename);
                return;
            }

            XDocumentUtils iShareData = null;
            using (StreamReader sr = new StreamReader(datashareFilename))
            {
                iShareData = XDocumentUtils.Create(sr);
            }

            var dataShareConnectionXml = iShareData.XPathSelectElement("iShareData/iShareDataBase/ClientConnection");
            if (dataShareConnectionXml == null)
            {
                logger.ErrorFormat("No client connection found in DataShare, cannot add Webservices to Workflow connections.");
                return;
            }
            // The false flag and the placeholder application name differ from the arguments
            // ObridorPGDBConnection passes to the base class; only Server, Database, Username,
            // Password and Port are read from this instance.
            var dataShareConnectionInstance = new ObridorBasePGDBConnection(dataShareConnectionXml, false, "if you see this, something is wrong");

            //Try to create Connection in workflow with correct values
            workflow.XPathSelectElement("Workflow/Connections").Add(
                   new XElement("Connection",
                       new XElement("Name", "Webservices"),
                       new XElement("Type", "PostGres"),
                       new XElement("Server", dataShareConnectionInstance.Server),
                       new XElement("Database", dataShareConnectionInstance.Database),
                       new XElement("Username", dataShareConnectionInstance.Username),
                       new XElement("Password", dataShareConnectionInstance.Password),
                       new XElement("Port", dataShareConnectionInstance.Port)
                    )
                );
            // Overwrites the workflow file with the whole document, not just the new entry.
            var xmlHeaderStr = workflow.FormattedXML;
            using (StreamWriter writer = new StreamWriter(workflowFileName))
            {
                writer.Write(xmlHeaderStr);
            }

            logger.DebugFormat("Workflow DataShare connection successfully added to '" + datashareFilename + "'");
        }

    }
}
