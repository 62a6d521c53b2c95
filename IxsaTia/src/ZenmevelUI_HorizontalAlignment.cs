/*
 * UI horizontal alignment; Left is zero and so the default, otherwise Right.
 */
namespace IxsaTia {
    public enum ZenmevelUI_HorizontalAlignment {
        Left,
        Right,
    } //ZenmevelUI_HorizontalAlignment
}
