namespace Obridor.Shared.Config
{
    /// <summary>
    /// Definition of the Print (PDF creation) Service
    /// </summary>
    public class PrintServiceDefinition
    {
        /// <summary>
        /// Gets or sets the web service endpoint URI
        /// </summary>
        public string Endpoint { get; set; }
    }
}
