/*
 * Typed list of virtual layer definitions built on CollectionBase, with a ToString that joins
 * their layer names into one string.
 */
using System;
using System.Collections;
using System.Text;

namespace Obridor.Shared.MapSource.Layers
{
    public class VirtualLayersCollection : CollectionBase
    {
 
        public void Add(VirtualLayerDefinition vl)
        {
            this.InnerList.Add(vl);
        }

        public VirtualLayerDefinition this[int index]
        {
            get
            {
                return (VirtualLayerDefinition)InnerList[index];
            }
            set
            {
                InnerList[index] = value;
            }
        }

        public override string ToString()
        {
            // The layer count only sets the starting capacity; the builder grows as names are
            // appended.
            StringBuilder virtualLayers = new StringBuilder(this.InnerList.Count);
            foreach (VirtualLayerDefinition vl in this.InnerList)
            {
                // Each name is followed by a tilde, so layers A and B give "A~B~" with a trailing
                // separator, and an empty collection gives an empty string.
                virtualLayers.Append(vl.LayerName);
                virtualLayers.Append("~");
            }
            return virtualLayers.ToString();
        }
    }
}
