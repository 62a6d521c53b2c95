/*
 * Works out, for one entity type and faction, where spawned visuals come from: a prototype object
 * loaded from an asset bundle, plus either an instanced renderer or an object pool. The
 * constructor points the bundle path at a default bundle, the caller sets TypeData and the path,
 * and then Populate loads the prototype and wires up a renderer or pool by the type's category.
 * Shots and ships always flag a shared pool and get an instanced renderer. Every other category
 * asks the prototype whether to use the shared default pool or a pool made for its own file. At
 * the end VisualPoolToSpawnFrom takes whatever CoreVisualPool became.
 */
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// holds data for a game entity type for a particular faction.
    /// this is the central class that determines a lot of where things come from when spawning
    /// </summary>
    public class EntityTypeFactionVisualData
    {
        public GameEntityTypeData TypeData;
        /// <summary>
        /// Starts at the enum's Length member and is never changed in this class; it is only read
        /// to label the load-failure messages.
        /// </summary>
        public FactionType FactionType = FactionType.Length;
        public IxsaTia.ZenmevelAssetBundlePath CoreVisualsFilename = new ZenmevelAssetBundlePath();
        /// <summary>
        /// Set only in Populate's default branch; Populate resets it to null first, so a failed
        /// load or a missing poolable component leaves it null.
        /// </summary>
        public ZenmevelGameObjectResourcePool CoreVisualPool;
        /// <summary>
        /// Set true before loading for shots and ships, even if that load then fails; for other
        /// categories it comes from the prototype and keeps its earlier value when the load or
        /// component lookup fails.
        /// </summary>
        public bool IsSharedPool = false;
        //the game object to actually spawn.  This is stored in the asset bundle, and always lives in a "Goodie Box" folder that sits at the root of the asset bundle
        public UnityEngine.GameObject PrototypeObject;
        /// <summary>
        /// Assigned only after a successful load, so a failed load keeps any value from an earlier
        /// Populate call.
        /// </summary>
        public IZenmevelGameObjectResourcePoolable CorePoolableObject;
        /// <summary>
        /// Filled only for shots; ships put the same kind of renderer in SubInstancedRenderer
        /// instead.
        /// </summary>
        public InstancedRendererBase InstancedRenderer;
        public bool UsesInstancedRendererPool = false;
        public InstancedRendererBase SubInstancedRenderer;

        //an aux pool for the purposes of visuals.  This might be a zoomed out version of the actual thing, or something similar
        public ZenmevelGameObjectResourcePool VisualPoolToSpawnFrom;


        public EntityTypeFactionVisualData()
        {
            // DEFAULT_BUNDLE_PATH is a static initializer, so it already holds its value when this
            // instance constructor runs; callers may overwrite BundleName afterward.
            CoreVisualsFilename.BundleName = DEFAULT_BUNDLE_PATH;
        }

        /// <summary>
        /// TypeData must be set before this call, since its Category is read with no null check.
        /// </summary>
        public void Populate()
        {
            // Both pools are cleared first so a repeated call cannot keep a pool from an earlier
            // category or path.
            CoreVisualPool = null;
            VisualPoolToSpawnFrom = null;
            // Loads the default pools when they are missing, before the default branch can read
            // DefaultSolomeshShipObjectPool.
            if (ExternalConstants.Instance.DefaultSolomeshShipObjectPool == null)
                ExternalConstants.Instance.LoadDefaultPools();

            switch (TypeData.Category)
            {
                case GameEntityCategory.Shot:
                    IsSharedPool = true;
                    UsesInstancedRendererPool = true;
                    PrototypeObject = ZenmevelAssetBundleManager.LoadGameObjectFromBundle_Direct(CoreVisualsFilename);
                    // Unity's overloaded bool treats a null or destroyed object as false; the
                    // break jumps to the final assignment with both pools still null.
                    if (!PrototypeObject)
                    {
                        ZenmevelDebugging.ZenmevelDebugLog("PrototypeObject failed to load for '" + TypeData.InternalName + "' faction '" + FactionType + "'", Verbosity.ShowAsError);
                        break;
                    }
                    CorePoolableObject = PrototypeObject.GetComponent(typeof(IZenmevelGameObjectResourcePoolable)) as IZenmevelGameObjectResourcePoolable;
                    if (CorePoolableObject != null)
                    {
                        // Preprocessing runs on the prototype before it is handed to the renderer
                        // lookup.
                        CorePoolableObject.DoPrototypeOnlyPreprocessing(TypeData);
                        InstancedRenderer = Engine_AIW2.Instance.PresentationLayer.GetOrCreateNewInstancedRenderer(TypeData, CoreVisualsFilename, CorePoolableObject);
                    }
                    else
                    {
                        ZenmevelDebugging.ZenmevelDebugLog("No IZenmevelGameObjectResourcePoolable found on object named '" + PrototypeObject.name + "' from filename " + (CoreVisualsFilename == null ? "(NotApplicable)" : (CoreVisualsFilename.BundleName + "." + CoreVisualsFilename.PathInBundle)), Verbosity.DoNotShow);
                    }
                    break;
                case GameEntityCategory.Ship:
                    IsSharedPool = true;
                    UsesInstancedRendererPool = true;
                    PrototypeObject = ZenmevelAssetBundleManager.LoadGameObjectFromBundle_Direct(CoreVisualsFilename);
                    if (!PrototypeObject)
                    {
                        ZenmevelDebugging.ZenmevelDebugLog("PrototypeObject failed to load for '" + TypeData.InternalName + "' faction '" + FactionType + "'", Verbosity.ShowAsError);
                        break;
                    }
                    CorePoolableObject = PrototypeObject.GetComponent(typeof(IZenmevelGameObjectResourcePoolable)) as IZenmevelGameObjectResourcePoolable;
                    if (CorePoolableObject != null)
                    {
                        CorePoolableObject.DoPrototypeOnlyPreprocessing(TypeData);
                        SubInstancedRenderer = Engine_AIW2.Instance.PresentationLayer.GetOrCreateNewInstancedRenderer(TypeData, CoreVisualsFilename, CorePoolableObject);
                    }
                    else
                    {
                        ZenmevelDebugging.ZenmevelDebugLog("No IZenmevelGameObjectResourcePoolable found on object named '" + PrototypeObject.name + "' from filename " + (CoreVisualsFilename == null ? "(NotApplicable)" : (CoreVisualsFilename.BundleName + "." + CoreVisualsFilename.PathInBundle)), Verbosity.DoNotShow);
                    }
                    break;
                default:
                    PrototypeObject = ZenmevelAssetBundleManager.LoadGameObjectFromBundle_Direct(CoreVisualsFilename);
                    if (!PrototypeObject)
                    {
                        ZenmevelDebugging.ZenmevelDebugLog("PrototypeObject failed to load for '" + TypeData.InternalName + "' faction '" + FactionType + "'", Verbosity.ShowAsError);
                        break;
                    }
                    CorePoolableObject = PrototypeObject.GetComponent(typeof(IZenmevelGameObjectResourcePoolable)) as IZenmevelGameObjectResourcePoolable;
                    if (CorePoolableObject != null)
                    {
                        // The prototype decides: true routes it to the shared default pool, false
                        // to a pool created or reused for this file.
                        IsSharedPool = CorePoolableObject.GetIsToUseSharedPool();
                        if ( IsSharedPool )
                        {
                            CorePoolableObject.DoPrototypeOnlyPreprocessing(TypeData);
                            CoreVisualPool = ExternalConstants.Instance.DefaultSolomeshShipObjectPool;
                        }
                        else
                        {
                            // Natural objects are parented by the Planet type and pass 2 as the
                            // last argument; every other category here uses Squad and 1.
                            CoreVisualPool = Engine_AIW2.Instance.PresentationLayer.GetOrCreateVisualObjectPool(CoreVisualsFilename, TypeData.Category == GameEntityCategory.NaturalObject ? ZenmevelGameObjectResourcePool.ParentType.Planet : ZenmevelGameObjectResourcePool.ParentType.Squad, TypeData, TypeData.Category == GameEntityCategory.NaturalObject ? 2 : 1);
                        }
                    }
                    else
                    {
                        ZenmevelDebugging.ZenmevelDebugLog("No IZenmevelGameObjectResourcePoolable found on object named '" + PrototypeObject.name + "' from filename " + (CoreVisualsFilename == null ? "(NotApplicable)" : (CoreVisualsFilename.BundleName + "." + CoreVisualsFilename.PathInBundle)), Verbosity.DoNotShow);
                    }
                    break;
            }
            // For shots, ships and every failure path CoreVisualPool is still null here, so
            // VisualPoolToSpawnFrom is null too.
            VisualPoolToSpawnFrom = CoreVisualPool;
        }

        private static string DEFAULT_BUNDLE_PATH = "aiwar2goodiebox";
    }
}
