using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Data;
using System.Net;
using System.Text;
using log4net;


namespace Obridor.Shared.Core
{
    public static class XmlUtils
    {
        private static readonly ILog logger = log4net.LogManager.GetLogger("Obridor.Shared.Core");

        #region Xml document methods

        /// <summary>
        /// Gets the xml nodes specified by the xml key.
        /// </summary>
        /// <param name="Node">The node.</param>
        /// <param name="XMLKey">The XML key.</param>
        /// <returns></returns>
        private static XmlNodeList GetXMLNodes(XmlNode node, String xmlKey)
        {
            try
            {
                return node.SelectNodes(xmlKey);
            }
            catch (Exception ex)
            {
                string sTemp = ex.ToString();
                sTemp = "GetXMLNodes - Key value: '" + xmlKey + "' :";
                return null;
            }
        }

        /// <summary>
        /// Load an XML file using a streamreader to force the use of UTF-8
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static XmlDocument LoadDocument(string filepath)
        {
            //Make sure encoding is read from file as UTF-8 regardless of encoding name within the file itself
            XmlDocument xmlDoc = new XmlDocument();
            using (StreamReader mySR = new StreamReader(filepath))
            {
                using (XmlReader xmlRead = XmlReader.Create(mySR))
                {
                    xmlDoc.Load(xmlRead);
                }
            }
            return xmlDoc;
        }

        /// <summary>
        /// A null node or a bad XPath is swallowed and gives "", the same as a missing node.
        /// </summary>
        public static String GetXMLNodeValue(XmlNode node, String KeyValue)
        {
            string sReturn = string.Empty;
            try
            {
                XmlNode childnode = node.SelectSingleNode(KeyValue);
                if (childnode != null)
                {
                    sReturn = GetValueFromNode(childnode);
                }
            }
            catch
            {
            }
            return sReturn;
        }

        /// <summary>
        /// Only the first child's value is used. For "&lt;a&gt;x&lt;b/&gt;y&lt;/a&gt;" this gives
        /// "x", and an element whose first child is an element gives "".
        /// </summary>
        public static string GetValueFromNode(XmlNode node)
        {
            string sReturn = "";
            if (node.HasChildNodes)
            {
                sReturn = (node.ChildNodes[0].Value == null) ? "" : node.ChildNodes[0].Value;
            }
            else if (!string.IsNullOrEmpty(node.Value))
                sReturn = node.Value;
            return sReturn;
        }

        /// <summary>
        /// A missing attribute makes the indexer return null, and the resulting exception maps to
        /// "".
        /// </summary>
        public static String GetXmlAttributeValue(XmlNode node, String attribute)
        {
            try
            {
                return node.Attributes[attribute].InnerText;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Empty text deletes the first matching node instead of storing an empty value. Null text
        /// is not treated as empty and goes to the update branch.
        /// </summary>
        private static void SetXMLNodeValue(XmlNode parent, String KeyValue, String text)
        {
            XmlNodeList nodelist = parent.SelectNodes(KeyValue);

            if (text == "")
            {
                // Delete the node if it has no text
                if (nodelist.Count != 0)
                	
                    parent.RemoveChild(nodelist[0]);
            }
            else
            {
                // Add the node if it doesn't already exist
                try
                {
                    if (nodelist.Count == 0)
                    {
                        // Create a new child node
                        XmlDocument doc2 = new XmlDocument();
                        XmlElement newelement = doc2.CreateElement(KeyValue);
                        newelement.InnerText = text;
                        parent.AppendChild(newelement);
                    }
                    else
                    {
                        // When several nodes match, only the first is updated.
                        nodelist.Item(0).InnerText = text;
                    }
                }
                catch (Exception ex)
                {
                    String sDummy = ex.ToString();
                    sDummy = "GetXMLNode Error: :" + KeyValue;
                }
            }
        }

        private static void DeleteXMLNode(XmlNode parent, string keyvalue)
        {
            // The XmlNodeList indexer returns null for an empty list, so no match means nothing is
            // removed.
            XmlNode todelete = parent.SelectNodes(keyvalue)[0];
            if (todelete != null)
                parent.RemoveChild(todelete);
        }

        public static XmlElement CreateXmlElementString(string sElement, string sInnerText, XmlDocument xmlDocument)
        {
            return CreateXmlElementString(sElement, sInnerText, xmlDocument, false);
        }

        /// <summary>
        /// A null or empty element name, or null text while ignoreNullStrings is false, returns
        /// null instead of an element. Callers must check before appending.
        /// </summary>
        public static XmlElement CreateXmlElementString(string sElement, string sInnerText, XmlDocument xmlDocument, bool ignoreNullStrings)
        {
            XmlElement xmlElement = null;
            // optionally treat a null inner text as an empty string rather than skipping the element
            if (ignoreNullStrings && sInnerText == null) sInnerText = "";
            if ((sElement != null) && (sElement != "") && (sInnerText != null))
            {
                xmlElement = xmlDocument.CreateElement(sElement);
                xmlElement.InnerText = sInnerText;
            }
            return xmlElement;
        }

        public static XmlElement CreateXmlElementBool(string sElement, bool bInner, XmlDocument xmlRootConfig)
        {
            return CreateXmlElementBool(sElement, bInner, xmlRootConfig, false);
        }

        /// <summary>
        /// Writes "Yes"/"No" by default and "true"/"false" only when bUseTrueFalse is set.
        /// </summary>
        public static XmlElement CreateXmlElementBool(string sElement, bool bInner, XmlDocument xmlRootConfig, bool bUseTrueFalse)
        {
            XmlElement xmlElement = null;
            if ((sElement != null) && (sElement != ""))
            {
                xmlElement = xmlRootConfig.CreateElement(sElement);

                string sInnerText = bInner ? (bUseTrueFalse ? "true" : "Yes") : (bUseTrueFalse ? "false" : "No");
                xmlElement.InnerText = sInnerText;
            }
            return xmlElement;
        }

        #endregion

        #region config file methods
        /// <summary>
        /// Returns false only when the existing file is read-only. Load and save failures are
        /// logged and still return true. A missing file is created with a
        /// configuration/appSettings/add skeleton.
        /// </summary>
        public static bool ChangeAppConfigSetting(string AppKey, string AppValue, string sConfigPath)
        {
            bool windowsVersion = true;
            XmlDocument xDoc = new XmlDocument();
            //Does the settings file exist
            if (System.IO.File.Exists(sConfigPath) == true)
            {
                // Check that the file is not ReadOnly
                if ((System.IO.File.GetAttributes(sConfigPath) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                {
                    // The file cannot be updated
                    windowsVersion = false;
                }
                else
                {
                    try
                    {
                        // Load the settings file
                        xDoc.Load(sConfigPath);

                        // Check for the setting with a key equal to the AppKey, and change if necessary, else add setting with key = AppKey and value = AppValue
                        XmlNode xDocSettings = xDoc.SelectSingleNode("//appSettings");
                        // The leading // searches the whole document, not only below appSettings,
                        // so the first add element anywhere with this key is the one changed.
                        XmlElement xElemSetting = (XmlElement)xDocSettings.SelectSingleNode("//add[@key='" + AppKey + "']");
                        if (xElemSetting != null)
                        {
                            // Change the current setting for the AppKey
                            xElemSetting.SetAttribute("value", AppValue);
                        }
                        else
                        {
                            // Add a setting for the AppKey and the AppValue
                            XmlElement xNewElem = (XmlElement)xDoc.CreateElement("add");
                            xNewElem.SetAttribute("key", AppKey);
                            xNewElem.SetAttribute("value", AppValue);
                            // A new setting is appended after the existing children of the first
                            // appSettings element.
                            xDocSettings.AppendChild(xNewElem);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error(string.Format("Unable to set '{0}' to '{1}' in the settings file '{2}'", AppKey, AppValue, sConfigPath), ex);
                    }
                }
            }
            else
            {
                // Create a new xml document for the settings file since it doesn't already exist
                xDoc = new XmlDocument();
                XmlElement xElemRoot = xDoc.CreateElement("configuration");
                XmlElement xElemAppSettings = xDoc.CreateElement("appSettings");
                XmlElement xElemSetting = xDoc.CreateElement("add");
                xElemSetting.SetAttribute("key", AppKey);
                xElemSetting.SetAttribute("value", AppValue);
                xElemAppSettings.AppendChild(xElemSetting);
                xElemRoot.AppendChild(xElemAppSettings);
                xDoc.AppendChild(xElemRoot);
            }
            if (windowsVersion == true)
            {
                // Save the settings file
                try
                {
                    xDoc.Save(sConfigPath);
                }
                catch (Exception ex)
                {
                    logger.ErrorFormat(string.Format("Unable to save configuration file '{0}'", sConfigPath), ex);
                }
                xDoc = null;
            }
            return windowsVersion;
        }

        /// <summary>
        /// A missing file, missing key, bad XML or missing appSettings all give sDefault. An
        /// existing key with no value attribute gives "", not the default.
        /// </summary>
        public static String GetAppConfigSetting(string sAppKey, string sConfigPath, string sDefault)
        {
            XmlDocument xDoc = new XmlDocument();
            string AppValue = string.Empty;
            //Does the settings file exist
            if (System.IO.File.Exists(sConfigPath) == true)
            {
                try
                {
                    // Load the xml document of the settings file
                    //
                    xDoc.Load(sConfigPath);

                    // Look for the setting with the AppKey, setting of "" or Null if not found
                    XmlNode xNode = xDoc.SelectSingleNode("//appSettings");
                    XmlElement xElem = (XmlElement)xNode.SelectSingleNode("//add[@key='" + sAppKey + "']");
                    if (xElem != null)// if the key already exists
                    {
                        AppValue = xElem.GetAttribute("value");
                    }
                    else
                    {
                        AppValue = sDefault;
                    }
                }
                catch (XmlException xee)
                {
                    logger.Error(string.Format("The settings file '{0}' contains invalid XML, so skipping", sConfigPath), xee);

                    AppValue = sDefault;
                }
                catch (Exception xe)
                {
                    logger.Error(string.Format("Unable to load the settings file '{0}', skipping", sConfigPath), xe);

                    AppValue = sDefault;
                }
            }
            else
            {
                AppValue = sDefault;
            }
            xDoc = null;
            return AppValue;
        }

        public static String GetSystemWebConfigSetting(string sElementName, string sAttributeName, string sConfigPath, string sDefault)
        {
            XmlDocument xDoc = new XmlDocument();
            string AttributeValue = string.Empty;
            //Does the settings file exist
            if (System.IO.File.Exists(sConfigPath) == true)
            {
                try
                {
                    // Load the xml document of the settings file
                    xDoc.Load(sConfigPath);

                    // Look for the setting with the AppKey, setting of "" or Null if not found
                    XmlNode xNode = xDoc.SelectSingleNode("//system.web");
                    // "//" searches the whole document and takes the first element with that name.
                    // A missing attribute gives "", not sDefault.
                    XmlElement xElem = (XmlElement)xNode.SelectSingleNode("//" + sElementName);
                    if (xElem != null)// if the key already exists
                    {
                        AttributeValue = xElem.GetAttribute(sAttributeName);
                    }
                    else
                    {
                        AttributeValue = sDefault;
                    }

                }
                catch (XmlException xee)
                {
                    logger.Error(string.Format("The settings file '{0}' contains invalid XML, so skipping", sConfigPath), xee);

                    AttributeValue = sDefault;
                }
                catch (Exception xe)
                {
                    logger.Error(string.Format("Unable to load the settings file '{0}', skipping", sConfigPath), xe);

                    AttributeValue = sDefault;
                }
            }
            else
            {
                AttributeValue = sDefault;
            }
            xDoc = null;
            return AttributeValue;
        }

        /// <summary>
        /// Gets an array of settings for the value specified by the key from the specified configuration file
        /// </summary>
        /// <param name="AppKey">App key.</param>
        /// <param name="sConfigPath">S config path.</param>
        /// <returns></returns>
        public static String[] GetAppConfigSettings(string sAppKey, string sConfigPath)
        {
            XmlDocument xDoc = new XmlDocument();
            String[] AppValues = null;
            ArrayUtils arrayUtils = new ArrayUtils();
            //Does the settings file exist
            if (System.IO.File.Exists(sConfigPath) == true)
            {
                try
                {
                    // Load the xml document of the settings file
                    xDoc.Load(sConfigPath);

                    // Look for the settings with the AppKey
                    XmlNode xNode = xDoc.SelectSingleNode("//appSettings");
                    XmlNodeList xElemList = xNode.SelectNodes("//add[@key='" + sAppKey + "']");
                    if (xElemList != null)// if the key already exists
                    {
                        foreach (XmlElement xElem in xElemList)
                        {
                            if (xElem != null)
                            {
                                AppValues = (string[])arrayUtils.ExpandArray(AppValues, xElem.GetAttribute("value"));
                            }
                        }
                    }
                }
                catch (XmlException xee)
                {
                    logger.Error(string.Format("The settings file '{0}' contains invalid XML, so skipping", sConfigPath), xee);

                }
                catch (Exception xe)
                {
                    logger.Error(string.Format("Unable to load the settings file '{0}', skipping", sConfigPath), xe);
                }
            }
            xDoc = null;
            return AppValues;
        }
        #endregion

        #region RSS methods

        /// <summary>
        /// The tag is parsed as content of a wrapper element, so plain text or several sibling
        /// elements also count as valid. Any parse error gives false.
        /// </summary>
        public static bool IsXmlTagValid(string tag)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                XmlElement element = document.CreateElement("TestTag");
                element.InnerXml = tag;
                document.AppendChild(element);
            }
            catch(Exception xmlE)
            {
                return false;
            }            
            return true;
        }

        /// <summary>
        /// Sorts items newest first by pubDate. The helper RSS_AT_Date column holds parsed dates so
        /// the sort is chronological rather than by string. DataTable matches column names
        /// case-insensitively when no exact-case match exists, so RSS_at_Date and RSS_AT_DATE refer
        /// to this column. An unparseable pubDate throws, and GetDataSetFromRSSXml catches and logs
        /// it.
        /// </summary>
        private static DataTable SortRSSItemTable(DataTable dtOrig)
        {
            DataTable dtReturn = null;
            DataTable dtDataAsIs = dtOrig.Copy();

            if (dtDataAsIs.Columns["pubDate"] != null)
            {
                DataColumn dcRSS_AT_Date = new DataColumn("RSS_AT_Date");
                dcRSS_AT_Date.DataType = Type.GetType("System.DateTime");
                dtDataAsIs.Columns.Add(dcRSS_AT_Date);

                foreach (DataRow dr in dtDataAsIs.Rows)
                {
                    if (!dr.IsNull("pubDate"))
                    {
                        dr["RSS_at_Date"] = Convert.ToDateTime(dr["pubDate"]);
                    }
                }

                DataView dvSorted = new DataView(dtDataAsIs);
                dvSorted.Sort = "RSS_AT_Date DESC";

                // Clone copies only the schema. Rows are imported in sorted order, so the returned
                // table's row order is the sort.
                DataTable dtSorted = dvSorted.Table.Clone();
                foreach (DataRow dr in dvSorted.Table.Select(null, "RSS_AT_Date DESC"))
                {
                    dtSorted.ImportRow(dr);
                }

                dtSorted.Columns.Remove("RSS_AT_DATE");
                dtSorted.TableName = "item";

                dtReturn = dtSorted;

            }
            else
            {
                dtReturn = dtDataAsIs;
            }

            return dtReturn;
        }

        /// <summary>
        /// Non-item tables are copied unchanged and the sorted item table is added last. On
        /// failure, whatever was added so far is returned, never null.
        /// </summary>
        public static DataSet GetDataSetFromRSSXml(string sRSSXml)
        {
            DataSet dsAllFeedData = new DataSet();

            try
            {
                DataSet dsOrigXml = new DataSet();
                dsOrigXml.ReadXml(new XmlTextReader(new StringReader(sRSSXml)) { XmlResolver = null });

                // loop through all the data tables and process them
                foreach (DataTable dtOrig in dsOrigXml.Tables)
                {
                    if (dtOrig.TableName != "item")
                    {
                        dsAllFeedData.Tables.Add(dtOrig.Copy());
                    }
                }

                DataTable dtOrigItem = dsOrigXml.Tables["item"];

                if (dtOrigItem != null)
                {
                    dsAllFeedData.Tables.Add(SortRSSItemTable(dtOrigItem));
                }
            }
            catch (Exception ex)
            {
                logger.Error("Attempting to get a DataSet from RSS Xml", ex);
            }

            return dsAllFeedData;
        }

        #endregion

        #region XSL methods

        /// <summary>
        /// Adds a "columns" parameter built from the first table only when the caller has not
        /// supplied one. A set with no tables uses an empty DataTable.
        /// </summary>
        public static string PerformXslTransformation(Uri xslFile, DataSet ds, string sDebugFile, bool bThrowException, XsltArgumentList oArguments)
        {
            if (oArguments == null)
            {
                // if we don't supply the columns parameter for the datatable then add it as it is assumed by all my xsl templates that deal with a datatable
                oArguments = new XsltArgumentList();
            }

            DataTable th = new DataTable();
            if (ds.Tables.Count > 0) th = ds.Tables[0];

            // a custom columns parameter may already have been passed in
            if (oArguments.GetParam("columns", "") == null)
            {
                oArguments.AddParam("columns", "", DataUtils.ExtractColumnNodes(ref th));
            }

            string sXml = ds.GetXml();

            return PerformXslTransformation(xslFile, sXml, sDebugFile, bThrowException, oArguments);
        }

        public static string PerformXslTransformation(Uri xslFile, string sXml)
        {
            return PerformXslTransformation(xslFile, sXml, "", true);
        }

        public static string PerformXslTransformation(Uri xslFile, string sXml, string sDebugFile, bool bThrowException)
        {
            return PerformXslTransformation(xslFile, sXml, sDebugFile, bThrowException, null);
        }

        public static string PerformXslTransformation(Uri xslFile, string sXml, string sDebugFile, bool bThrowException, XsltArgumentList oArguments)
        {
            // Only local file URIs are checked up front. Other schemes go straight to the string
            // overload.
            if (xslFile.IsFile && !File.Exists(xslFile.LocalPath))
            {
                string sError = "File " + xslFile.LocalPath + " does not exists.";
                logger.Error(sError);
                if (bThrowException)
                {
                    throw new Exception(sError);
                }
                return "";
            }
            else
            {
                return PerformXslTransformation(xslFile.AbsoluteUri, sXml, sDebugFile, bThrowException, oArguments);
            }
        }

        /// <summary>
        /// sXslFile may be an http URL, another absolute URI, or the stylesheet markup itself.
        /// Anything that is not a well-formed absolute URI is parsed as markup.
        /// </summary>
        public static string PerformXslTransformation(string sXslFile, string sXml, string sDebugFile, bool bThrowException, XsltArgumentList oArguments)
        {
            bool bError = false;
            string sError = string.Empty;
            string sInnerError = string.Empty;
            string sReturnString = string.Empty;


            try
            {
                // A copy of the input XML is written for debugging, and any failure to write it is
                // ignored.
                if (!string.IsNullOrEmpty(sDebugFile))
                {
                    try
                    {
                        StreamWriter sw = System.IO.File.CreateText(sDebugFile);
                        sw.Write(sXml);
                        sw.Close();
                    }
                    catch
                    {
                        // ignore for now, but maybe log in the future
                    }
                }

                // add support functions stuff
                if (oArguments == null)
                {
                    // we want to do some default stuff
                    oArguments = new XsltArgumentList();
                }
                // this always needs to be added - it doesn't matter if it's already there, at least this way we are adding a reference to our current/local version of the DLL, in case there arec multiple versions available
                oArguments.AddExtensionObject("obridor:astunutils", new XSLTClassLibrary());

                XPathDocument xpathDoc = new XPathDocument(new XmlTextReader(new StringReader(sXml)) { XmlResolver = null });
                XslCompiledTransform xslTransform = new XslCompiledTransform();
                // The first flag enables document() and the second keeps embedded script disabled.
                XsltSettings xsltSettings = new XsltSettings(true, false); // enables the document() function
                if (sXslFile.StartsWith("http"))
                {
                    xslTransform.Load(sXslFile, xsltSettings, (XmlResolver)null);
                }
                else if (Uri.IsWellFormedUriString(sXslFile, UriKind.Absolute))
                {
                    // this will be a valid file path of an XSL that is in a different location.  We will set this to be the base path for the document() function, just in case
                    XmlUrlResolver resolver = new ObridorXmlUrlResolver(new Uri(new Uri(sXslFile), ".").AbsoluteUri.TrimEnd('/'));
                    xslTransform.Load(sXslFile, xsltSettings, resolver);
                }
                else
                {
                    // Loaded with default settings, so document() and script are both disabled for
                    // inline markup.
                    xslTransform.Load(new XmlTextReader(new StringReader(sXslFile)));
                }

                StringBuilder sb = new StringBuilder(); // StringWriter rather than MemoryStream as it's 2x quicker
                TextWriter writer = new StringWriter(sb);
                xslTransform.Transform(xpathDoc, oArguments, writer);

                sReturnString = sb.ToString();
            }
            catch (WebException webE)
            {
                bError = true;
                sError = string.Format("File {0} does not exist", sXslFile);
                sInnerError = webE.ToString();
            }
            catch (Exception ex)
            {
                bError = true;
                sError = "Exception encountered: " + ex.Message;
                sInnerError = ex.ToString();
            }


            // When bThrowException is false, failures return "". The thrown exception carries only
            // the message, and the full details go to the log.
            if (bError)
            {
                logger.Error(sError);
                logger.Error(sInnerError);
                // Throw the error back in case my calling code expects it or I didn't catch it
                if (bThrowException) { throw new Exception(sError); }
            }
            else
            {
                // logged at DEBUG as having multiple INFO lines makes logging horrible
                logger.Debug("XSL Transformation successful.  Output: \n" + sReturnString);
            }

            return sReturnString;

        }

        /// <summary>
        /// Only CRLF pairs are removed, so a lone \n or \r remains.
        /// </summary>
        public static string PerformXslTransformation(string sXslFile, string sXml, string sDebugFile, bool bThrowException, XsltArgumentList oArguments, bool stripCRLF)
        {
            string sResult = PerformXslTransformation(sXslFile, sXml, sDebugFile, bThrowException, oArguments);
            if (stripCRLF)
            {
                sResult = sResult.Replace("\r\n", "");
            }
            return sResult;
        }

        #endregion

        #region Temp methods

        public static bool GetDataSetFromXMLString(string sXML, ref DataSet dsXmlFeed)
        {
            // currently this fails due to differences in encoding format between xml file and XML string
            // temporarily save the encoded XML to a file
            try
            {
                // Every "utf-16" in the text is replaced, not only the one in the declaration, so
                // it matches the UTF-8 that StreamWriter writes.
                sXML = sXML.Replace("utf-16", "utf-8");
                string sXmlFilePath = System.IO.Directory.GetCurrentDirectory();
                // put this in the Temp folder under the current directory
                sXmlFilePath += Path.DirectorySeparatorChar + "Temp" + Path.DirectorySeparatorChar;
                if (!System.IO.Directory.Exists(sXmlFilePath))
                {
                    System.IO.Directory.CreateDirectory(sXmlFilePath);
                }

                // The same Temp/test.xml under the working directory is overwritten on each call.
                // On failure, dsXmlFeed may already hold part of the data.
                sXmlFilePath += "test.xml";
                StreamWriter sw = new StreamWriter(sXmlFilePath);
                sw.Write(sXML);
                sw.Close();

                dsXmlFeed.ReadXml(sXmlFilePath);
            }
            catch
            {
                return false;
            }
            return true;

        }
        #endregion

        #region XPath methods

        /// <summary>
        /// Namespaces are stripped so the query can use unprefixed names. The result is the node's
        /// own value, as for an attribute or text node, or the text of an element whose only child
        /// is text. Any other element gives "".
        /// </summary>
        public static string GetValueWithXPath(this XmlDocument doc, string query)
        {
            if (doc == null || string.IsNullOrEmpty(query))
            {
                return "";
            }

            // Declarations are removed before prefixes, and CreateXmlDocument loads with
            // Namespaces off, so any prefix left over parses as a plain name.
            XmlDocument xmlTemp = CreateXmlDocument(RemoveAllNamespacePrefixes(RemoveAllNamespaceDeclarations(doc.OuterXml)));
            if (xmlTemp.SelectSingleNode(query) == null)
            {
                return String.Empty;
            }
            XmlNode node = xmlTemp.SelectSingleNode(query);
            if (!string.IsNullOrEmpty(node.Value))
            {
                return node.Value;
            }
            else if (node.HasChildNodes && node.ChildNodes.Count == 1 && node.ChildNodes[0].Name.Equals("#text") && !string.IsNullOrEmpty(node.ChildNodes[0].Value))
            {
                return node.ChildNodes[0].Value;
            }
            return "";
        }

        public static string FormatXml(XmlDocument doc)
        {
            try
            {
                // XDocument.ToString indents and omits the XML declaration. If parsing fails, the
                // raw outer XML is returned.
                return XDocument.Parse(doc.OuterXml).ToString();
            }
            catch { }
            // if we can't format it, just return the raw version
            return doc.OuterXml;
        }


        public static bool NodeExists(XmlDocument doc, string query)
        {
            if (doc == null || string.IsNullOrEmpty(query))
            {
                return false;
            }

            //Restore namespaces and prefix obridor/namespace node using XPathNavigator
            XPathNavigator navigator = doc.CreateNavigator();
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(navigator.NameTable);
            // Every step is bound to the root element's namespace under the prefix "obridor".
            nsmgr.AddNamespace("obridor", navigator.SelectSingleNode("*").NamespaceURI);
            // Each / not followed by another / gets the prefix: "/root/item" becomes
            // "/obridor:root/obridor:item" and "//item" becomes "//obridor:item".
            query = Regex.Replace(query, "/(?!/)", "/obridor:");

            //Check existence of node
            if (navigator.SelectSingleNode(query, nsmgr) == null)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Regex methods

        public static XmlDocument RemoveAllNamespaceDeclarations(XmlDocument xmlDoc)
        {
            string sXmlString = RemoveAllNamespaceDeclarations(xmlDoc.OuterXml);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sXmlString);

            return doc;
        }

        public static string RemoveAllNamespaceDeclarations(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return xml;
            }
            // Only letters-only prefixes are matched, so "xmlns:ns2" survives. schemaLocation is
            // removed without its leading space.
            Regex xmlns = new Regex("\\s?xmlns=\"[^\"]+\"", RegexOptions.IgnoreCase);
            Regex namespacePrefix = new Regex("\\s?xmlns:[a-z]+=\"[^\"]+\"", RegexOptions.IgnoreCase);
            Regex schemaLocation = new Regex("xsi:schemaLocation=\"[^\"]+\"", RegexOptions.IgnoreCase);
            xml = xmlns.Replace(xml, "");
            xml = namespacePrefix.Replace(xml, "");
            xml = schemaLocation.Replace(xml, "");
            return xml;
        }

        public static XmlDocument RemoveAllNamespacePrefixes(XmlDocument xmlDoc)
        {
            string sXmlString = RemoveAllNamespacePrefixes(xmlDoc.OuterXml);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sXmlString);

            return doc;
        }

        public static string RemoveAllNamespacePrefixes(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return xml;
            }
            // Strips a prefix only right after < or </, so attribute prefixes such as xsi:type
            // remain.
            Regex namespacePrefix = new Regex("(?<=\\</?)[a-z]+:", RegexOptions.IgnoreCase);
            xml = namespacePrefix.Replace(xml, "");
            return xml;
        }

        public static XmlDocument CreateXmlDocument(string xml)
        {
            XmlDocument doc = new XmlDocument();
            if (string.IsNullOrEmpty(xml))
            {
                return doc;
            }
            using (StringReader stringReader = new StringReader(xml))
            {
                //https://www.owasp.org/index.php/XML_External_Entity_%28XXE%29_Processing - protect against XXE injection
                using (XmlTextReader xrReader = new XmlTextReader(stringReader) { Namespaces = false, XmlResolver = null })
                {
                    doc.Load(xrReader);
                }
                return doc;
            }
        }

        public static XmlDocument CreateXmlDocument(string xml, Dictionary<string, string> namespaces)
        {
            XmlDocument doc = new XmlDocument();
            XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(doc.NameTable);
            // namespaces must not be null, even when xml is empty.
            foreach (string key in namespaces.Keys)
            {
                xmlnsManager.AddNamespace(key, namespaces[key]);
            }
            if (string.IsNullOrEmpty(xml))
            {
                return doc;
            }
            using (StringReader stringReader = new StringReader(xml))
            {
                using (XmlTextReader xrReader = new XmlTextReader(stringReader) { Namespaces = true, XmlResolver = null })
                {
                    doc.Load(xrReader);
                }
                return doc;
            }
        }

        public static String AddNamespaceToElement(String xml, string element, string nsPrefix, string nsUrl)
        {
            // Matches the first start tag with exactly this name followed by whitespace or >, so
            // "<item>" matches but "<items>" does not. A self-closing "<item/>" is not matched
            // either.
            Regex elementStart = new Regex(String.Format("<{0}((?=\\s)|(?=>))", element));
            Match m = elementStart.Match(xml);
            if (!m.Success)
            {
                //Element not found, no change
                return xml;
            }
            // The declaration goes right after the name: "<root a='1'>" with x and urn:x gives
            // "<root xmlns:x=\"urn:x\" a='1'>".
            xml = xml.Insert(m.Index + m.Length, String.Format(" xmlns:{0}=\"{1}\"", nsPrefix, nsUrl));
            return xml;
        }
        #endregion
    }
}
