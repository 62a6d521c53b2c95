/*
 * A row type for a connecting-line visual. It records its hardcoded kind, its asset path, the
 * loaded prototype and its poolable component.
 */
using IxsaTia;
using UnityEngine;

namespace LanriMex
{
    public class EntityLineType : ZenmevelDynamicTableRow
    {
        public EntityLineHardcodedType HardcodedType;

        public ZenmevelAssetBundlePath VisualsFilename = new ZenmevelAssetBundlePath();
        public GameObject PrototypeObject;
        public IZenmevelGameObjectResourcePoolable CorePoolableObject;
        /// <summary>
        /// This field is static, so one pool is shared by every line type. The table creates it on
        /// the first load.
        /// </summary>
        public static ZenmevelGameObjectResourcePool CorePool;
        public bool HasPoolFailed = false;
        public EntityLineType()
        {
            // This default holds unless the row's optional "visuals_bundle" key overrides it.
            VisualsFilename.BundleName = "aiwar2goodiebox"; // most packages use the goodie box for their assets
        }
    }
}
