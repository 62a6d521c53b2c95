using System.Collections.Generic;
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
        /// <summary>
        /// A live mobile unit that attacks or guards and has nothing to do attacks the first target
        /// one of its weapons has planned. Stationary units and units told to stop wait.
        /// </summary>
        public override void ReevaluateUnitOrders( ZenmevelSimContext Context, GameEntity_Squad Entity )
        {
            if ( Entity.SecondsSpentAsRemains >= 0 || Entity.DataForMark.Speed <= 0 || Entity.Orders.QueuedOrders.Count > 0 )
                return;
            if ( Entity.Orders.Behavior == EntityBehaviorType.None || Entity.Orders.Behavior == EntityBehaviorType.Stationary )
                return;
            for ( int i = 0; i < Entity.Systems.Count; i++ )
            {
                List<LazyLoadSquadWrapper> targets = Entity.Systems[i].targetPriorityList;
                for ( int t = 0; t < targets.Count; t++ )
                {
                    GameEntity_Squad target = targets[t].GetSquad();
                    if ( target == null )
                        continue;
                    Entity.Orders.QueueOrder( Entity, EntityOrder.Create_Attack( Entity, target.PrimaryKeyID, false, OrderSource.Other ) );
                    return;
                }
            }
        }

        /// <summary>
        /// A weapon cools down by the step's time and, when ready, fires a salvo at its target: the
        /// unit's ordered attack target if this weapon can reach it, else its best planned target in
        /// range. Shots fly to the target; away from the viewed planets AI and other non-player
        /// shots hit at once, as does a weapon with no shot type. Nothing fires while paused.
        /// </summary>
        public override void DoSystemStep( FInt EffectiveDeltaTime, ZenmevelSimContext Context, EntitySystem System )
        {
            if ( System.TypeData.Category != EntitySystemCategory.Weapon || System.TypeData.OnlyFiresOnDeath || EffectiveDeltaTime <= FInt.Zero )
                return;
            if ( System.TimeUntilNextShot > FInt.Zero )
            {
                System.TimeUntilNextShot -= EffectiveDeltaTime;
                if ( System.TimeUntilNextShot < FInt.Zero )
                    System.TimeUntilNextShot = FInt.Zero;
            }
            System.ForShortTermPlanning_CannotBeFiredReason = System.ComputeCanBeFired( false );
            if ( System.ForShortTermPlanning_CannotBeFiredReason != ZenmevelRejectionReason.Unknown )
                return;
            GameEntity_Squad target = ChooseTarget( System );
            if ( target == null )
                return;

            GameEntity_Squad parent = System.ParentEntity;
            System.TimeUntilNextShot = System.GetWeaponReloadTime( true );
            System.LastGameSecondIFiredShot = World_AIW2.Instance.GameSecond;
            bool hitsAtOnce = System.TypeData.ShotTypeData == null || ( parent.Planet.BattleStatus_ShotsInstaHitUnlessPlayer && parent.PlanetFaction.Faction.Type != FactionType.Player );
            for ( int i = 0; i < System.TypeData.ShotsPerSalvo; i++ )
            {
                if ( hitsAtOnce )
                {
                    if ( !this.CheckForShotAOEDetonation( null, target, System, Context ) )
                        this.DoShotHitLogic( null, System, target, Context );
                    continue;
                }
                GameEntity_Shot shot = GameEntity_Shot.CreateNew( parent.PlanetFaction, System.TypeData.ShotTypeData, parent.WorldLocation, Context );
                if ( shot == null )
                    return;
                shot.Origin = System;
                shot.SetTarget( target );
                shot.PlayJustFiredSound();
            }
        }

        private static GameEntity_Squad ChooseTarget( EntitySystem System )
        {
            GameEntity_Squad parent = System.ParentEntity;
            EntityOrder order = parent.Orders.QueuedOrders.Count > 0 ? parent.Orders.QueuedOrders[0] : null;
            if ( order != null && order.TypeData.Type == EntityOrderType.Attack && GetCanFireAt( System, order.RelatedSquad.GetSquad() ) )
                return order.RelatedSquad.GetSquad();
            for ( int i = 0; i < System.targetPriorityList.Count; i++ )
            {
                GameEntity_Squad target = System.targetPriorityList[i].GetSquad();
                if ( GetCanFireAt( System, target ) )
                    return target;
            }
            return null;
        }

        private static bool GetCanFireAt( EntitySystem System, GameEntity_Squad Target )
        {
            return Target != null && Target.GetCurrentHullPoints() > 0 && System.ParentEntity.PlanetFaction.GetDoesTargetPassBasicEligibilityTests( Target, true )
                && System.GetCanHitAssumingItIsEnemy( Target, true ) && System.GetIsTargetInRange( Target, RangeCheckType.ForActualFiring );
        }

        /// <summary>
        /// A system that fires only on death hits, as it dies, every target it had planned that is
        /// in its range.
        /// </summary>
        public override void DoSystemOnDeathEffect( ZenmevelSimContext Context, EntitySystem System )
        {
            if ( System.TypeData.Category != EntitySystemCategory.Weapon || !System.TypeData.OnlyFiresOnDeath )
                return;
            for ( int i = 0; i < System.targetPriorityList.Count; i++ )
            {
                GameEntity_Squad target = System.targetPriorityList[i].GetSquad();
                if ( GetCanFireAt( System, target ) )
                    this.DoShotHitLogic( null, System, target, Context );
            }
        }

        /// <summary>
        /// Ships that reached a wormhole this frame come out of the linked planet's wormhole back to
        /// the planet they left, or at its centre if it has none. Their wormhole order is then done.
        /// </summary>
        public override void DoWormholeTraversalLogic( ZenmevelSimContext Context )
        {
            List<Planet> planets = World_AIW2.Instance.Galaxies[0].Planets;
            for ( int p = 0; p < planets.Count; p++ )
            {
                Planet planet = planets[p];
                for ( int i = 0; i < planet.ShipsReadyForWormholeTraversalAtEndOfThisFrame.Count; i++ )
                {
                    GameEntity_Squad squad = planet.ShipsReadyForWormholeTraversalAtEndOfThisFrame[i];
                    EntityOrder order = squad.RemoveInvalidatedOrdersAndReturnFirstValid_IncludingDecollision();
                    if ( squad.Planet != planet || order == null || order.TypeData.Type != EntityOrderType.Wormhole )
                        continue;
                    Planet destination = order.GetWormholeToOtherPlanet( squad ).GetLinkedPlanet();
                    GameEntity_Other wayBack = destination.GetWormholeTo( planet );
                    squad.AddToNewPlanet( destination );
                    squad.SetWorldLocation( wayBack != null ? wayBack.WorldLocation : Engine_AIW2.Instance.CombatCenter );
                }
                planet.ShipsReadyForWormholeTraversalAtEndOfThisFrame.Clear();
            }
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

        /// <summary>
        /// The weapon's attack power against the target (its outgoing and the target's incoming
        /// damage modifiers included), times the attacker's planet attack multiplier and the share
        /// given, goes first into the target's shields and then into its hull, each through the
        /// modifiers that apply to it alone. A hit also costs a cloaked target cloaking, and adds
        /// engine stun and reload slowing. A target brought to zero hull dies here. Returns whether
        /// any damage was done.
        /// </summary>
        public override bool DoShotHitLogic( GameEntity_Shot ShotOrNull, EntitySystem OriginSystemForShot, GameEntity_Squad Target, bool HonorFiniteHitCountAOE, FInt PercentOfTotalAttackPowerForThisHit, out FInt PercentOfTotalAttackPowerUsedForThisHit, ZenmevelSimContext Context )
        {
            PercentOfTotalAttackPowerUsedForThisHit = FInt.Zero;
            GameEntity_Squad attacker = OriginSystemForShot.ParentEntity;
            if ( Target == null || Target.HasBeenRemovedFromSim || Target.GetCurrentHullPoints() <= 0
                || Target.GetDamageForbiddenToThisTargetByTargetingRules( attacker.PlanetFaction, true ) )
                return false;
            int damage = ( OriginSystemForShot.GetAttackPowerAgainst( Target, null, false ) * attacker.PlanetFaction.CurrentAttackMultiplier * PercentOfTotalAttackPowerForThisHit ).IntValue;
            if ( damage <= 0 )
                return false;
            PercentOfTotalAttackPowerUsedForThisHit = PercentOfTotalAttackPowerForThisHit;

            int remaining = damage;
            int shields = Target.GetCurrentShieldPoints();
            if ( shields > 0 )
            {
                int toShields = ApplyModifiers( OriginSystemForShot.TypeData.OutgoingDamageModifiers_PersonalShieldsAndAllShields,
                    Target.TypeData.IncomingDamageModifiers_PersonalShieldsAndAllShields, attacker, Target, remaining );
                if ( toShields <= shields )
                {
                    Target.ShieldPointsLost += toShields;
                    remaining = 0;
                }
                else
                {
                    // What the shields could not take goes on to the hull, in unmodified damage.
                    Target.ShieldPointsLost += shields;
                    remaining = remaining * ( toShields - shields ) / toShields;
                }
            }
            if ( remaining > 0 )
                Target.HullPointsLost += System.Math.Min( Target.GetCurrentHullPoints(), ApplyModifiers( OriginSystemForShot.TypeData.OutgoingDamageModifiers_HullOnly,
                    Target.TypeData.IncomingDamageModifiers_HullOnly, attacker, Target, remaining ) );
            if ( Target.GetCurrentCloakingPoints() > 0 )
                Target.FramePlan_CloakingPointDelta -= damage;
            Target.CurrentEngineStunSeconds += OriginSystemForShot.GetEngineStunAgainst( Target );
            Target.CurrentWeaponAddedReloadSeconds += OriginSystemForShot.GetWeaponReloadSlowingSecondsAgainst( Target );
            OriginSystemForShot.LastGameSecondMyShotHit = World_AIW2.Instance.GameSecond;
            OriginSystemForShot.LastTotalDamageMyShotDidCaused = damage;
            World_AIW2.Instance.TotalShotsHit++;

            if ( Target.GetCurrentHullPoints() <= 0 )
                DoDeathLogic( Target, OriginSystemForShot, Context );
            return true;
        }

        private static int ApplyModifiers( List<DamageModifier> Outgoing, List<DamageModifier> Incoming, GameEntity_Squad Attacker, GameEntity_Squad Target, int Damage )
        {
            for ( int i = 0; i < Outgoing.Count; i++ )
                Damage = Outgoing[i].ApplyIfMeetCriterias( Attacker, Target, Damage );
            for ( int i = 0; i < Incoming.Count; i++ )
                Damage = Incoming[i].ApplyIfMeetCriterias( Target, Attacker, Damage );
            return Damage;
        }

        /// <summary>
        /// The owner's faction hears of its unit's first death and of every death, every faction
        /// hears of it from the central loop, and the unit's on-death systems fire. The combat step
        /// then takes the dead unit out of the sim (a crippled fleet leader stays).
        /// </summary>
        private void DoDeathLogic( GameEntity_Squad Target, EntitySystem FiringSystem, ZenmevelSimContext Context )
        {
            Faction owner = Target.PlanetFaction.Faction;
            if ( !Target.HasAlreadyDoneOnFirstDeath )
            {
                Target.HasAlreadyDoneOnFirstDeath = true;
                owner.Implementation.DoOnFirstDeathLogic( Target, FiringSystem, Context );
            }
            owner.Implementation.DoOnAnyDeathLogic( Target, FiringSystem, Context );
            int debugStage = 0;
            List<Faction> factions = World_AIW2.Instance.Factions;
            for ( int i = 0; i < factions.Count; i++ )
                factions[i].Implementation.DoOnAnyDeathLogic_FromCentralLoop_NotJustMyOwnShips( ref debugStage, Target, FiringSystem,
                    FiringSystem.ParentEntity.PlanetFaction.Faction, owner, Target.ExtraStackedSquadsInThis, Context );
            for ( int i = 0; i < Target.Systems.Count; i++ )
                this.DoSystemOnDeathEffect( Context, Target.Systems[i] );
            World_AIW2.Instance.TotalShipsKilled++;
        }

        /// <summary>
        /// A shot with an area of effect detonates where it ends (a hit at once, at its target): it
        /// hits every unit in the area that the weapon may hit, up to the weapon's most targets,
        /// each in full or with an equal share when the weapon spreads its damage.
        /// </summary>
        public override bool CheckForShotAOEDetonation( GameEntity_Shot ShotOrNull, GameEntity_Squad TargetOrNull, EntitySystem OriginSystemForShot, ZenmevelSimContext Context )
        {
            if ( OriginSystemForShot == null || OriginSystemForShot.DataForMark.ShotAreaOfEffect <= 0 || ( ShotOrNull == null && TargetOrNull == null ) )
                return false;
            ZenmevelPoint center = ShotOrNull != null ? ShotOrNull.WorldLocation : TargetOrNull.WorldLocation;
            Planet planet = ShotOrNull != null ? ShotOrNull.Planet : TargetOrNull.Planet;
            int maxTargets = OriginSystemForShot.TypeData.MaximumNumberOfTargetsHitPerShot;
            List<GameEntity_Squad> targets = Context.WorkingAOETargetsToHitList;
            targets.Clear();
            for ( int f = 0; f < planet.Factions.Count; f++ )
            {
                planet.Factions[f].Entities.DoForEntities( delegate ( GameEntity_Squad squad )
                {
                    if ( maxTargets > 0 && targets.Count >= maxTargets )
                        return DelReturn.Break;
                    if ( squad.GetIsWithinRangeOf_VeryBasicCheckOnly( center, OriginSystemForShot.DataForMark.ShotAreaOfEffect )
                        && OriginSystemForShot.GetCanHitByDesireOrNot_AndIAlreadyKnowIAmAWeapon( squad ) )
                        targets.Add( squad );
                    return DelReturn.Continue;
                } );
            }
            FInt share = OriginSystemForShot.TypeData.AOESpreadsDamageAmongAvailableTargets && targets.Count > 0 ? FInt.One / targets.Count : FInt.One;
            FInt used;
            for ( int i = 0; i < targets.Count; i++ )
                this.DoShotHitLogic( ShotOrNull, OriginSystemForShot, targets[i], false, share, out used, Context );
            return targets.Count > 0;
        }
    }
}
