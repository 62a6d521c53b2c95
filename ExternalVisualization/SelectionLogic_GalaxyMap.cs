using IxsaTia;
using LanriMex;
using UnityEngine;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Dragging with the left mouse button draws the selection box on the galaxy map; on release the
    /// player's squads whose icons are inside it are selected, replacing the selection unless Shift
    /// is held. A release where the button went down is a click: the squad whose icon is under the
    /// cursor is selected.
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
            if ( Engine_AIW2.Instance.CurrentGameViewMode != GameViewMode.GalaxyMapView )
                return;
            bool? isClick = SelectionDrag.Update( ZenmevelMainGameVisuals.GalaxyViewCamera, SelectionCommandScope.AllPlanets, ref manager.isSelecting, ref manager.mousePosition, ref manager.selectionViewportBounds );
            if ( isClick == null )
                return;
            if ( isClick.Value )
            {
                // Links lie on their own layer, under the icons.
                if ( manager.SimpleRaycast( Physics.DefaultRaycastLayers & ~( 1 << (int)CollisionLayers.BinaryGalaxyPlanetLink ) ) )
                    SelectIfMayBe( manager.raycastHit.collider.GetComponent<ZenmevelGalaxyMapIcon>() );
                return;
            }
            Galaxy galaxy = Engine_AIW2.Instance.NonSim_GetGalaxyBeingCurrentlyViewed();
            for ( int i = 0; i < galaxy.Planets.Count; i++ )
            {
                GalaxyMapPlanet visual = galaxy.Planets[i].GalaxyMapVisualObject as GalaxyMapPlanet;
                if ( !visual )
                    continue;
                for ( int j = 0; j < visual.OtherMapIcons.Length; j++ )
                {
                    if ( manager.IsWithinSelectionBounds( visual.OtherMapIcons[j].gameObject ) )
                        SelectIfMayBe( visual.OtherMapIcons[j] );
                }
            }
        }

        /// <summary>
        /// An icon with no squad (a planet's, or an empty slot) selects nothing.
        /// </summary>
        private static void SelectIfMayBe( ZenmevelGalaxyMapIcon Icon )
        {
            if ( Icon && Icon.RelatedEntityOrNull != null && Icon.RelatedEntityOrNull.GetMayBeSelected() )
                Icon.RelatedEntityOrNull.Select( false );
        }

        public void ClearWhenNotInThisMode()
        {
            manager.isSelecting = false;
        }
    }
}
