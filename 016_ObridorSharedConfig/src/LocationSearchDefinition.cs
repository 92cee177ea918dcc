/*
 * Location search settings: an abbreviations file with a derived full path that stays out of the
 * XML, and three switches that start on.
 */
using System.Xml.Serialization;

namespace Obridor.Shared.Config
{
    public class LocationSearchDefinition
    {
        /// <summary>
        /// Unlike the other strings here, this field has no initializer, so AbbreviationsFile reads
        /// null until it is set.
        /// </summary>
        private string _abbreviationsFile;
        private string _webPath = string.Empty;
        private bool _useType1 = true, _useType2 = true, _useType3 = true;

        public LocationSearchDefinition()
        {
        }
        [Testable(Type = "File")]
        public string AbbreviationsFile
        {
            get { return _abbreviationsFile; }
            set { _abbreviationsFile = value; }
        }
        [XmlIgnore]
        public string AbbreviationsFileFullPath
        {
            // Concatenation treats a null name as empty, so an unset file yields the web path plus
            // a trailing backslash.
            get { return _webPath + "\\" + AbbreviationsFile; }
        }
        [Testable(Type = "Boolean")]
        public bool UseType1
        {
            get { return _useType1; }
            set { _useType1 = value; }
        }
        [Testable(Type = "Boolean")]
        public bool UseType2
        {
            get { return _useType2; }
            set { _useType2 = value; }
        }
        [Testable(Type = "Boolean")]
        public bool UseType3
        {
            get { return _useType3; }
            set { _useType3 = value; }
        }
    }
}
