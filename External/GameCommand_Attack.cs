using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Orders each related squad to attack the squad whose ID is the first related integer. An
    /// order that would not be valid for a squad (no such target, not hostile, not on its planet)
    /// is dropped and leaves the squad's orders as they were.
    /// </summary>
    public class GameCommand_Attack : IGameCommandTypeImplementation
    {
        public void LoadCustomData( GameCommandType TypeData )
        {
            // This command reads no data of its own.
        }

        public void Execute( GameCommand Command, ZenmevelSimContext Context )
        {
            Command.DoForRelatedEntities( delegate ( GameEntity_Squad squad )
            {
                EntityOrder order = EntityOrder.Create_Attack( squad, Command.RelatedIntegers[0], true, OrderSource.HumanPlayer );
                if ( !order.GetIsValid( squad, squad.Orders, Command.ToBeQueued ? squad.Orders.QueuedOrders.Count : 0 ) )
                {
                    order.ReturnToPool( squad );
                    return DelReturn.Continue;
                }
                if ( !Command.ToBeQueued )
                    squad.Orders.ClearOrders( ClearBehavior.DoNotClearBehaviors, ClearDecollisionOnParent.YesClear_AndAlsoClearDecollisionMoveOrders, ClearSource.YesClearAnyOrders_IncludingFromHumans );
                squad.Orders.QueueOrder( squad, order );
                return DelReturn.Continue;
            } );
        }
    }
}
