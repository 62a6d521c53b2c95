using IxsaTia;
using LanriMex;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rules of the visual layer (002) that need no running world: map points to scene positions,
    /// level of detail by distance, and drag-selection in screen and viewport space.
    /// </summary>
    public class VisualLayerTests
    {
        [Fact]
        public void MapPointsLieOnTheSceneFloorAroundTheCombatAndGalaxyCenters()
        {
            float oldDivisor = ExternalConstants.Instance.CombatVisualScaleDivisor;
            float oldMultiplier = ExternalVisualConstants.Instance.GalaxyMapVisualPositionScaleMultiplier;
            ExternalConstants.Instance.CombatVisualScaleDivisor = 100;
            ExternalVisualConstants.Instance.GalaxyMapVisualPositionScaleMultiplier = 0.1f;

            ZenmevelPoint center = Engine_AIW2.Instance.CombatCenter;
            ZenmevelPoint point = ZenmevelPoint.Create( center.X + 200, center.Y - 200 );
            Assert.Equal( new Vector3( 2, 0, -2 ), point.ToVisualMainGameCoordinates_Unity() );
            Assert.Equal( new Vector3( 2, 7, -2 ), point.ToVisualMainGameCoordinates_Unity( 7 ) );
            Assert.Equal( new System.Numerics.Vector3( 2, 7, -2 ), point.ToVisualMainGameCoordinates_Numerics( 7 ) );
            Assert.Equal( new Vector3( 5, 0, -2 ), ZenmevelPoint.Create( 50, -20 ).ToVisualGalaxyMapPlanetCoordinates_Unity() );

            ExternalConstants.Instance.CombatVisualScaleDivisor = oldDivisor;
            ExternalVisualConstants.Instance.GalaxyMapVisualPositionScaleMultiplier = oldMultiplier;
        }

        [Fact]
        public void ShipLODIsTheCountOfThresholdsPassedAndCullsPastTheLast()
        {
            GameObject go = new GameObject();
            MeshFilter filter = go.AddComponent<MeshFilter>();
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            ZenmevelVisualSolomeshShip ship = go.AddComponent<ZenmevelVisualSolomeshShip>();
            Mesh[] meshes = { new Mesh(), new Mesh(), new Mesh() };
            ship.MeshesPerLOD = meshes;
            ship.LODDistances = new float[] { 500, 1500, 4000 };

            ship.AlterLODIfNeeded( 2000, false, false );
            Assert.Equal( 2, ship.LastLODShown );
            Assert.Same( meshes[2], filter.sharedMesh );

            ship.AlterLODIfNeeded( 1500, false, false ); //on a threshold keeps the nearer LOD
            Assert.Equal( 1, ship.LastLODShown );
            Assert.Same( meshes[1], filter.sharedMesh );

            ship.AlterLODIfNeeded( 4001, false, false );
            Assert.Equal( 3, ship.LastLODShown );
            Assert.False( renderer.enabled );

            ship.AlterLODIfNeeded( 100, false, false );
            Assert.True( renderer.enabled );
            Assert.Same( meshes[0], filter.sharedMesh );
            Object.DestroyImmediate( go );
        }

        [Fact]
        public void EffectLODComparesSquaredDistancesAndRereadsThemInTheEditor()
        {
            GameObject go = new GameObject();
            ZenmevelSpecialEffectLODGroup group = go.AddComponent<ZenmevelSpecialEffectLODGroup>();
            group.LODDistances = new float[] { 10, 20 };

            Assert.Equal( 0, group.CalculateLODToUseAtPosition( Vector3.zero, new Vector3( 6, 0, 8 ), false ) );
            Assert.Equal( 1, group.CalculateLODToUseAtPosition( Vector3.zero, new Vector3( 0, 15, 0 ), false ) );
            Assert.Equal( 2, group.CalculateLODToUseAtPosition( new Vector3( 1, 1, 1 ), new Vector3( 1, 1, 22 ), false ) );

            group.LODDistances = new float[] { 30 };
            Assert.Equal( 2, group.CalculateLODToUseAtPosition( Vector3.zero, new Vector3( 0, 0, 25 ), false ) );
            Assert.Equal( 0, group.CalculateLODToUseAtPosition( Vector3.zero, new Vector3( 0, 0, 25 ), true ) );
            Object.DestroyImmediate( go );
        }

        [Fact]
        public void SelectionBoxIsAGuiRectAndPicksWhatTheMainCameraSeesInside()
        {
            Rect box = Utils.GetScreenRect( new Vector3( 300, 100, 0 ), new Vector3( 100, 400, 0 ) );
            Assert.Equal( new Rect( 100, Screen.height - 400, 200, 300 ), box );

            GameObject cameraObject = new GameObject();
            ZenmevelMainGameVisuals.MainViewCamera = cameraObject.AddComponent<Camera>();
            GameObject managerObject = new GameObject();
            SelectionManager manager = managerObject.AddComponent<SelectionManager>();
            //the left half of the view, up to 100 away
            manager.selectionViewportBounds = new Bounds( new Vector3( 0.25f, 0.5f, 50 ), new Vector3( 0.5f, 1, 100 ) );
            GameObject target = new GameObject();

            target.transform.position = new Vector3( -5, 0, 10 );
            Assert.True( manager.IsWithinSelectionBounds( target ) );
            target.transform.position = new Vector3( 5, 0, 10 );
            Assert.False( manager.IsWithinSelectionBounds( target ) );
            Assert.True( manager.IsWithinSelectionBounds( new System.Numerics.Vector3( -5, 0, 10 ) ) );
            Assert.False( manager.IsWithinSelectionBounds( new System.Numerics.Vector3( -5, 0, -10 ) ) );

            ZenmevelMainGameVisuals.MainViewCamera = null;
            Object.DestroyImmediate( cameraObject );
            Object.DestroyImmediate( managerObject );
            Object.DestroyImmediate( target );
        }
    }
}
