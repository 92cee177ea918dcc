using System;
using System.Xml;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Overriding default xmlUrlResolver class so that base path is used for absolute resolution of xsl imports and includes, if the xsl is fed in
    /// as a whole and not as a file
    /// </summary>
    public class ObridorXmlUrlResolver : XmlUrlResolver
    {
        private string _basePath;
        public ObridorXmlUrlResolver(string basePath)
        {
            _basePath = basePath;
        }
        public override Uri ResolveUri(Uri baseUri, string relativeUri)
        {
            // nothing fancy.  Just retrieve the import/include by sticking the base path onto the base uri
            if (baseUri == null)
            {
                // With no base URI, relative imports and includes resolve against the configured
                // base path. The trailing backslash makes its last segment count as a directory
                // rather than being replaced.
                baseUri = new Uri(_basePath + @"\");
            }

            return base.ResolveUri(baseUri, relativeUri);
        }
    }
}
