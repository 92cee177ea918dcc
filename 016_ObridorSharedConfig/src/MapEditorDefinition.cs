/*
 * Three editor path settings as auto-properties, all null until assigned.
 */
namespace Obridor.Shared.Config
{
    public class MapEditorDefinition
    {
        public string ScintillaDefinitionsPath { get; set; }
        public string MapDefinitionFile { get; set; }
        public string SnippetDefinitionPath { get; set; }
    }
}
