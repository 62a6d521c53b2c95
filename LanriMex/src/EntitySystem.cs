using System;
using System.IO;
using System.Collections.Generic;
using IxsaTia;
namespace LanriMex
{
    /// <summary>
    /// This is the weapon system that’s hanging off a simulation entity in the planet.  Every entity can have multiple of these, though in practice this is usually for weapon systems and the like.
    /// </summary>
    public class EntitySystem
    {
        public readonly EntitySystemTypeData TypeData;
        ///<summary>Note that this doesn’t account for a lot of things, and is just an AI directive.</summary>
        public bool IsAuthorizedToFire;
        ///<summary>Maintains the target that we’re currently shooting at if we are instead doing Focus Remains Dictate target selection</summary>
        public LazyLoadSquadWrapper CurrentFRDTarget;
        ///<summary>You can read from Parent.  NEVER WRITE DIRECTLY! </summary>
        public readonly GameEntity_Squad ParentEntity;

        ///<summary>If you handled an AIP rejection externally and want to save the code for later reuse, write directly to this.</summary>
        public ZenmevelRejectionReason ForShortTermPlanning_DisabledReason;
        ///<summary>If you handled an AIP rejection externally and want to save the code for later reuse, write directly to this.</summary>
        public ZenmevelRejectionReason ForShortTermPlanning_CannotBeFiredReason;
        /// <summary>This is the system’s stats calculated for their mark level, which gets filled out as soon as a squad copy is created, and then updated whenever the value is actually needed.</summary>
        public EntitySystemTypeData.MarkLevelStats DataForMark;

        internal void ClearForParentSquadReturningToPool()
        {
            // Resetting to these defaults lets a pooled squad reuse this object without carrying
            // over targets, cooldowns or stats.
            this.CurrentFRDPriority = -1;
            this.CurrentFRDTarget.SetInternalRef(null);
            this.ForShortTermPlanning_CannotBeFiredReason = ZenmevelRejectionReason.Unknown;
            this.ForShortTermPlanning_DisabledReason = ZenmevelRejectionReason.Unknown;
            this.IsAuthorizedToFire = false;
            this.LastTargetListPlanningCycle = 0;
            if ( this.targetPriorityList != null && this.targetPriorityList.Count > 0 )
                this.targetPriorityList.Clear();
            this.TimeFRDTargetExpires = 0;
            this.TimeUntilNextShot = FInt.Zero;
            this.LastGameSecondIFiredShot = 0;
            this.LastGameSecondMyShotHit = 0;
            this.LastTotalDamageMyShotDidCaused = 0;
            this.LastDamageAbortCode = 0;
            this.LastShotFireAbortCode = 0;
        }

        /// <summary>This is the shot cooldown, which gets decremented by tick time when you process shots.  When it gets to 0, then you can shoot.</summary>
        public FInt TimeUntilNextShot = FInt.Zero;
        /// <summary>Maintains the target that we’re currently shooting at</summary>
        public List<LazyLoadSquadWrapper> targetPriorityList = new List<LazyLoadSquadWrapper>();
        public int TimeFRDTargetExpires = 0;
        public int CurrentFRDPriority = 0;
        ///<summary>We don’t want to update this every loop anymore.  It's still okay to update every half second if the game is paused, because station functions and ship abilities won’t work while the game is paused anyway.</summary>
        public int LastTargetListPlanningCycle = -1;

        #region Debug Stats
        public int LastGameSecondIFiredShot = 0;
        public int LastGameSecondMyShotHit = 0;
        public int LastTotalDamageMyShotDidCaused = 0;
        public int LastDamageAbortCode = 0;
        public int LastShotFireAbortCode = 0;
        #endregion Debug Stats

        internal EntitySystem( GameEntity_Squad ParentEntity, EntitySystemTypeData TypeData )
        {
            this.ParentEntity = ParentEntity;
            this.TypeData = TypeData;
        }

        /// <summary>ONLY FOR USE BY ZENMEVEL CODE, DO NOT USE!</summary>
        internal EntitySystem()
        {
        }

        /// <summary>ONLY Zenmevel code can call this function.  Not a mod!  Not now, not ever!</summary>
	    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
        {
            EntitySystemTypeDataTable.Instance.SerializeByIndex( TypeData, Buffer );
            Buffer.AddItem( this.TimeUntilNextShot );
            Buffer.AddItem( this.IsAuthorizedToFire );
            // The target priority list is written only for network sync. Disk saves leave it out,
            // so a loaded game rebuilds it.
            if ( Buffer.IsNetworkInsteadOfDisk )
            {
                if ( this.targetPriorityList == null )
                    Buffer.AddItem( 0 );
                else
                {
                    Buffer.AddItem( this.targetPriorityList.Count );
                    for ( int i = 0; i < this.targetPriorityList.Count; i++ )
                        Buffer.AddItem( this.targetPriorityList[i].PrimaryKeyID );
                }
            }

            // The focus target, its expiry and its priority come last. DeserializeInto reads them
            // in this order.
            Buffer.AddItem( this.CurrentFRDTarget.PrimaryKeyID );
            Buffer.AddItem( this.TimeFRDTargetExpires );
            Buffer.AddItem( this.CurrentFRDPriority );
        }

        ///<summary>Note that you may be writing into an existing resultOrNull pointer, since this struct is being held as an ARRAY inside of the various entities.  So do not ASSUME that resultOrNull is null.  ONLY Zenmevel code can call this function.  Not a mod!  Not now, not ever!</summary>
        public static void DeserializeInto( EntitySystem resultOrNull, GameEntity_Squad ParentEntity, ZenmevelDeserializationBuffer Buffer, out bool WasAbleToFindType )
        {
            string InternalNameReadInThisCase;
            // The type index is always read, even when the type is unknown, so the rest of the
            // fields stay aligned in the buffer.
            EntitySystemTypeData Type = EntitySystemTypeDataTable.Instance.DeserializeByIndex( Buffer, out InternalNameReadInThisCase, "EntitySystemDeser" );
            // A null resultOrNull still consumes every field, so the buffer is advanced past this
            // system and the data is thrown away.
            if ( resultOrNull != null )
            { //You can't be merely pulling the system data out for logging, if you did that it’d be kind of pointless anyway
                if ( Type == null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( "Could not find EntitySystem with name (InternalName) of '" + (InternalNameReadInThisCase == null ? "NULL" : InternalNameReadInThisCase) + "'.  Note that if you renamed a GameEntity, you'll also need to make a LookupSwaps configuration entry for this system.", Verbosity.DoNotShow );
                    WasAbleToFindType = false;
                    resultOrNull = new EntitySystem();
                }
                else
                {
                    WasAbleToFindType = true;
                    if ( resultOrNull == null )
                        resultOrNull = new EntitySystem( ParentEntity, Type );
                }
            }
            else
            {
                WasAbleToFindType = false;
                if ( resultOrNull == null )
                    resultOrNull = new EntitySystem();
            }
            resultOrNull.TimeUntilNextShot = Buffer.ReadFInt();
            resultOrNull.IsAuthorizedToFire = Buffer.ReadBool();
            // Saves older than 0.770 hold two retired fields and a 64-bit target list. These are
            // read and discarded so the read stays aligned, and those saves have no focus fields
            // after them.
            if ( Buffer.FromGameVersion.GetLessThan( 0, 770 ) )
            {
                Buffer.ReadBool(); //ArcXPL_ImmuneToEverything
                Buffer.ReadString(); //CantBeHitReason
            }
            if ( Buffer.FromGameVersion.GetLessThan( 0, 770 ) )
            {
                int targetCount = Buffer.ReadInt32();
                for ( int i = 0; i < targetCount; i++ )
                    Buffer.ReadInt64();
            }
            else
            {
                if ( Buffer.IsNetworkInsteadOfDisk )
                {
                    int targetCount = Buffer.ReadInt32();
                    // A count of zero leaves the existing list in place. A positive count replaces
                    // it with a new one.
                    if ( targetCount > 0 )
                    {
                        resultOrNull.targetPriorityList = new List<LazyLoadSquadWrapper>();
                        for ( int i = 0; i < targetCount; i++ )
                            resultOrNull.targetPriorityList.Add( LazyLoadSquadWrapper.Create( Buffer.ReadInt32() ) );
                    }
                }
                // Saves older than 0.774 stored the focus target ID as 64 bits. Here it is cut
                // down to int.
                if ( Buffer.FromGameVersion.GetLessThan( 0, 774 ) )
                    resultOrNull.CurrentFRDTarget = LazyLoadSquadWrapper.Create( (int)Buffer.ReadInt64() );
                else
                    resultOrNull.CurrentFRDTarget = LazyLoadSquadWrapper.Create( Buffer.ReadInt32() );
                resultOrNull.TimeFRDTargetExpires = Buffer.ReadInt32();
                resultOrNull.CurrentFRDPriority = Buffer.ReadInt32();
            }
        }


        /// <summary>
        /// ONLY Zenmevel code can call this function.  Not a mod!  Not now, not ever!
        /// </summary>
        public int GetAttackPowerAgainst( GameEntity_Squad Target, ZenmevelCharacterBuffer tracingBuffer, bool IncludeOutsideFactors )
        {
            // Immunity checks come before tracing, so immune targets leave no trace output.
            if ( Target.Debug_IgnoresDamage || Target.TypeData.ImmuneToAllDamage )
                return 0;
            // A target stays immune for a fixed number of seconds after it is created.
            if ( Target.TypeData.ImmuneToAllDamageForSecondsAfterCreation > Target.GetSecondsSinceCreation() )
                return 0;
            bool tracing = tracingBuffer != null;
            if ( tracing )
                tracingBuffer.Add( "\n" ).Add( "Tracing GetAttackPowerAgainst for shot from " ).Add( this.TypeData.InternalName ).Add( " vs " ).Add( Target.TypeData.InternalName );

            FInt result = (FInt)DataForMark.CalculateActualDamagePerShot( ParentEntity );
            if ( tracing )
                tracingBuffer.Add( "\n" ).Add( "FInt result = (FInt)this.TypeData.DamagePerShot = " ).Add( result.ReadableString );
            
            // Stacked squads multiply the damage by 1 plus the extra stacks, capped at
            // Balance_BonusDamageForExtraStacks. Example: 4 extra stacks with a cap of 3 gives a
            // multiplier of 3.
            if ( ParentEntity.ExtraStackedSquadsInThis > 0 )
            {
                int multiplier = 1 + ParentEntity.ExtraStackedSquadsInThis;
                if ( multiplier > ExternalConstants.Instance.Balance_BonusDamageForExtraStacks )
                    multiplier = ExternalConstants.Instance.Balance_BonusDamageForExtraStacks;
                result *= multiplier;
            }
            
            // The game speed multiplier is applied before any modifiers, so they all scale from
            // the sped-up value.
            result *= World_AIW2.Instance.GameSpeedAttackMultiplier;

            // These factors apply only to planning estimates at the faction level. Any protecting
            // shield halves the estimate whatever its count.
            if ( IncludeOutsideFactors )
            {
                //includeOutsideFactors checks are for parts of the main logic shell that are pulling combat info in an overall kind of way for *planetfaction* level behavior
                //In particular, here I want to include the multipliers from possible overtake, and also from anything protecting the target
                result *= ParentEntity.PlanetFaction.CurrentAttackMultiplier;
                if ( ParentEntity.ProtectingShields.Count > 0 )
                    result /= 2;
            }

            if ( tracing )
                tracingBuffer.Add( "\n" ).Add( "result *= this.ParentEntity.PlanetFaction.CurrentAttackMultiplier = " ).Add( result.ReadableString );

            // Ion weapons take a different path. They replace normal damage with a fraction of the
            // target's shield or hull, and they skip all damage modifiers and stack multipliers.
            if ( TypeData.IonDamageToAlbedoLessThan > 0 && TypeData.IonPercentagePerMarkLevelLower > 0 )
            {
                // The target must be under the albedo limit and above the lowest mark, and the
                // attacker must be a higher mark than the target. Otherwise the shot does nothing.
                if ( !( Target.DataForMark.Albedo < TypeData.IonDamageToAlbedoLessThan && Target.DataForMark.MarkLevel.Ordinal > 0 ) //can't ion it down to 0
                    || !( ParentEntity.DataForMark.MarkLevel.Ordinal > Target.DataForMark.MarkLevel.Ordinal ) ) //1 or more less than attack in max
                    return 0;

                int levelDifference = ParentEntity.DataForMark.MarkLevel.Ordinal - Target.DataForMark.MarkLevel.Ordinal;
                if ( levelDifference <= 0 )
                    return 0;

                // The fraction grows with the mark gap and is capped at 1. Example: 0.25 per level
                // with a gap of 2 gives 0.5 of the target's full shield or hull points.
                FInt fMul = TypeData.IonPercentagePerMarkLevelLower * levelDifference;
                if ( fMul > FInt.One )
                    fMul = FInt.One;

                int curShieldPoints = Target.GetCurrentShieldPoints();
                // While the target has any shields left, the fraction is taken from its shield
                // maximum, not from its hull.
                if ( curShieldPoints > 0 )
                    result = Target.DataForMark.ShieldPoints * fMul;
                else
                    result = Target.DataForMark.HullPoints * fMul;

                if ( tracing )
                    tracingBuffer.Add( "\n" ).Add( "ion-insta-kill rule applies, result = " ).Add( result.ReadableString );

                return result.IntValue;
            }
            else
            {
                // Outgoing modifiers go first, with the attacker as subject. Incoming modifiers
                // follow, with the roles swapped. Later modifiers act on earlier results, so the
                // order of the lists matters.
                DamageModifier dmgMod;
                for ( int i = 0; i < TypeData.OutgoingDamageModifiers_Everything.Count; i++ )
                {
                    dmgMod = TypeData.OutgoingDamageModifiers_Everything[i];
                    result = dmgMod.ApplyIfMeetCriterias( ParentEntity, Target, result );
                }
                for ( int i = 0; i < Target.TypeData.IncomingDamageModifiers_Everything.Count; i++ )
                {
                    dmgMod = Target.TypeData.IncomingDamageModifiers_Everything[i];
                    result = dmgMod.ApplyIfMeetCriterias( Target, ParentEntity, result );
                }
                
                //currently shieldbearing can stack but the shields cannot be damaged, which is generally what stack damage is for
                if ( TypeData.StackDamageMultiplier > 1 && Target.ExtraStackedSquadsInThis > 0 && !( Target.ProtectingShields.Count > 0 ) )
                    result = result * TypeData.StackDamageMultiplier;
                
                return result.IntValue;
            }
        }

        public int GetEngineStunAgainst( GameEntity_Squad Target )
        {
            // Targets with no speed get no stun, because there is no engine to slow.
            if ( Target.DataForMark.Speed <= 0 ) //don't bother doing stun to dead things
                return 0;
            int result = DataForMark.EngineStunPerShot;
            if ( result <= 0 )
                return 0;
            // Engines at or above the system's threshold are immune to stun.
            if ( Target.TypeData.Engine_gx >= TypeData.EngineStunToEngine_gxLessThan )
                return 0;
            if ( Target.ProtectingShields.Count > 0 )
                return 0;
            // The stun added here is capped so that the target's total stun never goes past
            // MaxEngineStunSeconds. Example: a max of 10 with 7 current and 5 per shot adds 3.
            if ( TypeData.MaxEngineStunSeconds > 0 ) //if there is a max
            {
                if ( Target.CurrentEngineStunSeconds + result > TypeData.MaxEngineStunSeconds ) //if too much
                {
                    result = TypeData.MaxEngineStunSeconds - Target.CurrentEngineStunSeconds;
                    if ( result < 0 )//can't happen, but just in case
                        result = 0;
                }
            }
            return result;
        }

        public int GetParalysisAttackPowerAgainst( GameEntity_Squad Target )
        {
            // Mass at or above the threshold blocks paralysis. Shielded targets are also immune.
            if ( Target.TypeData.Mass_tX >= TypeData.ParalysisToShipsMass_tXLessThan )
                return 0;
            if ( Target.ProtectingShields.Count > 0 )
                return 0;
            return DataForMark.ParalysisSecondsPerShot;
        }
        
        public int GetWeaponReloadSlowingSecondsAgainst( GameEntity_Squad Target )
        {
            int result = DataForMark.EnemyWeaponReloadSlowingSecondsPerShot;
            if ( result <= 0 )
                return 0;
            if ( Target.TypeData.Armor_mm >= TypeData.EnemyWeaponReloadSlowingSecondsArmor_mmLessThan )
                return 0;
            if ( Target.ProtectingShields.Count > 0 )
                return 0;
            // Only targets that have a main offensive weapon can have their reload slowed.
            if ( Target.DataForMark.Computed_MainOffensiveWeaponSystemTypeData == null )
                return 0;
            // This uses the same capping as engine stun, applied to the target's added reload
            // seconds.
            if ( TypeData.MaxEnemyWeaponReloadSlowingSeconds > 0 ) //if there is a max
            {
                if ( Target.CurrentWeaponAddedReloadSeconds + result > TypeData.MaxEnemyWeaponReloadSlowingSeconds ) //if too much
                {
                    result = TypeData.MaxEnemyWeaponReloadSlowingSeconds - Target.CurrentWeaponAddedReloadSeconds;
                    if ( result < 0 )//can't happen, but just in case
                        result = 0;
                }
            }

            return result;
        }

        ///<summary>does not check for shields, you need to separately consider the implications of those.</summary>
        public int GetKnockbackPowerAgainst( GameEntity_Squad Target )
        {
            int result = DataForMark.KnockbackPerShot;
            // Knockback is only skipped when it is exactly zero. A negative value passes on to the
            // checks below.
            if ( result == 0 )
                return 0;
            if ( Target.TypeData.Mass_tX >= TypeData.KnockbackPerShotToShipsMass_tXLessThan )
                return 0;
            if ( !Target.TypeData.IsMobile )
                return 0;
            if ( Target.CurrentTractorPullOnThis > 0 )
                return 0;
            // Both outside protecting shields and the target's own shield radius block knockback.
            if ( Target.ProtectingShields.Count > 0 || Target.TypeData.BaseShieldRadius > 0 ) //don't knockback shielded things
                return 0;
            // Knockback falls off linearly with mass, reaching half strength at the threshold.
            // Example: threshold 100 and target mass 50 gives a ratio of 0.25, so a knockback of
            // 200 becomes 150. Targets at or above the threshold were already rejected above.
            FInt massRatio = Target.TypeData.Mass_tX / ( TypeData.KnockbackPerShotToShipsMass_tXLessThan * 2 ); //half as strongly knockbacked for every increment between heavy and light
            result = (int)( result * ( 1 - massRatio ) ); //NOTE: By basing this on TypeData.KnockbackPerShotToShipsMass_tXLessThan, this INTENTIONALLY is per-shot and not per-beam

            // A multi-beam system hits once per beam, so the per-shot knockback is split evenly
            // across the beams.
            if ( TypeData.BeamLengthMultiplier > 0 && TypeData.NumberBeamsToFire > 1 )
            {
                result /= TypeData.NumberBeamsToFire;
            }

            // The knockback halves once for each Balance_StacksToHalveKnockback extra stacks,
            // counting from zero. Example: with a step of 5 and 12 extra stacks, i runs 0, 5, 10,
            // giving three halvings. Any extra stack at all causes at least one halving.
            for ( int i = 0; i < Target.ExtraStackedSquadsInThis; i += ExternalConstants.Instance.Balance_StacksToHalveKnockback )
                result /= 2;

            return result;
        }

        ///<summary>NOTE: you should prefer to use this as described in the comment above the DeathEffectAttackPowerAgainstAndTriggerEffectIfDestroyed function on the GameEntity_Squad class, rather than calling it directly.</summary>
        public int GetDeathEffectAttackPowerAgainst( DeathEffectType Effect, GameEntity_Squad Target )
        {
            // Damage is looked up by effect type. A zero or negative value means this system has
            // no such effect.
            FInt result = (FInt)DataForMark.DeathEffectDamagePerShotByType[Effect];
            if ( result <= FInt.Zero )
                return 0;
            if ( Target.ProtectingShields.Count > 0 )
                return 0;
			
            return result.IntValue;
        }

        /// <summary>This is how long it has to wait until firing again.</summary>
        public int GetWeaponReloadTime( bool IncludeTemporaryConditions )
        {
            // Reload time is the base salvo time plus any reload slowing currently on the parent.
            int result = DataForMark.SecondsPerSalvo + ParentEntity.CurrentWeaponAddedReloadSeconds;
            return result;
        }

        /// <summary>Note that this always returns an integer, and is meant primarily to be used as an integer directly without requiring an intermediary FInt (which is a struct to avoid allocations)</summary>
        public int GetShotSpeed()
        {
            int result = DataForMark.ShotSpeed;
            return result;
        }

        public ZenmevelRejectionReason ComputeDisabledReason()
        {
            if ( !DataForMark.IsFunctionalAtThisMarkLevel )
                return ZenmevelRejectionReason.SystemNotFunctionalAtThisMarkLevel;
            return ComputeDisabledReason( ZenmevelRejectionReason.Unknown );
        }
        public ZenmevelRejectionReason ComputeDisabledReason( ZenmevelRejectionReason IgnoreReason )
        {
            if ( !DataForMark.IsFunctionalAtThisMarkLevel )
                return ZenmevelRejectionReason.SystemNotFunctionalAtThisMarkLevel;
            return this.ParentEntity.ComputeDisabledReason( IgnoreReason );
        }

        public ZenmevelRejectionReason ComputeDisabledReason_SystemOnly( ZenmevelRejectionReason IgnoreReason )
        {
            if ( !DataForMark.IsFunctionalAtThisMarkLevel )
                return ZenmevelRejectionReason.SystemNotFunctionalAtThisMarkLevel;
            
            // Only cloaking systems have ownership limits. Natural objects never cloak, and AI
            // guard posts only cloak on planets their own faction controls.
            if ( this.DataForMark != null && this.ParentEntity != null )
            {
                if ( DataForMark.CloakingPoints > 0 )
                {
                    switch ( this.ParentEntity.PlanetFaction.Faction.Type )
                    {
                        case FactionType.NaturalObject:
                            return ZenmevelRejectionReason.CloakingNotFunctionalForUnOwnedShips;
                        case FactionType.AI:
                            if ( this.ParentEntity.TypeData.SpecialType == SpecialEntityType.GuardPost && this.ParentEntity.Planet.GetControllingFaction() != this.ParentEntity.PlanetFaction.Faction )
                                return ZenmevelRejectionReason.CloakingNotFunctionalForGuardPostsOnNonAIPlanets;
                            break;
                    }
                }
            }

            return ZenmevelRejectionReason.Unknown;
        }

        public int GetKitingDistance( GameEntity_Squad Against, bool checkCooldown = false )
        {
            int result = DataForMark.CalculateActualKitingDistance(ParentEntity);

            //don't kite if you can’t ever be damaged by the thing
            if ( result > Against.DataForMark.MaxDistanceICanBeFullyDamagedFrom )
                result = Against.DataForMark.MaxDistanceICanBeFullyDamagedFrom;

            return result;
        }
        public int GetKitingDistanceOnCooldown(GameEntity_Squad Against)
        {
            int result = DataForMark.CalculateActualKitingDistance(ParentEntity);

            //sometimes you can’t instantly retreat
            result = result + result;

            //don't kite if you can’t ever be damaged by the thing
            if ( result > Against.DataForMark.MaxDistanceICanBeFullyDamagedFrom )
                result = Against.DataForMark.MaxDistanceICanBeFullyDamagedFrom;

            return result;
        }

        public bool GetCanHitByDesireOrNot_AndIAlreadyKnowIAmAWeapon(GameEntity_Squad entity)
        {
            if ( entity == null )
                return false;

            // Negative seconds as remains means the entity is alive. Zero or more means it is
            // already remains.
            if ( !( entity.SecondsSpentAsRemains < 0 ) )
                return false;

            if ( entity.NumEntitiesProvidingExternalInvulnerability > 0 )
                return false;

            try
            {
                if ( !this.TypeData.AOEHitsFriendlyTargets && !this.ParentEntity.PlanetFaction.Faction.HostileTo_Array[entity.PlanetFaction.Faction.FactionIndex] )
                    return false;
            }
            catch
            {
            }

            return true;
        }

        public bool GetCanHitAssumingItIsEnemy(GameEntity_Squad entity, bool CheckForCloaking)
        {
            // Non-weapon systems can never hit anything.
            if ( this.TypeData.Category != EntitySystemCategory.Weapon )
                return false;

            if ( entity == null )
                return false;

            if ( !( entity.SecondsSpentAsRemains < 0 ) )
                return false;

            if ( entity.NumEntitiesProvidingExternalInvulnerability > 0 )
                return false;

            // Cloaked targets count as unhittable only when the caller asks for cloaking to be
            // checked.
            if ( CheckForCloaking && entity.GetCurrentCloakingPoints() > 0 )
                return false;

            return true;
        }

        public ZenmevelPoint GetWorldLocation()
        {
            return ParentEntity.WorldLocation;
        }

        //This both returns things that the existing squad can’t react to, and just returns things in case where it’ll also be ignored -- it doesn’t try to do the logic of paying attention to targeting rules here, because this squad *will* still pay attention to the rules, it is just a question of what relative priority it should have versus other targets
        public List<GameEntity_Squad> GetEnemyEntitiesIntersectingInstaFireConicalShot( ZenmevelPoint BeamOrigin, ZenmevelPoint BeamEndpoint, int BeamLength, GameEntity_Squad PrimaryTarget, ZenmevelSimContext Context, ZenmevelCharacterBuffer tracingBuffer )
        {
            bool tracing = tracingBuffer != null;
            if ( tracing )
            {
                tracingBuffer.Add( "\n" ).Add( "Tracing GetEnemyEntitiesIntersectingInstaFireShot" );
                tracingBuffer.Add( "\n" ).Add( "\t" ).Add( "BeamOrigin" ).Add( ":" ).Add( BeamOrigin.ToString() );
                tracingBuffer.Add( "\n" ).Add( "\t" ).Add( "BeamEndpoint" ).Add( ":" ).Add( BeamEndpoint.ToString() );
                tracingBuffer.Add( "\n" ).Add( "\t" ).Add( "BeamLength" ).Add( ":" ).Add( BeamLength );
                tracingBuffer.Add( "\n" ).Add( "\t" ).Add( "PrimaryTarget" ).Add( ":" ).Add( PrimaryTarget.TypeData.InternalName );
                tracingBuffer.Add( "\n" ).Add( "\t" ).Add( "this.ParentEntity.PlanetFaction.Faction.FactionIndicesIAmHostileTo.Count" ).Add( ":" ).Add( ParentEntity.PlanetFaction.Faction.FactionIndicesIAmHostileTo.Count );
            }

            // The list and lookup come from the context and are reused across calls. The returned
            // list is overwritten by the next call on the same context, so callers must copy it if
            // they keep it.
            List<GameEntity_Squad> result = Context.WorkingEntityList_GetEnemyEntitiesIntersectingInstaFireShot;
            result.Clear();
            PlanetFaction myFaction = ParentEntity.PlanetFaction;
            if ( myFaction == null )
                return result;

            ZenmevelSparseLookup<GameEntity_Squad, int> distanceByEntity = Context.WorkingIntByEntity;
            distanceByEntity.Clear();
            PlanetFaction faction;
            for ( int f = 0; f < this.ParentEntity.Planet.Factions.Count; f++ )
            {
                faction = this.ParentEntity.Planet.Factions[f];
                if ( faction == null )
                    continue;
                // Friendly factions are skipped unless area damage can hit friendlies.
                if ( !TypeData.AOEHitsFriendlyTargets && !ParentEntity.PlanetFaction.GetIsHostileTowards( faction ) )
                    continue;

                faction.Entities.DoForEntities( delegate( GameEntity_Squad otherEntity )
                {
                    if ( !otherEntity.WorldLocation.GetHasAnyChanceOfBeingInRange( BeamOrigin, BeamLength ) ) //included in below full check itself, this is just to speed it up
                        return DelReturn.Continue;

                    // The primary target is flagged to the targeting rules, which may judge it
                    // differently from entities that are only in the path.
                    if ( otherEntity.GetDamageForbiddenToThisTargetByTargetingRules( myFaction, otherEntity == PrimaryTarget ) )
                        return DelReturn.Continue;

                    // The hit width includes the current shield radius, so a shielded entity is
                    // caught by the beam at its shield edge.
                    int offset = otherEntity.DataForMark.Radius + otherEntity.CalculatedCurrentShieldRadius;

                    if ( !Mat.LineIntersectsRectangleContainingCircle( BeamOrigin, BeamEndpoint, otherEntity.WorldLocation, offset ) ) //note that checking the line against a square as an approximation for the visual circle width was per ovewhelming and probably confusing user suggestion, and I didn't want to add details to hide this from the player
                        return DelReturn.Continue;

                    distanceByEntity[ otherEntity ] = BeamOrigin.GetDistanceTo( otherEntity.WorldLocation, false );
                    result.Add( otherEntity );

                    return DelReturn.Continue;
                } );
            }

            // Results are ordered nearest first from the beam origin, so callers can apply hits in
            // the order the beam reaches them.
            result.Sort( delegate ( GameEntity_Squad Left, GameEntity_Squad Right )
            {
                return distanceByEntity[Left].CompareTo( distanceByEntity[Right] );
            } );

            // The distance lookup is cleared after sorting, because the comparer reads it and it
            // is shared scratch space.
            distanceByEntity.Clear();

            return result;
        }

        public bool GetIsTargetValid( GameEntity_Squad target )
        {
            bool targetIsFast = false;
            // A target counts as fast only if it is mobile with speed over 100. A slow mobile unit
            // is treated as static for these filters.
            if ( target.TypeData.IsMobile && target.DataForMark.Speed > 100 )
                targetIsFast = true;

            if ( this.TypeData.OnlyTargetsMobileUnits && !targetIsFast )
                return false;
            else if ( this.TypeData.OnlyTargetsStaticUnits & targetIsFast )
                return false;
            else
                return true;
        }

        //This needs to be pulled out for the case of systems with firesfromanyrange, which can then check to make sure they have the parent entity for the return focus function
        public bool GetIsTargetInRange( GameEntity_Squad target, RangeCheckType CheckType )
        {
            // DoNotCheckRange returns before any null checks, so it is true even for a null
            // target.
            if ( CheckType == RangeCheckType.DoNotCheckRange )
                return true;

            if ( target == null || TypeData == null || DataForMark == null || ParentEntity == null )
                return false;

            if ( target.TypeData == null || target.DataForMark == null )
                return false;

            // Systems that fire from any range skip every distance check and fall through to true.
            if ( !TypeData.FiresFromAnyRange )
            {
                // A unit pulled by this target's tractor counts as in range whatever the distance.
                if ( ParentEntity.StrongestTractorPullingThis == target.PrimaryKeyID )
                    return true; //satisfies range

                // The target's current shield radius is added, so a shot only has to reach the
                // shield edge and not the hull.
                int range = DataForMark.CalculateActualRange( ParentEntity ) + target.CalculatedCurrentShieldRadius;

                //don't shoot past the point where you just can't even do stuff
                if ( target.DataForMark.MaxDistanceICanBeDamagedAtAllFrom < range )
                    range = target.DataForMark.MaxDistanceICanBeDamagedAtAllFrom;

                //if you're only planning for max damage, then don't shoot past where your attacks would get any reduction
                if ( CheckType == RangeCheckType.ForMaxDamage )
                {
                    if ( target.DataForMark.MaxDistanceICanBeFullyDamagedFrom < range )
                        range = target.DataForMark.MaxDistanceICanBeFullyDamagedFrom;
                }

                ZenmevelPoint ownPosition = ParentEntity.neverWriteDirectly_worldLocation;
                ZenmevelPoint targPosition = target.neverWriteDirectly_worldLocation;
                // Square ranges compare each axis on its own. A target at (range, range) counts as
                // in range here, though it would fail the octagonal path.
                if ( this.ParentEntity != null && this.ParentEntity.Planet != null && this.ParentEntity.Planet.BattleStatus_UseSquareRanges )
                {
                    int xd = ownPosition.X - targPosition.X;
                    if ( xd < 0 )
                        xd = -xd;
                    if ( xd > range )
                        return false;
                    int yd = ownPosition.Y - targPosition.Y;
                    if ( yd < 0 )
                        yd = -yd;
                    if ( yd > range )
                        return false;
                    return true;
                }
                //else octagonal ranges

                int xDifference = ownPosition.X - targPosition.X;
                if ( xDifference < 0 )
                    xDifference = -xDifference;
                if ( xDifference > range )
                    return false;

                int yDifference = ownPosition.Y - targPosition.Y;
                if ( yDifference < 0 )
                    yDifference = -yDifference;
                if ( yDifference > range )
                    return false;

                // If the summed offsets are within range, the target is surely in range, because
                // the straight-line distance is never more than x plus y. Only past that point is
                // the costlier estimate needed.
                if ( xDifference + yDifference > range )
                {
                    //a = longside
                    //b = shortside
                    long b;
                    long a;

                    if ( xDifference < yDifference )
                    {
                        b = xDifference;
                        a = yDifference;
                    }
                    else
                    {
                        b = yDifference;
                        a = xDifference;
                    }
                    // Fixed-point distance estimate for when the target lies outside the cheap box
                    // and diamond tests. Both sides are integers, so the products are done in long
                    // to keep large coordinates from overflowing int before the shift.
                    long final = a * 1007 +
                                  b * 441;
                    // This correction applies only when the long side is less than sixteen times
                    // the short side, that is, when the offset is not close to lying along one
                    // axis.
                    if ( a < ( b << 4 ) )
                        final = final - ( a * 40);

                    // Adding 512 before shifting right by 10 rounds to the nearest whole unit
                    // instead of truncating when dividing by 1024.
                    final = ( final + 512 ) >> 10;
                    if ( final < 0 )
                        final = -final;
                    
                    if ( final > range )
                        return false;
                }
            }
            //else firesfromanyrange

            return true;
        }

        /// <summary>ONLY Zenmevel code can call this function.  Not a mod!  Not now, not ever!</summary>
        public ZenmevelRejectionReason ComputeCanBeFired( bool IgnoreChargeTimes )
        {
            ZenmevelRejectionReason reason = ComputeDisabledReason();
            if ( reason != ZenmevelRejectionReason.Unknown )
                return reason;
			
            if ( !IgnoreChargeTimes )
            {
                if ( TimeUntilNextShot > FInt.Zero )
                    return ZenmevelRejectionReason.SystemIsStillOnCooldown;
            }

            return ZenmevelRejectionReason.Unknown;
        }

        public ZenmevelRejectionReason ComputeCanBeFired_IgnoreDisabling( bool IgnoreChargeTimes )
        {
            if ( !IgnoreChargeTimes )
            {
                if ( TimeUntilNextShot > FInt.Zero )
                    return ZenmevelRejectionReason.SystemIsStillOnCooldown;
            }

            return ZenmevelRejectionReason.Unknown;
        }
    }
}
