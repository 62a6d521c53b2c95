/*
 * For each XML row, reads the texture's bundle name and path and the XML path, destroys any
 * texture left on the row from an earlier read, and empties its sprite list. It then loads the
 * texture from the bundle and has the sprite manager fill sprites from the row. An exception at
 * any step is logged as an error, and loading still continues to the next row.
 */
using System;
using IxsaTia.Sprites;
using UnityEngine;

namespace IxsaTia {

    public class ExternalIconDictionaryTable : ZenmevelDynamicTable<ExternalIconDictionary> {
        public static readonly ExternalIconDictionaryTable Instance = new ExternalIconDictionaryTable();

        public override DelReturn NodeProcessor(ZenmevelXMLElement Data, ExternalIconDictionary TypeDataObject) {
            try {
                TypeDataObject.TexturePath = new ZenmevelAssetBundlePath();
                Data.Fill("image_bundle", ref TypeDataObject.TexturePath.BundleName, true );
                Data.Fill("image_path", ref TypeDataObject.TexturePath.PathInBundle, true );
                Data.Fill("xml_path", ref TypeDataObject.XmlPath, true );

                // Unity's bool test on the texture is false for null or destroyed objects, so only
                // a live texture is destroyed before the new one replaces it.
                if ( TypeDataObject.Texture ) {
                    UnityEngine.Object.Destroy( TypeDataObject.Texture );
                    TypeDataObject.Texture = null;
                }
                TypeDataObject.SpriteList.Clear();

                TypeDataObject.Texture = ZenmevelAssetBundleManager.LoadTextureFromBundle( TypeDataObject.TexturePath );
                ZenmevelSpriteManager.Instance.FillSpriteLookup( TypeDataObject );
            } catch (Exception e) {
                ZenmevelDebugging.ZenmevelDebugLog( e.ToString(), Verbosity.ShowAsError );
            }
            return DelReturn.Continue;
        }

        public ExternalIconDictionaryTable() : base( "ExternalIconDictionary", ZenmevelDynamicTableType.XMLDirectory, true, false ) {
        }
    }
}
