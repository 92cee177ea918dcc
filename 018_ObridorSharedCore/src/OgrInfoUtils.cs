using System.Collections.Generic;
using System.Text.RegularExpressions;
using Obridor.Shared.Config;

namespace Obridor.Shared.Core
{
    /// <summary>The field names of a data file or a PostGIS query, read from ogrinfo's summary.</summary>
    public static class OgrInfoUtils
    {
        /// <summary>
        /// Only the summary's field lines match, in the form "name: Type". Other "key: value" lines
        /// such as Geometry or Feature Count are left out because their value is not one of these
        /// OGR field types.
        /// </summary>
        private static readonly Regex FieldLine = new Regex(@"^(\S[^:\r\n]*): (Integer|Integer64|Real|String|Date|Time|DateTime|Binary|IntegerList|Integer64List|RealList|StringList)\b", RegexOptions.Multiline);

        public static string[] GetFields(string path)
        {
            return ParseFields(new OgrUtils(App.Config.External.OgrPath).OgrInfoOutput("-al -so \"" + path + "\""));
        }

        public static string[] GetFields(string connStr, bool isPostGIS, string sql)
        {
            // Adds the "PG:" prefix that ogrinfo needs to read a PostGIS connection string, unless
            // the string already has it.
            string source = isPostGIS && !connStr.StartsWith("PG:") ? "PG:" + connStr : connStr;
            return ParseFields(new OgrUtils(App.Config.External.OgrPath).OgrInfoOutput("-so \"" + source + "\" -sql \"" + sql.Replace("\"", "\\\"") + "\""));
        }

        private static string[] ParseFields(string output)
        {
            var fields = new List<string>();
            // A null output gives an empty array.
            foreach (Match m in FieldLine.Matches(output ?? string.Empty))
                fields.Add(m.Groups[1].Value.Trim());
            return fields.ToArray();
        }
    }
}
