/*
 * Holds the data-share settings file name and a recursion count that reads as 5 until a value is
 * assigned.
 */
namespace Obridor.Shared.Config
{
    public class DataShareDefinition
    {
        public string ConfigFile { get; set; } = string.Empty;

        /// <summary>
        /// Null means never assigned, and the getter then reports 5.
        /// </summary>
        private int? _recursiveQueryTimes;

        public int RecursiveQueryTimes
        {
            get
            {
                if (_recursiveQueryTimes != null)
                {
                    return (int) _recursiveQueryTimes;
                }
                return 5;
            }
            set
            {
                _recursiveQueryTimes = value;
            }
        }
    }
}
