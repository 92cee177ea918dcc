using System.Xml;

namespace Obridor.Shared.MapSource.Layers
{
    public class FilterLayerDefinition : BaseLayerDefinition
    {
        public override void Load(XmlNodeList oNodeList)
        {
            // Type is set before base.Load, so a Type element in the XML can still replace it.
            Type = "Filter";
            base.Load(oNodeList);
        }

        /// <summary>
        /// Generates the string to be appended to inquiry calls based on the list of Filter parameters
        /// </summary>
        /// <returns></returns>
        public string GenerateFilterString()
        {
            string outputStr = "";
            foreach (BaseFilterParamDefinition filter in Filters)
            {
                // Filters with an empty name or value are skipped. Values are appended unencoded,
                // e.g. "&a=1&b=2", and an empty list gives "".
                if (!string.IsNullOrEmpty(filter.FilterName) && !string.IsNullOrEmpty(filter.FilterValue))
                {
                    outputStr += "&" + filter.FilterName + "=" + filter.FilterValue;
                }
            }
            return outputStr;
        }

    }
}
