/*
 * How each setting is shown or stored: a toggle, textbox, slider or dropdown, or hidden per value
 * type. Length is eleven.
 */
namespace IxsaTia {
    public enum ZenmevelSettingType {
        None,
        BoolToggle,
        IntTextbox,
        FloatSlider,
        IntHidden,
        IntDropdown,
        BoolHidden,
        FloatHidden,
        FIntHidden,
        StringHidden,
        IntSlider,

        Length
    } //ZenmevelSettingType
}
