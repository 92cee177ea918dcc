/*
 * Reads one data source's settings from its XML configuration element and runs queries against it,
 * returning tables wrapped as iShareDataSet entries. A public query method first clears the shared
 * buffers _result, _data and _loop. An internal method then fetches rows through IShareDbInfo or a
 * dynamic plugin and, for each configured lookup, gathers key values and runs the lookup source
 * (found through HdlParent) with the same buffers and counter. ProcessQueryResult drops entries
 * with repeated table names, and FlattenTables merges the tables into one. SetLinkFields, column
 * reordering and pruning, and RefineFieldNames then shape that first table. The buffers are
 * instance fields, so each call replaces the previous call's results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Xml;
using System.Data.Common;

using log4net;
using Obridor.Shared.Core;
using Obridor.iShareData.Search;
using Obridor.Shared.DbConnection;

namespace Obridor.iShareData.Lib
{
	/// <summary>
	/// Instances built with the parameterless constructor keep every field at its declared default;
	/// the XML constructor fills them from configuration.
	/// </summary>
	public class iShareDataSource
	{
		private static readonly ILog logger = LogManager.GetLogger("iShareDataLib");

		private string _tableName = String.Empty;
		
		/// <summary>
		/// Filled side by side: _result holds the raw DataTables of the current query chain, while
		/// _data wraps each table with field metadata via AppendiShareDataTable.
		/// </summary>
		private DataSet _result = new DataSet();
		private iShareDataSet _data = new iShareDataSet();
		/// <summary>
		/// Counts queries already run in the current chain and is compared against
		/// queryRecursionLimit; lookups add to it and hand the total back.
		/// </summary>
		private int _loop;
		/// <summary>
		/// Created on first use from the first connection passed in and reused by later queries.
		/// </summary>
		private IShareDbInfo _dbInfo;
		private string _dbType = "";
		private XmlDocument _xml = new XmlDocument();

        #region public variables
        public bool bIsInternalDataSource;
		public bool bShowError;
		public string sName = String.Empty;
		public string sDisplayName = String.Empty;
		public string sSchema = String.Empty;
		public string sHelpInfo = String.Empty;
		public string sGroupName = String.Empty;
        public string sDSN = String.Empty;
		public string XmlLocation = String.Empty;
		public string Limit = String.Empty;
		public string XmlResponse = String.Empty;
		public string XmlTransform = String.Empty;
		public DataTable dtHold = null;

		public int iNumberOfRecords = 0;
		public bool bNullAsNull = false;
		public DataSourceTypes DSType = DataSourceTypes.DS_Standard;
		public bool bExecuteCommand = false;
		public string sSQL = String.Empty;
		public string sFunction = String.Empty;
		public string sQueryField = String.Empty;
		public string[] QueryFields = new String[0];
		public Shared.Core.LinkFieldsCollection Fields = new Shared.Core.LinkFieldsCollection();
		public string FieldsOrder = String.Empty;
		public string sFilterQueryOrderField = String.Empty;
		public XmlNode xmlDataSource = null;
		public ParamCollection Params = new ParamCollection();
		public TableCollection Tables = new TableCollection();
		public SearchFieldCollection SearchFields = new SearchFieldCollection();
		public string sStringNullField = String.Empty;
		public string sNumberNullField = String.Empty;
		public string sDateTimeNullField = String.Empty;
		/// <summary>
		/// With the default 5, a chain runs at most five queries (the main one plus lookups, nested
		/// or not), because each fetch adds one to _loop and InternalQuery stops once _loop reaches
		/// the limit.
		/// </summary>
		public int queryRecursionLimit = 5;
        public int TypeIndex = -1;
        public ViewChartCollection viewCharts;
		public NewsletterDefinition Newsletter;

		/// <summary>
		/// Must be set before querying a source that has lookups, because getResultFields, the
		/// lookup chaining and FlattenTables resolve other sources by name through it.
		/// </summary>
		public iShareDataConfig HdlParent = null;
		public LookupDataSourceCollection LookupDataSources = new LookupDataSourceCollection();

		public string sUniqueField = String.Empty;
		public bool bNeedsUpdating = false;
		public bool bSearchable = false;
		public bool bCreateIndexDiskOnly = false;
        public string sSearchDataSourceName = String.Empty;
        public string sSearchTableOrViewName = String.Empty;
		public string sSearchIndexDirectory = String.Empty;
		public bool bAllMatch = true;
		public bool bExactMatchOnly = false;
		public bool bThreePassSearch = false;

		#endregion


		public iShareDataSource()
		{
		}
		/// <summary>
		/// Every lookup is a relative XPath from datasourceConfigXml, and GetXMLNodeValue returns
		/// an empty string for a missing element, so absent settings become empty strings.
		/// </summary>
		public iShareDataSource(XmlNode datasourceConfigXml)
		{
			xmlDataSource = datasourceConfigXml;

			sName = GetXMLNodeValue("Name");
            sDisplayName = GetXMLNodeValue("DisplayName");
			sSchema = GetXMLNodeValue("Schema");
            sHelpInfo = GetXMLNodeValue("HelpInfo");
            iNumberOfRecords = 0;
            // TryParse writes 0 when the attribute is missing or not an integer, so
            // iNumberOfRecords stays 0 in those cases.
            XmlNode resultsNode = GetXMLNode("Results");
            if (resultsNode != null)
                int.TryParse(GetXmlAttributeValue(resultsNode, "numberOfRecords"), out iNumberOfRecords);
			bShowError = false;
			XmlNode xNode = GetXMLNode("HelpInfo");
			if (xNode != null)
			{
				// Compared case-insensitively, so "YES" also enables it; any other value leaves
				// bShowError false.
				if (GetXmlAttributeValue(xNode, "show").Equals("yes", StringComparison.OrdinalIgnoreCase))
				{
					bShowError = true;
				}
			}
			sGroupName = GetXMLNodeValue("GroupName");
			// A Type element is required, because GetXmlAttributeValue reads its Attributes
			// without a null check.
			XmlNode type = datasourceConfigXml.SelectSingleNode("Type");
			sQueryField = GetXMLNodeValue("QueryField");
			sFilterQueryOrderField = GetXMLNodeValue("FilterQueryOrderField");
			// Only the exact text True sets these two flags; "true" leaves them false, unlike the
			// SearchFields attributes below, which are lower-cased before comparing.
			bNullAsNull = (GetXMLNodeValue("NULLAsNULL").ToString() == "True" ? true : false);
			sStringNullField = GetXMLNodeValue("StringNullField");
			sNumberNullField = GetXMLNodeValue("NumberNullField");
			sDateTimeNullField = GetXMLNodeValue("DateTimeNullField");
			bExecuteCommand = (GetXMLNodeValue("ExecuteCommand").ToString() == "True" ? true : false);
			bIsInternalDataSource = ConvertUtils.StringToBool(GetXmlAttributeValue(type, "Internal"));
			// A source marked Internal whose DSType is absent or Standard is promoted to
			// DS_Internal, so InternalQuery sends it through GetDataFromInternalDataSource.
			DSType = GetDataSourceType(GetXmlAttributeValue(type, "DSType"));
			if (bIsInternalDataSource && DSType == DataSourceTypes.DS_Standard)
				DSType = DataSourceTypes.DS_Internal;
			// RSS sources read feed settings; every other type reads DSN and SQL instead.
			if (DSType == DataSourceTypes.DS_RSS)
			{
				XmlLocation = GetXMLNodeValue("Type/RSS");
				Limit = GetXMLNodeValue("Type/RSSNum");
				XmlTransform = GetXMLNodeValue("Type/RSSTransformation");
			}
			else
			{
				sDSN = GetXMLNodeValue("Type/DSN");
				sSQL = GetXMLNodeValue("Type/SQL");
			}
			sFunction = GetXMLNodeValue("Function");

			Params.Load(datasourceConfigXml.SelectSingleNode("Params"));
			Tables.Load(datasourceConfigXml.SelectSingleNode("Tables"));
			SearchFields.Load(datasourceConfigXml.SelectSingleNode("SearchFields"));

			bool bFieldsOrder = false;

			// FieldsOrder is taken verbatim from the FieldsOrder attribute when present. Otherwise
			// it is built from the field element texts and then each lookup's result field names;
			// for example, fields A and B plus lookup field C give "A,B,C" after the trailing
			// comma is removed.
			XmlNode NodeResults = datasourceConfigXml.SelectSingleNode("Results/Fields");
			if (NodeResults != null)
			{
                if (NodeResults.Attributes["FieldsOrder"] != null)
				{
					bFieldsOrder = true;
					FieldsOrder = NodeResults.Attributes["FieldsOrder"].InnerText;
				}

				int ChildNodeCount = NodeResults.ChildNodes.Count;
				// The array is sized by all child nodes and filled by position, so a comment or
				// text node among the fields leaves a null entry at its index.
				QueryFields = new string[ChildNodeCount];
				for (int a = 0; a < NodeResults.ChildNodes.Count; a++)
				{
					XmlNode xNodeChild = NodeResults.ChildNodes[a];
                    if (xNodeChild.GetType().ToString() == "System.Xml.XmlElement")
                    {
                        QueryFields[a] = xNodeChild.InnerText;
                        if (!bFieldsOrder)
                            FieldsOrder += xNodeChild.InnerText + ",";

                        // Each field element also becomes a LinkFieldDefinition; a BaseUrl or
                        // UniqueId attribute later makes SetLinkFields render it as a hyperlink.
                        Shared.Core.LinkFieldDefinition fieldDefinition = new Shared.Core.LinkFieldDefinition();
						fieldDefinition.Name = QueryFields[a];
						if (xNodeChild.Attributes["DisplayName"] != null)
							fieldDefinition.DisplayName = xNodeChild.Attributes["DisplayName"].InnerText;
						if (xNodeChild.Attributes["BaseUrl"] != null)
							fieldDefinition.BaseUrl = xNodeChild.Attributes["BaseUrl"].InnerText;
						if (xNodeChild.Attributes["UniqueId"] != null)
							fieldDefinition.UniqueIdField = xNodeChild.Attributes["UniqueId"].InnerText;
						if (xNodeChild.Attributes["Target"] != null)
							fieldDefinition.Target = xNodeChild.Attributes["Target"].InnerText;
						if (xNodeChild.Attributes["TableName"] != null)
							fieldDefinition.TableName = xNodeChild.Attributes["TableName"].InnerText;
						
						Fields.Add(fieldDefinition);
					}
				}
			}


			LookupDataSources = new LookupDataSourceCollection();
			if (datasourceConfigXml.SelectNodes("Results/LookupDatasources").Count != 0)
			{
				// Only the first LookupDatasources element is read. Each child must contain Name
				// and UniqueField elements, since their InnerText is read without a null check.
				XmlNode nodeRelationships = datasourceConfigXml.SelectNodes("Results/LookupDatasources")[0];
				int relationshipCount = nodeRelationships.ChildNodes.Count;

				foreach (XmlNode xNodeRelationship in nodeRelationships.ChildNodes)
				{
					LookupDataSource lookupDataSource = new LookupDataSource();
					lookupDataSource.Name = xNodeRelationship.SelectSingleNode("Name").InnerText;
					lookupDataSource.UniqueField = xNodeRelationship.SelectSingleNode("UniqueField").InnerText;
					XmlNode fieldNodes = xNodeRelationship.SelectSingleNode("Fields");
					if (fieldNodes != null)
					{
						lookupDataSource.ResultFields.LoadNodeList(fieldNodes.ChildNodes);
						if (!bFieldsOrder)
						{
							foreach (Shared.Core.BaseFieldDefinition bfd in lookupDataSource.ResultFields)
							{
								FieldsOrder += bfd.Name + ",";
							}
						}
					}
					LookupDataSources.Add(lookupDataSource);
				}
			}
			// The trailing comma is trimmed only from a built FieldsOrder, never from an attribute
			// value.
			if (!bFieldsOrder && FieldsOrder.Length > 0 && FieldsOrder[FieldsOrder.Length - 1] == ',')
				FieldsOrder = FieldsOrder.Substring(0, FieldsOrder.Length - 1);

			// viewCharts stays null unless at least one Views/Chart element exists; Newsletter
			// likewise stays null without a Newsletter element.
			if (datasourceConfigXml.SelectNodes("Views").Count != 0)
			{
				XmlNodeList viewsNode = datasourceConfigXml.SelectNodes("Views/Chart");
				if (viewsNode != null)
				{
					if (viewsNode.Count > 0)
					{
						viewCharts = new ViewChartCollection();
						viewCharts.Load(viewsNode);
					}
				}
			}

			if (datasourceConfigXml.SelectNodes("Newsletter").Count != 0)
            {
				Newsletter = new NewsletterDefinition(datasourceConfigXml.SelectSingleNode("Newsletter"));
            }

			sUniqueField = GetXMLNodeValue("UniqueField");
			// A source counts as searchable as soon as it has one SearchFields/SearchField
			// element.
			bSearchable = (datasourceConfigXml.SelectNodes("SearchFields/SearchField").Count != 0 ? true : false);
			XmlNode searchInformationNode = datasourceConfigXml.SelectSingleNode("SearchFields");
			if (searchInformationNode != null)
			{
				// The listed attributes are matched by exact name, and any other attribute is
				// ignored. Boolean values are lower-cased before comparing with "true", and an
				// absent AllMatch keeps its default of true.
				foreach (XmlNode x in searchInformationNode.Attributes)
				{
					switch(x.Name)
					{
						case "DataSourceName":
							sSearchDataSourceName = x.InnerText;
							break;
						case "IndexDirectory":
							sSearchIndexDirectory = x.InnerText;
							break;
						case "TableOrViewName":
							sSearchTableOrViewName = x.InnerText;
							break;
						case "CreateIndexOnDisk":
							bCreateIndexDiskOnly = (x.InnerText.ToLower() == "true" ? true : false);
							break;
						case "AllMatch":
							bAllMatch = (x.InnerText.ToLower() == "true"? true : false);
							break;
						case "ExactMatchOnly":
							bExactMatchOnly = (x.InnerText.ToLower() == "true" ? true : false);
							break;
						case "ThreePassSearch":
							bThreePassSearch = (x.InnerText.ToLower() == "true" ? true : false);
							break;
					}
				}
			}
		}
		~iShareDataSource()
		{
			if (_dbInfo != null)
				_dbInfo = null;
		}

		/// <summary>
		/// Empty text gives DS_Standard. Enum.Parse is case-sensitive here and also accepts numeric
		/// strings, and any text it rejects maps to DS_Unknown rather than throwing.
		/// </summary>
		private DataSourceTypes GetDataSourceType(string type)
		{
			if (string.IsNullOrEmpty(type)) return DataSourceTypes.DS_Standard;
			try
			{
				return ((DataSourceTypes)Enum.Parse(typeof(DataSourceTypes), type));
			}
			catch
			{
				return DataSourceTypes.DS_Unknown;
			}
		}


		/// <summary>
		/// Keeps the first entry for each table name and drops later ones, so _data entries added
		/// several times by the lookup copy loops appear once; for example, names [A, A.B, A.B]
		/// give [A, A.B].
		/// </summary>
		private iShareDataSet ProcessQueryResult()
		{
			iShareDataSet lResult = new iShareDataSet();
			ArrayList arrQueryResult = new ArrayList();

			foreach (iShareDataTable result in _data)
			{
				bool bContains = false;
				foreach (object value in arrQueryResult)
				{
					if (result.RawTableContent.TableName == value.ToString())
					{
						bContains = true;
					}
				}
				if (!bContains)
				{
					arrQueryResult.Add(result.RawTableContent.TableName);
					lResult.Add(result);
				}
			}
			return lResult;
		}
		/// <summary>
		/// Resets the buffers and the counter before running, so results never accumulate across
		/// calls; bFlatten chooses between one merged table and the separate per-source tables.
		/// </summary>
		public iShareDataSet FilterQuery(ObridorPGDBConnection connection, string sWhere, string sOrderBy, bool bOrderAsc, int iPage, int iPageRecs, bool bFlatten)
		{
			_loop = 0;
			_tableName = sName;
			_data.Clear();
			_result.Tables.Clear();
			// Only the first table is shaped below; after flattening it holds the merged result.
			InternalFilterQuery(connection, sName, sWhere, sOrderBy, bOrderAsc, iPage, iPageRecs);
			iShareDataSet lResult = ProcessQueryResult();
			if (bFlatten)
			{
				FlattenTables(ref lResult, ref HdlParent, FieldsOrder);
			}
			Shared.Core.LinkFieldsCollection resultFields = getResultFields();
			if (lResult.Count > 0)
			{
				// SetLinkFields and the FieldsOrder steps match columns by their configured names,
				// so RefineFieldNames, which renames columns to display names, has to run last.
				SetLinkFields(ref lResult[0].RawTableContent, resultFields);
				DataUtils.ReorderTableFields(ref lResult[0].RawTableContent, FieldsOrder);
				DataUtils.RemoveUnusedColumns(ref lResult[0].RawTableContent, FieldsOrder);
				RefineFieldNames(ref lResult[0].RawTableContent, resultFields);
			}
			return lResult;
		}
		/// <summary>
		/// Runs a single internal query with no lookup chaining, flattening or link formatting. It
		/// does not reset _loop, because the merge path never reads it.
		/// </summary>
		public iShareDataSet MergeFilterQuery(ObridorPGDBConnection connection, string sWhere, string sOrderBy, bool bOrderAsc, int iPage, int iPageRecs)
		{
			_tableName = sName;
			_data.Clear();
			_result.Tables.Clear();

			Shared.Core.LinkFieldsCollection resultFields = getResultFields();
			InternalMergeFilterQuery(connection, _tableName, sWhere, sOrderBy, bOrderAsc, iPage, iPageRecs);
			iShareDataSet lResult = ProcessQueryResult();
			return lResult;
		}
		/// <summary>
		/// Same pipeline as FilterQuery with flattening always on, driven by one value of
		/// sQueryField.
		/// </summary>
		public iShareDataSet Query(ObridorPGDBConnection connection, string fieldValue)
		{
			_loop = 0;
			_tableName = sName;
			_data.Clear();
			_result.Tables.Clear();
			InternalQuery(connection, fieldValue, null);
			iShareDataSet lResult = ProcessQueryResult();
			FlattenTables(ref lResult, ref HdlParent, FieldsOrder);

			Shared.Core.LinkFieldsCollection resultFields = getResultFields();
			if (lResult.Count > 0)
			{
				SetLinkFields(ref lResult[0].RawTableContent, resultFields);
				DataUtils.ReorderTableFields(ref lResult[0].RawTableContent, FieldsOrder);
				DataUtils.RemoveUnusedColumns(ref lResult[0].RawTableContent, FieldsOrder);
				RefineFieldNames(ref lResult[0].RawTableContent, resultFields);
			}
			return lResult;
		}
		/// <summary>
		/// Joins the values as "a, b, c" and runs them as one query value. It needs at least one
		/// value, because the final Substring removes two characters, and it returns the raw
		/// _result tables without wrapping or shaping.
		/// </summary>
		public DataSet Query(ObridorPGDBConnection connection, string[] fieldValues)
		{
			string sAllfieldValues = "";
			foreach (string fieldValue in fieldValues)
			{
				sAllfieldValues = sAllfieldValues + fieldValue;
				sAllfieldValues = sAllfieldValues + ", ";
			}
			sAllfieldValues = sAllfieldValues.Substring(0, sAllfieldValues.Length - 2);
			_loop = 0;
			_tableName = sName;
			_result.Tables.Clear();
			InternalQuery(connection, sAllfieldValues, null);
			return _result;
		}

		/// <summary>
		/// DS_InternalFunction sources build a call to sFunction with the parameters carried in the
		/// WHERE text, followed by sHelpInfo appended verbatim, and throw when no parameters were
		/// given. Every other type treats sSQL as a subquery that IShareDbInfo filters, orders and
		/// pages.
		/// </summary>
		private DataTable GetDataFromInternalDataSource(string tableName, string sWhere, string sOrderBy, string[] aParameters, bool bOrderAsc, int iPage, int iPageRecs)
		{
			string getMergeFilterQuery = sSQL;
			if (DSType == DataSourceTypes.DS_InternalFunction)
			{
				string p = string.Empty;
				if (aParameters != null && aParameters.Length != 0)
				{
					p = String.Join(",", Array.ConvertAll<string, string>(aParameters, ToSqlLiteral));
					getMergeFilterQuery = "SELECT * FROM " + sFunction + "(" + p + ") " + sHelpInfo;
				}
				else
				{
					throw new ArgumentException("No parameters smuggled in WHERE clause", "sWhere");
				}
			}
			else
			{
				// A trailing semicolon would be invalid inside the parentheses; for example,
				// "SELECT a FROM t;" becomes "SELECT * FROM (SELECT a FROM t) ds".
				getMergeFilterQuery = "SELECT * FROM (" + getMergeFilterQuery.TrimEnd(';') + ") ds";
			}
			return _dbInfo.GetMergeFilterQueryResult(tableName, getMergeFilterQuery, sFilterQueryOrderField, sWhere, sOrderBy, bOrderAsc, iPage, iPageRecs);
		}
		/// <summary>
		/// Numbers parseable with invariant culture pass through unchanged ("5", "-2.5", "1e3").
		/// Other text is trimmed and one pair of surrounding quotes is removed, with doubled quotes
		/// undone; the text is then re-quoted with inner quotes doubled, so "O'Brien" and
		/// "'O''Brien'" both give 'O''Brien', and null gives ''.
		/// </summary>
		private static string ToSqlLiteral(string value)
		{
			string v = (value ?? string.Empty).Trim();
			decimal number;
			if (decimal.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				return v;
			if (v.Length >= 2 && v[0] == '\'' && v[v.Length - 1] == '\'')
				v = v.Substring(1, v.Length - 2).Replace("''", "'");
			return "'" + v.Replace("'", "''") + "'";
		}
		/// <summary>
		/// Errors of any kind are rethrown as iShareDataException of type Database with the
		/// original as the inner exception.
		/// </summary>
		private void InternalMergeFilterQuery(ObridorPGDBConnection connection, string tableName, string sWhere, string sOrderBy, bool bOrderAsc, int iPage, int iPageRecs)
		{
			try
			{
				if (_dbInfo == null)
					_dbInfo = new IShareDbInfo(connection);

				string getMergeFilterQuery = string.Empty;
				// The five-character marker ~!!!~ separates filter text from comma-separated
				// function parameters; for example, "x = 1~!!!~5,'a'" gives the filter "x = 1" and
				// the parameters ["5", "'a'"].
				int qEnd = sWhere.IndexOf("~!!!~");
				string[] aParameters = null;
				if (qEnd > -1)
				{
					getMergeFilterQuery = sWhere.Substring(0, qEnd);
					aParameters = sWhere.Substring(qEnd + 5).Split(',');
				}
				else
				{
					getMergeFilterQuery = sWhere;
				}
				_dbInfo = new IShareDbInfo(connection);

				getMergeFilterQuery = _dbInfo.CreateWhereClause(getMergeFilterQuery);
				DataTable resultTable = GetDataFromInternalDataSource(tableName, getMergeFilterQuery, sOrderBy, aParameters, bOrderAsc, iPage, iPageRecs);
				if (resultTable != null)
				{
					resultTable.TableName = tableName;
					_result.Tables.Add(resultTable);
					AppendiShareDataTable(resultTable, tableName);
					logger.Info("Results: " + resultTable.Rows.Count.ToString() + " records found!");
				}
			}
			catch (Exception ex)
			{
				throw new iShareDataException(ex.Message, iShareDataException.Types.Database, ex);
			}
		}
		/// <summary>
		/// Queries the source by sName and labels the resulting table tablename. A null result
		/// returns before any lookup runs, and the whole body is skipped once _loop has reached
		/// queryRecursionLimit.
		/// </summary>
		private void InternalFilterQuery(ObridorPGDBConnection connection, string tablename, string sWhere, string sOrderBy, bool bOrderAsc, int iPage, int iPageRecs)
		{
			try
			{
				if (_loop < queryRecursionLimit)
				{
					if (_dbInfo == null)
						_dbInfo = new IShareDbInfo(connection);

					DataTable dtResults = _dbInfo.GetFilterQueryResult(sName, getQueryFields(false), sFilterQueryOrderField, sWhere, sOrderBy, bOrderAsc, iPage, iPageRecs);
					if (dtResults != null)
					{
						dtResults.TableName = tablename;
						_result.Tables.Add(dtResults);
						AppendiShareDataTable(dtResults, tablename);
						logger.Info("Results: " + dtResults.Rows.Count.ToString() + " records found!");
					}
					else
						return;

					
					_loop += 1;
					if (_result.Tables.Count > 0)
					{

						// For each lookup, the key values come from the column named by its
						// UniqueField in the first result table, and the lookup source is queried
						// with them before its tables are pulled into this instance's buffers.
						foreach (LookupDataSource ds in LookupDataSources)
						{
							if (_loop >= queryRecursionLimit)
								break;
							int iColNum = 0;
							// If no column matches, iColNum ends equal to the column count, sKeys
							// stays empty and the lookup is skipped.
							foreach (DataColumn dc in _result.Tables[0].Columns)
							{
								if (dc.ColumnName == ds.UniqueField)
									break;
								iColNum++;
							}
							string sKeys = "";
							if (iColNum < _result.Tables[0].Columns.Count)
							{
								// Rows with key values 10 and 20 give sKeys "10, 20"; an empty
								// table also leaves sKeys empty, so no lookup query runs.
								for (int j = 0; j < _result.Tables[0].Rows.Count; j++)
								{
									sKeys += _result.Tables[0].Rows[j].ItemArray[iColNum].ToString();
									sKeys += ", ";
								}
								if (sKeys.Length >= 2)
								sKeys = sKeys.Substring(0, sKeys.Length - 2);
							}

							if (sKeys != "")
							{
								iShareDataSource lds = HdlParent.GetDataSource(ds.Name);
								if (lds != null)
								{
									// The lookup starts from this chain's count and the parent
									// adopts its final count afterwards, so the limit bounds the
									// total across nested lookups. The lookup's own counter is
									// then reset to zero for its next use.
									lds._loop += _loop;
									lds.queryRecursionLimit = queryRecursionLimit;
									lds.InternalQuery(connection, sKeys, ds.Name.Replace(" ", "_"));

									// The inner loop appends all of the lookup's _data entries
									// once per copied table, so repeated entries reach _data;
									// ProcessQueryResult later keeps one per table name.
									for (int k = 0; k < lds._result.Tables.Count; k++)
									{
										DataTable dt = new DataTable();
										dt = lds._result.Tables[k].Copy();
										_result.Tables.Add(dt);
										for (int kk = 0; kk < lds._data.Count; kk++)
										{
											iShareDataTable ldt = new iShareDataTable();
											ldt = lds._data[kk];
											_data.Add(ldt);
										}
									}
									// The lookup's buffers are emptied once their contents are
									// copied here, so they do not carry into its next query.
									lds._result.Tables.Clear();
									lds._data.Clear();
									_loop = lds._loop;
									lds._loop = 0;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new iShareDataException(ex.Message, iShareDataException.Types.Database, ex);
			}
			return;
		}
		private void InternalQuery(ObridorPGDBConnection connection, string fieldValue, string crossReference = null)
		{
			// Stops silently once the chain has used its query budget, which also ends nested
			// lookup recursion.
			if (_loop >= queryRecursionLimit)
				return;

			try
			{
				DataTable dtResults = null;

				if (_dbInfo == null)
					_dbInfo = new IShareDbInfo(connection);

				// The branches pick the fetch path by DSType: internal SQL, database function,
				// plugin, or a plain table or view query on sQueryField.
				if (DSType == DataSourceTypes.DS_InternalExec || DSType == DataSourceTypes.DS_Internal)
				{
					string getMergeFilterQuery = _dbInfo.MakeFilter(sQueryField, fieldValue);
					dtResults = GetDataFromInternalDataSource(sName, getMergeFilterQuery, "", null, true, 0, 0);
				}
				else if (DSType == DataSourceTypes.DS_InternalFunction)
				{
					string InternalFunctionAs = string.Empty;
					// The prefix check is case-sensitive and uses the trimmed text, but the
					// untrimmed sHelpInfo is what gets passed on.
					if (sHelpInfo.Trim().StartsWith("as "))
						InternalFunctionAs = sHelpInfo;
					dtResults = _dbInfo.GetFunctionResult(sName, sFunction, Params, fieldValue,false, InternalFunctionAs);
				}
				else if (DSType == DataSourceTypes.DS_Dynamic)
				{
					// A missing plugin yields no table; a plugin exception is logged as a warning
					// and treated as an empty result, so the query continues with no rows.
					var plugin = DynamicDataSource.GetPlugin(sName);
					if (plugin != null)
					{
						DataSet plsNull = null;
						try
						{
							plsNull = DynamicDataSource.QueryPlugin(plugin, sQueryField, fieldValue);
						}
						catch(Exception e)
						{
							logger.Warn("The Dynamic DataSource returned an error", e);
							plsNull = new DataSet();
						}
						if (plsNull.Tables.Count > 0)
							dtResults = plsNull.Tables[0];
					}
				}
				else
				{
					// A schema qualifies the name, for example "s" and "T" give "s.T". When called
					// as a lookup, the query field is selected too, so the lookup table carries
					// the key column used for merging.
					string source = string.Empty;
					if (String.IsNullOrEmpty(sSchema))
						source = sName;
					else
						source = sSchema + "." + sName;

					bool includeQueryField = !String.IsNullOrEmpty(crossReference);
					dtResults = _dbInfo.GetQueryResult(source, getQueryFields(includeQueryField), sQueryField, fieldValue);
				}
				if (dtResults == null) return;
				// Lookup tables are named "<source>.<lookup name with underscores>"; FlattenTables
				// reads the part after the first dot to find the child source.
				if (String.IsNullOrEmpty(crossReference))
				{
					dtResults.TableName = sName;
				}
				else
				{
					dtResults.TableName = sName + "." + crossReference;
				}
				// _result receives a copy, while _data wraps the original table, which
				// AppendiShareDataTable renames in place.
				_result.Tables.Add(dtResults.Copy());
				AppendiShareDataTable(dtResults, dtResults.TableName);
				logger.Info("Results: " + dtResults.Rows.Count.ToString() + " records found!");
				_loop += 1;
				if (_result.Tables.Count > 0)
				{

					foreach (LookupDataSource ds in LookupDataSources)
					{
						if (_loop >= queryRecursionLimit)
							break;
						int iColNum = 0;
						foreach (DataColumn dc in _result.Tables[0].Columns)
						{
							if (dc.ColumnName == ds.UniqueField)
								break;
							iColNum++;
						}
						string sKeys = "";
						if (iColNum < _result.Tables[0].Columns.Count)
						{
							for (int j = 0; j < _result.Tables[0].Rows.Count; j++)
							{
								sKeys += _result.Tables[0].Rows[j].ItemArray[iColNum].ToString();
								sKeys += ", ";
							}
							if (sKeys.Length >= 2)
							sKeys = sKeys.Substring(0, sKeys.Length - 2);
						}

						if (sKeys != "")
						{
							iShareDataSource lds = HdlParent.GetDataSource(ds.Name);
							if (lds != null)
							{
								lds._loop += _loop;
								lds.queryRecursionLimit = queryRecursionLimit;
								lds.InternalQuery(connection, sKeys, ds.Name.Replace(" ", "_"));

								for (int k = 0; k < lds._result.Tables.Count; k++)
								{
									DataTable dt = new DataTable();
									dt = lds._result.Tables[k].Copy();
									_result.Tables.Add(dt);
									for (int kk = 0; kk < lds._data.Count; kk++)
									{
										iShareDataTable ldt = new iShareDataTable();
										ldt = lds._data[kk];
										_data.Add(ldt);
									}
								}
								lds._result.Tables.Clear();
								lds._data.Clear();
								_loop = lds._loop;
								lds._loop = 0;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new iShareDataException(ex.Message, iShareDataException.Types.Database, ex);
			}
		}

        /// <summary>
        /// A matching column whose configured DisplayName is non-empty and differs from its name is
        /// renamed to that DisplayName, and the original name is kept in Caption. Each column stops
        /// at its first matching definition.
        /// </summary>
        public void RefineFieldNames(ref DataTable dsResult, Shared.Core.LinkFieldsCollection resultFields)
		{
			if (dsResult == null)
				return;
			foreach (DataColumn c in dsResult.Columns)
			{
				foreach (Shared.Core.LinkFieldDefinition resultField in resultFields)
				{
					string key = c.ColumnName;
					if (key == resultField.Name)
					{
						if (resultField.Name != resultField.DisplayName && resultField.DisplayName.Length > 0)
						{
							dsResult.Columns[key].Caption = key;
							dsResult.Columns[key].ColumnName = resultField.DisplayName;
						}
						break;
					}
				}
			}
		}

        /// <summary>
        /// Returns a rebuilt table through dt in which each link field becomes a string column
        /// holding an HTML anchor, while other columns keep their type and values. Extended
        /// properties such as "Total" are carried over.
        /// </summary>
        public void SetLinkFields(ref DataTable dt, Shared.Core.LinkFieldsCollection lfc)
		{
			if (dt == null || lfc.Count == 0)
				return;
			//build a new output table because its not good practice to alter the types of an existing collection
			DataTable fdtOut = new DataTable(dt.TableName);
			foreach (Object key in dt.ExtendedProperties.Keys)
			{
				fdtOut.ExtendedProperties.Add(key, dt.ExtendedProperties[key]);
			}
			// Output rows are created first so that the column-by-column copy below can fill them
			// by index.
			for (int r = 0; r < dt.Rows.Count; r++)
			{
				DataRow drRow = fdtOut.NewRow();
				fdtOut.Rows.Add(drRow);
			}
			for (int c = 0; c < dt.Columns.Count; c++)
			{
				string thisFieldName = dt.Columns[c].ColumnName;
				bool isLinkField = false;
				Shared.Core.LinkFieldDefinition thisLinkFieldDef = null;
				foreach (Shared.Core.LinkFieldDefinition lfd in lfc)
				{
					// A definition counts as a link field only when it has a UniqueIdField or a
					// BaseUrl; the first one whose name matches the column, compared with
					// StringUtils.IsEqual, is used.
					if (lfd.UniqueIdField.Length == 0 && lfd.BaseUrl.Length == 0)
					{
						//this field isn't a link field - next
					}
					else
					{
						if (StringUtils.IsEqual(thisFieldName, lfd.Name))
						{
							isLinkField = true;
							thisLinkFieldDef = lfd;
							break;
						}
					}
				}
				if (isLinkField)
					fdtOut.Columns.Add(thisFieldName, System.Type.GetType("System.String"));
				else
					fdtOut.Columns.Add(thisFieldName, dt.Columns[c].DataType);
				//now move the fields
				int rowIndex = 0;
				foreach (DataRow drInputRow in dt.Rows)
				{
					DataRow drOutputRow = fdtOut.Rows[rowIndex];
					if (isLinkField)
					{
						string fieldName = thisLinkFieldDef.Name;
						string baseUrl = thisLinkFieldDef.BaseUrl;
						string target = thisLinkFieldDef.Target;
						string uniqueIdField = thisLinkFieldDef.UniqueIdField;
						if (StringUtils.IsEqual(thisFieldName, fieldName))
						{
							bool hasBaseUrl = !String.IsNullOrEmpty(baseUrl);
							bool hasUniqueIdField = !string.IsNullOrEmpty(uniqueIdField);
							// The link value comes from the UniqueIdField column when that column
							// exists in the input table, otherwise from the field's own value.
							hasUniqueIdField = DataUtils.ColumnExists(dt, uniqueIdField);
							string val = drInputRow[thisFieldName].ToString();
							drOutputRow[thisFieldName] = val;
							// Empty values and values containing ¬ are kept as plain text, and so
							// is a link value that trims to nothing.
							if (val != "" && val.IndexOf("¬") < 0)
							{
								string thisLinkValue = string.Empty;
								if (hasUniqueIdField)
								{
									thisLinkValue = drInputRow[uniqueIdField].ToString();
								}
								else
								{
									thisLinkValue = drInputRow[fieldName].ToString();
								}
								thisLinkValue = thisLinkValue.Trim();

								//We do not want a link if the field value all white spaces
								if (!string.IsNullOrEmpty(thisLinkValue))
								{
									string thisTarget = (target.Length > 0 ? "Target=\"" + target + "\"" : "");
									// With BaseUrl "page?id={0}", UniqueId column value 7 and a
									// field value of "A & B", the output is an anchor with href
									// "page?id=7" and text "A &amp; B". Without {0}, the value is
									// appended to BaseUrl.
									if (baseUrl.IndexOf("{0}") > -1)
									{
										string thisLinkUrl = baseUrl.Replace("{0}", WebUtility.HtmlEncode(thisLinkValue));
										drOutputRow[thisFieldName] = "<a " + thisTarget + " href=\"" + thisLinkUrl + "\">" + WebUtility.HtmlEncode(drInputRow[thisFieldName].ToString()) + "</a>";
									}
									else
										drOutputRow[thisFieldName] = "<a " + thisTarget + " href=\"" + baseUrl + WebUtility.HtmlEncode(thisLinkValue) + "\">" + WebUtility.HtmlEncode(drInputRow[thisFieldName].ToString()) + "</a>";

								}
							}
						}
					}
					else
					{
						drOutputRow[thisFieldName] = drInputRow[thisFieldName];
					}
					rowIndex++;
				}
			}
			dt = fdtOut;
		}

		/// <summary>
		/// Sets the table's name in place, then records the source's query field, its configured
		/// result field names, and each lookup's UniqueField as unique fields.
		/// </summary>
		private void AppendiShareDataTable(DataTable table, string tableName)
		{
			iShareDataTable iTable = new iShareDataTable();
			iTable.RawTableContent = table;
			iTable.RawTableContent.TableName = tableName;
			iTable.QueryField = new Shared.Core.LinkFieldDefinition();
			iTable.QueryField.Name = sQueryField;
			iTable.ResultFields = new Shared.Core.BaseFieldsCollection();
			for (int i = 0; i < QueryFields.Length; i++)
			{
				Shared.Core.BaseFieldDefinition rFields = new Shared.Core.BaseFieldDefinition(QueryFields[i]);
				iTable.ResultFields.Add(rFields);
			}
			iTable.UniqueFields = new Shared.Core.BaseFieldsCollection();
			foreach (LookupDataSource lds in LookupDataSources)
			{
				Shared.Core.BaseFieldDefinition rds = new Shared.Core.BaseFieldDefinition(lds.UniqueField);
				iTable.UniqueFields.Add(rds);
			}
			_data.Add(iTable);
		}

		/// <summary>
		/// Builds the column list in this order: the optional query field, then each field's name
		/// followed by its UniqueIdField, then lookup UniqueFields, skipping empty and repeated
		/// names. For example, query field ID, fields Name(UniqueId ID) and ID, and lookup Code
		/// give [ID, Name, Code].
		/// </summary>
		private string[] getQueryFields(bool includeQueryField)
		{
			Queue queryFields = new Queue();
			if (includeQueryField && sQueryField.Length > 0)
				queryFields.Enqueue(sQueryField);
			for (int a = 0; a < Fields.Count; a++)
			{
				if (!queryFields.Contains(Fields[a].Name) && Fields[a].Name.Length > 0) queryFields.Enqueue(Fields[a].Name);
				if (!queryFields.Contains(Fields[a].UniqueIdField) && Fields[a].UniqueIdField.Length > 0) queryFields.Enqueue(Fields[a].UniqueIdField);
			}
			foreach (LookupDataSource lds in LookupDataSources)
			{
				if (!queryFields.Contains(lds.UniqueField) && lds.UniqueField.Length > 0) queryFields.Enqueue(lds.UniqueField);
			}
			// With nothing collected, the query field alone is returned, even when it is empty.
			if (queryFields.Count == 0) queryFields.Enqueue(sQueryField);
			string[] result = new String[queryFields.Count];
			queryFields.ToArray().CopyTo(result, 0);
			queryFields = null;
			return result;
		}

		#region Common data source methods 

		/// <summary>
		/// Returns the InnerText of the first node matched by the XPath, or an empty string on no
		/// match or on any exception, such as bad XPath or an unset xmlDataSource.
		/// </summary>
		public string GetXMLNodeValue(string KeyValue)
		{
			string myexpression;
			myexpression = string.Empty;
			try
			{
				XmlNodeList xnodes;
				xnodes = xmlDataSource.SelectNodes(KeyValue);
				if (xnodes.Count > 0)
				{
					myexpression = xnodes.Item(0).InnerText;
				}
			}
			catch
			{
			}
			return myexpression;
		}

		/// <summary>
		/// Same lookup as GetXMLNodeValue but returns the node itself, or null.
		/// </summary>
		public XmlNode GetXMLNode(string keyValue)
		{
			XmlNode node = null;
			try
			{
				XmlNodeList xnodes;
				xnodes = xmlDataSource.SelectNodes(keyValue);
				if (xnodes.Count > 0)
				{
					node = xnodes.Item(0);
				}
			}
			catch
			{
			}
			return node;
		}
		/// <summary>
		/// Internally ¬ separates columns and values, and ", " is only produced at the end. One
		/// value gives "WHERE qf = v", several give "WHERE qf IN (...)"; for example, "12¬abc"
		/// becomes "... IN (12, 'abc')".
		/// </summary>
		public string GenerateQuerySQL(string fieldValue)
		{
			string s = "SELECT {0} FROM {1} WHERE {2} = {3}";
			string mt = "SELECT {0} FROM {1} WHERE {2} IN ({3})";
			string selectColumns = "";
			foreach (string f in QueryFields)
			{
				// Identifiers are wrapped in double quotes only when _dbType upper-cases to
				// POSTGRES.
				if (_dbType.ToUpper() == "POSTGRES")
					selectColumns += "\"" + f + "\"";
				else
					selectColumns += f;
				selectColumns += "¬ ";
			}
			foreach (LookupDataSource lds in LookupDataSources)
			{
				// Lookup key columns are added unless already present in the list, so lookups can
				// be matched against the results.
				if (selectColumns.IndexOf(lds.UniqueField + "¬ ") == -1)
				{
					if (_dbType.ToUpper() == "POSTGRES")
						selectColumns += "\"" + lds.UniqueField + "\"";
					else
						selectColumns += lds.UniqueField;
					selectColumns += "¬ ";
				}
			}
			if (selectColumns == "")
			{
				selectColumns = "*";
			}
			else
			{
				selectColumns = selectColumns.Substring(0, selectColumns.Length - 2);
			}
			string[] allfields = fieldValue.Split("¬".ToCharArray());
			string sqlPercent = "";
			foreach (string fields in allfields)
			{
				string thisField = fields.Trim();
				bool needsQuoting = false;
				// Only values made entirely of digits stay unquoted, so "1.5" and "-3" are quoted
				// as text. An empty value has no characters to test and stays empty.
				for (int a = 0; a < thisField.Length; a++)
				{
					if (!Char.IsDigit(thisField[a]))
					{
						needsQuoting = true;
						break;
					}
				}
				if (needsQuoting)
				{
					if (thisField.Length >= 2 && thisField[0] == '\'' && thisField[thisField.Length - 1] == '\'')
					{
						thisField = thisField.Substring(1, thisField.Length - 2).Replace("''", "'");
					}
					thisField = "'" + thisField.Replace("'", "''") + "'";
				}
				sqlPercent += thisField;
				sqlPercent += "¬ ";
			}
			sqlPercent = sqlPercent.Substring(0, sqlPercent.Length - 2);

			string[] args = new String[4];
			args[0] = selectColumns.Replace('¬', ',');
			args[1] = _dbType.ToUpper() == "POSTGRES" ? "\"" + sName + "\"" : sName;
			args[2] = _dbType.ToUpper() == "POSTGRES" ? "\"" + sQueryField + "\"" : sQueryField;
			args[3] = sqlPercent.Replace('¬', ',');

			if (sqlPercent.IndexOf("¬") == -1)
				s = String.Format(s, args);
			else
				s = String.Format(mt, args);
			logger.Debug("GenerateQuerySQL: " + s);
			return s;
		}
		/// <summary>
		/// Returns an empty string when the attribute is absent; node must not be null.
		/// </summary>
		private string GetXmlAttributeValue(XmlNode node, string attribute)
		{
			string result = "";
			if (node.Attributes[attribute] != null)
				result = node.Attributes[attribute].InnerText;
			return result;
		}
		public ArrayList GetFullResultFields()
		{
			ArrayList list = new ArrayList();
			return list;
		}

		/// <summary>
		/// Returns the first lookup whose name matches exactly, or null for an empty or unknown
		/// name.
		/// </summary>
		public LookupDataSource GetLookupByName(string lookupDsName)
		{
			if (lookupDsName.Length == 0) return null;
			LookupDataSource lookupResult = null;
			foreach (LookupDataSource lds in LookupDataSources)
			{
				if (lds.Name == lookupDsName)
				{
					lookupResult = lds;
					break;
				}
			}

			return lookupResult;
		}

		/// <summary>
		/// Gives the position of the first field with that exact name, or -1 for an empty name, no
		/// fields, or no match.
		/// </summary>
		public int GetFieldIndex(string fieldName)
		{
			int iReturn = -1;
			if (fieldName.Length == 0 || Fields.Count == 0)
				return iReturn;

			for (int i = 0; i < Fields.Count; i++)
			{
				if (Fields[i].Name == fieldName)
				{
					iReturn = i;
					break;
				}
			}

			return iReturn;
		}

		/// <summary>
		/// Gives the position of the first search field with that exact FieldName, or -1.
		/// </summary>
		public int GetSearchFieldIndex(string searchFieldName)
		{
			int iReturn = -1;
			if (searchFieldName.Length == 0 || SearchFields.Count == 0)
				return iReturn;

			for (int i = 0; i < SearchFields.Count; i++)
			{
				if (SearchFields[i].FieldName == searchFieldName)
				{
					iReturn = i;
					break;
				}
			}
			return iReturn;
		}

		/// <summary>
		/// Merges a multi-table result into one table and replaces the set with a single entry,
		/// then removes columns not named in fieldsOrder.
		/// </summary>
		private void FlattenTables(ref iShareDataSet dsResult, ref iShareDataConfig isdConfig, string fieldsOrder)
		{
			//nothing to do if there is no data
			if (dsResult == null)
				return;
			//appraoch is to flatten down the resultset to 1 table
			//down the structure all sets of data must have a field in common - find it
			if (dsResult.Count > 1)
			{
                //we are jumping between tables			
                DataTable dt = new DataTable(dsResult[0].RawTableContent.TableName);
                long total = 0;
                // The "Total" count stored on the first table is carried to the merged table; the
                // cast requires it to be stored as a long. Without the property it becomes 0.
                if (dsResult[0].RawTableContent.ExtendedProperties.ContainsKey("Total"))
                {
                    total = (long)dsResult[0].RawTableContent.ExtendedProperties["Total"];
                }
                for (int i = 0; i < dsResult.Count; i++)
				{
					if (i == 0)
					{
						DataTable dtFirst = dsResult[i].RawTableContent;
						DataTable dt2Second = dsResult[i + 1].RawTableContent;
						// The first two tables are joined on a column they share when there is
						// one.
						string sLinkField = DataUtils.GetCommonField(ref dtFirst, ref dt2Second);
						if (sLinkField.Length > 0)
						{
							//a simple merge
							dt = DataUtils.MergeTables(dtFirst, dt2Second, sLinkField);
						}
						else
						{
							// With no shared column, the parent source (named by the first table)
							// and the child source (named after the first dot in the second
							// table's name) are looked up. The parent's lookup UniqueField is then
							// joined to the child's query field.
							string parentDs = dtFirst.TableName;
							iShareDataSource parentDataSource = isdConfig.GetDataSource(parentDs);
							string childDs = dt2Second.TableName;
							childDs = childDs.Substring(childDs.IndexOf(".") + 1);
							string childQueryField = isdConfig.GetDataSource(childDs).sQueryField;
							string parentLinkField = "";
							foreach (LookupDataSource lds in parentDataSource.LookupDataSources)
							{
								if (lds.Name == childDs)
								{
									parentLinkField = lds.UniqueField;
									break;
								}
							}
							if (i == 0)
								dt = DataUtils.MergeTables(dtFirst, dt2Second, parentLinkField, childQueryField, "");
							else
								dt = DataUtils.MergeTables(dt, dt2Second, parentLinkField, childQueryField, "");

						}
					}
					else if (i < dsResult.Count - 1)
					{
						//we need to merge in the additional collections
						DataTable dtFirst = dsResult[i + 1].RawTableContent;
						// Each later table is merged into the running result on a shared column;
						// with three tables, index 0 merges tables 0 and 1, index 1 merges table
						// 2, and the last index does nothing.
						dt = DataUtils.MergeTables(dt, dtFirst, DataUtils.GetCommonField(ref dt, ref dtFirst));
					}
				}
                dt.ExtendedProperties["Total"] = total;
                //and create a new collection to replace our current contents
                iShareDataTable iTable = new iShareDataTable();
				// The first entry's metadata is reused for the single merged entry.
				iTable = dsResult[0];
				iTable.RawTableContent = dt;
				dsResult.Clear();
				dsResult.Add(iTable);
			}
			if (dsResult.Count == 1)
			{
				//we need to cull out unnecessary columns
				DataUtils.RemoveUnusedColumns(ref dsResult[0].RawTableContent, fieldsOrder);
			}
		}

        /// <summary>
        /// Collects this source's field definitions followed by those of each lookup source,
        /// resolved by name through HdlParent and read recursively, so nested lookups contribute
        /// too.
        /// </summary>
        private Shared.Core.LinkFieldsCollection getResultFields()
		{
			Shared.Core.LinkFieldsCollection resultFields = new Shared.Core.LinkFieldsCollection();
			foreach (Shared.Core.LinkFieldDefinition lfd in Fields)
			{
				resultFields.Add(lfd);
			}
			foreach (LookupDataSource ds in LookupDataSources)
			{
				//Get LookupDataSources
				string lookupDatasourceName = ds.Name;
				foreach (Shared.Core.LinkFieldDefinition lfd in HdlParent.iShareDataSources[lookupDatasourceName].getResultFields())
				{
					resultFields.Add(lfd);
				}
			}
			return resultFields;
		}
		#endregion
	}
}
