/*
 * Describes one subsystem of an entity type, such as a weapon, cloak, tachyon, tractor or gravity
 * system, and turns its XML row into per-mark-level stats. NodeProcessor reads the row, first
 * copying blank attributes from an earlier copy_from row. ComputeBalanceStats_OneTimeOnly then
 * resolves named references, normalizes beam settings, converts the offset and builds ForMark with
 * one MarkLevelStats per parent mark ordinal. RecalculateSystemBalance_PreStrengthForSquadSet and
 * then RecalculateSystemBalance_PostStrengthForSquadSet fill in each entry. Callers read entries
 * through MarkStatsFor or GetMaxMark, and the MarkLevelStats Calculate methods scale damage and
 * range down for AI guard posts and turrets on hacked planets.
 */
using System;
using System.Collections.Generic;

using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// An entity system subtype.  Most often a weapon, but can be any of the EntitySystemCategory values.
    /// </summary>
    public class EntitySystemTypeData : ZenmevelDynamicTableRow
    {
        /// <summary>
        /// Filled from the "description" attribute; it starts as an empty string so that a row
        /// without the attribute still has a non-null value.
        /// </summary>
        public string Description = string.Empty;
        /// <summary>
        /// Category decides in NodeProcessor whether the weapon-only attributes are read at all.
        /// Those are salvo, damage, range, shot speed, rate of fire, stun, paralysis, ion, reload
        /// slowing, knockback, shield bypass, death effects and damage modifiers.
        /// </summary>
        public EntitySystemCategory Category;
        public bool HitsAllIntersectingTargets;
        /// <summary>
        /// Read from "fires_from_any_range"; false unless the row sets it.
        /// </summary>
        public bool FiresFromAnyRange;
        /// <summary>
        /// If == 0, unused.  Explodes when it hits something, or after it has traveled though its range.
        /// </summary>
        private int BaseShotAreaOfEffect;
        /// <summary>
        /// Added once for each mark above ordinal 1: ShotAreaOfEffect = BaseShotAreaOfEffect + this
        /// × (ordinal − 1). For example, a base of 100 with 20 per mark gives 140 at mark 3.
        /// </summary>
        private int AddedShotAreaOfEffectPerMark;

        /// <summary>
        /// Besides the XML attribute, ComputeBalanceStats_OneTimeOnly also sets this to true when
        /// the base range reaches ExternalConstants.DistanceScale_GravwellRadius.
        /// </summary>
        public bool DoesNotDrawRangeCircle;//used in cases where range is so high it would look dumb, like for gravity wells

        /// <summary>
        /// Read from "aoe_hits_friendly_targets"; false unless the row sets it.
        /// </summary>
        public bool AOEHitsFriendlyTargets;
        /// <summary>
        /// This and the two targeting flags below are read straight from the XML flags of the same
        /// names.
        /// </summary>
        public bool OnlyFiresOnDeath;
        public bool OnlyTargetsStaticUnits;
        public bool OnlyTargetsMobileUnits;

        /// <summary>
        /// Required on full records unless Category is Passive; partial records may leave it
        /// unchanged.
        /// </summary>
        public FiringTiming FiringTiming;
        /// <summary>
        /// Only read for the Weapon category, where it is raised to at least 1. It multiplies both
        /// BaseDPS and OriginalBaseDPS in Recalculate_PreStrengthForSquadSet.
        /// </summary>
        public int ShotsPerSalvo;
        /// <summary>
        /// When null, Recalculate_PreStrengthForSquadSet falls back to 10 seconds per salvo.
        /// </summary>
        internal Balance_RateOfFire Base_RateOfFire;//for damage calculations, rate-of-fire is sort of "baked in", in some ways, which would break tooltips
        private Balance_ShotSpeed Base_ShotSpeed;
        /// <summary>
        /// Defaults to true; only an explicit "fires_salvos_sequentially" attribute turns it off.
        /// </summary>
        public bool FiresSalvoSequentially = true;
        public int WhiteoutSeconds;
        /// <summary>
        /// ComputeBalanceStats_OneTimeOnly logs a note when this is set on a non-beam system whose
        /// range is larger than its base area of effect.
        /// </summary>
        public bool ShotsDetonateImmediately;
        /// <summary>
        /// Normally only used by the ark, this determines whether the kill credit operates on distinct entities or on 'stacks'
        /// Primarily used to provide a method to offer kill credits on an infinite stack of units
        /// A -1, which is the default value, says to not even enable this function.
        /// If set to 0, then it will still use the stacks thing, but won't have a limit on the number of 'kills' per ark shot.
        /// </summary>
        public int MaxStacksToKill = -1;
        /// <summary>
        /// This determines how the damage will be based off of how many stacks are currently alive.  In most cases, you'd want to leave this at 0 (ie, 100%)
        /// But in some cases, it could be useful to alter it.  
        /// An example is the Ark of Antimatter, which damages vs strikecraft but is set to never do more than 3 kills per shot.  In that case, it's really flavorful
        /// to have it steadily do more and more damage as there are more strikecraft, because then the unit can steadily 'build up' to the damage that is uses when it fires.
        /// Of course, for non-stacking weapons like gravity wells, this won't apply, since even 1% general damage hits all ships for 100%
        /// </summary>
        public FInt StackDamageMultiplier;
        /// <summary>
        /// Read from "maximum_number_of_targets_hit_per_shot"; zero unless the row sets it.
        /// </summary>
        public int MaximumNumberOfTargetsHitPerShot;
        public bool AOESpreadsDamageAmongAvailableTargets;

        /// <summary>
        /// Together with MaxMarkLevelToFunction, this forms an inclusive window on the mark ordinal
        /// that the MarkLevelStats constructor checks. The defaults of -99 and 99 leave every mark
        /// functional unless the XML narrows it.
        /// </summary>
        public int MinMarkLevelToFunction = -99;
        public int MaxMarkLevelToFunction = 99;

        public bool OverdrivesShields;
        /// <summary>
        /// Base shield-bypass fraction. The per-mark value below is added × (ordinal − 1) in
        /// Recalculate_PreStrengthForSquadSet, with no cap.
        /// </summary>
        private FInt BasePercentDamageBypassesPersonalShields;
        private FInt AddedPercentDamageBypassesPersonalShieldsPerMarkLevel;

        /// <summary>
        /// Optional extra evaluator; only read for weapons, from "added_target_evaluator".
        /// </summary>
        public TargetEvaluatorTypeData TargetEvaluator;

        /// <summary>
        /// Each MarkLevelStats restarts its BaseDamagePerShot from this value on every
        /// recalculation, so the entity, mark and galaxy-setting multipliers are applied once per
        /// pass rather than compounding. It is required on full Weapon records.
        /// </summary>
        private int OriginalBaseDamagePerShot_DoNotAlter;//This unlocks the base damage, so that various "additional" portions do not keep modifying it over and over
        /// <summary>
        /// Only read for the Weapon category. ComputeBalanceStats_OneTimeOnly copies IsMelee from
        /// it and compares its Range against the gravwell radius.
        /// </summary>
        internal Balance_Range Base_Range;
        /// <summary>
        /// Cloaking, tachyon, tractor and gravity values come in base / per-mark pairs.
        /// Recalculate_PreStrengthForSquadSet expands them into the matching MarkLevelStats fields.
        /// </summary>
        private int BaseCloakingPoints;
        private int CloakingPointsAddedPerLevel;
        private Balance_Range Base_TachyonRange;
        private int BaseTachyonPoints;
        private int TachyonPointsAddedPerLevel;
        /// <summary>
        /// Read from "tachyon_hits_albedo_less_than"; not used by the shown code beyond loading.
        /// </summary>
        public FInt TachyonHitsAlbedoLessThan;
        private Balance_Range Base_TractorRange;
        public int BaseTractorCount;
        public int TractorCountAddedPerLevel;
        public FInt TractorHitsAlbedoLessThan;
        /// <summary>
        /// The gx thresholds default to 0 and are only loaded here.
        /// </summary>
        public int TractorHitsEngine_gxLessThan = 0;
        public int GravityHitsEngine_gxLessThan = 0;
        /// <summary>
        /// Multiplied by (ordinal − 1) and subtracted from BaseGravitySpeedMultiplier. The result
        /// is floored at ExternalConstants.MinGravityMultiplier, but only when a subtraction
        /// actually happens.
        /// </summary>
        private FInt SubtractedGravitySpeedMultiplierPerMark;
        private FInt BaseGravitySpeedMultiplier;
        private Balance_Range BaseGravityRange;
        private int BaseEngineStunPerShot;
        private int AddedEngineStunPerShotPerMark;
        /// <summary>
        /// Loaded only for weapons; defaults to 0.
        /// </summary>
        public int EngineStunToEngine_gxLessThan = 0;
        /// <summary>
        /// A value of 0 or less is overwritten with ExternalConstants.MaxEngineStun by the first
        /// Recalculate_PreStrengthForSquadSet call. Because this field lives on the shared type
        /// data, every mark then sees that cap.
        /// </summary>
        public int MaxEngineStunSeconds = 0;
        private int BaseParalysisSecondsPerShot;
        private int AddedParalysisSecondsPerShotPerMark;
        public FInt ParalysisToShipsMass_tXLessThan;
        /// <summary>
        /// Set from Base_Range.IsMelee in ComputeBalanceStats_OneTimeOnly; the XML never sets it
        /// directly.
        /// </summary>
        public bool IsMelee = false;
        public FInt IonDamageToAlbedoLessThan = FInt.Zero;
        /// <summary>
        /// When positive, Recalculate_PreStrengthForSquadSet derives BaseTheoreticalMaxDamage from
        /// this percentage instead of from damage modifiers.
        /// </summary>
        public FInt IonPercentagePerMarkLevelLower = FInt.Zero;
        private int BaseEnemyWeaponReloadSlowingSecondsPerShot;
        private int AddedEnemyWeaponReloadSlowingSecondsPerShotPerMark;
        public int EnemyWeaponReloadSlowingSecondsArmor_mmLessThan = 0;
        /// <summary>
        /// A value of 0 or less means the per-shot reload slowing is left uncapped.
        /// </summary>
        public int MaxEnemyWeaponReloadSlowingSeconds = 0;

        /// <summary>
        /// Maps each death effect type to the offense tier this system uses. Full records reset it
        /// to each type's first tier before the death_effect_damage children override entries.
        /// Recalculate_PostStrengthForSquadSet reads it.
        /// </summary>
        private readonly ZenmevelSparseLookup<DeathEffectType, DeathEffectType.OffenseTier> DeathEffectOffenses = new ZenmevelSparseLookup<DeathEffectType, DeathEffectType.OffenseTier>();

        /// <summary>
        /// NodeProcessor sorts outgoing damage modifiers into these lists by AppliesTo. An
        /// AllShields modifier goes into both AllShields and PersonalShieldsAndAllShields. FullList
        /// receives every parsed modifier, including ones with an unknown AppliesTo, and it alone
        /// feeds MaxDamageMultiplier.
        /// </summary>
        public readonly List<DamageModifier> OutgoingDamageModifiers_Everything = new List<DamageModifier>();
        public readonly List<DamageModifier> OutgoingDamageModifiers_HullOnly = new List<DamageModifier>();
        public readonly List<DamageModifier> OutgoingDamageModifiers_PersonalShieldsAndAllShields = new List<DamageModifier>();
        public readonly List<DamageModifier> OutgoingDamageModifiers_AllShields = new List<DamageModifier>();
        public readonly List<DamageModifier> OutgoingDamageModifiers_FullList = new List<DamageModifier>();

        /// <summary>
        /// ComputeBalanceStats_OneTimeOnly normalizes the three beam fields together. A beam count
        /// implies a length multiplier of at least 1, a positive multiplier implies at least one
        /// beam, and several beams with no spread get 0.5 degrees each.
        /// </summary>
        public FInt BeamLengthMultiplier;
        public int NumberBeamsToFire;
        public float DegreesOffsetPerBeam;
        /// <summary>
        /// Only ever set to true, by Recalculate_PostStrengthForSquadSet, when some mark produces
        /// positive damage for some death effect type.
        /// </summary>
        public bool HasAnyDeathEffectOffenses;

        /// <summary>
        /// Base knockback; AddedKnockbackPerShot is added × (ordinal − 1) per mark, with no cap.
        /// </summary>
        public int BaseKnockbackPerShot;
        public int AddedKnockbackPerShot;
        public FInt KnockbackPerShotToShipsMass_tXLessThan = FInt.Zero;
        /// <summary>
        /// NodeProcessor logs a note when this is set without a positive area of effect.
        /// </summary>
        public bool KnockbackAtTargetLocation = false;

        /// <summary>
        /// Read from "offset", and then split into OffsetDistance and OffsetAngle by
        /// ComputeBalanceStats_OneTimeOnly.
        /// </summary>
        public ZenmevelPoint Offset;
        /// <summary>
        /// These is the u-positive offset distance from the entity center
        /// A constant regardless of angling of whatever (like turning) causes the system to change its angular relation to its forEntity
        /// </summary>
        public int OffsetDistance;
        /// <summary>
        /// These is the u-positive offset angle from the entity center
        /// A constant regardless of angling of whatever (like turning) causes the system to change its angular relation to its forEntity
        /// </summary>
        public AngleRadians OffsetAngle;

        /// <summary>
        /// Resolved into SpawnsEntity by ComputeBalanceStats_OneTimeOnly. An unknown name leaves
        /// SpawnsEntity null without logging.
        /// </summary>
        internal string SpawnsEntity_Name = string.Empty;
        public GameEntityTypeData SpawnsEntity;

        /// <summary>
        /// Required on full Weapon records and resolved into ShotTypeData. An unknown name logs an
        /// error and leaves ShotTypeData null.
        /// </summary>
        internal string ShotType_Name = string.Empty;
        public GameEntityTypeData ShotTypeData;

        /// <summary>
        /// Copied from the parent entity in ComputeBalanceStats_OneTimeOnly. MarkStatsFor(int)
        /// clamps requests into this range, and GetMaxMark indexes with the maximum.
        /// </summary>
        private int parentEntityMaxMarkLevel = 0;
        private int parentEntityMinMarkLevel = 0;
        /// <summary>
        /// Guards ComputeBalanceStats_OneTimeOnly so only its first call does anything, even if a
        /// later call passes a different entity type.
        /// </summary>
        private bool hasComputedOneTimeBalanceStats = false;
        /// <summary>
        /// Must run after NodeProcessor and before either recalculation pass, because it allocates
        /// ForMark. Its results depend on the first entity type passed in.
        /// </summary>
        public void ComputeBalanceStats_OneTimeOnly( GameEntityTypeData entityData )
        {
            if ( hasComputedOneTimeBalanceStats )
                return;
            hasComputedOneTimeBalanceStats = true;

            // The minimum comes from the starting mark's ordinal, and the maximum from
            // MaxMarkLevel, both in ForMark index units.
            this.parentEntityMinMarkLevel = entityData.StartingMarkLevel.Ordinal;

            this.parentEntityMaxMarkLevel = entityData.MaxMarkLevel;
            if ( this.Base_Range != null )
            {
                this.IsMelee = this.Base_Range.IsMelee;
                // A range at or beyond the gravwell radius turns the range circle off, whatever
                // the XML said.
                if ( this.Base_Range.Range >= ExternalConstants.Instance.DistanceScale_GravwellRadius )
                    this.DoesNotDrawRangeCircle = true;//this is way too big, and would just be really irritating.
            }
            // Normalization example: number_beams_to_fire=3 with no multiplier ends as multiplier
            // 1, three beams and 0.5 degrees apart. beam_length_multiplier=2 alone ends as one
            // beam.
            if ( this.NumberBeamsToFire > 0 )
            {
                if ( this.BeamLengthMultiplier < FInt.One )
                    this.BeamLengthMultiplier = FInt.One;
            }
            if ( this.BeamLengthMultiplier > FInt.Zero )
            {
                if ( this.BeamLengthMultiplier < FInt.One )
                    this.BeamLengthMultiplier = FInt.One;
                if ( this.NumberBeamsToFire < 1 )
                    this.NumberBeamsToFire = 1;
                if ( this.NumberBeamsToFire > 1 )
                {
                    if ( DegreesOffsetPerBeam <= 0 )
                        DegreesOffsetPerBeam = 0.5f;
                }
            }

            // Null and empty names are skipped, so systems without a spawn or shot type keep null
            // references.
            if ( this.SpawnsEntity_Name != null && this.SpawnsEntity_Name.Length > 0 )
                this.SpawnsEntity = GameEntityTypeDataTable.Instance.GetRowByName( this.SpawnsEntity_Name, false, null );
            if ( this.ShotType_Name != null && this.ShotType_Name.Length > 0 )
            {
                this.ShotTypeData = GameEntityTypeDataTable.Instance.GetRowByName( this.ShotType_Name, false, null );
                if ( ShotTypeData == null )
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Bug: Could not find ShotTypeData for " + this.ShotType_Name, Verbosity.ShowAsError );
            }

            // Computes the distance and angle once from Offset. Firing code can then keep them
            // constant while the entity turns.
            Engine_Universal.GetVisuallyReliableDistanceAndAngle( this.Offset, out this.OffsetDistance, out this.OffsetAngle );

            // Diagnostic only, logged with DoNotShow verbosity; nothing is changed.
            if ( ShotsDetonateImmediately && this.Base_Range.Range > this.BaseShotAreaOfEffect && this.BeamLengthMultiplier <= FInt.Zero )
                ZenmevelDebugging.ZenmevelDebugLog( this.InternalName + " detonates AOE immediately but has a range of " + this.Base_Range.Range + " compared to an AOE range of " + this.BaseShotAreaOfEffect + ".  This will lead to very undesirable results!", Verbosity.DoNotShow );

            // ForMark is sized to the parent's ForMark array, so an index is a mark ordinal. Each
            // constructor reads entityData.ForMark[i] and Balance_MarkLevelTable.RowsByOrdinal[i]
            // at that same index.
            ForMark = new MarkLevelStats[entityData.ForMark.Length];
            for ( int i = 0; i < ForMark.Length; i++ )
                ForMark[i] = new MarkLevelStats( this, entityData, i );
        }

        /// <summary>
        /// First balance pass. It logs an error and does nothing when ForMark has not been built
        /// yet.
        /// </summary>
        public void RecalculateSystemBalance_PreStrengthForSquadSet( GameEntityTypeData entityData )
        {
            if ( ForMark == null )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( entityData.InternalName + ": Problem in RecalculateSystemBalance_PreStrengthForSquadSet. ForMark is null", Verbosity.ShowAsError );
                return;
            }
            for ( int i = 0; i < ForMark.Length; i++ )
               ForMark[i].Recalculate_PreStrengthForSquadSet();
        }

        /// <summary>
        /// Second balance pass. Unlike the first, it has no null check, so
        /// ComputeBalanceStats_OneTimeOnly must already have run.
        /// </summary>
        public void RecalculateSystemBalance_PostStrengthForSquadSet( GameEntityTypeData entityData )
        {
            //the PreStrength has to be first, because they compute the DPS for each mark level based on their mark level
            //and then, in this pass, they need to be weighted based on their squadset

            for ( int i = 0; i < ForMark.Length; i++ )
               ForMark[i].Recalculate_PostStrengthForSquadSet();
        }

        /// <summary>
        /// Returns the stats at the parent's MaxMarkLevel, which must be a valid index into
        /// ForMark.
        /// </summary>
        public MarkLevelStats GetMaxMark()
        {
            return ForMark[this.parentEntityMaxMarkLevel];
        }

        /// <summary>
        /// Loads one XML row into this object and is called before any balance computation. On
        /// partial records, required attributes become optional and the death-effect table is not
        /// reset, so earlier values stay.
        /// </summary>
        public void NodeProcessor( ZenmevelXMLElement Data )
        {
            if ( this.InternalName == null || this.InternalName.Length == 0 )
                ZenmevelDebugging.ZenmevelDebugLog( "null InternalName on EntitySystemTypeData for element with xml:\n" + Data.OuterXml, Verbosity.DoNotShow );

            // DisplayName is read before the error-log sub-row name is set, so any error from it
            // is not tagged with this row.
            Data.Fill( "display_name", ref this.DisplayName, false );
            // Errors are tagged with this row's name while it is parsed. The child loops append a
            // suffix and restore it, and the method clears it at the end.
            ZenmevelXML.CurrentErrorLog_SubRowName = this.InternalName;

            //here we copy it from the base type, if there is one, just for this one level of inheritance, and do not set HasReadData ourselves so it can be overridden elsewhere
            //note: We do it before Read, so that things in the subclass will overwrite the original
            EntitySystemTypeData Original = null;
            // An optional copy_from names an earlier row of the same table to inherit from.
            Data.Fill( "copy_from", EntitySystemTypeDataTable.Instance, ref Original, false, null );
            List<string> BlankIgnoreList = new List<string>();
            //We fill below this systemTypeData in two main cases. #1 is when we're not reading a partial record, and there is data that was filled in above
            //we want to copy all non-found attributes down.
            if ( Original != null && !this.HasReadData )
            {
                // A null RawElement means the copied-from row has not been parsed yet; an error is
                // logged and nothing is inherited.
                if ( Original.RawElement == null )
                    EntitySystemTypeDataTable.Instance.LogError( "row " + this.InternalName + " has copy_from='" + Original.InternalName + "' but that is not defined before this one!" );
                else
                    Original.RawElement.CopyAttributesIntoBlanksOf( Data, null, BlankIgnoreList );
            }

            Data.Fill( "offset", ref this.Offset, false );
            // Category is read before anything that depends on it: the firing_timing requirement
            // and the Weapon-only branch below.
            Data.FillEnum( "category", ref this.Category, !ZenmevelXML.ReadingPartialRecord );
            Data.FillEnum( "firing_timing", ref this.FiringTiming, ( !ZenmevelXML.ReadingPartialRecord ) && (this.Category != EntitySystemCategory.Passive) );
            Data.Fill( "hits_all_intersecting_targets", ref this.HitsAllIntersectingTargets, false );
            Data.Fill( "fires_from_any_range", ref this.FiresFromAnyRange, false );
            Data.Fill( "fires_salvos_sequentially", ref this.FiresSalvoSequentially, false );
            Data.Fill( "area_of_effect_size", ref this.BaseShotAreaOfEffect, false );
            Data.Fill( "area_of_effect_size_added_per_mark", ref this.AddedShotAreaOfEffectPerMark, false );
            Data.Fill( "maximum_number_of_targets_hit_per_shot", ref this.MaximumNumberOfTargetsHitPerShot, false );
            Data.Fill( "aoe_spreads_damage_among_available_targets", ref this.AOESpreadsDamageAmongAvailableTargets, false );

            Data.Fill( "aoe_hits_friendly_targets", ref this.AOEHitsFriendlyTargets, false );
            Data.Fill( "does_not_draw_range_circle", ref this.DoesNotDrawRangeCircle, false );
            Data.Fill( "only_fires_on_death", ref this.OnlyFiresOnDeath, false );
            Data.Fill( "only_targets_mobile_units", ref this.OnlyTargetsMobileUnits, false );
            Data.Fill( "only_targets_static_units", ref this.OnlyTargetsStaticUnits, false );

            Data.Fill( "description", ref this.Description, false );
            Data.Fill( "spawns_entity", ref this.SpawnsEntity_Name, false );
            Data.Fill( "whiteout_seconds", ref this.WhiteoutSeconds, false );
            Data.Fill( "shots_detonate_immediately", ref this.ShotsDetonateImmediately, false );
            Data.Fill( "max_stacks_allowed_to_kill_per_shot", ref this.MaxStacksToKill, false );
            Data.Fill( "stack_damage_multiplier", ref this.StackDamageMultiplier, false );
            // Reads "offset" a second time into the same field, with the same result as the first
            // read.
            Data.Fill( "offset", ref this.Offset, false );
            Data.Fill( "gravity_range", Balance_RangeTable.Instance, ref this.BaseGravityRange, false, null );
            Data.Fill( "gravity_hits_engine_gx_less_than", ref this.GravityHitsEngine_gxLessThan, false );
            Data.Fill( "base_gravity_speed_multiplier", ref this.BaseGravitySpeedMultiplier, false );
            Data.Fill( "subtracted_gravity_speed_multiplier_per_mark", ref this.SubtractedGravitySpeedMultiplierPerMark, false );
            Data.Fill( "tachyon_range", Balance_RangeTable.Instance, ref this.Base_TachyonRange, false, null );
            Data.Fill( "tachyon_points", ref this.BaseTachyonPoints, false );
            Data.Fill( "tachyon_points_added_per_mark", ref this.TachyonPointsAddedPerLevel, false );
            Data.Fill( "tachyon_hits_albedo_less_than", ref this.TachyonHitsAlbedoLessThan, false );
            Data.Fill( "tractor_hits_albedo_less_than", ref this.TractorHitsAlbedoLessThan, false );
            Data.Fill( "tractor_hits_engine_gx_less_than", ref this.TractorHitsEngine_gxLessThan, false );
            Data.Fill( "tractor_range", Balance_RangeTable.Instance, ref this.Base_TractorRange, false, null );
            Data.Fill( "tractor_count", ref this.BaseTractorCount, false );
            Data.Fill( "tractor_count_added_per_mark", ref this.TractorCountAddedPerLevel, false );
            Data.Fill( "cloaking_points", ref this.BaseCloakingPoints, false );
            Data.Fill( "cloaking_points_added_per_mark", ref this.CloakingPointsAddedPerLevel, false );

            // These two set the mark window used by each
            // MarkLevelStats.IsFunctionalAtThisMarkLevel.
            Data.Fill( "min_mark_level_to_function", ref this.MinMarkLevelToFunction, false );
            Data.Fill( "max_mark_level_to_function", ref this.MaxMarkLevelToFunction, false );

            // Only Weapon rows read damage, salvo, beam, shot, range, speed, rate-of-fire and
            // effect attributes; other categories keep their defaults.
            if ( this.Category == EntitySystemCategory.Weapon )
            {
                Data.Fill( "shots_per_salvo", ref this.ShotsPerSalvo, false );
                // A missing or non-positive value becomes 1, so DPS is never multiplied by zero
                // here.
                if ( this.ShotsPerSalvo < 1 )
                    this.ShotsPerSalvo = 1;
                // Required on full records, so every full weapon row must name its damage, shot
                // type, range, shot speed and rate of fire.
                Data.Fill( "damage_per_shot", ref this.OriginalBaseDamagePerShot_DoNotAlter, !ZenmevelXML.ReadingPartialRecord );
                Data.Fill( "beam_length_multiplier", ref this.BeamLengthMultiplier, false );
                Data.Fill( "number_beams_to_fire", ref this.NumberBeamsToFire, false );
                Data.Fill( "degrees_offset_per_beam", ref this.DegreesOffsetPerBeam, false );
                Data.Fill( "shot_type_data", ref this.ShotType_Name, !ZenmevelXML.ReadingPartialRecord );
                Data.Fill( "range", Balance_RangeTable.Instance, ref this.Base_Range, !ZenmevelXML.ReadingPartialRecord, null );
                Data.Fill( "shot_speed", Balance_ShotSpeedTable.Instance, ref this.Base_ShotSpeed, !ZenmevelXML.ReadingPartialRecord, null );
                Data.Fill( "rate_of_fire", Balance_RateOfFireTable.Instance, ref this.Base_RateOfFire, !ZenmevelXML.ReadingPartialRecord, null );
                Data.Fill( "overdrives_shields", ref this.OverdrivesShields, false );
                Data.Fill( "added_target_evaluator", TargetEvaluatorTypeDataTable.Instance, ref this.TargetEvaluator, false, null );

                Data.Fill( "base_engine_stun_per_shot", ref this.BaseEngineStunPerShot, false );
                Data.Fill( "added_engine_stun_per_shot_per_mark", ref this.AddedEngineStunPerShotPerMark, false );
                Data.Fill( "engine_stun_to_engine_gx_less_than", ref this.EngineStunToEngine_gxLessThan, false );
                Data.Fill( "max_engine_stun_seconds", ref this.MaxEngineStunSeconds, false );
                Data.Fill( "base_paralysis_seconds_per_shot", ref this.BaseParalysisSecondsPerShot, false );
                Data.Fill( "added_paralysis_seconds_per_shot_per_mark", ref this.AddedParalysisSecondsPerShotPerMark, false );
                Data.Fill( "paralysis_to_ships_mass_tx_less_than", ref this.ParalysisToShipsMass_tXLessThan, false );

                Data.Fill( "ion_damage_to_albedo_less_than", ref this.IonDamageToAlbedoLessThan, false );
                Data.Fill( "ion_percentage_per_mark_level_lower", ref this.IonPercentagePerMarkLevelLower, false );
                Data.Fill( "base_enemy_weapon_reload_slowing_seconds_per_shot", ref this.BaseEnemyWeaponReloadSlowingSecondsPerShot, false );
                Data.Fill( "added_enemy_weapon_reload_slowing_seconds_per_shot_per_mark", ref this.AddedEnemyWeaponReloadSlowingSecondsPerShotPerMark, false );
                Data.Fill( "enemy_weapon_reload_slowing_to_armor_mm_less_than", ref this.EnemyWeaponReloadSlowingSecondsArmor_mmLessThan, false );
                Data.Fill( "max_enemy_weapon_reload_slowing_seconds", ref this.MaxEnemyWeaponReloadSlowingSeconds, false );

                Data.Fill( "base_knockback_per_shot", ref this.BaseKnockbackPerShot, false );
                Data.Fill( "added_knockback_per_shot_per_mark", ref this.AddedKnockbackPerShot, false );
                Data.Fill( "knockback_to_ships_mass_tx_less_than", ref this.KnockbackPerShotToShipsMass_tXLessThan, false );
                Data.Fill( "knockback_at_target_location", ref this.KnockbackAtTargetLocation, false );

                Data.Fill( "base_percent_damage_bypasses_personal_shields", ref this.BasePercentDamageBypassesPersonalShields, false );
                Data.Fill( "added_percent_damage_bypasses_personal_shields_per_mark", ref this.AddedPercentDamageBypassesPersonalShieldsPerMarkLevel, false );

                List<ZenmevelXMLElement> Children;
                // Full records start from a table where every death effect type maps to its first
                // offense tier. Partial records keep whatever mapping already exists.
                if ( !ZenmevelXML.ReadingPartialRecord )
                {
                    this.DeathEffectOffenses.Clear();
                    for ( int i = 0; i < DeathEffectTypeTable.Instance.Rows.Count; i++ )
                    {
                        DeathEffectType curType = DeathEffectTypeTable.Instance.Rows[i];
                        DeathEffectOffenses[curType] = curType.OffenseTiers[0];
                    }
                }
                // Each death_effect_damage child names a type and a tier and overrides that type's
                // entry.
                Children = Data.GetChildrenOfType( "death_effect_damage" );
                ZenmevelXML.CurrentErrorLog_SubRowName += "death_effect_damage";
                for ( int i = 0; i < Children.Count; i++ )
                {
                    ZenmevelXMLElement curChild = Children[i];
                    DeathEffectType curType = null;
                    // The type is required on each child. A child's entry replaces the inherited
                    // or default tier for that type.
                    curChild.Fill( "type", DeathEffectTypeTable.Instance, ref curType, true, null );//if this child is filled, then do not check BlankIgnoreList, because we ALWAYS want to override the ones from the parent
                    // A missing tier_name is only logged, with DoNotShow verbosity; GetString is
                    // still called and its result is looked up as a tier name.
                    if ( !curChild.HasAttribute( "tier_name" ) )
                        ZenmevelDebugging.ZenmevelDebugLog( "Missing tier_name on DeathEffect for " + this.InternalName, Verbosity.DoNotShow );
                    string tierStr = curChild.GetString( "tier_name" );
                    DeathEffectOffenses[curType] = curType.GetOffenseTierByName( tierStr );
                }
                ZenmevelXML.CurrentErrorLog_SubRowName = this.InternalName;

                // Each outgoing_damage_modifier child becomes one DamageModifier. The modifier
                // lists are appended to and never cleared here.
                Children = Data.GetChildrenOfType("outgoing_damage_modifier");
                ZenmevelXML.CurrentErrorLog_SubRowName += "outgoing_damage_modifier";
                for ( int i = 0; i < Children.Count; i++ )
                {
                    ZenmevelXMLElement curChild = Children[i];
                    DamageModifier modifier = new DamageModifier( curChild, true );
                    switch ( modifier.AppliesTo )
                    {
                        case DamageModifierAppliesTo.Everything: this.OutgoingDamageModifiers_Everything.Add( modifier ); break;
                        case DamageModifierAppliesTo.HullOnly: this.OutgoingDamageModifiers_HullOnly.Add( modifier ); break;
                        case DamageModifierAppliesTo.PersonalShieldOnly: this.OutgoingDamageModifiers_PersonalShieldsAndAllShields.Add( modifier ); break;
                        // AllShields modifiers are added to two lists, so the personal-shield list
                        // holds both personal-only and all-shield modifiers.
                        case DamageModifierAppliesTo.AllShields: this.OutgoingDamageModifiers_AllShields.Add( modifier ); this.OutgoingDamageModifiers_PersonalShieldsAndAllShields.Add( modifier ); break;
                        // Unknown AppliesTo values are logged but fall through, so the modifier
                        // still lands in FullList.
                        default: ZenmevelDebugging.ZenmevelDebugLog( "Unknown damageModifier.AppliesTo: DamageModifierAppliesTo." + modifier.AppliesTo + " on " + this.InternalName, Verbosity.DoNotShow ); break;
                    }
                    this.OutgoingDamageModifiers_FullList.Add( modifier );

                    // Only AttackDistance modifiers trigger a note; other BasedOn values pass
                    // silently.
                    switch ( modifier.BasedOn )
                    {
                        case DamageModifierBasedOn.AttackDistance:
                            ZenmevelDebugging.ZenmevelDebugLog( "Note: You're using a AttackDistance damage modifier for outgoing damage on " + this.InternalName + ".  There's a good chance that may make AI decisions a little suboptimal relating to what this ship targets.", Verbosity.ShowAsError );
                            break;
                    }
                }
                ZenmevelXML.CurrentErrorLog_SubRowName = this.InternalName;

                // Knockback at the target location needs a positive area of effect to touch
                // anything besides the primary target, hence the note.
                if ( this.KnockbackAtTargetLocation && !( BaseShotAreaOfEffect > 0 ) )
                    ZenmevelDebugging.ZenmevelDebugLog( "Note: You've set knockback_at_target_location to true on " + this.InternalName +
                        ", but haven't defined an area of effect with area_of_effect_size! Knockback only affects ships other than the primary target hit when knockback_at_target_location is set", Verbosity.DoNotShow );
            }
            // Clears the sub-row name so errors from later rows are not tagged with this one.
            ZenmevelXML.CurrentErrorLog_SubRowName = string.Empty;
        }

        /// <summary>
        /// Uses EffectiveMark directly as the ForMark index, without the clamping that the int
        /// overload performs.
        /// </summary>
        public MarkLevelStats MarkStatsFor( Fleet.Membership FleetMembership )
        {
            int mark = FleetMembership.EffectiveMark;
            return ForMark[mark];
        }

        /// <summary>
        /// Clamps into the parent's mark range before indexing. With a range of 1 to 7, a request
        /// for 9 returns ForMark[7] and a request for 0 returns ForMark[1].
        /// </summary>
        public MarkLevelStats MarkStatsFor( int UseThisMarkLevelUnlessOutOfRange )
        {
            int mark = UseThisMarkLevelUnlessOutOfRange;
            if ( mark > this.parentEntityMaxMarkLevel )
                mark = this.parentEntityMaxMarkLevel;
            if ( mark < this.parentEntityMinMarkLevel )
                mark = this.parentEntityMinMarkLevel;
            return ForMark[mark];
        }

        /// <summary>
        /// Null until ComputeBalanceStats_OneTimeOnly runs; afterwards it holds one entry per
        /// parent mark ordinal.
        /// </summary>
        public MarkLevelStats[] ForMark = null;

        /// <summary>
        /// Holds this system's derived values for one mark ordinal of one entity type. The
        /// constructor records the mark, the two pre-strength passes fill the numbers, and the
        /// Calculate methods scale them for a particular squad, faction or planet.
        /// </summary>
        public class MarkLevelStats
        {
            public Balance_MarkLevel MarkLevel;
            /// <summary>
            /// The parent entity type's stats for the same ordinal. Its TypeData supplies the
            /// entity-wide multipliers and the strikecraft, turret and special-type checks.
            /// </summary>
            private GameEntityTypeData.MarkLevelStats EntityForMark;
            private EntitySystemTypeData TypeData;

            /// <summary>
            /// Per-mark results written by Recalculate_PreStrengthForSquadSet; each is recomputed
            /// from the type data on every call.
            /// </summary>
            public int ShotAreaOfEffect;
            public int TachyonRange;
            public int TachyonPoints;
            public int TractorRange;
            public int TractorCount;
            public int GravityRange;
            public int ShotSpeed;
            /// <summary>
            /// Whole seconds between salvos; it is the divisor in the DPS formula.
            /// </summary>
            public int SecondsPerSalvo;
            public int CloakingPoints;

            /// <summary>
            /// Base gravity multiplier minus the per-mark subtraction, floored at
            /// MinGravityMultiplier.
            /// </summary>
            public FInt GravitySpeedMultiplier;

            public int EngineStunPerShot;
            public int ParalysisSecondsPerShot;

            public FInt PercentDamageBypassesPersonalShields;

            public int EnemyWeaponReloadSlowingSecondsPerShot;

            public int KnockbackPerShot;

            /// <summary>
            /// Damage after the entity multiplier, the mark AttackMultiplier and the galaxy
            /// attack-power setting. Recalculate_PostStrengthForSquadSet scales this value per
            /// death effect.
            /// </summary>
            public int BaseDamagePerShot;
            /// <summary>
            /// Copied from the entity type; when true, the mark's AttackMultiplier is skipped.
            /// </summary>
            public bool DoesNotUseMultipliersFromMarkLevel = false;
            /// <summary>
            /// Damage after the entity-wide multiplier but before the mark and galaxy-setting
            /// multipliers. It feeds OriginalBaseDPS.
            /// </summary>
            private int OriginalBaseDamagePerShot_DoesNotIncreaseWithMarkLevel;
            public FInt BaseDPS;
            /// <summary>
            /// Fixed at construction from the inclusive mark window on the type data.
            /// </summary>
            public bool IsFunctionalAtThisMarkLevel = true;
            public int BaseRange;
            /// <summary>
            /// Starts at 0.9 times the BaseRange, then caps at 18000
            /// This is an updated version of the rule in AIW1: 90% of weapon range up to 18km.
            /// </summary>
            public int BaseKitingDistance;

            /// <summary>
            /// The largest modifier multiplier for this ordinal, never below 1.
            /// </summary>
            public FInt MaxDamageMultiplier = FInt.One;
            public FInt BaseTheoreticalMaxDamage = FInt.Zero;
            public FInt OriginalBaseDPS;
            /// <summary>
            /// Death-effect damage per shot for each type, filled by
            /// Recalculate_PostStrengthForSquadSet; types with a null tier get no entry.
            /// </summary>
            public readonly ZenmevelSparseLookup<DeathEffectType, int> DeathEffectDamagePerShotByType = new ZenmevelSparseLookup<DeathEffectType, int>();

            /// <summary>
            /// Returns one unless the squad sits on a planet and belongs to an AI faction. A guard
            /// post on a planet whose guard posts are hacked returns 0.75. Otherwise a turret on a
            /// planet whose turrets are hacked returns 0.5. A guard post that is also a turret
            /// reaches the turret check only when guard posts are not hacked. Null squads return
            /// one.
            /// </summary>
            public FInt CalculateDamageMultiplierForIndividualShip( GameEntity_Squad squad )
            {
                if ( squad == null )
                    return FInt.One;
                if ( squad.Planet != null )
                {
                    if ( squad.PlanetFaction != null && squad.PlanetFaction.Faction != null && squad.PlanetFaction.Faction.Type == FactionType.AI )
                    {
                        switch ( squad.TypeData.SpecialType )
                        {
                            case SpecialEntityType.GuardPost:
                                if ( squad.Planet.AreAIGuardPostsWeakenedByHack )
                                    return FInt.FromParts( 0, 750 );
                                break;
                        }
                        if ( squad.TypeData.IsTurret )
                        {
                            if ( squad.Planet.AreAITurretsWeakenedByHack )
                                return FInt.FromParts( 0, 500 );
                        }
                    }
                }
                return FInt.One;
            }

            /// <summary>
            /// Null squads and ranges above 999999 keep a multiplier of one. Otherwise the squad's
            /// faction, if any, and planet decide.
            /// </summary>
            public FInt CalculateRangeMultiplierForIndividualShip( GameEntity_Squad squad )
            {
                if ( squad == null )
                    return FInt.One;
                if ( this.BaseRange > 999999 )
                    return FInt.One;

                return CalculateRangeMultiplierForFactionAndPlanet( squad.PlanetFaction == null ? null : squad.PlanetFaction.Faction, squad.Planet );
            }

            /// <summary>
            /// Checks the entity type these stats belong to rather than a squad's own type. For AI
            /// factions, a guard post on a hacked planet returns 0.5, and otherwise a turret on a
            /// hacked planet returns 0.25. Null faction, non-AI factions and ranges above 999999
            /// return one.
            /// </summary>
            public FInt CalculateRangeMultiplierForFactionAndPlanet( Faction faction, Planet planet )
            {
                if ( faction == null )
                    return FInt.One;
                if ( this.BaseRange > 999999 )
                    return FInt.One;
                if ( faction.Type == FactionType.AI )
                {
                    switch ( EntityForMark.TypeData.SpecialType )
                    {
                        case SpecialEntityType.GuardPost:
                            if ( planet != null )
                            {
                                if ( planet.AreAIGuardPostsWeakenedByHack )
                                    return FInt.FromParts( 0, 500 );
                            }
                            break;
                    }
                    if ( EntityForMark.TypeData.IsTurret )
                    {
                        if ( planet != null && planet.AreAITurretsWeakenedByHack )
                            return FInt.FromParts( 0, 250 );
                    }
                }
                return FInt.One;
            }

            /// <summary>
            /// Skips the multiply when the multiplier is exactly one, so unmodified ships get
            /// BaseDamagePerShot unchanged. For example, 100 damage on a hacked AI guard post
            /// becomes 100 × 0.75 = 75.
            /// </summary>
            public int CalculateActualDamagePerShot( GameEntity_Squad squad )
            {
                FInt multiplier = this.CalculateDamageMultiplierForIndividualShip( squad );
                if ( multiplier == FInt.One )
                    return this.BaseDamagePerShot;
                return ( this.BaseDamagePerShot * multiplier ).IntValue;
            }

            /// <summary>
            /// Same pattern as damage per shot, applied to the fractional BaseDPS without
            /// conversion to int.
            /// </summary>
            public FInt CalculateActualDPS( GameEntity_Squad squad )
            {
                FInt multiplier = this.CalculateDamageMultiplierForIndividualShip( squad );
                if ( multiplier == FInt.One )
                    return this.BaseDPS;
                return this.BaseDPS * multiplier;
            }

            /// <summary>
            /// Scales BaseTheoreticalMaxDamage by the same per-ship damage multiplier.
            /// </summary>
            public FInt CalculateActualTheoreticalMaxDamage( GameEntity_Squad squad )
            {
                FInt multiplier = this.CalculateDamageMultiplierForIndividualShip( squad );
                if ( multiplier == FInt.One )
                    return this.BaseTheoreticalMaxDamage;
                return this.BaseTheoreticalMaxDamage * multiplier;
            }

            /// <summary>
            /// A squad on a hacked planet gets a reduced range. For a turret with 8000 range, the
            /// result is 8000 × 0.25 = 2000.
            /// </summary>
            public int CalculateActualRange( GameEntity_Squad squad )
            {
                FInt multiplier = this.CalculateRangeMultiplierForIndividualShip( squad );
                if ( multiplier == FInt.One )
                    return this.BaseRange;
                return ( this.BaseRange * multiplier ).IntValue;
            }

            /// <summary>
            /// Variant for callers that have a faction and planet but no squad; a null faction
            /// returns the unscaled range.
            /// </summary>
            public int CalculateActualRange( Faction faction, Planet planet )
            {
                if ( faction == null )
                    return this.BaseRange;
                FInt multiplier = this.CalculateRangeMultiplierForFactionAndPlanet( faction, planet );
                if ( multiplier == FInt.One )
                    return this.BaseRange;
                return ( this.BaseRange * multiplier ).IntValue;
            }

            /// <summary>
            /// Kiting distance shrinks by the same range multiplier, so it stays proportional to
            /// the reduced range.
            /// </summary>
            public int CalculateActualKitingDistance( GameEntity_Squad squad )
            {
                FInt multiplier = this.CalculateRangeMultiplierForIndividualShip( squad );
                if ( multiplier == FInt.One )
                    return this.BaseKitingDistance;
                return ( this.BaseKitingDistance * multiplier ).IntValue;
            }

            /// <summary>
            /// Only records references and the functional flag; no numbers are computed until
            /// Recalculate_PreStrengthForSquadSet.
            /// </summary>
            public MarkLevelStats( EntitySystemTypeData typeData, GameEntityTypeData entityData, int Mark )
            {
                this.MarkLevel = Balance_MarkLevelTable.RowsByOrdinal[Mark];
                this.TypeData = typeData;
                this.EntityForMark = entityData.ForMark[Mark];
                this.DoesNotUseMultipliersFromMarkLevel = entityData.DoesNotUseMultipliersFromMarkLevel;
                // With the defaults of -99 and 99, every valid ordinal is functional.
                this.IsFunctionalAtThisMarkLevel = TypeData.MinMarkLevelToFunction <= Mark && Mark <= TypeData.MaxMarkLevelToFunction;
            }

            /// <summary>
            /// Rebuilds every per-mark value from the unaltered type data, so repeated calls give
            /// the same result. Shared type data is touched in one case: MaxEngineStunSeconds may
            /// be replaced.
            /// </summary>
            public void Recalculate_PreStrengthForSquadSet()
            {
                // Per-mark additions use ordinal − 1, so mark 1 gets only the base values and mark
                // 3 gets two increments.
                int markLevel = this.MarkLevel.Ordinal - 1;
                // When the type has no range row, BaseRange keeps its previous value, which is 0
                // on first use.
                if ( TypeData.Base_Range != null )
                    this.BaseRange = TypeData.Base_Range.Range;

                // The entity-wide range multiplier is applied only when it is positive and differs
                // from one.
                if ( EntityForMark.TypeData.RangeMultiplierToAllWeapons != FInt.One && EntityForMark.TypeData.RangeMultiplierToAllWeapons > FInt.Zero )
                    this.BaseRange = ( this.BaseRange * EntityForMark.TypeData.RangeMultiplierToAllWeapons ).IntValue;

                // Kiting distance is 90% of range, capped at 18000. A range of 10000 gives 9000,
                // and a range of 30000 gives 27000, capped to 18000.
                this.BaseKitingDistance = ( this.BaseRange * FInt.FromParts( 0, 900 ) ).IntValue;
                if ( this.BaseKitingDistance > 18000 )
                    this.BaseKitingDistance = 18000;

                // Starts from the unaltered damage so earlier passes do not compound.
                this.BaseDamagePerShot = TypeData.OriginalBaseDamagePerShot_DoNotAlter;

                // The entity-wide damage multiplier is applied the same way as the range
                // multiplier: only when positive and not one.
                if ( EntityForMark.TypeData.DamageMultiplierToAllWeapons > FInt.Zero && EntityForMark.TypeData.DamageMultiplierToAllWeapons != FInt.One )
                    this.BaseDamagePerShot = ( this.BaseDamagePerShot * ( EntityForMark.TypeData.DamageMultiplierToAllWeapons ) ).IntValue;

                this.OriginalBaseDamagePerShot_DoesNotIncreaseWithMarkLevel = this.BaseDamagePerShot;
                //These are where damage actually increases when mark level advances
                if ( !this.DoesNotUseMultipliersFromMarkLevel )
                    this.BaseDamagePerShot = ( this.BaseDamagePerShot * this.MarkLevel.AttackMultiplier ).GetNearestIntPreferringHigher();

                // The galaxy attack-power setting applies only to positive damage. The strikecraft
                // flag is checked first, then the turret flag, then the special type; unmatched
                // types keep a bonus of one.
                if ( this.BaseDamagePerShot > 0 )
                {
                    FInt bonus = FInt.One;
                    if ( EntityForMark.TypeData.IsStrikecraft )
                        bonus = AIWar2GalaxySettingTable.GetFauxFIntValueFromSettingByName_DefaultOne_DuringGame( "StrikecraftAttackPower" );
                    else if ( EntityForMark.TypeData.IsTurret )
                        bonus = AIWar2GalaxySettingTable.GetFauxFIntValueFromSettingByName_DefaultOne_DuringGame( "TurretsGuardPostsAttackPower" );
                    else
                    {
                        switch ( EntityForMark.TypeData.SpecialType )
                        {
                            case SpecialEntityType.AIGuardian:
                            case SpecialEntityType.AIDireGuardian:
                            case SpecialEntityType.Frigate:
                            case SpecialEntityType.DroneFrigate:
                            case SpecialEntityType.LargeShipNotStackable:
                            case SpecialEntityType.LargeShipYesStacks:
                                bonus = AIWar2GalaxySettingTable.GetFauxFIntValueFromSettingByName_DefaultOne_DuringGame( "FrigatesGuardiansAttackPower" );
                                break;
                            case SpecialEntityType.SmallShipNotStackable:
                            case SpecialEntityType.SmallShipYesStacks:
                                bonus = AIWar2GalaxySettingTable.GetFauxFIntValueFromSettingByName_DefaultOne_DuringGame( "StrikecraftAttackPower" );
                                break;
                            case SpecialEntityType.DroneGeneral:
                                //drones go by whether they are stikcraft or frigates
                                bonus = AIWar2GalaxySettingTable.GetFauxFIntValueFromSettingByName_DefaultOne_DuringGame( "StrikecraftAttackPower" );
                                break;
                            case SpecialEntityType.GuardPost:
                                bonus = AIWar2GalaxySettingTable.GetFauxFIntValueFromSettingByName_DefaultOne_DuringGame( "TurretsGuardPostsAttackPower" );
                                break;
                            case SpecialEntityType.SpecialForcesSecretNinjaHideout:
                            case SpecialEntityType.NormalHumanCommandStation:
                            case SpecialEntityType.FactoryForPlayerMobileFleets:
                            case SpecialEntityType.Deprecated_EnergyCollector:
                                break;
                            default:
                                break;
                        }
                    }
                    // The bonus converts back to int through IntValue after multiplying.
                    if ( bonus != FInt.One )
                        this.BaseDamagePerShot = ( this.BaseDamagePerShot * bonus ).IntValue;
                }

                // Unlike most per-mark additions, area of effect adds its increment without a
                // markLevel > 0 check.
                this.ShotAreaOfEffect = TypeData.BaseShotAreaOfEffect + ( TypeData.AddedShotAreaOfEffectPerMark * markLevel );
                if ( TypeData.Base_TractorRange != null )
                    this.TractorRange = TypeData.Base_TractorRange.Range;
                if ( TypeData.Base_TachyonRange != null )
                    this.TachyonRange = TypeData.Base_TachyonRange.Range;
                if ( TypeData.BaseGravityRange != null )
                    this.GravityRange = TypeData.BaseGravityRange.Range;
                if ( TypeData.Base_ShotSpeed != null )
                    this.ShotSpeed = TypeData.Base_ShotSpeed.ShotSpeed;
                // A missing rate-of-fire row falls back to 10 seconds per salvo.
                if ( TypeData.Base_RateOfFire != null )
                    this.SecondsPerSalvo = TypeData.Base_RateOfFire.SecondsPerSalvo;
                else
                    this.SecondsPerSalvo = 10;

                this.CloakingPoints = TypeData.BaseCloakingPoints;
                // The cloaking, tachyon, stun, paralysis, shield bypass, reload slowing and
                // knockback additions all skip when markLevel is not positive or the increment is
                // zero.
                if ( markLevel > 0 && TypeData.CloakingPointsAddedPerLevel != 0 )
                    this.CloakingPoints += TypeData.CloakingPointsAddedPerLevel * markLevel;

                this.TachyonPoints = TypeData.BaseTachyonPoints;
                if ( markLevel > 0 && TypeData.TachyonPointsAddedPerLevel != 0 )
                    this.TachyonPoints += TypeData.TachyonPointsAddedPerLevel * markLevel;

                this.TractorCount = TypeData.BaseTractorCount;
                // Tractor count applies its increment without the markLevel > 0 check used by the
                // neighbouring stats.
                if ( TypeData.TractorCountAddedPerLevel != 0 )
                    this.TractorCount += TypeData.TractorCountAddedPerLevel * markLevel;

                this.GravitySpeedMultiplier = TypeData.BaseGravitySpeedMultiplier;
                if ( markLevel > 0 && TypeData.SubtractedGravitySpeedMultiplierPerMark != 0 )
                {
                    this.GravitySpeedMultiplier -= TypeData.SubtractedGravitySpeedMultiplierPerMark * markLevel;
                    // The floor is applied only inside this branch, so a base value below
                    // MinGravityMultiplier is kept when no subtraction occurs.
                    if ( this.GravitySpeedMultiplier < ExternalConstants.Instance.MinGravityMultiplier )
                        this.GravitySpeedMultiplier = ExternalConstants.Instance.MinGravityMultiplier;
                }

                this.EngineStunPerShot = TypeData.BaseEngineStunPerShot;
                if ( markLevel > 0 && TypeData.AddedEngineStunPerShotPerMark != 0 )
                    this.EngineStunPerShot += TypeData.AddedEngineStunPerShotPerMark * markLevel;
                // This writes into the shared type data, so the first mark recalculated sets the
                // cap for all later marks and entities that use this system.
                if ( !( TypeData.MaxEngineStunSeconds > 0 ) )
                    TypeData.MaxEngineStunSeconds = ExternalConstants.Instance.MaxEngineStun;
                // Caps per-shot engine stun; for example, 30 seconds against a cap of 20 becomes
                // 20.
                if ( TypeData.MaxEngineStunSeconds > 0 && this.EngineStunPerShot > TypeData.MaxEngineStunSeconds )
                    this.EngineStunPerShot = TypeData.MaxEngineStunSeconds;

                this.ParalysisSecondsPerShot = TypeData.BaseParalysisSecondsPerShot;
                if ( markLevel > 0 && TypeData.AddedParalysisSecondsPerShotPerMark != 0 )
                    this.ParalysisSecondsPerShot += TypeData.AddedParalysisSecondsPerShotPerMark * markLevel;

                this.PercentDamageBypassesPersonalShields = TypeData.BasePercentDamageBypassesPersonalShields;
                if ( markLevel > 0 && TypeData.AddedPercentDamageBypassesPersonalShieldsPerMarkLevel != 0 )
                    this.PercentDamageBypassesPersonalShields += TypeData.AddedPercentDamageBypassesPersonalShieldsPerMarkLevel * markLevel;

                this.EnemyWeaponReloadSlowingSecondsPerShot = TypeData.BaseEnemyWeaponReloadSlowingSecondsPerShot;
                if ( markLevel > 0 && TypeData.AddedEnemyWeaponReloadSlowingSecondsPerShotPerMark != 0 )
                    this.EnemyWeaponReloadSlowingSecondsPerShot += TypeData.AddedEnemyWeaponReloadSlowingSecondsPerShotPerMark * markLevel;
                // Reload slowing is capped only when a positive maximum is set.
                if ( TypeData.MaxEnemyWeaponReloadSlowingSeconds > 0 && this.EnemyWeaponReloadSlowingSecondsPerShot > TypeData.MaxEnemyWeaponReloadSlowingSeconds )
                    this.EnemyWeaponReloadSlowingSecondsPerShot = TypeData.MaxEnemyWeaponReloadSlowingSeconds;

                this.KnockbackPerShot = TypeData.BaseKnockbackPerShot;
                if ( markLevel > 0 && TypeData.AddedKnockbackPerShot != 0 )
                    this.KnockbackPerShot += TypeData.AddedKnockbackPerShot * markLevel;

                // DPS = damage × shots per salvo ÷ seconds per salvo. For example, 50 damage, 3
                // shots and 5 seconds give 30. OriginalBaseDPS follows the same steps without the
                // mark and galaxy multipliers.
                this.BaseDPS = this.BaseDamagePerShot;
                this.OriginalBaseDPS = this.OriginalBaseDamagePerShot_DoesNotIncreaseWithMarkLevel;

                this.BaseDPS = this.BaseDPS * TypeData.ShotsPerSalvo;
                this.OriginalBaseDPS = this.OriginalBaseDPS * TypeData.ShotsPerSalvo;

                this.BaseDPS /= this.SecondsPerSalvo;
                this.OriginalBaseDPS /= this.SecondsPerSalvo;
                this.MaxDamageMultiplier = FInt.One;
                FInt tempInt;
                // Takes the largest multiplier any outgoing modifier defines for this ordinal,
                // starting from one.
                for ( int i = 0; i < TypeData.OutgoingDamageModifiers_FullList.Count; i++ )
                {
                    tempInt = TypeData.OutgoingDamageModifiers_FullList[i].MultiplierForMark[MarkLevel.Ordinal];
                    if ( tempInt > this.MaxDamageMultiplier )
                        this.MaxDamageMultiplier = tempInt;
                }
                if ( TypeData.IonPercentagePerMarkLevelLower > FInt.Zero )
                {
                    // Ion systems scale with ordinal − 1, so mark 1 gives zero theoretical max
                    // damage here.
                    this.BaseTheoreticalMaxDamage = 999999 * ( TypeData.IonPercentagePerMarkLevelLower * ( MarkLevel.Ordinal - 1 ) );//has to be alone, since we don't do anything with damage mods
                }
                else
                {
                    // Non-ion systems take their best-case damage as the strongest modifier times
                    // per-shot damage.
                    this.BaseTheoreticalMaxDamage = this.MaxDamageMultiplier * this.BaseDamagePerShot; //has to be higher, obviously
                }
            }

            /// <summary>
            /// Requires Recalculate_PreStrengthForSquadSet to have set BaseDamagePerShot. Each
            /// death effect type with a tier gets damage = BaseDamagePerShot × AbilityMultiplier,
            /// rounded to the nearest integer preferring higher and floored at 0. For example, 100
            /// × 1.5 stores 150.
            /// </summary>
            public void Recalculate_PostStrengthForSquadSet()
            {
                for ( int i = 0; i < DeathEffectTypeTable.Instance.Rows.Count; i++ )
                {
                    DeathEffectType curType = DeathEffectTypeTable.Instance.Rows[i];
                    DeathEffectType.OffenseTier offenseTier = TypeData.DeathEffectOffenses[curType];
                    // A type whose lookup entry is null is skipped and gets no damage entry.
                    if ( offenseTier == null )
                        continue;
                    int damagePerShotForThisEffect = Math.Max( 0, ( BaseDamagePerShot * offenseTier.AbilityMultiplier ).GetNearestIntPreferringHigher() );
                    DeathEffectDamagePerShotByType[curType] = damagePerShotForThisEffect;
                    // Any positive result marks the type data as having death-effect offenses;
                    // zero results leave the flag as it was.
                    if ( damagePerShotForThisEffect > 0 )
                        TypeData.HasAnyDeathEffectOffenses = true;
                }
            }
        }
    }
}
