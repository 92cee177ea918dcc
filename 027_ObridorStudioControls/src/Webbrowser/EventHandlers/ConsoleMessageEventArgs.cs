/*
 * Wraps a console message string with a timestamp taken from the local clock when this object is
 * built.
 */
using System;

namespace Obridor.Studio.Controls.Webbrowser.EventHandlers
{
    public class ConsoleMessageEventArgs : EventArgs
    {
        public string Message { get; private set; }
        public DateTime Timestamp { get; private set; }

        public ConsoleMessageEventArgs(string message)
        {
            Message = message;
            Timestamp = DateTime.Now;
        }
    }
}
