/*
 * Loads a service layer from XML, adding a trimmed FieldName value to what the base load reads.
 */
using System.Xml;

namespace Obridor.Shared.MapSource.Layers
{
    public class ServiceLayerDefinition : BaseLayerDefinition
    {
        public string fieldName = null;

        public override void Load(XmlNodeList oNodeList)
        {
            base.Load(oNodeList);

            foreach (XmlNode curNode in oNodeList)
            {
                // With several FieldName nodes the last one wins; with none, fieldName stays null.
                if (curNode.Name == "FieldName")
                {
                    fieldName = curNode.InnerXml.Trim();
                }
            }
        }

    }
}
