using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Clears each related squad's orders and its attacker behavior, so it holds where it is; its
    /// weapons still fire at what comes in range.
    /// </summary>
    public class GameCommand_Stop : IGameCommandTypeImplementation
    {
        public void LoadCustomData( GameCommandType TypeData )
        {
            // This command reads no data of its own.
        }

        public void Execute( GameCommand Command, ZenmevelSimContext Context )
        {
            Command.DoForRelatedEntities( delegate ( GameEntity_Squad squad )
            {
                squad.Orders.ClearOrders( ClearBehavior.AnythingIncludingAttackerMode, ClearDecollisionOnParent.YesClear_AndAlsoClearDecollisionMoveOrders, ClearSource.YesClearAnyOrders_IncludingFromHumans );
                return DelReturn.Continue;
            } );
        }
    }
}
