/*
 * Base for workflow connections: each virtual string property returns an empty string here and is
 * overridden by the file or database subclass that has a real value, so callers can read any of
 * them on any connection.
 */
namespace Obridor.Workflow.Connections
{
    public class Connection
    {
        public string Name { get; set; }
        public string Type { get; set; }

        public virtual string FormatName
        {
            get
            {
                return "";
            }
        }

        public virtual string FormattedOutput
        {
            get
            {
                return "";
            }
        }

        public virtual string DSNString
        {
            get
            {
                return "";
            }
        }

        public virtual string NPGString
        {
            get
            {
                return "";
            }
        }

        public virtual string FileFilter
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Copies only Name and Type, and con must not be null. DBConnection declares an overload
        /// rather than an override, so a call made with Connection-typed arguments runs only this
        /// version.
        /// </summary>
        public virtual void Copy(Connection con)
        {
            Name = con.Name;
            Type = con.Type;
        }

        /// <summary>
        /// Left null here; DBConnection's constructor assigns a new OGRTables.
        /// </summary>
        public Obridor.Shared.Core.OGRTables Tables = null;
    }
}
