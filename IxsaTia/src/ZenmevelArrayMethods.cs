/*
 * Static helpers for arrays and lists: resetting an array to default values, linear searches by
 * object.Equals that treat a null array as empty, finding a RefPair by its left item, and
 * replacing a list's contents with another list's. Contains on pairs is built on GetPair.
 */
using System;
using System.Collections.Generic;

namespace IxsaTia
{
    public static class ZenmevelArrayMethods
    {
        public const int SORT_PREFER_LEFT = -1;
        public const int SORT_PREFER_NEITHER = 0;
        public const int SORT_PREFER_RIGHT = 1;

        public static void Clear<T>( T[] Array )
        {
            for( int i = 0; i < Array.Length; i++ )
                Array[i] = default( T );
        }

        public static bool Contains<T>( T[] Array, T Item )
        {
            if( Array == null )
                return false;
            // Compares each element with object.Equals, so null elements are handled.
            for( int i = 0; i < Array.Length; i++ )
                if( object.Equals( Array[i], Item ) )
                    return true;

            return false;
        }

        public static int IndexOf<T>( T[] Array, T Item )
        {
            if( Array == null )
                return -1;
            for( int i = 0; i < Array.Length; i++ )
                if( object.Equals( Array[i], Item ) )
                    return i;

            return -1;
        }

        public static bool Contains<T, V>( List<RefPair<T, V>> List, T Item )
        {
            // True only when GetPair finds a match, so a null list gives false.
            return GetPair( List, Item ) != null;
        }
        public static RefPair<T, V> GetPair<T, V>( List<RefPair<T, V>> List, T Item )
        {
            if( List == null )
                return null;
            for( int i = 0; i < List.Count; i++ )
                if( List[i].LeftItem.Equals( Item ) )
                    return List[i];
            return null;
        }

        public static void ClearAndCopyList<T>( List<T> ListToClearAndCopyInto, List<T> ListToCopyFrom )
        {
            // A null target is ignored, but a null source still clears the target and leaves it
            // empty.
            if( ListToClearAndCopyInto == null )
                return;
            ListToClearAndCopyInto.Clear();
            if( ListToCopyFrom == null )
                return;
            // Elements are added in their original order, and duplicates are kept.
            for( int i = 0; i < ListToCopyFrom.Count; i++ )
                ListToClearAndCopyInto.Add( ListToCopyFrom[i] );
        }
    }
}
