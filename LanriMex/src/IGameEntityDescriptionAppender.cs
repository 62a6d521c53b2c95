namespace LanriMex
{
    /// <summary>
    /// The class named by description_appender_dll/type on a GameEntity row; nothing in the game
    /// core calls into it yet.
    /// </summary>
    public interface IGameEntityDescriptionAppender
    {
    }
}
