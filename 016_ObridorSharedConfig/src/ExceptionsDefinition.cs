/*
 * Holds two switches for exception reporting. Both start true and stay on unless a document or
 * caller turns them off, and each setter stores its value unchanged.
 */
namespace Obridor.Shared.Config
{
    public class ExceptionsDefinition
    {
        private bool _reporting = true;
        private bool _includeStack = true;

        public bool Reporting
        {
            get
            {
                return _reporting;
            }
            set
            {
                _reporting = value;
            }
        }

        public bool IncludeStack
        {
            get
            {
                return _includeStack;
            }
            set
            {
                _includeStack = value;
            }
        }
    }
}
