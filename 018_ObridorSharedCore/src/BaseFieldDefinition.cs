using System;
using System.Xml;
using System.Xml.Serialization;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Holds a field's name, display name, table name and escaping flag, plus every attribute read
    /// from its Field node.
    /// </summary>
    public class BaseFieldDefinition
    {
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string DisplayName
        {
            get
            {
                // Falls back to Name when the display name is null or empty.
                return string.IsNullOrEmpty(_displayName) ? _name : _displayName;
            }
            set
            {
                _displayName = value;
            }
        }
        public string TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                _tableName = value;
            }
        }
        public bool DisableEscaping
        {
            get
            {
                return _disableEscaping;
            }
            set
            {
                _disableEscaping = value;
            }
        }

        private string _name = string.Empty, _displayName = string.Empty, _tableName = string.Empty;
        private bool _disableEscaping = false;
        public SerializableDictionary<string, string> Attributes = new SerializableDictionary<string, string>();
        /// <summary>
        /// Stays true unless a TextChange attribute holding a parsable boolean says otherwise.
        /// </summary>
        public bool MyAlertsCheckTextChange = true;

        public BaseFieldDefinition()
        { /* Used for individual fields only */ }

        public BaseFieldDefinition(string name)
        { _name = name; _displayName = name; }

        public BaseFieldDefinition(string name, string dName)
        { _name = name; _displayName = dName; }

        public BaseFieldDefinition(string name, string dName, string tName)
        { _name = name; _displayName = dName; _tableName = tName; }

        public override string ToString() { return Name; }

        /// <summary>
        /// Load from list of nodes
        /// </summary>
        /// <param name="aNode"></param>
        /// <returns></returns>
        public bool Load(XmlNodeList aNode)
        {
            bool bValid = false;
            foreach (XmlNode node in aNode)
            {
                // Every node loads into this same instance, so values from later Field nodes
                // overwrite earlier ones.
                Load(node);
            }
            return bValid;
        }

        /// <summary>
        /// Load Field node, all optional extra elements found are just added to the Collection.Attributes
        /// The field name is also set to the DisplayName and TableName (in case neither has been
        /// supplied)
        /// </summary>
        /// <param name="node"></param>
        public void Load(XmlNode node)
        {
            if (node == null)
            {
                return;
            }
            // Only elements named Field are read; any other node leaves the instance unchanged.
            if (node.Name == "Field")
            {
                // All three names start from the element text, and the attributes below may then
                // override DisplayName and TableName.
                _name = node.InnerText; _displayName = node.InnerText; _tableName = node.InnerText;
                foreach (XmlAttribute A in node.Attributes)
                {
                    try
                    {
                        switch (A.Name)
                        {
                            case "DisplayName":
                                _displayName = A.InnerText;
                                break;
                            case "TextChange":
                                // bool.Parse throws on anything other than true or false in any
                                // case. The catch then skips the Attributes entry for TextChange,
                                // and this flag keeps its previous value.
                                MyAlertsCheckTextChange = bool.Parse(A.InnerText);
                                break;
                            case "TableName":
                                _tableName = A.InnerText;
                                break;
                            case "DisableEscaping":
                                // Only "true", in any case, sets the flag; any other text clears
                                // it without error.
                                _disableEscaping = A.InnerText.Equals("true", StringComparison.OrdinalIgnoreCase);
                                break;
                        }
                        // Every attribute, known or not, is stored by name, and a repeated name
                        // overwrites the earlier value.
                        Attributes[A.Name] = A.InnerText;
                    }
                    catch
                    {
                        // yikes, what to do with this?
                    }
                }
                // These defaults let consumers read DisplayName, Aggregate and CustomOnly without
                // checking for them; the last two default to "False".
                if (!Attributes.ContainsKey("DisplayName"))
                {
                    Attributes.Add("DisplayName", _displayName);
                }
                if (!Attributes.ContainsKey("Aggregate"))
                {
                    Attributes.Add("Aggregate", bool.FalseString);
                }
                if (!Attributes.ContainsKey("CustomOnly"))
                {
                    Attributes.Add("CustomOnly", bool.FalseString);
                }
            }
        }
    }
}
