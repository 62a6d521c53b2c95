using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Adds the share of hull the defender has already lost, from 0 for an unhurt target to almost 1
    /// for one nearly dead, so damaged targets are finished first.
    /// </summary>
    public class TargetEvaluator_PreferDamaged : ITargetEvaluatorImplementation
    {
        public float CalculateNormalizedAdditionToCoreImportance( GameEntity_Squad AttackerEntity, EntitySystem AttackerSystem, GameEntity_Squad DefenderEntity, bool priorityAIBased )
        {
            int maxHull = DefenderEntity.DataForMark.HullPoints;
            if ( maxHull <= 0 )
                return 0f;
            return (float)DefenderEntity.HullPointsLost / maxHull;
        }
    }
}
