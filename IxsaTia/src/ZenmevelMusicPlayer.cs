/*
 * Plays one music track at a time through a single AudioSource and remembers the last track and
 * music type, so asking again for the same pair is ignored; SetMusicTrack is the only method that
 * assigns a new clip.
 */
using System;
using UnityEngine;

namespace IxsaTia
{
    public class ZenmevelMusicPlayer : MonoBehaviour
    {
        public static ZenmevelMusicPlayer Instance;

        public AudioSource Source;
        [NonSerialized]
        public MusicType lastMusicType = MusicType.None;
        private MusicTrack lastTrack = null;

        public void SetMusicTrack(MusicTrack newTrack, MusicType newMusicType)
        {
            // Both track and type must match to skip, so the same track requested under a
            // different type restarts it.
            if (lastTrack == newTrack && newMusicType == this.lastMusicType)
                return;

            Source.loop = false;
            Source.Stop();
            var nextClip = newTrack.GetClipOrNull();
            if (nextClip == null)
            {
                // With no clip the source stays stopped and lastTrack is cleared, so the next
                // request for this track tries again, while lastMusicType keeps its earlier value.
                lastTrack = null;
            }
            else
            {
                Source.clip = nextClip;
                Source.Play();
                lastTrack = newTrack;
                lastMusicType = newMusicType;
            }
        }

        public bool GetIsMusicPlaying()
        {
            return Source.isPlaying;
        }

        public void PlayMusic()
        {
            if (!Source.isPlaying)
                Source.Play();
        }

        public void ResumeMusicIfPaused()
        {
            if (!Source.isPlaying)
                Source.Play();
        }
        /// <summary>
        /// Uses Stop rather than Pause, so a later Play starts the clip again from the beginning.
        /// </summary>
        public void PauseMusic()
        {
            if (Source.isPlaying)
                Source.Stop();
        }
        public void StopMusic()
        {
            if (Source.isPlaying)
                Source.Stop();
        }

        public string GetCurrentlyPlayingMusicTrack()
        {
            if (lastTrack == null)
                return string.Empty;

            // A remembered track that has finished or been stopped reports an empty name, just
            // like having no track.
            if (!Source.isPlaying)
                return string.Empty;

            return lastTrack.InternalName;
        }
    }
}
