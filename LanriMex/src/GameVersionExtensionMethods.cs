/*
 * Tests whether a GameVersion is at or past the version encoded in a SerializationGate's enum
 * name. The name is parsed once per gate, and the numbers are cached in three gate-indexed arrays.
 */
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    public static class GameVersionExtensionMethods
    {
      private static readonly ZenmevelEnumIndexedArray_SerializationGate<bool> Initialized = new ZenmevelEnumIndexedArray_SerializationGate<bool>();
      private static readonly ZenmevelEnumIndexedArray_SerializationGate<int> MajorVersion = new ZenmevelEnumIndexedArray_SerializationGate<int>();
      private static readonly ZenmevelEnumIndexedArray_SerializationGate<int> MinorVersion = new ZenmevelEnumIndexedArray_SerializationGate<int>();
      public static bool GetMeets( this GameVersion Item, SerializationGate Gate ) {
			if ( !Initialized[Gate] ) {
			  string tag = Gate.ToString();
  			// Major is the single character at index 1 and minor is the three characters from
  			// index 3, so a name shaped like "A1B234" gives 1 and 234. A non-numeric part parses
  			// to 0, and a name shorter than six characters throws.
  			string majorVer = tag.Substring( 1, 1 );
				string minorVer = tag.Substring( 3, 3 );
				int major;
				int.TryParse( majorVer, out major );
				int minor;
				int.TryParse( minorVer, out minor );
				MajorVersion[Gate] = major;
				MinorVersion[Gate] = minor;
				Initialized[Gate] = true;
			}
			return Item.GetGreaterThanOrEqualTo( MajorVersion[Gate], MinorVersion[Gate] );
    }
  }
}
