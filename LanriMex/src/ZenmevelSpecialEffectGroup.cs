/*
 * Component that returns one of its configured LOD groups at random, or null when none are set.
 */
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    public class ZenmevelSpecialEffectGroup : MonoBehaviour
    {
        public SpecialEffectLODGroupBase[] RandomOptions;

        public SpecialEffectLODGroupBase GetRandomLODGroup()
        {
            if ( RandomOptions == null || RandomOptions.Length == 0 )
                return null;
            // Uses the engine's shared random source, with bounds 0 and the array length.
            int Option = Engine_Universal.PermanentQualityRandom.Next(0,RandomOptions.Length);
            return RandomOptions[Option];
        }
    }
}
