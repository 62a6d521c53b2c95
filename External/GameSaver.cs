using System;
using System.IO;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The game saver named in ExternalCoreConstants. A save is one file,
    /// PlayerData/Save/[campaign/]name.save: the current game version's row name on the first line,
    /// then the world as World.SerializeTo writes it.
    /// </summary>
    public class GameSaver : IGameSaver
    {
        public void SaveEverythingRightNow( string SaveName )
        {
            string path = GetSavePath( SaveName );
            Directory.CreateDirectory( Path.GetDirectoryName( path ) );

            ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer( ZenmevelSerializationMode.CharArray, true, false );
            World.Instance.SerializeTo( buffer );
            File.WriteAllText( path, GameVersionTable.Instance.CurrentVersion.InternalName + "\n" + buffer.ToString() );

            GameSettings.Current.LastSavegameFile = SaveName;
            GameSettings.Current.LastSavegameCampaign = World.Instance.CampaignName;
            GameSettings.SaveToDisk();
        }

        /// <summary>
        /// Automatic saves are written the same way as the player's own; an ironman game has one
        /// save, its AutosaveIronmanName, which every save overwrites. A save-and-quit save then
        /// leaves the game for the main menu.
        /// </summary>
        public void DoSave( string SaveName, bool IsAutomaticSave, bool IsSaveAndQuitSave )
        {
            if ( World.Instance.IsIronman && World.Instance.AutosaveIronmanName.Length > 0 )
                SaveName = World.Instance.AutosaveIronmanName;
            SaveEverythingRightNow( SaveName );
            if ( IsSaveAndQuitSave )
                Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();
        }

        /// <summary>
        /// Loads a save in place of the game being played and starts it, paused. A missing file, or
        /// one from a version this program does not know or older than the world cut-off, is
        /// refused (the last two with an error popup, as a profile is) and the game being played
        /// goes on. A file that fails to read is logged as an error and leaves the main menu.
        /// Returns what happened.
        /// </summary>
        public string LoadEverythingRightNow( string SaveName )
        {
            string path = GetSavePath( SaveName );
            if ( !File.Exists( path ) )
                return "No save named " + SaveName;
            string text = File.ReadAllText( path );
            int versionEnd = text.IndexOf( '\n' );
            GameVersion version = versionEnd > 0 ? GameVersionTable.Instance.GetRowByName( text.Substring( 0, versionEnd ) ) : null;
            if ( version == null )
            {
                Engine_Universal.GameSpecificEngine.ShowErrorPopup( "", "You're trying to load a game from version ???, but you're at version " + GameVersionTable.Instance.CurrentVersion.GetAsString() + ".  Sorry, no can do!" );
                return "Could not load " + SaveName + ": unknown version";
            }
            if ( version.AmITooOldToBeValid_ForWorld )
            {
                Engine_Universal.GameSpecificEngine.ShowErrorPopup( "", "You're trying to load a game from version " + version.GetAsString() + ", which is too old.  Sorry about that!" );
                return "Could not load " + SaveName + ": version " + version.GetAsString() + " is too old";
            }

            Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();
            try
            {
                World.Instance.DeserializeFrom( new ZenmevelDeserializationBuffer( text.Substring( versionEnd + 1 ), ZenmevelSerializationMode.CharArray, true, false, version ), false );
            }
            catch ( Exception e )
            {
                ZenmevelDebugging.ZenmevelDebugLog( e );
                Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();
                return "Could not load " + SaveName + ": " + e.Message;
            }
            // The host's account is the first one made, and this machine is the host.
            PlayerAccount.SetLocalPlayerAccount( World.Instance.AllPlayerAccounts[0] );
            World.Instance.StartedPlayingAt = ZenmevelTime.TimeSinceStartF;
            World.Instance.IsLoaded = true;
            Engine_Universal.SetRunStatus( RunStatus.Running );
            World.Instance.HandleLocalWorldStart();
            return "Loaded " + SaveName;
        }

        private static string GetSavePath( string SaveName )
        {
            string folder = Engine_Universal.CurrentPlayerDataDirectory + "Save/";
            if ( World.Instance.CampaignName.Length > 0 )
                folder += Engine_Universal.MakeValidFilename( World.Instance.CampaignName ) + "/";
            return folder + Engine_Universal.MakeValidFilename( SaveName ) + Engine_Universal.SaveMainExtension;
        }
    }
}
