using System.Collections;
using System.Collections.Generic;

namespace Obridor.Workflow.Jobs
{
    /// <summary>
    /// The ordered task entries of a job.
    /// </summary>
    public class TaskList : IEnumerable
    {
        private readonly List<TaskEntry> _entries = new List<TaskEntry>();

        public int Count { get { return _entries.Count; } }

        public TaskEntry this[int index] { get { return _entries[index]; } }

        /// <summary>
        /// The first entry of that task name, or null.
        /// </summary>
        public TaskEntry this[string name] { get { return _entries.Find(te => te.Name == name); } }

        public IEnumerator GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        public void Add(TaskEntry te)
        {
            _entries.Add(te);
        }

        public void Remove(string name)
        {
            _entries.Remove(this[name]);
        }

        public void Clear()
        {
            _entries.Clear();
        }

        public void MoveUp(int index)
        {
            Swap(_entries, index, index - 1);
        }

        public void MoveDown(int index)
        {
            Swap(_entries, index, index + 1);
        }

        /// <summary>
        /// Swaps two items; nothing happens when either index is outside the list.
        /// </summary>
        internal static void Swap<T>(List<T> list, int a, int b)
        {
            if (a >= 0 && b >= 0 && a < list.Count && b < list.Count)
            {
                T item = list[a];
                list[a] = list[b];
                list[b] = item;
            }
        }
    }
}
