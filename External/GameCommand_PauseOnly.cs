using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Pauses the game: frames go on running commands, but game time stands still.
    /// </summary>
    public class GameCommand_PauseOnly : IGameCommandTypeImplementation
    {
        public void LoadCustomData( GameCommandType TypeData )
        {
            // This command reads no data of its own.
        }

        public void Execute( GameCommand Command, ZenmevelSimContext Context )
        {
            World.Instance.IsPaused = true;
        }
    }
}
