/*
 * Holds one named, typed parameter with an example value and a description, filled by the
 * constructor or from a Param XML element through Load. Two static tables sort type names into
 * string, number, datetime and boolean groups. CanEdit checks Type against the flattened list, and
 * FormattedValue uses the string group to decide whether the example is wrapped in $$ delimiters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Obridor.iShareData.Lib
{
    public class ParamDefinition
    {
        private string _sName = string.Empty;
        private string _sExample = string.Empty;
        private string _sType = string.Empty;
        private string _sDescription = string.Empty;

        /// <summary>
        /// Static initializers run in textual order, so this must stay above EditableTypes, whose
        /// builder reads this dictionary and would hit a null reference if the two were swapped.
        /// </summary>
        public static Dictionary<string, List<string>> EditableTypesList = GetParameterTypeLists();
        public static List<string> EditableTypes = GetParameterTypeList();

        public ParamDefinition()
        {
        }
        public ParamDefinition(string sName, string sType, string sExample, string sDescription)
        {
            _sName = sName;
            _sType = sType;
            _sExample = sExample;
            _sDescription = sDescription;
        }
        public string Name
        {
            get { return _sName; }
            set { _sName = value; }
        }
        public string Example
        {
            get { return _sExample; }
            set { _sExample = value; }
        }
        public string Type
        {
            get { return _sType; }
            set { _sType = value; }
        }
        public string Description
        {
            get { return _sDescription; }
            set { _sDescription = value; }
        }

        public override string ToString()
        {
            return Name;
        }

        public bool CanEdit
        {
            get
            {
                // List.Find returns null when nothing matches, so this is true only when Type
                // equals a known name ignoring case: 'VARCHAR' counts, 'uuid' does not.
                if (string.IsNullOrEmpty(EditableTypes.Find(delegate(string t) { return Type.Equals(t, StringComparison.OrdinalIgnoreCase); })))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public string FormattedValue
        {
            get
            {
                string f = Example.Trim();
                // Lowercasing Type and searching the all-lowercase string group makes this test
                // case-insensitive; types outside that group just return the trimmed example.
                if (EditableTypesList["string"].Contains(Type.ToLower()))
                {
                    // An empty example is replaced by a single space and stored back on the
                    // property, so the result is '$$ $$' rather than '$$$$'.
                    if (string.IsNullOrEmpty(Example)) Example = " ";
                    // Leading and trailing $ are stripped before wrapping, so 'abc' and '$abc$'
                    // both give '$$abc$$'; surrounding spaces are kept.
                    f = string.Format("$${0}$$", Example.Trim('$'));
                }
                return f;
            }
        }

        public bool Load(XmlNode xNode)
        {
            bool bNode = false;
            // The node name is compared case-sensitively; any other node returns false and leaves
            // every field unchanged.
            if (xNode.Name == "Param")
            {
                bNode = true;
                _sExample = xNode.InnerText;
                if (xNode.Attributes.Count > 0)
                {
                    // Attributes other than Name, Type and Description are ignored, and any that
                    // are absent keep their current values.
                    foreach (XmlAttribute xa in xNode.Attributes)
                    {
                        switch (xa.Name)
                        {
                            case "Name":
                                _sName = xa.InnerText;
                                break;
                            case "Type":
                                _sType = xa.InnerText;
                                break;
                            case "Description":
                                _sDescription = xa.InnerText;
                                break;
                        }
                    }
                }
            }
            return bNode;
        }

        /// <summary>
        /// Entries are lowercase because FormattedValue compares them against the lowercased Type.
        /// </summary>
        private static Dictionary<string, List<string>> GetParameterTypeLists()
        {
            Dictionary<string, List<string>> parameterList = new Dictionary<string, List<string>>();
            parameterList.Add("string",
                new List<string>(new string[] { "text", "character varying", "varchar", "character", "char" }));
            parameterList.Add("number",
                new List<string>(new string[] { "smallint", "integer", "bigint", "decimal", "numeric", "real", "double precision", "money" }));
            parameterList.Add("datetime",
                new List<string>(new string[] { "timestamp without time zone", "timestamp", "timestamp with time zone", "date", "time without time zone", "time", "time with time zone" }));
            parameterList.Add("boolean",
                new List<string>(new string[] { "boolean" }));
            return parameterList;
        }
        private static List<string> GetParameterTypeList()
        {
            List<string> parameterList = new List<string>();
            parameterList.AddRange(EditableTypesList["string"]);
            parameterList.AddRange(EditableTypesList["number"]);
            parameterList.AddRange(EditableTypesList["datetime"]);
            parameterList.AddRange(EditableTypesList["boolean"]);
            return parameterList;
        }
    }
}
