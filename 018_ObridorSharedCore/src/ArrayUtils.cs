using System;

namespace Obridor.Shared.Core
{
	/// <summary>
	/// Summary description for ArrayUtils.
	/// </summary>
	public class ArrayUtils
	{
		/// <summary>
		/// Creates a larger array than the one supplied as an argument,
		/// when supplied with an object, adds it to the end of the array and
		/// returns this new array
		/// </summary>
		/// <param name="arr">original array</param>
		/// <param name="newElement">The object to add to the end of the array</param>
		/// <returns>new larger array with newElement added to the end</returns>
		public Array ExpandArray(Array arr, object newElement)
		{
			// Starts at 1 for the new element, so a null arr gives a one-element array.
			int desiredLength = 1;
			// newElement must not be null, because GetType is called on it here.
			Type newElementType= newElement.GetType(), origArrayElementType = null;
			Array newArray = null;

			if (arr != null)
			{
				desiredLength += arr.Length;
				origArrayElementType = arr.GetType().GetElementType();
			}

            // The element types must be exactly equal; a subtype does not qualify. For example,
            // adding a string to an object[] fails this test.
            if ((origArrayElementType == null && desiredLength == 1) || newElementType == origArrayElementType)
            {
                newArray = Array.CreateInstance(newElementType, desiredLength);
                if (arr != null) arr.CopyTo(newArray, 0);
                newArray.SetValue(newElement, (newArray.Length - 1));
            }
			else
			{
				// On a type mismatch the original array comes back without the new element.
				newArray = arr;				
			}
            return newArray;
		}

		/// <summary>
		/// Creates a smaller array by removing the last element
		/// </summary>
		/// <param name="arr">didn't say what type of array it was</param>
		/// <returns>Smaller array, with element ommitted from the end</returns>
		public Array ContractArray(Array arr)
		{
			Type origArrayElementType = null;
			Array newArray = null;
			int newDesiredLength = 0 ;
			if (arr != null)
			{
				origArrayElementType = arr.GetType().GetElementType();
				newDesiredLength = arr.Length - 1;
				// Returns null, not an empty array, when arr is null, empty, or has one element.
				if (newDesiredLength>0)
				{
					newArray = Array.CreateInstance(origArrayElementType, newDesiredLength);
					for(int i=0; i<newDesiredLength;i++)
					{
						newArray.SetValue(arr.GetValue(i),i);
					}
				}
			}
			return newArray;
		}
        /// <summary>
        /// Need a shorthand for getting the index to an int array.
        /// </summary>
        /// <param name="arr">int array to find the int in</param>
        /// <param name="I">int value to find</param>
        /// <returns></returns>        
        public static int IndexOfInt(int[] arr, int I)
        {
            // Returns the index of the first match, or -1 if there is none. A null arr throws.
            for(int i=0;i<arr.Length;i++)
            {
                if (arr[i]==I)
                {
                   return i;
                }
            }
            return -1;
        
        }
        // specific method for strings

        public static int IndexOfString(string[] arr, string str)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                // Uses ordinal, case-sensitive equality; a null entry matches a null str.
                if (arr[i] == str)
                {
                    return i;
                }
            }
            return -1;
        }

        // Converters, all the same more or less

        public static int[] StringToIntegerArray(string[] strings)
        {
            int[] integers = new int[strings.Length];
            for(int c = 0; c < strings.Length; c++)
            {
                // A null entry throws on ToString. Text that is not an integer throws
                // FormatException, and values outside the int range throw OverflowException.
                integers[c] = Convert.ToInt32(strings[c].ToString());
            }
            return integers;
        }

        public static string[] IntegerToStringArray(int[] integers)
        {
            string[] strings = new string[integers.Length];
            for (int c = 0; c < integers.Length; c++)
           {
               strings[c] = integers[c].ToString();
           }
           return strings;
         }

        public static decimal[] StringToDecimalArray(string[] strings)
        {
            decimal[] decimals = new decimal[strings.Length];
            for (int c = 0; c < strings.Length; c++)
            {
                // Parsed with the current culture, so whether "1,5" or "1.5" is read as one and a
                // half depends on the machine's settings.
                decimals[c] = Convert.ToDecimal(strings[c].ToString());
            }
            return decimals;
        }

        public static string[] DecimalToStringArray(decimal[] decimals)
        {
            string[] strings = new string[decimals.Length];
            for (int c = 0; c < decimals.Length; c++)
            {
                // Formatted with the current culture, so it parses back through
                // StringToDecimalArray only under the same culture.
                strings[c] = decimals[c].ToString();
            }
            return strings;
        }

	}
}
