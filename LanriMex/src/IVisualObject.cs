using IxsaTia;

namespace LanriMex
{
    public interface IVisualObject : IZenmevelGameObjectResourcePoolable
    {
        /// <summary>
        /// RelatedTo ties the vis object to its sim entity; GetEntityRelatedTo later returns it.
        /// </summary>
        void Activate(ZenmevelGameObjectResourcePool fromPool, GameEntity_Base RelatedTo, GameEntityTypeData RelatedTypeData, EntityTypeFactionVisualData FactionVisualData);
        /// <summary>
        /// ForceRemoval skips any graceful wind-down, such as a finish-dying animation.
        /// </summary>
        void FlagForRemoval( bool ForceRemoval );
        /// <summary>
        /// When this is called this vis object will not have access to the sim any longer, until there is a run done to clear it out.
        /// We do this when we move it down to the ultra low fps thread.
        /// Note that this counts as the vis object itself deciding to clean up after itself, which means it will not be sent back
        /// to the pool.
        /// </summary>
        void DetachVisObjectFromSim();
        /// <summary>
        /// Tells callers whether this is a wormhole, squad or shot, so they can cast and route it.
        /// </summary>
        VisualObjectType GetObjectType();
        GameEntity_Base GetEntityRelatedTo();
        void WriteDebugDataTo( ZenmevelCharacterBuffer Buffer );
    }
    /// <summary>
    /// Each value names why an instanced renderer was deactivated; the Vis-prefixed ones come from
    /// the visual layer, the rest from sim events.
    /// </summary>
    public enum InstancedRendererDeactivationReason
    {
        Unknown, TransformedIntoAnotherEntityType, WasHackedFully, VisAndSimEntityMismatch, VisEntityMissing, WentThroughWormhole,
        DraggedThroughWormholeByTractorBeam, WasInEntitiesToRemoveFromSimList, ViewingADifferentPlanetNow, ViewingGalaxyMap, HumansHaveNoVisionAtPlanet,
        InvisibleToPlayers, EntityBeingDismantled, IProducedAnEntityAndNowDie, MapGen_NotEnclosingAnyPockets, Mapgen_ExpandSmallestPocketNotContainingThis, SelfDestructOnFiring,
        IrrelevantToAIControllingHostNow, IFinishedMyJob, IGotLost, MyLifespanRanOut,
        ThereWereTooManyOfMe, IAmTransforming, AFactionJustWarpedMeOut, PlayerIsScrappingMe, IGetClearedOnClaim, VisSideDeactivateAndReturnToPoolBeingCareful,
        VisMainGameViewPlanetNull, VisMainGameViewPlanetDifferent, VisLayerNotInPlanetViewAtAll, VisLayerShipFinishedBurningAndDying, VisLayerReactToEnteringPlanetView,
        VisLayerReactToLeavingPlanetView, VisLayerDeathCounterInevitableReachedZero, VisLayerLastSimFrameToldToHaveVisualObjectTooFarBack,
        VisLayerFinalApproachProgressComplete, VisLayerSquadFinishedDying, VisLayerNullRelatedStuff, VisLayerWarpOutDone, VisLayerNotFullyClaimedMismatch,
        WasNullOnDeserialization, GoingBackToPool, GettingIntoTransport,
        /// <summary>
        /// New reasons go at the end, so existing values keep their numbers.
        /// </summary>
        SelfDestructOnTooHighOfCap,
        RendererPointerNull,
        RendererPointerMismatch
    }
    /// <summary>
    /// Length is a count sentinel for sizing arrays indexed by this enum; keep it last.
    /// </summary>
    public enum MetalFlowPurpose
    {
        None = 0,
        SelfConstruction,
        FactoryConstructionForPlayerMobileFleets,
        ClaimingNeutrals,
        RepairingHullsOfFriendlies,
        RepairingShieldsOfFriendlies,
        BuildingDronesInternally,
        RepairingEnginesOfFriendlies,
        RebuildingRemains,
        AssistConstruction,
        Length,
        SIZE = Length,
        XXX_MAX = Length
    }
    /// <summary>
    /// Lower numbers are more urgent; P1 is top priority.
    /// </summary>
    public enum NotificationPriority
    {
        P1_AbsolutelyCriticalImportance,
        P2_ElevatedImportance,
        P3_Normal,
        P4_LessImportant,
        P5_VeryTrivial
    }
    /// <summary>
    /// The DoNothing values differ only in what hovering does; clicking does nothing.
    /// </summary>
    public enum ObjectiveClickBehavior
    {
        DoNothing_HoverDoesNothing,
        DoNothing_HoverDarkensAllPlanets,
        DoNothing_HoverHighlightsUnexploredPlanets,
        /// <summary>
        /// Only this value calls the objective's ObjectiveClickHandler.
        /// </summary>
        UseClickHandler,
        CenterOnRelatedEntity1,
        CenterOnRelatedEntity1Planet,
        CenterOnRelatedEntity2,
        CenterOnRelatedEntity2Planet,
        CenterOnRelatedPlanet1
    }
    public delegate MouseHandlingResult ObjectiveClickHandler(ActualObjective Objective);
    public enum ObjectiveImportance
    {
        High,Normal,Low
    }
    public delegate string ObjectiveTooltipHandler(ActualObjective Objective);
    public enum OrderSource
    {
        HumanPlayer,
        Other
    }
    public enum OtherSpecialEntityType
    {
        None = 0,
        Wormhole,
        Length,
        XXX_MAX = Length
    }
    /// <summary>
    /// Tier numbers order planets by how much visual attention they get, Tier1 most.
    /// </summary>
    public enum PlanetBattleStatus
    {
        /// <summary>
        /// I'm being look at right now
        /// </summary>
        Tier1_PlayerLookingAtMe,
        /// <summary>
        /// Player has ships here, but they're off the player's current view
        /// </summary>
        Tier2_PlayerShipsHere_OffFrame,
        /// <summary>
        /// Player has ships here, but they're on the player's current view
        /// </summary>
        Tier2_PlayerShipsHere_OnFrame,
        /// <summary>
        /// Player ships have not been here recently, and there is no special reason for this planet to have its vis object out
        /// </summary>
        Tier3_PlayersAbsent_OffFrame,
        /// <summary>
        /// Player ships have not been here recently, but we have something forcing the vis object out (for now)
        /// </summary>
        Tier3_PlayersAbsent_OnFrame
    }
    public enum PlanetDesignType
    {
        None = 0,
        DefaultPlanetType,          //normal planet for all basic planets
        DefaultAsteroidBeltType,    //asteroid belt sprites for all basic ones
        Length
    }
    public enum PlanetFactionBooleanFlag
    {
        None = 0,
        TryToCapture,       //likeliness of this being set to true will reflect where the faction needs to capture more
        DoNotPathThrough,
        Length,
        MAX = Length
    }
    /// <summary>
    /// Values are ordered roughly from least to most knowledge, so code may compare levels by
    /// order.
    /// </summary>
    public enum PlanetIntelLevel
    {
        Unexplored,//no ships have ever been there at all, no vis and no damage data ever
        ExploredByDistantHacking,//from some distance away, we can hack a little and just know what's there
        ExploredByNaturalMeans,//ships have at some point been at the planet, we know planet type, resources, and the large shapes of various things (e.g. a buildable factory or shed, but not a city center)
        CurrentlyWatched,//either humans are sitting there now, or humans has vision and can see the planet where it is now
        WatchedUntilReconquered,//same as currently watched, but the human ark is just warping around and the last seen data hasn't been wiped
        PermanentlyWatched,//probably a player home command or battlestation or production controller or loaned to humans planet or human ark or similar - his is held in case it is captured by an enemy
        /// <summary>
        /// The names below are other names for levels above: Nothing is no intel at all, Discovered
        /// the lowest level with any knowledge, and HumansFarmedIt the level that always has vision.
        /// </summary>
        Nothing = Unexplored,
        Discovered = ExploredByDistantHacking,
        HumansFarmedIt = PermanentlyWatched
    }
    public enum PlanetPopulationType
    {
        None = 0,
        HumanHomeworld,     //used to add a station support building, mostly
        AIHomeworld,      //does nothing at present
        NonHomeworld,       //does nothing at present
        /// <summary>
        /// Unassigned is None before mapgen picks a type; Captured_HumanForts is a human homeworld,
        /// read when an AI holds it.
        /// </summary>
        Unassigned = None,
        Captured_HumanForts = HumanHomeworld
    }
    public enum PlanetSeedingZone
    {
        InnerSystem = 0,
        OuterSystem,
        MostAnywhere
    }
    /// <summary>
    /// None is 0 and Length is a count, so real types run from 1 up to Length minus 1.
    /// </summary>
    public enum PlanetType
    {
        None = 0,
        Normal,
        Nomad,
        Star,
        Length,
        _Count = Length
    }
    /// <summary>
    /// Ordered from most to least willing to autotarget.
    /// </summary>
    public enum PlayerTargetType
    {
        AutotargetAlways,
        AutotargetIfTakingPlanet,
        NeverAutotargetButAllowManualTarget,
        MinorFactionNeverTarget,
        NeverTarget
    }
    /// <summary>
    /// Only SelfButNotNeighbors and No change propagation; Yes is the default pass-through.
    /// </summary>
    public enum PropogationEvaluation
    {
        Yes,//proceed as normal; not actually used
        SelfButNotNeighbors,//check me, nothing else
        No//reject entirely
    }
    /// <summary>
    /// DoNotCheckRange is 0, so a default value skips the range check.
    /// </summary>
    public enum RangeCheckType
    {
        DoNotCheckRange = 0,
        ForActualFiring,
        ForMaxDamage,
    }
    public enum ReinforcementType
    {
        None = 0,
        Strikecraft,
        Turret,
        /// <summary>
        /// Guardian is being used the same here as in logical; any AI Dire Guardian gets placed, btw
        /// </summary>
        Guardian,
        NonTurretDefense,
    }
    /// <summary>
    /// None and Length bracket the real resources, so arrays sized by Length leave slot 0 unused.
    /// </summary>
    public enum ResourceType
    {
        None = 0, Metal, Energy, Science, Hacking, Length, SIZE = Length
    }
    public enum SFXItemType_NonPositional
    {
        AnyEnemiesAlarm,
        AnyArkDestroyed,
        PlanetLost,
        HackingStarted,
        HackingFinished,
        HackingSucceeded,
        HackingFailed,
        ScienceExhaustedAtAPlanet,
        LowOnEnergy,
        LowOnPower,
        LowOnMetal,
        OurShipsAreBeingDamagedInEnemyTerritory,
        OurShipsAreBeingDamagedInNeutralTerritory,
        OurShipsAreBeingDamagedOnABorderWorld,
        MyArkShieldsAreDown,
        MyArkHullTakingDamage,
        MyArkShieldsakingDamage,
        HomeCommandStationTakingDamage,
        MajorEnemyForceInOurTerritory,
        EnemyWaveArrived,
        CrossPlanetAttackStarted,
        MinorShipInSquadLostOnOtherPlanet,
        WormholeInvasionStarted,
        ExogalacticStrikeforceIncoming,
        PlayerGolemDestroyed,
        PlayerClaimsGolem,
        PlayerClaimsFlagship,
        PlayerFlagshipDestroyed,
        PlayerDestroysAIControllerHard,
        PlayerDestroysAIControllerNormal,
        PlayerDestroysSpecialForcesSecretNinjaHideout,
        PlayerStationaryConstructorDestroyed,
        PlayerFortressDestroyed,
        PlayerFailsAtSomething,
        PlayerControllerDestroyed,
        AICapturesPlanetFromPlayer,
        PlayerGetsIntelOnAIOverlord,
        WardenFleetArrives,
        WardenFleetRetreats,
        PlayerBuildsFirstSpireCitadel,
        PlayerBuildsSubsequentSpireCitadel,
        AIOverlordTransforms,
        WaveSpawnsAgainstLocalPlayer,
        HunterFleetAttacks,
        InstigatorBaseSpawned,
        PlayerGainsDysonIntel,
        DysonLiberatedFromAI,
        DysonLiberatedFromPlayer,
        DysonPlanetCapturedByPlayer,
        DysonPlanetCapturedByAI,
        DysonAntagonized,
        DysonNoLongerAntagonized,
        DarkSpireLocusSpawn,
        DarkSpireVengeanceStrike,
        PlayerGainsNanocaustIntel,
        NanocaustFrenziesAgainstHumanArk,
        HumanResistanceFightersWarpInAlliedPlanet,
        HumanResistanceFightersWarpInNeutralPlanet,
        HumanResistanceFightersWarpInEnemyPlanet,
        HumanResistanceFightersWarpOutVictory,
        HumanResistanceFightersWarpOutDefeat,
        ZenithTraderArrivedOnHumanPlanet,
        ZenithTraderRespawns,
        ZenithTraderDestroyed,
        DevourerOnHumanPlanet,
        RiskAnalyzersActivate,
        AstroTrainDepotSpawns,
        AstroTrainSpawns,
        MacrophageAttacking,
        TeliumSpawned,
        MaraudersAttacking,
        CannotDoThatThing
    }
    public enum SFXItemType_Positional
    {
        WormholeTransit
    }
    public enum SeedingType
    {
        /// <summary>
        /// Note that sometimes this will end up being a int range, so check for what the difference between max and min are
        /// </summary>
        HardcodedCount,
        CapturableWeightsAndMax,
    }
    public enum SelectionCommandScope
    {
        CurrentPlanet,
        CurrentPlanet_UnlessViewingGalaxy,
        OnlyOtherPlanets,
        AllPlanets
    }
    /// <summary>
    /// Gates tie save-format changes to versions; add new gates just before Length so older saves
    /// keep reading.
    /// </summary>
    public enum SerializationGate
    {
        None = 0,
        _0_756_MoreFactionDataForTechsEtc,
        Length
    }
    public enum SolarSystemArrangementType
    {
        None = 0,
        SolarHub,
        SolarSnake,
        PlanetRing,
        RandomConnectionsSmall,
        RandomConnectionsLarge,
        MaxConnections,
        Length
    }
    public enum SpawnVisualization
    {
        Normal,
        WarpIn,
        Transformation
    }
    /// <summary>
    /// AI Dire Guardian is no longer used in 7.295, but must be kept around for historical saved game compatibility.
    /// </summary>
    public enum SpecialEntityType
    {
        None = 0,
        AIKingCommandStation,
        AIKingMobile,
        HumanHomeCommand,
        AIGuardian,
        SpecialForcesSecretNinjaHideout,
        AIDireGuardian,
        NormalHumanCommandStation,
        Frigate,
        FactoryForPlayerMobileFleets,
        GuardPost,
        MobileOfficerCombatFleetFlagship,
        BattlestationBasic,
        DroneGeneral,
        LoneGolem,
        AICommandStationOriginal,
        ThirdPartySellerToPlayers,
        NPCFactionCenterpiece,
        BattlestationCitadel,
        MobileSupportFleetFlagship,
        MobileLoneWolfFleetFlagship,
        AICommandStationReconquest,
        MobileStrikeCombatFleetFlagship,
        DroneFrigate,
        /// <summary>
        /// Kept in place, though deprecated, so later values keep their numbers in saves.
        /// </summary>
        Deprecated_EnergyCollector,
        LargeShipNotStackable,
        SmallShipNotStackable,
        LargeShipYesStacks,
        SmallShipYesStacks,
        MobileCustomStrikeCombatFleetFlagship,
        Length,
        XXX_MAX = Length,
        /// <summary>
        /// Other names for the two AI king types: the king command station and the mobile king.
        /// </summary>
        AI_King = AIKingCommandStation,
        AI_King_NonCore = AIKingMobile
    }
    public enum SquadDisplayType
    {
        Unknown = 0,
        Basic,
        HasForcefield
    }
    public enum StarType
    {
        None = 0,
        DefaultStarType,
        Length
    }
    public enum TooltipMode
    {
        None = 0,
        Entity,
        Wormhole
    }
    public enum VisualObjectType
    {
        Unknown = 0,
        Wormhole,
        SquadOfShips,
        Shot,
        Planet
    }
    /// <summary>
    /// Has only None and Length, so there are no real progress types yet.
    /// </summary>
    public enum WorkThreadProgressType
    {
        None = 0, Length, DoNotUse_NumberOfFlags = Length
    }
}
