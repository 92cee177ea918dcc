using System;

namespace Obridor.Studio.Controls.Webbrowser.EventHandlers
{
    /// <summary>
    /// Event data for when the ability to navigate forwards has changed
    /// </summary>
    public class CanGoForwardEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the new state after a change; read-only once built.
        /// </summary>
        public CanGoForwardEventArgs(bool canGoForward)
        {
            CanGoForward = canGoForward;
        }

        public bool CanGoForward { get; private set; }
    }
}
