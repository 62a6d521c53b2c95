/*
 * Text label controller that fills a character buffer with its text and handles clicks.
 */
using UnityEngine;

namespace IxsaTia {
	public interface IZenmevelUI_Text_Controller : IZenmevelUI_Element_Controller {
		void GetTextToShowFromVolatile( ZenmevelDoubleCharacterBuffer Buffer);
		MouseHandlingResult HandleClick( MouseHandlingInput Input );
	}
}
