/*
 * Lets a property grid edit the fault-logging part of App.Config: each property reads and writes
 * straight through to App.Config.FaultLogging, holding no state of its own, so edits take effect
 * in the shared config at once.
 */
using Obridor.Shared.Config;

namespace Obridor.MapSource.Editor
{
    public class PropertyGridLogFaultSettings
    {
        [System.ComponentModel.Category("FaultLogging")]
        public bool Advanced
        {
            get { return App.Config.FaultLogging.Advanced; }
            set { App.Config.FaultLogging.Advanced = value; }
        }

        /// <summary>
        /// FileNameEditor gives this entry a file-picker dialog in the grid, and the chosen file
        /// name is stored as the string.
        /// </summary>
        [System.ComponentModel.Category("FaultLogging")]
        [System.ComponentModel.Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string AuthoriseParser
        {
            get { return App.Config.FaultLogging.AuthoriseParser; }
            set { App.Config.FaultLogging.AuthoriseParser = value; }
        }

        [System.ComponentModel.Category("FaultLogging")]
        public string AccountUsername
        {
            // Reads through FaultLogging.Account, so a null Account throws when the grid reads
            // this property.
            get { return App.Config.FaultLogging.Account.Username; }
            set { App.Config.FaultLogging.Account.Username = value; }
        }

        [System.ComponentModel.Category("FaultLogging")]
        public string AccountPassword
        {
            get { return App.Config.FaultLogging.Account.Password; }
            set { App.Config.FaultLogging.Account.Password = value; }
        }    
    }
}
