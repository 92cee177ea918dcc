/*
 * Fault logging settings: an Advanced flag, a parser file name, and an account created up front so
 * it is not null after loading XML that omits it. AuthoriseParserFullPath is computed on each read
 * and left out of the XML; it joins the stored web path and AuthoriseParser with a backslash.
 */
using System.Xml.Serialization;

namespace Obridor.Shared.Config
{
    public class FaultLoggingDefinition
    {
        private string _webPath = string.Empty;
        private string _authoriseParser = string.Empty;
        private AccountDefinition _account = new AccountDefinition();
        private bool _advanced;

        public FaultLoggingDefinition()
        {
        }
        public FaultLoggingDefinition(ConfigurationDefinition config)
        {
        }
        [Testable(Type = "Boolean")]
        public bool Advanced
        {
            get { return _advanced; }
            set { _advanced = value; }
        }
        [Testable(Type = "File")]
        public string AuthoriseParser
        {
            get { return _authoriseParser; }
            set { _authoriseParser = value; }
        }
        [XmlIgnore]
        public string AuthoriseParserFullPath
        {
            // When the web path is empty, the result is a backslash followed by the name.
            get { return _webPath + "\\" + AuthoriseParser; }
        }
        [Testable(Type = "UserAccount")]
        public AccountDefinition Account
        {
            get { return _account; }
            set { _account = value; }
        }
    }
}
