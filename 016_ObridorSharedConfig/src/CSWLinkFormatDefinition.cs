/*
 * Holds a link format as XML element text, plus an optional default attribute.
 */
using System.Xml.Serialization;

namespace Obridor.Shared.Config
{
    public class CSWLinkFormatDefinition
    {
        [XmlAttribute("default")]
        public string DefaultValue { get; set; }
        [XmlText]
        public string Value { get; set; }
    }
}
