// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
namespace UnityEngine.SceneManagement
{
    /// <summary>Only named by a using directive; there is one scene, built by the host.</summary>
    public static class SceneManager
    {
    }
}
