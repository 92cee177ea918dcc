/*
 * Holds debug switches and two file paths as plain get/set pairs, with no checks in the setters.
 * enabled, Console and Compare start as true, so a document that omits them leaves them on.
 * CacheFile and SnapFile stay null until set. Only enabled is written as an XML attribute; the
 * other members become child elements.
 */
using System.Xml.Serialization;

namespace Obridor.Shared.Config
{
    public class DebugDefinition
    {
        /// <summary>
        /// These true defaults apply only while no value has been assigned, whether by code or by
        /// deserialization.
        /// </summary>
        private bool _enabled = true;
        private bool _console = true;
        private bool _compare = true;
        private string _cacheFile;
        private string _snapFile;

        [XmlAttribute]
        [Testable(Type = "Boolean")]
        public bool enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        [Testable(Type = "File")]
        public string CacheFile
        {
            get
            {
                return _cacheFile;
            }
            set
            {
                _cacheFile = value;
            }
        }

        [Testable(Type = "Boolean")]
        public bool Console
        {
            get
            {
                return _console;
            }
            set
            {
                _console = value;
            }
        }

        [Testable(Type = "Boolean")]
        public bool Compare
        {
            get
            {
                return _compare;
            }
            set
            {
                _compare = value;
            }
        }

        [Testable(Type = "File")]
        public string SnapFile
        {
            get
            {
                return _snapFile;
            }
            set
            {
                _snapFile = value;
            }
        }
    }
}
