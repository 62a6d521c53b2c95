using System;
using System.Linq;
using UnityEngine;
using UnityInput = UnityEngine.Input;

namespace IxsaTia
{
    /// <summary>
    /// Lookup is indexed by (int)ZenmevelInputCode, so an entry's position must equal the enum
    /// value it maps. Inserting or removing an entry shifts every key after it.
    /// </summary>
    public class EnumInput
    {
        //This is the lookup table which is created to allow a 1:1 mapping from ZenmevelInputCode to KeyCode.
        public static KeyCode[] Lookup = new KeyCode[] { 
            KeyCode.None, //index 0 is reserved for None
            KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Mouse2, KeyCode.Mouse3,
            KeyCode.Mouse4, KeyCode.Mouse5, KeyCode.Mouse6,
            KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.None,
            KeyCode.Backspace, KeyCode.Backslash,
            KeyCode.BackQuote, KeyCode.Tab,
            KeyCode.Underscore, KeyCode.Return,
            KeyCode.Escape, KeyCode.Space,
            KeyCode.Exclaim, KeyCode.DoubleQuote,
            KeyCode.Hash, KeyCode.Dollar,
            KeyCode.Ampersand, KeyCode.Quote,
            KeyCode.LeftParen, KeyCode.RightParen,
            KeyCode.Asterisk, KeyCode.Plus,
            KeyCode.Comma, KeyCode.Minus,
            KeyCode.Period, KeyCode.Slash,
            KeyCode.Alpha0, KeyCode.Alpha1,
            KeyCode.Alpha2, KeyCode.Alpha3,
            KeyCode.Alpha4, KeyCode.Alpha5,
            KeyCode.Alpha6, KeyCode.Alpha7,
            KeyCode.Alpha8, KeyCode.Alpha9,
            KeyCode.Colon, KeyCode.Semicolon,
            KeyCode.Less, KeyCode.Equals,
            KeyCode.Greater, KeyCode.Question,
            KeyCode.At,
            KeyCode.CapsLock, KeyCode.ScrollLock,
            KeyCode.RightShift, KeyCode.LeftShift,
            KeyCode.RightControl, KeyCode.LeftControl,
            KeyCode.LeftAlt, KeyCode.RightAlt,
            KeyCode.LeftCommand, KeyCode.RightCommand,
            KeyCode.UpArrow, KeyCode.DownArrow,
            KeyCode.RightArrow, KeyCode.LeftArrow,
            KeyCode.Insert, KeyCode.Home,
            KeyCode.End, KeyCode.PageUp,
            KeyCode.PageDown, KeyCode.Pause,
            KeyCode.Print,
            KeyCode.LeftBracket, KeyCode.RightBracket,
            KeyCode.Caret,
            KeyCode.A, KeyCode.B, KeyCode.C, KeyCode.D, KeyCode.E, KeyCode.F,
            KeyCode.G, KeyCode.H, KeyCode.I, KeyCode.J, KeyCode.K, KeyCode.L,
            KeyCode.M, KeyCode.N, KeyCode.O, KeyCode.P, KeyCode.Q, KeyCode.R,
            KeyCode.S, KeyCode.T, KeyCode.U, KeyCode.V, KeyCode.W, KeyCode.X,
            KeyCode.Y, KeyCode.Z,
            KeyCode.Delete, KeyCode.Numlock,
            KeyCode.Keypad0, KeyCode.Keypad1,
            KeyCode.Keypad2, KeyCode.Keypad3,
            KeyCode.Keypad4, KeyCode.Keypad5,
            KeyCode.Keypad6, KeyCode.Keypad7,
            KeyCode.Keypad8, KeyCode.Keypad9,
            KeyCode.KeypadPeriod, KeyCode.KeypadDivide,
            KeyCode.KeypadMultiply, KeyCode.KeypadMinus,
            KeyCode.KeypadPlus, KeyCode.KeypadEnter,
            KeyCode.KeypadEquals,
            KeyCode.F1, KeyCode.F2,
            KeyCode.F3, KeyCode.F4,
            KeyCode.F5, KeyCode.F6,
            KeyCode.F7, KeyCode.F8,
            KeyCode.F9, KeyCode.F10,
            KeyCode.F11, KeyCode.F12,
            KeyCode.F13, KeyCode.F14,
            KeyCode.F15
        };
    }
}
