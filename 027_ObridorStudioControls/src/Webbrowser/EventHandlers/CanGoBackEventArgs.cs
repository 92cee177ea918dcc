using System;

namespace Obridor.Studio.Controls.Webbrowser.EventHandlers
{
    /// <summary>
    /// Event data for when the ability to navigate backwards has changed
    /// </summary>
    public class CanGoBackEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the new state after a change, not the change itself.
        /// </summary>
        public CanGoBackEventArgs(bool canGoBack)
        {
            CanGoBack = canGoBack;
        }

        public bool CanGoBack { get; private set; }
    }
}
