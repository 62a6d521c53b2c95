using IxsaTia;
using IxsaTia.Sprites;
using LanriMex;
using UnityEngine;

/// <summary>
/// The visual layer as the game core reaches it through Engine_AIW2.Instance.PresentationLayer:
/// it passes the core's requests on to the scene's organizer, game controller, selection
/// managers, cameras and sounds.
/// </summary>
public class PresentationLayer_AIW2 : IGameSpecificPresentationLayer
{
    #region Start and frames
    public void OnApplicationInitialization()
    {
        ZenmevelSFXOrganizer.OnApplicationInitialization();
        ZenmevelVisualOrganizer.Instance.OnOneTimeInitialization();
    }

    /// <summary>
    /// Also builds the sound root, which the sound tables need.
    /// </summary>
    public void LoadVisualConstants_Early()
    {
        ExternalVisualCoreConstants.Instance.LoadFromDisk();
    }

    public void LoadVisualConstants_Late()
    {
        ExternalVisualConstants.Instance.LoadFromDisk();
    }

    /// <summary>
    /// Billboards face the main view camera as it was at its last update.
    /// </summary>
    public void UpdateGameController()
    {
        ThisGameController.MainGameMainCam_BillboardTarget = ZenmevelMainGameVisuals.Instance.MainCameraPos;
        ThisGameController.MainGameMainCam_BillboardUp = ZenmevelMainGameVisuals.Instance.MainUpVector;
    }

    /// <summary>
    /// Readies the sprite manager for this frame's sprites.
    /// </summary>
    public void OnUpdate()
    {
        ZenmevelSpriteManager.Instance.ResetForNextFrame();
        ZenmevelSpriteManager.Instance.SetSizesFromSpriteCamera();
    }

    public void OnPreQuit()
    {
        // The visual layer keeps nothing that must be saved or released before the program ends.
    }
    #endregion

    #region View modes and screens
    /// <summary>
    /// Only the new mode's scene roots and audio listener stay on, and a selection manager whose
    /// view is left drops its drag box.
    /// </summary>
    public void OnGameViewModeChange(GameViewMode OldMode, GameViewMode NewMode)
    {
        ThisGameController controller = ThisGameController.Instance;
        controller.ModalMenu.SetActive(NewMode == GameViewMode.ModalMenu);
        controller.MainGameView.SetActive(NewMode == GameViewMode.MainGameView);
        controller.GalaxyMapView.SetActive(NewMode == GameViewMode.GalaxyMapView);
        if (NewMode != GameViewMode.MainGameView)
            SelectionManager.Instance.ClearStuffForWhenNotInMainView();
        if (NewMode != GameViewMode.GalaxyMapView)
            GalaxyMapSelectionManager.Instance.ClearStuffForWhenNotInGalaxyMapView();
    }

    /// <summary>
    /// The canvas camera is the one that draws the interface.
    /// </summary>
    public void TurnOnOrOffCanvasCamera(bool ShouldBeOn)
    {
        ZenmevelUI.Instance.guiCamera.enabled = ShouldBeOn;
    }

    public bool GetIsVictorySceneShowing()
    {
        Transform scene = ZenmevelVisualOrganizer.Instance.VictorySceneParent;
        return scene && scene.gameObject.activeSelf;
    }

    public bool GetIsLossSceneShowing()
    {
        Transform scene = ZenmevelVisualOrganizer.Instance.LossSceneParent;
        return scene && scene.gameObject.activeSelf;
    }

    /// <summary>
    /// The store records the achievement too, while it runs achievements (never in trial mode).
    /// </summary>
    public void Achievement_MarkComplete(Achievement achievement)
    {
        SteamworksControllerBase store = SteamworksControllerBase.Instance;
        if (store == null || !store.IsRunningAchievements)
            return;
        store.SetAchievement(achievement.InternalName);
        store.FinishSetAchievements();
    }

    public void RegisterThatNextMouseUpShouldBeIgnored()
    {
        // Only the mobile builds ignore the mouse-up that follows a press on the interface.
    }
    #endregion

    #region Galaxy map and planet view
    public void OnClearEntireGalaxyMap()
    {
        // Galaxy map visuals: the galaxy map display job (12).
    }

    public void PopulateEntireGalaxyMap(Galaxy galaxy)
    {
        // Galaxy map visuals: the galaxy map display job (12).
    }

    public void CenterGalaxyViewOnPlanet(Planet planet, bool DoImmediately)
    {
        Vector3 location = planet.GalaxyLocation.ToVisualGalaxyMapPlanetCoordinates_Unity();
        ZenmevelVisualOrganizer.Instance.GalaxyMapCameraWrapper.SetCameraToLocation(location.x, location.z, DoImmediately);
    }

    public void CenterPlanetViewOnEntity(GameEntity_Squad entity, bool DoImmediately)
    {
        Vector3 location = entity.WorldLocation.ToVisualMainGameCoordinates_Unity();
        ZenmevelVisualOrganizer.Instance.MainViewCameraWrapper.SetCameraToLocation(location.x, location.z, DoImmediately);
    }

    public void ReactToEnteringPlanetView(Planet planet)
    {
        // Planet view visuals: the planet view display job (13).
    }

    public void ReactToLeavingPlanetView(Planet planet)
    {
        // Planet view visuals: the planet view display job (13).
    }

    public void ClaimPlanet(Planet planet, ZenmevelSimContext Context)
    {
        // Owner change on the map: the galaxy map display job (12).
    }
    #endregion

    #region Sound
    public void ReactToOrderJustIssued(GameCommand Command)
    {
        // Order acknowledgements: the music and sound job (15).
    }

    /// <summary>
    /// A sound that failed to load is null and plays nothing.
    /// </summary>
    public void PlaySoundAtMainGameLocation(ZenmevelSFXItemBase Item, ZenmevelPoint Location)
    {
        if (Item != null)
            Item.TryToPlayRandom(Location.ToVisualMainGameCoordinates_Unity(), Time.time);
    }

    public void PlaySoundByType(SFXItemType_NonPositional Type)
    {
        // Which sound each type plays: the music and sound job (15).
    }
    #endregion

    #region Pools and renderers
    public ZenmevelGameObjectResourcePool GetOrCreateVisualObjectPool(ZenmevelAssetBundlePath Filename, ZenmevelGameObjectResourcePool.ParentType ParentType, GameEntityTypeData RelatedTypeData, int MustContainAtLeast)
    {
        return ZenmevelVisualOrganizer.Instance.GetOrCreateVisualObjectPool(Filename, ParentType, RelatedTypeData, MustContainAtLeast);
    }

    public ZenmevelGameObjectResourcePool GetOrCreateGenericObjectPool(ZenmevelAssetBundlePath Filename, ZenmevelGameObjectResourcePool.ParentType ParentType, GameEntityTypeData RelatedTypeData, int MustContainAtLeast)
    {
        return ZenmevelVisualOrganizer.Instance.GetOrCreateGenericObjectPool(Filename, ParentType, RelatedTypeData, MustContainAtLeast);
    }

    public ZenmevelSpecialEffectGroup GetOrCreateSpecialEffectGroup(ZenmevelAssetBundlePath Filename)
    {
        return ZenmevelVisualOrganizer.Instance.GetOrCreateSpecialEffectGroup(Filename);
    }

    /// <summary>
    /// Null until instanced renderers exist; the callers then mark the type as having no visual.
    /// </summary>
    public InstancedRendererBase GetOrCreateNewInstancedRenderer(SquadDisplayType DisplayType)
    {
        // Instanced ship renderers: the planet view display job (13).
        return null;
    }

    public InstancedRendererBase GetOrCreateNewInstancedRenderer(GameEntityTypeData TypeData, ZenmevelAssetBundlePath Filename, IZenmevelGameObjectResourcePoolable PrototypePoolable)
    {
        // Instanced ship and shot renderers: the planet view display job (13).
        return null;
    }

    public IVisualObject RequestIVisualObject(ZenmevelGameObjectResourcePool FromPool, GameEntity_Base RelatedTo, EntityTypeFactionVisualData FactionVisualData)
    {
        return FromPool.GetAndActivateIVisualObject(RelatedTo, RelatedTo.TypeData, FactionVisualData);
    }
    #endregion
}
