using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Unpauses the game; the first unpause also ends the setup phase.
    /// </summary>
    public class GameCommand_UnpauseOnly : IGameCommandTypeImplementation
    {
        public void LoadCustomData( GameCommandType TypeData )
        {
            // This command reads no data of its own.
        }

        public void Execute( GameCommand Command, ZenmevelSimContext Context )
        {
            World.Instance.IsPaused = false;
            if ( !World_AIW2.Instance.HasEverBeenUnpaused )
                World_AIW2.Instance.DoLogicAfterUnpauseFromGameSetup( Context );
        }
    }
}
