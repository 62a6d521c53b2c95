/*
 * Declares the abstract entry points for per-squad order reevaluation, per-system stepping and
 * death effects, wormhole traversal, shot hits and shot area detonation, reached through the
 * static Instance. A concrete subclass supplies all the behaviour, and callers depend only on
 * these signatures.
 */
using IxsaTia;

namespace LanriMex
{
    public abstract class EntitySimLogic
    {
        /// <summary>
        /// A static slot that is null until a concrete subclass instance is stored here, so every
        /// call made through it before then throws a NullReferenceException.
        /// </summary>
        public static EntitySimLogic Instance;

        public abstract void ReevaluateUnitOrders( ZenmevelSimContext Context, GameEntity_Squad Entity );
        public abstract void DoSystemStep( FInt EffectiveDeltaTime, ZenmevelSimContext Context, EntitySystem System );
        public abstract void DoSystemOnDeathEffect( ZenmevelSimContext Context, EntitySystem System );
        public abstract void DoWormholeTraversalLogic( ZenmevelSimContext Context );

        /// <summary>
        /// The four DoShotHitLogic overloads differ in whether the finite hit count for area damage
        /// is honoured and whether a share of total attack power is passed in, with the share
        /// actually used reported back through the out parameter.
        /// </summary>
        public abstract bool DoShotHitLogic(GameEntity_Shot ShotOrNull, EntitySystem OriginSystemForShot, GameEntity_Squad Target, ZenmevelSimContext Context);
        public abstract bool DoShotHitLogic( GameEntity_Shot ShotOrNull, EntitySystem OriginSystemForShot, GameEntity_Squad Target, bool HonorFiniteHitCountAOE, ZenmevelSimContext Context );
        public abstract bool DoShotHitLogic( GameEntity_Shot ShotOrNull, EntitySystem OriginSystemForShot, GameEntity_Squad Target, FInt PercentOfTotalAttackPowerForThisHit, out FInt PercentOfTotalAttackPowerUsedForThisHit, ZenmevelSimContext Context );
        public abstract bool DoShotHitLogic( GameEntity_Shot ShotOrNull, EntitySystem OriginSystemForShot, GameEntity_Squad Target, bool HonorFiniteHitCountAOE, FInt PercentOfTotalAttackPowerForThisHit, out FInt PercentOfTotalAttackPowerUsedForThisHit, ZenmevelSimContext Context );

        public abstract bool CheckForShotAOEDetonation(GameEntity_Shot ShotOrNull, GameEntity_Squad TargetOrNull, EntitySystem OriginSystemForShot, ZenmevelSimContext Context);
    }
}
