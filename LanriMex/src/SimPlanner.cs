using IxsaTia;

namespace LanriMex {
    /// <summary>Functionality exported by the planning layer</summary>
    public abstract class SimPlanner {
        /// <summary>the planner instance for this layer</summary>
        public static SimPlanner Instance;

        /// <summary>
        /// Called when a game starts or is loaded, so the planner can reset per-game state.
        /// </summary>
        public abstract void ReinitializeDuringStartOrLoad();

        /// <summary>
        /// Both flags are passed by ref so the step can report back to the caller.
        /// </summary>
        public abstract void DoActualSimStep( ref bool stalledWaitingOnConnections, ref bool mayUpdateVisuals );

        public abstract void QueueLogMessageCommand( string Message, string SFXItemInternalName, GameEntity_Squad RelatedEntity, ZenmevelSimContext Context );
    }
}
