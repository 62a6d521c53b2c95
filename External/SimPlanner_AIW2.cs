using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The rules' planning layer: it runs the sim steps that Engine_AIW2.ProcessSimStep asks for.
    /// </summary>
    public class SimPlanner_AIW2 : SimPlanner
    {
        public override void ReinitializeDuringStartOrLoad()
        {
            // Per-game planner state: the simulation job (issue 8).
        }

        public override void DoActualSimStep( ref bool stalledWaitingOnConnections, ref bool mayUpdateVisuals )
        {
            // Stepping the world: the simulation job (issue 8). Until then no step runs.
            stalledWaitingOnConnections = false;
            mayUpdateVisuals = false;
        }

        public override void QueueLogMessageCommand( string Message, string SFXItemInternalName, GameEntity_Squad RelatedEntity, ZenmevelSimContext Context )
        {
            // The in-game message log: the simulation job (issue 8). Until then it goes to the debug log.
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( Message, Verbosity.DoNotShow );
        }
    }
}
