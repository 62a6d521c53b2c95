/*
 * Tracks one input control: which Unity key codes or mouse source feed it, and two
 * InputControlStateData snapshots for the current and previous update. CheckValue samples the
 * hardware, returning 0 unless an alias has marked the control in use. SwapStates rotates the
 * snapshots so that InputAlias can compare frames through GetData.
 */
using UnityEngine;
using UnityInput = UnityEngine.Input;

namespace IxsaTia
{
    public class InputControlState
    {
        public ZenmevelInputCode ControlID;

        /// <summary>
        /// Set by InputAlias when it links this control; CheckValue reads nothing while this is
        /// false.
        /// </summary>
        public bool HasBeenAliasedAkaIsInUse = false;


        /// <summary>
        /// Primary key code taken from EnumInput.Lookup, which SetRelatedKeycode may rewrite to the
        /// canonical member of a key group.
        /// </summary>
        public KeyCode RelatedKeyCode = KeyCode.None;

        //Set for Numeric Keys on the main area of the keyboard
        public KeyCode RelatedKeyCodeAlt1 = KeyCode.None;
        //Set for Numeric Keys on the keypad
        public KeyCode RelatedKeyCodeAlt2 = KeyCode.None;



        public InputControlStateData CurrentData = new InputControlStateData();

        public InputControlStateData PreviousData = new InputControlStateData();

        public InputControlState(ZenmevelInputCode controlID)
        {
            ControlID = controlID;
            SetRelatedKeycode();
        }

        /// <summary>
        /// The lookup is indexed by the numeric ControlID, so the enum and the table must stay
        /// aligned. Example: a control whose entry is RightShift ends with RelatedKeyCode LeftShift
        /// and Alt1 RightShift, the same as the LeftShift control. Alt2 is only ever set together
        /// with Alt1.
        /// </summary>
        private void SetRelatedKeycode()
        {
            //Keys that share a meaning (left and right modifiers, main and keypad plus/minus) are
            //treated as one control, so pressing either of them counts.
            RelatedKeyCode = EnumInput.Lookup[(int)ControlID];
            // Cleared first, so a control outside the grouped cases has no alternates.
            RelatedKeyCodeAlt1 = KeyCode.None;
            RelatedKeyCodeAlt2 = KeyCode.None;

            switch (RelatedKeyCode)
            {
                case KeyCode.Plus:
                case KeyCode.Equals:
                case KeyCode.KeypadPlus:
                    RelatedKeyCode = KeyCode.Plus;
                    RelatedKeyCodeAlt1 = KeyCode.Equals;
                    RelatedKeyCodeAlt2 = KeyCode.KeypadPlus;
                    break;
                case KeyCode.Minus:
                case KeyCode.KeypadMinus:
                    RelatedKeyCode = KeyCode.Minus;
                    RelatedKeyCodeAlt1 = KeyCode.KeypadMinus;
                    break;
                case KeyCode.RightShift:
                case KeyCode.LeftShift:
                    RelatedKeyCode = KeyCode.LeftShift;
                    RelatedKeyCodeAlt1 = KeyCode.RightShift;
                    break;
                case KeyCode.RightAlt:
                case KeyCode.LeftAlt:
                    RelatedKeyCode = KeyCode.LeftAlt;
                    RelatedKeyCodeAlt1 = KeyCode.RightAlt;
                    break;
                case KeyCode.RightControl:
                case KeyCode.LeftControl:
                    RelatedKeyCode = KeyCode.LeftControl;
                    RelatedKeyCodeAlt1 = KeyCode.RightControl;
                    break;
            }
        }

        /// <summary>
        /// Controls with a key code return 1 or 0 from UnityInput.GetKey on the main code or on
        /// either alternate. Controls with no key code are read from the mouse by ControlID:
        /// positions and axes come back as raw floats and buttons as 1 or 0. Any other ID without a
        /// key code returns 0.
        /// </summary>
        internal float CheckValue(bool IsAnyKeyboardKeyDown)
        {
            if (!HasBeenAliasedAkaIsInUse)
                return 0;
            if (RelatedKeyCode == KeyCode.None)
            {
                switch (ControlID)
                {
                    case ZenmevelInputCode.LeftMouse:
                        return UnityInput.GetMouseButton(0) ? 1 : 0;
                    case ZenmevelInputCode.RightMouse:
                        return UnityInput.GetMouseButton(1) ? 1 : 0;
                    case ZenmevelInputCode.MiddleMouse:
                        return UnityInput.GetMouseButton(2) ? 1 : 0;
                    case ZenmevelInputCode.Mouse4:
                        return UnityInput.GetMouseButton(3) ? 1 : 0;
                    case ZenmevelInputCode.Mouse5:
                        return UnityInput.GetMouseButton(4) ? 1 : 0;
                    case ZenmevelInputCode.Mouse6:
                        return UnityInput.GetMouseButton(5) ? 1 : 0;
                    case ZenmevelInputCode.Mouse7:
                        return UnityInput.GetMouseButton(6) ? 1 : 0;
                    case ZenmevelInputCode.MouseX:
                        return Input.mousePosition.x;
                    case ZenmevelInputCode.MouseY:
                        return Input.mousePosition.y;
                    case ZenmevelInputCode.MouseAxisX:
                        return UnityInput.GetAxis("Mouse X");
                    case ZenmevelInputCode.MouseAxisY:
                        return UnityInput.GetAxis("Mouse Y");
                    case ZenmevelInputCode.MouseWheel:
                        return UnityInput.GetAxis("Mouse ScrollWheel");
                    default:
                        return 0;
                }
            }

            //if we don't have ANY keyboard keys down, then we definitely aren't pressing these
            if (!IsAnyKeyboardKeyDown) return 0;


            if (UnityInput.GetKey(RelatedKeyCode))
            {
                return 1;
            }
            if (RelatedKeyCodeAlt1 != KeyCode.None)
            {
                if (UnityInput.GetKey(RelatedKeyCodeAlt1))
                {
                    return 1;
                }
                // Alt2 is checked only inside the Alt1 branch, which holds because the plus group,
                // the only case that sets Alt2, also sets Alt1.
                if (RelatedKeyCodeAlt2 != KeyCode.None)
                {
                    if (UnityInput.GetKey(RelatedKeyCodeAlt2))
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// WantCurrent true selects this update's data; false selects the previous update's.
        /// </summary>
        internal InputControlStateData GetData(bool WantCurrent)
        {   
            return WantCurrent ? CurrentData : PreviousData;
        }

        /// <summary>
        /// Static scratch reference for the swap; it carries no meaning between calls.
        /// </summary>
        private static InputControlStateData workingState;
        /// <summary>
        /// Exchanges the two objects instead of copying fields, so the new CurrentData holds values
        /// from two swaps back. Any reference to CurrentData taken before the swap now sees
        /// PreviousData.
        /// </summary>
        internal void SwapStates()
        {
            workingState = PreviousData;
            PreviousData = CurrentData;
            CurrentData = workingState;
        }
    }
}
