using System;
using System.Xml;
using System.Collections.Generic;
using log4net;

namespace Obridor.Shared.MapSource.Layers
{
    /// <summary>
    /// Virtual layers hold a list of 'rows', each of which is effectively a map layer, a WFS feature, a REST service end point, etc
    /// The structure of a row varies a lot based on the source type of layer, so rows are stored as strings rather than serialized objects for simplicity
    /// </summary>
    /// 
    public class VirtualLayerDefinition : BaseLayerDefinition
    {
        // rows for a virtual layer
        public List<string> Rows = new List<string>();

        public override void Load(XmlNodeList oNodeList)
        {
            // Base settings load first; the loop below only adds rows and leaves them untouched.
            base.Load(oNodeList);

            foreach (XmlNode curNode in oNodeList)
            {
                if (curNode.Name == "Rows")
                {
                    // Only Row children count; other elements and text inside Rows are ignored.
                    // Rows are appended, so loading twice duplicates them.
                    foreach (XmlNode rowNode in curNode.ChildNodes)
                    {
                        if (rowNode.Name == "Row")
                        {
                            // A CDATA first child is taken as raw text; otherwise the inner markup
                            // is kept as a string. Rows without content give an empty string.
                            if (rowNode.HasChildNodes && rowNode.ChildNodes[0].Name.Equals("#cdata-section", StringComparison.CurrentCultureIgnoreCase))
                            {
                                Rows.Add(rowNode.ChildNodes[0].Value.Trim());
                            }
                            else
                            {
                                Rows.Add(rowNode.InnerXml.Trim());
                            }
                        }
                    }
                }
            }
        }

    }
}
