/*
 * Thematic layer for OGC sources that can be rebuilt from a Layer XML string, and that maps its
 * geometry into Ranges.Type as point, area or other after the base geometry setup.
 */
using System;
using System.Xml;
using Obridor.Shared.Core;
using Obridor.Shared.MapSource.Layers;
using static Obridor.Shared.Core.GeometryTables;

namespace Obridor.Shared.MapSource.OGCLayers
{
    public class OGCThematicLayerDefinition : ThematicLayerDefinition
    {
        public OGCThematicLayerDefinition()
            : base()
        {
            // has to have a default constructor, otherwise it can't serialise.
        }

        /// <summary>
        /// Only sets the new-layer flag; with no explicit base call, the parameterless base
        /// constructor runs first.
        /// </summary>
        public OGCThematicLayerDefinition(bool newLayer)
        {
            this._isNewLayer = newLayer;
        }

        public OGCThematicLayerDefinition(MapSourceConfig msc)
            : base(msc)
        {
        }

        public static OGCThematicLayerDefinition LayerFromXML(string xml)
        {
            XmlDocument doc = XmlUtils.CreateXmlDocument(xml);

            OGCThematicLayerDefinition ltld = new OGCThematicLayerDefinition();
            XmlNode layerRoot = doc.SelectSingleNode("/Layer");
            // The absolute path selects the root Layer element's children, whichever node it is
            // called on; with no Layer root, layerRoot is null and this throws.
            ltld.Load(layerRoot.SelectNodes("/Layer/*"));
            return ltld;
        }

        public override void SetGeometryDefinition(GeometryTypeEnum type, bool isMulti)
        {
            base.SetGeometryDefinition(type, isMulti);
            // Reads GeometryType after the base call has set it, so the base call must come first.
            switch (GeometryType)
            {
                case GeometryTypeEnum.Point:
                    Ranges.Type = "point";
                    break;
                case GeometryTypeEnum.Area:
                    Ranges.Type = "area";
                    break;
                default:
                    Ranges.Type = "other";
                    break;
            }
        }
    }
}
