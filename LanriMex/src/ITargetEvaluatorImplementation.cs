/*
 * Scores how much an attacker's system adds to a defender's target importance.
 */
namespace LanriMex
{
    public interface ITargetEvaluatorImplementation
    {
        float CalculateNormalizedAdditionToCoreImportance(GameEntity_Squad AttackerEntity, EntitySystem AttackerSystem, GameEntity_Squad DefenderEntity, bool priorityAIBased);
    }
}
