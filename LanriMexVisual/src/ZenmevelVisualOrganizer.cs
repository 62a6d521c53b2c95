/*
 * Awake publishes the static Instance. It then hands the editor-assigned transforms to the pool,
 * singleton and audio classes as their static parents and sets capacity on those hierarchies.
 * OnOneTimeInitialization repeats those assignments, loads prefabs and materials from asset
 * bundles using filenames from ExternalVisualConstants, and clones the lose-screen object. Four
 * dictionaries keyed by PathInBundle cache pools, effect groups and singletons, so each asset path
 * is built only once by its GetOrCreate method. The class also switches the space background
 * between a skybox and a mesh, shows or hides the master GUI, and forwards the continue click to
 * the battlefield handler.
 */
using System;
using System.Collections.Generic;
using IxsaTia;
using LanriMex;
using UnityEngine;
using TMPro;

/// <summary>
/// This acts as the main link between unity and the internal game, and coordinates the general game visuals themselves.
/// Derived from monobehaviour, and thus is instantiated w/ Unity.
/// This also handles the lazy instantiation of all of the pools of all of the different types of infinitely recyclable guff
/// </summary>
public class ZenmevelVisualOrganizer : MonoBehaviour {

    #region Unity Editor-Assigned Variables
    public Transform MainGameObjectParent = null;
    public Transform MainGameDisabledObjectParent = null;
    public Transform MainGameSingletonParent = null;
    public Transform MainGamePlanetParent = null;
    public Transform GalaxyMapPlanetParent = null;
    public Transform SpaceBGTransform = null;
    public Transform MasterGUITransform = null;
    public MeshRenderer SpaceBGRenderer = null;
    public Transform AudioSourceParent = null;
    public Transform AudioRootParent = null;
    #endregion

    /// <summary>
    /// Visual and generic pools are kept in separate dictionaries, so the same path can end up with
    /// two distinct pools.
    /// </summary>
    public Dictionary<string, ZenmevelGameObjectResourcePool> VisualObjectPools = new Dictionary<string, ZenmevelGameObjectResourcePool>();
    /// <summary>
    /// Values here may be null for paths that failed to load, and those paths are never loaded
    /// again.
    /// </summary>
    public Dictionary<string, ZenmevelSpecialEffectGroup> SpecialEffectGroups = new Dictionary<string, ZenmevelSpecialEffectGroup>();
    public Dictionary<string, ZenmevelGameObjectResourcePool> GenericObjectPools = new Dictionary<string, ZenmevelGameObjectResourcePool>();
    public Dictionary<string, ZenmevelGameObjectSingleton> GenericObjectSingletons = new Dictionary<string, ZenmevelGameObjectSingleton>();

    [System.NonSerialized]
    public PlanetDefinition MainGamePlanetDefinition;
    [System.NonSerialized]
    public F3DPlanet MainGameF3DPlanetObject;
    public CameraLogicWrapper MainViewCameraWrapper;
    public  CameraLogicWrapper GalaxyMapCameraWrapper;
    public  Camera MainViewCamera;
    public  Camera MainViewBGCamera;
    public  Camera MainViewSpriteCamera;
    public  Camera GalaxyMapCamera;
    public  Camera ModalMenuCamera;
    public  Camera StaleIntelCamera;
    public  Camera UnexploredCamera;
    [System.NonSerialized]
    public GameObject PlanetHolderPrefab;
    [System.NonSerialized]
    public GameObject ForcefieldSpherePrefab;
    [System.NonSerialized]
    public GameObject ExampleBoundsSpotPrefab;
    [System.NonSerialized]
    public int ShipDeathProgressShaderPropertyID;//we reference this a lot
    [System.NonSerialized]
    public Material ShipSpawnMaterial;
    [System.NonSerialized]
    public Material ShipUnderConstructionMaterial;
    [System.NonSerialized]
    public Material ShipUnderConstructionStalledMaterial;
    [System.NonSerialized]
    public Material ShipPlacementBlockedMaterial; //this is really only used for ship placement previews, and thus shouldn't be overly spammy
    [System.NonSerialized]
    public Material ShipPlacementOkayMaterial; //also used only for placement previews
    [System.NonSerialized]
    public Material ShipRemainsMaterial;
    [System.NonSerialized]
    public GameObject GalaxyMapLinePrefab;
    [System.NonSerialized]
    public Material GalaxyMapLineMaterial;
    [System.NonSerialized]
    public Material GalaxyMapLineMaterialDotted;
    [System.NonSerialized]
    public float WorkingDialFloat = 0.0001f;
    [System.NonSerialized]
    public ZenmevelTextFireAnimation YouLoseController;
    public GameObject MainMenuObjects = null;
    public Transform LossSceneParent = null;
    public TextMeshProUGUI LossTextHeader = null;
    public TextMeshProUGUI LossTextBody = null;
    public Transform VictorySceneParent = null;
    public TextMeshProUGUI VictoryTextHeader = null;
    public TextMeshProUGUI VictoryTextBody = null;

    /// <summary>
    /// This starts true, so if the first call passes true it returns early and never touches the
    /// GUI object.
    /// </summary>
    private bool isShowingGUI = true;

    public static ZenmevelVisualOrganizer Instance;
    /// <summary>
    /// The assignments run right away so that any pool created before OnOneTimeInitialization
    /// already has its parent transforms.
    /// </summary>
    void Awake() {
        Instance = this;
        DoVitallyImportantImmediateAssignments();
    }

    /// <summary>
    /// ParentType, RelatedTypeData and MustContainAtLeast are used only on the first call for a
    /// path. For example, a later call asking for 50 when the pool was built with 10 gets the
    /// existing pool back unchanged.
    /// </summary>
    public ZenmevelGameObjectResourcePool GetOrCreateVisualObjectPool( ZenmevelAssetBundlePath Filename, ZenmevelGameObjectResourcePool.ParentType ParentType, GameEntityTypeData RelatedTypeData, int MustContainAtLeast ) {
        if ( VisualObjectPools.ContainsKey( Filename.PathInBundle ) )
            return Instance.VisualObjectPools[Filename.PathInBundle];
        else
            return Instance.VisualObjectPools[Filename.PathInBundle] = new ZenmevelGameObjectResourcePool( Filename, ParentType, RelatedTypeData, MustContainAtLeast, null );
    }

    public ZenmevelSpecialEffectGroup GetOrCreateSpecialEffectGroup( ZenmevelAssetBundlePath Filename ) {
        if ( SpecialEffectGroups.ContainsKey( Filename.PathInBundle ) )
            return Instance.SpecialEffectGroups[Filename.PathInBundle];
        else {
            // The component is taken from the loaded prefab itself, not from an instantiated copy.
            GameObject go = ZenmevelAssetBundleManager.LoadGameObjectFromBundle( Filename );
            if ( !go ) {
                // A failed load is cached as null, so later calls return null without retrying.
                Instance.SpecialEffectGroups[Filename.PathInBundle] = null;
                return null;
            }
            ZenmevelSpecialEffectGroup group = go.GetComponent<ZenmevelSpecialEffectGroup>();
            // If the prefab lacks the component, GetComponent gives null, and that null is cached
            // too.
            Instance.SpecialEffectGroups[Filename.PathInBundle] = group;
            return group;
        }
    }

    public ZenmevelGameObjectResourcePool GetOrCreateGenericObjectPool( ZenmevelAssetBundlePath Filename, ZenmevelGameObjectResourcePool.ParentType ParentType, GameEntityTypeData RelatedTypeData, int MustContainAtLeast ) {
        if ( GenericObjectPools.ContainsKey( Filename.PathInBundle ) )
            return Instance.GenericObjectPools[Filename.PathInBundle];
        else
            return Instance.GenericObjectPools[Filename.PathInBundle] = new ZenmevelGameObjectResourcePool( Filename, ParentType, RelatedTypeData, MustContainAtLeast, null );
    }

    public ZenmevelGameObjectSingleton GetOrCreateGenericObjectSingleton( ZenmevelAssetBundlePath Filename ) {
        // Each path gets one singleton; later calls return the same object.
        if ( GenericObjectSingletons.ContainsKey( Filename.PathInBundle ) )
            return Instance.GenericObjectSingletons[Filename.PathInBundle];
        else
            return Instance.GenericObjectSingletons[Filename.PathInBundle] = new ZenmevelGameObjectSingleton( Filename );
    }

    /// <summary>
    /// Every transform used below must be assigned in the editor, or setting hierarchyCapacity
    /// throws. Running this twice just writes the same references again.
    /// </summary>
    public void DoVitallyImportantImmediateAssignments() {
        ZenmevelGameObjectResourcePool.ParentForObjects = MainGameObjectParent;
        ZenmevelGameObjectResourcePool.ParentForShips = MainGameDisabledObjectParent;
        ZenmevelGameObjectResourcePool.ParentForPlanets = MainGamePlanetParent;
        ZenmevelGameObjectSingleton.ParentForSingletons = MainGameSingletonParent;
        SFXBus.BusParent = AudioSourceParent;
        ZenmevelMixerAndBuses.ParentTransform = AudioRootParent;

        //this is something of a teeny optimization, but this results in an increase of about 5 fps in normal situations, so setting it is quite worthwhile
        MainGameObjectParent.hierarchyCapacity = 900000;
        // hierarchyCapacity reserves storage for the transforms under each parent. It does not
        // limit how many children a parent can have.
        MainGameDisabledObjectParent.hierarchyCapacity = 30000;
        MainGameSingletonParent.hierarchyCapacity = 30000;
        GalaxyMapPlanetParent.hierarchyCapacity = 4000;
        AudioSourceParent.hierarchyCapacity = 8000;
    }
    //called once in the whole game, which makes this the ideal spot for any content that needs to link to itself
    public void OnOneTimeInitialization() {
        // The static parents must be in place before any content loaded below gets created under
        // them.
        DoVitallyImportantImmediateAssignments();
        // Every filename comes from ExternalVisualConstants.Instance, so that object must be set
        // before this method runs.
        PlanetHolderPrefab = ZenmevelAssetBundleManager.LoadGameObjectFromBundle( ExternalVisualConstants.Instance.GalaxyMapPlanetHolderFilename );
        GalaxyMapLinePrefab = ZenmevelAssetBundleManager.LoadGameObjectFromBundle( ExternalVisualConstants.Instance.GalaxyMapLinePrefabFilename );
        ShipSpawnMaterial = ZenmevelAssetBundleManager.LoadMaterialFromBundle( ExternalVisualConstants.Instance.ShipSpawnMaterialFilename );
        ShipUnderConstructionMaterial = ZenmevelAssetBundleManager.LoadMaterialFromBundle( ExternalVisualConstants.Instance.ShipUnderConstructionMaterialFilename );
        ShipUnderConstructionStalledMaterial = ZenmevelAssetBundleManager.LoadMaterialFromBundle( ExternalVisualConstants.Instance.ShipUnderConstructionStalledMaterialFilename );
        ShipPlacementBlockedMaterial = ZenmevelAssetBundleManager.LoadMaterialFromBundle( ExternalVisualConstants.Instance.ShipPlacementBlockedMaterialFilename );
        ShipPlacementOkayMaterial = ZenmevelAssetBundleManager.LoadMaterialFromBundle( ExternalVisualConstants.Instance.ShipPlacementOkayMaterialFilename );
        ShipRemainsMaterial = ZenmevelAssetBundleManager.LoadMaterialFromBundle( ExternalVisualConstants.Instance.ShipRemainsMaterialFilename );
        GalaxyMapLineMaterial = ZenmevelAssetBundleManager.LoadMaterialFromBundle( ExternalVisualConstants.Instance.GalaxyMapLineMaterialFilename );
        GalaxyMapLineMaterialDotted = ZenmevelAssetBundleManager.LoadMaterialFromBundle( ExternalVisualConstants.Instance.GalaxyMapLineDottedMaterialFilename );
        // The ID is cached so that material property calls can use the int instead of looking up
        // the name each time.
        ShipDeathProgressShaderPropertyID = Shader.PropertyToID( "_DeathAmount" );
        ForcefieldSpherePrefab = ZenmevelAssetBundleManager.LoadGameObjectFromBundle( ExternalVisualConstants.Instance.ForcefieldSphereFilename );
        ExampleBoundsSpotPrefab = ZenmevelAssetBundleManager.LoadGameObjectFromBundle( ExternalVisualConstants.Instance.ExampleBoundsSpotFilename );

        // The configured object is a prototype that gets cloned. YouLoseController stays null if
        // none is configured or if the clone lacks the component.
        GameObject youLoseGO = ExternalVisualConstants.Instance.YouLoseObject;
        if ( youLoseGO ) {
            youLoseGO = GameObject.Instantiate( youLoseGO );
            // Assigning transform.parent keeps the clone's world position rather than its local
            // one.
            youLoseGO.transform.parent = this.transform;
            YouLoseController = youLoseGO.GetComponent<ZenmevelTextFireAnimation>();
        }
    }

    /// <summary>
    /// In skybox mode, all three rotation floats go to the shader. In mesh mode, only Y is used.
    /// For example, newRot (10, 45, 0) sets the floats 10, 45 and 0, or turns the mesh to 45
    /// degrees about Y.
    /// </summary>
    public void SetSpaceBoxMaterial( Camera RelatedCamera, SpaceboxDefinition Def, Vector3 newRot ) {
        if ( Def.UsesTraditionalSkybox ) {
            RelatedCamera.clearFlags = CameraClearFlags.Skybox;
            // The activeSelf check skips redundant SetActive calls when the state is already
            // right.
            if ( SpaceBGTransform.gameObject.activeSelf )
                SpaceBGTransform.gameObject.SetActive( false );
            // SpaceBGMat is the definition's shared material, so every camera and definition using
            // it sees these rotation values.
            Def.SpaceBGMat.SetFloat( "RotationX", newRot.x );
            Def.SpaceBGMat.SetFloat( "RotationY", newRot.y );
            Def.SpaceBGMat.SetFloat( "RotationZ", newRot.z );
            // RenderSettings.skybox is scene-wide, so this changes the skybox for every camera
            // that clears to a skybox.
            RenderSettings.skybox = Def.SpaceBGMat;
        } else {
            RelatedCamera.clearFlags = CameraClearFlags.SolidColor;
            if ( !SpaceBGTransform.gameObject.activeSelf )
                SpaceBGTransform.gameObject.SetActive( true );
            // newRot.y sets an absolute turn around Y; the other axes keep their current values.
            Vector3 bgEuler = SpaceBGTransform.localEulerAngles;
            bgEuler.y = newRot.y;
            SpaceBGTransform.localEulerAngles = bgEuler;
            // sharedMaterial swaps the asset in without making a per-renderer copy.
            SpaceBGRenderer.sharedMaterial = Def.SpaceBGMat;
        }
    }

    public void SetMasterGUIVisibility(bool ShouldShow ) {
        if ( isShowingGUI == ShouldShow )
            return; //no need to duplicate
        // The flag is updated before the null check, so IsGUIVisible reports the requested state
        // even when no GUI transform is assigned.
        isShowingGUI = ShouldShow;
        if ( !MasterGUITransform )
            return;
        MasterGUITransform.gameObject.SetActive(isShowingGUI);
    }
    public bool IsGUIVisible {
        get {
            return isShowingGUI;
        }
    }

    public void ClickContinueAfterLossOrVictory() {
        // This depends on ZenmevelMainGameVisuals having woken, and it creates the battlefield
        // handler if nothing has touched it yet.
        ZenmevelMainGameVisuals.Instance.BattlefieldHandler.ClickContinueAfterLossOrVictory();
    }
}
