using TMPro;

namespace IxsaTia
{
    /// <summary>
    /// Text of an input field, changed from two sides: the program writes through the buffer, and
    /// the player types into the field. OnUpdate applies the program's text; CheckForNewInputFromUnitySide
    /// picks up what the player typed.
    /// </summary>
    public class ZenmevelUIWrapperedTMProTextInput
    {
        private ZenmevelUIWrapperedTMProTextInput() { }

        /// <summary>
        /// Returns null when there is no input field, so the element can log it and fail its
        /// Initialize.
        /// </summary>
        public static ZenmevelUIWrapperedTMProTextInput Create( TMP_InputField InputObject, ZenmevelUI_Input Element )
        {
            if ( InputObject == null )
                return null;

            ZenmevelUIWrapperedTMProTextInput returnThis = new ZenmevelUIWrapperedTMProTextInput();
            returnThis.ReferenceInput = InputObject;
            return returnThis;
        }

        private TMP_InputField ReferenceInput;

        private readonly ZenmevelDoubleCharacterBuffer buffer = new ZenmevelDoubleCharacterBuffer();
        /// <summary>
        /// Text the program finished writing and OnUpdate has not applied yet; null when there is
        /// none. It is applied once only, so later typing is not overwritten by it again.
        /// </summary>
        private string nextText = null;
        /// <summary>
        /// The text as both sides last agreed on it.
        /// </summary>
        private string currentText = string.Empty;

        /// <summary>
        /// Clears the buffer and hands it out; the caller writes the whole text and then calls
        /// FinishWritingToBuffer.
        /// </summary>
        public ZenmevelDoubleCharacterBuffer StartWritingToBuffer()
        {
            buffer.EnsureResetForNextUpdate();
            return buffer;
        }
        public void FinishWritingToBuffer()
        {
            nextText = buffer.GetStringAndResetForNextUpdate();
        }

        /// <summary>
        /// Puts text the program wrote into the field, if it differs from the current text. The
        /// field then agrees with the current text, so this does not count as typed input.
        /// </summary>
        public void OnUpdate()
        {
            if ( nextText == null )
                return;
            if ( nextText != currentText )
            {
                currentText = nextText;
                ReferenceInput.text = currentText;
            }
            nextText = null;
        }

        /// <summary>
        /// True when the field holds text other than the current text, i.e. the player typed;
        /// that text becomes the current text, so each change is reported once.
        /// </summary>
        public bool CheckForNewInputFromUnitySide()
        {
            string fieldText = ReferenceInput.text;
            if ( fieldText == currentText )
                return false;
            currentText = fieldText;
            return true;
        }

        public string GetCurrentText()
        {
            return currentText;
        }
    }
}
