/*
 * Holds the frame timing and networking intervals the simulation uses, with one set of values for
 * multiplayer and one for single player. On every read, the public properties ask Engine_Universal
 * whether the current game is multiplayer and return the matching value. A change of mode
 * therefore takes effect without rebuilding the profile.
 */
using IxsaTia;

namespace LanriMex
{
    public class SimulationProfile
    {
        //in seconds
        private FInt _SecondsPerFrameSim;
        private float _SecondsPerFrameNonSim;
        //in frames
        private int _CommandDelay_Frames_InMultiplayer;
        private int _CommandDelay_Frames_InSinglePlayer;
        //in frames
        private int _SyncMessageFromClientToServerInterval_Frames_InMultiplayer;
        private int _SyncMessageFromClientToServerInterval_Frames_InSinglePlayer;
        //in frames
        private int _BatchMessageFromServerToClientInterval_Frames_InMultiplayer;
        private int _BatchMessageFromServerToClientInterval_Frames_InSinglePlayer;

        //in frames
        private int _LongTermPlanningOnServerInterval_Frames_InMultiplayer;
        private int _LongTermPlanningOnServerInterval_Frames_InSinglePlayer;

        private int _MaxNumberOfFramesServerIsAllowedToGetAheadOfClient;

        /// <summary>
        /// Private, so instances come only from Create, which sets every field.
        /// </summary>
        private SimulationProfile() {
        }

        public static SimulationProfile Create() {
            SimulationProfile result = new SimulationProfile();
            result._SecondsPerFrameSim = FInt.FromParts( 0, 100 );
            result._SecondsPerFrameNonSim = .1f;

            // Multiplayer uses larger frame counts than single player. Commands wait 6 frames
            // instead of 1, and sync and batch messages go every 3 frames instead of every frame.
            // Long-term planning stays at 4 frames in both modes.
            result._CommandDelay_Frames_InMultiplayer = 6;
            result._SyncMessageFromClientToServerInterval_Frames_InMultiplayer = 3;
            result._BatchMessageFromServerToClientInterval_Frames_InMultiplayer = 3;
            result._LongTermPlanningOnServerInterval_Frames_InMultiplayer = 4;

            result._CommandDelay_Frames_InSinglePlayer = 1;
            result._SyncMessageFromClientToServerInterval_Frames_InSinglePlayer = 1;
            result._BatchMessageFromServerToClientInterval_Frames_InSinglePlayer = 1;
            result._LongTermPlanningOnServerInterval_Frames_InSinglePlayer = 4;

            // Unlike the paired values above, this one is shared by both modes.
            result._MaxNumberOfFramesServerIsAllowedToGetAheadOfClient = 10;

            return result;
        }

        /// <summary>
        /// Returns zero while the world is paused; otherwise it returns the base frame length
        /// scaled by World_AIW2's FrameSizeMultiplier, so a multiplier of 2 doubles the simulated
        /// time per frame.
        /// </summary>
        public FInt SecondsPerFrameSim_GlobalOnly_NotForPlanetsOrCombat { get {
                if ( World.Instance.IsPaused )
                    return FInt.Zero;
                else
                    return this._SecondsPerFrameSim * World_AIW2.Instance.FrameSizeMultiplier;
            } }
        public float SecondsPerFrameNonSim { get { return this._SecondsPerFrameNonSim; } }

        /// <summary>
        /// For example, this returns 6 in a multiplayer game and 1 in single player.
        /// </summary>
        public int CommandDelay_Frames { get { return Engine_Universal.GetIsThisGameCurrentlyMultiplayer() ? this._CommandDelay_Frames_InMultiplayer : this._CommandDelay_Frames_InSinglePlayer; } }
        public int SyncMessageFromClientToServerInterval_Frames { get { return Engine_Universal.GetIsThisGameCurrentlyMultiplayer() ? this._SyncMessageFromClientToServerInterval_Frames_InMultiplayer : this._SyncMessageFromClientToServerInterval_Frames_InSinglePlayer; } }
        public int BatchMessageFromServerToClientInterval_Frames { get { return Engine_Universal.GetIsThisGameCurrentlyMultiplayer() ? this._BatchMessageFromServerToClientInterval_Frames_InMultiplayer : this._BatchMessageFromServerToClientInterval_Frames_InSinglePlayer; } }
        public int LongTermPlanningOnServerInterval_Frames { get { return Engine_Universal.GetIsThisGameCurrentlyMultiplayer() ? this._LongTermPlanningOnServerInterval_Frames_InMultiplayer : this._LongTermPlanningOnServerInterval_Frames_InSinglePlayer;} }

        public int MaxNumberOfFramesServerIsAllowedToGetAheadOfClient { get { return this._MaxNumberOfFramesServerIsAllowedToGetAheadOfClient; } }

    }
}
