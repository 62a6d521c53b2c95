/*
 * Implements a pooled projectile entity that flies from a firing weapon system toward a target
 * squad. Shots come from a shared time-based pool through CreateNew, are registered with the world
 * and their planet faction, and are cleared on the way back through ReturnToPool. Each sim frame
 * DoEntityStepLogic_Shot spends any launch delay, drops targets that are gone or on another
 * planet, resolves shield or touch hits and applies the move planned elsewhere. SerializeTo and
 * FinishDeserializeFrom share one field order, with movement-plan fields only on network buffers.
 * Squad references are stored as IDs and resolved afterwards in ProcessPostALLDeserialization, and
 * ShotWrapper guards ID-plus-reference handles against reused pool objects.
 */
using System;
using System.Linq;
using IxsaTia;

namespace LanriMex
{
  public class GameEntity_Shot : GameEntity_Base, ITimeBasedPoolable<GameEntity_Shot>
  {
    /// <summary>
    /// The weapon system that fired this shot; its ParentEntity is the firing squad. Speed, area of
    /// effect and attack power are all read from it, and deserialization discards a shot whose
    /// origin cannot be resolved.
    /// </summary>
    public EntitySystem Origin;
    /// <summary>
    /// Change this through SetTarget so that the squad's incoming-shot list and
    /// ExpectedDamageIWillDoToTarget stay paired with it.
    /// </summary>
    public SquadWrapper Target;
    /// <summary>
    /// Grows by the effective delta time on every step that gets past the intercepted and removal
    /// check, including steps spent waiting out the launch delay.
    /// </summary>
    public FInt TimeAlive;
    public bool HasBeenIntercepted;
    /// <summary>
    /// Set in SetTarget from the origin's attack power against the new target, and reset to 0
    /// whenever the target is dropped.
    /// </summary>
    public int ExpectedDamageIWillDoToTarget;
    /// <summary>
    /// Recorded on the first step that has a live target; ZeroZeroPoint means it has not been
    /// recorded yet.
    /// </summary>
    public ZenmevelPoint TargetInitialLocation;
    /// <summary>
    /// When this resolves to a live squad, the next step hits that squad instead of the target and
    /// ends the shot.
    /// </summary>
    public SquadWrapper FramePlan_Protection_IsShotThatHasEnteredAShieldProtectingTheTarget;
    public int PostExecution_EmitOnAOECount;
    public ZenmevelPoint PostExecution_AOESimLocation;

    public delegate bool EvaluatorDelegate( GameEntity_Shot Item );
    public delegate DelReturn ProcessorDelegate( GameEntity_Shot Item );

    #region Pooling
    /// <summary>
    /// Shared pool behind every shot instance; ProcessGameSecondTick forwards each game-second tick
    /// to it.
    /// </summary>
    private static TimeBasedPool<GameEntity_Shot> internalTimeBasedPool = new TimeBasedPool<GameEntity_Shot>( 5, 50000, new GameEntity_Shot() );
    /// <summary>
    /// Factory used by the pool interface, since the constructor is private.
    /// </summary>
    public GameEntity_Shot CreateNewForPool()
    {
      return new GameEntity_Shot();
    }
    public static void ProcessGameSecondTick()
    {
      internalTimeBasedPool.ProcessSecond();
    }
    /// <summary>
    /// Clears first, so a reused shot starts with no faction, target, visuals or leftover flight
    /// state.
    /// </summary>
    public void ReturnToPool()
    {
      this.ClearForReturningToPool();
      internalTimeBasedPool.ReturnToPool( this );
    }
    public static int GetNumberRawCreated()
    {
      return internalTimeBasedPool.NumberRawCreated;
    }
    public static long GetNumberCreatedOrPoolRequested()
    {
      return internalTimeBasedPool.NumberCreatedOrPoolRequested;
    }
    #endregion

    #region Initial setup
    #region Core
    /// <summary>
    /// Private, so that instances only come from the pool.
    /// </summary>
    private GameEntity_Shot()
    {
    }
    
    /// <summary>
    /// Order matters: the faction removal runs while PlanetFaction is still set, and only then are
    /// the visuals and base state cleared. CalculatedSpeed goes back to 0 so that the next use
    /// recomputes it from its new origin.
    /// </summary>
    private void ClearForReturningToPool()
    {
      if ( this.PlanetFaction != null )
        this.PlanetFaction.RemoveEntity( this );

      this.ClearVisualObjIfExists( true, true, InstancedRendererDeactivationReason.GoingBackToPool );
      this.BaseClearForReturningToPool();

      this.Origin = null;
      this.Target = new SquadWrapper();
      this.ExpectedDamageIWillDoToTarget = 0;
      this.FramePlan_Protection_IsShotThatHasEnteredAShieldProtectingTheTarget.PrimaryKeyID = 0;
      this.FramePlan_Protection_IsShotThatHasEnteredAShieldProtectingTheTarget.Ref = null;
      this.HasBeenIntercepted = false;
      this.PostExecution_AOESimLocation = ZenmevelPoint.ZeroZeroPoint;
      this.PostExecution_EmitOnAOECount = 0;
      this.TargetInitialLocation = ZenmevelPoint.ZeroZeroPoint;
      this.TimeAlive = FInt.Zero;
      this.CalculatedSpeed = 0;
    }
    /// <summary>
    /// Registers with the world after base initialization, so that lookups by ID can find the shot.
    /// </summary>
    private void InitializeShot( Planet Planet, int PrimaryKeyID, GameEntityTypeData TypeData )
    {
      this.InitializeBase( Planet, PrimaryKeyID, TypeData );
      World_AIW2.Instance.RegisterNewEntity( this );
    }
    #endregion

    #region game logic-occurring-on-creation

    /// <summary>
    /// Returns null, with an error logged, from a context that may not create entities, or when the
    /// faction is null. A ZeroZeroPoint start leaves the location as initialization set it.
    /// GameSecondCreated is stamped here because the visibility check compares against it.
    /// </summary>
    public static GameEntity_Shot CreateNew( PlanetFaction Faction, GameEntityTypeData TypeData, ZenmevelPoint StartingLocation, ZenmevelSimContext Context )
    {
      if ( !Context.MayCreateEntities )
      {
        ZenmevelDebugging.ZenmevelDebugLog( "Error! GameEntity_Shot.CreateNew() called from Context '" + Context.ThreadName + "', which may not create entities", Verbosity.ShowAsError );
        return null;
      }

      GameEntity_Shot shot = GameEntity_Shot.CreateNewWithExistingID( Faction, World_AIW2.Instance.GetNextEntityShotPrimaryKeyID(), TypeData );
      if ( shot == null )
        return null;
      if ( StartingLocation != ZenmevelPoint.ZeroZeroPoint )
        shot.SetWorldLocation( StartingLocation );

      shot.GameSecondCreated = World_AIW2.Instance.GameSecond;
      return shot;
    }
    /// <summary>
    /// The null-faction check runs before anything is taken from the pool.
    /// </summary>
    private static GameEntity_Shot CreateNewWithExistingID( PlanetFaction Faction, int PrimaryKeyID, GameEntityTypeData TypeData )
    {
      if ( Faction == null )
      {
        ZenmevelDebugging.ZenmevelDebugLog( "Faction was passed in as null to CreateNewWithExistingID!", Verbosity.ShowAsError );
        return null;
      }
      GameEntity_Shot entity = GameEntity_Shot.internalTimeBasedPool.GetFromPoolOrCreate();
      entity.InitializeShot( Faction.Planet, PrimaryKeyID, TypeData );
      Faction.AddEntity( entity );
      return entity;
    }
    #endregion

    #region serialization

    /// <summary>
    /// Write order must match FinishDeserializeFrom exactly. PrimaryKeyID and the type index are
    /// read by its caller and passed in as parameters, so that method starts reading at the X
    /// coordinate.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
      Buffer.AddItem( this.PrimaryKeyID );
      GameEntityTypeDataTable.Instance.SerializeByIndex( this.TypeData, Buffer );
      Buffer.AddItem( this.WorldLocation.X );
      Buffer.AddItem( this.WorldLocation.Y );
      Buffer.AddItem( this.MovedLastFrame );
      Buffer.AddItem( this.HasAlreadyDoneOnFirstDeath );
      Buffer.AddItem( this.GameSecondCreated );
      Buffer.AddItem( this.ExpectedDamageIWillDoToTarget );
      Buffer.AddItem( this.TargetInitialLocation.X );
      Buffer.AddItem( this.TargetInitialLocation.Y );
      
      // Carries the current frame's movement plan and the protection squad ID; disk saves leave
      // these out, so a loaded shot keeps whatever initialization gave it.
      if ( Buffer.IsNetworkInsteadOfDisk )
      { //network-only writing
        Buffer.AddItem( this.FramePlan_DoMove );
        Buffer.AddItem( this.WorkingDestination_OnlyWriteFromMovementPlanning.X );
        Buffer.AddItem( this.WorkingDestination_OnlyWriteFromMovementPlanning.Y );
        Buffer.AddItem( this.FramePlan_Move_NextMovePoint.X );
        Buffer.AddItem( this.FramePlan_Move_NextMovePoint.Y );
        Buffer.AddItem( this.FramePlan_Move_TouchedTarget );
        Buffer.AddItem( this.FramePlan_Protection_IsShotThatHasEnteredAShieldProtectingTheTarget.PrimaryKeyID );
      }

      //everything else
      Buffer.AddItem( this.RemainingDelayUntilEntersSim );
      Buffer.AddItem( this.HasBeenIntercepted );
      Buffer.AddItem( this.TimeAlive );
      Buffer.AddItem( this.Target.PrimaryKeyID );
      
      // This flag tells the reader whether the origin follows. The origin is stored as the firing
      // squad's key plus the index of the system within its Systems list.
      Buffer.AddItem( this.Origin != null && this.Origin.ParentEntity != null );
      if ( this.Origin != null && this.Origin.ParentEntity != null )
      {
        Buffer.AddItem( this.Origin.ParentEntity.PrimaryKeyID );
        Buffer.AddItem( this.Origin.ParentEntity.Systems.IndexOf( this.Origin ) );
      }
    }

    /// <summary>
    /// Reads fields in SerializeTo's order. Location is read early but applied only after the
    /// network block, and squad IDs are only stored here, to be resolved later.
    /// </summary>
    internal static GameEntity_Shot FinishDeserializeFrom( int primaryKeyID, string name, GameEntityTypeData typeData, Planet Planet,
      PlanetFaction Faction, ZenmevelDeserializationBuffer Buffer )
    {
      GameEntity_Shot entity = GameEntity_Shot.internalTimeBasedPool.GetFromPoolOrCreate();
      entity.InitializeShot(Planet, primaryKeyID, typeData);

      entity.PlanetFaction = Faction;

      int x = Buffer.ReadInt32();
      int y = Buffer.ReadInt32();
      entity.MovedLastFrame = Buffer.ReadBool();
      entity.HasAlreadyDoneOnFirstDeath = Buffer.ReadBool();
      entity.GameSecondCreated = Buffer.ReadInt32();
      entity.ExpectedDamageIWillDoToTarget = Buffer.ReadInt32();
      entity.TargetInitialLocation.X = Buffer.ReadInt32();
      entity.TargetInitialLocation.Y = Buffer.ReadInt32();

      if ( Buffer.IsNetworkInsteadOfDisk )
      { //network-only reading
        entity.FramePlan_DoMove = Buffer.ReadBool();
        entity.WorkingDestination_OnlyWriteFromMovementPlanning.X = Buffer.ReadInt32();
        entity.WorkingDestination_OnlyWriteFromMovementPlanning.Y = Buffer.ReadInt32();
        entity.FramePlan_Move_NextMovePoint.X = Buffer.ReadInt32();
        entity.FramePlan_Move_NextMovePoint.Y = Buffer.ReadInt32();
        entity.FramePlan_Move_TouchedTarget = Buffer.ReadBool();
        // Buffers from before the version checked here stored squad keys as 64-bit values; they
        // are narrowed to int.
        if ( Buffer.FromGameVersion.GetLessThan( 0, 774 ) )
          entity.FramePlan_Protection_IsShotThatHasEnteredAShieldProtectingTheTarget = SquadWrapper.CreateDuringDeserialization( (int)Buffer.ReadInt64() );
        else
          entity.FramePlan_Protection_IsShotThatHasEnteredAShieldProtectingTheTarget = SquadWrapper.CreateDuringDeserialization( Buffer.ReadInt32() );
      }

      // The true flag is accepted by the override here but not read by it.
      entity.SetWorldLocation( x, y, true );

      entity.RemainingDelayUntilEntersSim = Buffer.ReadFInt();
      entity.HasBeenIntercepted = Buffer.ReadBool();
      entity.TimeAlive = Buffer.ReadFInt();
      
      // Older buffers carry an angle at this point; it is read and discarded so that later reads
      // stay aligned.
      if ( Buffer.FromGameVersion.GetLessThan( 0, 768 ) )
        AngleDegrees.DeserializeFrom( Buffer );
      
      if ( Buffer.FromGameVersion.GetLessThan( 0, 774 ) )
        entity.Target = SquadWrapper.CreateDuringDeserialization( (int)Buffer.ReadInt64() );
      else
        entity.Target = SquadWrapper.CreateDuringDeserialization( Buffer.ReadInt32() );

      if ( Buffer.ReadBool() ) //has origin
      {
        int primaryKeyOrigin;
        if ( Buffer.FromGameVersion.GetLessThan( 0, 774 ) )
          primaryKeyOrigin = (int)Buffer.ReadInt64();
        else
          primaryKeyOrigin = Buffer.ReadInt32();
        int indexOrigin = Buffer.ReadInt32();
        // A negative key or index skips the lookup, which leaves Origin null and gets the shot
        // discarded below.
        if ( primaryKeyOrigin >= 0 && indexOrigin >= 0 )
        {
          GameEntity_Squad originEntity = World_AIW2.Instance.GetEntityByID_Squad( primaryKeyOrigin );
          if ( originEntity != null )
            entity.Origin = originEntity.GetSystemByIndex( indexOrigin );
        }

      }
      //things taken care of during ProcessPostALLDeserialization:
      //- Target
      //- FramePlan_Protection_IsShotThatHasEnteredAShieldProtectingTheTarget


      if ( entity.Origin == null )
      {
        // A shot with no resolvable origin, or whose type was copied via deprecation, is pulled
        // out of the sim at once and the caller receives null.
        entity.OnlyInMapgenOrInActuallyGettingRidOfEntities_ImmediatelyRemoveFromSim( InstancedRendererDeactivationReason.WasNullOnDeserialization );
        return null;
      }
      else if ( entity.TypeData.WasCopiedViaDeprecation )
      {
        entity.OnlyInMapgenOrInActuallyGettingRidOfEntities_ImmediatelyRemoveFromSim( InstancedRendererDeactivationReason.WasNullOnDeserialization );
        return null;
      }
      else
      {
        // Queues the shot only when there is an ID left to resolve.
        entity.CheckForNeedingProcessPostAllDeserialization();
        return entity;
      }
    }
    #endregion

    /// <summary>
    /// For example, a shot created at second 120 on a planet last seen at second 118 is hidden (120
    /// &lt;= 118 is false); once vision is refreshed at 125 it shows.
    /// </summary>
    public override bool GetShouldBeVisibleBasedOnPlanetIntel()
    {
      if ( this.Planet == null )
        return false;
      //if the planet has never had its turn, then it isn't known
      if ( this.Planet.GetGameSecondLastHadVision() <= 0 )
        return false;
      
      //if the shot was created after the time we were last visible, then we don't know it yet
      return this.GameSecondCreated <= this.Planet.GetGameSecondLastHadVision();
    }
    
    /// <summary>
    /// Setting the same squad again is a no-op. Otherwise the shot unregisters from the old squad
    /// and clears its damage and wrapper, then registers with the new one, computing expected
    /// damage from Origin. Passing null just drops the target.
    /// </summary>
    public void SetTarget( GameEntity_Squad NewTargetSquad )
    {
      GameEntity_Squad originalSquad = this.Target.GetSquad();
      if ( originalSquad != null )
      {
        if ( originalSquad == NewTargetSquad )
          return; //a NO-OP
        originalSquad.RemoveIncomingShot( this );
        this.ExpectedDamageIWillDoToTarget = 0;
        this.Target.PrimaryKeyID = 0;
        this.Target.Ref = null;
      }

      if ( NewTargetSquad != null )
      {
        this.Target = SquadWrapper.Create( NewTargetSquad );
        this.ExpectedDamageIWillDoToTarget = this.Origin.GetAttackPowerAgainst( NewTargetSquad, null, true );
        NewTargetSquad.AddIncomingShot( this );
      }
    }    
    

    #region Post Deserialization
    /// <summary>
    /// An ID above 0 marks a reference still waiting for its squad; 0 means none.
    /// </summary>
    private void CheckForNeedingProcessPostAllDeserialization()
    {
      if ( this.Target.PrimaryKeyID > 0 ||
           this.FramePlan_Protection_IsShotThatHasEnteredAShieldProtectingTheTarget.PrimaryKeyID > 0)
        World_AIW2.Instance.ShotsNeedingPostProcessingWork.Add( this );
    }
    /// <summary>
    /// Must run only after all squads are deserialized, because it looks each one up by ID.
    /// </summary>
    public void ProcessPostALLDeserialization()
    {
      if ( this.Target.PrimaryKeyID > 0 )
        this.Target = SquadWrapper.Create( World_AIW2.Instance.GetEntityByID_Squad( this.Target.PrimaryKeyID ) );
      if ( this.FramePlan_Protection_IsShotThatHasEnteredAShieldProtectingTheTarget.PrimaryKeyID > 0 )
        this.FramePlan_Protection_IsShotThatHasEnteredAShieldProtectingTheTarget =
          SquadWrapper.Create( World_AIW2.Instance.GetEntityByID_Squad( this.FramePlan_Protection_IsShotThatHasEnteredAShieldProtectingTheTarget.PrimaryKeyID ) );
    }
    public override void DoPostDeserializationLogic()
    {
    }
    #endregion
    #endregion

    #region other game logic
    /// <summary>
    /// Spawns a shot of the given type at this shot's location, owned by the firing squad's
    /// faction. It returns null where CreateNew does.
    /// </summary>
    public GameEntity_Shot SpawnEntity( GameEntityTypeData typeToSpawn, ZenmevelSimContext Context )
    {
      GameEntity_Shot newShot = GameEntity_Shot.CreateNew( this.Origin.ParentEntity.PlanetFaction, typeToSpawn, this.WorldLocation, Context );
      return newShot;
    }

    /// <summary>
    /// Hands the current target squad (possibly null) and the origin to the area-of-effect
    /// detonation check.
    /// </summary>
    public void DoOnDeathInCombatLogic( ZenmevelSimContext Context )
    {
      EntitySimLogic.Instance.CheckForShotAOEDetonation( this, this.Target.GetSquad(),
        this.Origin, Context );
    }
    
    
    /// <summary>
    /// Returns true when the shot is finished this step and false to keep it alive.
    /// </summary>
    public bool DoEntityStepLogic_Shot( ZenmevelSimContext Context, FInt EffectiveDeltaTime )
    {
      if ( this.HasBeenIntercepted || this.ToBeRemovedAtEndOfThisFrame )
        return true;

      // Speed is computed lazily; a value of 0 or below triggers a new computation on each step.
      if ( this.CalculatedSpeed <= 0 )
        this.CalculatedSpeed = this.CalculateSpeed();

      //distance = time X rate
      this.TimeAlive += EffectiveDeltaTime;
      FInt RemainingDeltaTimeAfterSpawning = EffectiveDeltaTime;

      // While delayed, the shot rides along at the firing squad's location, and the delay is spent
      // from this step's time first. Delay 0.3 with delta 0.1 leaves 0.2 and ends the step; delay
      // 0.05 with delta 0.1 leaves 0.05 of time, so the step carries on.
      if ( this.RemainingDelayUntilEntersSim > FInt.Zero )
      {
        if ( this.Origin.ParentEntity.GetCurrentHullPoints() <= 0 )
          this.RemainingDelayUntilEntersSim = FInt.Zero; //fire instantly as a way to not have a zombie shot when we die
        else if ( this.Origin.ParentEntity.Planet != this.Planet )
          this.RemainingDelayUntilEntersSim = FInt.Zero; //fire instantly as a way to not have a zombie shot when we leave a planet
        else
        {
          this.SetWorldLocation( this.Origin.ParentEntity.WorldLocation ); //this way shots move with the firing entity properly
          FInt delaySubtraction = Mat.Min( this.RemainingDelayUntilEntersSim, RemainingDeltaTimeAfterSpawning );
          this.RemainingDelayUntilEntersSim -= delaySubtraction;
          RemainingDeltaTimeAfterSpawning -= delaySubtraction;
          if ( RemainingDeltaTimeAfterSpawning <= 0 )
            return false;
        }
      }

      // A target that is being removed, is already removed, or is on another planet is dropped
      // through SetTarget, which also unregisters the incoming shot.
      GameEntity_Squad targetSquad = this.Target.GetSquad();
      if ( targetSquad != null )
      {
        if ( targetSquad.ToBeRemovedAtEndOfThisFrame || 
             targetSquad.HasBeenRemovedFromSim )
        {
          this.SetTarget( null );
          targetSquad = null;
        }
        else if ( targetSquad.Planet != this.Planet )
        {
          this.SetTarget( null );
          targetSquad = null;
        }
      }
      if ( targetSquad != null &&
           this.TargetInitialLocation == ZenmevelPoint.ZeroZeroPoint )
        this.TargetInitialLocation = targetSquad.WorldLocation;
      


      // A shield hit takes precedence over touching the target. With an area of effect above 0 no
      // direct hit is applied here, but the shot still ends.
      GameEntity_Squad protectionSquad = this.FramePlan_Protection_IsShotThatHasEnteredAShieldProtectingTheTarget.GetSquad();
      if ( protectionSquad != null )
      {
        if ( this.GetMyAreaOfEffect() <= 0 )
          EntitySimLogic.Instance.DoShotHitLogic( this, this.Origin, protectionSquad, Context );
        return true;
      }
      else if ( this.FramePlan_Move_TouchedTarget ) //should be the same as the below check, aside from AOE
      {
        if ( this.GetMyAreaOfEffect() <= 0 )
          EntitySimLogic.Instance.DoShotHitLogic( this, this.Origin, targetSquad, Context );
        this.Inner_CheckForPlannedMove();
        return true; //we do not continue
      }
      // These shots never apply a planned move. They end once they have a renderer, or when more
      // than 4 game seconds old: created at second 10, the shot is still alive at 14 (a difference
      // of 4) and ends at 15.
      if ( this.Origin.TypeData.ShotsDetonateImmediately )
      {//consider sight detonation
        if ( this.InstancedRenderer != null )
          return true; //end the shot
        else if ( World_AIW2.Instance.GameSecond - this.GameSecondCreated > 4 )
          return true; //end the old shot
        else
          return false; //otherwise, just keep chugging on until out of sight
      }
      this.Inner_CheckForPlannedMove();
      
      return false; //stay alive
    }

    /// <summary>
    /// MovedLastFrame turns true only when the planned point differs from the current location.
    /// </summary>
    private void Inner_CheckForPlannedMove()
    {
      //NOTE: originally I was writing back to back after looking up the targetSquad's location,
      //but I found it was possible for the squad to be behind this shot on the list
      //and thus not be done with its own move step
      this.MovedLastFrame = false;
      if ( this.FramePlan_DoMove )
      {
        ZenmevelPoint newLoc = this.FramePlan_Move_NextMovePoint;
        if ( this.WorldLocation != newLoc )
          this.MovedLastFrame = true;
        this.SetWorldLocation( newLoc );
      }
    }

    /// <summary>
    /// 0 means not computed yet; see DoEntityStepLogic_Shot.
    /// </summary>
    public int CalculatedSpeed = 0;

    #endregion
    #region extra stuff
    /// <summary>
    /// Plays only for a planet viewed locally in the main game view with shot-fire sounds not
    /// muted, positioned at the firing squad.
    /// </summary>
    public void PlayJustFiredSound()
    {
      if ( this.Planet == null ||
           this.Origin == null ||
           this.TypeData == null ||
           this.Origin.ParentEntity == null )
        return;
      if ( !Engine_AIW2.Instance.NonSim_GetIsThisPlanetBeingViewedLocally( this.Planet ) )
        return;
      if ( Engine_AIW2.Instance.CurrentGameViewMode != GameViewMode.MainGameView ||
           GameSettings_AIW2.Current.GetBool( ZenmevelBoolSetting_AIW2.SFXMuteShotsFiring ) )
        return;
      Engine_AIW2.Instance.PresentationLayer.PlaySoundAtMainGameLocation( this.TypeData.SFX_ShotFired, this.Origin.ParentEntity.WorldLocation );
    }

    /// <summary>
    /// Writes the stored location directly, without calling the base implementation, and returns
    /// early when nothing changes; DisallowTractorPull is not read.
    /// </summary>
    public override void SetWorldLocation( int x, int y, bool DisallowTractorPull )
    {
      if ( x == this.neverWriteDirectly_worldLocation.X && y == this.neverWriteDirectly_worldLocation.Y )
        //NO-OP
        return;

      this.neverWriteDirectly_worldLocation.X = x;
      this.neverWriteDirectly_worldLocation.Y = y;
    }

    /// <summary>
    /// The renderer field is nulled before detaching; ForceRemoval and DoRemovalFlag are not read.
    /// </summary>
    public override void ClearVisualObjIfExists( bool ForceRemoval, bool DoRemovalFlag, InstancedRendererDeactivationReason Reason )
    {
      this.LastSimFrameToldToHaveVisualObject = 0;
      if ( this.InstancedRenderer != null )
      {
        IInstancedRenderer instanced = this.InstancedRenderer;
        this.InstancedRenderer = null;
        instanced.DetachVisObjectFromSim( Reason );
      }
    }
    #endregion
    #region Unused stuff
    public override void DoEntitySecondLogic( ZenmevelSimContext Context )
    {
      //don't do anything
    }

    /// <summary>
    /// Convenience overload that discards the distance.
    /// </summary>
    public bool GetIsWithinRangeOf( ZenmevelPoint Point, int ExtraDistanceAllowed )
    {
      int distanceIfNotInRange;
      return this.GetIsWithinRangeOf( Point, ExtraDistanceAllowed, out distanceIfNotInRange );
    }

    /// <summary>
    /// Range is the type's base radius plus ExtraDistanceAllowed. Cheap per-axis checks run first,
    /// and square-range planets accept anything inside that box. Otherwise the exact distance
    /// decides: radius 100 and extra 20 give 120, so an offset of (90, 90) passes the box but sits
    /// about 127 away and fails. DistanceIfNotInRange is -1 except when in range by exact distance.
    /// </summary>
    public bool GetIsWithinRangeOf( ZenmevelPoint Point,
      int ExtraDistanceAllowed, out int DistanceIfNotInRange )
    {
      int myRangeInitial = TypeData.BaseMark.Radius + ExtraDistanceAllowed;

      //just simple star/t logic; no need for some big nested loops or anything like that.

      //do a quick x check first.
      int xDiff = Mat.Abs( Point.X - this.WorldLocation.X );
      if ( xDiff > myRangeInitial )
      {
        DistanceIfNotInRange = -1;
        return false; //too far away!
      }

      //then do a quick y check
      int yDiff = Mat.Abs( Point.Y - this.WorldLocation.Y );
      if ( yDiff > myRangeInitial )
      {
        DistanceIfNotInRange = -1;
        return false; //too far away!
      }

      if ( this.Planet != null &&
           this.Planet.BattleStatus_UseSquareRanges )
      {
        DistanceIfNotInRange = -1;
        return true;//we are within range, by square ranges
      }

      //only use expensive calls to get the distance after we've determined
      //that things are within the "square" range
      int Distance = this.WorldLocation.GetDistanceTo( Point, false );

      if ( Distance > myRangeInitial )
      {
        DistanceIfNotInRange = -1;
        return false;
      }
      else
      {
        DistanceIfNotInRange = Distance;
        return true;
      }
    }

    /// <summary>
    /// 0 when there is no origin.
    /// </summary>
    public int GetMyAreaOfEffect()
    {
      int toReturn = 0;

      if ( this.Origin != null )
        toReturn += this.Origin.DataForMark.ShotAreaOfEffect;

      return toReturn;
    }
    /// <summary>
    /// 0 when there is no origin.
    /// </summary>
    public override int CalculateSpeed()
    {
      if ( this.Origin != null )
        return this.Origin.GetShotSpeed();
      else
        return 0;
    }
    #endregion
    #region Unused stuff
    /// <summary>
    /// Shots do not move between planets through this path.
    /// </summary>
    public override void AddToNewPlanet( Planet newPlanet )
    {
      throw new NotImplementedException( "AddToNewPlanet not used on shots!" );
    }
    public override void RemoveFromSpatialPartitioning( bool ForceImmediateVisualRemoval, InstancedRendererDeactivationReason Reason )
    {
      this.OnRemovedFromSpatialPartitioning( ForceImmediateVisualRemoval, Reason );
    }
    /// <summary>
    /// Removes from the faction, then from spatial partitioning with forced visual removal, then
    /// unregisters from the world.
    /// </summary>
    public override void OnlyInMapgenOrInActuallyGettingRidOfEntities_ImmediatelyRemoveFromSim( InstancedRendererDeactivationReason Reason )
    {
      this.PlanetFaction.RemoveEntity( this );
      this.RemoveFromSpatialPartitioning( true, Reason );
      World_AIW2.Instance.UnregisterEntity( this );
    }
    /// <summary>
    /// The Faction argument is not read.
    /// </summary>
    public override bool GetIsVisibleTo( Faction Faction )
    {
      //Each shot uses human vision of its origin's planet
      return this.Origin.ParentEntity.Planet.GetDoHumansHaveVision();
    }
    public override void WriteQualifiedNameTo( ZenmevelDoubleCharacterBuffer Buffer )
    {
      Buffer.Add( this.TypeData.GetDisplayName() );
    }
    /// <summary>
    /// Shots are never selectable, so Select and Unselect do nothing.
    /// </summary>
    public override bool GetMayBeSelected()
    {
      return false;
    }
    public override void Select( bool IsInstructionFromSim )
    {
    }
    public override void Unselect( bool IsInstructionFromSim )
    {
    }
    public override bool GetIsSelected()
    {
      return false;
    }
    #endregion

  }

}

namespace LanriMex
{
  /// <summary>
  /// Handle pairing a shot's ID with its reference. Because shots are pooled and reused under new
  /// IDs, a stale reference is detected by comparing IDs.
  /// </summary>
  public struct ShotWrapper
  {
    public int PrimaryKeyID;

    /// <summary>
    /// Can be null! Use GetShot() instead
    /// </summary>
    public GameEntity_Shot Ref;
    

    /// <summary>
    /// Returns null when the reference is missing, now carries a different ID, or is removed or
    /// about to be removed.
    /// </summary>
    public GameEntity_Shot GetShot()
    {
      if ( this.Ref == null ||
           this.Ref.PrimaryKeyID != this.PrimaryKeyID )
        return null;

      if ( this.Ref.HasBeenRemovedFromSim ||
           this.Ref.ToBeRemovedAtEndOfThisFrame )
        return null;

      return this.Ref;
    }


    /// <summary>
    /// A null original gives ID 0.
    /// </summary>
    public static ShotWrapper Create( GameEntity_Shot Original )
    {
      ShotWrapper toReturn;
      if ( Original == null )
        toReturn.PrimaryKeyID = 0;
      else
        toReturn.PrimaryKeyID = Original.PrimaryKeyID;
      toReturn.Ref = Original;
      return toReturn;
    }

    /// <summary>
    /// Holds only the ID; Ref stays null until something resolves it.
    /// </summary>
    internal static ShotWrapper CreateDuringDeserialization( int IDMissingOriginal )
    {
      ShotWrapper toReturn;
      toReturn.PrimaryKeyID = IDMissingOriginal;
      toReturn.Ref = null;
      return toReturn;
    }
  }
}
