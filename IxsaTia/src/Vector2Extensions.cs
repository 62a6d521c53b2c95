using UnityEngine;

// ReSharper disable once CheckNamespace
namespace IxsaTia
{
    public static class Vector2Extensions
    {
        /// <summary>
        /// returns a vec2 with x and y
        /// </summary>
        public static Vector2 CreateVector2(float x, float y)
        {
            Vector2 vec;
            vec.x = x;
            vec.y = y;
            return vec;
        }

        /// <summary>
        /// Converts world-space (x and y only) to GUI Camera space (x and y only)
        /// Primarily for moving UI graphics over real-space objects, such as about an item "exploding" into the UI.
        /// </summary>
        public static Vector2 FromWorldSpaceToGUIScreenSpace(this Vector2 v)
        {
            // The result is in the GUI camera's screen pixels. The fixed z is dropped from the
            // result.
            Vector3 v3 = ZenmevelUI.Instance.guiCamera.WorldToScreenPoint(new Vector3(v.x, v.y, 22));
            return new Vector2(v3.x, v3.y);
        }
    }
}
