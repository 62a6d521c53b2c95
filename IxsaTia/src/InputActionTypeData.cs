/*
 * Defines input actions and their key bindings, each made of up to three modifier keys and one
 * main key. Every action keeps three binding sets: defaults read from XML, the live binding, and a
 * temp copy that can be edited and later applied. The table reads each action, starts its live
 * keys at the defaults, registers an input alias under its internal name, loads a handler type for
 * actions that are not Custom, and indexes the action in static collections by name and category.
 * After all rows are read, it loads saved mappings from disk, writes them back, and only then sets
 * IsInitialized. Press and timing queries on an action all pass through to its alias.
 */
using IxsaTia;
using System;

namespace IxsaTia {
    public class InputActionTypeData : ZenmevelDynamicTableRow {
        public string Description = string.Empty;
        public string DllName = string.Empty;
        public string TypeName = string.Empty;
        public int RelatedInt1;
        public string RelatedString1 = string.Empty;
        public InputCheckType CheckType = InputCheckType.ButtonInitialDown;
        /// <summary>
        /// Set during loading only for check types other than Custom; it stays null for Custom
        /// actions.
        /// </summary>
        public IInputActionHandler Handler;
        public string Category = string.Empty;
        public ZenmevelInputCode KeyCode = ZenmevelInputCode.None;
        public ZenmevelInputCode Modifier1KeyCode = ZenmevelInputCode.None;
        public ZenmevelInputCode Modifier2KeyCode = ZenmevelInputCode.None;
        public ZenmevelInputCode Modifier3KeyCode = ZenmevelInputCode.None;
        /// <summary>
        /// Defaults from XML; the live codes above are copied from these when the row is read.
        /// </summary>
        public ZenmevelInputCode DefaultKeyCode = ZenmevelInputCode.None;
        public ZenmevelInputCode DefaultModifier1KeyCode = ZenmevelInputCode.None;
        public ZenmevelInputCode DefaultModifier2KeyCode = ZenmevelInputCode.None;
        public ZenmevelInputCode DefaultModifier3KeyCode = ZenmevelInputCode.None;
        /// <summary>
        /// Scratch binding filled by CopyCurrentValueToTemp and made live by
        /// CopyTempValueToCurrent; changing these alone does not change the alias.
        /// </summary>
        public ZenmevelInputCode TempKeyCode = ZenmevelInputCode.None;
        public ZenmevelInputCode TempModifier1KeyCode = ZenmevelInputCode.None;
        public ZenmevelInputCode TempModifier2KeyCode = ZenmevelInputCode.None;
        public ZenmevelInputCode TempModifier3KeyCode = ZenmevelInputCode.None;
        /// <summary>
        /// Created by InputManager.AddAlias while the row is read. Every query method below reads
        /// through it, so they rely on the row having been loaded by the table.
        /// </summary>
        public InputAlias RelatedAlias = null;
        public GameVersion DefaultShouldOverriddSavedIfOlderThanVersion;

        public InputActionTypeData() {
        }
        /// <summary>
        /// Copies only the four codes; the alias is left as it is because the temp set is not live.
        /// </summary>
        public void CopyCurrentValueToTemp() {
            TempModifier1KeyCode = Modifier1KeyCode;
            TempModifier2KeyCode = Modifier2KeyCode;
            TempModifier3KeyCode = Modifier3KeyCode;
            TempKeyCode = KeyCode;
        }
        /// <summary>
        /// Applies the temp set and, when an alias exists, relinks it so input follows the new
        /// keys. Unlike UpdateKeycodeValues, it relinks even when nothing changed.
        /// </summary>
        public void CopyTempValueToCurrent() {
            Modifier1KeyCode = TempModifier1KeyCode;
            Modifier2KeyCode = TempModifier2KeyCode;
            Modifier3KeyCode = TempModifier3KeyCode;
            KeyCode = TempKeyCode;
            if ( RelatedAlias != null ) RelatedAlias.SetOrResetInputControlLinks( KeyCode, Modifier1KeyCode, Modifier2KeyCode, Modifier3KeyCode );
        }
        public void UpdateKeycodeValues(ZenmevelInputCode K, ZenmevelInputCode M1, ZenmevelInputCode M2, ZenmevelInputCode M3) {
            // Returns early only when all four codes match, so the alias is relinked only on a
            // real change.
            if ( KeyCode == K && Modifier1KeyCode == M1 && Modifier2KeyCode == M2 && Modifier3KeyCode == M3 )
                return; //nothing changed.
            KeyCode = K;
            Modifier1KeyCode = M1;
            Modifier2KeyCode = M2;
            Modifier3KeyCode = M3;
            if (RelatedAlias != null) {
                RelatedAlias.SetOrResetInputControlLinks( K, M1, M2, M3 );
            }
        }
        /// <summary>
        /// Each query below passes straight to the alias, which holds the key state and timing for
        /// this binding.
        /// </summary>
        public float GetValue() {
            return RelatedAlias.GetValue();
        }
        public bool IsPressed() {
            return RelatedAlias.IsPressed();
        }
        public bool IsDoublePressed() {
            return RelatedAlias.IsDoublePressed();
        }
        public bool IsTriplePressed() {
            return RelatedAlias.IsTriplePressed();
        }
        public bool IsJustDoubleReleased() {
            return RelatedAlias.IsJustDoubleReleased();
        }
        public bool IsJustTripleReleased() {
            return RelatedAlias.IsJustTripleReleased();
        }
        public bool IsJustPressed() {
            return RelatedAlias.IsJustPressed();
        }
        public bool IsJustReleased() {
            return RelatedAlias.IsJustReleased();
        }
        public float PressedTime() {
            return RelatedAlias.PressedTime();
        }
        public float PressedElapsedTime() {
            return RelatedAlias.PressedElapsedTime();
        }
        public float ReleasedTime() {
            return RelatedAlias.ReleasedTime();
        }
        public float ReleasedElapsedTime() {
            return RelatedAlias.ReleasedElapsedTime();
        }
        /// <summary>
        /// Formatting lives on the table's shared instance, so the live and temp displays use the
        /// same key names.
        /// </summary>
        public string GetHumanReadableKeyCombo() {
            return InputActionTypeDataTable.Instance.GetHumanReadableKeyComboForAction( this );
        }
        public string GetTEMPHumanReadableKeyComboForAction() {
            return InputActionTypeDataTable.Instance.GetTEMPHumanReadableKeyComboForAction( this );
        }
    }
}

namespace IxsaTia {
    public class InputActionTypeDataTable : ZenmevelDynamicTable<InputActionTypeData> {
        public static readonly InputActionTypeDataTable Instance = new InputActionTypeDataTable();
        public InputActionTypeDataTable() : base( "InputAction", ZenmevelDynamicTableType.XMLDirectory, true, false ) {
        }

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, InputActionTypeData TypeDataObject ) {
            // Description, dll name, type name and category are demanded only when a full record
            // is read, since the flag is false while ZenmevelXML reports a partial record.
            Data.Fill( "description", ref TypeDataObject.Description, !ZenmevelXML.ReadingPartialRecord );
            // Check type is read first because it decides whether the dll and type names are read
            // at all.
            Data.FillEnum<InputCheckType>( "check_type", ref TypeDataObject.CheckType, false );
            if ( TypeDataObject.CheckType != InputCheckType.Custom ) { //only non-custom needs this
                Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
                Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );
            }
            Data.Fill( "category", ref TypeDataObject.Category, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill("related_int_1", ref TypeDataObject.RelatedInt1, false);
            Data.Fill("related_string_1", ref TypeDataObject.RelatedString1, false );
            Data.Fill<GameVersion>( "default_should_override_saved_if_older_than_version", GameVersionTable.Instance,
                ref TypeDataObject.DefaultShouldOverriddSavedIfOlderThanVersion, false );
            Data.FillEnum<ZenmevelInputCode>( "modifier_1", ref TypeDataObject.DefaultModifier1KeyCode, false );
            Data.FillEnum<ZenmevelInputCode>( "modifier_2", ref TypeDataObject.DefaultModifier2KeyCode, false );
            Data.FillEnum<ZenmevelInputCode>( "modifier_3", ref TypeDataObject.DefaultModifier3KeyCode, false );
            Data.FillEnum<ZenmevelInputCode>( "key", ref TypeDataObject.DefaultKeyCode, false );
            // Live bindings start as the defaults.
            TypeDataObject.Modifier1KeyCode = TypeDataObject.DefaultModifier1KeyCode;
            TypeDataObject.Modifier2KeyCode = TypeDataObject.DefaultModifier2KeyCode;
            TypeDataObject.Modifier3KeyCode = TypeDataObject.DefaultModifier3KeyCode;
            TypeDataObject.KeyCode = TypeDataObject.DefaultKeyCode;
            // The alias is keyed by the action's internal name and built from the live keys just
            // set.
            TypeDataObject.RelatedAlias = InputManager.AddAlias( TypeDataObject.InternalName, TypeDataObject.KeyCode, TypeDataObject.Modifier1KeyCode, TypeDataObject.Modifier2KeyCode, TypeDataObject.Modifier3KeyCode );
            if ( TypeDataObject.CheckType != InputCheckType.Custom ) { //only non-custom gets a reference to an IInputActionHandler
                // The handler type is looked up by the DLL name and type name read above, with an
                // empty string as the middle argument.
                TypeDataObject.Handler = ZenmevelExternalTypeManager.LoadType<IInputActionHandler>(
                    TypeDataObject.DllName,
                    string.Empty,
                    TypeDataObject.TypeName );
                ActionsNonCustom.Add( TypeDataObject );
            }
            // Dictionary.Add throws on a key already present, so a second action with the same
            // internal name fails here, while the lists above accept duplicates.
            ActionsByName.Add( TypeDataObject.InternalName, TypeDataObject );
            // A category's list is created on first use; two actions with category "Camera" end up
            // in one list, in load order.
            if ( !ActionsByCategory.ContainsKey( TypeDataObject.Category ) )
                ActionsByCategory[TypeDataObject.Category] = new System.Collections.Generic.List<InputActionTypeData>();
            ActionsByCategory[TypeDataObject.Category].Add( TypeDataObject );
            ActionsAll.Add( TypeDataObject );
            return DelReturn.Continue;
        }
        /// <summary>
        /// These indexes are static, so all table instances share them, and they are filled through
        /// NodeProcessor.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<InputActionTypeData>> ActionsByCategory = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<InputActionTypeData>>();
        private static System.Collections.Generic.Dictionary<string, InputActionTypeData> ActionsByName = new System.Collections.Generic.Dictionary<string, InputActionTypeData>();
        public static System.Collections.Generic.List<InputActionTypeData> ActionsAll = new System.Collections.Generic.List<InputActionTypeData>();
        public static System.Collections.Generic.List<InputActionTypeData> ActionsNonCustom = new System.Collections.Generic.List<InputActionTypeData>();
        /// <summary>
        /// Set true by DoPostInitializationLogic after saved mappings have been loaded and written
        /// back.
        /// </summary>
        public static bool IsInitialized = false;

        public void CopyCurrentValuesToTemp() {
            for (int i = 0; i < Rows.Count; i++) {
                InputActionTypeData At = Rows[i];
                At.CopyCurrentValueToTemp();
            }
        }
        public void CopyTempValuesToCurrent() {
            for (int i = 0; i < Rows.Count; i++) {
                InputActionTypeData At = Rows[i];
                At.CopyTempValueToCurrent();
            }
        }

        public static InputActionTypeData GetActionByName_FairlySlow( string Name ) {
            // Dictionary lookup by internal name; a missing name is logged as an error and gives
            // null.
            if ( ActionsByName.ContainsKey( Name ) )
                return ActionsByName[Name];
            ZenmevelDebugging.ZenmevelDebugLog( "Could not find InputActionTypeData by name '" + Name + "'", Verbosity.ShowAsError );
            return null;
        }
        public override void DoPostInitializationLogic() {
            // Saving right after loading writes back the mappings as they stand once the load has
            // run.
            ZenmevelInput.LoadInputMappingsFromDisk();
            ZenmevelInput.SaveInputMappingsToDisk();
            // Set last, so code that checks the flag runs only after the mappings are loaded.
            IsInitialized = true;
        }

        public string GetHumanReadableKeyComboForAction( string ActionInternalName ) {
            // An unknown name gives the text "(MissingAction: name)" instead of null.
            InputActionTypeData ActionData = (InputActionTypeData)GetRowByName( ActionInternalName, false );
            if ( ActionData == null )
                return "(MissingAction: " + ActionInternalName + ")";
            return GetHumanReadableKeyComboForAction( ActionData );
        }   
        public string GetHumanReadableKeyComboForAction(InputActionTypeData Action) {
            // Each modifier that is not None adds its name and "+", and then the main key is
            // added, so LeftControl with Alpha5 gives "Ctrl+5". The main key is added even when it
            // is None, so "(unbound)" appears only if every added name is empty.
            ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
            if ( Action == null )
                buffer.Add( "(missing action)" );
            else {
                if ( Action.Modifier1KeyCode != ZenmevelInputCode.None ) buffer.Add( GetHumanReadableStringForKeyCode( Action.Modifier1KeyCode ) ).Add( "+" );
                if ( Action.Modifier2KeyCode != ZenmevelInputCode.None ) buffer.Add( GetHumanReadableStringForKeyCode( Action.Modifier2KeyCode ) ).Add( "+" );
                if ( Action.Modifier3KeyCode != ZenmevelInputCode.None ) buffer.Add( GetHumanReadableStringForKeyCode( Action.Modifier3KeyCode ) ).Add( "+" );
                buffer.Add( GetHumanReadableStringForKeyCode( Action.KeyCode ) );
            }
            if ( buffer.GetLength() <= 0 )
                buffer.Add( "(unbound)" );
            return buffer.ToString();
        }
        public string GetTEMPHumanReadableKeyComboForAction(InputActionTypeData Action) {
            // Same format as above, but read from the temp set, to show a binding that is still
            // being edited.
            ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
            if ( Action == null )
                buffer.Add( "(missing action)" );
            else {
                if ( Action.TempModifier1KeyCode != ZenmevelInputCode.None ) buffer.Add( GetHumanReadableStringForKeyCode( Action.TempModifier1KeyCode ) ).Add( "+" );
                if ( Action.TempModifier2KeyCode != ZenmevelInputCode.None ) buffer.Add( GetHumanReadableStringForKeyCode( Action.TempModifier2KeyCode ) ).Add( "+" );
                if ( Action.TempModifier3KeyCode != ZenmevelInputCode.None ) buffer.Add( GetHumanReadableStringForKeyCode( Action.TempModifier3KeyCode ) ).Add( "+" );
                buffer.Add( GetHumanReadableStringForKeyCode( Action.TempKeyCode ) );
            }
            if ( buffer.GetLength() <= 0 )
                buffer.Add( "(unbound)" );
            return buffer.ToString();
        }

        /// <summary>
        /// Display-name cache, filled one code at a time on the first request for that code.
        /// </summary>
        private static System.Collections.Generic.Dictionary<ZenmevelInputCode, string> keyCodeNameLookup = new System.Collections.Generic.Dictionary<ZenmevelInputCode, string>();
        public static string GetHumanReadableStringForKeyCode( ZenmevelInputCode code ) {
            // The first request for a code computes its name and stores it; later requests read
            // the stored string.
            if ( !keyCodeNameLookup.ContainsKey( code ) ) {
                //a little bit of translation
                switch ( code ) {
                    // Plus, Equals and keypad plus share the label "Plus".
                    case ZenmevelInputCode.Plus:
                    case ZenmevelInputCode.Equals:
                    case ZenmevelInputCode.KeypadPlus:
                        keyCodeNameLookup[code] = "Plus";
                        break;
                    case ZenmevelInputCode.Minus:
                    case ZenmevelInputCode.KeypadMinus:
                        keyCodeNameLookup[code] = "Minus";
                        break;
                    case ZenmevelInputCode.LeftAlt:
                    case ZenmevelInputCode.RightAlt:
                        keyCodeNameLookup[code] = "Alt";
                        break;
                    case ZenmevelInputCode.RightControl:
                    case ZenmevelInputCode.LeftControl:
                        keyCodeNameLookup[code] = "Ctrl";
                        break;
                    case ZenmevelInputCode.RightShift:
                    case ZenmevelInputCode.LeftShift:
                        keyCodeNameLookup[code] = "Shift";
                        break;
                    // Top-row digits drop the "Alpha" prefix, so Alpha7 shows as "7".
                    case ZenmevelInputCode.Alpha0:
                    case ZenmevelInputCode.Alpha1:
                    case ZenmevelInputCode.Alpha2:
                    case ZenmevelInputCode.Alpha3:
                    case ZenmevelInputCode.Alpha4:
                    case ZenmevelInputCode.Alpha5:
                    case ZenmevelInputCode.Alpha6:
                    case ZenmevelInputCode.Alpha7:
                    case ZenmevelInputCode.Alpha8:
                    case ZenmevelInputCode.Alpha9:
                        keyCodeNameLookup[code] = code.ToString().Substring( "Alpha".Length );
                        break;
                    default:
                        // Every other code shows its enum name unchanged.
                        keyCodeNameLookup[code] = code.ToString();
                        break;
                }
            }
            return keyCodeNameLookup[code];
        }
    }
}
