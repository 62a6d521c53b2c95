/*
 * Dropdown controller: supplies the main text prefix, handles mouseover on the whole control and
 * on single options, and receives each selection change along with its DropdownSetType cause.
 */
namespace IxsaTia {
    public interface IZenmevelUI_Dropdown_Controller : IZenmevelUI_Element_Controller {
        void GetMainTextToShowPrefixFromVolatile(ZenmevelDoubleCharacterBuffer Buffer);
        void HandleOverallMouseover();
        void HandleSelectionChanged( IZenmevelUI_Dropdown_Option Item, DropdownSetType SetType );
        void HandleItemMouseover( IZenmevelUI_Dropdown_Option Item );
    }
}
