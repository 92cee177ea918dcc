using log4net;
using System;
using System.Collections;
using System.Xml;
using Obridor.Shared.MapSource;
using Obridor.Shared.Core;

namespace Obridor.MyAlerts.NotifyRule
{
    /*
		<MasterRule ChildAdd="True" ChildRemove="True" ChildNumber="True" TextChange="True" Tolerance="2" />
		Define a rule on how the checking handles is performed when there has been a change in checking
		Actions such as
						- what changes should be checked (child added etc)
						- what tolerance can be allowed for coordinate checking? default 0 meters
	*/

    public class BaseRuleDefinition
    {
        public string sName = string.Empty;

        public bool bCheckChildNumber = true;

        public bool bCheckChildAdd = true;

        public bool bCheckChildRemove = true;

        public bool bCheckTextChange = true;

        public double iTolerance = 0;

        public BaseRuleDefinition()
        {
        }

        /// <summary>
        /// A value that fails to parse ends reading at that step and the error is swallowed, so
        /// fields read before it keep their new values and the rest keep their defaults.
        /// </summary>
        public BaseRuleDefinition(XmlNode node)
        {
            try
            {
                this.sName = XmlUtils.GetXMLNodeValue(node, "Name");
                //Do we want to check when a child is added
                string checkChildAddString = XmlUtils.GetXMLNodeValue(node, "Checking/ChildAdd");
                // An empty value keeps the default of true; bool.Parse accepts "True" or "true",
                // and any other text throws.
                if (checkChildAddString != "") this.bCheckChildAdd = bool.Parse(checkChildAddString);

                //Do we want to check when a child is removed
                string checkChildRemoveString = XmlUtils.GetXMLNodeValue(node, "Checking/ChildRemove");
                if (checkChildRemoveString != "") this.bCheckChildRemove = bool.Parse(checkChildRemoveString);

                //Do we want to check when the number of children changes
                string checkChildNumberString = XmlUtils.GetXMLNodeValue(node, "Checking/ChildNumber");
                if (checkChildNumberString != "") this.bCheckChildNumber = bool.Parse(checkChildNumberString);

                //Do we want to check when the text changes
                string checkTextChangeString = XmlUtils.GetXMLNodeValue(node, "Checking/TextChange");
                if (checkTextChangeString != "") this.bCheckTextChange = bool.Parse(checkTextChangeString);

                string checkToleranceString = XmlUtils.GetXMLNodeValue(node, "Checking/Tolerance");
                // double.Parse uses the current culture, so a value such as "2.5" can fail or read
                // differently on a machine whose decimal separator is a comma.
                if (checkToleranceString != "") this.iTolerance = double.Parse(checkToleranceString);
            }
            catch { }
        }
    }

    public class HierarchyRuleDefinition
    {
        public BaseRuleDefinition BaseRule = null;

        public string RuleName = null;

        /*		e.g.
		FindAddress/Rule/Layer[Name="Addresses"] 
		or
		FindNetwork  = exsting rule
		FindAddress  = new rule that is in the config file that is similar to FindAddress but has more stringent rules e.g. FindNetwork /Node[@ID="1"]/Layer[@Name="Address"]
		FindMyStreet = another rule that is in the config file that is similar to findAddress but more stringent rules e.g. FindNetwork /Node[@ID="2"]/Layer[@Name="OtherInformation"] and FindNetwork /Node[@ID="4"]/Layer[@Name="Some other Other Information"]
		FindOther    = yet another rule that is in the config file that is similar to findAddress but more stringent rules. e.g. FindNetwork /Node[@ID="3"]/Layer[@Name="OtherInformation"] and FindNetwork /Node[@ID="4"]/Layer[@Name="Some other Other Information"]
		*/
        public string Xpath = "";

        public HierarchyRuleDefinition()
        {
        }

        public HierarchyRuleDefinition(XmlNode node)
        {
            // A null node leaves RuleName null and Xpath empty.
            if (node == null) return;
            this.RuleName = XmlUtils.GetXmlAttributeValue(node, "type");
            // InnerText joins the text of all descendants, so an element with child elements
            // yields their text run together.
            this.Xpath = node.InnerText;    //Get the rules Xpath is path is "Rule[@type="default"]/FindAddress/Layer[Name="Addresses"]" then xpath = "FindAddress/Layer[Name="Addresses"]"
        }

        public HierarchyRuleDefinition(string xpath, BaseRuleDefinition rule)
        {
            this.Xpath = xpath;
            this.BaseRule = rule;
        }
    }


    public class HierarchyRulesCollection :System.Collections.CollectionBase
    {
        private static readonly ILog logger = log4net.LogManager.GetLogger("NotifyRule");

        private XmlDocument _xmlConfig;

        public HierarchyRulesCollection()
        {
            logger.Info("\nHierarchyRulesCollection object created...\n");
            this._xmlConfig = new XmlDocument();
        }
        /*The problem with collections is that they are really a generalized approach to handling data. 
          Normally, you would create a collection derived from CollectionBase and then create either a 
          strongly typed Add method, or a strongly typed Item method (indexer) to obtain an item from 
          the collection.*/

        //Indexer
        public HierarchyRuleDefinition this[int index]
        {
            get
            {
                return (HierarchyRuleDefinition)InnerList[index];
            }
            set { InnerList[index] = value; }
        }

        //Indexer
        public HierarchyRuleDefinition this[string xpath]
        {
            get
            {
                foreach (HierarchyRuleDefinition hrd in InnerList)
                {
                    // The comparison is exact and case-sensitive, and the first match wins; if
                    // nothing matches, the result is null.
                    if (hrd.Xpath == xpath) return hrd;
                }
                return null;
            }
        }

        //-----------------------------------------------------------------------
        //Add a new hierarchy rule definition
        //-----------------------------------------------------------------------
        public void Add(HierarchyRuleDefinition hrd)
        {
            // A null is ignored, so Add never stores a null. The int indexer setter does store
            // whatever it is given.
            if (hrd != null) { InnerList.Add(hrd); }
        }

        //NB: Work Around to get the nodes in xml file
        public void generateAllNodes(XmlNode rootNode)
        {
            // Only leaf nodes become rules, and whitespace, text and comment nodes count as
            // children here. An element with text therefore recurses into its text node, and that
            // text node is the leaf that gets added.
            XmlNodeList Child = rootNode.ChildNodes;
            // The rules' document is the configuration that SaveAs writes.
            this._xmlConfig = rootNode as XmlDocument ?? rootNode.OwnerDocument;
            XmlNode addrNode = rootNode.SelectNodes("FindAddress")[0];
            foreach (XmlNode mChild in Child)
            {
                if (mChild.ChildNodes.Count != 0)     //check if it has child nodes
                {
                    generateAllNodes(mChild);
                }
                else
                {
                    string ruleName = XmlUtils.GetXmlAttributeValue(mChild, "type");
                    HierarchyRuleDefinition hrd = new HierarchyRuleDefinition(mChild);
                    // Rules are appended in document order with no duplicate check, so the string
                    // indexer returns the earliest one for a repeated path.
                    InnerList.Add(hrd);
                }
            }
        }


        //-----------------------------------------------------------------------
        //Remove a hierarchy rule definition
        //-----------------------------------------------------------------------
        public void Remove(HierarchyRuleDefinition hrd)
        {
            if (hrd == null)
            {
                return;
            }
            // This removes the first entry equal to hrd by reference and does nothing if it is
            // absent.
            InnerList.Remove(hrd);
        }

        //-----------------------------------------------------------------------
        //NOTES: Get the MyAlerts Rule
        //-----------------------------------------------------------------------
        public HierarchyRuleDefinition GetRuleViaXPath(string xpath, ref MapSourceConfig curConfig)
        {
            logger.Info("Get MyAlerts rule at path: " + xpath);
            HierarchyRuleDefinition hrd = null;
            // A null config or no matching node returns null, and only the no-match case is
            // logged.
            if (curConfig != null)
            {
                XmlNodeList nodes = curConfig.GetXMLNodes(xpath);
                if (nodes != null && nodes[0] != null)
                {
                    hrd = new HierarchyRuleDefinition();   //Create a new hierarchy rule definition from the xml config file
                    hrd.BaseRule = new BaseRuleDefinition();   //Create a new Base rule to store the XML node information into
                    hrd.Xpath = xpath;
                    // The rule is read from attributes on the first matching node. This differs
                    // from BaseRuleDefinition(XmlNode), which reads Name and Checking/... child
                    // values.
                    string sName = curConfig.GetXmlAttributeValue(nodes[0], "Type");
                    if (sName.Length > 0)
                    {
                        hrd.BaseRule.sName = sName;
                    }

                    string bCheckChildAdd = curConfig.GetXmlAttributeValue(nodes[0], "ChildAdd");
                    if (bCheckChildAdd.Length > 0)
                    {
                        // A malformed value here is not caught, so the exception reaches the
                        // caller and no rule is returned.
                        hrd.BaseRule.bCheckChildAdd = bool.Parse(bCheckChildAdd);
                    }

                    string bCheckChildRemove = curConfig.GetXmlAttributeValue(nodes[0], "ChildRemove");
                    if (bCheckChildRemove.Length > 0)
                    {
                        hrd.BaseRule.bCheckChildRemove = bool.Parse(bCheckChildRemove);
                    }
                    
                    string bCheckChildNumber = curConfig.GetXmlAttributeValue(nodes[0], "ChildNumber");
                    if (bCheckChildNumber.Length > 0)
                    {
                        hrd.BaseRule.bCheckChildNumber = bool.Parse(bCheckChildNumber);
                    }

                    string bCheckTextChange = curConfig.GetXmlAttributeValue(nodes[0], "TextChange");
                    if (bCheckTextChange.Length > 0)
                    {
                        hrd.BaseRule.bCheckTextChange = bool.Parse(bCheckTextChange);
                    }

                    string iTolerance = curConfig.GetXmlAttributeValue(nodes[0], "Tolerance");
                    if (iTolerance.Length > 0)
                    {
                        // Tolerance is a distance that coordinates may move before it counts as a
                        // change; 0 means any movement counts.
                        hrd.BaseRule.iTolerance = double.Parse(iTolerance);
                    }

                    string MyAlertRule = "Rule Type: " + hrd.BaseRule.sName + 
                        ", Child Add: " + hrd.BaseRule.bCheckChildAdd.ToString() +
                        ", Child Remove: " + hrd.BaseRule.bCheckChildRemove.ToString() +
                        ", Child Number: " + hrd.BaseRule.bCheckChildNumber.ToString() +
                        ", Text Change: " + hrd.BaseRule.bCheckTextChange.ToString() +
                        ", Tolerance: " + hrd.BaseRule.iTolerance.ToString();

                    logger.Info(MyAlertRule);
                }
                else
                {
                    logger.Error("No MyAlerts rule is found");
                }
            }
            return hrd;
        }

        //NOTES: The function search for the layer and return the coordinate tolerance, -1.0 means no tolerance
        public double GetSpatialTolerance(string xpath, ref MapSourceConfig curConfig)
        {
            //1. Get the map layer (xpath)
            //2. Use Xpath to get its Tolerance
            double iTolerance = -1.0;
            if (xpath == null || curConfig == null) return iTolerance;

            //Search for the layer name's index
            int pos = xpath.IndexOf("Layer[Name=");
            int pos2 = pos == -1 ? -1 : xpath.IndexOf("]", pos);

            try
            {
                // The marker must read exactly "Layer[Name=", so a path written as
                // Layer[@Name=...] never matches and gives -1.0.
                if (pos != -1 && pos2 != -1 && pos2 > pos)
                {
                    string layerXpath = xpath.Substring(0, pos2 + 1);

                    if (curConfig != null)
                    {
                        // The lookup uses the layer part of the xpath, and only the first matching
                        // node's Tolerance is read.
                        XmlNodeList nodes = curConfig.GetXMLNodes(layerXpath);
                        if (nodes != null && nodes[0] != null)
                        {
                            iTolerance = ConvertUtils.StringToDouble(curConfig.GetXmlAttributeValue(nodes[0], "Tolerance"));
                        }
                    }
                }
            }
            catch
            {
                iTolerance = -1.0;
            }
            return iTolerance;
        }

        //-----------------------------------------------------------------------
        //Save the configuration
        //-----------------------------------------------------------------------
        public bool SaveAs(string configFilePath)
        {
            bool result = false;
            try
            {
                this._xmlConfig.Save(configFilePath);
                // A failure is logged and rethrown, so this method returns true or throws and
                // never returns false.
                result = true;
            }
            catch (Exception ex)
            {
                logger.Error("An error occurred when trying to saving configuration to: " + configFilePath, ex);
                throw (ex);
            }
            return result;
        }
    }
}
