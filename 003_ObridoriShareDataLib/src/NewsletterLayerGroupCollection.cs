using System.Collections;

namespace Obridor.iShareData.Lib
{
    [System.Serializable]
    public class NewsletterLayerGroup
    {
        public string LayerGroupId = string.Empty;
        public string LayerGroupName = string.Empty;
        public string MapSourceId = string.Empty;
    }

    [System.Serializable]
    public class NewsletterLayerGroupCollection : CollectionBase
    {

        public void Add(NewsletterLayerGroup nlg)
        {
            InnerList.Add(nlg);
        }
        /// <summary>
        /// This indexer is read-only. Items can only be added through Add.
        /// </summary>
        public NewsletterLayerGroup this[int iIndex]
        {
            get { return (NewsletterLayerGroup)InnerList[iIndex]; }
        }
    }
}
