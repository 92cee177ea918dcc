using System.Xml;

namespace Obridor.iShareData.Lib
{
    public class NewsletterDefinition
    {
        private string _sTemplate = string.Empty;
        private string _sName = string.Empty;
        private string _sId = string.Empty;
        private string _sHyperlink = string.Empty;

        public string Template
        {
            get { return _sTemplate; }
            set { _sTemplate = value; }
        }

        public string Name
        {
            get { return _sName; }
            set { _sName = value; }
        }

        public string Id
        {
            get { return _sId; }
            set { _sId = value; }
        }

        public string ExampleHyperLink
        {
            get { return _sHyperlink; }
            set { _sHyperlink = value; }
        }

        /// <summary>
        /// A null node leaves every value empty. Unknown elements are ignored, and for a repeated
        /// element the last one wins.
        /// </summary>
        public NewsletterDefinition(XmlNode xnNewsletter)
        {
            if (xnNewsletter != null && xnNewsletter.ChildNodes != null)
            {
                foreach (XmlNode node in xnNewsletter.ChildNodes)
                {
                    _ProcessNode(node);
                }
            }
        }

        public NewsletterDefinition()
        {
        }

        /// <summary>
        /// Element names are matched case-sensitively, so "hyperlink" would be ignored.
        /// </summary>
        private void _ProcessNode(XmlNode xnNode)
        {
            switch (xnNode.Name)
            {
                case "Name": _sName = xnNode.InnerText; break;
                case "Id": _sId = xnNode.InnerText; break;
                case "Template": _sTemplate = xnNode.InnerText; break;
                case "Hyperlink": _sHyperlink = xnNode.InnerText; break;
                default: break;
            }

        }

    }
}
