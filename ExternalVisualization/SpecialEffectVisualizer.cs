/*
 * Runs a pooled effect: Activate resets the end time and largest area, each placement moves the
 * effect, pushes its end time later and may grow its scale, and the first placement starts a
 * coroutine on the effect that returns it to the pool once that end time passes.
 */
using System.Collections;
using LanriMex;
using UnityEngine;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Shows the effect where it is placed, scaled to the largest area of effect asked for, and
    /// returns it to its pool once the longest time to live asked for has run out.
    /// </summary>
    public class SpecialEffectVisualizer : IZenmevelSpecialEffectVisualizer
    {
        private ZenmevelSpecialEffect effect;
        private ZenmevelGameObjectResourcePool pool;
        private float endTime;
        private int largestAOESize;
        private bool isCountingDown;

        public void Init( MonoBehaviour UnityObject )
        {
            effect = (ZenmevelSpecialEffect)UnityObject;
        }

        public void Activate( ZenmevelGameObjectResourcePool fromPool )
        {
            pool = fromPool;
            largestAOESize = 0;
            endTime = 0f;
            effect.gameObject.SetActive( true );
        }

        public void DeactivateAndReturnToPool()
        {
            effect.gameObject.SetActive( false );
            isCountingDown = false;
            if ( pool == null )
                return;
            pool.PutBackInPoolRightAway( effect );
            pool = null;
        }

        public void SetSuperGlobal3DPosition( Vector3 newLoc, float timeToLive, int AOESize )
        {
            effect.transform.position = newLoc;
            // Keeps the latest end asked for; an end of 12 stays 12 after a call at time 10 with 1
            // second to live.
            endTime = Mathf.Max( endTime, Time.time + timeToLive );
            if ( AOESize > largestAOESize )
            {
                largestAOESize = AOESize;
                // Scale is area over the prefab's base size, so 300 over a base of 100 gives 3.
                effect.transform.localScale = Vector3.one * ( (float)AOESize / effect.BaseAOESize );
            }
            if ( !isCountingDown )
            {
                isCountingDown = true;
                effect.StartCoroutine( ReturnToPoolWhenTimeRunsOut() );
            }
        }

        private IEnumerator ReturnToPoolWhenTimeRunsOut()
        {
            while ( isCountingDown && Time.time < endTime )
                yield return null;
            // An early deactivation clears the flag, so the coroutine stops without returning the
            // effect twice.
            if ( isCountingDown )
                DeactivateAndReturnToPool();
        }
    }
}
