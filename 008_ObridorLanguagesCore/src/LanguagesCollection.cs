using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Xml;
using System.IO;

using log4net;

namespace Obridor.Languages.Core
{
	/// <summary>
	/// Collection of LanguageInstance objects, with an additional base instance
	/// to manage stripping the Language tags and getting base values
	/// </summary>
	[Serializable(),CollectionDataContract(),
	 KnownType(typeof(Obridor.Languages.Core.LanguageInstance)),
	 KnownType(typeof(LanguagesCollection))]
	public class LanguagesCollection : CollectionBase
	{
		private static readonly ILog logger =
			LogManager.GetLogger("Obridor.Languages.Core");

		#region Private properties

		/// <summary>
		/// Private backing data member for IsOK.
		/// </summary>
		private bool _isOK = true;

		/// <summary>
		/// Private backing data member for XslFilename.
		/// </summary>
		private string _xslFilename = string.Empty;

		/// <summary>
		/// Contents of the base language keys file.
		/// </summary>
		private string _baseKeys = string.Empty;

		/// <summary>
		/// Private backing data member for BaseKeysFilename.
		/// </summary>
		private string _baseKeysFilename = string.Empty;

		#endregion Private properties

		#region Public properties

		/// <summary>
		/// Returns the name of the transform file being used.
		/// </summary>
		public string XslFilename
		{
			get { return _xslFilename; }
		}

		/// <summary>
		/// Returns the name of the file containgin the base language keys
		/// </summary>
		public string BaseKeysFilename
		{
			get { return _baseKeysFilename; }
		}

		/// <summary>
		/// Did all Load methods complete without error.
		/// </summary>
		public bool IsOK
		{
			get { return _isOK; }
		}

		#endregion Public properties

		///<summary>
		///Checks for the language by name
		///</summary>
		///<param name="name">Language name</param>
		///<returns>True when the language instance is defined because there is an overridden file, otherwise false.</returns>
		public bool HasLanguageInstance(string name)
		{
			foreach (LanguageInstance o in InnerList)
			{
				if (o.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns a language instance by name
		/// </summary>
		///<param name="name">Language name</param>
		///<returns>The Language instance when successful.</returns>
		public LanguageInstance this[string name]
		{
			get
			{
				LanguageInstance language = null;

				foreach (LanguageInstance instance in this.InnerList)
				{
					// Name lookup is exact and case-sensitive, unlike HasLanguageInstance and
					// Remove, so a name differing only in case falls back to the base instance.
					if (instance.Name == name)
					{
						language = instance;
						break;
					}
				}

				// Never returns null: an unknown name gets index 0, which LoadFromConfig always
				// fills with the base instance, and an empty list gets a fresh LanguageInstance.
				if (language == null)
				{
					if (InnerList.Count > 0)
					{
						logger.InfoFormat("Language '{0}' not defined - returning base LanguageInstance.", name);
						language = (LanguageInstance)InnerList[0];
					}
					else
					{
						logger.Warn("No languages defined - returning an empty LanguageInstance.");
						language = new LanguageInstance();
					}
				}

				return language;
			}
		}

		#region Public methods

		/// <summary>
		/// LanguagesCollection constructor
		/// </summary>
		public LanguagesCollection()
			: base()
		{
		}

		/// <summary>
		/// LanguagesCollection constructor
		/// </summary>
		/// <param name="languagesFolder">The full path to the lanuages folder</param>
		/// <param name="rootMapSourcePath">The full path to the root map source</param>
		public LanguagesCollection(string languagesFolder, string rootMapSourcePath)
			: base()
		{
			// IsOK is false only when LoadFromConfig fails; the parameterless constructor leaves
			// it true with an empty list.
			_isOK = LoadFromConfig(languagesFolder, rootMapSourcePath);
		}

		/// <summary>
		/// Accessor for an index item from the list.
		/// </summary>
		/// <param name="index">Index of LanguageInstance.</param>
		/// <returns>LanguageInstance</returns>
		public LanguageInstance this[int index]
		{
			get { return ((LanguageInstance)this.InnerList[index]); }
		}

		/// <summary>
		/// Adds a LanguageInstance to the list.
		/// </summary>
		/// <param name="name">Language name.</param>
		/// <param name="xmlFile">Override language file.</param>
		public void Add(string name, string xmlFile)
		{
			// Duplicate names are not checked; the name indexer returns the first match.
			LanguageInstance f = new LanguageInstance() { Name = name, OverrideFilename = xmlFile };

			this.InnerList.Add(f);
		}

		/// <summary>
		/// Removes a LanguageInstance from the list by name.
		/// </summary>
		/// <param name="name">Language name.</param>
		public void Remove(string name)
		{
			foreach (LanguageInstance o in this.InnerList)
			{
				if (name.Equals(o.Name, StringComparison.OrdinalIgnoreCase))
				{
					// Removing during the foreach is only safe because the method returns at once,
					// before the enumerator moves on.
					InnerList.Remove(o);
					return;
				}
			}
		}

		/// <summary>
		/// Returns the value of a key from the base language file
		/// This is used for original text, such as labels in the html, that are to be
		/// rendered in the base language
		/// </summary>
		/// <param name="key">Key to return</param>
		/// <returns>Value (or empty string if not found)</returns>
		public string GetValue(string key)
		{
			// An empty name resolves to the base instance: either it matches by name or it falls
			// back to index 0.
			LanguageInstance language = this[""];
			if (language == null)
			{
				return string.Empty;
			}
			return language.Get(key);
		}

		#endregion Public methods

		#region Private methods

		/// <summary>
		/// Gets the value for a given node from the config file
		/// </summary>
		/// <param name="node">XML Node to process</param>
		/// <param name="transformationName">Name of the node to get</param>
		/// <returns>Value of the requested node</returns>
		private string GetValue(XmlNode node, string transformationName)
		{
			// Never throws: a missing node or a bad XPath is logged and yields an empty string.
			string result = string.Empty;

			try
			{
				XmlNode valueNode = node.SelectSingleNode(transformationName);
				if (valueNode == null)
				{
					logger.Error("No '" + transformationName + "' defined.");
				}
				else
				{
					result = valueNode.InnerText;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Getting '" + transformationName + "' from config file.", ex);
			}

			return result;
		}

		/// <summary>
		/// Loads the languages list from a config file.
		/// Also defines the base key set that all languages must match.
		/// </summary>
		/// <param name="languagesFolderPath">Path where JS language files are produced</param>
		/// <param name="rootMapSourcePath">Config file path/name</param>
		/// <returns>True when successful.</returns>
		private bool LoadFromConfig(string languagesFolderPath, string rootMapSourcePath)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(rootMapSourcePath);
			}
			catch (Exception ex)
			{
				logger.Error(string.Format("Problem loading the languages configuration from '{0}'", rootMapSourcePath), ex);
				return false;
			}

			// Existing entries are cleared only once the document has loaded; a later failure
			// leaves the list empty or holding only the base instance.
			InnerList.Clear();

			// get the XSL transform to run and check it exists:
			XmlNode configNode = doc.SelectSingleNode("/MapSpur/Languages");
			if (configNode == null)
			{
				logger.ErrorFormat("Invalid configuration file '{0}'", rootMapSourcePath);
				return false;
			}

			if (configNode.Attributes["xsl"] == null)
			{
				// Without an xsl attribute, the default transform is taken from the languages
				// folder.
				_xslFilename = Path.Combine(languagesFolderPath, "languageBase.xsl");
			}
			else
			{
				_xslFilename = configNode.Attributes["xsl"].InnerText;
			}
			logger.InfoFormat("Using {0} to transform language files", _xslFilename);

			if (File.Exists(_xslFilename) == false)
			{
				logger.ErrorFormat("Transform file '{0}' does not exist.", _xslFilename);
				return false;
			}

			// get the base keys filename and check it exists:
			string baseKeysFile;
			if (configNode.Attributes["base"] == null)
			{
				baseKeysFile = Path.Combine(languagesFolderPath, "languageBase.xml");
			}
			else
			{
				baseKeysFile = configNode.Attributes["base"].InnerText;
			}
			logger.Info("Base language file: " + baseKeysFile);

			// A missing base file is only logged here; the read below then throws, and the method
			// returns false.
			if (File.Exists(baseKeysFile) == false)
			{
				logger.ErrorFormat("Base language file '{0}' does not exist.", baseKeysFile);
			}
			_baseKeysFilename = baseKeysFile;

			// and load the base keys file:
			try
			{
				using (StreamReader sr = new StreamReader(baseKeysFile))
				{
					_baseKeys = sr.ReadToEnd();
				}
			}
			catch (Exception ex)
			{
				logger.Error(string.Format("Problem loading the base language file '{0}'", baseKeysFile), ex);
				return false;
			}

			// The base instance must be added first, because the name indexer's fallback relies on
			// it being at index 0.
			this.InnerList.Add(new LanguageInstance(_baseKeys, string.Empty, _xslFilename, string.Empty));

			// now the others:
			string appstartPath = Path.GetDirectoryName(rootMapSourcePath) + Path.DirectorySeparatorChar;
			XmlNodeList nodeList = configNode.SelectNodes("Language");
			foreach (XmlNode n in nodeList)
			{
				string displayName = GetValue(n, "DisplayName");
				// A missing LanguageDefinition node yields an empty string, giving a path ending
				// in the separator and ".xml".
				string fileName = appstartPath + GetValue(n, "LanguageDefinition") + ".xml";

				// Overrides without a name or without a file are skipped with a warning and do not
				// make the load fail, so IsOK stays true.
				if (displayName.Length == 0)
				{
					logger.WarnFormat("Override Language has no name: {0}", fileName);
				}
				else if (File.Exists(fileName) == false)
				{
					logger.WarnFormat("Override Language '{0}' file '{1}' does not exist.", displayName, fileName);
				}
				else
				{
					this.InnerList.Add(new LanguageInstance(_baseKeys, fileName, _xslFilename, displayName));
				}
			}

			return true;
		}

		#endregion Private methods
	}
}
