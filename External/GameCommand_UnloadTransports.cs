using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Puts the ships carried by each named flagship's fleet back into space beside the flagship.
    /// </summary>
    public class GameCommand_UnloadTransports : IGameCommandTypeImplementation
    {
        public void LoadCustomData( GameCommandType TypeData )
        {
            // This command reads no data of its own.
        }

        public void Execute( GameCommand Command, ZenmevelSimContext Context )
        {
            Command.DoForRelatedEntities( delegate ( GameEntity_Squad transport )
            {
                Fleet fleet = transport.FleetMembership.Fleet;
                for ( int j = 0; j < fleet.MemberGroups.Count; j++ )
                {
                    Fleet.Membership membership = fleet.MemberGroups[j];
                    for ( int k = 0; k < membership.TransportContents.Count; k++ )
                        membership.TransportContents[k].CreateGameEntity_SquadFromMe( transport, membership, Context );
                    membership.TransportContents.Clear();
                }
                return DelReturn.Continue;
            } );
        }
    }
}
