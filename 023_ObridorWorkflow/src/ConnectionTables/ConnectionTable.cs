/*
 * Holds only a connection table's name, which starts as an empty string rather than null.
 */
namespace Obridor.Workflow.ConnectionTables
{
    public class ConnectionTable
    {
        private string _sName = string.Empty;
        public string Name { get { return _sName; } set { _sName = value; } }

        public ConnectionTable()
        {
        }
    }
}
