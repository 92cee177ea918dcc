using System;
using System.Collections;
using System.IO;
using System.Xml;
using log4net;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Ignore clauses read from CheckError/IgnoreClauses/IgnoreClause in an XML file. A missing or
    /// unreadable file leaves the collection empty or holding only what loaded before the error.
    /// </summary>
    public class IgnoreClauseColl : CollectionBase
    {
        #region logging
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Shared.Core");
        #endregion
        /// <summary>
        /// Add an IgnoreClause to the collection
        /// </summary>
        private void Add(IgnoreClause ic)
        {

            // Builds the except text only for the debug log; the clause is stored unchanged.
            string sExcep = string.IsNullOrWhiteSpace(ic.sExceptIn) ? "" : " except when line contains '" + ic.sExceptIn + "'";

            logger.Debug("Ignore string '" + ic.sIgnoreString + "' " + sExcep);

            this.InnerList.Add(ic);
        }

        /// <summary>
        /// item level accessor
        /// </summary>
        public IgnoreClause this[int index]
        {
            get { return (IgnoreClause)InnerList[index]; }
        }

        private IgnoreClause GetIgnoreClause(XmlNode xmlnodeIgnoreClause)
        {
            IgnoreClause ic = null;
            string sIgnoreString = XmlUtils.GetXMLNodeValue(xmlnodeIgnoreClause, "Entry");
            // A clause whose Entry is empty is not created, and null is returned.
            if (sIgnoreString != "")
            {
                ic = new IgnoreClause();
                string sExceptIn = XmlUtils.GetXMLNodeValue(xmlnodeIgnoreClause, "ExceptIn");

                // convert it to lowercase.
                ic.sIgnoreString = sIgnoreString.ToLower();
                ic.sExceptIn = sExceptIn.ToLower();


                // remove it if it doesn't contain the ignore string
                if (ic.sExceptIn.IndexOf(ic.sIgnoreString) == -1)
                {
                    // For example, Entry "timeout" keeps ExceptIn "fatal timeout", but ExceptIn
                    // "fatal" is cleared, so that clause then has no exception.
                    ic.sExceptIn = string.Empty;
                }
            }

            return ic;
        }

        private int Load(string sFilename)
        {
            int result = 0;

            logger.Info("Loading the Ignores: " + sFilename);
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while the file loads.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(sFilename);

                // Selects the document element only when it is named CheckError; any other root
                // yields no clauses and no error.
                XmlNodeList xmlNodeList = xmlDoc.SelectNodes("CheckError");
                if (xmlNodeList.Count > 0)
                {
                    foreach (XmlNode xmlnode in xmlNodeList[0].SelectNodes("IgnoreClauses"))
                    {
                        foreach (XmlNode childnode in xmlnode.SelectNodes("IgnoreClause"))
                        {
                            IgnoreClause ic = GetIgnoreClause(childnode);
                            if (ic != null)
                                this.Add(ic);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Error loading the Ignores", e);
                // Clauses added before the exception stay in the collection, because LoadBlank
                // does nothing.
                result = -1;
            }

            return result;
        }

        private void LoadBlank()
        { }

        /// <summary>
        /// IgnoreClauseColl constructor
        /// </summary>
        public IgnoreClauseColl(string sFilename)
        {
            // A null sFilename throws here rather than falling back to an empty set.
            if (sFilename.Length == 0)
            {
                logger.Error("No ErrorConfig supplied, loading blank set");
                LoadBlank();
            }
            else if (!File.Exists(sFilename))
            {
                logger.Error("Cannot find file: " + sFilename + ", loading blank ser");
                LoadBlank();
            }
            else if (Load(sFilename) == -1)
            {
                LoadBlank();
            }
        }
        /// <summary>
        /// IgnoreClauseColl constructor
        /// </summary>
        public IgnoreClauseColl()
        {
            LoadBlank();
        }
    }
}
