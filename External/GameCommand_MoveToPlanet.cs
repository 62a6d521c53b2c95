using System.Collections.Generic;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Sends each related squad to the planet whose index is the first related integer, one
    /// wormhole order for each hop of its faction's path there. A squad with no path there, or
    /// already there, is left as it was.
    /// </summary>
    public class GameCommand_MoveToPlanet : IGameCommandTypeImplementation
    {
        public void LoadCustomData( GameCommandType TypeData )
        {
            // This command reads no data of its own.
        }

        public void Execute( GameCommand Command, ZenmevelSimContext Context )
        {
            Planet destination = World_AIW2.Instance.GetPlanetByIndex( Command.RelatedIntegers[0] );
            if ( destination == null )
                return;
            Command.DoForRelatedEntities( delegate ( GameEntity_Squad squad )
            {
                List<Planet> path = squad.PlanetFaction.Faction.FindPath( squad.Planet, destination, Context );
                if ( path.Count == 0 )
                    return DelReturn.Continue;
                if ( !Command.ToBeQueued )
                    squad.Orders.ClearOrders( ClearBehavior.DoNotClearBehaviors, ClearDecollisionOnParent.YesClear_AndAlsoClearDecollisionMoveOrders, ClearSource.YesClearAnyOrders_IncludingFromHumans );
                for ( int i = 0; i < path.Count; i++ )
                    squad.Orders.QueueOrder( squad, EntityOrder.Create_Wormhole( squad, path[i].PlanetIndex, true, false, OrderSource.HumanPlayer ) );
                return DelReturn.Continue;
            } );
        }
    }
}
