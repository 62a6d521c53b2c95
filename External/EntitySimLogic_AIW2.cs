using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The rules for units, their systems and their shots. The shorter DoShotHitLogic overloads
    /// pass a whole hit, with finite area hit counts honoured, to the full one.
    /// </summary>
    public class EntitySimLogic_AIW2 : EntitySimLogic
    {
        public override void ReevaluateUnitOrders( ZenmevelSimContext Context, GameEntity_Squad Entity )
        {
            // Unit orders: the simulation job (issue 8).
        }

        public override void DoSystemStep( FInt EffectiveDeltaTime, ZenmevelSimContext Context, EntitySystem System )
        {
            // Firing systems: the simulation job (issue 8).
        }

        public override void DoSystemOnDeathEffect( ZenmevelSimContext Context, EntitySystem System )
        {
            // On-death systems: the simulation job (issue 8).
        }

        public override void DoWormholeTraversalLogic( ZenmevelSimContext Context )
        {
            // Wormhole travel: the simulation job (issue 8).
        }

        public override bool DoShotHitLogic( GameEntity_Shot ShotOrNull, EntitySystem OriginSystemForShot, GameEntity_Squad Target, ZenmevelSimContext Context )
        {
            return DoShotHitLogic( ShotOrNull, OriginSystemForShot, Target, true, Context );
        }

        public override bool DoShotHitLogic( GameEntity_Shot ShotOrNull, EntitySystem OriginSystemForShot, GameEntity_Squad Target, bool HonorFiniteHitCountAOE, ZenmevelSimContext Context )
        {
            FInt percentUsed;
            return DoShotHitLogic( ShotOrNull, OriginSystemForShot, Target, HonorFiniteHitCountAOE, FInt.One, out percentUsed, Context );
        }

        public override bool DoShotHitLogic( GameEntity_Shot ShotOrNull, EntitySystem OriginSystemForShot, GameEntity_Squad Target, FInt PercentOfTotalAttackPowerForThisHit, out FInt PercentOfTotalAttackPowerUsedForThisHit, ZenmevelSimContext Context )
        {
            return DoShotHitLogic( ShotOrNull, OriginSystemForShot, Target, true, PercentOfTotalAttackPowerForThisHit, out PercentOfTotalAttackPowerUsedForThisHit, Context );
        }

        public override bool DoShotHitLogic( GameEntity_Shot ShotOrNull, EntitySystem OriginSystemForShot, GameEntity_Squad Target, bool HonorFiniteHitCountAOE, FInt PercentOfTotalAttackPowerForThisHit, out FInt PercentOfTotalAttackPowerUsedForThisHit, ZenmevelSimContext Context )
        {
            // Damage from hits: the simulation job (issue 8). Until then a shot does nothing.
            PercentOfTotalAttackPowerUsedForThisHit = FInt.Zero;
            return false;
        }

        public override bool CheckForShotAOEDetonation( GameEntity_Shot ShotOrNull, GameEntity_Squad TargetOrNull, EntitySystem OriginSystemForShot, ZenmevelSimContext Context )
        {
            // Area detonations: the simulation job (issue 8). Until then nothing detonates.
            return false;
        }
    }
}
