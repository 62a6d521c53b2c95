/*
 * Bit-flag helpers for ZenmevelInputFlags, where Add and Remove return the changed value.
 * GetDebugString uses Has to list the names of set flags, joined by commas.
 */
using System;
using IxsaTia;
namespace LanriMex
{
    public static class ZenmevelInputFlagsExtensionMethods
    {
        public static Boolean Has( this ZenmevelInputFlags Flags, ZenmevelInputFlags Flag )
        {
            // A Flag holding several bits passes only if all of them are set, and a zero Flag
            // always passes.
            if ( ( Flags & Flag ) == Flag )
                return true;
            return false;
        }
        public static ZenmevelInputFlags Add( this ZenmevelInputFlags Flags, ZenmevelInputFlags Flag )
        {
            Flags |= Flag;
            return Flags;
        }
        public static ZenmevelInputFlags Remove( this ZenmevelInputFlags Flags, ZenmevelInputFlags Flag )
        {
            Flags &= ~Flag;
            return Flags;
        }

        public static String GetDebugString(this ZenmevelInputFlags Flags)
        {
            ZenmevelCharacterBuffer Buffer = new ZenmevelCharacterBuffer();

            int Scan = 1;
            // Only the six bits from 1 to 32 are tested, so flags 5 lists the names for 1 and 4.
            while (Scan < 64)
            {
                if (Flags.Has((ZenmevelInputFlags)Scan))
                {
                    if ( !Buffer.GetIsEmpty() )
                        Buffer.Add(",");
                    Buffer.Add(((ZenmevelInputFlags)Scan).ToString());
                }
                Scan = Scan << 1;
            }

            return Buffer.ToString();
        }
    }
}
