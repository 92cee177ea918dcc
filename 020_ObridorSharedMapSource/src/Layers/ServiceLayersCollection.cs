/*
 * Typed list of service layer definitions built on CollectionBase, whose Add and indexer take and
 * return ServiceLayerDefinition rather than object.
 */
using System.Collections;

namespace Obridor.Shared.MapSource.Layers
{
    public class ServiceLayersCollection : CollectionBase
    {

        public void Add(ServiceLayerDefinition sl)
        {
            this.InnerList.Add(sl);
        }

        public ServiceLayerDefinition this[int index]
        {
            get
            {
                return (ServiceLayerDefinition)InnerList[index];
            }
            set
            {
                InnerList[index] = value;
            }
        }

    }
}
