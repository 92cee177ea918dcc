/*
 * Describes one configured search column, read from a SearchField XML element and its Index child,
 * and turns the YES/NO settings into the Lucene field options Indexer uses when adding that
 * column.
 */
using System.Xml;
using System.Collections.Specialized;
using Lucene.Net.Documents;
using Field = Lucene.Net.Documents.Field;

namespace Obridor.iShareData.Search
{
    public class SearchField
    {
        public string FieldName = string.Empty;
        public string SearchType = string.Empty;
        public string RegExp = string.Empty;
        public bool Highlight;
        public StringCollection SearchValues = new StringCollection();

        /// <summary>
        /// IndexName is the Lucene field name, while FieldName is the SQL column and result column
        /// name.
        /// </summary>
        public string IndexName = string.Empty;
        /// <summary>
        /// Lucene options derived from the b-prefixed flags in the constructor.
        /// </summary>
        public Field.Store StoreInIndex;
        public Field.Index Tokenized;
        public Field.TermVector TermVector;

        public bool bStoreInIndex;
        public bool bTokenized;
        public bool bTermVector;

        public XmlNode xmlSearchField;

        /// <summary>
        /// Missing attributes or a missing Index child read as empty strings, so their flags become
        /// false: not stored, NOT_ANALYZED, no term vectors. Highlight must be exactly YES, while
        /// Store, Tokenized and TermVector accept any case.
        /// </summary>
        public SearchField(XmlNode xmlSearchField)
        {
            FieldName = GetXmlAttributeValue(xmlSearchField, "Name");
            SearchType = GetXmlAttributeValue(xmlSearchField, "SearchType");
            Highlight = GetXmlAttributeValue(xmlSearchField, "Highlight") == "YES";
            RegExp = GetXmlAttributeValue(xmlSearchField, "RegExp");

            XmlNode xIndex = xmlSearchField.SelectSingleNode("Index");

            IndexName = GetXmlAttributeValue(xIndex, "Name");
            bStoreInIndex = GetXmlAttributeValue(xIndex, "Store").ToUpper() == "YES";
            bTokenized = GetXmlAttributeValue(xIndex, "Tokenized").ToUpper() == "YES";
            bTermVector = GetXmlAttributeValue(xIndex, "TermVector").ToUpper() == "YES";

            StoreInIndex = bStoreInIndex ? Field.Store.YES : Field.Store.NO;
            Tokenized = bTokenized ? Field.Index.ANALYZED : Field.Index.NOT_ANALYZED;
            TermVector = bTermVector ? Field.TermVector.YES : Field.TermVector.NO;
        }

        public SearchField()
        {
            
        }

        private string GetXMLNodeValue( string KeyValue)
        {
            var result = string.Empty;
            try
            {
                XmlNodeList xmlNodes = xmlSearchField.SelectNodes(KeyValue);
                if (xmlNodes.Count > 0)
                {
                    result = xmlNodes.Item(0).InnerText;
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Returns the attribute's text, or an empty string when the node or attribute is null or
        /// any other error occurs.
        /// </summary>
        private string GetXmlAttributeValue(XmlNode node,string attribute)
        {
            try
            {

                return node.Attributes[attribute].InnerText;
            }
            catch {
                return string.Empty;  
            }
        }

    }
}
