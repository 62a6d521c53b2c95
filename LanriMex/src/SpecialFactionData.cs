/*
 * One table row describing a kind of special faction. It holds where its implementation type is
 * loaded from, its default team colors, its behaviour flags and its custom setting definitions.
 * SpecialFactionDataTable parses the row. After initialization the table calls SortCustomFields.
 * Once every table is loaded, it calls DoPostAllLoadingFinalLinkingLogic, which resolves each
 * field's related table name; the fields' GetOptions depends on that step.
 */
using System;
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
	public class SpecialFactionData : ZenmevelDynamicTableRow
	{
		public FactionType Type;
		/// <summary>
		/// Filled lazily by GetDefaultImplementationForLobbyOnly and then reused.
		/// </summary>
		private ISpecialFactionImplementation defaultImplementationForLobbyOnly = null;
		/// <summary>
		/// Loads a new instance on every call, with no check on DllName or TypeName.
		/// </summary>
		public ISpecialFactionImplementation CreateImplementationForFaction()
		{
			return ZenmevelExternalTypeManager.LoadType<ISpecialFactionImplementation>( DllName, string.Empty, TypeName );
		}
		/// <summary>
		/// Returns null without trying a load when either name is empty. A load that returns null
		/// is not cached, so the next call tries again.
		/// </summary>
		public ISpecialFactionImplementation GetDefaultImplementationForLobbyOnly()
		{
			if ( defaultImplementationForLobbyOnly != null )
				return defaultImplementationForLobbyOnly;
			if ( DllName == null || DllName.Length == 0 || TypeName == null || TypeName.Length == 0 )
				return null;
			defaultImplementationForLobbyOnly = CreateImplementationForFaction();
			return defaultImplementationForLobbyOnly;
		}
		public string DllName = string.Empty;
        public string TypeName = string.Empty;
		public bool MustBeAtMostOne = false;
		public bool ShouldNotBeShown = false;
		public bool AutoAddOneOfFactionIfMissingOnSaveLoad = false;
		public TeamColorDefinition DefaultTeamCenterColor;
		public TeamColorDefinition DefaultTeamBorderColor;
		/// <summary>
		/// Extra colors after the default one; parsing fills these only when their attribute is
		/// present.
		/// </summary>
		public List<TeamColorDefinition> TeamCenterColorsBeyondTheFirst = new List<TeamColorDefinition>();
		public List<TeamColorDefinition> TeamBorderColorsBeyondTheFirst = new List<TeamColorDefinition>();
		public string Description = string.Empty;
		/// <summary>
		/// Kept in the order SortCustomFields sets after initialization.
		/// </summary>
		public readonly List<DataForFaction_CustomFieldDefinition> CustomFields = new List<DataForFaction_CustomFieldDefinition>();
		public bool CanBeTargetedByAnnoyedNonHumanUnits = false;
		public bool IsAllowedToBuyFromZenithTrader = false;
		public bool AICanSendWavesAgainstThis = true;
		public bool TakesOnCenterColorOfThePrecedingAIFaction = false;
		public bool TakesOnCurrentGeneralMarkLevelOfTheAIFactions = false;
		public bool CountsAsPartOfPlayerStrengthAtPlanetForCounterattackBlocking = false;
		public bool TakesOnColorOfTheFirstAIFaction = false;
		public FleetDesignTemplate DefaultInitialFleet;
		public bool PlayerDiscoverable = false;
		public int SortGroup = 0;
		public bool AlliedToAIByDefault = false;
		public bool AIDoesNotGenerateThreatAgainstThisFaction = false;
		public bool AIThreatAgainstThisFactionGoesBackToGuarding = false;

        internal void SortCustomFields()
        {
			// Skips the sort for an empty list.
			if ( this.CustomFields.Count <= 0 )
				return;
			// Orders by SortGroup, then by DisplayName using string.CompareTo, which is
			// culture-sensitive. For example, fields in groups 5 and 1000 put the group 5 field
			// first. List.Sort is not stable, so fields with equal group and name can swap places.
			this.CustomFields.Sort( delegate(DataForFaction_CustomFieldDefinition Left, DataForFaction_CustomFieldDefinition Right)
			{
				int comp = Left.SortGroup.CompareTo( Right.SortGroup );
				if ( comp != 0 ) return comp;
				return Left.DisplayName.CompareTo( Right.DisplayName );
			} );
        }

        internal void DoPostAllLoadingFinalLinkingLogic()
        {
            foreach ( DataForFaction_CustomFieldDefinition CFD in CustomFields )
            {
                // Fields with no related table name are skipped, including every
                // arbitrary-options, int and bool field.
                if ( CFD.RelatedTableString != null && CFD.RelatedTableString.Length > 0 )
                {
                    switch ( CFD.SettingType )
                    {
                        case DataForFaction_SettingType.CustomDropdownSurrogateTable:
                            // Surrogate tables are looked up by name in SurrogateTableTable. The
                            // field then takes the table object that surrogate wraps.
                            SurrogateTable subTable = SurrogateTableTable.Instance.GetRowByName( CFD.RelatedTableString, false, null );
                            if ( subTable == null ) ZenmevelDebugging.ZenmevelDebugLog( "Error: unknown surrogate table '" + CFD.RelatedTableString + "'", Verbosity.DoNotShow );
                            else
                            {
                                CFD.RelatedTable = subTable.Table;
                                if ( CFD.RelatedTable == null )
                                {
                                    ZenmevelDebugging.ZenmevelDebugLog("Error: surrogate table '" + subTable.InternalName + "' has a null table object on it.", Verbosity.DoNotShow);
                                }
                            }
                            break;
                        case DataForFaction_SettingType.CustomDropdownCoreTable:
                        case DataForFaction_SettingType.TeamColorPopup_BorderOnly:
                            // Core tables and core subsets are looked up by name in static lookups
                            // on ZenmevelDynamicTableBase.
                            CFD.RelatedTable = ZenmevelDynamicTableBase.CoreTablesByName[ CFD.RelatedTableString ];
                            if ( CFD.RelatedTable == null )
                                ZenmevelDebugging.ZenmevelDebugLog( "Error: RelatedTable is null on field '" + CFD.InternalName + "' for faction type '" + this.InternalName + "' when asked for table '" + CFD.RelatedTableString + "'", Verbosity.DoNotShow );
                            break;
                        case DataForFaction_SettingType.CustomDropdownCoreTableSubset:
                            CFD.RelatedTableSubset = ZenmevelDynamicTableBase.CoreTableSubsetsByName[ CFD.RelatedTableString ];
                            if ( CFD.RelatedTableSubset == null )
                            {
                                ZenmevelDebugging.ZenmevelDebugLog( "Error: RelatedTableSubset is null on field '" + CFD.InternalName + "' for faction type '" + this.InternalName + "' when asked for table subset '" + CFD.RelatedTableString + "'", Verbosity.DoNotShow );
                            }
                            else
                            {
                                // Builds a name list parallel to the subset, in the same order.
                                CFD.RelatedTableSubsetNames = new List<string>( CFD.RelatedTableSubset.Count );
                                for ( int i = 0; i < CFD.RelatedTableSubset.Count; i++ )
                                    CFD.RelatedTableSubsetNames.Add( CFD.RelatedTableSubset[i].InternalName );
                            }
                            break;
                        default:
                            // Logs when a related table name is set on a type that has no table to
                            // link.
                            ZenmevelDebugging.ZenmevelDebugLog( "DoPostAllLoadingFinalLinkingLogic Error: RelatedTable has no way of being set for type '" + CFD.SettingType + "'.", Verbosity.DoNotShow );
                            break;
                    }
                }
            }
        }
    }
}
