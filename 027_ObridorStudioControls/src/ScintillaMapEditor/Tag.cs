using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Obridor.Studio.Controls.ScintillaMapEditor
{
	/// <summary>
	/// A configuration tag definition loaded from the definition XML, with version rules,
	/// parameters and the ids of the tags allowed as children.
	/// </summary>
	public class Tag
	{
		public enum TagTypeEnum { Custom, Colour, File, Path };

		/// <summary>
		/// Defines the type of tag
		/// </summary>
		public TagTypeEnum Type { get; set; }
		/// <summary>
		/// Determines the file extensions for 'File' types
		/// </summary>
		public string Extensions { get; set; }

		/// <summary>
		/// Identifies the tag
		/// </summary>
		public Guid Id { get; set; }	
		/// <summary>
		/// Gets/Sets the name of the tag
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Gets/Sets the Description of the tag
		/// </summary>
		public string Description { get; set; }
		public enum DescriptionFormatEnum { Text, HTML, Markdown };
		/// <summary>
		/// Gets/Sets the Text format of the description
		/// </summary>
		public DescriptionFormatEnum DescriptionFormat { get; set; }
		/// <summary>
		/// Gets/Sets the Version in which the tag was added
		/// </summary>
		private string _AddedInVersion = "";
		public string AddedInVersion
		{
			get { return _AddedInVersion; }
			set
			{
				_AddedInVersion = value;
				// An unparsable version gives {-1, -1}, never an empty array, so this early return
				// is never taken and -1 is stored. For example "" gives Large -1 and Small -1, and
				// "7.6.2" gives 7 and 6.
				int[] versionNumbers = GetVersionNumber(_AddedInVersion);
				if (versionNumbers.Length == 0) { return; }
				AddedLargeVersion = versionNumbers[0];
				AddedSmallVersion = versionNumbers[1];
			}
		}
		/// <summary>
		/// Gets/Sets the large version number that the tag was added in.
		/// </summary>
		public int AddedLargeVersion { get; private set; } = 0;
		/// <summary>
		/// Gets/Sets the small version number that the tag was added in.
		/// </summary>
		public int AddedSmallVersion { get; private set; } = 0;
		/// <summary>
		/// Gets/Sets the version from which the tag was deprecated
		/// </summary>
		private string _DeprecatedInVersion = "";
		public string DeprecatedInVersion
		{
			get { return _DeprecatedInVersion; }
			set
			{
				_DeprecatedInVersion = value;
				// An empty or malformed string stores -1 in both numbers, which IsTagDeprecated
				// reads as not deprecated. Until this setter runs, both numbers are 0.
				int[] versionNumbers = GetVersionNumber(_DeprecatedInVersion);
				if (versionNumbers.Length == 0) { return; }
				DeprecatedLargeVersion = versionNumbers[0];
				DeprecatedSmallVersion = versionNumbers[1];
			}
		}
		/// <summary>
		/// Gets/Sets the large version number that the tag was deprecated from. -1 identifies that it isn't deprecated.
		/// </summary>
		public int DeprecatedLargeVersion { get; private set; } = 0;
		/// <summary>
		/// Gets/Sets the small version number that the tag was deprecated from. -1 identifies that it isn't deprecated.
		/// </summary>
		public int DeprecatedSmallVersion { get; private set; } = 0;
		/// <summary>
		/// Gets/Sets the version from which the tag was removed
		/// </summary>
		private string _RemovedInVersion = "";
		public string RemovedInVersion
		{
			get { return _RemovedInVersion; }
			set
			{
				_RemovedInVersion = value;
				// An empty or malformed string stores -1 in both numbers, which IsTagRemoved reads
				// as not removed. Until this setter runs, both numbers are 0.
				int[] versionNumbers = GetVersionNumber(_RemovedInVersion);
				if (versionNumbers.Length == 0) { return; }
				RemovedLargeVersion = versionNumbers[0];
				RemovedSmallVersion = versionNumbers[1];
			}
		}
		/// <summary>
		/// Gets/Sets the large version number that the tag was removed in.
		/// </summary>
		public int RemovedLargeVersion { get; private set; } = 0;
		/// <summary>
		/// Gets/Sets the small version number that the tag was removed in.
		/// </summary>
		public int RemovedSmallVersion { get; private set; } = 0;
		public List<TagParameter> Parameters { get; set; } = null;
		/// <summary>
		/// Determines the valid children tags
		/// </summary>
		public List<Guid> Children { get; set; } = null;
		/// <summary>
		/// Determines if this is a root tag or not.
		/// </summary>
		public bool Root { get; set; } = false;
		/// <summary>
		/// Defines the end tag for this element
		/// </summary>
		public string ClosingTag { get; set; }
		/// <summary>
		/// If true then there is no need to mark out the value
		/// </summary>
		public bool IgnoreAllParameters { get; set; } = false;
		public bool HasNoName { get; set; } = false;

		/// <summary>
		/// Create an instance of this class
		/// </summary>
		public Tag()
		{
			Parameters = new List<TagParameter>();
			Children = new List<Guid>();
		}
		/// <summary>
		/// Loads the tag file
		/// </summary>
		/// <param name="filename">A fully qualified filename or one relative to the application</param>
		/// <returns></returns>
		public static List<Tag> LoadTags(string filename)
		{
			List<Tag> tags = new List<Tag>();

			if (String.IsNullOrEmpty(filename)) { return new List<Tag>(); }
			if (!System.IO.Path.IsPathRooted(filename))
				filename = System.IO.Path.Combine(Application.StartupPath, filename);

			if (!System.IO.File.Exists(filename)) { return tags; }

			System.Xml.XPath.XPathDocument doc = null;
			System.Xml.XPath.XPathNavigator nav;
			System.Xml.XmlNamespaceManager nsmgr;
			System.Xml.XPath.XPathNodeIterator nodeIterator;

			using (System.IO.StreamReader reader = new System.IO.StreamReader(filename, true))
				doc = new System.Xml.XPath.XPathDocument(reader);

			nav = doc.CreateNavigator();
			nsmgr = new System.Xml.XmlNamespaceManager(nav.NameTable);
			// The prefix is bound to the namespace of the document element, so the XPath queries
			// below match whatever namespace the file declares.
			nsmgr.AddNamespace("obridor", nav.SelectSingleNode("*").NamespaceURI);

			// Get all tags
			nodeIterator = nav.Select("/obridor:ObridorDefinition/obridor:Tags/obridor:Tag", nsmgr);
			while (nodeIterator.MoveNext())
			{
				Guid id = new Guid(nodeIterator.Current.GetAttribute("id", ""));
				string extensions = "";
				TagTypeEnum tagType = TagTypeEnum.Custom;
				// The type is matched by name ignoring case; an unknown name throws from
				// Enum.Parse.
				if (!String.IsNullOrEmpty(nodeIterator.Current.GetAttribute("type", ""))) { tagType = (TagTypeEnum)Enum.Parse(tagType.GetType(), nodeIterator.Current.GetAttribute("type", ""), true); }
				if (tagType == TagTypeEnum.File)
				{
					if (nodeIterator.Current.GetAttribute("extensions", "") != null)
						extensions = nodeIterator.Current.GetAttribute("extensions", "");
				}
				// Name and Description elements are required; if either is missing,
				// SelectSingleNode returns null and .Value throws.
				string name = nodeIterator.Current.SelectSingleNode("obridor:Name", nsmgr).Value;
				string format = "Text";
				string description = nodeIterator.Current.SelectSingleNode("obridor:Description", nsmgr).Value;
				if (!String.IsNullOrEmpty(description) && !String.IsNullOrEmpty(nodeIterator.Current.SelectSingleNode("obridor:Description", nsmgr).GetAttribute("format", ""))) { format = nodeIterator.Current.SelectSingleNode("obridor:Description", nsmgr).GetAttribute("format", ""); }
				// A tag without addedInVersion is treated as available from 1.0 onward.
				string addedInVersion = "1.0.0";
				if (!String.IsNullOrEmpty(nodeIterator.Current.GetAttribute("addedInVersion", "")))
					addedInVersion = nodeIterator.Current.GetAttribute("addedInVersion", "");
				string deprecatedInVersion = "";
				if (!String.IsNullOrEmpty(nodeIterator.Current.GetAttribute("deprecatedInVersion", "")))
					deprecatedInVersion = nodeIterator.Current.GetAttribute("deprecatedInVersion", "");
				string removedInVersion = "";
				if (!String.IsNullOrEmpty(nodeIterator.Current.GetAttribute("removedInVersion", "")))
					removedInVersion = nodeIterator.Current.GetAttribute("removedInVersion", "");
				bool root = false;
				if (!String.IsNullOrEmpty(nodeIterator.Current.GetAttribute("root", "")))
					Boolean.TryParse(nodeIterator.Current.GetAttribute("root", ""), out root);
				string closingTag = "";
				if (nodeIterator.Current.SelectSingleNode("obridor:ClosingTag", nsmgr) != null)
					closingTag = nodeIterator.Current.SelectSingleNode("obridor:ClosingTag", nsmgr).Value;
				bool ignoreAllParameters = false;
				if (!String.IsNullOrEmpty(nodeIterator.Current.GetAttribute("ignoreAllParameters", "")))
					Boolean.TryParse(nodeIterator.Current.GetAttribute("ignoreAllParameters", ""), out ignoreAllParameters);
				bool hasNoName = false;
				if (!String.IsNullOrEmpty(nodeIterator.Current.GetAttribute("hasNoName", "")))
					Boolean.TryParse(nodeIterator.Current.GetAttribute("hasNoName", ""), out hasNoName);
				// Add tag
				ScintillaMapEditor.Tag tag = new ScintillaMapEditor.Tag();
				tag.Id = id;
				tag.Name = name;
				tag.Description = description;
				// Only Text, Html or Markdown, in any case, is parsed; any other value falls back
				// to Text instead of throwing.
				tag.DescriptionFormat = Regex.Match(format, @"^(Text|Html|Markdown)$", RegexOptions.IgnoreCase).Success ? (ScintillaMapEditor.Tag.DescriptionFormatEnum)Enum.Parse(typeof(ScintillaMapEditor.Tag.DescriptionFormatEnum), format, true) : ScintillaMapEditor.Tag.DescriptionFormatEnum.Text;
				// The version setters also fill the Large and Small numbers, so they must be
				// assigned through the properties.
				tag.AddedInVersion = addedInVersion;
				tag.DeprecatedInVersion = deprecatedInVersion;
				tag.RemovedInVersion = removedInVersion;
				tag.Type = tagType;
				tag.Extensions = extensions;
				tag.Root = root;
				tag.ClosingTag = closingTag;
				tag.IgnoreAllParameters = ignoreAllParameters;
				tag.HasNoName = hasNoName;

				// Get any children
				System.Xml.XPath.XPathNodeIterator children = nodeIterator.Current.Select("obridor:Children/obridor:Child[@id != '']", nsmgr);
				while (children.MoveNext())
				{
					string childId = children.Current.GetAttribute("id", "");
					tag.Children.Add(new Guid(childId));
				}

				// Get parameters
				System.Xml.XPath.XPathNodeIterator parameters = nodeIterator.Current.Select("obridor:Parameters/obridor:Parameter", nsmgr);
				while (parameters.MoveNext())
				{
					Guid id2 = new Guid(parameters.Current.GetAttribute("id", ""));
					string name2 = parameters.Current.SelectSingleNode("obridor:Name", nsmgr).Value;
					string description2 = parameters.Current.SelectSingleNode("obridor:Description", nsmgr).Value;
					if (parameters.Current.SelectSingleNode("Regex[@id != '']", nsmgr) != null)
					{
						Guid regexId = new Guid(parameters.Current.SelectSingleNode("Regex", nsmgr).GetAttribute("id", ""));
					}
					addedInVersion = "1.0.0";
					if (!String.IsNullOrEmpty(parameters.Current.GetAttribute("addedInVersion", "")))
						addedInVersion = parameters.Current.GetAttribute("addedInVersion", "");
					deprecatedInVersion = "";
					if (!String.IsNullOrEmpty(parameters.Current.GetAttribute("deprecatedInVersion", "")))
						deprecatedInVersion = parameters.Current.GetAttribute("deprecatedInVersion", "");
					removedInVersion = "";
					if (!String.IsNullOrEmpty(parameters.Current.GetAttribute("removedInVersion", "")))
						removedInVersion = parameters.Current.GetAttribute("removedInVersion", "");
					// Add Parameter
					ScintillaMapEditor.TagParameter parameter = new ScintillaMapEditor.TagParameter();
					parameter.Id = id2;
					parameter.Name = name2;
					parameter.Description = description2;
					parameter.AddedInVersion = addedInVersion;
					parameter.DeprecatedInVersion = deprecatedInVersion;
					parameter.RemovedInVersion = removedInVersion;
					if (parameters.Current.SelectSingleNode("obridor:Type", nsmgr) != null)
					{
						// The Type element's name attribute must match an enum member, ignoring
						// case; when the element is missing, the type stays String, the enum
						// default.
						parameter.Type = (TagParameter.TagParameterTypeEnum)Enum.Parse(parameter.Type.GetType(), parameters.Current.SelectSingleNode("obridor:Type", nsmgr).GetAttribute("name", ""), true);
						if (parameter.Type == TagParameter.TagParameterTypeEnum.List)
						{
							// Each Enum element's text becomes one list option, kept in document
							// order.
							System.Xml.XPath.XPathNodeIterator options = parameters.Current.Select(@"obridor:Type/obridor:Enum", nsmgr);
							while (options.MoveNext())
								parameter.AddListTypeValue(options.Current.Value);
						}
					}
					tag.Parameters.Add(parameter);
				}

				tags.Add(tag);
			}

			return tags;
		}

		/// <summary>
		/// Returns the large and small numbers from the version string
		/// </summary>
		/// <param name="version"></param>
		/// <returns></returns>
		private static int[] GetVersionNumber(string version)
		{
			Match m = Regex.Match(version, @"^(?<large>\d+)\.(?<small>\d+)(\.\d+)?$");
			if (!m.Success) { return new int[] { -1, -1 }; }
			return new int[] { int.Parse(m.Groups["large"].Value), int.Parse(m.Groups["small"].Value) };
		}

		/// <summary>
		/// Gets all tags identified along the path, effectively this includes all combinations that would be seen by the path.
		/// Gets all tags by their identifying path
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static List<Tag> GetTagByPath(string path)
		{
			List<Tag> tags = new List<Tag>();

			// Check there are some tags
			if (String.IsNullOrEmpty(path)) { return tags; }
			if (MapFileDefinition.Tags.Count == 0) { return tags; }

			List<string> parts = new List<string>(path.Split(new char[] { '/' }));
			// Resolution starts from the first tag flagged Root; if none is flagged, null is
			// passed on.
			return GetTagByPath(MapFileDefinition.Tags.Find(t => t.Root == true), parts);
		}
		/// <summary>
		/// Walks the slash-separated path one name at a time, matching names without regard to
		/// case. Because several children may share a name, every matching branch is followed and
		/// all leaf matches are returned.
		/// </summary>
		public static List<Tag> GetTagByPath(Tag root, List<string> parts)
		{
			List<Tag> matches = new List<Tag>();

			// Check Root part
			if (!parts[0].Equals(root.Name, StringComparison.OrdinalIgnoreCase)) { return matches; }

			// Check for end of parts
			if (parts.Count == 1)
			{
				matches.Add(root);
				return matches;
			}

			// Get child tag(s)
			List<Tag> children = new List<Tag>();
			root.Children.ForEach(id =>
			{
				Tag tag = GetTag(id);
				if (tag != null && tag.Name.Equals(parts[1], StringComparison.OrdinalIgnoreCase)) { children.Add(tag); }
			});

			// Check anything is found
			if (root.Children.Count == 0) { return matches; }
			// Test the children for a match
			List<string> partsCopy = new List<string>(parts);
			// Works on a copy so each recursive call can drop the leading part without changing
			// the caller's list.
			partsCopy.RemoveAt(0);
			for (int i = 0; i < children.Count; i++)
				matches.AddRange(GetTagByPath(children[i], partsCopy));

			return matches;
		}
		private static List<Tag> GetChildTag(Tag parent, string child)
		{
			// Check for children
			if (parent.Children.Count == 0) { return new List<Tag>(); }

			// Find child based on name
			List<Tag> child_tags = new List<Tag>();
			foreach (Guid id in parent.Children)
			{
				Tag tag = GetTag(id);
				if (tag != null) { child_tags.Add(tag); }
			}

			return child_tags.FindAll(t => t.Name.Equals(child, StringComparison.OrdinalIgnoreCase));
		}
		/// <summary>
		/// Gets a tag based on its identifier
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static Tag GetTag(Guid id)
		{
			return MapFileDefinition.Tags.Find(t => t.Id.Equals(id));
		}
		public int GetParameterIndex(Guid id)
		{
			int index = 0;
			// Find which index
			for (index = 0; index < Parameters.Count; index++)
				if (Parameters[index].Id.Equals(id)) break;
			// This needs to be -1 to ensure that it is 'out of bounds' of the index
			if (index == Parameters.Count) { return -1; }
			return index;
		}
		/// <summary>
		/// Splits the Description so it can be displayed on the tooltip
		/// </summary>
		/// <returns></returns>
		public string SplitDescription(int maximumNumberOfCharacters)
		{
			List<string> parts = new List<string>();
			string part = "";

			foreach (string word in this.Description.Split(' '))
			{
				if ((part.Length + word.Length) > maximumNumberOfCharacters)
				{ parts.Add(part); part = ""; }
				if (!String.IsNullOrEmpty(part)) { part += " "; }
				part += word;
			}

			// Catch any leftovers
			if (!String.IsNullOrEmpty(part)) { parts.Add(part); }

			return String.Join(Environment.NewLine, parts.ToArray());
		}
		public Control[] GetEditControls()
		{
			List<Control> controls = new List<Control>();
			foreach (TagParameter parameter in Parameters)
				controls.Add(parameter.GetEditControl());
			return controls.ToArray();
		}
		/// <summary>
		/// Returns true if the tag is available in this version of Mapserver
		/// </summary>
		/// <param name="mapserverLargeVersion"></param>
		/// <param name="mapserverSmallVersion"></param>
		/// <returns></returns>
		public bool IsTagAvailable(int mapserverLargeVersion, int mapserverSmallVersion)
		{
			if (mapserverLargeVersion > this.AddedLargeVersion) { return true; }
			if (mapserverLargeVersion == this.AddedLargeVersion && mapserverSmallVersion >= this.AddedSmallVersion) { return true; }
			return false;
		}
		/// <summary>
		/// Returns true if the tag is deprecated in this version of Mapserver
		/// </summary>
		/// <param name="mapserverLargeVersion"></param>
		/// <param name="mapserverSmallVersion"></param>
		/// <returns></returns>
		public bool IsTagDeprecated(int mapserverLargeVersion, int mapserverSmallVersion)
		{
			// -1 comes from an empty or unparsable deprecatedInVersion and means never deprecated.
			if (this.DeprecatedLargeVersion == -1) { return false; }
			if (mapserverLargeVersion > DeprecatedLargeVersion) { return true; }
			if (mapserverLargeVersion == this.DeprecatedLargeVersion && mapserverSmallVersion >= this.DeprecatedSmallVersion) { return true; }
			return false;
		}
		/// <summary>
		/// Returns true if the tag was removed in this version of Mapserver
		/// </summary>
		/// <param name="mapserverLargeVersion"></param>
		/// <param name="mapserverSmallVersion"></param>
		/// <returns></returns>
		public bool IsTagRemoved(int mapserverLargeVersion, int mapserverSmallVersion)
		{
			// -1 comes from an empty or unparsable removedInVersion and means never removed.
			if (this.RemovedLargeVersion == -1) { return false; }
			if (mapserverLargeVersion > RemovedLargeVersion) { return true; }
			if (mapserverLargeVersion == this.RemovedLargeVersion && mapserverSmallVersion >= this.RemovedSmallVersion) { return true; }
			return false;
		}

		public override string ToString()
		{
			string notes = "";
			// String notes of any tagged with deprecation/removal
			if (!String.IsNullOrEmpty(RemovedInVersion)) { notes = " **Removed**"; }
			else if (!String.IsNullOrEmpty(DeprecatedInVersion)) { notes = " **Deprecated**"; }
			string text = string.Format("{0}", Name);
			foreach (TagParameter parameter in Parameters)
				text = string.Format("{0} [{1}]", text, parameter.Name);
			text = string.Format("{0}{1}", text, notes);
			return text;
		}
	}
}
