using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// The game's own dropdown: a list of options and the index of the chosen one. It also
    /// records whether the player chose the current value and which options the pointer is over,
    /// so the element can tell a player's choice from its own setting of the value.
    /// </summary>
    public class TMP_ZenmevelDropdown : MonoBehaviour
    {
        /// <summary>
        /// One entry in the list: its text and an optional sprite.
        /// </summary>
        public class OptionData
        {
            public string text;
            public Sprite image;
            /// <summary>
            /// True while the pointer is over this option in the open list.
            /// </summary>
            public bool LastHadMouseWithin;

            public OptionData( string Text, Sprite Image )
            {
                this.text = Text;
                this.image = Image;
            }
        }

        public List<OptionData> options = new List<OptionData>();
        /// <summary>
        /// Index into options of the chosen entry.
        /// </summary>
        public int value;
        /// <summary>
        /// True when the player's click set value; whoever acts on that clears it.
        /// </summary>
        public bool WasLastValueSetFromUserClick;

        /// <summary>
        /// Appends the given options after the existing ones.
        /// </summary>
        public void AddOptions( List<OptionData> Options )
        {
            options.AddRange( Options );
        }
        public void ClearOptions()
        {
            options.Clear();
        }
    }
}
