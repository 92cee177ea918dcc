/*
 * Tests whether two integer operands are equal. Each setter parses its value's text into an int,
 * Result compares the two stored ints, and Clear returns both to unset. Both properties must be
 * set after construction or after Clear before Result is read.
 */
using System;

namespace Obridor.iShareData.Lib.PublisherConditions
{
    public class IntegerEquals : IPublisherCondition
    {
        /// <summary>
        /// Null means the operand is not set yet; Result checks for this.
        /// </summary>
        private int? _propertyOne = null;
        private int? _propertyTwo = null;

        #region IPublisherCondition Members

        public string Name => "IntegerEquals";

        public object PropertyOne
        {
            get => _propertyOne;
            set
            {
                // Any non-null value whose ToString parses as an int is accepted, so "7" and 7
                // both store 7, while 4.5 or "3000000000" throw.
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
                // Both values are known to be present here, so this is a plain value compare: "7"
                // and 7 give true.
                return _propertyOne.Equals(_propertyTwo);
            }
        }

        public void Clear() { _propertyOne = null; _propertyTwo = null; }

        #endregion
    }
}
