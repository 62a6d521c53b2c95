/*
 * Wraps the engine-wide GameSettings object with typed getters and setters keyed by game-specific
 * enums, and carries the last world setup plus two CameraSettings views. Current caches the
 * game-specific sub-object of GameSettings.Current and refreshes that cache, together with the
 * static savedFromInstance, whenever GameSettings.Current becomes a different object. Each Get/Set
 * method maps its enum to a ZenmevelSetting by name, stores it in a per-type array, and then reads
 * or writes through savedFromInstance. Since savedFromInstance is filled only by the Current
 * getter, Current must be read before the typed accessors are used.
 */
using System;
using IxsaTia;
using UnityEngine;

namespace LanriMex
{
    public class GameSettings_AIW2 : IGameSettings_GameSpecific
    {
        /// <summary>
        /// Both statics are shared by all instances, and savedFromInstance is the object compared
        /// against GameSettings.Current to detect a switch.
        /// </summary>
        private static GameSettings_AIW2 savedInstance;
        private static GameSettings savedFromInstance;
        public static GameSettings_AIW2 Current
        {
            get
            {
                // This is a reference comparison, so a new GameSettings object triggers a fresh
                // cast even if its contents are equal. While the object stays the same, the cached
                // cast is returned without touching GameSpecificSubObject. The explicit cast
                // throws if the sub-object is some other non-null type.
                if ( savedFromInstance != GameSettings.Current )
                {
                    savedInstance = (GameSettings_AIW2)GameSettings.Current.GameSpecificSubObject;
                    savedFromInstance = GameSettings.Current;
                }
                return savedInstance;
            }
        }
        /// <summary>
        /// Readiness comes from the static cache, so it stays false until Current has been read
        /// with a non-null game-specific sub-object.
        /// </summary>
        public bool GetIsReady()
        {
            return savedInstance != null;
        }

        /// <summary>
        /// Reads and writes go through Current rather than this instance, so the value lives in
        /// whichever settings store is current.
        /// </summary>
        public int SaveLoadSortType
        {
            get { return Current.GetInt(ZenmevelIntSetting_AIW2.SaveLoadSortType); }
            set { Current.SetInt(ZenmevelIntSetting_AIW2.SaveLoadSortType, value); }
        }

        public WorldSetup LastSetup = WorldSetup.Create();

        public CameraSettings CameraMain = new CameraSettings(true);
        public CameraSettings CameraGalaxy = new CameraSettings(false);

        /// <summary>
        /// Only LastSetup is written. ShouldSeedDetailsYet is cleared on the live object first, so
        /// the flag remains false in memory after saving, not just in the output.
        /// </summary>
        public void SerializeTo( ZenmevelXMLSerializationBuffer Buffer )
        {
            LastSetup.ShouldSeedDetailsYet = false;
            LastSetup.SerializeTo( Buffer );
        }

        /// <summary>
        /// Because this flag is static, the profile wipe below runs at most once per process,
        /// however many instances deserialize.
        /// </summary>
        private static bool haveClearedProfileData = false;
        public void DeserializeFrom( ZenmevelXMLElement Element, GameVersion DeserializingFromGameVersion )
        {
            LastSetup.DeserializeFrom( Element, DeserializingFromGameVersion );
            // LastSetup is read before this check, so an old-version file still loads its setup
            // even when profiles are then cleared.
            if ( DeserializingFromGameVersion.AreAllVersionsOlderThanThisInvalid_ForProfiles
                && !haveClearedProfileData )
            {
                haveClearedProfileData = true;
                PlayerProfile.OnlyCallForDealingWithMessedUpOldData_ClearOutAllSavedProfiles();
            }
        }

        public void RefreshGraphicsSettings()
        {
            // Current is read here for its side effect of filling savedFromInstance. If that still
            // yields null, the method logs and leaves the frame settings untouched.
            if ( savedFromInstance == null )
                if ( Current == null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( "Error initializing savedFromInstance!", Verbosity.DoNotShow );
                    return;
                }
            int framerateID = this.GetInt( ZenmevelIntSetting_AIW2.FramerateType );
            // Out-of-range IDs fall back to entry 0. With four framerate types, -1 and 7 both
            // become index 0, while 2 is used as is. The table must hold at least one entry,
            // because index 0 is used unconditionally.
            if ( framerateID < 0 )
                framerateID = 0;
            if ( framerateID >= FramerateTypeTable.Instance.FramerateTypes.Count )
                framerateID = 0;
            FramerateType framerate = FramerateTypeTable.Instance.FramerateTypes[framerateID];
            // In Unity, a nonzero vSyncCount makes the engine ignore targetFrameRate, so these two
            // values together decide the frame cap.
            QualitySettings.vSyncCount = framerate.VSyncCount;
            Application.targetFrameRate = framerate.TargetFramerate;
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Applied Framerate Type: " + framerate.InternalName
                + " (vsync: " + framerate.VSyncCount + " targetFPS:" + framerate.TargetFramerate + ")", (Verbosity)3 );
        }

        /// <summary>
        /// The array is indexed by the enum's integer value and sized by its Length member, so
        /// Length must stay the last member. Entries are filled lazily on first use. A null lookup
        /// result is not remembered, so that setting is looked up again on each call.
        /// </summary>
        private ZenmevelSetting[] BoolLookupByEnum = new ZenmevelSetting[(int)ZenmevelBoolSetting_AIW2.Length];
        public bool GetBool( ZenmevelBoolSetting_AIW2 Setting )
        {
            if ( BoolLookupByEnum[(int)Setting] == null )
                BoolLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting val = this.BoolLookupByEnum[(int)Setting];
            if ( val == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to read non-existent setting '" + Setting + "'", Verbosity.DoNotShow );
                return false;
            }
            // The value is read through the static savedFromInstance, not through the instance
            // whose array did the caching.
            return savedFromInstance.GetBoolBySetting( val );
        }

        public void SetBool( ZenmevelBoolSetting_AIW2 Setting, bool NewValue )
        {
            if ( BoolLookupByEnum[(int)Setting] == null )
                BoolLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting val = this.BoolLookupByEnum[(int)Setting];
            if ( val == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to write non-existent setting '" + Setting + "'", Verbosity.DoNotShow );
                return;
            }
            savedFromInstance.SetBoolBySetting( val, NewValue );
        }

        /// <summary>
        /// Ints use the same lazy by-name scheme, so each enum member name must equal the setting's
        /// name in ZenmevelSettingTable.
        /// </summary>
        private ZenmevelSetting[] IntLookupByEnum = new ZenmevelSetting[(int)ZenmevelIntSetting_AIW2.Length];
        public int GetInt( ZenmevelIntSetting_AIW2 Setting )
        {
            if ( IntLookupByEnum[(int)Setting] == null )
                IntLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting val = this.IntLookupByEnum[(int)Setting];
            if ( val == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to read non-existent setting '" + Setting + "'", Verbosity.DoNotShow );
                // A missing int setting reads as 0, which RefreshGraphicsSettings then treats as
                // framerate entry 0.
                return 0;
            }
            return savedFromInstance.GetIntBySetting( val );
        }

        public void SetInt( ZenmevelIntSetting_AIW2 Setting, int NewValue )
        {
            if ( IntLookupByEnum[(int)Setting] == null )
                IntLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting val = this.IntLookupByEnum[(int)Setting];
            if ( val == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to write non-existent setting '" + Setting + "'", Verbosity.DoNotShow );
                return;
            }
            savedFromInstance.SetIntBySetting( val, NewValue );
        }

        /// <summary>
        /// Float lookups back every float CameraSettings property, so a missing entry here becomes
        /// a 0f camera value.
        /// </summary>
        private ZenmevelSetting[] FloatLookupByEnum = new ZenmevelSetting[(int)ZenmevelFloatSetting_AIW2.Length];
        public float GetFloat( ZenmevelFloatSetting_AIW2 Setting )
        {
            if ( FloatLookupByEnum[(int)Setting] == null )
                FloatLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting val = FloatLookupByEnum[(int)Setting];
            if ( val == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to read non-existent setting '" + Setting + "'", Verbosity.DoNotShow );
                return 0f;
            }
            return savedFromInstance.GetFloatBySetting( val );
        }

        public void SetFloat( ZenmevelFloatSetting_AIW2 Setting, float NewValue )
        {
            if ( FloatLookupByEnum[(int)Setting] == null )
                FloatLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting val = this.FloatLookupByEnum[(int)Setting];
            if ( val == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to write non-existent setting '" + Setting + "'", Verbosity.DoNotShow );
                return;
            }
            savedFromInstance.SetFloatBySetting( val, NewValue );
        }

        /// <summary>
        /// FInt settings follow the same pattern and return FInt.Zero for a missing entry.
        /// </summary>
        private ZenmevelSetting[] FIntLookupByEnum = new ZenmevelSetting[(int)ZenmevelFIntSetting_AIW2.Length];
        public FInt GetFInt( ZenmevelFIntSetting_AIW2 Setting )
        {
            if ( FIntLookupByEnum[(int)Setting] == null )
                FIntLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting val = FIntLookupByEnum[(int)Setting];
            if ( val == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to read non-existent setting '" + Setting + "'", Verbosity.DoNotShow );
                return FInt.Zero;
            }
            return savedFromInstance.GetFIntBySetting( val );
        }

        public void SetFInt( ZenmevelFIntSetting_AIW2 Setting, FInt NewValue )
        {
            if ( FIntLookupByEnum[(int)Setting] == null )
                FIntLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting val = this.FIntLookupByEnum[(int)Setting];
            if ( val == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to write non-existent setting '" + Setting + "'", Verbosity.DoNotShow );
                return;
            }
            // A setter on a missing setting only logs and returns, so the write is dropped and the
            // debug log is the only trace.
            savedFromInstance.SetFIntBySetting( val, NewValue );
        }

    }
}
