using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using IxsaTia;
using IxsaTia.Sprites;
using LanriMex;
using TMPro;
using UnityEngine;

/// <summary>
/// The visual layer as the game core reaches it through Engine_AIW2.Instance.PresentationLayer:
/// it passes the core's requests on to the scene's organizer, game controller, selection
/// managers, cameras and sounds.
/// </summary>
public class PresentationLayer_AIW2 : IGameSpecificPresentationLayer
{
    private readonly Dictionary<SquadDisplayType, InstancedRendererBase> squadRenderers = new Dictionary<SquadDisplayType, InstancedRendererBase>();
    /// <summary>
    /// Keyed by PathInBundle, as the organizer's pools are.
    /// </summary>
    private readonly Dictionary<string, InstancedRendererBase> prefabRenderers = new Dictionary<string, InstancedRendererBase>();
    private IVisualObject shownPlanetObject;
    /// <summary>
    /// The engine lets only the main thread make and change scene objects. What the work thread
    /// asks of the scene while it makes a new map waits here for the next update; a request from
    /// the main thread runs the waiting ones first, so that all keep their order.
    /// </summary>
    private readonly ConcurrentQueue<Action> sceneWork = new ConcurrentQueue<Action>();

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
    /// Does the scene work the work thread asked for, readies the sprite manager for this frame's
    /// sprites, and moves the planet view's ships and shots to their entities.
    /// </summary>
    public void OnUpdate()
    {
        DoWaitingSceneWork();
        ZenmevelSpriteManager.Instance.ResetForNextFrame();
        ZenmevelSpriteManager.Instance.SetSizesFromSpriteCamera();
        ZenmevelInstancedRenderer.UpdateItemsShown(ZenmevelMainGameVisuals.Instance.MainCameraPos, Time.deltaTime);
    }

    public void OnPreQuit()
    {
        // The visual layer keeps nothing that must be saved or released before the program ends.
    }

    private void DoOnMainThread(Action SceneWork)
    {
        sceneWork.Enqueue(SceneWork);
        if (!Engine_Universal.WorkThreadIsRunning || Thread.CurrentThread.ManagedThreadId != Engine_Universal.OnlyForCheckingContext_WorkThreadID)
            DoWaitingSceneWork();
    }

    private void DoWaitingSceneWork()
    {
        Action work;
        while (sceneWork.TryDequeue(out work))
            work();
    }
    #endregion

    #region View modes and screens
    /// <summary>
    /// Only the new mode's scene roots and audio listener stay on, and a selection manager whose
    /// view is left drops its drag box.
    /// </summary>
    public void OnGameViewModeChange(GameViewMode OldMode, GameViewMode NewMode)
    {
        DoOnMainThread(delegate ()
        {
            ThisGameController controller = ThisGameController.Instance;
            controller.ModalMenu.SetActive(NewMode == GameViewMode.ModalMenu);
            controller.MainGameView.SetActive(NewMode == GameViewMode.MainGameView);
            controller.GalaxyMapView.SetActive(NewMode == GameViewMode.GalaxyMapView);
            if (NewMode != GameViewMode.MainGameView)
                SelectionManager.Instance.ClearStuffForWhenNotInMainView();
            if (NewMode != GameViewMode.GalaxyMapView)
                GalaxyMapSelectionManager.Instance.ClearStuffForWhenNotInGalaxyMapView();
        });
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
    /// <summary>
    /// Removes every planet and link visual of the galaxy map.
    /// </summary>
    public void OnClearEntireGalaxyMap()
    {
        DoOnMainThread(delegate ()
        {
            Transform parent = ZenmevelVisualOrganizer.Instance.GalaxyMapPlanetParent;
            for (int i = 0; i < parent.childCount; i++)
                GameObject.Destroy(parent.GetChild(i).gameObject);
        });
    }

    /// <summary>
    /// Gives each planet its visual at the planet's galaxy location, and each link one visual, in
    /// the lists of both its planets.
    /// </summary>
    public void PopulateEntireGalaxyMap(Galaxy galaxy)
    {
        DoOnMainThread(delegate ()
        {
            for (int i = 0; i < galaxy.Planets.Count; i++)
                CreateGalaxyMapPlanet(galaxy.Planets[i]);
            for (int i = 0; i < galaxy.Planets.Count; i++)
            {
                Planet planet = galaxy.Planets[i];
                planet.DoForLinkedNeighbors(delegate (Planet neighbor)
                {
                    // Each link is made once, from its lower-indexed planet.
                    if (neighbor.PlanetIndex < planet.PlanetIndex)
                        return DelReturn.Continue;
                    GalaxyMapPlanetLink link = new GalaxyMapPlanetLink();
                    link.PlanetOne = planet;
                    link.PlanetTwo = neighbor;
                    link.Position1 = planet.GalaxyMapVisualObject.transform.position;
                    link.Position2 = neighbor.GalaxyMapVisualObject.transform.position;
                    planet.GalaxyMapVisualObject.GalaxyMapLines.Add(link);
                    neighbor.GalaxyMapVisualObject.GalaxyMapLines.Add(link);
                    return DelReturn.Continue;
                });
            }
        });
    }

    /// <summary>
    /// A copy of the planet holder prefab. Its GalaxyMapPlanet is added here and wired to the
    /// copy's texts and icons (the first icon is the planet's), since the stand-in's copies of one
    /// prefab component would all share that component's list of links.
    /// </summary>
    private static void CreateGalaxyMapPlanet(Planet planet)
    {
        ZenmevelVisualOrganizer organizer = ZenmevelVisualOrganizer.Instance;
        GameObject holder = GameObject.Instantiate(organizer.PlanetHolderPrefab, organizer.GalaxyMapPlanetParent);
        holder.name = planet.Name;
        holder.transform.position = planet.GalaxyLocation.ToVisualGalaxyMapPlanetCoordinates_Unity();
        GalaxyMapPlanet visual = holder.AddComponent<GalaxyMapPlanet>();
        visual.PlanetNameTextMesh = holder.transform.Find("PlanetName").GetComponent<TextMeshPro>();
        visual.LeftTextMesh = holder.transform.Find("LeftText").GetComponent<TextMeshPro>();
        visual.RightTextMesh = holder.transform.Find("RightText").GetComponent<TextMeshPro>();
        ZenmevelGalaxyMapIcon[] icons = holder.GetComponentsInChildren<ZenmevelGalaxyMapIcon>(true);
        visual.PlanetMapIcon = icons[0];
        visual.OtherMapIcons = new ZenmevelGalaxyMapIcon[icons.Length - 1];
        for (int i = 1; i < icons.Length; i++)
        {
            // The other icons stand in a row beside the planet's, so that each can be clicked.
            icons[i].transform.localPosition = new Vector3(i, 0f, 0f);
            visual.OtherMapIcons[i - 1] = icons[i];
        }
        visual.RelatedPlanet = planet;
        planet.GalaxyMapVisualObject = visual;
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

    /// <summary>
    /// Shows the planet's own object (from its PlanetDefinition's pool) at the center of the
    /// planet view, in place of the one shown before. The entities' visuals come with the frames.
    /// </summary>
    public void ReactToEnteringPlanetView(Planet planet)
    {
        ReactToLeavingPlanetView(planet);
        ZenmevelVisualOrganizer.Instance.MainGamePlanetDefinition = planet.PlanetDefinition;
        if (planet.PlanetDefinition != null && planet.PlanetDefinition.OneWayPool_PlanetObject != null)
            shownPlanetObject = planet.PlanetDefinition.OneWayPool_PlanetObject.GetAndActivateIVisualObject(null, null, null);
    }

    /// <summary>
    /// Returns the shown planet object to its pool; the entities' visuals are cleared by the frames
    /// that follow, which no longer show this planet.
    /// </summary>
    public void ReactToLeavingPlanetView(Planet planet)
    {
        if (shownPlanetObject == null)
            return;
        shownPlanetObject.DeactivateAndReturnToPool();
        shownPlanetObject = null;
    }

    public void ClaimPlanet(Planet planet, ZenmevelSimContext Context)
    {
        // The planet's map visual shows its new owner at its next update on the main thread
        // (GalaxyMapPlanet.UpdateEntitiesShownAtPlanetDirectly); the claim may come from the sim.
    }
    #endregion

    #region Sound
    public void ReactToOrderJustIssued(GameCommand Command)
    {
        // A command type's audio cue would pick the ships' spoken answer; every cue is None.
    }

    /// <summary>
    /// A sound that failed to load is null and plays nothing.
    /// </summary>
    public void PlaySoundAtMainGameLocation(ZenmevelSFXItemBase Item, ZenmevelPoint Location)
    {
        if (Item != null)
            Item.TryToPlayRandom(Location.ToVisualMainGameCoordinates_Unity(), Time.time);
    }

    /// <summary>
    /// Each type plays the organizer's sound of that name (the adviser's warnings, the AI's taunts),
    /// at the listener, since it has no place of its own; a type with no sound plays nothing.
    /// </summary>
    public void PlaySoundByType(SFXItemType_NonPositional Type)
    {
        ZenmevelSFXItemBase item = null;
        switch (Type)
        {
            case SFXItemType_NonPositional.AnyEnemiesAlarm: item = ZenmevelSFXOrganizer.AnyEnemiesAlarm; break;
            case SFXItemType_NonPositional.AnyArkDestroyed: item = ZenmevelSFXOrganizer.ArkDestroyed; break;
            case SFXItemType_NonPositional.PlanetLost: item = ZenmevelSFXOrganizer.PlanetLost; break;
            case SFXItemType_NonPositional.HackingStarted: item = ZenmevelSFXOrganizer.ArkChiefOfStaff_HackingStart; break;
            case SFXItemType_NonPositional.HackingFinished:
            case SFXItemType_NonPositional.HackingSucceeded: item = ZenmevelSFXOrganizer.ArkChiefOfStaff_HackingDone; break;
            case SFXItemType_NonPositional.HackingFailed: item = ZenmevelSFXOrganizer.ArkChiefOfStaff_HackingFail; break;
            case SFXItemType_NonPositional.ScienceExhaustedAtAPlanet: item = ZenmevelSFXOrganizer.ArkChiefOfStaff_ScienceExhausted; break;
            case SFXItemType_NonPositional.LowOnEnergy:
            case SFXItemType_NonPositional.LowOnPower: item = ZenmevelSFXOrganizer.ArkChiefOfStaff_PowerLow; break;
            case SFXItemType_NonPositional.LowOnMetal: item = ZenmevelSFXOrganizer.ArkChiefOfStaff_FuelLow; break;
            case SFXItemType_NonPositional.OurShipsAreBeingDamagedInEnemyTerritory: item = ZenmevelSFXOrganizer.ArkChiefOfStaff_UnderAttack_EnemyTerritory; break;
            case SFXItemType_NonPositional.OurShipsAreBeingDamagedInNeutralTerritory: item = ZenmevelSFXOrganizer.ArkChiefOfStaff_UnderAttack_NeutralTerritory; break;
            case SFXItemType_NonPositional.OurShipsAreBeingDamagedOnABorderWorld: item = ZenmevelSFXOrganizer.ArkChiefOfStaff_UnderAttack_BorderTerritory; break;
            case SFXItemType_NonPositional.MyArkShieldsAreDown:
            case SFXItemType_NonPositional.MyArkShieldsakingDamage: item = ZenmevelSFXOrganizer.ArkTakingDamage; break;
            case SFXItemType_NonPositional.MyArkHullTakingDamage: item = ZenmevelSFXOrganizer.ArkChiefOfStaff_ArkHullDamage; break;
            case SFXItemType_NonPositional.HomeCommandStationTakingDamage: item = ZenmevelSFXOrganizer.AITaunt_PlayerHomeCommandStationUnderAttack; break;
            case SFXItemType_NonPositional.MajorEnemyForceInOurTerritory: item = ZenmevelSFXOrganizer.ArkChiefOfStaff_LargeEnemiesInAlliedTerritory; break;
            case SFXItemType_NonPositional.EnemyWaveArrived: item = ZenmevelSFXOrganizer.ArkChiefOfStaff_WaveArrival; break;
            case SFXItemType_NonPositional.CrossPlanetAttackStarted: item = ZenmevelSFXOrganizer.ArkChiefOfStaff_CPADetected; break;
            case SFXItemType_NonPositional.MinorShipInSquadLostOnOtherPlanet: item = ZenmevelSFXOrganizer.ShipInSquadOnOtherPlanet_Explosion; break;
            case SFXItemType_NonPositional.PlayerGolemDestroyed: item = ZenmevelSFXOrganizer.AITaunt_AIDestroysPlayerGolem; break;
            case SFXItemType_NonPositional.PlayerClaimsGolem: item = ZenmevelSFXOrganizer.AITaunt_PlayerClaimsGolem; break;
            case SFXItemType_NonPositional.PlayerClaimsFlagship: item = ZenmevelSFXOrganizer.AITaunt_PlayerClaimsFlagship; break;
            case SFXItemType_NonPositional.PlayerDestroysAIControllerHard: item = ZenmevelSFXOrganizer.AITaunt_PlayerDestroysAICommandStationHard; break;
            case SFXItemType_NonPositional.PlayerDestroysAIControllerNormal: item = ZenmevelSFXOrganizer.AITaunt_PlayerDestroysAICommandStationNormal; break;
            case SFXItemType_NonPositional.PlayerStationaryConstructorDestroyed: item = ZenmevelSFXOrganizer.AITaunt_PlayerStationaryConstructorDestroyed; break;
            case SFXItemType_NonPositional.PlayerFortressDestroyed: item = ZenmevelSFXOrganizer.AITaunt_PlayerFortressDestroyed; break;
            case SFXItemType_NonPositional.PlayerFailsAtSomething: item = ZenmevelSFXOrganizer.AITaunt_PlayerTriesAndFailsToDoSomethingBig; break;
            case SFXItemType_NonPositional.PlayerControllerDestroyed: item = ZenmevelSFXOrganizer.AITaunt_AIDestroysPlayerCommandStation; break;
            case SFXItemType_NonPositional.AICapturesPlanetFromPlayer: item = ZenmevelSFXOrganizer.AITaunt_AIRecapturesPlanet; break;
            case SFXItemType_NonPositional.PlayerGetsIntelOnAIOverlord: item = ZenmevelSFXOrganizer.AITaunt_PlayerFindsAIOverlord; break;
            case SFXItemType_NonPositional.WardenFleetArrives: item = ZenmevelSFXOrganizer.AITaunt_WardenFleetArrives; break;
            case SFXItemType_NonPositional.WardenFleetRetreats: item = ZenmevelSFXOrganizer.AITaunt_WardenFleetRetreats; break;
            case SFXItemType_NonPositional.AIOverlordTransforms: item = ZenmevelSFXOrganizer.AITaunt_OverlordTransforms; break;
            case SFXItemType_NonPositional.WaveSpawnsAgainstLocalPlayer: item = ZenmevelSFXOrganizer.AITaunt_AISendsWave; break;
            case SFXItemType_NonPositional.HunterFleetAttacks: item = ZenmevelSFXOrganizer.AITaunt_HunterFleetArrives; break;
            case SFXItemType_NonPositional.DysonLiberatedFromAI: item = ZenmevelSFXOrganizer.AITaunt_DysonSphereLiberatedFromAI; break;
            case SFXItemType_NonPositional.CannotDoThatThing: item = ZenmevelSFXOrganizer.CannotDoThatThing; break;
        }
        if (item != null)
            item.TryToPlayRandom(ZenmevelSFXItemBase.MainCameraPos, Time.time);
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
    /// One renderer for each display type, which draws each squad with its own prefab's renderer.
    /// </summary>
    public InstancedRendererBase GetOrCreateNewInstancedRenderer(SquadDisplayType DisplayType)
    {
        InstancedRendererBase renderer;
        if (!squadRenderers.TryGetValue(DisplayType, out renderer))
            renderer = squadRenderers[DisplayType] = new ZenmevelInstancedRenderer(null);
        return renderer;
    }

    /// <summary>
    /// One renderer for each ship or shot prefab, pooling copies of its prototype (ships under the
    /// ship parent, shots under the object parent). Later calls with the same path return it.
    /// </summary>
    public InstancedRendererBase GetOrCreateNewInstancedRenderer(GameEntityTypeData TypeData, ZenmevelAssetBundlePath Filename, IZenmevelGameObjectResourcePoolable PrototypePoolable)
    {
        InstancedRendererBase renderer;
        if (!prefabRenderers.TryGetValue(Filename.PathInBundle, out renderer))
        {
            ZenmevelGameObjectResourcePool.ParentType parent = TypeData.Category == GameEntityCategory.Shot ? ZenmevelGameObjectResourcePool.ParentType.Shot : ZenmevelGameObjectResourcePool.ParentType.Ship;
            renderer = prefabRenderers[Filename.PathInBundle] = new ZenmevelInstancedRenderer(new ZenmevelGameObjectResourcePool(PrototypePoolable.GetGameObject(), parent, TypeData, 1, null));
        }
        return renderer;
    }

    public IVisualObject RequestIVisualObject(ZenmevelGameObjectResourcePool FromPool, GameEntity_Base RelatedTo, EntityTypeFactionVisualData FactionVisualData)
    {
        return FromPool.GetAndActivateIVisualObject(RelatedTo, RelatedTo.TypeData, FactionVisualData);
    }
    #endregion
}
