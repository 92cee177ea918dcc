/*
 * Groups a service URI with a username and password, and resolves the URI into the URL to call.
 */
using System;

namespace Obridor.Shared.Config
{
    public class ObridorServicesDefinition
    {
        private URIDefinition _uri;
        private string _username = string.Empty;
        private string _password = string.Empty;

        public URIDefinition URI
        {
            get { return _uri; }
            set { _uri = value; }
        }

        [Testable(Type = "String")]
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        [Testable(Type = "String")]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// Returns a fully formed URL for the specified service
        /// This may be the VALUE or the DEFAULTVALUE attribute
        /// </summary>
        /// <returns></returns>
        public string GetURL()
        {
            if (URI == null) { return null; }

            // Value wins only when it is non-empty and an absolute, well-formed URI; a relative or
            // malformed Value such as 'services/map' falls back to DefaultValue, which is returned
            // without any check.
            if (!String.IsNullOrEmpty(URI.Value) && Uri.IsWellFormedUriString(URI.Value, UriKind.Absolute))
            {
                return URI.Value;
            }
            else
            {
                return URI.DefaultValue;
            }
        }
    }
}
