using System;

namespace Obridor.Studio.Controls.ZoomScaleMinMax
{
    /// <summary>
    /// Both denominators are passed on as strings, exactly as given. They are not parsed or
    /// range-checked here.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(string minScaleDenominator, string maxScaleDenominator)
        {
            this.MinScaleDenominator = minScaleDenominator;
            this.MaxScaleDenominator = maxScaleDenominator;
        }
        public string MinScaleDenominator { get; private set; }
        public string MaxScaleDenominator { get; private set; }
    }
}
