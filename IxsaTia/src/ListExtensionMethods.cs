using System.Collections.Generic;

namespace IxsaTia
{
	public static class ListExtensionMethods
    {
        //this solves the boxing/unboxing carp that comes up with gethashcode and primitive types in .net
        public static bool ContainsValueType( this List<int> list, int item )
        {
            // The elements are compared with ==, so no value is boxed, unlike the default equality
            // comparer.
            for( int i = 0; i < list.Count; i++ )
            {
                if( item == list[i] )
                    return true;
            }
            return false;
        }
        public static bool ContainsValueType( this List<long> list, long item )
        {
            for( int i = 0; i < list.Count; i++ )
            {
                if( item == list[i] )
                    return true;
            }
            return false;
        }
    }
}
