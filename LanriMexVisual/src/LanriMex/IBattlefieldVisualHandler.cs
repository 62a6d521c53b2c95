namespace LanriMex
{
    /// <summary>
    /// The external visualizer for the planet-view battlefield, named in ExternalVisualConstants as
    /// battlefield_visuals; ZenmevelMainGameVisuals creates it on first use.
    /// </summary>
    public interface IBattlefieldVisualHandler
    {
        /// <summary>
        /// Called once, right after the instance is created.
        /// </summary>
        void Init();
        /// <summary>
        /// Called every frame once the engine is initialized, after the camera positions are refreshed.
        /// </summary>
        void RunUpdate();
        void ClickContinueAfterLossOrVictory();
    }
}
