using System;

namespace Ixledor.Library
{
    public static class Comparators
    {
        /// <summary>
        /// Compares two GUID texts ignoring case and surrounding braces; null matches nothing.
        /// </summary>
        public static bool CompareGuidStrings(string a, string b)
        {
            if (a == null || b == null)
                return false;
            return string.Equals(a.Trim('{', '}', ' '), b.Trim('{', '}', ' '), StringComparison.OrdinalIgnoreCase);
        }

        public static bool areStringsEqual(string a, string b)
        {
            return string.Equals(a, b);
        }

        public static bool areObjectsEqual(object a, object b)
        {
            return object.Equals(a, b);
        }

        /// <summary>
        /// True when exactly one of the two is null.
        /// </summary>
        public static bool isSingleNull(object a, object b)
        {
            return (a == null) != (b == null);
        }
    }
}
