/*
 * Save entry points: one saves under a name right away, the other takes flags for automatic and
 * save-and-quit saves.
 */
namespace IxsaTia {
    public interface IGameSaver {
        void SaveEverythingRightNow( string SaveName );
        void DoSave( string SaveName, bool IsAutomaticSave, bool IsSaveAndQuitSave );
    } //IGameSaver
}
