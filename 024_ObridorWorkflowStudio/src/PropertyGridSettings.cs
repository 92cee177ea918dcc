/*
 * Shows selected workflow and scheduler settings in a PropertyGrid by wrapping members of the
 * shared Config object. No property stores its own value: each getter reads the Config member when
 * the grid asks, and each setter writes the edit straight back. Category attributes group the rows
 * in the grid.
 */
using static Obridor.Shared.Config.App;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Obridor.Workflow.Studio
{
    [TypeConverter(typeof(Obridor.Shared.Config.PropertyGridSettingsConverter))]
    public class PropertyGridSettings
    {

        [Category("General")]
        public int Timeout
        {
            get { return Config.Workflow.Timeout; }
            set { Config.Workflow.Timeout = value; }
        }

        [Category("Scheduler")]
        public string Username
        {
            get { return Config.External.Scheduler.Username; }
            set { Config.External.Scheduler.Username = value; }
        }
        [Category("Scheduler")]
        public string Password
        {
            get { return Config.External.Scheduler.Password; }
            set { Config.External.Scheduler.Password = value; }
        }

        /// <summary>
        /// FileNameEditor adds a button that opens a file dialog, and the chosen path is stored as
        /// a plain string.
        /// </summary>
        [Category("Settings"), Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string ConnectionTypes
        {
            get { return Config.Workflow.ConTypes; }
            set { Config.Workflow.ConTypes = value; }
        }

        [Category("Settings"), Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string GeometryOptions
        {
            // The grid shows this as GeometryOptions, but it reads and writes
            // Config.Workflow.NltOptions.
            get { return Config.Workflow.NltOptions; }
            set { Config.Workflow.NltOptions = value; }
        }
        [Category("Settings"), Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string ErrorConfig
        {
            get { return Config.Workflow.Errors; }
            set { Config.Workflow.Errors = value; }
        }
        [Category("Settings"), Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string Workflow
        {
            // This reads the Settings member, not the whole Config.Workflow section.
            get { return Config.Workflow.Settings; }
            set { Config.Workflow.Settings = value; }
        }
    }
}
