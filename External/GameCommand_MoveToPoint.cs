using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Sends each related squad to the first related point on its planet, after its other orders
    /// when the command is to be queued, else instead of them. Ships of a fleet with a formation
    /// take their places in it there, in the order given.
    /// </summary>
    public class GameCommand_MoveToPoint : IGameCommandTypeImplementation
    {
        public void LoadCustomData( GameCommandType TypeData )
        {
            // This command reads no data of its own.
        }

        public void Execute( GameCommand Command, ZenmevelSimContext Context )
        {
            int place = 0;
            Command.DoForRelatedEntities( delegate ( GameEntity_Squad squad )
            {
                if ( !Command.ToBeQueued )
                    squad.Orders.ClearOrders( ClearBehavior.DoNotClearBehaviors, ClearDecollisionOnParent.YesClear_AndAlsoClearDecollisionMoveOrders, ClearSource.YesClearAnyOrders_IncludingFromHumans );
                FleetFormationTypeData formation = squad.FleetMembership == null ? null : squad.FleetMembership.Fleet.Formation;
                ZenmevelPoint point = formation == null ? Command.RelatedPoints[0] : formation.Implementation.GetShipLocation( Command.RelatedPoints[0], place++ );
                squad.Orders.QueueOrder( squad, EntityOrder.Create_Move_Normal( squad, point, true, OrderSource.HumanPlayer ) );
                return DelReturn.Continue;
            } );
        }
    }
}
