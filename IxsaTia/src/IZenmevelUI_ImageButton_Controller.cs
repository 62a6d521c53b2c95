/*
 * Image-button controller: refreshes the main image, sub-images and sub-texts from volatile data,
 * handles clicks, and handles mouseover on a single sub-image or sub-text.
 */
using UnityEngine;

namespace IxsaTia {
    public interface IZenmevelUI_ImageButton_Controller : IZenmevelUI_Element_Controller {
        void UpdateContentFromVolatile( ZenmevelUIWrapperedUnityImage Image, ZenmevelUI_Image.SubImageGroup SubImages, SubTextGroup Texts );
        MouseHandlingResult HandleClick( MouseHandlingInput input );
        void HandleSubImageMouseover( ZenmevelUI_Image.SubImage SubImage );
        void HandleSubTextMouseover( SubText SubText );
    }
}
