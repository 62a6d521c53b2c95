// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
namespace UnityEngine
{
    /// <summary>Frame time, advanced by PlayerLoop.RunFrame.</summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        internal static int FrameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            FrameCount++;
            unscaledDeltaTime = deltaTime = seconds;
            time += seconds;
            smoothDeltaTime = FrameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
        }
    }
}
