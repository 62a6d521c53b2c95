/*
 * Scales a base value by mark, optionally floored at zero.
 */
using System;

using IxsaTia;


namespace LanriMex
{
  public class IncreasingPrep
  {
    public FInt Value;
    public FInt AddedPerMark;
    public bool IgnoreWhenZeroOrNegative;
    public int Range;

    /// <summary>
    /// Example: Value 10, AddedPerMark 5 and Mark 3 give 10 + 5×2 = 20; a Mark of 1 or less gives
    /// Value.
    /// </summary>
    public FInt GetValueForMark(int Mark)
    {
      FInt result = this.Value;
      if (Mark > 1)
        result += (AddedPerMark * (Mark - 1));

      if (IgnoreWhenZeroOrNegative && result < FInt.Zero)
        result = FInt.Zero;
        
      return result;
    }
  }
}
