using System;

namespace Obridor.Studio.Controls.Webbrowser.EventHandlers
{
    /// <summary>
    /// Event data for when the Browser is loading or has stopped loading.
    /// </summary>
    public class IsLoadingEventArgs : EventArgs
    {
        /// <summary>
        /// True while loading, false once loading stops.
        /// </summary>
        public IsLoadingEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        public bool IsLoading { get; private set; }
    }
}
