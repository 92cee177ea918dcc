/*
 * Holds a service URI object and a custom folder name, both null until set.
 */
using System.Xml.Serialization;

namespace Obridor.Shared.Config
{
    public class PDFDefinition
    {
        public ObridorServiceURIDefinition URI { get; set; }

        [Testable(Type = "File")]
        public string CustomFolder { get; set; }
    }
}
