using System.Xml;

namespace Obridor.Shared.Core
{
	/// <summary>
	/// Summary description for LinkFieldDefinition.
	/// </summary>
	public class LinkFieldDefinition : BaseFieldDefinition
	{
		public string BaseUrl, Target, UniqueIdField;
        public LinkFieldDefinition()
			: base()
		{ BaseUrl = ""; UniqueIdField = ""; Target = ""; }

		/// <summary>
		/// Reads the child elements. Returns true only if Name, UniqueId or Target is present;
		/// BaseUrl alone does not make the definition valid.
		/// </summary>
		public bool Load(XmlNodeList aNode)
		{
			bool bValid = false;
			foreach (XmlNode node in aNode)
			{
				if (node.Name == "BaseUrl")
				{ BaseUrl = node.InnerText; }
				else if (node.Name == "Name")
				{ bValid = true; Name = node.InnerText; }
				else if (node.Name == "UniqueId")
				{ bValid = true; UniqueIdField = node.InnerText; }
				else if (node.Name == "Target")
				{ bValid = true; Target = node.InnerText; }
			}
			return bValid;
		}

        public void Copy(LinkFieldDefinition linkField)
        { }
    }
}
