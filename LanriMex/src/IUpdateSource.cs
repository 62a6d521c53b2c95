namespace LanriMex
{
    /// <summary>
    /// What an IUpdateCycler pulls from: the selection managers hand themselves in.
    /// </summary>
    public interface IUpdateSource
    {
    }
}
