using LanriMex;
using UnityEngine;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Dragging with the left mouse button draws the selection box on the galaxy map and keeps its
    /// viewport bounds up to date.
    /// </summary>
    public class SelectionLogic_GalaxyMap : IUpdateCycler
    {
        private GalaxyMapSelectionManager manager;

        public void Init( IUpdateSource Source )
        {
            manager = (GalaxyMapSelectionManager)Source;
        }

        public void RunUpdate()
        {
            Camera camera = ZenmevelMainGameVisuals.GalaxyViewCamera;
            if ( Engine_AIW2.Instance.CurrentGameViewMode != GameViewMode.GalaxyMapView )
                return;
            if ( Input.GetKeyDown( KeyCode.Mouse0 ) )
            {
                manager.isSelecting = true;
                manager.mousePosition = Input.mousePosition;
            }
            if ( !manager.isSelecting )
                return;
            // Screen points in pixels become viewport points from 0 to 1; depth spans the clip range.
            Vector3 start = new Vector3( manager.mousePosition.x / camera.pixelWidth, manager.mousePosition.y / camera.pixelHeight, camera.nearClipPlane );
            Vector3 end = new Vector3( Input.mousePosition.x / camera.pixelWidth, Input.mousePosition.y / camera.pixelHeight, camera.farClipPlane );
            Vector3 min = Vector3.Min( start, end );
            Vector3 max = Vector3.Max( start, end );
            manager.selectionViewportBounds.SetMinMax( min, max );
            // What a box on the galaxy map selects: the selection job.
            if ( !Input.GetKey( KeyCode.Mouse0 ) )
                manager.isSelecting = false;
        }

        public void ClearWhenNotInThisMode()
        {
            manager.isSelecting = false;
        }
    }
}
