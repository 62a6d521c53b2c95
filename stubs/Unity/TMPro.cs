// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Left
    }

    /// <summary>Keeps its text and style; lays out nothing.</summary>
    public class TMP_Text : Graphic
    {
        public string text { get; set; } = string.Empty;
        public float fontSize { get; set; } = 36f;
        public bool richText { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public Color32 faceColor { get; set; }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>
    /// Keeps its text. Nothing is typed into it by the engine; SimulateTyping lets the host or a
    /// test act as the player (each character passes through onValidateInput,
    /// and a '\0' answer drops it).
    /// </summary>
    public class TMP_InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string text { get; set; } = string.Empty;
        public SubmitEvent onSubmit { get; set; }
        public OnValidateInput onValidateInput { get; set; }

        public void SimulateTyping(string characters)
        {
            foreach (char c in characters)
            {
                char added = onValidateInput != null ? onValidateInput(text, text.Length, c) : c;
                if (added != '\0')
                    text += added;
            }
        }
    }
}
