/*
 * Describes one per-faction custom setting, and SettingType decides where its choices come from.
 * The choices can be a plain string list, every visible row of a related table, or a fixed subset
 * of rows. SpecialFactionData.DoPostAllLoadingFinalLinkingLogic resolves RelatedTableString into
 * RelatedTable or RelatedTableSubset. That step has to run before GetOptions, or the table-based
 * types return null. GetOptions builds (internal name, display name, tooltip) tuples once and
 * caches them. GetDefaultOption and GetDefaultValueOfWhateverSort turn the defaults into the
 * string the rest of the code stores.
 */
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    public class DataForFaction_CustomFieldDefinition
    {
		public string InternalName = string.Empty;
		public string DisplayName = string.Empty;
		/// <summary>
		/// Read only by GetOptions for CustomDropdownArbitraryOptions, and filled through
		/// SetArbitraryOptions.
		/// </summary>
		private readonly List<string> Options = new List<string>(); //deliberately not public
		public ZenmevelDynamicTableBase RelatedTable = null; //set up after loading from RelatedTableString, if that is filled out in XML
		public string RelatedTableString = null;  //The name of the surrogate table surrounding the core table you want, or just the the core table. This is what is actually set in XML
        /// <summary>
        /// Filled during linking, and only for CustomDropdownCoreTableSubset.
        /// </summary>
        public List<ZenmevelDynamicTableRow> RelatedTableSubset;
        /// <summary>
        /// Internal names copied from RelatedTableSubset during linking, in the same order.
        /// GetOptions only checks that the list is not null.
        /// </summary>
        public List<string> RelatedTableSubsetNames;
        /// <summary>
        /// Empty means "no explicit default": GetDefaultOption then derives one from the table or
        /// the options.
        /// </summary>
        public string DefaultOption = string.Empty;
        public DataForFaction_SettingType SettingType = DataForFaction_SettingType.None;
		public int SortGroup = 0;
		/// <summary>
		/// Also holds the BoolToggle default as 1 or 0.
		/// </summary>
		public int DefaultIntValue = 0;
		public int MinIntValue = 0;
        public int MaxIntValue = 0;
		public string Description = string.Empty;
		/// <summary>
		/// Stays null until the first GetOptions call that succeeds. It is never cleared, so later
		/// changes to Options or to the related table do not show up.
		/// </summary>
		private List<RefThreeTuple<string,string,string>> cachedOptions = null;

        /// <summary>
        /// Returns the cached list when there is one. Otherwise it builds the list for the dropdown
        /// types. It returns null for the other types, or when linking has not set the needed
        /// table, and leaves the cache empty in those cases so a later call can retry.
        /// </summary>
        public List<RefThreeTuple<string,string,string>> GetOptions()
        {
			if ( cachedOptions != null ) return cachedOptions;
            switch ( this.SettingType )
            {
                case DataForFaction_SettingType.CustomDropdownArbitraryOptions:
                    cachedOptions = new List<RefThreeTuple<string, string, string>>();
                    for ( int i = 0; i < Options.Count; i++ )
                    {
                        // Arbitrary options use the same string as value and label, with no
                        // tooltip.
                        cachedOptions.Add( RefThreeTuple<string, string, string>.Create( Options[i], Options[i], string.Empty ) );
                    }
                    break;
                case DataForFaction_SettingType.CustomDropdownSurrogateTable:
                case DataForFaction_SettingType.CustomDropdownCoreTable:
                case DataForFaction_SettingType.TeamColorPopup_BorderOnly:
					// Returns before the cache is created, so a call made after linking still
					// builds the list.
					if ( this.RelatedTable == null )
					{
						ZenmevelDebugging.ZenmevelDebugLog( "Null RelatedTable on " + this.InternalName + "'", Verbosity.DoNotShow );
						return null;
					}
                    cachedOptions = new List<RefThreeTuple<string, string, string>>();
                    for ( int i = 0; i < RelatedTable.RowInternalNames.Count; i++ )
                    {
                        string darkPlaceThatsAlsoTheTableForType = RelatedTable.RowInternalNames[i];
                        string option = darkPlaceThatsAlsoTheTableForType;
                        string tooltip = string.Empty;
                        // When no row is found, the raw internal name is used as the label and the
                        // entry is still listed.
                        ZenmevelDynamicTableRow row = RelatedTable.BaseGetRowByInternalName( darkPlaceThatsAlsoTheTableForType );
                        if ( row != null )
                        {
                            option = row.GetDisplayName();
                            tooltip = row.GetTooltipString();
                        }
						// Hidden rows are left out, but a name with no row behind it is kept.
						if ( row == null || !row.IsHidden )
							cachedOptions.Add( RefThreeTuple<string, string, string>.Create( darkPlaceThatsAlsoTheTableForType, option, tooltip ) );
                    }
                    break;
                case DataForFaction_SettingType.CustomDropdownCoreTableSubset:
					if ( this.RelatedTableSubset == null )
					{
						ZenmevelDebugging.ZenmevelDebugLog( "Null RelatedTableSubset on " + this.InternalName + "'", Verbosity.DoNotShow );
						return null;
					}
					if ( this.RelatedTableSubsetNames == null )
					{
						ZenmevelDebugging.ZenmevelDebugLog( "Null RelatedTableSubsetNames on " + this.InternalName + "'", Verbosity.DoNotShow );
						return null;
					}
					cachedOptions = new List<RefThreeTuple<string, string, string>>();
					// Subset rows are added without any IsHidden check, unlike the table case
					// above.
					for ( int i = 0; i < RelatedTableSubset.Count; i++ )
					{
                        ZenmevelDynamicTableRow row = RelatedTableSubset[i];
						string darkPlaceThatsAlsoTheTableForType = row.InternalName;
						string option = row.GetDisplayName();
                        string tooltip = row.GetTooltipString();
						cachedOptions.Add( RefThreeTuple<string, string, string>.Create( darkPlaceThatsAlsoTheTableForType, option, tooltip ) );
					}
                    break;
                // The int and bool types take this path every call, since nothing is cached for
                // them.
                default: return null; //nothing to cache for the others
            }

            return cachedOptions;
        }

        /// <summary>
        /// Clears and then copies the entries, so later edits to the caller's list have no effect.
        /// A list already cached by GetOptions is not rebuilt.
        /// </summary>
        public void SetArbitraryOptions( List<string> options )
        {
            Options.Clear();
            Options.AddRange( options );
        }

		/// <summary>
		/// Gives the default as the string form each type stores. For example, a BoolToggle with
		/// DefaultIntValue 1 yields "true", while GetDefaultOption would yield "1". Int types yield
		/// the number as text, and all other types use GetDefaultOption.
		/// </summary>
		public string GetDefaultValueOfWhateverSort()
		{
			switch (SettingType)
			{
				case DataForFaction_SettingType.CustomDropdownArbitraryOptions:
				case DataForFaction_SettingType.CustomDropdownSurrogateTable:
				case DataForFaction_SettingType.CustomDropdownCoreTable:
				case DataForFaction_SettingType.CustomDropdownCoreTableSubset:
				case DataForFaction_SettingType.TeamColorPopup_BorderOnly:
					return GetDefaultOption();
				case DataForFaction_SettingType.IntSlider:
				case DataForFaction_SettingType.IntTextbox:
					return this.DefaultIntValue.ToString();
				case DataForFaction_SettingType.BoolToggle:
					return this.DefaultIntValue > 0 ? "true" : "false";
			}
			// Reached by None and any type not listed above.
			return GetDefaultOption();
		}

        /// <summary>
        /// Picks the first source that applies, in this order: the number text for the int and bool
        /// types, then an explicit DefaultOption, then the related table's BaseDefaultRow name,
        /// then the first option's internal name, and finally an empty string. For example,
        /// arbitrary options ["Low","High"] with no default_option give "Low".
        /// </summary>
        public string GetDefaultOption()
        {
            switch ( this.SettingType )
            {
				case DataForFaction_SettingType.IntSlider:
				case DataForFaction_SettingType.IntTextbox:
				case DataForFaction_SettingType.BoolToggle:
					return DefaultIntValue.ToString();
            }
            if ( this.DefaultOption.Length > 0 )
                return this.DefaultOption;
            switch ( this.SettingType )
            {
                case DataForFaction_SettingType.CustomDropdownSurrogateTable:
                case DataForFaction_SettingType.CustomDropdownCoreTable:
                case DataForFaction_SettingType.TeamColorPopup_BorderOnly:
					// Returns null rather than an empty string when linking has not set the table.
					if ( this.RelatedTable == null )
					{
						ZenmevelDebugging.ZenmevelDebugLog( "Null RelatedTable on " + this.InternalName + "'", Verbosity.DoNotShow );
						return null;
					}
					ZenmevelDynamicTableRow baseDefaultRow = this.RelatedTable.BaseDefaultRow;
                    if ( baseDefaultRow != null )
                        return baseDefaultRow.InternalName;
                    // A table with no default row falls through to the first listed option.
                    break;
                case DataForFaction_SettingType.CustomDropdownCoreTableSubset:
                    //no default row here
                    break;
            }
            List<RefThreeTuple<string,string,string>> options = GetOptions();
            if ( options != null && options.Count > 0 )
                return options[0].FirstItem;
            return string.Empty;
        }

        /// <summary>
        /// Passing an empty string brings back the derived default, because GetDefaultOption only
        /// uses DefaultOption when it is non-empty.
        /// </summary>
        public void SetArbitraryDefaultOption( string DefaultOption )
        {
            this.DefaultOption = DefaultOption;
        }
    }
}
