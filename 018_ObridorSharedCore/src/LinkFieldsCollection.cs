using System;
using System.Collections;
using System.Xml;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Summary description for LinkFieldsCollection.
    /// </summary>
    [Serializable]
    public class LinkFieldsCollection : CollectionBase
    {
        public void LoadNodeList(XmlNodeList oNodeList)
        {
            foreach (XmlNode node in oNodeList)
            {
                LinkFieldDefinition fd = new LinkFieldDefinition();
                // Only nodes whose children include Name, UniqueId or Target are added.
                if (fd.Load(node.ChildNodes))
                {
                    Add(fd);
                }
            }
        }

        public void Add(LinkFieldDefinition lfd)
        {
            InnerList.Add(lfd);
        }

        public void Remove(LinkFieldDefinition lfd)
        {
            if (lfd != null)
            {
                InnerList.Remove(lfd);
            }
        }

        public void Remove(int index)
        {
            // An index out of range is ignored rather than thrown.
            if ((index >= 0) && (index < InnerList.Count))
            {
                InnerList.RemoveAt(index);
            }
        }

        public LinkFieldDefinition this[int index]
        {
            get { return (LinkFieldDefinition)InnerList[index]; }
            set { InnerList[index] = value; }
        }

        public LinkFieldDefinition this[string fieldName]
        {
            get
            {
                // When no name matches, a new empty definition is returned instead of null, and it
                // is not added to the collection.
                LinkFieldDefinition linkField = new LinkFieldDefinition();
                foreach (LinkFieldDefinition linkitem in InnerList)
                {
                    if (StringUtils.IsEqual(linkitem.Name, fieldName))
                    {
                        linkField = linkitem;
                        break;
                    }
                }
                return linkField;
            }
            set
            {
                // Replaces the first item with a matching name. If none matches, the value is
                // discarded.
                int lLinkIndex = 0;
                foreach (LinkFieldDefinition linkItem in InnerList)
                {
                    if (StringUtils.IsEqual(linkItem.Name, fieldName))
                    {
                        InnerList[lLinkIndex] = value;
                        return;
                    }
                    lLinkIndex = lLinkIndex + 1;
                }
            }
        }
    }
}
