/*
 * One dropdown entry, giving its display name, its sprite and the underlying item object.
 */
using UnityEngine;

namespace IxsaTia {
    public interface IZenmevelUI_Dropdown_Option {
        string GetOptionNameFromVolatile();
        Sprite GetOptionSprite();
        object GetItem();
    }
}
