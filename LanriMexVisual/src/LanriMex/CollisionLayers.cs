namespace LanriMex
{
    /// <summary>
    /// Unity layer indices (0 to 31) given to objects so raycasts can pick them out by layer mask.
    /// Layers 17 (selectable ships) and 23 (sprites) are already taken; the galaxy map's
    /// planetLinkLayerMaskOnly must include BinaryGalaxyPlanetLink for links to be hit.
    /// </summary>
    public enum CollisionLayers
    {
        BinaryGalaxyPlanetLink = 20
    }
}
