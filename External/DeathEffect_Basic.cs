using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// A death effect with no rules of its own beyond the damage its row describes.
    /// </summary>
    public class DeathEffect_Basic : IDeathEffectImplementation
    {
    }
}
