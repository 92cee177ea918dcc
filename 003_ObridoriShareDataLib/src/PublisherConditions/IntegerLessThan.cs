/*
 * Tests whether the first integer operand is strictly less than the second. Values reach the
 * fields only through the parsing setters, and Result compares them. Clear empties both, so Result
 * throws until both are set again.
 */
using System;

namespace Obridor.iShareData.Lib.PublisherConditions
{
    internal class IntegerLessThan : IPublisherCondition
    {
        /// <summary>
        /// Null marks an operand that is not set yet.
        /// </summary>
        private int? _propertyOne = null;
        private int? _propertyTwo = null;

        #region IPublisherCondition Members

        public string Name => "IntegerLessThan";

        public object PropertyOne
        {
            get => _propertyOne;
            set
            {
                // Accepts anything non-null whose text is an int, such as 2 or "2". A failed parse
                // names the runtime type that was passed, not its text.
                int s; if (value == null) throw new ArgumentException("Property One doesn't have a value");
                if (!int.TryParse(value.ToString(), out s)) throw new ArgumentException(String.Format("Property One requires an integer, but was passed a {0}", value.GetType()));
                _propertyOne = s;
            }
        }

        public object PropertyTwo
        {
            get => _propertyTwo;
            set
            {
                int s; if (value == null) throw new ArgumentException("Property Two doesn't have a value");
                if (!int.TryParse(value.ToString(), out s)) throw new ArgumentException(String.Format("Property Two requires an integer, but was passed a {0}", value.GetType()));
                _propertyTwo = s;
            }
        }

        public bool Result
        {
            get
            {
                if (!_propertyOne.HasValue) throw new ArgumentException("Property One has not been set");
                if (!_propertyTwo.HasValue) throw new ArgumentException("Property Two has not been set");
                // Strict comparison: 2 and 9 give true, while 9 and 9 give false.
                return _propertyOne < _propertyTwo;
            }
        }

        public void Clear() { _propertyOne = null; _propertyTwo = null; }

        #endregion
    }
}
