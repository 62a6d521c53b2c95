/*
 * Polls Unity input on each RunUpdate call into a shared static InputState holding one
 * InputControlState per ZenmevelInputCode. From each control's value it works out whether the
 * control is held, double pressed or triple pressed, and when it was last pressed and released.
 * AddAlias registers named aliases in both a dictionary and a list, and it only sets a flag. The
 * next RunUpdate rebuilds every alias's list of blocking aliases before polling. The FromDictSlow
 * methods find an alias by name and forward to it, and the mouse properties read the state array
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace IxsaTia
{
    public class InputManager {
        /// <summary>
        /// Measured in seconds against Time.time, from the start of the previous press to the start
        /// of the new one: a press at 10.0 followed by one at 10.4 is a double, but one at 10.6 is
        /// not.
        /// </summary>
        public static float DoublePressTime = 0.5f;
        /// <summary>
        /// Restarted on each RunUpdate, so mUpdateElapsedTicks holds the cost of the latest update
        /// only, in Stopwatch timer ticks rather than TimeSpan ticks. An update skipped by
        /// IgnoreAllInput leaves the old figure.
        /// </summary>
        private static Stopwatch mWatch = new Stopwatch();
        private static long mUpdateElapsedTicks = 0;
        public static long UpdateElapsedTicks { get { return mUpdateElapsedTicks; } }
        /// <summary>
        /// Holds one InputControlState per ZenmevelInputCode, indexed by the enum's integer value.
        /// </summary>
        internal static InputState mState = new InputState();

        #region Aliases
        /// <summary>
        /// The dictionary serves name lookups and the list gives DoAliasLinkages an index order.
        /// AddAlias adds every alias to both.
        /// </summary>
        private static Dictionary<string, InputAlias> dictAliases = new Dictionary<string, InputAlias>();
        private static List<InputAlias> listAliases = new List<InputAlias>();
        private static bool needsToLinkAliases = false;
        public static InputAlias AddAlias(string rName, ZenmevelInputCode rID) {
            // All three modifier slots are filled with ZenmevelInputCode.None.
            return AddAlias(rName, rID, ZenmevelInputCode.None, ZenmevelInputCode.None, ZenmevelInputCode.None);
        }
        public static InputAlias AddAlias(string rName, ZenmevelInputCode rPrimaryID, ZenmevelInputCode rModifierOneID, ZenmevelInputCode rModifierTwoID, ZenmevelInputCode rModifierThreeID) {
            // A repeated name logs an error and returns the alias already stored, so the codes
            // passed in this call are discarded.
            if (dictAliases.ContainsKey(rName)) {
                ZenmevelDebugging.ZenmevelDebugLog("Duplicate control alias name used: " + rName, Verbosity.ShowAsError);
                return dictAliases[rName];
            }
            InputAlias lAlias = new InputAlias(rName, rPrimaryID, rModifierOneID, rModifierTwoID, rModifierThreeID);
            dictAliases.Add(rName, lAlias);
            listAliases.Add(lAlias);
            // Blocking relations are not worked out here; they are rebuilt at the start of the
            // next RunUpdate.
            needsToLinkAliases = true;
            return lAlias;
        }
        #endregion

        public static float MouseX { get { return mState.Controls[(int)ZenmevelInputCode.MouseX].CurrentData.Value; } }
        public static float MouseY { get { return mState.Controls[(int)ZenmevelInputCode.MouseY].CurrentData.Value; } }
        /// <summary>
        /// The difference between this update's stored value and the previous update's, so 112
        /// after 100 gives 12. It depends on RunUpdate having run for both frames.
        /// </summary>
        public static float MouseXDelta { get { return mState.Controls[(int)ZenmevelInputCode.MouseX].CurrentData.Value - mState.Controls[(int)ZenmevelInputCode.MouseX].PreviousData.Value; } }
        public static float MouseYDelta { get { return mState.Controls[(int)ZenmevelInputCode.MouseY].CurrentData.Value - mState.Controls[(int)ZenmevelInputCode.MouseY].PreviousData.Value; } }
        public static float MouseAxisX { get { return mState.Controls[(int)ZenmevelInputCode.MouseAxisX].CurrentData.Value; } }
        public static float MouseAxisY { get { return mState.Controls[(int)ZenmevelInputCode.MouseAxisY].CurrentData.Value; } }

        public static InputAlias FromDictSlow_InputAlias(string rAlias) //slow lookup, do not call this in big runtime loops
        {
            // Each FromDictSlow method calls ContainsKey and then indexes, so a found name costs
            // two hash lookups. An unknown name logs an error and returns a default instead of
            // throwing.
            if (!dictAliases.ContainsKey(rAlias)) {
                ZenmevelDebugging.ZenmevelDebugLog("Calling FromDictSlow_InputAlias for button alias that does not exist: '" + rAlias + "'", Verbosity.ShowAsError);
                return null;
            }
            return dictAliases[rAlias];
        }
        public static float FromDictSlow_GetValue(string rAlias) //slow lookup, do not call this in big runtime loops
        {
            // An unknown name gives 0, which looks the same as a control at rest.
            if (!dictAliases.ContainsKey(rAlias)) {
                ZenmevelDebugging.ZenmevelDebugLog("Checking GetValue for button alias that does not exist: '" + rAlias + "'", Verbosity.ShowAsError);
                return 0;
            }
            InputAlias lAlias = dictAliases[rAlias];
            return lAlias.GetValue();
        }
        public static bool FromDictSlow_IsPressed(string rAlias) //slow lookup, do not call this in big runtime loops
        {
            if (!dictAliases.ContainsKey(rAlias)) {
                ZenmevelDebugging.ZenmevelDebugLog("Checking IsPressed for button alias that does not exist: '" + rAlias + "'", Verbosity.ShowAsError);
                return false;
            }
            InputAlias lAlias = dictAliases[rAlias];
            return lAlias.IsPressed();
        }
        public static bool FromDictSlow_IsDoublePressed(string rAlias) //slow lookup, do not call this in big runtime loops
        {
            if (!dictAliases.ContainsKey(rAlias)) {
                ZenmevelDebugging.ZenmevelDebugLog("Checking IsDoublePressed for button alias that does not exist: '" + rAlias + "'", Verbosity.ShowAsError);
                return false;
            }
            InputAlias lAlias = dictAliases[rAlias];
            return lAlias.IsDoublePressed();
        }
        public static bool FromDictSlow_IsTriplePressed(string rAlias) //slow lookup, do not call this in big runtime loops
        {
            if (!dictAliases.ContainsKey(rAlias)) {
                ZenmevelDebugging.ZenmevelDebugLog("Checking IsTriplePressed for button alias that does not exist: '" + rAlias + "'", Verbosity.ShowAsError);
                return false;
            }
            InputAlias lAlias = dictAliases[rAlias];
            return lAlias.IsTriplePressed();
        }
        public static bool FromDictSlow_IsJustDoubleReleased(string rAlias) //slow lookup, do not call this in big runtime loops
        {
            if (!dictAliases.ContainsKey(rAlias)) {
                ZenmevelDebugging.ZenmevelDebugLog("Checking IsJustDoubleReleased for button alias that does not exist: '" + rAlias + "'", Verbosity.ShowAsError);
                return false;
            }
            InputAlias lAlias = dictAliases[rAlias];
            return lAlias.IsJustDoubleReleased();
        }
        public static bool FromDictSlow_IsJustTripleReleased(string rAlias) //slow lookup, do not call this in big runtime loops
        {
            if (!dictAliases.ContainsKey(rAlias)) {
                ZenmevelDebugging.ZenmevelDebugLog("Checking IsJustTripleReleased for button alias that does not exist: '" + rAlias + "'", Verbosity.ShowAsError);
                return false;
            }
            InputAlias lAlias = dictAliases[rAlias];
            return lAlias.IsJustTripleReleased();
        }
        public static bool FromDictSlow_IsJustPressed(string rAlias) //slow lookup, do not call this in big runtime loops
        {
            if (!dictAliases.ContainsKey(rAlias)) {
                ZenmevelDebugging.ZenmevelDebugLog("Checking IsJustPressed for button alias that does not exist: '" + rAlias + "'", Verbosity.ShowAsError);
                return false;
            }
            InputAlias lAlias = dictAliases[rAlias];
            return lAlias.IsJustPressed();
        }
        public static bool FromDictSlow_IsJustReleased(string rAlias) //slow lookup, do not call this in big runtime loops
        {
            if (!dictAliases.ContainsKey(rAlias)) {
                ZenmevelDebugging.ZenmevelDebugLog("Checking IsJustReleased for button alias that does not exist: '" + rAlias + "'", Verbosity.ShowAsError);
                return false;
            }
            InputAlias lAlias = dictAliases[rAlias];
            return lAlias.IsJustReleased();
        }
        public static float FromDictSlow_PressedTime(string rAlias) //slow lookup, do not call this in big runtime loops
        {
            if (!dictAliases.ContainsKey(rAlias)) {
                ZenmevelDebugging.ZenmevelDebugLog("Checking PressedTime for button alias that does not exist: '" + rAlias + "'", Verbosity.ShowAsError);
                return 0;
            }
            InputAlias lAlias = dictAliases[rAlias];
            return lAlias.PressedTime();
        }
        public static float FromDictSlow_PressedElapsedTime(string rAlias) //slow lookup, do not call this in big runtime loops
        {
            if (!dictAliases.ContainsKey(rAlias)) {
                ZenmevelDebugging.ZenmevelDebugLog("Checking PressedElapsedTime for button alias that does not exist: '" + rAlias + "'", Verbosity.ShowAsError);
                return 0;
            }
            InputAlias lAlias = dictAliases[rAlias];
            return lAlias.PressedElapsedTime();
        }
        public static float FromDictSlow_ReleasedTime(string rAlias) //slow lookup, do not call this in big runtime loops
        {
            if (!dictAliases.ContainsKey(rAlias)) {
                ZenmevelDebugging.ZenmevelDebugLog("Checking ReleasedTime for button alias that does not exist: '" + rAlias + "'", Verbosity.ShowAsError);
                return 0;
            }
            InputAlias lAlias = dictAliases[rAlias];
            return lAlias.ReleasedTime();
        }
        public static float FromDictSlow_ReleasedElapsedTime(string rAlias) //slow lookup, do not call this in big runtime loops
        {
            if (!dictAliases.ContainsKey(rAlias)) {
                ZenmevelDebugging.ZenmevelDebugLog("Checking ReleasedElapsedTime for button alias that does not exist: '" + rAlias + "'", Verbosity.ShowAsError);
                return 0;
            }
            InputAlias lAlias = dictAliases[rAlias];
            return lAlias.ReleasedElapsedTime();
        }
        /// <summary>
        /// When true, RunUpdate returns before any swap or poll, so every control keeps the data
        /// from the last processed update.
        /// </summary>
        public static bool IgnoreAllInput = false;
        public static void RunUpdate() {
            if (IgnoreAllInput)
                return;
            mWatch.Reset(); mWatch.Start();
            // Linking comes before polling so the blocking lists already include aliases added
            // since the last update.
            if (needsToLinkAliases)
                DoAliasLinkages();

            // Read once per update, so every control's CheckValue sees the same anyKey flag and
            // every press in this update records the same cursor position.
            bool anyKey = UnityEngine.Input.anyKey;
            Vector3 mousePos = UnityEngine.Input.mousePosition; Vector2 mousePosV2 = new Vector2(mousePos.x, mousePos.y);
            // This bound equals the length InputState gave Controls, so every control is visited
            // on each update.
            for (int i = 0; i < EnumInput.Lookup.Length; i++) {
                InputControlState lState = mState.Controls[i];
                // The code below reads PreviousData as the last update's record and writes
                // CurrentData, so the swap must come before any of it.
                lState.SwapStates();

                InputControlStateData lCurrData = lState.CurrentData;
                InputControlStateData lPrevData = lState.PreviousData;

                lCurrData.Value = lState.CheckValue(anyKey);
                // Any non-zero value counts as pressed, so an axis slightly off centre reads as
                // held.
                lCurrData.IsPressed = lCurrData.Value != 0;
                // Flags and timestamps carry over from the previous update and stay until a press
                // or release edge below changes them.
                lCurrData.IsDoublePressed = lPrevData.IsDoublePressed;
                lCurrData.IsDoubleReleased = lPrevData.IsDoubleReleased;
                lCurrData.IsTriplePressed = lPrevData.IsTriplePressed;
                lCurrData.IsTripleReleased = lPrevData.IsTripleReleased;
                lCurrData.TimePressed = lPrevData.TimePressed;
                lCurrData.TimeReleased = lPrevData.TimeReleased;
                if (lCurrData.IsPressed) {
                    // Any held frame clears the released flags, so IsDoubleReleased and
                    // IsTripleReleased stay true only from a release until the next press.
                    lCurrData.IsDoubleReleased = false; lCurrData.IsTripleReleased = false;
                    lCurrData.MouseCursorPosAtLastPress = mousePosV2;
                    // Only the first pressed frame after an unpressed one starts a press; holding
                    // the control does not run the double and triple checks again.
                    if (!lPrevData.IsPressed) { //if the previous was not a full press, then we might have started the press
                        //are we a really quick double press?
                        lCurrData.IsDoublePressed = lCurrData.TimePressed + DoublePressTime >= Time.time;
                        if (lCurrData.IsDoublePressed) { //are we far away enough?
                            // Only mouse buttons get a distance check; keys and other controls
                            // count as double pressed on timing alone.
                            switch (lState.RelatedKeyCode) { //only for mouse clicks
                                case KeyCode.Mouse0:
                                case KeyCode.Mouse1:
                                case KeyCode.Mouse2:
                                case KeyCode.Mouse3:
                                case KeyCode.Mouse4:
                                case KeyCode.Mouse5:
                                case KeyCode.Mouse6:
                                    // A cursor more than 70 units away cancels the double:
                                    // (100,100) against (160,140) is about 72.1 apart, so that
                                    // press stays single.
                                    if ((lCurrData.MouseCursorPosAtLastPress - lPrevData.MouseCursorPosAtLastPress).magnitude > 70) //should be... pretty generous mouse tolerance?
                                        lCurrData.IsDoublePressed = false;
                                    break;
                            }
                        }
                        // A double press right after a double press that was let go is a triple.
                        lCurrData.IsTriplePressed = lCurrData.IsDoublePressed && lPrevData.IsDoubleReleased;
                        // Set after the double check, so that check compares against the previous
                        // press start.
                        lCurrData.TimePressed = Time.time;
                    }
                }
                // Release edge: the double and triple pressed flags drop and the release time is
                // recorded.
                if (!lCurrData.IsPressed && lPrevData.IsPressed) {
                    lCurrData.IsDoublePressed = false; lCurrData.IsTriplePressed = false;
                    lCurrData.TimeReleased = Time.time;
                }
                // Triple sequence: press, press again within DoublePressTime (double), release
                // (IsDoubleReleased is set here and carried while the control is up), then press
                // within DoublePressTime of the second press start. That press is double and, with
                // the previous IsDoubleReleased, triple.
                if (!lCurrData.IsPressed && lPrevData.IsDoublePressed) {//we just finished a double click
                    lCurrData.IsDoubleReleased = true;
                }
                if (!lCurrData.IsPressed && lPrevData.IsTriplePressed) {//we just finished a triple click
                    lCurrData.IsTripleReleased = true;
                }
            }
            mWatch.Stop(); mUpdateElapsedTicks = mWatch.ElapsedTicks;
        }
        /// <summary>
        /// Rebuilds every alias's blocking list from scratch, so relations from an earlier linking
        /// do not remain. The flag is cleared first.
        /// </summary>
        private static void DoAliasLinkages() {
            needsToLinkAliases = false;
            for (int i = 0; i < listAliases.Count; i++)
                listAliases[i].amBlockedByOtherAliases.Clear();
            // Every ordered pair is visited, including an alias paired with itself, and each visit
            // tests both directions. Each pair is therefore tested twice, and the Contains checks
            // keep each blocker listed only once.
            for (int i = 0; i < listAliases.Count; i++) {
                InputAlias lAlias1 = listAliases[i];
                for (int j = 0; j < listAliases.Count; j++) {
                    InputAlias lAlias2 = listAliases[j];
                    if (lAlias1.CalculateWouldOtherAliasBlockMe(lAlias2) && !lAlias1.amBlockedByOtherAliases.Contains(lAlias2))
                        lAlias1.amBlockedByOtherAliases.Add(lAlias2);
                    if (lAlias2.CalculateWouldOtherAliasBlockMe(lAlias1) && !lAlias2.amBlockedByOtherAliases.Contains(lAlias1))
                        lAlias2.amBlockedByOtherAliases.Add(lAlias1);
                }

            }
        }

    }

    /// <summary>
    /// Creates one InputControlState per EnumInput.Lookup entry when constructed; InputManager
    /// keeps a single static instance.
    /// </summary>
    public class InputState
    {
        public InputControlState[] Controls;
        public InputState() {
            // One entry per lookup entry, so a control's array index equals its ZenmevelInputCode
            // value.
            Controls = new InputControlState[EnumInput.Lookup.Length];
            for (int i = 0; i < Controls.Length; i++)
                Controls[i] = new InputControlState((ZenmevelInputCode)i);
        }
    }
}
