namespace LanriMex
{
    /// <summary>
    /// The class named by per_second_custom_logic_dll/type on a GameEntity row; having one puts the
    /// type in the NeedsSpecialPerSecondLogic rollup. Nothing in the game core calls into it yet.
    /// </summary>
    public interface IGameEntityPerSecondSpecialLogic
    {
    }
}
