using LanriMex;
using UnityEngine;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The press, drag and release of the left button that both selection logics share. A press
    /// starts the box at the cursor and a drag moves its far corner; on release the selection in
    /// the scope is cleared unless Shift is held.
    /// </summary>
    public static class SelectionDrag
    {
        /// <summary>
        /// How far, in pixels, the cursor may move between press and release for a click.
        /// </summary>
        private const float ClickTolerance = 4f;

        /// <summary>
        /// Null while no box is released; on release, whether it was a click rather than a box.
        /// </summary>
        public static bool? Update( Camera Camera, SelectionCommandScope Scope, ref bool IsSelecting, ref Vector3 PressPosition, ref Bounds ViewportBounds )
        {
            if ( Input.GetKeyDown( KeyCode.Mouse0 ) )
            {
                IsSelecting = true;
                PressPosition = Input.mousePosition;
            }
            if ( !IsSelecting )
                return null;
            ViewportBounds = Utils.GetViewportBounds( Camera, PressPosition, Input.mousePosition );
            if ( Input.GetKey( KeyCode.Mouse0 ) )
                return null;

            IsSelecting = false;
            if ( !Input.GetKey( KeyCode.LeftShift ) && !Input.GetKey( KeyCode.RightShift ) )
                Engine_AIW2.Instance.ClearSelection( Scope, true, false );
            return Vector3.Distance( PressPosition, Input.mousePosition ) <= ClickTolerance;
        }
    }
}
