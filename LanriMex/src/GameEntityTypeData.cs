/*
 * Defines one kind of game entity, read from XML and then turned into stats for each mark level.
 * NodeProcessor fills the fields from a record. On a full record it also allocates ForMark with
 * one MarkLevelStats per mark ordinal; a partial record only overwrites what it names.
 * ComputeBalanceStats_OneTimeOnly then resolves name lists into table rows and derives flags.
 * RecalculateBalanceStats rebuilds the multiplied base values and walks ForMark and SystemTypes in
 * a fixed pre/post order. Static members hold tooltip hover state and the squad-pool totals that
 * ProcessGameSecondTick gathers from every row of GameEntityTypeDataTable.
 */
using System;
using System.Collections.Generic;
using IxsaTia;
using UnityEngine;
using IxsaTia.Sprites;

namespace LanriMex
{
    /// <summary>
    /// One table row per entity type. Fields ending in _DoNotAlter keep the values read from XML.
    /// RecalculateBalanceStats rebuilds the matching AfterMultipliers and cost fields from them on
    /// every call, so running it again does not stack a multiplier on top of an already multiplied
    /// value.
    /// </summary>
    public class GameEntityTypeData : ZenmevelDynamicTableRow
    {
        #region instance-level variables to load from xml

        #region base
        /// <summary>
        /// Written into the balance CSV between double quotes by WriteBalanceStatsToBuffer. It
        /// stays empty when the record has no description attribute.
        /// </summary>
        public string Description = string.Empty;
        public string DescriptionShort = string.Empty;
        public GameEntityCategory Category;
        public EntityBehaviorType StartingBehavior;
        public bool ImmuneToAllDamage;
        public bool PlayerWinsIfAllAreDestroyed;
        public bool PlayerLosesIfAnyDie;
        public bool IsCriticalInfrastructure;
        public int MetalToGrantOnDeath;
        /// <summary>
        /// For ships, NodeProcessor resets this to 0 before reading exp_to_grant_on_death.
        /// ComputeBalanceStats_OneTimeOnly then forces drones to -1 and logs any type still at 0,
        /// because 0 is treated as "not set": a positive value grants EXP and -1 grants none.
        /// </summary>
        public int EXPToGrantOnDeath;
        public int ScienceToGrantOnDeath;
        public int HackingToGrantOnDeath;
        #endregion

        #region visuals

        /// <summary>
        /// Holds one visual entry per faction type. NodeProcessor creates an entry for each faction
        /// from NaturalObject up to SIZE when the record has a visuals attribute or is a full
        /// record. InitOnceOnlyEverOrBadThingsHappen then populates each entry and, for ships,
        /// gives it a renderer. Missing entries are only logged.
        /// </summary>
        public readonly ZenmevelEnumIndexedArray_FactionType<EntityTypeFactionVisualData> VisualsByFaction = new ZenmevelEnumIndexedArray_FactionType<EntityTypeFactionVisualData>();
        public ZenmevelSprite SpriteIcon;
        public ZenmevelSprite SpriteIconBorder;
        public ZenmevelSprite SpriteIconOverlay;
        public ZenmevelSprite SpriteIconOverlayGalaxyMap;
        /// <summary>
        /// The three GUI sprites are loaded by NodeProcessor for ships with the matching icon
        /// attribute. The bundle path is built from the attribute text after its last '/'.
        /// </summary>
        public Sprite GUISprite_Icon;
        public Sprite GUISprite_IconBorder;
        public Sprite GUISprite_IconOverlay;
        public bool VisualObjectFail;
        public bool SkipsDrawingGimbal = false;
        public bool SkipsDrawingShipCap = false;
        public Color NameTextColor = Color.white;
        /// <summary>
        /// Default hover colour, parsed from the hex constant when the row is built. NodeProcessor
        /// replaces it only when gimbal_name_text_color_alt_for_hover is present and non-empty.
        /// </summary>
        public Color NameTextColorAltForHover = ColorMath.HexToColor("#b4ff23");
        /// <summary>
        /// When the record has no gimbal_name attribute and this is still empty, NodeProcessor sets
        /// it to GetDisplayName(). A value from an earlier record is kept on a later partial
        /// record.
        /// </summary>
        public string GimbalName = string.Empty;
        public float NameTextSize = 1f;
        public float GimbalNameExtraTextOffsetY = 0f;
        public float GimbalIconSizeMultiplier = 0f;
        public float VisualEffectTTL_Death = 5f;
        public float VisualEffectTTL_AOEOnDeath = 5f;
        public float VisualEffectTTL_AOE = 5f;
        public float YOffsetOfIcon = 6.16f;     //this is the height of the icon above the ship.  I was not able to determine this.
        public float YOffsetOfShipInVisualSpace = 0f;     //for non-motile units, this would be used to offset ships down on certain planets that use large structures
        public float YOffsetOfShipEmissionAndHitPoint = 0f; //this is used to offset shot and emission points down to compensate for large structures on certain planets (IE, so you're shooting the turret's shield even if the turret is on top of a large robot)
        public float RotationXOfShip = 0f;
        public float RotationZOfShip = 0f;
        public bool UsesLargeHealthBar;     //uses the bigger aIWar1 health bar
		public float VisualSquadRotationSpeed = 5f; //how fast the visuals squad on a planet rotates around its center.
		/// <summary>
		/// Set by InitOnceOnlyEverOrBadThingsHappen for ships only: Basic, or HasForcefield when
		/// BaseShieldRadius &gt; 0. The chosen value picks the shared instanced renderer.
		/// </summary>
		public SquadDisplayType SquadDisplayType = SquadDisplayType.Unknown; //the held type of squad renderer, for use in multiple locations
        /// <summary>
        /// Recalculate_PreSystemRecalculate checks IsStrikecraft before IsTurret. If both are true,
        /// the strikecraft hull-and-shield setting is the one applied.
        /// </summary>
        public bool IsStrikecraft = false; //allows slightly different behavior
        public bool IsTurret = false; //allows slightly different behavior
        public bool ShouldNeverBeCapturedByAnotherFaction = false;
		public bool SuperchargesMinSpeedOfRestOfPlayerFleet = false; //speeds up the entire player fleet while this type is around
        /// <summary>
        /// Raw names from tech_upgrades_that_benefit_me. ComputeBalanceStats_OneTimeOnly looks each
        /// one up in TechUpgradeTable. It adds found rows to TechUpgradesThatBenefitMe and adds
        /// this type to each upgrade's ShipTypesThatThisBenefits, so the link runs both ways.
        /// </summary>
        private readonly List<string> TechUpgradesThatBenefitMe_Strings = new List<string>();
		/// <summary>
		/// Raw names from build_sidebar_categories_i_am_part_of. They are resolved in
		/// ComputeBalanceStats_OneTimeOnly, which adds this type to each category's Items.
		/// </summary>
		private readonly List<string> BuildSidebarCategoriesIAmPartOf_Strings = new List<string>();
        public bool IsUpgradedViaFleetEXP = false;
		//these two are basically just stuff that has hacks on it
		public bool GrantsStuffToBeAddedToPlayerCommandStations = false;
		public bool GrantsStuffToBeAddedToPlayerFleets = false;
		public bool GrantsTechs = false; //ugly hardcoded thing, 9jan2018
		
		/// <summary>
		/// Both range flags are reset to false near the end of RecalculateBalanceStats and rebuilt
		/// from weapon systems. MeleeRange comes from IsMelee; SniperRange comes from a Base_Range
		/// above 999999. A non-weapon system never sets them.
		/// </summary>
		public bool SniperRange = false;
        public bool MeleeRange = false;
		
		public FInt CounterAttackBudgetOverrideMultiplier = FInt.One; //this will cause the planet to earn this multiple of a unit's normal strength as its counterattack budget.  You can set this to 0 to effectively disable the counterattack budget system
        /// <summary>
        /// -1 is the default when absolute_max_cap_when_in_fleets is absent; the attribute
        /// overrides it.
        /// </summary>
        public int AbsoluteMaxCapWhenInFleets = -1;
        public bool IsDisallowedFromGettingAnyShipCapBonusesWhenInFleets = false;
        /// <summary>
        /// The field starts at -1, but NodeProcessor sets it to 0 for ships before reading
        /// watch_planets_at_X_hops. A ship without the attribute therefore ends at 0, while other
        /// categories keep -1.
        /// </summary>
        public int WatchPlanetsAtXHops = -1;

        //these get generated off of xml, bear no save state, and only exist for convenience
        public readonly List<EntityRollupType> RollupList = new List<EntityRollupType>();
        /// <summary>
        /// ComputeMatchingRollups writes true or false for every rollup from KingUnitsOnly up to
        /// SIZE. This gives an indexed test that matches RollupList without a list scan.
        /// </summary>
        public readonly ZenmevelEnumIndexedArray_EntityRollupType<bool> RollupLookup = new ZenmevelEnumIndexedArray_EntityRollupType<bool>();
        /// <summary>
        /// Filled from fleet_membership child nodes. Names that FleetDesignTemplateTable does not
        /// know are logged and skipped, so only resolved templates appear here.
        /// </summary>
        public readonly List<FleetDesignTemplate> FleetDesignTemplatesIAmPartOf = new List<FleetDesignTemplate>();
        public readonly List<TechUpgrade> TechUpgradesThatBenefitMe = new List<TechUpgrade>();
		public readonly List<BuildSidebarCategory> BuildSidebarCategoriesIAmPartOf = new List<BuildSidebarCategory>();
        /// <summary>
        /// Filled from attributes that AddToChildXMLAttributesNotToCopy excludes from copying, so a
        /// row that copies another does not inherit these grants.
        /// </summary>
        public readonly List<FleetDesignTemplate> FleetDesignTemplatesIAlwaysGrant = new List<FleetDesignTemplate>();
        public FleetDesignLogic FleetDesignLogicIGrantOneOf = FleetDesignLogic.Unused;
        /// <summary>
        /// Filled from ai_ship_group_membership children. Each found group also gets this type
        /// added to its DrawBag with the node's weight.
        /// </summary>
        public readonly List<AIShipGroup> AIShipGroupsIAmPartOf = new List<AIShipGroup>();
		
        /// <summary>
        /// A non-null value makes GetCanBeTransported return IAmADroneCreator, unless an earlier
        /// check in its order already matched.
        /// </summary>
        public FleetDesignTemplate FleetDesignTemplateIUseForDrones = null;

        #endregion
        #endregion

        #region mark level and converted xml data

        //optimized lookup array
        public GameEntityTypeData.MarkLevelStats[] ForMark = null;

        /// <summary>
        /// Upper bound for every mark clamp in this class. A full record starts it at
        /// Balance_MarkLevelTable.MaxOrdinal before max_mark_level can override it.
        /// ComputeBalanceStats_OneTimeOnly drops it to 0 for ships whose starting mark ordinal is 0
        /// or below.
        /// </summary>
        public int MaxMarkLevel = 0;
        public FInt FiringDelayForTransportedShips = FInt.Zero;
		public bool IsScrappingByPlayerDisallowed;
        public bool IsAutoScrappingSkippedWhenCommandStationTypeChanges;
        public string RevertsToNeutralOnDeathIfPermadeathSettingIsFalse = string.Empty;

        #endregion

        #region storage and flows
        //metal flows/resource stuff
        private readonly ZenmevelEnumIndexedArray_MetalFlowPurpose<IncreasingPrep> BaseMetalFlows = new ZenmevelEnumIndexedArray_MetalFlowPurpose<IncreasingPrep>();
        /// <summary>
        /// Holds one IncreasingPrep per resource type, or null when the type has no production. A
        /// full record nulls every slot before reading resource_production nodes; a partial record
        /// keeps earlier slots it does not name. MarkLevelStats turns null into zero per mark.
        /// </summary>
        private readonly ZenmevelEnumIndexedArray_ResourceType<IncreasingPrep> BaseResourceProduction = new ZenmevelEnumIndexedArray_ResourceType<IncreasingPrep>();
        /// <summary>
        /// Same layout and reset rules as BaseResourceProduction, read from
        /// resource_production_multiplier nodes.
        /// </summary>
        private readonly ZenmevelEnumIndexedArray_ResourceType<IncreasingPrep> BaseResourceProductionMultipliers = new ZenmevelEnumIndexedArray_ResourceType<IncreasingPrep>();

        //storage
        public bool CannotBeStoredInsideGuardPost;
        #endregion

        #region display and experience

        public int CollisionPriority;
        public FInt AIReinforcementMultiplier;
        public bool BlocksEnemyClaimFlows; //mostly used for space wormholes
        public bool DrawInGalaxyView;

        /// <summary>
        /// Computed as shield_size_scale × ExternalConstants.DistanceScale_ShieldRadius, then
        /// truncated by IntValue. For example, a scale of 1.5 and a constant of 100 give 150. A
        /// value above 0 selects the forcefield renderer and the forcefield regeneration time.
        /// </summary>
        internal int BaseShieldRadius;
        public bool ProvidesAIWarpEntryPoint = false;
		
		/// <summary>
		/// Planetary makes GetCanBeTransported refuse transport with
		/// CannotTransportPlanetaryFleetMembers.
		/// </summary>
		public FleetMembershipStyle FleetMembershipStyle;
		
		//tells math for what role to use when calculating difficulty levels and the like for this unit
        public PlayerTargetType TargetTypeForPlayer;
		
		//priority lists
        public Balance_PriorityAsFRDTarget PriorityAsFRDTarget;
        /// <summary>
        /// The three priority rows are required on full ship records and are looked up by name in
        /// their balance tables.
        /// </summary>
        public Balance_PriorityAsAITarget PriorityAsAITarget;
        public Balance_PriorityToProtect PriorityToProtect;
		
        public bool CanReclaimPlanet; //set to false for command stations
        public bool HasAnyWeaponDeathEffects; //used to optimize whether to call HandleOwnerHasDiedOnPlanet
        public bool IsWarpBeacon; //allows them to model warping logic, and also probably causes them to be disallowed for drop spots, etc
        public bool DestroysSelfUntilNotOverShipCapIfPlanetaryCommand;
        public FInt RegeneratesDyingShipsAtThisHealthCostRatio;
        public FInt HealthChangePerDamageDealt = FInt.One;
        /// <summary>
        /// -1 is the default when the attribute is absent; the XML value overrides it.
        /// </summary>
        public int AddsBlackHoleEffectForEntitiesWithEngine_gxLessThan = -1;
        /// <summary>
        /// Both alert timings default to 120 and are overridden only when the record supplies them.
        /// </summary>
        public int SendsWaveAfterBeingAlertedForXSeconds = 120;
        public int DelayBeforeSendingAnotherAlertWave = 120;
        public FInt AlertWaveSizeMultiplier = FInt.One;
        public FInt FreesGuardsWhenLocalForceRatioIsWorseThan = FInt.Zero;
        /// <summary>
        /// Defaults to 2 hops when the record does not supply number_of_hops_out_to_free_guards.
        /// </summary>
        public int NumberOfHopsOutToFreeGuards = 2;
        public FInt AppliesThisManyScalesWorthOfCloakingToAllFriendlyUnits = FInt.Zero;
        /// <summary>
        /// Resolved by name against GameEntityTypeDataTable, so it can point at any entity type
        /// row, including this one.
        /// </summary>
        public GameEntityTypeData SpawnsOnDeath;
        public FInt CommandStation_AddedToCommandStation_Multiplier = FInt.One;
        public int CountToSpawnOnDeath = 0;
        public int MaxCountPerNPCFactionBeforeStack = 0;

        #endregion

        #region status

        /// <summary>
        /// return true if this unit should appear as a thing to test spawn as the player
        /// </summary>
        public bool TestSpawnForPlayer;
        /// <summary>
        /// return true if this unit should appear as a thing to test spawn as the AI
        /// </summary>
        public bool TestSpawnForAI;
        public bool AlwaysDeployDrones;
        public bool DoesNotUseMultipliersFromMarkLevel;
        public bool PushesEnemyShields;

        /// <summary>
        /// Read from eligible_for_hacks; that list is required on full ship records.
        /// ComputeBalanceStats_OneTimeOnly scans it to set the two flags below.
        /// </summary>
        public readonly List<HackingType> EligibleForHacks = new List<HackingType>();
        /// <summary>
        /// The scan stops at the first hack that has a UnitTagTarget or
        /// OnlyShowOncePerPlanetWithMultipleEntitiesGrantingThis. At most one of these two flags
        /// becomes true, and list order decides which.
        /// </summary>
        public bool HasAHackThatOnlyShowsOncePerPlanetWithMultipleEntitiesGrantingThis = false;
        public bool HasAHackThatAffectsThisUnitTag = false;

        public bool NotEligibleToJoinHunterFleet = false;
        public int OutnumberedByXFleets = -1;
        public int DestroyOnLoadIfMoreThanThisNumberOnPlanet = -1;

        /// <summary>
        /// When set to true, this appears on the galaxy map for explored planets.
        /// </summary>
        public bool ShowsOnGalaxyMapForExploredPlanets = false;
        /// <summary>
        /// This is a class that can add additional text to the description
        /// </summary>
        public IGameEntityDescriptionAppender DescriptionAppender = null;
        /// <summary>
        /// This is a class that can add additional logic on a per-second basis
        /// </summary>
        public IGameEntityPerSecondSpecialLogic SpecialPerSecondLogic = null;

        #endregion

        #region systems and damage

        /// <summary>
        /// Each entry's row name is InternalName + "_" + the system node's name. On partial records
        /// an existing system is not added twice.
        /// </summary>
        public readonly List<EntitySystemTypeData> SystemTypes = new List<EntitySystemTypeData>();
        /// <summary>
        /// NodeProcessor sorts each incoming_damage_modifier by AppliesTo. An AllShields modifier
        /// lands in both the AllShields and PersonalShieldsAndAllShields lists. Every modifier,
        /// including one with an unknown AppliesTo, also lands in FullList. Distance-based
        /// modifiers are additionally kept in AffectsRange.
        /// </summary>
        public readonly List<DamageModifier> IncomingDamageModifiers_Everything = new List<DamageModifier>();
        public readonly List<DamageModifier> IncomingDamageModifiers_HullOnly = new List<DamageModifier>();
        public readonly List<DamageModifier> IncomingDamageModifiers_PersonalShieldsAndAllShields = new List<DamageModifier>();
        public readonly List<DamageModifier> IncomingDamageModifiers_AllShields = new List<DamageModifier>();
        /// <summary>
        /// Scanned by Recalculate_PreSystemRecalculate to derive the MaxDistance fields for each
        /// mark.
        /// </summary>
        public readonly List<DamageModifier> IncomingDamageModifiers_AffectsRange = new List<DamageModifier>();
        public readonly List<DamageModifier> IncomingDamageModifiers_FullList = new List<DamageModifier>();

        #endregion

        #region sound and misc def
        /// <summary>
        /// For ships, when the record gives no sounds, NodeProcessor adds a single default sound to
        /// each of these two lists after reading.
        /// </summary>
        public readonly List<string> TakesDamageSounds = new List<string>();
        public readonly List<string> OnDeathSounds = new List<string>();

        public float NonSimBeamWidthMultiplier = 1f;
        public bool DoesNotNeedSidebarIcon;
        #endregion

        #region mark level lookups
        /// <summary>
        /// Returns the membership's EffectiveMark as is, with no clamp against StartingMarkLevel or
        /// MaxMarkLevel.
        /// </summary>
        public int MarkFor(Fleet.Membership FleetMembership)
        {
            return FleetMembership.EffectiveMark;
        }
        /// <summary>
        /// Player factions get the starting mark. AI factions get the planet's AI mark, clamped
        /// into StartingMarkLevel.RowIndex..MaxMarkLevel; for example, a start of 1, a max of 5 and
        /// a planet mark of 7 give 5. Other factions get either their CurrentGeneralMarkLevel or
        /// the starting mark.
        /// </summary>
        public int MarkFor(PlanetFaction PlanetFaction)
        {
            if (PlanetFaction.Faction.Type == FactionType.Player)
            {
                return StartingMarkLevel.RowIndex;
            }
            else
            {
                switch (PlanetFaction.Faction.Type)
                {
                    case FactionType.Player: return StartingMarkLevel.RowIndex; // this really shouldn't happen
                    case FactionType.AI:
                        int aiMark = PlanetFaction.Planet.MarkLevelForAIOnly.RowIndex;
                        if (aiMark < StartingMarkLevel.RowIndex)
                            aiMark = StartingMarkLevel.RowIndex;
                        if (aiMark > MaxMarkLevel)
                            aiMark = MaxMarkLevel;
                        return aiMark;
                    default:
                        // The faction's general mark is returned without the clamp used for the AI
                        // branch.
                        if (PlanetFaction.Faction.SpecialFactionData.TakesOnCurrentGeneralMarkLevelOfTheAIFactions)
                        {
                            return PlanetFaction.Faction.CurrentGeneralMarkLevel;
                        }
                        else
                            return StartingMarkLevel.RowIndex;
                }
            }
        }
        /// <summary>
        /// This basically just makes sure that we won't error when setting intended marks
        /// without having to use other logic
        /// </summary>
        public int MarkFor(int IntendedMarkLevel)
        {
		    // The lower clamp runs first and the upper clamp second. With a start of 1 and a max
		    // of 7, an input of 0 becomes 1 and an input of 9 becomes 7. If the start were above
		    // the max, the result would end at MaxMarkLevel.
		    if (IntendedMarkLevel < StartingMarkLevel.RowIndex)
			    IntendedMarkLevel = StartingMarkLevel.RowIndex;
		    if (IntendedMarkLevel > MaxMarkLevel)
			    IntendedMarkLevel = MaxMarkLevel;
            return IntendedMarkLevel;
        }
        /// <summary>
        /// This shouldn't really be used unless we're explicitly setting the initial mark
        /// due to planet-based stuff
        /// </summary>
        public int MarkFor(Planet Planet)
		{
            //for warping, we absolutely should be using this one -- they shouldn't be affected by their scenario, they should depend entirely
            //on the planet
            int aiMark = Planet.MarkLevelForAIOnly.RowIndex;
            // Same clamp as the AI case in MarkFor(PlanetFaction), based only on the planet's AI
            // mark.
            if (aiMark < StartingMarkLevel.RowIndex)
                aiMark = StartingMarkLevel.RowIndex;
            if (aiMark > MaxMarkLevel)
                aiMark = MaxMarkLevel;
            return aiMark;
		}
        /// <summary>
        /// Returns the stats object the membership already holds, without looking anything up in
        /// ForMark.
        /// </summary>
        public GameEntityTypeData.MarkLevelStats MarkStatsFor(Fleet.Membership FleetMembership)
        {
            return FleetMembership.ForMark;
        }
        /// <summary>
        /// Clamps like MarkFor(int) and then indexes ForMark. ForMark exists only after a full
        /// record has been processed, so calling this earlier dereferences null.
        /// </summary>
        public GameEntityTypeData.MarkLevelStats MarkStatsFor(int IntendedMarkLevel)
		{
            if (IntendedMarkLevel < StartingMarkLevel.RowIndex)
			    IntendedMarkLevel = StartingMarkLevel.RowIndex;
		    if (IntendedMarkLevel > MaxMarkLevel)
			    IntendedMarkLevel = MaxMarkLevel;
            return ForMark[IntendedMarkLevel];
		}
        /// <summary>
        /// Clamps the planet's AI mark the same way as MarkFor(Planet) and returns that ForMark
        /// entry.
        /// </summary>
        public GameEntityTypeData.MarkLevelStats MarkStatsFor(Planet Planet)
        {
            //for warping, we absolutely should be using this one -- they shouldn't be affected by their scenario, they should depend entirely
            //on the planet
            int aiMark = Planet.MarkLevelForAIOnly.RowIndex;
            if (aiMark < StartingMarkLevel.RowIndex)
                aiMark = StartingMarkLevel.RowIndex;
            if (aiMark > MaxMarkLevel)
                aiMark = MaxMarkLevel;
            return ForMark[aiMark];
        }
        #endregion


        #region pooled entities
        /// <summary>
        /// Created lazily by GetFromPoolOrCreateForSquads. It stays null for types that never
        /// request a squad, and ProcessGameSecondTick skips those types.
        /// </summary>
        internal TimeBasedPool<GameEntity_Squad> internalTimeBasedPoolForSquads = null;
        /// <summary>
        /// Replaces any existing pool with a new one built around a fresh template squad.
        /// </summary>
        internal void InitTimeBasedPoolForSquads()
        {
            internalTimeBasedPoolForSquads = new TimeBasedPool<GameEntity_Squad>(15, 5000, new GameEntity_Squad());
        }
        /// <summary>
        /// The first request creates the pool, so callers never see a null pool.
        /// </summary>
        internal GameEntity_Squad GetFromPoolOrCreateForSquads()
        {
            if (internalTimeBasedPoolForSquads == null)
                InitTimeBasedPoolForSquads();
            return internalTimeBasedPoolForSquads.GetFromPoolOrCreate();
        }
        #endregion

        /// <summary>
        /// Sums created and requested counts across every non-null row that has a pool, after
        /// letting each pool process its second. The totals overwrite the two statics rather than
        /// adding to them, and locals are used so the statics change only once, at the end.
        /// </summary>
        public static void ProcessGameSecondTick()
        {
            int localNumberSquadsCreated = 0;
            long localNumberSquadsPoolRequests = 0;

            GameEntityTypeData row;
            for (int i = 0; i < GameEntityTypeDataTable.Instance.Rows.Count; i++)
            {
                row = GameEntityTypeDataTable.Instance.Rows[i];
                if (row == null)
                    continue;
                if (row.internalTimeBasedPoolForSquads != null)
                {
                    row.internalTimeBasedPoolForSquads.ProcessSecond();
                    localNumberSquadsCreated += row.internalTimeBasedPoolForSquads.NumberRawCreated;
                    localNumberSquadsPoolRequests += row.internalTimeBasedPoolForSquads.NumberCreatedOrPoolRequested;
                }
            }

            NumberRawSquadsCreated = localNumberSquadsCreated;
            NumberSquadsCreatedOrPoolRequested = localNumberSquadsPoolRequests;
        }

        #region hover tooltips
        static Fleet.Membership _CurrentlyHoveredOver;
        /// <summary>
        /// The stored value expires once more than 2 UI update cycles pass after the last non-null
        /// set. For example, set at cycle 100, it still returns at 102, but at 103 the field is
        /// nulled and stays null until set again.
        /// </summary>
        public static Fleet.Membership CurrentlyHoveredOver
        {
            get
            {
                if (ZenmevelUI.UpdateCycle - RealtimeLastSet_CurrentlyHoveredOver > 2) //must be set that within 2 updates
                    _CurrentlyHoveredOver = null;
                return _CurrentlyHoveredOver;
            }
        }
        static Fleet.Membership _CurrentlyHoveredOverNotNull;
        /// <summary>
        /// Expires on the same shared timestamp as CurrentlyHoveredOver. A null passed to
        /// SetCurrentlyHoveredOver does not clear it, so it keeps the last real hover until the
        /// timeout.
        /// </summary>
        public static Fleet.Membership LastNonClearedHoveredOver
        {
            get
            {
                if (ZenmevelUI.UpdateCycle - RealtimeLastSet_CurrentlyHoveredOver > 2) //must be set that within 2 updates
                    _CurrentlyHoveredOverNotNull = null;
                return _CurrentlyHoveredOverNotNull;
            }
        }
        /// <summary>
        /// Shared by both getters. Only the two setters update it, and only when given a non-null
        /// membership.
        /// </summary>
        public static int RealtimeLastSet_CurrentlyHoveredOver = 0;
        /// <summary>
        /// Null is ignored. A non-null value refreshes the timestamp and the last-hovered value but
        /// leaves CurrentlyHoveredOver as it is.
        /// </summary>
        public static void SetLastNonClearedHoveredOverOnly(Fleet.Membership Mem)
        {
            if (Mem != null)
            {
                RealtimeLastSet_CurrentlyHoveredOver = ZenmevelUI.UpdateCycle;
                _CurrentlyHoveredOverNotNull = Mem;
            }
        }
        /// <summary>
        /// A non-null value first clears tooltips and then stamps the cycle and stores the last
        /// non-null hover. The assignment after the block runs even for null, so passing null
        /// clears the current hover at once.
        /// </summary>
        public static void SetCurrentlyHoveredOver(Fleet.Membership Mem)
        {
            if (Mem != null)
            {
                Engine_AIW2.InvokeOnClearTooltips(); //to ensure there is not an earlier event that resets these two variables
                RealtimeLastSet_CurrentlyHoveredOver = ZenmevelUI.UpdateCycle;
                _CurrentlyHoveredOverNotNull = Mem;
            }
            _CurrentlyHoveredOver = Mem;
        }
        #endregion
        #region important for GUI
        private bool hasDoneOnceOnlyEverInitBefore = false;
        /// <summary>
        /// The guard flag is set before any work, so a second call returns at once even if the
        /// first call threw partway. Visual setup is skipped in unit test mode. Ships share one
        /// instanced renderer across all faction entries, picked from SquadDisplayType.
        /// </summary>
        public void InitOnceOnlyEverOrBadThingsHappen()
        {
            if (hasDoneOnceOnlyEverInitBefore)
                return;
            hasDoneOnceOnlyEverInitBefore = true;
            bool isShip = this.Category == GameEntityCategory.Ship;
            if (!Engine_Universal.InUnitTestMode)
                for (FactionType faction = FactionType.NaturalObject; faction < FactionType.SIZE; faction++)
                {
                    EntityTypeFactionVisualData myVisualData = VisualsByFaction[faction];
                    if (myVisualData != null)
                    {
                        myVisualData.Populate();
                    }
                    else
                        ZenmevelDebugging.ZenmevelDebugLog("No VisualsByFaction for faction '" + faction + "' for game entity type '" + InternalName + "'.", Verbosity.DoNotShow);
                }
            if (isShip && !Engine_Universal.InUnitTestMode)
            {
                SquadDisplayType = SquadDisplayType.Basic;
                if (this.BaseShieldRadius > 0)
                    SquadDisplayType = SquadDisplayType.HasForcefield;
                InstancedRendererBase thisInstancedRenderer = Engine_AIW2.Instance.PresentationLayer.GetOrCreateNewInstancedRenderer(SquadDisplayType);
                for (FactionType faction = FactionType.NaturalObject; faction < FactionType.SIZE; faction++)
                {
                    EntityTypeFactionVisualData myVisualData = VisualsByFaction[faction];
                    if (myVisualData != null)
                        myVisualData.InstancedRenderer = thisInstancedRenderer;
                    else
                        ZenmevelDebugging.ZenmevelDebugLog("No VisualsByFaction for faction '" + faction + "' for game entity type '" + InternalName + "'.", Verbosity.DoNotShow);
                }
            }

            // An empty or missing sidebar name falls back to DisplayName, so the sidebar always
            // has some text to show.
            if (DisplayNameForSidebar == null || DisplayNameForSidebar.Length <= 0) //backfill
                this.DisplayNameForSidebar = DisplayName;
        }
        #endregion

        #region getting a mark level (if you are using a planet, you likely want to use MarkFor
        /// <summary>
        /// Returns the max mark level data
        /// </summary>
        public GameEntityTypeData.MarkLevelStats GetMaxMark()
        {
            // Indexes ForMark directly at MaxMarkLevel with no null or range check.
            return ForMark[this.MaxMarkLevel];
        }
        /// <summary>
        /// Gets the stats for a specific mark level (clamped to min and max mark levels)
        /// </summary>
        public GameEntityTypeData.MarkLevelStats GetForMark(int MarkLevel)
        {
            // Clamps to 0 rather than to the starting mark, unlike MarkStatsFor. An input of -2
            // returns ForMark[0], and any value above MaxMarkLevel returns the max entry.
            if (MarkLevel < 0) MarkLevel = 0;
            if (MarkLevel > this.MaxMarkLevel) MarkLevel = this.MaxMarkLevel;
            return this.ForMark[MarkLevel];
        }
        #endregion

        /// <summary>
        /// Only ship-category rows ever set this. Non-ship rows return before reaching it on every
        /// call.
        /// </summary>
        private bool hasComputedOneTimeBalanceStats = false;
        /// <summary>
        /// Runs once per ship type. The flag is set before the work, so a failure midway is not
        /// retried. Any exception is caught and logged with debugCode, which marks the last stage
        /// reached (10 combat, 20 mobility, 30 hacks, 70–83 tech upgrades, 90–100 sidebar, 110–120
        /// systems, 130 metal).
        /// </summary>
        public void ComputeBalanceStats_OneTimeOnly()
        {
            int debugCode = 0;
            try
            {
                if (Category != GameEntityCategory.Ship)
                    return;
                if (hasComputedOneTimeBalanceStats)
                    return; //it doesn't change at this level, so just use the old value
                hasComputedOneTimeBalanceStats = true;


                debugCode = 10;
                // A type is combatant if any system is a weapon, or if IsCombatantDespiteNoWeapons
                // is set, which forces it on even without weapons.
                IsCombatant = false;
                List<EntitySystemTypeData> systemTypes = this.SystemTypes;
                for (int i = 0; i < systemTypes.Count; i++)
                {
                    if (systemTypes[i].Category == EntitySystemCategory.Weapon)
                    {
                        IsCombatant = true;
                        break;
                    }
                }
                if (IsCombatantDespiteNoWeapons)
                    IsCombatant = true;

                debugCode = 20;
                // A type counts as mobile only with a speed row whose Speed is above 0.
                // NodeProcessor falls back to the "None" speed row, so Base_Speed is normally
                // non-null here.
                IsMobile = Base_Speed != null && Base_Speed.Speed > 0;
                // These special types are forced unstackable here. The switch only ever sets the
                // flag to true, so an XML cannot_be_stacked of true is never undone.
                switch (SpecialType)
                {
                    case SpecialEntityType.DroneGeneral:
                    case SpecialEntityType.LoneGolem:
                    case SpecialEntityType.ThirdPartySellerToPlayers:
                    case SpecialEntityType.NPCFactionCenterpiece:
                    case SpecialEntityType.DroneFrigate:
                    case SpecialEntityType.LargeShipNotStackable:
                    case SpecialEntityType.SmallShipNotStackable:
                        CannotBeStacked = true;
                        break;
                }

                // Drones always get -1 EXP, which overrides whatever the XML said and keeps them
                // out of the zero-EXP warning below.
                if (SpecialEntityTypeExtensionMethods.GetIsDrone(SpecialType))
                {
                    EXPToGrantOnDeath = -1;
                }
                if (EXPToGrantOnDeath == 0)
                {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine("EXPToGrantOnDeath: was 0 for " + InternalName + ".  It should either be set to a positive value (to give EXP), or to -1 (to indicate no EXP is granted).", Verbosity.DoNotShow);
                }

                // A starting mark at ordinal 0 or below caps MaxMarkLevel at 0, so every clamp
                // resolves to mark 0.
                if (StartingMarkLevel.Ordinal <= 0)
                    MaxMarkLevel = 0; //there is nowhere for this to go, so stay at 0


                debugCode = 30;
                HasAHackThatOnlyShowsOncePerPlanetWithMultipleEntitiesGrantingThis = false;
                HasAHackThatAffectsThisUnitTag = false;
                for (int i = 0; i < EligibleForHacks.Count; i++)
                {
                    HackingType hack = EligibleForHacks[i];
                    if (hack != null && !String.IsNullOrEmpty(hack.UnitTagTarget))
                    {
                        HasAHackThatAffectsThisUnitTag = true;
                        break;
                    }
                    else if (hack != null && hack.OnlyShowOncePerPlanetWithMultipleEntitiesGrantingThis)
                    {
                        HasAHackThatOnlyShowsOncePerPlanetWithMultipleEntitiesGrantingThis = true;
                        break;
                    }
                }


                debugCode = 70;
                // Each name is looked up once. Unknown names are logged and skipped, and found
                // rows are linked in both directions.
                if (this.TechUpgradesThatBenefitMe_Strings.Count > 0)
                {
                    debugCode = 80;
                    for (int i = 0; i < TechUpgradesThatBenefitMe_Strings.Count; i++)
                    {
                        debugCode = 81;
                        TechUpgrade thatUpgrade = TechUpgradeTable.Instance.GetRowByName(TechUpgradesThatBenefitMe_Strings[i]);
                        debugCode = 82;
                        if (thatUpgrade == null)
                        {
                            ZenmevelDebugging.ZenmevelDebugLogSingleLine("ComputeBalanceStats_OneTimeOnly: found null upgrade for " + InternalName + ": " + TechUpgradesThatBenefitMe_Strings[i], Verbosity.DoNotShow);
                            continue;
                        }
                        this.TechUpgradesThatBenefitMe.Add(thatUpgrade);
                        debugCode = 83;
                        thatUpgrade.ShipTypesThatThisBenefits.Add(this);
                    }
                }

                debugCode = 90;
                // Each category found by name gets this type appended to its Items, in the same
                // order as the names in XML.
                if (this.BuildSidebarCategoriesIAmPartOf_Strings.Count > 0)
                {
                    debugCode = 100;
                    for (int i = 0; i < BuildSidebarCategoriesIAmPartOf_Strings.Count; i++)
                    {
                        BuildSidebarCategory thatCategory = BuildSidebarCategoryTable.Instance.GetRowByName(BuildSidebarCategoriesIAmPartOf_Strings[i]);
                        this.BuildSidebarCategoriesIAmPartOf.Add(thatCategory);
                        thatCategory.Items.Add(this);
                    }
                }
                debugCode = 110;
                // Lets each system finish its own one-time setup with this type as the owner,
                // after the type-level flags above are in place.
                for (int i = 0; i < SystemTypes.Count; i++)
                {
                    debugCode = 120;
                    SystemTypes[i].ComputeBalanceStats_OneTimeOnly(this);
                }

                debugCode = 130;
                // The flag is set only when metal production exists, is not marked
                // IgnoreWhenZeroOrNegative, and is negative, that is, when the type consumes
                // metal.
                if (BaseResourceProduction[ResourceType.Metal] != null
                    && !BaseResourceProduction[ResourceType.Metal].IgnoreWhenZeroOrNegative
                    && BaseResourceProduction[ResourceType.Metal].Value < FInt.Zero)
                    TurnsOffWhenFactionMetalIsZero = true;
            }
            catch (Exception e)
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Fatal error in ComputeBalanceStats_OneTimeOnly.  debugCode " + debugCode + "\n\n" + e + "\n\n", Verbosity.DoNotShow);
            }
        }

        /// <summary>
        /// Returns the first reason that applies, checked in a fixed order, so the earlier checks
        /// take precedence. IsMobile is only set by ComputeBalanceStats_OneTimeOnly, so before that
        /// every type reports IAmNotMobile. Any positive ship cap multiplier of the three kinds
        /// blocks transport.
        /// </summary>
        public CannotTransportReason GetCanBeTransported()
        {
            if (!IsMobile)
                return CannotTransportReason.IAmNotMobile;
            else if (IsCriticalInfrastructure)
                return CannotTransportReason.CannotTransportCriticalInfrastructure;
            else if (PlayerLosesIfAnyDie)
                return CannotTransportReason.CannotTransportPlayerLosesIfAnyDie;
            else if (PlayerWinsIfAllAreDestroyed)
                return CannotTransportReason.CannotTransportPlayerWinsIfAllAreDestroyed;
            else if (ShouldNeverBeCapturedByAnotherFaction)
                return CannotTransportReason.CannotTransportShouldNeverBeCapturedByAnotherFaction;
            else if (IsScrappingByPlayerDisallowed)
                return CannotTransportReason.CannotTransportIsScrappingByPlayerDisallowed;
            else if (CannotBeStoredInsideGuardPost)
                return CannotTransportReason.CannotTransportCannotBeStoredInsideGuardPost;
            else if (FleetMembershipStyle == FleetMembershipStyle.Planetary)
                return CannotTransportReason.CannotTransportPlanetaryFleetMembers;
            else if (MetalStorage > 0)
                return CannotTransportReason.CannotTransportMetalStorage;
            else if (SelfAttritionsXPercentPerSecondIfParentShipNotOnPlanet > FInt.Zero)
                return CannotTransportReason.CannotTransportSelfAttritionsXPercentPerSecondIfParentShipNotOnPlanet;
            else if (ShipCapMultiplierStrikeCraft > FInt.Zero || ShipCapMultiplierTurret > FInt.Zero || ShipCapMultiplierFrigate > FInt.Zero)
                return CannotTransportReason.CannotTransportShipCapMultiplier;
            else if (FleetDesignTemplateIUseForDrones != null)
                return CannotTransportReason.IAmADroneCreator;
            else
                return CannotTransportReason.TranportingIsFine;
        }

        /// <summary>
        /// Requires ForMark from a full record; otherwise it logs and returns. Every type rebuilds
        /// scale and per-mark size data. Non-ships then get placeholder hull values and stop. Ships
        /// go on to rebuild health, run per-mark and per-system passes in a fixed order, rebuild
        /// costs, and rescan weapon range flags.
        /// </summary>
        public void RecalculateBalanceStats()
        {
            if (ForMark == null)
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Error in RecalculateBalanceStats for " + InternalName + ": ForMark is null", Verbosity.DoNotShow );
                return;
            }
            // Reset from the untouched originals first, so the multiplier below is applied exactly
            // once per recalculation.
            this.BaseVisualsScaleMultiplierAfterMultipliers = this.BaseVisualsScaleMultiplierOriginal_DoNotAlter;
            this.BaseSizeScaleAfterMultipliers = this.BaseSizeScaleOriginal_DoNotAlter;
            // A multiplier of 0 (unset) or exactly 1 leaves the scales alone. For example, 1.5
            // turns a size scale of 2 into 3. The visual scale uses the float form of the same
            // multiplier.
            if (this.MultiplierToAllScales > FInt.Zero
                && this.MultiplierToAllScales != FInt.One)
            {
                this.BaseVisualsScaleMultiplierAfterMultipliers *= this.MultiplierToAllScales.ToFloatNonSim(); //apply the scale to the visual scale
                this.BaseSizeScaleAfterMultipliers *= this.MultiplierToAllScales;
            }

            // Runs for every mark before the category split, because radius and visual scale are
            // needed by both ships and non-ships.
            for (int i = 0; i < ForMark.Length; i++)
                ForMark[i].Recalculate_ShipAndNonShipBits();
            // BaseMark indexes ForMark by the starting mark's Ordinal, and it is the entry
            // WriteBalanceStatsToBuffer reports.
            this.BaseMark = ForMark[this.StartingMarkLevel.Ordinal];
            if (this.Category != GameEntityCategory.Ship)
            {
                //handle any thing that is not a ship or more reusable than a ship
                for (int i = 0; i < ForMark.Length; i++)
                    ForMark[i].RecalculateForNonShip();
                return;
            }
            // Hull and shield are reset from the originals and then scaled by
            // MultiplierToAllHealths, with the same 0-or-1 skip. For example, 1000 hull × 1.25
            // gives 1250 before per-mark multipliers.
            this.BaseHullPointsAfterMultipliers = BaseHullPointsOriginal_DoNotAlter;
            this.BaseShieldPointsAfterMultipliers = BaseShieldPointsOriginal_DoNotAlter;
            if (this.MultiplierToAllHealths > FInt.Zero
                && this.MultiplierToAllHealths != FInt.One)
            {
                this.BaseHullPointsAfterMultipliers = (this.BaseHullPointsAfterMultipliers * this.MultiplierToAllHealths).IntValue;
                this.BaseShieldPointsAfterMultipliers = (this.BaseShieldPointsAfterMultipliers * this.MultiplierToAllHealths).IntValue;
            }
            // First per-mark pass: hull, shields, assist range, resources and metal flows, which
            // systems may read next.
            for (int i = 0; i < ForMark.Length; i++)
                ForMark[i].Recalculate_PreSystemRecalculate();

            // Systems recalculate between the two per-mark passes, so per-mark strength can then
            // include their results.
            for (int i = 0; i < SystemTypes.Count; i++)
                SystemTypes[i].RecalculateSystemBalance_PreStrengthForSquadSet(this);

            // Second per-mark pass: weapon range, main weapon and strength, using the system
            // values just computed.
            for (int i = 0; i < ForMark.Length; i++)
                ForMark[i].Recalculate_PostSystemRecalculate();

            // Systems get a final pass after strength is known, for anything derived from it.
            for (int i = 0; i < SystemTypes.Count; i++) //pre and post, this is so you can re-compute troop size from your extracted per-mark level stuff, etc
                SystemTypes[i].RecalculateSystemBalance_PostStrengthForSquadSet(this);

            //do this after, so that systems can affect it if we want
            this.EnergyUsage = EnergyUsageOriginal_DoNotAlter;
            // Costs are reset from the originals after the system passes and before the cost
            // multiplier, so repeated calls do not compound.
            this.MetalCost = MetalCostOriginal_DoNotAlter;
            this.CostForAIToPurchase = CostForAIToPurchaseOriginal_DoNotAlter;
            switch (SpecialType)
            {
                // These two drone types get zero energy before the cost multiplier, so the
                // multiplier cannot raise their energy back above 0.
                case SpecialEntityType.DroneGeneral:
                case SpecialEntityType.DroneFrigate:
                    //automatically give these 0 energy usage
                    EnergyUsage = 0;
                    break;
            }
            // Same 0-or-1 skip as the other multipliers. For example, 0.5 turns 300 metal into
            // 150, truncated by IntValue.
            if (this.MultiplierToAllCosts > FInt.Zero
                && this.MultiplierToAllCosts != FInt.One)
            {
                this.EnergyUsage = (this.EnergyUsage * this.MultiplierToAllCosts).IntValue;
                this.MetalCost = (this.MetalCost * this.MultiplierToAllCosts).IntValue;
                this.CostForAIToPurchase = (this.CostForAIToPurchase * this.MultiplierToAllCosts).IntValue;
            }


            // Both flags are cleared so a recalculation after balance changes cannot keep a stale
            // true.
            MeleeRange = false;
            SniperRange = false;

            for (int i = 0; i < SystemTypes.Count; i++)
            {
                EntitySystemTypeData systemType = SystemTypes[i];
                if (systemType == null) continue;
                if (systemType.Category == EntitySystemCategory.Weapon)
                {
                    if (systemType.IsMelee)
                        MeleeRange = true;
                    // A null Base_Range cannot set SniperRange.
                    if (systemType.Base_Range != null && systemType.Base_Range.Range > 999999)
                        SniperRange = true;
                }
            }
        }

        #region xml loading
        /// <summary>
        /// These child nodes are not copied from a parent record. NodeProcessor registers them
        /// directly into draw bags, and copying them would register this type again.
        /// </summary>
        public override void AddToChildXMLNodesNotToCopy(List<string> childTypesToNotCopy)
        {
            childTypesToNotCopy.Add("ai_ship_group_membership");
            childTypesToNotCopy.Add("fleet_membership");
        }

        /// <summary>
        /// Fleet-grant attributes and tags are left uncopied, so each row states its own.
        /// </summary>
        public override void AddToChildXMLAttributesNotToCopy(List<string> childAttributesToNotCopy)
        {
            childAttributesToNotCopy.Add("tags");
            childAttributesToNotCopy.Add("fleet_design_templates_i_always_grant");
            childAttributesToNotCopy.Add("fleet_design_logic_i_grant_one_from");
            childAttributesToNotCopy.Add("fleet_design_template_i_use_for_drones");
        }

        /// <summary>
        /// Reads one XML record into this row. On a partial record isRequired is false, so absent
        /// attributes keep their current values, and list-like data is cleared only on full
        /// records. Category is read first because most sections depend on it. Near the end, the
        /// row is registered by special type, but only for full records that were not copied via
        /// deprecation.
        /// </summary>
        public void NodeProcessor(ZenmevelXMLElement Data)
        {
            // A full record is any record not being read as partial. Required attributes and the
            // resets of per-resource and per-purpose slots depend on this flag.
            bool isRequired = !ZenmevelXML.ReadingPartialRecord;
            Data.FillEnum<GameEntityCategory>("category", ref Category, isRequired);
            Data.GetBool("graphics_done", false);
            Data.GetBool("graphicsdone", false);
            Data.Fill("description", ref Description, false);
            Data.Fill("description_short", ref DescriptionShort, false);

            string attributeName;
            if (Category == GameEntityCategory.Ship)
            {
                Data.FillEnum<EntityBehaviorType>("behavior", ref StartingBehavior, false);
                Data.Fill("collision_priority", ref CollisionPriority, false);
                Data.Fill("ai_reinforcement_multiplier", ref AIReinforcementMultiplier, false);
                Data.FillList("tech_upgrades_that_benefit_me", TechUpgradesThatBenefitMe_Strings, false, false);
                Data.FillList("build_sidebar_categories_i_am_part_of", BuildSidebarCategoriesIAmPartOf_Strings, false, false);
                Data.FillList<FleetDesignTemplate>("fleet_design_templates_i_always_grant", FleetDesignTemplateTable.Instance, FleetDesignTemplatesIAlwaysGrant, false, false, null);
                Data.FillEnum<FleetDesignLogic>("fleet_design_logic_i_grant_one_from", ref FleetDesignLogicIGrantOneOf, false);
                Data.Fill<FleetDesignTemplate>("fleet_design_template_i_use_for_drones", FleetDesignTemplateTable.Instance, ref FleetDesignTemplateIUseForDrones, false, null);
                Data.Fill("is_critical_infrastructure", ref IsCriticalInfrastructure, false);
                Data.Fill("is_upgraded_via_fleet_exp", ref IsUpgradedViaFleetEXP, false);
                Data.Fill("grants_stuff_to_be_added_to_player_command_stations", ref GrantsStuffToBeAddedToPlayerCommandStations, false);
                Data.Fill("grants_stuff_to_be_added_to_player_fleets", ref GrantsStuffToBeAddedToPlayerFleets, false);
                Data.Fill("grants_tech", ref GrantsTechs, false);
                // Reset first so a missing value reads as 0, which ComputeBalanceStats_OneTimeOnly
                // then logs.
                EXPToGrantOnDeath = 0;
                Data.Fill("exp_to_grant_on_death", ref EXPToGrantOnDeath, isRequired);
                Data.Fill("metal_to_grant_on_death", ref MetalToGrantOnDeath, false);
                Data.Fill("science_to_grant_on_death", ref ScienceToGrantOnDeath, false);
                Data.Fill("hacking_to_grant_on_death", ref HackingToGrantOnDeath, false);
                Data.Fill("counter_attack_budget_override_multiplier", ref CounterAttackBudgetOverrideMultiplier, false);
                Data.Fill("absolute_max_cap_when_in_fleets", ref AbsoluteMaxCapWhenInFleets, false);
                Data.Fill("is_disallowed_from_getting_any_ship_cap_bonuses_when_in_fleets", ref IsDisallowedFromGettingAnyShipCapBonusesWhenInFleets, false);
                Data.Fill("display_name_for_sidebar", ref DisplayNameForSidebar, false);
                Data.Fill("reverts_to_neutral_on_death_if_permadeath_setting_is_false", ref RevertsToNeutralOnDeathIfPermadeathSettingIsFalse, false);
                Data.Fill("blocks_enemy_claim_flows", ref BlocksEnemyClaimFlows, false);
                Data.Fill("draw_in_galaxy_view", ref DrawInGalaxyView, false);
                attributeName = "shield_size_scale";
                // The radius is recomputed only when the attribute is present or this is a full
                // record, so a partial record without it keeps the earlier radius.
                if (Data.HasAttribute(attributeName) || isRequired)
                {
                    FInt shieldSizeScale = FInt.Zero;
                    Data.Fill(attributeName, ref shieldSizeScale, false);
                    BaseShieldRadius = (shieldSizeScale * ExternalConstants.Instance.DistanceScale_ShieldRadius).IntValue;
                }
                Data.FillEnum<FleetMembershipStyle>("fleet_membership", ref this.FleetMembershipStyle, false);
                Data.Fill("provides_ai_warp_entry_point", ref ProvidesAIWarpEntryPoint, false);
                Data.FillEnum<PlayerTargetType>("target_type_for_player", ref TargetTypeForPlayer, false);
                Data.Fill<Balance_PriorityAsAITarget>("priority_as_ai_target", Balance_PriorityAsAITargetTable.Instance, ref PriorityAsAITarget, isRequired, null);
                Data.Fill<Balance_PriorityAsFRDTarget>("priority_as_frd_target", Balance_PriorityAsFRDTargetTable.Instance, ref PriorityAsFRDTarget, isRequired, null);
                Data.Fill<Balance_PriorityToProtect>("priority_to_protect", Balance_PriorityToProtectTable.Instance, ref PriorityToProtect, isRequired, null);
                Data.Fill("aip_on_death_when_none_left", ref AIPOnDeathWhenNoneLeft, false);
                Data.Fill("cannot_be_stacked", ref CannotBeStacked, false);
                Data.Fill("trigger_civil_war_on_death_when_none_left", ref TriggerCivilWarWhenNoneLeft, false);
                Data.Fill("aip_on_death", ref AIPOnDeath, false);
                Data.Fill("galaxy_wide_cap_for_players_constructing", ref GalaxyWideCapForPlayersConstructing, false);
                Data.Fill("can_reclaim_planet", ref CanReclaimPlanet, false);
                Data.Fill("is_warp_beacon", ref IsWarpBeacon, false);
                Data.Fill("destroys_self_until_not_over_ship_cap_if_planetary_command", ref DestroysSelfUntilNotOverShipCapIfPlanetaryCommand, false);
                Data.Fill("regenerates_dying_ships_at_this_health_cost_ratio", ref RegeneratesDyingShipsAtThisHealthCostRatio, false);
                Data.Fill("health_change_per_damage_dealt", ref HealthChangePerDamageDealt, false);
                Data.FillList<HackingType>("eligible_for_hacks", HackingTypeTable.Instance, EligibleForHacks, false, isRequired, null);
                Data.Fill("adds_black_hole_effect_for_entities_with_engine_gx_less_than", ref AddsBlackHoleEffectForEntitiesWithEngine_gxLessThan, false);
                Data.Fill("sends_wave_after_being_alerted_for_x_seconds", ref SendsWaveAfterBeingAlertedForXSeconds, false);
                Data.Fill("delay_before_sending_another_alert_wave", ref DelayBeforeSendingAnotherAlertWave, false);
                Data.Fill("alert_wave_size_multiplier", ref AlertWaveSizeMultiplier, false);
                Data.Fill("frees_guards_when_local_force_ratio_is_worse_than", ref FreesGuardsWhenLocalForceRatioIsWorseThan, false);
                Data.Fill("number_of_hops_out_to_free_guards", ref NumberOfHopsOutToFreeGuards, false);
                Data.Fill("applies_this_many_scales_worth_of_cloaking_to_all_friendly_units", ref AppliesThisManyScalesWorthOfCloakingToAllFriendlyUnits, false);
                Data.Fill("commandstation_addedtocommandstation_multiplier", ref CommandStation_AddedToCommandStation_Multiplier, false);
                Data.Fill<GameEntityTypeData>("spawns_on_death", GameEntityTypeDataTable.Instance, ref SpawnsOnDeath, false, null);
                Data.Fill("count_to_spawn_on_death", ref CountToSpawnOnDeath, false);
                Data.Fill("shows_on_galaxy_map_for_explored_planets", ref ShowsOnGalaxyMapForExploredPlanets, false);
                Data.Fill("max_count_per_npc_faction_before_stack", ref MaxCountPerNPCFactionBeforeStack, false);
                Data.Fill("test_spawn_for_player", ref TestSpawnForPlayer, false);
                Data.Fill("test_spawn_for_ai", ref TestSpawnForAI, false);
                WatchPlanetsAtXHops = 0;
                Data.Fill("watch_planets_at_X_hops", ref WatchPlanetsAtXHops, false);
                // Cleared before reading, so tags from an earlier record are not kept alongside
                // the ones read here.
                Tags.Clear();
                Data.FillList("tags", Tags, false, false);
                Data.FillEnum<EntityBehaviorType>("drone_starting_behavior_type", ref DroneStartingBehaviorType, false);
                Data.Fill("always_deploy_drones", ref AlwaysDeployDrones, false);
                Data.Fill("skip_export", ref SkipExport, false);
                Data.Fill("is_combatant_despite_no_weapons", ref IsCombatantDespiteNoWeapons, false);
                // The capture settings are reset to their defaults before each read, so a value
                // from an earlier record is not carried into this one.
                CapturableSeedWeight = -1;
                Data.Fill("capturable_seed_weight", ref CapturableSeedWeight, false);
                CapturableMaxPerGalaxy = -1;
                Data.Fill("capturable_max_per_galaxy", ref CapturableMaxPerGalaxy, false);
                CapturableCanSeedAtAll = true;
                Data.Fill("capturable_can_seed_at_all", ref CapturableCanSeedAtAll, false);
                Data.Fill("immune_to_swapping_between_fleets", ref ImmuneToSwappingBetweenFleets, false);
                Data.Fill("cannot_actually_be_built", ref CannotActuallyBeBuilt, false);
                Data.Fill("never_leaves_remains", ref NeverLeavesRemains, false);
                Data.Fill("does_not_need_sidebar_icon", ref DoesNotNeedSidebarIcon, false);
                Data.Fill("pushes_enemy_shields", ref PushesEnemyShields, false);
                Data.Fill("metal_to_claim", ref MetalCostToClaim, false);
                Data.Fill("metal_storage", ref MetalStorage, false);
                Data.Fill("aip_to_claim", ref AIPToClaim, false);
                Data.Fill("multiplied_frigate_ship_cap_for_drones", ref MultipliedFrigateShipCapForDrones, false);
                Data.Fill("multiplied_nonfrigate_ship_cap_for_drones", ref MultipliedNonFrigateShipCapForDrones, false);
                Data.Fill("automatically_dies_with_command_station", ref AutomaticallyDiesWithCommandStation, false);
                Data.Fill("does_not_die_with_command_stations_if_not_yet_claimed", ref DoesNotDieWithCommandStationsIfNotYetClaimed, false);
                Data.Fill("self_attritions_X_percent_per_second_if_parent_ship_not_on_planet", ref SelfAttritionsXPercentPerSecondIfParentShipNotOnPlanet, false);
                Data.Fill("always_self_attritions", ref AlwaysSelfAttritions, false);
                Data.Fill("ship_cap_multiplier_strikecraft", ref ShipCapMultiplierStrikeCraft, false);
                Data.Fill("ship_cap_multiplier_turret", ref ShipCapMultiplierTurret, false);
                Data.Fill("ship_cap_multiplier_frigate", ref ShipCapMultiplierFrigate, false);
                Data.Fill("omit_mark_from_display_name", ref OmitMarkFromDisplayName, false);
                Data.Fill("disallow_kiting", ref DisallowKiting, false);
                Data.Fill<Balance_Range>("assist_range", Balance_RangeTable.Instance, ref Base_AssistRange, false, null);
                Data.Fill("allied_speed_multiplier", ref BaseAlliedSpeedMultiplier, false);
                Data.Fill("allied_speed_multiplier_added_per_mark", ref AddedAlliedSpeedMultiplierPerMark, false);
                Data.Fill("allied_attack_multiplier", ref BaseAlliedAttackMultiplier, false);
                Data.Fill("allied_attack_multiplier_added_per_mark", ref AddedAlliedAttackMultiplierPerMark, false);
                Data.Fill("cost_for_ai_to_purchase", ref CostForAIToPurchaseOriginal_DoNotAlter, isRequired);
                Data.Fill("strength_multiplier", ref StrengthMultiplier, false);
                Data.Fill("hull_points", ref BaseHullPointsOriginal_DoNotAlter, isRequired);
                // On full records a missing shield_points is reported through
                // ComplainIfAttributeNotFound, while the read itself passes false as its required
                // flag.
                if (isRequired)
                    Data.ComplainIfAttributeNotFound("shield_points");
                Data.Fill("shield_points", ref BaseShieldPointsOriginal_DoNotAlter, false);
                Data.Fill<Balance_SpeedDirect>("speed", Balance_SpeedDirectTable.Instance, ref Base_Speed, isRequired, null);
                // Falls back to the speed row named "None" when no speed was given, so later code
                // can read Base_Speed.Speed.
                if (Base_Speed == null)
                    Base_Speed = Balance_SpeedDirectTable.Instance.GetRowByName("None", false, null);
                if (isRequired)
                    Data.ComplainIfAttributeNotFound("energy_consumption");
                Data.Fill("energy_consumption", ref EnergyUsageOriginal_DoNotAlter, false);
                Data.Fill("does_not_use_multipliers_from_mark_level", ref DoesNotUseMultipliersFromMarkLevel, false);
                Data.Fill<Balance_MarkLevel>("starting_mark_level", Balance_MarkLevelTable.Instance, ref StartingMarkLevel, isRequired, null);
                if (isRequired)
                    Data.ComplainIfAttributeNotFound("metal_cost");
                Data.Fill("metal_cost", ref MetalCostOriginal_DoNotAlter, false);
                Data.Fill("armor_mm", ref Armor_mm, isRequired);
                // Immobile ships get engine_gx 0 and never read the attribute; only moving ships
                // have it required.
                if (Base_Speed.Speed <= 0)
                    Engine_gx = 0;
                else
                    Data.Fill("engine_gx", ref Engine_gx, isRequired);
                Data.Fill("albedo", ref BaseAlbedo, isRequired);
                Data.Fill("albedo_added_per_mark", ref AlbedoAddedPerMark, false);
                Data.Fill("mass_tx", ref Mass_tX, isRequired);
                Data.Fill("range_multiplier_to_all_weapons", ref RangeMultiplierToAllWeapons, false);
                Data.Fill("damage_multiplier_to_all_weapons", ref DamageMultiplierToAllWeapons, false);
                Data.Fill("multiplier_to_all_costs", ref MultiplierToAllCosts, false);
                Data.Fill("multiplier_to_all_healths", ref MultiplierToAllHealths, false);
                Data.Fill("multiplier_to_all_fleet_caps", ref MultiplierToAllFleetCaps, false);
                Data.Fill("multiplier_to_all_scales", ref MultiplierToAllScales, false);
                Data.Fill("external_invulnerability_unit_tag", ref ExternalInvulnerabilityUnitTag, false);
                Data.Fill("speed_multiplier_first_5_seconds_on_planet", ref SpeedMultiplierFirst5SecondsOnPlanet, false);
                Data.FillEnum<SpecialEntityType>("external_invulnerability_unit_type", ref ExternalInvulnerabilityUnitType, false);
                Data.FillEnum<ExternalInvulnerabilityRegion>("external_invulnerability_region", ref InvulnerabilityRegion, false);
                Data.Fill<GameEntityTypeData>("transform_when_outnumbered", GameEntityTypeDataTable.Instance, ref TransformWhenOutnumbered, false, null);
                Data.Fill<GameEntityTypeData>("transform_when_outnumbering", GameEntityTypeDataTable.Instance, ref TransformWhenOutnumbering, false, null);
                Data.Fill("num_units_to_transform_into", ref CountToTransform, false);
                Data.Fill("destroy_on_load_if_more_than_this_number_on_planet", ref DestroyOnLoadIfMoreThanThisNumberOnPlanet, false);
                Data.Fill("outnumbered_by_X_fleets", ref OutnumberedByXFleets, false);

                #region resource production
                // A full record empties every resource slot so that only the nodes listed here
                // count. A partial record keeps slots it does not mention.
                if (isRequired)
                {
                    for (ResourceType resourceType = ResourceType.None; resourceType < ResourceType.SIZE; resourceType++)
                        BaseResourceProduction[resourceType] = null;
                }
                List<ZenmevelXMLElement> productionNodes = Data.GetChildrenOfType("resource_production");
                ZenmevelXML.CurrentErrorLog_SubRowName = "resource_production";
                for (int i = 0; i < productionNodes.Count; i++)
                {
                    ZenmevelXMLElement productionNode = productionNodes[i];
                    ResourceType resourceType = ResourceType.None;
                    productionNode.FillEnum<ResourceType>("type", ref resourceType, true);
                    // Each node builds a new prep with a default amount of 1. A later node with
                    // the same type replaces the earlier one completely.
                    IncreasingPrep prep = new IncreasingPrep();
                    prep.Value = FInt.One;
                    productionNode.Fill("amount", ref prep.Value, true);
                    productionNode.Fill("increase_per_mark_level", ref prep.AddedPerMark, false);
                    productionNode.Fill("ignore_when_zero_or_negative", ref prep.IgnoreWhenZeroOrNegative, false);
                    BaseResourceProduction[resourceType] = prep;
                }
                ZenmevelXML.CurrentErrorLog_SubRowName = string.Empty;

                if (isRequired)
                {
                    for (ResourceType resourceType = ResourceType.None; resourceType < ResourceType.SIZE; resourceType++)
                        BaseResourceProductionMultipliers[resourceType] = null;
                }
                List<ZenmevelXMLElement> multiplierNodes = Data.GetChildrenOfType("resource_production_multiplier");
                ZenmevelXML.CurrentErrorLog_SubRowName = "resource_production_multiplier";
                for (int i = 0; i < multiplierNodes.Count; i++)
                {
                    ZenmevelXMLElement multiplierNode = multiplierNodes[i];
                    ResourceType resourceType = ResourceType.None;
                    multiplierNode.FillEnum<ResourceType>("type", ref resourceType, true);
                    IncreasingPrep prep = new IncreasingPrep();
                    prep.Value = FInt.One;
                    multiplierNode.Fill("amount", ref prep.Value, true);
                    multiplierNode.Fill("increase_per_mark_level", ref prep.AddedPerMark, false);
                    multiplierNode.Fill("ignore_when_zero_or_negative", ref prep.IgnoreWhenZeroOrNegative, false);
                    BaseResourceProductionMultipliers[resourceType] = prep;
                }
                ZenmevelXML.CurrentErrorLog_SubRowName = string.Empty;
                #endregion

                #region incoming damage modifiers
                // Each incoming_damage_modifier node becomes one DamageModifier. A
                // PersonalShieldOnly modifier goes only into the combined shield list, while
                // AllShields goes into both shield lists.
                List<ZenmevelXMLElement> childNodes = Data.GetChildrenOfType("incoming_damage_modifier");
                ZenmevelXML.CurrentErrorLog_SubRowName = "incoming_damage_modifier";
                for (int i = 0; i < childNodes.Count; i++)
                {
                    DamageModifier modifier = new DamageModifier(childNodes[i], false);
                    switch (modifier.AppliesTo)
                    {
                        case DamageModifierAppliesTo.Everything:
                            IncomingDamageModifiers_Everything.Add(modifier);
                            break;
                        case DamageModifierAppliesTo.HullOnly:
                            IncomingDamageModifiers_HullOnly.Add(modifier);
                            break;
                        case DamageModifierAppliesTo.PersonalShieldOnly:
                            IncomingDamageModifiers_PersonalShieldsAndAllShields.Add(modifier);
                            break;
                        case DamageModifierAppliesTo.AllShields:
                            IncomingDamageModifiers_AllShields.Add(modifier);
                            IncomingDamageModifiers_PersonalShieldsAndAllShields.Add(modifier);
                            break;
                        default:
                            ZenmevelDebugging.ZenmevelDebugLog("Unknown damageModifier.AppliesTo: DamageModifierAppliesTo." + modifier.AppliesTo, Verbosity.ShowAsError);
                            break;
                    }
                    // Added to the full list even when AppliesTo was unknown and only logged.
                    IncomingDamageModifiers_FullList.Add(modifier);
                    if (modifier.BasedOn == DamageModifierBasedOn.AttackDistance)
                        IncomingDamageModifiers_AffectsRange.Add(modifier);
                }
                ZenmevelXML.CurrentErrorLog_SubRowName = string.Empty;
                #endregion

                #region fleet membership
                // For each known template, a FleetItem carrying this type's cap group, weight and
                // min/max is added to that template's category draw bag, weighted by
                // WeightInDrawBags.
                childNodes = Data.GetChildrenOfType("fleet_membership");
                ZenmevelXML.CurrentErrorLog_SubRowName = "fleet_membership";
                for (int i = 0; i < childNodes.Count; i++)
                {
                    ZenmevelXMLElement membershipNode = childNodes[i];
                    string templateName = string.Empty;
                    membershipNode.Fill("name", ref templateName, true);
                    FleetDesignTemplate template = FleetDesignTemplateTable.Instance.GetRowByName(templateName, false, null);
                    if (template == null)
                    {
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Found null FleetDesignTemplate for " + InternalName + ": fleet_membership " + templateName, Verbosity.DoNotShow);
                        continue;
                    }
                    FleetDesignTemplatesIAmPartOf.Add(template);
                    FleetItem item = new FleetItem();
                    item.TypeData = this;
                    membershipNode.FillEnum<FleetItemDrawBagCategory>("ship_cap_group", ref item.Category, true);
                    membershipNode.Fill("weight", ref item.WeightInDrawBags, true);
                    membershipNode.Fill("min", ref item.MinCap, false);
                    membershipNode.Fill("max", ref item.MaxCap, true);
                    ZenmevelRandomDrawBag<FleetItem> drawBag = template.GetCategory(item.Category).DrawBag;
                    drawBag.AddItem(item, item.WeightInDrawBags);
                }
                ZenmevelXML.CurrentErrorLog_SubRowName = string.Empty;
                #endregion

                #region ai ship group membership
                // The weight starts at 1 but is read as required, so the node is expected to
                // supply it.
                childNodes = Data.GetChildrenOfType("ai_ship_group_membership");
                ZenmevelXML.CurrentErrorLog_SubRowName = "ai_ship_group_membership";
                for (int i = 0; i < childNodes.Count; i++)
                {
                    ZenmevelXMLElement groupNode = childNodes[i];
                    string groupName = string.Empty;
                    groupNode.Fill("name", ref groupName, true);
                    AIShipGroup group = AIShipGroupTable.Instance.GetRowByName(groupName, false, null);
                    if (group == null)
                    {
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Found null AIShipGroup for " + InternalName + ": ai_ship_group_membership " + groupName, Verbosity.DoNotShow);
                        continue;
                    }
                    AIShipGroupsIAmPartOf.Add(group);
                    int weight = 1;
                    groupNode.Fill("weight", ref weight, true);
                    group.DrawBag.AddItem(this, weight);
                }
                ZenmevelXML.CurrentErrorLog_SubRowName = string.Empty;
                #endregion
            }
            else if (Category == GameEntityCategory.Shot)
            {
                // Shots read only the beam width here. The shot sound effects are read further
                // down in the sfx section.
                Data.Fill("beam_width_multiplier", ref NonSimBeamWidthMultiplier, false);
            }

            // Any category left without a starting mark gets row 0 of the mark table, so the
            // clamps and BaseMark lookups have something to index.
            if (StartingMarkLevel == null)
                StartingMarkLevel = Balance_MarkLevelTable.Instance.Rows[0];

            string defaultDeathSound = string.Empty;
            string defaultTakesDamageSound = string.Empty;
            if (Category == GameEntityCategory.Ship)
            {
                defaultDeathSound = "EnemyDeath_Small1";
                defaultTakesDamageSound = "EnemyHit_DullThud1";
            }
            Data.Fill("size_scale", ref BaseSizeScaleOriginal_DoNotAlter, isRequired);
            Data.Fill("visuals_scale_multiplier", ref BaseVisualsScaleMultiplierOriginal_DoNotAlter, false);
            Data.Fill("immune_to_all_damage", ref ImmuneToAllDamage, false);
            Data.Fill("immune_to_all_damage_for_seconds_after_creation", ref ImmuneToAllDamageForSecondsAfterCreation, false);
            Data.Fill("not_eligible_to_join_hunter_fleet", ref NotEligibleToJoinHunterFleet, false);
            Data.Fill("should_never_be_captured_by_another_faction", ref ShouldNeverBeCapturedByAnotherFaction, false);
            Data.Fill("supercharges_min_speed_of_rest_of_player_fleet", ref SuperchargesMinSpeedOfRestOfPlayerFleet, false);
            Data.FillList("sounds_on_takes_damage", TakesDamageSounds, false, isRequired);
            // The default is added only when the list is empty after reading, and only ships have
            // a non-empty default.
            if (TakesDamageSounds.Count <= 0 && defaultTakesDamageSound.Length > 0)
                TakesDamageSounds.Add(defaultTakesDamageSound);
            Data.FillList("sounds_on_death", OnDeathSounds, false, isRequired);
            if (OnDeathSounds.Count <= 0 && defaultDeathSound.Length > 0)
                OnDeathSounds.Add(defaultDeathSound);
            Data.Fill("player_wins_if_all_are_destroyed", ref PlayerWinsIfAllAreDestroyed, false);
            Data.Fill("player_loses_if_any_die", ref PlayerLosesIfAnyDie, false);
            // The same attribute fills a different enum depending on category: OtherSpecialType
            // for natural objects and SpecialType for ships.
            if (Category == GameEntityCategory.NaturalObject)
                Data.FillEnum<OtherSpecialEntityType>("special_entity_type", ref OtherSpecialType, false);
            else if (Category == GameEntityCategory.Ship)
                Data.FillEnum<SpecialEntityType>("special_entity_type", ref SpecialType, false);
            Data.Fill("cannot_be_stored_inside_guard_post", ref CannotBeStoredInsideGuardPost, false);
            Data.Fill("is_scrapping_by_player_disallowed", ref IsScrappingByPlayerDisallowed, false);
            Data.Fill("firing_delay_for_transported_ships", ref FiringDelayForTransportedShips, false);
            Data.Fill("is_auto_scrapping_skipped_when_command_station_type_changes", ref IsAutoScrappingSkippedWhenCommandStationTypeChanges, false);
            // A full record starts at the table's max ordinal. max_mark_level can lower it, and a
            // partial record keeps the earlier value unless it names one.
            if (isRequired)
                MaxMarkLevel = Balance_MarkLevelTable.MaxOrdinal;
            Data.Fill("max_mark_level", ref MaxMarkLevel, false);
            if (isRequired)
            {
                // Only a full record allocates ForMark, with one entry per ordinal in the mark
                // table. This replaces any earlier per-mark stats; a partial record reuses the
                // existing array.
                ForMark = new GameEntityTypeData.MarkLevelStats[Balance_MarkLevelTable.OrdinalListLength];
                for (int i = 0; i < ForMark.Length; i++)
                    ForMark[i] = new GameEntityTypeData.MarkLevelStats(this, i);
            }

            #region systems
            // A system node without a name is logged as an error. Its row name is qualified with
            // the entity's InternalName so systems of different entities do not collide.
            List<ZenmevelXMLElement> systemNodes = Data.GetChildrenOfType("system");
            for (int i = 0; i < systemNodes.Count; i++)
            {
                ZenmevelXMLElement systemNode = systemNodes[i];
                string systemName = systemNode.GetString("name", "notfound!");
                if (systemName == "notfound!")
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine("No 'name' tag on system xml entry of entity " + InternalName + ".  Xml as follows:\n" + systemNode.OuterXml, Verbosity.ShowAsError);
                systemName = InternalName + "_" + systemName;
                // A system row that already exists is processed as a partial record, and the
                // previous partial flag is restored afterwards so the rest of this entity's record
                // reads as before.
                EntitySystemTypeData systemType = EntitySystemTypeDataTable.Instance.RowsByName[systemName];
                if (systemType != null)
                {
                    bool wasReadingPartialRecord = ZenmevelXML.ReadingPartialRecord;
                    ZenmevelXML.ReadingPartialRecord = true;
                    EntitySystemTypeDataTable.Instance.NodeProcessor(systemNode, systemType);
                    if (!SystemTypes.Contains(systemType))
                        SystemTypes.Add(systemType);
                    ZenmevelXML.ReadingPartialRecord = wasReadingPartialRecord;
                }
                else
                {
                    // When no row exists yet, GetRowByName is called with true and the result is
                    // processed with the current partial flag. Failure to get a row is logged, and
                    // that system is left out.
                    systemType = EntitySystemTypeDataTable.Instance.GetRowByName(systemName, true, null);
                    if (systemType != null)
                    {
                        EntitySystemTypeDataTable.Instance.NodeProcessor(systemNode, systemType);
                        SystemTypes.Add(systemType);
                    }
                    else
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Failed to create system entry '" + systemName + "' on entity " + InternalName + ".", Verbosity.ShowAsError);
                }
            }
            #endregion

            #region metal flows
            // Unlike resource production, an existing prep for a purpose is reused, so repeated
            // metal_flow nodes or later partial records update its fields in place. Throughput is
            // required only on full records.
            if (isRequired)
            {
                for (MetalFlowPurpose purpose = MetalFlowPurpose.None; purpose < MetalFlowPurpose.SIZE; purpose++)
                    BaseMetalFlows[purpose] = null;
            }
            List<ZenmevelXMLElement> metalFlowNodes = Data.GetChildrenOfType("metal_flow");
            ZenmevelXML.CurrentErrorLog_SubRowName = "metalflow";
            for (int i = 0; i < metalFlowNodes.Count; i++)
            {
                ZenmevelXMLElement flowNode = metalFlowNodes[i];
                MetalFlowPurpose purpose = MetalFlowPurpose.None;
                flowNode.FillEnum<MetalFlowPurpose>("purpose", ref purpose, true);
                if (BaseMetalFlows[purpose] == null)
                    BaseMetalFlows[purpose] = new IncreasingPrep();
                IncreasingPrep prep = BaseMetalFlows[purpose];
                flowNode.Fill("throughput", ref prep.Value, isRequired);
                flowNode.Fill("increase_per_mark_level", ref prep.AddedPerMark, false);
                flowNode.Fill("ignore_when_zero_or_negative", ref prep.IgnoreWhenZeroOrNegative, false);
                flowNode.Fill("range", ref prep.Range, false);
            }
            ZenmevelXML.CurrentErrorLog_SubRowName = string.Empty;
            #endregion

            #region icons
            // textValue and typeName are reused scratch strings for icons, voice group and
            // external logic.
            string textValue = string.Empty;
            string typeName = string.Empty;
            bool isShip = Category == GameEntityCategory.Ship;
            if (isShip)
            {
                attributeName = "icon_name";
                if (Data.HasAttribute(attributeName))
                {
                    ZenmevelSprite sprite = ZenmevelSprite.ReadSprite(attributeName, Data, InternalName, isRequired);
                    if (sprite != null)
                        SpriteIcon = sprite;
                    sprite = ZenmevelSprite.ReadSprite(attributeName, "_Border", Data, InternalName, isRequired);
                    if (sprite != null)
                        SpriteIconBorder = sprite;
                    Data.Fill(attributeName, ref textValue, false);
                    // Only the part after the last '/' is kept for the GUI bundle paths. For
                    // example, "ships/frigate_a" becomes "frigate_a", which is then formatted into
                    // the white and border path patterns.
                    int lastSlash = textValue.LastIndexOf("/");
                    if (lastSlash >= 0)
                        textValue = textValue.Substring(lastSlash + 1);
                    GUISprite_Icon = ZenmevelAssetBundleManager.LoadUnitySpriteFromBundle(ExternalConstants.Instance.ship_icons_bundle, string.Format(ExternalConstants.Instance.ship_icons_path_white, textValue));
                    GUISprite_IconBorder = ZenmevelAssetBundleManager.LoadUnitySpriteFromBundle(ExternalConstants.Instance.ship_icons_bundle, string.Format(ExternalConstants.Instance.ship_icons_path_border, textValue));
                }
                attributeName = "icon_overlay";
                if (Data.HasAttribute(attributeName))
                {
                    ZenmevelSprite sprite = ZenmevelSprite.ReadSprite(attributeName, Data, InternalName, isRequired);
                    if (sprite != null)
                        SpriteIconOverlay = sprite;
                    Data.Fill(attributeName, ref textValue, false);
                    int lastSlash = textValue.LastIndexOf("/");
                    if (lastSlash >= 0)
                        textValue = textValue.Substring(lastSlash + 1);
                    GUISprite_IconOverlay = ZenmevelAssetBundleManager.LoadUnitySpriteFromBundle(ExternalConstants.Instance.ship_icons_bundle, string.Format(ExternalConstants.Instance.ship_icons_path_overlay, textValue));
                }
                attributeName = "icon_overlay_galaxy_map";
                if (Data.HasAttribute(attributeName))
                {
                    ZenmevelSprite sprite = ZenmevelSprite.ReadSprite(attributeName, Data, InternalName, isRequired);
                    if (sprite != null)
                        SpriteIconOverlayGalaxyMap = sprite;
                }
            }
            #endregion

            #region gimbal
            // Each gimbal value is assigned only when its attribute is present, so a partial
            // record keeps the earlier values and defaults.
            attributeName = "skip_drawing_gimbal";
            if (Data.HasAttribute(attributeName))
                Data.Fill(attributeName, ref SkipsDrawingGimbal, false);
            attributeName = "skip_drawing_ship_cap";
            if (Data.HasAttribute(attributeName))
                Data.Fill(attributeName, ref SkipsDrawingShipCap, false);
            string nameTextColorHex = string.Empty;
            attributeName = "gimbal_name_text_color";
            if (Data.HasAttribute(attributeName))
                Data.Fill(attributeName, ref nameTextColorHex, false);
            // An empty hex string leaves the current colour, so the class default survives when
            // nothing is given.
            if (nameTextColorHex != null && nameTextColorHex.Length > 0)
                NameTextColor = ColorMath.HexToColor(nameTextColorHex);
            string nameTextColorAltHex = string.Empty;
            attributeName = "gimbal_name_text_color_alt_for_hover";
            if (Data.HasAttribute(attributeName))
                Data.Fill(attributeName, ref nameTextColorAltHex, false);
            if (nameTextColorAltHex != null && nameTextColorAltHex.Length > 0)
                NameTextColorAltForHover = ColorMath.HexToColor(nameTextColorAltHex);
            attributeName = "gimbal_name_text_size";
            if (Data.HasAttribute(attributeName))
                Data.Fill(attributeName, ref NameTextSize, false);
            attributeName = "gimbal_name";
            if (Data.HasAttribute(attributeName))
                Data.Fill(attributeName, ref GimbalName, false);
            else if (GimbalName == null || GimbalName.Length <= 0)
                GimbalName = GetDisplayName();
            attributeName = "gimbal_name_extra_offset_y";
            if (Data.HasAttribute(attributeName))
                Data.Fill(attributeName, ref GimbalNameExtraTextOffsetY, false);
            attributeName = "gimbal_icon_size_multiplier";
            if (Data.HasAttribute(attributeName))
                Data.Fill(attributeName, ref GimbalIconSizeMultiplier, false);
            #endregion

            #region visuals
            // Every faction slot gets an entry tied to this type. Shared bundle and path strings
            // overwrite only when non-empty. Each side_specific_visual node then overrides the
            // bundle and path for its one faction.
            attributeName = "visuals";
            if (Data.HasAttribute(attributeName) || isRequired)
            {
                string visualsBundle = string.Empty;
                Data.Fill("visuals_bundle", ref visualsBundle, false);
                string visualsPath = string.Empty;
                Data.Fill(attributeName, ref visualsPath, false);
                for (FactionType faction = FactionType.NaturalObject; faction < FactionType.SIZE; faction++)
                {
                    if (VisualsByFaction[faction] == null)
                        VisualsByFaction[faction] = new EntityTypeFactionVisualData();
                    EntityTypeFactionVisualData visualData = VisualsByFaction[faction];
                    visualData.TypeData = this;
                    visualData.FactionType = faction;
                    AssignToStringConditionally(ref visualData.CoreVisualsFilename.BundleName, visualsBundle);
                    AssignToStringConditionally(ref visualData.CoreVisualsFilename.PathInBundle, visualsPath);
                }
                List<ZenmevelXMLElement> sideSpecificNodes = Data.GetChildrenOfType("side_specific_visual");
                for (int i = 0; i < sideSpecificNodes.Count; i++)
                {
                    ZenmevelXMLElement sideNode = sideSpecificNodes[i];
                    FactionType sideType = FactionType.NaturalObject;
                    sideNode.FillEnum<FactionType>("side_type", ref sideType, false);
                    EntityTypeFactionVisualData visualData = VisualsByFaction[sideType];
                    string sideVisualsPath = string.Empty;
                    sideNode.Fill("visuals", ref sideVisualsPath, false);
                    string sideVisualsBundle = string.Empty;
                    sideNode.Fill("visuals_bundle", ref sideVisualsBundle, false);
                    string formation = string.Empty;
                    sideNode.Fill("formation", ref formation, false);
                    AssignToStringConditionally(ref visualData.CoreVisualsFilename.BundleName, sideVisualsBundle);
                    AssignToStringConditionally(ref visualData.CoreVisualsFilename.PathInBundle, sideVisualsPath);
                }
            }
            // The effect lifetimes keep their 5-second defaults unless the record overrides them.
            Data.Fill("effects_death_ttl", ref VisualEffectTTL_Death, false);
            Data.Fill("effects_aoe_on_death_ttl", ref VisualEffectTTL_AOEOnDeath, false);
            Data.Fill("effects_aoe_ttl", ref VisualEffectTTL_AOE, false);
            Data.Fill("y_offset_of_icon", ref YOffsetOfIcon, false);
            Data.Fill("y_offset_of_ship_in_visual_space", ref YOffsetOfShipInVisualSpace, false);
            Data.Fill("y_offset_of_ship_emission_and_hit_point", ref YOffsetOfShipEmissionAndHitPoint, false);
            Data.Fill("rotation_x_of_ship", ref RotationXOfShip, false);
            Data.Fill("rotation_z_of_ship", ref RotationZOfShip, false);
            Data.Fill("uses_large_health_bar", ref UsesLargeHealthBar, false);
            Data.Fill("visual_squad_rotation_speed", ref VisualSquadRotationSpeed, false);
            Data.Fill("is_strikecraft", ref IsStrikecraft, false);
            Data.Fill("is_turret", ref IsTurret, false);
            #endregion

            #region sfx
            // Shot sounds are required only on full records. Both ship explosion sounds are read
            // as required on every ship record, partial ones included.
            switch (Category)
            {
                case GameEntityCategory.Shot:
                    {
                        string sfxName = string.Empty;
                        Data.Fill("shot_fired_sfx", ref sfxName, isRequired);
                        if (sfxName != null && sfxName.Length > 0)
                            SFX_ShotFired = ZenmevelSFXItemBase.GetByName(sfxName, true);
                        sfxName = string.Empty;
                        Data.Fill("shot_hitting_sfx", ref sfxName, isRequired);
                        if (sfxName != null && sfxName.Length > 0)
                            SFX_ShotHitting = ZenmevelSFXItemBase.GetByName(sfxName, true);
                    }
                    break;
                case GameEntityCategory.Ship:
                    {
                        string sfxName = string.Empty;
                        Data.Fill("ship_or_structure_explosion_sfx", ref sfxName, true);
                        if (sfxName != null && sfxName.Length > 0)
                            SFX_ShipOrStructure_Explosion = ZenmevelSFXItemBase.GetByName(sfxName, true);
                        sfxName = string.Empty;
                        Data.Fill("ship_or_structure_explosion_if_on_other_planet_sfx", ref sfxName, true);
                        if (sfxName != null && sfxName.Length > 0)
                            SFX_ShipOrStructure_ExplosionIfOnOtherPlanet = ZenmevelSFXItemBase.GetByName(sfxName, true);
                        Data.Fill("ship_or_structure_explosion_sfx_happens_if_not_mine_and_on_other_planet", ref SFX_ShipOrStructure_Explosion_HappensIfNotMineAndOnOtherPlanet, false);
                        Data.Fill("menu_small_name_and_desc", ref MenuSmallNameAndDesc, false);
                    }
                    break;
            }
            #endregion

            textValue = string.Empty;
            // The voice group is required only for full ship records. An unknown or missing group
            // falls back to "Silent" at the end of NodeProcessor.
            Data.Fill("voice_group", ref textValue, isShip && isRequired);
            if (textValue != null && textValue.Length > 0)
                VoiceGroup = ShipVoiceGroupTable.Instance.GetRowByName(textValue, false, null);

            #region external logic
            textValue = string.Empty;
            Data.Fill("description_appender_dll", ref textValue, false);
            typeName = string.Empty;
            Data.Fill("description_appender_type", ref typeName, false);
            if (textValue != null && textValue.Length > 0)
                DescriptionAppender = ZenmevelExternalTypeManager.LoadType<IGameEntityDescriptionAppender>(textValue, string.Empty, typeName);
            textValue = string.Empty;
            Data.Fill("per_second_custom_logic_dll", ref textValue, false);
            typeName = string.Empty;
            Data.Fill("per_second_custom_logic_type", ref typeName, false);
            if (textValue != null && textValue.Length > 0)
                SpecialPerSecondLogic = ZenmevelExternalTypeManager.LoadType<IGameEntityPerSecondSpecialLogic>(textValue, string.Empty, typeName);
            #endregion

            // Registration happens only for full records that were not copied via deprecation, so
            // re-reading a row as partial does not add it to the by-type lists a second time.
            if (SpecialType != SpecialEntityType.None && isRequired && !WasCopiedViaDeprecation)
                GameEntityTypeDataTable.Instance.RowsBySpecialType[SpecialType].Add(this);
            if (OtherSpecialType != OtherSpecialEntityType.None && isRequired && !WasCopiedViaDeprecation)
                GameEntityTypeDataTable.Instance.RowsByOtherSpecialType[OtherSpecialType].Add(this);

            #region effects
            // For each of the three effect groups, the bundle defaults to "aiw2_effects" unless
            // its own _bundle attribute overrides it. A group is created only when a non-empty
            // path was read.
            string effectPath;
            string effectBundle;
            attributeName = "effects_death";
            if (Data.HasAttribute(attributeName) || isRequired)
            {
                effectPath = string.Empty;
                effectBundle = "aiw2_effects";
                Data.Fill(attributeName, ref effectPath, false);
                Data.Fill("effects_death_bundle", ref effectBundle, false);
                if (effectPath.Length > 0)
                    SpecialEffectGroup_Death = Engine_AIW2.Instance.PresentationLayer.GetOrCreateSpecialEffectGroup(new ZenmevelAssetBundlePath(effectBundle, effectPath));
            }
            attributeName = "effects_aoe_on_death";
            if (Data.HasAttribute(attributeName) || isRequired)
            {
                effectPath = string.Empty;
                effectBundle = "aiw2_effects";
                Data.Fill(attributeName, ref effectPath, false);
                Data.Fill("effects_aoe_on_death_bundle", ref effectBundle, false);
                if (effectPath.Length > 0)
                    SpecialEffectGroup_AOEOnDeath = Engine_AIW2.Instance.PresentationLayer.GetOrCreateSpecialEffectGroup(new ZenmevelAssetBundlePath(effectBundle, effectPath));
            }
            attributeName = "effects_aoe";
            if (Data.HasAttribute(attributeName) || isRequired)
            {
                effectPath = string.Empty;
                effectBundle = "aiw2_effects";
                Data.Fill(attributeName, ref effectPath, false);
                Data.Fill("effects_aoe_bundle", ref effectBundle, false);
                if (effectPath.Length > 0)
                    SpecialEffectGroup_AOE = Engine_AIW2.Instance.PresentationLayer.GetOrCreateSpecialEffectGroup(new ZenmevelAssetBundlePath(effectBundle, effectPath));
            }

            // Mobility here mirrors IsMobile, which ComputeBalanceStats_OneTimeOnly computes
            // later. It picks the ship or structure death material defaults.
            bool isMobileShip = Category == GameEntityCategory.Ship && Base_Speed != null && Base_Speed.Speed > 0;

            // Ships start from a default non-last material path, and the attribute can replace it.
            // Non-ships have an empty default and load a material only when the record names one.
            effectBundle = "aiw2_effects";
            if (Category == GameEntityCategory.Ship)
                effectPath = isMobileShip ? "assets/effects/deathmaterials/deatheffect_ship_nonlast.mat" : "assets/effects/deathmaterials/deatheffect_structure_nonlast.mat";
            else
                effectPath = string.Empty;
            attributeName = "burning_and_dying_nonlast_material";
            if (Data.HasAttribute(attributeName) || isRequired)
            {
                Data.Fill(attributeName, ref effectPath, false);
                Data.Fill("burning_and_dying_nonlast_material_bundle", ref effectBundle, false);
            }
            if (effectPath.Length > 0)
                ShipNonLastDeathMaterial = ZenmevelAssetBundleManager.LoadMaterialFromBundle(new ZenmevelAssetBundlePath(effectBundle, effectPath));

            effectBundle = "aiw2_effects";
            if (Category == GameEntityCategory.Ship)
                effectPath = isMobileShip ? "assets/effects/deathmaterials/deatheffect_ship_last.mat" : "assets/effects/deathmaterials/deatheffect_structure_last.mat";
            else
                effectPath = string.Empty;
            attributeName = "burning_and_dying_last_material";
            if (Data.HasAttribute(attributeName) || isRequired)
            {
                Data.Fill(attributeName, ref effectPath, false);
                Data.Fill("burning_and_dying_last_material_bundle", ref effectBundle, false);
            }
            if (effectPath.Length > 0)
                ShipLastDeathMaterial = ZenmevelAssetBundleManager.LoadMaterialFromBundle(new ZenmevelAssetBundlePath(effectBundle, effectPath));
            #endregion

            // Runs last so that any type, whatever its category, ends with a voice group whenever
            // the table has one named "Silent".
            if (VoiceGroup == null)
                VoiceGroup = ShipVoiceGroupTable.Instance.GetRowByName("Silent", false, null);
        }
        #endregion

        #region rollups and tags
        /// <summary>
        /// Rebuilds RollupList and RollupLookup from scratch and keeps the table's RowsByRollup in
        /// step in both directions. A matching rollup adds this type when missing, and a non-match
        /// removes it when present, so repeated calls never duplicate entries.
        /// </summary>
        public void ComputeMatchingRollups()
        {
            RollupList.Clear();
            for (EntityRollupType rollup = EntityRollupType.KingUnitsOnly; rollup < EntityRollupType.SIZE; rollup++)
            {
                if (EntityRollupTypeExtensionMethods.Matches(rollup, this))
                {
                    RollupList.Add(rollup);
                    RollupLookup[rollup] = true;
                    if (!GameEntityTypeDataTable.Instance.RowsByRollup[rollup].Contains(this))
                        GameEntityTypeDataTable.Instance.RowsByRollup[rollup].Add(this);
                }
                else
                {
                    RollupLookup[rollup] = false;
                    if (GameEntityTypeDataTable.Instance.RowsByRollup[rollup].Contains(this))
                        GameEntityTypeDataTable.Instance.RowsByRollup[rollup].Remove(this);
                }
            }
        }

        /// <summary>
        /// A linear scan using ZenmevelStrings.Equals. An empty tag list always returns false.
        /// </summary>
        public bool GetHasTag(string Tag)
        {
            for (int i = 0; i < Tags.Count; i++)
            {
                if (ZenmevelStrings.Equals(Tags[i], Tag))
                    return true;
            }
            return false;
        }
        #endregion

        #region balance: probably not, but I need generic, for this entity type, always

        #region balance: mark primary stuff

        #region aiw1 ship stats
        /// <summary>
        /// This code is, for historical reasons, called ShipStats, but it's really more like "test my stats string"
        /// </summary>
        public void WriteBalanceStatsToBuffer( bool WriteHeaderInstead, ZenmevelCharacterBuffer referenceDataBufferCSV, ZenmevelCharacterBuffer referenceDataBufferXMLOrNull )
        {
            //If we are writing the header line, we write text; otherwise, we write balance data.
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "Title" );
            else
                referenceDataBufferCSV.Add( "\n" ).Add( "AI War 2:" ).Add( DisplayName.Replace( ",", " | " ) );
            // Each column writes either a header label or this row's value, in the same order in
            // both modes, so the header and data lines line up. Commas in DisplayName become " | "
            // so the name cannot split into extra CSV columns.
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[name]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( DisplayName.Replace( ",", " | " ) );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "Free Text" );
            else
                referenceDataBufferCSV.Add( "," ).Add( "\"" ).Add( Description ).Add( "\"" );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "Strength" );
            else
                referenceDataBufferCSV.Add( "," ).Add( BaseMark.StrengthPerSquad );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "OriginalStrength" );
            else
                referenceDataBufferCSV.Add( "," ).Add( BaseMark.StrengthPerSquad_Original_DoesNotIncreaseWithMarkLevel );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[hull]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( BaseHullPointsAfterMultipliers );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[shields]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( BaseShieldPointsAfterMultipliers );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[metal]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( MetalCost );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[speed]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( Base_Speed.Speed );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[albedo]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( BaseAlbedo.ToString() );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[mass]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( Mass_tX.ToString() );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[energy]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( EnergyUsage );

            // Weapon columns come from the main offensive weapon at the starting mark. The
            // null-conditional reads write 0 or an empty DPS text when the type has no such
            // weapon.
            EntitySystemTypeData ComputedMainOffensiveWeaponSystem = ForMark[StartingMarkLevel.Ordinal].Computed_MainOffensiveWeaponSystemTypeData;
            var ComputedMainOffensiveWeaponData = ComputedMainOffensiveWeaponSystem?.ForMark[StartingMarkLevel.Ordinal] ?? null;
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[damage]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( ComputedMainOffensiveWeaponData?.BaseDamagePerShot ?? 0);
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[salvotime]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( ComputedMainOffensiveWeaponData?.SecondsPerSalvo ?? 0 );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[dps]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( ComputedMainOffensiveWeaponData?.BaseDPS.ReadableString ?? "" );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[range]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( ComputedMainOffensiveWeaponData?.BaseRange ?? 0);
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[shotspersalvo]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( ComputedMainOffensiveWeaponSystem?.ShotsPerSalvo ?? 0 );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[engine]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( Engine_gx );
            if ( WriteHeaderInstead )
                referenceDataBufferCSV.Add( "," ).Add( "AIWar2ShipStats[armor]" );
            else
                referenceDataBufferCSV.Add( "," ).Add( Armor_mm );
        }
        #endregion


        /// <summary>
        /// Simple little method for parseing text and assigning the final string to the existing value
        /// </summary>
        private static void AssignToStringConditionally(ref string FinalString, string ValueFromText)
        {
            // A null or empty input leaves the target unchanged, which lets a per-faction node
            // override only the parts it supplies.
            if (ValueFromText != null && ValueFromText.Length > 0)
                FinalString = ValueFromText;
        }
        #endregion
        #endregion
        #region original design balance stats
        /// <summary>
        /// Applied in Recalculate_PostSystemRecalculate only when above 0. At the default of 0,
        /// strength is left unscaled.
        /// </summary>
        private FInt StrengthMultiplier = FInt.Zero;
        #endregion

        /// <summary>
        /// -1 marks "not set". NodeProcessor restores these three defaults for ships before
        /// reading, so a value from an earlier record does not linger.
        /// </summary>
        public int CapturableSeedWeight = -1;
        public int CapturableMaxPerGalaxy = -1;
        public bool CapturableCanSeedAtAll = true;

        public bool ImmuneToSwappingBetweenFleets = false;
        public bool CannotActuallyBeBuilt = false;

        public bool NeverLeavesRemains;

        public readonly List<string> Tags = new List<string>();
        public EntityBehaviorType DroneStartingBehaviorType = EntityBehaviorType.Guard_FleetShip;
        public bool AlwaysSelfAttritions = false;

        /// <summary>
        /// Computed in ComputeBalanceStats_OneTimeOnly from weapon systems and the
        /// despite-no-weapons flag.
        /// </summary>
        public bool IsCombatant = false;
        public bool IsCombatantDespiteNoWeapons = false;
        public bool SkipExport = false;
        #region non-sim computed values
        /// <summary>
        /// CannotBeStacked, IsMobile and TurnsOffWhenFactionMetalIsZero are derived in
        /// ComputeBalanceStats_OneTimeOnly, apart from cannot_be_stacked also being readable from
        /// XML.
        /// </summary>
        public bool CannotBeStacked = false;
        public bool IsMobile = false;
        public bool TurnsOffWhenFactionMetalIsZero = false;
        #endregion


        #region presentation layer / sfx
        public readonly List<GameEntity_Squad> NonSim_UnitStacking_WorkingSquads = new List<GameEntity_Squad>();
        public readonly List<GameEntity_Squad> NonSim_SelectionWindow_Normal = new List<GameEntity_Squad>();
        public readonly List<GameEntity_Squad> NonSim_SelectionWindow_Remains = new List<GameEntity_Squad>();
        public int NonSim_WorkingCountForTechSidebar = 0;
        public bool HasDoneErrorCheckingForVisualSquad = false;
        public bool SFX_ShipOrStructure_Explosion_HappensIfNotMineAndOnOtherPlanet = false;
        #endregion
        #region non-sim/silver sands
        public string MenuSmallNameAndDesc = string.Empty;
        #endregion

        #region NaturalObject
        public OtherSpecialEntityType OtherSpecialType = OtherSpecialEntityType.None;
        #endregion


        /// <summary>
        /// Totals overwritten by ProcessGameSecondTick after each game second.
        /// </summary>
        public static int NumberRawSquadsCreated = 0;
        public static long NumberSquadsCreatedOrPoolRequested = 0;
        private FInt BaseSizeScaleOriginal_DoNotAlter;
        private FInt BaseSizeScaleAfterMultipliers;

        //this is for visual junk only
        private float BaseVisualsScaleMultiplierOriginal_DoNotAlter;
        /// <summary>
        /// Rebuilt from BaseVisualsScaleMultiplierOriginal_DoNotAlter on each
        /// RecalculateBalanceStats. A value of 0 or below makes MarkLevelStats use 1.
        /// </summary>
        private float BaseVisualsScaleMultiplierAfterMultipliers;
        /// <summary>
        /// Backfilled from DisplayName in InitOnceOnlyEverOrBadThingsHappen when empty.
        /// </summary>
        public string DisplayNameForSidebar;


        public SpecialEntityType SpecialType;
        
        
        private int CostForAIToPurchaseOriginal_DoNotAlter;
        /// <summary>
        /// Reset from the original and scaled by MultiplierToAllCosts in RecalculateBalanceStats.
        /// </summary>
        public int CostForAIToPurchase;


        #region VisualsByFaction/differently based displays

        private int BaseHullPointsOriginal_DoNotAlter;
        private int BaseShieldPointsOriginal_DoNotAlter;
        /// <summary>
        /// The AfterMultipliers values feed per-mark hull and shields and the mark-independent
        /// strength figure.
        /// </summary>
        private int BaseHullPointsAfterMultipliers;
        internal int BaseShieldPointsAfterMultipliers;

        /// <summary>
        /// Set from XML or from the "None" fallback. Its Speed decides IsMobile, engine_gx handling
        /// and per-mark Speed.
        /// </summary>
        private Balance_SpeedDirect Base_Speed;
        private int MetalCostOriginal_DoNotAlter;
        private int EnergyUsageOriginal_DoNotAlter;
        /// <summary>
        /// Both are derived in RecalculateBalanceStats, after the system passes, from their
        /// _DoNotAlter originals.
        /// </summary>
        public int MetalCost;
        public int EnergyUsage;
        public Balance_MarkLevel StartingMarkLevel;


        public int MetalCostToClaim;
        /// <summary>
        /// Any positive storage blocks transport in GetCanBeTransported.
        /// </summary>
        public int MetalStorage;

        public int Armor_mm;
        public int Engine_gx;
        //guessing at what these are for
        internal FInt RangeMultiplierToAllWeapons;
        internal FInt DamageMultiplierToAllWeapons;
        internal FInt MultiplierToAllCosts;
        internal FInt MultiplierToAllHealths;
        public FInt MultiplierToAllFleetCaps;
        internal FInt MultiplierToAllScales;
        private FInt BaseAlbedo;
        /// <summary>
        /// Added once per mark above the first in Recalculate_PreSystemRecalculate.
        /// </summary>
        private FInt AlbedoAddedPerMark;
        public FInt Mass_tX;
        public FInt AIPToClaim;
        public FInt MultipliedFrigateShipCapForDrones;
        public FInt MultipliedNonFrigateShipCapForDrones;
        /// <summary>
        /// The allied speed and attack values each combine a base with a per-mark step, using the
        /// same step count as albedo.
        /// </summary>
        private FInt BaseAlliedSpeedMultiplier;
        private FInt AddedAlliedSpeedMultiplierPerMark;
        
        private FInt BaseAlliedAttackMultiplier;
        private FInt AddedAlliedAttackMultiplierPerMark;

        public ShipVoiceGroup VoiceGroup;

        //specialized logic
        public bool AutomaticallyDiesWithCommandStation;
        public bool DoesNotDieWithCommandStationsIfNotYetClaimed;

        public FInt SelfAttritionsXPercentPerSecondIfParentShipNotOnPlanet;

        /// <summary>
        /// A positive value in any of the three makes GetCanBeTransported return
        /// CannotTransportShipCapMultiplier.
        /// </summary>
        public FInt ShipCapMultiplierStrikeCraft;
        public FInt ShipCapMultiplierTurret;
        public FInt ShipCapMultiplierFrigate;
        public bool OmitMarkFromDisplayName;
        public bool DisallowKiting;
        public int AIPOnDeath;
        public int GalaxyWideCapForPlayersConstructing;
        public int AIPOnDeathWhenNoneLeft;
        public bool TriggerCivilWarWhenNoneLeft;
        /// <summary>
        /// When set, its Range seeds AssistRange for every mark before the mark multiplier.
        /// </summary>
        private Balance_Range Base_AssistRange;
        public int ImmuneToAllDamageForSecondsAfterCreation;
        public string ExternalInvulnerabilityUnitTag;
        public SpecialEntityType ExternalInvulnerabilityUnitType;
        public ExternalInvulnerabilityRegion InvulnerabilityRegion;


        //transforms
        public GameEntityTypeData TransformWhenOutnumbered;
        public GameEntityTypeData TransformWhenOutnumbering;
        public int CountToTransform;

        public FInt SpeedMultiplierFirst5SecondsOnPlanet;

        #endregion

        #region Mark level display info
        /// <summary>
        /// Points at ForMark[StartingMarkLevel.Ordinal] after each RecalculateBalanceStats.
        /// </summary>
        public MarkLevelStats BaseMark;
        #endregion

        public float[] LODDistancesFromVis = null;


        #region Sound
		//with AIW2, we only do this effect either on the unit or on the planet it's on, not both
        public ZenmevelSpecialEffectGroup SpecialEffectGroup_Death;
        public ZenmevelSpecialEffectGroup SpecialEffectGroup_AOEOnDeath;
        public ZenmevelSpecialEffectGroup SpecialEffectGroup_AOE;
        public Material ShipNonLastDeathMaterial;
        public Material ShipLastDeathMaterial;
        public ZenmevelSFXItemBase SFX_ShotFired;
        public ZenmevelSFXItemBase SFX_ShotHitting;
        public ZenmevelSFXItemBase SFX_ShipOrStructure_Explosion;
        public ZenmevelSFXItemBase SFX_ShipOrStructure_ExplosionIfOnOtherPlanet;
        #endregion




        #region sub classes
		/// <summary>
		/// Derived stats for one mark level of one type. RecalculateBalanceStats rebuilds them in
		/// passes: ship/non-ship bits for every type, then either the non-ship placeholder or, for
		/// ships, Recalculate_PreSystemRecalculate and Recalculate_PostSystemRecalculate around the
		/// system passes.
		/// </summary>
		public class MarkLevelStats
		{
            public Balance_MarkLevel MarkLevel;

			public GameEntityTypeData TypeData;
			
            #region non-sim actuals, recalculated on balance load
            public float FinalVisualsScaleMultiplier = -1;
            public int StrengthPerSquad;
            public int StrengthPerSquad_Original_DoesNotIncreaseWithMarkLevel;
            public FInt Albedo;
            public int HullPoints;
            /// <summary>
            /// Integer tenth of HullPoints; for example, 1234 gives 123. Non-ship types get 1.
            /// </summary>
            public int HullPointsTenth;
            public int ShieldPoints;
            public int ShieldRegenPerSecond;
            public int Speed;
            public int AssistRange;
            /// <summary>
            /// Stays -1 when no weapon system is functional at this mark.
            /// </summary>
            public int Computed_BaseLongestWeaponRange;
            public EntitySystemTypeData Computed_MainOffensiveWeaponSystemTypeData;
	

			//extra service stuff
			public FInt AlliedSpeedMultiplier;
			public FInt AlliedAttackMultiplier;

            //math helpers
            public bool HasAnySniperRangedWeapons; //if any weapon has us thinking we have a range over 9000

            //shield stuff
            public int ShieldRadius;
            #endregion

            #region non-sim
            //affected by mark stuff and possibly balance changes
			public float VisualsScaleMultiplier;
			/// <summary>
			/// At least 1, from the size scale times the unit-radius distance constant.
			/// </summary>
			public int Radius;

            //computed non-sim stuff
            public float RadiusForDisplay = -1f;
            /// <summary>
            /// Kept with RadiusForDisplay so distance checks can compare squared lengths without a
            /// square root.
            /// </summary>
            public float RadiusForDisplaySquared = -1f;

            /// <summary>
            /// Both distances default to 99999999, which is left in place when no distance-based
            /// penalty modifier applies.
            /// </summary>
            public int MaxDistanceICanBeFullyDamagedFrom;
            public int MaxDistanceICanBeDamagedAtAllFrom;
            #endregion

            #region ResourceProduction
            public readonly ZenmevelEnumIndexedArray_ResourceType<FInt> ResourceProduction = new ZenmevelEnumIndexedArray_ResourceType<FInt>();
            public readonly ZenmevelEnumIndexedArray_ResourceType<FInt> ResourceProductionMultipliers = new ZenmevelEnumIndexedArray_ResourceType<FInt>();
            #endregion
            #region MetalFlows
            /// <summary>
            /// Each flag is set true in Recalculate_PreSystemRecalculate when its metal-flow
            /// purpose has a prep.
            /// </summary>
            public bool CanAssist_Rebuild = false;
            public bool CanAssist_Claim = false;
            public bool CanAssist_Repair = false;
            public bool CanAssist_Construction = false;

            /// <summary>
            /// Null for purposes without a prep, so callers must check before reading an entry.
            /// </summary>
            public readonly ZenmevelEnumIndexedArray_MetalFlowPurpose<EntityMetalFlowEntry> MetalFlows = new ZenmevelEnumIndexedArray_MetalFlowPurpose<EntityMetalFlowEntry>();
            #endregion


			/// <summary>
			/// Looks up the mark row by ordinal, so Mark must be a valid ordinal of the mark table.
			/// </summary>
			public MarkLevelStats(GameEntityTypeData TypeData, int Mark)
			{
				MarkLevel = Balance_MarkLevelTable.RowsByOrdinal[Mark];
                this.TypeData = TypeData;
			}

            /// <summary>
            /// Non-ship rows get hull values of 1 in place of the real hull computation.
            /// </summary>
            public void RecalculateForNonShip()
            {
                HullPoints = 1;
                HullPointsTenth = 1;
            }
            /// <summary>
            /// Builds the stats that need no system data: assist and shield ranges, hull and
            /// shields with mark and galaxy-setting multipliers, speed, resources, metal flows,
            /// per-mark offsets, and distance limits from range-based damage modifiers. Config
            /// mismatches are logged rather than thrown.
            /// </summary>
            public void Recalculate_PreSystemRecalculate()
            {
                // Steps from the first mark: ordinal 1 gives 0, so only base values apply. Ordinal
                // 3 gives 2, so two per-mark additions are made below.
                int myMarkIndex = MarkLevel.Ordinal - 1; //This index is 0-based, just like all other lists, however the mark level to index system gameEntityType.ForMark() function starts from 1, so plant levels that are 0 can return -1, which is perfect for an index when used with out lists.

                // Without a base assist range this mark keeps its previous AssistRange, which is 0
                // on a fresh object.
                if (TypeData.Base_AssistRange != null)
                    this.AssistRange = TypeData.Base_AssistRange.Range;

                //no mark-level specific changes to shield radius at the moment
                this.ShieldRadius = TypeData.BaseShieldRadius;

                // Types flagged DoesNotUseMultipliersFromMarkLevel keep the same assist and shield
                // radii at every mark.
                if (!TypeData.DoesNotUseMultipliersFromMarkLevel)
                {
                    //apply these based on mark level
                    AssistRange = (AssistRange * MarkLevel.AssistRangeMultiplier).IntValue;
                    ShieldRadius = (this.ShieldRadius * MarkLevel.ShieldRadiusMultiplier).IntValue;
                }

                FInt gameSettingMultiplier = FInt.One;
                // The multiplier comes from a galaxy setting, defaulting to 1. Explicit flags win
                // over SpecialType; command-station types and unlisted types keep 1.
                if ( TypeData.IsStrikecraft )
                {
                    //Strikes:
                    gameSettingMultiplier = AIWar2GalaxySettingTable.GetFauxFIntValueFromSettingByName_DefaultOne_DuringGame( "StrikecraftHullAndShields" );
                }
                else if ( TypeData.IsTurret )
                {
                    //Turret:
                    gameSettingMultiplier = AIWar2GalaxySettingTable.GetFauxFIntValueFromSettingByName_DefaultOne_DuringGame( "TurretGuardPostsHullAndShields" );
                }
                else
                {
                    switch ( TypeData.SpecialType )
                    {
                        //Frigates and guardians:
                        case SpecialEntityType.AIGuardian:
                        case SpecialEntityType.AIDireGuardian:
                        case SpecialEntityType.Frigate:
                        case SpecialEntityType.DroneFrigate:
                        case SpecialEntityType.LargeShipNotStackable:
                        case SpecialEntityType.LargeShipYesStacks:
                            gameSettingMultiplier = AIWar2GalaxySettingTable.GetFauxFIntValueFromSettingByName_DefaultOne_DuringGame( "FrigatesGuardiansHullAndShields" );
                            break;
                        //Strikes:
                        case SpecialEntityType.SmallShipNotStackable:
                        case SpecialEntityType.SmallShipYesStacks:
                        case SpecialEntityType.DroneGeneral:
                            gameSettingMultiplier = AIWar2GalaxySettingTable.GetFauxFIntValueFromSettingByName_DefaultOne_DuringGame( "StrikecraftHullAndShields" );
                            break;
                        //Turret:
                        case SpecialEntityType.GuardPost:
                            gameSettingMultiplier = AIWar2GalaxySettingTable.GetFauxFIntValueFromSettingByName_DefaultOne_DuringGame( "TurretGuardPostsHullAndShields" );
                            break;
                        //Command Stations:
                        case SpecialEntityType.SpecialForcesSecretNinjaHideout:
                        case SpecialEntityType.NormalHumanCommandStation:
                        case SpecialEntityType.FactoryForPlayerMobileFleets:
                        case SpecialEntityType.Deprecated_EnergyCollector:
                            break;
                    }
                }

                // Base hull × the mark's hull multiplier, rounded for display, then × the galaxy
                // setting when it is not 1. For example, 1000 × 1.5 gives 1500 before rounding.
                HullPoints = Engine_AIW2.Instance.RoundForEasyReading((TypeData.BaseHullPointsAfterMultipliers * (TypeData.DoesNotUseMultipliersFromMarkLevel ? FInt.One : MarkLevel.HullPointsMultiplier)).IntValue);
                if ( gameSettingMultiplier != FInt.One ) HullPoints = ( HullPoints * gameSettingMultiplier ).IntValue;
                HullPointsTenth = HullPoints / 10;
                // Shields are computed only when the type has base shields. They use the hull
                // multiplier of the mark, not a separate shield multiplier.
                if (TypeData.BaseShieldPointsAfterMultipliers > 0)
                {
                    ShieldPoints = Engine_AIW2.Instance.RoundForEasyReading((TypeData.BaseShieldPointsAfterMultipliers * (TypeData.DoesNotUseMultipliersFromMarkLevel ? FInt.One : MarkLevel.HullPointsMultiplier)).IntValue);
                    if ( gameSettingMultiplier != FInt.One ) ShieldPoints = ( ShieldPoints * gameSettingMultiplier ).IntValue;
                    //forcefields and personal shields each have their own regeneration time
                    ShieldRegenPerSecond = ((FInt)ShieldPoints / (FInt)(TypeData.BaseShieldRadius > 0 ? ExternalConstants.Instance.TimeToRegenBubbleForcefields : ExternalConstants.Instance.TimeToRegenPersonalShields)).GetNearestIntPreferringHigher();
                    // Regeneration is shield points divided by the forcefield or personal-shield
                    // regen time, rounded up on ties, with a floor of 1. For example, 600 points
                    // over 30 seconds gives 20 per second.
                    if (ShieldRegenPerSecond < 1)
                        ShieldRegenPerSecond = 1;
                }

                // Speed is copied from the base speed row with no mark scaling.
                Speed = TypeData.Base_Speed.Speed;




                #region ResourceProduction
                // Each resource gets its value for this mark from the prep, or zero when the type
                // has no entry.
                for (ResourceType resourceType = ResourceType.None; resourceType < ResourceType.SIZE; resourceType++)
                {
                    IncreasingPrep prep = TypeData.BaseResourceProduction[resourceType];
                    if (prep == null)
                        ResourceProduction[resourceType] = FInt.Zero;
                    else
                        ResourceProduction[resourceType] = prep.GetValueForMark(MarkLevel.Ordinal);
                }
                for (ResourceType resourceType = ResourceType.None; resourceType < ResourceType.SIZE; resourceType++)
                {
                    IncreasingPrep prep = TypeData.BaseResourceProductionMultipliers[resourceType];
                    if (prep == null)
                        ResourceProductionMultipliers[resourceType] = FInt.Zero;
                    else
                        ResourceProductionMultipliers[resourceType] = prep.GetValueForMark(MarkLevel.Ordinal);
                }
                #endregion


                #region MetalFlows
                // A new entry is built for each purpose that has a prep, carrying its range and
                // throughput for this mark. Purposes without a prep get null.
                for (MetalFlowPurpose metalFlowPurpose = MetalFlowPurpose.None; metalFlowPurpose < MetalFlowPurpose.SIZE; metalFlowPurpose++)
                {
                    IncreasingPrep prep = TypeData.BaseMetalFlows[metalFlowPurpose];
                    if (prep == null)
                    {
                        MetalFlows[metalFlowPurpose] = null;
                        continue;
                    }
                    EntityMetalFlowEntry entry = new EntityMetalFlowEntry();
                    entry.EffectiveRange = prep.Range;
                    entry.EffectiveThroughput = prep.GetValueForMark(MarkLevel.Ordinal);
                    this.MetalFlows[metalFlowPurpose] = entry;

                    // Repair, rebuild and construction flows with non-zero throughput need an
                    // assist range, and one without it is logged as an error. Claiming is exempt.
                    switch (metalFlowPurpose)
                    {
                        case MetalFlowPurpose.RepairingHullsOfFriendlies:
                        case MetalFlowPurpose.RepairingShieldsOfFriendlies:
                        case MetalFlowPurpose.RepairingEnginesOfFriendlies:
                        case MetalFlowPurpose.RebuildingRemains:
                        case MetalFlowPurpose.AssistConstruction:
                            if (entry.EffectiveThroughput != 0) //allow planetary stuff to have no range-based abilities (such as GPs and such)
                            {
                                if (AssistRange <= 0)
                                    ZenmevelDebugging.ZenmevelDebugLog(TypeData.InternalName + ": blank assistance range but has metal flow " + metalFlowPurpose, Verbosity.ShowAsError);
                            }
                            break;
                        case MetalFlowPurpose.ClaimingNeutrals: //claiming uses the AIP radius, so we don't want one here
                            break;
                    }

                    // Sets the matching CanAssist flag for each purpose that has a prep, even when
                    // its throughput is zero.
                    switch (metalFlowPurpose)
                    {
                        case MetalFlowPurpose.RebuildingRemains:
                            CanAssist_Rebuild = true;
                            break;
                        case MetalFlowPurpose.RepairingHullsOfFriendlies:
                        case MetalFlowPurpose.RepairingShieldsOfFriendlies:
                        case MetalFlowPurpose.RepairingEnginesOfFriendlies:
                            CanAssist_Repair = true;
                            break;
                        case MetalFlowPurpose.AssistConstruction:
                            CanAssist_Construction = true;
                            break;
                        case MetalFlowPurpose.ClaimingNeutrals:
                            CanAssist_Claim = true;
                            break;
                    }
                }
                #endregion

                // Three configuration checks: a region with neither tag nor type, a tag without a
                // region, and a type without a region. Each is only logged.
                if (TypeData.InvulnerabilityRegion != ExternalInvulnerabilityRegion.None
                    && string.IsNullOrEmpty(TypeData.ExternalInvulnerabilityUnitTag)
                    && TypeData.ExternalInvulnerabilityUnitType == SpecialEntityType.None)
                    ZenmevelDebugging.ZenmevelDebugLog(TypeData.InternalName + ": blank external invulnerability unit and type but defined external invulnerability region " + TypeData.InvulnerabilityRegion, Verbosity.ShowAsError);
                if (!string.IsNullOrEmpty(TypeData.ExternalInvulnerabilityUnitTag)
                    && TypeData.InvulnerabilityRegion == ExternalInvulnerabilityRegion.None)
                    ZenmevelDebugging.ZenmevelDebugLog(TypeData.InternalName + ": defined external invulnerability unit " + TypeData.ExternalInvulnerabilityUnitTag + " but no defined external invulnerability region", Verbosity.ShowAsError);
                if (TypeData.ExternalInvulnerabilityUnitType != SpecialEntityType.None
                    && TypeData.InvulnerabilityRegion == ExternalInvulnerabilityRegion.None)
                    ZenmevelDebugging.ZenmevelDebugLog(TypeData.InternalName + ": defined external invulnerability type " + TypeData.ExternalInvulnerabilityUnitType + " but no defined external invulnerability region", Verbosity.ShowAsError);


                // Example: a base of 1, a step of 0.1 per mark and ordinal 3 give 1 + 0.1 × 2 =
                // 1.2. The first mark gets the base alone.
                AlliedSpeedMultiplier = TypeData.BaseAlliedSpeedMultiplier;
                if (myMarkIndex > 0)
                    AlliedSpeedMultiplier += TypeData.AddedAlliedSpeedMultiplierPerMark * myMarkIndex;
                AlliedAttackMultiplier = TypeData.BaseAlliedAttackMultiplier;
                if (myMarkIndex > 0)
                    AlliedAttackMultiplier += TypeData.AddedAlliedAttackMultiplierPerMark * myMarkIndex;

                Albedo = TypeData.BaseAlbedo;
                if (myMarkIndex > 0)
                    Albedo += TypeData.AlbedoAddedPerMark * myMarkIndex;

                //these are the theoretical max you could possibly hit at via attacks
                MaxDistanceICanBeFullyDamagedFrom = 99999999;
                MaxDistanceICanBeDamagedAtAllFrom = 99999999;
                // Takes the tightest distance thresholds from range-based modifiers that reduce
                // incoming damage.
                for (int i = 0; i < TypeData.IncomingDamageModifiers_AffectsRange.Count; i++)
                {
                    DamageModifier modifier = TypeData.IncomingDamageModifiers_AffectsRange[i];
                    FInt multiplier = modifier.MultiplierForMark[this.MarkLevel.Ordinal];
                    // A modifier at 1 or above is a bonus or neutral. It is noted and skipped, so
                    // it never lowers either distance.
                    if (multiplier >= FInt.One)
                    {
                        ZenmevelDebugging.ZenmevelDebugLog("Just a note: " + TypeData.InternalName + " gives a bonus to incoming damage based on some sort of distance check.  This is kinda fine, but the AI won't adjust its targeting to handle that properly, so it's not really ideal.", Verbosity.DoNotShow);
                        //ignore things that give a bonus?
                        continue;
                    }
                    int atLeastXDistance = modifier.ComparedToInt;
                    // AtLeast thresholds are used as is, GreaterThan thresholds are adjusted by
                    // one, and any other comparison is logged and skipped.
                    switch (modifier.ComparisonType)
                    {
                        case DamageModifierComparisonType.AtLeast:
                            //this is fine
                            break;
                        case DamageModifierComparisonType.GreaterThan:
                            atLeastXDistance--; //subtract 1, since atLeastXDistance gets compared with >=, and we want this to be at least X+1
                            break;
                        default: //other comparison types are not allowed on distance checks, since we don't have ranges that are actually a single value, it's all or nothing.
                            ZenmevelDebugging.ZenmevelDebugLog("Hey, you have set up a distance-based penalty on " + this.TypeData.InternalName + " with a comparison type of " + modifier.ComparisonType + ".  Please don't do that, it will cause the AI to do stupid things and can create targeting paradoxes.", Verbosity.ShowAsError);
                            continue;
                    }

                    // The smallest threshold wins. For example, AtLeast 3000 with a multiplier of
                    // 0.5 sets the fully-damaged distance to 3000 and leaves the damaged-at-all
                    // distance at its default. AtLeast 5000 with a multiplier of 0 would set the
                    // damaged-at-all distance to 5000.
                    if (atLeastXDistance < MaxDistanceICanBeFullyDamagedFrom)
                        MaxDistanceICanBeFullyDamagedFrom = atLeastXDistance;
                    if (multiplier <= FInt.Zero) //the AI doesn't handle multiplications above or below 1, unless they are precisely zero or negative
                    { 
                        if (atLeastXDistance < MaxDistanceICanBeDamagedAtAllFrom)
                            MaxDistanceICanBeDamagedAtAllFrom = atLeastXDistance;
                    }
                }
            }

            /// <summary>
            /// Needs the system passes run first, because it reads each system's ForMark values.
            /// Here the mark ordinal itself indexes the systems' per-mark arrays.
            /// </summary>
            public void Recalculate_PostSystemRecalculate()
            {
                int myMarkIndex = MarkLevel.Ordinal; //no -1, since the MarkLevel slot starts with a dummy entry upon loading from xml (marklevel 0)

                //these get special treatment, in that they are computed on a per-mark-level basis, at the present time
                Computed_BaseLongestWeaponRange = -1;
                // Only weapon systems that are functional at this mark count toward the longest
                // range.
                for (int i = 0; i < TypeData.SystemTypes.Count; i++)
                {
                    EntitySystemTypeData systemType = TypeData.SystemTypes[i];

                    if (systemType.Category != EntitySystemCategory.Weapon)
                        continue;
                    if (!systemType.ForMark[myMarkIndex].IsFunctionalAtThisMarkLevel)
                        continue;
                    if (systemType.ForMark[myMarkIndex].BaseRange > Computed_BaseLongestWeaponRange) Computed_BaseLongestWeaponRange = systemType.ForMark[myMarkIndex].BaseRange;
                }

                // Strength starts from health: 1200 hull and 400 shields give 100 + 20 = 120. The
                // mark-independent figure uses the base values after type multipliers.
                StrengthPerSquad = HullPoints / 12 + ShieldPoints / 20;
                StrengthPerSquad_Original_DoesNotIncreaseWithMarkLevel = TypeData.BaseHullPointsAfterMultipliers / 12 + TypeData.BaseShieldPointsAfterMultipliers / 20;
                HasAnySniperRangedWeapons = false; //start off as false

                #region main offensive weapon
                // The main weapon is the first functional system with positive DPS. A later system
                // replaces it only with strictly higher DPS, so ties keep the earlier one.
                Computed_MainOffensiveWeaponSystemTypeData = null;
                for (int i = 0; i < TypeData.SystemTypes.Count; i++)
                {
                    EntitySystemTypeData systemType = TypeData.SystemTypes[i];
                    if (!systemType.ForMark[myMarkIndex].IsFunctionalAtThisMarkLevel)
                        continue;

                    if (Computed_MainOffensiveWeaponSystemTypeData == null)
                    {
                        if (systemType.ForMark[myMarkIndex].BaseDPS > 0)
                            Computed_MainOffensiveWeaponSystemTypeData = systemType;
                    }
                    else if (Computed_MainOffensiveWeaponSystemTypeData.ForMark[myMarkIndex].BaseDPS < systemType.ForMark[myMarkIndex].BaseDPS)
                        Computed_MainOffensiveWeaponSystemTypeData = systemType;

                    if (systemType.FiresFromAnyRange || systemType.ForMark[myMarkIndex].BaseRange > 999999)
                        HasAnySniperRangedWeapons = true;

                    // DPS of every functional system is added, rounded up on ties. For example,
                    // 120 from health plus 80 DPS gives 200 before the division below.
                    StrengthPerSquad += systemType.ForMark[myMarkIndex].BaseDPS.GetNearestIntPreferringHigher();
                    StrengthPerSquad_Original_DoesNotIncreaseWithMarkLevel += systemType.ForMark[myMarkIndex].OriginalBaseDPS.GetNearestIntPreferringHigher();


                    if (systemType.HasAnyDeathEffectOffenses)
                        TypeData.HasAnyWeaponDeathEffects = true;
                }
                #endregion
                // Dividing by 20 gives the final scale: 200 becomes 10. A positive
                // StrengthMultiplier then scales it, for example 10 × 1.5 gives 15.
                StrengthPerSquad /= 20;
                StrengthPerSquad_Original_DoesNotIncreaseWithMarkLevel /= 20;
                if (TypeData.StrengthMultiplier > FInt.Zero)
                {
                    StrengthPerSquad = (StrengthPerSquad * TypeData.StrengthMultiplier).GetNearestIntPreferringHigher();
                    StrengthPerSquad_Original_DoesNotIncreaseWithMarkLevel = (StrengthPerSquad_Original_DoesNotIncreaseWithMarkLevel * TypeData.StrengthMultiplier).GetNearestIntPreferringHigher();
                }

                // Strength below 1 becomes 1 for both fields, so no squad reports zero strength.
                if (StrengthPerSquad < 1)
                {
                    StrengthPerSquad = 1;
                    StrengthPerSquad_Original_DoesNotIncreaseWithMarkLevel = 1;
                }
            }
			
			/// <summary>
			/// Runs for every category. The visual scale falls back to 1 when 0 or below, and
			/// Radius is kept at least 1. LoneGolem types switch off ship-cap drawing for the whole
			/// type. The display radius divides Radius by the combat visual divisor and is stored
			/// squared as well.
			/// </summary>
			public void Recalculate_ShipAndNonShipBits()
			{
                this.VisualsScaleMultiplier = TypeData.BaseVisualsScaleMultiplierAfterMultipliers;
				if (this.VisualsScaleMultiplier <= 0f)
					this.VisualsScaleMultiplier = 1f;
				this.Radius = Math.Max(1, (TypeData.BaseSizeScaleAfterMultipliers * ExternalConstants.Instance.DistanceScale_UnitRadius).IntValue);

                switch (TypeData.SpecialType)
                {
                    case SpecialEntityType.LoneGolem:
                        //wow this guy is terribly kludgy
                        TypeData.SkipsDrawingShipCap = true;
                        break;
                }
                float radiusForDisplay = this.Radius / ExternalConstants.Instance.CombatVisualScaleDivisor;
                this.RadiusForDisplay = radiusForDisplay;
                this.RadiusForDisplaySquared = radiusForDisplay * radiusForDisplay;
			}
		}
        #endregion
    }
}
