/*
 * Adds IndexOf to non-generic sequences, returning the first item's zero-based position when it
 * matches by reference or Equals, or -1 if none does.
 */
using System.Collections;

namespace StormLibrary
{
    internal static class MyEnumerableFunctions
    {
        public static int IndexOf(this IEnumerable that, object value)
        {
            int index = 0;
            foreach (object item in that)
            {
                if (value == item || value.Equals(item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
    }
}
