using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace Obridor.Shared.ConfigReader.BaseClasses
{
    /// <summary>
    /// A list wrapper used as the base for the config collections. Because it derives from
    /// JavaScriptConverterBase, a collection type can also be registered as a converter.
    /// </summary>
    public class ConfigReaderCollection<T> : JavaScriptConverterBase, ICollection<T>
    {
        private List<T> list;

        public ConfigReaderCollection()
        {
            this.list = new List<T>();
        }

        public ConfigReaderCollection(IEnumerable<T> items)
        {
            // Items are copied into a new list, and a null items argument throws.
            this.list = new List<T>(items);
        }

        public void AddRange(IEnumerable<T> items)
        {
            this.list.AddRange(items);
        }

        /// <summary>
        /// Read-only indexer. An out-of-range index throws ArgumentOutOfRangeException.
        /// </summary>
        public virtual T this[int index]
        {
            get
            {
                return this.list[index];
            }
        }

        /// <summary>
        /// As a converter, a collection reads and writes the service's list shape,
        /// {"objects": [...]}, each item going through its own converter.
        /// </summary>
        public override IEnumerable<Type> SupportedTypes { get { return new Type[] { GetType() }; } }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            return new Dictionary<string, object> { { "objects", ((ConfigReaderCollection<T>)obj).ToArray() } };
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            var collection = (ConfigReaderCollection<T>)Activator.CreateInstance(type);
            collection.AddRange(GetSerialisedValue<List<T>>(dictionary, serializer, "objects"));
            return collection;
        }

#region ICollection<T> Members

        public void Add(T item)
        {
            this.list.Add(item);
        }

        public void Clear()
        {
            this.list.Clear();
        }

        public bool Contains(T item)
        {
            return this.list.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("The array cannot be null.");
            }
            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException("The starting array index cannot be negative.");
            }
            // Room is checked from arrayIndex onward. For example, 3 items fit an array of length
            // 5 only when arrayIndex is 0 to 2.
            if (this.Count > array.Length - arrayIndex)
            {
                throw new ArgumentException("The destination array has fewer elements than the source array.");
            }
            for (int i = 0; i < this.list.Count; i++)
            {
                array[i + arrayIndex] = this.list[i];
            }
        }

        public int Count
        {
            get { return this.list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T Find(Predicate<T> match)
        {
            return this.list.Find(match);
        }

        public bool Remove(T item)
        {
            return this.list.Remove(item);
        }

        public int RemoveAll(Predicate<T> match)
        {
            return this.list.RemoveAll(match);
        }
#endregion

#region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            // Uses List<T>'s own enumerator, so no OnMoveNext events fire, and changing the
            // collection while enumerating throws InvalidOperationException.
            return this.list.GetEnumerator();
        }

#endregion

#region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

#endregion
    }
}
