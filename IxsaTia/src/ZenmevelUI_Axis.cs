/*
 * Names either the X or the Y axis for UI layout.
 */
namespace IxsaTia {
    public enum ZenmevelUI_Axis {
        X,
        Y
    } //ZenmevelUI_Axis
}
