using System;
using System.Collections;
using System.Xml;

namespace Obridor.Shared.MapSource
{
    [Serializable]
    public class RoleDefinition
    {
        public string Name = string.Empty; // iShareUser, LocalAuthority (UAP)
        public string Group = string.Empty; // group in AD/LDAP to which this role is attached
        public ArrayList PluginViewFiles = new ArrayList();   // filenames of plugin views in this wrps

        /// <summary>
        /// Takes the Role element itself, unlike the other loaders that take its children.
        /// </summary>
        public void Load(XmlNode oNode)
        {
            // called for a Role

            foreach (XmlNode nd in oNode.ChildNodes)
            {
                if (nd.Name == "Name")
                {
                    Name = nd.InnerXml.Trim();
                }
                else if (nd.Name == "Group")
                {
                    Group = nd.InnerXml.Trim();
                }
                else if (nd.Name == "PluginViews")
                {
                    // Load the <PluginViews>
                    foreach (XmlNode nodePluginView in nd.ChildNodes)
                    {
                        // Only PluginView children are kept, in document order; duplicates are
                        // kept too.
                        if (nodePluginView.Name == "PluginView")
                        {
                            PluginViewFiles.Add(nodePluginView.InnerXml.Trim());
                        }
                    }
                }

            }
        }

    }
}
