/*
 * Builds damage modifiers from XML rows and scales a damage value when an entity's measured
 * property passes a numeric test; the same file also holds a rollup-indexed array and the rules
 * that sort entity types into rollup categories. The constructor reads the XML attributes, decides
 * whether the test runs on ints or FInts, and precomputes one multiplier per mark level.
 * ApplyIfMeetCriterias calls CalculateDoesMeetCriteria, which first tries values that need only
 * type and mark data (CalculateDoesMeetCriteriaStatic), then falls back to live entity state, and
 * hands the value to CompareWithValues. When the test passes, damage is multiplied by the holder's
 * mark multiplier and, for MultiplesOf rows, by a count from GetMultiplierForResource. Matches
 * answers, from type data alone, whether a type belongs to a given EntityRollupType.
 */
using IxsaTia;

namespace LanriMex
{
    public class DamageModifier : ZenmevelDynamicTableRow
    {
        public bool IsForOutgoingDamage;
        public DamageModifierBasedOn BasedOn;
        public DamageModifierComparisonType ComparisonType;
        /// <summary>
        /// Always read from compared_to. It is the threshold for the FInt comparisons, and it is
        /// also the divisor GetMultiplierForResource uses to count multiples of faction net energy.
        /// </summary>
        public FInt ComparedToFInt;
        /// <summary>
        /// The IntValue of ComparedToFInt, set in the constructor only for the bases that compare
        /// as ints.
        /// </summary>
        public int ComparedToInt;
        public FInt BaseMultiplier; //You must add up the additional multiplier for each mark level and get the full amount every time via MultiplierForMark
        public DamageModifierAppliesTo AppliesTo = DamageModifierAppliesTo.Everything;
        /// <summary>
        /// UsesInt picks the branch of CompareWithValues and is true for every basis except Albedo
        /// and Mass_tX. ComparisonRefersToMyself marks MyTimeAtPlanet and FactionNetEnergy, the two
        /// bases whose value CalculateDoesMeetCriteria reads from OtherEntity, the holder, rather
        /// than from the examined entity.
        /// </summary>
        public bool UsesInt, ComparisonRefersToMyself;
        public FInt AddedMultiplierPerMarkLevel = FInt.Zero;
        /// <summary>
        /// One entry per mark level, sized by Balance_MarkLevelTable.OrdinalListLength.
        /// ApplyIfMeetCriterias indexes it by the holder's CurrentMarkLevel, so that level must
        /// fall inside this length.
        /// </summary>
        public readonly FInt[] MultiplierForMark;
        /// <summary>
        /// True only when comparison_type is MultiplesOf. It makes the apply methods also multiply
        /// by the count returned from GetMultiplierForResource.
        /// </summary>
        public bool NeedsToGetMultiples;

        public DamageModifier(ZenmevelXMLElement Node, bool IsForOutgoingDamage)
        {
            this.IsForOutgoingDamage = IsForOutgoingDamage;

            // based_on and compared_to are filled with the third argument true. The other
            // attributes pass false, and the two checked below are only logged when missing, so
            // parsing goes on either way.
            Node.FillEnum<DamageModifierBasedOn>("based_on", ref BasedOn, true);
            Node.Fill("compared_to", ref ComparedToFInt, true);
            if (!Node.HasAttribute("comparison_type"))
                ZenmevelDebugging.ZenmevelDebugLog("Missing 'comparison_type' on " + Node.OuterXml, Verbosity.DoNotShow);
            Node.FillEnum<DamageModifierComparisonType>("comparison_type", ref ComparisonType, false);
            Node.FillEnum<DamageModifierAppliesTo>("applies_to", ref AppliesTo, false);
            if ( !Node.HasAttribute("multiplier") )
                ZenmevelDebugging.ZenmevelDebugLog("Missing 'multiplier' on " + Node.OuterXml, Verbosity.DoNotShow);
            Node.Fill("multiplier", ref BaseMultiplier, false);
            Node.Fill("added_multiplier_per_mark", ref AddedMultiplierPerMarkLevel, false);

            // Set here, once the comparison type is known, so the apply methods test one bool
            // instead of the enum on each hit.
            if (this.ComparisonType == DamageModifierComparisonType.MultiplesOf)
                this.NeedsToGetMultiples = true;

            // Albedo and Mass_tX keep the FInt threshold because their values are FInts (see
            // CalculateDoesMeetCriteriaStatic). Every other basis compares ints against
            // ComparedToInt, and the two holder-based bases also set ComparisonRefersToMyself.
            switch ( BasedOn )
            {
                case DamageModifierBasedOn.Albedo:
                case DamageModifierBasedOn.Mass_tX:
                    break;
                case DamageModifierBasedOn.MyTimeAtPlanet:
                case DamageModifierBasedOn.FactionNetEnergy:
                    this.ComparisonRefersToMyself = true;
                    this.UsesInt = true;
                    this.ComparedToInt = ComparedToFInt.IntValue;
                    break;
                default:
                    this.UsesInt = true;
                    this.ComparedToInt = ComparedToFInt.IntValue;
                    break;
            }

            // Mark levels 0 and 1 both get BaseMultiplier, and each level above 1 adds
            // AddedMultiplierPerMarkLevel once more. With base 1.5 and added 0.25 the table is
            // 1.5, 1.5, 1.75, 2.0, and so on.
            MultiplierForMark = new FInt[Balance_MarkLevelTable.OrdinalListLength];
            for ( int markLevel = 0; markLevel < MultiplierForMark.Length; markLevel++ )
            {
                int markLevelReduced = ( markLevel > 0 ? markLevel - 1 : markLevel );
                MultiplierForMark[markLevel] = BaseMultiplier 
                    + (markLevelReduced * AddedMultiplierPerMarkLevel);
            }
        }

        /// <summary>
        /// Returns Damage unchanged when it is zero, when there is no holder, or when the examined
        /// entity fails the test. The examined entity is passed first, so inside
        /// CalculateDoesMeetCriteria it is Entity and the holder is OtherEntity.
        /// </summary>
        public FInt ApplyIfMeetCriterias( GameEntity_Squad EntityHoldingModifier, GameEntity_Squad EntityExamined, FInt Damage)
        {
            if ( Damage == FInt.Zero || EntityHoldingModifier == null )
                return Damage;
            if ( !CalculateDoesMeetCriteria( EntityExamined, EntityHoldingModifier ) )
                return Damage;

            // For non-MultiplesOf rows the count stays 1, so only the mark multiplier applies.
            int numberOfMultiples = 1;
            if ( NeedsToGetMultiples ) //Only in the case of factions does each multiple get it
                numberOfMultiples = GetMultiplierForResource( EntityHoldingModifier );

            // The mark multiplier and the count are multiplied together before Damage is scaled.
            // With Damage 100, mark multiplier 1.5 and count 3, the result is 450.
            Damage *= MultiplierForMark[EntityHoldingModifier.CurrentMarkLevel] * numberOfMultiples;

            return Damage;
        }

        /// <summary>
        /// Same flow as the FInt overload, but the scaled value is converted to int before the
        /// count is applied.
        /// </summary>
        public int ApplyIfMeetCriterias(GameEntity_Squad EntityHoldingModifier, GameEntity_Squad EntityExamined, int Damage)
        { //NOTE: this duplication is intentional to avoid boxing/unboxing
            if (Damage == 0 || EntityHoldingModifier == null)
                return Damage;
            if (!CalculateDoesMeetCriteria( EntityExamined, EntityHoldingModifier ) )
                return Damage;

            int numberOfMultiples = 1;
            if ( NeedsToGetMultiples ) //Only in the case of factions does each multiple get it
                numberOfMultiples = GetMultiplierForResource(EntityHoldingModifier);

            // Damage times the FInt multiplier is converted with IntValue, and only then
            // multiplied by the count. With 100, 1.5 and 3, the steps give 150 and then 450.
            Damage = (Damage * MultiplierForMark[EntityHoldingModifier.CurrentMarkLevel]).IntValue * numberOfMultiples;

            return Damage;
        }

        /// <summary>
        /// Counts how many whole multiples of compared_to the holder's faction net energy reaches.
        /// For example, net energy 30000 with compared_to 10000 gives 3. Every basis other than
        /// FactionNetEnergy returns 1. When the row passed CompareWithValues as MultiplesOf, the
        /// same net energy was already at least ComparedToInt.
        /// </summary>
        public int GetMultiplierForResource(GameEntity_Squad Entity)
        {
            if (this.BasedOn == DamageModifierBasedOn.FactionNetEnergy)
            {
                return ( (FInt)Entity.PlanetFaction.Faction.NetEnergy / this.ComparedToFInt ).IntValue;
            }
            return 1;
        }

        /// <summary>
        /// Compares the measured value against the row's threshold and uses the int or FInt pair
        /// according to UsesInt. MultiplesOf tests the same as AtLeast in both branches, because
        /// the counting is done later by GetMultiplierForResource. A comparison type not listed in
        /// the switch yields false.
        /// </summary>
        public bool CompareWithValues( int comparisonInt, FInt comparisonFInt )
        {
            if (this.UsesInt)
            {
                switch (ComparisonType)
                {
                    case DamageModifierComparisonType.LessThan:
                        if (comparisonInt < this.ComparedToInt)
                            return true;
                        break;
                    case DamageModifierComparisonType.GreaterThan:
                        if (comparisonInt > this.ComparedToInt)
                            return true;
                        break;
                    case DamageModifierComparisonType.AtMost:
                        if (comparisonInt <= this.ComparedToInt)
                            return true;
                        break;
                    case DamageModifierComparisonType.AtLeast:
                        if (comparisonInt >= this.ComparedToInt)
                            return true;
                        break;
                    case DamageModifierComparisonType.MultiplesOf:
                        if (comparisonInt >= this.ComparedToInt)
                            return true;
                        break;
                }
            }
            else
            {
                switch (ComparisonType)
                {
                    case DamageModifierComparisonType.LessThan:
                        if (comparisonFInt < this.ComparedToFInt)
                            return true;
                        break;
                    case DamageModifierComparisonType.GreaterThan:
                        if (comparisonFInt > this.ComparedToFInt)
                            return true;
                        break;
                    case DamageModifierComparisonType.AtMost:
                        if (comparisonFInt <= this.ComparedToFInt)
                            return true;
                        break;
                    case DamageModifierComparisonType.AtLeast:
                        if (comparisonFInt >= this.ComparedToFInt)
                            return true;
                        break;
                    // For the FInt bases MultiplesOf only gates on AtLeast here.
                    // GetMultiplierForResource counts multiples only for FactionNetEnergy, which
                    // uses ints, so an FInt MultiplesOf row multiplies by 1.
                    case DamageModifierComparisonType.MultiplesOf: //this doesn't really work for floats
                        if (comparisonFInt >= this.ComparedToFInt)
                            return true;
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills comparisonInt or comparisonFInt from type and mark data alone and returns true
        /// when that was enough. A false return tells CalculateDoesMeetCriteria to compute the
        /// value from live entity state instead. It never compares anything itself.
        /// </summary>
        public bool CalculateDoesMeetCriteriaStatic( GameEntityTypeData typeData, GameEntityTypeData.MarkLevelStats dataForMark, 
            ref int comparisonInt, ref FInt comparisonFInt, ref bool forceDoesNotMeetCriteria)
        {
            switch (BasedOn)
            {
                //The below options are available to both of the varieties for use when the caller can't tell us the entities,
                //or if we're checking something in a hack or something, and the entities are null
                case DamageModifierBasedOn.MaxHull:
                    comparisonInt = dataForMark.HullPoints;
                    break;
                // The shield stats carry both kinds of shield, and ShieldRadius above 0 marks a
                // bubble. So a bubble unit reports 0 personal shield, and the next case reports 0
                // bubble forcefield for a non-bubble.
                case DamageModifierBasedOn.MaxPersonalShield:
                    //if this is a bubble, then the "personal" result is 0
                    if ( dataForMark.ShieldRadius > 0 )
                        comparisonInt = 0;
                    else
                        comparisonInt = dataForMark.ShieldPoints;
                    break;
                case DamageModifierBasedOn.MaxBubbleForcefield:
                    //if this is a non-bubble, then the "bubble" result is 0
                    if ( dataForMark.ShieldRadius > 0 )
                        comparisonInt = dataForMark.ShieldPoints;
                    else
                        comparisonInt = 0;
                    break;
                // A bubble, or a unit with no max shield, has a known percentage of 0. A
                // non-bubble unit with shields needs its current shield points, so the method
                // returns false to make the caller compute the percentage.
                case DamageModifierBasedOn.CurrentPersonalShieldPercentage:
                    //if this is a bubble or it has no max shield points, the result is 0
                    if (dataForMark.ShieldRadius > 0 || (dataForMark.ShieldPoints <= 0) )
                        comparisonInt = 0;
                    else
                        return false; //incompatible with null entity
                    break;
                case DamageModifierBasedOn.Armor_mm:
                    comparisonInt = typeData.Armor_mm;
                    break;
                case DamageModifierBasedOn.Albedo:
                    comparisonFInt = dataForMark.Albedo;
                    break;
                case DamageModifierBasedOn.Mass_tX:
                    comparisonFInt = typeData.Mass_tX;
                    break;
                // Immobile units set the force flag, so they fail the test whatever the comparison
                // says. The engine value is still written.
                case DamageModifierBasedOn.Engine_gx:
                    if (!typeData.IsMobile)
                        forceDoesNotMeetCriteria = true;
                    comparisonInt = typeData.Engine_gx;
                    break;
                // Bases that need a live entity, such as hull percentage, distance, speed, time at
                // planet and net energy, land here.
                default: //if none of those match, we do not meet the criteria
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Gives values from type data for two bases that the entity path reads from live state.
        /// CurrentSpeedIfMoving reads the mark's Speed without checking movement, and EnergyUsage
        /// reads the type's EnergyUsage instead of the fleet membership total. Every other basis
        /// returns false.
        /// </summary>
        public bool CalculateDoesMeetCriteriaTypeOnly(GameEntityTypeData typeData, GameEntityTypeData.MarkLevelStats dataForMark,
    ref int comparisonInt, ref FInt comparisonFInt, ref bool forceDoesNotMeetCriteria)
        {
            switch (BasedOn)
            {
                case DamageModifierBasedOn.CurrentSpeedIfMoving:
                    comparisonInt = dataForMark.Speed;
                    break;
                case DamageModifierBasedOn.EnergyUsage:
                    comparisonInt = typeData.EnergyUsage;
                    break;
                default: //if none of those match, we do not meet the criteria
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Entity is the unit being measured and OtherEntity is the one holding the modifier, as
        /// passed by both apply methods. Values default to 0 and FInt.Zero, so a basis that sets
        /// nothing is tested against zero.
        /// </summary>
        public bool CalculateDoesMeetCriteria( GameEntity_Squad Entity, GameEntity_Squad OtherEntity )
        {
            int comparisonInt = 0;
            FInt comparisonFInt = FInt.Zero;
            bool forceDoesNotMeetCriteria = false;

            if (!CalculateDoesMeetCriteriaStatic(Entity.TypeData, Entity.DataForMark, ref comparisonInt, ref comparisonFInt, ref forceDoesNotMeetCriteria))
            {
                switch (BasedOn)
                {
                    //Options below are only when Entity is available along with DamageModifier/EntityHoldingModifier/OtherEntity. That's all the options in a hack or whatever
                    case DamageModifierBasedOn.CurrentHullPercentage:
                        // For example, 300 current hull on a 1200 max gives 0.25 times 100, so
                        // comparisonInt is 25.
                        comparisonInt = (( (FInt)Entity.GetCurrentHullPoints() / (FInt)Entity.DataForMark.HullPoints ) * 100).IntValue;
                        break;
                    case DamageModifierBasedOn.CurrentPersonalShieldPercentage:
                        //only if this is not a bubble and it has max shield points is there a percentage to compute
                        if (Entity.DataForMark.ShieldRadius <= 0 && Entity.DataForMark.ShieldPoints > 0)
                            comparisonInt = (((FInt)Entity.GetCurrentShieldPoints() / (FInt)Entity.DataForMark.ShieldPoints) * 100).IntValue;
                        break;
                    case DamageModifierBasedOn.AttackDistance:
                        //you always need the EntityExamined plugged in as OtherEntity if you are comparing to the Entity's position
                        comparisonInt = Entity.WorldLocation.GetDistanceTo(OtherEntity.WorldLocation, false);
                        break;
                    case DamageModifierBasedOn.CurrentSpeedIfMoving:
                        // A unit that did not move last frame counts as speed 0, so LessThan or
                        // AtMost rows match stationary units.
                        comparisonInt = (Entity.MovedLastFrame ? Entity.CalculatedSpeed : 0);
                        break;
                    case DamageModifierBasedOn.EnergyUsage:
                        comparisonInt = Entity.FleetMembership.GetEnergyUsage();
                        break;
                    case DamageModifierBasedOn.TargetTimeAtPlanet:
                        comparisonInt = Entity.GetSecondsSinceEnteringThisPlanet();
                        break;
                    case DamageModifierBasedOn.MyTimeAtPlanet:
                        // This reads the holder's time at the planet, unlike TargetTimeAtPlanet
                        // above, which reads the examined entity's.
                        comparisonInt = OtherEntity.GetSecondsSinceEnteringThisPlanet();
                        break;
                    case DamageModifierBasedOn.FactionNetEnergy:
                        // The holder's faction net energy. GetMultiplierForResource uses the same
                        // number for counting multiples.
                        comparisonInt = OtherEntity.PlanetFaction.Faction.NetEnergy;
                        break;
                    default:
                        // An unknown basis is logged and comparisonInt stays 0, so the comparison
                        // still runs against zero.
                        ZenmevelDebugging.ZenmevelDebugLog("Unknown damageModifier.BasedOn: DamageModifierBasedOn." + BasedOn, Verbosity.DoNotShow);
                        break;
                }
            }

            // Checked after both passes. Only the Engine_gx case sets the flag, for immobile
            // types.
            if ( forceDoesNotMeetCriteria )
                return false;

            if ( CompareWithValues( comparisonInt, comparisonFInt ) )
                return true;

            return false;
        }
    }

    /// <summary>
    /// A fixed-size array with one slot per EntityRollupType, addressed by casting the key to int.
    /// Each slot starts at default(T), and a key must be below EntityRollupType.Length to stay in
    /// range.
    /// </summary>
    public class ZenmevelEnumIndexedArray_EntityRollupType<T>
    {
        private readonly T[] internalArray = null;

        public ZenmevelEnumIndexedArray_EntityRollupType()
        {
            internalArray = new T[(int)EntityRollupType.Length];
        }

        public T this[EntityRollupType key]
        {
            get
            {
                return internalArray[(int)key];
            }
            set
            {
                internalArray[(int)key] = value;
            }
        }
    }

    public static class EntityRollupTypeExtensionMethods
    {
        /// <summary>
        /// Decides from type data alone whether a type belongs to a rollup category. Many rules
        /// read GetMaxMark(), so a type qualifies if its highest mark has the trait. Categories
        /// with no case return false at the end.
        /// </summary>
        public static bool Matches( this EntityRollupType Item, GameEntityTypeData Data )
        {
            switch ( Item )
            {
                case EntityRollupType.KingUnitsOnly:
                    return Data.SpecialType.GetIsKingUnit();
                case EntityRollupType.AIPOnDeathWhenNoneLeft:
                    return Data.AIPOnDeathWhenNoneLeft != 0;
                case EntityRollupType.CivilWarWhenNoneLeft:
                    return Data.TriggerCivilWarWhenNoneLeft;
                case EntityRollupType.HasExternalInvulnerability:
                    if ( Data.InvulnerabilityRegion != ExternalInvulnerabilityRegion.None )
                        return true;
                    return false;
                // Only these five special types can populate the build menu, and only when they
                // grant at least one fleet design, either always-granted templates or a
                // grant-one-of logic.
                case EntityRollupType.BuildMenuPopulator:
                    switch ( Data.SpecialType )
                    {
                        case SpecialEntityType.HumanHomeCommand:
                        case SpecialEntityType.NormalHumanCommandStation:
                        case SpecialEntityType.BattlestationBasic:
                        case SpecialEntityType.ThirdPartySellerToPlayers:
                        case SpecialEntityType.BattlestationCitadel:
                            if (
                                Data.FleetDesignTemplatesIAlwaysGrant.Count > 0
                                ||
                                    Data.FleetDesignLogicIGrantOneOf != FleetDesignLogic.None
                            )
                                return true;
                            return false;
                    }
                    return false;

                case EntityRollupType.HasAnyMetalFlows:
                    // Walks every MetalFlowPurpose from None up to Length and stops at the first
                    // non-null flow on the max mark.
                    for (MetalFlowPurpose metalFlowPurpose = MetalFlowPurpose.None;
                        metalFlowPurpose < MetalFlowPurpose.Length;
                        metalFlowPurpose++)
                        if ( Data.GetMaxMark().MetalFlows[metalFlowPurpose] != null )
                            return true;
                    return false;
                // This list includes the support flagship. MobileCombatFlagships below is the same
                // list without it.
                case EntityRollupType.MobileFleetFlagships:
                    switch ( Data.SpecialType )
                    {
                        case SpecialEntityType.MobileOfficerCombatFleetFlagship:
                        case SpecialEntityType.MobileSupportFleetFlagship:
                        case SpecialEntityType.MobileLoneWolfFleetFlagship:
                        case SpecialEntityType.MobileStrikeCombatFleetFlagship:
                        case SpecialEntityType.MobileCustomStrikeCombatFleetFlagship:
                            return true;
                    }
                    return false;
                case EntityRollupType.MobileCombatFlagships:
                    switch ( Data.SpecialType )
                    {
                        case SpecialEntityType.MobileOfficerCombatFleetFlagship:
                        case SpecialEntityType.MobileLoneWolfFleetFlagship:
                        case SpecialEntityType.MobileStrikeCombatFleetFlagship:
                        case SpecialEntityType.MobileCustomStrikeCombatFleetFlagship:
                            return true;
                    }
                    return false;
                case EntityRollupType.Frigate:
                        return Data.SpecialType == SpecialEntityType.Frigate;
                case EntityRollupType.Battlestation:
                    switch ( Data.SpecialType )
                    {
                        case SpecialEntityType.BattlestationBasic:
                        case SpecialEntityType.BattlestationCitadel:
                            return true;
                    }
                    return false;
                case EntityRollupType.LoneGolem:
                        return Data.SpecialType == SpecialEntityType.LoneGolem;
                case EntityRollupType.FactoryForPlayerMobileFleets:
                    // Dedicated factories and support flagships always qualify. An officer combat
                    // flagship qualifies only if its max mark has a factory-construction metal
                    // flow.
                    return ( Data.SpecialType == SpecialEntityType.FactoryForPlayerMobileFleets
                        || Data.SpecialType == SpecialEntityType.MobileSupportFleetFlagship)
                        || (Data.SpecialType == SpecialEntityType.MobileOfficerCombatFleetFlagship
                        && Data.GetMaxMark().MetalFlows[MetalFlowPurpose.FactoryConstructionForPlayerMobileFleets] != null);
                case EntityRollupType.BlocksEnemyClaimFlows:
                        return Data.BlocksEnemyClaimFlows;
                case EntityRollupType.DrawsInGalaxyView:
                        return Data.DrawInGalaxyView;
                case EntityRollupType.MetalProducers:
                        return Data.GetMaxMark().ResourceProduction[ResourceType.Metal] != 0;
                case EntityRollupType.MetalStorers:
                        return Data.MetalStorage > 0;
                case EntityRollupType.EnergyProducers:
                        return Data.GetMaxMark().ResourceProduction[ResourceType.Energy] != 0;
                case EntityRollupType.EnergyConsumers:
                        return Data.EnergyUsage > 0;
                case EntityRollupType.Claimables:
                        // A type counts as claimable if it has a non-empty revert-to-neutral list
                        // or carries the Capturable tag.
                        return ( Data.RevertsToNeutralOnDeathIfPermadeathSettingIsFalse != null
                            && Data.RevertsToNeutralOnDeathIfPermadeathSettingIsFalse.Length > 0 )
                            || Data.GetHasTag( "Capturable" );
                case EntityRollupType.LeavesRemains:
                    // The NeverLeavesRemains flag overrides everything. Otherwise the type needs a
                    // self-construction flow with positive throughput at max mark.
                    if ( Data.NeverLeavesRemains )
                        return false;
                    return Data.GetMaxMark().MetalFlows[MetalFlowPurpose.SelfConstruction] != null
                        && Data.GetMaxMark().MetalFlows[MetalFlowPurpose.SelfConstruction].EffectiveThroughput > 0;
                case EntityRollupType.ScienceProducers:
                        return Data.GetMaxMark().ResourceProduction[ResourceType.Science] > 0;
                case EntityRollupType.HackingProducers:
                        return Data.GetMaxMark().ResourceProduction[ResourceType.Hacking] > 0;
                case EntityRollupType.Hackers:
                    // The five mobile flagship types can hack, and every other type falls through
                    // to GetIsCommandStation.
                    switch ( Data.SpecialType)
                    {
                        case SpecialEntityType.MobileOfficerCombatFleetFlagship:
                        case SpecialEntityType.MobileSupportFleetFlagship:
                        case SpecialEntityType.MobileLoneWolfFleetFlagship:
                        case SpecialEntityType.MobileStrikeCombatFleetFlagship:
                        case SpecialEntityType.MobileCustomStrikeCombatFleetFlagship:
                            return true;
                    }
                    return Data.SpecialType.GetIsCommandStation();
                case EntityRollupType.WarpEntryPoints:
                        return Data.ProvidesAIWarpEntryPoint || Data.IsWarpBeacon;
                // Enablers and locations both accept king units, the AI king command station,
                // guard posts and both AI command station kinds. Only the locations list adds
                // SpecialForcesSecretNinjaHideout.
                case EntityRollupType.ReinforcementEnablers:
                    if ( Data.SpecialType.GetIsKingUnit() )
                        return true;
                    switch ( Data.SpecialType)
                    {
                        case SpecialEntityType.AIKingCommandStation:
                        case SpecialEntityType.GuardPost:
                        case SpecialEntityType.AICommandStationOriginal:
                        case SpecialEntityType.AICommandStationReconquest:
                            return true;
                    }
                    return false;
                case EntityRollupType.ReinforcementLocations:
                case EntityRollupType.ReinforcementNonWormholeNonSpecialForces:
                    if ( Data.SpecialType.GetIsKingUnit() )
                        return true;
                    switch ( Data.SpecialType)
                    {
                        case SpecialEntityType.AIKingCommandStation:
                        case SpecialEntityType.SpecialForcesSecretNinjaHideout:
                        case SpecialEntityType.GuardPost:
                        case SpecialEntityType.AICommandStationOriginal:
                        case SpecialEntityType.AICommandStationReconquest:
                            return true;
                    }
                    return false;
                case EntityRollupType.CanGoThroughWormholes:
                    // Needs to be mobile and not in the Planetary fleet membership style.
                    if (!Data.IsMobile)
                        return false;
                    if (Data.FleetMembershipStyle == FleetMembershipStyle.Planetary)
                        return false;
                    return true;
                // The two cases share a body. Both require a combatant, and MobileCombatants also
                // requires mobility.
                case EntityRollupType.Combatants:
                case EntityRollupType.MobileCombatants:
                    if ( !Data.IsCombatant )
                        return false;
                    if (Item == EntityRollupType.MobileCombatants)
                    {
                        if(!Data.IsMobile )
                            return false;
                    }
                    return true;
                case EntityRollupType.ProjectsForcefield:
                    return Data.BaseShieldPointsAfterMultipliers > 0 && Data.BaseShieldRadius > 0;
                case EntityRollupType.SpecialTypes:
                        return Data.SpecialType != SpecialEntityType.None;
                case EntityRollupType.ResourceProductionMultipliers:
                    // Counts only ship-category types whose max mark multiplies at least one
                    // resource's production by more than 1.
                    if (Data.Category != GameEntityCategory.Ship)
                        return false;
                    for ( ResourceType ResType = ResourceType.Metal; ResType < ResourceType.Length; ResType++)
                        if ( Data.GetMaxMark().ResourceProductionMultipliers[ResType] > FInt.One )
                            return true;
                    return false;
                case EntityRollupType.DroneProducer:
                    return Data.FleetDesignTemplateIUseForDrones != null;
                case EntityRollupType.Drone:
                    switch (Data.SpecialType)
                    {
                        case SpecialEntityType.DroneGeneral:
                        case SpecialEntityType.DroneFrigate:
                            return true;
                    }
                    return false;
                case EntityRollupType.Hackable:
                    return Data.EligibleForHacks.Count > 0;
                case EntityRollupType.ReinforcementBoosters:
                    return Data.AIReinforcementMultiplier > FInt.One;
                case EntityRollupType.CloakBoosters:
                    return Data.AppliesThisManyScalesWorthOfCloakingToAllFriendlyUnits > FInt.Zero;
                case EntityRollupType.AttackMultiplierChanger:
                    return Data.GetMaxMark().AlliedAttackMultiplier > FInt.Zero;
                case EntityRollupType.SpeedMultiplierChanger:
                    return Data.GetMaxMark().AlliedSpeedMultiplier > FInt.Zero;
                case EntityRollupType.Regenerator:
                    return Data.RegeneratesDyingShipsAtThisHealthCostRatio > FInt.Zero;
                case EntityRollupType.CommandStation:
                        switch ( Data.SpecialType)
                        {
                            case SpecialEntityType.AIKingCommandStation:
                            case SpecialEntityType.HumanHomeCommand:
                            case SpecialEntityType.NormalHumanCommandStation:
                            case SpecialEntityType.AICommandStationOriginal:
                            case SpecialEntityType.AICommandStationReconquest:
                                return true;
                        }
                        return false;
                case EntityRollupType.NormalPlanetNastyPick:
                        return Data.GetHasTag("NormalPlanetNastyPick");
                case EntityRollupType.TractorSource:
                case EntityRollupType.GravitySource:
                case EntityRollupType.TachyonSource:
                        // One loop serves three source kinds, and a type qualifies at its first
                        // system with a positive range of the requested kind. For gravity, a
                        // positive black-hole threshold on the type is enough, but only inside the
                        // loop, so at least one system type must exist.
                        for (int i = 0; i < Data.SystemTypes.Count; i++)
                        {
                            EntitySystemTypeData entitySystemTypeData = Data.SystemTypes[i];
                            if (Item == EntityRollupType.TractorSource
                                && entitySystemTypeData.GetMaxMark().TractorRange <= 0)
                                continue;
                            if (Item == EntityRollupType.GravitySource
                                && entitySystemTypeData.GetMaxMark().GravityRange <= 0
                                && Data.AddsBlackHoleEffectForEntitiesWithEngine_gxLessThan <= 0)
                                continue;
                            if (Item == EntityRollupType.TachyonSource
                                && entitySystemTypeData.GetMaxMark().TachyonRange <= 0)
                                continue;
                            return true;
                        }
                        return false;

                case EntityRollupType.PlayerTestShip:
                        return Data.TestSpawnForPlayer;
                case EntityRollupType.AITestShip:
                        return Data.TestSpawnForAI;
                case EntityRollupType.Tagged:
                        return Data.Tags.Count > 0;
                case EntityRollupType.HasAnyInternalCloakingAbility:
                        // True at the first system whose max mark has positive cloaking points.
                        for (int i = 0; i < Data.SystemTypes.Count; i++)
                        {
                            EntitySystemTypeData entitySystemTypeData = Data.SystemTypes[i];
                            if ( entitySystemTypeData.GetMaxMark().CloakingPoints <= 0 )
                                continue;
                            return true;
                        }
                        return false;
                case EntityRollupType.Unarmed:
                        // Any weapon-category system makes the type armed. A type with no systems
                        // counts as unarmed.
                        for (int i = 0; i < Data.SystemTypes.Count; i++)
                        {
                            EntitySystemTypeData entitySystemTypeData = Data.SystemTypes[i];
                            if (entitySystemTypeData.Category != EntitySystemCategory.Weapon)
                                continue;
                            return false;
                        }
                        return true;
                case EntityRollupType.NeedsSpecialPerSecondLogic:
                        return Data.SendsWaveAfterBeingAlertedForXSeconds > 0 || Data.SpecialPerSecondLogic != null;
                case EntityRollupType.AutomaticallyDiesWithCommandStation:
                        return Data.AutomaticallyDiesWithCommandStation;
                case EntityRollupType.DoesNotDieWithCommandStationsIfNotYetClaimed:
                        return Data.DoesNotDieWithCommandStationsIfNotYetClaimed;
                case EntityRollupType.ShipCapMultipier:
                        // Any one of the three positive ship-cap multipliers is enough.
                        return Data.ShipCapMultiplierStrikeCraft > FInt.Zero
                            || Data.ShipCapMultiplierTurret > FInt.Zero
                            || Data.ShipCapMultiplierFrigate > FInt.Zero;
                // These three categories split types that grant on death by resource: science
                // only, hacking only, or both. A type can fall into at most one of them.
                case EntityRollupType.IncreasesScienceOnDeath:
                        return Data.ScienceToGrantOnDeath > 0 && Data.HackingToGrantOnDeath <= 0;
                case EntityRollupType.IncreasesHackingOnDeath:
                        return Data.HackingToGrantOnDeath > 0 && Data.ScienceToGrantOnDeath <= 0;
                case EntityRollupType.IncreasesScienceAndHackingOnDeath:
                        return Data.HackingToGrantOnDeath > 0 && Data.ScienceToGrantOnDeath > 0;
                case EntityRollupType.GrantsAddedToCommandStation:
                    return Data.GrantsStuffToBeAddedToPlayerCommandStations;
                case EntityRollupType.GrantsAddedToFleet:
                    return Data.GrantsStuffToBeAddedToPlayerFleets;
                case EntityRollupType.GrantsTechs:
                    return Data.GrantsTechs;
                case EntityRollupType.HasAHackThatOnlyShowsOncePerPlanetWithMultipleEntitiesGrantingThis:
                    return Data.HasAHackThatOnlyShowsOncePerPlanetWithMultipleEntitiesGrantingThis;
                case EntityRollupType.AICounterattackEnablers:
                    // Among special types, only guard posts enable AI counterattacks.
                    switch ( Data.SpecialType )
                    {
                        case SpecialEntityType.GuardPost:
                            return true;
                        default:
                            return false;
                    }
                case EntityRollupType.HasAHackThatAffectsThisUnitTag:
                    return Data.HasAHackThatAffectsThisUnitTag;
                case EntityRollupType.HasGalaxyWideCapForPlayersConstructing:
                    return Data.GalaxyWideCapForPlayersConstructing > 0;
                case EntityRollupType.MeleeRange:
                    return Data.MeleeRange;
                case EntityRollupType.SniperRange:
                    return Data.SniperRange;
            }
            // Rollup types with no case above, and cases that break without returning, are never
            // matched.
            return false;
        }
    }
}
