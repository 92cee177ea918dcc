using System;
using System.Collections;
using System.Collections.Generic;

namespace Obridor.Shared.ConfigReader.BaseClasses
{
    /// <summary>
    /// Enumerates a copy of the items and raises OnMoveNext after each successful move, so a
    /// handler can load data into Current before the caller sees it.
    /// </summary>
    public class ConfigReaderEnumerator<T> : IEnumerator<T>
    {
        private List<T> list;
        private int currentIndex;
        private T currentItem;

        public delegate void MoveNextHandler(object sender, EventArgs e);
        public event MoveNextHandler OnMoveNext;

        public ConfigReaderEnumerator(IEnumerable<T> items)
        {
            // The items are copied, so later changes to the source do not affect this enumeration.
            this.list = new List<T>(items);
            this.currentIndex = -1;
            this.currentItem = default(T);
        }

        #region IEnumerator<T> Members

        public bool MoveNext()
        {
            //Avoids going beyond the end of the collection.
            if (++currentIndex >= list.Count)
            {
                // Past the end, the index keeps growing and Current still returns the last item.
                return false;
            }
            else
            {
                // Set current box to next item in collection.
                currentItem = list[currentIndex];
            }

            // allow events to get a chance to alter the current object
            if (OnMoveNext != null)
            {
                // Handlers run synchronously. An exception thrown by a handler leaves MoveNext
                // after the index has already advanced.
                OnMoveNext(this, new EventArgs());
            }

            return true;
        }

        public void Reset()
        {
            // Current keeps the last item until the next MoveNext.
            currentIndex = -1;
        }

        void IDisposable.Dispose() { }

        public T Current { get { return currentItem; } }

        object IEnumerator.Current { get { return Current;} }

        #endregion
    }
}
