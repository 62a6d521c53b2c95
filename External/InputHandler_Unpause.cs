using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Unpauses the game through the same command the first unpause uses; outside a running game
    /// there is nothing to unpause.
    /// </summary>
    public class InputHandler_Unpause : IInputActionHandler
    {
        public void Handle( int Int1, InputActionTypeData InputActionType )
        {
            if ( Engine_Universal.RunStatus != RunStatus.Running )
                return;
            GameCommand command = GameCommand.Create( GameCommandTypeTable.Instance.GetRowByName( "UnpauseOnly", false, null ), GameCommandSource.IsLiterallyFromDirectClickOfLocalPlayer );
            World_AIW2.Instance.QueueGameCommand( command, true );
        }
    }
}
