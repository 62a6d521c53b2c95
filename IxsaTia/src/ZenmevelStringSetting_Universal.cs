/*
 * String settings index holding only NonOptimized, so Length is one.
 */
namespace IxsaTia {
    public enum ZenmevelStringSetting_Universal {
        NonOptimized = 0,

        Length
    } //ZenmevelStringSetting_Universal
}
