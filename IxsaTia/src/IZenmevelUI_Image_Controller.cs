/*
 * Image controller that refreshes the main image and its sub-image group from volatile data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxsaTia {
    public interface IZenmevelUI_Image_Controller : IZenmevelUI_Element_Controller {
        void UpdateImagesFromVolatile(ZenmevelUIWrapperedUnityImage Image, ZenmevelUI_Image.SubImageGroup SubImages);
    } //IZenmevelUI_Image_Controller
}
