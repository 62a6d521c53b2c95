namespace LanriMex
{
    /// <summary>
    /// A line to draw this frame from the entity holding it (in Visual_NextOutgoingLines) to
    /// ToEntity.
    /// </summary>
    public struct EntityLine
    {
        public GameEntity_Squad ToEntity;
        public EntityLineType TypeData;
    }
}
