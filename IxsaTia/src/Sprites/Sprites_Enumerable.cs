/*
 * Enums naming the anchor a sprite is drawn from and each outcome of a sprite draw.
 */
using UnityEngine;
using IxsaTia;

namespace IxsaTia.Sprites
{
	public enum DrawFrom
	{
		UpperLeft,
		Center,
        BottomCenter
    }

  public enum DrawSpriteResult
  {
    Unknown,
    Success,
    Fail_ImageNull,
    Skip_DiffuseTooTransparent,
    Skip_HalfDrawHeightLessThanOne,
    Skip_OffscreenCulling,
    Skip_ScaleZero,
    Fail_BufferOutOfRange,

    /// <summary>
    /// Being last, its value is 8, the count of results above it.
    /// </summary>
    Length
  }
}
