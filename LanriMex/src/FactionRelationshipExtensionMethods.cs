/*
 * Bit flag helpers for the FactionRelationship enum. Add and Remove return the changed value and
 * leave the caller's variable as it is, since enum arguments are copies, so the result must be
 * assigned back.
 */
using System;
using IxsaTia;

namespace LanriMex
{
	//Extension methods for managing the Flag set
	public static class FactionRelationshipExtensionMethods
	{
		public static bool Has( this FactionRelationship Flags, FactionRelationship Flag )
		{
			// True only when every bit of Flag is set. A zero Flag therefore always counts as
			// present.
			if ( (Flags & Flag) == Flag ) return true;
			else return false;
		}
		
		public static FactionRelationship Add( this FactionRelationship Flags, FactionRelationship Flag )
		{
			Flags |= Flag;
			return Flags;
		}
		
		public static FactionRelationship Remove( this FactionRelationship Flags, FactionRelationship Flag )
		{
			Flags &= ~Flag;
			return Flags;
		}

		public static string GetDebugString( this FactionRelationship Flags )
		{
			ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
			int flagInt = 1;
			// Tests the single bits 1 through 64 in turn, so bits from 128 up never appear. For
			// example, a value of 5 lists the names of flags 1 and 4, separated by a comma.
			while ( flagInt < 128 )
			{
				if ( Has( Flags, (FactionRelationship)flagInt ) )
				{
					if ( !buffer.GetIsEmpty() )
						buffer.Add( "," );
					buffer.Add( ((FactionRelationship)flagInt).ToString() );
				}
				flagInt <<= 1;
			}
			return buffer.ToString();
		}
	}
}
