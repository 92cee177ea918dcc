/*
 * Gives the rest of the program one object that talks either to a PostgreSQL database through
 * ObridorPGDBConnection or to another source through an OLE DB connection. It turns requests to
 * list tables, schemas and columns, sample rows, run filtered and paged queries, look up values
 * and call functions into SQL text. The Type string, set by a constructor, steers every dialect
 * choice: double-quoted identifiers and LIMIT/OFFSET for POSTGRES, and TOP row caps for the Access
 * and SQL Server types in some builders. Every query ends in FetchResults, which hands the
 * statement to the PostgreSQL or OLE DB fetcher by Type. The OLE DB side only runs once the DSN
 * constructor has opened its connection. Most public methods log failures and return an empty
 * array, a message string or null instead of throwing.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using log4net;
using Npgsql;
using NpgsqlTypes;

using Obridor.Shared.Core;
using Obridor.Shared.DbConnection;

namespace Obridor.iShareData.Lib
{
    /// <summary>
    /// Holds at most one live connection: the PostgreSQL wrapper or the OLE DB connection,
    /// depending on which constructor ran and which type the DSN named.
    /// </summary>
    public class IShareDbInfo : IDisposable
    {
        private static readonly ILog logger = LogManager.GetLogger("iShareDataLib");
        /// <summary>
        /// Created and opened only by the DSN constructor for non-PostgreSQL types; it stays null
        /// for the other constructors, and the OleDbConn property exposes it as is.
        /// </summary>
        private OleDbConnection _oleDbConn;

        public OleDbConnection OleDbConn
        {
            get
            {
                return _oleDbConn;
            }
        }
        /// <summary>
        /// Public and settable from outside; within this class only the finalizer touches it,
        /// setting it to null.
        /// </summary>
        public DataTable SampleData;
        /// <summary>
        /// Holds "POSTGRES", "ACCESS" or "SQLSERVER" from GetDatabaseType, whatever the ODBC lookup
        /// reports, or stays empty. Branches in the class test only for those three strings, so any
        /// other value is treated as an OLE DB source.
        /// </summary>
        public string Type = "";

        /// <summary>
        /// Set by the connection constructor or, for a POSTGRES DSN, built by the DSN constructor;
        /// FetchResultsFromPG is its only user here.
        /// </summary>
        private ObridorPGDBConnection _pgConnection;
        /// <summary>
        /// Becomes true only after OleDbConnection.Open returns without error. While it is false,
        /// FetchResultsFromOLEDB returns an empty table instead of querying.
        /// </summary>
        private bool _bOpened = false;

        /// <summary>
        /// Together with "public" and the application schemas below, these names are filtered out
        /// of GetSchemaList.
        /// </summary>
        private static readonly string[] INTERNAL_PG_SCHEMAS = new string[] { "pg_catalog", "information_schema" };
        private static readonly string[] OBRIDOR_APP_SCHEMAS = new string[] { "obridor", "ishare" };

        /// <summary>
        /// Leaves Type empty and both connections null, so statements routed through FetchResults
        /// take the OLE DB path and come back as empty tables.
        /// </summary>
        public IShareDbInfo()
        {
        }

        /// <summary>
        /// Takes an existing PostgreSQL connection object and opens or checks nothing here;
        /// _bOpened stays false because the PostgreSQL path never reads it.
        /// </summary>
        public IShareDbInfo(ObridorPGDBConnection connection)
        {
            Type = "POSTGRES";
            _pgConnection = connection;
        }
        
        public IShareDbInfo(string DSN)
        {
            // An empty DSN leaves the object with an empty Type and no connection; a null DSN
            // throws at this check, outside the try block.
            if (DSN.Length == 0)
            {
                logger.Error("No connection string supplied");
                return;
            }

            try
            {

                // Only an exact "POSTGRES" result takes the Npgsql route; every other result,
                // including an empty type, is opened through OLE DB.
                Type = GetDatabaseType(DSN);

                if (Type == "POSTGRES")
                {
                    logger.Debug("Given DSN but creating Npgsql connection");
                    // The DSN is passed on unchanged with an empty second argument; no OLE DB
                    // connection exists for this instance, so OleDbConn returns null.
                    _pgConnection = new ObridorPGDBConnection(DSN, "");
                }
                else
                {
                    logger.Debug("Creating OLEDB connection from DSN");
                    _oleDbConn = new OleDbConnection(DSN);
                    // Open runs before the flag is set, so a failed open leaves _bOpened false.
                    // The exception is logged as fatal and swallowed, which leaves an object whose
                    // Type is set but whose queries return empty tables.
                    _oleDbConn.Open();
                    _bOpened = true;
                }
            }
            catch (Exception error)
            {
                logger.Fatal("On opening the connection", error);
            }

        }


        /// <summary>
        /// There is at least one argument to be paid attention to 
        /// according to http://msdn.microsoft.com/en-us/library/2bcctyt8(VS.71).aspx
        /// In cases where garbage collection was not run before application termination, 
        /// destructors are not guaranteed to run. And 
        /// In cases where the garbage collector is run at application shutdown, 
        /// the CLR attempts to finalize all remaining objects, unless 
        /// this behavior has been suppressed by the GC::SuppressFinalize method.
        /// </summary>
        ~IShareDbInfo()
        {
            // The finalizer only drops the references to the OLE DB connection and the sample
            // table; it calls neither Close nor Dispose on them, and Dispose suppresses it
            // entirely.
            try
            {
                if (null != _oleDbConn)
                {
                    _oleDbConn = null;
                }
                if (null != SampleData) SampleData = null;
            }
            catch (Exception error)
            {
                logger.Fatal("iShareDBInfo: Error closing database connection", error.InnerException);
            }
        }

        /// <summary>
        /// Closes the OLE DB connection that the DSN constructor opened.
        /// </summary>
        public void Dispose()
        {
            // Only the OLE DB connection is disposed; the PostgreSQL connection object is left to
            // whoever supplied or holds it. SuppressFinalize keeps the finalizer from running
            // afterwards.
            _oleDbConn?.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reads the PROVIDER entry of a semicolon-separated connection string and maps known
        /// provider names to a type string; for example "Provider=SQLOLEDB.1;Data Source=srv"
        /// yields "SQLSERVER". When no case matches, the string goes to the ODBC helper to find a
        /// data source name and ask for its type, and the result can still be empty.
        /// </summary>
        public static string GetDatabaseType(string dsn)
        {
            string sResult = "";
            string[] connectionItems = dsn.Split(';');
            foreach (string connectionItem in connectionItems)
            {
                // Items are not trimmed, so PROVIDER must begin the item itself: " Provider=x"
                // written after "; " is not recognised. The comparison ignores case through
                // ToUpper.
                if (connectionItem.ToUpper().StartsWith("PROVIDER"))
                {
                    //This just examines the "PROVIDER=(x)" area, removing "PROVIDER="
                    switch (connectionItem.Substring(9).ToUpper())
                    {
                        case "POSTGRESQL":
                        case "POSTGRESQL.1":
                        case "POSTGRESQL OLE DB PROVIDER":
                            sResult = "POSTGRES";
                            break;
                        case "MICROSOFT.JET.OLEDB.4.0":
                            sResult = "ACCESS";
                            break;
                        case "SQLOLEDB":
                        case "SQLOLEDB.1":
                            sResult = "SQLSERVER";
                            break;
                    }
                    // The loop stops at the first PROVIDER item whether or not its value matched a
                    // case above, so a later PROVIDER entry is never examined.
                    break;
                }
            }
            if (string.IsNullOrEmpty(sResult))
            {
                string odbcSource = ODBC.GetODBCDatasourceName(dsn);
                if (!string.IsNullOrEmpty(odbcSource))
                {
                    sResult = ODBC.GetODBCDatabaseType(odbcSource);
                }
            }
            return sResult;
        }


        /// <summary>
        /// Returns table names sorted, or an empty array on any failure. On PostgreSQL each entry
        /// is "schema.table" from information_schema.tables, with the two system schemas and
        /// _LASTUPDATE tables left out; on OLE DB it is the bare TABLE_NAME from the provider's
        /// schema rowset.
        /// </summary>
        public string[] GetTableList()
        {
            try
            {
                List<string> result = new List<string>();

                if (Type == "POSTGRES")
                {
                    string sSQL = "SELECT table_schema, table_name FROM information_schema.tables WHERE table_schema NOT IN ('pg_catalog', 'information_schema') AND table_name NOT LIKE '%_LASTUPDATE' ORDER BY table_name ASC;";
                    DataTable dt = FetchResults(sSQL);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        result.Add(string.Format("{0}.{1}", dt.Rows[i]["table_schema"].ToString(), dt.Rows[i]["table_name"].ToString()));
                    }
                }
                else
                {
                    //This is a datatable representing the schema for Tables... 
                    //OleDbSchemaGuid.Tables is the accepted way of getting
                    //a schema with oleDb.... maybe not the most efficient...
                    DataTable dt = _oleDbConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[4]);


                    // The four-element restriction array is all null, so no catalog, schema, name
                    // or table-type filter applies and every row the provider reports is listed.
                    // This branch reads _oleDbConn directly, so an instance without an OLE DB
                    // connection fails here and the catch returns an empty array.
                    foreach (DataRow row in dt.Rows)
                    {
                        result.Add(row["TABLE_NAME"].ToString());
                    }

                }

                // List.Sort uses the default culture-aware comparison, so the PostgreSQL rows end
                // up ordered by the full "schema.table" text rather than by table name as the
                // query ordered them.
                result.Sort();

                return result.ToArray();
            }
            catch (Exception err)
            {
                logger.Error("Table list is not found", err);
                return new string[] { };
            }
        }


        /// <summary>
        /// Lists schema names from information_schema.schemata, excluding
        /// 'pg_catalog','information_schema','public','obridor','ishare' as the built list reads.
        /// The statement is PostgreSQL catalog SQL but goes through FetchResults whatever the Type.
        /// Any failure gives an empty array.
        /// </summary>
        public string[] GetSchemaList()
        {
            List<string> result = new List<string>();

            List<string> schemas = new List<string>(INTERNAL_PG_SCHEMAS);
            schemas.Add("public");
            schemas.AddRange(OBRIDOR_APP_SCHEMAS);
            string strSchemas = string.Format("'{0}'", string.Join("','", schemas.ToArray()));

            string sSQL = string.Format("SELECT schema_name from information_schema.schemata WHERE schema_name NOT IN ({0}) ORDER by schema_name; ", strSchemas);
            try
            {
                DataTable dt = FetchResults(sSQL);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    result.Add(string.Format("{0}", dt.Rows[i]["schema_name"].ToString()));
                }

                return result.ToArray();
            }
            catch (Exception err)
            {
                logger.Error("Problem returning schemas", err);
                return new string[] { };
            }
        }


        /// <summary>
        /// Runs the statement with a limit of 0 and keeps only the resulting DataTable's column
        /// names, in result order. On error, the empty array set up front is returned. On the OLE
        /// DB path a limit of 0 does not cap rows, so the WHERE 1=0 in the table overload is what
        /// keeps rows out there.
        /// </summary>
        public string[] GetColumnList(string sql, string dsn)
        {
            string[] result = new string[] { };
            try
            {
                logger.DebugFormat("GetColumnList: {0}", sql);
                DataTable dt = FetchResults(sql, 0);
                string[] fieldList = new string[dt.Columns.Count];
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    fieldList[i] = dt.Columns[i].ColumnName;
                }
                result = fieldList;
            }
            catch (Exception err)
            {
                logger.Error("Column information not found", err);
            }
            return result;
        }

        public string[] GetColumnList(string tableName)
        {
            if (this.Type == "POSTGRES")
            {
                // On PostgreSQL the name is reformatted by SqlQueryUtils first, while other types
                // use it exactly as given. The WHERE 1=0 that follows matches no row, so only the
                // column layout comes back, by way of GetFieldList and the SQL overload.
                tableName = SqlQueryUtils.FormatSqlSchemaAndTable(tableName);
            }
            // This woulds be better passed into the database as a parameterized string, 
            // but we don't have access to it anymore
            return GetFieldList("Select * from " + tableName + " WHERE 1=0 ");
        }

        /// <summary>
        /// MS case normally isn't case sensitive but Jet doc says when the where clause includes 
        /// multiple field codes the expression is case sensitive. the Table Structure Editor doesn’t enforce 
        /// the MS DataType, AKA Band, case or any other fields. The fix is to wrap all fields with “[“ and “]”. 
        /// For deliniation assume “ - “(space then dash(-) then space in any field will trigger the "[“ and “]”.
        /// </summary>
        /// <returns></returns>
        private string ManipulateAccessFields(string sFieldsIn)
        {
            // Wraps a comma-separated field list for Access. A field named BAND in any case, or
            // one containing a space or a dash, goes in square brackets; the rest are left alone.
            // For example "ID,Band,Road Name,A-B" becomes "ID,[Band],[Road Name],[A-B]". Fields
            // are not trimmed, so a space after a comma counts as a space in the name.
            char[] badChars = { ' ', '-' };
            string retVal = string.Empty;
            string[] strGoodChars = sFieldsIn.Split(',');
            foreach (string str in strGoodChars)
            {
                if (str.ToUpper() == "BAND")
                {
                    retVal += "[" + str + "],";
                    continue;
                }

                if (str.IndexOfAny(badChars) > -1)
                {
                    retVal += "[" + str + "],";
                    continue;
                }

                retVal += (str + ",");
            }
            // Each field was followed by a comma, so the last one is cut off here; an empty input
            // yields an empty string.
            if (retVal.EndsWith(","))
            {
                retVal = retVal.Substring(0, retVal.Length - 1);
            }
            return retVal;
        }

        /// <summary>
        /// Runs the statement with a limit of 0. It reports "Query OK" if nothing throws, the
        /// driver's own message for OLE DB or Npgsql errors, and a fixed failure text for anything
        /// else. An unopened OLE DB instance returns an empty table without running the statement,
        /// so it reports "Query OK". On an opened OLE DB connection the limit of 0 lets every row
        /// be read.
        /// </summary>
        public string CheckSQL(string sSelectSQL)
        {
            string results = "Query OK";
            try
            {
                FetchResults(sSelectSQL, 0);
            }
            catch (OleDbException dberr)
            {
                results = dberr.Message;
            }

            catch (NpgsqlException dberr)
            {
                results = dberr.Message;
            }
            catch (Exception err)
            {
                results = "SQL Validation failed";
                Console.WriteLine(err.Message);
                Console.WriteLine(err.StackTrace);
                logger.Error("Error validating SQL Statement", err);
            }
            return results;
        }

        /// <summary>
        /// Asks the fetcher for at most 20 rows of any statement. Errors are printed, logged and
        /// turned into null, while an unopened OLE DB instance gives an empty table rather than
        /// null.
        /// </summary>
        public DataTable GetSampleData(string sql)
        {
            logger.DebugFormat("Getting sample data...");
            DataTable results = null;
            try
            {
                results = FetchResults(sql, 20);
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
                Console.WriteLine(err.StackTrace);
                logger.Error("Error getting sample data", err);
            }
            return results;
        }

        /// <summary>
        /// Builds a 20-row sample query for named columns of a table in the dialect of Type; an
        /// empty field array returns null without querying.
        /// </summary>
        public DataTable GetSampleData(string tablename, string[] fields)
        {
            DataTable results = null;
            if (0 < fields.Length)
            {
                string sFields, sSql;
                if (this.Type == "POSTGRES")
                {
                    // Quote everything
                    for (int i = 0; i < fields.Length; i++)
                    {
                        // This writes the quoted names back into the caller's array, so the caller
                        // sees "\"id\"" afterwards; GenerateReturnFieldString quotes a clone
                        // instead.
                        fields[i] = "\"" + fields[i] + "\"";
                    }
                }
                sFields = string.Join(",", fields);

                if (this.Type == "POSTGRES")
                {
                    // FormatRelation turns "public.roads" into "\"public\".\"roads\"" before the
                    // LIMIT is added.
                    tablename = FormatRelation(tablename);
                    sSql = "SELECT " + sFields + " FROM " + tablename + " LIMIT 20";

                }
                else
                {
                    if (this.Type == "ACCESS")
                    {

                        // For Access the row cap is TOP 20 in the SQL, and names with spaces,
                        // dashes or the name Band are bracketed, so "ID,Road Name" becomes "SELECT
                        // TOP 20 ID,[Road Name] FROM roads".
                        sFields = ManipulateAccessFields(sFields);
                        sSql = "SELECT TOP 20 " + sFields + " FROM " + tablename + "";
                    }
                    else //SQLSERVER
                    {
                        // Any type other than POSTGRES and ACCESS, an empty one included, lands
                        // here with no row cap in the SQL, and the fetch below passes no limit
                        // either.
                        sSql = "SELECT " + sFields + " FROM " + tablename;
                    }
                }
                logger.Debug("SQL: " + sSql);
                try
                {
                    results = FetchResults(sSql);
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.Message);
                    Console.WriteLine(err.StackTrace);
                    logger.Error("Error getting sample data", err);
                }
            }
            return results;

        }

        /// <summary>
        /// Builds the WHERE clause from a filter using the internal ^,^ seperator
        /// </summary>
        /// <param name="sFilter"></param>
        /// <returns></returns>
        internal string CreateWhereClause(string sFilter)
        {
            // Turns an encoded filter into SQL conditions joined with AND. Conditions are
            // separated by ^,^ and each one is field^condition, with optional ^ at both ends. On
            // PostgreSQL "^Name^= 'x'^,^t.Road^LIKE 'A%'^" becomes "\"Name\" = 'x' AND
            // \"t\".\"Road\" LIKE 'A%'", with dots in a field name turned into quoted parts. A
            // condition that does not split into exactly two parts is dropped, and any literal '&'
            // in the input also acts as a separator.
            string sSql;

            // Replace ^,^ with a '&' just for ease in splitting; then remove leading and trailing '^'s
            string[] sConditions = sFilter.Replace("^,^", "&").Trim(new char[] { '^' }).Split('&');
            List<string> sqlList = new List<string>();
            for (int i = 0; i < sConditions.Length; i++)
            {
                string[] sInParts = sConditions[i].Split('^');
                if (sInParts.Length == 2)
                {
                    if (this.Type == "POSTGRES")
                        sqlList.Add("\"" + sInParts[0].Replace(".", "\".\"") + "\" " + sInParts[1]);
                    else
                        sqlList.Add(sInParts[0] + " " + sInParts[1]);
                }
            }
            sSql = string.Join(" AND ", sqlList.ToArray());
            return sSql;
        }

        /// <summary>
        /// Pages through a caller-written SELECT, appending sFilter as the WHERE text as is,
        /// whereas GetFilterQueryResult decodes its filter first. A first pass without ordering or
        /// paging fetches every matching row just to count them. The second pass adds ORDER BY and
        /// LIMIT/OFFSET and stores that count as an int in ExtendedProperties["Total"].
        /// </summary>
        public DataTable GetMergeFilterQueryResult(string sTableName, string sSQL, string sFilterQueryOrderField, string sFilter, string sOrderBy, bool bOrderAsc, int iPage, int iPageRecs)
        {
            string statement = string.Empty;
            try
            {
                statement = GenerateFilterQueryString(sSQL, sFilterQueryOrderField, sFilter, sOrderBy, bOrderAsc, iPage, iPageRecs, true);

                logger.Info("FilterQuery Attempting (calculate # of results): " + statement);
                DataTable totalTable = FetchResults(statement);
                int total = totalTable.Rows.Count;
                totalTable.Dispose();

                statement = GenerateFilterQueryString(sSQL, sFilterQueryOrderField, sFilter, sOrderBy, bOrderAsc, iPage, iPageRecs, false);
                logger.Info("FilterQuery Attempting (get actual results): " + statement);
                DataTable results = FetchResults(statement);
                results.ExtendedProperties["Total"] = total;
                return results;
            }
            catch (Exception error)
            {
                logger.Error("An error occured in 'GetMergeFilterQueryResult' with query string: " + statement, error);

                // A table named "error" carries the message and source, but it is returned only
                // for the too-many-clients case, which is recognised by the exact message text;
                // every other error returns null.
                DataTable errTable = new DataTable("error");

                errTable.ExtendedProperties["ErrorMessage"] = error.Message;
                errTable.ExtendedProperties["ErrorSource"] = error.Source;

                //for conn error
                if (error.Source == "PgOleDb")
                {
                    // The two drivers word this error differently, the Npgsql form carrying the
                    // 53300 code, so each is compared exactly as its source reports it.
                    if (error.Message == "FATAL:  sorry, too many clients already")
                    {
                        //special
                        errTable.ExtendedProperties["ErrorDescription"] = "No connections available";
                        return errTable;
                    }
                }
                else if (error.Source == "Npgsql")
                {
                    if (error.Message == "FATAL: 53300: sorry, too many clients already")
                    {
                        //special
                        errTable.ExtendedProperties["ErrorDescription"] = "No connections available";
                        return errTable;
                    }
                }

                // error getting data, return null instead
                return null;
            }
        }

        /// <summary>
        /// Decodes sFilter with CreateWhereClause, then runs SELECT count(*) on the formatted table
        /// and a second, ordered and paged SELECT of the return fields. The count is stored as a
        /// long in ExtendedProperties["Total"], whereas GetMergeFilterQueryResult stores an int, so
        /// readers must unbox the type that matches the method.
        /// </summary>
        public DataTable GetFilterQueryResult(string sTableName, string[] saReturnFields, string sFilterQueryOrderField, string sFilter, string sOrderBy, bool bOrderAsc, int iPage, int iPageRecs)
        {
            string sFilterSql = string.Empty;
            string statement = string.Empty;
            sFilterSql = CreateWhereClause(sFilter);
            long lTotal;

            DataTable dtToReturn = null;
            try
            {
                statement = GenerateFilterQueryString(sTableName, saReturnFields, sFilterQueryOrderField, sFilterSql, sOrderBy, bOrderAsc, iPage, iPageRecs, true);
                logger.Info("FilterQuery Attempting: " + statement);
                dtToReturn = FetchResults(statement);
                // The count is read from the first cell of the first row. An empty result, as from
                // an unopened OLE DB instance, throws here and the method returns null.
                lTotal = long.Parse(dtToReturn.Rows[0][0].ToString());
                dtToReturn.Dispose();

                statement = GenerateFilterQueryString(sTableName, saReturnFields, sFilterQueryOrderField, sFilterSql, sOrderBy, bOrderAsc, iPage, iPageRecs, false);
                logger.Info("FilterQuery Attempting: " + statement);
                dtToReturn = FetchResults(statement);
                dtToReturn.ExtendedProperties["Total"] = lTotal;
                return dtToReturn;
            }
            catch (Exception error)
            {
                logger.Error("An error occured in 'GetFilterQueryResult' with query string: " + statement, error);
                // error getting data, return null instead
                return null;
            }
        }

        /// <summary>
        /// Builds an equality or IN condition on one field from '¬'-separated values, dropping
        /// blank ones. Each value loses one leading and one trailing single quote, has its inner
        /// quotes doubled and is quoted again. So "a¬'b'¬O'Neil" gives field IN ('a', 'b',
        /// 'O''Neil'), a single value gives field = 'a', and no values yield an empty string. The
        /// field is double-quoted only on PostgreSQL.
        /// </summary>
        internal string MakeFilter(string sQueryField, string sFieldValues)
        {
            string sField = (this.Type == "POSTGRES") ? "\"" + sQueryField + "\"" : sQueryField;
            string sFilter = "";
            if (0 < sFieldValues.Length)
            {
                string[] foundValues = sFieldValues.Split('¬');
                //Lets get rid of blank or empty vals
                foundValues = foundValues.Where(x => !string.IsNullOrEmpty(x.Trim())).ToArray();
                for (int i = 0; i < foundValues.Length; i++)
                {
                    string sValue = foundValues[i];
                    if (sValue.StartsWith("'"))
                        sValue = sValue.Substring(1);
                    if (sValue.EndsWith("'"))
                        sValue = sValue.Substring(0, sValue.Length - 1);
                    sValue = "'" + sValue.Replace("'", "''") + "'";
                    foundValues[i] = sValue;
                }
                if (1 == foundValues.Length)
                {
                    sFilter = string.Format("{0} = {1}", sField, foundValues[0]);
                }
                else if (1 < foundValues.Length)
                {
                    sFilter = string.Format("{0} IN ({1})", sField, string.Join(", ", foundValues));
                }
            }
            return sFilter;
        }

        
        //Basic: No Results fields, single query field and just value(s)
        //Param style: Results fields, multiple params (and respective values), single query field and value(s)
        //Param style query returns fields which have returnFields rename from table.colname 
        public DataTable GetFunctionResult(string sTableName, string sFunction, ParamCollection Params, string sFieldValue, bool bSample)
        {
            // Same as the full overload, with no trailing result structure.
            return GetFunctionResult(sTableName, sFunction, Params, sFieldValue, bSample, string.Empty);
        }

        // resultStructure parameter is a test for the time being - having problems with the return 
        //      results being defined by function parameters and column names.
        public DataTable GetFunctionResult(string sTableName, string sFunction, ParamCollection Params, string sFieldValue, bool bSample, string resultStructure)
        {
            // Calls a set-returning function with values split from sFieldValue and returns its
            // rows. It returns null when an input is missing, the call text cannot be built or the
            // query fails. The resultStructure text is appended verbatim after the call, and after
            // the LIMIT 20 when bSample is set.
            DataTable dtReturn = null;
            logger.Debug("GetFunctionResult Start");
            // All three inputs must be present; otherwise each missing one is logged separately
            // and null is returned. A null sFunction or sFieldValue throws here rather than being
            // logged.
            if (null != Params && 0 < sFunction.Length && 0 < sFieldValue.Length)
            {
                // Values are split on unescaped '~', with "\~" kept as a literal tilde, and
                // matched to Params by position.
                string[] saFieldValues = BuildFieldValues(sFieldValue);
                string sFinalQuery;
                if (!BuildFunctionParamQuery(out sFinalQuery, sFunction, Params, saFieldValues, bSample))
                {
                    logger.Error("Failed to build function parameter query");
                    return dtReturn;
                }

                // add result structure if present
                if (!String.IsNullOrEmpty(resultStructure))
                {
                    sFinalQuery = sFinalQuery + " " + resultStructure;
                }

                logger.Debug("GetFunctionResult with: " + sFinalQuery);
                try
                {
                    dtReturn = FetchResults(sFinalQuery);
                }
                catch (Exception error)
                {
                    logger.Error("An error occured in 'GetFunctionResult'", error);
                    // error getting data, return null instead
                }
            }
            else
            {
                if (null == Params)
                    logger.Error("No Params collection passed in");
                if (0 == sFunction.Length)
                    logger.Error("No function passed in");
                if (0 == sFieldValue.Length)
                    logger.Error("No values passed in");
            }
            return dtReturn;
        }


        /// <summary>
        /// Builds a lookup on one field through generateQueryStatement and returns its rows. Unlike
        /// the other public query methods it has no catch, so driver errors rethrown by the
        /// fetchers reach the caller.
        /// </summary>
        public DataTable GetQueryResult(string relation, string[] returnFields, string queryField, string fieldValue)
        {
            logger.Info("Into GetQueryResult");
            string sql = generateQueryStatement(relation, returnFields, queryField, fieldValue);
            return FetchResults(sql);
        }

        /// <summary>
        /// Passes the statement and limit straight to ObridorPGDBConnection.Retrieve; -1 is what
        /// FetchResults passes when no cap is asked for. Errors are logged with the statement and
        /// rethrown with their stack intact.
        /// </summary>
        private DataTable FetchResultsFromPG(string statement, int limit = -1)
        {
            DataTable result = new DataTable();
            try
            {
                result = _pgConnection.Retrieve(statement, limit);
                
            }
            catch (Exception error)
            {
                logger.Error("Problem fetching results from PostgreSQL with query string: " + statement + " ", error);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Returns an empty table without querying when the connection was not opened. A limit of
        /// -1 fills all rows into a fresh table. Any other value uses the DataSet overload of Fill
        /// with start 0, and ADO.NET treats a maxRecords of 0 as no cap, so only positive limits
        /// restrict the rows. Errors are logged and rethrown.
        /// </summary>
        private DataTable FetchResultsFromOLEDB(string statement, int limit = -1)
        {
            DataTable result = new DataTable();

            //check open-state
            if (!_bOpened)
            {
                logger.Error("OleDb connection used but not open!");
                return result;
            }

            try //to query database
            {
                OleDbDataAdapter oleDbAdpt = new OleDbDataAdapter(statement, _oleDbConn);
                if (-1 == limit)
                {
                    oleDbAdpt.Fill(result);
                }
                else
                {
                    DataSet ds = new DataSet();
                    oleDbAdpt.Fill(ds, 0, limit, "limitedResults");
                    // The new DataSet holds only the table that Fill created under the name
                    // "limitedResults".
                    result = ds.Tables[0];

                }
            }
            catch (Exception error)
            {
                logger.Error("Problem fetching results from OLEDB source with query string: " + statement, error);
                throw;
            }

            return result;
        }


        /// <summary>
        /// Single dispatch point: only Type "POSTGRES" reaches the PostgreSQL fetcher, and every
        /// other value, empty included, goes to OLE DB.
        /// </summary>
        private DataTable FetchResults(string statement, int limit = -1)
        {
            DataTable result;
            if (this.Type == "POSTGRES")
            {
                result = FetchResultsFromPG(statement, limit);
            }
            else
            {
                result = FetchResultsFromOLEDB(statement, limit);
            }
            return result;
        }

        /// <summary>
        /// An empty array selects "*". Otherwise names are joined with ", " and, on PostgreSQL,
        /// each is double-quoted, so ["id","Road Name"] gives "\"id\", \"Road Name\"". The quoting
        /// works on a clone, so the caller's array is unchanged.
        /// </summary>
        private string GenerateReturnFieldString(string[] fieldNames)
        {
            if (0 == fieldNames.Length)
                return "*";

            string[] sFieldsCopy = (string[])fieldNames.Clone();
            if (Type == "POSTGRES")
            {
                for (int i = 0; i < sFieldsCopy.Length; i++)
                {
                    sFieldsCopy[i] = "\"" + sFieldsCopy[i] + "\"";
                }
            }
            return string.Join(", ", sFieldsCopy);
        }

        /// <summary>
        /// For PostgreSQL, strips any existing double quotes and quotes the name again, splitting
        /// at the first dot into schema and table. So "my.roads.v2" becomes "\"my\".\"roads.v2\""
        /// and "roads" becomes "\"roads\"". Other types get the name back unchanged and nothing is
        /// logged.
        /// </summary>
        private string FormatRelation(string relation)
        {
            string formatted = relation;
            if (Type == "POSTGRES")
            {
                formatted = formatted.Replace("\"", "");
                if (formatted.IndexOf(".") > -1)
                {
                    // Quote parts
                    Regex r = new Regex(@"^(?<schema>[^.]*?)\.(?<table>.*)$");
                    Match match = r.Match(formatted);
                    if (match.Success)
                    {
                        formatted = string.Format("\"{0}\".\"{1}\"", match.Groups["schema"].Value, match.Groups["table"].Value);
                    }
                    else
                    {
                        formatted = string.Format("\"{0}\"", formatted);
                    }
                }
                else
                {
                    formatted = string.Format("\"{0}\"", formatted);
                }
                logger.InfoFormat("Converted {0} table name from '{1}' to '{2}'", Type, relation, formatted);
            }
            return formatted;
        }

        //bOrderAsc controls the direction of the Order By clause
        private string GenerateFilterQueryString(string sSQL, string sFilterQueryOrderField, string sWhere, string sOrderBy, bool bOrderAsc, int iPage, int iPageRecs, bool bTotal)
        {
            // The count pass (bTotal) only adds the WHERE text, because the caller counts the rows
            // it gets back. The page pass orders by sOrderBy in the chosen direction, then by
            // sFilterQueryOrderField ascending when that differs and is not empty. Unlike the
            // table overload, it adds LIMIT/OFFSET for every Type.
            string statement = sSQL;
            if (!string.IsNullOrEmpty(sWhere))
                statement += " WHERE " + sWhere;
            if (false == bTotal)
            {
                bool bPG = (this.Type == "POSTGRES");
                string sOrderStatement = null;
                if ("" != sOrderBy)
                {
                    sOrderStatement = (bPG) ? "\"" + sOrderBy + "\"" : sOrderBy;
                    string sOrderAscDesc = (bOrderAsc) ? "ASC" : "DESC";
                    sOrderStatement += " " + sOrderAscDesc;
                }
                if (sFilterQueryOrderField != sOrderBy && "" != sFilterQueryOrderField)
                {
                    string sFilterOrder = ((bPG) ? "\"" + sFilterQueryOrderField + "\"" : sFilterQueryOrderField) + " ASC";
                    sOrderStatement = string.IsNullOrEmpty(sOrderStatement) ? sFilterOrder : sOrderStatement + ", " + sFilterOrder;
                }
                if (!string.IsNullOrEmpty(sOrderStatement))
                    statement += " ORDER BY " + sOrderStatement;

                //limit and offset for PG
                if (0 < iPage && 0 < iPageRecs)
                {
                    // Pages are 1-based: page 3 of 25 rows gives LIMIT 25 OFFSET 50, and a page or
                    // size of 0 or less leaves paging out.
                    int iOffset = (iPage - 1) * iPageRecs;
                    statement = string.Format("{0} LIMIT {1} OFFSET {2}", statement, iPageRecs, iOffset);
                }
            }
            return statement;
        }

        private string GenerateFilterQueryString(string sTableName, string[] saReturnFields, string sFilterQueryOrderField, string sWhere, string sOrderBy, bool bOrderAsc, int iPage, int iPageRecs, bool bTotal)
        {
            // Builds its own SELECT on the formatted table, using count(*) for the total pass and
            // the return field list otherwise. Ordering follows the SQL overload: sOrderBy with
            // its direction first, then the filter order field ascending if it differs; when only
            // the filter order field is set, it is the sole sort key.
            string rTableName = FormatRelation(sTableName);
            string statement = (bTotal) ? "SELECT count(*) FROM " + rTableName : "SELECT " + GenerateReturnFieldString(saReturnFields) + " FROM " + rTableName;
            if (sWhere != "") statement = statement + " WHERE " + sWhere;

            if (false == bTotal)
            {
                string sOrderStatement;
                if ("" != sOrderBy || "" != sFilterQueryOrderField)
                {
                    statement += " ORDER BY ";
                    if ("" != sOrderBy)
                    {
                        sOrderStatement = (Type == "POSTGRES") ? "\"" + sOrderBy + "\" " : sOrderBy + " ";
                        sOrderStatement += (bOrderAsc) ? "ASC" : "DESC";
                        statement += sOrderStatement;
                        if ((sFilterQueryOrderField != sOrderBy) && ("" != sFilterQueryOrderField))
                        {
                            sOrderStatement = (Type == "POSTGRES") ? "\"" + sFilterQueryOrderField + "\" " : sFilterQueryOrderField + " ";
                            statement = statement + ", " + sOrderStatement + "ASC";
                        }
                    }
                    else if ("" != sFilterQueryOrderField)
                    {
                        sOrderStatement = (Type == "POSTGRES") ? "\"" + sFilterQueryOrderField + "\" " : sFilterQueryOrderField + " ";
                        statement = statement + sOrderStatement + "ASC";
                    }
                }

                // LIMIT/OFFSET is skipped for ACCESS and SQLSERVER, so those types receive every
                // matching row in order.
                if (0 < iPage && 0 < iPageRecs && Type != "ACCESS" && Type != "SQLSERVER")
                {
                    int iOffset = (iPage - 1) * iPageRecs;
                    string limit_clause = string.Format(" LIMIT {0} OFFSET {1}", iPageRecs, iOffset);
                    statement += limit_clause;
                }
            }

            return statement;
        }

        /// <summary>
        /// Values are split on '¬', trimmed, stripped of surrounding single quotes and quoted again
        /// with inner quotes doubled. So " 'A1' ¬¬B" gives 'A1' and 'B' and a WHERE field IN ('A1',
        /// 'B'). One value gives '=', and a missing field or value gives up to 200 rows, via TOP
        /// for Access and SQL Server and LIMIT otherwise.
        /// </summary>
        private string generateQueryStatement(string relation, string[] returnFields, string queryField, string fieldValue)
        {
            logger.DebugFormat("generateQueryStatement - relation: {0}; returnFields: {1}; queryField: {2}; fieldValue: {3}",
                relation, string.Join(",", returnFields), queryField, fieldValue);
            string strReturnFields = GenerateReturnFieldString(returnFields);
            string[] values = fieldValue.Split('¬');
            List<string> formattedValues = new List<string>();
            foreach (string val in values)
            {
                // Trim('\'') removes every leading and trailing quote, not just one on each side
                // as MakeFilter does.
                string formattedVal = val.Trim().Trim('\'').Trim();
                if (!string.IsNullOrEmpty(formattedVal))
                {
                    formattedVal = "'" + formattedVal.Replace("'", "''") + "'";
                    formattedValues.Add(formattedVal);
                }
            }

            string sRelation = FormatRelation(relation);
            string sTestQueryField = (Type == "POSTGRES") ? "\"" + queryField + "\"" : queryField;
            string sql;
            if (string.IsNullOrEmpty(queryField) || string.IsNullOrEmpty(fieldValue))
            {
                sql = (Type == "ACCESS" || Type == "SQLSERVER")
                    ? "SELECT TOP 200 " + strReturnFields + " FROM " + sRelation
                    : "SELECT " + strReturnFields + " FROM " + sRelation + " LIMIT 200";
            }
            else if (1 == formattedValues.Count)
            { 
                sql = string.Format("SELECT {0} FROM {1} WHERE {2} = {3}", strReturnFields, sRelation, sTestQueryField, formattedValues[0]);
            }
            else
            {
                sql = string.Format("SELECT {0} FROM {1} WHERE {2} IN ({3})", strReturnFields, sRelation, sTestQueryField, string.Join(", ", formattedValues.ToArray()));
            }

            logger.DebugFormat("generateQueryStatement: {0}", sql);
            return sql;
        }

        /// <summary>
        /// Passes an empty dsn to the SQL overload of GetColumnList.
        /// </summary>
        public string[] GetFieldList(string sql)
        {
            return GetColumnList(sql, "");
        }

        //A helper method working -for example- receiving sql selecting statement 
        //like "Select & from [Test] as t (or Select & from Test as t) " 
        //return the tableName (in this case it's Test).
        //N.B. assume there is nothing between "from" and [Test] or Test
        public string GetTableName(string sql)
        {
            // Returns the token after the first FROM, matched case-insensitively, with single and
            // double quotes trimmed from its ends, so "Select * from \"Test\" as t" gives Test.
            // Square brackets are not trimmed. Splitting is on single spaces, so two spaces after
            // FROM give an empty string, as does a statement with no FROM.
            string[] sqlParts = sql.Split(" ".ToCharArray());

            string result = "";
            int i = 0;
            foreach (string sqlPart in sqlParts)
            {
                if (sqlPart.ToUpper() == "FROM")
                {
                    result = sqlParts[i + 1];
                    result = result.Trim(@"'".ToCharArray());
                    result = result.Trim(@"""".ToCharArray());
                    break;
                }
                i++;
            }
            return result;
        }

        public string convertToNSqlConn(string dbConn)
        {
            // Rewrites an OLE DB style string in Npgsql keywords: Data Source becomes Server,
            // Location becomes Database and Extended Properties becomes Port, while User ID and
            // Password carry over. "Data Source=h;Location=db;User ID=u;Extended Properties=5432"
            // gives "Server=h; User ID=u; Password=; Database=db; Port=5432". The Port part is
            // left out when that value is not all digits.
            string retVal = "Server={0}; User ID={1}; Password={2}; Database={3}; Port={4}";
            string[] sParams = new string[] { getParamValue(dbConn, "Data Source="),
                                          getParamValue(dbConn, "User ID="),
                                          getParamValue(dbConn, "Password="),
                                          getParamValue(dbConn, "Location="),
                                          getParamValue(dbConn, "Extended Properties=")
                                        };
            if (!isValidPort(sParams[4]))
                retVal = "Server={0}; User ID={1}; Password={2}; Database={3}";
            string[] sLogParams = (string[])sParams.Clone();
            // Only the logged copy masks the password; the returned string keeps the real value.
            sLogParams[2] = "****";
            logger.Debug("NSqlConn = " + string.Format(retVal, sLogParams));
            retVal = string.Format(retVal, sParams);
            return retVal;
        }

        /// <summary>
        /// Accepts only non-empty strings of ASCII digits, with no range check, so "5432" and
        /// "99999" pass while "", " 5432" and "54a" fail.
        /// </summary>
        private bool isValidPort(string sVal)
        {
            if (0 == sVal.Length)
                return false;
            char[] valChars = sVal.ToCharArray();
            foreach (char ch in valChars)
            {
                if (ch < '0' || ch > '9')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the first case-sensitive occurrence of paramName and returns the untrimmed text up
        /// to the next ';' or the end of the string; a missing name gives an empty string.
        /// </summary>
        private string getParamValue(string paramStr, string paramName)
        {
            string retVal = "";
            int paramStart = paramStr.IndexOf(paramName);
            if (paramStart >= 0)
            {
                int paramEnd = paramStr.IndexOf(";", paramStart);
                if (paramEnd < 0)
                    paramEnd = paramStr.Length;
                if (paramEnd > 0)
                {
                    retVal = paramStr.Substring(paramStart + paramName.Length, (paramEnd - paramStart - paramName.Length));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds "SELECT * FROM fn(arg,...)" by walking Params in order and formatting the value
        /// at the same position by its declared type. Text is quoted with inner quotes doubled, int
        /// and integer values must pass MathUtils.IsNumeric and go in bare, and text[] becomes
        /// ARRAY[...] of quoted items. Text and int parameters with values O'Neil and 5 give
        /// fn('O''Neil',5). On failure the out string is empty and false is returned; values beyond
        /// the parameters are ignored.
        /// </summary>
        private bool BuildFunctionParamQuery(out string sQueryOut, string sFunction, ParamCollection Params, string[] saValues, bool bSample)
        {
            bool bResult = true;
            string sQuery = @"SELECT * FROM " + sFunction + @"(";
            int iCurrParam = 0;
            if (Params != null && saValues != null)
            {
                foreach (ParamDefinition Param in Params)
                {
                    // Running out of values before running out of parameters is a failure, so
                    // every declared parameter needs a value.
                    if (iCurrParam >= saValues.Length || false == bResult)
                    {
                        logger.Error("Too few values passed in");
                        bResult = false;
                        break;
                    }
                    {
                        switch (Param.Type.ToLower())
                        {
                            case "text":
                                // Only the exact upper-case text NULL is passed unquoted; any
                                // other value, lower-case null included, becomes a quoted string.
                                sQuery += (saValues[iCurrParam] == "NULL") ? saValues[iCurrParam] + @"," : @"'" + saValues[iCurrParam].Replace("'", "''") + "',";
                                break;
                            case "integer":
                            case "int":
                                if (saValues[iCurrParam] == "NULL")
                                    sQuery += saValues[iCurrParam] + @",";
                                else
                                {
                                    if (MathUtils.IsNumeric(saValues[iCurrParam]))
                                        sQuery += saValues[iCurrParam] + @",";
                                    else
                                    {
                                        logger.Error("Non-numeric value passed in for a numeric one");
                                        bResult = false;
                                    }
                                }
                                break;
                            case "text[]":  // cast in the [] format
                                if (saValues[iCurrParam] == "NULL")
                                    sQuery += saValues[iCurrParam] + ",";
                                else
                                {
                                    // Items are split on commas without trimming, so "a, b" yields
                                    // 'a' and ' b', and NULL items stay bare inside the ARRAY.
                                    string[] sValues = saValues[iCurrParam].Split(new char[] { ',' });
                                    int i = 0;
                                    foreach (string str in sValues)
                                    {
                                        if (str != "NULL")
                                            sValues[i] = "'" + str.Replace("'", "''") + "'";
                                        i++;
                                    }
                                    string sFixed = StringUtils.Concat(sValues, ",");
                                    sQuery += "ARRAY[" + sFixed + "],";
                                }
                                break;
                            default:
                                logger.Error("Unknown Type '" + Param.Type + "'for Internal Function DS");
                                bResult = false;
                                break;
                        }
                        if (false == bResult)
                            break;
                        iCurrParam++;
                    }
                }
                if (bResult)
                {
                    // Every argument left a trailing comma, which is replaced here by the closing
                    // parenthesis.
                    sQuery = sQuery.Substring(0, sQuery.Length - 1) + ")";
                    if (bSample)
                        sQuery += " LIMIT 20";
                }
                else
                {
                    sQuery = string.Empty;
                }
            }
            else
            {
                sQuery = string.Empty;
                bResult = false;
            }
            sQueryOut = sQuery;
            return bResult;
        }

        /// <summary>
        /// Splits the value string on '~' unless the tilde follows a backslash, turning "\~" back
        /// into "~" and trimming each piece; tabs become spaces first. "a ~ b\~c ~ d" yields the
        /// pieces "a", "b~c" and "d", each passed in turn to ArrayUtils.ExpandArray with the array
        /// built so far. The final piece is added even when empty, and an empty input returns null.
        /// </summary>
        private string[] BuildFieldValues(string sFieldValue)
        {
            ArrayUtils au = new ArrayUtils();
            string[] saValues = null;
            if (0 < sFieldValue.Length)
            {
                sFieldValue = sFieldValue.Replace("\t", " ");
                int iValStart = 0;
                for (int x = 0; x < sFieldValue.Length; x++)
                {
                    if (sFieldValue[x] == '~')
                    {
                        //Check it doesnt start with ~
                        if (x == 0 || x > 0 && sFieldValue[x - 1] != '\\')
                        {
                            string sPart = sFieldValue.Substring(iValStart, x - iValStart).Replace("\\~", "~");
                            saValues = (string[])au.ExpandArray(saValues, sPart.Trim());
                            iValStart = x + 1;
                        }
                    }
                }
                string sFinal = sFieldValue.Substring(iValStart, sFieldValue.Length - iValStart).Replace("\\~", "~");
                saValues = (string[])au.ExpandArray(saValues, sFinal.Trim());
            }
            return saValues;
        }
    }
}
