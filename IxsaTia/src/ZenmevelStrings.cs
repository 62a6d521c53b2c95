using System.Collections.Generic;
using UnityEngine;

namespace IxsaTia
{
    /// <summary>
    /// Contains string handling methods
    /// <para>Should only be used to compare string literal or constant string data</para>
    /// </summary>
    public static class ZenmevelStrings
    {
        /// <summary>
        /// Checks if a ends with b
        /// </summary>
        public static bool EndsWith( string a, string b )
        {
            // A null on either side gives false. An empty b matches any non-null a.
            if ( a == null || b == null ) return false;

            int ap = a.Length - 1;
            int bp = b.Length - 1;

            if ( bp > ap ) return false;

            while ( ap >= 0 && bp >= 0 && a[ap] == b[bp] )
            {
                ap--;
                bp--;
            }

            // Because b is no longer than a, this is true exactly when every character of b
            // matched. For example, "file.txt" against ".txt" ends with bp = -1.
            return bp < 0 && ( a.Length >= b.Length ) || ap < 0 && ( b.Length >= a.Length );
        }

        /// <summary>
        /// Checks if a starts with b
        /// </summary>
        public static bool StartsWith( string a, string b )
        {
            // A null on either side gives false. An empty b matches any non-null a.
            if ( a == null || b == null ) return false;

            int ap = a.Length;
            int bp = b.Length;

            if ( bp > ap ) return false;

            int i = 0, j = 0;
            while ( i < ap && j < bp && a[i] == b[j] )
            {
                i++;
                j++;
            }

            // True when all of b matched at the start of a. For example, "abc" against "ab" ends
            // with j = 2 = bp.
            return ( j == bp && ap >= bp ) || ( i == ap && bp >= ap );
        }

        /// <summary>
        /// Checks if a & b are the same string
        /// </summary>
        public static bool Equals( string a, string b )
        {
            // Two nulls are equal, and null never equals a non-null string. The comparison is
            // ordinal and case-sensitive.
            if ( a == null || b == null ) return a == null && b == null;

            int ap = a.Length;
            int bp = b.Length;

            if ( ap != bp ) return false;

            for ( int i = 0; i < ap; i++ )
            {
                if ( a[i] != b[i] ) return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if a is empty or null
        /// </summary>
        public static bool IsEmpty( string a )
        {
            return ( a == null || a.Length == 0 );
        }

        /// <summary>
        /// Checks if a string is within a list
        /// </summary>
        public static bool ListContains( List<string> list, string itemToCheckFor )
        {
            // Uses the ordinal Equals above, so a null entry matches a null item. A null list
            // throws.
            for ( int i = 0; i < list.Count; i++ )
            {
                if ( Equals( list[i], itemToCheckFor ) )
                    return true;
            }

            return false;
        }
    }
}
