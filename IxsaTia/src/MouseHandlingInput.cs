using UnityEngine;
using UnityEngine.EventSystems;

namespace IxsaTia
{
    /// <summary>
    /// The click as handed to an element controller's HandleClick.
    /// </summary>
    public class MouseHandlingInput
    {
        /// <summary>
        /// The pointer's screen position when the click happened.
        /// </summary>
        public Vector2 Position;

        public static MouseHandlingInput CreateFromUnityInput( PointerEventData EventData )
        {
            MouseHandlingInput returnThis = new MouseHandlingInput();
            returnThis.Position = EventData.position;
            return returnThis;
        }
    }
}
