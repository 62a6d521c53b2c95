using IxsaTia;
using LanriMex;
using UnityEngine;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Dragging with the left mouse button draws the selection box; on release the player's squads
    /// inside it on the viewed planet are selected, replacing the selection unless Shift is held.
    /// A release where the button went down is a click: the squad whose ship is under the cursor is
    /// selected.
    /// </summary>
    public class SelectionLogic_PlanetView : IUpdateCycler
    {
        /// <summary>
        /// How far, in pixels, the cursor may move between press and release for a click.
        /// </summary>
        private const float ClickTolerance = 4f;

        private SelectionManager manager;

        public void Init( IUpdateSource Source )
        {
            manager = (SelectionManager)Source;
        }

        public void RunUpdate()
        {
            Camera camera = ZenmevelMainGameVisuals.MainViewCamera;
            if ( !camera || Engine_AIW2.Instance.CurrentGameViewMode != GameViewMode.MainGameView )
                return;
            if ( Input.GetKeyDown( KeyCode.Mouse0 ) )
            {
                manager.isSelecting = true;
                manager.mousePosition = Input.mousePosition;
            }
            if ( !manager.isSelecting )
                return;
            manager.selectionViewportBounds = Utils.GetViewportBounds( camera, manager.mousePosition, Input.mousePosition );
            if ( Input.GetKey( KeyCode.Mouse0 ) )
                return;

            manager.isSelecting = false;
            Planet planet = Engine_AIW2.Instance.NonSim_GetPlanetBeingCurrentlyViewed();
            if ( planet == null )
                return;
            if ( !Input.GetKey( KeyCode.LeftShift ) && !Input.GetKey( KeyCode.RightShift ) )
                Engine_AIW2.Instance.ClearSelection( SelectionCommandScope.CurrentPlanet, true, false );
            if ( Vector3.Distance( manager.mousePosition, Input.mousePosition ) <= ClickTolerance )
            {
                if ( !manager.SimpleRaycast( 1 << ZenmevelMainGameVisuals.SelectableShipID ) )
                    return;
                GameEntity_Squad clicked = ZenmevelInstancedRenderer.GetEntityShownBy( manager.raycastHit.collider.gameObject ) as GameEntity_Squad;
                if ( clicked != null && clicked.GetMayBeSelected() )
                    clicked.Select( false );
                return;
            }
            planet.DoForEntities( delegate( GameEntity_Squad entity )
            {
                if ( entity.GetMayBeSelected() && manager.IsWithinSelectionBounds( entity.WorldLocation.ToVisualMainGameCoordinates_Numerics() ) )
                    entity.Select( false );
                return DelReturn.Continue;
            } );
        }

        public void ClearWhenNotInThisMode()
        {
            manager.isSelecting = false;
        }
    }
}
