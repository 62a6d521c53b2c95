using System;
using UnityEngine;

namespace IxsaTia
{
    /// <summary>
    /// A rectangle on the integer grid, with Y growing downward. It covers X from Left up to but
    /// not including Left+Width, and Y from Top up to but not including Top+Height.
    /// </summary>
    public struct ZenmevelRectangle
    {
        public int Left, Top, Width, Height;

        public static ZenmevelRectangle Create( int Left, int Top, int Width, int Height )
        {
            ZenmevelRectangle lNew = new ZenmevelRectangle();
            lNew.Left = Left;
            lNew.Top = Top;
            lNew.Width = Width;
            lNew.Height = Height;
            return lNew;
        }

        /// <summary>
        /// The same layout as a float rectangle: x is the left edge and y the top edge in
        /// interface space.
        /// </summary>
        public static Rect CreateUnityRect( float Left, float Top, float Width, float Height )
        {
            return new Rect( Left, Top, Width, Height );
        }

        /// <summary>
        /// The area both rectangles cover. When they do not overlap, the width or height comes out
        /// zero or negative, e.g. (0,0,4,4) and (6,0,2,4) give Left 6 and Width -2.
        /// </summary>
        public ZenmevelRectangle GetIntersectionWith( ZenmevelRectangle Other )
        {
            int left = Math.Max( this.Left, Other.Left );
            int top = Math.Max( this.Top, Other.Top );
            int right = Math.Min( this.Left + this.Width, Other.Left + Other.Width );
            int bottom = Math.Min( this.Top + this.Height, Other.Top + Other.Height );
            return Create( left, top, right - left, bottom - top );
        }
    }
}
