/*
 * Holds galaxy settings read from XML. Each setting is a toggle, a slider or a dropdown, and a
 * dropdown's choices come from an inline list, a surrogate table or a core table. The table's
 * processor fills each row by its type, indexes it by internal name and keeps a visible list.
 * After loading, rows that name an assembly and a type get an optional implementation, and the
 * table marks itself initialized. The UI edits copies held in the TempValue fields:
 * CopyCurrentValuesToTemp fills them from a WorldSetup, and CopyTempValuesToCurrent queues a
 * gameplay command for each changed value rather than writing the setup. Static helpers read
 * values by setting name from the world's long-term or lobby setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using IxsaTia;

namespace LanriMex
{
    public class AIWar2GalaxySetting : ZenmevelDynamicTableRow
    {
        public AIWar2GalaxySettingType Type;
        /// <summary>
        /// Toggles, int sliders and float sliders all keep their default here; a bool default is
        /// stored as 1 or 0.
        /// </summary>
        public int DefaultIntValue;
        public int MinIntValue;
        public int MaxIntValue;
        /// <summary>
        /// This is the dropdown default, given as an option name; when it is empty,
        /// GetDefaultOption falls back to the related table's default row or to the first option.
        /// </summary>
        public string DefaultStringValue = string.Empty;
        public GameVersion DefaultShouldOverrideUserValueIfOlderThanVersion;
        public string Description = string.Empty;
        public string Category;
        public bool Deprecated = false;
        /// <summary>Determines whether a user can change this particular setting during actual gameplay.  Which, at this point,
        /// is used exclusively for reasons related to UI system faults, so only particular options should ever be allowed
        /// to be changed in game... but still, this is available at this point, and it might be easier in the future to add other things
        /// to it so whatever.</summary>
		public bool ChangeableDuringGameplay = false;
        /// <summary>
        /// This is set only for the two table-backed dropdown types, and its row internal names
        /// become the dropdown's options.
        /// </summary>
        public ZenmevelDynamicTableBase RelatedTable;
        /// <summary>
        /// These are the inline choices for CustomDropdownArbitraryOptions, replaced as a whole
        /// through SetArbitraryOptions.
        /// </summary>
        private readonly List<string> Options = new List<string>();

        public string DllName = string.Empty;
        public string TypeName = string.Empty;
        /// <summary>
        /// This stays null unless both DllName and TypeName are non-empty when the table's
        /// post-initialization runs.
        /// </summary>
        public IAIWar2GalaxySettingImplementation OptionalImplementation;

        public int TempValue_Int; //used by the ui layer only
        public string TempValue_String = String.Empty; //used by the ui layer only

        /// <summary>Will return the relevant string options for this type, or null if the type is simple</summary>
        public List<string> GetOptions()
        {
            // Arbitrary dropdowns hand back the row's own list rather than a copy, so a caller
            // that changes it changes the setting. Toggles and sliders fall through to null.
            switch ( this.Type )
            {
                case AIWar2GalaxySettingType.CustomDropdownArbitraryOptions:
                    return this.Options;
                case AIWar2GalaxySettingType.CustomDropdownSurrogateTable:
                case AIWar2GalaxySettingType.CustomDropdownCoreTable:
                    return this.RelatedTable.RowInternalNames;
            }
            return null;
        }
        public void SetArbitraryOptions( List<string> options )
        {
            // Clearing first makes this a replace: calling it with [a, b] and then with [c] leaves
            // only [c].
            this.Options.Clear();
            this.Options.AddRange( options );
        }
        /// <summary>This finds the default option for this setting.  It is usually DefaultStringValue, but falls back to other things when it is null.</summary>
        public string GetDefaultOption()
        {
            //if we are not explicitly given a default option, use the table's default row, or else the first option
            if ( this.DefaultStringValue.Length <= 0 )
            {
                // For example, a core-table dropdown with no default_option whose table has a
                // default row named "Normal" returns "Normal"; with no default row it returns the
                // table's first row name.
                switch ( this.Type )
                {
                    case AIWar2GalaxySettingType.CustomDropdownSurrogateTable:
                    case AIWar2GalaxySettingType.CustomDropdownCoreTable:
                        ZenmevelDynamicTableRow defaultRow = this.RelatedTable.BaseDefaultRow;
                        if ( defaultRow != null )
                            return defaultRow.InternalName;
                        break;
                }
                // Arbitrary dropdowns, and table dropdowns without a default row, reach this line
                // and take the first option.
                return this.GetOptions()[ 0 ];
            }
            return this.DefaultStringValue;
        }
        public void SetArbitraryDefaultOption( string DefaultOption )
        {
            this.DefaultStringValue = DefaultOption;
        }

        /// <summary>
        /// Only the value kind that matches the setting type is read; the other temp field keeps
        /// whatever it held.
        /// </summary>
        public void CopyCurrentValueToTemp( WorldSetup SetupToUse )
        {
            switch ( this.Type )
            {
                case AIWar2GalaxySettingType.BoolToggle:
                case AIWar2GalaxySettingType.FloatSlider:
                case AIWar2GalaxySettingType.IntSlider:
                    this.TempValue_Int = SetupToUse.GetIntBySetting( this );
                    return;
                case AIWar2GalaxySettingType.CustomDropdownArbitraryOptions:
                case AIWar2GalaxySettingType.CustomDropdownSurrogateTable:
                case AIWar2GalaxySettingType.CustomDropdownCoreTable:
                    this.TempValue_String = SetupToUse.GetStringBySetting( this );
                    return;
            }
        }
        public void CopyTempValueToCurrent( WorldSetup SetupToUse )
        {
            switch ( this.Type )
            {
                case AIWar2GalaxySettingType.BoolToggle:
                case AIWar2GalaxySettingType.FloatSlider:
                case AIWar2GalaxySettingType.IntSlider:
                    // An unchanged value sends nothing, so a UI pass over every setting only
                    // produces commands for the settings the user edited.
                    if ( this.TempValue_Int == SetupToUse.GetIntBySetting( this ) )
                        return;

                    // The change goes through the game command queue, keyed by the setting's
                    // internal name, instead of being written into SetupToUse here.
                    GameCommand command = GameCommand.Create( GameCommandTypeTable.CoreFunctions[ CoreFunction.DuringGameOnly_RequestGalaxySettingChanges ], GameCommandSource.IsLiterallyFromDirectClickOfLocalPlayer );
                    command.RelatedString = "AIWar2GalaxySettingChanged_Int";
                    command.RelatedString2 = this.InternalName;
                    // The new value travels in RelatedIntegers; the string variant below carries
                    // it in RelatedString3 instead.
                    command.RelatedIntegers.Add( this.TempValue_Int );
                    World_AIW2.Instance.QueueGameCommand( command, true );
                    return;
                case AIWar2GalaxySettingType.CustomDropdownArbitraryOptions:
                case AIWar2GalaxySettingType.CustomDropdownSurrogateTable:
                case AIWar2GalaxySettingType.CustomDropdownCoreTable:
                    if ( this.TempValue_String == SetupToUse.GetStringBySetting( this ) )
                        return;
                    GameCommand command2 = GameCommand.Create( GameCommandTypeTable.CoreFunctions[ CoreFunction.DuringGameOnly_RequestGalaxySettingChanges ], GameCommandSource.IsLiterallyFromDirectClickOfLocalPlayer );
                    command2.RelatedString = "AIWar2GalaxySettingChanged_String";
                    command2.RelatedString2 = this.InternalName;
                    command2.RelatedString3 = this.TempValue_String;
                    World_AIW2.Instance.QueueGameCommand( command2, true );
                    return;
            }
        }
    }

    public class AIWar2GalaxySettingTable : ZenmevelDynamicTable<AIWar2GalaxySetting>
    {
        public static readonly AIWar2GalaxySettingTable Instance = new AIWar2GalaxySettingTable();

        public bool SettingsValuesHaveBeenInitialized = false;

        public List<AIWar2GalaxySetting> VisibleRows = new List<AIWar2GalaxySetting>();

        public ZenmevelSparseLookup<string, AIWar2GalaxySetting> LookupByName = new ZenmevelSparseLookup<string, AIWar2GalaxySetting>();

        public AIWar2GalaxySettingTable() : base( "AIWar2GalaxySetting", ZenmevelDynamicTableType.Core, true, false )
        {
        }

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, AIWar2GalaxySetting TypeDataObject )
        {
            // Type is read first because both switches below use it to choose which attributes
            // apply.
            Data.FillEnum<AIWar2GalaxySettingType>( "type", ref TypeDataObject.Type, true );
            switch ( TypeDataObject.Type )
            {
                case AIWar2GalaxySettingType.BoolToggle:
                    // Without a default attribute, the bool default keeps its existing value,
                    // which is 0 for a new row.
                    if ( Data.HasAttribute( "default" ) )
                    {
                        bool value = Data.GetBool( "default" );
                        TypeDataObject.DefaultIntValue = value ? 1 : 0;
                    }
                    break;
                case AIWar2GalaxySettingType.FloatSlider:
                case AIWar2GalaxySettingType.IntSlider:
                    // Float sliders read the same integer default, min and max fields as int
                    // sliders.
                    Data.Fill( "default", ref TypeDataObject.DefaultIntValue, false );
                    Data.Fill( "min", ref TypeDataObject.MinIntValue, false );
                    Data.Fill( "max", ref TypeDataObject.MaxIntValue, false );
                    break;
            }
            Data.Fill( "default_should_override_user_value_if_older_than_version", GameVersionTable.Instance, ref TypeDataObject.DefaultShouldOverrideUserValueIfOlderThanVersion, false, null );
            Data.Fill( "description", ref TypeDataObject.Description, false );
            Data.Fill( "category", ref TypeDataObject.Category, false );
            Data.Fill( "deprecated", ref TypeDataObject.Deprecated, false );
            Data.Fill( "changeable_during_gameplay", ref TypeDataObject.ChangeableDuringGameplay, false );
            switch ( TypeDataObject.Type )
            {
                case AIWar2GalaxySettingType.CustomDropdownArbitraryOptions:
                    Data.Fill( "default_option", ref TypeDataObject.DefaultStringValue, !ZenmevelXML.ReadingPartialRecord );
                    // Options are gathered into a fresh list and then copied in, so reading the
                    // record again replaces the earlier choices instead of appending to them.
                    List<string> options = new List<string>();
                    Data.FillList( "arbitrary_options", options, !ZenmevelXML.ReadingPartialRecord, true );
                    TypeDataObject.SetArbitraryOptions( options );
                    break;
                case AIWar2GalaxySettingType.CustomDropdownSurrogateTable:
                    Data.Fill( "default_option", ref TypeDataObject.DefaultStringValue, !ZenmevelXML.ReadingPartialRecord );
                    SurrogateTable table = null;
                    Data.Fill( "related_table", SurrogateTableTable.Instance, ref table, !ZenmevelXML.ReadingPartialRecord, null );
                    // An unknown surrogate table is logged, and RelatedTable is left unchanged.
                    if ( table == null )
                        ZenmevelDebugging.ZenmevelDebugLog( "Error: unknown surrogate table '" + Data.GetString( "related_table" ) + "'", Verbosity.DoNotShow );
                    else
                        TypeDataObject.RelatedTable = table.Table;
                    break;
                case AIWar2GalaxySettingType.CustomDropdownCoreTable:
                    Data.Fill( "default_option", ref TypeDataObject.DefaultStringValue, !ZenmevelXML.ReadingPartialRecord );
                    string tableName = Data.GetString( "related_table" );
                    TypeDataObject.RelatedTable = ZenmevelDynamicTableBase.CoreTablesByName[ tableName ];
                    break;
            }

            // A later record with the same internal name amends the same row, which LookupByName
            // and VisibleRows each hold once.
            LookupByName[ TypeDataObject.InternalName ] = TypeDataObject;
            if ( !this.VisibleRows.Contains( TypeDataObject ) )
                this.VisibleRows.Add( TypeDataObject );

            //the rest of this is optional
            Data.Fill( "optional_dll_name", ref TypeDataObject.DllName, false );
            Data.Fill( "optional_type_name", ref TypeDataObject.TypeName, false );
            return DelReturn.Continue;
        }

        public void CopyCurrentValuesToTemp( WorldSetup SetupToUse )
        {
            // This iterates Rows rather than VisibleRows, so every loaded setting is copied.
            for ( int i = 0; i < this.Rows.Count; i++ )
            {
                AIWar2GalaxySetting setting = this.Rows[ i ];
                setting.CopyCurrentValueToTemp( SetupToUse );
            }
        }
        public void CopyTempValuesToCurrent( WorldSetup SetupToUse )
        {
            for ( int i = 0; i < this.Rows.Count; i++ )
            {
                AIWar2GalaxySetting setting = this.Rows[ i ];
                setting.CopyTempValueToCurrent( SetupToUse );
            }
        }

        public override void DoPostInitializationLogic()
        {
            for ( int i = 0; i < this.Rows.Count; i++ )
            { 
                AIWar2GalaxySetting setting = this.Rows[ i ];
                if ( setting == null )
                    continue;
                // Both names must be non-empty, so a row that has only one of them gets no
                // implementation.
                if ( setting.DllName != null &&
                     setting.DllName.Length > 0 &&
                     setting.TypeName != null &&
                     setting.TypeName.Length > 0 )
                    setting.OptionalImplementation = ZenmevelExternalTypeManager.LoadType<IAIWar2GalaxySettingImplementation>( setting.DllName, string.Empty, setting.TypeName );
            }
            // The flag is set after the loop, so it turns true only once each row has had its
            // chance to load an implementation.
            this.SettingsValuesHaveBeenInitialized = true;
        }

        /// <summary>
        /// An unknown name yields -1; otherwise the value comes from the world's long-term setup.
        /// </summary>
        public static int GetIsIntValueFromSettingByName_DuringGame( string Name )
        {
            AIWar2GalaxySetting setting = AIWar2GalaxySettingTable.Instance.GetRowByName( Name );
            if ( setting == null )
                return -1;
            return World_AIW2.Instance.SetupStoredLongTerm.GetIntBySetting( setting );
        }

        /// <summary>
        /// The stored string is parsed as a float, retrying with every "x" removed. "1.5" parses
        /// directly, "1.5x" becomes "1.5" on the second try, and an unparsable value or an unknown
        /// name gives -1. float.TryParse follows the current culture's number format.
        /// </summary>
        public static float GetFauxFloatValueFromSettingByName_DuringGame( string Name )
        {
            AIWar2GalaxySetting setting = AIWar2GalaxySettingTable.Instance.GetRowByName( Name );
            if ( setting == null )
                return -1;
            string value = World_AIW2.Instance.SetupStoredLongTerm.GetStringBySetting( setting );
            float floatValue = 0;
            if ( float.TryParse( value, out floatValue ) ) 
                return floatValue;
            value = value.Replace( "x", "" );
            if ( float.TryParse( value, out floatValue ) ) 
                return floatValue;
            return -1;
        }

        /// <summary>
        /// Parsing works as above, but an unknown name or unparsable text yields FInt.One, and a
        /// parsed float goes through FInt.CreateFromDoubleNonSim; "2x" gives the FInt made from 2.
        /// </summary>
        public static FInt GetFauxFIntValueFromSettingByName_DefaultOne_DuringGame( string Name )
        {
            AIWar2GalaxySetting setting = AIWar2GalaxySettingTable.Instance.GetRowByName( Name );
            if ( setting == null )
                return FInt.One;

            string value = World_AIW2.Instance.SetupStoredLongTerm.GetStringBySetting( setting );
            float floatValue = 0;
            if ( float.TryParse( value, out floatValue ) )
                return FInt.CreateFromDoubleNonSim( floatValue );
            value = value.Replace( "x", "" );
            if ( float.TryParse( value, out floatValue ) )
                return FInt.CreateFromDoubleNonSim( floatValue );
            return FInt.One;
        }

        /// <summary>
        /// Unknown names count as disabled. The _DuringGame variant reads SetupStoredLongTerm, and
        /// the _InLobby variant below reads SetupWorkingForLobbyOnly.
        /// </summary>
        public static bool GetIsBoolSettingEnabledByName_DuringGame( string Name )
        {
            AIWar2GalaxySetting setting = AIWar2GalaxySettingTable.Instance.GetRowByName( Name );
            if ( setting == null )
                return false;
            return World_AIW2.Instance.SetupStoredLongTerm.GetBoolBySetting( setting );
        }
        public static bool GetIsBoolSettingEnabledByName_InLobby( string Name )
        {
            AIWar2GalaxySetting setting = AIWar2GalaxySettingTable.Instance.GetRowByName( Name );
            if ( setting == null )
                return false;
            return World_AIW2.Instance.SetupWorkingForLobbyOnly.GetBoolBySetting( setting );
        }
    }
}
