/*
 * Button controller: fills a character buffer with label text from volatile data, applies custom
 * button changes, and answers clicks with MouseHandlingResult flags.
 */
using UnityEngine;

namespace IxsaTia {
    public interface IZenmevelUI_Button_Controller : IZenmevelUI_Element_Controller {
        void GetTextToShowFromVolatile(ZenmevelDoubleCharacterBuffer Buffer);
        void DoAnyCustomButtonStuffFromVolatile(ZenmevelUI_Button Button);
        MouseHandlingResult HandleClick(MouseHandlingInput Input);
    }
}
