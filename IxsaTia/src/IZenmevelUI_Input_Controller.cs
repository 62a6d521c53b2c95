/*
 * Text input controller: reacts to value changes and to Enter, and returns the character to insert
 * for each typed character.
 */
using UnityEngine;

namespace IxsaTia {
	public interface IZenmevelUI_Input_Controller : IZenmevelUI_Element_Controller {
		void HandleChangeInValue(string NewValue);
		void OnEnterOrReturnPressed();
		char ValidateInput(string input, int charIndex, char addedChar);
	}
}
