using System;
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace Obridor.Shared.Core
{
    public class SqlQueryUtils
    {
        private static readonly ILog logger = LogManager.GetLogger("SqlQueryUtils");
        /// <summary>
        /// Shared by every caller. GetTable asks it for the table list on each lookup.
        /// </summary>
        public static GeometryTables GeometryTables = new GeometryTables();
        /// <summary>
        /// TABLE and POSTGRESTABLE share 0, VIEW is 1, and STATEMENT and SQL share 9999. A stored
        /// value cannot tell which of two aliases was used.
        /// </summary>
        public enum SqlTypeEnum { TABLE, POSTGRESTABLE = TABLE, VIEW, STATEMENT = 9999, SQL = STATEMENT, UNKNOWN = 10000 };

        /// <summary>
        /// Tokenise a query
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static string[] TokeniseQuery(string query)
        {
            // A null separator array splits on any whitespace, so runs of spaces, tabs and
            // newlines never give empty or blank tokens.
            List<string> tokens = new List<string>(query.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            if (query.Contains("\""))
            {
                // Walking backwards lets the merge chain. A quoted name like "my big table" splits
                // into three tokens. The last merges into the middle one, which then ends with a
                // quote and merges into the first, leaving one token. Index 0 is never merged
                // away.
                for (int i = tokens.Count - 1; i > 0; i--)
                {
                    //	If in quotes
                    if (tokens[i].EndsWith(@"""")
                        && !tokens[i].StartsWith(@""""))
                    {
                        tokens[i - 1] = string.Format("{0} {1}", tokens[i - 1], tokens[i]);
                        // A single space marks the emptied slot. Splitting on whitespace can never
                        // produce that token, so the RemoveAll below drops only these markers.
                        tokens[i] = " ";
                    }
                }
            }
            tokens.RemoveAll(token => token.Equals(" "));

            return tokens.ToArray();
        }

        /// <summary>
        /// Compare two queries token by token, ignoring single quotes
        /// </summary>
        /// <param name="query1"></param>
        /// <param name="query2"></param>
        /// <returns></returns>
        public static bool QueriesMatch(string query1, string query2)
        {
            // Tokens are compared in order, ordinally and case-sensitively, after every single
            // quote is removed. So 'roads' matches roads, but SELECT does not match select.
            string[] tokensQ1 = TokeniseQuery(query1);
            string[] tokensQ2 = TokeniseQuery(query2);

            for (int i = 0; i < tokensQ1.Length; i++)
                tokensQ1[i] = tokensQ1[i].Replace("'", "");

            for (int i = 0; i < tokensQ2.Length; i++)
                tokensQ2[i] = tokensQ2[i].Replace("'", "");

            if (tokensQ1.Length != tokensQ2.Length)
                return false;

            for (int i = 0; i < tokensQ1.Length; i++)
            {
                if (!tokensQ1[i].Equals(tokensQ2[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Replace ' with $$'
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static string ReplaceQuotesWithDollars(string query)
        {
            // "$$$$" in a .NET replacement pattern emits a literal "$$". A quote preceded by a
            // backslash is left alone. Example: it's becomes it$$s.
            return System.Text.RegularExpressions.Regex.Replace(query, @"((?<!\\)')", "$$$$");
        }

        /// <summary>
        /// Replace $$ with '
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static string ReplaceDollarsWithQuotes(string query)
        {
            // Every pair of dollars becomes one quote, including pairs not made by
            // ReplaceQuotesWithDollars. "$$$$" gives two quotes.
            return System.Text.RegularExpressions.Regex.Replace(query, @"\${2}", "'");
        }

        /// <summary>
        /// Returns true unless the query names an existing table
        /// </summary>
        /// <param name="pgConnectionString"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static bool IsQueryNotValidTable(string pgConnectionString, string query)
        {
            // Only a bare name or "select * from name" can pass. Any other query counts as
            // invalid, and so does any name absent from the geometry table list.
            bool isInvalid = true;
            // Detect whether the requested SQL is in fact a valid tablename. For speed we first quickly detect whether it IS a simple tablename
            // If it is a valid tablename return false

            string tablename = GetSchemaTableFromSimpleQuery(query);
            if (!string.IsNullOrEmpty(tablename))
            {
                GeometryTable table = GetTable(pgConnectionString, tablename);
                isInvalid = (table == null);
            }
            return isInvalid;
        }

        /// <summary>
        /// If SQL is for a simple query then return the schema.table name
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static string GetSchemaTableFromSimpleQuery(string query)
        {
            // A name comes back only for exactly one token, or four in the form select * from
            // name, with the keywords in any case. Anything else, including an empty query,
            // returns null.
            string[] tokens = TokeniseQuery(query);
            string schemaTable = null;
            if (tokens.Length == 1) //	yey, 1 token is a table name
            {
                schemaTable = tokens[0];
            }
            else if (tokens.Length == 4 && tokens[0].Equals("select", StringComparison.OrdinalIgnoreCase) && tokens[1].Equals("*", StringComparison.Ordinal) && tokens[2].Equals("from", StringComparison.OrdinalIgnoreCase))
            {
                schemaTable = tokens[3];
            }
            return schemaTable;
        }

        /// <summary>
        /// Return the boits separated by a . taking ""s into account
        /// </summary>
        /// <param name="combined"></param>
        /// <returns></returns>
        public static string[] GetSchemaAndName(string combined)
        {
            // Any dot triggers the split, and quotes are stripped first. The result can hold more
            // than two parts: a.b.c gives three.
            if ((combined.StartsWith("\"") && combined.Contains("\".\"")) || combined.Contains("."))
            {
                return combined.Replace("\"", "").Split('.');
            }
            else  //	no schema specified
            {
                string[] sArr = new string[2];
                // A name without a schema is placed in public.
                sArr[0] = "public";
                sArr[1] = combined.Replace("\"", "");
                return sArr;
            }
        }

        /// <summary>
        /// Return the GeometryTable for the given table
        /// </summary>
        /// <param name="pgConnectionString"></param>
        /// <param name="schemaTable"></param>
        /// <returns></returns>
        public static GeometryTable GetTable(string pgConnectionString, string schemaTable)
        {
            GeometryTable geomTable = null;

            // With no connection string this logs and returns null rather than throwing.
            if (string.IsNullOrEmpty(pgConnectionString))
            {
                logger.ErrorFormat("Cannot GetTable as no connection string specified");
            }
            else
            {
                // Schema and name are matched ordinally and case-sensitively against the list, so
                // their casing must match the database's.
                string[] nameSplit = GetSchemaAndName(schemaTable.Replace("\"", ""));
                string sourceWithSchema = string.Format("{0}.{1}", nameSplit[0], nameSplit[1]);

                List<GeometryTable> tablesInDB = new List<GeometryTable>(GeometryTables.GetTablesWithGeometry(pgConnectionString));
                geomTable = tablesInDB.Find(x => string.Format("{0}.{1}", x.Schema, x.Name).Equals(sourceWithSchema));
            }
            return geomTable;
        }

        /// <summary>
        /// Return the QuerySchemaAndTable for the given query
        /// </summary>
        /// <param name="pgConnectionString"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static string[] GetQuerySchemaAndTable(string pgConnectionString, string query)
        {
            // Returns an empty array, never null, when the query is not a known table.
            string[] schemaAndTable = new string[0];

            if (!IsQueryNotValidTable(pgConnectionString, query))
            {
                string[] tokensArr = TokeniseQuery(query);
                string tableWithoutSchema = null;

                // Only the one- and four-token shapes reach here, because IsQueryNotValidTable
                // rejects all others. Unlike in GetTable, quotes are not stripped from the name.
                if (tokensArr.Length == 1)
                {
                    tableWithoutSchema = tokensArr[0];
                }
                else if (tokensArr.Length == 4)
                {
                    tableWithoutSchema = tokensArr[3];
                }

                if (!string.IsNullOrEmpty(tableWithoutSchema))
                {
                    if (tableWithoutSchema.IndexOf(".") != -1)
                    {
                        schemaAndTable = tableWithoutSchema.Split('.');
                    }
                    else
                    {
                        schemaAndTable = new string[] { "public", tableWithoutSchema };
                    }
                }
            }

            return schemaAndTable;
        }

        /// <summary>
        /// Compares two names, ignoring double quotes and defaulting the schema to public. The
        /// comparison is ordinal and case-sensitive: "public"."Roads" matches Roads but not roads.
        /// </summary>
        public static bool SchemaAndTableMatch(string query1, string query2)
        {
            string query1Without = query1.Replace("\"", "");
            string query2Without = query2.Replace("\"", "");

            if (query1Without.IndexOf(".") == -1)
            {
                query1Without = string.Format("public.{0}", query1Without);
            }
            if (query2Without.IndexOf(".") == -1)
            {
                query2Without = string.Format("public.{0}", query2Without);
            }

            return (query1Without.Equals(query2Without, StringComparison.Ordinal));
        }

        /// <summary>
        /// Remove speech mark and add schema then abother speech mark - "schema.\"table\""
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static string FormatSqlSchemaAndTable(string query)
        {
            string query1Without = query.Replace("\"", "");
            if (query1Without.IndexOf(".") == -1)
            {
                query1Without = string.Format("public.{0}", query1Without);
            }
            // Only the first two parts are used, so a.b.c gives "a"."b", and roads gives
            // "public"."roads".
            string[] parts = query1Without.Split('.');
            return string.Format("\"{0}\".\"{1}\"", parts[0], parts[1]);
        }
    }
}
