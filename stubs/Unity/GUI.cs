// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
namespace UnityEngine
{
    /// <summary>The immediate-mode GUI that OnGUI draws with: keeps its tint colour, renders nothing.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>Draws the texture over the rect (pixels, from the upper left), tinted by color.</summary>
        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }
}
