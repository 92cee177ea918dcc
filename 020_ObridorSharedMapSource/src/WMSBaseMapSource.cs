using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace Obridor.Shared.MapSource
{
    public class WMSBaseMapSource
    {
        /// <summary>
        /// Subclasses subscribe in their constructors. Load raises the event only after the shared
        /// fields have been read.
        /// </summary>
        protected delegate void LoadHandler(object sender, WMSBaseMapSourceLoadEventArgs e);

        protected event LoadHandler DocumentLoad;

        protected delegate void SaveHandler(object sender, WMSBaseMapSourceSaveEventArgs e);

        protected event SaveHandler DocumentSave;

        protected WMSBaseMapSource()
        { }

        /// <summary>
        /// Returns silently, leaving every property unchanged, if the file does not exist or its
        /// root element is not BaseMapDefinition in the root's namespace.
        /// </summary>
        protected void Load(string mapsource)
        {
            if (!File.Exists(mapsource))
            {
                return;
            }

            XPathDocument doc = null;
            using (FileStream fs = File.Open(mapsource, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (XmlReader xml = System.Xml.XmlReader.Create(fs))
                {
                    doc = new XPathDocument(xml);
                }
            }

            if (doc == null)
            {
                return;
            }
            XPathNavigator nav = doc.CreateNavigator();
            XmlNamespaceManager nsMan = new XmlNamespaceManager(nav.NameTable);
            // Binds the prefix "obridor" to whatever namespace the root element declares, so the
            // prefixed queries below match the root's own namespace.
            nsMan.AddNamespace("obridor", nav.SelectSingleNode("*").NamespaceURI);

            XPathNodeIterator iter = nav.Select("/obridor:BaseMapDefinition", nsMan);
            if (!iter.MoveNext())
            {
                return;
            }

            // Every query is an absolute path, so the iterator's position does not affect the
            // result. Missing elements or attributes come back as empty strings, not null.
            Type = GetAttribute(iter.Current.SelectSingleNode("/obridor:BaseMapDefinition", nsMan), "type");
            Name = GetValue(nav, nsMan, "/obridor:BaseMapDefinition/obridor:Name");
            IconImage = GetValue(nav, nsMan, "/obridor:BaseMapDefinition/obridor:IconImage");
            Copyright = GetValue(nav, nsMan, "/obridor:BaseMapDefinition/obridor:Copyright");
            Scales = GetValue(nav, nsMan, "/obridor:BaseMapDefinition/obridor:Scales");
            Watermark = GetValue(nav, nsMan, "/obridor:BaseMapDefinition/obridor:Watermark");
            Format = GetAttribute(iter.Current.SelectSingleNode("/obridor:BaseMapDefinition/obridor:Options", nsMan), "format");

            // The same navigator and namespace manager are passed on, so handlers can query
            // further elements with the "obridor" prefix.
            if (DocumentLoad != null)
            {
                DocumentLoad(this, new WMSBaseMapSourceLoadEventArgs(nav, nsMan));
            }
        }

        /// <summary>
        /// Builds the whole document in memory first and only then creates the target file. An
        /// exception while writing the XML therefore leaves any existing file untouched.
        /// </summary>
        protected void Save(string mapsource)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.ConformanceLevel = ConformanceLevel.Document;
            settings.Indent = true;
            // Captured after the writer is disposed, so all of its output has been flushed into
            // the stream.
            string sh_xml = "";
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = System.Xml.XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();

                    writer.WriteStartElement("BaseMapDefinition");
                    // Always writes "WMS" whatever the Type property holds. All elements are
                    // written with no namespace.
                    writer.WriteAttributeString("type", "WMS");

                    writer.WriteElementString("Name", Name);
                    writer.WriteElementString("IconImage", IconImage);
                    writer.WriteElementString("Copyright", Copyright);
                    writer.WriteElementString("Scales", Scales);
                    writer.WriteElementString("Watermark", Watermark);
                    writer.WriteStartElement("Options");
                    writer.WriteAttributeString("format", Format);
                    writer.WriteEndElement();

                    // Raised after Options and before the closing tag, so anything the subclass
                    // writes becomes a child of BaseMapDefinition.
                    if (DocumentSave != null)
                    {
                        DocumentSave(this, new WMSBaseMapSourceSaveEventArgs(writer));
                    }

                    writer.WriteEndElement();

                }
                sh_xml = System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
            // FileMode.Create truncates an existing file. Encoding.UTF8 writes a byte order mark,
            // even though the in-memory settings above left it out.
            using (FileStream fs = File.Open(mapsource, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    sw.Write(sh_xml.ToString());
                    sw.Flush();
                }
            }
        }

        /// <summary>
        /// Returns the string value of the first node that matches. It returns an empty string when
        /// the navigator or manager is null, the query is empty, or nothing matches.
        /// </summary>
        protected string GetValue(XPathNavigator nav, XmlNamespaceManager man, string query)
        {
            if ((nav != null && man != null) && !String.IsNullOrEmpty(query))
            {
                if (nav.SelectSingleNode(query, man) != null)
                {
                    return nav.SelectSingleNode(query, man).Value;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Reads an attribute that has no namespace from the node the navigator is on. A missing
        /// node, missing attribute or empty attribute all give an empty string.
        /// </summary>
        protected string GetAttribute(XPathNavigator nav, string attribute)
        {
            if (nav != null && !String.IsNullOrEmpty(attribute))
            {
                if (nav.HasAttributes)
                {
                    if (!String.IsNullOrEmpty(nav.GetAttribute(attribute, "")))
                    {
                        return nav.GetAttribute(attribute, "");
                    }
                }
            }
            return String.Empty;
        }

        public string Type { get; set; }
        public string Name { get; set; }
        public string IconImage { get; set; }
        public string Copyright { get; set; }
        public string Scales { get; set; }
        public string Watermark { get; set; }
        public string Format { get; set; }
    }

    /// <summary>
    /// Reads every URI element into an array and writes each entry back as its own CDATA element.
    /// </summary>
    public class WMSMapSource : WMSBaseMapSource
    {
        public WMSMapSource()
        {
            DocumentLoad += new LoadHandler(WMSMapSource_DocumentLoad);
            DocumentSave += new SaveHandler(WMSMapSource_DocumentSave);
        }

        public void Load(string mapsource)
        {
            base.Load(mapsource);
        }

        protected void WMSMapSource_DocumentLoad(object sender, WMSBaseMapSourceLoadEventArgs e)
        {
            XPathNodeIterator iter = e.Navigator.Select("/obridor:BaseMapDefinition/obridor:URI", e.NamespaceManager);
            // With no URI elements, URI keeps its previous value, which is null on a new instance.
            // Two URI elements give an array of length 2, filled in document order.
            if (iter.Count > 0)
            {
                URI = new string[iter.Count];
                int i = 0;
                while (iter.MoveNext())
                {
                    URI[i++] = iter.Current.Value;
                }
            }
        }

        public void Save(string mapsource)
        {
            base.Save(mapsource);
        }

        protected void WMSMapSource_DocumentSave(object sender, WMSBaseMapSourceSaveEventArgs e)
        {
            // A null array writes no URI elements at all, and the file still saves.
            if (URI == null)
            {
                return;
            }
            foreach (string uri in URI)
            {
                e.Writer.WriteStartElement("URI");
                e.Writer.WriteCData(uri);
                e.Writer.WriteEndElement();
            }
        }

        public string[] URI { get; set; }
    }

    /// <summary>
    /// Keeps a single URI. On load it takes the first URI element, or an empty string if there is
    /// none.
    /// </summary>
    public class WMSTileCacheMapSource : WMSBaseMapSource
    {
        public WMSTileCacheMapSource()
        {
            DocumentLoad += new LoadHandler(WMSMapSource_DocumentLoad);
            DocumentSave += new SaveHandler(WMSMapSource_DocumentSave);
        }

        public void Load(string mapsource)
        {
            base.Load(mapsource);
        }

        protected void WMSMapSource_DocumentLoad(object sender, WMSBaseMapSourceLoadEventArgs e)
        {
            URI = GetValue(e.Navigator, e.NamespaceManager, "/obridor:BaseMapDefinition/obridor:URI");
        }

        public void Save(string mapsource)
        {
            base.Save(mapsource);
        }

        protected void WMSMapSource_DocumentSave(object sender, WMSBaseMapSourceSaveEventArgs e)
        {
            // Always writes exactly one URI element, so loading the file again yields the same
            // single value.
            e.Writer.WriteStartElement("URI");
            e.Writer.WriteCData(URI);
            e.Writer.WriteEndElement();
        }

        public string URI { get; set; }
    }

    /// <summary>
    /// Carries the navigator created at the document root, together with the manager that defines
    /// the "obridor" prefix.
    /// </summary>
    public class WMSBaseMapSourceLoadEventArgs : EventArgs
    {
        public WMSBaseMapSourceLoadEventArgs(XPathNavigator nav, XmlNamespaceManager man)
        {
            Navigator = nav;
            NamespaceManager = man;
        }

        public XPathNavigator Navigator { get; private set; }

        public XmlNamespaceManager NamespaceManager { get; private set; }
    }

    /// <summary>
    /// Carries the writer while BaseMapDefinition is still open, so handlers must close every
    /// element they start.
    /// </summary>
    public class WMSBaseMapSourceSaveEventArgs : EventArgs
    {
        public WMSBaseMapSourceSaveEventArgs(XmlWriter writer)
        {
            Writer = writer;
        }

        public XmlWriter Writer { get; private set; }
    }

}
