// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A blank placeholder (the game ships no sound): one second of silence.</summary>
    public sealed class AudioClip : Object
    {
        internal float Length { get; } = 1f;
    }

    public sealed class AudioListener : Behaviour
    {
    }

    /// <summary>
    /// Plays nothing: a clip that Play or PlayDelayed starts counts as playing until its length (after
    /// the delay) has passed in the player loop, or until Stop.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; }
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; }
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        public bool isPlaying { get { return Time.time < playingUntil; } }
        private float playingUntil;

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay) { playingUntil = clip ? Time.time + delay + clip.Length : 0f; }
        public void Stop() { playingUntil = 0f; }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the exposed parameters set on it.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>
        /// The mixer asset is a blank placeholder, so every parameter is exposed and starts at 0 dB.
        /// </summary>
        public bool GetFloat(string name, out float value)
        {
            parameters.TryGetValue(name, out value);
            return true;
        }
    }
}
