namespace LanriMex
{
    /// <summary>
    /// The class named by a DeathEffectType row; nothing in the game core calls into it yet.
    /// </summary>
    public interface IDeathEffectImplementation
    {
    }
}
