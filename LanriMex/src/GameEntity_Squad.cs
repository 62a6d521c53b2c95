/*
 * Keeps each unit's live state, which is mostly damage counted as points lost against the stats of
 * its current mark, plus its systems, its orders and its links to fleet, speed group and guard
 * target. A squad is born in CreateNew: it gets a new key, comes out of its type's pool, and is
 * set up by InitializeSquad before the caller applies mark, fleet and location. SerializeTo and
 * FinishDeserializeFrom share one field order, which the two must keep in step. Guarding is saved
 * as a key and only becomes a live squad in ProcessPostALLDeserialization. ClearForReturningToPool
 * undoes every link and resets the state so the pooled object can be reused.
 */
using System;
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// Ships, stations and every other unit with hull, shields, systems and orders. Damage is kept
    /// as points lost against the maximums of the current mark level. Instances are pooled per
    /// entity type, so the systems list made for the type is kept across reuse.
    /// </summary>
    public class GameEntity_Squad : GameEntity_Base, ITimeBasedPoolable<GameEntity_Squad>
    {
        /// <summary>
        /// Signature for a callback that is handed one squad and answers with a DelReturn.
        /// </summary>
        public delegate DelReturn ProcessorDelegate( GameEntity_Squad Squad );

        #region Fields
        /// <summary>
        /// Set only through SetCurrentMarkLevel, so it always holds the value clamped by
        /// TypeData.MarkFor and always agrees with DataForMark.
        /// </summary>
        public int CurrentMarkLevel;
        /// <summary>
        /// Maxima of the current mark (hull, shields, speed, radius, regen). The points-lost fields
        /// are subtracted from these, so a mark change moves current values while the losses stay
        /// the same.
        /// </summary>
        public GameEntityTypeData.MarkLevelStats DataForMark;
        /// <summary>
        /// Built once per pooled instance from TypeData.SystemTypes and kept in that order.
        /// FinishDeserializeFrom matches saved systems to entries by index, so the order must not
        /// change.
        /// </summary>
        public readonly List<EntitySystem> Systems = new List<EntitySystem>();
        /// <summary>
        /// Created once in the constructor with this squad as owner. FinishDeserializeFrom replaces
        /// it with a newly read collection.
        /// </summary>
        public EntityOrderCollection Orders;
        /// <summary>
        /// Null when the squad is in no fleet; SerializeTo then writes fleet ID -1 and
        /// differentiator 0.
        /// </summary>
        public Fleet.Membership FleetMembership;
        public SpeedGroup GroupMoveSpeed;
        /// <summary>
        /// Never left null: the pool reset stores a wrapper around null, and deserialization stores
        /// a wrapper holding only a key.
        /// </summary>
        public SquadWrapper Guarding;
        public ZenmevelPoint DecollisionMoveTarget;
        public SpawnVisualization spawnVis;
        public HackingEvent ActiveHack;
        public GameEntityTypeData PreferredEntityTypeDataForTargeting;
        public UnitDisabledReason ForShortTermPlanning_DisabledReason = UnitDisabledReason.Active;

        /// <summary>
        /// Current value is the mark maximum minus the loss. With HullPoints 1000 and
        /// HullPointsLost 250, GetCurrentHullPoints gives 750.
        /// </summary>
        public int HullPointsLost, ShieldPointsLost, CloakingPointsLost, BonusCloakingPointsReceived;
        public int CurrentEngineStunSeconds, CurrentWeaponAddedReloadSeconds, CurrentTractorPullOnThis;
        /// <summary>
        /// ExtraStackedSquadsInThis counts extra squads folded into this one; they are added to
        /// CalculateContentsCount and ejected by EjectEntireStackFromMyselfIfPresent. Any positive
        /// NumEntitiesProvidingExternalInvulnerability forbids damage.
        /// </summary>
        public int ExtraStackedSquadsInThis, NumEntitiesProvidingExternalInvulnerability, EstimatedTotalShieldPointsOfProtectors;
        /// <summary>
        /// CalculatedSpeed and CalculatedCurrentShieldRadius are recomputed at the start of every
        /// DoEntityStepLogic_Ship, even for a squad at zero hull.
        /// </summary>
        public int CalculatedSpeed, CalculatedCurrentShieldRadius, CalculatedAttackerDamageTotal_InProgress, CalculatedAttackerDamageTotal_LastFrame;
        /// <summary>
        /// These hold absolute values of World_AIW2.GameSecond, not durations;
        /// GetSecondsSinceEnteringThisPlanet subtracts to get elapsed time.
        /// </summary>
        public int GameSecondEnteredThisPlanet, GameSecondOfLastCloakingPointLoss, StartedWaitingAtGameSecond;
        /// <summary>
        /// A non-negative value marks remains; a negative value means the squad is alive.
        /// </summary>
        public int SecondsSpentAsRemains = -1;
        /// <summary>
        /// Like SecondsSpentAsRemains, both start at -1 and go back to -1 on the pool reset.
        /// </summary>
        public int StrongestTractorPullingThis = -1;
        public int WaitingAgainstPlanetIndex = -1;
        /// <summary>
        /// A positive SelfBuildingMetalRemaining makes ComputeDisabledReason report self-building.
        /// CalculateSpeed applies CurrentGravitySpeedMultiplier only when it is above zero, so zero
        /// means no gravity effect.
        /// </summary>
        public FInt SelfBuildingMetalRemaining, MetalSavedInSquadReplacementStream, CurrentGravitySpeedMultiplier;
        /// <summary>
        /// HasNotYetBeenFullyClaimed alone is enough to disable the squad in ComputeDisabledReason.
        /// </summary>
        public bool HasNotYetBeenFullyClaimed, HasAlreadyDoneOnFirstClaimByHumanTeam, HasDoneOnDeathSinceLastClaimed;
        /// <summary>
        /// IsInHoldFireMode is the first reason ComputeDisabledReason checks, so it takes priority
        /// over every other reason.
        /// </summary>
        public bool IsInHoldFireMode, StopToShootAnySeenTargets, IsBlackHoledThisFrame, PostExecution_UpdateTeamColor, Debug_IgnoresDamage;

        /// <summary>
        /// Each pair is an entity type and a count. SerializeTypeCounts saves it and
        /// DeserializeTypeCounts loads it.
        /// </summary>
        public readonly List<RefPair<GameEntityTypeData, int>> ShipGrantsList = new List<RefPair<GameEntityTypeData, int>>();
        /// <summary>
        /// Strength, AI cost and contents count are all read from here.
        /// DeployAIReinforcementContents turns the entries into real squads and then empties the
        /// list.
        /// </summary>
        public readonly List<RefPair<GameEntityTypeData, int>> AIReinforcementPointContents = new List<RefPair<GameEntityTypeData, int>>();
        /// <summary>
        /// Saved by internal name. On load, a tech that can no longer be found is left out.
        /// </summary>
        public readonly List<TechUpgrade> TechsGranted = new List<TechUpgrade>();
        public readonly List<SquadWrapper> ProtectingShields = new List<SquadWrapper>();
        public readonly List<int> CurrentlyStrongestTractorSourceHittingThese = new List<int>();
        public readonly List<EntityLine> Visual_NextOutgoingLines = new List<EntityLine>();
        /// <summary>
        /// Keys are saved by the death effect's internal name, each followed by its int value.
        /// </summary>
        public readonly ZenmevelSparseLookup<DeathEffectType, int> DeathEffectDamageLastDoneByFactionIndex
            = new ZenmevelSparseLookup<DeathEffectType, int>();
        public readonly ZenmevelSparseLookup<DeathEffectType, int> DeathEffectCausingDamageReceivedToEntity
            = new ZenmevelSparseLookup<DeathEffectType, int>();
        /// <summary>
        /// Only ever added to, removed from, or cleared on the pool reset.
        /// </summary>
        private readonly List<GameEntity_Shot> incomingShots = new List<GameEntity_Shot>();
        /// <summary>
        /// Kept in step with this squad's entries in World_AIW2.LocalPlayerSelectedSquads by Select
        /// and ForceUnselect.
        /// </summary>
        private bool isSelected;

        //next-frame planning, copied into the fields above by World_AIW2.CopyShortTermFramePlanningDataIntoSim
        public int FramePlan_BonusCloakingPointsReceived, FramePlan_CloakingPointDelta, FramePlan_MaxCloakingPoints, FramePlan_CurrentCloakingPoints;
        public int FramePlan_CurrentTractorsPullingOnThis, FramePlan_FirstTractorSourceHittingThisID, FramePlan_DecloakingLineDrawsFromEntityID;
        public int FramePlan_Protection_NextEstimatedTotalShieldPointsOfProtectors;
        public FInt FramePlan_AIWC_GravitySpeedMultiplier;
        public bool FramePlan_IsBlackHoledThisFrame;
        /// <summary>
        /// Both planning lists are cleared on the pool reset together with the other FramePlan
        /// fields.
        /// </summary>
        public readonly List<int> FramePlan_CurrentTractorSourcesHittingThis = new List<int>();
        public readonly List<SquadWrapper> FramePlan_Protection_NextFrameProtectingShields = new List<SquadWrapper>();
        #endregion

        #region Pooling
        /// <summary>
        /// Only the pool makes instances, through CreateNewForPool. The object is blank until
        /// InitializeSquad runs.
        /// </summary>
        internal GameEntity_Squad()
        {
            this.Orders = new EntityOrderCollection( this );
        }

        /// <summary>
        /// Factory used by the time-based pool. Its result still has to go through InitializeSquad
        /// before use.
        /// </summary>
        public GameEntity_Squad CreateNewForPool()
        {
            return new GameEntity_Squad();
        }

        /// <summary>
        /// Clearing comes first so the pooled object holds no links to faction, fleet, speed group,
        /// visuals or selection. The object then goes back to the pool held by its own TypeData.
        /// </summary>
        public void ReturnToPool()
        {
            this.ClearForReturningToPool();
            this.TypeData.internalTimeBasedPoolForSquads.ReturnToPool( this );
        }

        /// <summary>
        /// The systems stay in the list, since the pool is per entity type; every other per-squad
        /// field is reset so it does not leak into the next squad.
        /// </summary>
        private void ClearForReturningToPool()
        {
            // These unlink steps read FleetMembership, GroupMoveSpeed and isSelected, so they must
            // run before those fields are reset below.
            if ( this.PlanetFaction != null )
                this.PlanetFaction.RemoveEntity( this );
            this.ClearVisualObjIfExists( true, true, InstancedRendererDeactivationReason.GoingBackToPool );
            if ( this.FleetMembership != null )
                this.FleetMembership.RemoveEntity( this );
            if ( this.GroupMoveSpeed != null )
                this.GroupMoveSpeed.RemoveEntity( this );
            if ( this.isSelected )
                this.ForceUnselect( true );
            // The orders and systems are cleared in place, not discarded, so the systems list is
            // ready for the next squad of this type.
            this.Orders.ClearForParentReturningToPool();
            for ( int i = 0; i < this.Systems.Count; i++ )
                this.Systems[i].ClearForParentSquadReturningToPool();
            this.BaseClearForReturningToPool();

            this.FleetMembership = null;
            this.GroupMoveSpeed = null;
            // Stored as a wrapper of null rather than a null reference, so code reading
            // Guarding.PrimaryKeyID still works.
            this.Guarding = SquadWrapper.Create( null );
            this.DecollisionMoveTarget = ZenmevelPoint.ZeroZeroPoint;
            this.spawnVis = SpawnVisualization.Normal;
            this.ActiveHack = null;
            this.PreferredEntityTypeDataForTargeting = null;
            this.ForShortTermPlanning_DisabledReason = UnitDisabledReason.Active;
            this.HullPointsLost = this.ShieldPointsLost = this.CloakingPointsLost = this.BonusCloakingPointsReceived = 0;
            this.CurrentEngineStunSeconds = this.CurrentWeaponAddedReloadSeconds = this.CurrentTractorPullOnThis = 0;
            this.ExtraStackedSquadsInThis = this.NumEntitiesProvidingExternalInvulnerability = this.EstimatedTotalShieldPointsOfProtectors = 0;
            this.CalculatedSpeed = this.CalculatedCurrentShieldRadius = this.CalculatedAttackerDamageTotal_InProgress = this.CalculatedAttackerDamageTotal_LastFrame = 0;
            this.GameSecondEnteredThisPlanet = this.GameSecondOfLastCloakingPointLoss = this.StartedWaitingAtGameSecond = 0;
            // A chained assignment sets all three to -1; for SecondsSpentAsRemains, -1 means
            // alive.
            this.SecondsSpentAsRemains = this.StrongestTractorPullingThis = this.WaitingAgainstPlanetIndex = -1;
            this.SelfBuildingMetalRemaining = this.MetalSavedInSquadReplacementStream = this.CurrentGravitySpeedMultiplier = FInt.Zero;
            this.HasNotYetBeenFullyClaimed = this.HasAlreadyDoneOnFirstClaimByHumanTeam = this.HasDoneOnDeathSinceLastClaimed = false;
            this.IsInHoldFireMode = this.StopToShootAnySeenTargets = this.IsBlackHoledThisFrame = this.PostExecution_UpdateTeamColor = this.Debug_IgnoresDamage = false;
            this.FramePlan_BonusCloakingPointsReceived = this.FramePlan_CloakingPointDelta = this.FramePlan_MaxCloakingPoints = this.FramePlan_CurrentCloakingPoints = 0;
            this.FramePlan_CurrentTractorsPullingOnThis = this.FramePlan_FirstTractorSourceHittingThisID = this.FramePlan_DecloakingLineDrawsFromEntityID = 0;
            this.FramePlan_Protection_NextEstimatedTotalShieldPointsOfProtectors = 0;
            this.FramePlan_AIWC_GravitySpeedMultiplier = FInt.Zero;
            this.FramePlan_IsBlackHoledThisFrame = false;
            this.ShipGrantsList.Clear();
            this.AIReinforcementPointContents.Clear();
            this.TechsGranted.Clear();
            this.ProtectingShields.Clear();
            this.CurrentlyStrongestTractorSourceHittingThese.Clear();
            this.Visual_NextOutgoingLines.Clear();
            this.DeathEffectDamageLastDoneByFactionIndex.Clear();
            this.DeathEffectCausingDamageReceivedToEntity.Clear();
            this.incomingShots.Clear();
            this.FramePlan_CurrentTractorSourcesHittingThis.Clear();
            this.FramePlan_Protection_NextFrameProtectingShields.Clear();
        }

        /// <summary>
        /// Systems.Count is zero only on a fresh instance. A reused instance keeps the systems
        /// built for its type and only gets new mark stats from SetCurrentMarkLevel.
        /// </summary>
        private void InitializeSquad( Planet Planet, int PrimaryKeyID, GameEntityTypeData TypeData )
        {
            this.InitializeBase( Planet, PrimaryKeyID, TypeData );
            if ( this.Systems.Count == 0 )
                for ( int i = 0; i < TypeData.SystemTypes.Count; i++ )
                    this.Systems.Add( new EntitySystem( this, TypeData.SystemTypes[i] ) );
            // Mark 0 gives DataForMark to the squad and each system at once, so stats are valid
            // before callers apply the real mark.
            this.SetCurrentMarkLevel( 0 );
            // Registers with the world on every initialization, whether the object is new or
            // pooled.
            World_AIW2.Instance.RegisterNewEntity( this );
        }
        #endregion

        #region Creation
        /// <summary>
        /// Returns null, with nothing created, when the context may not create entities or the
        /// faction is null.
        /// </summary>
        public static GameEntity_Squad CreateNew( PlanetFaction Faction, GameEntityTypeData TypeData, int MarkLevel, Fleet Fleet,
            int UniqueTypeDataDifferentiatorForDuplicates, ZenmevelPoint StartingLocation, ZenmevelSimContext Context )
        {
            if ( !Context.MayCreateEntities )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error! GameEntity_Squad.CreateNew() called from Context '" + Context.ThreadName + "', which may not create entities", Verbosity.ShowAsError );
                return null;
            }
            // The new key comes from the world counter before the pool is touched. A failure
            // inside CreateNewWithExistingID still uses up that key.
            GameEntity_Squad squad = GameEntity_Squad.CreateNewWithExistingID( Faction, World_AIW2.Instance.GetNextEntitySquadPrimaryKeyID(), TypeData );
            if ( squad == null )
                return null;
            // Replaces the mark 0 set during initialization; values out of range are clamped by
            // TypeData.MarkFor.
            squad.SetCurrentMarkLevel( MarkLevel );
            // With no fleet the squad joins no membership.
            // UniqueTypeDataDifferentiatorForDuplicates is then ignored.
            if ( Fleet != null )
                Fleet.AddSquadToMembership_WithUniqueIDForDuplicates( squad, UniqueTypeDataDifferentiatorForDuplicates );
            // The zero point means no location was given.
            if ( StartingLocation != ZenmevelPoint.ZeroZeroPoint )
                squad.SetWorldLocation( StartingLocation );
            // GameSecondCreated is what GetShouldBeVisibleBasedOnPlanetIntel compares with the
            // planet's last vision.
            squad.GameSecondCreated = World_AIW2.Instance.GameSecond;
            squad.GameSecondEnteredThisPlanet = World_AIW2.Instance.GameSecond;
            return squad;
        }

        /// <summary>
        /// The long key is narrowed to int by the cast at InitializeSquad.
        /// </summary>
        internal static GameEntity_Squad CreateNewWithExistingID( PlanetFaction Faction, long PrimaryKeyID, GameEntityTypeData TypeData )
        {
            if ( Faction == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Faction was passed in as null to CreateNewWithExistingID!", Verbosity.ShowAsError );
                return null;
            }
            // Get from the pool, initialize, then add to the faction, in that order, so the
            // faction receives a squad with its systems and stats ready.
            GameEntity_Squad squad = TypeData.GetFromPoolOrCreateForSquads();
            squad.InitializeSquad( Faction.Planet, (int)PrimaryKeyID, TypeData );
            Faction.AddEntity( squad );
            return squad;
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Layout: key and type, position, the network-only movement plan, entry delay, mark and
        /// point state, the links by ID, orders, systems, the two type-count lists, techs, and both
        /// death-effect lookups.
        /// </summary>
        public void SerializeTo( ZenmevelSerializationBuffer Buffer )
        {
            // FinishDeserializeFrom reads these back field for field in this order, including the
            // network-only block.
            Buffer.AddItem( this.PrimaryKeyID );
            GameEntityTypeDataTable.Instance.SerializeByIndex( this.TypeData, Buffer );
            Buffer.AddItem( this.WorldLocation.X );
            Buffer.AddItem( this.WorldLocation.Y );
            Buffer.AddItem( this.MovedLastFrame );
            Buffer.AddItem( this.HasAlreadyDoneOnFirstDeath );
            Buffer.AddItem( this.GameSecondCreated );
            // Both writer and reader test IsNetworkInsteadOfDisk, so the block is present or
            // absent on both sides together.
            if ( Buffer.IsNetworkInsteadOfDisk )
            {
                Buffer.AddItem( this.FramePlan_DoMove );
                Buffer.AddItem( this.WorkingDestination_OnlyWriteFromMovementPlanning.X );
                Buffer.AddItem( this.WorkingDestination_OnlyWriteFromMovementPlanning.Y );
                Buffer.AddItem( this.FramePlan_Move_NextMovePoint.X );
                Buffer.AddItem( this.FramePlan_Move_NextMovePoint.Y );
                Buffer.AddItem( this.FramePlan_Move_TouchedTarget );
            }
            Buffer.AddItem( this.RemainingDelayUntilEntersSim );

            Buffer.AddItem( this.CurrentMarkLevel );
            Buffer.AddItem( this.HullPointsLost );
            Buffer.AddItem( this.ShieldPointsLost );
            Buffer.AddItem( this.CloakingPointsLost );
            Buffer.AddItem( this.CurrentEngineStunSeconds );
            Buffer.AddItem( this.CurrentWeaponAddedReloadSeconds );
            Buffer.AddItem( this.ExtraStackedSquadsInThis );
            Buffer.AddItem( this.SecondsSpentAsRemains );
            Buffer.AddItem( this.SelfBuildingMetalRemaining );
            Buffer.AddItem( this.MetalSavedInSquadReplacementStream );
            Buffer.AddItem( this.HasNotYetBeenFullyClaimed );
            Buffer.AddItem( this.HasAlreadyDoneOnFirstClaimByHumanTeam );
            Buffer.AddItem( this.HasDoneOnDeathSinceLastClaimed );
            Buffer.AddItem( this.IsInHoldFireMode );
            Buffer.AddItem( this.StopToShootAnySeenTargets );
            Buffer.AddItem( this.GameSecondEnteredThisPlanet );
            Buffer.AddItem( this.GameSecondOfLastCloakingPointLoss );
            Buffer.AddItem( this.WaitingAgainstPlanetIndex );
            Buffer.AddItem( this.StartedWaitingAtGameSecond );
            GameEntityTypeDataTable.Instance.SerializeByIndex( this.PreferredEntityTypeDataForTargeting, Buffer );
            // Only the guard's key is saved; the live reference is rebuilt after every squad has
            // been loaded.
            Buffer.AddItem( this.Guarding.PrimaryKeyID );
            // Fleets and speed groups are loaded before the planets, so they are linked again by ID.
            Buffer.AddItem( this.FleetMembership == null ? -1 : this.FleetMembership.Fleet.FleetID );
            // Without a fleet, -1 and 0 are written so the record keeps the same shape.
            Buffer.AddItem( this.FleetMembership == null ? 0 : this.FleetMembership.UniqueTypeDataDifferentiatorForDuplicates );
            Buffer.AddItem( this.GroupMoveSpeed == null ? -1 : this.GroupMoveSpeed.SpeedGroupID );

            this.Orders.SerializeTo( Buffer );
            // The count comes first so the reader knows how many system records to consume.
            Buffer.AddItem( this.Systems.Count );
            for ( int i = 0; i < this.Systems.Count; i++ )
                this.Systems[i].SerializeTo( Buffer );
            SerializeTypeCounts( this.ShipGrantsList, Buffer );
            SerializeTypeCounts( this.AIReinforcementPointContents, Buffer );
            Buffer.AddItem( this.TechsGranted.Count );
            for ( int i = 0; i < this.TechsGranted.Count; i++ )
                TechUpgradeTable.Instance.SerializeByInternalName( this.TechsGranted[i], Buffer );
            SerializeDeathEffects( this.DeathEffectDamageLastDoneByFactionIndex, Buffer );
            SerializeDeathEffects( this.DeathEffectCausingDamageReceivedToEntity, Buffer );
        }

        /// <summary>
        /// The key and type that SerializeTo writes first arrive here as parameters, so reading
        /// starts at the X coordinate.
        /// </summary>
        internal static GameEntity_Squad FinishDeserializeFrom( int primaryKeyID, string name, GameEntityTypeData typeData, Planet Planet,
            PlanetFaction Faction, ZenmevelDeserializationBuffer Buffer )
        {
            GameEntity_Squad entity = typeData.GetFromPoolOrCreateForSquads();
            entity.InitializeSquad( Planet, primaryKeyID, typeData );
            entity.PlanetFaction = Faction;

            int x = Buffer.ReadInt32();
            int y = Buffer.ReadInt32();
            entity.MovedLastFrame = Buffer.ReadBool();
            entity.HasAlreadyDoneOnFirstDeath = Buffer.ReadBool();
            entity.GameSecondCreated = Buffer.ReadInt32();
            if ( Buffer.IsNetworkInsteadOfDisk )
            {
                entity.FramePlan_DoMove = Buffer.ReadBool();
                entity.WorkingDestination_OnlyWriteFromMovementPlanning.X = Buffer.ReadInt32();
                entity.WorkingDestination_OnlyWriteFromMovementPlanning.Y = Buffer.ReadInt32();
                entity.FramePlan_Move_NextMovePoint.X = Buffer.ReadInt32();
                entity.FramePlan_Move_NextMovePoint.Y = Buffer.ReadInt32();
                entity.FramePlan_Move_TouchedTarget = Buffer.ReadBool();
            }
            entity.SetWorldLocation( x, y, true );
            entity.RemainingDelayUntilEntersSim = Buffer.ReadFInt();

            // Read through SetCurrentMarkLevel so the mark is clamped and DataForMark and the
            // systems' stats are refreshed.
            entity.SetCurrentMarkLevel( Buffer.ReadInt32() );
            entity.HullPointsLost = Buffer.ReadInt32();
            entity.ShieldPointsLost = Buffer.ReadInt32();
            entity.CloakingPointsLost = Buffer.ReadInt32();
            entity.CurrentEngineStunSeconds = Buffer.ReadInt32();
            entity.CurrentWeaponAddedReloadSeconds = Buffer.ReadInt32();
            entity.ExtraStackedSquadsInThis = Buffer.ReadInt32();
            entity.SecondsSpentAsRemains = Buffer.ReadInt32();
            entity.SelfBuildingMetalRemaining = Buffer.ReadFInt();
            entity.MetalSavedInSquadReplacementStream = Buffer.ReadFInt();
            entity.HasNotYetBeenFullyClaimed = Buffer.ReadBool();
            entity.HasAlreadyDoneOnFirstClaimByHumanTeam = Buffer.ReadBool();
            entity.HasDoneOnDeathSinceLastClaimed = Buffer.ReadBool();
            entity.IsInHoldFireMode = Buffer.ReadBool();
            entity.StopToShootAnySeenTargets = Buffer.ReadBool();
            entity.GameSecondEnteredThisPlanet = Buffer.ReadInt32();
            entity.GameSecondOfLastCloakingPointLoss = Buffer.ReadInt32();
            entity.WaitingAgainstPlanetIndex = Buffer.ReadInt32();
            entity.StartedWaitingAtGameSecond = Buffer.ReadInt32();
            entity.PreferredEntityTypeDataForTargeting = GameEntityTypeDataTable.Instance.DeserializeByIndex( Buffer, "SquadDeser" );
            // Guarding holds only the key until every squad exists; ProcessPostALLDeserialization
            // resolves it.
            entity.Guarding = SquadWrapper.CreateDuringDeserialization( Buffer.ReadInt32() );
            // The fleet ID must be read into a local first. It was written before the
            // differentiator, but the call below takes the differentiator as its earlier argument.
            int fleetID = Buffer.ReadInt32();
            World_AIW2.Instance.AddSquadToFleetMembershipBasedOnFleetID_WithUniqueIDForDuplicates( entity, Buffer.ReadInt32(), fleetID );
            entity.GroupMoveSpeed = World_AIW2.Instance.GetSpeedGroupByID( Buffer.ReadInt32() );

            entity.Orders = EntityOrderCollection.DeserializeFrom( entity, Buffer );
            // The saved count may differ from the current systems list.
            int systemCount = Buffer.ReadInt32();
            bool wasAbleToFindType;
            // A saved system past the end of the type's list is read into nothing, to keep the
            // buffer aligned.
            for ( int i = 0; i < systemCount; i++ )
                EntitySystem.DeserializeInto( i < entity.Systems.Count ? entity.Systems[i] : null, entity, Buffer, out wasAbleToFindType );
            DeserializeTypeCounts( entity.ShipGrantsList, Buffer );
            DeserializeTypeCounts( entity.AIReinforcementPointContents, Buffer );
            int techCount = Buffer.ReadInt32();
            for ( int i = 0; i < techCount; i++ )
            {
                TechUpgrade tech = TechUpgradeTable.Instance.DeserializeByInternalName( Buffer, "SquadDeser" );
                if ( tech != null )
                    entity.TechsGranted.Add( tech );
            }
            // Both lookups are read in the order SerializeTo wrote them.
            DeserializeDeathEffects( entity.DeathEffectDamageLastDoneByFactionIndex, Buffer );
            DeserializeDeathEffects( entity.DeathEffectCausingDamageReceivedToEntity, Buffer );

            // This check runs after the whole record has been read, so the buffer stays aligned
            // for the next entity even when this one is discarded and null is returned.
            if ( entity.TypeData.WasCopiedViaDeprecation )
            {
                entity.OnlyInMapgenOrInActuallyGettingRidOfEntities_ImmediatelyRemoveFromSim( InstancedRendererDeactivationReason.WasNullOnDeserialization );
                return null;
            }
            // Only squads with a positive guard key are queued in SquadsNeedingPostProcessingWork.
            if ( entity.Guarding.PrimaryKeyID > 0 )
                World_AIW2.Instance.SquadsNeedingPostProcessingWork.Add( entity );
            return entity;
        }

        /// <summary>
        /// Writes the count, then each type by table index followed by its number.
        /// </summary>
        private static void SerializeTypeCounts( List<RefPair<GameEntityTypeData, int>> List, ZenmevelSerializationBuffer Buffer )
        {
            Buffer.AddItem( List.Count );
            for ( int i = 0; i < List.Count; i++ )
            {
                GameEntityTypeDataTable.Instance.SerializeByIndex( List[i].LeftItem, Buffer );
                Buffer.AddItem( List[i].RightItem );
            }
        }

        /// <summary>
        /// A type that is no longer found is dropped after its count is read.
        /// </summary>
        private static void DeserializeTypeCounts( List<RefPair<GameEntityTypeData, int>> List, ZenmevelDeserializationBuffer Buffer )
        {
            // The number is read even when the type is not found, so later fields stay aligned.
            int count = Buffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                GameEntityTypeData typeData = GameEntityTypeDataTable.Instance.DeserializeByIndex( Buffer, "SquadDeser" );
                int number = Buffer.ReadInt32();
                if ( typeData != null )
                    List.Add( RefPair<GameEntityTypeData, int>.Create( typeData, number ) );
            }
        }

        /// <summary>
        /// Writes the pair count, then each key by internal name followed by its value.
        /// </summary>
        private static void SerializeDeathEffects( ZenmevelSparseLookup<DeathEffectType, int> Lookup, ZenmevelSerializationBuffer Buffer )
        {
            Buffer.AddItem( Lookup.GetPairCount() );
            for ( int i = 0; i < Lookup.GetPairCount(); i++ )
            {
                DeathEffectTypeTable.Instance.SerializeByInternalName( Lookup.GetPairByIndex( i ).Key, Buffer );
                Buffer.AddItem( Lookup.GetPairByIndex( i ).Value );
            }
        }

        /// <summary>
        /// In the indexer assignment the key is read from the buffer before the value, which
        /// matches the order SerializeDeathEffects wrote them.
        /// </summary>
        private static void DeserializeDeathEffects( ZenmevelSparseLookup<DeathEffectType, int> Lookup, ZenmevelDeserializationBuffer Buffer )
        {
            int count = Buffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                Lookup[DeathEffectTypeTable.Instance.DeserializeByInternalName( Buffer, "SquadDeser" )] = Buffer.ReadInt32();
        }

        /// <summary>
        /// Turns the key-only wrapper left by FinishDeserializeFrom into a wrapper around the live
        /// squad looked up by that key.
        /// </summary>
        public void ProcessPostALLDeserialization()
        {
            this.Guarding = SquadWrapper.Create( World_AIW2.Instance.GetEntityByID_Squad( this.Guarding.PrimaryKeyID ) );
        }

        public override void DoPostDeserializationLogic()
        {
            this.Orders.DoPostDeserializationLogic();
        }
        #endregion

        #region Mark level and points
        /// <summary>
        /// The mark is clamped to the type's range, and the squad's and its systems' stats follow it.
        /// </summary>
        private void SetCurrentMarkLevel( int MarkLevel )
        {
            // Points lost are not touched. Moving from a mark with 1000 hull to one with 1500
            // while 250 is lost raises current hull from 750 to 1250.
            this.CurrentMarkLevel = this.TypeData.MarkFor( MarkLevel );
            this.DataForMark = this.TypeData.MarkStatsFor( this.CurrentMarkLevel );
            for ( int i = 0; i < this.Systems.Count; i++ )
                this.Systems[i].DataForMark = this.Systems[i].TypeData.MarkStatsFor( this.CurrentMarkLevel );
        }

        /// <summary>
        /// Only ever raises the mark; an equal or lower value changes nothing.
        /// </summary>
        public void SetCurrentMarkLevelIfHigherThanCurrent( int MarkLevel, ZenmevelSimContext Context )
        {
            if ( MarkLevel > this.CurrentMarkLevel )
                this.SetCurrentMarkLevel( MarkLevel );
        }

        /// <summary>
        /// Goes negative once losses exceed the maximum, so callers test for &lt;= 0 rather than ==
        /// 0.
        /// </summary>
        public int GetCurrentHullPoints()
        {
            return this.DataForMark.HullPoints - this.HullPointsLost;
        }

        public int GetCurrentShieldPoints()
        {
            return this.DataForMark.ShieldPoints - this.ShieldPointsLost;
        }

        /// <summary>
        /// Cloaking comes from the systems that are functional for this owner, plus any bonus
        /// received from other units.
        /// </summary>
        public int GetMaxCloakingPoints()
        {
            // A system counts only when ComputeDisabledReason_SystemOnly returns Unknown, meaning
            // no reason applies. Bonus 50 plus two working systems of 100 gives 250; a disabled
            // third system adds nothing.
            int result = this.BonusCloakingPointsReceived;
            for ( int i = 0; i < this.Systems.Count; i++ )
                if ( this.Systems[i].ComputeDisabledReason_SystemOnly( ZenmevelRejectionReason.Unknown ) == ZenmevelRejectionReason.Unknown )
                    result += this.Systems[i].DataForMark.CloakingPoints;
            return result;
        }

        /// <summary>
        /// Can be negative; GetIsVisibleTo treats anything at or below 0 as uncloaked.
        /// </summary>
        public int GetCurrentCloakingPoints()
        {
            return this.GetMaxCloakingPoints() - this.CloakingPointsLost;
        }

        /// <summary>
        /// Fleet leaders at zero hull are crippled instead of dead.
        /// </summary>
        public bool GetIsCrippled()
        {
            return this.TypeData.SpecialType.GetIsFleetLeader() && this.GetCurrentHullPoints() <= 0;
        }

        /// <summary>
        /// Needs zero or less hull, a live squad (remains are not counted as destroyed) and no
        /// crippled fleet leader. A fleet leader at -10 hull is crippled, so this returns false.
        /// </summary>
        public bool GetHasBeenDestroyed()
        {
            return this.GetCurrentHullPoints() <= 0 && this.SecondsSpentAsRemains < 0 && !this.GetIsCrippled();
        }

        public int GetSecondsSinceEnteringThisPlanet()
        {
            return World_AIW2.Instance.GameSecond - this.GameSecondEnteredThisPlanet;
        }

        /// <summary>
        /// Returns null for an out-of-range index instead of throwing.
        /// </summary>
        public EntitySystem GetSystemByIndex( int Index )
        {
            if ( Index < 0 || Index >= this.Systems.Count )
                return null;
            return this.Systems[Index];
        }

        /// <summary>
        /// The first entity-level reason that applies, skipping IgnoreReason; Unknown means none.
        /// </summary>
        public ZenmevelRejectionReason ComputeDisabledReason( ZenmevelRejectionReason IgnoreReason )
        {
            // The check order sets priority. A squad both in hold fire and self-building, asked
            // with IgnoreReason EntityIsInHoldFireMode, reports EntityIsSelfBuilding.
            if ( this.IsInHoldFireMode && IgnoreReason != ZenmevelRejectionReason.EntityIsInHoldFireMode )
                return ZenmevelRejectionReason.EntityIsInHoldFireMode;
            if ( this.SelfBuildingMetalRemaining > FInt.Zero && IgnoreReason != ZenmevelRejectionReason.EntityIsSelfBuilding )
                return ZenmevelRejectionReason.EntityIsSelfBuilding;
            if ( this.HasNotYetBeenFullyClaimed && IgnoreReason != ZenmevelRejectionReason.EntityHasNotYetBeenFullyClaimed )
                return ZenmevelRejectionReason.EntityHasNotYetBeenFullyClaimed;
            if ( this.SecondsSpentAsRemains >= 0 && IgnoreReason != ZenmevelRejectionReason.EntityIsUnrebuiltRemains )
                return ZenmevelRejectionReason.EntityIsUnrebuiltRemains;
            return ZenmevelRejectionReason.Unknown;
        }
        #endregion

        #region Contents
        /// <summary>
        /// Each type uses its stats at this planet's mark, times its count. Three squads with
        /// StrengthPerSquad 40 add 120.
        /// </summary>
        public int GetStrengthOfContentsIfAny()
        {
            int result = 0;
            for ( int i = 0; i < this.AIReinforcementPointContents.Count; i++ )
                result += this.AIReinforcementPointContents[i].LeftItem.MarkStatsFor( this.Planet ).StrengthPerSquad * this.AIReinforcementPointContents[i].RightItem;
            return result;
        }

        /// <summary>
        /// Cost does not depend on mark: CostForAIToPurchase times the count for each type.
        /// </summary>
        public int GetCostForAIToPurchaseOfContentsIfAny()
        {
            int result = 0;
            for ( int i = 0; i < this.AIReinforcementPointContents.Count; i++ )
                result += this.AIReinforcementPointContents[i].LeftItem.CostForAIToPurchase * this.AIReinforcementPointContents[i].RightItem;
            return result;
        }

        /// <summary>
        /// Stacked squads and reinforcement contents, plus the transports and drones of the fleet
        /// this squad leads.
        /// </summary>
        public int CalculateContentsCount()
        {
            // Leader only when this squad is its fleet's centerpiece, matched by key. Only then
            // are the fleet's transport and drone contents added.
            int result = this.ExtraStackedSquadsInThis;
            for ( int i = 0; i < this.AIReinforcementPointContents.Count; i++ )
                result += this.AIReinforcementPointContents[i].RightItem;
            if ( this.FleetMembership != null && this.FleetMembership.Fleet.Centerpiece.PrimaryKeyID == this.PrimaryKeyID )
                result += this.FleetMembership.Fleet.GetMobileFleetTransportContentsCount() + this.FleetMembership.Fleet.GetDroneContentsCount();
            return result;
        }

        /// <summary>
        /// Each content squad warps out at this squad's position at the planet's mark, as a full
        /// attacker in its faction's loose fleet. The contents are then empty.
        /// </summary>
        public void DeployAIReinforcementContents( ZenmevelSimContext Context )
        {
            // Each entry of type and count becomes that many squads. They are created at this
            // squad's location and then set to full attacker behaviour.
            for ( int i = 0; i < this.AIReinforcementPointContents.Count; i++ )
            {
                GameEntityTypeData typeData = this.AIReinforcementPointContents[i].LeftItem;
                for ( int n = 0; n < this.AIReinforcementPointContents[i].RightItem; n++ )
                {
                    GameEntity_Squad squad = GameEntity_Squad.CreateNew( this.PlanetFaction, typeData, typeData.MarkFor( this.Planet ),
                        this.PlanetFaction.Faction.LooseFleet, 0, this.WorldLocation, Context );
                    // When a creation fails, the method returns before the Clear below, so the
                    // contents list is left as it was.
                    if ( squad == null )
                        return;
                    squad.Orders.SetBehavior( EntityBehaviorType.Attacker_Full, -1 );
                }
            }
            this.AIReinforcementPointContents.Clear();
        }

        /// <summary>
        /// Needs a fleet membership; the deployment itself is done by the fleet.
        /// </summary>
        public void DeployDroneContents( ZenmevelSimContext Context )
        {
            this.FleetMembership.Fleet.DeployDroneContents( Context );
        }

        /// <summary>
        /// Every stacked squad becomes a squad of its own at this position, in the same fleet and
        /// with a copy of this squad's orders, before this one leaves the sim.
        /// </summary>
        public void EjectEntireStackFromMyselfIfPresent( ZenmevelSimContext Context, int HullPointsLostForEachEjected, bool WasSelected )
        {
            // The stack count drops by one per ejected squad. With 3 stacked, three squads appear
            // and the count ends at 0; a failed creation leaves the rest of the count in place.
            for ( ; this.ExtraStackedSquadsInThis > 0; this.ExtraStackedSquadsInThis-- )
            {
                GameEntity_Squad squad = GameEntity_Squad.CreateNew( this.PlanetFaction, this.TypeData, this.CurrentMarkLevel,
                    this.FleetMembership == null ? null : this.FleetMembership.Fleet,
                    this.FleetMembership == null ? 0 : this.FleetMembership.UniqueTypeDataDifferentiatorForDuplicates, this.WorldLocation, Context );
                if ( squad == null )
                    return;
                // Every ejected squad starts with the same hull loss, given by the caller.
                squad.HullPointsLost = HullPointsLostForEachEjected;
                this.Orders.CopyTo( this, squad, squad.Orders, true, true, true );
                // Ejected squads are selected on the next frame, not immediately.
                if ( WasSelected )
                    World_AIW2.Instance.EntitiesToSelectNextFrame.Add( squad );
            }
        }
        #endregion

        #region Orders
        /// <summary>
        /// Always this squad's own collection.
        /// </summary>
        public EntityOrderCollection GetEffectiveOrders()
        {
            return this.Orders;
        }

        /// <summary>
        /// Drops invalid orders from the front of the queue, decollision moves included, and
        /// returns the first valid one, or null when none is left.
        /// </summary>
        public EntityOrder RemoveInvalidatedOrdersAndReturnFirstValid_IncludingDecollision()
        {
            // Only the front is checked; invalid orders behind a valid one stay queued. Each
            // dropped order runs its removal logic, goes back to the pool, and only then leaves
            // the list.
            EntityOrderCollection orders = this.GetEffectiveOrders();
            while ( orders.QueuedOrders.Count > 0 )
            {
                EntityOrder order = orders.QueuedOrders[0];
                if ( order.GetIsValid( this, orders, 0 ) )
                    return order;
                order.DoOnRemoveCalculations();
                order.ReturnToPool( this );
                orders.QueuedOrders.RemoveAt( 0 );
            }
            return null;
        }
        #endregion

        #region Sim logic
        /// <summary>
        /// Steps each system (weapons cool down and fire), then moves toward the first valid
        /// order's point, squad or wormhole at CalculatedSpeed, stopping on arrival. An attack
        /// stops once the first weapon's kiting distance from the target is reached; a ship that
        /// reaches its wormhole waits there to go through at the end of the frame. A squad at zero
        /// hull (dead, or a crippled fleet leader) does neither.
        /// </summary>
        public void DoEntityStepLogic_Ship( FInt LocalDeltaTime, ZenmevelSimContext Context )
        {
            // Shield radius drops to 0 whenever shields are fully down.
            this.CalculatedCurrentShieldRadius = this.GetCurrentShieldPoints() > 0 ? this.DataForMark.ShieldRadius : 0;
            this.CalculatedSpeed = this.CalculateSpeed();
            this.MovedLastFrame = false;
            // A squad at zero hull still gets speed and shield radius refreshed and MovedLastFrame
            // cleared, but its systems do not step and it does not move.
            if ( this.GetCurrentHullPoints() <= 0 )
                return;
            for ( int i = 0; i < this.Systems.Count; i++ )
                EntitySimLogic.Instance.DoSystemStep( LocalDeltaTime, Context, this.Systems[i] );
            EntityOrder order = this.RemoveInvalidatedOrdersAndReturnFirstValid_IncludingDecollision();
            // Movement needs a valid order and a positive speed; a stunned squad still steps its
            // systems above.
            if ( order == null || this.CalculatedSpeed <= 0 )
                return;

            ZenmevelPoint destination = order.RelatedPoint;
            int stopShortBy = 0;
            GameEntity_Squad relatedSquad = order.RelatedSquad.GetSquad();
            if ( relatedSquad != null )
            {
                destination = relatedSquad.WorldLocation;
                // The loop runs only for Attack orders. The first weapon system found sets the
                // kiting distance, so other orders toward a squad aim at its exact location.
                for ( int i = 0; i < this.Systems.Count && order.TypeData.Type == EntityOrderType.Attack; i++ )
                {
                    if ( this.Systems[i].TypeData.Category != EntitySystemCategory.Weapon )
                        continue;
                    stopShortBy = this.Systems[i].GetKitingDistance( relatedSquad );
                    break;
                }
            }
            else if ( order.TypeData.Type == EntityOrderType.Wormhole )
                destination = order.GetWormholeToOtherPlanet( this ).WorldLocation;

            int distance = this.WorldLocation.GetDistanceTo( destination, false );
            // Speed is per second, so it is scaled by the frame time and truncated to int. Speed
            // 500 over half a second gives 250.
            int moveDistance = ( LocalDeltaTime * this.CalculatedSpeed ).IntValue;
            if ( moveDistance <= 0 )
                return;
            // Distance 1000, stop short 300, move 500: 500 < 700, so it moves 500. Next frame
            // distance 500: 500 >= 200, so the move is cut to 200 and it ends 300 away.
            if ( moveDistance >= distance - stopShortBy )
            {
                moveDistance = distance - stopShortBy;
                // The Contains check stops the ship from being queued twice for the same frame's
                // wormhole crossing.
                if ( order.TypeData.Type == EntityOrderType.Wormhole && !this.Planet.ShipsReadyForWormholeTraversalAtEndOfThisFrame.Contains( this ) )
                    this.Planet.ShipsReadyForWormholeTraversalAtEndOfThisFrame.Add( this );
            }
            // Already inside kiting range (distance 250, stop short 300) gives -50 here, so the
            // ship stays put.
            if ( moveDistance <= 0 )
                return;
            // A move that covers the full distance snaps exactly onto the destination instead of
            // stepping toward it.
            this.SetWorldLocation( moveDistance >= distance ? destination : this.WorldLocation.GetPointTowardsOther( destination, moveDistance, distance ) );
            this.MovedLastFrame = true;
        }

        /// <summary>
        /// Remains count their seconds; live squads regenerate shields and wear off engine stun and
        /// added reload time, one second at a time.
        /// </summary>
        public override void DoEntitySecondLogic( ZenmevelSimContext Context )
        {
            // Remains only count their seconds; they get no regen or recovery.
            if ( this.SecondsSpentAsRemains >= 0 )
            {
                this.SecondsSpentAsRemains++;
                return;
            }
            // Clamped at zero: 30 lost with regen 50 leaves 0, not -20.
            this.ShieldPointsLost = Math.Max( 0, this.ShieldPointsLost - this.DataForMark.ShieldRegenPerSecond );
            if ( this.CurrentEngineStunSeconds > 0 )
                this.CurrentEngineStunSeconds--;
            if ( this.CurrentWeaponAddedReloadSeconds > 0 )
                this.CurrentWeaponAddedReloadSeconds--;
        }

        /// <summary>
        /// Stunned engines and remains give 0. Otherwise the mark's speed times the faction's speed
        /// multiplier and any gravity multiplier, capped by the speed group's limit.
        /// </summary>
        public override int CalculateSpeed()
        {
            if ( this.CurrentEngineStunSeconds > 0 || this.SecondsSpentAsRemains >= 0 )
                return 0;
            // Speed 400 times a faction multiplier of 1.5 is 600; a gravity multiplier of 0.5
            // makes it 300; a speed group limit of 250 gives 250.
            FInt speed = this.DataForMark.Speed * this.PlanetFaction.CurrentSpeedMultiplier;
            if ( this.CurrentGravitySpeedMultiplier > FInt.Zero )
                speed *= this.CurrentGravitySpeedMultiplier;
            int result = speed.IntValue;
            if ( this.GroupMoveSpeed != null && this.GroupMoveSpeed.CurrentSpeedLimit < result )
                result = this.GroupMoveSpeed.CurrentSpeedLimit;
            return result;
        }

        public void AddIncomingShot( GameEntity_Shot Shot )
        {
            this.incomingShots.Add( Shot );
        }

        public void RemoveIncomingShot( GameEntity_Shot Shot )
        {
            this.incomingShots.Remove( Shot );
        }

        /// <summary>
        /// Friendly targets, remains and externally invulnerable squads may not be damaged.
        /// </summary>
        public bool GetDamageForbiddenToThisTargetByTargetingRules( PlanetFaction AttackerFaction, bool IsPrimaryTarget )
        {
            // Any one of the three conditions is enough to forbid damage.
            return !AttackerFaction.GetIsHostileTowards( this.PlanetFaction ) || this.SecondsSpentAsRemains >= 0
                || this.NumEntitiesProvidingExternalInvulnerability > 0;
        }

        public bool GetIsWithinRangeOf_VeryBasicCheckOnly( ZenmevelPoint Point, int ExtraDistanceAllowed )
        {
            // The cheap chance-of-range test comes first, so the exact distance is only computed
            // when it passes. Radius 50 with 100 extra allows a distance of up to 150.
            int goal = this.DataForMark.Radius + ExtraDistanceAllowed;
            return this.WorldLocation.GetHasAnyChanceOfBeingInRange( Point, goal ) && this.WorldLocation.GetDistanceTo( Point, false ) <= goal;
        }
        #endregion

        #region Location, removal and visibility
        /// <summary>
        /// Writes the backing field directly; DisallowTractorPull is not read here.
        /// </summary>
        public override void SetWorldLocation( int x, int y, bool DisallowTractorPull )
        {
            this.neverWriteDirectly_worldLocation.X = x;
            this.neverWriteDirectly_worldLocation.Y = y;
        }

        /// <summary>
        /// Moves the squad to its faction's record on the new planet.
        /// </summary>
        public override void AddToNewPlanet( Planet newPlanet )
        {
            // The faction record on the new planet is switched before Planet changes. Resetting
            // the entry second restarts GetSecondsSinceEnteringThisPlanet at 0.
            this.PlanetFaction.SwitchToFaction( this, newPlanet.GetPlanetFactionForFaction( this.PlanetFaction.Faction ) );
            this.Planet = newPlanet;
            this.GameSecondEnteredThisPlanet = World_AIW2.Instance.GameSecond;
        }

        public override void RemoveFromSpatialPartitioning( bool ForceImmediateVisualRemoval, InstancedRendererDeactivationReason Reason )
        {
            this.OnRemovedFromSpatialPartitioning( ForceImmediateVisualRemoval, Reason );
        }

        /// <summary>
        /// Removed from its planet faction (and so its faction) and from the world, which returns
        /// it to the pool; the pool reset also takes it out of its fleet and speed group.
        /// </summary>
        public void Despawn( ZenmevelSimContext Context, bool ForceImmediateVisualRemoval, InstancedRendererDeactivationReason Reason )
        {
            // It leaves its faction, then spatial partitioning, then the world, in that order.
            this.PlanetFaction.RemoveEntity( this );
            this.RemoveFromSpatialPartitioning( ForceImmediateVisualRemoval, Reason );
            World_AIW2.Instance.UnregisterEntity( this );
        }

        public override void OnlyInMapgenOrInActuallyGettingRidOfEntities_ImmediatelyRemoveFromSim( InstancedRendererDeactivationReason Reason )
        {
            // Passes a null context and forces immediate visual removal.
            this.Despawn( null, true, Reason );
        }

        public override void ClearVisualObjIfExists( bool ForceRemoval, bool DoRemovalFlag, InstancedRendererDeactivationReason Reason )
        {
            // Each reference is nulled before its detach call, so the squad no longer points at a
            // visual once detaching starts. With DoRemovalFlag false, the generic object is only
            // unlinked, not detached or flagged.
            this.LastSimFrameToldToHaveVisualObject = 0;
            if ( this.InstancedRenderer != null )
            {
                IInstancedRenderer instanced = this.InstancedRenderer;
                this.InstancedRenderer = null;
                instanced.DetachVisObjectFromSim( Reason );
            }
            if ( this.VisualLinkObject_GenericOnly != null )
            {
                IVisualObject cachedObj = this.VisualLinkObject_GenericOnly;
                this.VisualLinkObject_GenericOnly = null;
                if ( DoRemovalFlag && this.ToBeRemovedAtEndOfThisFrame )
                    cachedObj.DetachVisObjectFromSim();
                else if ( DoRemovalFlag )
                    cachedObj.FlagForRemoval( true );
            }
        }

        public override bool GetShouldBeVisibleBasedOnPlanetIntel()
        {
            // A planet never seen (last vision 0 or less) hides everything. A squad created at
            // second 120 on a planet last seen at 100 stays hidden.
            if ( this.Planet == null || this.Planet.GetGameSecondLastHadVision() <= 0 )
                return false;
            return this.GameSecondCreated <= this.Planet.GetGameSecondLastHadVision(); //only see if created before we last saw it
        }

        /// <summary>
        /// A cloaked squad is hidden from factions hostile to its owner.
        /// </summary>
        public override bool GetIsVisibleTo( Faction Faction )
        {
            // A squad with any cloaking left is hidden only from hostile factions; friendly and
            // neutral factions still see it.
            if ( this.GetCurrentCloakingPoints() <= 0 )
                return true;
            return !Faction.GetIsHostileTowards( this.PlanetFaction.Faction );
        }

        /// <summary>
        /// Writes e.g. 'AI|AIFrigate': the owner's faction type, then the type's internal name.
        /// </summary>
        public override void WriteQualifiedNameTo( ZenmevelDoubleCharacterBuffer Buffer )
        {
            Buffer.Add( this.PlanetFaction.Faction.Type.ToString() ).Add( "|" ).Add( this.TypeData.InternalName );
        }

        public string ToStringWithPlanetAndOwner()
        {
            // Needs a planet and an owner; both are dereferenced without checks.
            return this.TypeData.DisplayName + " #" + this.PrimaryKeyID + " on " + this.Planet.Name + " owned by " + this.PlanetFaction.Faction.GetDisplayName();
        }
        #endregion

        #region Selection
        public override bool GetMayBeSelected()
        {
            // Only squads of the local faction may be selected.
            return this.PlanetFaction.Faction.GetIsLocalFaction();
        }

        /// <summary>
        /// The early return stops the same squad from being added to the selection list twice.
        /// </summary>
        public override void Select( bool IsInstructionFromSim )
        {
            if ( this.isSelected )
                return;
            this.isSelected = true;
            World_AIW2.Instance.LocalPlayerSelectedSquads.Add( SquadWrapper.Create( this ) );
        }

        public override void Unselect( bool IsInstructionFromSim )
        {
            if ( this.isSelected )
                this.ForceUnselect( IsInstructionFromSim );
        }

        /// <summary>
        /// Clears the flag and takes the squad out of the local selection list.
        /// </summary>
        public void ForceUnselect( bool IsInstructionFromSim )
        {
            this.isSelected = false;
            List<SquadWrapper> selected = World_AIW2.Instance.LocalPlayerSelectedSquads;
            // The loop runs backwards so RemoveAt does not skip entries. Every entry with this key
            // is removed, duplicates included.
            for ( int i = selected.Count - 1; i >= 0; i-- )
                if ( selected[i].PrimaryKeyID == this.PrimaryKeyID )
                    selected.RemoveAt( i );
        }

        public override bool GetIsSelected()
        {
            return this.isSelected;
        }
        #endregion
    }
}
