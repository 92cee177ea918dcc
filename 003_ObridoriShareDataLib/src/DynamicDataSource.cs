using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using System.Xml.XPath;

using log4net;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

using Obridor.Shared.Core;
using Obridor.Shared.Config;

#if (NETFRAMEWORK)
using log4net;
#else
using Microsoft.Extensions.Logging;
#endif

namespace Obridor.iShareData.Lib
{
	#region    : DynamicDataSource  :

	#region      : DynamicDataSource  

	public class DynamicDataSource
	{
		#region     Fields

		private static readonly ILog logger = LogManager.GetLogger("iShareDataLib" /* Log4Net QualifiedClassName - do NOT use "IShareDataLibrary.DynamicDataSource" */);

		private static List<DynamicDataSourcePlugin> plugins = new System.Collections.Generic.List<DynamicDataSourcePlugin>();

        #endregion


		private DynamicDataSource()
        {
			try
			{
				plugins = new List<DynamicDataSourcePlugin>(GetPluginList());
			}
			catch(Exception ex)
            {
				logger.Error("Unable to fetch the plugin list", ex);
            }
        }

		/// <summary>
		/// Return the plugin for the given id or null
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static DynamicDataSourcePlugin GetPlugin(string id)
		{
			DynamicDataSourcePlugin retPlugin = null;

			foreach(DynamicDataSourcePlugin ddsPlugin in GetPluginList())
			{
				if(ddsPlugin.Id == id)
				{
					retPlugin = ddsPlugin;
					break;
				}
			}

			return retPlugin;
		}

		private static DataSet RunPlugin(string command, string action, string location)
		{
			return RunPlugin(command, action, "", "", location);
		}


		private static DataSet RunPlugin(string command, string action, string fieldName, string fieldValue, string location)
		{
            if (string.IsNullOrEmpty(App.Config.Workflow.DynamicDataSourcePath))
            {
                logger.ErrorFormat("Workflow/Dynamic Data Source setting not set");
                throw new ConfigurationErrorsException("Workflow/Dynamic Data Source setting not set");
            }

            if (!File.Exists(App.Config.Workflow.DynamicDataSourcePath))
            {
                logger.ErrorFormat("Dynamic DataSource script not found: {0}", App.Config.Workflow.DynamicDataSourcePath);
                throw new FileNotFoundException("Dynamic DataSource script not found", App.Config.Workflow.DynamicDataSourcePath);
            }

            if (string.IsNullOrEmpty(App.Config.External.PythonPath))
            {
                logger.ErrorFormat("External/PythonPath setting not set");
                throw new ConfigurationErrorsException("External/PythonPath setting not set");
            }

            string sPythonExe = string.Format("{0}\\python.exe", App.Config.External.PythonPath.TrimEnd("\\/".ToCharArray()));

            // Ensure path doesn't have quotes around it as it confuses file exists check
            if (!File.Exists(sPythonExe.Trim(new char[] { '"' })))
            {
                logger.ErrorFormat("Python not found: {0}", sPythonExe);
                throw new FileNotFoundException("Python not found", sPythonExe);
            }

			// Validate Command
			if (string.IsNullOrEmpty(command))
			{
				logger.Error("No command specified");
				throw new ArgumentException("No command specified");
			}

			if(!Regex.Match(command, "^(list|call)$", RegexOptions.IgnoreCase).Success)
			{
				logger.ErrorFormat("Unknown command: {0}", command);
				throw new ArgumentException(string.Format("Unknown command: {0}", command), "Command");
			}

            // Add script name
            string sArguments = string.Format(@"""{0}""", App.Config.Workflow.DynamicDataSourcePath);

			// Add arguments
			if (!string.IsNullOrEmpty(command))
			{
				sArguments += string.Format(" {0}", command);

				if (!string.IsNullOrEmpty(action))
					sArguments += string.Format(" --{0}", action);
			}

			if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(fieldValue))
			{
				sArguments += string.Format(" {0} {1}", QuoteArgument(fieldName), QuoteArgument(fieldValue));
			}

			if (!string.IsNullOrEmpty(location))
				sArguments += string.Format(@" ""{0}""", location);

			// Run the python script
			ConsoleProcess cpProc = new ConsoleProcess(sPythonExe, sArguments, null, true);
			cpProc.OnReadyToStart +=
				(object sender, EventArgs args) =>
				{
					cpProc.ProcessStartInfo.CreateNoWindow = true;
					// Force hash seed to zero so that geopandas always returns same sorted dataframe. 
					// If this isn't done resulting csv differs each time due to randomised hash seed
					// https://stackoverflow.com/questions/30585108/disable-hash-randomization-from-within-python-program

					cpProc.ProcessStartInfo.EnvironmentVariables.Add("PYTHONHASHSEED", "0");
				};

			logger.InfoFormat("Starting Process: {0} {1}", sPythonExe, sArguments);
			var result = cpProc.Execute();

			cpProc = null;

			DataSet dsResult = new DataSet();

			if (!string.IsNullOrEmpty(result.ErrorText))
			{
				logger.Error("The plugin returned an error", new Exception(result.ErrorText));

				throw new Exception("The plugin returned an error", new Exception(result.ErrorText));
			}

			if (!String.IsNullOrEmpty(result.OutputText))
			{
				using (StringReader srXml = new StringReader(result.OutputText))
				using (XmlReader xrTemp = XmlReader.Create(srXml))
				{
					try
					{
						dsResult = new DataSet();
						dsResult.ReadXml(xrTemp, XmlReadMode.InferSchema);
					}
					catch (Exception ex)
					{
						logger.Error("An error occurred while trying to parse the dataset", ex);
						throw new Exception("An error occurred trying to parse the dataset", ex);
					}
				}

			}
			else
			{
				if (!string.IsNullOrEmpty(result.ErrorText))
				{
					logger.ErrorFormat("The data source returned an error\r\n{0}", result.ErrorText);
				}
			}

			return dsResult;
		}

		/// <summary>
		/// Wraps a value in quotes so that it is passed to the script as a single argument
		/// </summary>
		private static string QuoteArgument(string value)
		{
			string sEscaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
			sEscaped = Regex.Replace(sEscaped, @"(\\+)$", @"$1$1");
			return "\"" + sEscaped + "\"";
		}


		public static DynamicDataSourcePlugin[] GetPluginList()
		{
			if(string.IsNullOrEmpty(App.Config.Workflow.DynamicDataSourcePath))
            {
				logger.ErrorFormat("The Dynamic DataSource Path is empty in the configuration");
				throw new ConfigurationErrorsException("The Dynamic DataSource Path is empty");
            }

			// if there are already plugins, just return these
			if (plugins.Count > 0)
				return plugins.ToArray();

			string sDSDirectory = string.Format("{0}/DynamicDataSource/", Path.GetDirectoryName(App.Config.Workflow.DynamicDataSourcePath));

			List<DynamicDataSourcePlugin> dsTmpPlugins = new List<DynamicDataSourcePlugin>();
			DataSet dsResult = new DataSet();
			try
			{
				dsResult = RunPlugin("list", "", "", "", sDSDirectory);
			}
			catch (Exception ex)
			{
				dsResult.Dispose();
				logger.ErrorFormat("There was an exception while trying to retrieve the plugin list from: {0}", sDSDirectory, ex);

			}


			//Parse the xml into the DynamicDataSourcePlugin list
			try
			{ 
				dsTmpPlugins = XDocument

				.Parse(dsResult.GetXml())
				.Descendants("DataSource")
				.OrderBy(ds => (string)ds.Element("display_name"))
				.Select(ds =>
					new DynamicDataSourcePlugin
					{
						Id = ds.Element("id").Value,
						Path = ds.Element("path").Value,
						Name = ds.Element("name").Value,
						DisplayName = ds.Element("display_name").Value,
						UniqueField = ds.Element("unique_field").Value,
						Fields = DynamicDataSourcePlugin.CreateLinkFieldsCollection(ds.Element("fields").Value)
					})
				.ToList();
			}
			catch (Exception ex)
			{
				logger.Error("An error occurred while trying to parse the datasource", ex);
				throw new Exception("An error occurred trying to parse the datasource", ex);
			}
			finally
			{
				dsResult.Dispose();
			}
			//Update the plugins collection
			plugins = dsTmpPlugins;

			return dsTmpPlugins.ToArray();
		}

		/// <summary>
		/// Runs the plugin testing the source for a valid connection or files
		/// </summary>
		/// <param name="dds"></param>
		/// <returns></returns>
		public static bool TestPlugin(DynamicDataSourcePlugin dds)
		{
			if (dds == null)
			{
				logger.ErrorFormat("The supplied plugin is null");
				throw new ArgumentException("The supplied plugin in null");
			}

			DataSet dsResult = new DataSet();
			try
			{
				dsResult = RunPlugin("call", "test", "", "", dds.Path);
			}
			catch (Exception ex)
			{
				logger.Error("There was an exception while trying to test the plugin", ex);
				throw new Exception("There was an exception while trying to test the plugin", ex);
			}
			finally
			{
				dsResult.Dispose();
			}

			return true;
		}

		/// <summary>
		/// Runs the plugin preview returning rows from the source
		/// </summary>
		/// <param name="dds"></param>
		/// <returns></returns>
		public static DataSet PreviewPlugin(DynamicDataSourcePlugin dds)
		{

			if (dds == null)
			{
				logger.ErrorFormat("The supplied plugin is null");
				throw new ArgumentException("The supplied plugin in null");
			}

			DataSet dsResult = new DataSet();
			try
			{
				dsResult = RunPlugin("call", "preview", "", "", dds.Path);
			}
			catch (Exception ex)
			{
				logger.Error("There was an exception while trying to query the plugin", ex);
				throw new Exception("There was an exception while trying to query the plugin", ex);
			}

			return dsResult;
		}

		/// <summary>
		/// Query the plugin returning the data
		/// </summary>
		/// <param name="dds"></param>
		/// <param name="queryField"></param>
		/// <param name="queryValue"></param>
		/// <returns></returns>
		public static DataSet QueryPlugin(DynamicDataSourcePlugin dds, string queryField, string queryValue)
		{

			DataSet dsResult = new DataSet();

			if (string.IsNullOrEmpty(queryField))
			{
				logger.ErrorFormat("No query field specified");
				throw new ArgumentException("No query field specified");
			}

			if (string.IsNullOrEmpty(queryValue))
			{
				logger.ErrorFormat("No query value specified");
				return new DataSet(); 
			}

			try
			{
				dsResult = RunPlugin("call", "query", queryField, queryValue, dds.Path);
			}
			catch (Exception ex)
			{
				logger.Error("There was an exception while trying to query the plugin", ex);
				throw new Exception("There was an exception while trying to query the plugin", ex);
			}

			return dsResult;
		}

	}

	#endregion

	#endregion
}
