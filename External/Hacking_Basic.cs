using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// A hack whose difficulty is the hacking points it costs: the up-front cost plus the cost per
    /// second over its whole duration.
    /// </summary>
    public class Hacking_Basic : IHackingImplementation
    {
        public int EstimateTotalDifficulty( HackingType TypeData, GameEntity_Squad TargetOrNull, GameEntity_Squad HackerOrNull )
        {
            return ( TypeData.BaseCostInHackingPoints + TypeData.HackingCostPerSecond * TypeData.BaseHackDuration ).IntValue;
        }
    }
}
