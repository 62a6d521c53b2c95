namespace LanriMex
{
    public interface IGameCommandTypeImplementation
    {
        /// <summary>
        /// Called once when the command type row is loaded, so the implementation can read its
        /// own data from the row.
        /// </summary>
        void LoadCustomData( GameCommandType TypeData );
        void Execute( GameCommand Command, ZenmevelSimContext Context );
    }
}
