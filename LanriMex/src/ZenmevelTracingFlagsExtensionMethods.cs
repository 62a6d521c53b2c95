/*
 * Bit-flag helpers for ZenmevelTracingFlags. Has is true only when every bit of Flag is set, so an
 * empty Flag always passes. Add and Remove return the changed value, and callers must assign it
 * because the enum is passed by value.
 */
using System;
using IxsaTia;
using UnityEngine;

namespace LanriMex
{
    public static class ZenmevelTracingFlagsExtensionMethods
    {
        public static bool Has( this ZenmevelTracingFlags Flags, ZenmevelTracingFlags Flag ) {
            if ( ( Flags & Flag ) == Flag )
                return true;
            return false;
        }
        public static ZenmevelTracingFlags Add( this ZenmevelTracingFlags Flags, ZenmevelTracingFlags Flag ) {
            Flags |= Flag;
            return Flags;
        }
        public static ZenmevelTracingFlags Remove( this ZenmevelTracingFlags Flags, ZenmevelTracingFlags Flag ) {
            Flags = ( Flags & ~Flag );
            return Flags;
        }
        public static string GetDebugString( this ZenmevelTracingFlags Flags ) {
            ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
            int i = 1;
            // Tests each single bit from 1 up to 524288, twenty bits in all, and joins the names
            // of the set bits with commas. For example, flags 1 and 4 give their two names
            // separated by one comma.
            while ( i < 524289 ) {
                if ( !Flags.Has( (ZenmevelTracingFlags)i ) ) {
                    i = i << 1; continue;
                }
                if ( !buffer.GetIsEmpty() )
                    buffer.Add( "," );
                buffer.Add( ( (ZenmevelTracingFlags)i ).ToString() );
                i = i << 1;
            }

            return buffer.ToString();
        }
    }
}
