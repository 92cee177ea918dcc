/*
 * Studio node data plus layer type, group and name strings, empty by default.
 */
namespace Obridor.iShareMaps.Studio.Interfaces
{
    public class LayerTreeNode : StudioTreeNode
	{
		public string LayerType = "";
		public string LayerGroupName = "";
		public string LayerName = "";
	}
}
