using System;

namespace Obridor.Shared.Config
{
    // tag a property as testable. used when configuration system
    // is trying to validate the configuration and determine
    // the range of valid values each setting can take

    [AttributeUsage(AttributeTargets.Property)]
    public class Testable : Attribute
    {
        /// <summary>
        /// Names the type a setting is checked against, such as "String", "UInt32" or "Boolean". It
        /// is null when left unset.
        /// </summary>
        public string Type;

        public Testable()
        {
            this.Type = null;
        }
    }
}
