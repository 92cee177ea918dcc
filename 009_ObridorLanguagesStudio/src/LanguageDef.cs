using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Obridor.Languages.Core
{
    /// <summary>
    /// The language definition the Languages studio edits: the languages of the root config
    /// (App.Languages, written back to /MapSpur/Languages when the root config is saved) and the
    /// per-language override files beside it.
    /// </summary>
    public class LanguageDef : IDisposable
    {
        public LanguagesCollection langs { get { return Obridor.Shared.Config.App.Languages; } }

        public bool IsOk { get { return langs.IsOK; } }

        public string FALanguageXMLFile { get; set; }

        public LanguageDef()
        {
            FALanguageXMLFile = langs.BaseKeysFilename;
        }

        /// <summary>
        /// Adds a language whose override file is xmlFile (created empty when missing).
        /// </summary>
        public bool AddNewlanguage(string name, string xmlFile)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(xmlFile) || langs.HasLanguageInstance(name)) return false;
            xmlFile = Path.GetFullPath(xmlFile);
            if (!File.Exists(xmlFile)) File.WriteAllText(xmlFile, "<root />");
            ((IList)langs).Add(new LanguageInstance(File.ReadAllText(langs.BaseKeysFilename), xmlFile, langs.XslFilename, name));
            return true;
        }

        public bool DeleteLanguage(string name)
        {
            if (!langs.HasLanguageInstance(name)) return false;
            langs.Remove(name);
            return true;
        }

        /// <summary>
        /// Saves the override files of all the languages.
        /// </summary>
        public void savefrmLangDef()
        {
            foreach (LanguageInstance lang in langs)
            {
                if (!string.IsNullOrEmpty(lang.Name)) savefrmLangLocal(lang.Name);
            }
        }

        /// <summary>
        /// Writes a language's override file: the keys whose text differs from the base language.
        /// The name may carry the tree's trailing dirty mark.
        /// </summary>
        public void savefrmLangLocal(string name)
        {
            LanguageInstance lang = langs[name.TrimEnd('*')];
            if (string.IsNullOrEmpty(lang.Name) || string.IsNullOrEmpty(lang.OverrideFilename)) return;
            Dictionary<string, string> baseValues = langs[0].Values;

            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("root"));
            foreach (KeyValuePair<string, string> kv in lang.Values)
            {
                string baseValue;
                if (baseValues.TryGetValue(kv.Key, out baseValue) && baseValue == kv.Value) continue;
                XmlElement key = (XmlElement)root.AppendChild(doc.CreateElement("key"));
                key.SetAttribute("id", kv.Key);
                key.InnerXml = kv.Value;
            }
            doc.Save(lang.OverrideFilename);
        }

        public void Dispose()
        {
        }
    }
}
