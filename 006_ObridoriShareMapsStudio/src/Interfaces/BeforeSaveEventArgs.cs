/*
 * Event data for the shell's BeforeSave event, with a Cancel flag that starts false and an
 * optional Callback action.
 */
using System;

namespace Obridor.iShareMaps.Studio.Interfaces
{
    public class BeforeSaveEventArgs : EventArgs
    {
        public BeforeSaveEventArgs()
        {
            Cancel = false;
        }
        public bool Cancel
        {
            get;
            set;
        }
        public Action Callback
        {
            get;
            set;
        }
    }
}
