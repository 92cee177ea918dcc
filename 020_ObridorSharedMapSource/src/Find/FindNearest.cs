using System;
using System.Collections;
using System.Data.SqlTypes;
using System.Xml;

using Obridor.Shared.Core;
using Obridor.Shared.MapSource.Layers;

namespace Obridor.Shared.MapSource.Find
{

	#region FindNearest Source - definition of a Layer to be queried in Map source during a FIND command
	public class FindNearestSourceDefinition : BaseLayerDefinition
	{
        /// <summary>
        /// Stays 0 when no MaxResults element is present.
        /// </summary>
        public int maxResults = new int();
        public double maxDistance = new double();
        public string mapUnits = "METERS";
        /// <summary>
        /// DisplayOption
        /// </summary>
        /// <list type="bullet">
        /// <item>SimpleMap<description>shows map with zoom and pan functions, not allowing display of selected map item</description></item>
        /// <item>SelectFromMap<description>administrator will see map with zoom and pan functions allowing selection of map items, but will not see other site details</description></item>
        /// <item>AdminSearch<description>Administrator will see only list of map items retrieved from MapSource</description></item>
        /// </list>
        public string displayOption = "SimpleMap";

	    /// <summary>
	    /// Base attributes load first, then the same node list is scanned again for the
	    /// find-nearest elements; element names are matched case-sensitively and unknown ones are
	    /// ignored.
	    /// </summary>
	    public override void Load (XmlNodeList oNodeList)
		{
            // get default layer attributes
            base.Load(oNodeList);

            //  loop through the child elements of the node
            foreach (XmlNode node in oNodeList)
		    {
                if (node.Name == "Distance")            
                    this.maxDistance = Convert.ToDouble(node.InnerXml.Trim());

                else if (node.Name == "MaxResults")
                    this.maxResults = Convert.ToInt32(node.InnerXml.Trim());

                else if (node.Name == "DisplayOption")
                    this.displayOption = node.InnerXml.Trim();
            } 
		}

		#region ToString
        /// <summary>
        /// Output is the base layer text, then e.g. " | (Distance)500 | (MaxResults)10 |
        /// (DisplayOption)SimpleMap".
        /// </summary>
        public override string ToString()
        {
            string elementsText = " | (Distance)" + this.maxDistance.ToString() +
                " | (MaxResults)" + this.maxResults.ToString() +
                " | (DisplayOption)" + this.displayOption;

            return "Base Layer:" + Environment.NewLine + base.ToString() + Environment.NewLine + "FindNearest Elements:" + Environment.NewLine + elementsText;
        }
		#endregion
	}

	#region FindNearestSourcesCollection - collection of zoomNearest elements
	public class FindNearestSourcesCollection : CollectionBase
	{
	    /// <summary>
	    /// Duplicates are accepted, so a name lookup can hide later entries.
	    /// </summary>
	    public void Add(FindNearestSourceDefinition fns)
		{
			this.InnerList.Add(fns);
		}

        public FindNearestSourceDefinition this[int index]
		{
			get { return((FindNearestSourceDefinition) this.InnerList[index]) ; }
			set { this.InnerList[index] = value;}
		}

        /// <summary>
        /// Returns the first layer whose name matches through StringUtils.IsEqual, or null when
        /// none matches; later duplicates are never reached.
        /// </summary>
        public FindNearestSourceDefinition this[string layer]
		{
			get 
			{ 
			    FindNearestSourceDefinition found = null;

			    foreach (FindNearestSourceDefinition tmpFNSD in this.InnerList)
			    {
			        if (StringUtils.IsEqual(tmpFNSD.LayerName, layer))
			        {
			            found = tmpFNSD;
			            break;
			        }
			    }

			    return found;
			}
		}
	}

    #endregion

	#endregion
}
