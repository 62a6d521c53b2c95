/*
 * FInt settings index with only the NonOptimized slot, so Length is one.
 */
namespace IxsaTia {
    public enum ZenmevelFIntSetting_Universal {
        NonOptimized = 0,

        Length
    } //ZenmevelFIntSetting_Universal
}
