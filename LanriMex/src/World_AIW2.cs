/*
 * Holds the game-specific simulation world behind a single static Instance: ID counters, frame and
 * second timing, game-speed and ship-cap multipliers, factions, fleets, galaxies, central entity
 * lookups and command queues. SerializeTo writes this state in a fixed order, and DeserializeFrom
 * reads it back in the same order, with version-gated sections and a template mode that resets
 * progress and reassigns player accounts. Each sim frame, DoWorldStepLogic_FromSimBGThread runs
 * global player logic, then DoWorldSecondLogic for every whole game second reached, then the
 * fleet, scenario, faction, planet and combat steps, cleanup, unit AI and the victory or loss
 * check. ResetForNewMapGeneration and GenerateMap clear the world and start map generation on a
 * work thread. CreateGalaxies builds the galaxy, assigns homeworlds and ownership, and seeds
 * entities.
 */
using IxsaTia;
using System;
using System.Collections.Generic;
using System.Text;

namespace LanriMex
{
    /// <summary>
    /// This is a singleton class. The publicly accessible instance is Instance.
    /// 
    /// It is the slightly-higher-level AIW2-specific wrapper around the game-agnostic parts of
    /// the game: it holds the simulation state, runs the per-frame and per-second logic,
    /// handles serialization and generates new maps.
    /// </summary>
    public class World_AIW2 : IWorld_GameSpecific
    {
        #region Locally maintained static members
        /// <summary>
        /// Several instance methods read state through Instance rather than this, so they act on
        /// whatever object this field holds.
        /// </summary>
        public static World_AIW2 Instance;

        /// <summary>
        /// Original frames are 10 times the current size.
        /// </summary>
        public const int MAX_FRAME_SIZE_MULTIPLIER = 10;
        /// <summary>
        /// Index 9 in FrameFrequencyMultipliers holds 1.0f, so the default runs frames at the
        /// unscaled frequency. DeserializeFrom always puts FrameFrequencyMultiplierIndex back to
        /// this value, because the index is not part of the saved data.
        /// </summary>
        public const int DEFAULT_FRAME_FREQUENCY_INDEX = 9;
        /// <summary>
        /// This is temporarily made public, because it never gets properly deserialized and is not
        /// in the Get Set cycle. A few places read it, all of which aren't currently "running" on a standard
        /// basis. Thus, we use it when we need to, but don't want to worry about it being in sync with real data.
        /// </summary>
        public static int CurrentSimCycleSlow = 0;
        /// <summary>
        /// CurrentSimCycleSlow * MAX_FRAME_SIZE_MULTIPLIER
        /// </summary>
        public static int CurrentSimCycleFast = 0;
        #endregion

        #region Changed only with new game or load game
        /// <summary>
        /// Setup that the sim reads during play. It is serialized right after the name tables and
        /// replaced wholesale on load. A template load can append faction configurations to it, and
        /// later code pairs FactionConfigurations[i] with Factions[i].
        /// </summary>
        public WorldSetup SetupStoredLongTerm = WorldSetup.Create();
        /// <summary>
        /// This is copied to long-term storage after a PROPER unpause, which is done any time everything
        /// is in sync and the lobby button is clicked or the player clicks unpause after map seeding.
        /// </summary>
        public WorldSetup SetupWorkingForLobbyOnly = WorldSetup.Create();

        #region Tutorial
        /// <summary>
        /// If this is not null, a tutorial is actively ongoing in the simulation.
        /// This will be the case whether in a tutorial template or an actual tutorial game.
        /// </summary>
        public Tutorial TutorialOrNull = null;
        /// <summary>
        /// The index within TutorialOrNull.Stages that is the current stage.
        /// </summary>
        public int TutorialStageIndex = 0;
        #endregion
        #endregion

        #region Load Game and New Game
        /// <summary>
        /// Last primary key issued for each entity kind. The GetNext methods increment before
        /// returning, so the stored value always equals the most recent ID handed out. Squad, shot
        /// and other start at 0, and fleet and speed group start at -1. Every GetNext method first
        /// lifts anything below 1 up to 1, so the first ID issued from any of these counters is 2.
        /// </summary>
        public int GlobalLastEntitySquadPrimaryKeyID = 0;
        public int GlobalLastEntityShotPrimaryKeyID = 0;
        public int GlobalLastEntityOtherPrimaryKeyID = 0;
        public int GlobalLastFleetPrimaryKeyID = -1;
        public int GlobalLastSpeedGroupPrimaryKeyID = -1;
        /// <summary>
        /// Nearly every method here reaches the map through Galaxies[0]. Most of them, including
        /// the sim step, cleanup and CopyShortTermFramePlanningDataIntoSim, index it without
        /// checking, so at least one galaxy must exist while they run.
        /// </summary>
        public readonly List<Galaxy> Galaxies = new List<Galaxy>();
        /// <summary>
        /// List order is significant. The template paths and CreateGalaxies pair Factions[i] with
        /// SetupStoredLongTerm.FactionConfigurations[i], and entity cleanup rotates through
        /// factions by index. DeserializeFrom appends to this list.
        /// </summary>
        public readonly List<Faction> Factions = new List<Faction>();
        #endregion

        #region Changed during gameplay
        #region Simulation timing and state mgmt
        /// <summary>
        /// Compared with each received command's ExecuteOnFrameNumber, with incoming sync frame
        /// numbers and with the frame-to-time samples in GetPerformanceRatio. It drives the
        /// rotating entity-store packing in CheckForActuallyGettingRidOfRemovedEntities.
        /// </summary>
        public int CurrentFrameNumber;
        /// <summary>
        /// A disk load sets this to CurrentFrameNumber plus SimulationProfile.CommandDelay_Frames.
        /// A template load and a map reset set it back together with the frame number.
        /// </summary>
        public int AuthorizedToExecuteThroughFrameNumber;
        #region Timing
        /// <summary>
        /// Fixed-point fraction of a game second. Each frame adds
        /// SecondsPerFrameSim_GlobalOnly_NotForPlanetsOrCombat, and every whole unit reached is
        /// spent on one DoWorldSecondLogic call, with the remainder kept. For example, at 0.25 per
        /// frame the fourth frame reaches 1 and runs one game second.
        /// </summary>
        public FInt ProgressTowardsNextFullSecond;
        /// <summary>
        /// Incremented at the start of each DoWorldSecondLogic call. It timestamps cloaking losses,
        /// is stored in message log entries and spaces out hacking difficulty updates.
        /// </summary>
        public int GameSecond;
        /// <summary>
        /// Cleared at the start of every frame's second processing. It ends true only if at least
        /// one game second ran during that frame.
        /// </summary>
        public bool IsFirstFrameOfSecond;
        #endregion
        #region Pausing/Unpausing misc
        /// <summary>
        /// Set by DoLogicAfterUnpauseFromGameSetup. Once it is true, DoFirstUnpauseIfNotDoneYet
        /// does nothing, and GetLocalPlayerFaction no longer falls back to the first player faction
        /// outside tutorials.
        /// </summary>
        public bool HasEverBeenUnpaused;
        /// <summary>
        /// While true, the victory and loss checks in the sim step are skipped. A template load
        /// sets it back to true, and the first unpause after setup clears it.
        /// </summary>
        public bool InSetupPhase;
        /// <summary>
        /// This is client side and mainly just for the galaxy map view
        /// and for an incredibly short while after started a map.
        /// </summary>
        public int SetupOnly_StartingPlanetIndex;
        /// <summary>
        /// This is the background that is used when viewing the galaxy map, is initialized/copied from GrabBag.
        /// </summary>
        public SpaceboxDefinition GalaxySpaceboxDefinition;
        #endregion
        public float OnClient_SecondsStoredUpForNextFrame;
        /// <summary>
        /// Incremented once at the start of every DoWorldStepLogic_FromSimBGThread call.
        /// </summary>
        public int OnServer_FramesStoredUpForNextBatch;
        #endregion
        #region Command structure and processing
        /// <summary>
        /// QueueGameCommand appends commands here. Nothing in this class removes them.
        /// </summary>
        public readonly List<GameCommand> OnClient_GameCommandsThatHaveNotYetBeenSentToServer = new List<GameCommand>();
        public readonly List<GameCommand> OnServer_GameCommandsThatHaveNotYetBeenSentToClients = new List<GameCommand>();
        /// <summary>
        /// Commands from the server that are waiting for their frame.
        /// OnClient_ExecuteGameCommandsReceivedFromServer swaps this reference with the backup list
        /// each time it does work, so a caller that keeps a reference to either list may end up
        /// holding the other one.
        /// </summary>
        public List<GameCommand> OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted = new List<GameCommand>();
        /// <summary>
        /// This is synced to OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted, just so that there's no free
        /// allocations in the main sim loop.  Thus, two lists swap back and forth as main ones.
        /// </summary>
        public List<GameCommand> OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted_Backup = new List<GameCommand>();
        #endregion
        #region Game Speed Settings
        /// <summary>
        /// Original frames are 10 times the current size.
        /// </summary>
        public FInt FrameSizeMultiplier = FInt.One;
        public int GameSpeedDifferentialFromDefault = 0;
        public FInt GameSpeedAttackMultiplier = FInt.One;
        public FInt GameSpeedMoveSpeedMultiplier = FInt.One;
        /// <summary>
        /// Index into FrameFrequencyMultipliers, which has 21 entries (0 to 20).
        /// GetCurrentFrameFrequencyMulitplier indexes the array directly, so a value outside that
        /// range makes it throw. The index is not saved.
        /// </summary>
        public int FrameFrequencyMultiplierIndex = DEFAULT_FRAME_FREQUENCY_INDEX;

        /// <summary>
        /// This is a multiplier that can go up based on economy setting being changed during game.
        /// </summary>
        public FInt Player_CurrentShipCapMultiplierFrigate = FInt.One;
        /// <summary>
        /// This is a multiplier that can go up based on economy setting being changed during game.
        /// </summary>
        public FInt Player_CurrentShipCapMultiplierStrikeCraft = FInt.One;
        /// <summary>
        /// This is a multiplier that can go up based on economy setting being changed during game.
        /// </summary>
        public FInt Player_CurrentShipCapMultiplierTurret = FInt.One;

        /// <summary>
        /// This is a multiplier that can go up based on killing IntraGalacticKillUnitsForShips
        /// </summary>
        public FInt Player_PermanentAddedShipCapMultiplierFrigate = FInt.Zero;
        /// <summary>
        /// This is a multiplier that can go up based on killing IntraGalacticKillUnitsForShips
        /// </summary>
        public FInt Player_PermanentAddedShipCapMultiplierStrikeCraft = FInt.Zero;
        /// <summary>
        /// This is a multiplier that can go up based on killing IntraGalacticKillUnitsForShips
        /// </summary>
        public FInt Player_PermanentAddedShipCapMultiplierTurret = FInt.Zero;

        /// <summary>
        /// This serves for the next frame.
        /// GlobalCommandAugmenter NormalEffectRow units add these.
        /// IntraGalacticCoordinator NormalEffectRow units add these.
        /// </summary>
        public List<RefPair<GameEntityTypeData, int>> Player_AddedToCommandStation_Current = new List<RefPair<GameEntityTypeData, int>>();
        /// <summary>
        /// This gets written into the Current as appropriate, nothing subtracts from this part.
        /// </summary>
        public List<RefPair<GameEntityTypeData, int>> Player_AddedToCommandStation_Permanent = new List<RefPair<GameEntityTypeData, int>>();
        #endregion
        #region Factions
        /// <summary>
        /// This is just a duplicate lookuptable into the faction list, included only to make it faster to loop through all non-player factions.
        /// </summary>
        public readonly List<Faction> AIFactions = new List<Faction>();
        #endregion
        #region Multiplayer connection stuff
        #region Simulation security mechanisms
        /// <summary>
        /// Supplies CommandDelay_Frames for the frame authorization after a disk load, the
        /// per-frame seconds for the world clock, and SecondsPerFrameNonSim for the target frame
        /// time in GetPerformanceRatio.
        /// </summary>
        public readonly SimulationProfile SimulationProfile = SimulationProfile.Create();
        /// <summary>
        /// List, indexed by FrameNumber-SyncInformation.FrameNumber.
        /// 
        /// The local one is compared to the remote one, as each client commits it.
        /// </summary>
        public readonly List<SyncInformation> OnServer_MySyncInfo = new List<SyncInformation>();
        /// <summary>
        /// This isn't under OnServer because it's relevant either way.
        /// </summary>
        public int FrameToSendNextSync = -1;
        /// <summary>
        /// On the server only, as checking these is a little slow otherwise, the
        /// incoming sync info needs to wait until the relevant frame number is reached.
        /// </summary>
        public readonly List<int> OnServer_WaitingOnConnectionIndices = new List<int>();
        /// <summary>
        /// On the server only, as checking these is a little slow otherwise, the
        /// incoming sync info needs to wait until the relevant frame number is reached.
        /// </summary>
        public readonly List<SyncInformation> OnServer_BackloggedClientSyncInfo = new List<SyncInformation>();
        #endregion
        #region Desyncs
        /// <summary>
        /// This must be a public bool, because it is set sometimes from the work thread.
        /// This should only be read in the sim.
        /// </summary>
        public bool DesyncDetected;
        /// <summary>
        /// This should only be read in the sim.
        /// </summary>
        public SyncInformation DesyncDetected_ServerSideInfo;
        /// <summary>
        /// This should only be read in the sim.
        /// </summary>
        public SyncInformation DesyncDetected_ClientSideInfo;
        #endregion
        #endregion
        /// <summary>
        /// Reset to false by ResetForNewMapGeneration, so each new map starts with no view
        /// centering done.
        /// </summary>
        public bool BeforeStartOnly_HaveDoneInitialViewCentering;
        public SyncInformation PostExecution_LastFrameSyncInfo;
        public bool Debug_JustShowEverything;
        #region CentralEntityLookups
        /// <summary>
        /// This is here because there may be an issue where performance goes down due to key collisions. For standard large dictionaries with the large
        /// table of prime numbers allowed (seriously? 70k is the max?) this might start being visible after quite a lot of growth, so there's no sense waiting
        /// for the performance dip we can set this high. It's really just about 1MB of memory per 90,000 entities of each type and it's kind of silly to
        /// reach it anyway, but the extra space is worth it to prevent this from ever performing issues. Earlier versions of the game had exhibited real performance 
        /// overhead from this, which is what caused us to add this.
        /// </summary>
        public readonly Dictionary<int, GameEntity_Other> CentralEntityLookup_Other = new Dictionary<int, GameEntity_Other>(90000);
        /// <summary>
        /// This is here because there may be an issue where performance goes down due to key collisions. For standard large dictionaries with the large
        /// table of prime numbers allowed (seriously? 70k is the max?) this might start being visible after quite a lot of growth, so there's no sense waiting
        /// for the performance dip we can set this high. It's really just about 1MB of memory per 90,000 entities of each type and it's kind of silly to
        /// reach it anyway, but the extra space is worth it to prevent this from ever performing issues. Earlier versions of the game had exhibited real performance 
        /// overhead from this, which is what caused us to add this.
        /// </summary>
        public readonly Dictionary<int, GameEntity_Shot> CentralEntityLookup_Shot = new Dictionary<int, GameEntity_Shot>(90000);
        /// <summary>
        /// This is here because there may be an issue where performance goes down due to key collisions. For standard large dictionaries with the large
        /// table of prime numbers allowed (seriously? 70k is the max?) this might start being visible after quite a lot of growth, so there's no sense waiting
        /// for the performance dip we can set this high. It's really just about 1MB of memory per 90,000 entities of each type and it's kind of silly to
        /// reach it anyway, but the extra space is worth it to prevent this from ever performing issues. Earlier versions of the game had exhibited real performance 
        /// overhead from this, which is what caused us to add this.
        /// </summary>
        public readonly Dictionary<int, GameEntity_Squad> CentralEntityLookup_Squad = new Dictionary<int, GameEntity_Squad>(90000);
        #endregion
        #region Within frame frequency multiplier
        internal readonly List<GameEntity_Squad> SquadsNeedingPostProcessingWork = new List<GameEntity_Squad>();
        internal readonly List<GameEntity_Shot> ShotsNeedingPostProcessingWork = new List<GameEntity_Shot>();
        internal readonly List<SpeedGroup> SpeedGroupsNeedingPostProcessingWork = new List<SpeedGroup>();
        #endregion
        #region Fleets
        /// <summary>
        /// This is the only actual place that has an authoritative list of fleets; everywhere
        /// else just points to an individual member of this list.
        /// </summary>
        public readonly List<Fleet> Fleets = new List<Fleet>();
        #endregion
        #region Other
        /// <summary>
        /// Entities queued for removal. During the World_Cleanup stage,
        /// CheckForActuallyGettingRidOfRemovedEntities removes each one from the sim and then
        /// empties the list, so anything added later in the frame waits for the next frame's
        /// cleanup.
        /// </summary>
        public readonly List<GameEntity_Base> EntitiesToRemoveFromSim = new List<GameEntity_Base>();
        #endregion
        #endregion
        /// <summary>
        /// This is exposed to the graphics codebase so that the player can choose what the multiplier
        /// is set to.
        /// 
        /// One should not directly choose from this list. Instead, one should use the discrete index property
        /// and look the value up from here.
        /// </summary>
        public readonly float[] FrameFrequencyMultipliers = new float[]
        {
            0.1f,
            0.2f,
            0.3f,
            0.4f,
            0.5f,
            0.6f,
            0.7f,
            0.8f,
            0.9f,
            1.0f,
            1.25f,
            1.5f,
            2.0f,
            3.0f,
            4.0f,
            5.0f,
            6.0f,
            7.0f,
            8.0f,
            9.0f,
            10.0f
        };

        #region Local only accumulators
        /// <summary>
        /// This does not have any serialization effect. Just a convenient temporary list for local out-of-sim usage.
        /// </summary>
        public readonly List<GameEntity_Squad> EntitiesToSelectNextFrame = new List<GameEntity_Squad>();
        /// <summary>
        /// This does not have any serialization effect. Just a convenient temporary list for local out-of-sim usage.
        /// </summary>
        public readonly List<GameEntity_Squad> EntitiesToDeselectNextFrame = new List<GameEntity_Squad>();
        #endregion

        #region Camera usage tracking
        public bool HasDoneAnyCameraPanning = false;
        public bool HasDoneAnyCameraZooming = false;
        public bool HasDoneAnyCameraAngling = false;
        #endregion

        #region Stats tracking
        public int CurrentTargetListPlanningCycle = 1;
        public float TimeOfCurrentTargetListPlanningCycleStart = 0f;
        public float TotalTimeOfLastTargetListPlanningCycle = 0f;
        public int CurrentSoFarTargetListPlanningCycleAssignments_Systems = 0;
        public int CurrentSoFarTargetListPlanningCycleAssignments_Targets = 0;
        public int LastTargetListPlanningCycleAssignments_Systems = 0;
        public int LastTargetListPlanningCycleAssignments_Targets = 0;
        public int CurrentDecollisionCycle = 1;
        public float TimeOfCurrentDecollisionCycleStart = 0f;
        public float TotalTimeOfLastDecollisionCycle = 0f;
        public int CurrentSoFarDecollisionCycleAssignments = 0;
        public int LastDecollisionCycleAssignments = 0;
        public int CurrentUnitStackPlanningCycle = 1;
        public float TimeOfCurrentUnitStackPlanningCycleStart = 0f;
        public float TotalTimeOfLastUnitStackPlanningCycle = 0f;
        public int TotalUnitsStacked = 0;
        public int TotalStacksSplit = 0;
        public int TotalShotsHit = 0;
        public int TotalShipsKilled = 0;
        public int TotalDecollisionsScheduled = 0;
        public int TotalDecollisionsRun = 0;
        public int CountOfLongTermPlanningThreadsStarted = 0;
        public int CountOfEntityRemovalChecks = 0;
        /// <summary>
        /// Counts cleanup passes. When it exceeds MAX_FRAME_SIZE_MULTIPLIER it returns to 0 and
        /// CountOfEntityRemovalChecks goes up by one. With the value 10, the public count therefore
        /// rises once every 11 passes.
        /// </summary>
        private int CountOfEntityRemovalChecks_Minor = 0;
        #endregion

        public bool IsFromQuickLoad = false;
        public bool HasPlayedEndingScene = false;
        public bool HasCenteredOnPlanetWhenEnteringGalaxyViewSinceStartingGame = false;
        /// <summary>
        /// This does not have any serialization effect. Just a convenient temporary list for local out-of-sim usage.
        /// </summary>
        internal readonly List<SquadWrapper> LocalPlayerSelectedSquads = new List<SquadWrapper>();

        /// <summary>
        /// Picks a random galaxy-map spacebox as soon as the object exists. DeserializeFrom and
        /// ResetForNewMapGeneration replace it later, and a load whose saved spacebox name no
        /// longer resolves falls back to another random pick.
        /// </summary>
        public World_AIW2()
        {
            GalaxySpaceboxDefinition = SpaceboxDefinitionTable.Instance.GrabBagGalaxyMap.PickRandomItemAndReplace(Engine_Universal.PermanentQualityRandom);
        }

        #region Serialization
        #region SerializeTo
        /// <summary>
        /// Writes the world in a fixed order that DeserializeFrom must mirror read for read: name
        /// tables, long-term setup, lobby setup (network only), tutorial, ID counters and frame
        /// state, timing and speed values, ship caps, command-station grants, then fleets,
        /// factions, galaxies and the spacebox. Tester headers label the sections. Adding, removing
        /// or moving a field here means changing DeserializeFrom the same way, or every read after
        /// it is misaligned.
        /// </summary>
        public void SerializeTo( ZenmevelSerializationBuffer Buffer )
        {
            #region SerializeAllAllInternalNames
            ZenmevelSerializationTester.WriteHeaderStringIfActive("SerializeAllAllInternalNames Sets");
            // The four internal-name tables are always written first. DeserializeFrom reads them
            // at this point only for data at or above its version gate, and after the ship-cap
            // section otherwise.
            GameEntityTypeDataTable.Instance.SerializeAllAllInternalNames(Buffer);
            EntitySystemTypeDataTable.Instance.SerializeAllAllInternalNames(Buffer);
            SurrogateTableTable.Instance.SerializeAllAllInternalNames(Buffer);
            ZenmevelExternalDataPatternTable.Instance.SerializeAllAllInternalNames(Buffer);
            #endregion

            #region SetupStoredLongTerm Save
            ZenmevelSerializationTester.WriteHeaderStringIfActive("SetupStoredLongTerm");
            SetupStoredLongTerm.SerializeTo(Buffer);
            #endregion

            #region SetupWorkingForLobbyOnly Save
            // The lobby setup is sent only over the network, and only while the world is in setup.
            // A bool written first tells the reader whether the setup follows. Disk saves carry
            // neither the flag nor the setup.
            if (Buffer.IsNetworkInsteadOfDisk)
            {
                bool toSave = this.InSetupPhase;
                Buffer.AddItem(toSave);
                if (toSave)
                {
                    ZenmevelSerializationTester.WriteHeaderStringIfActive("SetupWorkingForLobbyOnly");
                    this.SetupWorkingForLobbyOnly.SerializeTo(Buffer);
                }
            }
            #endregion

            #region Tutorial
            ZenmevelSerializationTester.WriteHeaderStringIfActive("Tutorial Stuff");
            // A presence flag, followed by the tutorial's internal name and current stage index
            // when one is active. On read, the name is looked up again in TutorialTable.
            Buffer.AddItem(this.TutorialOrNull != null);
            if (this.TutorialOrNull != null)
            {
                Buffer.AddItem(this.TutorialOrNull.InternalName);
                Buffer.AddItem(this.TutorialStageIndex);
            }
            #endregion

            #region World
            //World fields for FoundationEntities
            ZenmevelSerializationTester.WriteHeaderStringIfActive("Basic AIW2 Specific World Stuff");
            Buffer.AddItem(this.GlobalLastEntitySquadPrimaryKeyID);
            Buffer.AddItem(this.GlobalLastEntityShotPrimaryKeyID);
            Buffer.AddItem(this.GlobalLastEntityOtherPrimaryKeyID);
            Buffer.AddItem(this.GlobalLastFleetPrimaryKeyID);
            Buffer.AddItem(this.GlobalLastSpeedGroupPrimaryKeyID);
            Buffer.AddItem(this.CurrentFrameNumber);
            Buffer.AddItem(this.AuthorizedToExecuteThroughFrameNumber);

            ZenmevelSerializationTester.WriteHeaderStringIfActive("Basic AIW2 Specific World Stuff P2");
            Buffer.AddItem(this.ProgressTowardsNextFullSecond);
            Buffer.AddItem(this.GameSecond);
            Buffer.AddItem(this.IsFirstFrameOfSecond);
            // The engine's pause flag is saved with the world. A disk load pauses the game again
            // at the end regardless of the value read.
            Buffer.AddItem(IxsaTia.World.Instance.IsPaused);
            Buffer.AddItem(this.HasEverBeenUnpaused);
            Buffer.AddItem(this.InSetupPhase);
            Buffer.AddItem(this.SetupOnly_StartingPlanetIndex);
            // A constant 0 fills a slot that DeserializeFrom reads and discards, keeping both
            // sides aligned.
            Buffer.AddItem(0);//legacy from factionintel
            // FrameSizeMultiplier is saved, but FrameFrequencyMultiplierIndex is not, so the
            // frame-frequency choice always returns to the default on load.
            Buffer.AddItem(this.FrameSizeMultiplier);
            Buffer.AddItem(this.GameSpeedDifferentialFromDefault);
            Buffer.AddItem(this.GameSpeedAttackMultiplier);
            Buffer.AddItem(this.GameSpeedMoveSpeedMultiplier);

            Buffer.AddItem(this.Player_CurrentShipCapMultiplierFrigate);
            Buffer.AddItem(this.Player_CurrentShipCapMultiplierStrikeCraft);
            Buffer.AddItem(this.Player_CurrentShipCapMultiplierTurret);
            Buffer.AddItem(this.Player_PermanentAddedShipCapMultiplierFrigate);
            Buffer.AddItem(this.Player_PermanentAddedShipCapMultiplierStrikeCraft);
            Buffer.AddItem(this.Player_PermanentAddedShipCapMultiplierTurret);

            ZenmevelSerializationTester.WriteHeaderStringIfActive("Player_AddedToCommandStation_Current");
            // Count-prefixed list. Each entry is the entity type written by table index, followed
            // by its int amount. The permanent list below uses the same layout.
            Buffer.AddItem(this.Player_AddedToCommandStation_Current.Count);
            for (int i = 0; i < this.Player_AddedToCommandStation_Current.Count; i++)
            {
                RefPair<GameEntityTypeData, int> data = this.Player_AddedToCommandStation_Current[i];
                GameEntityTypeDataTable.Instance.SerializeByIndex(data.LeftItem, Buffer);
                Buffer.AddItem(data.RightItem);
            }

            ZenmevelSerializationTester.WriteHeaderStringIfActive("Player_AddedToCommandStation_Permanent");
            Buffer.AddItem(this.Player_AddedToCommandStation_Permanent.Count);
            for (int i = 0; i < this.Player_AddedToCommandStation_Permanent.Count; i++)
            {
                RefPair<GameEntityTypeData, int> data = this.Player_AddedToCommandStation_Permanent[i];
                GameEntityTypeDataTable.Instance.SerializeByIndex(data.LeftItem, Buffer);
                Buffer.AddItem(data.RightItem);
            }
            #endregion

            #region Fleets
            ZenmevelSerializationTester.WriteHeaderStringIfActive("Fleets");
            // Fleets, factions and galaxies are each written as a count followed by their own
            // serialization. On read, fleet linkages are finished only after factions and galaxies
            // exist.
            Buffer.AddItem(this.Fleets.Count);
            for (int i = 0; i < this.Fleets.Count; i++)
                this.Fleets[i].SerializeTo(Buffer);
            #endregion
            #region Factions
            ZenmevelSerializationTester.WriteHeaderStringIfActive("Factions");
            Buffer.AddItem(this.Factions.Count);
            for (int i = 0; i < this.Factions.Count; i++)
                this.Factions[i].SerializeTo(Buffer);
            #endregion
            #region Galaxies
            ZenmevelSerializationTester.WriteHeaderStringIfActive("Galaxies");
            Buffer.AddItem(this.Galaxies.Count);
            for (int i = 0; i < this.Galaxies.Count; i++)
                this.Galaxies[i].SerializeTo(Buffer);
            #endregion
            #region SpaceboxDefinitionTable
            ZenmevelSerializationTester.WriteHeaderStringIfActive("SpaceboxDefinitionTable");
            // Written by internal name, so the reader can fall back to a random pick when the name
            // is missing from the table.
            SpaceboxDefinitionTable.Instance.SerializeByInternalName(GalaxySpaceboxDefinition, Buffer);
            #endregion
        }
        #endregion

        #region DeserializeFrom
        /// <summary>
        /// Reads what SerializeTo wrote, in the same order, with version gates. LoadAsTemplate
        /// keeps the map but resets counters, frame numbers, timing, ship caps and setup flags. It
        /// also adds missing auto-add special factions, dismantles every planet faction's entities,
        /// picks a random starting planet and reassigns player accounts to player factions. Fleets,
        /// Factions, AIFactions and Galaxies are appended to, not replaced.
        /// </summary>
        public void DeserializeFrom( ZenmevelDeserializationBuffer Buffer, bool LoadAsTemplate)
        {
            // A disk load pauses before reading and again at the very end, because the saved pause
            // flag is written into the engine partway through.
            if ( !Buffer.IsNetworkInsteadOfDisk )
                IxsaTia.World.Instance.IsPaused = true;

            #region SerializeAllAllInternalNames
            // Exactly one of the two name-table blocks runs. Data at or above this version gate
            // carry the tables here, and older data carry them after the ship-cap section further
            // down.
            if (Buffer.FromGameVersion.GetGreaterThanOrEqualTo(0, 874)) //for FromRow serialization change
            {
                ZenmevelSerializationTester.WriteHeaderStringIfActive("SerializeAllAllInternalNames Sets");
                GameEntityTypeDataTable.Instance.DeSerializeAllAllInternalNames(Buffer);
                EntitySystemTypeDataTable.Instance.DeSerializeAllAllInternalNames(Buffer);
                SurrogateTableTable.Instance.DeSerializeAllAllInternalNames(Buffer);
                ZenmevelExternalDataPatternTable.Instance.DeSerializeAllAllInternalNames(Buffer);
            }
            #endregion

            #region SetupStoredLongTerm Load
            ZenmevelSerializationTester.WriteHeaderStringIfActive("SetupStoredLongTerm");
            // The long-term setup object is replaced, not filled in, so any reference held from
            // before the load still points at the old setup.
            this.SetupStoredLongTerm = WorldSetup.DeserializeFrom(Buffer);
            #endregion

            #region SetupWorkingForLobbyOnly Load
            if (Buffer.IsNetworkInsteadOfDisk)
            {
                // Mirrors the flag written by SerializeTo. When it is false,
                // SetupWorkingForLobbyOnly keeps whatever it held before the load.
                bool hasFollowupData = Buffer.ReadBool();
                if (hasFollowupData)
                {
                    ZenmevelSerializationTester.WriteHeaderStringIfActive("SetupWorkingForLobbyOnly");
                    this.SetupWorkingForLobbyOnly = WorldSetup.DeserializeFrom(Buffer);
                }
            }
            #endregion

            #region Tutorial
            ZenmevelSerializationTester.WriteHeaderStringIfActive("Tutorial Stuff");
            // Data below this gate have no tutorial section at all. In that case TutorialOrNull
            // and TutorialStageIndex keep their current values.
            if (Buffer.FromGameVersion.GetGreaterThanOrEqualTo(0, 879))
            {
                if (Buffer.ReadBool())
                {
                    this.TutorialOrNull = TutorialTable.Instance.GetRowByName(Buffer.ReadString(), false, null);
                    this.TutorialStageIndex = Buffer.ReadInt32();
                }
            }
            #endregion

            #region World
            //World fields
            ZenmevelSerializationTester.WriteHeaderStringIfActive("Basic AIW2 Specific World Stuff");
            this.GlobalLastEntitySquadPrimaryKeyID = Buffer.ReadInt32();
            this.GlobalLastEntityShotPrimaryKeyID = Buffer.ReadInt32();
            this.GlobalLastEntityOtherPrimaryKeyID = Buffer.ReadInt32();
            this.GlobalLastFleetPrimaryKeyID = Buffer.ReadInt32();
            this.GlobalLastSpeedGroupPrimaryKeyID = Buffer.ReadInt32();
            this.CurrentFrameNumber = Buffer.ReadInt32();
            this.AuthorizedToExecuteThroughFrameNumber = Buffer.ReadInt32();
            // Template mode overwrites the values just read. They still had to be read so the
            // stream stays aligned. A counter set to 1 makes the next GetNext call return 2.
            if (LoadAsTemplate)
            {
                this.GlobalLastEntitySquadPrimaryKeyID = 1;
                this.GlobalLastEntityShotPrimaryKeyID = 1;
                this.GlobalLastEntityOtherPrimaryKeyID = 1;
                this.GlobalLastFleetPrimaryKeyID = 1;
                this.GlobalLastSpeedGroupPrimaryKeyID = 1;
                this.CurrentFrameNumber = 1;
                this.AuthorizedToExecuteThroughFrameNumber = 1;
            }

            ZenmevelSerializationTester.WriteHeaderStringIfActive("Basic AIW2 Specific World Stuff P2");
            this.ProgressTowardsNextFullSecond = Buffer.ReadFInt();
            this.GameSecond = Buffer.ReadInt32();
            this.IsFirstFrameOfSecond = Buffer.ReadBool();
            // The saved pause state goes straight into the engine. For disk loads it is overridden
            // again at the end of this method.
            IxsaTia.World.Instance.IsPaused = Buffer.ReadBool();
            this.HasEverBeenUnpaused = Buffer.ReadBool();
            this.InSetupPhase = Buffer.ReadBool();
            this.SetupOnly_StartingPlanetIndex = Buffer.ReadInt32();
            Buffer.ReadInt32();//legacy for factionintel
            this.FrameSizeMultiplier = Buffer.ReadFInt();
            // This index is not stored in the data, so every load restores the default index 9,
            // which is multiplier 1.0.
            this.FrameFrequencyMultiplierIndex = DEFAULT_FRAME_FREQUENCY_INDEX;
            this.GameSpeedDifferentialFromDefault = Buffer.ReadInt32();
            this.GameSpeedAttackMultiplier = Buffer.ReadFInt();
            this.GameSpeedMoveSpeedMultiplier = Buffer.ReadFInt();

            // Ship-cap values and command-station grants exist only in data at or above this gate.
            // Older data leave these fields at their current values.
            if (Buffer.FromGameVersion.GetGreaterThanOrEqualTo(0, 873)) //for economyoptionsettings change
            {
                this.Player_CurrentShipCapMultiplierFrigate = Buffer.ReadFInt();
                this.Player_CurrentShipCapMultiplierStrikeCraft = Buffer.ReadFInt();
                this.Player_CurrentShipCapMultiplierTurret = Buffer.ReadFInt();
                this.Player_PermanentAddedShipCapMultiplierFrigate = Buffer.ReadFInt();
                this.Player_PermanentAddedShipCapMultiplierStrikeCraft = Buffer.ReadFInt();
                this.Player_PermanentAddedShipCapMultiplierTurret = Buffer.ReadFInt();

                ZenmevelSerializationTester.WriteHeaderStringIfActive("Player_AddedToCommandStation_Current");
                int count = Buffer.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    // Lookups by old index for this list run with visible complaints switched off.
                    // If the type cannot be resolved, or the lookup throws, data stays null and
                    // the entry is dropped. The amount is read in every case, so the stream stays
                    // aligned.
                    ZenmevelDynamicTable<GameEntityTypeData>.CommplainAboutRowNamesByOldIndexNullsVisibly = false;
                    GameEntityTypeData data = null;
                    try
                    {
                        data = GameEntityTypeDataTable.Instance.DeserializeByIndex(Buffer, "Player_AddedToCommandStation_Current");
                    }
                    catch
                    {
                    }
                    // Complaints are switched back on before the amount is read. The empty catch
                    // above means an exception cannot skip this line.
                    ZenmevelDynamicTable<GameEntityTypeData>.CommplainAboutRowNamesByOldIndexNullsVisibly = true;
                    int value = Buffer.ReadInt32();
                    if (data != null)
                        this.Player_AddedToCommandStation_Current.Add(RefPair<GameEntityTypeData, int>.Create(data, value));
                }
                
                // Same scheme as the current list above, for the permanent grants. Unresolvable
                // types are silently dropped here as well.
                ZenmevelSerializationTester.WriteHeaderStringIfActive("Player_AddedToCommandStation_Permanent");
                count = Buffer.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    ZenmevelDynamicTable<GameEntityTypeData>.CommplainAboutRowNamesByOldIndexNullsVisibly = false;
                    GameEntityTypeData data = null;
                    try
                    {
                        data = GameEntityTypeDataTable.Instance.DeserializeByIndex(Buffer, "Player_AddedToCommandStation_Permanent");
                    }
                    catch
                    {
                    }
                    ZenmevelDynamicTable<GameEntityTypeData>.CommplainAboutRowNamesByOldIndexNullsVisibly = true;
                    int value = Buffer.ReadInt32();
                    if (data != null)
                        this.Player_AddedToCommandStation_Permanent.Add(RefPair<GameEntityTypeData, int>.Create(data,value));
                }
            }

            // Template reset of ship caps and grants to the values the fields start with: current
            // multipliers at 1, permanent additions at 0, and both grant lists empty. Timing,
            // pause and setup flags return to their pre-start state, so the game reopens in setup.
            if (LoadAsTemplate)
            {
                this.Player_CurrentShipCapMultiplierFrigate = FInt.One;
                this.Player_CurrentShipCapMultiplierStrikeCraft = FInt.One;
                this.Player_CurrentShipCapMultiplierTurret = FInt.One;
                this.Player_PermanentAddedShipCapMultiplierFrigate = FInt.Zero;
                this.Player_PermanentAddedShipCapMultiplierStrikeCraft = FInt.Zero;
                this.Player_PermanentAddedShipCapMultiplierTurret = FInt.Zero;
                this.Player_AddedToCommandStation_Current.Clear();
                this.Player_AddedToCommandStation_Permanent.Clear();

                this.ProgressTowardsNextFullSecond = FInt.Zero;
                this.GameSecond = 0;
                this.IsFirstFrameOfSecond = true;
                IxsaTia.World.Instance.IsPaused = true;
                this.HasEverBeenUnpaused = false;
                this.InSetupPhase = true;
            }

            // Older data carry the name tables here, after the world fields, instead of at the
            // front.
            if (Buffer.FromGameVersion.GetLessThan(0, 874)) //for FromRow serialization change
            {
                ZenmevelSerializationTester.WriteHeaderStringIfActive("SerializeAllAllInternalNames Sets");
                GameEntityTypeDataTable.Instance.DeSerializeAllAllInternalNames(Buffer);
                EntitySystemTypeDataTable.Instance.DeSerializeAllAllInternalNames(Buffer);
                SurrogateTableTable.Instance.DeSerializeAllAllInternalNames(Buffer);
                ZenmevelExternalDataPatternTable.Instance.DeSerializeAllAllInternalNames(Buffer);
            }
            #endregion

            #region Fleets
            ZenmevelSerializationTester.WriteHeaderStringIfActive("Fleets");
            // Each fleet is read on its own. Links to factions and planets are completed further
            // down, once both have been read.
            int fleetCount = Buffer.ReadInt32();
            for (int i = 0; i < fleetCount; i++)
                this.Fleets.Add(Fleet.DeserializeFrom(Buffer));
            #endregion
            #region Factions
            ZenmevelSerializationTester.WriteHeaderStringIfActive("Factions");
            int count2 = Buffer.ReadInt32();
            for (int i = 0; i < count2; i++)
            {
                // The faction just read is checked through Factions[i]. That is the same faction
                // only if Factions was empty before the loop, so it must start empty for
                // AIFactions to be rebuilt correctly.
                this.Factions.Add(Faction.DeserializeFrom(Buffer));
                if (this.Factions[i].Type == FactionType.AI)
                    this.AIFactions.Add(this.Factions[i]);
            }

            // For a template, every SpecialFactionData row flagged
            // AutoAddOneOfFactionIfMissingOnSaveLoad gets a faction if no loaded faction uses it.
            // The new configuration is marked non-removable, appended to the long-term setup and
            // passed to Faction.Create.
            if (LoadAsTemplate)
            {
                for (int i = 0; i < SpecialFactionDataTable.Instance.Rows.Count; i++)
                {
                    SpecialFactionData data = SpecialFactionDataTable.Instance.Rows[i];
                    if (data == null)
                        continue;
                    if (!data.AutoAddOneOfFactionIfMissingOnSaveLoad)
                        continue;
                    bool found = false;
                    for (int j = 0; j < this.Factions.Count; j++)
                    {
                        if (this.Factions[j].SpecialFactionData == data)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        ConfigurationForFaction config = ConfigurationForFaction.Create(data.InternalName, data);
                        config.AllowRemoval = false;
                        this.SetupStoredLongTerm.FactionConfigurations.Add(config);
                        Faction.Create(config);
                        IxsaTia.ZenmevelDebugging.ZenmevelDebugLogSingleLine("Added the faction " + data.InternalName + ".", Verbosity.DoNotShow);
                    }
                }

                // Only logs. The message gives the long-term configuration count, the actual
                // faction count and the lobby configuration count, then lists configurations with
                // an LT- prefix and factions with an AC- prefix. Nothing is corrected.
                if (this.SetupStoredLongTerm.FactionConfigurations.Count != this.Factions.Count)
                {
                    StringBuilder builder = new StringBuilder();
                    builder.Append("Factions mismatch: ").Append(this.SetupStoredLongTerm.FactionConfigurations.Count).Append(" long term vs ").Append(this.Factions.Count).Append(" actual factions vs ").Append(this.SetupWorkingForLobbyOnly.FactionConfigurations.Count).Append(" lobby config factions.").Append("\n\n");
                    for (int i = 0; i < this.SetupStoredLongTerm.FactionConfigurations.Count; i++)
                        builder.Append("LT-").Append(i).Append(this.SetupStoredLongTerm.FactionConfigurations[i].FactionData.InternalName).Append("\n");
                    builder.Append("\n");
                    for (int i = 0; i < this.Factions.Count; i++)
                        builder.Append("AC-").Append(i).Append(this.Factions[i].SpecialFactionData.InternalName).Append("\n");
                    IxsaTia.ZenmevelDebugging.ZenmevelDebugLogSingleLine(builder.ToString(), Verbosity.ShowAsError);
                }
            }

            // Runs after the whole faction list, including any template additions, is in place, so
            // each faction's hostility arrays and team colours are computed with every other
            // faction present.
            for (int i = 0; i < this.Factions.Count; i++)
            {
                this.Factions[i].UpdateHostileToAndAlliedWithArrays();
                this.Factions[i].SyncTeamColorToAndFromOthersIfNeeded();
            }
            #endregion
            #region Galaxies
            ZenmevelSerializationTester.WriteHeaderStringIfActive("Galaxies");
            // Galaxies are read after factions. Planet data that refer to factions therefore find
            // them already loaded.
            int count3 = Buffer.ReadInt32();
            for (int i = 0; i < count3; i++)
                this.Galaxies.Add(Galaxy.DeserializeFrom(Buffer));

            // Fleet linkages are finished only after both factions and galaxies, with their
            // planets, have been read.
            for (int i = 0; i < this.Fleets.Count; i++)
                this.Fleets[i].FinishPostFactionAndPlanetDeserializationLinkages();
            #endregion
            #region SpaceboxDefinitionTable
            ZenmevelSerializationTester.WriteHeaderStringIfActive("SpaceboxDefinitionTable");
            // If the saved spacebox name no longer resolves, a random galaxy-map spacebox is used
            // instead of leaving the field null.
            this.GalaxySpaceboxDefinition = SpaceboxDefinitionTable.Instance.DeserializeByInternalName(Buffer, "World_AIW2_Deser");
            if (this.GalaxySpaceboxDefinition == null)
                this.GalaxySpaceboxDefinition = SpaceboxDefinitionTable.Instance.GrabBagGalaxyMap.PickRandomItemAndReplace(Engine_Universal.PermanentQualityRandom);
            #endregion
            // Template: a random starting planet is chosen from the first galaxy's planets, and
            // every planet faction's entities are dismantled, so the template keeps only the map
            // layout.
            if (LoadAsTemplate)
            {
                this.SetupOnly_StartingPlanetIndex = Engine_Universal.PermanentQualityRandom.Next(0, this.Galaxies[0].Planets.Count);
                for (int i = 0; i < this.Galaxies.Count; i++)
                {
                    for (int j = 0; j < this.Galaxies[i].Planets.Count; j++)
                    {
                        for (int k = 0; k < this.Galaxies[i].Planets[j].Factions.Count; k++)
                        {
                            this.Galaxies[i].Planets[j].Factions[k].Entities.Dismantle(true);
                        }
                    }
                }
            }

            // One shared context drives post-deserialization logic for every galaxy. Each galaxy
            // is told whether the data came over the network or from disk.
            ZenmevelSimContext context = new ZenmevelSimContext(true, "postDeserializationLogicContext");
            for (int i = 0; i < this.Galaxies.Count; i++)
                this.Galaxies[i].DoPostDeserializationLogic(Buffer.IsNetworkInsteadOfDisk, context);

            for (int i = 0; i < this.Fleets.Count; i++)
                this.Fleets[i].FixUpShipCapsThatAreNotExplicitlySaved();
            // So are the factions' income, energy and storage totals, which each game second
            // otherwise recounts.
            for (int i = 0; i < this.Factions.Count; i++)
                this.Factions[i].DoPerSecondSimUpdate(context);

            // A disk load authorizes execution CommandDelay_Frames past the loaded frame. For
            // example, frame 500 with a delay of 4 authorizes through frame 504. A network load
            // keeps the value read from the stream.
            if (!Buffer.IsNetworkInsteadOfDisk)
                this.AuthorizedToExecuteThroughFrameNumber = this.CurrentFrameNumber + this.SimulationProfile.CommandDelay_Frames;
            // The loaded frame itself has no server record to check a client's sync against, so
            // syncs start with the first frame run after a disk load.
            if (!Buffer.IsNetworkInsteadOfDisk)
                this.FrameToSendNextSync = this.CurrentFrameNumber + 1;

            // Clears player control from every faction and its lobby configuration. Then each
            // account, in AllPlayerAccounts order, takes the first player faction with no
            // controller. Account 0 takes the local profile's display name, and the others become
            // Player 2, Player 3 and so on. The configuration list must be at least as long as the
            // faction list.
            if (LoadAsTemplate)
            {
                for (int i = 0; i < this.Factions.Count; i++)
                {
                    Faction faction = this.Factions[i];
                    if (faction.ControlledByPlayerAccounts_DuringGame.Count > 0)
                        faction.ControlledByPlayerAccounts_DuringGame.Clear();
                    this.SetupStoredLongTerm.FactionConfigurations[i].ControlledByPlayerAccounts_OnlyUseInLobby.Clear();
                }
                for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
                {
                    PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                    // If the name assignment throws, the empty catch leaves the account's existing
                    // name unchanged.
                    try
                    {
                        if (i == 0)
                            account.Username = PlayerProfile.Local.DisplayName;
                        else
                            account.Username = "Player " + (i + 1);
                    }
                    catch
                    {
                    }
                    bool found = false;
                    // Control was cleared just above, so this branch can only match a
                    // PlayerPrimaryKeyID that an earlier account in this same loop already
                    // received.
                    for (int j = 0; j < this.Factions.Count; j++)
                    {
                        Faction faction = this.Factions[j];
                        if (faction.Type == FactionType.Player && faction.ControlledByPlayerAccounts_DuringGame.Contains(account.PlayerPrimaryKeyID))
                        {
                            IxsaTia.ZenmevelDebugging.ZenmevelDebugLogSingleLine("PlayerAccount " + account.Username + " is controlling faction " + faction.FactionIndex + " already.", Verbosity.DoNotShow);
                            if (!this.SetupStoredLongTerm.FactionConfigurations[j].ControlledByPlayerAccounts_OnlyUseInLobby.Contains(account.PlayerPrimaryKeyID))
                                this.SetupStoredLongTerm.FactionConfigurations[j].ControlledByPlayerAccounts_OnlyUseInLobby.Add(account.PlayerPrimaryKeyID);
                            found = true;
                            break;
                        }
                    }
                    if (found)
                        continue;
                    found = false;
                    for (int j = 0; j < this.Factions.Count; j++)
                    {
                        Faction faction = this.Factions[j];
                        if (faction.Type == FactionType.Player && faction.ControlledByPlayerAccounts_DuringGame.Count == 0)
                        {
                            faction.ControlledByPlayerAccounts_DuringGame.Add(account.PlayerPrimaryKeyID);
                            if (!this.SetupStoredLongTerm.FactionConfigurations[j].ControlledByPlayerAccounts_OnlyUseInLobby.Contains(account.PlayerPrimaryKeyID))
                                this.SetupStoredLongTerm.FactionConfigurations[j].ControlledByPlayerAccounts_OnlyUseInLobby.Add(account.PlayerPrimaryKeyID);
                            found = true;
                            IxsaTia.ZenmevelDebugging.ZenmevelDebugLogSingleLine("PlayerAccount " + account.Username + " has now been put in control of faction " + faction.FactionIndex + ".", Verbosity.DoNotShow);
                            break;
                        }
                    }
                    if (!found)
                        IxsaTia.ZenmevelDebugging.ZenmevelDebugLogSingleLine("PlayerAccount " + account.Username + " could not find an account to be put in charge of!", Verbosity.DoNotShow);
                }
            }

            // Always ends a disk load paused, whatever pause flag the save carried.
            if (!Buffer.IsNetworkInsteadOfDisk)
                IxsaTia.World.Instance.IsPaused = true;
        }
        #endregion

        #endregion
        #region SwitchViewToPlanet
        /// <summary>
        /// Updates the local viewing index at once, resets the visual frame counter and the
        /// placement type, then queues a SetPlanetViewedByPlayerAccount command with the local
        /// account key and the planet index. The sim itself learns of the change only when that
        /// command runs. Local audio and visual reaction to the command is suppressed.
        /// </summary>
        public void SwitchViewToPlanet( Planet targetPlanet )
        {
            PlayerAccount_AIW2.Local.ViewingPlanetIndex = targetPlanet.PlanetIndex; //must go first, because AnnounceExternalVisualEvents can have a different value for this first!
            Engine_AIW2.Instance.CurrentSimFrameVisualOnly = 0;
            Engine_AIW2.Instance.PlacingEntityType = null;
            GameCommand command = GameCommand.Create(GameCommandTypeTable.CoreFunctions[CoreFunction.SetPlanetViewedByPlayerAccount], GameCommandSource.AnythingElse);
            command.RelatedIntegers.Add(PlayerAccount.Local.PlayerPrimaryKeyID);
            command.RelatedIntegers2.Add(targetPlanet.PlanetIndex);
            Instance.QueueGameCommand(command, false);
        }
        #endregion

        #region HandlePostSavegameLoadLogic
        /// <summary>
        /// Recalculates all balance stats first. Each galaxy setting that is present, not
        /// deprecated and has an OptionalImplementation then runs its after-load hook, but only
        /// when the stored setting has a nonzero int or a non-empty string. Last, entities outside
        /// grav wells are moved back in, and immobile patrolling ships are made stationary.
        /// </summary>
        public void HandlePostSavegameLoadLogic()
        {
            ZenmevelSimContext context = new ZenmevelSimContext(true, "postSavegameLoadContext");
            GameEntityTypeDataTable.Instance.RecalculateAllBalanceStats();
            for (int i = 0; i < AIWar2GalaxySettingTable.Instance.Rows.Count; i++)
            {
                AIWar2GalaxySetting optVal = AIWar2GalaxySettingTable.Instance.Rows[i];
                if (optVal == null || optVal.Deprecated || optVal.OptionalImplementation == null)
                    continue;
                int intVal = Instance.SetupStoredLongTerm.GetIntBySetting(optVal);
                string stringVal = Instance.SetupStoredLongTerm.GetStringBySetting(optVal);
                // A setting stored with int 0 and a null or empty string is skipped, so hooks run
                // only for settings that carry some value.
                if ( intVal != 0 || ( stringVal != null && stringVal.Length > 0 ))
                {
                    optVal.OptionalImplementation.DoAfterSavegameLoadLogic(context, intVal, stringVal);
                }
            }

            this.FixAnyShipsOutsideOfGravWells_OnLoadOnly( context );
            this.FixAnyImmobileShipsInPatrolMode_OnLoadOnly( context );
        }

        /// <summary>
        /// Every squad, other and shot, across all factions, whose location fails the grav-well
        /// test is moved to a random point around CombatCenter. The point's distance lies between
        /// two bounds derived from DistanceScale_GravwellRadius. Each kind keeps its own count, and
        /// one debug line is written only if anything moved.
        /// </summary>
        public void FixAnyShipsOutsideOfGravWells_OnLoadOnly(ZenmevelSimContext Context)
        {
            // Both bounds are fixed-point products truncated to ints by IntValue, then used as the
            // minimum and maximum distance for the random point.
            int minDistance = ( ExternalConstants.Instance.DistanceScale_GravwellRadius * FInt.FromParts(0, 050) ).IntValue;
            int maxDistance = ( ExternalConstants.Instance.DistanceScale_GravwellRadius * FInt.FromParts(0, 850) ).IntValue;
            int shipsFixed = 0;
            this.DoForEntities(delegate (GameEntity_Squad ship)
            {
                ZenmevelPoint loc = ship.WorldLocation;
                if (Engine_AIW2.Instance.GetIsPointOutsideGravWell_SlowButCorrect(loc))
                {
                    loc = Engine_AIW2.Instance.CombatCenter.GetRandomPointWithinDistance(Context.RandomToUse, minDistance, maxDistance);
                    ship.SetWorldLocation(loc);
                    shipsFixed++;
                }
                return DelReturn.Continue;
            });
            int otherFixed = 0;
            this.DoForEntities(delegate (GameEntity_Other other)
            {
                ZenmevelPoint loc = other.WorldLocation;
                if (Engine_AIW2.Instance.GetIsPointOutsideGravWell_SlowButCorrect(loc))
                {
                    loc = Engine_AIW2.Instance.CombatCenter.GetRandomPointWithinDistance(Context.RandomToUse, minDistance, maxDistance);
                    other.SetWorldLocation(loc);
                    otherFixed++;
                }
                return DelReturn.Continue;
            });
            int shotsFixed = 0;
            this.DoForEntities(delegate (GameEntity_Shot shot)
            {
                ZenmevelPoint loc = shot.WorldLocation;
                if (Engine_AIW2.Instance.GetIsPointOutsideGravWell_SlowButCorrect(loc))
                {
                    loc = Engine_AIW2.Instance.CombatCenter.GetRandomPointWithinDistance(Context.RandomToUse, minDistance, maxDistance);
                    shot.SetWorldLocation(loc);
                    shotsFixed++;
                }
                return DelReturn.Continue;
            });
            if ( shipsFixed > 0 || shotsFixed > 0 || otherFixed > 0)
                IxsaTia.ZenmevelDebugging.ZenmevelDebugLogSingleLine("OnLoad: " + "Fixed positions of " + shipsFixed + " ship(s), " + shotsFixed + " shot(s), " + otherFixed + " other/wormhole(s).", Verbosity.DoNotShow);
        }

        /// <summary>
        /// Squads in Guard_Guardian_Patrolling whose type cannot move are switched to Stationary,
        /// with -1 passed as the second argument. The number changed is logged only when it is
        /// above zero.
        /// </summary>
        public void FixAnyImmobileShipsInPatrolMode_OnLoadOnly(ZenmevelSimContext Context)
        {
            int shipsFixed = 0;
            this.DoForEntities(delegate (GameEntity_Squad ship)
            {
                if ( ship.Orders.Behavior == EntityBehaviorType.Guard_Guardian_Patrolling &&
                    !ship.TypeData.IsMobile)
                {
                    ship.Orders.SetBehavior(EntityBehaviorType.Stationary, -1);
                    shipsFixed++;
                }
                return DelReturn.Continue;
            });
            if (shipsFixed > 0)
                IxsaTia.ZenmevelDebugging.ZenmevelDebugLogSingleLine("OnLoad: " + "Fixed " + shipsFixed + " ship(s) that are stationary but thought they should be in pursuit mode.", Verbosity.DoNotShow);
        }
        #endregion

        #region HandleLocalWorldStart
        /// <summary>
        /// Test chambers, or setups with no scenario implementation or a scenario that skips setup,
        /// go straight to the main view. Everything else starts on the galaxy map. The
        /// notifications are rebuilt from this world's message log.
        /// </summary>
        public void HandleLocalWorldStart()
        {
            NotificationNonSim.BuildListsForDisplay();
            bool startInMainGame = false;
            if (Engine_AIW2.Instance.IsTestChamber)
                startInMainGame = true;
            else if (!(Instance.SetupStoredLongTerm != null && Instance.SetupStoredLongTerm.Scenario != null && Instance.SetupStoredLongTerm.Scenario.Implementation != null) ||
                Instance.SetupStoredLongTerm.Scenario.Implementation.GetShouldSkipGameSetup())
                startInMainGame = true;

            if (startInMainGame)
                Engine_AIW2.Instance.SetCurrentGameViewMode(GameViewMode.MainGameView);
            else
                Engine_AIW2.Instance.SetCurrentGameViewMode(GameViewMode.GalaxyMapView);


            // Every local start ends by offering the first unpause. DoFirstUnpauseIfNotDoneYet
            // decides on its own whether to queue it.
            this.DoFirstUnpauseIfNotDoneYet();
        }

        /// <summary>
        /// Queues an UnpauseOnly command, with local reaction allowed, only when all of these hold:
        /// the engine is not shutting down, at least one of the two setups says details should be
        /// seeded, the world has never been unpaused, and this process is not in client mode.
        /// </summary>
        public void DoFirstUnpauseIfNotDoneYet()
        {
            if (Engine_Universal.RunStatus == RunStatus.Shutdown)
                return;
            if ( !this.SetupStoredLongTerm.ShouldSeedDetailsYet  && !this.SetupWorkingForLobbyOnly.ShouldSeedDetailsYet )
                return;
            if ( Instance.HasEverBeenUnpaused )
                return;
            if ( Engine_Universal.GetIsClientMode() )
                return;
            GameCommand command = GameCommand.Create(GameCommandTypeTable.Instance.GetRowByName("UnpauseOnly", false, null), GameCommandSource.AnythingElse);
            Instance.QueueGameCommand(command, true);
        }
        #endregion

        #region Managing and enumerating counts of Primary keys, etc


        /// <summary>
        /// Clamps the counter into the range 1 to 20000000 before incrementing, so IDs issued here
        /// run from 2 to 20000001. For example, a counter of 41 yields 42, and a counter of
        /// 20000005 is pulled down to 20000000 and yields 20000001.
        /// </summary>
        public int GetNextEntitySquadPrimaryKeyID()
        {
            if (this.GlobalLastEntitySquadPrimaryKeyID < 1)
                this.GlobalLastEntitySquadPrimaryKeyID = 1;
            else if (this.GlobalLastEntitySquadPrimaryKeyID > 20000000)
                this.GlobalLastEntitySquadPrimaryKeyID = 20000000;
            this.GlobalLastEntitySquadPrimaryKeyID++;
            return this.GlobalLastEntitySquadPrimaryKeyID;
        }


        /// <summary>
        /// Same clamp and increment as for squad IDs, applied to the separate shot counter, so shot
        /// IDs can repeat numbers already used by squads.
        /// </summary>
        public int GetNextEntityShotPrimaryKeyID()
        {
            if (this.GlobalLastEntityShotPrimaryKeyID < 1)
                this.GlobalLastEntityShotPrimaryKeyID = 1;
            else if (this.GlobalLastEntityShotPrimaryKeyID > 20000000)
                this.GlobalLastEntityShotPrimaryKeyID = 20000000;
            this.GlobalLastEntityShotPrimaryKeyID++;
            return this.GlobalLastEntityShotPrimaryKeyID;
        }


        /// <summary>
        /// Only the lower clamp applies here. The counter for other entities has no cap and keeps
        /// rising.
        /// </summary>
        public int GetNextEntityOtherPrimaryKeyID()
        {
            if (this.GlobalLastEntityOtherPrimaryKeyID < 1)
                this.GlobalLastEntityOtherPrimaryKeyID = 1;
            this.GlobalLastEntityOtherPrimaryKeyID++;
            return this.GlobalLastEntityOtherPrimaryKeyID;
        }


        /// <summary>
        /// Starts at -1 and is lifted to 1 on first use, so the first fleet ID is 2. GetFleetByID
        /// and the membership helpers treat any ID of 0 or below as no fleet.
        /// </summary>
        public int GetNextFleetPrimaryKeyID()
        {
            if (this.GlobalLastFleetPrimaryKeyID < 1)
                this.GlobalLastFleetPrimaryKeyID = 1;
            this.GlobalLastFleetPrimaryKeyID++;
            return this.GlobalLastFleetPrimaryKeyID;
        }


        /// <summary>
        /// Same scheme as fleet IDs. GetSpeedGroupByID rejects IDs of 0 or below.
        /// </summary>
        public int GetNextSpeedGroupPrimaryKeyID()
        {
            if (this.GlobalLastSpeedGroupPrimaryKeyID < 1)
                this.GlobalLastSpeedGroupPrimaryKeyID = 1;
            this.GlobalLastSpeedGroupPrimaryKeyID++;
            return this.GlobalLastSpeedGroupPrimaryKeyID;
        }
        #endregion
        #region Misc convenience/interface

        public bool GetIsTutorial()
        {
            return this.TutorialOrNull != null;
        }

        #region DoWorldStepLogic_FromSimBGThread
        /// <summary>
        /// Runs one sim frame through a fixed order of stages, each wrapped in a named timing:
        /// planet pre-calculations, GlobalPlayerPerStepLogic, whole game seconds, fleet data,
        /// scenario step, faction step, planet faction steps, combat, entity removal, unit order
        /// re-evaluation, then victory and loss checks and wormhole traversal. Galaxies[0] must
        /// exist, and the long-term setup's scenario implementation must be non-null, because both
        /// are used without checks.
        /// </summary>
        public void DoWorldStepLogic_FromSimBGThread(ZenmevelSimContext Context)
        {
            #region preamble stuff
            this.OnServer_FramesStoredUpForNextBatch++;
            // The static cycle values are recomputed from the frame number at the start of every
            // step, so any code that reads them later in the frame sees this frame's values.
            CurrentSimCycleSlow = GameEntity_Base.CalculateSimCycleFromInt_Slow(this.CurrentFrameNumber);
            CurrentSimCycleFast = GameEntity_Base.CalculateSimCycleFromInt_Fast(this.CurrentFrameNumber);

            Galaxy galaxy = this.Galaxies[0];

            // The frame number modulo MAX_FRAME_SIZE_MULTIPLIER. Frame 437 gives 7, for example.
            // Each planet receives this phase together with the coarse background-processing
            // setting.
            int onlyRecalculateOnceEveryXFrames = this.CurrentFrameNumber % MAX_FRAME_SIZE_MULTIPLIER;
            
            bool doCoarseProcess = AIWar2GalaxySettingTable.GetIsBoolSettingEnabledByName_DuringGame("CoarseProcessBackgroundPlanets");
            for (int i = 0; i < galaxy.Planets.Count; i++)
            {
                Planet planet = galaxy.Planets[i];
                planet.VeryFirstSimStepcalculations( onlyRecalculateOnceEveryXFrames, doCoarseProcess, Context );
            }
            #endregion
            #region GlobalPlayerPerStepLogic
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "GlobalPlayerPerStepLogic").StartRememberFrame();
            GlobalPlayerPerStepLogic(Context);
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "GlobalPlayerPerStepLogic").FinishRemembering();
            #endregion
            #region World_Second
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "World_Second").StartRememberFrame();
            Engine_Universal.BeginStopwatchSegment(PerformanceSegment.WorldOnlyStuff);
            // Accumulate, then drain. If the per-frame amount were 1 or more, several game seconds
            // would run within one frame. IsFirstFrameOfSecond ends true only if the loop ran at
            // least once.
            this.ProgressTowardsNextFullSecond += this.SimulationProfile.SecondsPerFrameSim_GlobalOnly_NotForPlanetsOrCombat;
            this.IsFirstFrameOfSecond = false;
            while (this.ProgressTowardsNextFullSecond >= FInt.One)
            {
                this.ProgressTowardsNextFullSecond -= FInt.One;
                this.DoWorldSecondLogic(Context);
                this.IsFirstFrameOfSecond = true;
            }
            Engine_Universal.EndStopwatchSegment(PerformanceSegment.WorldOnlyStuff);
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "World_Second").FinishRemembering();
            #endregion
            #region Fleet_Step
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "Fleet_Step").StartRememberFrame();
            List<Planet> planets = this.Galaxies[0].Planets;
            {
                // Each planet's Prior list is cleared, every fleet recomputes its data, and then
                // Prior and Current swap. The list that was just cleared becomes Current, and the
                // old Current becomes Prior, so no new list is allocated. Whatever the fleet
                // calculation put into that cleared list is what Current holds afterwards.
                for (int i = 0; i < planets.Count; i++)
                {
                    planets[i].PlayerFleetsAtPlanet_Prior.Clear();
                }
                Faction localPlayerFaction = this.GetLocalPlayerFaction();
                for (int i = 0; i < this.Fleets.Count; i++)
                    this.Fleets[i].PerFrame_CalculateEffectiveFleetData(Context, localPlayerFaction);
                for (int i = 0; i < planets.Count; i++)
                {
                    Planet planet = planets[i];
                    List<Fleet> holder = planet.PlayerFleetsAtPlanet_Prior;
                    planet.PlayerFleetsAtPlanet_Prior = planet.PlayerFleetsAtPlanet_Current;
                    planet.PlayerFleetsAtPlanet_Current = holder;
                }
            }
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "Fleet_Step").FinishRemembering();
            #endregion
            #region Scenario_Step
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "Scenario_Step").StartRememberFrame();
            // Called without a null check, so every running world must have a scenario
            // implementation.
            this.SetupStoredLongTerm.Scenario.Implementation.DoPerSimStepLogic_OnMainThread(Context);
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "Scenario_Step").FinishRemembering();
            #endregion
            #region Faction_Step
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "Faction_Step").StartRememberFrame();
            Engine_Universal.BeginStopwatchSegment(PerformanceSegment.FactionStep);
            // Each faction runs its core step, then its implementation step when it has one. A
            // null implementation is tolerated here, but DoWorldSecondLogic calls the
            // implementation without checking.
            this.DoForFactions(delegate (Faction faction)
            {
                faction.DoFactionStepLogic( Context );
                if (faction.Implementation != null)
                    faction.Implementation.DoPerSimStepLogic_OnMainThread(faction, Context);
                return DelReturn.Continue;
            });
            Engine_Universal.EndStopwatchSegment(PerformanceSegment.FactionStep);
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "Faction_Step").FinishRemembering();
            #endregion
            #region Planet_Step
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "Planet_Step").StartRememberFrame();
            Engine_Universal.BeginStopwatchSegment(PerformanceSegment.PlanetAndSystemStep);
            // Every planet has its ownership recalculated and checked. The pre-step cleanup and
            // the faction step run only on planets flagged BattleStatus_ProcessThisSimStep, and
            // all of a planet's cleanups finish before any of its factions take their step.
            for (int p = 0; p < galaxy.Planets.Count; p++)
            {
                Planet planet = galaxy.Planets[p];
                planet.RecalculateOwnershipsIfBlank();
                planet.CheckForOwnershipChange(Context);
                if (!planet.BattleStatus_ProcessThisSimStep)
                    continue;
                for (int fIndex = 0; fIndex < planet.Factions.Count; fIndex++)
                    planet.Factions[fIndex].DoPrePlanetFactionStepCleanup( Context );
                for (int fIndex = 0; fIndex < planet.Factions.Count; fIndex++)
                    planet.Factions[fIndex].DoPlanetFactionStepLogic( Context );
            }
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "Planet_Step").FinishRemembering();
            #endregion
            #region DoCombatStep
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "DoCombatStep").StartRememberFrame();
            // Unlike the step above, DoCombatStep is called for every planet, whatever its
            // BattleStatus_ProcessThisSimStep flag. The PlanetAndSystemStep stopwatch segment
            // covers both loops.
            for (int p = 0; p < galaxy.Planets.Count; p++)
            {
                Planet planet = galaxy.Planets[p];
                planet.DoCombatStep(Context);
            }
            Engine_Universal.EndStopwatchSegment(PerformanceSegment.PlanetAndSystemStep);
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "DoCombatStep").FinishRemembering();
            #endregion
            #region World_Cleanup
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "World_Cleanup").StartRememberFrame();
            Engine_Universal.BeginStopwatchSegment(PerformanceSegment.EntityCleanup);
            // Flushes this frame's removal queue and packs one planet faction's entity stores
            // before unit AI runs.
            this.CheckForActuallyGettingRidOfRemovedEntities();
            Engine_Universal.EndStopwatchSegment(PerformanceSegment.EntityCleanup);
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "World_Cleanup").FinishRemembering();
            #endregion
            #region EntityAI

            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "World_EntityAI").StartRememberFrame();
            Engine_Universal.BeginStopwatchSegment(PerformanceSegment.UnitAIStep);
            // Unit orders are re-evaluated only on planets processed this step. Null entries in a
            // planet's entity walk are skipped.
            for (int p = 0; p < galaxy.Planets.Count; p++)
            {
                Planet planet = galaxy.Planets[p];
                if (!planet.BattleStatus_ProcessThisSimStep)
                    continue;
                planet.DoForEntities( delegate( GameEntity_Squad entity ) 
                {
                    if ( entity == null )
                        return DelReturn.Continue;
                    EntitySimLogic.Instance.ReevaluateUnitOrders( Context, entity );
                    return DelReturn.Continue;
                });
            }
            Engine_Universal.EndStopwatchSegment(PerformanceSegment.UnitAIStep);
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "World_EntityAI").FinishRemembering();
            #endregion
            #region Suffix
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "World_Suffix").StartRememberFrame();
            Engine_Universal.BeginStopwatchSegment(PerformanceSegment.GlobalSuffixWork);
            // Victory and loss are checked only while the campaign is undecided, outside setup, and
            // outside test chambers.
            if (IxsaTia.World.Instance.ConclusionType == CampaignConclusionType.None && !this.InSetupPhase && !Engine_AIW2.Instance.IsTestChamber)
            {
                // A single pass over the king-unit rollup sets all three flags. For example, if
                // the only player king unit is at 0 hull, the loss branch runs even though AI king
                // units remain.
                bool foundAnyAIKingUnits = false;
                bool foundAnyPlayerKingUnits = false;
                bool anyPlayerKingUnitDied = false;
                this.DoForEntities(EntityRollupType.KingUnitsOnly, delegate (GameEntity_Squad entity)
                {
                    if (entity.TypeData.PlayerWinsIfAllAreDestroyed)
                        foundAnyAIKingUnits = true;
                    if (!entity.TypeData.PlayerLosesIfAnyDie)
                        return DelReturn.Continue;
                    foundAnyPlayerKingUnits = true;
                    // The home command station is a fleet leader, which at zero hull is crippled
                    // rather than removed; for the player that is its death.
                    if (entity.GetCurrentHullPoints() <= 0)
                        anyPlayerKingUnitDied = true;
                    return DelReturn.Continue;
                });
                // The player loses when a king unit that it loses with dies, or none is left.
                if ( anyPlayerKingUnitDied || !foundAnyPlayerKingUnits )
                {
                    // The loss message is queued before the conclusion is set, so it is in the
                    // command queue when the game ends.
                    this.QueueLogMessageCommand("You have lost!", "", Context);
                    this.DoConclusionOfGame( CampaignConclusionType.PlayerLoss);
                }
                else if ( !foundAnyAIKingUnits && !this.SetupStoredLongTerm.Scenario.Implementation.IsTutorial() )
                {
                    // Victory needs no AI king units left and a scenario that is not a tutorial.
                    // Loss is checked first, so a frame in which both sides lose their last king
                    // unit ends as a loss. The scenario's victory hook runs before the message and
                    // the conclusion.
                    this.SetupStoredLongTerm.Scenario.Implementation.DoOnPlayerVictory(Context);
                    this.QueueLogMessageCommand("You have won!", "", Context);
                    this.DoConclusionOfGame( CampaignConclusionType.PlayerVictory);
                }
            }
            // Wormhole traversal runs every frame, including during setup, in test chambers and
            // after the campaign has concluded.
            EntitySimLogic.Instance.DoWormholeTraversalLogic(Context);
            Engine_Universal.EndStopwatchSegment(PerformanceSegment.GlobalSuffixWork);
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "World_Suffix").FinishRemembering();
            #endregion
        }
        #endregion

        /// <summary>
        /// Turns the augmenter's positive ship grants into permanent command-station additions and
        /// records each granted type and amount on the hacking event. It then marks the unit as
        /// used and despawns it. It returns false with no change if the unit has no grants or was
        /// already used. Otherwise it returns true, even when every grant had a zero or negative
        /// amount.
        /// </summary>
        public bool HackAndDestroyGlobalCommandAugmenter(GameEntity_Squad GlobalCommandAugmenter, HackingEvent Event, ZenmevelSimContext Context)
        {
            if (GlobalCommandAugmenter.ShipGrantsList.Count <= 0)
                return false; //nothing we can possibly do
            if (GlobalCommandAugmenter.HasAlreadyDoneOnFirstDeath)
                return false; //can only use once

            for (int i = 0; i < GlobalCommandAugmenter.ShipGrantsList.Count; i++)
            {
                RefPair<GameEntityTypeData, int> shipGrantData = GlobalCommandAugmenter.ShipGrantsList[i];
                if (shipGrantData.RightItem <= 0)
                    continue;

                Event.RelatedEntityTypeData.Add(shipGrantData.LeftItem);
                Event.RelatedInt.Add(shipGrantData.RightItem);

                // A grant adds to the existing permanent entry of the same type, or is appended as
                // a new entry. For example, a grant of 3 for a type already at 2 leaves that entry
                // at 5.
                bool found = false;
                for (int j = 0; j < this.Player_AddedToCommandStation_Permanent.Count; j++)
                {
                    if (this.Player_AddedToCommandStation_Permanent[j].LeftItem == shipGrantData.LeftItem)
                    {
                        found = true;
                        this.Player_AddedToCommandStation_Permanent[j].RightItem += shipGrantData.RightItem;
                    }
                }
                if ( !found )
                    this.Player_AddedToCommandStation_Permanent.Add(RefPair<GameEntityTypeData, int>.Create(shipGrantData.LeftItem, shipGrantData.RightItem));
            }

            // HasAlreadyDoneOnFirstDeath is the flag the guard above checks, so a second hack
            // attempt on the same unit returns false before changing anything.
            GlobalCommandAugmenter.HasAlreadyDoneOnFirstClaimByHumanTeam = true;
            GlobalCommandAugmenter.HasAlreadyDoneOnFirstDeath = true;
            GlobalCommandAugmenter.Despawn(Context, true, InstancedRendererDeactivationReason.WasHackedFully);
            return true;
        }

        /// <summary>
        /// For each ship class whose type multiplier is above 1, the matching permanent added
        /// multiplier is multiplied by it. A permanent value still at its starting 0 is first
        /// lifted to 1, so a first capture with multiplier 2 gives 2, and a second gives 4. It
        /// returns false with no change if the unit was already used or no class multiplier exceeds
        /// 1.
        /// </summary>
        public bool HackAndDestroyIntraGalacticCoordinator(GameEntity_Squad IntraGalacticCoordinator, HackingEvent Event, ZenmevelSimContext Context)
        {
            if (IntraGalacticCoordinator.HasAlreadyDoneOnFirstDeath)
                return false; //can only use once

            bool found = false;
            if (IntraGalacticCoordinator.TypeData.ShipCapMultiplierStrikeCraft > FInt.One)
            {
                found = true;
                if (this.Player_PermanentAddedShipCapMultiplierStrikeCraft < FInt.One)
                    this.Player_PermanentAddedShipCapMultiplierStrikeCraft = FInt.One;
                this.Player_PermanentAddedShipCapMultiplierStrikeCraft *= IntraGalacticCoordinator.TypeData.ShipCapMultiplierStrikeCraft;
            }
            if (IntraGalacticCoordinator.TypeData.ShipCapMultiplierFrigate > FInt.One)
            {
                found = true;
                if (this.Player_PermanentAddedShipCapMultiplierFrigate < FInt.One)
                    this.Player_PermanentAddedShipCapMultiplierFrigate = FInt.One;
                this.Player_PermanentAddedShipCapMultiplierFrigate *= IntraGalacticCoordinator.TypeData.ShipCapMultiplierFrigate;
            }
            if (IntraGalacticCoordinator.TypeData.ShipCapMultiplierTurret > FInt.One)
            {
                found = true;
                if (this.Player_PermanentAddedShipCapMultiplierTurret < FInt.One)
                    this.Player_PermanentAddedShipCapMultiplierTurret = FInt.One;
                this.Player_PermanentAddedShipCapMultiplierTurret *= IntraGalacticCoordinator.TypeData.ShipCapMultiplierTurret;
            }

            if (!found)
                return false; //nothing we can possibly do
            
            IntraGalacticCoordinator.HasAlreadyDoneOnFirstClaimByHumanTeam = true;
            IntraGalacticCoordinator.HasAlreadyDoneOnFirstDeath = true;
            IntraGalacticCoordinator.Despawn(Context, true, InstancedRendererDeactivationReason.WasHackedFully);
            return true;
        }

        /// <summary>
        /// Rebuilt from scratch every frame. Current ship-cap multipliers start from the permanent
        /// additions, floored at 1, and are multiplied by every positive multiplier on
        /// player-faction squads in the ShipCapMultipier rollup. For example, a permanent frigate
        /// value of 0 becomes 1, and two producers with 1.5 and 2 give 3. The current
        /// command-station grants are rebuilt from the permanent list plus the grants of
        /// player-owned producers.
        /// </summary>
        public void GlobalPlayerPerStepLogic(ZenmevelSimContext Context)
        {
            FInt shipCapMultiplierTurret = this.Player_PermanentAddedShipCapMultiplierTurret;
            FInt shipCapMultiplierFrigate = this.Player_PermanentAddedShipCapMultiplierFrigate;
            FInt shipCapMultiplierStrikeCraft = this.Player_PermanentAddedShipCapMultiplierStrikeCraft;
            if (shipCapMultiplierTurret < FInt.One)
                shipCapMultiplierTurret = FInt.One;
            if (shipCapMultiplierFrigate < FInt.One)
                shipCapMultiplierFrigate = FInt.One;
            if (shipCapMultiplierStrikeCraft < FInt.One)
                shipCapMultiplierStrikeCraft = FInt.One;

            //first figure out variable player stats for the command station, which affects other things
            DoForEntities(EntityRollupType.ShipCapMultipier, delegate (GameEntity_Squad producer)
            {
                if ( producer == null || producer.PlanetFaction == null || producer.PlanetFaction.Faction == null || producer.PlanetFaction.Faction.Type != FactionType.Player )
                    return DelReturn.Continue;
                if (producer.TypeData.ShipCapMultiplierTurret > FInt.Zero)
                    shipCapMultiplierTurret *= producer.TypeData.ShipCapMultiplierTurret;
                if (producer.TypeData.ShipCapMultiplierFrigate > FInt.Zero)
                    shipCapMultiplierFrigate *= producer.TypeData.ShipCapMultiplierFrigate;
                if (producer.TypeData.ShipCapMultiplierStrikeCraft > FInt.Zero)
                    shipCapMultiplierStrikeCraft *= producer.TypeData.ShipCapMultiplierStrikeCraft;
                return DelReturn.Continue;
            });
            this.Player_CurrentShipCapMultiplierTurret = shipCapMultiplierTurret;
            this.Player_CurrentShipCapMultiplierFrigate = shipCapMultiplierFrigate;
            this.Player_CurrentShipCapMultiplierStrikeCraft = shipCapMultiplierStrikeCraft;

            // New RefPair copies are made instead of reusing the permanent entries, because the
            // merge below adds into Current entries in place with +=. Shared objects would carry
            // those per-frame sums into the permanent list.
            this.Player_AddedToCommandStation_Current.Clear();
            if (this.Player_AddedToCommandStation_Permanent.Count > 0)
            {
                for (int i = 0; i < this.Player_AddedToCommandStation_Permanent.Count; i++)
                {
                    RefPair<GameEntityTypeData, int> data = this.Player_AddedToCommandStation_Permanent[i];
                    this.Player_AddedToCommandStation_Current.Add(RefPair<GameEntityTypeData, int>.Create(data.LeftItem, data.RightItem));
                }
            }
            DoForEntities(EntityRollupType.GrantsAddedToFleet, delegate (GameEntity_Squad producer)
            {
                // A grant list with 0 or 1 entries is cleared and refilled from the fleet design
                // templates, passing 4 and 1. Lists with 2 or more entries are left alone.
                if (producer.ShipGrantsList.Count <= 1)
                {
                    producer.ShipGrantsList.Clear(); //in case it grabbed bad stuff on deserialize
                    FleetDesignTemplateTable.Instance.GetAddedToFleetsForEntity(Context, producer.ShipGrantsList, 4, 1);
                }
                return DelReturn.Continue;
            });
            DoForEntities(EntityRollupType.GrantsTechs, delegate (GameEntity_Squad producer)
            {
                // A producer with no granted tech gets one random tech row. Producers that already
                // have any are left as they are.
                if (producer.TechsGranted.Count <= 0)
                {
                    TechUpgrade tech = TechUpgradeTable.Instance.GetRandomRow(Context);
                    producer.TechsGranted.Add(tech);
                }
                return DelReturn.Continue;
            });

            DoForEntities(EntityRollupType.GrantsAddedToCommandStation, delegate (GameEntity_Squad producer)
            {
                // Grant lists are filled for producers of any owner. Only player-faction producers
                // add to the current totals, and entries with amounts of 0 or below are skipped.
                if (producer.ShipGrantsList.Count <= 0)
                {
                    FleetDesignTemplateTable.Instance.GetAddedToCommandStationsForEntity(Context, producer.ShipGrantsList);
                }
                if (producer.ShipGrantsList.Count <= 0)
                    return DelReturn.Continue;
                if (producer == null || producer.PlanetFaction == null || producer.PlanetFaction.Faction == null || producer.PlanetFaction.Faction.Type != FactionType.Player)
                    return DelReturn.Continue;
                for (int i = 0; i < producer.ShipGrantsList.Count; i++)
                {
                    RefPair<GameEntityTypeData, int> shipGrantData = producer.ShipGrantsList[i];
                    if (shipGrantData.RightItem <= 0)
                        continue;
                    bool found = false;
                    for (int j = 0; j < this.Player_AddedToCommandStation_Current.Count; j++)
                    {
                        if (this.Player_AddedToCommandStation_Current[j].LeftItem == shipGrantData.LeftItem)
                        {
                            found = true;
                            this.Player_AddedToCommandStation_Current[j].RightItem += shipGrantData.RightItem;
                        }
                    }
                    if (!found)
                        this.Player_AddedToCommandStation_Current.Add(RefPair<GameEntityTypeData, int>.Create(shipGrantData.LeftItem, shipGrantData.RightItem));
                }
                return DelReturn.Continue;
            });
        }
        #region DoWorldSecondLogic
        /// <summary>
        /// Advances GameSecond by one and runs the per-second work. Static central ticks come
        /// first. Three full passes over the factions follow, so every faction finishes speed-group
        /// logic and stage 1 clearing before any starts stage 2, and all finish stage 2 before
        /// stage 3. Then come per-planet combat seconds, hacking difficulty estimates, statistics,
        /// hacking events and objective regeneration. Every faction must have a non-null
        /// Implementation.
        /// </summary>
        public void DoWorldSecondLogic(ZenmevelSimContext Context)
        {
            this.GameSecond++;

            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "WorldSecondLogic_Central").StartRememberFrame();
            // The same five static ticks also run sixteen times in ResetForNewMapGeneration.
            GameEntity_Shot.ProcessGameSecondTick();
            GameEntityTypeData.ProcessGameSecondTick();
            EntityOrder.ProcessSecond();
            PlannedMetalFlow.ProcessSecond();
            EntityBeamWeaponLineSet.ProcessSecond();
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "WorldSecondLogic_Central").FinishRemembering();

            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "WorldSecondLogic_Factions").StartRememberFrame();
            this.DoForFactions(delegate (Faction faction)
            {
                faction.DoFactionSpeedGroupLogic( Context );
                faction.Implementation.DoPerSecondLogic_Stage1Clearing_OnMainThread(faction, Context);
                return DelReturn.Continue;
            });
            this.DoForFactions(delegate (Faction faction)
            {
                faction.DoPerSecondSimUpdate( Context);
                faction.Implementation.DoPerSecondLogic_Stage2Aggregating_OnMainThread(faction, Context);
                return DelReturn.Continue;
            });
            this.DoForFactions(delegate (Faction faction)
            {
                faction.Implementation.DoPerSecondLogic_Stage3Main_OnMainThread(faction, Context);
                return DelReturn.Continue;
            });
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "WorldSecondLogic_Factions").FinishRemembering();

            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "WorldSecondLogic_Planets").StartRememberFrame();
            // If the planet the local player is viewing has no registered viewers, the view
            // command is queued again. This repeats every game second until the sim records the
            // viewer.
            int currentPlanetIndex = PlayerAccount_AIW2.Local.ViewingPlanetIndex;
            for ( int pIndex = 0; pIndex < this.Galaxies[0].Planets.Count; pIndex++)
            {
                Planet planet = this.Galaxies[0].Planets[pIndex];
                planet.DoCombatSecond( Context);
                if ( planet.PlanetIndex == currentPlanetIndex && planet.ViewedByPlayerAccounts_DuringGame.Count == 0 )
                {
                    //The player's current planet isn't registered as being viewed by anyone, so re-send the viewing planet index
                    GameCommand command = GameCommand.Create(GameCommandTypeTable.CoreFunctions[CoreFunction.SetPlanetViewedByPlayerAccount], GameCommandSource.AnythingElse);
                    command.RelatedIntegers.Add(PlayerAccount.Local.PlayerPrimaryKeyID);
                    command.RelatedIntegers2.Add(planet.PlanetIndex);
                    Instance.QueueGameCommand(command, false);
                }
            }
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(IxsaTia.FramePartTimings.TimingType.Simulation, "WorldSecondLogic_Planets").FinishRemembering();

            // Estimates run every second until the first estimate has completed, then only when
            // GameSecond is a multiple of 360, such as 360, 720 and 1080.
            if (!HackingTypeTable.Instance.DifficultyEstimationDone || (HackingTypeTable.Instance.DifficultyEstimationDone && this.GameSecond % 360 == 0))
            {
                HackingTypeTable.Instance.UpdateDifficultyEstimates();
            }
            StatisticSet.RecordSecondPlayed( 1 );
            HackingEvent.ProcessSecond( Context );
            ObjectiveGeneratorTable.Instance.RegenerateAllObjectives( Context );
        }
        #endregion


        /// <summary>
        /// Sets the engine's conclusion type, which stops the victory and loss checks in the sim
        /// step. Victory fills the two victory music stages and reports the planet count to
        /// achievements, and loss fills the single loss stage. Any other conclusion type passed in
        /// changes nothing.
        /// </summary>
        public void DoConclusionOfGame( CampaignConclusionType ConclusionType)
        {
            // The stages of the victory or loss music each play their tracks once from here on.
            if ( ConclusionType == CampaignConclusionType.PlayerVictory )
            {
                IxsaTia.World.Instance.ConclusionType = CampaignConclusionType.PlayerVictory;
                MusicTypeData.Lookup[(int)MusicType.Victory1].FillWorkingList(null);
                MusicTypeData.Lookup[(int)MusicType.Victory2].FillWorkingList(null);
                AchievementTable.CheckUpon_GameWin(this.Galaxies[0].Planets.Count);
            }
            else if ( ConclusionType == CampaignConclusionType.PlayerLoss )
            {
                IxsaTia.World.Instance.ConclusionType = CampaignConclusionType.PlayerLoss;
                MusicTypeData.Lookup[(int)MusicType.Loss1].FillWorkingList(null);
            }
        }

        /// <summary>
        /// Returns the largest hacking time modifier among AI factions that have an implementation,
        /// and never less than 1. With no AI factions, or with every modifier at or below 1, the
        /// result is 1.
        /// </summary>
        public FInt GetHighestHackingTimeModifierFromAIDifficulties()
        {
            FInt max = FInt.One;
            FInt temp;
            Faction faction;
            for (int i = 0; i < this.Factions.Count; i++)
            {
                faction = this.Factions[i];
                if (faction == null || faction.Implementation == null || faction.Type != FactionType.AI)
                    continue;
                temp = faction.Implementation.GetHackingTimeModifier(faction);
                if (temp > max)
                    max = temp;
            }
            return max;
        }
        #region DoForEntities
        /// <summary>
        /// Each DoForEntities overload walks the factions in list order and passes the processor to
        /// that faction's entity store. A Break returned by any faction's walk also skips all
        /// remaining factions. A null processor makes the call do nothing.
        /// </summary>
        public void DoForEntities(GameEntity_Shot.ProcessorDelegate Processor)
        {
            if ( Processor == null )
                return;
            for (int fIndex = 0; fIndex < this.Factions.Count; fIndex++)
            {
                if (this.Factions[fIndex].Entities.DoForEntities(Processor) == DelReturn.Break)
                    return;
            }
        }

        public void DoForEntities(GameEntity_Squad.ProcessorDelegate Processor)
        {
            if (Processor == null)
                return;
            for (int fIndex = 0; fIndex < this.Factions.Count; fIndex++)
            {
                if (this.Factions[fIndex].Entities.DoForEntities(Processor) == DelReturn.Break)
                    return;
            }
        }

        /// <summary>
        /// Same walk as above, limited within each faction to squads in the given rollup.
        /// </summary>
        public void DoForEntities( EntityRollupType Rollup, GameEntity_Squad.ProcessorDelegate Processor)
        {
            if (Processor == null)
                return;
            for (int fIndex = 0; fIndex < this.Factions.Count; fIndex++)
            {
                if (this.Factions[fIndex].Entities.DoForEntities(Rollup, Processor) == DelReturn.Break)
                    return;
            }
        }

        /// <summary>
        /// Same walk as above, limited within each faction to squads of the given special type.
        /// </summary>
        public void DoForEntities(SpecialEntityType SpecialType, GameEntity_Squad.ProcessorDelegate Processor)
        {
            if (Processor == null)
                return;
            for (int fIndex = 0; fIndex < this.Factions.Count; fIndex++)
            {
                if (this.Factions[fIndex].Entities.DoForEntities(SpecialType, Processor) == DelReturn.Break)
                    return;
            }
        }

        public void DoForEntities(GameEntity_Other.ProcessorDelegate Processor)
        {
            if (Processor == null)
                return;
            for (int fIndex = 0; fIndex < this.Factions.Count; fIndex++)
            {
                if (this.Factions[fIndex].Entities.DoForEntities(Processor) == DelReturn.Break)
                    return;
            }
        }
        #endregion

        /// <summary>
        /// Only appends the command to the outgoing client queue and optionally lets the
        /// presentation layer react. Nothing is executed here. A command whose ExecuteOnFrameNumber
        /// is -1 is logged and dropped whenever the current frame number is 0 or more.
        /// </summary>
        public void QueueGameCommand(GameCommand Command, bool ShouldAllowLocalAudioOrVisualReactionToThis)
        {
            if (Command.ExecuteOnFrameNumber == -1 && Instance.CurrentFrameNumber > Command.ExecuteOnFrameNumber)
            {
                ZenmevelDebugging.ZenmevelDebugLog("QueueGameCommand invalid ExecuteOnFrameNumber for game command:\n" + Command.WriteToStringInefficient(true, false, false) + "\n\n", Verbosity.ShowAsError);
                return;
            }

            this.OnClient_GameCommandsThatHaveNotYetBeenSentToServer.Add(Command);
            if ( ShouldAllowLocalAudioOrVisualReactionToThis )
                Engine_AIW2.Instance.PresentationLayer.ReactToOrderJustIssued( Command );
        }

        #region GetEntityByID_TryAll
        /// <summary>
        /// IDs below 1 never match. Squads, others and shots draw IDs from separate counters, so
        /// the same number can exist in more than one dictionary. The lookup order then decides:
        /// squad before other before shot.
        /// </summary>
        public GameEntity_Base GetEntityByID_TryAll( int id )
        {
            if (id < 1)
                return null;
            else if (this.CentralEntityLookup_Squad.ContainsKey(id))
                return this.CentralEntityLookup_Squad[id];
            else if (this.CentralEntityLookup_Other.ContainsKey(id))
                return this.CentralEntityLookup_Other[id];
            else if (this.CentralEntityLookup_Shot.ContainsKey(id))
                return this.CentralEntityLookup_Shot[id];
            return null;
        }
        #endregion

        #region GetEntityByID_Squad
        /// <summary>
        /// This is an expensive call, as it navigates the dictionaries. Use sparingly!
        /// (potentially should cache locally)
        /// </summary>
        public GameEntity_Squad GetEntityByID_Squad(int id)
        {
            // Rejects IDs below 1 and checks ContainsKey before indexing. The try/catch returns
            // null if the indexer throws anyway.
            if (id < 1)
                return null;

            if (!this.CentralEntityLookup_Squad.ContainsKey(id))
                return null;
            try
            {
                return this.CentralEntityLookup_Squad[id];
            }
            catch { return null; }
        }
        #endregion
        #region GetEntityByID_Shot
        /// <summary>
        /// This is an expensive call, as it navigates the dictionaries. Use sparingly!
        /// (potentially should cache locally)
        /// </summary>
        public GameEntity_Shot GetEntityByID_Shot(int id)
        {
            // Same guard pattern as the squad lookup, against the shot dictionary.
            if (id < 1)
                return null;

            if (!this.CentralEntityLookup_Shot.ContainsKey(id))
                return null;
            try
            {
                return this.CentralEntityLookup_Shot[id];
            }
            catch { return null; }
        }
        #endregion
        #region GetEntityByID_Other
        /// <summary>
        /// This is an expensive call, as it navigates the dictionaries. Use sparingly!
        /// (potentially should cache locally)
        /// </summary>
        public GameEntity_Other GetEntityByID_Other(int id)
        {
            // Same guards as the other lookups, but without a try/catch around the indexer.
            if (id < 1)
                return null;

            if (!this.CentralEntityLookup_Other.ContainsKey(id))
                return null;

            return this.CentralEntityLookup_Other[id];
        }

        #endregion

        #region GetFirstEntityMatching
        /// <summary>
        /// This does not attempt to narrow the entity search beyond the optional rollup.
        ///
        /// The default is to not count entities that are being built or otherwise involuntarily are
        /// not in control. You generally always want false for IncludeRemains, but you can override it
        /// on a per entity basis, such as for the HQ.
        /// </summary>
        public GameEntity_Squad GetFirstEntityMatching(SpecialEntityType Type, EntityRollupType OptionalNarrowingRollup, Faction MustBeThisFactionOrNull, bool IncludeRemains, bool IncludeUnderConstruction)
        {
            // Factions are searched in order, skipping all but MustBeThisFactionOrNull when one is
            // given. Within a faction, every rollup from KingUnitsOnly up to _Count is walked
            // unless a narrowing rollup is given. A Break ends only the current rollup's walk, so
            // a match in a later rollup replaces toReturn. Remains are detected by
            // SecondsSpentAsRemains above 0, and construction by SelfBuildingMetalRemaining above
            // 0.
            for (int i = 0; i < this.Factions.Count; i++)
            {
                Faction faction = this.Factions[i];
                if (MustBeThisFactionOrNull != null && faction != MustBeThisFactionOrNull)
                    continue;

                GameEntity_Squad toReturn = null;
                for (EntityRollupType rIndex = EntityRollupType.KingUnitsOnly; rIndex < EntityRollupType._Count; rIndex++)
                {
                    if (OptionalNarrowingRollup != EntityRollupType.None && OptionalNarrowingRollup != rIndex)
                        continue;
                    faction.Entities.DoForEntities(rIndex, delegate (GameEntity_Squad entity)
                    {
                        if (entity.TypeData.SpecialType != Type)
                            return DelReturn.Continue;
                        if (!IncludeRemains && entity.SecondsSpentAsRemains > 0)
                            return DelReturn.Continue;
                        if (!IncludeUnderConstruction && entity.SelfBuildingMetalRemaining > FInt.Zero)
                            return DelReturn.Continue;

                        toReturn = entity;
                        return DelReturn.Break;
                    });
                }
                if (toReturn != null)
                    return toReturn;
            }

            return null;
        }
        #endregion
        #endregion
        #region Networking
        /// <summary>
        /// Any exception from the network send is caught and logged as an error instead of
        /// propagating. A null network interface is logged at the hidden verbosity level.
        /// </summary>
        public void OnClient_SendClientBatchToServer()
        {
            if (Engine_AIW2.Network != null)
                try
                {
                    Engine_AIW2.Network.OnClient_SendClientBatchToServer();
                }
                catch (Exception e)
                {
                    ZenmevelDebugging.ZenmevelDebugLog("Error in Network.OnClient_SendClientBatchToServer: " + e.ToString(), Verbosity.ShowAsError);
                }
            else
                ZenmevelDebugging.ZenmevelDebugLog("Could not do OnClient_SendClientBatchToServer for network, the game network interface was null.", Verbosity.DoNotShow);
        }

        /// <summary>
        /// Unlike the client send above, exceptions from this network call are not caught here.
        /// </summary>
        public void OnServer_CheckForSendingServerBatchMessageToClients()
        {
            if (Engine_AIW2.Network != null)
                Engine_AIW2.Network.OnServer_CheckForSendingServerBatchMessageToClients();
            else
                ZenmevelDebugging.ZenmevelDebugLog("Could not do OnServer_CheckForSendingServerBatchMessageToClients for network, the game network interface was null.", Verbosity.DoNotShow);
        }
        #endregion
        #region OnClient_ExecuteGameCommandsReceivedFromServer
        /// <summary>
        /// Commands for the current frame execute and go back to the pool. Commands for a later
        /// frame move to the backup list, and commands whose frame has already passed are logged.
        /// Leftovers in the backup list are pooled and cleared first, and the two lists swap at the
        /// end, so the waiting commands form the main list for the next call. At frame 100, for
        /// example, a frame-100 command runs, a frame-103 command waits, and a frame-98 command is
        /// logged.
        /// </summary>
        public void OnClient_ExecuteGameCommandsReceivedFromServer(ZenmevelSimContext Context)
        {
            // With nothing received, the method returns before any pooling or swapping.
            if (this.OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted.Count <= 0)
                return;
            //Swap the lists through a pointer switch to avoid a huge object allocation
            {
                for (int i = 0; i < this.OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted_Backup.Count; i++)
                    this.OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted_Backup[i].ReturnToPool();
                this.OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted_Backup.Clear();

                for (int i = 0; i < this.OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted.Count; i++)
                {
                    GameCommand command = this.OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted[i];
                    if (this.CurrentFrameNumber == command.ExecuteOnFrameNumber)
                    {
                        command.Execute(Context);
                        command.ReturnToPool();
                    }
                    else if (this.CurrentFrameNumber > command.ExecuteOnFrameNumber)
                    {
                        ZenmevelDebugging.ZenmevelDebugLog("GAAAH! We have a command we need to execute during frame " + command.ExecuteOnFrameNumber + " but it's already frame " + this.CurrentFrameNumber + "\n\n" + command.WriteToStringInefficient(false, true, false), Verbosity.ShowAsError);
                    }
                    else if (command.ExecuteOnFrameNumber != -1)
                        this.OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted_Backup.Add(command);
                }
                this.OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted.Clear();

                List<GameCommand> holder = this.OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted;
                this.OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted = this.OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted_Backup;
                this.OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted_Backup = holder;
            }
        }
        #endregion

        #region GetLocalPlayerFaction
        /// <summary>
        /// Maps the local account's position in AllPlayerAccounts to the player faction at the same
        /// position, counting only Player-type factions. For example, the second account gets the
        /// second player faction, with AI and other factions skipped. If there is no match, it
        /// returns the first player faction before the first unpause or during a tutorial, and null
        /// otherwise.
        /// </summary>
        public Faction GetLocalPlayerFaction()
        {
            int idToMatch = IxsaTia.World.Instance.AllPlayerAccounts.IndexOf(PlayerAccount.Local);
            int playerAccountIndex = 0;
            Faction firstHumanFaction = null;
            for (int i = 0; i < this.Factions.Count; i++)
            {
                Faction faction = this.Factions[i];
                if (faction.Type != FactionType.Player)
                    continue;
                if (idToMatch == playerAccountIndex)
                    return faction;
                if (firstHumanFaction == null)
                    firstHumanFaction = faction;
                playerAccountIndex++;
            }

            if (!this.HasEverBeenUnpaused || this.TutorialOrNull != null )
                return firstHumanFaction; //seeding phase or a tutorial
            return null;
        }
        #endregion
        #region GetNeutralFaction
        /// <summary>
        /// Returns the first Environment-type faction in list order, or null if there is none.
        /// </summary>
        public Faction GetNeutralFaction()
        {
            for (int i = 0; i < this.Factions.Count; i++)
            {
                Faction faction = this.Factions[i];
                if (faction.Type != FactionType.Environment)
                    continue;
                return faction;
            }
            return null;
        }
        #endregion

        #region OnServer_CheckBackloggedSyncInfo
        /// <summary>
        /// Offers each backlogged client sync again. Entries that get processed are removed in
        /// place, and the index steps back so the entry that slides into that slot is not skipped.
        /// </summary>
        public void OnServer_CheckBackloggedSyncInfo()
        {
            for (int i = 0; i < this.OnServer_BackloggedClientSyncInfo.Count; i++)
            {
                if (!OnServer_ProcessSyncInfoFromClient(this.OnServer_BackloggedClientSyncInfo[i]))
                    continue;
                this.OnServer_BackloggedClientSyncInfo.RemoveAt(i--);
            }
        }
        #endregion

        #region OnServer_ProcessSyncInfoFromClient
        /// <summary>
        /// Sync info for a frame beyond the server's current frame skips the inner check entirely.
        /// If the frame is beyond the current one, or the server has no record for it yet, the info
        /// is added to the backlog once (Contains prevents duplicates) and false is returned. True
        /// means the info was compared, or could no longer be compared.
        /// </summary>
        public bool OnServer_ProcessSyncInfoFromClient(SyncInformation syncInfo)
        {
            if (syncInfo.FrameNumber > Instance.CurrentFrameNumber || !Inner_OnServer_ProcessSyncInfoFromClient(syncInfo))
            {
                // We can't check this one yet, so it waits in the backlog until
                // our own sync data for that frame is available.
                if (!this.OnServer_BackloggedClientSyncInfo.Contains(syncInfo))
                {
                    ZenmevelDebugging.ZenmevelDebugLog("Warning: OnServer_BackloggedClientSyncInfo.Count: " + this.OnServer_BackloggedClientSyncInfo.Count + ", checked again after each frame", Verbosity.ShowAsError);
                    this.OnServer_BackloggedClientSyncInfo.Add(syncInfo);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Searches the server's own sync records for one with the same frame number. The first
        /// record found with a higher frame number ends the search with true and no comparison. On
        /// a match, multiplayer removes the sender's connection index and drops the record once no
        /// connections remain. Single player drops the record at once. Differing data then set the
        /// three desync fields. False means no record for that frame exists yet.
        /// </summary>
        private static bool Inner_OnServer_ProcessSyncInfoFromClient(SyncInformation syncInfo)
        {
            for (int i = 0; i < Instance.OnServer_MySyncInfo.Count; i++)
            {
                SyncInformation mySyncInfo = Instance.OnServer_MySyncInfo[i];
                if (mySyncInfo.FrameNumber != syncInfo.FrameNumber)
                {
                    if (mySyncInfo.FrameNumber > syncInfo.FrameNumber)
                    {
                        ZenmevelDebugging.ZenmevelDebugLog("Warning:server received client batch for frame number " + syncInfo.FrameNumber + " but we've already discarded our sync data for that frame (found info for frame " + mySyncInfo.FrameNumber + " at index " + i + ")", Verbosity.ShowAsError);
                        return true; //important not to return "No result". This is a pruning issue, just tell the client we're done with this.
                    }
                    continue;
                }
                //This is an ongoing multiplayer game; clear out the list of people we need
                if ( IxsaTia.World.Instance.AllowOtherPlayersToConnect )
                {
                    if (mySyncInfo.ServerOnly_RemainingComparisonsExpected.Contains(syncInfo.FromConnectionIndex))
                        mySyncInfo.ServerOnly_RemainingComparisonsExpected.Remove(syncInfo.FromConnectionIndex);
                    if (mySyncInfo.ServerOnly_RemainingComparisonsExpected.Count <= 0)
                        Instance.OnServer_MySyncInfo.RemoveAt(i--);
                }
                else
                {
                    //Singleplayer.  Remove the data irrespective.
                    Instance.OnServer_MySyncInfo.RemoveAt(i--);
                }

                if (!mySyncInfo.GetMatches(syncInfo, null))
                {
                    Instance.DesyncDetected = true;
                    Instance.DesyncDetected_ServerSideInfo = mySyncInfo;
                    Instance.DesyncDetected_ClientSideInfo = syncInfo;
                    ZenmevelDebugging.ZenmevelDebugLog("Danger! Danger! Desync!", Verbosity.ShowAsError);
                    Instance.DesyncDetected_ServerSideInfo.DebugLogDesyncAgainst(Instance.DesyncDetected_ClientSideInfo);
                }
                else
                {
                    if (Engine_AIW2.Instance.DebugDesyncs)
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("passed sync for frame " + syncInfo.FrameNumber + " connection " + syncInfo.FromConnectionIndex, Verbosity.DoNotShow);
                }
                return true; //we checked it
            }

            return false; //we don't have this frame's calculations DONE yet, we need to wait for the next step to get there
        }
        #endregion

        #region GetPlanetByIndex
        /// <summary>
        /// Returns null for a negative index, an index at or beyond the planet count, or when no
        /// galaxy exists. Only Galaxies[0] is searched.
        /// </summary>
        public Planet GetPlanetByIndex( int Index )
        {
            if (Index < 0)
                return null;
            if (this.Galaxies.Count <= 0)
                return null;
            Galaxy galaxy = this.Galaxies[0];
            if (Index >= galaxy.Planets.Count)
                return null;
            return galaxy.Planets[Index];
        }
        #endregion
        #region GetPlanetByName
        /// <summary>
        /// Exact, case-sensitive name match over Galaxies[0]. A null or empty name returns null
        /// without searching.
        /// </summary>
        public Planet GetPlanetByName( string NameToMatch )
        {
            if (NameToMatch == null || NameToMatch.Length <= 0)
                return null;
            if (this.Galaxies.Count <= 0)
                return null;
            Galaxy galaxy = this.Galaxies[0];
            for (int i = 0; i < galaxy.Planets.Count; i++)
            {
                Planet planet = galaxy.Planets[i];
                if (planet.Name == NameToMatch)
                    return planet;
            }
            return null;
        }
        #endregion
        #region GetGalaxyByIndex
        public Galaxy GetGalaxyByIndex(int Index)
        {
            if (Index < 0)
                return null;
            if (Index >= this.Galaxies.Count)
                return null;
            return this.Galaxies[Index];
        }
        #endregion

        #region DoForFactions
        /// <summary>
        /// Stops at the first Break. Unlike DoForEntities, a null processor is not checked for.
        /// </summary>
        public void DoForFactions(Faction.ProcessorDelegate Processor)
        {
            for (int i = 0; i < this.Factions.Count; i++)
                if (Processor(this.Factions[i]) == DelReturn.Break)
                    return;
        }
        #endregion
        #region DoForFleets
        /// <summary>
        /// CenterpieceMustLive skips fleets whose centerpiece squad no longer exists.
        /// CenterpieceMustLiveOrLooseFleet also keeps PlayerLoose fleets without a living
        /// centerpiece. Any other status passes every fleet.
        /// </summary>
        public void DoForFleets(FleetStatus RequiredStatus, Fleet.ProcessorDelegate Processor)
        {
            for (int i = 0; i < this.Fleets.Count; i++)
            {
                Fleet fleet = this.Fleets[i];
                switch (RequiredStatus)
                {
                    case FleetStatus.CenterpieceMustLive:
                        if (fleet.Centerpiece.GetSquad() == null)
                            continue;
                        break;
                    case FleetStatus.CenterpieceMustLiveOrLooseFleet:
                        if (fleet.Centerpiece.GetSquad() == null && fleet.Category != FleetCategory.PlayerLoose)
                            continue;
                        break;
                }

                if (Processor(fleet) == DelReturn.Break)
                    return;
            }
        }
        /// <summary>
        /// Same status filter as above, applied only to fleets owned by the given faction.
        /// </summary>
        public void DoForFleets(Faction FactionFleetMustBelongTo, FleetStatus RequiredStatus, Fleet.ProcessorDelegate Processor)
        {
            for (int i = 0; i < this.Fleets.Count; i++)
            {
                Fleet fleet = this.Fleets[i];
                if (fleet.Faction != FactionFleetMustBelongTo)
                    continue;
                switch (RequiredStatus)
                {
                    case FleetStatus.CenterpieceMustLive:
                        if (fleet.Centerpiece.GetSquad() == null)
                            continue;
                        break;
                    case FleetStatus.CenterpieceMustLiveOrLooseFleet:
                        if (fleet.Centerpiece.GetSquad() == null && fleet.Category != FleetCategory.PlayerLoose)
                            continue;
                        break;
                }

                if (Processor(fleet) == DelReturn.Break)
                    return;
            }
        }
        /// <summary>
        /// Filters by faction and by one-indexed keybind. Only CenterpieceMustLive is applied here,
        /// so CenterpieceMustLiveOrLooseFleet passes every matching fleet.
        /// </summary>
        public void DoForFleets(Faction FactionFleetMustBelongTo, int KeybindIndexMustMatch, FleetStatus RequiredStatus, Fleet.ProcessorDelegate Processor)
        {
            for (int i = 0; i < this.Fleets.Count; i++)
            {
                Fleet fleet = this.Fleets[i];
                if (fleet.Faction != FactionFleetMustBelongTo)
                    continue;
                if (fleet.TiedToKeybindIndexOneIndexed != KeybindIndexMustMatch)
                    continue;
                switch (RequiredStatus)
                {
                    case FleetStatus.CenterpieceMustLive:
                        if (fleet.Centerpiece.GetSquad() == null)
                            continue;
                        break;
                }
                if (Processor(fleet) == DelReturn.Break)
                    return;
            }
        }
        #endregion
        #region GetFactionByIndex
        public Faction GetFactionByIndex( int Index )
        {
            if ( Index < 0 )
                return null;
            if ( Index >= this.Factions.Count )
                return null;
            return this.Factions[Index];
        }
        #endregion
        #region GetFirstFactionWithSpecialFactionImplementationType
        /// <summary>
        /// Considers SpecialFaction-type factions only and compares the implementation's exact
        /// runtime type, so a subclass of ImplementationType does not match.
        /// </summary>
        public Faction GetFirstFactionWithSpecialFactionImplementationType( Type ImplementationType )
        {
            for (int i = 0; i < Instance.Factions.Count; i++)
            {
                Faction faction = Instance.Factions[i];
                if (faction.Type != FactionType.SpecialFaction)
                    continue;
                if (faction.Implementation.GetType() != ImplementationType)
                    continue;
                return faction;
            }
            return null;
        }
        #endregion

        #region GetFleetByID
        /// <summary>
        /// Linear scan of Fleets. IDs of 0 or below return null without scanning.
        /// </summary>
        public Fleet GetFleetByID(int PrimaryKeyID)
        {
            if (PrimaryKeyID <= 0)
                return null;
            for (int i = 0; i < this.Fleets.Count; i++)
            {
                Fleet fleet = this.Fleets[i];
                if (fleet.FleetID != PrimaryKeyID)
                    continue;
                return fleet;
            }
            return null;
        }
        /// <summary>
        /// Returns null if FleetID is 0 or below or no fleet has that ID. Otherwise it returns the
        /// membership created by that fleet.
        /// </summary>
        public Fleet.Membership AddSquadToFleetMembershipBasedOnFleetID_WithUniqueIDForDuplicates( GameEntity_Squad Squad, int UniqueTypeDataDifferentiatorForDuplicates, int FleetID)
        {
            if (FleetID <= 0)
                return null; //can't be part of a fleet
            for (int i = 0; i < this.Fleets.Count; i++)
            {
                Fleet fleet = this.Fleets[i];
                if (fleet.FleetID != FleetID)
                    continue;
                return fleet.AddSquadToMembership_WithUniqueIDForDuplicates(Squad, UniqueTypeDataDifferentiatorForDuplicates);
            }
            return null;
        }
        public Fleet.Membership AddSquadToFleetMembershipBasedOnFleetID_AssumeNoDuplicates( GameEntity_Squad Squad, int FleetID )
        {
            if (FleetID <= 0)
                return null; //can't be part of a fleet
            for (int i = 0; i < this.Fleets.Count; i++)
            {
                Fleet fleet = this.Fleets[i];
                if (fleet.FleetID != FleetID)
                    continue;
                return fleet.AddSquadToMembership_AssumeNoDuplicates(Squad);
            }
            return null;
        }
        #endregion
        #region GetSpeedGroupByID
        /// <summary>
        /// Scans every speed group of every faction in turn. IDs of 0 or below return null at once.
        /// </summary>
        public SpeedGroup GetSpeedGroupByID(int PrimaryKeyID)
        {
            if (PrimaryKeyID <= 0)
                return null;
            for (int i = 0; i < this.Factions.Count; i++)
            {
                Faction faction = this.Factions[i];
                for (int j = 0; j < faction.SpeedGroups.Count; j++)
                {
                    SpeedGroup group = faction.SpeedGroups[j];
                    if (group.SpeedGroupID != PrimaryKeyID)
                        continue;
                    return group;
                }
            }
            return null;
        }
        #endregion
        #region RegisterNewEntity & UnregisterEntity

        #region RegisterNewEntity/UnregisterEntity Other
        /// <summary>
        /// Uses indexer assignment, so registering an ID that is already present replaces the
        /// earlier entity instead of throwing.
        /// </summary>
        public void RegisterNewEntity( GameEntity_Other Entity )
        {
            Instance.CentralEntityLookup_Other[Entity.PrimaryKeyID] = Entity;
        }

        /// <summary>
        /// Removes by ID and returns the entity to its pool. Dictionary Remove does nothing for an
        /// absent key, so the entity is pooled whether or not it was registered.
        /// </summary>
        public void UnregisterEntity(GameEntity_Other Entity )
        {
            Instance.CentralEntityLookup_Other.Remove( Entity.PrimaryKeyID );
            Entity.ReturnToPool();
        }
        #endregion
        #region RegisterNewEntity/UnregisterEntity Shot
        public void RegisterNewEntity( GameEntity_Shot Entity )
        {
            Instance.CentralEntityLookup_Shot[Entity.PrimaryKeyID] = Entity;
        }

        public void UnregisterEntity(GameEntity_Shot Entity )
        {
            Instance.CentralEntityLookup_Shot.Remove( Entity.PrimaryKeyID );
            Entity.ReturnToPool();
        }
        #endregion
        #region RegisterNewEntity/UnregisterEntity Squad
        public void RegisterNewEntity( GameEntity_Squad Entity )
        {
            Instance.CentralEntityLookup_Squad[Entity.PrimaryKeyID] = Entity;
        }

        public void UnregisterEntity(GameEntity_Squad Entity )
        {
            Instance.CentralEntityLookup_Squad.Remove( Entity.PrimaryKeyID );
            Entity.ReturnToPool();
        }
        #endregion



        /// <summary>
        /// Removes every queued entity from the sim, empties the queue and counts the pass. It then
        /// packs the squad, shot and other stores of one planet faction, chosen by rotation from
        /// the frame number. Galaxies[0] must exist, and each planet's Factions list must have at
        /// least as many entries as the world's Factions.
        /// </summary>
        public void CheckForActuallyGettingRidOfRemovedEntities()
        {
            for (int i = 0; i < this.EntitiesToRemoveFromSim.Count; i++)
                this.EntitiesToRemoveFromSim[i].OnlyInMapgenOrInActuallyGettingRidOfEntities_ImmediatelyRemoveFromSim(InstancedRendererDeactivationReason.WasInEntitiesToRemoveFromSimList);

            this.EntitiesToRemoveFromSim.Clear();

            CountOfEntityRemovalChecks_Minor++;
            if (CountOfEntityRemovalChecks_Minor > MAX_FRAME_SIZE_MULTIPLIER)
            {
                this.CountOfEntityRemovalChecks++;
                CountOfEntityRemovalChecks_Minor = 0;
            }

            List<Planet> planets = Instance.Galaxies[0].Planets;
            int numberOfFactions = Instance.Factions.Count;
            if (planets.Count > 0 && numberOfFactions > 0)
            {
                // With 3 factions and 20 planets, frame 47 gives faction 47 % 3 = 2 and planet 47
                // / 3 % 20 = 15. Consecutive frames therefore step through every faction index on
                // one planet before moving to the next planet.
                int planetIndex = Instance.CurrentFrameNumber / numberOfFactions % planets.Count;
                int factionIndex = Instance.CurrentFrameNumber % numberOfFactions;

                Planet planet = planets[planetIndex];
                PlanetFaction faction = planet.Factions[factionIndex];
                // Kept false, so the pack-delta lines below are never logged.
                bool doPackingDebug = false;
                int? result = faction.Entities.Entities_Squad.Pack();
                if (doPackingDebug && result != null)
                    ZenmevelDebugging.SingleLineQuickDebug("Packed squad mob with delta of " + result + " of faction " + faction.Faction.SpecialFactionData.InternalName + " on planet " + planet.Name);
                result = faction.Entities.Entities_Shot.Pack();
                if (doPackingDebug && result != null)
                    ZenmevelDebugging.SingleLineQuickDebug("Packed shot mob with delta of " + result + " of faction " + faction.Faction.SpecialFactionData.InternalName + " on planet " + planet.Name);
                result = faction.Entities.Entities_Other.Pack();
                if (doPackingDebug && result != null)
                    ZenmevelDebugging.SingleLineQuickDebug("Packed other mob with delta of " + result + " of faction " + faction.Faction.SpecialFactionData.InternalName + " on planet " + planet.Name);
            }
        }
        #endregion
        #region Dismantle
        public void Dismantle()
        {

        }
        #endregion
        #region ResetForNewMapGeneration
        /// <summary>
        /// This will also reset any coexisting engine, but isn't reset by it.
        /// </summary>
        public void ResetForNewMapGeneration(Tutorial TutOrNullToUse)
        {
            // The engine's world is marked as not loaded before anything is torn down.
            IxsaTia.World.Instance.IsLoaded = false; //not during map generation

            if ( ZenmevelThreadManagerBase.BaseInstance != null )
                ZenmevelThreadManagerBase.BaseInstance.DoOnWorldClearLogic( false, false);

            Galaxy.ClearEntireGalaxyMap();

            // Each faction is dismantled before the faction lists are cleared. Galaxies are
            // dismantled before their list is cleared, and the fleet list is cleared without
            // dismantling.
            for (int i = 0; i < this.Factions.Count; i++ )
            {
                Faction faction = this.Factions[i];
                faction.Dismantle(true);
            }

            this.Factions.Clear();
            this.AIFactions.Clear();

            for (int i = 0; i < this.Galaxies.Count; i++)
                this.Galaxies[i].Dismantle();
            this.Galaxies.Clear();
            this.Fleets.Clear();

            for (int i = 0; i < 16; i++) //just to get things cleared out
            {
                GameEntity_Shot.ProcessGameSecondTick();
                GameEntityTypeData.ProcessGameSecondTick();
                EntityOrder.ProcessSecond();
                PlannedMetalFlow.ProcessSecond();
                EntityBeamWeaponLineSet.ProcessSecond();
            }

            this.GalaxySpaceboxDefinition = SpaceboxDefinitionTable.Instance.GrabBagGalaxyMap.PickRandomItemAndReplace(Engine_Universal.PermanentQualityRandom);

            this.BeforeStartOnly_HaveDoneInitialViewCentering = false;

            // The central lookups are emptied after the factions and galaxies have been
            // dismantled.
            this.CentralEntityLookup_Other.Clear();
            this.CentralEntityLookup_Shot.Clear();
            this.CentralEntityLookup_Squad.Clear();

            Planet.SetCurrentlyHoveredOver(null);
            GameEntity_Base.SetCurrentlyHoveredOver(null, FromSidebarType.NonSidebar_SingleUnit);
            GameEntityTypeData.SetCurrentlyHoveredOver(null);
            Engine_AIW2.InvokeOnClearTooltips();

            this.TutorialOrNull = TutOrNullToUse;
            this.TutorialStageIndex = 0;

            // Counters return to 0. Because of the clamp in the GetNext methods, the first IDs on
            // the new map are 2.
            this.GlobalLastEntitySquadPrimaryKeyID = 0;
            this.GlobalLastEntityShotPrimaryKeyID = 0;
            this.GlobalLastEntityOtherPrimaryKeyID = 0;
            this.GlobalLastFleetPrimaryKeyID = 0;
            this.GlobalLastSpeedGroupPrimaryKeyID = 0;

            // Frame number and authorization both restart at 0 for the new map.
            this.CurrentFrameNumber = 0;
            this.AuthorizedToExecuteThroughFrameNumber = 0;
            this.HasPlayedEndingScene = false;

            this.HasCenteredOnPlanetWhenEnteringGalaxyViewSinceStartingGame = false;
        }
        #endregion
        #region GenerateMap
        /// <summary>
        /// Resets the world for the given tutorial (or none) and clears the errors from the
        /// previous map generation. With no tutorial, the scenario adds its discoverable factions
        /// to the long-term configurations. The parameters are logged, and the generation itself is
        /// handed to the work thread. The two work-thread flags are cleared before anything else.
        /// </summary>
        public void GenerateMap(Tutorial TutOrNullToUse)
        {
            /* tag:mapgen
             * 
             * The way we are doing map generation is:
             * 
             * - a WorldSetup is created and some fields are added to it
             *    - Note that this can be generated differently by the lobby,
             *      which does it once when first shown, and then again for
             *      every seed value change at the moment, in case they want to
             *      know where things will be before they hit play.
             * - GenerateMap is called, and this starts the work thread
             *   that generates the map.
             */

            Engine_Universal.WorkThreadGaveOkOnRendering = false;
            Engine_Universal.WorkThreadStatedMapGenIsComplete = false;

            this.ResetForNewMapGeneration(TutOrNullToUse);

            Engine_AIW2.Instance.ErrorsDuringCurrentMapGen.Clear();

            //note: typically factions are automatically added by the setup string,
            //and should always be added externally otherwise
            if ( TutOrNullToUse == null )
            {
                this.SetupStoredLongTerm.Scenario.Implementation.AddDiscoverableFactions(this.SetupStoredLongTerm.FactionConfigurations);
            }
            
            // Logged at startup-detail verbosity in unit-test mode, and hidden otherwise.
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( ( Instance.SetupStoredLongTerm.ShouldSeedDetailsYet ? "Start Generate FULL Map with " : "Start Generate Partial Map with " ) + ( this.SetupStoredLongTerm != null && this.SetupStoredLongTerm.MapType != null ? this.SetupStoredLongTerm.MapType.InternalName : "null" ) + " and seed " + this.SetupStoredLongTerm.Seed + " and planet count " + this.SetupStoredLongTerm.MapConfig.GetClampedNumberOfPlanetsForMapType( this.SetupStoredLongTerm.MapType ) + " and " + this.SetupStoredLongTerm.FactionConfigurations.Count + " factions", Engine_Universal.InUnitTestMode ? Verbosity.GameStartupDetail : Verbosity.DoNotShow );


            Engine_AIW2.Instance.StartWorkThread(Engine_AIW2.Instance.WorkThreadOnly_StartNewGame);
        }

        /// <summary>
        /// Note that this also assumes a very basic starting condition;
        /// you have to set various global defaults/etc ahead of time.
        /// </summary>
        public void CreateGalaxies( ZenmevelSimContext Context )
        {
            // Only logs. Creation goes on either way and adds another galaxy.
            if (this.Galaxies.Count > 0)
                Engine_AIW2.Instance.LogErrorDuringCurrentMapGen("Error: called CreateGalaxies more than once between resetting world");

            Galaxy galaxy = Galaxy.Create(Context);

            this.Galaxies.Add(galaxy);


            // Each planet type starts a fresh name-drawing batch from the setup's name type before
            // the generator runs.
            for (PlanetType planetType = PlanetType.Normal; planetType < PlanetType._Count; planetType++)
                planetType.GetData().StartNewNameDrawingBatch(Instance.SetupStoredLongTerm.PlanetNameType);

            this.SetupStoredLongTerm.MapType.Generator.Generate(galaxy, Context, this.SetupStoredLongTerm.MapConfig, this.SetupStoredLongTerm.MapType);

            if (MapgenLogger.IsActive)
                MapgenLogger.Log("Generated Planet Count: " + galaxy.Planets.Count);

            // With no planets, everything after generation is skipped: starting planets,
            // homeworlds, ownership, vision, defence values and all seeding.
            if (galaxy.Planets.Count > 0)
            {
                galaxy.RecomputePlanetDistances(Context);
                Planet mainPlayerPlanet = galaxy.Planets[0];


                #region Set starting Planet based on the index parameter
                // Factions are paired with configurations by index, up to the shorter list. A
                // configuration whose StartingPlanetIndex is -2 is given the first planet reached
                // by the hop walk from planet 0 that no configuration has already claimed. The
                // walk then stops.
                for (int i = 0; i < this.Factions.Count && i < this.SetupStoredLongTerm.FactionConfigurations.Count; i++)
                {
                    ConfigurationForFaction config = this.SetupStoredLongTerm.FactionConfigurations[i];
                    if (config.StartingPlanetIndex != -2)
                        continue;
                    mainPlayerPlanet.DoForPlanetsWithinXHops_NoFilters( -1, delegate(Planet planet, int distance)
                    {
                        bool found = false;
                        for (int j = 0; j < this.SetupStoredLongTerm.FactionConfigurations.Count; j++)
                        {
                            ConfigurationForFaction otherSet = this.SetupStoredLongTerm.FactionConfigurations[j];
                            if (otherSet.StartingPlanetIndex != planet.PlanetIndex)
                                continue;
                            found = true;
                            break;
                        }
                        if (found)
                            return DelReturn.Continue;

                        config.StartingPlanetIndex = planet.PlanetIndex;
                        if ( MapgenLogger.IsActive )
                            MapgenLogger.Log("Auto-Assigned Default Starting Planet Index: " + planet.PlanetIndex + " for player at faction index " + i + " planet: " + planet.Name);
                        return DelReturn.Break;
                    });
                }
                #endregion

                // Homeworld and population assignment runs only with more than 2 planets. With 1
                // or 2 planets, planets keep whatever population type generation gave them.
                if (galaxy.Planets.Count > 2)
                {
                    #region HumanHomeworld
                    bool homeworldAssignmentDone = false;
                    // Each player-controlled faction gets its configured starting planet as its
                    // homeworld, or planet 0 when the index is out of range. If no faction is
                    // controlled at all, planet 0 becomes a human homeworld with no faction
                    // attached.
                    if ( this.TutorialOrNull == null || this.TutorialOrNull.SkipAssignPlayerHomeworlds == false )
                    {
                        for (int i = 0; i < this.Factions.Count && i < this.SetupStoredLongTerm.FactionConfigurations.Count; i++)
                        {
                            Faction faction = this.Factions[i];
                            if (faction.ControlledByPlayerAccounts_DuringGame.Count <= 0)
                                continue;
                            ConfigurationForFaction config = this.SetupStoredLongTerm.FactionConfigurations[i];
                            int index = config.StartingPlanetIndex;
                            if (index < 0 || index >= galaxy.Planets.Count)
                                index = 0;
                            Helper_AssignHumanHomeworld(galaxy, index, faction, "Direct Player Choice");
                            homeworldAssignmentDone = true;
                        }
                        if (!homeworldAssignmentDone)
                            Helper_AssignHumanHomeworld(galaxy, 0, null, "No Human Homeworlds Found!");
                    }
                    #endregion
                    #region NonHomeworldAndAIHomeworld
                    // The generator picks the AI homeworlds first, and tutorial entries below can
                    // then override planets.
                    this.SetupStoredLongTerm.MapType.Generator.DetermineAiHomeworlds(galaxy, Context, this.SetupStoredLongTerm.MapConfig, this.SetupStoredLongTerm.MapType);
                    if ( this.TutorialOrNull != null )
                    {
                        for ( int i = 0; i < this.TutorialOrNull.PlanetOwnershipsAndSpawning.Count; i++ )
                        {
                            // Each tutorial entry is matched to a planet by name or index, and to
                            // a faction from the long-term setup, falling back to the lobby setup.
                            // A homeworld entry assigns by faction type, and any other entry makes
                            // the planet a non-homeworld owned by that faction. A mark level index
                            // of 0 or above sets the planet's mark level.
                            Tutorial.TutorialPlanetOwnershipAndSpawning toAssign = this.TutorialOrNull.PlanetOwnershipsAndSpawning[i];
                            if ( toAssign == null )
                                continue;
                            Planet planet = toAssign.FindPlanetByNameOrIndex( galaxy );
                            if (planet == null)
                            {
                                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Could not find planet matching '" + toAssign.MatchName + "', " + toAssign.MatchIndex, Verbosity.DoNotShow);
                                continue;
                            }
                            Faction faction = Instance.SetupStoredLongTerm.FindActualFactionByConfigName(toAssign.LinkedFactionName);
                            if (faction == null)
                                faction = Instance.SetupWorkingForLobbyOnly.FindActualFactionByConfigName(toAssign.LinkedFactionName);
                            if (faction == null)
                            {
                                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Could not find LinkedFaction '" + toAssign.LinkedFactionName + "' to assign to planet '" + toAssign.MatchName + "', " + toAssign.MatchIndex, Verbosity.DoNotShow);
                                continue;
                            }
                            if (toAssign.IsHomeworld)
                            {
                                switch (faction.Type)
                                {
                                    case FactionType.Player:
                                        Helper_AssignHumanHomeworld(galaxy, planet.PlanetIndex, faction, "TutorialSettings");
                                        break;
                                    case FactionType.AI:
                                        Helper_AssignAIHomeworld(galaxy, planet.PlanetIndex, faction.FactionIndex);
                                        break;
                                    default:
                                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Tried to set a homeworld for LinkedFaction '" + toAssign.LinkedFactionName + "' at planet '" + toAssign.MatchName + "', " + toAssign.MatchIndex + ", but the faction type was " + faction.Type + ", which is not valid for a homeworld assignment.", Verbosity.DoNotShow);
                                        break;
                                }
                            }
                            else
                            {
                                planet.PopulationType = PlanetPopulationType.NonHomeworld;
                                planet.InitialOwningAIFactionIndex = faction.FactionIndex;
                            }
                            if (toAssign.MarkLevelIndex >= 0)
                                planet.MarkLevelForAIOnly = Balance_MarkLevelTable.RowsByOrdinal[toAssign.MarkLevelIndex];
                        }
                    }

                    // Any planet still Unassigned after the generator and the tutorial becomes a
                    // NonHomeworld.
                    for (int i = 0; i < galaxy.Planets.Count; i++)
                    {
                        Planet planet = galaxy.Planets[i];
                        if (planet.PopulationType != PlanetPopulationType.Unassigned)
                            continue;
                        planet.PopulationType = PlanetPopulationType.NonHomeworld;
                    }
                    #endregion
                }

                
                // Ownership is decided for any nonzero planet count, including galaxies of 1 or 2
                // planets that skipped homeworld assignment.
                this.SetupStoredLongTerm.MapType.Generator.DetermineAiOwnership(galaxy, Context, this.SetupStoredLongTerm.MapConfig, this.SetupStoredLongTerm.MapType);

                #region Set Initial Player Vision based on the index parameter
                if(MapgenLogger.IsActive)
                    MapgenLogger.Log("SetInitialPlayerVision");
                this.SetupStoredLongTerm.MapType.Generator.SetInitialPlayerVision(galaxy, Context, this.SetupStoredLongTerm.MapConfig, this.SetupStoredLongTerm.MapType);
                #endregion
                #region Assign default score values for faction
                // AI factions receive every planet for defence values. Other factions receive only
                // human homeworlds whose InitialOwningAIFactionIndex equals their own
                // FactionIndex.
                Instance.DoForFactions(delegate (Faction faction)
                {
                    List<Planet> eligablePlanets = new List<Planet>();
                    for (int i = 0; i < galaxy.Planets.Count; i++)
                    {
                        Planet planet = galaxy.Planets[i];
                        if (faction.Type == FactionType.AI || (planet.PopulationType == PlanetPopulationType.HumanHomeworld && planet.InitialOwningAIFactionIndex == faction.FactionIndex))
                            eligablePlanets.Add(planet);
                    }
                    faction.Implementation.AssignDefenseValuesTo(faction, eligablePlanets, Context);
                    return DelReturn.Continue;
                });
                #endregion
                #region SeedNormalEntities
                if (MapgenLogger.IsActive)
                    MapgenLogger.WriteHeaderStringIfActive("SeedNormalEntities for planet count: " + galaxy.Planets.Count);
                // Every planet is seeded once, along with its tutorial entry when a tutorial is
                // active and one matches.
                for (int i = 0; i < galaxy.Planets.Count; i++)
                {
                    Planet planet = galaxy.Planets[i];
                    Tutorial.TutorialPlanetOwnershipAndSpawning tut = null;
                    if (this.TutorialOrNull != null)
                        tut = this.TutorialOrNull.FindTutorialPlanetOwnershipAndSpawningByNameOrIndex(planet);
                    this.SetupStoredLongTerm.MapType.Generator.SeedNormalEntities(planet, Context, this.SetupStoredLongTerm.MapType, tut);
                }
                #endregion
                #region SeedSpecialEntities Variants
                // Special seeding alternates with faction seeding: early special entities, early
                // major-faction claims, middle special entities, later faction entities, then late
                // special entities. A tutorial with SkipSeedSpecialEntities skips only the three
                // special rounds, and faction seeding still runs.
                if (this.TutorialOrNull != null && TutorialOrNull.SkipSeedSpecialEntities)
                {
                    //skip it
                }
                else
                    this.SetupStoredLongTerm.MapType.Generator.SeedSpecialEntities_EarlyPreMajorFactionClaims(galaxy, Context, this.SetupStoredLongTerm.MapType);

                // Factions without an implementation are skipped in both faction seeding rounds.
                for (int i = 0; i < this.Factions.Count; i++)
                {
                    Faction faction = this.Factions[i];
                    if (faction.Implementation == null)
                        continue;
                    faction.Implementation.SeedStartingEntities_EarlyMajorFactionClaimsOnly(faction, galaxy, Context, this.SetupStoredLongTerm.MapType);
                }

                if (this.TutorialOrNull != null && TutorialOrNull.SkipSeedSpecialEntities)
                {
                    //skip it
                }
                else
                    this.SetupStoredLongTerm.MapType.Generator.SeedSpecialEntities_MiddlePostMajorFactionClaims(galaxy, Context, this.SetupStoredLongTerm.MapType);

                for (int i = 0; i < this.Factions.Count; i++)
                {
                    Faction faction = this.Factions[i];
                    if (faction.Implementation == null)
                        continue;
                    faction.Implementation.SeedStartingEntities_LaterEverythingElse(faction, galaxy, Context, this.SetupStoredLongTerm.MapType);
                }

                if (this.TutorialOrNull != null && TutorialOrNull.SkipSeedSpecialEntities)
                {
                    //skip it
                }
                else
                    this.SetupStoredLongTerm.MapType.Generator.SeedSpecialEntities_LateAfterAllFactionSeeding(galaxy, Context, this.SetupStoredLongTerm.MapType);
                #endregion

                //we have to do this at the end for various reasons (console log window attached to wormholes)
                galaxy.RecomputeDestinationPlanetIndexToWormholeMapping( Context );

                //for some reason it's having issues if done earlier, so doing it here
                if ( Instance.TutorialOrNull != null )
                    Instance.AssignPlayersToFactionsAsIfFromTemplate();
            }
        }

        /// <summary>
        /// Marks the planet a human homeworld at 0 hops and walks the planets that
        /// DoForPlanetsWithinXHops_NoFilters passes when given -1. Each planet records its hop
        /// count to the nearest human homeworld, keeping an existing positive count that is no
        /// larger. For example, a planet 3 hops from one homeworld and 2 from another ends at 2.
        /// Other human homeworlds are left alone.
        /// </summary>
        private static void Helper_AssignHumanHomeworld(Galaxy galaxy, int planetIndex, Faction faction, string Reason)
        {
            if (MapgenLogger.IsActive)
                MapgenLogger.Log("Helper_AssignHumanHomeworld: " + planetIndex + " for player at faction index " + (faction == null ? "null" : faction.FactionIndex.ToString()) + " planet: " + galaxy.Planets[planetIndex].Name + " Reason: " + Reason);
            Planet planet = galaxy.Planets[planetIndex];
            planet.PopulationType = PlanetPopulationType.HumanHomeworld;
            planet.OriginalHopsToHumanHomeworld = 0;
            planet.DoForPlanetsWithinXHops_NoFilters(-1, delegate (Planet otherPlanet, int distance)
            {
                if (otherPlanet == null)
                    return DelReturn.Continue;
                if (otherPlanet.PopulationType == PlanetPopulationType.HumanHomeworld)
                    return DelReturn.Continue; //doesn't matter
                if (otherPlanet.OriginalHopsToHumanHomeworld > 0 && otherPlanet.OriginalHopsToHumanHomeworld <= distance)
                    return DelReturn.Continue; //this one is already closer to something
                otherPlanet.OriginalHopsToHumanHomeworld = distance;
                return DelReturn.Continue;
            });
        }

        /// <summary>
        /// Same nearest-hop walk as the human helper, but any AI homeworld met is reset to 0 hops.
        /// The planet also records the owning AI faction index.
        /// </summary>
        public static void Helper_AssignAIHomeworld(Galaxy galaxy, int planetIndex, int factionIndex)
        {
            Planet planet = galaxy.Planets[planetIndex];
            planet.PopulationType = PlanetPopulationType.AIHomeworld;
            planet.OriginalHopsToAIHomeworld = 0;
            planet.InitialOwningAIFactionIndex = factionIndex;
            planet.DoForPlanetsWithinXHops_NoFilters(-1, delegate (Planet otherPlanet, int distance)
            {
                if ( otherPlanet == null )
                    return DelReturn.Continue;
                if ( otherPlanet.PopulationType == PlanetPopulationType.AIHomeworld )
                {
                    otherPlanet.OriginalHopsToAIHomeworld = 0;
                    return DelReturn.Continue; //doesn't matter
                }
                if (otherPlanet.OriginalHopsToAIHomeworld > 0 && otherPlanet.OriginalHopsToAIHomeworld <= distance)
                    return DelReturn.Continue; //this one is already closer to something
                otherPlanet.OriginalHopsToAIHomeworld = distance;
                return DelReturn.Continue;
            });
        }
        #endregion
        #region CopyShortTermFramePlanningDataIntoSim

        /// <summary>
        /// On planets processed this step, copies each squad's FramePlan_ values into the live
        /// fields and resets the plan fields for the next frame. This covers shields, cloaking,
        /// decloaking and tractor lines, tractor pull, gravity speed and black-hole state. Tractor
        /// sources are cleared in a separate first pass, so each source's strongest-target set is
        /// rebuilt from empty during the second pass.
        /// </summary>
        public void CopyShortTermFramePlanningDataIntoSim(ZenmevelSimContext Context)
        {
            Galaxy galaxy = Instance.Galaxies[0];
            for (int i = 0; i < galaxy.Planets.Count; i++)
            {
                Planet planet = galaxy.Planets[i];
                if (!planet.BattleStatus_ProcessThisSimStep)
                    continue;
                planet.DoForEntities( EntityRollupType.TractorSource, delegate( GameEntity_Squad entity )
                {
                    if (entity.CurrentlyStrongestTractorSourceHittingThese.Count > 0)
                    {
                        entity.CurrentlyStrongestTractorSourceHittingThese.Clear();
                    }
                    return DelReturn.Continue;
                });
                planet.DoForEntities(delegate (GameEntity_Squad entity)
                {
                    if (entity.ProtectingShields.Count > 0)
                        entity.ProtectingShields.Clear();
                    if (entity.FramePlan_Protection_NextFrameProtectingShields.Count > 0)
                        entity.ProtectingShields.AddRange(entity.FramePlan_Protection_NextFrameProtectingShields);
                    entity.EstimatedTotalShieldPointsOfProtectors = entity.FramePlan_Protection_NextEstimatedTotalShieldPointsOfProtectors;

                    entity.BonusCloakingPointsReceived = entity.FramePlan_BonusCloakingPointsReceived;
                    entity.FramePlan_BonusCloakingPointsReceived = 0;
                    // A negative delta is a loss. For example, 10 points lost with a delta of -5
                    // becomes 15, and the loss second is stamped.
                    entity.CloakingPointsLost -= entity.FramePlan_CloakingPointDelta;
                    if (entity.FramePlan_CloakingPointDelta < 0)
                        entity.GameSecondOfLastCloakingPointLoss = Instance.GameSecond;
                    entity.FramePlan_CloakingPointDelta = 0;

                    entity.FramePlan_MaxCloakingPoints = entity.GetMaxCloakingPoints();
                    // Loss is capped at the current maximum, so current cloaking points never go
                    // below zero.
                    entity.CloakingPointsLost = Math.Min(entity.CloakingPointsLost, entity.FramePlan_MaxCloakingPoints);
                    // Once SecondsToWaitBeforeRecloaking have passed since the last loss, a fully
                    // drained entity has its loss wiped and returns to maximum, while a partly
                    // drained one restarts the timer. At GameSecond 100 with a wait of 5, a loss
                    // at 94 qualifies and one at 95 does not.
                    if (entity.CloakingPointsLost > 0 && entity.GameSecondOfLastCloakingPointLoss < Instance.GameSecond - ExternalConstants.Instance.SecondsToWaitBeforeRecloaking)
                    {
                        if (entity.GetCurrentCloakingPoints() <= 0)
                            entity.CloakingPointsLost = 0;
                        else
                            entity.GameSecondOfLastCloakingPointLoss = Instance.GameSecond;
                    }
                    entity.FramePlan_CurrentCloakingPoints = entity.FramePlan_MaxCloakingPoints - entity.CloakingPointsLost;

                    // A tachyon line is drawn from the decloaking squad if it still exists. The ID
                    // is reset either way.
                    if ( entity.FramePlan_DecloakingLineDrawsFromEntityID != 0 )
                    {
                        GameEntity_Squad fromEntity = Instance.GetEntityByID_Squad(entity.FramePlan_DecloakingLineDrawsFromEntityID);
                        if (fromEntity != null )
                        {
                            EntityLine line;
                            line.ToEntity = entity;
                            line.TypeData = EntityLineTypeTable.Instance.RowsByHardcodedType[EntityLineHardcodedType.Tachyon];
                            fromEntity.Visual_NextOutgoingLines.Add(line);
                        }
                        entity.FramePlan_DecloakingLineDrawsFromEntityID = 0;
                    }

                    // Pull applies only when no shields protect the entity next frame. A shielded
                    // entity gets 0 pull and no tractor lines, because ProtectingShields was just
                    // refilled from that same plan.
                    if (entity.FramePlan_Protection_NextFrameProtectingShields.Count == 0)
                        entity.CurrentTractorPullOnThis = entity.FramePlan_CurrentTractorsPullingOnThis;
                    else
                        entity.CurrentTractorPullOnThis = 0;
                    entity.StrongestTractorPullingThis = -1;
                    for (int j = 0; j < entity.FramePlan_CurrentTractorSourcesHittingThis.Count; j++)
                    {
                        GameEntity_Squad tractorSource = Instance.GetEntityByID_Squad(entity.FramePlan_CurrentTractorSourcesHittingThis[j]);
                        if (tractorSource == null)
                            continue;
                        if (entity.ProtectingShields.Count > 0)
                            continue;
                        EntityLine line;
                        line.ToEntity = entity;
                        line.TypeData = EntityLineTypeTable.Instance.RowsByHardcodedType[EntityLineHardcodedType.Tractor];
                        tractorSource.Visual_NextOutgoingLines.Add(line);
                        // Only the recorded first source becomes the strongest. If that source is
                        // gone or the entity is shielded, StrongestTractorPullingThis stays -1.
                        if (tractorSource.PrimaryKeyID == entity.FramePlan_FirstTractorSourceHittingThisID)
                        {
                            tractorSource.CurrentlyStrongestTractorSourceHittingThese.Add(entity.PrimaryKeyID);
                            entity.StrongestTractorPullingThis = tractorSource.PrimaryKeyID;
                        }
                    }
                    entity.FramePlan_CurrentTractorsPullingOnThis = 0;
                    entity.FramePlan_CurrentTractorSourcesHittingThis.Clear();
                    entity.FramePlan_FirstTractorSourceHittingThisID = 0;

                    // Gravity speed and black-hole state are taken from the plan, and the plan
                    // values are reset to zero and false for the next frame.
                    entity.CurrentGravitySpeedMultiplier = entity.FramePlan_AIWC_GravitySpeedMultiplier;
                    entity.FramePlan_AIWC_GravitySpeedMultiplier = FInt.Zero;

                    entity.IsBlackHoledThisFrame = entity.FramePlan_IsBlackHoledThisFrame;
                    entity.FramePlan_IsBlackHoledThisFrame = false;
                    
                    return DelReturn.Continue;
                });
            }
        }
        #endregion
        #region OnWorldLoadedFromDiskOnly
        /// <summary>
        /// Removes speed-group members whose squad no longer exists, stepping the index back after
        /// each removal. Lost hull and shield points on every squad are clamped to its mark's
        /// maximum, so 1200 lost hull on a 1000-hull mark becomes 1000. Template loads then assign
        /// player accounts to factions again.
        /// </summary>
        public void OnWorldLoadedFromDiskOnly(GameVersion LoadedWorldSerializationVersion, bool LoadAsTemplate)
        {
            for (int i = 0; i < this.Factions.Count; i++)
            {
                //Speed groups have to be cleaned up of dead squads at the end here
                //no matter what.
                this.Factions[i].DoForSpeedGroups(delegate (SpeedGroup group)
                {
                    for (int n = 0; n < group.Entities.Count; n++)
                    {
                        if (group.Entities[n].GetSquad() != null)
                            continue; //all is good!
                                      //dead squad? not good
                        group.Entities.RemoveAt(n--); //get rid of it
                        continue;
                    }
                    return DelReturn.Continue;
                });
                this.Factions[i].Entities.DoForEntities(delegate (GameEntity_Squad entity)
                {
                    if (entity.HullPointsLost > 0)
                    {
                        int hullPts = entity.DataForMark.HullPoints;
                        entity.HullPointsLost = Math.Min(entity.HullPointsLost, hullPts);
                    }
                    if (entity.ShieldPointsLost > 0)
                    {
                        int shieldPts = entity.DataForMark.ShieldPoints;
                        entity.ShieldPointsLost = Math.Min(entity.ShieldPointsLost, shieldPts);
                    }
                    return DelReturn.Continue;
                });
            }

            // this needs to happen for remote multiplayer compatibility
            if (LoadAsTemplate)
                this.AssignPlayersToFactionsAsIfFromTemplate();
        }

        /// <summary>
        /// Same assignment as the template branch of DeserializeFrom, without renaming accounts or
        /// touching lobby configurations. Control is cleared from every faction, then each account
        /// takes the first player faction with no controller. An account left without a faction is
        /// only logged.
        /// </summary>
        public void AssignPlayersToFactionsAsIfFromTemplate()
        {
            for (int i = 0; i < this.Factions.Count; i++)
            {
                Faction faction = this.Factions[i];
                if (faction.ControlledByPlayerAccounts_DuringGame.Count > 0)
                    faction.ControlledByPlayerAccounts_DuringGame.Clear();
            }
            for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
            {
                PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                bool found = false;
                for (int j = 0; j < this.Factions.Count; j++)
                {
                    Faction faction = this.Factions[j];
                    if (faction.Type == FactionType.Player && faction.ControlledByPlayerAccounts_DuringGame.Contains(account.PlayerPrimaryKeyID))
                    {
                        IxsaTia.ZenmevelDebugging.ZenmevelDebugLogSingleLine("PlayerAccount " + account.Username + " is controlling faction " + faction.FactionIndex + " already.", Verbosity.DoNotShow);
                        found = true;
                        break;
                    }
                }
                if (found)
                    continue;
                found = false;
                for (int j = 0; j < this.Factions.Count; j++)
                {
                    Faction faction = this.Factions[j];
                    if (faction.Type == FactionType.Player && faction.ControlledByPlayerAccounts_DuringGame.Count == 0)
                    {
                        faction.ControlledByPlayerAccounts_DuringGame.Add(account.PlayerPrimaryKeyID);
                        found = true;
                        IxsaTia.ZenmevelDebugging.ZenmevelDebugLogSingleLine("PlayerAccount " + account.Username + " has now been put in control of faction " + faction.FactionIndex + ".", Verbosity.DoNotShow);
                        break;
                    }
                }
                if (!found)
                    IxsaTia.ZenmevelDebugging.ZenmevelDebugLogSingleLine("PlayerAccount " + account.Username + " could not find an account to be put in charge of!", Verbosity.DoNotShow);
            }
        }
        #endregion
        #region OnWorldLoadedFromDiskOrNetwork
        public void OnWorldLoadedFromDiskOrNetwork()
        {
            UpdateExternalCodeControllersOnEnabledLobbySettings();
        }

        public void UpdateExternalCodeControllersOnEnabledLobbySettings()
        {
            
        }
        #endregion
        #region DoLogicAfterUnpauseFromGameSetup
        /// <summary>
        /// Saves the long-term setup into the last-setup settings unless the scenario or the
        /// tutorial opts out. Settings are written to disk every time, and setup phase ends. The
        /// first king unit of any player-controlled faction is kept as a fallback, and one owned by
        /// the local account ends the search. A found unit's planet becomes the main view, centred
        /// on that unit. The scenario's first-unpause logic and a team-colour sync follow.
        /// </summary>
        public void DoLogicAfterUnpauseFromGameSetup( ZenmevelSimContext Context)
        {
            if (!Instance.SetupStoredLongTerm.Scenario.DoNotSerializeSetupToOrFromSettings && (Instance.TutorialOrNull == null || !Instance.TutorialOrNull.DoNotSerializeSetupToOrFromSettings))
                Instance.SetupStoredLongTerm.CopyTo(GameSettings_AIW2.Current.LastSetup);
            IxsaTia.GameSettings.SaveToDisk();

            Instance.HasEverBeenUnpaused = true;
            Instance.InSetupPhase = false;

            GameEntity_Squad bestEntity = null; 
            Instance.DoForEntities(EntityRollupType.KingUnitsOnly, delegate (GameEntity_Squad entity)
            {
                if (bestEntity == null && entity.PlanetFaction.Faction.ControlledByPlayerAccounts_DuringGame.Count > 0)
                    bestEntity = entity;
                if (!entity.PlanetFaction.Faction.ControlledByPlayerAccounts_DuringGame.ContainsValueType(PlayerAccount.Local.PlayerPrimaryKeyID))
                    return DelReturn.Continue;
                bestEntity = entity;
                return DelReturn.Break;
            });
            if (bestEntity != null)
            {
                Instance.SwitchViewToPlanet(bestEntity.Planet);
                Engine_AIW2.Instance.SetCurrentGameViewMode(GameViewMode.MainGameView);
                Engine_AIW2.Instance.PresentationLayer.CenterPlanetViewOnEntity(bestEntity,true);
                Engine_AIW2.Instance.PresentationLayer.ReactToEnteringPlanetView(bestEntity.Planet);
            }

            this.SetupStoredLongTerm.Scenario.Implementation.DoOnFirstUnpauseLogic( Context );

            for (int i = 0; i < this.Factions.Count; i++)
                this.Factions[i].SyncTeamColorToAndFromOthersIfNeeded();
        }
        #endregion
        #region InitializeGameSpecificDataForMessageLogEntry
        /// <summary>
        /// A new entry stores the current GameSecond as its game-specific data.
        /// </summary>
        public void InitializeGameSpecificDataForMessageLogEntry(MessageLogEntry Item)
        {
            MessageLogEntryGameSpecificData data = new MessageLogEntryGameSpecificData();
            Item.GameSpecificData = data;
            data.GameSecond = this.GameSecond;
        }
        #endregion
        #region SerializeGameSpecificDataForMessageLogEntry
        /// <summary>
        /// The cast requires GameSpecificData to have been set by the initialize or deserialize
        /// method here.
        /// </summary>
        public void SerializeGameSpecificDataForMessageLogEntry(MessageLogEntry Item, ZenmevelSerializationBuffer Buffer)
        {
            ((MessageLogEntryGameSpecificData)Item.GameSpecificData).SerializeTo(Buffer);
        }
        #endregion
        #region DeserializeGameSpecificDataForMessageLogEntry
        public void DeserializeGameSpecificDataForMessageLogEntry(MessageLogEntry Item, ZenmevelDeserializationBuffer Buffer)
        {
            MessageLogEntryGameSpecificData data = new MessageLogEntryGameSpecificData();
            data.DeserializeFrom(Buffer);
            Item.GameSpecificData = data;
        }
        #endregion

        #region QueueLogMessageCommand

        /// <summary>
        /// The shorter overloads fill in an empty sound name and a null related entity. All three
        /// end in SimPlanner's queue.
        /// </summary>
        public void QueueLogMessageCommand(string Message, ZenmevelSimContext Context)
        {
            this.QueueLogMessageCommand(Message, string.Empty, Context);
        }

        public void QueueLogMessageCommand(string Message, string SFXItemInternalName, ZenmevelSimContext Context)
        {
            this.QueueLogMessageCommand(Message, SFXItemInternalName, null, Context);
        }

        public void QueueLogMessageCommand(string Message, string SFXItemInternalName, GameEntity_Squad RelatedEntity, ZenmevelSimContext Context)
        {
            SimPlanner.Instance.QueueLogMessageCommand(Message, SFXItemInternalName, RelatedEntity, Context);
        }

        #endregion

        #region GetCurrentFrameFrequencyMulitplier
        /// <summary>
        /// Direct array index. FrameFrequencyMultiplierIndex must stay within 0 to 20.
        /// </summary>
        public float GetCurrentFrameFrequencyMulitplier()
        {
            return FrameFrequencyMultipliers[this.FrameFrequencyMultiplierIndex];
        }

        /// <summary>
        /// The next three fields hold GetPerformanceRatio's sampling window and the conditions that
        /// reset it. They are local only and never serialized.
        /// </summary>
        private float lastFrameFrequencyMultiplier;
        private readonly List<Pair<int, float>> simTimeSamples = new List<Pair<int, float>>();
        private bool wasOnGalaxyMap = true;
        private const int MAX_NUMBER_OF_SAMPLES_TO_RETAIN = 100;
        /// <summary>
        /// Keeps up to 100 samples of frame number and real time. The samples reset when the
        /// frame-frequency multiplier changes, the galaxy-map view is entered or left, or the frame
        /// number goes backwards. The ratio is real ms per sim frame across the window divided by
        /// SecondsPerFrameNonSim times 1000 divided by the multiplier. A 100 ms target with 50
        /// frames over 6 s gives 120 / 100 = 1.2. It returns 0 until the window spans at least one
        /// frame.
        /// </summary>
        public double GetPerformanceRatio()
        {
            float currentFrameFrequencyMulitplier = Instance.GetCurrentFrameFrequencyMulitplier();
            if (lastFrameFrequencyMultiplier != currentFrameFrequencyMulitplier)
            {
                simTimeSamples.Clear();
                lastFrameFrequencyMultiplier = currentFrameFrequencyMulitplier;
            }
            if (wasOnGalaxyMap != (Engine_AIW2.Instance.CurrentGameViewMode == GameViewMode.GalaxyMapView))
            {
                simTimeSamples.Clear();
                wasOnGalaxyMap = !wasOnGalaxyMap;
            }

            int frame = Instance.CurrentFrameNumber;
            float time = ZenmevelTime.TimeSinceStartF;
            int lastRecordedFrame = -1;
            if (simTimeSamples.Count > 0)
                lastRecordedFrame = simTimeSamples[simTimeSamples.Count - 1].LeftItem;
            // A lower frame number than the last sample means the world restarted or was reloaded,
            // so the old samples are discarded.
            if (lastRecordedFrame > frame)
            {
                simTimeSamples.Clear();
                lastRecordedFrame = -1;
            }
            // At most one sample is added per frame, so repeated calls within one frame do not
            // shrink the window.
            if (lastRecordedFrame < frame)
            {
                Pair<int, float> temp;
                temp.LeftItem = frame;
                temp.RightItem = time;
                simTimeSamples.Add(temp);
                while (simTimeSamples.Count > MAX_NUMBER_OF_SAMPLES_TO_RETAIN)
                    simTimeSamples.RemoveAt(0);
            }
            if (simTimeSamples.Count > 0)
            {
                int oldestFrame = simTimeSamples[0].LeftItem;
                int differenceInFrames = frame - oldestFrame;
                if (differenceInFrames > 0)
                {
                    float oldestTime = simTimeSamples[0].RightItem;
                    double differenceInSimTimeMS = (time - oldestTime) * 1000f;
                    double simMSPerFrame = differenceInSimTimeMS / differenceInFrames;
                    double simMSPerFrameBeforeThrottling = Instance.SimulationProfile.SecondsPerFrameNonSim * 1000d / currentFrameFrequencyMulitplier;
                    double performanceRatio = simMSPerFrame / simMSPerFrameBeforeThrottling;
                    return performanceRatio;
                }
            }
            return 0;
        }
        #endregion
    }
}
