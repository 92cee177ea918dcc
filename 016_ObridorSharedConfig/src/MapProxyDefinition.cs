/*
 * Holds three path strings for map proxy setup. Each stays null until set and is stored unchanged.
 */
namespace Obridor.Shared.Config
{
    public class MapProxyDefinition
    {
        [Testable(Type = "String")]
        public string PythonExecutablePath { get; set; }

        [Testable(Type = "String")]
        public string ConfigurationScriptPath { get; set; }

        [Testable(Type = "String")]
        public string DefaultTilePath { get; set; }
    }
}
