/*
 * Holds catalogue service settings, including the credentials used for catalogue links. Username
 * and Password work as setters only. Each setter fills both the private credential field and
 * LinkUsername or LinkPassword. Their getters return null, which XmlSerializer leaves out of its
 * output and which the merge in ConfigurationDefinition.UpdateProperties skips. CSWUsername and
 * CSWPassword return the stored credential only when URI reports standalone. Otherwise they read
 * the shared ObridorServices credentials from App.Config, or return an empty string when
 * App.Config is null.
 */
using System;

namespace Obridor.Shared.Config
{
    [Serializable]
    public class CatalogueServiceDefinition
    {
        /// <summary>
        /// Starts empty rather than null. CSWUsername's setter keeps it non-null, but Username's
        /// setter stores whatever it is given.
        /// </summary>
        private string _cswUsername = "";
        private string _cswPassword = "";

        /// <summary>
        /// LinkFormat and URI are created up front because the CSW getters call URI.IsStandalone()
        /// on every read.
        /// </summary>
        public CatalogueServiceDefinition()
        {
            LinkFormat = new CSWLinkFormatDefinition();
            URI = new ObridorServiceURIDefinition();
        }

        public int CacheInterval { get; set; }
        public CSWLinkFormatDefinition LinkFormat { get; set; }
        public string LocalProxy { get; set; }
        public string SigninPath { get; set; }
        public string LinkUsername { get; set; }
        public string LinkPassword { get; set; }
        public ObridorServiceURIDefinition URI { get; set; }

        public string Username
        {
            get
            {
                return null;
            }
            set
            {
                // One chained assignment fills both the private field and LinkUsername with the
                // value untrimmed, whereas the CSWUsername setter trims.
                _cswUsername = LinkUsername = value;
            }
        }

        public string Password
        {
            get
            {
                return null;
            }
            set
            {
                _cswPassword = LinkPassword = value;
            }
        }

        [Testable(Type = "String")]
        public string CSWUsername
        {
            get
            {
                string username = "";
                // In standalone mode the value set here is returned. Otherwise a value assigned
                // through the setter is stored but not returned while App.Config is present.
                if (URI.IsStandalone())
                {
                    username = _cswUsername;
                }
                else if (App.Config != null)
                {
                    username = App.Config.ObridorServices.Username;
                }
                return username;
            }
            set
            {
                // Null becomes an empty string. Any other value loses its surrounding whitespace,
                // so " user " is stored as "user".
                if (value == null)
                {
                    _cswUsername = "";
                    return;
                }
                _cswUsername = value.Trim();
            }
        }

        [Testable(Type = "String")]
        public string CSWPassword
        {
            get
            {
                string password = "";
                if (URI.IsStandalone())
                {
                    password = _cswPassword;
                }
                else if (App.Config != null)
                {
                    password = App.Config.ObridorServices.Password;
                }
                return password;
            }
            set
            {
                // Same rule as CSWUsername: null is stored as empty and other values are trimmed.
                if (value == null)
                {
                    _cswPassword = "";
                    return;
                }
                _cswPassword = value.Trim();
            }
        }
    }
}
