/*
 * Tests, ignoring case, whether the first string contains the second. The setters accept only
 * values that are exactly strings, and Result lowercases both before searching. Clear resets both,
 * so Result throws until they are set again.
 */
using System;

namespace Obridor.iShareData.Lib.PublisherConditions
{
    internal class StringContains : IPublisherCondition
    {
        private string _propertyOne = null;
        private string _propertyTwo = null;

        #region IPublisherCondition Members

        public string Name => "StringContains";

        public object PropertyOne
        {
            get => _propertyOne;
            set
            {
                // A null assignment is stored as "", so it counts as set and Result will not throw
                // because of it.
                if (value == null) value = "";
                // Exact type check: an int or any other non-string throws, even though it has a
                // text form.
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
                // Case is ignored through ToLower: "Hello World" and "WORLD" give true. An empty
                // second operand always gives true.
                return _propertyOne.ToLower().Contains(_propertyTwo.ToLower());
            }
        }

        public void Clear() { _propertyOne = null; _propertyTwo = null; }

        #endregion
    }
}
