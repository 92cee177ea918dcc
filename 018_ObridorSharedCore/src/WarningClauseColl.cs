using System;
using System.Collections;
using System.IO;
using System.Xml;
using log4net;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Warning clauses read from CheckError/WarningClauses/WarningClause. Loading follows the same
    /// rules as IgnoreClauseColl, so failures leave this collection empty or partly filled.
    /// </summary>
    public class WarningClauseColl : CollectionBase
    {
        #region logging
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Shared.Core");
        #endregion

        /// <summary>
        /// Add a WarningClause to the collection
        /// </summary>
        private void Add(WarningClause wc)
        {
            // Logging only; the clause is added unchanged.
            logger.Debug("Warning Clause string: " + wc.sWarningString);
            logger.Debug("Warning Clause Except: " + wc.sExceptIn);
            this.InnerList.Add(wc);
        }

        /// <summary>
        /// item level accessor
        /// </summary>
        public WarningClause this[int index]
        {
            get { return (WarningClause)InnerList[index]; }
        }

        private WarningClause GetWarningClause(XmlNode xmlnodeWarningClause)
        {
            WarningClause wc = null;
            string sWarningString = XmlUtils.GetXMLNodeValue(xmlnodeWarningClause, "Entry");
            // A clause whose Entry is empty is skipped.
            if (sWarningString != "")
            {
                wc = new WarningClause();
                string sExceptIn = XmlUtils.GetXMLNodeValue(xmlnodeWarningClause, "ExceptIn");

                // convert it to lowercase.
                wc.sWarningString = sWarningString.ToLower();
                wc.sExceptIn = sExceptIn.ToLower();


                // remove it if it doesn't contain the warning string
                if (wc.sExceptIn.IndexOf(wc.sWarningString) == -1)
                {
                    // For example, Entry "deprecated" keeps ExceptIn "deprecated api", but
                    // ExceptIn "api" is cleared.
                    wc.sExceptIn = string.Empty;
                }
            }

            return wc;
        }

        private int Load(string sFilename)
        {
            int result = 0;

            logger.Info("Loading the Warnings: " + sFilename);
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched during loading.
            xmlDoc.XmlResolver = null;
            try
            {

                xmlDoc.Load(sFilename);

                // Only a document whose root element is CheckError yields clauses; any other root
                // gives none without an error.
                XmlNodeList xmlNodeList = xmlDoc.SelectNodes("CheckError");
                if (xmlNodeList.Count > 0)
                {
                    foreach (XmlNode xmlnode in xmlNodeList[0].SelectNodes("WarningClauses"))
                    {
                        foreach (XmlNode childnode in xmlnode.SelectNodes("WarningClause"))
                        {
                            WarningClause wc = GetWarningClause(childnode);
                            if (wc != null)
                                this.Add(wc);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Error loading the Warnings", e);
                // Clauses added before the exception remain, since LoadBlank changes nothing.
                result = -1;
            }

            return result;
        }

        private void LoadBlank()
        { }

        /// <summary>
        /// WarningClauseColl constructor
        /// </summary>
        public WarningClauseColl(string sFilename)
        {
            // sFilename must not be null, because Length is read before any other check.
            if (sFilename.Length == 0)
            {
                logger.Error("No ErrorConfig supplied, loading a blank set");
                LoadBlank();
            }
            else if (!File.Exists(sFilename))
            {
                logger.Error("Cannot find file: " + sFilename + ", loading blank set");
                LoadBlank();
            }
            else if (Load(sFilename) == -1)
            {
                LoadBlank();
            }
        }

        /// <summary>
        /// WarningClauseColl constructor
        /// </summary>
        public WarningClauseColl()
        {
            LoadBlank();
        }
    }
}
