/*
 * Holds mail server connection settings as plain values stored without checks. Host, Username and
 * Password start as empty strings, so they are not null before assignment. EnableSSL starts false.
 * Port is kept as text and is never parsed or range-checked here.
 */
namespace Obridor.Shared.Config
{
    public class EmailServerDefinition
    {
        private string _host = string.Empty;
        private string _username = string.Empty;
        private string _password = string.Empty;
        private bool _enableSSL;
        /// <summary>
        /// Port has no default and stays null until set; any conversion to a number happens outside
        /// this class.
        /// </summary>
        private string _port;

        [Testable(Type = "String")]
        public string Host
        {
            get
            {
                return _host;
            }
            set
            {
                _host = value;
            }
        }

        [Testable(Type = "String")]
        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
            }
        }

        [Testable(Type = "String")]
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        [Testable(Type = "Boolean")]
        public bool EnableSSL
        {
            get
            {
                return _enableSSL;
            }
            set
            {
                _enableSSL = value;
            }
        }

        [Testable(Type = "String")]
        public string Port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
            }
        }
    }
}
