/*
 * Keeps a snapshot of one squad's state for long-range planning. Update copies position, damage,
 * behaviour, guard target, planet indices, strength and cost from the squad. It then scans the
 * squad's effective queued orders to find the next wormhole hop, the final wormhole destination
 * and the point it is moving to. Each Update overwrites every field, so the snapshot reflects only
 * the latest call.
 */
using System;
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    public class LongRangePlanningData_GameEntity_Squad
    {
        public PlanetFaction PlanetFaction;
        public ZenmevelPoint WorldLocation, DestinationPoint;
        public int HullPointsLost, ShieldPointsLost;
        public EntityBehaviorType Behavior;
        public SquadWrapper Guarding;
        public int NextHopPlanetIndex;
        public bool NextHopHasARefuseToWaitOrder;
        public int FinalDestinationPlanetIndex;
        public int CurrentPlanetIndex;
        public int WaitingAgainstPlanetIndex;
        public int StrengthOfContents;
        public int CostForAIToPurchaseOfContents;
        public int StartedWaitingAtGameSecond;
        public int BehaviorRelatedFactionIndex;

        public void Update( GameEntity_Squad Entity )
        {
            PlanetFaction = Entity.PlanetFaction;
            WorldLocation = Entity.WorldLocation;
            HullPointsLost = Entity.HullPointsLost;
            ShieldPointsLost = Entity.ShieldPointsLost;
            EntityOrderCollection effectiveOrders = Entity.GetEffectiveOrders();
            Behavior = effectiveOrders.Behavior;
            Guarding = Entity.Guarding;
            // Reads Entity.Planet directly, so the squad must be on a planet when Update is
            // called.
            CurrentPlanetIndex = Entity.Planet.PlanetIndex;
            WaitingAgainstPlanetIndex = Entity.WaitingAgainstPlanetIndex;
            StrengthOfContents = Entity.GetStrengthOfContentsIfAny();
            CostForAIToPurchaseOfContents = Entity.GetCostForAIToPurchaseOfContentsIfAny();
            StartedWaitingAtGameSecond = Entity.StartedWaitingAtGameSecond;
            BehaviorRelatedFactionIndex = Entity.Orders.BehaviorRelatedFactionIndex;
            
            // These are reset before the order scan so that values from an earlier Update cannot
            // survive. -1 means no wormhole order is queued, and with no move order the
            // destination is the current location.
            NextHopPlanetIndex = -1;
            NextHopHasARefuseToWaitOrder = false;
            FinalDestinationPlanetIndex = -1;
            DestinationPoint = WorldLocation;
            List<EntityOrder> queuedOrders = effectiveOrders.QueuedOrders;
            int count = queuedOrders.Count;
            // The first wormhole order sets the next hop and its refuse-to-wait flag. Every
            // wormhole order overwrites the final destination, and the last move order sets the
            // destination point. For example, the queue Wormhole to 5, Move to p, Wormhole to 9
            // gives next hop 5, final destination 9 and destination p.
            for ( int i = 0; i < count; i++ )
            {
                EntityOrder order = queuedOrders[i];
                switch ( order.TypeData.Type )
                {
                    case EntityOrderType.Wormhole:
                        if ( NextHopPlanetIndex == -1 )
                        {
                            NextHopPlanetIndex = order.RelatedPlanetIndex;
                            NextHopHasARefuseToWaitOrder = order.RefuseToWait;
                        }
                        FinalDestinationPlanetIndex = order.RelatedPlanetIndex;
                        break;
                    case EntityOrderType.Move_Normal:
                    case EntityOrderType.Move_Decollision:
                        DestinationPoint = order.RelatedPoint;
                        break;
                }
            }
        }
    }
}
