namespace Obridor.MapSource.Editor
{
    /// <summary>
    /// Marks the editor panes the MapSourceEditor hosts.
    /// </summary>
    public interface IEditor
    {
    }
}
