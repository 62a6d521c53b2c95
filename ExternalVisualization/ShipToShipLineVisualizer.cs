/*
 * Wraps a pooled line object: Init binds it, Activate keeps the pool and draws a two-point segment
 * from the object's own position to the target squad's location plus the offset, and
 * DeactivateAndReturnToPool hides it and hands it back.
 */
using IxsaTia;
using LanriMex;
using UnityEngine;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Draws the line from where the line object stands to the target squad's place plus the offset.
    /// </summary>
    public class ShipToShipLineVisualizer : IShipToShipLineVisualizer
    {
        private ZenmevelShipToShipLine line;
        private ZenmevelGameObjectResourcePool pool;

        public void Init( MonoBehaviour UnityObject )
        {
            line = (ZenmevelShipToShipLine)UnityObject;
        }

        public void Activate( ZenmevelGameObjectResourcePool fromPool, GameEntity_Squad ToEntity, ZenmevelPoint ToOffsetPoint )
        {
            pool = fromPool;
            line.gameObject.SetActive( true );
            line.Line.positionCount = 2;
            line.Line.SetPosition( 0, line.transform.position );
            line.Line.SetPosition( 1, ( ToEntity.WorldLocation + ToOffsetPoint ).ToVisualMainGameCoordinates_Unity() );
        }

        public void DeactivateAndReturnToPool()
        {
            line.gameObject.SetActive( false );
            // Pool is cleared after returning, so a repeated call only hides the object rather
            // than pooling it twice.
            if ( pool == null )
                return;
            pool.PutBackInPoolRightAway( line );
            pool = null;
        }
    }
}
