/*
 * Ways an input check can trigger: initial press, hold, release, double or triple press, or
 * custom.
 */
namespace IxsaTia {
    public enum InputCheckType {
        ButtonInitialDown = 0,
        ButtonHeldDown,
        ButtonUp,
        ButtonDoublePress,
        ButtonTriplePress,
        Custom
    }
}
