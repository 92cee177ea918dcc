/*
 * Replication settings: two flags, both false unless set, and a script directory that starts
 * empty. Values are stored exactly as given, and the ScriptDir setter does not check its Directory
 * tag.
 */
namespace Obridor.Shared.Config
{
    public class ReplicationDefinition
    {
        private bool _allowLocal, _allowRemote;
        private string _scriptDir = string.Empty;

        [Testable(Type = "Boolean")]
        public bool AllowLocal
        {
            get { return _allowLocal; }
            set { _allowLocal = value; }
        }
        [Testable(Type = "Boolean")]
        public bool AllowRemote
        {
            get { return _allowRemote; }
            set { _allowRemote = value; }
        }
        [Testable(Type = "Directory")]
        public string ScriptDir
        {
            get { return _scriptDir; }
            set { _scriptDir = value; }
        }
    }
}
