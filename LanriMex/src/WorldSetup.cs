/*
 * Holds the galaxy setup chosen in the lobby: map type, planet naming, seed, scenario, map
 * configuration, per-setting int and string overrides, and the list of faction configurations.
 * Setting overrides are stored sparsely, so only values that were explicitly set are kept, and
 * reads fall back to each setting row's default; the serializers, the copier and the details
 * writer all walk just those stored pairs. The binary writer and reader must use the same field
 * order, with the map configuration last, and the readers branch on the saved game version to
 * handle older layouts. The XML form packs settings into delimited strings and stores faction and
 * map configs as text produced in temporary char buffers. Lobby helpers stamp the time of the last
 * change and rate-limit retransmission.
 */
using IxsaTia;
using System.Text;
using System;
using System.Collections.Generic;

namespace LanriMex
{
    public class WorldSetup
    {
        /// <summary>
        /// MapType, PlanetNameType and Scenario are rows from their data tables and may be null;
        /// CopyTo fills nulls with table defaults (or the "Standard" planet name row) before
        /// copying, and the details writer prints "null" for them.
        /// </summary>
        public MapTypeData MapType;
        public PlanetNameTypeData PlanetNameType;
        public MapConfiguration MapConfig;

        /// <summary>
        /// Seed and ShouldSeedDetailsYet are carried by the binary form and by CopyTo; the XML form
        /// stores Seed but not ShouldSeedDetailsYet.
        /// </summary>
        public int Seed;
        public ScenarioData Scenario;

        /// <summary>
        /// Neither serialized nor copied here; within this class it is only printed by
        /// WriteDetailsToStringBuilder.
        /// </summary>
        public bool ChangedSinceLastMapGenCall;

        /// <summary>
        /// Sparse per-setting overrides keyed by setting row. Only explicitly set values are
        /// stored, and reads of an absent key return the row's DefaultIntValue or
        /// DefaultStringValue. Setting a value equal to the default still stores an entry, which
        /// then gets serialized. Use the Get/Set methods below instead of touching these directly.
        /// </summary>
        private readonly ZenmevelSparseLookup<AIWar2GalaxySetting, int> _DoNotReferenceDirectly_GalaxyIntSettings = new ZenmevelSparseLookup<AIWar2GalaxySetting, int>();
        private readonly ZenmevelSparseLookup<AIWar2GalaxySetting, string> _DoNotReferenceDirectly_GalaxyStringSettings = new ZenmevelSparseLookup<AIWar2GalaxySetting, string>();

        public bool ShouldSeedDetailsYet = false;

        /// <summary>
        /// Positions matter: GetFactionIndexControlledByPlayerAccount returns an index into this
        /// list, and FindActualFactionByConfigName maps a position here straight onto the world's
        /// faction list.
        /// </summary>
        public readonly List<ConfigurationForFaction> FactionConfigurations = new List<ConfigurationForFaction>();

        /// <summary>
        /// Set this every time that we actually change something in this object in any
        /// sort of way while in the lobby.  Can be used to trigger sending the WorldSetup out to everyone else in 
        /// multiplayer, or to just to trigger a redisplay in the UI to better reflect any changes.
        /// </summary>
        public float LobbyWorking_TimeOfLastChanges = -1f;

        #region Construction / Copy

        /// <summary>
        /// Private, so instances come only from Create, CreateCopy and the binary DeserializeFrom;
        /// each one starts with a fresh MapConfig so the serializers and the details writer can
        /// call into it.
        /// </summary>
        private WorldSetup()
        {
            MapConfig = MapConfiguration.Create();
        }

        public static WorldSetup Create()
        {
            WorldSetup result = new WorldSetup();
            return result;
        }

        /// <summary>
        /// The MapConfig made by the constructor is replaced by CopyTo with this setup's MapConfig.
        /// </summary>
        public WorldSetup CreateCopy()
        {
            WorldSetup result = new WorldSetup();

            CopyTo(result);

            return result;
        }

        #endregion

        #region settings things
        #region as a bool
        /// <summary>
        /// Any positive stored value reads as true, while zero and negatives read as false: 2 gives
        /// true and -1 gives false. The bool setters only ever store 1 or 0.
        /// </summary>
        public bool GetBoolBySetting(string setting)
        {
            int result = GetIntBySetting(setting);
            return result > 0;
        }

        public void SetBoolBySetting(string setting, bool NewValue)
        {
            SetIntBySetting(setting, NewValue ? 1 : 0);
        }

        public bool GetBoolBySetting(AIWar2GalaxySetting setting)
        {
            int result = GetIntBySetting(setting);
            return result > 0;
        }

        public void SetBoolBySetting(AIWar2GalaxySetting setting, bool NewValue)
        {
            SetIntBySetting(setting, NewValue ? 1 : 0);
        }
        #endregion
        #region as an int
        /// <summary>
        /// The string overloads resolve the name through the setting table. When the lookup gives
        /// null, the call logs an error and then returns 0 here, returns string.Empty for strings,
        /// or does nothing for setters.
        /// </summary>
        public int GetIntBySetting(string setting)
        {
            AIWar2GalaxySetting rowForSetting = AIWar2GalaxySettingTable.Instance.LookupByName[setting];
            if (rowForSetting == null)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Could not find AIWar2GalaxySetting '" + setting + "'", Verbosity.ShowAsError);
                return 0;
            }
            return GetIntBySetting( rowForSetting );
        }
        public void SetIntBySetting(string setting, int NewValue)
        {
            AIWar2GalaxySetting rowForSetting = AIWar2GalaxySettingTable.Instance.LookupByName[setting];
            if (rowForSetting == null)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Could not find AIWar2GalaxySetting '" + setting + "'", Verbosity.ShowAsError);
                return;
            }
            SetIntBySetting(rowForSetting, NewValue);
        }

        /// <summary>
        /// A null row yields 0. A row with no stored override yields its DefaultIntValue, so a
        /// setting that was never set reads as its default rather than 0.
        /// </summary>
        public int GetIntBySetting(AIWar2GalaxySetting setting)
        {
            if (setting == null)
                return 0;

            //pull the int value for the given galaxy setting, or its default value if it is not found
            if (!_DoNotReferenceDirectly_GalaxyIntSettings.GetHasKey(setting))
                return setting.DefaultIntValue;

            return _DoNotReferenceDirectly_GalaxyIntSettings[setting];
        }

        /// <summary>
        /// A null row is ignored. Otherwise the value is stored even if it matches the default,
        /// which makes the entry show up in every serialized form and in the details output.
        /// </summary>
        public void SetIntBySetting(AIWar2GalaxySetting setting, int NewValue)
        {
            if (setting == null)
                return;
            //set the new value
            _DoNotReferenceDirectly_GalaxyIntSettings[setting] = NewValue;
        }
        #endregion
        #region as a string
        public string GetStringBySetting(string setting)
        {
            AIWar2GalaxySetting rowForSetting = AIWar2GalaxySettingTable.Instance.LookupByName[setting];
            if (rowForSetting == null)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Could not find AIWar2GalaxySetting '" + setting + "'", Verbosity.ShowAsError);
                return string.Empty;
            }
            return GetStringBySetting(rowForSetting);
        }
        public void SetStringBySetting(string setting, string NewValue)
        {
            AIWar2GalaxySetting rowForSetting = AIWar2GalaxySettingTable.Instance.LookupByName[setting];
            if (rowForSetting == null)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Could not find AIWar2GalaxySetting '" + setting + "'", Verbosity.ShowAsError);
                return;
            }
            SetStringBySetting(rowForSetting, NewValue);
        }
        /// <summary>
        /// Uses the same fallback as the int version: string.Empty for a null row, and
        /// DefaultStringValue when no override is stored.
        /// </summary>
        public string GetStringBySetting(AIWar2GalaxySetting setting)
        {
            if (setting == null)
                return string.Empty;

            //pull the string value for the given galaxy setting, or its default value if it is not found
            if (!_DoNotReferenceDirectly_GalaxyStringSettings.GetHasKey(setting))
                return setting.DefaultStringValue;

            return _DoNotReferenceDirectly_GalaxyStringSettings[setting];
        }

        public void SetStringBySetting(AIWar2GalaxySetting setting, string NewValue)
        {
            if (setting == null)
                return;
            //set the new value
            _DoNotReferenceDirectly_GalaxyStringSettings[setting] = NewValue;
        }
        #endregion
        #endregion

        #region ToString / WriteDetailsToStringBuilder
        /// <summary>
        /// Gives a plain-text dump without the color tags that WriteDetailsToStringBuilder can add.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            WriteDetailsToStringBuilder( builder, false );
            return builder.ToString();
        }

        /// <summary>
        /// Returns the first config whose lookup name equals the argument exactly, or null when
        /// none match or the list is empty.
        /// </summary>
        public ConfigurationForFaction FindFactionConfigByName( string FactionLookupNameForTutorialsAndSuch )
        {
            for (int i = 0; i < FactionConfigurations.Count; i++)
            {
                ConfigurationForFaction config = FactionConfigurations[i];
                if (config.LookupNameForTutorialsAndSuch == FactionLookupNameForTutorialsAndSuch)
                    return config;
            }

            return null;
        }

        /// <summary>
        /// Uses the matching config's position i as an index into World_AIW2.Instance.Factions, so
        /// it relies on the world's factions being in the same order as FactionConfigurations.
        /// Returns null when no config matches.
        /// </summary>
        public Faction FindActualFactionByConfigName( string FactionLookupNameForTutorialsAndSuch )
        {
            for (int i = 0; i < FactionConfigurations.Count; i++)
            {
                ConfigurationForFaction config = FactionConfigurations[i];
                if (config.LookupNameForTutorialsAndSuch == FactionLookupNameForTutorialsAndSuch)
                    return World_AIW2.Instance.Factions[i];
            }

            return null;
        }

        /// <summary>
        /// Writes a multi-line readable report: header fields one per line, then the map config,
        /// then the setting overrides as "name:value" pairs joined by ", ", then each faction
        /// config. With IncludeColors set, only the MapConfig heading gets a rich-text color tag
        /// here; the flag is also passed on to each faction config.
        /// </summary>
        public void WriteDetailsToStringBuilder( StringBuilder builder, bool IncludeColors )
        {
            builder.Append( "MapType: " ).Append( this.MapType == null ? "null" : this.MapType.InternalName ).Append( "\n" );
            builder.Append( "PlanetNameType: " ).Append( this.PlanetNameType == null ? "null" : this.PlanetNameType.InternalName ).Append( "\n" );
            builder.Append( "Seed: " ).Append( this.Seed ).Append( "\n" );
            builder.Append( "ShouldSeedDetailsYet: " ).Append( this.ShouldSeedDetailsYet ).Append( "\n" );
            builder.Append( "ChangedSinceLastMapGenCall: " ).Append( this.ChangedSinceLastMapGenCall ).Append( "\n" );
            builder.Append( "Scenario: " ).Append( this.Scenario == null ? "null" : this.Scenario.InternalName ).Append( "\n" );
            if (this.MapConfig == null)
                builder.Append("MapConfig: null\n");
            else
            {
                builder.Append("\n");
                if (IncludeColors)
                    builder.Append("<color=#faaafd>"); //baby pink
                builder.Append("MapConfig:\n");
                if (IncludeColors)
                    builder.Append("</color>");
                MapConfig.WriteDetailsToStringBuilder(builder);
            }
            builder.Append("\n");
            // Example: int overrides A=3 and B=0 print as "Other Int Options: A:3, B:0", while an
            // empty lookup prints "None" instead.
            if (_DoNotReferenceDirectly_GalaxyIntSettings.GetPairCount() == 0)
                builder.Append("Other Int Options: None\n" );
            else
            {
                builder.Append("Other Int Options: " );
                for ( int i = 0; i < _DoNotReferenceDirectly_GalaxyIntSettings.GetPairCount(); i++ )
                {
                    if ( i > 0 )
                        builder.Append( ", " );
                    ZenmevelSparseLookupPair<AIWar2GalaxySetting, int> pair = _DoNotReferenceDirectly_GalaxyIntSettings.GetPairByIndex( i );
                    builder.Append( pair.Key.InternalName );
                    builder.Append( ":" );
                    builder.Append( pair.Value );
                }
                builder.Append( "\n" );
            }
            if ( _DoNotReferenceDirectly_GalaxyStringSettings.GetPairCount() == 0 )
                builder.Append( "Other String Options: None\n" );
            else
            {
                builder.Append( "Other String Options: " );
                for ( int i = 0; i < _DoNotReferenceDirectly_GalaxyStringSettings.GetPairCount(); i++ )
                {
                    if ( i > 0 )
                        builder.Append( ", " );
                    ZenmevelSparseLookupPair<AIWar2GalaxySetting, string> pair = _DoNotReferenceDirectly_GalaxyStringSettings.GetPairByIndex( i );
                    builder.Append( pair.Key.InternalName );
                    builder.Append( ":" );
                    builder.Append( pair.Value );
                }
                builder.Append( "\n" );
            }
            builder.Append( "\n" );
            if ( FactionConfigurations.Count == 0 )
                builder.Append( "FactionConfigurations: None\n" );
            else
            {
                builder.Append( "FactionConfigurations:" );
                for ( int i = 0; i < FactionConfigurations.Count; i++ )
                {
                    builder.Append( "\n" );
                    FactionConfigurations[i].WriteDetailsToStringBuilder( builder, IncludeColors );
                }
            }
        }
        #endregion

        #region Serialization
        /// <summary>
        /// The write order here is the read order in the binary DeserializeFrom: map type, planet
        /// name type, seed, ShouldSeedDetailsYet, scenario, int settings, string settings, faction
        /// configs, map config. Changing one side requires the same change on the other.
        /// ChangedSinceLastMapGenCall and the lobby timestamp are not written.
        /// </summary>
        public void SerializeTo(ZenmevelSerializationBuffer Buffer)
        {
            MapTypeDataTable.Instance.SerializeByInternalName(MapType, Buffer);
            PlanetNameTypeDataTable.Instance.SerializeByInternalName(PlanetNameType, Buffer);
            Buffer.AddItem(Seed);
            Buffer.AddItem(ShouldSeedDetailsYet);
            ScenarioDataTable.Instance.SerializeByInternalName(Scenario, Buffer);
            
            // Each settings block is a count followed by name/value pairs. Settings are written by
            // InternalName so the reader can match them back to rows by name.
            int count = _DoNotReferenceDirectly_GalaxyIntSettings.GetPairCount();
            Buffer.AddItem(count);
            for (int i = 0; i < count; i++)
            {
                ZenmevelSparseLookupPair<AIWar2GalaxySetting, int> pair = _DoNotReferenceDirectly_GalaxyIntSettings.GetPairByIndex(i);
                Buffer.AddItem(pair.Key.InternalName);
                Buffer.AddItem(pair.Value);
            }
            
            count = _DoNotReferenceDirectly_GalaxyStringSettings.GetPairCount();
            Buffer.AddItem(count);
            for (int i = 0; i < count; i++)
            {
                ZenmevelSparseLookupPair<AIWar2GalaxySetting, string> pair = _DoNotReferenceDirectly_GalaxyStringSettings.GetPairByIndex(i);
                Buffer.AddItem(pair.Key.InternalName);
                Buffer.AddItem(pair.Value);
            }
            
            // The count comes before the configs so the reader knows how many
            // ConfigurationForFaction records follow.
            Buffer.AddItem(FactionConfigurations.Count);
            for (int i = 0; i < FactionConfigurations.Count; i++)
                FactionConfigurations[i].SerializeTo(Buffer);
            //NOTE: This must be on the end!
            MapConfig.SerializeTo( Buffer );
        }

        /// <summary>
        /// Reads the layout written by SerializeTo, branching on Buffer.FromGameVersion for data
        /// from older versions.
        /// </summary>
        public static WorldSetup DeserializeFrom(ZenmevelDeserializationBuffer Buffer)
        {
            WorldSetup result = new WorldSetup();

            result.MapType = MapTypeDataTable.Instance.DeserializeByInternalName(Buffer, "WorldSetupDeser");

            // Data from before 0.867 has no planet name type field, so nothing is read and the
            // "Standard" row is used; reading a field here anyway would shift every later read.
            if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 867 ) )
                result.PlanetNameType = PlanetNameTypeDataTable.Instance.DeserializeByInternalName( Buffer, "WorldSetupDeser" );
            else
                result.PlanetNameType = PlanetNameTypeDataTable.Instance.GetRowByName( "Standard", false, null );

            result.Seed = Buffer.ReadInt32();
            result.ShouldSeedDetailsYet = Buffer.ReadBool();
            result.Scenario = ScenarioDataTable.Instance.DeserializeByInternalName( Buffer, "WorldSetupDeser" );
            int count = Buffer.ReadInt32();
            // Before 0.862, the block after the count holds only setting names, with no values and
            // no string block. Each name that still resolves to a row is stored as true, and names
            // without a row are skipped with a hidden log line.
            if ( Buffer.FromGameVersion.GetLessThan( 0, 862 ) )
            {
                for ( int i = 0; i < count; i++ )
                {
                    string settingName = Buffer.ReadString();
                    AIWar2GalaxySetting setting = AIWar2GalaxySettingTable.Instance.GetRowByName( settingName, false, null );
                    if ( setting != null )
                        result.SetBoolBySetting( setting, true ); //presumably it was simply using the value as true
                    else
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Info: Could not find old conduct '" + settingName + "' as a new-style AIWar2GalaxySetting for setting bool to true.", Verbosity.DoNotShow );
                }
            }
            else
            {
                // Current layout: the int pairs, then a second count with the string pairs. Values
                // for unknown names are still read from the buffer, which keeps later fields
                // aligned, and are then dropped.
                for (int i = 0; i < count; i++)
                {
                    string settingName = Buffer.ReadString();
                    int value = Buffer.ReadInt32();
                    AIWar2GalaxySetting setting = AIWar2GalaxySettingTable.Instance.GetRowByName(settingName, false, null);
                    if (setting != null)
                        result.SetIntBySetting(setting, value);
                    else
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Warning: Could not find AIWar2GalaxySetting '" + settingName + "', so its data was discarded.", Verbosity.DoNotShow);
                }
                count = Buffer.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string settingName = Buffer.ReadString();
                    string value = Buffer.ReadString();
                    AIWar2GalaxySetting setting = AIWar2GalaxySettingTable.Instance.GetRowByName(settingName, false, null);
                    if (setting != null)
                        result.SetStringBySetting(setting, value);
                    else
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Warning: Could not find AIWar2GalaxySetting '" + settingName + "', so its data was discarded.", Verbosity.DoNotShow);
                }
            }
            // Faction configs are read in the order they were written, and then MapConfig replaces
            // the one the constructor created.
            count = Buffer.ReadInt32();
            for (int i = 0; i < count; i++)
                result.FactionConfigurations.Add(ConfigurationForFaction.DeserializeFrom(Buffer));
            //NOTE: This must be on the end!
            result.MapConfig = MapConfiguration.DeserializeFrom( Buffer );
            return result;
        }
        #endregion

        #region Serialization to/from a nice, readable, manually-editable XML format
        /// <summary>
        /// Writes named XML entries; ShouldSeedDetailsYet and ChangedSinceLastMapGenCall are not
        /// among them. The settings entries are written only when they have pairs, and the faction
        /// and map configs go through the binary serializer into a temporary char buffer and are
        /// stored as strings.
        /// </summary>
        public void SerializeTo(ZenmevelXMLSerializationBuffer Buffer)
        {
            Buffer.Add("LastSetup_MapType", MapType);
            Buffer.Add("LastSetup_PlanetNameType", PlanetNameType);
            Buffer.Add("LastSetup_Seed", Seed);
            Buffer.Add( "LastSetup_Scenario", Scenario );
            int count = _DoNotReferenceDirectly_GalaxyIntSettings.GetPairCount();

            if ( count > 0 )
            {
                // Pairs are encoded as "name,value" joined by "|", so overrides A=3 and B=0 become
                // "A,3|B,0". The XML reader splits on '|' and then on ',' to undo this.
                StringBuilder builder = new StringBuilder();
                for ( int i = 0; i < count; i++ )
                {
                    if ( i > 0 )
                        builder.Append( "|" );
                    ZenmevelSparseLookupPair<AIWar2GalaxySetting, int> pair = _DoNotReferenceDirectly_GalaxyIntSettings.GetPairByIndex( i );
                    builder.Append( pair.Key.InternalName );
                    builder.Append( "," );
                    builder.Append( pair.Value );
                }
                Buffer.Add("LastSetup_GalaxySettings_Int", builder.ToString() );
            }
            count = _DoNotReferenceDirectly_GalaxyStringSettings.GetPairCount();

            if ( count > 0 )
            {
                StringBuilder builder = new StringBuilder();
                for ( int i = 0; i < count; i++ )
                {
                    if ( i > 0 )
                        builder.Append( "|" );
                    ZenmevelSparseLookupPair<AIWar2GalaxySetting, string> pair = _DoNotReferenceDirectly_GalaxyStringSettings.GetPairByIndex( i );
                    builder.Append( pair.Key.InternalName );
                    builder.Append( "," );
                    builder.Append( pair.Value );
                }
                Buffer.Add("LastSetup_GalaxySettings_String", builder.ToString() );
            }
            // The temporary buffer is released in finally, so it is returned even if a faction
            // config throws; the release runs only if acquiring the buffer succeeded. The faction
            // count is written first for the reader.
            ZenmevelSerializationBuffer subBuffer = null;
            try
            {
                subBuffer = ZenmevelSerializationBuffer.AcquireTemporaryCharBuffer( false );
                subBuffer.AddItem( FactionConfigurations.Count );
                for (int i = 0; i < FactionConfigurations.Count; i++)
                    FactionConfigurations[i].SerializeTo(subBuffer);
                Buffer.Add("LastSetup_FactionConfigurations", subBuffer.ToString());
            }
            finally
            {
                if ( subBuffer != null )
                    ZenmevelSerializationBuffer.ReleaseTemporaryCharBuffer();
            }
            //NOTE: This must be on the end!
            ZenmevelSerializationBuffer subBuffer2 = null;
            // Uses the same acquire/serialize/release pattern as the faction configs, this time
            // for the map configuration.
            try
            {
                subBuffer2 = ZenmevelSerializationBuffer.AcquireTemporaryCharBuffer( false );
                MapConfig.SerializeTo( subBuffer2 );
                Buffer.Add( "LastSetup_MapConfig", subBuffer2.ToString() );
            }
            finally
            {
                if ( subBuffer2 != null )
                    ZenmevelSerializationBuffer.ReleaseTemporaryCharBuffer();
            }
        }

        /// <summary>
        /// Fills this instance in place from a saved element. The game version decides which
        /// entries exist and which stored setting values are ignored.
        /// </summary>
        public void DeserializeFrom(ZenmevelXMLElement Element, GameVersion DeserializingFromGameVersion)
        {
            Element.Fill<MapTypeData>("LastSetup_MapType", MapTypeDataTable.Instance, ref MapType);
            
            // As in the binary reader, saves from before 0.867 have no planet name entry, so the
            // "Standard" row is used.
            if ( DeserializingFromGameVersion.GetGreaterThanOrEqualTo( 0, 867 ) )
                Element.Fill<PlanetNameTypeData>("LastSetup_PlanetNameType", PlanetNameTypeDataTable.Instance, ref PlanetNameType);
            else
                PlanetNameType = PlanetNameTypeDataTable.Instance.GetRowByName( "Standard", false, null );

            // Clearing first means the result holds only settings found in this element, with
            // nothing left over from earlier values.
            _DoNotReferenceDirectly_GalaxyIntSettings.Clear();
            _DoNotReferenceDirectly_GalaxyStringSettings.Clear();
            string galaxySettingString = string.Empty;
            Element.Fill("LastSetup_GalaxySettings_Int", ref galaxySettingString);
            if (galaxySettingString != null && galaxySettingString.Length > 0)
            {
                // Entries with no comma, an unknown setting name, or a value that fails
                // int.TryParse are skipped, so those settings read their defaults.
                string[] arr = galaxySettingString.Split('|');
                for (int i = 0; i < arr.Length; i++)
                {
                    string[] arr2 = arr[i].Split(',');
                    if (arr2.Length >= 2)
                    {
                        string name = arr2[0];
                        AIWar2GalaxySetting row = AIWar2GalaxySettingTable.Instance.GetRowByName(name, false, null);
                        if (row != null)
                        {
                            // When a row names a version and the save is older than it, the stored
                            // value is skipped, so the current default applies instead of the
                            // player's old choice.
                            if ( row.DefaultShouldOverrideUserValueIfOlderThanVersion != null &&
                                 DeserializingFromGameVersion.GetLessThan( row.DefaultShouldOverrideUserValueIfOlderThanVersion ) )
                                continue; //if we're skipping an old one, we don't know if they intended to keep their old value given the newest data... so let it default for them
                            int parsedValue = 0;
                            if (int.TryParse(arr2[1], out parsedValue))
                            {
                                SetIntBySetting(row, parsedValue);
                            }
                        }
                    }
                }
            }
            galaxySettingString = string.Empty;
            Element.Fill("LastSetup_GalaxySettings_String", ref galaxySettingString);
            if (galaxySettingString != null && galaxySettingString.Length > 0)
            {
                // Parses the string settings the same way as the int ones, but the second field is
                // stored as text with no parsing.
                string[] arr = galaxySettingString.Split('|');
                for (int i = 0; i < arr.Length; i++)
                {
                    string[] arr2 = arr[i].Split(',');
                    if (arr2.Length >= 2)
                    {
                        string name = arr2[0];
                        AIWar2GalaxySetting row = AIWar2GalaxySettingTable.Instance.GetRowByName(name, false, null);
                        if (row != null)
                        {
                            if ( row.DefaultShouldOverrideUserValueIfOlderThanVersion != null &&
                                 DeserializingFromGameVersion.GetLessThan( row.DefaultShouldOverrideUserValueIfOlderThanVersion ) )
                                continue; //if we're skipping an old one, we don't know if they intended to keep their old value given the newest data... so let it default for them
                            string value = arr2[1];
                            SetStringBySetting( row, value );
                        }
                    }
                }
            }
            Element.Fill("LastSetup_Seed", ref Seed);
            Element.Fill<ScenarioData>( "LastSetup_Scenario", ScenarioDataTable.Instance, ref Scenario );
            // The list is cleared even when the element has no faction data, so an empty string
            // leaves no configs.
            FactionConfigurations.Clear();
            string factionConfigStrings = Element.GetString( "LastSetup_FactionConfigurations" );
            if (factionConfigStrings.Length > 0) 
            {
                ZenmevelDeserializationBuffer subBuffer = null;
                try
                {
                    // The stored string is loaded into a temporary char buffer tagged with the
                    // save's game version, so ConfigurationForFaction.DeserializeFrom reads it
                    // just as it would binary data from that version.
                    subBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryCharBuffer( false, DeserializingFromGameVersion );
                    subBuffer.ClearAndSwitchTo( factionConfigStrings, subBuffer.IsNetworkInsteadOfDisk, subBuffer.FromGameVersion, ShouldWriteToSerializationTester.No );
                    int factionCount = subBuffer.ReadInt32();
                    for ( int i = 0; i < factionCount; i++ )
                        FactionConfigurations.Add( ConfigurationForFaction.DeserializeFrom( subBuffer ) );
                }
                finally
                {
                    if ( subBuffer != null )
                        ZenmevelDeserializationBuffer.ReleaseTemporaryCharBuffer();
                }
            }
            //NOTE: This must be on the end!
            string mapConfigStrings = Element.GetString( "LastSetup_MapConfig" );
            // An empty map config string leaves the current MapConfig in place.
            if (mapConfigStrings.Length > 0) 
            {
                ZenmevelDeserializationBuffer subBuffer = null;
                try
                {
                    // A failure while reading the map config is logged and swallowed. MapConfig
                    // keeps its prior value because the assignment happens only after a successful
                    // read, and the outer finally still releases the buffer.
                    try
                    {
                        subBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryCharBuffer( false, DeserializingFromGameVersion );
                        subBuffer.ClearAndSwitchTo( mapConfigStrings, subBuffer.IsNetworkInsteadOfDisk, subBuffer.FromGameVersion, ShouldWriteToSerializationTester.No );
                        MapConfig = MapConfiguration.DeserializeFrom( subBuffer );
                    }
                    catch ( Exception e )
                    {
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Could not deserialize the map config data: " + e, Verbosity.ShowAsError );
                    }
                }
                finally
                {
                    if ( subBuffer != null )
                        ZenmevelDeserializationBuffer.ReleaseTemporaryCharBuffer();
                }
            }
        }

        #endregion

        #region Copy To
        /// <summary>
        /// Copies this setup into Other. Before copying, it replaces a null MapType, PlanetNameType
        /// or Scenario on this instance itself with a table default, so the source can change too.
        /// </summary>
        public void CopyTo(WorldSetup Other)
        {
            if (this.MapType == null)
                this.MapType = MapTypeDataTable.Instance.DefaultRow;
            if ( this.PlanetNameType == null )
                this.PlanetNameType = PlanetNameTypeDataTable.Instance.GetRowByName( "Standard", false, null );
            if (this.Scenario == null)
                this.Scenario = ScenarioDataTable.Instance.DefaultRow;

            Other.MapType = this.MapType;
            Other.PlanetNameType = this.PlanetNameType;

            // Other's settings are cleared first, so it ends up with exactly this setup's
            // overrides and none of its own.
            Other._DoNotReferenceDirectly_GalaxyIntSettings.Clear();
            int count = _DoNotReferenceDirectly_GalaxyIntSettings.GetPairCount();
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    ZenmevelSparseLookupPair<AIWar2GalaxySetting, int> pair = _DoNotReferenceDirectly_GalaxyIntSettings.GetPairByIndex(i);
                    Other._DoNotReferenceDirectly_GalaxyIntSettings[pair.Key] = pair.Value;
                }
            }

            Other._DoNotReferenceDirectly_GalaxyStringSettings.Clear();
            count = _DoNotReferenceDirectly_GalaxyStringSettings.GetPairCount();
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    ZenmevelSparseLookupPair<AIWar2GalaxySetting, string> pair = _DoNotReferenceDirectly_GalaxyStringSettings.GetPairByIndex(i);
                    Other._DoNotReferenceDirectly_GalaxyStringSettings[pair.Key] = pair.Value;
                }
            }

            Other.Seed = this.Seed;

            // Each faction config goes into Other through GetCopy rather than being added as the
            // same reference.
            Other.FactionConfigurations.Clear();
            for (int i = 0; i < FactionConfigurations.Count; i++)
                Other.FactionConfigurations.Add(FactionConfigurations[i].GetCopy());
            
            // ChangedSinceLastMapGenCall and LobbyWorking_TimeOfLastChanges are not copied, so
            // Other keeps its own values for those.
            Other.Scenario = Scenario;
            Other.MapConfig = MapConfig;
            Other.ShouldSeedDetailsYet = ShouldSeedDetailsYet;
        }
        #endregion

        #region Set up faction configurations

        /// <summary>
        /// Rebuilds FactionConfigurations from the scenario's defaults, adjusted by the active
        /// tutorial. It returns false and leaves the list untouched when SkipIfExistingDataNotBlank
        /// is set and configs already exist, or when the scenario supplies none; otherwise it
        /// returns true.
        /// </summary>
        public bool SetUpDefaultFactionConfigurations( bool SkipIfExistingDataNotBlank )
        {
            if (SkipIfExistingDataNotBlank)
            {
                if (FactionConfigurations.Count > 0)
                    return false;
            }
            // Scenario and its Implementation are used without a null check, so Scenario must be
            // set before this is called.
            List<ConfigurationForFaction> configList = Scenario.Implementation.GetDefaultFactionConfigurations();
            if (configList == null || configList.Count == 0)
                return false;

            FactionConfigurations.Clear();

            //Load in any faction options for this tutorial
            Tutorial tutorial = World_AIW2.Instance.TutorialOrNull;
            for (int i = 0; i < configList.Count; i++)
            {
                // Works on a copy, so the tutorial's changes land on this setup's entry and not on
                // the scenario's list.
                ConfigurationForFaction config = configList[i].GetCopy();
                if (tutorial != null)
                {
                    // A tutorial setup matched by lookup name can drop the faction entirely, or
                    // adjust its config before it is added.
                    Tutorial.FactionInitialSetup setup = tutorial.FindFactionInitialSetupByName( config.LookupNameForTutorialsAndSuch );
                    if (setup != null)
                    {
                        if ( setup.DoNotAddFaction )
                            continue;
                        setup.ApplyToConfigurationForFaction( config );
                    }
                }
                FactionConfigurations.Add( config );
            }

            // After that, each tutorial setup that is not marked DoNotAddFaction and has an
            // AddNewWithType gets a fresh config with AllowRemoval set to false. The tutorial's
            // settings are applied after the config is added to the list.
            if ( tutorial != null )
            {
                //Also add any new factions that we need to spawn in (but don't have a normal Faction object) for this tutorial as well
                for ( int i = 0; i < tutorial.FactionInitialSetups.Count; i++ )
                {
                    Tutorial.FactionInitialSetup setup = tutorial.FactionInitialSetups[i];
                    if ( setup.DoNotAddFaction )
                        continue;
                    if ( setup == null || setup.AddNewWithType == null )
                        continue;

                    ConfigurationForFaction config = ConfigurationForFaction.Create( setup.NameToMatch, setup.AddNewWithType );
                    config.AllowRemoval = false;
                    FactionConfigurations.Add( config );
                    setup.ApplyToConfigurationForFaction( config );
                }
            }

            return true;
        }

        /// <summary>
        /// For each player account index that no faction config lists, asks the scenario for a new
        /// config and appends a copy; returns true if at least one was added. Example: with
        /// accounts 0 and 1 and only 0 listed, one config is generated, for account 1.
        /// </summary>
        public bool SetUpAnyMissingFactionsForPlayerAccounts()
        {
            bool addedAny = false;

            for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
            {
                int factionIndex = GetFactionIndexControlledByPlayerAccount(i);
                if (factionIndex < 0)
                {
                    ConfigurationForFaction newFactionConfig = Scenario.Implementation.GenerateNewFactionConfigurationForNewlyJoinedPlayer( this, i );
                    if ( newFactionConfig != null )
                    {
                        FactionConfigurations.Add( newFactionConfig.GetCopy() );
                        addedAny = true;
                    }
                }
            }

            return addedAny;
        }

        /// <summary>
        /// Returns the index of the first config whose lobby account list contains the given
        /// account index, skipping configs with null or empty lists; returns -1 when none match.
        /// </summary>
        public int GetFactionIndexControlledByPlayerAccount( int PlayerAccountIndex )
        {
            for (int i = 0; i < FactionConfigurations.Count; i++)
            {
                ConfigurationForFaction config = FactionConfigurations[i];
                if ( config.ControlledByPlayerAccounts_OnlyUseInLobby == null || config.ControlledByPlayerAccounts_OnlyUseInLobby.Count == 0 )
                    continue;
                if ( config.ControlledByPlayerAccounts_OnlyUseInLobby.Contains( PlayerAccountIndex ) )
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Any out-of-range index, including the -1 from the lookup above, gives null instead of
        /// throwing.
        /// </summary>
        public ConfigurationForFaction GetConfigurationForFaction(int FactionConfigIndex)
        {
            if (FactionConfigIndex < 0 || FactionConfigIndex >= FactionConfigurations.Count)
                return null;

            return FactionConfigurations[FactionConfigIndex];
        }

        #endregion

        #region Lobby stuff
        /// <summary>
        /// Just mark as changed
        /// </summary>
        public void LobbyWorking_MarkAsChanged()
        {
            // Stamps the current time since start; the lobby checks below treat any positive stamp
            // as a pending change.
            LobbyWorking_TimeOfLastChanges = ZenmevelTime.TimeSinceStartF;
        }
        /// <summary>
        /// Call this to find out if the WorldSetup has been changed.
        /// Useful when you are polling the timer to do various tasks.
        /// </summary>
        /// <returns>True if something is changed, false otherwise.</returns>
        public bool LobbyWorking_HasBeenChanged()
        {
            // The field starts at -1, so a setup that was never marked reads as unchanged.
            return LobbyWorking_TimeOfLastChanges > 0.0f;
        }
        /// <summary>
        /// Call this when you are doing polling to determine when to send updated WorldSetup information
        /// over the network.  This rate limits by the given amount of time since the last change.
        /// </summary>
        /// <returns>True if there are changes that need to be sent over the network to all players.</returns>
        public bool LobbyWorking_HasBeenChangedAndShouldTransmitChanges( float AmountOfTimeToWaitBetweenTransmissions )
        {
            // Example with a wait of 0.5: a change stamped at 10.0 gives false at 10.3 and true at
            // 10.6. Nothing in this class resets the stamp, so once the wait has passed this keeps
            // returning true until a caller changes the field.
            if (LobbyWorking_TimeOfLastChanges <= 0.0f)
                return false;
            if (ZenmevelTime.TimeSinceStartF - LobbyWorking_TimeOfLastChanges <= AmountOfTimeToWaitBetweenTransmissions )
                return false;
            return true;
        }
        #endregion
    }
}
