/*
 * Holds one layer name, fixed at construction; the setter is private, so outside code cannot
 * change it.
 */
namespace Obridor.MapSource.Editor
{
    public class MapEditorViewLayerEventArgs 
    {
        public MapEditorViewLayerEventArgs(string layerName)
        {
            this.LayerName = layerName;
        }

        public string LayerName { get; private set; }
    }
}
