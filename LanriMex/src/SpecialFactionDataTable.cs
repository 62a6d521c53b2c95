/*
 * Parses SpecialFaction XML rows into SpecialFactionData. The core attributes are marked required
 * only when ZenmevelXML.ReadingPartialRecord is false. Each custom_field child becomes a new field
 * definition, and the attributes read for it depend on its setting_type. After initialization,
 * DoPostInitializationLogic sorts every row's fields. Other code must call
 * DoPostAllLoadingFinalLinkingLogic once all tables are loaded, so that dropdown fields can reach
 * their related tables.
 */
using System;
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
	public class SpecialFactionDataTable : ZenmevelDynamicTable<SpecialFactionData>
	{
		public static readonly SpecialFactionDataTable Instance = new SpecialFactionDataTable();

		public SpecialFactionDataTable() : base("SpecialFaction", ZenmevelDynamicTableType.CoreGameOnly, true, false)
		{
		}

		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, SpecialFactionData TypeDataObject )
		{
			// These two names feed CreateImplementationForFaction. An empty value makes
			// GetDefaultImplementationForLobbyOnly return null.
			Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );
			Data.FillEnum<FactionType>( "type", ref TypeDataObject.Type, false );
			Data.Fill( "must_be_at_most_one", ref TypeDataObject.MustBeAtMostOne, false );
			Data.Fill( "auto_add_one_of_faction_if_missing_on_save_load", ref TypeDataObject.AutoAddOneOfFactionIfMissingOnSaveLoad, false );
			Data.Fill( "should_not_be_shown", ref TypeDataObject.ShouldNotBeShown, false );
			// Colors are resolved as rows of TeamColorDefinitionTable.
			Data.Fill( "team_center_color", TeamColorDefinitionTable.Instance, ref TypeDataObject.DefaultTeamCenterColor, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "team_border_color", TeamColorDefinitionTable.Instance, ref TypeDataObject.DefaultTeamBorderColor, !ZenmevelXML.ReadingPartialRecord );
			// The check skips FillList entirely when the attribute is absent.
			if ( Data.HasAttribute( "team_center_colors_beyond_the_first" ) )
				Data.FillList( "team_center_colors_beyond_the_first", TeamColorDefinitionTable.Instance, TypeDataObject.TeamCenterColorsBeyondTheFirst, false, true );
			if ( Data.HasAttribute( "team_border_colors_beyond_the_first" ) )
				Data.FillList( "team_border_colors_beyond_the_first", TeamColorDefinitionTable.Instance, TypeDataObject.TeamBorderColorsBeyondTheFirst, false, true );
			Data.Fill( "description", ref TypeDataObject.Description, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "can_be_targeted_by_annoyed_non_human_units", ref TypeDataObject.CanBeTargetedByAnnoyedNonHumanUnits, false );
			Data.Fill( "takes_on_color_of_the_first_ai_faction", ref TypeDataObject.TakesOnColorOfTheFirstAIFaction, false );
			Data.Fill( "takes_on_center_color_of_the_preceding_ai_faction", ref TypeDataObject.TakesOnCenterColorOfThePrecedingAIFaction, false );
			Data.Fill( "takes_on_current_general_mark_level_of_the_ai_factions", ref TypeDataObject.TakesOnCurrentGeneralMarkLevelOfTheAIFactions, false );
			Data.Fill( "is_allowed_to_buy_from_zenith_trader", ref TypeDataObject.IsAllowedToBuyFromZenithTrader, false );
			Data.Fill( "player_discoverable", ref TypeDataObject.PlayerDiscoverable, false );
			Data.Fill( "allied_to_ai_by_default", ref TypeDataObject.AlliedToAIByDefault, false );
			Data.Fill( "ai_does_not_generate_threat_against", ref TypeDataObject.AIDoesNotGenerateThreatAgainstThisFaction, false );
			Data.Fill( "ai_threat_against_this_faction_goes_back_to_guarding", ref TypeDataObject.AIThreatAgainstThisFactionGoesBackToGuarding, false );
			Data.Fill( "ai_can_send_waves_against_this", ref TypeDataObject.AICanSendWavesAgainstThis, false );
			Data.Fill( "counts_as_part_of_player_strength_at_planet_for_counterattack_blocking", ref TypeDataObject.CountsAsPartOfPlayerStrengthAtPlanetForCounterattackBlocking, false );
			Data.Fill( "sort_group", ref TypeDataObject.SortGroup, false );
			// Each element is appended to CustomFields and nothing is cleared first, so parsing
			// the same row again adds its fields a second time.
			List<ZenmevelXMLElement> allCustomFields = Data.GetChildrenOfType( "custom_field");
			for ( int i = 0; i < allCustomFields.Count; i++ )
			{
				ZenmevelXMLElement thisElement = allCustomFields[i];
				DataForFaction_CustomFieldDefinition CFD = new DataForFaction_CustomFieldDefinition();
				thisElement.Fill( "name", ref CFD.InternalName, !ZenmevelXML.ReadingPartialRecord );
				thisElement.Fill( "display_name", ref CFD.DisplayName, !ZenmevelXML.ReadingPartialRecord );
				thisElement.Fill( "sort_group", ref CFD.SortGroup, false );
				// A field whose setting type is left at None matches no case below and keeps only
				// its base attributes.
				thisElement.FillEnum( "setting_type", ref CFD.SettingType, !ZenmevelXML.ReadingPartialRecord );
				thisElement.Fill( "description", ref CFD.Description, false );
				switch ( CFD.SettingType )
				{
					case DataForFaction_SettingType.CustomDropdownArbitraryOptions:
						thisElement.Fill( "default_option", ref CFD.DefaultOption, !ZenmevelXML.ReadingPartialRecord );
						// Collected into a fresh list, then copied in by SetArbitraryOptions,
						// which replaces any earlier options.
						List<string> list = new List<string>();
						thisElement.FillList( "arbitrary_options", list, !ZenmevelXML.ReadingPartialRecord, true );
						CFD.SetArbitraryOptions( list );
						break;
					case DataForFaction_SettingType.CustomDropdownSurrogateTable:
						thisElement.Fill( "default_option", ref CFD.DefaultOption, !ZenmevelXML.ReadingPartialRecord );
						// Only the name is stored here; linking turns it into a table later.
						thisElement.Fill( "related_table", ref CFD.RelatedTableString, !ZenmevelXML.ReadingPartialRecord );
						break;
					case DataForFaction_SettingType.CustomDropdownCoreTable:
					case DataForFaction_SettingType.TeamColorPopup_BorderOnly:
					case DataForFaction_SettingType.CustomDropdownCoreTableSubset:
						thisElement.Fill( "default_option", ref CFD.DefaultOption, !ZenmevelXML.ReadingPartialRecord );
						thisElement.Fill( "related_table", ref CFD.RelatedTableString, !ZenmevelXML.ReadingPartialRecord );
						break;
					case DataForFaction_SettingType.BoolToggle:
						// With no default attribute, DefaultIntValue stays 0, which reads as
						// "false".
						if ( thisElement.HasAttribute( "default" ) )
						{
							bool boolValue = thisElement.GetBool( "default" );
							CFD.DefaultIntValue = boolValue ? 1 : 0;
						}
						break;
					case DataForFaction_SettingType.IntTextbox:
					case DataForFaction_SettingType.IntSlider:
						// Min and max are stored as read from the XML.
						thisElement.Fill( "default", ref CFD.DefaultIntValue, false );
						thisElement.Fill( "min", ref CFD.MinIntValue, false );
						thisElement.Fill( "max", ref CFD.MaxIntValue, false );
						break;
				}
				// A sort group of zero or below becomes 1000. For example, fields with groups 0
				// and 50 end up as 1000 and 50, so the group 50 field is listed first.
				if ( CFD.SortGroup <= 0 )
					CFD.SortGroup = 1000;
				TypeDataObject.CustomFields.Add( CFD );
			}
			// The same default of 1000 is applied to the faction's own sort group.
			if ( TypeDataObject.SortGroup <= 0 )
				TypeDataObject.SortGroup = 1000;
			return DelReturn.Continue;
		}

        /// <summary>
        /// Sorts the custom fields of every loaded row once initialization is done.
        /// </summary>
        public override void DoPostInitializationLogic()
        {
			for ( int i = 0; i < this.Rows.Count; i++ )
                this.Rows[i].SortCustomFields();
        }

        /// <summary>
        /// Runs linking row by row. It needs the surrogate and core tables to be loaded already.
        /// </summary>
        public void DoPostAllLoadingFinalLinkingLogic()
        {
            for ( int i = 0; i < this.Rows.Count; i++ )
                this.Rows[i].DoPostAllLoadingFinalLinkingLogic();
        }
		
        /// <summary>
        /// The index is a position in Rows, the same order the loops above walk.
        /// </summary>
        public SpecialFactionData GetRowByIndex( int index )
        {
            return this.Rows[index];
        }
	}
}
