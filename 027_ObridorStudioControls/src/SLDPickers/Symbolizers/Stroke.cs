namespace Obridor.Studio.Controls.SLDPickers.Symbolizers
{
    /// <summary>
    /// The main line stroke of a line style (the first LineSymbolizer); it has the controls and
    /// SLD of SimpleStroke.
    /// </summary>
    public class Stroke : SimpleStroke
    {
    }
}
