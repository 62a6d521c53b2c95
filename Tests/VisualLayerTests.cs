/*
 * Checks, without a running world, how map points become scene positions and how an effect's level
 * of detail follows distance. The first test swaps two shared scale constants for round numbers
 * and restores them at the end.
 */
using IxsaTia;
using LanriMex;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rules of the visual layer (002) that need no running world: map points to scene positions
    /// and the level of detail of special effects by distance.
    /// </summary>
    public class VisualLayerTests
    {
        [Fact]
        public void MapPointsLieOnTheSceneFloorAroundTheCombatAndGalaxyCenters()
        {
            // These singletons are shared across tests, so their old values are saved before being
            // changed.
            float oldDivisor = ExternalConstants.Instance.CombatVisualScaleDivisor;
            float oldMultiplier = ExternalVisualConstants.Instance.GalaxyMapVisualPositionScaleMultiplier;
            ExternalConstants.Instance.CombatVisualScaleDivisor = 100;
            ExternalVisualConstants.Instance.GalaxyMapVisualPositionScaleMultiplier = 0.1f;

            ZenmevelPoint center = Engine_AIW2.Instance.CombatCenter;
            ZenmevelPoint point = ZenmevelPoint.Create( center.X + 200, center.Y - 200 );
            // The offset (200, -200) from the combat center, divided by 100, gives x 2 and z -2.
            // The optional argument becomes the height y.
            Assert.Equal( new Vector3( 2, 0, -2 ), point.ToVisualMainGameCoordinates_Unity() );
            Assert.Equal( new Vector3( 2, 7, -2 ), point.ToVisualMainGameCoordinates_Unity( 7 ) );
            Assert.Equal( new System.Numerics.Vector3( 2, 7, -2 ), point.ToVisualMainGameCoordinates_Numerics( 7 ) );
            // Galaxy map points are multiplied by 0.1 instead, so 50 gives 5 and -20 gives -2.
            Assert.Equal( new Vector3( 5, 0, -2 ), ZenmevelPoint.Create( 50, -20 ).ToVisualGalaxyMapPlanetCoordinates_Unity() );

            ExternalConstants.Instance.CombatVisualScaleDivisor = oldDivisor;
            ExternalVisualConstants.Instance.GalaxyMapVisualPositionScaleMultiplier = oldMultiplier;
        }

        [Fact]
        public void EffectLODComparesSquaredDistancesAndRereadsThemInTheEditor()
        {
            GameObject go = new GameObject();
            ZenmevelSpecialEffectLODGroup group = go.AddComponent<ZenmevelSpecialEffectLODGroup>();
            group.LODDistances = new float[] { 10, 20 };

            // The point (6, 0, 8) lies exactly 10 away, 100 squared, and still counts as the first
            // level.
            Assert.Equal( 0, group.CalculateLODToUseAtPosition( Vector3.zero, new Vector3( 6, 0, 8 ), false ) );
            Assert.Equal( 1, group.CalculateLODToUseAtPosition( Vector3.zero, new Vector3( 0, 15, 0 ), false ) );
            // A distance of 21 is beyond the last threshold, so the level is one past the end of
            // the array.
            Assert.Equal( 2, group.CalculateLODToUseAtPosition( new Vector3( 1, 1, 1 ), new Vector3( 1, 1, 22 ), false ) );

            group.LODDistances = new float[] { 30 };
            // With the new threshold of 30, a distance of 25 still gives level 2 outside the
            // editor, so the old squared thresholds stay in use. Passing true rereads them and
            // gives 0.
            Assert.Equal( 2, group.CalculateLODToUseAtPosition( Vector3.zero, new Vector3( 0, 0, 25 ), false ) );
            Assert.Equal( 0, group.CalculateLODToUseAtPosition( Vector3.zero, new Vector3( 0, 0, 25 ), true ) );
            Object.Destroy( go );
        }
    }
}
