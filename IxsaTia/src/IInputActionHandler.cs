/*
 * Handler for an input action, given an integer argument and the action's type data.
 */
namespace IxsaTia {
    public interface IInputActionHandler {
        void Handle(int Int1, InputActionTypeData InputActionType);
    }
}
