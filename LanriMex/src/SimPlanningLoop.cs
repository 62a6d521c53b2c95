/*
 * Declares three things: a singleton placeholder for the planning loop, a simulation context that
 * carries random generators and reusable scratch collections, and a record of per-frame planning
 * timings. Mapgen creates a context that may create entities and reseeds its quality random before
 * use.
 */
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex {
    /// <summary>A stub to help clarify the difference between the base sim loop and the planning sim loop</summary>
    public class SimPlanningLoop {
        /// <summary>
        /// The private constructor leaves Instance as the only object of this type.
        /// </summary>
        private SimPlanningLoop() { }
        public static readonly SimPlanningLoop Instance = new SimPlanningLoop();
    }

    public class ZenmevelSimContext {
        public MersenneTwister TempQualityRandom;
        /// <summary>Working quality random</summary>
        public MersenneTwister QualityRandom = null;
        /// <summary>
        /// This returns QualityRandom itself, so replacing QualityRandom also changes what
        /// RandomToUse gives.
        /// </summary>
        public RandomGenerator RandomToUse {
            get {
                return this.QualityRandom;
            }
        }
        /// <summary>When true, this context has access to creation methods for things like planets and fleets.</summary>
        public bool MayCreateEntities;
        public bool IsLongRangePlanning;
        public string ThreadName;

        public ZenmevelSimContext( bool MayCreateEntities, string threadName ) {
            this.MayCreateEntities = MayCreateEntities;
            this.ThreadName = threadName;
            // Both generators start from seed 1 until a caller reseeds or replaces them.
            this.QualityRandom = new MersenneTwister( 1 );
            this.TempQualityRandom = new MersenneTwister( 1 );
        }

        /// <summary>
        /// These are scratch collections reused on this context. readonly fixes each instance but
        /// not its contents, so data persists between uses unless it is cleared.
        /// </summary>
        public readonly List<long> WorkingIDList_ExcludedTargets = new List<long>();
        public readonly ZenmevelSparseLookup<GameEntity_Squad, FInt> WorkingFIntByEntity = new ZenmevelSparseLookup<GameEntity_Squad, FInt>();
        public readonly List<GameEntity_Squad> WorkingEntityList_GetEnemyEntitiesIntersectingInstaFireShot = new List<GameEntity_Squad>();
        public readonly List<Planet> WorkingPlanetList_DoForPlanetsWithinXHops = new List<Planet>();
        public readonly List<GameEntity_Squad> WorkingEntityList = new List<GameEntity_Squad>();
        public readonly List<GameEntity_Squad> WorkingAOETargetsToHitList = new List<GameEntity_Squad>();
        public readonly List<GameEntity_Squad> WorkingAOETargetsThatHaveBeenHitList = new List<GameEntity_Squad>();
        public readonly ZenmevelSparseLookup<GameEntity_Squad, bool> WorkingBoolByEntity = new ZenmevelSparseLookup<GameEntity_Squad, bool>();
        public readonly ZenmevelSparseLookup<GameEntity_Squad, int> WorkingIntByEntity = new ZenmevelSparseLookup<GameEntity_Squad, int>();
        public readonly ZenmevelSparseLookup<Planet, long> WorkingInt64ByPlanet = new ZenmevelSparseLookup<Planet, long>();
        public readonly ZenmevelSparseLookup<PlanetFaction, int> RememberedMostAnnoyingFactionDuringThisCycle = new ZenmevelSparseLookup<PlanetFaction, int>();

        /// <summary>
        /// Only the per-cycle memory of the most annoying faction is cleared; the working
        /// collections above are left as they are.
        /// </summary>
        public void ClearRememberedDataForNewCycle()
        {
            this.RememberedMostAnnoyingFactionDuringThisCycle.Clear();
        }
    }
    public class ZenmevelSimPlanningFrameProfilingData {
        public long FrameNumber;
        public int DrawnFramesDuringThisTime;
        public long OverallMilliseconds;
        /// <summary>
        /// Each pair joins a string with a millisecond count for this frame.
        /// </summary>
        public readonly List<RefPair<string, long>> MillisecondsByContext = new List<RefPair<string, long>>();
    }//ZenmevelSimPlanningFrameProfilingData
}
