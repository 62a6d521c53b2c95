// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Key, mouse and axis state as the host or a test sets it (SetKey, SetMouseButton,
    /// mousePosition, SetAxis). "Down" and "Up" compare with the state at the end of the previous
    /// frame; PlayerLoop.RunFrame rolls the state over. Mouse button n is also KeyCode.Mouse0 + n.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>In pixels from the lower left of the screen.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool anyKey { get { return held.Count > 0; } }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
                held.Add(key);
            else
                held.Remove(key);
        }

        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }

        /// <summary>Sets an axis such as "Mouse X", "Mouse Y" or "Mouse ScrollWheel".</summary>
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldLastFrame.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && heldLastFrame.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        internal static void EndFrame()
        {
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
        }
    }
}
