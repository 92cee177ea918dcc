/*
 * Extends AccountDefinition with a Key string that starts empty rather than null.
 */
namespace Obridor.Shared.Config
{
    public class MyAlertsAccountDefinition : AccountDefinition
    {
        private string _key = string.Empty;
        [Testable(Type = "String")]
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
    }
}
