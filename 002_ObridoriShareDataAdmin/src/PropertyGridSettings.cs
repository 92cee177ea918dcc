/*
 * Exposes admin settings to a property grid, grouped by Category attributes into
 * database-connection and data sections. ConfigFile and RecursiveQueryTimes have no storage of
 * their own; they read and write the shared DataShare config, so an edit in the grid lands there
 * at once. The other properties are plain auto-properties held only on this object. MaxQueryTimes
 * goes through QueryTimesOptions, which limits it to a drop-down of 1 to 5.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows;

namespace Obridor.iShareData.Admin
{
    /// <summary>
    /// This is a class with the settings required by the PropertyGrid ToolboxItem
    /// Remember to set the BrowsableAttribute to true for it to be visible
    /// </summary> 
    public class PropertyGridSettings
    {
        #region Database Connection
        [Category("Database Connection")]
        public bool SSL
        {
            get;
            set;
        } = false;

        /// <summary>
        /// SslMode is a free-form string with no initializer, so it starts as null.
        /// </summary>
        [Category("Database Connection")]
        public string SslMode
        {
            get;
            set;
        }


        [Category("Database Connection")]
        [Description("Default Schema used when syncing data to iShare")]
        public string DefaultSchema
        {
            get;
            set;
        }

        #endregion

        #region Data Settings

        /// <summary>
        /// FileNameEditor gives the grid a browse button that opens a file dialog for choosing the
        /// path.
        /// </summary>
        [Category("Data Settings")]
        [Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string ConfigFile
        {
            // No backing field here: the getter and setter both go straight to the shared config
            // object.
            get => Obridor.Shared.Config.App.Config.DataShare.ConfigFile;
            set => Obridor.Shared.Config.App.Config.DataShare.ConfigFile = value;
        }

        [Category("Data Settings")]
        public int RecursiveQueryTimes
        {
            get => Obridor.Shared.Config.App.Config.DataShare.RecursiveQueryTimes;
            set => Obridor.Shared.Config.App.Config.DataShare.RecursiveQueryTimes = value;
        }


        [Category("Data Settings")]
        [Description("Include source table content when cross-reference querying.")]
        public bool IncludeSourceResult
        {
            get;
            set;
        } = false;


        [Category("Data Settings")]
        [TypeConverter(typeof(QueryTimesOptions))]
        public int MaxQueryTimes
        {
            get;
            set;
        }

        [Category("Data Settings")]
        public bool NewslettersEnabled
        {
            get;
            set;
        } = false;


        #endregion
    }

    public class QueryTimesOptions : Int32Converter
    {
        /// <summary>
        /// Returning true makes the grid show a drop-down of standard values.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList list = new ArrayList();

            // The loop runs with i = 1 to 5, so the list holds 1, 2, 3, 4 and 5.
            for (int i = 1; i < 6; i++)
            {
                // Items are boxed int, matching the int property and its Int32Converter.
                list.Add(i);
            }

            return new StandardValuesCollection(list);
        }

        /// <summary>
        /// Exclusive means only listed values can be picked, not typed-in numbers.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
