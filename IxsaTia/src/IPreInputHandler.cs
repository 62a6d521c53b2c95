/*
 * Hook with one method for actions to run just before input is processed.
 */
namespace IxsaTia {
    public interface IPreInputHandler {
        void DoActionsJustBeforeInput();
    }
}
