using UnityEngine.UI;
using TMPro;

namespace IxsaTia
{
    /// <summary>
    /// Lets controllers write a label's text into a buffer during the volatile pass; the text is
    /// only handed to TextMeshPro in OnUpdate, and only when it changed.
    /// </summary>
    public class ZenmevelUIWrapperedTMProText
    {
        private ZenmevelUIWrapperedTMProText() { }

        /// <summary>
        /// Returns null when there is no text component, so the element can log it and fail its
        /// Initialize. The element is the owner of the label (a button, dropdown, text or the
        /// parent of a sub text).
        /// </summary>
        public static ZenmevelUIWrapperedTMProText Create( TextMeshProUGUI TextObject, ZenmevelUI_Element Element )
        {
            if ( TextObject == null )
                return null;

            ZenmevelUIWrapperedTMProText returnThis = new ZenmevelUIWrapperedTMProText();
            returnThis.ReferenceText = TextObject;
            return returnThis;
        }

        private TextMeshProUGUI ReferenceText;
        /// <summary>
        /// Optional background behind the label: when set, it is shown while the label has text
        /// and hidden while the label is empty.
        /// </summary>
        public Image ReferenceImage;

        private readonly ZenmevelDoubleCharacterBuffer buffer = new ZenmevelDoubleCharacterBuffer();
        /// <summary>
        /// The last finished text, waiting for OnUpdate.
        /// </summary>
        private string nextText = string.Empty;
        /// <summary>
        /// The text last given to TextMeshPro.
        /// </summary>
        private string currentText = string.Empty;
        /// <summary>
        /// The first OnUpdate always applies, so the background matches the starting text too.
        /// </summary>
        private bool hasAppliedOnce = false;

        /// <summary>
        /// Clears the buffer and hands it out; whatever was written before is dropped, so the
        /// caller must write the whole text and then call FinishWritingToBuffer.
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
        /// Gives the finished text to TextMeshPro if it differs from what is shown. Unchanged text
        /// comes back from the buffer as the same string, so the comparison is usually by
        /// reference only.
        /// </summary>
        public void OnUpdate()
        {
            if ( hasAppliedOnce && nextText == currentText )
                return;
            hasAppliedOnce = true;
            currentText = nextText;
            ReferenceText.text = currentText;
            if ( ReferenceImage != null )
                ReferenceImage.enabled = currentText.Length > 0;
        }

        /// <summary>
        /// The text as last applied by OnUpdate, which can lag one update behind the buffer.
        /// </summary>
        public string GetCurrentText()
        {
            return currentText;
        }
    }
}
