/*
 * Finds the names and types of the columns a PostgreSQL query would return, without fetching any
 * rows, and keeps the results per connection string and query. GetAvailableFields builds a key
 * from both strings and returns cached fields when it can. On a miss it calls GetFields, which
 * turns a bare table name into a SELECT and wraps it in a zero-row outer query. GetFields then
 * reads column metadata from the reader into FieldInfo objects.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using Obridor.Shared.Core;
using Npgsql;
using System.Windows.Forms;


namespace Obridor.MapSource.Editor
{
    public class AvailableFields
    {
        /// <summary>
        /// Keyed by GenerateCompositeKey and filled only with non-empty lists, so a lookup that
        /// failed is tried again on the next call.
        /// </summary>
        private Dictionary<string, List<FieldInfo>> _Cache = new Dictionary<string, List<FieldInfo>>();

        /// <summary>
        /// In the TypeCode enum, SByte through Decimal are contiguous and cover the integer types
        /// plus Single, Double and Decimal; Boolean, Char, DateTime and String fall outside.
        /// </summary>
        private static bool IsTypeNumeric(Type t)
        {
            var tc = Type.GetTypeCode(t);
            return (tc >= TypeCode.SByte && tc <= TypeCode.Decimal);
        }

        /// <summary>
        /// Each call returns a new array, but the FieldInfo objects in it are the same ones held in
        /// the cache.
        /// </summary>
        public FieldInfo[] GetAvailableFields(string connectionString, string query)
        {
            String key = GenerateCompositeKey(connectionString, query);

            if (!_Cache.ContainsKey(key))
            {
                try
                {
                    // GetFields shows its own error dialogs and returns an empty list rather than
                    // throwing, so an empty list is not cached.
                    List<FieldInfo> fields = GetFields(connectionString, query);
                    if (fields.Count > 0)
                        _Cache.Add(key, fields);
                }
                catch
                {
                }
            }

            // Covers both an exception and an empty result, since neither adds an entry.
            if (!_Cache.ContainsKey(key))
                return new FieldInfo[0];

            return _Cache[key].ToArray();
        }

        private List<FieldInfo> GetFields(string connectionString, string query)
        {
            List<FieldInfo> fields = new List<FieldInfo>();

            //check if SQL statement passed is a whole statement (Select * From) or just a table name
            if (!System.Text.RegularExpressions.Regex.Match(query.Trim(), @"^select\s{1}", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success)
            {
                // For example, "customers" becomes "SELECT * FROM customers"; the pattern needs
                // whitespace right after "select", so "selection" is treated as a table name.
                query = string.Format("SELECT * FROM {0}", query.Trim());                
            }


            using (NpgsqlConnection conn = new NpgsqlConnection(connectionString ))
            {
                try
                {
                    conn.Open();

            

                    using (NpgsqlCommand cmd = new NpgsqlCommand())
                    {
                        try
                        {
                            cmd.Connection = conn;
                            // The outer LIMIT 0 returns no rows, but the reader still exposes
                            // every column's metadata.
                            cmd.CommandText = WrapQuery(query);
                            cmd.CommandType = System.Data.CommandType.Text;
                            using (NpgsqlDataReader dr = cmd.ExecuteReader(System.Data.CommandBehavior.Default))
                            {
                                for (int i = 0; i < dr.FieldCount; ++i)
                                {
                                    string name = dr.GetName(i);
                                    Type type = dr.GetFieldType(i);
                                    // The PostgreSQL type name is kept alongside the .NET type
                                    // from GetFieldType, which drives IsNumeric.
                                    string dataTypeName = dr.GetDataTypeName(i);
                                    bool isNumeric = IsTypeNumeric(type);

                                    fields.Add(new FieldInfo() { Name = name, DataType = dataTypeName, Type = type, IsNumeric = isNumeric });
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            AutoMessageBox.Show("An error occurred while trying to execute the SQL statement\r\n\r\n" + ex.Message, "Sql error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                }
                catch (Exception ex)
                {
                    AutoMessageBox.Show("An error occurred while trying to connect to the datasource\r\n\r\n" + ex.Message, "Connection error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }                
            }

            return fields;
        }

        private string WrapQuery(string query)
        {
            // For example, "SELECT id FROM t" becomes "SELECT * FROM (SELECT id FROM t) AS query
            // LIMIT 0".
            return string.Format("SELECT * FROM ({0}) AS query LIMIT 0", query);            
        }

        private string GenerateCompositeKey(string connectionString, string query)
        {
            // For example, connection "Host=db" and query "t" give "Host=db::t".
            return string.Format("{0}::{1}", connectionString, query);
        }
    }
}
