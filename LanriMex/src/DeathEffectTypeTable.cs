/*
 * Reads each DeathEffectType row from XML. It first fills the scalar and description fields, then
 * loads the implementation named by the DLL and type fields, then appends one OffenseTier per
 * "offense_tier" child. A single static Instance holds the table.
 */
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    public class DeathEffectTypeTable : ZenmevelDynamicTable<DeathEffectType>
    {
        public static readonly DeathEffectTypeTable Instance = new DeathEffectTypeTable();

        public DeathEffectTypeTable() : base( "DeathEffectType", ZenmevelDynamicTableType.GameLogic, true, false ) { }

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, DeathEffectType TypeDataObject )
        {
            // The required flag is true only when a full record is being read, so a partial record
            // may leave any of these keys out and keep the values already held.
            Data.Fill( "scale", ref TypeDataObject.Scale, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "description_prefix", ref TypeDataObject.DescriptionPrefix, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "description_damage_name", ref TypeDataObject.DescriptionDamageName, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "description_conditions", ref TypeDataObject.DescriptionConditions, false );
            Data.Fill( "description_of_effects", ref TypeDataObject.DescriptionOfEffects, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "description_added_note_for_player", ref TypeDataObject.DescriptionAddedNoteForPlayers, false );

            // This must come after the dll_name and type_name fills above, so that the lookup uses
            // this record's values rather than the empty defaults.
            TypeDataObject.Implementation = ZenmevelExternalTypeManager.LoadType<IDeathEffectImplementation>( TypeDataObject.DllName, string.Empty, TypeDataObject.TypeName );

            List<ZenmevelXMLElement> offenses = Data.GetChildrenOfType( "offense_tier" );
            for ( int i = 0; i < offenses.Count; i++ )
            {
                ZenmevelXMLElement offense = offenses[ i ];
                DeathEffectType.OffenseTier tier = new DeathEffectType.OffenseTier();
                // The tier is added before its fields are filled, which works because the list
                // holds a reference to the same object that the next two fills change. Each
                // processed element appends a new tier, and nothing here clears earlier ones.
                TypeDataObject.OffenseTiers.Add( tier );
                offense.Fill( "name", ref tier.Name, true );
                offense.Fill( "ability_multiplier", ref tier.AbilityMultiplier, false );
            }

            return DelReturn.Continue;
        }
    }
}
