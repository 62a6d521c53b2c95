using System;

namespace LanriMex
{
    /// <summary>
    /// Why a unit type cannot ride in a transport; GetCanBeTransported checks the reasons in the
    /// order listed and TranportingIsFine (0) means it can.
    /// </summary>
    public enum CannotTransportReason
    {
        TranportingIsFine = 0,
        IAmNotMobile,
        CannotTransportCriticalInfrastructure,
        CannotTransportPlayerLosesIfAnyDie,
        CannotTransportPlayerWinsIfAllAreDestroyed,
        CannotTransportShouldNeverBeCapturedByAnotherFaction,
        CannotTransportIsScrappingByPlayerDisallowed,
        CannotTransportCannotBeStoredInsideGuardPost,
        CannotTransportPlanetaryFleetMembers,
        CannotTransportMetalStorage,
        CannotTransportSelfAttritionsXPercentPerSecondIfParentShipNotOnPlanet,
        CannotTransportShipCapMultiplier,
        IAmADroneCreator
    }
    /// <summary>
    /// Only AnythingIncludingAttackerMode resets the behavior when orders are cleared.
    /// </summary>
    public enum ClearBehavior
    {
        DoNotClearBehaviors,
        AnythingIncludingAttackerMode
    }
    /// <summary>
    /// All three reset the parent's decollision target; OnlyClearDecollisionOrdersAndNothingElse
    /// removes just the decollision moves and leaves the behavior alone.
    /// </summary>
    public enum ClearDecollisionOnParent
    {
        YesClear,
        YesClear_AndAlsoClearDecollisionMoveOrders,
        OnlyClearDecollisionOrdersAndNothingElse
    }
    /// <summary>
    /// Which queued orders ClearOrders removes, judged by where each order came from.
    /// </summary>
    public enum ClearSource
    {
        YesClearAnyOrders_IncludingFromHumans,
        DoNotClearHumanOrders_AndDoNotClearBehaviorsIfHumanOrdersPresent,
        DoNotClearAnythingExceptDecollision,
        DoNotClearAnything
    }
    /// <summary>
    /// Read from the audio_cue attribute of a game command type; None (0) is the default.
    /// </summary>
    public enum CommandAudioCue
    {
        None = 0
    }
    /// <summary>
    /// Game command types that the core calls by function rather than by name. None (0) marks a
    /// command type with no core function; the lookup array holds 21 slots, so values stay below
    /// 21.
    /// </summary>
    public enum CoreFunction
    {
        None = 0,
        SetPlanetViewedByPlayerAccount,
        DuringGameOnly_RequestGalaxySettingChanges
    }
    /// <summary>
    /// Which target of a damage modifier applies to; Everything is the field default.
    /// </summary>
    public enum DamageModifierAppliesTo
    {
        Everything,
        HullOnly,
        PersonalShieldOnly,
        AllShields
    }
    /// <summary>
    /// based_on is required, so None is 0 and a missing or default value is reported.
    /// </summary>
    public enum DamageModifierBasedOn
    {
        None = 0,
        MaxHull,
        MaxPersonalShield,
        MaxBubbleForcefield,
        Armor_mm,
        Albedo,
        Mass_tX,
        Engine_gx,
        CurrentHullPercentage,
        CurrentPersonalShieldPercentage,
        AttackDistance,
        CurrentSpeedIfMoving,
        EnergyUsage,
        TargetTimeAtPlanet,
        MyTimeAtPlanet,
        FactionNetEnergy
    }
    public enum DamageModifierComparisonType
    {
        LessThan,
        GreaterThan,
        AtMost,
        AtLeast,
        MultiplesOf
    }
    /// <summary>
    /// Mirrors AIWar2GalaxySettingType; setting_type is required, so None is 0.
    /// </summary>
    public enum DataForFaction_SettingType
    {
        None = 0,
        BoolToggle,
        IntTextbox,
        IntSlider,
        CustomDropdownArbitraryOptions,
        CustomDropdownSurrogateTable,
        CustomDropdownCoreTable,
        CustomDropdownCoreTableSubset,
        TeamColorPopup_BorderOnly
    }
    /// <summary>
    /// None is 0 and stands for no behavior; the indexed array holds 8 slots, so values stay below
    /// 8. Saved as its int value, so entries must not be reordered.
    /// </summary>
    public enum EntityBehaviorType
    {
        None = 0,
        Stationary,
        Attacker_Full,
        Attacker_PursueOnlyInRange,
        Guard_FleetShip,
        Guard_Guardian_Patrolling
    }
    /// <summary>
    /// Lines the core draws by kind; None (0) marks a line type with no hardcoded use. The lookup
    /// array holds 8 slots, so values stay below 8.
    /// </summary>
    public enum EntityLineHardcodedType
    {
        None = 0,
        Tractor,
        Tachyon
    }
    /// <summary>
    /// One slot per rollup in ZenmevelEnumIndexedArray_EntityRollupType, which holds 68, so the
    /// values run from None (0) to 67 and the four count sentinels all equal 68. Loops start at
    /// KingUnitsOnly, the first real rollup, so it must stay at 1. SpecialOnlyIC_Guardian is
    /// another name for KingUnitsOnly: the galaxy map looks up the king shown at a planet by it.
    /// </summary>
    public enum EntityRollupType
    {
        None = 0,
        KingUnitsOnly,
        AIPOnDeathWhenNoneLeft,
        CivilWarWhenNoneLeft,
        HasExternalInvulnerability,
        BuildMenuPopulator,
        HasAnyMetalFlows,
        MobileFleetFlagships,
        MobileCombatFlagships,
        Frigate,
        Battlestation,
        LoneGolem,
        FactoryForPlayerMobileFleets,
        BlocksEnemyClaimFlows,
        DrawsInGalaxyView,
        MetalProducers,
        MetalStorers,
        EnergyProducers,
        EnergyConsumers,
        Claimables,
        LeavesRemains,
        ScienceProducers,
        HackingProducers,
        Hackers,
        WarpEntryPoints,
        ReinforcementEnablers,
        ReinforcementLocations,
        ReinforcementNonWormholeNonSpecialForces,
        CanGoThroughWormholes,
        Combatants,
        MobileCombatants,
        ProjectsForcefield,
        SpecialTypes,
        ResourceProductionMultipliers,
        DroneProducer,
        Drone,
        Hackable,
        ReinforcementBoosters,
        CloakBoosters,
        AttackMultiplierChanger,
        SpeedMultiplierChanger,
        Regenerator,
        CommandStation,
        NormalPlanetNastyPick,
        TractorSource,
        GravitySource,
        TachyonSource,
        PlayerTestShip,
        AITestShip,
        Tagged,
        HasAnyInternalCloakingAbility,
        Unarmed,
        NeedsSpecialPerSecondLogic,
        AutomaticallyDiesWithCommandStation,
        DoesNotDieWithCommandStationsIfNotYetClaimed,
        ShipCapMultipier,
        IncreasesScienceOnDeath,
        IncreasesHackingOnDeath,
        IncreasesScienceAndHackingOnDeath,
        GrantsAddedToCommandStation,
        GrantsAddedToFleet,
        GrantsTechs,
        HasAHackThatOnlyShowsOncePerPlanetWithMultipleEntitiesGrantingThis,
        AICounterattackEnablers,
        HasAHackThatAffectsThisUnitTag,
        HasGalaxyWideCapForPlayersConstructing,
        MeleeRange,
        SniperRange,
        Length,
        SIZE = Length,
        XXX_MAX = Length,
        _Count = Length,
        SpecialOnlyIC_Guardian = KingUnitsOnly
    }
    /// <summary>
    /// category is required, so None is 0; Passive systems never fire.
    /// </summary>
    public enum EntitySystemCategory
    {
        None = 0,
        Weapon,
        Passive
    }
    /// <summary>
    /// Read from external_invulnerability_region; None (0) means the type gives no external
    /// invulnerability.
    /// </summary>
    public enum ExternalInvulnerabilityRegion
    {
        None = 0
    }
    /// <summary>
    /// How a fleet line's ship count treats the extra ships held in stacks.
    /// </summary>
    public enum ExtraFromStacks
    {
        DoNotInclude,
        IncludePrecalc,
        Recalculate
    }
    /// <summary>
    /// Bit flags combined with Add and tested with Has; GetDebugString names the bits from 1 to 64.
    /// </summary>
    [Flags]
    public enum FactionRelationship
    {
        None = 0,
        FactionsIAmFriendlyTowards = 1,
        FactionsIAmHostileTowards = 2
    }
    /// <summary>
    /// The stance arrays hold 4 slots and loops run from Self up to Max; saves store Max and then
    /// one entry per stance, so entries must not be reordered.
    /// </summary>
    public enum FactionStance
    {
        Self = 0,
        Friendly,
        Hostile,
        Neutral,
        Max,
        MAX = Max
    }
    /// <summary>
    /// The per-side visual array holds 4 slots and loops run from NaturalObject up to SIZE, so
    /// NaturalObject is 0. The faction that owns natural objects is also the neutral faction that
    /// owns unclaimed planets, so Nobody and Environment name that same side.
    /// </summary>
    public enum FactionType
    {
        NaturalObject = 0,
        Player,
        AI,
        SpecialFaction,
        Length,
        SIZE = Length,
        Environment = NaturalObject,
        Nobody = NaturalObject
    }
    /// <summary>
    /// FiringConeData fills 5 slots starting at Unlimited, so Unlimited is 0; a cone named
    /// "_&lt;digits&gt;" would take its width from the digits.
    /// </summary>
    public enum FiringCone
    {
        Unlimited = 0
    }
    /// <summary>
    /// firing_timing is required for every system that is not Passive, so None is 0.
    /// </summary>
    public enum FiringTiming
    {
        None = 0,
        Normal
    }
    /// <summary>
    /// Saved as its int value, so entries must not be reordered.
    /// </summary>
    public enum FleetCategory
    {
        NPC,
        PlayerLoose,
        PlayerMobile,
        PlayerPlanetaryCommand,
        PlayerPlanetaryDefense,
        PlayerPostMission,
        Drone,
        Delegation,
        ArtifactGuardian,
        AuditorRespite
    }
    /// <summary>
    /// Which template bag a type grants one fleet design from; Unused (0) grants none, and None
    /// is the same value.
    /// </summary>
    public enum FleetDesignLogic
    {
        Unused = 0,
        MobileCombatFleet,
        MobileSupportFleet,
        Planetary,
        None = Unused
    }
    /// <summary>
    /// ship_cap_group is required, so None is 0; each other value names one of a fleet design
    /// template's draw bags, which carry the same names.
    /// </summary>
    public enum FleetItemDrawBagCategory
    {
        None = 0,
        Strikecraft,
        Frigates,
        Turrets,
        OtherDefenses,
        Civilians
    }
    /// <summary>
    /// None (0) is the default, so only types marked Planetary count as planetary fleet members.
    /// </summary>
    public enum FleetMembershipStyle
    {
        None = 0,
        Planetary
    }
    /// <summary>
    /// Which fleets DoForFleets visits, judged by whether their centerpiece is alive.
    /// </summary>
    public enum FleetStatus
    {
        AnyStatus,
        CenterpieceMustLive,
        CenterpieceMustLiveOrLooseFleet
    }
    /// <summary>
    /// Where the hovered entity came from; the sidebar values decide how the galaxy map highlights
    /// it.
    /// </summary>
    public enum FromSidebarType
    {
        NonSidebar_SingleUnit,
        EntityID_Hover,
        EntityID_Hover_TacOnly,
        SecondaryTypeData_Hover,
        SecondaryTypeData_Hover_TacOnly
    }
    /// <summary>
    /// IsLiterallyFromDirectClickOfLocalPlayer marks a command the local player clicked.
    /// </summary>
    public enum GameCommandSource
    {
        AnythingElse,
        IsLiterallyFromDirectClickOfLocalPlayer
    }
    /// <summary>
    /// category is required, so None is 0.
    /// </summary>
    public enum GameEntityCategory
    {
        None = 0,
        Ship,
        Shot,
        NaturalObject
    }
    /// <summary>
    /// None is 0 and is the state before the first SetCurrentGameViewMode, so the start-up switch
    /// to ModalMenu counts as a change and reaches the presentation layer.
    /// </summary>
    public enum GameViewMode
    {
        None = 0,
        ModalMenu,
        MainGameView,
        GalaxyMapView
    }
    /// <summary>
    /// Active means the unit is not disabled.
    /// </summary>
    public enum UnitDisabledReason
    {
        Active = 0
    }
}
