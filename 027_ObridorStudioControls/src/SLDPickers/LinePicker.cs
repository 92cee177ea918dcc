namespace Obridor.Studio.Controls.SLDPickers
{
    /// <summary>
    /// Picker for line styles; UpdateControls fills its Stroke, SimpleStroke (shadow) and Label
    /// children from LineSymbolizer and TextSymbolizer rules.
    /// </summary>
    public class LinePicker : BasePicker
    {
    }
}
