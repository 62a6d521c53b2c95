/*
 * Binds a named action to one primary control plus up to three modifier controls, and answers
 * press, value and timing questions from the shared per-control state. SetOrResetInputControlLinks
 * resolves each nonzero code to its InputControlState and marks that control in use. The Calculate
 * methods then read either the current or the previous snapshot, require every set modifier to be
 * held, and test the primary. Blocking sits on top of this: an alias counts as not pressed while
 * any alias in amBlockedByOtherAliases is pressed. The edge methods such as IsJustPressed compare
 * the previous and current frames with blocking applied to both.
 */
using System.Collections.Generic;
using IxsaTia;
using UnityEngine;
using UnityInput = UnityEngine.Input;

namespace IxsaTia
{
    public class InputAlias
    {
        public string Name;
        internal ZenmevelInputCode PrimaryID;
        internal ZenmevelInputCode ModifierOneID;
        internal ZenmevelInputCode ModifierTwoID;
        internal ZenmevelInputCode ModifierThreeID;
        internal InputControlState PrimaryControlState;
        internal InputControlState ModifierOneControlState;
        internal InputControlState ModifierTwoControlState;
        internal InputControlState ModifierThreeControlState;
        /// <summary>
        /// Aliases whose press suppresses this one. CalculateIsBlocked walks this list, and
        /// CalculateWouldOtherAliasBlockMe gives the rule for when another alias should block this
        /// one.
        /// </summary>
        internal List<InputAlias> amBlockedByOtherAliases = new List<InputAlias>();

        /// <summary>
        /// The control links are set up here, so constructing an alias immediately marks its
        /// controls in use.
        /// </summary>
        internal InputAlias(string rName, ZenmevelInputCode rPrimaryID, ZenmevelInputCode rModifierOneID, ZenmevelInputCode rModifierTwoID, ZenmevelInputCode rModifierThreeID)
        {
            Name = rName;
            SetOrResetInputControlLinks(rPrimaryID, rModifierOneID, rModifierTwoID, rModifierThreeID);
        }


        /// <summary>
        /// A code of zero or less means the slot is unused and its state stays null. Every other
        /// code indexes InputManager.mState.Controls directly, so it must lie within that array.
        /// Setting HasBeenAliasedAkaIsInUse matters because InputControlState.CheckValue returns 0
        /// for any control that was never marked, so an unlinked control can never read as pressed.
        /// </summary>
        internal void SetOrResetInputControlLinks(ZenmevelInputCode rPrimaryID, ZenmevelInputCode rModifierOneID, ZenmevelInputCode rModifierTwoID, ZenmevelInputCode rModifierThreeID)
        {
            PrimaryID = rPrimaryID;
            ModifierOneID = rModifierOneID;
            ModifierTwoID = rModifierTwoID;
            ModifierThreeID = rModifierThreeID;
            if (PrimaryID > 0)
            {
                PrimaryControlState = InputManager.mState.Controls[(int)PrimaryID];
                PrimaryControlState.HasBeenAliasedAkaIsInUse = true;
            }
            else
                PrimaryControlState = null;
            if (ModifierOneID > 0)
            {
                ModifierOneControlState = InputManager.mState.Controls[(int)ModifierOneID];
                ModifierOneControlState.HasBeenAliasedAkaIsInUse = true;
            }
            else
                ModifierOneControlState = null;
            if (ModifierTwoID > 0)
            {
                ModifierTwoControlState = InputManager.mState.Controls[(int)ModifierTwoID];
                ModifierTwoControlState.HasBeenAliasedAkaIsInUse = true;
            }
            else
                ModifierTwoControlState = null;
            if (ModifierThreeID > 0)
            {
                ModifierThreeControlState = InputManager.mState.Controls[(int)ModifierThreeID];
                ModifierThreeControlState.HasBeenAliasedAkaIsInUse = true;
            }
            else
                ModifierThreeControlState = null;
        }

        /// <summary>
        /// Returns true when pressing OtherAlias should suppress this one. With the same primary,
        /// the other wins when its modifier set strictly contains mine in any slot order, or when
        /// the slot-by-slot walk finds the first differing slot filled in the other and empty in
        /// mine. With different primaries, the other wins when it uses my primary as a modifier:
        /// for example, mine is Shift alone and the other is Shift plus A, so holding Shift and A
        /// does not also fire the plain Shift alias.
        /// </summary>
        internal bool CalculateWouldOtherAliasBlockMe(InputAlias OtherAlias)
        {
            if (PrimaryID == OtherAlias.PrimaryID)
            {
                if (AreMyModifiersStrictSubsetOf(OtherAlias))
                    return true;
                if (ModifierOneID == OtherAlias.ModifierOneID)
                {
                    if (ModifierTwoID == OtherAlias.ModifierTwoID)
                    {
                        if (ModifierThreeID == OtherAlias.ModifierThreeID)
                        {
                            // Same primary and the same modifiers in the same slots, so neither
                            // binding blocks the other.
                            return false;
                        }
                        else if (OtherAlias.ModifierThreeID > 0)
                            return ModifierThreeID <= 0;
                    }
                    else
                    {
                        if (OtherAlias.ModifierTwoID > 0)
                            return ModifierTwoID <= 0;
                    }
                }
                else
                {
                    if (OtherAlias.ModifierOneID > 0)
                        return ModifierOneID <= 0;
                }
            }
            else
            {
                if (OtherAlias.ModifierOneID == PrimaryID)
                    return true;
                if (OtherAlias.ModifierTwoID == PrimaryID)
                    return true;
                if (OtherAlias.ModifierThreeID == PrimaryID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Zero codes are excluded, so two empty slots never count as a shared modifier.
        /// </summary>
        private bool HasModifier(ZenmevelInputCode rID)
        {
            return rID > 0 && (ModifierOneID == rID || ModifierTwoID == rID || ModifierThreeID == rID);
        }

        private bool AreMyModifiersStrictSubsetOf(InputAlias OtherAlias)
        {
            if (ModifierOneID > 0 && !OtherAlias.HasModifier(ModifierOneID)) return false;
            if (ModifierTwoID > 0 && !OtherAlias.HasModifier(ModifierTwoID)) return false;
            if (ModifierThreeID > 0 && !OtherAlias.HasModifier(ModifierThreeID)) return false;
            return (OtherAlias.ModifierOneID > 0 && !HasModifier(OtherAlias.ModifierOneID))
                || (OtherAlias.ModifierTwoID > 0 && !HasModifier(OtherAlias.ModifierTwoID))
                || (OtherAlias.ModifierThreeID > 0 && !HasModifier(OtherAlias.ModifierThreeID));
        }

        /// <summary>
        /// WantCurrent picks CurrentData or PreviousData on every linked control, so one frame is
        /// used throughout. Modifiers are checked before the primary and the block check runs last,
        /// so blocker aliases are evaluated only when this alias would otherwise be pressed.
        /// </summary>
        internal bool CalculateIsPressed(bool WantCurrent, bool CareIfBlocked)
        {
            // An unset primary is never pressed, and this guard also keeps the PrimaryControlState
            // dereference below from reaching a null state.
            if (!(PrimaryID > 0)) return false;

            if (ModifierOneID > 0)
            {
                if (!ModifierOneControlState.GetData(WantCurrent).IsPressed)
                    return false;
            }
            if (ModifierTwoID > 0)
            {
                if (!ModifierTwoControlState.GetData(WantCurrent).IsPressed)
                    return false;
            }
            if (ModifierThreeID > 0)
            {
                if (!ModifierThreeControlState.GetData(WantCurrent).IsPressed)
                    return false;
            }
            if (PrimaryControlState.GetData(WantCurrent).IsPressed)
            {
                if (CareIfBlocked && CalculateIsBlocked(WantCurrent)) return false;
                else return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Blockers are tested with CareIfBlocked false, so their own blockers are ignored and two
        /// aliases listed in each other's lists cannot recurse endlessly.
        /// </summary>
        internal bool CalculateIsBlocked(bool WantCurrent)
        {
            for (int i = 0; i < amBlockedByOtherAliases.Count; i++)
            {
                if (amBlockedByOtherAliases[i].CalculateIsPressed(WantCurrent, false))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Uses the same gating as CalculateIsPressed but returns the primary's analog Value, such
        /// as an axis delta that may be negative. A zero Value returns 0 without evaluating
        /// blockers, and any nonzero value becomes 0 while blocked.
        /// </summary>
        internal float CalculateValue_Internal(bool WantCurrent, bool CareIfBlocked)
        {
            if (!(PrimaryID > 0))
                return 0;

            if (ModifierOneID > 0)
            {
                if (!ModifierOneControlState.GetData(WantCurrent).IsPressed)
                    return 0;
            }
            if (ModifierTwoID > 0)
            {
                if (!ModifierTwoControlState.GetData(WantCurrent).IsPressed)
                    return 0;
            }
            if (ModifierThreeID > 0)
            {
                if (!ModifierThreeControlState.GetData(WantCurrent).IsPressed)
                    return 0;
            }
            float Value = PrimaryControlState.GetData(WantCurrent).Value;
            if (Value != 0)
            {
                if (CareIfBlocked && CalculateIsBlocked(WantCurrent)) return 0;
                else return Value;
            }
            else
                return 0;
        }

        /// <summary>
        /// Mirrors CalculateIsPressed, except that the primary must carry the IsDoublePressed flag;
        /// modifiers only need to be held.
        /// </summary>
        internal bool CalculateIsDoublePressed(bool WantCurrent, bool CareIfBlocked)
        {
            if (!(PrimaryID > 0)) return false;

            if (ModifierOneID > 0)
            {
                if (!ModifierOneControlState.GetData(WantCurrent).IsPressed)
                    return false;
            }
            if (ModifierTwoID > 0)
            {
                if (!ModifierTwoControlState.GetData(WantCurrent).IsPressed)
                    return false;
            }
            if (ModifierThreeID > 0)
            {
                if (!ModifierThreeControlState.GetData(WantCurrent).IsPressed)
                    return false;
            }
            if (PrimaryControlState.GetData(WantCurrent).IsDoublePressed)
            {
                if (CareIfBlocked && CalculateIsBlocked(WantCurrent)) return false;
                else return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Same pattern again, testing the primary's IsTriplePressed flag.
        /// </summary>
        internal bool CalculateIsTriplePressed(bool WantCurrent, bool CareIfBlocked)
        {
            if (!(PrimaryID > 0)) return false;

            if (ModifierOneID > 0)
            {
                if (!ModifierOneControlState.GetData(WantCurrent).IsPressed)
                    return false;
            }
            if (ModifierTwoID > 0)
            {
                if (!ModifierTwoControlState.GetData(WantCurrent).IsPressed)
                    return false;
            }
            if (ModifierThreeID > 0)
            {
                if (!ModifierThreeControlState.GetData(WantCurrent).IsPressed)
                    return false;
            }
            if (PrimaryControlState.GetData(WantCurrent).IsTriplePressed)
            {
                if (CareIfBlocked && CalculateIsBlocked(WantCurrent)) return false;
                else return true;
            }
            else
                return false;
        }
        /// <summary>
        /// The public queries all read the current frame and honour blocking.
        /// </summary>
        public float GetValue() { return CalculateValue_Internal(true, true); }
        public bool IsPressed() { return CalculateIsPressed(true, true); }
        public bool IsDoublePressed() { return CalculateIsDoublePressed(true, true); }
        public bool IsTriplePressed() { return CalculateIsTriplePressed(true, true); }
        /// <summary>
        /// True on the first update after a double press ends with nothing still held: the previous
        /// frame was double-pressed, and the current frame is neither double-pressed nor pressed.
        /// If the double press ends while the binding is still held, it returns false.
        /// </summary>
        public bool IsJustDoubleReleased() {
            bool Previous = CalculateIsDoublePressed(false, true);
            if (!Previous) return false;
            else if (CalculateIsDoublePressed(true, true)) return false;
            //We've got this condition where we've stopped pressing after last frame.  Now we need to figure out what we're at.
            else if (!CalculateIsPressed(true, true)) return true;
            else return false; //if we've stopped double-pressing but are still pressing, it is no longer double-released.
        }
        /// <summary>
        /// Like IsJustDoubleReleased, but it also returns false when the current frame has only
        /// dropped from a triple press to a double press.
        /// </summary>
        public bool IsJustTripleReleased() {
            bool Previous = CalculateIsTriplePressed(false, true);
            if (!Previous) return false;
            else if (CalculateIsTriplePressed(true, true)) return false;
            else if (CalculateIsDoublePressed(true, true)) return false;
            //We've got this condition where we've stopped pressing after last frame.  Now we need to figure out what we're at.
            else if (!CalculateIsPressed(true, true)) return true;
            else return false; //if we've stopped triple-pressing but are still pressing, it is no longer triple-released.
        }

        /// <summary>
        /// Rising edge: not pressed in the previous snapshot, pressed in the current one. Because
        /// blocking applies to both frames, a blocker being let go while this binding is held also
        /// reports a fresh press.
        /// </summary>
        public bool IsJustPressed()
        {
            bool Previous = CalculateIsPressed(false, true);
            if (Previous) return false;
            else if (CalculateIsPressed(true, true)) return true;
            else return false;
        }
        /// <summary>
        /// Falling edge; likewise, a blocker becoming pressed while this binding is held reports a
        /// release.
        /// </summary>
        public bool IsJustReleased()
        {
            bool Previous = CalculateIsPressed(false, true);
            if (!Previous) return false;
            else if (!CalculateIsPressed(true, true)) return true;
            else return false;
        }

        /// <summary>
        /// Returns the primary control's TimePressed, or 0 when the alias is not pressed now,
        /// including when it is blocked. Modifier press times are not considered. No null check is
        /// needed here: PrimaryControlState is null only when PrimaryID is unset, and
        /// CalculateIsPressed returns false in that case.
        /// </summary>
        public float PressedTime()
        {
            float TimePressed = float.MinValue;

            if (!CalculateIsPressed(true, true))
            {
                //Oops!  We're actually not pressed.  Not pressed, pressed time, get it?
                return 0.0f;
            }

            float tempPrimeTime = PrimaryControlState.GetData(true).TimePressed;
            if (tempPrimeTime > TimePressed)
            {
                TimePressed = tempPrimeTime;
            }

            return TimePressed;
        }
        /// <summary>
        /// Seconds since the primary went down, measured against Time.time; for example,
        /// TimePressed 10.0 and Time.time 12.5 give 2.5.
        /// </summary>
        public float PressedElapsedTime()
        {
            if (!CalculateIsPressed(true, true))
            {
                //Oops!  We're actually not pressed.  Not pressed, pressed time, get it?
                return 0.0f;
            }

            return Time.time - PrimaryControlState.GetData(true).TimePressed;
        }

        /// <summary>
        /// Returns the primary's TimeReleased, or 0 when the primary slot is unset or the alias
        /// currently counts as pressed.
        /// </summary>
        public float ReleasedTime()
        {
            if (PrimaryControlState == null)
                return 0.0f;
            float TimeReleased = float.MinValue;

            if (CalculateIsPressed(true, true))
            {
                //Oops!  We're actually not released.
                return 0.0f;
            }

            float tempReleaseTime = PrimaryControlState.GetData(true).TimeReleased;
            if (tempReleaseTime > TimeReleased)
            {
                TimeReleased = tempReleaseTime;
            }

            return TimeReleased;
        }
        /// <summary>
        /// Seconds since the primary's recorded release; for example, Time.time 20.0 and
        /// TimeReleased 18.25 give 1.75. Returns 0 while pressed or when no primary is linked.
        /// </summary>
        public float ReleasedElapsedTime()
        {
            if (PrimaryControlState == null)
                return 0.0f;
            float TimeReleased = float.MinValue;

            if (CalculateIsPressed(true, true))
            {
                //Oops!  We're actually not released.
                return 0.0f;
            }

            float tempReleaseTime = PrimaryControlState.GetData(true).TimeReleased;
            if (tempReleaseTime > TimeReleased)
            {
                TimeReleased = tempReleaseTime;
            }

            return Time.time - TimeReleased;
        }
    }
}
