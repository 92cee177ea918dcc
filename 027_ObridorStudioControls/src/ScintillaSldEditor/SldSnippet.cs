using System.Collections.Generic;

namespace Obridor.Studio.Controls.ScintillaSldEditor
{
	/// <summary>
	/// Class to represent a sld snippet
	/// </summary>
	public class SldSnippet
	{
		/// <summary>
		/// Type of SLD
		/// </summary>
		public enum TypeEnum
		{
			/// <summary>
			/// Point symbol
			/// </summary>
			Point,
			/// <summary>
			/// Line symbol
			/// </summary>
			Line,
			/// <summary>
			/// Polygon symbol
			/// </summary>
			Polygon,
			/// <summary>
			/// Text symbol
			/// </summary>
			Text,
			/// <summary>
			/// Raster symbol
			/// </summary>
			Raster,
			/// <summary>
			/// Color map/value map
			/// </summary>
			ColorMap
		}

		private List<string> _Classifications = new List<string>();
		/// <summary>
		/// Create a sld snippet using the name, description and code passed
		/// </summary>
		public SldSnippet(string name, string description, string code, bool defaultSnippet)
		{
			// A snippet is a Point unless its code mentions LineSymbolizer, or else
			// PolygonSymbolizer, ignoring case; Line is checked first, so it wins when both
			// appear.
			var t = TypeEnum.Point;
			if (code.IndexOf("LineSymbolizer", System.StringComparison.OrdinalIgnoreCase) > -1)
			{
				t = TypeEnum.Line;
			}
			else if (code.IndexOf("PolygonSymbolizer", System.StringComparison.OrdinalIgnoreCase) > -1)
			{
				t = TypeEnum.Polygon;
			}
			Name = name;
			Description = description;
			Code = code;
			Type = t;
			DefaultSnippet = defaultSnippet;
		}
		/// <summary>
		/// Add a classification value
		/// </summary>
		/// <param name="name"></param>
		public void AddClassification(string name)
		{
			// Null or empty names are ignored, but duplicates are kept.
			if(string.IsNullOrEmpty(name))
			{
				return;
			}
			_Classifications.Add(name);
		}
		/// <summary>
		/// Name of the snippet
		/// </summary>
		public string Name { get; private set; }
		/// <summary>
		/// Description of the snippet
		/// </summary>
		public string Description { get; private set; }
		/// <summary>
		/// Full snippet code
		/// </summary>
		public string Code { get; private set; }
		/// <summary>
		/// Type of SLD
		/// </summary>
		public TypeEnum Type { get; private set; }
		/// <summary>
		/// Is this a snippet which belongs in the default set?
		/// </summary>
		public bool DefaultSnippet { get; private set; }
		/// <summary>
		/// Allowed classifications
		/// </summary>
		public string[] Classifications { get { return _Classifications.ToArray(); } }
	}
}
