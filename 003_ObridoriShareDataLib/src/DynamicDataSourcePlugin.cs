/*
 * Describes one dynamic data source plugin, filled from the id, path, name, display_name,
 * unique_field and fields elements of the plugin listing XML. The comma-separated field names are
 * turned into a link field collection.
 */
using System;
using Obridor.Shared.Core;

using log4net;


namespace Obridor.iShareData.Lib
{
	#region    : DynamicDataSourcePlugin  :

	#region      : DynamicDataSourcePlugin Class   :

	public class DynamicDataSourcePlugin
	{
		public string Id { get; set; }
		public string Path { get; set; }
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public string UniqueField { get; set; }
		public LinkFieldsCollection Fields { get; set; }

		public static LinkFieldsCollection CreateLinkFieldsCollection(string fieldNames)
		{
			LinkFieldsCollection linkFields = new LinkFieldsCollection();

			// Names are not trimmed, so "a, b" gives "a" and " b". An empty string gives one field
			// with an empty name, and a null argument throws.
			foreach (string fieldName in fieldNames.Split(','))
			{
				// Add the linked field to the link fields collection
				LinkFieldDefinition lfdDef = new LinkFieldDefinition
				{
					Name = fieldName
				};
				linkFields.Add(lfdDef);
			}

			return linkFields;
		}


		/// <summary>
		/// String conversion shows the display name, which may be null.
		/// </summary>
		public override string ToString()
		{
			return DisplayName;
		}
	}

	#endregion

	#endregion
} // end of namespace
