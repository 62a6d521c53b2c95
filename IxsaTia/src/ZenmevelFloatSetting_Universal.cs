/*
 * Float settings index holding NonOptimized and UIScale, so Length is two.
 */
namespace IxsaTia {
    public enum ZenmevelFloatSetting_Universal {
        NonOptimized = 0,
        UIScale,

        Length
    } //ZenmevelFloatSetting_Universal
}
