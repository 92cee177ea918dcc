using System;
using System.Windows.Forms;

namespace Obridor.Studio.Controls.SLDPickers.Symbolizers
{
    public enum UpdateSource
    {
        Unknown,
        Controls
    }

    /// <summary>
    /// Tells a styling change: where it came from and the control it started in.
    /// </summary>
    public class StylingChangedEventArgs : EventArgs
    {
        public StylingChangedEventArgs(UpdateSource source, Control sender)
        {
            Source = source;
            Sender = sender;
        }

        public UpdateSource Source { get; private set; }
        public Control Sender { get; private set; }
    }
}
