/*
 * Puts the scrollbar's anchored position back at (0, 0) on Start and on each enable; does nothing
 * when scrollbarTransform is unassigned, and the scrollbar field is never read.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxsaTia
{
    public class ZenmevelUI_ScrollbarFixer : MonoBehaviour
    {
        public Scrollbar scrollbar;
        public RectTransform scrollbarTransform;

        void Start()
        {
            FixScrollbars();
        }

        void OnEnable()
        {
            FixScrollbars();
        }
        public void FixScrollbars()
        {
            if ( scrollbarTransform )
            {
                scrollbarTransform.anchoredPosition = new Vector2( 0, 0 );
            }
        }
    }
}
