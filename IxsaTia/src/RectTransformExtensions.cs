using UnityEngine;

// ReSharper disable once CheckNamespace
namespace IxsaTia
{
    public static class RectTransformExtensions
    {
        /// <summary>
        /// One shared buffer is refilled by every call below. This avoids an allocation per call,
        /// but each result must be read before the next call, and calls belong on the main thread.
        /// </summary>
        private static Vector3[] fourCorners = new Vector3[4];

        /// <summary>
        /// Wrapper to make sure that the width anchor points are correct if the object is not anchored by the left hand border
        /// </summary>
        public static void UI_SetWidth(this RectTransform rectTransform, float Width)
        {
            // Keeps the anchors and adjusts sizeDelta, so stretched anchors still give the
            // requested size.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Width);
        }

        /// <summary>
        /// Wrapper to make sure that the height anchor points are correct if the object is not anchored by the left hand border
        /// </summary>
        public static void UI_SetHeight(this RectTransform rectTransform, float Height)
        {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Height);
        }

        /// <summary>
        /// Gets the world-space X of the right border, plus the buffer scaled to the screen size.
        /// </summary>
        public static float GetWorldSpaceMaxX(this RectTransform rectTransform, float Buffer)
        {
            Buffer *= ZenmevelUI.ratioFromScreenSize;
            rectTransform.GetWorldCorners(fourCorners);
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 2
            // gives the right edge. A Buffer of 10 at a ratio of 0.5 adds 5.
            return fourCorners[2].x + Buffer; // Parent should align with Global Grid Coordinates.
        }

        /// <summary>
        /// Gets the world-space Y of the lower border, plus the buffer scaled to the screen size.
        /// </summary>
        public static float GetWorldSpaceMaxY(this RectTransform rectTransform, float Buffer)
        {
            Buffer *= ZenmevelUI.ratioFromScreenSize;
            rectTransform.GetWorldCorners(fourCorners);
            // Index 0 is the bottom-left corner, so this gives the lower edge.
            return fourCorners[0].y + Buffer; // Parent should align with Global Grid Coordinates.
        }

        /// <summary>
        /// Gets and calculates the Height and Width of the Rect Transform in world space, based off of world coordinates, sizes, and screenspace size. 
        /// </summary>

        public static float GetWorldSpaceHeight(this RectTransform rectTransform)
        {
            rectTransform.GetWorldCorners(fourCorners);
            // Height uses the two left-side corners, and width below uses the two top corners.
            // Both take the absolute value, so a flipped rect still gives a positive size.
            return Mathf.Abs(fourCorners[0].y - fourCorners[1].y);
        }
        public static float GetWorldSpaceWidth(this RectTransform rectTransform)
        {
            rectTransform.GetWorldCorners(fourCorners);
            return Mathf.Abs(fourCorners[1].x - fourCorners[2].x);
        }
        public static Vector2 GetWorldSpaceSize(this RectTransform rectTransform)
        {
            rectTransform.GetWorldCorners(fourCorners);
            return new Vector2 (Mathf.Abs(fourCorners[1].x - fourCorners[2].x),
                                Mathf.Abs(fourCorners[0].y - fourCorners[1].y));
        }
    }
}
