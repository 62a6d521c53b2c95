// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        LinuxPlayer
    }

    public static class Application
    {
        /// <summary>
        /// These values are fixed: never the editor, always playing. Unity reports the actual run
        /// context.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }
        public static string unityVersion { get { return "stand-in"; } }

        public static RuntimePlatform platform
        {
            get
            {
                // Only player values are returned here, never WindowsEditor, while Unity reports
                // the editor platform when running in it.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    return RuntimePlatform.WindowsPlayer;
                return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>The window size, 1920 x 1080 until SetResolution changes it.</summary>
    public static class Screen
    {
        /// <summary>
        /// Width is internal in this stub, whereas Unity exposes a public Screen.width.
        /// </summary>
        internal static int Width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }

        public static Resolution currentResolution { get { return new Resolution { width = Width, height = height }; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum AnisotropicFiltering
    {
        Disable,
        Enable,
        ForceEnable
    }

    public static class QualitySettings
    {
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static int antiAliasing { get; set; }
        public static bool billboardsFaceCameraPosition { get; set; }
        public static int masterTextureLimit { get; set; }
        public static bool softParticles { get; set; }
        public static int vSyncCount { get; set; }
    }

    /// <summary>Keeps its keys in memory for the run; Save writes nothing.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }

        public static void Save()
        {
        }
    }

    /// <summary>Renders nothing and writes no file.</summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
        }
    }
}
