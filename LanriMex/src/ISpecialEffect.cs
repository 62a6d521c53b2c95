/*
 * A poolable effect, activated from its pool and placed with a lifetime and area size.
 */
using UnityEngine;

namespace LanriMex
{
    public interface ISpecialEffect : IZenmevelGameObjectResourcePoolable
    {
        void SetSuperGlobal3DPosition( Vector3 newLoc, float timeToLive, int AOESize);
        void Activate(ZenmevelGameObjectResourcePool fromPool);
    }
}
