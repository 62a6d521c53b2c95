using IxsaTia;
using IxsaTia.UnitermData;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The console's stand-in for the save and load windows, which are not part of the game yet.
    /// </summary>
    public class SaveLoadCommands
    {
        /// <summary>
        /// Saves the game being played through the game saver, as the save window's button would.
        /// </summary>
        [Command( "save", "Saves the game being played under a name", "name" )]
        public static string Save( string Name )
        {
            if ( !World.Instance.IsLoaded )
                return "No game to save";
            ExternalCoreConstants.Instance.GameSaveHandler.DoSave( Name, false, false );
            return "Saved " + Name;
        }

        /// <summary>
        /// Loads a save in place of the game being played, as the load window's button would.
        /// </summary>
        [Command( "load", "Loads the save of that name in place of the game being played", "name" )]
        public static string Load( string Name )
        {
            return ( (GameSaver)ExternalCoreConstants.Instance.GameSaveHandler ).LoadEverythingRightNow( Name );
        }
    }
}
