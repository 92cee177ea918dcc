using System.Collections;
using System.Xml;

namespace Obridor.Shared.MapSource.Layers
{
	/// <summary>
	/// The Range elements of a thematic layer's Ranges element, with the range settings that the
	/// Ranges element's attributes give (read by ThematicLayerDefinition).
	/// </summary>
	public class ThematicRangesCollection : CollectionBase
	{
		public int NumRanges;
		public string LowColour = string.Empty;
		public string HighColour = string.Empty;
		public string LowSize = string.Empty;
		public string HighSize = string.Empty;
		public string Colour = string.Empty;
		public string Symbol = string.Empty;
		public string Type = string.Empty;

		/// <summary>
		/// Keeps each Range element and counts them into NumRanges.
		/// </summary>
		public void LoadNodeList(XmlNodeList oNodeList)
		{
			foreach (XmlNode node in oNodeList)
			{
				if (node.Name == "Range")
					InnerList.Add(node);
			}
			NumRanges = InnerList.Count;
		}
	}
}
