using System;
using System.Xml;

namespace Obridor.Shared.MapSource
{
    [Serializable]
    public class BoundaryInfoDefinition
    {
        // if the web page sends Location=BOMA and Code=NORTON, then the eBase_Maps.xml will have
        // <LayerName>Districts</LayerName>
        // <UniqueField>CODE</UniqueField>
        // -  So executeQuery then should be: "SELECT * FROM Districts Where CODE = 'NORTON'"
        // -  and then we look at what that responds with - Boma -0- # Parish - 306 # CODE - NORTON # Extent - [{"1":-1.505400000000013,"2":53.3775999999999,"4":-1.50156744591107,"3":53.381094060067832}] # Extent2 - null # ExtentType - 1
        // -  so we need to get sf_exts. For Google maps generally need it in 4326 so no need to get Extent2
        public string layerName = string.Empty;
        public string uniqueField = string.Empty;

        /// <summary>
        /// Unknown elements are ignored; missing ones leave the fields empty.
        /// </summary>
        public void Load(XmlNodeList oNodeList)
        {
            foreach (XmlNode nd in oNodeList)
            {
                if (nd.Name == "LayerName")
                {
                    layerName = nd.InnerXml.Trim();
                }
                else if (nd.Name == "UniqueField")
                {
                    uniqueField = nd.InnerXml.Trim();
                }
            }
        }

        public override string ToString()
        {
            return "(LayerName)" + layerName + " | " +
                   "(uniqueField)" + uniqueField;
        }
    }
}
