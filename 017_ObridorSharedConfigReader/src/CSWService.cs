namespace Obridor.Shared.ConfigReader
{
    /// <summary>
    /// The CSW catalogue named by the instance. Its metadata digest sits under the service URI
    /// ({uri}/metadata, searched with ?metadata_search=), as a map source's does
    /// (mapsource/{id}/metadata). The parameterless form is the "no catalogue" default.
    /// </summary>
    public class CSWService
    {
        public CSWService()
        {
            this.ServiceUri = "";
            this.MetadataDigestUri = "";
        }

        public CSWService(string uri)
        {
            this.ServiceUri = uri;
            this.MetadataDigestUri = uri.TrimEnd('/') + "/metadata";
        }

        public string ServiceUri { get; private set; }
        public string MetadataDigestUri { get; private set; }
    }
}
