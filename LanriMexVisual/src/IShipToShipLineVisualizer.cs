/*
 * Contract for a pooled visualizer: initialized with a Unity object, activated from a pool toward
 * a squad at an offset point, then returned to that pool.
 */
using LanriMex;
using IxsaTia;
using UnityEngine;

public interface IShipToShipLineVisualizer
{
    void Init( MonoBehaviour UnityObject );
    void Activate( ZenmevelGameObjectResourcePool fromPool, GameEntity_Squad ToEntity, ZenmevelPoint ToOffsetPoint );
    void DeactivateAndReturnToPool();
}
