/*
 * Holds one player's profile: display name, play time, top score, lists of game identifiers
 * played, won and lost, and a game-specific sub-object built by the engine. Profiles are made with
 * CreateBrandNew or rebuilt by LoadFromDisk through DeserializeFrom, which must read fields in
 * exactly the order SerializeTo writes them. SaveToDisk moves any existing file into a dated
 * backup before writing the new text. Both saving and loading record the filename as
 * GameSettings.Current.LastProfileNameSelected and then save the settings. PopulateLabels and
 * PopulateValues build parallel lists for a stats display.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace IxsaTia
{
    public class PlayerProfile
    {
        #region Singleton
        /// <summary>
        /// Nothing in this class assigns it; callers set it.
        /// </summary>
        public static PlayerProfile Local;
        #endregion

        #region Fields
        public String DisplayName = String.Empty;
        public String Filename = String.Empty;
        public IPlayerProfile_GameSpecific GameSpecificSubObject;
        /// <summary>
        /// These lists keep identifiers in the order they are added; SerializeTo writes each with
        /// its count first, and their Count values are what PopulateValues shows.
        /// </summary>
        public readonly List<String> UniqueFullGameIdentifiersPlayed = new List<String>();
        public readonly List<String> UniqueFullGameIdentifiersWon = new List<String>();
        public readonly List<String> UniqueFullGameIdentifiersLost = new List<String>();
        public Boolean WasCreatedByPlayer = false;
        public Int32 TotalGameSecondsPlayed;
        public Int32 TopScore;
        #endregion

        #region Construction
        /// <summary>
        /// Private, so every profile comes from CreateBrandNew or DeserializeFrom, and both get
        /// their game-specific sub-object here before any serialization touches it.
        /// </summary>
        private PlayerProfile()
		{
            GameSpecificSubObject = Engine_Universal.GameSpecificEngine.ConstructGameSpecificSubObject_PlayerProfile();
		}
        public static PlayerProfile CreateBrandNew(String DisplayName)
        {
            PlayerProfile NewProfile = new PlayerProfile();
            NewProfile.DisplayName = DisplayName;
            // The filename is derived from the display name only at creation; changing DisplayName
            // later does not change it.
            NewProfile.Filename = Engine_Universal.MakeValidFilename(DisplayName);
            return NewProfile;
        }
        #endregion

        #region Persistence Delegate Methods
        /// <summary>
        /// Deletes the files directly inside Profiles and Profiles/Backup after creating those
        /// folders if absent; Directory.GetFiles does not descend, so the Backup folder itself
        /// remains. It then clears the remembered profile name and saves the settings.
        /// </summary>
        public static void OnlyCallForDealingWithMessedUpOldData_ClearOutAllSavedProfiles()
        {
            String Directory = Engine_Universal.CurrentPlayerDataDirectory + "Profiles/";
            String BackupDirectory = Engine_Universal.CurrentPlayerDataDirectory + "Profiles/Backup/";
            if (!System.IO.Directory.Exists(Directory))
                System.IO.Directory.CreateDirectory(Directory);
            if (!System.IO.Directory.Exists(BackupDirectory))
                System.IO.Directory.CreateDirectory(BackupDirectory);

            foreach (String actualFile in System.IO.Directory.GetFiles(BackupDirectory))
            {
                System.IO.File.Delete(actualFile);
            }
            foreach (String actualFile in System.IO.Directory.GetFiles(Directory))
            {
                System.IO.File.Delete(actualFile);
            }
            GameSettings.Current.LastProfileNameSelected = String.Empty;
            GameSettings.SaveToDisk();
        }
        public void SaveToDisk()
        {
            // A profile without a filename gets a new GUID string, so it still gets a file of its
            // own.
            if ( Filename == String.Empty )
                Filename = System.Guid.NewGuid().ToString();

			Filename = Engine_Universal.MakeValidFilename( Filename );
            String Directory = Engine_Universal.CurrentPlayerDataDirectory + "Profiles/";
            String BackupDirectory = Engine_Universal.CurrentPlayerDataDirectory + "Profiles/Backup/";
            if ( !System.IO.Directory.Exists( Directory ) )
                System.IO.Directory.CreateDirectory( Directory );
            if ( !System.IO.Directory.Exists( BackupDirectory ) )
                System.IO.Directory.CreateDirectory( BackupDirectory );

            //also, make a backup of the old one first
            String File = Directory + Filename + ".aiwprof";
            String OldFile = Directory + Filename + ".aiwprof";
            // Backups are named Filename_Year_Month_Day with unpadded numbers, so there is at most
            // one per profile per day; a second save on the same day replaces the earlier backup.
            String BackupFile = BackupDirectory + Filename + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day + ".aiwprof";
            // Backup errors are swallowed, so the save goes on even when the old file cannot be
            // moved.
            try
            {
                if ( System.IO.File.Exists( File ) )
                {
                    if ( System.IO.File.Exists( BackupFile ) )
                        System.IO.File.Delete( BackupFile );

                    System.IO.File.Move( File, BackupFile );
                }
            }
            catch
            { }

			// The whole profile is serialized into a text buffer before the file is touched, so an
			// exception inside SerializeTo leaves the disk unchanged.
			ZenmevelSerializationBuffer Buffer = new ZenmevelSerializationBuffer(ZenmevelSerializationMode.CharArray, true, false);
            this.SerializeTo(Buffer);
            try
            {
                if ( System.IO.File.Exists( OldFile ) )
                    System.IO.File.Delete( OldFile );
                Engine_Universal.AppendTextToFile(OldFile, Buffer.ToString(), 0);

                // Only a successful write records this profile as the last one selected;
                // GameSettings is saved afterwards either way.
                GameSettings.Current.LastProfileNameSelected = Filename;
            }
            catch (Exception e)
            {
                ZenmevelDebugging.ZenmevelDebugLog(e);
                Engine_Universal.GameSpecificEngine.ShowErrorMessage("Could not save your profile!  Your operating system told us access was denied.  This may be a temporary condition that will resolve itself in a few minutes.\n" + e);
            }
            GameSettings.SaveToDisk();
        }
        public static PlayerProfile LoadFromDisk(String Filename, Boolean ComplainIfCannotFind)
        {
            PlayerProfile ReturnData = null;
            String Filepath = Engine_Universal.CurrentPlayerDataDirectory + "/Profiles/" + Filename + ".aiwprof";
            if (File.Exists(Filepath))
            {
				// ReadAllText runs outside the try, so an error reading the file reaches the
				// caller; only deserialization errors are caught and logged, which leaves null as
				// the result.
				ZenmevelDeserializationBuffer Buffer = new ZenmevelDeserializationBuffer(System.IO.File.ReadAllText(Filepath), ZenmevelSerializationMode.CharArray, true, false, null);
                try
                {
                    ReturnData = PlayerProfile.DeserializeFrom(Buffer, Filename);

                    GameSettings.Current.LastProfileNameSelected = Filename;
                }
                catch (Exception e)
                {
                    ZenmevelDebugging.ZenmevelDebugLog(e);
                }
                // Settings are saved after any load attempt on an existing file, including one
                // that failed.
                GameSettings.SaveToDisk();
            }
            else
            {
                // A missing file gives null either way; the flag only decides whether an error is
                // logged.
                if (ComplainIfCannotFind)
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine(String.Format("Could not find the profile '{0}'", Filename), Verbosity.ShowAsError);
                else //just return null, we're cool about it
                    return null;
            }

            return ReturnData;
        }
        public void SerializeTo(ZenmevelSerializationBuffer Buffer)
        {
			// The version goes first so that DeserializeFrom can choose how to read the rest.
			GameVersionTable.Instance.SerializeByInternalName(GameVersionTable.Instance.CurrentVersion, Buffer);
			Buffer.AddItem(DisplayName);
			Buffer.AddItem(TotalGameSecondsPlayed);
            Buffer.AddItem(TopScore);
            Buffer.AddItem(WasCreatedByPlayer);

            // Each list is written as its count followed by its strings; DeserializeFrom reads the
            // same three blocks in the same order.
            Buffer.AddItem( UniqueFullGameIdentifiersPlayed.Count );
            for ( Int32 i = 0; i < UniqueFullGameIdentifiersPlayed.Count; i++ )
                Buffer.AddItem( UniqueFullGameIdentifiersPlayed[i] );

            Buffer.AddItem( UniqueFullGameIdentifiersWon.Count );
            for ( Int32 i = 0; i < UniqueFullGameIdentifiersWon.Count; i++ )
                Buffer.AddItem( UniqueFullGameIdentifiersWon[i] );

            Buffer.AddItem( UniqueFullGameIdentifiersLost.Count );
            for ( Int32 i = 0; i < UniqueFullGameIdentifiersLost.Count; i++ )
                Buffer.AddItem( UniqueFullGameIdentifiersLost[i] );

			// The game-specific data is written last and read back last.
			GameSpecificSubObject.SerializeTo(Buffer);
		}
        public static PlayerProfile DeserializeFrom(ZenmevelDeserializationBuffer Buffer, String Filename)
        {
            PlayerProfile ReturnData = new PlayerProfile();
            ReturnData.Filename = Filename;

			// A version that cannot be resolved shows an error popup and returns null.
			GameVersion DeserializingPlayerProfileVersion = GameVersionTable.Instance.DeserializeByInternalName(Buffer, "InitialPlayerProfileDeser");
			if (DeserializingPlayerProfileVersion == null)
            {
				Engine_Universal.GameSpecificEngine.ShowErrorPopup("", "You're trying to load a profile from version ???, but you're at version " + GameVersionTable.Instance.CurrentVersion.GetAsString() + ".  Sorry, no can do!");
				return null;
			}
			// For a version flagged too old, the result is a profile with only Filename set rather
			// than null.
			if (DeserializingPlayerProfileVersion.AmITooOldToBeValid_ForProfiles)
            {
				Engine_Universal.GameSpecificEngine.ShowErrorPopup("", "You're trying to load a profile from version " + DeserializingPlayerProfileVersion.GetAsString() + ", which is too old.  Sorry about that!");
				return ReturnData;
			}

			ReturnData.DisplayName = Buffer.ReadString();
			// Profiles from versions that GetLessThan(0, 774) reports as earlier stored play time
			// as an Int64; it is read that way and cast to Int32, so the following fields stay
			// aligned.
			if (DeserializingPlayerProfileVersion.GetLessThan(0, 774))
				ReturnData.TotalGameSecondsPlayed = (Int32)Buffer.ReadInt64();
			else
				ReturnData.TotalGameSecondsPlayed = Buffer.ReadInt32();
			ReturnData.TopScore = Buffer.ReadInt32();
			ReturnData.WasCreatedByPlayer = Buffer.ReadBool();

            Int32 Count = Buffer.ReadInt32();
            for (Int32 i = 0; i < Count; i++)
                ReturnData.UniqueFullGameIdentifiersPlayed.Add( Buffer.ReadString() );
            Int32 Count2 = Buffer.ReadInt32();
            for (Int32 i = 0; i < Count2; i++)
            {
                String UniqueFullGameIdentifierWon = Buffer.ReadString();
                ReturnData.UniqueFullGameIdentifiersWon.Add(UniqueFullGameIdentifierWon);
            }
            Int32 Count3 = Buffer.ReadInt32();
            for (Int32 i = 0; i < Count3; i++)
            {
                String UniqueFullGameIdentifierLost = Buffer.ReadString();
                ReturnData.UniqueFullGameIdentifiersLost.Add(UniqueFullGameIdentifierLost);
            }

			ReturnData.GameSpecificSubObject.DeserializeFrom(Buffer);

			return ReturnData;
		}
        #endregion

        #region Wordy Stuff
        /// <summary>
        /// When both methods get the same non-faction flag, these labels line up by index with
        /// PopulateValues; the two faction labels carry color markup and have no matching values
        /// there.
        /// </summary>
        public void PopulateLabels(List<String> ListToPopulate, Boolean IncludeNonFactionStats, Boolean IncludeFactionStats)
        {
            if (IncludeNonFactionStats)
            {
                ListToPopulate.Add("Time Played");
                ListToPopulate.Add("Campaign Games Played");
                ListToPopulate.Add("Campaign Games Won");
                ListToPopulate.Add("Campaign Games Lost");
            }

            if (IncludeFactionStats)
            {
                ListToPopulate.Add("<color=#999999>Total </color>Ships Lost");
                ListToPopulate.Add("<color=#999999>Total </color>Ships Killed");
            }
        }
        public void PopulateValues(List<String> ListToPopulate, Boolean IncludeNonFactionStats)
        {
            if (IncludeNonFactionStats)
            {
                // Seconds are formatted by Engine_Universal.ToHoursAndMinutesString; the three
                // counts are list lengths, so a repeated identifier counts each time it appears.
                ListToPopulate.Add(Engine_Universal.ToHoursAndMinutesString(TotalGameSecondsPlayed));
                ListToPopulate.Add(UniqueFullGameIdentifiersPlayed.Count.ToString());
                ListToPopulate.Add(UniqueFullGameIdentifiersWon.Count.ToString());
                ListToPopulate.Add(UniqueFullGameIdentifiersLost.Count.ToString());
            }
        }
        #endregion

        #region Subclasses
        public class FactionStats
        {
            public Int32 TotalDeaths = 0;
            public Int32 TotalKills = 0;
            public FactionStats()
            {}
            /// <summary>
            /// Writes four Int32s: deaths, kills and two zeros; DeserializeMetadataFrom reads all
            /// four and drops the last two, so both sides must change together.
            /// </summary>
            public void SerializeMetadataTo(ZenmevelSerializationBuffer OutputBuffer)
            {
                OutputBuffer.AddItem(TotalDeaths);
                OutputBuffer.AddItem(TotalKills);

                OutputBuffer.AddItem(0);
                OutputBuffer.AddItem(0);
            }
            public static FactionStats DeserializeMetadataFrom(ZenmevelDeserializationBuffer Buffer, GameVersion DeserializingPlayerProfileVersion)
            {
                FactionStats ReturnData = new FactionStats();
                ReturnData.TotalDeaths = Buffer.ReadInt32();
                ReturnData.TotalKills = Buffer.ReadInt32();

                Buffer.ReadInt32();
                Buffer.ReadInt32();
                return ReturnData;
            }
        }
        #endregion
    }
}
