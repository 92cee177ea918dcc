/*
 * Holds two language-related file names, with no defaults or checks.
 */
namespace Obridor.Shared.Config
{
    public class LanguagesDefinition
    {
        public string XSLFile { get; set; }
        public string BaseLanguageFile { get; set; }
    }
}
