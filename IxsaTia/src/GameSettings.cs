/*
 * Holds the game's settings as one shared instance in Current and moves them between memory, a
 * stored player-data file and Unity's graphics state. LoadFromDisk builds a fresh instance and
 * fills every settings-table row with its default. It then publishes that instance as Current,
 * parses the saved XML, checks its game version and hands it to DeserializeFrom, which clamps
 * numeric values and may keep defaults for rows marked to override older files. SaveToDisk writes
 * Current back through SerializeTo using the same key names. The typed getters and setters throw
 * until LoadFromDisk has seeded the defaults, and RefreshGraphicsSettings pushes resolution and
 * quality values to Unity once per request.
 */
using UnityEngine;
using System.Collections.Generic;
using IxsaTia;
using System;

namespace IxsaTia
{
    /// <summary>
    /// Table-driven values live in five sparse lookups keyed by the setting row, while graphics,
    /// last-used and statistics values are plain fields. Both groups are written by SerializeTo and
    /// read back by DeserializeFrom, so a new field needs a matching key in each.
    /// </summary>
    public class GameSettings
    {
        /// <summary>
        /// Shared instance that the static SaveToDisk saves and that each LoadFromDisk replaces
        /// wholesale; while it is null, SaveToDisk writes nothing.
        /// </summary>
        public static GameSettings Current;
        #region Behavioral Settings
        /// <summary>
        /// These defaults stand when no saved file exists or the file omits these keys.
        /// RefreshGraphicsSettings maps each one to a Unity QualitySettings value, e.g. x2 becomes
        /// antiAliasing 2.
        /// </summary>
        public VisAnisotropic AnisotropicMode = VisAnisotropic.ForceEnable;
        public VisAntiAliasing AntialiasingMode = VisAntiAliasing.x2;
        public VisTextureQuality TextureQuality = VisTextureQuality.Full;
        public Dictionary<Achievement, bool> CompletedAchievementsSteam = new Dictionary<Achievement, bool>();
        /// <summary>
        /// The game-specific engine creates this in the constructor. It appends its own keys after
        /// the universal ones in SerializeTo, reads them in DeserializeFrom and gets its own call
        /// in RefreshGraphicsSettings.
        /// </summary>
        public IGameSettings_GameSpecific GameSpecificSubObject;

        
        /// <summary>
        /// Set only at the end of LoadFromDisk's default pass. GetSettingsProperlyLoaded requires
        /// it, so an instance made with the constructor alone throws from every typed getter and
        /// setter.
        /// </summary>
        private bool HaveSetDefaultSettingValues;

        /// <summary>
        /// Stored in the settings file as one nested string under AllTimeStatistics. Files older
        /// than the SettingsConvertedToXML version leave this freshly constructed set in place.
        /// </summary>
        public StatisticSet AllTimeStatistics = new StatisticSet(StatisticsSetType.PerInstallation);

        public bool LastIronman;
        #endregion
        #region Unity-Specific Behavioral Settings
        /// <summary>
        /// DoGraphicsSettingsNeedARefresh starts true so the first RefreshGraphicsSettings call
        /// applies everything. That call clears it, and LoadFromDisk sets it again on each new
        /// instance.
        /// </summary>
        public bool 
            UseSoftParticles = false,
            BillboardsFaceCameraPosition = false,
            DoGraphicsSettingsNeedARefresh = true;
        public float 
            DebugVisualUpdateSecondsIntervalLength = .02f;
        #endregion
        #region Value Settings
        /// <summary>
        /// There is one sparse lookup per value kind, keyed by the settings-table row, and a row's
        /// Type decides which lookup holds it. Every switch over Type in this class must send the
        /// same Type to the same lookup, or a value would be written to one lookup and read from
        /// another.
        /// </summary>
        private ZenmevelSparseLookup<ZenmevelSetting, bool> _DoNotReferenceDirectly_BoolSettings = new ZenmevelSparseLookup<ZenmevelSetting, bool>();
        private ZenmevelSparseLookup<ZenmevelSetting, int> _DoNotReferenceDirectly_IntSettings = new ZenmevelSparseLookup<ZenmevelSetting, int>();
        private ZenmevelSparseLookup<ZenmevelSetting, float> _DoNotReferenceDirectly_FloatSettings = new ZenmevelSparseLookup<ZenmevelSetting, float>();
        private ZenmevelSparseLookup<ZenmevelSetting, FInt> _DoNotReferenceDirectly_FIntSettings = new ZenmevelSparseLookup<ZenmevelSetting, FInt>();
        private ZenmevelSparseLookup<ZenmevelSetting, string> _DoNotReferenceDirectly_StringSettings = new ZenmevelSparseLookup<ZenmevelSetting, string>();
        /// <summary>
        /// Saved and loaded under the NumberOfMinutesToAllowPlay key; a file without that key keeps
        /// this default.
        /// </summary>
        private const int DEFAULT_NumberOfMinutesToAllowPlay = -1;
        public int NumberOfMinutesToAllowPlay = DEFAULT_NumberOfMinutesToAllowPlay;
        /// <summary>
        /// Static and reused by every save, so SaveToDisk_Instance resets it with StartNewFile
        /// before each write instead of allocating a new buffer.
        /// </summary>
        private static readonly ZenmevelXMLSerializationBuffer serializationBuffer = new ZenmevelXMLSerializationBuffer();
        /// <summary>
        /// Caches that map a universal enum value to its table row. Each is sized by its enum's
        /// Length member, so every member below Length has a slot. Slots start null and are filled
        /// on first use by the enum-based getters and setters.
        /// </summary>
        private ZenmevelSetting[] BoolLookupByEnum = new ZenmevelSetting[(int)ZenmevelBoolSetting_Universal.Length];
        private ZenmevelSetting[] IntLookupByEnum = new ZenmevelSetting[(int)ZenmevelIntSetting_Universal.Length];
        private ZenmevelSetting[] FloatLookupByEnum = new ZenmevelSetting[(int)ZenmevelFloatSetting_Universal.Length];
        private ZenmevelSetting[] FIntLookupByEnum = new ZenmevelSetting[(int)ZenmevelFIntSetting_Universal.Length];
        private ZenmevelSetting[] StringLookupByEnum = new ZenmevelSetting[(int)ZenmevelStringSetting_Universal.Length];
        #endregion
        #region Last Used States
        /// <summary>
        /// Set from the game-specific engine in the constructor, then overwritten by a loaded file
        /// only if the file holds this key.
        /// </summary>
        public string UpdateCheckFilenameWithoutExtension = string.Empty;
        public string LastSavegameFile = string.Empty;
        public string LastSavegameCampaign = string.Empty;
        public string LastProfileNameSelected = string.Empty;
        public string AudioCheck = string.Empty;
        #endregion
        /// <summary>
        /// Handed to ZenmevelPlayerData for both loading and saving, so the two always address the
        /// same stored data.
        /// </summary>
        private const string FILENAME_WITHOUT_EXTENSION = "newsettings";
        /// <summary>
        /// Static log that LoadFromDisk clears at the start of each load and installs as
        /// ZenmevelXML.CurrentErrorLog while the file is read.
        /// </summary>
        private static readonly ZenmevelCharacterBuffer deserializationErrorBuffer = new ZenmevelCharacterBuffer();

        /// <summary>
        /// Only asks the game-specific engine for its defaults. Table-driven values are not seeded
        /// here, which is why LoadFromDisk fills them afterwards.
        /// </summary>
        public GameSettings()
        {
            this.UpdateCheckFilenameWithoutExtension = Engine_Universal.GameSpecificEngine.GetDefaultUpdateCheckFilenameWithoutExtension();
            this.GameSpecificSubObject = Engine_Universal.GameSpecificEngine.ConstructGameSpecificSubObject_GameSettings();
        }

        /// <summary>
        /// Static entry point that saves whatever instance Current holds. It may run off the main
        /// thread; in that case the PlayerPrefs cleanup is skipped, because Unity's PlayerPrefs API
        /// belongs to the main thread.
        /// </summary>
        public static void SaveToDisk()
        {
            // unity's internal fullscreen key will mess up saving settings, so get rid of it
            if ( Engine_Universal.CalculateIsCurrentThreadMainThead() )
            {
                // Must match Unity's key name character for character, or HasKey finds nothing and
                // the key survives.
                string fullscreenKey = "Screenmanager Is Fullscreen mode";
                // Unit tests skip the PlayerPrefs calls entirely but still save the settings
                // below.
                if ( !Engine_Universal.InUnitTestMode )
                    GameSettings.UnityAssassinateFullscreenKey( fullscreenKey );
            }
            if ( Current != null )
                Current.SaveToDisk_Instance();
        }
        /// <summary>
        /// Deletes the key only when it is present, then saves PlayerPrefs in either case so the
        /// deletion is written out.
        /// </summary>
        private static void UnityAssassinateFullscreenKey( string fullscreenKey )
        {
            if ( PlayerPrefs.HasKey( fullscreenKey ) )
                PlayerPrefs.DeleteKey( fullscreenKey );
            PlayerPrefs.Save();
        }
        /// <summary>
        /// The buffer is a static shared by all saves, so the start, serialize and finish steps
        /// must run in this order without another save in between. Otherwise two saves would mix
        /// their output in one buffer.
        /// </summary>
        private void SaveToDisk_Instance()
        {
            ZenmevelXMLSerializationBuffer SerializedFile = GameSettings.serializationBuffer;

            SerializedFile.StartNewFile();
            this.SerializeTo( SerializedFile );
            SerializedFile.FinishCurrentFile();

            // The finished document is stored as a single string under the fixed file name that
            // LoadFromDisk reads.
            ZenmevelPlayerData.SavePlayerData( GameSettings.FILENAME_WITHOUT_EXTENSION, SerializedFile.ToString() );
        }

        /// <summary>
        /// Writes the version key first, then one entry per settings-table row, then the fixed
        /// fields, the statistics and finally the game-specific keys. A row whose Type matches no
        /// case below is not written at all.
        /// </summary>
        public void SerializeTo( ZenmevelXMLSerializationBuffer Buffer )
        {
            // This is always the running build's version, so a file saved now no longer counts as
            // older for the override check in DeserializeFrom.
            Buffer.Add("GameVersion", GameVersionTable.Instance.CurrentVersion.InternalName);
            // Walks the table rather than the lookups, so a row added to the table is saved as
            // long as its Type is handled here and LoadFromDisk has seeded it.
            for (int i = 0; i < ZenmevelSettingTable.Instance.Rows.Count; i++)
            {
                ZenmevelSetting Setting = ZenmevelSettingTable.Instance.Rows[i];
                switch (Setting.Type)
                {
                    case ZenmevelSettingType.BoolToggle:
                    case ZenmevelSettingType.BoolHidden:
                        Buffer.Add(Setting.InternalName, this._DoNotReferenceDirectly_BoolSettings[Setting]);
                        break;
                    case ZenmevelSettingType.IntTextbox:
                    case ZenmevelSettingType.IntHidden:
                    case ZenmevelSettingType.IntDropdown:
                    case ZenmevelSettingType.IntSlider:
                        Buffer.Add(Setting.InternalName, this._DoNotReferenceDirectly_IntSettings[Setting]);
                        break;
                    case ZenmevelSettingType.FloatSlider:
                    case ZenmevelSettingType.FloatHidden:
                        Buffer.Add(Setting.InternalName, this._DoNotReferenceDirectly_FloatSettings[Setting]);
                        break;
                    case ZenmevelSettingType.FIntHidden:
                        // FInt is written as the decimal number that DeserializeFrom reads back.
                        Buffer.Add(Setting.InternalName, this._DoNotReferenceDirectly_FIntSettings[Setting].ReadableString);
                        break;
                    case ZenmevelSettingType.StringHidden:
                        Buffer.Add(Setting.InternalName, this._DoNotReferenceDirectly_StringSettings[Setting]);
                        break;
                }
            }
            //other stuff
            Buffer.Add("UseSoftParticles", this.UseSoftParticles);
            // Enums are written with AddEnum and read back with FillEnum in DeserializeFrom under
            // the same key names.
            Buffer.AddEnum<VisAnisotropic>("AnisotropicMode",this.AnisotropicMode);
            Buffer.AddEnum<VisAntiAliasing>("AntialiasingMode",this.AntialiasingMode);
            Buffer.AddEnum<VisTextureQuality>("TextureQuality", this.TextureQuality);
            Buffer.Add("BillboardsFaceCameraPosition", this.BillboardsFaceCameraPosition);
            Buffer.Add("UpdateCheckFilenameWithoutExtension", this.UpdateCheckFilenameWithoutExtension);
            Buffer.Add("NumberOfMinutesToAllowPlay", this.NumberOfMinutesToAllowPlay);
            Buffer.Add("LastSavegameFile", this.LastSavegameFile);
            Buffer.Add("LastSavegameCampaign", this.LastSavegameCampaign);
            Buffer.Add("LastIronman", this.LastIronman);
            Buffer.Add("LastProfileNameSelected", this.LastProfileNameSelected);
            Buffer.Add("AudioCheck", this.AudioCheck);
            Buffer.Add("DebugVisualUpdateSecondsIntervalLength", this.DebugVisualUpdateSecondsIntervalLength);

            // Statistics serialize into a separate static buffer, and the result is stored as one
            // string value. The buffer is cleared first so text from an earlier save does not leak
            // in.
            tempStatisticsBuffer.Clear(false, ShouldWriteToSerializationTester.No);
            this.AllTimeStatistics.SerializeTo(tempStatisticsBuffer);
            Buffer.Add("AllTimeStatistics", tempStatisticsBuffer.ToString());

            // Cleared again so the static buffer does not keep holding this save's statistics
            // text.
            tempStatisticsBuffer.Clear(false, ShouldWriteToSerializationTester.No);
            // The game-specific object writes straight into the main XML buffer, not into a nested
            // string like the statistics.
            this.GameSpecificSubObject.SerializeTo(Buffer);
        }

        /// <summary>
        /// Seeds a new instance with defaults and publishes it as Current before reading anything
        /// from disk. Any early return below (empty data, parse error, unknown or too-old version)
        /// therefore leaves the game running on defaults. Only when both version checks pass does
        /// DeserializeFrom overwrite those defaults.
        /// </summary>
        public static void LoadFromDisk()
        {
            // When nothing was loaded before, Current points at the new instance at once, even
            // before the table check below.
            GameSettings NewSettings = new GameSettings();
            if (GameSettings.Current == null)
                GameSettings.Current = NewSettings;

            // The defaults below come from the table rows, so the table's values must be
            // initialized before this pass.
            if (!ZenmevelSettingTable.Instance.SettingsValuesHaveBeenInitialized)
                throw new Exception("Tried to load settings from disk before initializing settings table");

            //Setup every value with its default value so that settings from the settings table that don't exist are given a sensible default
            for (int i = 0; i < ZenmevelSettingTable.Instance.Rows.Count; i++)
            {
                ZenmevelSetting Setting = ZenmevelSettingTable.Instance.Rows[i];
                switch (Setting.Type)
                {
                    case ZenmevelSettingType.BoolToggle:
                    case ZenmevelSettingType.BoolHidden:
                        NewSettings._DoNotReferenceDirectly_BoolSettings[Setting] = Setting.DefaultBoolValue;
                        break;
                    case ZenmevelSettingType.IntTextbox:
                    case ZenmevelSettingType.IntHidden:
                    case ZenmevelSettingType.IntDropdown:
                    case ZenmevelSettingType.IntSlider:
                        NewSettings._DoNotReferenceDirectly_IntSettings[Setting] = Setting.DefaultIntValue;
                        break;
                    case ZenmevelSettingType.FloatSlider:
                    case ZenmevelSettingType.FloatHidden:
                        NewSettings._DoNotReferenceDirectly_FloatSettings[Setting] = Setting.DefaultFloatValue;
                        break;
                    case ZenmevelSettingType.FIntHidden:
                        NewSettings._DoNotReferenceDirectly_FIntSettings[Setting] = Setting.DefaultFIntValue;
                        break;
                    case ZenmevelSettingType.StringHidden:
                        NewSettings._DoNotReferenceDirectly_StringSettings[Setting] = Setting.DefaultStringValue;
                        break;
                }
            }
            // From here on the typed accessors work on NewSettings, since
            // GetSettingsProperlyLoaded checks this flag.
            NewSettings.HaveSetDefaultSettingValues = true; 
            NewSettings.DoGraphicsSettingsNeedARefresh = true;
            // Replaces any earlier instance; code still holding the old reference keeps seeing the
            // old values.
            GameSettings.Current = NewSettings;

            // An empty string means there is nothing to read, so the seeded defaults stand.
            string text = ZenmevelPlayerData.LoadPlayerData(GameSettings.FILENAME_WITHOUT_EXTENSION);
            if (text.Length <= 0)
                return;

            ZenmevelXMLElement LoadedValues;
            try
            {
                // Parse failures are logged and leave the defaults in place. The error log is not
                // installed yet, so nothing needs resetting on this path.
                LoadedValues = ZenmevelXMLElement.GetFor(ZenmevelXML.ZenmevelParseRootElement(text));
            }
            catch (Exception ex)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Error deserializing game settings: \n" + ex, Verbosity.ShowAsError);
                return;
            }

            //set up the error log
            deserializationErrorBuffer.Clear();
            // Each return from here on sets CurrentErrorLog back to null, so the shared log is
            // active only while this file is read.
            ZenmevelXML.CurrentErrorLog = deserializationErrorBuffer;
            //check game version
            string VersionText = string.Empty;
            // Read before the version lookup; a missing key leaves VersionText empty.
            LoadedValues.Fill("GameVersion", ref VersionText, true);
            //suppress unrequested reads, because game-specific subobjects will request all their subnodes anyway, and need to not trigger our own dirty flag
            LoadedValues.SuppressUnreqeuestedCheckOnThisNode = true;
            // A null row means the file names a version that this build's version table does not
            // contain, and the file is then ignored.
            GameVersion FileVersion = GameVersionTable.Instance.GetRowByName(VersionText, false, null);
            if (FileVersion == null)
            {
                ZenmevelDebugging.ZenmevelDebugLog("You're trying to load a settings file from version " + VersionText + ", but you're only at version " + GameVersionTable.Instance.CurrentVersion.GetAsString() + ".  Sorry, no can do!", Verbosity.ShowAsError);
                ZenmevelXML.CurrentErrorLog = null; 
                return;
            }
            else if (FileVersion.AmITooOldToBeValid_ForSettings)
            {
                // The version is known but flagged too old for settings, so the file is ignored
                // and the defaults stay.
                ZenmevelDebugging.ZenmevelDebugLog("You're trying to load a settings file from version " + FileVersion.GetAsString() + ", which is too old.  Sorry about that!", Verbosity.ShowAsError);
                ZenmevelXML.CurrentErrorLog = null;
                return;
            }
            // Reached only for a known, recent-enough version; the values already seeded act as
            // fallbacks for keys the file lacks.
            NewSettings.DeserializeFrom(LoadedValues, FileVersion);
            //if any deserialization errors, log those (we already know that this is a valid file version, don't need to worry about that)
            if ( !ZenmevelXML.CurrentErrorLog.GetIsEmpty() )
            {
                // Errors gathered by the installed log during DeserializeFrom are reported
                // together, and the defaults or values already read stay in place.
                ZenmevelDebugging.ZenmevelDebugLog("GameSettings deserialization error log:\n" + ZenmevelXML.CurrentErrorLog.ToString(), Verbosity.ShowAsError);
            }
            ZenmevelXML.CurrentErrorLog = null;

        }

        /// <summary>
        /// One static buffer per direction for the nested statistics string, shared by every
        /// instance like the other serialization buffers.
        /// </summary>
        private static readonly ZenmevelSerializationBuffer tempStatisticsBuffer = new ZenmevelSerializationBuffer( ZenmevelSerializationMode.CharArray, true, false );
        private static readonly ZenmevelDeserializationBuffer tempStatisticsDeserializationBuffer = new ZenmevelDeserializationBuffer( ZenmevelSerializationMode.CharArray, true );
        /// <summary>
        /// For each table row, this starts from the row's default and lets the file overwrite it,
        /// unless the row asks for its default to win over files from older versions. Numeric kinds
        /// are then clamped to the row's range. Each value is seeded before Fill, so an absent key
        /// still leaves a sensible value.
        /// </summary>
        public void DeserializeFrom( ZenmevelXMLElement Element, GameVersion DeserializingFromGameVersion )
        {
            for (int i = 0; i < ZenmevelSettingTable.Instance.Rows.Count; i++)
            {
                ZenmevelSetting Setting = ZenmevelSettingTable.Instance.Rows[i];


                // True only when the row names a version and the file is older than it. For
                // example, if a row names version B and the file came from an earlier version A,
                // the saved value is skipped and the default is stored. Because the next save
                // writes the current version, this reset happens once per old file.
                bool OverrideUserValue = (Setting.DefaultShouldOverrideUserValueIfOlderThanVersion != null && DeserializingFromGameVersion.GetLessThan(Setting.DefaultShouldOverrideUserValueIfOlderThanVersion));
                switch (Setting.Type)
                {
                    case ZenmevelSettingType.BoolToggle:
                    case ZenmevelSettingType.BoolHidden:
                        {
                            bool Value = Setting.DefaultBoolValue;
                            if ( !OverrideUserValue )
                                Element.Fill(Setting.InternalName, ref Value, false);
                            this._DoNotReferenceDirectly_BoolSettings[Setting] = Value;
                        }
                        break;
                    case ZenmevelSettingType.IntTextbox:
                    case ZenmevelSettingType.IntHidden:
                    case ZenmevelSettingType.IntDropdown:
                    case ZenmevelSettingType.IntSlider:
                        {
                            int Value = Setting.DefaultIntValue;
                            if (!OverrideUserValue)
                                Element.Fill(Setting.InternalName, ref Value, false);
                            // The lower bound always applies; e.g. with MinIntValue 0, a stored -5
                            // becomes 0.
                            if (Value < Setting.MinIntValue)
                                Value = Setting.MinIntValue;
                            // The upper bound applies only when the maximum is positive and above
                            // the minimum, so a row with MaxIntValue 0 has no upper limit. For
                            // example, Min 0 and Max 100 turn 150 into 100, while Min 0 and Max 0
                            // keep 150.
                            if (Setting.MaxIntValue > 0 && Setting.MaxIntValue > Setting.MinIntValue && Value > Setting.MaxIntValue)
                                Value = Setting.MaxIntValue;
                            this._DoNotReferenceDirectly_IntSettings[Setting] = Value;
                        }
                        break;
                    case ZenmevelSettingType.FloatSlider:
                    case ZenmevelSettingType.FloatHidden:
                        {
                            float Value = Setting.DefaultFloatValue;
                            if (!OverrideUserValue)
                                Element.Fill(Setting.InternalName, ref Value, false);
                            // Same clamping as the int case: Min 0.5 and Max 2 turn 0.1 into 0.5
                            // and 3 into 2, and a maximum of 0 or below leaves the top open.
                            if (Value < Setting.MinFloatValue)
                                Value = Setting.MinFloatValue;
                            if (Setting.MaxFloatValue > 0 && Setting.MaxFloatValue > Setting.MinFloatValue && Value > Setting.MaxFloatValue)
                                Value = Setting.MaxFloatValue;
                            this._DoNotReferenceDirectly_FloatSettings[Setting] = Value;
                        }
                        break;
                    case ZenmevelSettingType.FIntHidden:
                        {
                            FInt Value = Setting.DefaultFIntValue;
                            if (!OverrideUserValue)
                                Element.Fill(Setting.InternalName, ref Value, false);
                            // Same clamping rules, using FInt's own comparison operators, with
                            // FInt.Zero as the threshold for having a maximum.
                            if (Value < Setting.MinFIntValue)
                                Value = Setting.MinFIntValue;
                            if (Setting.MaxFIntValue > FInt.Zero && Setting.MaxFIntValue > Setting.MinFIntValue && Value > Setting.MaxFIntValue)
                                Value = Setting.MaxFIntValue;
                            this._DoNotReferenceDirectly_FIntSettings[Setting] = Value;
                        }
                        break;
                    case ZenmevelSettingType.StringHidden:
                        {
                            // Strings are stored as read, with no range or length checks.
                            string Value = Setting.DefaultStringValue;
                            if (!OverrideUserValue)
                                Element.Fill(Setting.InternalName, ref Value, false);
                            this._DoNotReferenceDirectly_StringSettings[Setting] = Value;
                        }
                        break;
                }
            }
            //other stuff
            Element.Fill("UseSoftParticles", ref this.UseSoftParticles, false);
            Element.FillEnum<VisAnisotropic>("AnisotropicMode", ref this.AnisotropicMode, false);
            Element.FillEnum<VisAntiAliasing>("AntialiasingMode", ref this.AntialiasingMode, false);
            Element.FillEnum<VisTextureQuality>("TextureQuality", ref this.TextureQuality, false);
            Element.Fill("BillboardsFaceCameraPosition", ref this.BillboardsFaceCameraPosition, false);
            Element.Fill("UpdateCheckFilenameWithoutExtension", ref this.UpdateCheckFilenameWithoutExtension, false);

            Element.Fill("NumberOfMinutesToAllowPlay", ref this.NumberOfMinutesToAllowPlay, false);
            Element.Fill("LastSavegameCampaign", ref this.LastSavegameCampaign, false);
            Element.Fill("LastSavegameFile", ref this.LastSavegameFile, false);
            Element.Fill("LastIronman", ref this.LastIronman, false);
            string text = this.LastProfileNameSelected;
            Element.Fill("LastProfileNameSelected", ref text, false);
            this.LastProfileNameSelected = text;
            // The DebugVisualUpdateSecondsIntervalLength read sits at the end of this line, so it
            // is easy to miss when matching keys against SerializeTo.
            Element.Fill("AudioCheck", ref this.AudioCheck, false);Element.Fill("DebugVisualUpdateSecondsIntervalLength", ref this.DebugVisualUpdateSecondsIntervalLength, false);

            // Statistics are read only from files at or after the SettingsConvertedToXML version;
            // older files keep the AllTimeStatistics already on this instance.
            if (DeserializingFromGameVersion.GetGreaterThanOrEqualTo("SettingsConvertedToXML"))
            {
                string StatText = string.Empty;
                Element.Fill("AllTimeStatistics", ref StatText, false);
                // The nested string is loaded into the static buffer together with the file's
                // version before parsing.
                tempStatisticsDeserializationBuffer.ClearAndSwitchTo( StatText, false, DeserializingFromGameVersion, ShouldWriteToSerializationTester.No );
                // Replaces the set with the newly built one rather than merging into the existing
                // statistics.
                this.AllTimeStatistics = StatisticSet.DeserializeFrom(StatisticsSetType.PerInstallation, tempStatisticsDeserializationBuffer, "GameSettingsDeser");
            }

            // Runs last, with the same element and file version as the universal settings.
            this.GameSpecificSubObject.DeserializeFrom(Element, DeserializingFromGameVersion);
        }

        /// <summary>
        /// Applies the stored display and quality values to Unity at most once per request. It
        /// returns at once unless DoGraphicsSettingsNeedARefresh is set, and clears that flag
        /// before doing any work. After changing a value, a caller must set the flag again for the
        /// next call to act.
        /// </summary>
        public void RefreshGraphicsSettings()
        {
            if (!this.DoGraphicsSettingsNeedARefresh)
                return;
            this.DoGraphicsSettingsNeedARefresh = false;
            // The resolution changes only when the size or the fullscreen state differs from what
            // Unity reports, so repeated refreshes with unchanged values skip SetResolution.
            Resolution currentResolution = Screen.currentResolution;
            bool doesRequireChange = false;
            
            // UseFullscreen picks between the Fullscreen and Window size pairs; the other pair is
            // ignored for this call.
            bool fullscreen = GetBool(ZenmevelBoolSetting_Universal.UseFullscreen);
            if ( fullscreen )
            {
                // For example, fullscreen with a stored 1920x1080 while Unity reports 1920x1080 in
                // a window still triggers a change, because Screen.fullScreen is false.
                if(currentResolution.width != GetInt( ZenmevelIntSetting_Universal.FullscreenWidth ) || currentResolution.height != GetInt( ZenmevelIntSetting_Universal.FullscreenHeight ) || !Screen.fullScreen)
                {
                    doesRequireChange = true;
                    Screen.SetResolution(GetInt( ZenmevelIntSetting_Universal.FullscreenWidth ), GetInt( ZenmevelIntSetting_Universal.FullscreenHeight ), true);
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine("Resolution changed to fullscreen " + GetInt( ZenmevelIntSetting_Universal.FullscreenWidth ) + "x" + GetInt( ZenmevelIntSetting_Universal.FullscreenHeight ), Verbosity.DoNotShowAndAlsoDoNotSendToUnityLog);
                }
            }
            else
            {
                // Mirror of the fullscreen check: a size mismatch, or currently being fullscreen,
                // forces a windowed SetResolution.
                if(currentResolution.width != GetInt( ZenmevelIntSetting_Universal.WindowWidth ) || currentResolution.height != GetInt( ZenmevelIntSetting_Universal.WindowHeight ) || Screen.fullScreen)
                {
                    doesRequireChange = true;
                    Screen.SetResolution(GetInt( ZenmevelIntSetting_Universal.WindowWidth ), GetInt( ZenmevelIntSetting_Universal.WindowHeight ), false);
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine("Resolution changed to windowed " + GetInt( ZenmevelIntSetting_Universal.WindowWidth ) + "x" + GetInt( ZenmevelIntSetting_Universal.WindowHeight ), Verbosity.DoNotShowAndAlsoDoNotSendToUnityLog);
                }
            }
            // The no-change case is logged as well, so the log shows every refresh.
            if ( !doesRequireChange )
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("No resolution change was required.", Verbosity.DoNotShowAndAlsoDoNotSendToUnityLog);

            // These two flags are copied across unchanged, whether or not the resolution changed.
            QualitySettings.softParticles = this.UseSoftParticles;
            QualitySettings.billboardsFaceCameraPosition = this.BillboardsFaceCameraPosition;

            // An enum value with no case leaves Unity's current setting untouched; the two
            // switches below behave the same way.
            switch (this.AnisotropicMode)
            {
                case VisAnisotropic.Disable:
                    QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
                    break;
                case VisAnisotropic.Enable:
                    QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
                    break;
                case VisAnisotropic.ForceEnable:
                    QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
                    break;
            }

            // Maps to Unity's multisample count: x4 becomes 4, and Off becomes 0.
            switch (this.AntialiasingMode)
            {
                case VisAntiAliasing.Off:
                    QualitySettings.antiAliasing = 0;
                    break;
                case VisAntiAliasing.x2:
                    QualitySettings.antiAliasing = 2;
                    break;
                case VisAntiAliasing.x4:
                    QualitySettings.antiAliasing = 4;
                    break;
                case VisAntiAliasing.x8:
                    QualitySettings.antiAliasing = 8;
                    break;
            }

            // masterTextureLimit counts mip levels dropped, so Half (1) halves texture resolution
            // and Quarter (2) quarters it.
            switch (this.TextureQuality)
            {
                case VisTextureQuality.Full:
                    QualitySettings.masterTextureLimit = 0;
                    break;
                case VisTextureQuality.Half:
                    QualitySettings.masterTextureLimit = 1;
                    break;
                case VisTextureQuality.Quarter:
                    QualitySettings.masterTextureLimit = 2;
                    break;
            }
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("Applied graphics settings: " +
                "\nAntialiasingMode:" + this.AntialiasingMode +
                "\nUseSoftParticles:" + this.UseSoftParticles +
                "\nBillboardsFaceCameraPosition:" + this.BillboardsFaceCameraPosition +
                "\nAnisotropicMode:" + this.AnisotropicMode +
                "\nTextureQuality:" + this.TextureQuality
                , Verbosity.DoNotShowAndAlsoDoNotSendToUnityLog);

            // The sub-object is refreshed after the universal values, and skipped when absent.
            if ( this.GameSpecificSubObject != null )
                this.GameSpecificSubObject.RefreshGraphicsSettings();
        }
        public void RefreshAudioSettings()
        {
        }

        #region Key/Value Settings Access
        /// <summary>
        /// True only when the table has rows, its values are initialized and this instance has run
        /// LoadFromDisk's default pass. Every typed getter and setter throws when this is false.
        /// </summary>
        public bool GetSettingsProperlyLoaded()
        {
            if ( ZenmevelSettingTable.Instance.Rows.Count <= 0
                  || !ZenmevelSettingTable.Instance.SettingsValuesHaveBeenInitialized || !this.HaveSetDefaultSettingValues )
                return false;

            return true;
        }
        /// <summary>
        /// Warning: this is extremely slow, as it has to go by string!
        /// </summary>
        public bool GetBoolBySetting( string setting )
        {
            // Resolves the row by name, then relies on the row overload for the loaded check;
            // every string-keyed accessor below works the same way.
            ZenmevelSetting Setting = ZenmevelSettingTable.Instance.LookupByName[setting];
            return this.GetBoolBySetting( Setting );
        }
        /// <summary>
        /// Warning: this is extremely slow, as it has to go by string!
        /// </summary>
        public void SetBoolBySetting( string setting, bool NewValue )
        {
            ZenmevelSetting Setting = ZenmevelSettingTable.Instance.LookupByName[setting];
            this.SetBoolBySetting(Setting, NewValue);
        }
        /// <summary>
        /// Row overloads index the lookup directly, with no name resolution and no caching, so they
        /// are the fast path when the row is already at hand.
        /// </summary>
        public bool GetBoolBySetting( ZenmevelSetting setting )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to get bool setting " + (setting == null ? "null" : setting.InternalName) + " before settings properly loaded" );
            return this._DoNotReferenceDirectly_BoolSettings[setting];
        }
        public void SetBoolBySetting( ZenmevelSetting setting, bool NewValue )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to set bool setting " + (setting == null ? "null" : setting.InternalName) + " before settings properly loaded" );
            this._DoNotReferenceDirectly_BoolSettings[setting] = NewValue;
        }
        /// <summary>
        /// Enum accessors resolve the row by the enum member's name once, cache it in the matching
        /// LookupByEnum array, then index straight into the lookup. The int, float, FInt and string
        /// versions below repeat this pattern with their own arrays.
        /// </summary>
        public bool GetBool( ZenmevelBoolSetting_Universal Setting )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to get bool setting " + Setting + " before settings properly loaded" );
            // If the name lookup yields null, the slot stays null and the lookup runs again on the
            // next call.
            if ( this.BoolLookupByEnum[(int)Setting] == null )
                this.BoolLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting Setting2 = this.BoolLookupByEnum[(int)Setting];
            // A missing row is logged and read as false instead of throwing, unlike the not-loaded
            // case above.
            if ( Setting2 == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to read non-existent setting '" + Setting + "'", Verbosity.ShowAsError );
                return false;
            }
            return this._DoNotReferenceDirectly_BoolSettings[Setting2];
        }
        /// <summary>
        /// Writes to a missing row are logged and dropped, so nothing is stored.
        /// </summary>
        public void SetBool( ZenmevelBoolSetting_Universal Setting, bool NewValue )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to set bool setting " + Setting + " before settings properly loaded" );
            if ( this.BoolLookupByEnum[(int)Setting] == null )
                this.BoolLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting Setting2 = this.BoolLookupByEnum[(int)Setting];
            if ( Setting2 == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to write non-existent setting '" + Setting + "'", Verbosity.ShowAsError );
                return;
            }
            this._DoNotReferenceDirectly_BoolSettings[Setting2] = NewValue;
        }
        /// <summary>
        /// Warning: this is extremely slow, as it has to go by string!
        /// </summary>
        public int GetIntBySetting( string setting )
        {
            ZenmevelSetting Setting = ZenmevelSettingTable.Instance.LookupByName[setting];
            return this.GetIntBySetting( Setting );
        }
        /// <summary>
        /// Warning: this is extremely slow, as it has to go by string!
        /// </summary>
        public void SetIntBySetting( string setting, int NewValue )
        {
            ZenmevelSetting Setting = ZenmevelSettingTable.Instance.LookupByName[setting];
            this.SetIntBySetting(Setting, NewValue);            
        }
        public int GetIntBySetting( ZenmevelSetting setting )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to get int setting " + (setting == null ? "null" : setting.InternalName) + " before settings properly loaded" );
            return this._DoNotReferenceDirectly_IntSettings[setting];
        }
        /// <summary>
        /// No Min/Max clamp is applied when setting; only DeserializeFrom clamps. An out-of-range
        /// value set here is therefore saved as is and clamped on the next load.
        /// </summary>
        public void SetIntBySetting( ZenmevelSetting setting, int NewValue )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to set int setting " + (setting == null ? "null" : setting.InternalName) + " before settings properly loaded" );
            this._DoNotReferenceDirectly_IntSettings[setting] = NewValue;
        }
        /// <summary>
        /// Missing rows read as 0, the int counterpart of the bool getter's false.
        /// </summary>
        public int GetInt( ZenmevelIntSetting_Universal Setting )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to get int setting " + Setting + " before settings properly loaded" );
            if ( this.IntLookupByEnum[(int)Setting] == null )
                this.IntLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting Setting2 = this.IntLookupByEnum[(int)Setting];
            if ( Setting2 == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to read non-existent setting '" + Setting + "'", Verbosity.ShowAsError );
                return 0;
            }
            return this._DoNotReferenceDirectly_IntSettings[Setting2];
        }
        /// <summary>
        /// Like SetIntBySetting, this stores the value without the row's range clamp.
        /// </summary>
        public void SetInt( ZenmevelIntSetting_Universal Setting, int NewValue )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to set int setting " + Setting + " before settings properly loaded" );
            if ( this.IntLookupByEnum[(int)Setting] == null )
                this.IntLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting Setting2 = this.IntLookupByEnum[(int)Setting];
            if ( Setting2 == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to write non-existent setting '" + Setting + "'", Verbosity.ShowAsError );
                return;
            }
            this._DoNotReferenceDirectly_IntSettings[Setting2] = NewValue;
        }
        /// <summary>
        /// Warning: this is extremely slow, as it has to go by string!
        /// </summary>
        public float GetFloatBySetting( string setting )
        {
            ZenmevelSetting Setting = ZenmevelSettingTable.Instance.LookupByName[setting];
            return this.GetFloatBySetting( Setting );
        }
        /// <summary>
        /// Warning: this is extremely slow, as it has to go by string!
        /// </summary>
        public void SetFloatBySetting( string setting, float NewValue )
        {
            ZenmevelSetting Setting = ZenmevelSettingTable.Instance.LookupByName[setting];
            this.SetFloatBySetting(Setting, NewValue);
        }
        public float GetFloatBySetting( ZenmevelSetting setting )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to get float setting " + (setting == null ? "null" : setting.InternalName) + " before settings properly loaded" );
            return this._DoNotReferenceDirectly_FloatSettings[setting];
        }
        /// <summary>
        /// Floats are also stored unclamped here; the range applies only when the file is next
        /// loaded.
        /// </summary>
        public void SetFloatBySetting( ZenmevelSetting setting, float NewValue )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to set float setting " + (setting == null ? "null" : setting.InternalName) + " before settings properly loaded" );
            this._DoNotReferenceDirectly_FloatSettings[setting] = NewValue;
        }
        public float GetFloat( ZenmevelFloatSetting_Universal Setting )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to get float setting " + Setting + " before settings properly loaded" );
            if ( this.FloatLookupByEnum[(int)Setting] == null )
                this.FloatLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting Setting2 = this.FloatLookupByEnum[(int)Setting];
            // A missing row is logged and read as 0.0f.
            if ( Setting2 == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to read non-existent setting '" + Setting + "'", Verbosity.ShowAsError );
                return 0.0f;
            }
            return this._DoNotReferenceDirectly_FloatSettings[Setting2];
        }
        public void SetFloat( ZenmevelFloatSetting_Universal Setting, float NewValue )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to set float setting " + Setting + " before settings properly loaded" );
            if ( this.FloatLookupByEnum[(int)Setting] == null )
                this.FloatLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting Setting2 = this.FloatLookupByEnum[(int)Setting];
            if ( Setting2 == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to write non-existent setting '" + Setting + "'", Verbosity.ShowAsError );
                return;
            }
            this._DoNotReferenceDirectly_FloatSettings[Setting2] = NewValue;
        }
        /// <summary>
        /// Warning: this is extremely slow, as it has to go by string!
        /// </summary>
        public FInt GetFIntBySetting( string setting )
        {
            ZenmevelSetting Setting = ZenmevelSettingTable.Instance.LookupByName[setting];
            return this.GetFIntBySetting( Setting );
        }
        /// <summary>
        /// Warning: this is extremely slow, as it has to go by string!
        /// </summary>
        public void SetFIntBySetting( string setting, FInt NewValue )
        {
            ZenmevelSetting Setting = ZenmevelSettingTable.Instance.LookupByName[setting];
            this.SetFIntBySetting(Setting, NewValue);
        }
        public FInt GetFIntBySetting( ZenmevelSetting setting )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to get FInt setting " + (setting == null ? "null" : setting.InternalName) + " before settings properly loaded" );
            return this._DoNotReferenceDirectly_FIntSettings[setting];
        }
        /// <summary>
        /// FInt values set here are also stored without the clamp that DeserializeFrom applies.
        /// </summary>
        public void SetFIntBySetting( ZenmevelSetting setting, FInt NewValue )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to set FInt setting " + (setting == null ? "null" : setting.InternalName) + " before settings properly loaded" );
            this._DoNotReferenceDirectly_FIntSettings[setting] = NewValue;
        }
        public FInt GetFInt( ZenmevelFIntSetting_Universal Setting )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to get FInt setting " + Setting + " before settings properly loaded" );
            if ( this.FIntLookupByEnum[(int)Setting] == null )
                this.FIntLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting Setting2 = this.FIntLookupByEnum[(int)Setting];
            if ( Setting2 == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to read non-existent setting '" + Setting + "'", Verbosity.ShowAsError );
                // FInt.Zero is the missing-row fallback, matching the 0 used by the int and float
                // getters.
                return FInt.Zero;
            }
            return this._DoNotReferenceDirectly_FIntSettings[Setting2];
        }
        public void SetFInt( ZenmevelFIntSetting_Universal Setting, FInt NewValue )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to set FInt setting " + Setting + " before settings properly loaded" );
            if ( this.FIntLookupByEnum[(int)Setting] == null )
                this.FIntLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting Setting2 = this.FIntLookupByEnum[(int)Setting];
            if ( Setting2 == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to write non-existent setting '" + Setting + "'", Verbosity.ShowAsError );
                return;
            }
            this._DoNotReferenceDirectly_FIntSettings[Setting2] = NewValue;
        }
        /// <summary>
        /// Warning: this is extremely slow, as it has to go by string!
        /// </summary>
        public string GetStringBySetting( string setting )
        {
            ZenmevelSetting Setting = ZenmevelSettingTable.Instance.LookupByName[setting];
            return this.GetStringBySetting( Setting );
        }
        /// <summary>
        /// Warning: this is extremely slow, as it has to go by string!
        /// </summary>
        public void SetStringBySetting( string setting, string NewValue )
        {
            ZenmevelSetting Setting = ZenmevelSettingTable.Instance.LookupByName[setting];
            this.SetStringBySetting(Setting, NewValue);
        }
        public string GetStringBySetting( ZenmevelSetting setting )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to get String setting " + (setting == null ? "null" : setting.InternalName) + " before settings properly loaded" );
            return this._DoNotReferenceDirectly_StringSettings[setting];
        }
        public void SetStringBySetting( ZenmevelSetting setting, string NewValue )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to set String setting " + (setting == null ? "null" : setting.InternalName) + " before settings properly loaded" );
            this._DoNotReferenceDirectly_StringSettings[setting] = NewValue;
        }
        public string GetString( ZenmevelStringSetting_Universal Setting )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to get String setting " + Setting + " before settings properly loaded" );
            if ( this.StringLookupByEnum[(int)Setting] == null )
                this.StringLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting Setting2 = this.StringLookupByEnum[(int)Setting];
            if ( Setting2 == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to read non-existent setting '" + Setting + "'", Verbosity.ShowAsError );
                // A missing string row reads as an empty string, not null.
                return string.Empty;
            }
            return this._DoNotReferenceDirectly_StringSettings[Setting2];
        }
        /// <summary>
        /// Same cached-lookup and drop-on-missing pattern as SetBool, storing the string as given.
        /// </summary>
        public void SetString( ZenmevelStringSetting_Universal Setting, string NewValue )
        {
            if ( !this.GetSettingsProperlyLoaded() )
                throw new Exception( "Error: tried to set String setting " + Setting + " before settings properly loaded" );
            if ( this.StringLookupByEnum[(int)Setting] == null )
                this.StringLookupByEnum[(int)Setting] = ZenmevelSettingTable.Instance.LookupByName[Setting.ToString()];
            ZenmevelSetting Setting2 = this.StringLookupByEnum[(int)Setting];
            if ( Setting2 == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to write non-existent setting '" + Setting + "'", Verbosity.ShowAsError );
                return;
            }
            this._DoNotReferenceDirectly_StringSettings[Setting2] = NewValue;
        }
        #endregion
    }
}
