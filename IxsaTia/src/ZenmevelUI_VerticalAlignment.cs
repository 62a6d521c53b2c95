/*
 * UI vertical alignment: top, bottom, or above other windows.
 */
namespace IxsaTia {
    public enum ZenmevelUI_VerticalAlignment {
        Top,
        Bottom,
        AboveOtherWindows
    } //ZenmevelUI_VerticalAlignment
}
