/*
 * Tests whether two strings are equal, ignoring case. The setters take only string values, and
 * Result compares them. Clear resets both, so Result throws until both are set again.
 */
using System;

namespace Obridor.iShareData.Lib.PublisherConditions
{
    public class StringEquals : IPublisherCondition
    {
        private string _propertyOne = null;
        private string _propertyTwo = null;

        #region IPublisherCondition Members

        public string Name => "StringEquals";

        public object PropertyOne
        {
            get => _propertyOne;
            set
            {
                // Null is stored as "", so a null operand counts as set and equals "" in Result.
                if (value == null) value = "";
                // Only values whose runtime type is exactly string pass; 5 or a char throws.
                if (value.GetType() != typeof(string)) throw new ArgumentException(String.Format("Property One requires a string, but was passed a {0}", value.GetType()));
                _propertyOne = Convert.ToString(value);
            }
        }

        public object PropertyTwo
        {
            get => _propertyTwo;
            set
            {
                if (value == null) value = "";
                if (value.GetType() != typeof(string)) throw new ArgumentException(String.Format("Property Two requires a string, but was passed a {0}", value.GetType()));
                _propertyTwo = Convert.ToString(value);
            }
        }

        public bool Result
        {
            get
            {
                if (_propertyOne == null) throw new ArgumentException("Property One has not been set");
                if (_propertyTwo == null) throw new ArgumentException("Property Two has not been set");
                // Ordinal comparison that ignores case: "abc" and "ABC" give true, and no culture
                // rules apply.
                return _propertyOne.Equals(_propertyTwo, StringComparison.OrdinalIgnoreCase);
            }
        }

        public void Clear() { _propertyOne = null; _propertyTwo = null; }

        #endregion
    }
}
