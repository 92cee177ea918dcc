using System;

namespace Obridor.Studio.Controls.Webbrowser.EventHandlers
{
    /// <summary>
    /// Event data for when the title is changed.
    /// </summary>
    public class SetTitleEventArgs : EventArgs
    {
        /// <summary>
        /// Title is stored as given, with no null or empty check.
        /// </summary>
        public SetTitleEventArgs(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }
    }
}
