using System;
using System.Globalization;
using IxsaTia;
using IxsaTia.UnitermData;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The console's stand-in for the game's order buttons and speed controls, which are not part
    /// of the game yet.
    /// </summary>
    public class SimCommand
    {
        /// <summary>
        /// What the galaxy map, the resource bar, the planet view and the fleet window would show,
        /// with the IDs that orders take, one line each: the planets (index, name, owner, intel,
        /// linked planets), each faction's stored metal, science and hacking, the squads (ID, type,
        /// faction, planet, position, hull left, and "selected" on those the local player has
        /// selected) and the local player's fleets (ID, name, levels gained). Given a planet's
        /// index, only that planet and the squads on it.
        /// </summary>
        private static string List( World_AIW2 World, string[] Words )
        {
            Planet only = Words.Length > 0 ? World.GetPlanetByIndex( int.Parse( Words[0], CultureInfo.InvariantCulture ) ) : null;
            if ( Words.Length > 0 && only == null )
                return "No planet with index " + Words[0];
            System.Text.StringBuilder list = new System.Text.StringBuilder();
            foreach ( Planet planet in World.Galaxies[0].Planets )
            {
                if ( only != null && planet != only )
                    continue;
                Faction owner = planet.GetControllingFaction();
                list.Append( "Planet " ).Append( planet.PlanetIndex ).Append( ' ' ).Append( planet.Name ).Append( ", owner " ).Append( owner == null ? "none" : owner.FactionIndex + " " + owner.GetDisplayName() )
                    .Append( ", " ).Append( planet.IntelLevel ).Append( ", links" );
                planet.DoForLinkedNeighbors( delegate ( Planet Neighbor )
                {
                    list.Append( ' ' ).Append( Neighbor.PlanetIndex );
                    return DelReturn.Continue;
                } );
                list.Append( '\n' );
            }
            foreach ( Faction faction in World.Factions )
                list.Append( "Faction " ).Append( faction.FactionIndex ).Append( ' ' ).Append( faction.GetDisplayName() ).Append( ": metal " ).Append( faction.StoredMetal )
                    .Append( ", science " ).Append( faction.StoredScience ).Append( ", hacking " ).Append( faction.StoredHacking ).Append( '\n' );
            World.DoForEntities( delegate ( GameEntity_Squad Squad )
            {
                if ( only == null || Squad.Planet == only )
                    list.Append( "Squad " ).Append( Squad.PrimaryKeyID ).Append( ' ' ).Append( Squad.TypeData.InternalName ).Append( ", faction " ).Append( Squad.PlanetFaction.Faction.FactionIndex )
                        .Append( ", planet " ).Append( Squad.Planet.PlanetIndex ).Append( " at " ).Append( Squad.WorldLocation ).Append( ", hull " ).Append( Squad.GetCurrentHullPoints() )
                        .Append( Squad.GetIsSelected() ? ", selected\n" : "\n" );
                return DelReturn.Continue;
            } );
            foreach ( Fleet fleet in World.Fleets )
                if ( fleet.Faction == World.GetLocalPlayerFaction() )
                    list.Append( "Fleet " ).Append( fleet.FleetID ).Append( ' ' ).Append( fleet.GetName() ).Append( ": levels " ).Append( fleet.AddedMarkLevelsForFleet_FromEXP )
                        .Append( " from experience, " ).Append( fleet.AddedMarkLevelsForFleet_FromScience ).Append( " from science\n" );
            return list.ToString().TrimEnd();
        }

        /// <summary>
        /// "list [planet]" lists the planets, factions, squads and fleets (see List).
        /// "step N" runs N sim frames at once. Every other verb queues the game command of that name
        /// as a click would, for the squads listed by ID (comma-separated) where the command takes
        /// squads; it executes on the frame it is stamped for: "pause", "unpause", "move IDs X,Y",
        /// "goto IDs planetIndex", "attack IDs targetID", "stop IDs", "science fleetID".
        /// </summary>
        [Command( "sim", "Steps the game N frames, pauses or unpauses it, or gives units an order",
            "list [planet] | step N | pause | unpause | move IDs X,Y | goto IDs planet | attack IDs target | stop IDs | science fleet" )]
        public static string Sim( string Verb, string Arguments = "" )
        {
            if ( Engine_Universal.RunStatus != RunStatus.Running )
                return "No game is running";
            World_AIW2 world = World_AIW2.Instance;
            string[] words = Arguments.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
            if ( Verb == "list" )
                return List( world, words );
            if ( Verb == "step" )
            {
                bool stalled = false, ranFrame = false;
                int frames = int.Parse( words[0], CultureInfo.InvariantCulture );
                for ( int i = 0; i < frames; i++ )
                    ( (SimPlanner_AIW2)SimPlanner.Instance ).RunOneFrame( ref stalled, ref ranFrame );
                return "Frame " + world.CurrentFrameNumber + ", game second " + world.GameSecond + ( World.Instance.IsPaused ? ", paused" : string.Empty );
            }

            string typeName;
            switch ( Verb )
            {
                case "pause": typeName = "PauseOnly"; break;
                case "unpause": typeName = "UnpauseOnly"; break;
                case "move": typeName = "MoveToPoint"; break;
                case "goto": typeName = "MoveToPlanet"; break;
                case "attack": typeName = "Attack"; break;
                case "stop": typeName = "Stop"; break;
                case "science": typeName = "ScienceUpgradeFleet"; break;
                default: return "Unknown order: " + Verb;
            }
            // Read and checked before a command is taken from the pool, so a mistake is answered
            // and nothing is queued.
            int needed = Verb == "pause" || Verb == "unpause" ? 0 : Verb == "stop" || Verb == "science" ? 1 : 2;
            if ( words.Length < needed )
                return "sim " + Verb + " needs " + needed + " argument(s)";
            if ( Verb == "science" && world.GetFleetByID( int.Parse( words[0], CultureInfo.InvariantCulture ) ) == null )
                return "No fleet with ID " + words[0];
            if ( Verb == "goto" && world.GetPlanetByIndex( int.Parse( words[1], CultureInfo.InvariantCulture ) ) == null )
                return "No planet with index " + words[1];
            if ( Verb == "move" && Array.ConvertAll( words[1].Split( ',' ), Word => int.Parse( Word, CultureInfo.InvariantCulture ) ).Length != 2 )
                return "A point is X,Y: " + words[1];
            string mistake = needed > 0 && Verb != "science" ? CheckSquadIDs( Verb == "attack" ? words[0] + "," + words[1] : words[0] ) : null;
            if ( mistake != null )
                return mistake;
            GameCommand command = GameCommand.Create( GameCommandTypeTable.Instance.GetRowByName( typeName ), GameCommandSource.IsLiterallyFromDirectClickOfLocalPlayer );
            if ( Verb == "science" )
                command.RelatedIntegers.Add( int.Parse( words[0], CultureInfo.InvariantCulture ) );
            else if ( words.Length > 0 )
            {
                foreach ( string id in words[0].Split( ',' ) )
                    command.RelatedEntityIDs.Add( int.Parse( id, CultureInfo.InvariantCulture ) );
                if ( Verb == "move" )
                {
                    string[] point = words[1].Split( ',' );
                    command.RelatedPoints.Add( ZenmevelPoint.Create( int.Parse( point[0], CultureInfo.InvariantCulture ), int.Parse( point[1], CultureInfo.InvariantCulture ) ) );
                }
                else if ( Verb == "goto" || Verb == "attack" )
                    command.RelatedIntegers.Add( int.Parse( words[1], CultureInfo.InvariantCulture ) );
            }
            world.QueueGameCommand( command, true );
            return "Queued " + typeName + " for frame " + command.ExecuteOnFrameNumber;
        }

        /// <summary>
        /// The answer for the first of the comma-separated IDs that no squad has, or null.
        /// </summary>
        public static string CheckSquadIDs( string IDs )
        {
            foreach ( string id in IDs.Split( ',' ) )
            {
                if ( World_AIW2.Instance.GetEntityByID_Squad( int.Parse( id, CultureInfo.InvariantCulture ) ) == null )
                    return "No squad with ID " + id;
            }
            return null;
        }
    }
}
