namespace LanriMex
{
    /// <summary>
    /// A per-entity renderer handed out by InstancedRendererBase.GetInstancedRendererFromPersonalPool.
    /// </summary>
    public interface IInstancedRenderer
    {
        void Activate( GameEntity_Base RelatedTo, GameEntityTypeData RelatedTypeData, EntityTypeFactionVisualData FactionVisualData );
        /// <summary>
        /// Returns null once the renderer no longer points at an entity.
        /// </summary>
        GameEntity_Base GetEntityRelatedTo();
        void UpdateTeamColor();
        void DeactivateAndReturnToPool( InstancedRendererDeactivationReason Reason );
        /// <summary>
        /// The sim lets go of the renderer; unlike DeactivateAndReturnToPool, the visual side then
        /// cleans up after itself.
        /// </summary>
        void DetachVisObjectFromSim( InstancedRendererDeactivationReason Reason );
    }
}
