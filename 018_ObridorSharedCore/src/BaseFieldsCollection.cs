using System;
using System.Collections;
using System.Xml;

namespace Obridor.Shared.Core
{
	/// <summary>
	/// Summary description for BaseFieldsCollection.
	/// </summary>
	[Serializable]
	public class BaseFieldsCollection: CollectionBase
	{
		/// <summary>
		/// Holds the InnerText of nodes loaded by LoadNodeList, joined with commas, e.g. a,b,c.
		/// </summary>
		public string fieldsCommaSeparated="";

		#region Needed members

		public void Add(BaseFieldDefinition bfd)
		{InnerList.Add(bfd);}

		public void AddRange(BaseFieldDefinition[] bfd)
		{InnerList.AddRange(bfd);}

		public BaseFieldDefinition this[int index]
		{
			get {return (BaseFieldDefinition)InnerList[index];}
			set {InnerList[index]=value;}
		}
		#endregion

		/// <summary>
		/// Load fields from XmlNodeList produced by the fieldsDef.SelectNodes method
		/// </summary>
		/// <param name="oNodeList"></param>
		public void LoadNodeList(XmlNodeList oNodeList)
        {
            foreach (XmlNode xmlnode in oNodeList)
            {
                // A node not named Field still adds a definition, with empty names.
                BaseFieldDefinition fd = new BaseFieldDefinition();
                fd.Load(xmlnode);
                InnerList.Add(fd);
                fieldsCommaSeparated += xmlnode.InnerText + ",";
            }

            if (fieldsCommaSeparated != null && fieldsCommaSeparated.Length > 0)
            {
                // Drops the trailing comma, so nodes a and b give "a,b". When nothing was appended
                // the string stays "".
                fieldsCommaSeparated = fieldsCommaSeparated.Remove(fieldsCommaSeparated.Length - 1, 1);
            }
        }

        /// <summary>
        /// Loads a list of field names from a delimited string into field definitions
        /// </summary>
        /// <param name="delimitedFields"></param>
        /// <param name="separator"></param>
        public void LoadDelimited(string delimitedFields, string separator)
		{
			if (delimitedFields==null)
				return;
			// Every character of separator splits on its own, and empty entries are kept. For
			// example, "a,,b" with "," adds three fields, one with an empty name.
			string[] fields = delimitedFields.Split(separator.ToCharArray());
			foreach (string fieldName in fields)
			{
				BaseFieldDefinition fd = new BaseFieldDefinition(fieldName);
				InnerList.Add(fd);
			}
		}

		/// <summary>
		/// Display fields comma separated
		/// </summary>
		/// <returns></returns>
        public override string ToString()
        {
            // Returns "" early, before the trailing-comma removal, which would otherwise fail on
            // an empty string.
            if (InnerList.Count == 0)
                return "";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (BaseFieldDefinition bfd in InnerList)
            {
                sb.Append(bfd.Name);
                sb.Append(",");
            }
            string str = sb.ToString();
            return str.Remove(str.Length - 1, 1); // remove trailing comma
        }

        /// <summary>
        /// Removes the first field with the given name from the collection.
        /// </summary>
        /// <param name="fieldName"></param>
        public void Remove(string fieldName)
        {
            foreach (BaseFieldDefinition bfd in InnerList)
            {
                if (bfd.Name == fieldName)
                {
                    // Returning right after Remove matters, because continuing the foreach over a
                    // changed InnerList would throw.
                    InnerList.Remove(bfd);
                    return;
                }
            }
        }
	}
}
