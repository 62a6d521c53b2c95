namespace LanriMex
{
    /// <summary>
    /// Raised by Engine_AIW2.InvokeOnClearTooltips before the hover state is cleared.
    /// </summary>
    public delegate void ClearTooltipsHandler();
}
