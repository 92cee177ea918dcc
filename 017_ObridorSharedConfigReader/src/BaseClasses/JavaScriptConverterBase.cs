using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Obridor.Shared.ConfigReader.BaseClasses
{
    /// <summary>
    /// A base converter that supports no types and returns empty results. Subclasses override
    /// SupportedTypes, Serialize and Deserialize.
    /// </summary>
    public class JavaScriptConverterBase : JavaScriptConverter
    {
        public override IEnumerable<Type> SupportedTypes { get { return new Type[] {}; } }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            return null;
        }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// A missing key and a null value both give default(T), such as 0 for int or null for a
        /// string or list, so callers cannot tell them apart. The dictionary itself must not be
        /// null, and a value that cannot convert to T throws.
        /// </summary>
        internal T GetSerialisedValue<T>(IDictionary<string, object> dictionary, JavaScriptSerializer serializer, string key)
        {
            if (!dictionary.ContainsKey(key))
                return default(T);

            if (dictionary[key] == null)
                return default(T);

            return serializer.ConvertToType<T>(dictionary[key]);

        }
    }
}
