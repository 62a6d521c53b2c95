/*
 * Describes one kind of on-death effect as a table row: scale, description text, an implementation
 * object loaded from a named DLL and type, and a list of named offense tiers that each carry an
 * ability multiplier. The table class fills these fields from XML, and callers then look tiers up
 * by name.
 */
using System;
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// This describes the on death effect to use
    /// </summary>
    public class DeathEffectType : ZenmevelDynamicTableRow
    {
        #region Public
        public int Scale;
        /// <summary>
        /// Filled in XML order by the table's node processor, so a tier's index matches its
        /// position in the data.
        /// </summary>
        public readonly List<OffenseTier> OffenseTiers = new List<OffenseTier>();
        /// <summary>
        /// The actual implementation class to use when carrying this out.
        /// </summary>
        public IDeathEffectImplementation Implementation;
        public string DllName = string.Empty;
        public string TypeName = string.Empty;

        public string DescriptionPrefix = string.Empty;
        public string DescriptionDamageName = string.Empty;
        public string DescriptionConditions = string.Empty;
        public string DescriptionOfEffects = string.Empty;
        public string DescriptionAddedNoteForPlayers = string.Empty;

        #endregion

        #region Internal
        public class OffenseTier
        {
            public string Name;
            public FInt AbilityMultiplier = FInt.Zero;
        }
        #endregion

        /// <summary>
        /// Linear scan with a case-insensitive invariant-culture match, so "Heavy" finds "heavy".
        /// If two tiers share a name, the first one wins; an unknown name returns null.
        /// </summary>
        public OffenseTier GetOffenseTierByName( string name )
        {
            for ( int i = 0; i < OffenseTiers.Count; i++ )
            {
                OffenseTier tier = OffenseTiers[ i ];
                if ( !tier.Name.Equals( name, StringComparison.InvariantCultureIgnoreCase ) )
                    continue;
                return tier;
            }
            return null;
        }
    }
}
