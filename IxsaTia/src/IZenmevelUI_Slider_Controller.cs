/*
 * Slider controller: applies custom slider setup from volatile data, handles clicks, and receives
 * the new float value on each change.
 */
using UnityEngine;

namespace IxsaTia {
	public interface IZenmevelUI_Slider_Controller : IZenmevelUI_Element_Controller  {
		void DoAnyCustomSliderStuffFromVolatile(ZenmevelUI_Slider Slider);
		MouseHandlingResult HandleClick(MouseHandlingInput input);
		void OnChange( float NewValue );
	}
}
