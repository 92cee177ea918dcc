using log4net;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Resolves XML entities from manifest resources named "{location}.{file name}". The directory
    /// part of the URI is ignored, so different URIs with the same file name resolve to the same
    /// resource.
    /// </summary>
    public class ResourceXmlResolver : XmlResolver
    {
        private static readonly ILog logger = LogManager.GetLogger("SLDEditor");

        Assembly _Assembly;
        string _Location = "";

        public ResourceXmlResolver(Assembly assembly, string location)
        {
            _Assembly = assembly;
            _Location = location;
        }

        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            string schemaFile = String.Format("{0}.{1}", _Location, Path.GetFileName(absoluteUri.ToString()));

            Stream schemaResource = null;

            try
            {
                schemaResource = _Assembly.GetManifestResourceStream(schemaFile);
            }
            catch (Exception x)
            {
                logger.ErrorFormat("Exception while fetching resource stream: {0},", x.Message);
                throw;
            }

            // A missing resource is logged and null is returned; no exception is raised.
            if (schemaResource == null)
            {
                logger.ErrorFormat("Couldn't load entity: {0}", schemaFile);
            }

            return schemaResource;
        }

        public override ICredentials Credentials
        {
            set { throw new NotImplementedException(); }
        }

    }
}
