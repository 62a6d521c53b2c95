/*
 * A poolable single-ship visual, bound once to a Unity object, activated under a parent with type
 * and faction visuals, then updated per frame.
 */
using UnityEngine;

namespace LanriMex
{
    public interface ISingleShip : IZenmevelGameObjectResourcePoolable
    {
        void Init( MonoBehaviour UnityObject );
        void Activate( Transform parentObject, ZenmevelGameObjectResourcePool fromPool, GameEntityTypeData TypeData, bool IsToBeLoose, EntityTypeFactionVisualData FactionTypeData );
        void HandleLoneShipLODsAndShipPartAnimations( Vector3 CameraPos, float DeltaTime, bool IsInEditor, bool ForceUpdate );
        void DoGeneralUpdate( float DeltaTime );
    }
}
