/*
 * Thematic layer definition for OWS map sources, adding nothing to its base class.
 */
using Obridor.Shared.MapSource.Layers;

namespace Obridor.Shared.MapSource.OWSLayers
{
    public class OwsThematicLayerDefinition : ThematicLayerDefinition
    {
        public OwsThematicLayerDefinition() : base()
        {
        }

    }
}
