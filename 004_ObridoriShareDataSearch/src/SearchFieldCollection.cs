using System.Collections;
using System.Xml;

namespace Obridor.iShareData.Search
{
    public class SearchFieldCollection: CollectionBase
    {
        
        public void Add(SearchField srchField)
        {
            base.InnerList.Add(srchField);
        }

        public SearchField this[int index]
        {
            get
            {
                return (SearchField)base.InnerList[index];
            }
            set
            {
                base.InnerList[index] = value;
            }
        }
        /// <summary>
        /// Appends without clearing, so loading twice duplicates every field; a null node leaves
        /// the list unchanged.
        /// </summary>
        public void Load(XmlNode xnSearchFields)
        {
            if (xnSearchFields != null && xnSearchFields.ChildNodes!=null)
            {
                // Each child node, whatever its node type, becomes one field.
                foreach (XmlNode xnSearchField in xnSearchFields.ChildNodes)
                {
                    SearchField srchField = new SearchField(xnSearchField);
                    this.Add(srchField);
                }
            }
        }

    }
}
