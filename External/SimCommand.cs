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
        /// "step N" runs N sim frames at once. Every other verb queues the game command of that name
        /// as a click would, for the squads listed by ID (comma-separated) where the command takes
        /// squads; it executes on the frame it is stamped for: "pause", "unpause", "move IDs X,Y",
        /// "goto IDs planetIndex", "attack IDs targetID", "stop IDs", "science fleetID".
        /// </summary>
        [Command( "sim", "Steps the game N frames, pauses or unpauses it, or gives units an order",
            "step N | pause | unpause | move IDs X,Y | goto IDs planet | attack IDs target | stop IDs | science fleet" )]
        public static string Sim( string Verb, string Arguments = "" )
        {
            if ( Engine_Universal.RunStatus != RunStatus.Running )
                return "No game is running";
            World_AIW2 world = World_AIW2.Instance;
            string[] words = Arguments.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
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
