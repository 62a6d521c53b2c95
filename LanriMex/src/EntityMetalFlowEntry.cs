/*
 * Plain data holder pairing a fixed-point throughput with an integer range.
 */
using IxsaTia;


namespace LanriMex
{
  public class EntityMetalFlowEntry
  {
    public FInt EffectiveThroughput;
    public int EffectiveRange;
  }
}
