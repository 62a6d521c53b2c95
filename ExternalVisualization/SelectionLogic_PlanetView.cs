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
            bool? isClick = SelectionDrag.Update( camera, SelectionCommandScope.CurrentPlanet, ref manager.isSelecting, ref manager.mousePosition, ref manager.selectionViewportBounds );
            if ( isClick == null )
                return;
            if ( isClick.Value )
            {
                if ( !manager.SimpleRaycast( 1 << ZenmevelMainGameVisuals.SelectableShipID ) )
                    return;
                GameEntity_Squad clicked = ZenmevelInstancedRenderer.GetEntityShownBy( manager.raycastHit.collider.gameObject ) as GameEntity_Squad;
                if ( clicked != null && clicked.GetMayBeSelected() )
                    clicked.Select( false );
                return;
            }
            Engine_AIW2.Instance.NonSim_GetPlanetBeingCurrentlyViewed().DoForEntities( delegate( GameEntity_Squad entity )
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
