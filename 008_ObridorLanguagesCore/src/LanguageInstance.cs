/*
 * Loads a language's key-to-text table from an XML string, optionally merging an override file
 * into it through an XSLT stylesheet first, and answers lookups from that table. The constructor
 * checks the base XML and the stylesheet path, then calls Load. Load either uses the base XML as
 * it is or runs the transform, then reads each /root/key element into the dictionary. Reload
 * reruns Load with new base XML but keeps the override file, stylesheet and name stored by the
 * last successful load.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;
using log4net;
#pragma warning disable 1591

namespace Obridor.Languages.Core
{
	/// <summary>
	/// Only Values and Name are data members, so a deserialized instance has its table and name but
	/// empty override and stylesheet paths for Reload.
	/// </summary>
	[DataContract]
    public class LanguageInstance
    {
        #region Static

        private static readonly ILog logger = LogManager.GetLogger("Obridor.Languages.Core");

        #endregion

        #region Members

        private Dictionary<string, string> _dict = new Dictionary<string, string>();
        private string _sName = string.Empty;
        private string _sOverrideFilename = string.Empty;
        private DateTime _dTime = DateTime.Now;
        private string _sBaseXml = string.Empty;
        private string _sXslFile = string.Empty;
        private bool _bOK = false;

        #endregion

        #region Properties

        [DataMember]
        public Dictionary<string, string> Values { get { return _dict; } set { _dict = value; } }
        [DataMember]
        public string Name { get { return _sName; } set { _sName = value; } }
        
        public string OverrideFilename { get { return _sOverrideFilename; } set { _sOverrideFilename = value; } }

        #endregion

        #region Constructor(s)

        public LanguageInstance()
        {
        }

        /// <summary>
        /// If either check fails, the instance keeps an empty table and name. The stylesheet file
        /// must exist even when no override file is given. Exceptions from Load reach the caller.
        /// </summary>
        public LanguageInstance(string sBaseXml, string sOverrideFile, string sXslFile, string sName)
        {
            if (sBaseXml == null || sBaseXml.Length == 0)
            {
                logger.Error("Base Xml is empty");
                return;
            }


            if (sXslFile == null || sXslFile.Length == 0 || !File.Exists(sXslFile))
            {
                logger.Error("Xsl Transformation file problem");
                return;
            }

            Load(sBaseXml, sOverrideFile, sXslFile, sName);

        }

        #endregion

        #region Public Method(s)

        public string GetQuoted(string sKey)
        {
            return "\"" + Get(sKey) + "\"";
        }

        /// <summary>
        /// A missing key makes the indexer throw, which is caught, so Get("title") returns
        /// "e:title". The "e:KeyNotFound-title" form comes back only when the key exists with an
        /// empty value. A null key also throws and returns "e:".
        /// </summary>
        public string Get(string sKey)
        {
            string sRet = "e:KeyNotFound-" + sKey;

            try
            {
                string sVal = _dict[sKey];
                if (!String.IsNullOrEmpty(sVal))
                {
                    sRet = sVal;
                }
            }
            catch (Exception ex)
            {
                logger.Error("Problem getting value for key '" + sKey + "' in language '" + _sName, ex);
                sRet = "e:" + sKey;
            }

            return sRet;
        }

        #endregion

        #region Private Method(s)

        private bool Load(string sBaseXml, string sOverrideFile, string sXslFile, string sName)
        {
            try
            {
                string sProcessedXml = string.Empty;
                // Reset first, so a load that throws leaves the flag false.
                _bOK = false;


                if (String.IsNullOrEmpty(sOverrideFile))
                {
                    logger.Debug("Loading default language file");
                    sProcessedXml = sBaseXml;
                }
                else
                {
                    logger.Debug("Loading override file: " + sOverrideFile);
                    // An override file has been provided
                    XPathDocument doc = new XPathDocument(new StringReader(sBaseXml));
                    XslCompiledTransform xt = new XslCompiledTransform();
                    // Turns on the XSLT document() function and embedded script blocks for this
                    // stylesheet.
                    XsltSettings oSettings = new XsltSettings(true, true);
                    xt.Load(sXslFile, oSettings, null);

                    XsltArgumentList xalArgs = new XsltArgumentList();
                    // The name "overrideFile" in the empty namespace must match a top-level
                    // parameter in the stylesheet for the path to reach it.
                    xalArgs.AddParam("overrideFile", "", sOverrideFile);

                    StringBuilder sb = new StringBuilder();
                    XmlTextWriter writer = new XmlTextWriter(new StringWriter(sb));

                    xt.Transform(doc, xalArgs, writer);
                    sProcessedXml = sb.ToString();
                }

                // Now the final XML is available, process as normal
                XmlDocument xDoc = new XmlDocument();
                // With no resolver, external DTDs and entities in the XML are not fetched.
                xDoc.XmlResolver = null;
                xDoc.LoadXml(sProcessedXml);
                // Cleared only after parsing succeeds. A duplicate id makes Add throw partway
                // through, leaving a partly filled table and the stored name and paths unchanged.
                _dict.Clear();
                foreach (XmlNode node in xDoc.SelectNodes("/root/key"))
                {
                    // A key element without an id attribute causes a null reference here, which is
                    // logged and rethrown.
                    string sId = node.Attributes["id"].InnerXml;
                    // InnerXml keeps any markup and entity escapes in the text, e.g. "&amp;" stays
                    // as written rather than becoming "&".
                    string sText = node.InnerXml;
                    _dict.Add(sId, sText);
                }

                _sName = sName;
                _sBaseXml = sBaseXml;
                _sOverrideFilename = sOverrideFile;
                _sXslFile = sXslFile;
                _bOK = true;
            }
            catch (Exception ex)
            {
                logger.Error("Problem with the Transformation", ex);
                // Rethrown, so the return below is reached only on success.
                throw;
            }

            return _bOK;
        }

        /// <summary>
        /// After an early return in the constructor the stored paths are empty. With no override
        /// file the new XML is then used directly.
        /// </summary>
        public void Reload(string sBaseXml)
        {
            logger.Debug("External reload of '" + _sName + "' requested.");
            Load(sBaseXml, _sOverrideFilename, _sXslFile, _sName);
        }

        #endregion
    }
}
