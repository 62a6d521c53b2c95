using IxsaTia;
using System;
using UnityEngine;

namespace LanriMex
{
	/// <summary>
	/// <para>Base class for all GameEntities -- shots, transports, stations, etc.</para>
	/// <para>Inherits down to:</para>
	/// <para> - GameEntity_Squad, which has all of the data for Squads.</para>
	/// <para> - GameEntity_Shot, which has all of the data for shots, and</para>
	/// <para> - GameEntity_Other, which has all of the data needed for strider nodes, mobile strider farms, stations,</para>
	/// <para>    and anything else that doesn't snuggly fit into one of the existing categories.</para>
	/// </summary>
	public abstract class GameEntity_Base
	{
		/// <summary>
		/// <para>If this entity is considered as part of the active set again. Used for object pooling.</para>
		/// </summary>
		public  bool IsConsideredActive = false;

		/// <summary>
		/// <para>The unique ID of this entity. Never changes after being passed in during intiailization.</para>
		/// </summary>
		public int PrimaryKeyID;

		/// <summary>
		/// <para>The type data.</para>
		/// </summary>
		public GameEntityTypeData TypeData;

		/// <summary>
		/// <para>What faction is this entity a part of.</para>
		/// </summary>
		public PlanetFaction PlanetFaction;

		/// <summary>
		/// <para>DO NOT DIRECTLY USE THIS -- use the spatial partitioning systems to modify the world position instead!</para>
		/// <para>The actual world position, which will also be in the quadtree.</para>
		/// </summary>
		public ZenmevelPoint neverWriteDirectly_worldLocation;

		/// <summary>
		/// <para>DO NOT DIRECTLY USE -- read and write from the accessor method instead.</para>
		/// </summary>
		public FInt RemainingDelayUntilEntersSim;

		/// <summary>
		/// <para>If this entity moved in the last frame.</para>
		/// </summary>
		public bool MovedLastFrame; //used for grids & animations when idling

		/// <summary>
		/// <para>If this entity has already done the work that only needs to be done once, right when this entity is dying.</para>
		/// <para>Only set at the start of OnDeath, and only checked there.</para>
		/// </summary>
		public bool HasAlreadyDoneOnFirstDeath = false;

		/// <summary>
		/// <para>The game second when this entity was created -- never changes after create.</para>
		/// </summary>
		public int GameSecondCreated = -1;

		/// <summary>
		/// <para>Used during movement, to determine what we are going to do in this frame, any known adjustments, etc.</para>
		/// </summary>
		public bool FramePlan_DoMove = false;
		/// <summary>
		/// <para>This is the actual place we intend to go, but which usually won't match our 'apparent', on-screen destination if we are following something.</para>
		/// </summary>
		public ZenmevelPoint WorkingDestination_OnlyWriteFromMovementPlanning = ZenmevelPoint.ZeroZeroPoint;
		/// <summary>
		/// <para>The planet that .WorkingDestination_OnlyWriteFromMovementPlanning is on. OnlyWriteFromMovementPlanning.</para>
		/// </summary>
		public int WorkingPlanetIndex_OnlyWriteFromMovementPlanning = -1;
		/// <summary>
		/// <para>This is set in a few different places. First, if we are doing a regular normal move then this is the same as WorkingDestination.</para>
		/// <para>However, in formations you will be told to actually use a point that is close to WorkingDestination but is specific to which unit you are.</para>
		/// <para>Pathfinding pretty much has to just use the actual destination (partly because of realtime side's current limitations), but it is OK to break
		/// the rest of movement off into Move()ing towards the pathfinding destination instead of just the final destination..</para>
		/// </summary>
		public ZenmevelPoint FramePlan_Move_NextMovePoint = ZenmevelPoint.ZeroZeroPoint;
		/// <summary>
		/// <para>If we touched our target this frame, even if we still have enough movement to keep going: don't want to still face towards a target/etc .-- we have then touched it</para>
		/// </summary>
		public bool FramePlan_Move_TouchedTarget = false;

		/// <summary>
		/// <para>Used for deciding which simulation cycle to put an entity on.</para>
		/// </summary>
		public int SimCycleGroup_Slow;

		/// <summary>
		/// <para>Used for deciding which simulation cycle to put an entity on -- higher priority than slow, so fast entities are always run.</para>
		/// </summary>
		public int SimCycleGroup_Fast;


		/// <summary>
		/// <para>The planet this entity is on.</para>
		/// </summary>
		public Planet Planet;

		/// <summary>
		/// <para>Set to true when something is wanting this gone. There is logic at the end of the sim cycle that takes any true ones and gets rid of them. If
		/// you set this, it must be set only in the same sim cycle that it is sent to RemoveSquads.</para>
		/// </summary>
		public bool ToBeRemovedAtEndOfThisFrame = false;

		/// <summary>
		/// <para>Set to true as part of the disposal queue process in SimCommon</para>
		/// </summary>
		public bool HasBeenRemovedFromSim = false;

		/// <summary>
		/// <para>The last entity the mouse was hovering over. Used for displaying the UI. 
		/// Cleared a little after the mouse is no longer on it.</para>
		/// </summary>
		private static GameEntity_Base _CurrentlyHoveredOver;
		/// <summary>
		/// <para>The last entity the mouse was hovering over. Used for displaying the UI. 
		/// Never cleared, and so should not be used for absolute validation except as fallback.</para>
		/// </summary>
		private static GameEntity_Base _CurrentlyHoveredOverNotNull;

		/// <summary>
		/// <para>If true, then the hover is either a direct hover, or a hover from the sidebar.</para>
		/// </summary>
		public static FromSidebarType CurrentlyHoveredOverIsFromSidebarType
		{
			get;
			private set;
		}

		/// <summary>
		/// <para>The last entity the mouse was hovering over. Used for displaying the UI. 
		/// Cleared a little after the mouse is no longer on it.</para>
		/// </summary>

		public static GameEntity_Base CurrentlyHoveredOver
		{
			get
			{
				// Any reader clears the hover once more than two UI update cycles have passed
				// since the last set, so a hover left at cycle 10 still reads at cycle 12 and is
				// cleared on the first read at cycle 13.
				if ( ZenmevelUI.UpdateCycle - RealtimeLastSet_CurrentlyHoveredOver > 2 )
					_CurrentlyHoveredOver = null;
				return _CurrentlyHoveredOver;
			}
		}

		/// <summary>
		/// <para>The last entity the mouse was hovering over. Used for displaying the UI. 
		/// Never cleared, and so should not be used for absolute validation except as fallback.</para>
		/// </summary>
		public static GameEntity_Base LastNonClearedHoveredOver
		{
			get
			{
				// Despite the name, this one is also nulled after the same two-cycle window; it
				// only differs by surviving a SetCurrentlyHoveredOver(null) call.
				if ( ZenmevelUI.UpdateCycle - RealtimeLastSet_CurrentlyHoveredOver > 2 )
					_CurrentlyHoveredOverNotNull = null;
				return _CurrentlyHoveredOverNotNull;
			}
		}

		
		/// <summary>
		/// <para>Sets the last non-cleared hovered over, without setting the primary.</para>
		/// <para>This is needed because the action panel and mouse hover are two different things, and this function
		/// allows for the separation.</para>
		/// <para>The culprit was the pause and unpause command panel elements not re-hovering over themselves
		/// after a state change.</para>
		/// </summary>
		/// <param name="Entity">The entity to hover over</param>
		public static void SetLastNonClearedHoveredOverOnly( GameEntity_Base Entity, FromSidebarType IsFromSidebarType )
		{
			// A null entity leaves the timestamp and both hover fields untouched, so the previous
			// hover keeps ageing out normally.
			if ( Entity == null )
				return;

			// Refreshing the timestamp here also keeps the primary hover alive for another two
			// cycles, even though the primary field itself is not written.
			RealtimeLastSet_CurrentlyHoveredOver = ZenmevelUI.UpdateCycle;
			_CurrentlyHoveredOverNotNull = Entity;
			CurrentlyHoveredOverIsFromSidebarType = IsFromSidebarType;
		}

		/// <summary>
		/// <para>The realtime cycle when we last did SetHoveredOver.</para>
		/// </summary>
		public static int RealtimeLastSet_CurrentlyHoveredOver = 0;

		/// <summary>
		/// <para>Applies a new hovered over target.</para>
		/// </summary>
		/// <param name="Entity"></param>
		public static void SetCurrentlyHoveredOver( GameEntity_Base Entity, FromSidebarType IsFromSidebarType )
		{
			// Tooltips, the timestamp and the fallback entity are only refreshed for a real
			// entity; passing null clears just the primary hover and leaves the fallback to expire
			// on its own.
			if ( Entity != null )
			{
				Engine_AIW2.InvokeOnClearTooltips();

				_CurrentlyHoveredOverNotNull = Entity;
				RealtimeLastSet_CurrentlyHoveredOver = ZenmevelUI.UpdateCycle;
				CurrentlyHoveredOverIsFromSidebarType = IsFromSidebarType;
			}

			// Written for null too, so callers can drop the hover at once instead of waiting out
			// the two-cycle window.
			_CurrentlyHoveredOver = Entity;
		}

		/// <summary>
		/// <para>The primary visual object representing this entity. along w/ VisualLinkObj, will always be null if not visible.</para>
		/// </summary>
		public IInstancedRenderer InstancedRenderer;
		/// <summary>
		/// <para>The secondary visual object representing this, only used for especially complicated or special cases.</para>
		/// <para>This one is NOT pooled, and instances will be created/destroyed as you go.</para>
		/// </summary>
		public IVisualObject VisualLinkObject_GenericOnly;
		/// <summary>
		/// <para>If for some reason my visual object dies, I need to never have one assigned again.</para>
		/// </summary>
		public bool IHaveDiedSoPleaseDisregardAnyRequestForANewVisualObject = false;

		/// <summary>
		/// <para>Represents the last frame that this object was told to have a visual object -- not necessarily one that was actually got or that ref is set, but frame # at least.</para>
		/// </summary>
		public int LastSimFrameToldToHaveVisualObject = -10;
		/// <summary>
		/// <para>The planet index last passed in to UpdateVisualObj.</para>
		/// </summary>
		public int VisualObj_PlanetIndexForDisplayPurposes = -1;

		/// <summary>
		/// <para>Text representation of what is going on with this entity, primarily used for testing</para>
		/// </summary>
		public string DebugText = string.Empty;

		/// <summary>
		/// <para>True/false for if this entity was set to be removed in an immediate manner, instead of the normal setting of true.</para>
		/// </summary>
		public bool suppressDeathAudioCue = false;

		///Called on clearing for being returned to the object pool
		protected void BaseClearForReturningToPool()
		{
			// Guards against a second reset: once inactive, a later call returns before touching
			// any field, so pooled entities can be cleared more than once without harm.
			if ( !IsConsideredActive )
				return; //already did the reset work
			IsConsideredActive = false;

			// Marked removed before the rest of the reset so anything still holding this pooled
			// instance sees it as out of the sim.
			HasBeenRemovedFromSim = true;

			// Renderers should already have been released before pooling; these only log, and the
			// references are left as they are.
			if ( InstancedRenderer != null )
				ZenmevelDebugging.ZenmevelDebugLog( "InstancedRenderer not null on " + TypeData.InternalName
					+ " that was being cleared for return to pool!", Verbosity.DoNotShow );
			if ( VisualLinkObject_GenericOnly != null )
				ZenmevelDebugging.ZenmevelDebugLog( "VisualLinkObject_GenericOnly not null on " + TypeData.InternalName
					+ " that was being cleared for return to pool!", Verbosity.DoNotShow );

			DebugText = string.Empty;

			FramePlan_DoMove = false;
			FramePlan_Move_NextMovePoint = ZenmevelPoint.ZeroZeroPoint;
			FramePlan_Move_TouchedTarget = false;

			HasAlreadyDoneOnFirstDeath = false;

			IHaveDiedSoPleaseDisregardAnyRequestForANewVisualObject = false;

			// Reset to 0 rather than the field's initial -10, so a reused instance starts from a
			// different baseline than a freshly constructed one.
			LastSimFrameToldToHaveVisualObject = 0;

			MovedLastFrame = false;

			RemainingDelayUntilEntersSim = FInt.Zero;

			// GameSecondCreated is reset to 0 here, not to its initial -1.
			GameSecondCreated = 0;
			SimCycleGroup_Fast = 0;
			SimCycleGroup_Slow = 0;

			suppressDeathAudioCue = false;

			ToBeRemovedAtEndOfThisFrame = false;

			VisualObj_PlanetIndexForDisplayPurposes = -1;

			WorkingDestination_OnlyWriteFromMovementPlanning = ZenmevelPoint.ZeroZeroPoint;
			WorkingPlanetIndex_OnlyWriteFromMovementPlanning = -1;
		}

		protected void InitializeBase( Planet Planet, int PrimaryKeyID, GameEntityTypeData TypeData )
		{
			this.Planet = Planet;

			this.PrimaryKeyID = PrimaryKeyID;
			// Cycle groups come only from the ID's last decimal digit, so an entity stays on the
			// same groups for its whole life.
			SimCycleGroup_Slow = CalculateSimCycleFromInt_Slow( PrimaryKeyID );
			SimCycleGroup_Fast = CalculateSimCycleFromInt_Fast( PrimaryKeyID );

			this.TypeData = TypeData;

			suppressDeathAudioCue = false;

			// Activation is what lets the next BaseClearForReturningToPool actually run its reset.
			IsConsideredActive = true;

			this.HasBeenRemovedFromSim = false;
			this.neverWriteDirectly_worldLocation = ZenmevelPoint.ZeroZeroPoint;
		}

		/// <summary>
		/// <para>Only use this from Loading!!!</para>
		/// <para>Does what it says on the tin</para>
		/// </summary>
		private static GameEntity_Base CreateNewWithExistingID( PlanetFaction Faction, long PrimaryKeyID, GameEntityTypeData TypeData )
		{
			// Null inputs log and return null instead of throwing, so callers while loading must
			// handle a null result.
			if ( Faction == null )
			{
				ZenmevelDebugging.ZenmevelDebugLog( "Faction was passed in as null to CreateNewWithExistingID!", Verbosity.DoNotShow );
				return null;
			}
			if ( TypeData == null )
			{
				ZenmevelDebugging.ZenmevelDebugLog( "TypeData was passed in as null to CreateNewWithExistingID!", Verbosity.DoNotShow );
				return null;
			}

			// Categories without a case fall through to null.
			switch ( TypeData.Category )
			{
				case GameEntityCategory.NaturalObject:
					return GameEntity_Other.CreateNewWithExistingID( Faction, PrimaryKeyID, TypeData );
				case GameEntityCategory.Ship:
					return GameEntity_Squad.CreateNewWithExistingID( Faction, PrimaryKeyID, TypeData );
				case GameEntityCategory.Shot:
					return GameEntity_Shot.CreateNewWithExistingID( Faction, PrimaryKeyID, TypeData );
			}

			return null;
		}

		public static GameEntity_Base StartDeserializeFrom( Planet Planet, PlanetFaction Faction,
			ZenmevelDeserializationBuffer Buffer, string PlaceDeserializingFromForDebugging )
		{
			// Read order must match the writer: the ID comes first, then the type reference, then
			// the category-specific data read by FinishDeserializeFrom.
			int id = Buffer.ReadInt32();
			string result;
			GameEntityTypeData typeData = GameEntityTypeDataTable.Instance.DeserializeByIndex( Buffer, out result, PlaceDeserializingFromForDebugging );
			// An unknown type cannot be skipped because the rest of its bytes could not be
			// consumed in step, so loading stops here.
			if ( typeData == null )
				throw new Exception( "Could not find GameEntityTypeData with name (InternalName) of '" + ( result == null ? "NULL" : result ) + "'" );

			switch ( typeData.Category )
			{
				case GameEntityCategory.NaturalObject:
					return GameEntity_Other.FinishDeserializeFrom( id, result, typeData, Planet, Faction, Buffer );
				case GameEntityCategory.Shot:
					return GameEntity_Shot.FinishDeserializeFrom( id, result, typeData, Planet, Faction, Buffer );
				//there is no default, because this last one is arguably "default", but should be identified properly in any case!
			}
			// Every category other than NaturalObject and Shot is read as a squad.
			return GameEntity_Squad.FinishDeserializeFrom( id, result, typeData, Planet, Faction, Buffer );
		}

		/// <summary>
		/// <para>DO NOT DIRECTLY USE THIS -- use the spatial partitioning systems to modify the world position instead!</para>
		/// <para>The actual world position, which will also be in the quadtree.</para>
		/// </summary>
		public ZenmevelPoint WorldLocation
		{
			get
			{
				return this.neverWriteDirectly_worldLocation;
			}
		}

		public void SetWorldLocation( ZenmevelPoint point )
		{
			SetWorldLocation( point.X, point.Y, false );
		}

		/// <summary>
		/// <para>Call if the spawn, location, or anything else that could have changed the visual object to be correct</para>
		/// </summary>
		public void UpdateVisualObj( int PlanetIndexForDisplayPurposes, bool IsGalaxyMapView )
		{
			// The galaxy map never shows per-entity visuals, so any existing ones are
			// force-removed and nothing is requested.
			if ( IsGalaxyMapView )
			{
				ClearVisualObjIfExists( true,
					true, InstancedRendererDeactivationReason.ViewingGalaxyMap );
				return;
			}
			if ( TypeData == null )
				return;

			// Recorded before the failure and faction checks, so it reflects the latest request
			// even when no visual is obtained.
			this.VisualObj_PlanetIndexForDisplayPurposes = PlanetIndexForDisplayPurposes;

			// Once a type has failed to get a visual it is skipped for good, which keeps the log
			// from repeating the same failure.
			if ( TypeData.VisualObjectFail )
				return;
			if ( PlanetFaction == null )
			{
				ZenmevelDebugging.ZenmevelDebugLog( "Null PlanetFaction on " + TypeData.InternalName, Verbosity.DoNotShow );
				return;
			}

			// Wormholes skip both the planet-vision and the per-faction visibility checks.
			if ( TypeData.OtherSpecialType != OtherSpecialEntityType.Wormhole ) //wormholes will always be visible, so we don't need to check, even if you turned off fog of war
			{
				// Hidden only when humans lack vision of the planet and planet intel does not
				// reveal this entity either.
				if ( Planet.GetDoHumansHaveVision() == false && GetShouldBeVisibleBasedOnPlanetIntel() == false )
				{
					ClearVisualObjIfExists( true,
						true, InstancedRendererDeactivationReason.HumansHaveNoVisionAtPlanet );
					return;
				}

				Faction Faction = World_AIW2.Instance.GetLocalPlayerFaction();
				if ( GetIsVisibleTo( Faction ) == false)
				{
					ClearVisualObjIfExists( true,
						true, InstancedRendererDeactivationReason.InvisibleToPlayers );
					return;
				}
			}

			// Stamped before the enter-sim delay check, so a delayed entity still counts as having
			// been asked for a visual this frame.
			this.LastSimFrameToldToHaveVisualObject = Engine_AIW2.Instance.CurrentSimFrameVisualOnly;
			// Entities still waiting to enter the sim get no visual yet; a later call will acquire
			// it once the delay reaches zero.
			if ( this.RemainingDelayUntilEntersSim.RawValue > 0 )
				return;

			if ( InstancedRenderer == null && VisualLinkObject_GenericOnly == null )
			{ //if we don't have these, Get them

				// Visuals are chosen by the owning faction's type, so the same entity type can
				// look different per faction.
				EntityTypeFactionVisualData visuals = this.TypeData.VisualsByFaction[this.PlanetFaction.Faction.Type];

				if ( visuals.UsesInstancedRendererPool )
				{
					InstancedRendererBase renderPool = visuals.InstancedRenderer;
					if ( renderPool == null )
					{
						TypeData.VisualObjectFail = true; //to avoid logspam doing that over and over.
					}
					else
					{
						this.InstancedRenderer = renderPool.GetInstancedRendererFromPersonalPool( this, visuals );
						// The renderer is taken from the pool and then activated for this entity;
						// both steps are needed before it shows.
						this.InstancedRenderer.Activate( this, TypeData, visuals );
					}
				}
				else
				{
					//Other visual implementations will still be around, because we need it for strider nodes potentially, at least for a while
					ZenmevelGameObjectResourcePool pool_fromFact = visuals.VisualPoolToSpawnFrom;
					if ( pool_fromFact == null )
					{
						TypeData.VisualObjectFail = true; //to avoid logspam doing that over and over.
					}
					else if ( IHaveDiedSoPleaseDisregardAnyRequestForANewVisualObject == false )
					{
						VisualLinkObject_GenericOnly = Engine_AIW2.Instance.PresentationLayer.RequestIVisualObject( pool_fromFact, this, visuals );
						if ( VisualLinkObject_GenericOnly == null )
						{
							TypeData.VisualObjectFail = true; //don't keep logging that it's failing, either
							ZenmevelDebugging.ZenmevelDebugLogSingleLine( TypeData.InternalName + " VisualObjectFail", Verbosity.DoNotShow );
						}
					}
				}//end if backup pool used in fact data
			} //end if we didn't have the main ones at all
			else
			{
				//Everything below this is just to make sure we re-aquire the right object when it is changed around.
				//Looks at if VisualObj is for a different entity, and if so, nulls it for re-aquisition
				//Note: this should NEVER happen actually, or at least shouldn't be happening -- it's just about left over kruft here.
				//Further, wrongly removing this logic will simply cause problems where things don't have their visual objects attached to them, when that
				//shouldn't be possible at all.

				if ( InstancedRenderer != null )
				{
					GameEntity_Base entityRelatedTo = InstancedRenderer.GetEntityRelatedTo();
					// A renderer pointing at another or no entity is returned to its pool, with
					// the reason telling the two cases apart, and will be re-acquired on a later
					// call.
					if ( entityRelatedTo != this )
					{ //points to either another entity, or a destroyed entity
						InstancedRenderer.DeactivateAndReturnToPool( entityRelatedTo == null ? InstancedRendererDeactivationReason.RendererPointerNull
							: InstancedRendererDeactivationReason.RendererPointerMismatch ); //get the visual renderer out of there...
						InstancedRenderer = null;
					}
				}

				if ( this.VisualLinkObject_GenericOnly != null )
				{
					GameEntity_Base entityRelatedTo = this.VisualLinkObject_GenericOnly.GetEntityRelatedTo();
					if ( entityRelatedTo != this )
					{ //points to either another entity, or a destroyed entity
						// The generic object is not pooled, so it is only dropped here rather than
						// returned anywhere.
						this.VisualLinkObject_GenericOnly = null;
					}
				}
			}//end if visual objs for this entity still exist
		}

		public abstract void DoPostDeserializationLogic();

		public abstract int CalculateSpeed();

		public abstract void SetWorldLocation( int x, int y, bool DisallowTractorPull );

		public abstract bool GetShouldBeVisibleBasedOnPlanetIntel();
		
		/// <summary>
		/// <para>More or less immediately removes the visual object from the screen, if it is on the screen</para>
		/// <para>ForceRemoval removes the object's visual without doing the standard 'maybe it can stay around for a little while',
		/// and is done explicitly to ensure extremely consistent behaviors</para>
		/// <para></para>
		/// <para>DoRemovalFlag is: this is being called because we are removing both the sim and visual representation at once (e.g. death),
		/// so it is safe to call SetRemovedSoDoNotTryTo. In other cases without that, it is not safe to do that, because e.g. the renderer might not
		/// have been taken out of the pool, or might have been in the middle of a rebuild that we and ScriptX then knocked us out of..</para>
		/// </summary>
		public abstract void ClearVisualObjIfExists( bool ForceRemoval, bool DoRemovalFlag,
			InstancedRendererDeactivationReason Reason );
		
		///<summary>This is what is checked to see either if we should consider being part of the control groups, or if we are instead just always going to show on their selection action menu</summary>
		public abstract bool GetMayBeSelected();
		public abstract void Select( bool IsInstructionFromSim );
		public abstract void Unselect( bool IsInstructionFromSim );
		public abstract bool GetIsSelected();
		///<summary>Called for every entity once per second</summary>
		public abstract void DoEntitySecondLogic( ZenmevelSimContext Context );
		///<summary>Should do the work of adding this at the end of the appropriate planet's .AllEntities list</summary>

		public abstract void AddToNewPlanet( Planet newPlanet );
		///<summary>Should remove itself from all spatial partitioning and other planet based data structures so that it effectively vanished from
		///the planet, but still has a valid real value in this variable. They should still be in AllEntities, since ClearEntitiesCompletely removes them from there</summary>
		public abstract void RemoveFromSpatialPartitioning( bool ForceImmediateVisualRemoval,
			InstancedRendererDeactivationReason Reason );
		///<summary>Should be only ever be used either in mapgen, or if you are actually getting rid of squads. Removes things from all major sim lists/trees, and does the death logic</summary>
		public abstract void OnlyInMapgenOrInActuallyGettingRidOfEntities_ImmediatelyRemoveFromSim(
			InstancedRendererDeactivationReason Reason );

		public void OnRemovedFromSpatialPartitioning( bool ForceImmediateVisualRemoval, InstancedRendererDeactivationReason Reason )
		{
			// Removal from spatial partitioning always passes the removal flag, since the sim side
			// is going away too.
			ClearVisualObjIfExists( ForceImmediateVisualRemoval, true, Reason );
		}


		public abstract bool GetIsVisibleTo( Faction Faction );

		/// <summary>
		/// <para>Called from the visual object when it is finally displayed</para>
		/// </summary>
		public bool NonSim_GetIsVisuallyRelevantToLocalMachine()
		{

			//already removed, skip
			if ( VisualLinkObject_GenericOnly == null && InstancedRenderer == null )
				return false;

			if ( Engine_AIW2.Instance.NonSim_GetIsPlanetInViewport( Planet ) == false )
				return false;

			if ( Engine_AIW2.Instance.CurrentGameViewMode != GameViewMode.MainGameView )
				return false;

			return true;
		}

		ZenmevelDoubleCharacterBuffer buffer_GetQualifiedName;
		/// <summary>
		/// <para>Returns the current unit faction type internal name and as much as is available of the main entity type, e.g. 'AIUnitFaction|AIFrigate'</para>
		/// </summary>
		public string GetQualifiedName()
		{
			// The buffer is reused across calls to avoid allocating a new one per name request.
			if ( buffer_GetQualifiedName == null )
				buffer_GetQualifiedName = new ZenmevelDoubleCharacterBuffer();
			else
				buffer_GetQualifiedName.EnsureResetForNextUpdate();

			WriteQualifiedNameTo( buffer_GetQualifiedName );
			return buffer_GetQualifiedName.GetStringAndResetForNextUpdate();
		}

		/// <summary>
		/// <para>Returns the current unit faction type internal name and as much as is available of the main entity type, e.g. 'AIUnitFaction|AIFrigate'</para>
		/// </summary>
		public abstract void WriteQualifiedNameTo( ZenmevelDoubleCharacterBuffer Buffer );

		/// <summary>
		/// <para>Intended: spread out between simulation cycles.</para>
		/// </summary>
		public static int CalculateSimCycleFromInt_Slow( long Value )
		{
			// Slow groups split the last digit 3/3/2/2: remainders 0-2 give 0, 3-5 give 1, 6-7
			// give 2, 8-9 give 3; e.g. ID 47 gives 2. A negative ID gives a negative remainder and
			// lands in group 0.
			int remainder = (int)( Value % 10 );
			if ( remainder < 3 )
				return 0;
			else
			if ( remainder < 6 )
				return 1;
			else
			if ( remainder < 8 )
				return 2;
			else
				return 3;
		}

		/// <summary>
		/// <para>Intended: spread out between simulation cycles</para>
		/// </summary>
		public static int CalculateSimCycleFromInt_Fast( long Value )
		{
			// Fast groups split the last digit evenly: 0-4 give 0, 5-9 give 1; e.g. ID 47 gives 1.
			int remainder = (int)( Value % 10 );
			if ( remainder < 5 )
				return 0;
			else
				return 1;
		}

		/// <summary>
		/// Hash is the primary key alone, so it is only stable once the ID is assigned in
		/// InitializeBase.
		/// </summary>
		public override int GetHashCode()
		{
			return this.PrimaryKeyID;
		}
		
		/// <summary>
		/// <para>Returns the number of seconds in which this entity was created -- can be useful for being able to tell how old an entity is</para>
		/// </summary>
		/// <returns>the number of seconds since this entity was created</returns>
		public int GetSecondsSinceCreation()
		{
			return World_AIW2.Instance.GameSecond - this.GameSecondCreated;
		}

		/// <summary>
		/// <para>Only use for utility purposes!</para>
		/// <para>Can be useful for scripts where you want to have a recently bought ship, without having it immediately buy and use a charge.</para>
		/// </summary>
		/// <param name="TargetSeconds">The number of seconds old that you want this to be.</param>
		public void UilitySetSecondsSinceCreation( int TargetSeconds )
		{
			// Backdates creation so GetSecondsSinceCreation returns TargetSeconds now; e.g. at
			// game second 100 with target 30, GameSecondCreated becomes 70.
			this.GameSecondCreated = World_AIW2.Instance.GameSecond - TargetSeconds;
		}
	}
}
