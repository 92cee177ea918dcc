using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// One layer (table) of an OGR data source, as ogrinfo lists it: "3: schema.name (Geometry)".
    /// </summary>
    public class OGRTable
    {
        public string Schema = string.Empty;
        public string Name = string.Empty;
        public string GeometryType = string.Empty;

        /// <summary>
        /// The layer name as OGR takes it back: "schema.name", or "name" with no schema.
        /// </summary>
        public string ToConciseString()
        {
            return string.IsNullOrEmpty(Schema) ? Name : Schema + "." + Name;
        }
    }

    /// <summary>
    /// The layers of an OGR data source.
    /// </summary>
    public class OGRTables : List<OGRTable>
    {
        private static readonly Regex LayerLine = new Regex(@"^\d+: (.+?)(?: \(([^()]*)\))?\s*$", RegexOptions.Multiline);

        /// <summary>
        /// Runs ogrinfo on the connection string (e.g. PG:"host=... dbname=...") and lists its
        /// layers. PostgreSQL lists tables of the public schema without a schema name.
        /// </summary>
        public static OGRTables GetTables(OgrUtils ogr, string ogrConnStr)
        {
            var tables = new OGRTables();
            string output = ogr.OgrInfoOutput("-ro " + ogrConnStr);
            foreach (Match m in LayerLine.Matches(output ?? string.Empty))
            {
                string name = m.Groups[1].Value;
                int dot = name.IndexOf('.');
                tables.Add(new OGRTable
                {
                    Schema = dot > 0 ? name.Substring(0, dot) : (ogrConnStr.StartsWith("PG:") ? "public" : string.Empty),
                    Name = dot > 0 ? name.Substring(dot + 1) : name,
                    GeometryType = m.Groups[2].Value
                });
            }
            return tables;
        }
    }
}
