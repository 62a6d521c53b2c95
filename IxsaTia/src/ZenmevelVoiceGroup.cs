using System.Collections.Generic;
using UnityEngine;

namespace IxsaTia
{
    /// <summary>
    /// Voice line group: plays unweighted random clips with a group cooldown and a long per-clip
    /// cooldown, resetting when every clip is on cooldown.
    /// </summary>
    public class ZenmevelVoiceGroup : ZenmevelSFXItemBase
    {
        [Header("For All Clips In This Item")]
        [Tooltip("The amount of time that must elapse prior to this entire group playing another clip from within itself.\n\nFor voice responses or things of that nature, setting this extremely high, such as 10 seconds, is a good idea.")]
        public float MinTimeBetweenPlaysOfGroup = 4;
        [Tooltip("The amount of time that must elapse prior to this specifics playing again from within this.\n\n In individual clips, many of those maybe should have 5 minute or 20 minute or longer cooldowns.")]
        public float MinTimeBetweenPlaysOfEachItem = 300;

        public SFXBus Bus;
        public AudioClip[] Clips;

        private float[] clipTimesOfLastPlay;
        /// <summary>
        /// Static scratch lists shared by all groups, so picking must stay on one thread.
        /// </summary>
        private static List<AudioClip> internalListWorking = new List<AudioClip>();
        private static List<int> internalIndicesWorking = new List<int>();

        private float timeOfLastPlay = -1;

        public override void Initialize(SFXBus Bus, string Name)
        {
            this.Bus = Bus;
            this.name = Name;

            clipTimesOfLastPlay = new float[Clips.Length];
            for(int i = 0; i < this.Clips.Length; i++)
                clipTimesOfLastPlay[i] = -1000;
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
            return TryToPlayRandom_Internal(Camera.main.transform.position, CurrentTime, 0, true);
        }
        public override bool TryToPlayRandomAtCameraAfterDelay(float CurrentTime, float Delay)
        {
            return TryToPlayRandom_Internal(Camera.main.transform.position, CurrentTime, Delay, true);
        }

        private bool TryToPlayRandom_Internal(Vector3 AtLocation, float CurrentTime, float Delay, bool AtCamera)
        {
            //if the currentTime is less that zero, assume it's coming from the background thread, and ignore this cooldown issue
            if (CurrentTime > 0 && CurrentTime - this.timeOfLastPlay < this.MinTimeBetweenPlaysOfGroup)
            {
                // Unlike ZenmevelSFXItem, a cooldown here returns false without trying the
                // fallback.
                return false;
            }

            BusAudioSource actualSource = null;
            var arr = this.Bus.SourceList;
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

            int indexWeUsed;
            var clip = PickRandomItemIfAvailable(CurrentTime, Engine_Universal.PermanentQualityRandom, out indexWeUsed);

            //if nothing was available, then reset
            if (clip == null)
            {
                // Once every clip has cooled down unused, reset so lines can repeat instead of
                // going silent.
                ResetAllClipLastPlayTimes();
                
                //and try again now
                clip = PickRandomItemIfAvailable(CurrentTime, Engine_Universal.PermanentQualityRandom, out indexWeUsed);
                if (clip == null)//if this is STILL null, then screw it, we aren't doing this
                    return false;
            }

            if (indexWeUsed >= 0)
                clipTimesOfLastPlay[indexWeUsed] = CurrentTime;
            //NOTE if you output here, it may mean that there's not that many sources or in short that the music is currently playing.  But we cannot do "throttling" as we don't have time to wait around like that anymore.
            timeOfLastPlay = CurrentTime;
            actualSource.lastTimeCheckedIfValid = CurrentTime;
            actualSource.SourceT.position = AtLocation;
            actualSource.Source.Stop();
            actualSource.Source.clip = clip;
            // Voice lines always play at natural pitch.
            actualSource.Source.pitch = 1;//don't mess around for Voice lines

            if (Delay > 0)
                actualSource.Source.PlayDelayed(Delay);
            else
                actualSource.Source.Play();

            return true;
        }

        private void ResetAllClipLastPlayTimes()
        {
            if (Clips.Length == 0)
                return;

            // Reset far into the past, so every clip becomes pickable again at any CurrentTime.
            for(int i = 0; i < clipTimesOfLastPlay.Length; i++)
                clipTimesOfLastPlay[i] = float.NegativeInfinity;
        }

        private void FillInternalListWorking(float CurrentTime)
        {
            if (internalListWorking.Count > 0)
                internalListWorking.Clear();
            if (internalIndicesWorking.Count > 0)
                internalIndicesWorking.Clear();

            // With no clips the lists are left empty.
            if (Clips.Length == 0)
                return;

            AudioClip clip;
            float clipLastTime;
            for (int i = 0; i < clipTimesOfLastPlay.Length; i++)
            {
                clipLastTime = clipTimesOfLastPlay[i];
                if (CurrentTime - clipLastTime < this.MinTimeBetweenPlaysOfEachItem)//if still on cooldown, skip
                    continue;

                clip = Clips[i];
                // Null or destroyed clips are skipped, keeping the index list aligned with the
                // clip list.
                if (clip)
                {
                    internalListWorking.Add(clip);
                    internalIndicesWorking.Add(i);
                }
            }
        }

        public AudioClip PickRandomItemIfAvailable(float CurrentTime, RandomGenerator RandomToUse, out int ClipIndex)
        {
            FillInternalListWorking(CurrentTime);
            ClipIndex = -1;

            if (internalListWorking.Count <= 0)
                return null;
            
            var workingIndex = RandomToUse.Next(0, internalListWorking.Count);
            ClipIndex = internalIndicesWorking[workingIndex];
            return internalListWorking[workingIndex];
        }


        public override string GetDebuggingData_Wasteful()
        {
            return "ZenmevelVoiceGroup " + base.name
                + " Clips: " + (this.Clips == null ? "null" : this.Clips.Length.ToString())
                + "\nBus: " + (this.Bus == null ? "null" : this.Bus.DisplayName)
                + "\nMinTimeBetweenPlaysOfGroup: " + this.MinTimeBetweenPlaysOfGroup
                + "\nMinTimeBetweenPlaysOfEachItem: " + this.MinTimeBetweenPlaysOfEachItem
                + "\ntimeOfLastPlay: " + this.timeOfLastPlay
                + "\ntimeSinceLastPlay: " + (Time.time - this.timeOfLastPlay);
        }
    }
}
