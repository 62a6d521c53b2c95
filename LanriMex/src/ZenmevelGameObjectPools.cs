/*
 * Holds GameObject pools and lazily loaded singletons, built from asset-bundle prefabs or from
 * objects passed in directly. A pool loads its prototype once, pre-instantiates clones under a
 * parent transform chosen by its ParentType, and queues their poolable components. GetFromPool
 * tops the queue up to one and dequeues in FIFO order; the GetAndActivate methods cast the result
 * to the needed interface and call its Activate with this pool. Objects come back through
 * PutBackInPoolRightAway. The singleton class loads one GameObject from a bundle on demand, or
 * wraps one it is given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    public class ZenmevelGameObjectResourcePool
    {
        public enum ParentType
        {
            GenericOrSquadOnly, //for things that lack a consistent parent
            Ship,
            LineShipToShip,
            OtherSpecialEffect,
            Shot,
            Planet,
            None,
            // Other names callers use: a squad pool has no fixed parent, and effect pools hold
            // special effects.
            Squad = GenericOrSquadOnly,
            EffectPools = OtherSpecialEffect
        }

        /// <summary>
        /// Set from outside; while null, clones are instantiated with no parent, at the scene root.
        /// </summary>
        public static Transform ParentForObjects;
        public static Transform ParentForShips;
        public static Transform ParentForPlanets;

        private ParentType ParentOfPool;
        private ZenmevelAssetBundlePath Filename = new ZenmevelAssetBundlePath();
        private GameObject PrototypeObject = null;
        private IZenmevelGameObjectResourcePoolable PrototypePoolable = null;
        /// <summary>
        /// FIFO queue of idle objects; 20000 is only the initial capacity, not a limit.
        /// </summary>
        private Queue<IZenmevelGameObjectResourcePoolable> poolQueue = new Queue<IZenmevelGameObjectResourcePoolable>( 20000 );
        private GameEntityTypeData RelatedTypeData;
        /// <summary>
        /// Set once a bundle load has returned nothing. InitPrototype does not retry after that,
        /// because hasInittedPrototype is already set.
        /// </summary>
        private bool hasFailedToLoadPrototype = false;
        private bool isFromDirectPrototype = false;
        private bool hasInittedPrototype = false;

        public ZenmevelGameObjectResourcePool( ZenmevelAssetBundlePath Filename, ParentType Parent, GameEntityTypeData RelatedTypeData, int MakeSurePoolHas, string OverridingName )
        {
            ParentOfPool = Parent;
            this.Filename = Filename;
            // An empty path logs and returns before RelatedTypeData is stored and before any load
            // or prefill, which leaves a pool whose GetFromPool returns null.
            if ( this.Filename.PathInBundle.Length <= 0 )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Empty filename passed to ZenmevelGameObjectResourcePool for parent type " + Parent, Verbosity.DoNotShow );
                return;
            }
            this.RelatedTypeData = RelatedTypeData;
            InitPrototype();
            MakeSurePoolHasAtLeast( MakeSurePoolHas, OverridingName );
        }

        public ZenmevelGameObjectResourcePool( GameObject Proto, ParentType Parent, GameEntityTypeData RelatedTypeData, int MakeSurePoolHas, string OverridingName )
        {
            ParentOfPool = Parent;
            PrototypeObject = Proto;
            // Proto must be non-null. This path skips bundle loading, and isFromDirectPrototype
            // makes any later InitPrototype call return without loading.
            PrototypePoolable = PrototypeObject.GetComponent<IZenmevelGameObjectResourcePoolable>();
            if ( PrototypePoolable == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "No IZenmevelGameObjectResourcePoolable found on '" + Proto.name + "'.", Verbosity.DoNotShow );
            }
            this.RelatedTypeData = RelatedTypeData;
            // Runs only when the lookup above found a poolable component.
            if ( PrototypePoolable != null )
                PrototypePoolable.DoPrototypeOnlyPreprocessing( RelatedTypeData );
            isFromDirectPrototype = true;
            MakeSurePoolHasAtLeast( MakeSurePoolHas, OverridingName );
        }

        private void InitPrototype()
        {
            if ( hasInittedPrototype )
                return;
            // The flag is set before the load, so later calls do not attempt a failed load again.
            hasInittedPrototype = true;

            if ( isFromDirectPrototype )
                return;
            PrototypeObject = ZenmevelAssetBundleManager.LoadGameObjectFromBundle( Filename );
            if ( !PrototypeObject )
            {
                hasFailedToLoadPrototype = true;
                return;
            }

            PrototypePoolable = PrototypeObject.GetComponent<IZenmevelGameObjectResourcePoolable>();
            if ( PrototypePoolable != null )
                PrototypePoolable.DoPrototypeOnlyPreprocessing( RelatedTypeData );
            else
                ZenmevelDebugging.ZenmevelDebugLog( "No IZenmevelGameObjectResourcePoolable found on object named '" + PrototypeObject.name + "' from filename " + ( Filename == null ? "(NotApplicable)" : Filename.BundleName + "." + Filename.PathInBundle ), Verbosity.DoNotShow );
        }

         public void MakeSurePoolHasAtLeast( int Count, string OverridingName )
         {
            if ( poolQueue.Count >= Count )
                return; //we are all set

            Transform parentForObjects = null;
            // None, and any value not listed, leave parentForObjects null.
            switch ( this.ParentOfPool )
            {
                case ParentType.GenericOrSquadOnly:
                    parentForObjects = ParentForObjects;
                    break;
                case ParentType.Ship:
                    parentForObjects = ParentForShips;
                    break;
                case ParentType.OtherSpecialEffect:
                    parentForObjects = ParentForObjects;
                    break;
                case ParentType.LineShipToShip:
                    parentForObjects = ParentForObjects;
                    break;
                case ParentType.Shot:
                    parentForObjects = ParentForObjects;
                    break;
                case ParentType.Planet:
                    parentForObjects = ParentForPlanets;
                    break;
            }

            // Nothing can be cloned without a loaded prototype that carries a poolable component,
            // so in that case the pool stays short of Count.
            if ( !PrototypeObject || PrototypePoolable == null )
                return;
            string objectName = ( OverridingName != null && OverridingName.Length > 0 ) ? OverridingName : PrototypeObject.name;
            // Only the shortfall is created; for example, Count 5 with 2 already queued
            // instantiates 3 clones.
            int adjustCount = Count - poolQueue.Count;
            for ( int i = 0; i < adjustCount; i++ )
            {
                GameObject obj = GameObject.Instantiate<GameObject>( PrototypeObject, parentForObjects );
                obj.name = objectName;
                IZenmevelGameObjectResourcePoolable poolable = obj.GetComponent<IZenmevelGameObjectResourcePoolable>();
                // Clones that are not planets get DeactivateAndReturnToPool before being queued.
                // Planet pools skip that call and enqueue the object directly; for a
                // GalaxyMapPlanetBase, whose Pool is still null at this point, the call would
                // destroy the object.
                switch ( this.ParentOfPool )
                {
                    case ParentType.Planet:
                        break;
                    default:
                        poolable.DeactivateAndReturnToPool();
                        break;
                }
                switch ( this.ParentOfPool )
                {
                    case ParentType.GenericOrSquadOnly:
                    case ParentType.OtherSpecialEffect:
                    case ParentType.Planet:
                        // Ship, LineShipToShip, Shot and None clones are not deactivated by this
                        // method.
                        obj.SetActive( false );
                        break;
                }
                this.poolQueue.Enqueue( poolable );
            }
         }

        public bool GetIsPrototypeNull()
        {
            // Returns the load-failure flag rather than whether the prototype is null. With no
            // prototype and no recorded failure, it tries the load first.
            if ( !PrototypeObject && !hasFailedToLoadPrototype )
                InitPrototype();
            return hasFailedToLoadPrototype;
        }

        public IZenmevelGameObjectResourcePoolable GetFromPool()
        {
            // Creates one object if the queue is empty, so a working pool never runs dry here.
            MakeSurePoolHasAtLeast( 1, null );
            if ( this.poolQueue.Count > 0 )
            {
                IZenmevelGameObjectResourcePoolable Obj = this.poolQueue.Dequeue();
                switch ( this.ParentOfPool )
                {
                    // Only planet objects are switched back on when taken; other types come back
                    // in whatever active state they were queued with.
                    case ParentType.Planet:
                        Obj.GetGameObject().SetActive( true );
                        break;
                }

                return Obj;
            }
            else
            {
                ZenmevelDebugging.ZenmevelDebugLog( "No prototype found for path '" + this.Filename.PathInBundle + "' in asset bundle '" + this.Filename.BundleName + "'", Verbosity.DoNotShow );
                return null;
            }
        }

        public void PutBackInPoolRightAway( IZenmevelGameObjectResourcePoolable Obj )
        {
            // No duplicate check or deactivation happens here: the object goes straight to the
            // back of the queue.
            this.poolQueue.Enqueue( Obj );
        }

        public IVisualObject GetAndActivateIVisualObject( GameEntity_Base RelatedEntity, GameEntityTypeData RelatedTypeData, EntityTypeFactionVisualData FactionVisualData )
        {
            IZenmevelGameObjectResourcePoolable poolable = GetFromPool();
            if ( poolable == null )
                return null;
            // The explicit cast throws InvalidCastException if the pooled component does not
            // implement IVisualObject.
            IVisualObject vis = (IVisualObject)poolable;
            vis.Activate( this, RelatedEntity, RelatedTypeData, FactionVisualData );
            return vis;
        }

        public ISpecialEffect GetAndActivateISpecialEffect()
        {
            IZenmevelGameObjectResourcePoolable poolable = GetFromPool();
            if ( poolable == null )
                return null;
            ISpecialEffect vis = (ISpecialEffect)poolable;
            vis.Activate( this );
            return vis;
        }

        public ISingleShip GetAndActivateISingleShip( Transform parentObject, GameEntityTypeData TypeData, bool IsToBeLoose, EntityTypeFactionVisualData FactionTypeData )
        {
            IZenmevelGameObjectResourcePoolable poolable = GetFromPool();
            // Unlike the other getters, this one logs a missing object with the parent's name and
            // the bundle path before returning null.
            if ( poolable == null )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "No ZenmevelVisualShipBase-descendant defined on squad object " + parentObject.name + " for location '" + Filename.BundleName + "' '" + Filename.PathInBundle + "'", Verbosity.DoNotShow );
                return null;
            }
            ISingleShip single = (ISingleShip)poolable;
            single.Activate( parentObject, this, TypeData, IsToBeLoose, FactionTypeData );
            return single;
        }

        public IZenmevelShipToShipLine GetAndActivateIZenmevelShipToShipLine( GameEntity_Squad ToEntity, ZenmevelPoint ToOffsetPoint, EntityLineType LineType )
        {
            IZenmevelGameObjectResourcePoolable poolable = GetFromPool();
            if ( poolable == null )
                return null;
            IZenmevelShipToShipLine line = (IZenmevelShipToShipLine)poolable;
            line.Activate( this, ToEntity, ToOffsetPoint, LineType );
            return line;
        }
    }

    public class ZenmevelGameObjectSingleton
    {
        public static Transform ParentForSingletons;

        private ZenmevelAssetBundlePath Filename = new ZenmevelAssetBundlePath();
        private GameObject Singleton = null;
        
        private bool isFromDirectObject = false;
        /// <summary>
        /// Records a failed bundle load so that GetIsSingletonNull stops retrying.
        /// </summary>
        private bool hasFailedToLoadSingleton = false;

        public ZenmevelGameObjectSingleton( ZenmevelAssetBundlePath Filename )
        {
            this.Filename = Filename;
            // An empty path skips the load here; the first getter call then tries it with that
            // path.
            if ( this.Filename.PathInBundle.Length <= 0 )
                return;
            InitSingleton();
        }

        public ZenmevelGameObjectSingleton( GameObject Single )
        {
            Singleton = Single;
            isFromDirectObject = true;
        }

        private void InitSingleton()
        {
            // A wrapped object is never reloaded, so once destroyed it stays missing.
            if ( isFromDirectObject )
                return;
            Singleton = ZenmevelAssetBundleManager.LoadGameObjectFromBundle( Filename );
            if ( !Singleton )
                hasFailedToLoadSingleton = true;
        }

        public bool GetIsSingletonNull()
        {
            if ( !Singleton && !hasFailedToLoadSingleton )
                InitSingleton();
            return !Singleton;
        }

        public GameObject GetSingleton()
        {
            // Unlike GetIsSingletonNull, this ignores hasFailedToLoadSingleton and retries the
            // bundle load on each call while Singleton is missing.
            if ( !Singleton )
                InitSingleton();
            return Singleton;
        }
    }                                  
}
