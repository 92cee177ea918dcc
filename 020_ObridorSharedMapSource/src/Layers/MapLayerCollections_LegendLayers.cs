using System.Collections;

namespace Obridor.Shared.MapSource.Layers
{
	#region LegendLayerDefinition
	/// <summary>
	/// A base layer with a group name attached for the legend. It adds no loading logic of its own.
	/// </summary>
	public class LegendLayerDefinition : BaseLayerDefinition
	{
		/// <summary>
		/// Group associated with layer.
		/// </summary>
		public string Group;
	}
	#endregion

	#region LegendLayersCollection
	/// <summary>
	/// A collection of legend layers.
	/// </summary>
	public class LegendLayersCollection : CollectionBase
	{
		/// <summary>
		/// Adds a legend layer to the collection.
		/// </summary>
		/// <param name="tl">The legend layer to add.</param>
		public void Add(LegendLayerDefinition tl)
		{
			InnerList.Add(tl);
		}

		/// <summary>
		/// Gets a legend layer from the collection.
		/// </summary>
		/// <param name="index">The index of the collection to get.</param>
		public LegendLayerDefinition this[int index]
		{
			get { return (LegendLayerDefinition) InnerList[index]; }
			set { InnerList[index] = value; }
		}
	}

	#endregion
}
