using System.IO;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The game saver named in ExternalCoreConstants. A save is one file,
    /// PlayerData/Save/[campaign/]name.save: the current game version's row name on the first line,
    /// then the world as World_AIW2.SerializeTo writes it.
    /// </summary>
    public class GameSaver : IGameSaver
    {
        public void SaveEverythingRightNow( string SaveName )
        {
            string folder = Engine_Universal.CurrentPlayerDataDirectory + "Save/";
            if ( World.Instance.CampaignName.Length > 0 )
                folder += Engine_Universal.MakeValidFilename( World.Instance.CampaignName ) + "/";
            Directory.CreateDirectory( folder );

            ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer( ZenmevelSerializationMode.CharArray, true, false );
            World_AIW2.Instance.SerializeTo( buffer );
            File.WriteAllText( folder + Engine_Universal.MakeValidFilename( SaveName ) + Engine_Universal.SaveMainExtension,
                GameVersionTable.Instance.CurrentVersion.InternalName + "\n" + buffer.ToString() );

            GameSettings.Current.LastSavegameFile = SaveName;
            GameSettings.Current.LastSavegameCampaign = World.Instance.CampaignName;
            GameSettings.SaveToDisk();
        }

        /// <summary>
        /// Automatic saves are written the same way as the player's own; a save-and-quit save then
        /// leaves the game for the main menu.
        /// </summary>
        public void DoSave( string SaveName, bool IsAutomaticSave, bool IsSaveAndQuitSave )
        {
            SaveEverythingRightNow( SaveName );
            if ( IsSaveAndQuitSave )
                Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();
        }
    }
}
