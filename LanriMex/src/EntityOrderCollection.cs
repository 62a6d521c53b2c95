/*
 * Holds one squad's queue of orders together with its current behavior and the faction index tied
 * to that behavior. Orders enter through QueueOrder or InsertOrderAtStart, which run each order's
 * add calculations. They leave through ClearOrders, which runs the remove calculations and returns
 * each order to its pool. SerializeTo and DeserializeFrom write and read the behavior, faction
 * index, order count and orders in a fixed sequence, and DoPostDeserializationLogic must then run
 * each loaded order's setup against the owning squad. CopyTo replaces another collection's
 * contents with copies of this one's copyable orders.
 */
using IxsaTia;
using System;

namespace LanriMex
{
    public class EntityOrderCollection
    {
        /// <summary>
        /// Owning squad, fixed at construction. ClearOrders, DoPostDeserializationLogic and
        /// CalculateStrengthCountingData act against it.
        /// </summary>
        private readonly GameEntity_Squad ForEntity;
        private EntityBehaviorType behavior;
        public EntityBehaviorType Behavior { get { return this.behavior; } }
        /// <summary>
        /// -1 is the value set alongside None when the behavior is cleared.
        /// </summary>
        public int BehaviorRelatedFactionIndex = -1;

        /// <summary>
        /// Order position matters. Index 0 is flagged separately by DoPostDeserializationLogic and
        /// CalculateStrengthCountingData, and InsertOrderAtStart places orders there.
        /// </summary>
        public readonly System.Collections.Generic.List<EntityOrder> QueuedOrders = new System.Collections.Generic.List<EntityOrder>();


        public EntityOrderCollection( GameEntity_Squad ParentEntity )
        {
            this.ForEntity = ParentEntity;
        }

        public bool GetHasAnyDecollisionMoveOrders()
        {
            for (int i = 0; i < this.QueuedOrders.Count; i++)
            {
                EntityOrder order = this.QueuedOrders[i];
                if (order.TypeData.Type == EntityOrderType.Move_Decollision)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Looks only at index 0; an empty queue gives false.
        /// </summary>
        public bool GetHasDecollisionMoveOrderAsFirst()
        {
            if (this.QueuedOrders.Count <= 0)
                return false;
            EntityOrder order = this.QueuedOrders[0];
            if (order.TypeData.Type == EntityOrderType.Move_Decollision)
                return true;
            return false;
        }

        /// <summary>
        /// Checks indexes 0 through OrderIndex-1. OrderIndex 2 looks at the first two orders, and
        /// OrderIndex 0 or less always gives false. An OrderIndex past the end scans the whole
        /// queue.
        /// </summary>
        public bool GetHasWormholeOrderPriorTo( int OrderIndex )
        {
            for (int i = 0; i < this.QueuedOrders.Count && i < OrderIndex; i++)
            {
                EntityOrder order = this.QueuedOrders[i];
                if (order.TypeData.Type == EntityOrderType.Wormhole)
                    return true;
            }
            return false;
        }

        public void SetBehavior( EntityBehaviorType value, int RelatedFactionIndex )
        {
            this.behavior = value;
            this.BehaviorRelatedFactionIndex = RelatedFactionIndex;
        }

        /// <summary>
        /// The layout is behavior as int, faction index, order count, then each order.
        /// DeserializeFrom reads the same sequence, so the two must change together.
        /// </summary>
        public void SerializeTo( ZenmevelSerializationBuffer Buffer )
        {
            Buffer.AddItem( (int)this.Behavior );
            Buffer.AddItem( this.BehaviorRelatedFactionIndex );
            Buffer.AddItem( this.QueuedOrders.Count );
            for (int i = 0; i < this.QueuedOrders.Count; i++)
                this.QueuedOrders[i].SerializeTo( Buffer );
        }

        public static EntityOrderCollection DeserializeFrom( GameEntity_Squad ParentEntity, ZenmevelDeserializationBuffer Buffer )
        {
            EntityOrderCollection toReturn = new EntityOrderCollection( ParentEntity );
            toReturn.behavior = (EntityBehaviorType)Buffer.ReadInt32();
            toReturn.BehaviorRelatedFactionIndex = Buffer.ReadInt32();

            // Orders that come back null are dropped, so the loaded queue can be shorter than
            // count and later orders move up.
            int count = Buffer.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                EntityOrder order = EntityOrder.DeserializeFrom( ParentEntity, Buffer );
                if (order != null)
                    toReturn.QueuedOrders.Add( order );
            }

            return toReturn;
        }

        /// <summary>
        /// Runs after deserialization. The first order still in the queue gets the first-order
        /// flag; if nulls were dropped, that may not be the first order that was saved.
        /// </summary>
        public void DoPostDeserializationLogic()
        {
            for (int i = 0; i < this.QueuedOrders.Count; i++)
                this.QueuedOrders[i].DoOnDeserializeCalculations( this.ForEntity, i == 0 );
        }

        public void CalculateStrengthCountingData()
        {
            for (int i = 0; i < QueuedOrders.Count; i++)
                this.QueuedOrders[i].CalculateStrengthCountingData( ForEntity, i == 0, false, true );
        }

        /// <summary>
        /// Uses the ForEntity argument for the add calculations, not the owning squad stored in the
        /// field. Null orders are ignored.
        /// </summary>
        public void QueueOrder( GameEntity_Squad ForEntity, EntityOrder order )
        {
            if (order == null) return;

            this.QueuedOrders.Add( order );
            order.DoOnAddCalculations( ForEntity );
        }
        /// <summary>
        /// Puts the order at the head of the queue, ahead of whatever was at index 0, then runs the
        /// same add calculations as QueueOrder.
        /// </summary>
        public void InsertOrderAtStart( GameEntity_Squad ForEntity, EntityOrder order )
        {
            if (order == null) return;

            if (this.QueuedOrders.Count == 0)
                this.QueuedOrders.Add( order );
            else
                this.QueuedOrders.Insert( 0, order );
            order.DoOnAddCalculations( ForEntity );
        }


        /// <summary>
        /// Works in three steps: reset the parent's decollision target if asked, remove orders
        /// according to the mode and source, then decide whether to reset the behavior.
        /// </summary>
        public void ClearOrders( ClearBehavior ClearType, ClearDecollisionOnParent DecollisionClear, ClearSource CSource )
        {
            // All three decollision modes reset the parent's DecollisionMoveTarget. The
            // decollision orders themselves are removed only by the loop below, which for YesClear
            // and YesClear_AndAlsoClearDecollisionMoveOrders is left to CSource.
            switch (DecollisionClear)
            {
                case ClearDecollisionOnParent.YesClear:
                case ClearDecollisionOnParent.YesClear_AndAlsoClearDecollisionMoveOrders:
                case ClearDecollisionOnParent.OnlyClearDecollisionOrdersAndNothingElse:
                        if (this.ForEntity != null)
                            this.ForEntity.DecollisionMoveTarget = ZenmevelPoint.ZeroZeroPoint;
                        break;
            }


            bool removedHumanOrders = false;

            // Walks backwards so RemoveAt only shifts entries already visited. Each removed order
            // runs its remove calculations before going back to the pool.
            for (int i = this.QueuedOrders.Count - 1; i >= 0; i--)
            {
                EntityOrder order = this.QueuedOrders[i];
                switch (DecollisionClear)
                {
                    // In this mode, decollision orders are removed here and skip the source
                    // switch. Other orders are kept and skip the CSource switch below as well.
                    case ClearDecollisionOnParent.OnlyClearDecollisionOrdersAndNothingElse:
                        if (order.TypeData.Type == EntityOrderType.Move_Decollision)
                        {
                            order.DoOnRemoveCalculations();
                            order.ReturnToPool( this.ForEntity );
                            this.QueuedOrders.RemoveAt( i );
                            continue;
                        }
                        continue;
                }
                // DoNotClearAnything keeps every order. The two human-preserving sources remove
                // only orders not from the human player. Any other source removes every order.
                switch (CSource)
                {
                    case ClearSource.DoNotClearAnything:
                        break;
                    case ClearSource.DoNotClearHumanOrders_AndDoNotClearBehaviorsIfHumanOrdersPresent:
                    case ClearSource.DoNotClearAnythingExceptDecollision:
                        if (order.Source == OrderSource.HumanPlayer)
                        {
                            // Set when a human order is found and kept; it decides below whether
                            // the behavior is left alone.
                            removedHumanOrders = true;
                            break;
                        }
                        order.DoOnRemoveCalculations();
                        order.ReturnToPool( this.ForEntity );
                        this.QueuedOrders.RemoveAt( i );
                        break;
                    default:
                        order.DoOnRemoveCalculations();
                        order.ReturnToPool( this.ForEntity );
                        this.QueuedOrders.RemoveAt( i );
                        break;
                }
            }
            // Decollision-only clearing never touches the behavior.
            switch (DecollisionClear)
            {
                case ClearDecollisionOnParent.OnlyClearDecollisionOrdersAndNothingElse:
                    return;
            }
            
            // && binds tighter than ||, so the human-preserving source returns only if a human
            // order was kept. DoNotClearAnythingExceptDecollision always returns here.
            if (CSource == ClearSource.DoNotClearHumanOrders_AndDoNotClearBehaviorsIfHumanOrdersPresent && removedHumanOrders || CSource == ClearSource.DoNotClearAnythingExceptDecollision)
                return;//do not clear behavior if we are clearing only human orders

            // Only AnythingIncludingAttackerMode resets the behavior to None with faction index
            // -1; DoNotClearBehaviors and any other value leave it as is. Because of this, a
            // DoNotClearAnything call can still reset the behavior.
            switch (ClearType)
            {
                case ClearBehavior.AnythingIncludingAttackerMode:
                    this.SetBehavior( EntityBehaviorType.None, -1 );
                    break;
                case ClearBehavior.DoNotClearBehaviors:
                    return;
            }
        }

        /// <summary>
        /// Fully clears Other, then gives it this collection's behavior, if any, and copies of the
        /// orders that allow copying, rebuilt for ToEntity. A None behavior leaves Other at the
        /// None set by the clear. The flags then copy per-unit settings from FromEntity and are
        /// skipped when FromEntity is null.
        /// </summary>
        public void CopyTo( GameEntity_Squad FromEntity, GameEntity_Squad ToEntity, EntityOrderCollection Other, bool CopyStopToShootAndPursuitModeAndSpeedGroup, bool CopyHoldFireMode, bool CopyPreferredTargetType )
        {
            Other.ClearOrders( ClearBehavior.AnythingIncludingAttackerMode, ClearDecollisionOnParent.YesClear_AndAlsoClearDecollisionMoveOrders, ClearSource.YesClearAnyOrders_IncludingFromHumans );
            if (this.Behavior != EntityBehaviorType.None)
            {
                Other.behavior = this.Behavior;
                Other.BehaviorRelatedFactionIndex = this.BehaviorRelatedFactionIndex;
            }
            for ( int i = 0; i < this.QueuedOrders.Count; i++ )
            {
                EntityOrder order = this.QueuedOrders[i];
                if (!order.GetShouldCopyToUnitsProducedByMe())
                    continue;
                // Copies that return null are not queued, so Other may hold fewer orders than were
                // eligible.
                EntityOrder toInsert = order.GetCopy_OrNullIfInvalid(ToEntity);
                if (toInsert != null)
                    Other.QueueOrder( ToEntity, toInsert );
            }
            if (CopyStopToShootAndPursuitModeAndSpeedGroup && FromEntity != null)
            {
                ToEntity.StopToShootAnySeenTargets = FromEntity.StopToShootAnySeenTargets;
                // Joins ToEntity to FromEntity's group speed only when FromEntity has one and
                // ToEntity is not already in that same group.
                if (FromEntity.GroupMoveSpeed != null && ToEntity.GroupMoveSpeed != FromEntity.GroupMoveSpeed)
                    FromEntity.GroupMoveSpeed.AddEntity( ToEntity, true );
            }
            if (CopyHoldFireMode && FromEntity != null)
            {
                ToEntity.IsInHoldFireMode = FromEntity.IsInHoldFireMode;
            }
            if (CopyPreferredTargetType && FromEntity != null)
            {
                ToEntity.PreferredEntityTypeDataForTargeting = FromEntity.PreferredEntityTypeDataForTargeting;
            }
        }

        /// <summary>
        /// Leaves the queue empty, the decollision target reset, the behavior None and the faction
        /// index -1.
        /// </summary>
        public void ClearForParentReturningToPool()
        {
            this.ClearOrders( ClearBehavior.AnythingIncludingAttackerMode, ClearDecollisionOnParent.YesClear_AndAlsoClearDecollisionMoveOrders, ClearSource.YesClearAnyOrders_IncludingFromHumans );
            this.behavior = EntityBehaviorType.None;
            this.BehaviorRelatedFactionIndex = -1;
        }
    }
}
