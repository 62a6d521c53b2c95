using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Spends the owning faction's science on one more mark level for the fleet whose ID is the
    /// first related integer, at the fleet's price for its next level. Without the science
    /// nothing happens.
    /// </summary>
    public class GameCommand_ScienceUpgradeFleet : IGameCommandTypeImplementation
    {
        public void LoadCustomData( GameCommandType TypeData )
        {
            // This command reads no data of its own.
        }

        public void Execute( GameCommand Command, ZenmevelSimContext Context )
        {
            Fleet fleet = World_AIW2.Instance.GetFleetByID( Command.RelatedIntegers[0] );
            if ( fleet == null )
                return;
            int cost = fleet.GetScienceNeededForNextLevelUp( fleet.AddedMarkLevelsForFleet_FromScience );
            if ( fleet.Faction.StoredScience < cost )
                return;
            fleet.Faction.StoredScience -= cost;
            fleet.AddedMarkLevelsForFleet_FromScience++;
        }
    }
}
