namespace Obridor.Shared.Config
{
    using System;
    using System.Linq;
    using System.Xml.Serialization;
    using System.Text.RegularExpressions;

    [Serializable]
    [XmlRoot("URI")]
    public class URIDefinition {

        public URIDefinition()
        {
            Value = string.Empty;
            DefaultValue = string.Empty;
        }

        [XmlAttribute("default")]
        public string DefaultValue
        {
            get;
            set;
        }

        [XmlText]
        public string Value
        {
            get;
            set;
        }

        /// <summary>
        /// Constructs complete URL to the service based on a base URI
        /// </summary>
        /// <param name="baseURI">base URI</param>
        /// <returns>Complete URL to the service. If Value is a relative URI, then a full URI is constructed using baseURI/Value. If Value is an asbsolute URI, then Value is returned</returns>
        public virtual string GetURL(string baseURI)
        {
            // if has full URI then return it.
            if (Uri.IsWellFormedUriString(Value, UriKind.Absolute))
            {
                return Value;
            }

            // no full URI and no base URI then we have no way of finding the URI - so error
            if (string.IsNullOrEmpty(baseURI))
            {
                // No base means a relative value cannot be resolved, so null is returned.
                return null;
            }

            // construct URL

            // select either URI or, if empty, DefaultValue
            var uri = Value;

            // An empty Value falls back to DefaultValue, which is then treated as relative.
            if (string.IsNullOrEmpty(uri))
            {
                uri = DefaultValue;
            }

            // ensure baseURI is terminated with / to ensure that it included the trailing slash
            // required or will trim last part due to no / termination
            if (!baseURI.EndsWith("/"))
            {
                baseURI = string.Format("{0}/", baseURI);
            }

            // remove leading ../ and / characters from URI - as not allowed
            var removeRelativeToUp = new Regex("^(\\.\\.\\/|\\/)*");
            uri = removeRelativeToUp.Replace(uri, "");

            var baseURIParsed = new Uri(baseURI, UriKind.Absolute);
            var uriParsed = new Uri(uri, UriKind.Relative);
            var combinedUri = new Uri(baseURIParsed, uriParsed);

            return combinedUri.AbsoluteUri;
        }
    }

    /// <summary>
    /// Special case of URI for ObridorServices, where a relative URI is resolved against the ObridorServices URL.
    /// </summary>
    [Serializable]
    [XmlRoot("URI")]
    public class ObridorServiceURIDefinition : URIDefinition
    {
        public ObridorServiceURIDefinition() : base()
        {
        }

        /// <summary>
        /// Constructs URL to service based on ObridorServices Core base URI.
        /// </summary>
        /// <returns>Complete URL to the service. If Value is a relative URI, then a full URI is constructed using baseURI/Value. If Value is an asbsolute URI, then Value is returned</returns>
        public string GetURL()
        {
            // A null base makes the override below resolve against the core services URL.
            return GetURL(null);
        }

        /// <summary>
        /// Defines when using ObridorServices, the URI is completelly defined within platform and single sign on is not possible
        /// </summary>
        /// <returns>true if URI is unique definition of service</returns>
        public bool IsStandalone()
        {
            // Standalone means the Value is an absolute URL that needs no core services base.
            return !string.IsNullOrEmpty(Value) && Uri.IsWellFormedUriString(Value, UriKind.Absolute);
        }

        /// <summary>
        /// Allows overriding of base ObridorServices URL when constructing the URL for the service, i.e. this would usually be the session's value for the Obridor Services URL
        /// </summary>
        /// <param name="overrideURI">Alternative ObridorServices case ObridorServices URL</param>
        /// <returns>Complete URL to service based on relative URI and ObridorServices URL or absolute URI if full URI defined</returns>
        public override string GetURL(string overrideURI)
        {
            string uri = string.Empty;

            // Uses the configured core URL only when no override is given and the core URI exists.
            // Otherwise it resolves against the override, and a null override yields null for a
            // relative value.
            if (string.IsNullOrEmpty(overrideURI) && App.Config.ObridorServices.URI != null)
            {
                uri = base.GetURL(App.Config.ObridorServices.GetURL());
            }
            else
            {
                uri = base.GetURL(overrideURI);
            }

            return uri;
        }
    }

}
