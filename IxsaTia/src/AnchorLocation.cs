namespace IxsaTia
{
    /// <summary>
    /// The point of a sprite that it rotates around.
    /// </summary>
    public enum AnchorLocation
    {
        Center = 0,
        CenterLeft,
        CenterRight,
        Up,
        Down
    } //AnchorLocation
}
