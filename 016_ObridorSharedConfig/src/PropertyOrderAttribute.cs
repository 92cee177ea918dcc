/*
 * Orders and filters the properties a property grid gets from an expandable object converter.
 * GetProperties takes the base descriptors and groups them by category in sorted category order.
 * It sorts each group by display name and drops those marked hidden. It then places entries with a
 * usable PropertyOrderAttribute into their 1-based slots and fills the remaining slots with the
 * rest in name order.
 */
using System.Linq;

using System.ComponentModel;
using System;
using System.Collections.Generic;

namespace Obridor.Shared.Config
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class PropertyGridSettingsConverter : ExpandableObjectConverter
    {
        public static int GetOrder(PropertyDescriptor prop)
        {
            // Returns -1 when the property carries no PropertyOrderAttribute.
            if (prop.Attributes[typeof(PropertyOrderAttribute)] is PropertyOrderAttribute attribute)
            {
                return attribute.Order;
            }
            return -1;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var collection = base.GetProperties(context, value, attributes);

            var categories = new List<string>();
            foreach (PropertyDescriptor prop in collection)
            {
                if (!categories.Contains(prop.Category))
                    categories.Add(prop.Category);
            }
            // Default string comparison sorts the categories, and this decides the order in which
            // the groups appear in the result.
            categories.Sort();

            var properties = new Dictionary<string, List<PropertyDescriptor>>();
            foreach (var category in categories)
            {
                foreach (PropertyDescriptor prop in collection)
                {
                    if (prop.Category.Equals(category))
                    {
                        // Every category came from this same collection, so at least one
                        // descriptor matches and the list exists before the Sort below.
                        if (!properties.ContainsKey(category))
                            properties.Add(category, new List<PropertyDescriptor>());

                        properties[category].Add(prop);
                    }
                }
                // Name order decides which unnumbered entries come first when they fill the free
                // slots later.
                properties[category].Sort((x, y) => x.DisplayName.CompareTo(y.DisplayName));

                //Removing the hidden properties
                for (int i = properties[category].Count - 1; i >= 0; i--)
                {
                    // The loop runs backwards so RemoveAt does not shift entries not yet visited;
                    // PropertyHiddenAttribute(false) keeps the property.
                    if (properties[category][i].Attributes[typeof(PropertyHiddenAttribute)] is PropertyHiddenAttribute hiddenAttribute)
                    {
                        if (hiddenAttribute.Hidden)
                            properties[category].RemoveAt(i);
                    }
                }

                List<PropertyDescriptor> sortedProps;
                {
                    // Slots are pre-filled with null and sized to the visible count, so Order
                    // values are checked against the count after hidden entries are removed.
                    sortedProps = new List<PropertyDescriptor>(properties[category].Count);
                    for (int i = 0; i < properties[category].Count; i++)
                        sortedProps.Add(null);

                    for (int i = 0; i < properties[category].Count; i++)
                    {
                        PropertyOrderAttribute orderAttribute = (PropertyOrderAttribute)properties[category][i].Attributes[typeof(PropertyOrderAttribute)];

                        if (orderAttribute != null && orderAttribute.Order >= 1 && orderAttribute.Order <= sortedProps.Count && sortedProps[orderAttribute.Order - 1] == null)
                        {
                            // Order is 1-based; an Order outside the visible range or already
                            // taken leaves the entry for the free slots filled below.
                            sortedProps[orderAttribute.Order - 1] = properties[category][i];
                        }
                    }

                    // Example: visible A, B, C in name order, with C set to Order 1 and B set to
                    // Order 5. C takes slot 0 and B is out of range. This pass then gives A slot 1
                    // and B slot 2, yielding C, A, B.
                    for (int i = 0; i < properties[category].Count; i++)
                    {
                        if (!sortedProps.Contains(properties[category][i]))
                        {
                            // Takes the first free slot once all numbered entries are placed.
                            var q = 0;
                            while (q < sortedProps.Count)
                            {
                                if (sortedProps[q] == null)
                                {
                                    sortedProps[q] = properties[category][i];
                                    break;
                                }
                                q++;
                            }
                        }
                    }
                    properties[category].Clear();
                    // A fresh list replaces the category.
                    properties[category] = new List<PropertyDescriptor>(sortedProps);
                }
            }

            //creating Sortedcollection
            List<PropertyDescriptor> props = new List<PropertyDescriptor>();
            // Groups are appended in the order the dictionary yields its keys; the keys were added
            // in sorted category order above.
            foreach (string key in properties.Keys)
                props.AddRange(properties[key]);

            // The true argument makes the returned collection read-only.
            return new PropertyDescriptorCollection(props.ToArray(), true);
        }

        public static int GetOrder(PropertyDescriptor prop, int offset)
        {
            if (prop.Attributes[typeof(PropertyOrderAttribute)] is PropertyOrderAttribute attribute)
            {
                return attribute.Order;
            }
            return -1;
        }
    }
    /// <summary>
    /// GetProperties reads Order as a 1-based position within the property's category. Without a
    /// usable value, the property falls back to name order among the free slots.
    /// </summary>
    public class PropertyOrderAttribute : System.Attribute
    {
        public int Order { get; set; }
        public override string ToString()
        {
            return Order.ToString();
        }
    }
    /// <summary>
    /// GetProperties drops a property only when Hidden is true; false leaves it in place.
    /// </summary>
    public class PropertyHiddenAttribute : System.Attribute
    {
        public bool Hidden { get; set; }

        public PropertyHiddenAttribute(bool hidden)
        {
            Hidden = hidden;
        }

        public override string ToString()
        {
            return Hidden.ToString();
        }
    }
}
