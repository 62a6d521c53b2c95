namespace LanriMex
{
    /// <summary>
    /// Handed to ISpecialFactionImplementation.DoLongRangePlanning_OnBackgroundNonSimThread; nothing
    /// in the game core calls into it yet.
    /// </summary>
    public interface ILongRangePlanningContext
    {
    }
}
