namespace Obridor.Studio.Controls.ScintillaSldEditor
{
    /// <summary>
    /// Severity of an SLD validation message; errors sort before warnings.
    /// </summary>
    public enum ErrorType
    {
        Error,
        Warning
    }
}
