/*
 * Holds two definition file paths as plain strings, null until set.
 */
namespace Obridor.Shared.Config
{
    public class OgcEditorDefinition
    {
        public string SldScintillaDefinitionsPath { get; set; }
        public string SldSnippetDefinitionPath { get; set; }
    }
}
