using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Switches between the planet view and the galaxy map; in the main menu it does nothing.
    /// </summary>
    public class InputHandler_ToggleGalaxyMap : IInputActionHandler
    {
        public void Handle( int Int1, InputActionTypeData InputActionType )
        {
            Planet planet = Engine_AIW2.Instance.NonSim_GetPlanetBeingCurrentlyViewed();
            switch ( Engine_AIW2.Instance.CurrentGameViewMode )
            {
                case GameViewMode.MainGameView:
                    Engine_AIW2.Instance.PresentationLayer.ReactToLeavingPlanetView( planet );
                    Engine_AIW2.Instance.SetCurrentGameViewMode( GameViewMode.GalaxyMapView );
                    break;
                case GameViewMode.GalaxyMapView:
                    Engine_AIW2.Instance.SetCurrentGameViewMode( GameViewMode.MainGameView );
                    // Before the first unpause the galaxy map stays up, so the planet view is
                    // only entered when the switch happened.
                    if ( Engine_AIW2.Instance.CurrentGameViewMode == GameViewMode.MainGameView )
                        Engine_AIW2.Instance.PresentationLayer.ReactToEnteringPlanetView( planet );
                    break;
            }
        }
    }
}
