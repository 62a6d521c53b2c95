/*
 * Table row for an icon sheet: its bundle texture path, XML path, loaded texture, size fields and
 * sprite list, filled during table loading.
 */
using IxsaTia.Sprites;
using System.Collections.Generic;
using UnityEngine;

namespace IxsaTia {
    public class ExternalIconDictionary : ZenmevelDynamicTableRow {
        public ZenmevelAssetBundlePath TexturePath;
        public Texture2D Texture;
        public string XmlPath;
        public int Width = 0;
        public int Height = 0;
        public List<ZenmevelSprite> SpriteList = new List<ZenmevelSprite>();

        public ExternalIconDictionary() {
        }
    }
}
