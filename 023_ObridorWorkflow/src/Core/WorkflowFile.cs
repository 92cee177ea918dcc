using System;
using System.IO;
using System.Xml;
using log4net;

namespace Obridor.Workflow.Core
{
    /// <summary>
    /// The workflow file holds three sections under its root: Workflow/Connections,
    /// Workflow/Tasks and Workflow/Jobs. Each collection reads and rewrites only its own section.
    /// </summary>
    internal static class WorkflowFile
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Workflow.Core");

        /// <summary>
        /// The elements of one section (e.g. "Tasks"); none when the file does not exist.
        /// </summary>
        public static XmlNodeList Read(string file, string section)
        {
            var doc = new XmlDocument();
            if (File.Exists(file))
            {
                doc.Load(file);
            }
            return doc.SelectNodes("Workflow/" + section + "/*");
        }

        /// <summary>
        /// Replaces one section of the file with what fill writes into it, keeping the others.
        /// </summary>
        public static bool SaveSection(string file, string section, Action<XmlElement> fill)
        {
            try
            {
                var doc = new XmlDocument();
                if (File.Exists(file))
                {
                    doc.Load(file);
                }
                XmlElement root = doc.DocumentElement ?? (XmlElement)doc.AppendChild(doc.CreateElement("Workflow"));
                XmlElement old = root[section];
                XmlElement sectionElement = doc.CreateElement(section);
                if (old != null)
                {
                    root.ReplaceChild(sectionElement, old);
                }
                else
                {
                    root.AppendChild(sectionElement);
                }
                fill(sectionElement);
                doc.Save(file);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("Problems writing " + section + " to the Workflow file " + file, ex);
                return false;
            }
        }

        public static XmlElement Add(XmlElement parent, string name, string value = null)
        {
            XmlElement e = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            if (value != null)
            {
                e.InnerText = value;
            }
            return e;
        }

        public static string Text(XmlNode parent, string name)
        {
            return parent[name]?.InnerText ?? string.Empty;
        }

        /// <summary>
        /// The base name when unused, otherwise "base (1)", "base (2)", ...
        /// </summary>
        public static string UniqueName(string baseName, Func<string, bool> isUnique)
        {
            string name = baseName;
            for (int i = 1; !isUnique(name); i++)
            {
                name = string.Format("{0} ({1})", baseName, i);
            }
            return name;
        }
    }
}
