using LanriMex;
using UnityEngine;

/// <summary>
/// Pooled visual for a transient effect such as damage. It is driven by repeated position updates
/// rather than by an entity.
/// </summary>
public interface IZenmevelSpecialEffectVisualizer
{
    void Init( MonoBehaviour UnityObject );
    void Activate( ZenmevelGameObjectResourcePool fromPool );
    void DeactivateAndReturnToPool();

    //This could be called MULTIPLE times in one frame, and it may even be called when the EXACT SAME damage animation is already occurring
    //So try to avoid doing something like resetting the localScale every time...instead just use min/max appropriately
    void SetSuperGlobal3DPosition( Vector3 newLoc, float timeToLive, int AOESize ); //this will set the time to live and the AOE size. TimeToLive acts as a floor to the current actual timer, and AOE size to the ceiling
}
