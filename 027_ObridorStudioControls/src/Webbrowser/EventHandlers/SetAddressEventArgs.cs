using System;

namespace Obridor.Studio.Controls.Webbrowser.EventHandlers
{
    /// <summary>
    /// Event data for when the address changes
    /// </summary>
    public class SetAddressEventArgs : EventArgs
    {
        /// <summary>
        /// Address is stored as given, with no null check or normalisation.
        /// </summary>
        public SetAddressEventArgs(string address)
        {
            Address = address;
        }

        public string Address { get; private set; }
    }
}
