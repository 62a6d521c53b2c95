/*
 * Represents pooled game entities such as wormholes, which are always visible, never selectable
 * and report zero speed. Creation takes an entity from a static FIFO pool or constructs one,
 * initializes it on a planet, registers it with the world and adds it to a planet faction.
 * ReturnToPool undoes the faction and visual links before requeueing the entity. SerializeTo and
 * FinishDeserializeFrom share one field order, with a movement-plan block present only in network
 * buffers. Visibility depends on whether the entity existed when its planet was last seen.
 */
using System;
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
  public class GameEntity_Other : GameEntity_Base
  {
    /// <summary>
    /// Index into the galaxy's planet list, set on load only for wormholes. It is reset to -1 when
    /// pooled, which GetLinkedPlanet treats as no link.
    /// </summary>
    public int LinkedPlanetIndex;
    public delegate bool EvaluatorDelegate( GameEntity_Other Item );
    public delegate DelReturn ProcessorDelegate( GameEntity_Other Item );

    /// <summary>
    /// Static FIFO pool of released entities, reused by GetFromPoolOrCreate before any new one is
    /// constructed; 10000 is only the initial capacity.
    /// </summary>
    private static Queue<GameEntity_Other> internalLinearPool = new Queue<GameEntity_Other>( 10000 );

    private GameEntity_Other()
    {
    }

    public GameEntity_Other CreateNewForPool()
    {
      return new GameEntity_Other();
    }

    
    private static int NumberRawCreated = 0;
    private static long NumberCreatedOrPoolRequested = 0;
    /// <summary>
    /// NumberCreatedOrPoolRequested counts every request and NumberRawCreated counts only
    /// constructions, so their difference is the number of reuses. For example, three requests with
    /// one pooled entity give 3 and 2.
    /// </summary>
    private static GameEntity_Other GetFromPoolOrCreate()
    {
      NumberCreatedOrPoolRequested++;
      if ( internalLinearPool.Count > 0 )
        return internalLinearPool.Dequeue();

      NumberRawCreated++;
      return new GameEntity_Other();
    }

    /// <summary>
    /// Clearing comes first, so a pooled entity has already left its faction and dropped its visual
    /// object before another caller can dequeue it.
    /// </summary>
    public void ReturnToPool()
    {
      ClearForReturningToPool();
      internalLinearPool.Enqueue( this );
    }
    
    public static int GetNumberRawCreated()
    {
      return NumberRawCreated;
    }
    public static long GetNumberCreatedOrPoolRequested()
    {
      return NumberCreatedOrPoolRequested;
    }


    private void ClearForReturningToPool()
    {
      if (this.PlanetFaction != null)
        this.PlanetFaction.RemoveEntity(this);

      ClearVisualObjIfExists(true, true, InstancedRendererDeactivationReason.GoingBackToPool);

      BaseClearForReturningToPool();
      // Reset to -1 so that a reused entity does not carry an old wormhole link.
      this.LinkedPlanetIndex = -1;
    }

    private void InitializeOther( Planet Planet, int PrimaryKeyID, GameEntityTypeData TypeData)
    {
      InitializeBase(Planet, PrimaryKeyID, TypeData);

      // Registration with the world happens on every init, whether it comes from CreateNew or from
      // deserialization.
      World_AIW2.Instance.RegisterNewEntity(this);
    }

    public static GameEntity_Other CreateNew( PlanetFaction Faction, GameEntityTypeData TypeData, ZenmevelPoint StartingLocation, ZenmevelSimContext Context)
    {
      // A context that may not create entities gets null and a log entry, and no primary key is
      // taken.
      if (!Context.MayCreateEntities)
      {
        ZenmevelDebugging.ZenmevelDebugLog("Error! GameEntity_Other.CreateNew() called from Context '" + Context.ThreadName + "', which may not create entities", Verbosity.DoNotShow);
        return null;
      }
      GameEntity_Other Entity = GameEntity_Other.CreateNewWithExistingID( Faction, World_AIW2.Instance.GetNextEntityOtherPrimaryKeyID(), TypeData);
      if (Entity == null)
        return null;

      // A zero-zero StartingLocation counts as no location: SetWorldLocation is skipped and the
      // entity keeps whatever position initialization gave it.
      if (StartingLocation != ZenmevelPoint.ZeroZeroPoint)
        Entity.SetWorldLocation(StartingLocation);

      // The creation second is what GetShouldBeVisibleBasedOnPlanetIntel compares against the
      // planet's last vision.
      Entity.GameSecondCreated = World_AIW2.Instance.GameSecond;

      return Entity;
    }
    private static GameEntity_Other CreateNewWithExistingID( PlanetFaction Faction, int PrimaryKeyID, GameEntityTypeData TypeData)
    {
      // A null faction returns null before any pooled entity is taken.
      if (Faction == null)
      {
        ZenmevelDebugging.ZenmevelDebugLog("Faction was passed in as null to CreateNewWithExistingID!", Verbosity.DoNotShow);
        return null;
      }
      GameEntity_Other Entity = GetFromPoolOrCreate();
      // Initialization, which registers the entity with the world, runs before the entity is added
      // to the faction.
      Entity.InitializeOther(Faction.Planet, PrimaryKeyID, TypeData);
      Faction.AddEntity(Entity);
      return Entity;
    }

    /// <summary>
    /// The field order here must match FinishDeserializeFrom exactly. The key and type index are
    /// written first but reach FinishDeserializeFrom as arguments, so its caller reads them. The
    /// movement-plan block appears only in network buffers, on both sides.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer)
    {
      Buffer.AddItem(this.PrimaryKeyID);
      GameEntityTypeDataTable.Instance.SerializeByIndex(TypeData, Buffer);
      Buffer.AddItem(this.WorldLocation.X);
      Buffer.AddItem(this.WorldLocation.Y);

      //always write this, even if not a wormhole
      Buffer.AddItem(this.LinkedPlanetIndex);

      Buffer.AddItem( this.MovedLastFrame );
      Buffer.AddItem( this.HasAlreadyDoneOnFirstDeath );

      Buffer.AddItem( this.GameSecondCreated );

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
    }
    internal static GameEntity_Other FinishDeserializeFrom( int primaryKeyID, string name, GameEntityTypeData typeData, Planet Planet, PlanetFaction Faction, ZenmevelDeserializationBuffer Buffer)
    {
      // The pooled or new entity is initialized on the caller's planet, and its faction is then
      // set directly, without the AddEntity call that CreateNewWithExistingID makes.
      GameEntity_Other Entity = GetFromPoolOrCreate();
      Entity.InitializeOther(Planet, primaryKeyID, typeData);
      Entity.PlanetFaction = Faction;

      int worldX = Buffer.ReadInt32();
      int worldY = Buffer.ReadInt32();
	    // The link index is always in the stream, so it is read for every entity to keep the
	    // buffer aligned, but it is applied only to wormholes.
	    int wormholeLinkedIndex = Buffer.ReadInt32();
      if ( Entity.TypeData.OtherSpecialType == OtherSpecialEntityType.Wormhole )
        Entity.SetLinkedPlanetIndex(wormholeLinkedIndex);

      Entity.MovedLastFrame = Buffer.ReadBool();
      Entity.HasAlreadyDoneOnFirstDeath = Buffer.ReadBool();

      Entity.GameSecondCreated = Buffer.ReadInt32();

      if ( Buffer.IsNetworkInsteadOfDisk )
      {
        Entity.FramePlan_DoMove = Buffer.ReadBool();
        Entity.WorkingDestination_OnlyWriteFromMovementPlanning.X = Buffer.ReadInt32();
        Entity.WorkingDestination_OnlyWriteFromMovementPlanning.Y = Buffer.ReadInt32();
        Entity.FramePlan_Move_NextMovePoint.X = Buffer.ReadInt32();
        Entity.FramePlan_Move_NextMovePoint.Y = Buffer.ReadInt32();
        Entity.FramePlan_Move_TouchedTarget = Buffer.ReadBool();
      }

      // Position is applied only after the network block has been consumed, and the delay is the
      // last item read.
      Entity.SetWorldLocation(worldX, worldY, true );
      Entity.RemainingDelayUntilEntersSim = Buffer.ReadFInt();

      // Entities of a deprecated type are removed from their faction, spatial partitioning and the
      // world at once, and the caller receives null.
      if (Entity.TypeData.WasCopiedViaDeprecation)
      {
        Entity.OnlyInMapgenOrInActuallyGettingRidOfEntities_ImmediatelyRemoveFromSim( InstancedRendererDeactivationReason.WasNullOnDeserialization );

        return null; //kill the old copy immediately
      }
    
      return Entity;
    }


    public override void DoPostDeserializationLogic()
    {
    }

    public override bool GetShouldBeVisibleBasedOnPlanetIntel()
    {
      // No planet, or a planet never seen (last vision second 0 or less), hides the entity.
      // Otherwise, with last vision at second 500, an entity created at 480 is shown and one
      // created at 510 stays hidden.
      if ( this.Planet == null )
        return false;
      if ( this.Planet.GetGameSecondLastHadVision() <= 0 )
        return false;
      return this.GameSecondCreated <= this.Planet.GetGameSecondLastHadVision(); //only see if created before we last saw it
    }
    public void SetLinkedPlanetIndex( int linkedPlanetIndex )
    {
      this.LinkedPlanetIndex = linkedPlanetIndex;
    }

    public GameEntity_Other SpawnEntity( PlanetFaction PFaction, GameEntityTypeData typeToSpawn, ZenmevelSimContext Context )
    {
      GameEntity_Other spawnedEntity = GameEntity_Other.CreateNew( PFaction, typeToSpawn, this.WorldLocation, Context );
      return spawnedEntity;
    }
    
    public void DoEntityStepLogic_NaturalObject()
    {
    }


    public override void SetWorldLocation( int x, int y, bool DisallowTractorPull )
    {
      // Unchanged coordinates return early; otherwise the backing field is written directly, with
      // no other effect in this class.
      if ( x == this.neverWriteDirectly_worldLocation.X && y == this.neverWriteDirectly_worldLocation.Y )
        return;

      this.neverWriteDirectly_worldLocation.X = x;
      this.neverWriteDirectly_worldLocation.Y = y;
    }

    public override void ClearVisualObjIfExists(bool ForceRemoval, bool DoRemovalFlag, InstancedRendererDeactivationReason Reason)
    {
      // Reset even when no visual object is attached.
      this.LastSimFrameToldToHaveVisualObject = 0;

      if (this.VisualLinkObject_GenericOnly == null)
        return;  // nothing to clear!

      IVisualObject cachedObj = this.VisualLinkObject_GenericOnly;
      // The field is nulled before detaching or flagging, so the entity drops its reference either
      // way. With DoRemovalFlag false the object is only unlinked, neither detached nor flagged.
      this.VisualLinkObject_GenericOnly = null;
      if ( DoRemovalFlag && this.ToBeRemovedAtEndOfThisFrame )
        cachedObj.DetachVisObjectFromSim();
      else if ( DoRemovalFlag )
        cachedObj.FlagForRemoval( true );
    }

    public override void DoEntitySecondLogic(ZenmevelSimContext Context)
    {
    }

    public bool GetIsWithinRangeOf(ZenmevelPoint Point, int ExtraDistanceAllowed)
    {
        int unused;
        return GetIsWithinRangeOf(Point, ExtraDistanceAllowed, out unused);
    }
    public bool GetIsWithinRangeOf(ZenmevelPoint Point, int ExtraDistanceAllowed, out int DistanceIfNotInRange)
    {
        // The per-axis checks reject cheaply before any distance math. Example: radius 100 plus
        // extra 50 gives a goal of 150. Offsets of 120 and 140 pass both axis checks, and a
        // square-range planet accepts at once; otherwise the distance of about 184 exceeds 150 and
        // the result is false.
        int goal = this.TypeData.BaseMark.Radius + ExtraDistanceAllowed;


        int diffX = Mat.Abs(Point.X - this.WorldLocation.X);
        if (diffX > goal)
        {
            DistanceIfNotInRange = -1;
            return false;
        }

        int diffY = Mat.Abs(Point.Y - this.WorldLocation.Y);
        if (diffY > goal)
        {
            DistanceIfNotInRange = -1;
            return false;
        }

        // With square ranges the box test alone decides, and the distance reported stays -1 even
        // on success.
        if (this.Planet != null && this.Planet.BattleStatus_UseSquareRanges)
        {
            DistanceIfNotInRange = -1;
            return true;
        }

        int worldDistance = this.WorldLocation.GetDistanceTo(Point, false);
        if (worldDistance > goal)
        {
            DistanceIfNotInRange = -1;
            return false;
        }

        // The out value carries the real distance only when the circular check succeeds; every
        // other outcome reports -1.
        DistanceIfNotInRange = worldDistance;
        return true;
    }

    public override int CalculateSpeed()
    {
      // Always reports zero speed.
      return 0;
    }

    public Planet GetLinkedPlanet()
    {
      // Negative or past-the-end indices, including the -1 set on pooling, give null.
      if (this.LinkedPlanetIndex < 0 || this.LinkedPlanetIndex >= this.Planet.ParentGalaxy.Planets.Count)
        return null;

      return this.Planet.ParentGalaxy.Planets[this.LinkedPlanetIndex];
    }

    public override void AddToNewPlanet(Planet newPlanet)
    {
      this.Planet = newPlanet;
    }
    
    public override void RemoveFromSpatialPartitioning( bool ForceImmediateVisualRemoval, InstancedRendererDeactivationReason Reason )
    {
      this.OnRemovedFromSpatialPartitioning( ForceImmediateVisualRemoval, Reason );
    }
    /// <summary>
    /// Order: leave the faction, force immediate removal from spatial partitioning, then unregister
    /// from the world.
    /// </summary>
    public override void OnlyInMapgenOrInActuallyGettingRidOfEntities_ImmediatelyRemoveFromSim( InstancedRendererDeactivationReason Reason )
    {
      this.PlanetFaction.RemoveEntity( this );
      this.RemoveFromSpatialPartitioning( true, Reason );
      World_AIW2.Instance.UnregisterEntity( this );
    }
    public override bool GetIsVisibleTo( Faction Faction )
    {
      return true; //doesn't matter, these are all visible
    }

    public override void WriteQualifiedNameTo(ZenmevelDoubleCharacterBuffer Buffer)
    {
      Buffer.Add( this.TypeData.GetDisplayName() );
    }

    #region selection
    /// <summary>
    /// Selection is disabled: these entities are never selectable, Select and Unselect do nothing,
    /// and they are never reported as selected.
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
