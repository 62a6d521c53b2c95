using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// The visual layer as the game core sees it, reached through Engine_AIW2.Instance.PresentationLayer.
    /// </summary>
    public interface IGameSpecificPresentationLayer
    {
        void OnApplicationInitialization();
        void LoadVisualConstants_Early();
        void LoadVisualConstants_Late();
        /// <summary>
        /// Called every frame from Engine_AIW2.OnUpdate_GameSpecificEngine, before OnUpdate.
        /// </summary>
        void UpdateGameController();
        void OnUpdate();
        void OnPreQuit();
        void OnGameViewModeChange( GameViewMode OldMode, GameViewMode NewMode );
        void TurnOnOrOffCanvasCamera( bool ShouldBeOn );
        bool GetIsVictorySceneShowing();
        bool GetIsLossSceneShowing();
        void Achievement_MarkComplete( Achievement achievement );
        void RegisterThatNextMouseUpShouldBeIgnored();

        void OnClearEntireGalaxyMap();
        void PopulateEntireGalaxyMap( Galaxy galaxy );
        void CenterGalaxyViewOnPlanet( Planet planet, bool DoImmediately );
        void CenterPlanetViewOnEntity( GameEntity_Squad entity, bool DoImmediately );
        void ReactToEnteringPlanetView( Planet planet );
        void ReactToLeavingPlanetView( Planet planet );
        void ClaimPlanet( Planet planet, ZenmevelSimContext Context );
        void ReactToOrderJustIssued( GameCommand Command );

        void PlaySoundAtMainGameLocation( ZenmevelSFXItemBase Item, ZenmevelPoint Location );
        void PlaySoundByType( SFXItemType_NonPositional Type );

        /// <summary>
        /// The pools are created on first request and shared by later requests for the same path.
        /// </summary>
        ZenmevelGameObjectResourcePool GetOrCreateVisualObjectPool( ZenmevelAssetBundlePath Filename, ZenmevelGameObjectResourcePool.ParentType ParentType, GameEntityTypeData RelatedTypeData, int MustContainAtLeast );
        ZenmevelGameObjectResourcePool GetOrCreateGenericObjectPool( ZenmevelAssetBundlePath Filename, ZenmevelGameObjectResourcePool.ParentType ParentType, GameEntityTypeData RelatedTypeData, int MustContainAtLeast );
        ZenmevelSpecialEffectGroup GetOrCreateSpecialEffectGroup( ZenmevelAssetBundlePath Filename );
        InstancedRendererBase GetOrCreateNewInstancedRenderer( SquadDisplayType DisplayType );
        InstancedRendererBase GetOrCreateNewInstancedRenderer( GameEntityTypeData TypeData, ZenmevelAssetBundlePath Filename, IZenmevelGameObjectResourcePoolable PrototypePoolable );
        /// <summary>
        /// Returns null when no visual object could be made for the entity.
        /// </summary>
        IVisualObject RequestIVisualObject( ZenmevelGameObjectResourcePool FromPool, GameEntity_Base RelatedTo, EntityTypeFactionVisualData FactionVisualData );
    }
}
