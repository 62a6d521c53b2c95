namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The external visualizer that a ZenmevelGimbal may carry; standard mode leaves it unset.
    /// </summary>
    public interface IGimbal
    {
    }
}
