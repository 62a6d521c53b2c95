/*
 * Runs the per-frame input pass and saves and loads player key bindings. CheckInput calls the
 * optional PreInput hook, updates InputManager, and refreshes input-field focus and mouse
 * readings. Then, unless the window lacks focus or a text field has focus, it fires the handler of
 * each non-custom action whose check type is met. Bindings are written as XML with one map element
 * per action and read back with a game-version check, and each recognised action is applied
 * through UpdateKeycodeValues.
 */
using IxsaTia;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityInput = UnityEngine.Input;
using TMPro;
using UnityEngine.EventSystems;

namespace IxsaTia
{
    public static class ZenmevelInput
    {
        public static bool IsOverridingGameInputBlocked = false;
        public static bool IsGeneralGameInputBlocked = false;
        /// <summary>
        /// Optional hook called at the very start of CheckInput, before InputManager updates.
        /// </summary>
        public static IPreInputHandler PreInput = null;

        /// <summary>
        /// Screen position and per-frame mouse axis deltas; these are refreshed only while
        /// Engine_Universal.HasFocus and otherwise keep their last values.
        /// </summary>
        public static float MouseScreenX;
        public static float MouseScreenY;
        public static float MouseScreenDeltaX;
        public static float MouseScreenDeltaY;

        #region IsInputFieldFocused
        /// <summary>
        /// Cached result of CalculateIsInputFieldFocused, refreshed on each CheckInput after
        /// InputManager.RunUpdate.
        /// </summary>
        public static bool IsInputFieldFocused = false;
        
        /// <summary>
        /// True when the current UI selection carries a TextMeshPro or legacy Unity input field, so
        /// that typing is not taken as game input.
        /// </summary>
        public static bool CalculateIsInputFieldFocused()
        {
            if (EventSystem.current.currentSelectedGameObject != null)
            {
                TMP_InputField tmpInput = EventSystem.current.currentSelectedGameObject.GetComponent<TMP_InputField>();
                if (tmpInput != null)
                    return true;
                else
                {
                    //old Unity UI InputField, in case we ever use one of those
                    InputField unityInput = EventSystem.current.currentSelectedGameObject.GetComponent<InputField>();
                    if (unityInput != null)
                        return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Combines all three block flags; the dispatch loop in CheckInput itself stops only on the
        /// general block and input-field focus.
        /// </summary>
        public static bool GetIsInputBlocked()
        {
            return IsGeneralGameInputBlocked || IsInputFieldFocused || IsOverridingGameInputBlocked;
        }
        
        /// <summary>
        /// Order matters here. The hook runs before input state is updated, and focus and mouse
        /// values are refreshed before the early return, so they stay current even while actions
        /// are suppressed.
        /// </summary>
        public static void CheckInput()
        {
            if (PreInput != null)
                PreInput.DoActionsJustBeforeInput();

            InputManager.RunUpdate();

            IsInputFieldFocused = CalculateIsInputFieldFocused();

            if (Engine_Universal.HasFocus)
            {
                MouseScreenX = UnityInput.mousePosition.x;
                MouseScreenY = UnityInput.mousePosition.y;
                MouseScreenDeltaX = UnityInput.GetAxis("Mouse X");
                MouseScreenDeltaY = UnityInput.GetAxis("Mouse Y");
            }

            // Recomputed on each call, so a loss of focus blocks input only until focus returns.
            IsGeneralGameInputBlocked = false;
            if (!Engine_Universal.HasFocus)
                IsGeneralGameInputBlocked = true;

            //if we're in any of those states, don't do things like process input, handle input actions, etc.
            if (IsGeneralGameInputBlocked || IsInputFieldFocused)
                return;

            // Only ActionsNonCustom are dispatched here, whereas serialization covers every row in
            // the table.
            List<InputActionTypeData> Actions = InputActionTypeDataTable.ActionsNonCustom;
            for(int i=0;i<Actions.Count;i++)
            {
                InputActionTypeData action = Actions[i];

                // Each case skips the action when its condition is not met; a CheckType not listed
                // here falls through to the handler on every call.
                switch (action.CheckType)
                {
                    case InputCheckType.ButtonInitialDown:
                        if (!action.IsJustPressed())
                            continue;
                        break;
                    case InputCheckType.ButtonHeldDown:
                        if (!action.IsPressed())
                            continue;
                        break;
                    case InputCheckType.ButtonUp:
                        if (!action.IsJustReleased())
                            continue;
                        break;
                    case InputCheckType.ButtonDoublePress:
                        if (!action.IsDoublePressed())
                            continue;
                        break;
                    case InputCheckType.ButtonTriplePress:
                        if (!action.IsTriplePressed())
                            continue;
                        break;
                }

                //if we've gotten to here, then we're in IsDown for some reason
                InnerHandleAction(action);
            }
        }

        /// <summary>
        /// Actions without a handler are ignored; the handler receives 0 and the action itself.
        /// </summary>
        private static void InnerHandleAction(InputActionTypeData action)
        {
            if (action == null)
                return;

            if (action.Handler == null)
                return;
            
            action.Handler.Handle(0, action);
        }
        
        /// <summary>
        /// Stores the serialized XML through ZenmevelPlayerData under FILENAME_WITHOUT_EXTENSION.
        /// </summary>
        public static void SaveInputMappingsToDisk()
        {
            string serialized = SerializeInputMappings();
            ZenmevelPlayerData.SavePlayerData(FILENAME_WITHOUT_EXTENSION, serialized);
        }

        /// <summary>
        /// Writes one self-closing map element per table row, using enum names from ToString so
        /// that DeserializeInputMappings can parse them back with FillEnum. Modifier attributes are
        /// omitted when None, so a row with only a first modifier yields just the bind, key and
        /// modifier_1 attributes.
        /// </summary>
        public static string SerializeInputMappings()
        {
            ZenmevelCharacterBuffer XMLBuilder = new ZenmevelCharacterBuffer();

            XMLBuilder.Add(@"<?xml version=""1.0"" encoding=""utf-8""?>");
            // The current version's InternalName is recorded so the loader can reject files from
            // unknown or too-old versions.
            XMLBuilder.Add(Environment.NewLine).Add(@"<root GameVersion=""" + GameVersionTable.Instance.CurrentVersion.InternalName + @""">");

            for (int i = 0; i < InputActionTypeDataTable.Instance.Rows.Count; i++)
            {
                InputActionTypeData thisRow = InputActionTypeDataTable.Instance.Rows[i];
                XMLBuilder.Add(Environment.NewLine).Add("\t").Add("<map");

                XMLBuilder.Add(@" bind=""").Add(thisRow.InternalName.ToString()).Add(@"""");
                XMLBuilder.Add(@" key=""").Add(thisRow.KeyCode.ToString()).Add(@"""");

                if (thisRow.Modifier1KeyCode != ZenmevelInputCode.None)
                   XMLBuilder.Add(@" modifier_1=""").Add(thisRow.Modifier1KeyCode.ToString()).Add(@"""");
                
                if (thisRow.Modifier2KeyCode != ZenmevelInputCode.None)
                    XMLBuilder.Add(@" modifier_2=""").Add(thisRow.Modifier2KeyCode.ToString()).Add(@"""");

                if (thisRow.Modifier3KeyCode != ZenmevelInputCode.None)
                    XMLBuilder.Add(@" modifier_3=""").Add(thisRow.Modifier3KeyCode.ToString()).Add(@"""");

                XMLBuilder.Add(" />");
            }

            XMLBuilder.Add(Environment.NewLine).Add("</root>");
            return XMLBuilder.ToString();
        }

        /// <summary>
        /// An empty save leaves the current bindings untouched, and a parse failure is logged and
        /// also leaves them untouched.
        /// </summary>
        public static void LoadInputMappingsFromDisk()
        {
            string serialized = ZenmevelPlayerData.LoadPlayerData(FILENAME_WITHOUT_EXTENSION);
            if (serialized.Length <= 0)
            {
                //we don't have an input mapping, which is fine -- skip it, leave the defaults
                return;
            }
            ZenmevelXMLElement XML;
            try
            {
                XML = ZenmevelXMLElement.GetFor(ZenmevelXML.ZenmevelParseRootElement(serialized));
            }
            catch (Exception e)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Error deserializing input mappings: \n" + e.ToString(), Verbosity.ShowAsError);
                return;
            }
            // The shared buffer is cleared and installed as the XML error log, so field errors
            // during this load are collected and then reported in one message.
            deserializationErrorBuffer.Clear();
            ZenmevelXML.CurrentErrorLog = deserializationErrorBuffer;
            DeserializeInputMappings(XML);
            // The null check is needed because DeserializeInputMappings sets CurrentErrorLog to
            // null when it rejects the file version.
            if (ZenmevelXML.CurrentErrorLog != null && !ZenmevelXML.CurrentErrorLog.GetIsEmpty())
            {
                ZenmevelDebugging.ZenmevelDebugLog("input mappings deserialization error log:\n" + ZenmevelXML.CurrentErrorLog.ToString(), Verbosity.ShowAsError);
            }
            // Removed afterwards so that later XML reads do not write into this buffer.
            ZenmevelXML.CurrentErrorLog = null;
        }

        /// <summary>
        /// Rejects the whole file when its GameVersion is unknown or flagged as too old for
        /// settings. Otherwise it applies each map element to the matching action, skipping empty
        /// or unknown bind names.
        /// </summary>
        public static void DeserializeInputMappings(ZenmevelXMLElement root)
        {
            #region Validate the GameVersion
            string Version = string.Empty;
            root.Fill("GameVersion", ref Version, true);

            GameVersion VersionOfThisFile = GameVersionTable.Instance.GetRowByName(Version, false, null);

            if (VersionOfThisFile == null)
            {
                //uhhh, this doesn't exist...that sucks!  This can happen if you were on some dev version of the game, or if they changed
                //the version of the game, since game version is stored as just raw text
                ZenmevelDebugging.ZenmevelDebugLog("You're trying to load a settings file from version " + Version + ", but you're only at version " + GameVersionTable.Instance.CurrentVersion.GetAsString() + ".  Sorry, no can do!", Verbosity.ShowAsError);
                ZenmevelXML.CurrentErrorLog = null;
                return;
            }
            else if (VersionOfThisFile.AmITooOldToBeValid_ForSettings)
            {
                ZenmevelDebugging.ZenmevelDebugLog("You're trying to load a settings file from version " + VersionOfThisFile.GetAsString() + ", which is too old.  Sorry about that!", Verbosity.ShowAsError);
                ZenmevelXML.CurrentErrorLog = null;
                return;
            }
            #endregion
            
            #region Read in the Input Mappings
            ZenmevelInputCode PrimaryID = ZenmevelInputCode.None;
            ZenmevelInputCode ModifierOne = ZenmevelInputCode.None;
            ZenmevelInputCode ModifierTwo = ZenmevelInputCode.None;
            ZenmevelInputCode ModifierThree = ZenmevelInputCode.None;

            List<ZenmevelXMLElement> mapChildren = root.GetChildrenOfType("map");
            for (int i = 0; i < mapChildren.Count; i++)
            {
                ZenmevelXMLElement mapChild = mapChildren[i];
                mapChild.SuppressUnreqeuestedCheckOnThisNode = true;

                string name = string.Empty;
                mapChild.Fill("bind", ref name, true);
                if (name.Length <= 0)
                    continue;

                InputActionTypeData forThis = InputActionTypeDataTable.Instance.GetRowByName(name, false, null);
                if (forThis == null)
                    continue; //if this is not a known action, just ignore it


                //clear out those three to defaults since the control may be unset
                PrimaryID = ZenmevelInputCode.None;
                ModifierOne = ZenmevelInputCode.None;
                ModifierTwo = ZenmevelInputCode.None;
                ModifierThree = ZenmevelInputCode.None;
                // Tags errors logged while reading this row with the action's InternalName.
                ZenmevelXML.CurrentErrorLog_OuterRowName = forThis.InternalName;

                mapChild.FillEnum("modifier_1", ref ModifierOne, false);
                mapChild.FillEnum("modifier_2", ref ModifierTwo, false);
                mapChild.FillEnum("modifier_3", ref ModifierThree, false);
                //and this one will be the most critical for them to set, so we specifically go after it last
                mapChild.FillEnum("key", ref PrimaryID, false);
                //wham bam done.  We do not use the Fill method to fill in the action type since that could give us false matches for the Name, Description, or FriendlyName fields.

                if(forThis.DefaultShouldOverriddSavedIfOlderThanVersion != null && VersionOfThisFile.GetLessThan(forThis.DefaultShouldOverriddSavedIfOlderThanVersion))
                    continue;

                // Reached only when the action has no override version or the file is not older
                // than it. An older file keeps the action's current binding, so a default changed
                // in a later version replaces bindings saved before that version.
                forThis.UpdateKeycodeValues(PrimaryID, ModifierOne, ModifierTwo, ModifierThree);
            }
            #endregion
        }

        /// <summary>
        /// Base name of the player data entry used for both save and load.
        /// </summary>
        private const string FILENAME_WITHOUT_EXTENSION = "inputmappings";
        /// <summary>
        /// Reused across loads and cleared at the start of each one.
        /// </summary>
        private static readonly ZenmevelCharacterBuffer deserializationErrorBuffer = new ZenmevelCharacterBuffer();
    }
}
