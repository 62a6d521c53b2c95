using UnityEngine;

namespace LanriMex
{
    /// <summary>
    /// A component on a pooled GameObject; ZenmevelGameObjectResourcePool finds it on the prototype
    /// and on every copy.
    /// </summary>
    public interface IZenmevelGameObjectResourcePoolable
    {
        GameObject GetGameObject();
        /// <summary>
        /// Called once on the prototype only, before any copies are made from it.
        /// </summary>
        void DoPrototypeOnlyPreprocessing( GameEntityTypeData RelatedTypeData );
        bool GetIsToUseSharedPool();
        void DeactivateAndReturnToPool();
    }
}
