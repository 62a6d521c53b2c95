/*
 * Three-way preference result whose values -1, 0 and 1 follow comparer sign conventions.
 */
namespace IxsaTia {
    public enum ComparisonResult {
        PREFER_LEFT = -1,
        NO_PREFERENCE = 0,
        PREFER_RIGHT = 1
    } //ComparisonResult
}
