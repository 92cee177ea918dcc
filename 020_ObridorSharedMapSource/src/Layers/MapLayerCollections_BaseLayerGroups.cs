using System.Collections;
using System.Xml;

using Obridor.Shared.Core;

namespace Obridor.Shared.MapSource.Layers
{
	/// <summary>
	/// Represents an grouping definition in the xml file.
	/// </summary>
	public class BaseLayerGroupDefinition
	{
		/// <summary>
		/// Group Name
		/// </summary>
		public string Name;
		
		/// <summary>
		/// Type of layer
		/// </summary>
		public string Type = "base";
		
		/// <summary>
		/// Help text
		/// </summary>
		public string HelpInfo;

		/// <summary>
		/// True if layer can be activated
		/// </summary>
		public bool CanBeActivated = true;

		/// <summary>
		/// Should this group be displayed as visible in the worklist?
		/// </summary>
		public bool IsVisible;
		/// <summary>
		/// File path to the icon image for the group.
		/// </summary>
		public string IconImage;

		/// <summary>
		/// Text to be included at the top of the worklist group
		/// </summary>
		public string Header=string.Empty;

		/// <summary>
		/// Text to be included at the end of the worklist group.
		/// </summary>
		public string Footer = string.Empty;

		/// <summary>
		/// The GUID 
		/// </summary>
		public string GUID = string.Empty;

		/// <summary>
		/// The Fields for the layer
		/// </summary>
		public BaseFieldsCollection ThemeFields = new BaseFieldsCollection();

		/// <summary>
		/// True if we should apply rule for Include Update
		/// </summary>
		public bool ApplyMyAlertsRule;
		/// <summary>
		/// True if we are checking for number of child being updated
		/// </summary>
		public bool MyAlertsCheckChildNumber;
		/// <summary>
		/// TRUE if new child being added will trigger an alert
		/// </summary>
		public bool MyAlertsCheckChildAdd;
		/// <summary>
		/// TRUE if child being removed will trigger an alert
		/// </summary>
		public bool MyAlertsCheckChildRemove;

		/// <summary>
		/// Layers in the group.
		/// </summary>
		public BaseLayersCollection Layers = new BaseLayersCollection();

		/// <summary>
		/// Loads the group data from the configuration node.
		/// </summary>
		/// <param name="oNode"></param>
		public virtual void Load(XmlNode oNode)
		{
			// GROUP ATTRIBUTES

			if(oNode.Attributes["guid"] != null)
			{				
				// The guid is read before the children are checked, so a group with no child
				// elements still gets its GUID.
				GUID = oNode.Attributes["guid"].InnerText.Trim();
			}

			//first set the fields
			XmlNodeList nodeList = oNode.ChildNodes;
            // A group element with no children keeps all its defaults, and its alert flags are
            // left as they were.
            if (nodeList.Count > 0)
            {
                //First check if we need rules for this group
                //<Type ChildNumber="false" ChildAdd="false" ChildRemove="false">IncludeUpdate</Type>
                if (oNode != null)
                {
                    // The alert rule is turned on by the presence of a Type attribute on the group
                    // element, whatever its value. This is separate from the Type child element
                    // that sets the group type.
                    if (oNode.Attributes["Type"] != null)
                    {
                        // bool.Parse below accepts only "true" or "false", ignoring case. Any
                        // other value throws, and nothing here catches it.
                        ApplyMyAlertsRule = true;
                        //optional check for no of child
                        if (oNode.Attributes["ChildNumber"] != null && oNode.Attributes["ChildNumber"].InnerText.Trim().Length > 0)
                            MyAlertsCheckChildNumber = bool.Parse(oNode.Attributes["ChildNumber"].InnerText.Trim());
                        //optional check for new child being added
                        if (oNode.Attributes["ChildAdd"] != null && oNode.Attributes["ChildAdd"].InnerText.Trim().Length > 0)
                            MyAlertsCheckChildAdd = bool.Parse(oNode.Attributes["ChildAdd"].InnerText.Trim());
                        //optional check for child being removed
                        if (oNode.Attributes["ChildRemove"] != null && oNode.Attributes["ChildRemove"].InnerText.Trim().Length > 0)
                            MyAlertsCheckChildRemove = bool.Parse(oNode.Attributes["ChildRemove"].InnerText.Trim());
                    }
                    else
                    {
                        // Without a Type attribute every alert flag is cleared, so reloading the
                        // same object cannot keep flags from an earlier load.
                        ApplyMyAlertsRule = false;
                        MyAlertsCheckChildNumber = false;
                        MyAlertsCheckChildAdd = false;
                        MyAlertsCheckChildRemove = false;
                    }
                }

                foreach (XmlNode Node in nodeList)
                {
                    // A failure on one child is swallowed, so the next children still load. The
                    // field that failed keeps its previous value.
                    try
                    {
                        if (Node.Name == "Name")
                            Name = Node.InnerText.Trim();
                        else if (Node.Name == "HelpInfo")
                            HelpInfo = Node.InnerText.Trim();

                        else if (Node.Name == "Header")
                            Header = Node.InnerXml.Trim();
                        else if (Node.Name == "Footer")
                            Footer = Node.InnerXml.Trim();

                        else if (Node.Name == "IconImage")
                            IconImage = Node.InnerText.Trim();
                        else if (Node.Name == "Type")
                            Type = Node.InnerXml.Trim();
                        else if (Node.Name == "CanBeActivated")
                            CanBeActivated = Node.InnerText == "true";
                        else if (Node.Name == "IsVisible")
                            IsVisible = Node.InnerText == "true";
                        else if (Node.Name == "ThemeFields")
                            ThemeFields.LoadNodeList(Node.ChildNodes);
                    }
                    catch { } ;
                }
            }
		}
	}

	#region BaseLayerGroupsCollection
	/// <summary>
	/// A collection of base layer groups.
	/// </summary>
	public class BaseLayerGroupsCollection : CollectionBase
	{
		/// <summary>
		/// Adds a base layer group to the collection.
		/// </summary>
		/// <param name="blg">The base layer group to add.</param>
		public void Add(BaseLayerGroupDefinition blg)
		{
			InnerList.Add(blg);
		}

		/// <summary>
		/// Gets or sets a base layer group from the collection by indexer.
		/// </summary>
		/// <param name="index">The index of the base layer group in the collection to get.</param>
		public BaseLayerGroupDefinition this[int index]
		{
			get { return (BaseLayerGroupDefinition) InnerList[index]; }
			set { InnerList[index] = value; }
		}

		/// <summary>
		/// Gets a base layer group from the collection by group name.
		/// Group name is case insensitive.
		/// </summary>
		/// <param name="sGroupName">The name of the group to get.</param>
		public BaseLayerGroupDefinition this[string sGroupName]
		{
			get
			{
				// When no group matches, a new empty group is returned instead of null, so callers
				// cannot tell "missing" from a null check.
				BaseLayerGroupDefinition layerGroup = new BaseLayerGroupDefinition();

				foreach (BaseLayerGroupDefinition blg in this.InnerList)
				{
					if (StringUtils.IsEqual(blg.Name,sGroupName))
					{
						layerGroup = blg;
						break;
					}
				}
				return layerGroup;
			}
		}

		/// <summary>
		/// Gets a base layer group from the collection by group GUID.
		/// </summary>
		/// <param name="guid">The GUID of the group to get.</param>
		public BaseLayerGroupDefinition getGroupFromGUID(string guid)
		{
			// Same as the name lookup: when no GUID matches, a new empty group is returned, never
			// null.
			BaseLayerGroupDefinition layerGroup = new BaseLayerGroupDefinition();
			foreach (BaseLayerGroupDefinition blg in this.InnerList)
			{
				if (StringUtils.IsEqual(blg.GUID, guid))
				{
					layerGroup = blg;
					break;
				}
			}
			return layerGroup;
		}
	}
	#endregion
}
