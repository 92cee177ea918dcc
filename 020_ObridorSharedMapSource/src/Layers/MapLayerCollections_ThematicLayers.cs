using System;
using System.Collections;
using System.Xml;

using Obridor.Shared.Core;
using Obridor.Shared.MapSource.OGCLayers;

namespace Obridor.Shared.MapSource.Layers
{
	#region ThematicLayers

	/// <summary>
	/// Represents the thematic layer defenition definition in the xml file.
	/// </summary>
	public class ThematicLayerDefinition : OGCLayerDefinition
	{
		/// <summary>
		/// The type of thematic layer.
		/// </summary>
		public int ThematicType;

		/// <summary>
		/// The fields of the thematic layer
		/// </summary>
		public BaseFieldsCollection ThemeFields = new BaseFieldsCollection();

		/// <summary>
		/// The legend title.
		/// </summary>
		public string LegendTitle;

		/// <summary>
		/// The legend sub title
		/// </summary>
		public string LegendSubTitle;

		/// <summary>
		/// This the value that will be used if this is being used by the search page
		/// to identify 
		/// </summary>
		public string ThematicName = string.Empty;

		/// <summary>
		/// Ranges for the thematic layer.
		/// </summary>
		public ThematicRangesCollection Ranges = new ThematicRangesCollection();

		/// <summary>
		/// Auto Thematic Range
		/// </summary>
		public bool RangesAuto = true;

		/// <summary>
		/// Default constructor
		/// </summary>
		public ThematicLayerDefinition()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="msc"></param>
		public ThematicLayerDefinition(MapSourceConfig msc) : base(msc) { }

		/// <summary>
		/// Reads the children of a Thematic element. Only the names matched here are used, and any
		/// other child is skipped without error.
		/// </summary>
		protected void LoadThematic(XmlNodeList oNodeList)
		{
			foreach(XmlNode Node in oNodeList)
			{
				if(Node.Name == "Ranges")
				{
					// The ranges load before the attributes are read, so NumRanges, colours,
					// sizes, Symbol and Type set on the Ranges element overwrite whatever
					// LoadNodeList left in those fields.
					Ranges.LoadNodeList(Node.ChildNodes);
					// Only the exact text "false", after trimming and ignoring case, turns auto
					// ranges off. Any other value, or no attribute at all, leaves RangesAuto true.
					if(Node.Attributes["auto"] != null && Node.Attributes["auto"].InnerText.Trim().ToLower() == "false")
						RangesAuto = false;
					// Convert.ToInt16 throws on text that is not a number or is outside
					// -32768..32767, and nothing in this method catches it, so a bad NumRanges
					// stops the whole load.
					if(Node.Attributes["NumRanges"] != null)
						Ranges.NumRanges = System.Convert.ToInt16(Node.Attributes["NumRanges"].InnerText.Trim());
					if(Node.Attributes["LowColour"] != null)
						Ranges.LowColour = Node.Attributes["LowColour"].InnerText.Trim();
					if(Node.Attributes["HighColour"] != null)
						Ranges.HighColour = Node.Attributes["HighColour"].InnerText.Trim();
					if(Node.Attributes["HighSize"] != null)
						Ranges.HighSize = Node.Attributes["HighSize"].InnerText.Trim();
					if(Node.Attributes["LowSize"] != null)
						Ranges.LowSize = Node.Attributes["LowSize"].InnerText.Trim();
					if(Node.Attributes["Colour"] != null)
						Ranges.Colour = Node.Attributes["Colour"].InnerText.Trim();
					if(Node.Attributes["Symbol"] != null)
						Ranges.Symbol = Node.Attributes["Symbol"].InnerText.Trim();
					if(Node.Attributes["Type"] != null)
						Ranges.Type = Node.Attributes["Type"].InnerText.Trim();
				}
				else if(Node.Name == "ThematicName")
					ThematicName = Node.InnerXml.Trim();
				else
				{
					if(Node.Name == "ThematicType")
					{
						try
						{
							// A ThematicType that is not a number, or does not fit in an int,
							// falls back to 1 instead of throwing.
							ThematicType = System.Convert.ToInt32(Node.InnerXml.Trim());
						}
						catch
						{
							ThematicType = 1;
						}
					}
					else if(Node.Name == "LegendTitle")
						this.LegendTitle = Node.InnerXml.Trim();
					else if(Node.Name == "LegendSubTitle")
						this.LegendSubTitle = Node.InnerXml.Trim();
					else if(Node.Name == "ThemeFields")
						ThemeFields.LoadNodeList(Node.ChildNodes);
					else if(Node.Name == "GeometrySource")
						GeometrySource = Node.InnerText.Trim();
				}
			}
		}

		///<summary>
		/// Load the Thematic Definition Info from the provided XmlNodeList
		/// ExtendedLayer
		///</summary>
		public override void Load(XmlNodeList oNodeList)
		{
			//Call the base and read in the layer defenition info
			base.Load(oNodeList);

			foreach(XmlNode Node in oNodeList)
			{
				// Only the first Thematic element is read. The break skips any later Thematic
				// siblings.
				if(Node.Name == "Thematic")
				{
					LoadThematic(Node.ChildNodes);
					break;
				}
			}
		}

		/// <summary>
		/// A multi-line summary for logs, with the base layer text first and then the thematic
		/// fields.
		/// </summary>
		public override string ToString()
		{
			string sThematic = "(ThemeFields)" + ThemeFields?.ToString() +
				" | (ThematicType)" + ThematicType +
				" | (LegendTitle)" + LegendTitle +
				" | (LegendSubTitle)" + LegendSubTitle;

			return "Base Layer:" + Environment.NewLine +
				base.ToString() + Environment.NewLine +
				"Thematic Elements:" + Environment.NewLine +
				sThematic;
		}

	}

	#endregion

	#region LoadSerivce
	/// <summary>
	/// A thematic entry loaded from a service response. It is separate from ThematicLayerDefinition
	/// and has no ranges or base layer data.
	/// </summary>
	public class ThematicInfo
	{
		public string Name;
		public BaseFieldsCollection ThemeFields = new BaseFieldsCollection();

		public int ThematicType = 0;

		/// <summary>
		/// The legend title.
		/// </summary>
		public string LegendTitle;

		/// <summary>
		/// The legend sub title
		/// </summary>
		public string LegendSubTitle;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ThematicInfo()
		{
		}

		/// <summary>
		/// Returns false for a null or empty list, and the collection uses that to drop the entry.
		/// Any non-empty list returns true, even when no known child was found.
		/// </summary>
		public bool Load(XmlNodeList oNodeList)
		{
			if (oNodeList == null || oNodeList.Count == 0)
				return false;

			foreach (XmlNode conNode in oNodeList)
			{
				if (conNode.Name == "ThemeFields")
				{
					ThemeFields.LoadNodeList(conNode.ChildNodes);
				}
				else if (conNode.Name == "ThematicType")
				{
					// This uses ConvertUtils rather than Convert, so what happens on bad text is
					// up to that helper, unlike the fallback to 1 in LoadThematic.
					ThematicType = ConvertUtils.StringToInt32(conNode.InnerText.Trim());
				}
				else if (conNode.Name == "LegendTitle")
				{
					LegendTitle = conNode.InnerText.Trim();
				}
				else if (conNode.Name == "LegendSubTitle")
				{
					LegendSubTitle = conNode.InnerText.Trim();
				}
				else if (conNode.Name == "Name")
				{
					Name = conNode.InnerText.Trim();
				}
			}
			return true;
		}

		public override string ToString()
		{
			string sThematic = "(ThemeFields)" + ThemeFields?.ToString() +
				" | (ThematicType)" + ThematicType +
				" | (LegendTitle)" + LegendTitle +
				" | (LegendSubTitle)" + LegendSubTitle;

			// The base here is object, so base.ToString() gives the type name rather than any
			// layer data.
			return "Base Layer:" + Environment.NewLine +
				base.ToString() + Environment.NewLine +
				"Thematic Elements:" + Environment.NewLine +
				sThematic;
		}
	}
	#endregion

	#region ThematicCollection
	/// <summary>
	/// A collection of thematic layers.
	/// </summary>
	public class ThematicCollection : CollectionBase
	{
		public void Add(ThematicInfo tl)
		{
			InnerList.Add(tl);
		}

		public ThematicInfo this[int index]
		{
			get { return (ThematicInfo)InnerList[index]; }
			set { InnerList[index] = value; }
		}

		public void Remove(int index)
		{
			// An index of -1 or past the end is ignored. Any other negative index still reaches
			// RemoveAt, which throws.
			if (index != -1 && index < InnerList.Count)
				InnerList.RemoveAt(index);
		}

		public void LoadNodeList(XmlNodeList oNodeList)
		{
			foreach (XmlNode conNode in oNodeList)
			{
				ThematicInfo info = new ThematicInfo();
				// Each child node gives one ThematicInfo, read from its own children. Children
				// with no children of their own are skipped.
				if (info.Load(conNode.ChildNodes)) this.Add(info);
			}
		}
	}
	#endregion

	/// <summary>
	/// A layer that contains thematic information for a map.
	/// Used in calls to SetThematicLayer
	/// </summary>
	public class ThematicLayer : BaseLayerDefinition
	{
		/// <summary>
		/// Thematic collection.
		/// </summary>
		public ThematicCollection Thematics = new ThematicCollection();
	}

	#region ThematicLayersCollection
	/// <summary>
	/// A collection of thematic layers.
	/// </summary>
	public class ThematicLayersCollection : CollectionBase
	{
		/// <summary>
		/// Adds a thematic layer to the collection.
		/// </summary>
		/// <param name="tl">The thematic layer to add.</param>
		public void Add(ThematicLayerDefinition tl)
		{
			InnerList.Add(tl);
		}

		/// <summary>
		/// Gets or sets a thematic layer from the collection.
		/// </summary>
		/// <param name="index">The index of the collection to get.</param>
		public ThematicLayerDefinition this[int index]
		{
			get { return (ThematicLayerDefinition) InnerList[index]; }
			set { InnerList[index] = value; }
		}
	}

	#endregion
}
