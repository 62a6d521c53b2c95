using IxsaTia;
using IxsaTia.UnitermData;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Starts a hack: RelatedEntityIDs holds the hacker and then the target, RelatedString the
    /// hack type. The hack's up-front cost in hacking points is paid at once; the hack then runs
    /// over game time (HackingEvent.ProcessSecond).
    /// </summary>
    public class GameCommand_StartHack : IGameCommandTypeImplementation
    {
        public void LoadCustomData( GameCommandType TypeData )
        {
            // This command reads no data of its own.
        }

        /// <summary>
        /// A hacker already hacking starts nothing. The hack is refused, with a message, when the
        /// hacker cannot hack or the target does not offer the hack, when a hack that needs a
        /// local hacker has the two on different planets, or when the hacker's faction holds fewer
        /// hacking points than the up-front cost.
        /// </summary>
        public void Execute( GameCommand Command, ZenmevelSimContext Context )
        {
            GameEntity_Squad hacker = World_AIW2.Instance.GetEntityByID_Squad( Command.RelatedEntityIDs[0] );
            GameEntity_Squad target = World_AIW2.Instance.GetEntityByID_Squad( Command.RelatedEntityIDs[1] );
            HackingType type = HackingTypeTable.Instance.GetRowByName( Command.RelatedString );
            if ( hacker == null || target == null || type == null || hacker.ActiveHack != null )
                return;
            Faction faction = hacker.PlanetFaction.Faction;
            FInt cost = type.GetNonPerSecondCostToHackBasedOnPlanet( target.Planet );
            string refusal = null;
            if ( !hacker.TypeData.RollupLookup[EntityRollupType.Hackers] || !target.TypeData.EligibleForHacks.Contains( type ) )
                refusal = hacker.TypeData.DisplayName + " cannot hack " + target.TypeData.DisplayName + " with " + type.DisplayName + ".";
            else if ( type.LocalHackerRequired && hacker.Planet != target.Planet )
                refusal = type.DisplayName + " needs the hacker at the target's planet.";
            else if ( faction.StoredHacking < cost )
                refusal = "Not enough hacking points for " + type.DisplayName + ": it costs " + cost.IntValue + ".";
            if ( refusal != null )
            {
                World_AIW2.Instance.QueueLogMessageCommand( refusal, string.Empty, hacker, Context );
                return;
            }
            faction.StoredHacking -= cost;
            hacker.ActiveHack = HackingEvent.Create( faction.FactionIndex, target.PlanetFaction.Faction.FactionIndex, target.Planet.PlanetIndex, type, target.TypeData, type.HackIsAgainstPlanet, null, -1 );
            hacker.ActiveHack.HackingPointsSpent = cost;
        }

        /// <summary>
        /// The console's stand-in for the hacking window: queues the command for a hack of the
        /// given type by one unit on another, named by their ids. Outside a game, or for an id no
        /// squad has, it is answered and nothing is queued.
        /// </summary>
        [Command( "hack", "Starts a hack of the given type by one unit on another, by their ids", "type hackerid targetid" )]
        public static string StartHack( string HackType, int HackerID, int TargetID )
        {
            string mistake = Engine_Universal.RunStatus != RunStatus.Running ? "No game is running" : SimCommand.CheckSquadIDs( HackerID + "," + TargetID );
            if ( mistake != null )
                return mistake;
            GameCommand command = GameCommand.Create( GameCommandTypeTable.Instance.GetRowByName( "StartHack" ), GameCommandSource.IsLiterallyFromDirectClickOfLocalPlayer );
            command.RelatedEntityIDs.Add( HackerID );
            command.RelatedEntityIDs.Add( TargetID );
            command.RelatedString = HackType;
            World_AIW2.Instance.QueueGameCommand( command, true );
            return "Hack " + HackType + " queued";
        }
    }
}
