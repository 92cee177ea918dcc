using System;

namespace Obridor.Studio.Controls.ScintillaMapEditor
{
	/// <summary>
	/// Class to represent a layer in a map file
	/// </summary>
	[Serializable]
	public class Layer
	{
		/// <summary>
		/// Name of this layer
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Is this layer enabled
		/// </summary>
		public bool Enabled { get; set; }

		/// <summary>
		/// Used internally to store start line number of the layer
		/// </summary>
		public int StartLineNumber { get; set; }

		/// <summary>
		/// Used internally to store end line number of the layer
		/// </summary>
		public int EndLineNumber { get; set; }

		/// <summary>
		/// Used internally to store state line number of the layer
		/// </summary>
		public int StateLineNumber { get; set; }
	}
}
