/*
 * Keeps a combo box's items in two forms: a full list of ComboBoxItem objects, and the displayed
 * list in ItemsBase, which is rebuilt from it. Add, AddRange, Insert, Remove and Clear each change
 * the full list and then rebuild the display: ungrouped items sorted by Value come first, then
 * each registered group, in registration order, as a header item followed by its sorted items, and
 * then the UpdateItems handler is called. The indexer, Count and RemoveAt work on displayed
 * positions, which include headers, while IndexOf and Contains look in the full list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Obridor.Studio.Controls.ComboBoxWithImage
{
    public class ComboCollection<TComboBoxItem> : ComboBox.ObjectCollection
    {
        #region Declarations

        private ComboBox Owner;
        public EventHandler UpdateItems;
        /// <summary>
        /// Group names in the order AddGroup registered them; only items whose group is listed here
        /// appear in the display.
        /// </summary>
        private List<string> GroupCollection = new List<string>();
        private List<ComboBoxItem> ComboBoxItems = new List<ComboBoxItem>();

        #endregion

        #region Constructors

        public ComboCollection(ComboBox owner)
            : base(owner)
        {
            Owner = owner;
        }
        #endregion

        #region Collection Methods

        private void UpdateCollection()
        {
            var r = new List<ComboBoxItem>();

            //non group items
            var nonGroupedItems = new List<ComboBoxItem>(this.GetNoGroupItems());
            // Values are ordered with the default comparer, so the items' values must be
            // comparable with each other.
            r.AddRange(nonGroupedItems.OrderBy(c => c.Value));
            
            //group items
            foreach (var group in this.GroupCollection)
            {
                // The header's Value is the group name, its Tag is "group" and its Group is empty,
                // so it is never picked up as a grouped item itself.
                var headerItem = new ComboBoxItem(group, new Bitmap(1, 1), new Bitmap(1, 1), "group", "");
                var groupItems = this.GetGroupItems(group).OrderBy(c => c.Value).ToList();
                // A registered group with no items gets no header.
                if (groupItems.Count > 0)
                {
                    r.Add(headerItem);
                    r.AddRange(groupItems);
                }
            }
            
            this.ItemsBase.Clear();
            this.ItemsBase.AddRange(r.ToArray());

            //raise event
            this.UpdateItems(this, null);
        }

        public void AddGroup(string groupName)
        {
            // Names that differ only in case count as the same group, so "Roads" after "roads" is
            // ignored.
            if (!this.GroupCollection.Contains(groupName, StringComparer.OrdinalIgnoreCase))
            {
                this.GroupCollection.Add(groupName);
            }
        }

        public ComboBoxItem this[int index]
        {
            get 
            {
                if(index < 0) { return null; }
                // Out-of-range reads return null rather than throwing; for example, with 3
                // displayed items, index 3 gives 3 + 1 > 3 and returns null.
                if (index + 1 > this.ItemsBase.Count) { return null; }
                return (ComboBoxItem)ItemsBase[index]; 
            }
            // Writes go to the displayed list only, so the next rebuild replaces them with the
            // full list's contents.
            set { ItemsBase[index] = value; }
        }

        public ComboBox.ObjectCollection ItemsBase { get; set; }

        public string[] Groups { get { return this.GroupCollection.ToArray(); } }

        
        public ComboBoxItem[] GetGroupItems(string group)
        {
            return this.ComboBoxItems.Where(c => !string.IsNullOrEmpty(c.Group) && c.Group.Equals(group, StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        public ComboBoxItem[] GetNoGroupItems()
        {
            return this.ComboBoxItems.Where(c => string.IsNullOrEmpty(c.Group)).ToArray();
        }
    
        public int Add(ComboBoxItem value)
        {
            ComboBoxItems.Add(value);
            this.UpdateCollection();
            return 0;
        }

        public void AddRange(List<ComboBoxItem> items)
        {
            ComboBoxItems.AddRange(items);
            this.UpdateCollection();
        }

        public int IndexOf(ComboBoxItem value)
        {
            return ComboBoxItems.IndexOf(value);
        }

        public void Insert(int index, ComboBoxItem value)
        {
            ComboBoxItems.Insert(index, value);
            this.UpdateCollection();
        }

        public void Remove(ComboBoxItem value)
        {
            ComboBoxItems.Remove(value);
            this.UpdateCollection();
        }

        public bool Contains(ComboBoxItem value)
        {
            return ComboBoxItems.Contains(value);
        }

        /// <summary>
        /// Removes by displayed index from both the display and the full list, and disposes the item.
        /// </summary>
        public void RemoveAt(int index)
        {
            // An index past the last displayed item returns without any change; otherwise the item
            // is taken out of the full list, disposed, and removed from the display without a
            // rebuild.
            if (this.ItemsBase.Count - 1 < index) { return; }
            this.ComboBoxItems.Remove((ComboBoxItem)ItemsBase[index]);
            ((ComboBoxItem)ItemsBase[index]).Dispose();
            this.ItemsBase.RemoveAt(index);
        }

        public void Clear()
        {
            this.ComboBoxItems.Clear();
            this.UpdateCollection();
        }

        /// <summary>
        /// Counts displayed entries, headers included.
        /// </summary>
        public int Count { get { return this.ItemsBase.Count; } }

        #endregion
    }
}
