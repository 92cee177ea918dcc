/*
 * Wraps a parsed XDocument together with a namespace manager so callers can run namespace-aware
 * XPath queries on it. Instances come only from Create, which returns null for input that isn't
 * well-formed XML. Prefixes registered through AddNamespace become usable in every later XPath
 * call.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Obridor.Shared.Core
{
    public class XDocumentUtils
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Shared.Core");

        private XDocument document;
        private XmlNameTable nametable;
        private XmlNamespaceManager namespaceManager;
        private List<string> nsPrefixes = new List<string>();

        private XDocumentUtils(XDocument doc, XmlReader reader)
        {
            document = doc;
            // The namespace manager shares the reader's name table, so prefixes and names are
            // atomized in the same table the document was parsed with.
            nametable = reader.NameTable;
            namespaceManager = new XmlNamespaceManager(nametable);
        }

        public static XDocumentUtils Create(StreamReader stream)
        {
            return Create(stream, LoadOptions.None);
        }

        public static XDocumentUtils Create(StreamReader stream, LoadOptions loadOptions)
        {
            XDocument doc = null;
            XDocumentUtils docUtils = null;
            // With default reader settings, disposing the reader leaves the caller's stream open.
            using (var xmlReader = XmlReader.Create(stream))
            {
                try
                {
                    doc = XDocument.Load(xmlReader, loadOptions);
                }
                catch (Exception ex)
                {
                    // Parse failures are logged at Debug level and swallowed, so callers must
                    // check the returned value for null.
                    logger.Debug("Couldn't load stream into XDocument - not XML, or not well-formed XML", ex);
                }
                if (doc != null)
                {
                    docUtils = new XDocumentUtils(doc, xmlReader);
                }
            }
            return docUtils;
        }

        public void AddNamespace(string prefix, string uri)
        {
            this.nsPrefixes.Add(prefix);
            this.namespaceManager.AddNamespace(prefix, uri);
        }

        public bool ElementExists(string xpath)
        {
            // Only the first match matters; an expression that uses an unregistered prefix makes
            // XPath evaluation throw.
            if (document.XPathSelectElement(xpath, namespaceManager) != null)
            {
                return true;
            }
            return false;
        }

        public XElement XPathSelectElement(string expression)
        {
            return document.XPathSelectElement(expression, namespaceManager);
        }

        public IEnumerable<XElement> XPathSelectElements(string expression)
        {
            return document.XPathSelectElements(expression, namespaceManager);
        }

        public string FormattedXML
        {
            get
            {
                try
                {
                    // Reparsing the document's text through XElement yields indented output; if
                    // that parse throws, the unformatted text is returned instead.
                    return XElement.Parse(Document.ToString()).ToString();
                }
                catch
                {
                }
                return Document.ToString();
                
            }
        }

        public XDocument Document
        {
            get
            {
                return document;
            }
        }
    }
}
