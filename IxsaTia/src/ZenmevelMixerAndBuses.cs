/*
 * Owns the scene's audio mixer and named audio sources, publishes them through static fields, and
 * turns player volume settings (a percentage where 100 means the mixer's own value) into mixer
 * decibels. InitializeRoot has to run first: it stores the root component, indexes Sources by
 * name, builds one VolmeSetter per exposed mixer parameter, each keeping that parameter's value at
 * that moment as its baseline, and finds the music player among the root's children.
 * UpdateVolumesIfNeeded then reads each volume setting from GameSettings.Current and writes to the
 * mixer only the ones that changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace IxsaTia
{
    public class ZenmevelMixerAndBuses : MonoBehaviour
    {
        public AudioMixer Mixer;
        /// <summary>
        /// Every Name here must be distinct, because InitializeRoot adds them to a dictionary with
        /// Add, which throws on a repeated key.
        /// </summary>
        public BusedSource[] Sources;

        #region Volume
        /// <summary>
        /// These setters are static, so one set is shared by the whole process; each stays null
        /// until InitializeRoot has run with a non-null root.
        /// </summary>
        private static VolmeSetter MasterVolume;

        private static VolmeSetter MusicVolume;
        private static VolmeSetter SoundVolume;

        private static VolmeSetter CombatVolume;

        private static VolmeSetter DeathsCriticalVolume;
        private static VolmeSetter DeathsOtherPlanetsVolume;
        private static VolmeSetter DeathsOtherPlanetsMinorVolume;
        private static VolmeSetter DeathsRoutineVolume;
        private static VolmeSetter DeathsSubstantialVolume;
        private static VolmeSetter OtherCombatSoundsVolume;
        private static VolmeSetter WeaponsFiringVolume;
        private static VolmeSetter WeaponsHittingVolume;

        private static VolmeSetter VoiceAndInterfaceMasterVolume;
        private static VolmeSetter InterfaceVolume;
        private static VolmeSetter VoiceRoutineVolume;
        private static VolmeSetter VoiceAIVolume;
        private static VolmeSetter AlertVolume;

        /// <summary>
        /// Wraps one exposed float parameter of Root.Mixer and maps a 0-and-up volume setting onto
        /// decibels around that parameter's starting value.
        /// </summary>
        private class VolmeSetter
        {
            private readonly string name;
            /// <summary>
            /// The mixer's value at construction time; a setting of exactly 100 leaves the
            /// parameter at this level.
            /// </summary>
            private readonly float startingVolume;
            /// <summary>
            /// Starting at 100 means a first request for 100 writes nothing, so the mixer keeps its
            /// authored value until the player actually changes the setting.
            /// </summary>
            private int lastVolumeInt = 100;
            public VolmeSetter(string Name)
            {
                this.name = Name;
                // Reads through ZenmevelMixerAndBuses.Root, so Root must already be assigned when
                // a setter is built; InitializeRoot does that before creating any of them.
                if (!ZenmevelMixerAndBuses.Root.Mixer.GetFloat(name, out this.startingVolume))
                {
                    ZenmevelDebugging.ZenmevelDebugLog("Could not find float variable '" + this.name + "' from the audio mixer!", Verbosity.ShowAsError);
                }
            }
            public void UpdateVolumeIfNeeded(int DesiredPlayerTypeVolume)
            {
                // An unchanged setting returns before touching the mixer, which lets
                // UpdateVolumesIfNeeded be called repeatedly for every parameter at little cost.
                if (this.lastVolumeInt == DesiredPlayerTypeVolume)
                    return;
                this.lastVolumeInt = DesiredPlayerTypeVolume;

                //unity works in -80 to +20 decibels, and the mapping is not linear
                var val = this.startingVolume;
                // Zero or negative settings go straight to -80 dB, the bottom of the mixer's
                // range, rather than through the curve.
                if (DesiredPlayerTypeVolume <= 0)
                {
                    val = -80;
                }
                else if (DesiredPlayerTypeVolume < 100)
                {
                    //-60 to give space for lowering the volume
                    var Range = -60 - this.startingVolume;
                    // Example with a starting value of 0 dB: a setting of 50 gives Range -60,
                    // PartialWithin 0.5 and a cube of 0.125, so ModBy is -7.5 and the result is
                    // -7.5 dB; a setting of 10 gives 0.9 cubed = 0.729 and about -43.7 dB.
                    var PartialWithin = (100f - DesiredPlayerTypeVolume) / 100f;
                    //I cubed it to make it fade faster at the low end.  Between 0 and 100 the curve is very flat and unreactive, meaning the user cannot perceive base around 75% or so
                    var Cube = PartialWithin * PartialWithin;
                    Cube = Cube * PartialWithin;
                    //now apply the cube instead
                    var ModBy = Range * Cube;
                    val = this.startingVolume - Mathf.Abs(ModBy);
                    // Keeps every setting between 1 and 99 at -60 dB or above, so only a setting
                    // of 0 or less reaches -80.
                    if (val < -60)
                        val = -60;
                }
                else if (DesiredPlayerTypeVolume > 100)
                {
                    //+20 to give space for raising the volume
                    var Range = 20 - this.startingVolume;
                    // Boost example with a starting value of 0 dB: a setting of 150 gives
                    // PartialWithin 0.5 and a square of 0.25, times a Range of 20, so the result
                    // is +5 dB; a setting of 200 reaches +20.
                    var PartialWithin = (float)(DesiredPlayerTypeVolume - 100f) / 100f;
                    var Squared = PartialWithin * PartialWithin;
                    var ModBy = Range * Squared;
                    val = this.startingVolume + Mathf.Abs(ModBy);
                    // Caps boosts at +20 dB, the top of the mixer's range, however large the
                    // setting is.
                    if (val > 20)
                        val = 20;
                }

                // This write is reached for every setting that changed, including an exact 100,
                // which restores the starting value.
                ZenmevelMixerAndBuses.Root.Mixer.SetFloat(this.name, val);
            }
        }
        #endregion

        public static Transform ParentTransform;
        public static ZenmevelMixerAndBuses Root = null;
        public static Dictionary<string, BusedSource> SourcesByName;

        public static void InitializeRoot(ZenmevelMixerAndBuses R)
        {
            Root = R;

            // Root is assigned before this check, so passing null also clears any earlier Root,
            // and UpdateVolumesIfNeeded then returns early.
            if (!Root)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Tried to initialize null Root ZenmevelMixerAndBuses object!", Verbosity.ShowAsError);
                return;
            }

            // A fresh dictionary on each call drops entries from any earlier root, and a repeated
            // source Name throws at Add.
            ZenmevelMixerAndBuses.SourcesByName = new Dictionary<string, BusedSource>();
            for (int i = 0; i < Root.Sources.Length; i++)
                ZenmevelMixerAndBuses.SourcesByName.Add(Root.Sources[i].Name, Root.Sources[i]);

            #region Volume initialization
            // Each string must match the name of an exposed parameter on the mixer, or the
            // constructor logs an error.
            MasterVolume = new VolmeSetter("MasterVolume");

            MusicVolume = new VolmeSetter("MusicVolume");
            SoundVolume = new VolmeSetter("SoundVolume");

            CombatVolume = new VolmeSetter("CombatVolume");

            DeathsCriticalVolume = new VolmeSetter("DeathsCriticalVolume");
            DeathsOtherPlanetsVolume = new VolmeSetter("DeathsOtherPlanetsVolume");
            DeathsOtherPlanetsMinorVolume = new VolmeSetter("DeathsOtherPlanetsMinorVolume");
            DeathsRoutineVolume = new VolmeSetter("DeathsRoutineVolume");
            DeathsSubstantialVolume = new VolmeSetter("DeathsSubstantialVolume");
            OtherCombatSoundsVolume = new VolmeSetter("OtherCombatSoundsVolume");
            WeaponsFiringVolume = new VolmeSetter("WeaponsFiringVolume");
            WeaponsHittingVolume = new VolmeSetter("WeaponsHittingVolume");

            VoiceAndInterfaceMasterVolume = new VolmeSetter("VoiceAndInterfaceMasterVolume");
            InterfaceVolume = new VolmeSetter("InterfaceVolume");
            VoiceRoutineVolume = new VolmeSetter("VoiceRoutineVolume");
            VoiceAIVolume = new VolmeSetter("VoiceAIVolume");
            AlertVolume = new VolmeSetter("AlertVolume");
            #endregion

            // The music player must sit somewhere under the root object; the component found here
            // becomes the global ZenmevelMusicPlayer.Instance.
            ZenmevelMusicPlayer.Instance = Root.GetComponentInChildren<ZenmevelMusicPlayer>();
            if (!ZenmevelMusicPlayer.Instance)
                ZenmevelDebugging.ZenmevelDebugLog("Could not find ZenmevelMusicPlayer in the ZenmevelMixerAndBuses root hierarchy!", Verbosity.ShowAsError);
        }

        public static void UpdateVolumesIfNeeded()
        {
            // Also covers the time before settings are loaded, so calling this early does nothing
            // instead of failing.
            if (Root == null || GameSettings.Current == null)
                return;

            var cs = GameSettings.Current;
            // Each setter writes only its own mixer parameter, so the order of these calls does
            // not matter; parent and child parameters combine inside the mixer.
            MasterVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.MasterVolume));

            MusicVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.MusicVolume));
            SoundVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.SoundVolume));

            VoiceRoutineVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.VoiceRoutineVolume));
            VoiceAIVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.VoiceAIVolume));

            CombatVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.CombatVolume));

            AlertVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.AlertVolume));
            DeathsCriticalVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.DeathsCriticalVolume));
            DeathsOtherPlanetsVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.DeathsOtherPlanetsVolume));
            DeathsOtherPlanetsMinorVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.DeathsOtherPlanetsMinorVolume));
            DeathsRoutineVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.DeathsRoutineVolume));
            DeathsSubstantialVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.DeathsSubstantialVolume));

            VoiceAndInterfaceMasterVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.VoiceAndInterfaceMasterVolume));
            InterfaceVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.InterfaceVolume));

            OtherCombatSoundsVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.OtherCombatSoundsVolume));
            WeaponsFiringVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.WeaponsFiringVolume));
            WeaponsHittingVolume.UpdateVolumeIfNeeded(cs.GetInt(ZenmevelIntSetting_Universal.WeaponsHittingVolume));
        }

        /// <summary>
        /// Serializable so that name and source pairs can be filled in on the component in the
        /// Unity inspector.
        /// </summary>
        [Serializable]
        public class BusedSource
        {
            public string Name;
            public AudioSource Source;
        }
    }
}
