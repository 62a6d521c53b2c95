using System;
using System.Globalization;
using IxsaTia.UnitermData;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// The keyboard and mouse, which the engine player passes to the game, as typed lines: a key
    /// pressed for one frame, the pointer moved, a click, a drag box, the wheel, an axis held, and
    /// text typed into the focused input. The pointer is in screen pixels from the lower left.
    /// Each press is released again, and a frame runs after each change, so the game sees the
    /// press, then the release.
    /// </summary>
    public static class KeyboardAndMouse
    {
        [Command( "key", "Presses a key for one frame, holding the other keys named after it", "key [held keys]" )]
        public static string Key( string Keys )
        {
            string[] names = Keys.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
            foreach ( string name in names )
                if ( !Enum.IsDefined( typeof( KeyCode ), name ) )
                    return "Unknown key: " + name;
            foreach ( bool down in new[] { true, false } )
            {
                foreach ( string name in names )
                    Input.SetKey( Enum.Parse<KeyCode>( name ), down );
                RunFrame();
            }
            return "Pressed " + Keys;
        }

        [Command( "pointer", "Moves the pointer to a point on the screen", "x y" )]
        public static string Pointer( float X, float Y )
        {
            Input.mousePosition = new Vector3( X, Y, 0 );
            RunFrame();
            return "Pointer at " + X + "," + Y;
        }

        [Command( "click", "Presses and releases the left button at a point", "x y" )]
        public static string Click( float X, float Y )
        {
            return Drag( X, Y, X, Y );
        }

        [Command( "drag", "Presses the left button at one point, moves to another and releases it there", "x1 y1 x2 y2" )]
        public static string Drag( float X1, float Y1, float X2, float Y2 )
        {
            Pointer( X1, Y1 );
            Input.SetMouseButton( 0, true );
            RunFrame();
            Pointer( X2, Y2 );
            Input.SetMouseButton( 0, false );
            RunFrame();
            return X1 == X2 && Y1 == Y2 ? "Clicked at " + X1 + "," + Y1 : "Dragged from " + X1 + "," + Y1 + " to " + X2 + "," + Y2;
        }

        [Command( "scroll", "Turns the mouse wheel for one frame", "amount" )]
        public static string Scroll( float Amount )
        {
            Input.SetAxis( "Mouse ScrollWheel", Amount );
            RunFrame();
            Input.SetAxis( "Mouse ScrollWheel", 0f );
            return "Scrolled " + Amount;
        }

        /// <summary>
        /// The axis keeps its value until it is set again, as a held key or stick would, e.g.
        /// "axis Horizontal 1" then "axis Horizontal 0"; an axis name may hold spaces ("Mouse X").
        /// </summary>
        [Command( "axis", "Holds an input axis at a value until it is set again", "name value" )]
        public static string Axis( string NameAndValue )
        {
            int split = NameAndValue.LastIndexOf( ' ' );
            string name = NameAndValue.Substring( 0, Math.Max( split, 0 ) );
            float value;
            if ( split <= 0 || !float.TryParse( NameAndValue.Substring( split + 1 ), NumberStyles.Float, CultureInfo.InvariantCulture, out value ) )
                return "Usage: axis name value";
            Input.SetAxis( name, value );
            RunFrame();
            return name + " = " + value;
        }

        [Command( "type", "Types text into the focused input (the last one clicked)", "text" )]
        public static string Type( string Text )
        {
            GameObject focused = EventSystem.current.currentSelectedGameObject;
            TMP_InputField input = focused ? focused.GetComponent<TMP_InputField>() : null;
            if ( !input )
                return "No input is focused";
            input.SimulateTyping( Text );
            RunFrame();
            return "Typed " + Text;
        }

        private static void RunFrame()
        {
            PlayerLoop.RunFrame( Program.FrameMilliseconds / 1000f );
        }
    }
}
