/*
 * Holds studio settings as plain get/set properties over backing fields, so each value reads back
 * exactly what was last assigned. String settings start as empty strings rather than null, GUID
 * sync on save starts true, and Debug starts false.
 */
namespace Obridor.Shared.Config
{
    using System;
    using System.Xml.Serialization;

    public class StudioDefinition
    {
        // Default to true as users may miss-understand the setting !
        private bool _syncGUIDWhenSaving = true;

        /// <summary>
        /// Starting from empty rather than null lets readers use these strings without a null
        /// check.
        /// </summary>
        private string _mapFileDef = string.Empty;

        private string _textFileEditor = string.Empty;

        private string _languageDefinition = string.Empty;

        private string _myNewslettersConsole = string.Empty;

        private bool _debug;
        /// <summary>
        /// Marked Testable with Type "Boolean", matching the bool it wraps.
        /// </summary>
        [Testable(Type = "Boolean")]
        public bool SyncGUIDWhenSaving {
	        get { return _syncGUIDWhenSaving; }
	        set { _syncGUIDWhenSaving = value; }
        }

        public string MapFileDef
        {
            get { return _mapFileDef; }
            set { _mapFileDef = value; }
        }

        public string TextFileEditor
        {
            get { return _textFileEditor; }
            set { _textFileEditor = value; }
        }

        public string LanguageDefinition
        {
            get { return _languageDefinition; }
            set { _languageDefinition = value; }
        }

        public string MyNewslettersConsole {
	        get { return _myNewslettersConsole;}
	        set { _myNewslettersConsole = value;}
        }

        public bool Debug {
	        get { return _debug;}
	        set { _debug = value;}
        }
    }
}
