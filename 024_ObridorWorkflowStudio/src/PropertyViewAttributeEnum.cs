/*
 * Bit flags for how a property is shown; values can be combined with bitwise OR.
 */
using System;

namespace Obridor.Workflow.Studio
{
    public class PropertyViewAttributeEnum
    {
        [Flags]
        public enum PropertyViewAttributes
        {
            PasswordField = (1 << 0),
            FormattedField = (1 << 1)            
        }
    }
}
