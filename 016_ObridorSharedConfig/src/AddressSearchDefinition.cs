/*
 * Wraps a single service URI setting, which stays null until assigned.
 */
namespace Obridor.Shared.Config
{
    public class AddressSearchDefinition
    {
        public ObridorServiceURIDefinition URI { get; set; }

        public AddressSearchDefinition()
        {
        }
    }
}
