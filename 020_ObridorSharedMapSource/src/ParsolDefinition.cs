/*
 * Holds the settings of one Parsol lookup and fills them from the child elements of its
 * configuration node. Each element is matched by name and unknown ones are ignored; a repeated
 * element overwrites the earlier value.
 */
using System;
using System.Xml;

namespace Obridor.Shared.MapSource
{
    [Serializable]
    public class ParsolDefinition
    {
        public string layerName = string.Empty;
        public string uniqueField = string.Empty;
        public string versionField = string.Empty;
        public string altReference = string.Empty;
        public string xslFile = string.Empty;
        /// <summary>
        /// Holds the decoded text of the URL element; it stays empty when that element is absent.
        /// </summary>
        public string url = string.Empty;

        /// <summary>
        /// Stays false unless a ParsolType element reads STANDARD in any letter case. Any other
        /// text, including an empty element, sets it back to false.
        /// </summary>
        public bool isStandard = false;

        public void Load(XmlNodeList oNodeList)
        {
            foreach (XmlNode nd in oNodeList)
            {
                if (nd.Name == "LayerName")
                {
                    // InnerXml keeps entities encoded, so a value written as a&amp;b is stored
                    // with the &amp; intact.
                    this.layerName = nd.InnerXml.Trim();
                }
                else if (nd.Name == "UniqueField")
                {
                    this.uniqueField = nd.InnerXml.Trim();
                }
                else if (nd.Name == "VersionField")
                {
                    this.versionField = nd.InnerXml.Trim();
                }
                else if (nd.Name == "AltReference")
                {
                    this.altReference = nd.InnerXml.Trim();
                }
                else if (nd.Name == "Xsl")
                {
                    this.xslFile = nd.InnerXml.Trim();
                }
                else if (nd.Name == "URL")
                {
                    // InnerText rather than InnerXml, so entities such as &amp; in the URL come
                    // out decoded.
                    this.url = nd.InnerText.Trim();
                }
                else if (nd.Name == "ParsolType")
                {
                    if (nd.InnerText.Trim().ToUpper() == "STANDARD")
                    {
                        this.isStandard = true;
                    }
                    else
                    {
                        this.isStandard = false;
                    }
                }
            }
        }

        public override string ToString()
        {
            return  "(LayerName)" + this.layerName + " | " +
                    "(versionField)" + this.versionField + " | " +
                    "(AltReference)" + this.altReference + " | " +
                    "(Xsl)" + this.xslFile;
        }
    }
}
