/*
 * Extension giving the zero-based position of the first item that is the same reference as the
 * value or Equals it, or -1 if none matches.
 */
using System.Collections;

namespace ESRI.ArcGIS.AppCore.Controls
{
    static class MyEnumerableFunctions
    {
        public static int IndexOf(this IEnumerable that, object value)
        {
            int index = 0;
            foreach (object o in that)
            {
                if (ReferenceEquals(value, o) || value.Equals(o))
                {
                    return index;
                }
                ++index;
            }
            return -1;
        }
    }
}
