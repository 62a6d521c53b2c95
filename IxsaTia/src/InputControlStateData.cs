/*
 * Per-update snapshot of one control: its analog value, press flags, press and release times, and
 * cursor position at last press.
 */
using UnityEngine;
using UnityInput = UnityEngine.Input;

namespace IxsaTia
{
    public class InputControlStateData
    {
        public float Value;
        public bool IsPressed;
        public bool IsDoublePressed;
        public bool IsTriplePressed;
        public bool IsDoubleReleased;
        public bool IsTripleReleased;
        public float TimePressed;
        public float TimeReleased;

        public Vector2 MouseCursorPosAtLastPress;
    }
}
