using LanriMex;
using UnityEngine;

/// <summary>
/// Pooled visual for a game entity. Activate binds it to the entity and its type and faction data,
/// and DeactivateAndReturnToPool gives it back to the pool.
/// </summary>
public interface IZenmevelGenericObjectVisualizer
{
    void Init( MonoBehaviour UnityObject );
    void Activate( ZenmevelGameObjectResourcePool fromPool, GameEntity_Base RelatedTo, GameEntityTypeData RelatedTypeData, EntityTypeFactionVisualData FactionVisualData );
    void DeactivateAndReturnToPool();
    //For when the sim is going to separate for some reason. When this is called, we need to go into a self-contained looping
    //animation that will live to the end of the sim -which should otherwise end IMMEDIATELY at the end of the frame -and look reasonable
    void DetachVisObjectFromSim();
    void DoFancySpawnAnimation();
    void DoFancyDespawnAnimation();
    /// <summary>
    /// ForceRemoval selects forced removal over the normal flagged path.
    /// </summary>
    void FlagForRemoval( bool ForceRemoval );
    GameEntity_Base GetEntityRelatedTo();
}
