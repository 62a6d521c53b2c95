/*
 * Plays a weighted random clip from a list on the first free source of its bus, with a cooldown
 * for the whole item, a cooldown per clip, and an optional fallback item. Initialize must run
 * before any play call: it fills a draw bag and repeats the clip list to reach MinEntriesInList.
 * Each play call checks the item cooldown, finds an available bus source, draws a clip, then
 * records play times, moves and configures the source and starts it. Item cooldown or no drawable
 * clip passes the request to the fallback item; having no free source simply fails.
 */
using UnityEngine;

namespace IxsaTia
{
    public class ZenmevelSFXItem : ZenmevelSFXItemBase
    {
        [System.Serializable]
        public class SFXClip
        {
            public AudioClip Clip = null;
            [Tooltip("For regular shots and explosions, setting this to 0.2 should help keep a health variance of clips playing.  For voice clips, you may want to set this to very high values (multiple minutes or even hours) between really memorable clips.")]
            public float MinTimeBetweenPlays = 0.2f;
            [Tooltip("How likely is this to come up during random selection?  Most of the time just put all items at 100.  Then if something should really infrequently be chosen, you have lots of room to lower the number on that specific one.")]
            public int RandomWeight = 100;
            [System.NonSerialized]
            public float timeOfLastPlay = -1;
        }

        [Header("For All Clips In This Item")]
        [Tooltip("The amount of time that must elapse prior to this entire item playing another clip from within itself.\n\nFor weapons effects and so on it is advised that this be something low, but nonzero, like 0.02.  This prevents flooding the sound pipeline with one sound, but doesn't stop lots of ships firing or exploding at once from sounding like it.\n\nFor voice responses or things of that nature, setting this extremely high, such as 10 seconds, is a good idea.  In individual clips, many of those maybe should have 5 minute or 20 minute or longer cooldowns.")]
        public float MinTimeBetweenPlays = 0.02f;

        [Tooltip("For most sound effects, a variance on this as low as 0.6 won't sound distorted.  For voice clips or some specific effects, this should simply be 1 instead, for no variance.")]
        public float MinPitch = 0.6f;
        [Tooltip("For most sound effects, a variance on this as low as 0.4 won't sound distorted.  For voice clips or some specific effects, this should simply be 1 instead, for no variance.")]
        public float MaxPitch = 1.4f;

        [Header("Specialized Settings")]
        [Tooltip("If there are only a couple of clips in an sfx item, then it could affect how frequently they play. To avoid having to redo math and instead just pretend there are more clips, this setting makes it so that you can say 'make sure there are at least 10 items to choose from,' and if you have 3 items it will put each one in there 4 times so that it is at least 10 (in this case 12).")]
        public int MinEntriesInList = 0;

        public SFXBus Bus;
        public SFXClip[] Clips;

        /// <summary>
        /// Built in Initialize; a play call before that has no bag to draw from.
        /// </summary>
        private SFXClipRandomDrawBag clips;

        /// <summary>
        /// Item-wide counterpart of the per-clip time, compared against the item's
        /// MinTimeBetweenPlays.
        /// </summary>
        private float timeOfLastPlay = -1;

        public override void Initialize(SFXBus Bus, string Name)
        {
            this.Bus = Bus;
            this.name = Name;

            var numberInBag = this.Clips.Length;
            var totalTimesPutIn = 1;
            // Example: 4 clips and MinEntriesInList 10 add copies 4, 8, 12, so the list goes in 3
            // times; an empty Clips array stops the loop, and 20 copies of the list is the most
            // ever added.
            while (numberInBag < this.MinEntriesInList && this.Clips.Length != 0 && totalTimesPutIn < 20)
            {
                numberInBag += this.Clips.Length;
                totalTimesPutIn++;
            }
            this.clips = SFXClipRandomDrawBag.Create(numberInBag);
            for (int j = 0; j < totalTimesPutIn; j++)
            {
                for (int i = 0; i < this.Clips.Length; i++)
                {
                    // The same SFXClip objects go in several times, so every clip keeps an equal
                    // share of the odds, and playing one puts all of its copies on cooldown
                    // together because they share timeOfLastPlay.
                    this.clips.AddItem(this.Clips[i]);
                }
            }
        }


        public override bool TryToPlayRandom(Vector3 AtLocation, float CurrentTime)
        {
            return TryToPlayRandom_Internal(AtLocation, CurrentTime, 0, false);
        }
        public override bool TryToPlayRandomAfterDelay(Vector3 AtLocation, float CurrentTime, float Delay)
        {
            return TryToPlayRandom_Internal(AtLocation, CurrentTime, Delay, false);
        }
        public override bool TryToPlayRandomAtCamera(float CurrentTime)
        {
            // Camera.main is read at call time, so the sound is placed wherever the main camera is
            // at that moment.
            return TryToPlayRandom_Internal(Camera.main.transform.position, CurrentTime, 0, true);
        }
        public override bool TryToPlayRandomAtCameraAfterDelay(float CurrentTime, float Delay)
        {
            return TryToPlayRandom_Internal(Camera.main.transform.position, CurrentTime, Delay, true);
        }

        private bool TryToPlayRandom_Internal(Vector3 AtLocation, float CurrentTime, float Delay, bool AtCamera)
        {
            //if the currentTime is less that zero, assume it's coming from the background thread, and ignore this cooldown issue
            if (CurrentTime > 0 && CurrentTime - this.timeOfLastPlay < this.MinTimeBetweenPlays)
            {
                // The item is still cooling down, so the fallback item gets the request; with a
                // last play at 5.00 and MinTimeBetweenPlays 0.02, a call at 5.01 falls back.
                return TryFallbackInstead(AtLocation, CurrentTime);
            }

            BusAudioSource actualSource = null;
            var arr = this.Bus.SourceList;
            // Sources are checked in bus list order and the first one free is taken, so earlier
            // entries in SourceList are used most.
            for (int i = 0; i < arr.Length; i++)
            {
                var item = arr[i];
                if (!item.GetIsAvailableToPlay(CurrentTime))
                    continue;

                actualSource = item;
                break;
            }

            if (actualSource == null)
            {
                //NOTE we skip even logging in this case, because if there's no source then we just won't play that sound.  That's a better behavior than running out of sources when a lot is happening.
                return false;
            }

            // The bag applies the per-clip cooldowns against the same CurrentTime used for the
            // item cooldown.
            var clip = this.clips.PickRandomItemIfAvailable(CurrentTime, Engine_Universal.PermanentQualityRandom);
            //NOTE if you output here, it may mean that there's not that many sources or in short that the music is currently playing.  But we cannot do "throttling" as we don't have time to wait around like that anymore.
            if (clip == null)
            {
                // Every clip is on cooldown or the bag is empty, which also goes to the fallback
                // item.
                return TryFallbackInstead(AtLocation, CurrentTime);
            }

            // Play times are stamped only once a source and a clip are both settled, so a failed
            // attempt starts no cooldown.
            clip.timeOfLastPlay = CurrentTime;
            timeOfLastPlay = CurrentTime;
            actualSource.lastTimeCheckedIfValid = CurrentTime;
            actualSource.SourceT.position = AtLocation;
            // Stopping first means a clip still sounding on this source is cut off before its clip
            // is replaced.
            actualSource.Source.Stop();
            actualSource.Source.clip = clip.Clip;
            // When MinPitch is not below MaxPitch the pitch is 1, not MinPitch; settings of 0.8
            // and 0.8 therefore play at normal pitch.
            actualSource.Source.pitch = this.MinPitch >= this.MaxPitch ? 1 : Engine_Universal.PermanentQualityRandom.NextFloat(this.MinPitch, this.MaxPitch);

            // A positive Delay starts the sound after that many seconds on the same source; zero
            // or less plays it now.
            if (Delay > 0)
                actualSource.Source.PlayDelayed(Delay);
            else
                actualSource.Source.Play();

            return true;
        }

        public override string GetDebuggingData_Wasteful()
        {
            return "ZenmevelSFXItem " + base.name
                + " Clips: " + (this.Clips == null ? "null" : this.Clips.Length.ToString())
                + "\nBus: " + (this.Bus == null ? "null" : this.Bus.DisplayName)
                + "\nMinTimeBetweenPlays: " + this.MinTimeBetweenPlays
                + "\nMinPitch: " + this.MinPitch
                + "\nMaxPitch: " + this.MaxPitch
                + "\nMinEntriesInList: " + this.MinEntriesInList
                + "\ntimeOfLastPlay: " + this.timeOfLastPlay
                + "\ntimeSinceLastPlay: " + (Time.time - this.timeOfLastPlay);
        }
    }
}
