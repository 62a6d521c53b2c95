/*
 * Load modes for dynamic tables; Override is zero and so the default.
 */
namespace IxsaTia {
    public enum ZenmevelDynamicTableLoadType {
        Override = 0,
        Normal,
        Reparse
    } //ZenmevelDynamicTableLoadType
}
