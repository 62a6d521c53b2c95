// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public Image image { get; set; }
        public SpriteState spriteState { get; set; }
    }

    /// <summary>
    /// Has no onClick event in this stub, unlike the Unity Button.
    /// </summary>
    public class Button : Selectable
    {
    }

    public class Slider : Selectable
    {
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();
    }

    public class Scrollbar : Selectable
    {
    }

    public class InputField : Selectable
    {
    }
}
