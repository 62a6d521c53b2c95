/*
 * Represents one command queued on a squad: a normal move, a decollision move, an attack, wormhole
 * travel, an assist, or boarding a transport. Instances are never built directly. They come from
 * one shared static time-based pool through the Create_ factories, DeserializeFrom or
 * GetCopy_OrNullIfInvalid, each of which claims the object for a squad before InitializeOrder
 * fills it, and ReturnToPool clears the fields and releases the claim. While an order is held,
 * GetIsValid is checked with its index in an EntityOrderCollection, and
 * CalculateStrengthCountingData adds weapon power to the damage totals of the squads being
 * attacked. SerializeTo and DeserializeFrom must keep the same field order.
 */
using System;
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// Pooled order object; the order data is in public fields read directly by callers, while the
    /// owning squad and the cached wormhole are private so only the pool and copy methods change
    /// them.
    /// </summary>
    public class EntityOrder : ITimeBasedPoolable<EntityOrder>
    {
        /// <summary>
        /// Resolved from the EntityOrderType through GetData in InitializeOrder; its Type drives
        /// every switch in this class.
        /// </summary>
        public EntityOrderTypeData TypeData;
        public int EntityWithOrder;
        /// <summary>
        /// Destination for the two move types; other types pass ZeroZeroPoint, and for moves that
        /// point is treated as invalid everywhere.
        /// </summary>
        public ZenmevelPoint RelatedPoint;
        /// <summary>
        /// Target entity id wrapped for lazy lookup; factories pass -1 for moves and wormholes, and
        /// GetSquad can return null once the target is gone.
        /// </summary>
        public LazyLoadSquadWrapper RelatedSquad;
        /// <summary>
        /// -1 means no planet; decollision moves use it as the planet the move belongs to, and
        /// wormhole orders as the destination.
        /// </summary>
        public int RelatedPlanetIndex = -1;
        public bool ShouldOverrideBehavior = false;//this is the sort of thing applicable only in player vs enemy cases - whether the move was happening after a left-click or a right-click
        /// <summary>
        /// Only Create_Wormhole, deserialization and copying can set this to true;
        /// WriteDescriptionTo shows it for wormhole orders.
        /// </summary>
        public bool RefuseToWait = false;
        /// <summary>
        /// Set once in CreateNewForPool and not reset by ReturnToPool, so it identifies the pooled
        /// object across reuses rather than a single order.
        /// </summary>
        public int OrderId = -1;
        /// <summary>
        /// For Assist and GetIntoTransport, Source also decides ShouldOverrideBehavior.
        /// </summary>
        public OrderSource Source;

        /// <summary>
        /// Cache for GetWormholeToOtherPlanet; cleared on return to the pool and carried over by
        /// GetCopy_OrNullIfInvalid.
        /// </summary>
        private GameEntity_Other wormholeToOtherPlanet;

        /// <summary>
        /// Squad that currently holds this pooled object; null means released, and GetIsValid,
        /// GetCopy_OrNullIfInvalid and ReturnToPool all treat null that way.
        /// </summary>
        private GameEntity_Squad ClaimedByEntity_Internal = null;


        /// <summary>
        /// Private so that orders can only be obtained through the pool-backed factories.
        /// </summary>
        private EntityOrder() { }

        /// <summary>
        /// Static, so every squad draws from and returns to the same pool; ProcessSecond and the
        /// two counters forward to it.
        /// </summary>
        private static readonly TimeBasedPool<EntityOrder> Pool = new TimeBasedPool<EntityOrder>(1, 10000, new EntityOrder());

        public delegate DelReturn ProcessorDelegate(EntityOrder Item);

        /// <summary>
        /// Must run after GetFromPoolOrCreate has claimed the object. It overwrites every order
        /// field except OrderId and builds a fresh RelatedSquad wrapper from the id. A move aimed
        /// at ZeroZeroPoint is only logged here; the order is still built, and GetIsValid later
        /// rejects it.
        /// </summary>
        private void InitializeOrder(EntityOrderType Type, ZenmevelPoint RelatedPoint, int RelatedEntityID, int RelatedPlanetIndex, bool shouldOverrideBehavior, bool RefuseToWait, OrderSource Source)
        {
            this.TypeData = Type.GetData();
            this.RelatedPoint = RelatedPoint;
            this.RelatedSquad = LazyLoadSquadWrapper.Create(RelatedEntityID);
            this.RelatedPlanetIndex = RelatedPlanetIndex;
            this.ShouldOverrideBehavior = shouldOverrideBehavior;
            this.RefuseToWait = RefuseToWait;
            this.Source = Source;

            switch (this.TypeData.Type)
            {
                case EntityOrderType.Move_Normal:
                case EntityOrderType.Move_Decollision:
                    if (this.RelatedPoint == ZenmevelPoint.ZeroZeroPoint)
                        ZenmevelDebugging.ZenmevelDebugLog("Hey!  Move order to ZeroZero!  That's a BUG!");
                    break;
            }
        }

        /// <summary>
        /// Normal move: no target entity or planet (both -1), and waiting is not refused.
        /// </summary>
        public static EntityOrder Create_Move_Normal(GameEntity_Squad ForSquad, ZenmevelPoint RelatedPoint, bool shouldOverrideBehavior, OrderSource Source)
        {
            EntityOrder r = GetFromPoolOrCreate(ForSquad);
            r.InitializeOrder(EntityOrderType.Move_Normal, RelatedPoint, -1, -1, shouldOverrideBehavior, false, Source);
            return r;
        }
        /// <summary>
        /// Keeps the planet index so GetIsValid can drop the order once the squad is on a different
        /// planet.
        /// </summary>
        public static EntityOrder Create_Move_Decollision(GameEntity_Squad ForSquad, ZenmevelPoint RelatedPoint, int RelatedPlanetIndex, bool shouldOverrideBehavior, OrderSource Source)
        {
            EntityOrder r = GetFromPoolOrCreate(ForSquad);
            r.InitializeOrder(EntityOrderType.Move_Decollision, RelatedPoint, -1, RelatedPlanetIndex, shouldOverrideBehavior, false, Source);
            return r;
        }
        /// <summary>
        /// Attack orders locate their target only by entity id; the point is left at ZeroZeroPoint.
        /// </summary>
        public static EntityOrder Create_Attack(GameEntity_Squad ForSquad, int RelatedEntityID, bool shouldOverrideBehavior, OrderSource Source)
        {
            EntityOrder r = GetFromPoolOrCreate(ForSquad);
            r.InitializeOrder(EntityOrderType.Attack, ZenmevelPoint.ZeroZeroPoint, RelatedEntityID, -1, shouldOverrideBehavior, false, Source);
            return r;
        }
        /// <summary>
        /// The only factory that passes RefuseToWait through; the target is a destination planet
        /// index.
        /// </summary>
        public static EntityOrder Create_Wormhole(GameEntity_Squad ForSquad, int RelatedPlanetIndex, bool shouldOverrideBehavior, bool RefuseToWait, OrderSource Source)
        {
            EntityOrder r = GetFromPoolOrCreate(ForSquad);
            r.InitializeOrder(EntityOrderType.Wormhole, ZenmevelPoint.ZeroZeroPoint, -1, RelatedPlanetIndex, shouldOverrideBehavior, RefuseToWait, Source);
            return r;
        }
        /// <summary>
        /// ShouldOverrideBehavior is derived rather than passed: true only when the source is
        /// HumanPlayer.
        /// </summary>
        public static EntityOrder Create_Assist(GameEntity_Squad ForSquad, int RelatedEntityID, OrderSource Source)
        {
            EntityOrder r = GetFromPoolOrCreate(ForSquad);
            r.InitializeOrder(EntityOrderType.Assist, ZenmevelPoint.ZeroZeroPoint, RelatedEntityID, -1, Source == OrderSource.HumanPlayer, false, Source);
            return r;
        }
        /// <summary>
        /// Same derivation of ShouldOverrideBehavior from Source as Create_Assist.
        /// </summary>
        public static EntityOrder Create_GetIntoTransport(GameEntity_Squad ForSquad, int RelatedEntityID, OrderSource Source)
        {
            EntityOrder r = GetFromPoolOrCreate(ForSquad);
            r.InitializeOrder(EntityOrderType.GetIntoTransport, ZenmevelPoint.ZeroZeroPoint, RelatedEntityID, -1, Source == OrderSource.HumanPlayer, false, Source);
            return r;
        }

        /// <summary>
        /// Writes eight values in a fixed order, with the related squad stored only as its int id.
        /// DeserializeFrom reads the same order, so a new field here needs a matching,
        /// version-gated read there.
        /// </summary>
        public void SerializeTo(ZenmevelSerializationBuffer Buffer)
        {
            Buffer.AddItem((int)this.TypeData.Type);
            Buffer.AddItem(this.RelatedPoint.X);
            Buffer.AddItem(this.RelatedPoint.Y);
            Buffer.AddItem(this.RelatedSquad.PrimaryKeyID);
            Buffer.AddItem(this.RelatedPlanetIndex);
            Buffer.AddItem(this.ShouldOverrideBehavior);
            Buffer.AddItem(this.RefuseToWait);
            Buffer.AddItem((int)Source);
        }
        /// <summary>
        /// Reads the SerializeTo layout, adjusting for older saves: a 64-bit entity id, two extra
        /// discarded values after RefuseToWait, and no stored Source, which then defaults to Other.
        /// Returns null for moves to the origin and for type None, so callers must handle a null
        /// result.
        /// </summary>
        public static EntityOrder DeserializeFrom(GameEntity_Squad ForSquad, ZenmevelDeserializationBuffer Buffer)
        {
            EntityOrderType Type = (EntityOrderType)Buffer.ReadInt32();
            ZenmevelPoint RelatedPoint = new ZenmevelPoint();
            RelatedPoint.X = Buffer.ReadInt32();
            RelatedPoint.Y = Buffer.ReadInt32();
            int RelatedEntityID;
            // Example: a save older than the checked version stores the id as Int64, which is read
            // and narrowed to int with a cast.
            if (Buffer.FromGameVersion.GetLessThan(0, 774))
                RelatedEntityID = (int)Buffer.ReadInt64();
            else
                RelatedEntityID = Buffer.ReadInt32();
            int RelatedPlanetIndex = Buffer.ReadInt32();
            bool ShouldOverrideBehavior = Buffer.ReadBool();
            bool RefuseToWait = false;
            RefuseToWait = Buffer.ReadBool();
            if(Buffer.FromGameVersion.GetLessThan(0,784))
            {
                Buffer.ReadInt32();//this was FleetID, but that was a bad idea and it was unused
                Buffer.ReadBool();//this was CurrentlyWaitingForOtherSquads, but that no longer gets serialized for the good of the game
            }
            // Used as-is when the save predates stored sources.
            OrderSource Source = OrderSource.Other;
            if (Buffer.FromGameVersion.GetGreaterThanOrEqualTo(0, 778))
                Source = (OrderSource)Buffer.ReadInt32();

            //check to catch older bad orders... 
            switch (Type)
            {
                case EntityOrderType.Move_Normal:
                case EntityOrderType.Move_Decollision:
                    if (RelatedPoint.X == 0 && RelatedPoint.Y == 0)
                        return null;
                    break;
                case EntityOrderType.None:
                    return null;//presumably this is a cruft from earlier code and a leftover probably bad point
            }
            EntityOrder r = GetFromPoolOrCreate(ForSquad);
            r.InitializeOrder(Type, RelatedPoint, RelatedEntityID, RelatedPlanetIndex, ShouldOverrideBehavior, RefuseToWait, Source);
            return r;
        }
        /// <summary>
        /// Builds a fresh, unclaimed instance whose OrderId is the pool's raw-creation count at
        /// that moment.
        /// </summary>
        public EntityOrder CreateNewForPool()
        {
            EntityOrder entity = new EntityOrder();
            entity.OrderId = NumberRawCreated;
            return entity;
        }
        /// <summary>
        /// Debug text: the point is also shown as an offset from the combat center, and the planet
        /// name and related squad are appended only when they resolve to non-null.
        /// </summary>
        public override string ToString()
        {
            Planet relatedPlanet = World_AIW2.Instance.GetPlanetByIndex(RelatedPlanetIndex);
            string toReturn = "Order "+TypeData.Type+" related point "+RelatedPoint + " ( "+(RelatedPoint - Engine_AIW2.Instance.CombatCenter)+" )   source "+this.Source;
            if (relatedPlanet != null)
                toReturn += " for planet " + relatedPlanet.Name;
            GameEntity_Squad squad = RelatedSquad.GetSquad();
            if (squad != null)
                toReturn += " relatedEntity " + squad.ToStringWithPlanetAndOwner();

            return toReturn;
        }

        /// <summary>
        /// Forwards the shared pool's per-second processing; it is static because the pool serves
        /// every order.
        /// </summary>
        public static void ProcessSecond()
        {
            Pool.ProcessSecond();
        }
        public static int NumberRawCreated
        {
            get
            {
                return Pool.NumberRawCreated;
            }
        }
        public static long NumberCreatedOrPoolRequested
        {
            get
            {
                return Pool.NumberCreatedOrPoolRequested;
            }
        }

        /// <summary>
        /// A null owner is only logged. If the pool returns an object that is still claimed, up to
        /// 100 further requests are made until an unclaimed one appears; a null from the pool
        /// returns null at once.
        /// </summary>
        private static EntityOrder GetFromPoolOrCreate(GameEntity_Squad ClaimedByEntity_Internal)
        {
            if (ClaimedByEntity_Internal == null)
                ZenmevelDebugging.ZenmevelDebugLog("Error!  ClaimedByEntity_Internal is null when calling GetFromPoolOrCreate!");

            EntityOrder r = Pool.GetFromPoolOrCreate();
            for(int i=0;i<100;i++)
            {
                if (r == null)
                    return null;
                if (r.ClaimedByEntity_Internal != null)
                {
                    r = Pool.GetFromPoolOrCreate();//there was a problem... so try again
                }
                else //we got a good value
                {
                    break;
                }
            }

            // Marks the object as in use; ReturnToPool and GetIsValid rely on this claim.
            r.ClaimedByEntity_Internal = ClaimedByEntity_Internal;
            return r;
        }

        /// <summary>
        /// Returns right away when the order is already unclaimed, so a second return does not put
        /// the same object into the pool twice. An owner mismatch is only logged; the order is
        /// still reset and released. TypeData is left as it is until the next InitializeOrder
        /// replaces it.
        /// </summary>
        public void ReturnToPool(GameEntity_Squad FromEntity_ForDebuggingOnly)
        {
            if (this.ClaimedByEntity_Internal == null)
            {
                return;
            }
            if (this.ClaimedByEntity_Internal != FromEntity_ForDebuggingOnly)
                Debug.Log("Mismatch on ClaimedByEntity_Internal when returning to the pool!  " + (ClaimedByEntity_Internal == null ? "NULL" : ClaimedByEntity_Internal.PrimaryKeyID + ":" + (ClaimedByEntity_Internal.TypeData?.DisplayName ?? "NULL")) + "  " + (FromEntity_ForDebuggingOnly == null ? "NULL" : FromEntity_ForDebuggingOnly.PrimaryKeyID + ":" + (FromEntity_ForDebuggingOnly.TypeData?.DisplayName ?? "NULL")));
            this.ClaimedByEntity_Internal = null;
            RelatedPoint = ZenmevelPoint.ZeroZeroPoint;
            // Clears the wrapper's cached squad reference; the wrapper itself is replaced on the
            // next InitializeOrder.
            RelatedSquad.SetInternalRef(null);
            RelatedPlanetIndex = -1;
            ShouldOverrideBehavior = false;
            RefuseToWait = false;
            wormholeToOtherPlanet = null;
            Source = OrderSource.Other;
            Pool.ReturnToPool(this);
        }

        /// <summary>
        /// The cached wormhole is reused only while its LinkedPlanetIndex still equals
        /// RelatedPlanetIndex. Otherwise it is looked up again from ForSquad's current planet, and
        /// the result is cached even when it is null.
        /// </summary>
        public GameEntity_Other GetWormholeToOtherPlanet(GameEntity_Squad ForSquad)
        {
            if (this.wormholeToOtherPlanet != null && this.wormholeToOtherPlanet.LinkedPlanetIndex == RelatedPlanetIndex)
                return wormholeToOtherPlanet;
            //else
            wormholeToOtherPlanet = ForSquad.Planet.GetWormholeTo(this.RelatedPlanetIndex);
            return wormholeToOtherPlanet;
        }



        /// <summary>
        /// False for a released order or a null entity. Then each type has its own checks, and any
        /// type that passes them, or has no case, ends at true. Example: a Move_Normal whose entity
        /// stands exactly on RelatedPoint returns false, so the move counts as done.
        /// </summary>
        public bool GetIsValid(GameEntity_Squad ForEntity, EntityOrderCollection Orders, int IndexOfThisOrder)
        {
            if (ClaimedByEntity_Internal == null)
                return false;

            GameEntity_Squad mainEntity = ForEntity;

            if (mainEntity == null)
                return false;

            switch (this.TypeData.Type)
            {
                case EntityOrderType.Move_Normal:
                    if (mainEntity.WorldLocation == RelatedPoint)
                        return false;

                    if (this.RelatedPoint == ZenmevelPoint.ZeroZeroPoint)//this happened enough to where it would crash, so we need to be permissive
                        return false;
                    
                    break;
                case EntityOrderType.Move_Decollision:
                    if (mainEntity.WorldLocation == RelatedPoint)
                        return false;
                    if (this.RelatedPoint == ZenmevelPoint.ZeroZeroPoint)//this happened enough to where it would crash, so we need to be permissive
                        return false;
                    // A decollision move only applies on the planet it was issued for.
                    if (this.RelatedPlanetIndex != mainEntity.Planet.PlanetIndex)
                        return false;
                    break;
                case EntityOrderType.Attack:
                    // The attack target must still exist, be on the same planet, be hostile to the
                    // attacker, and be neither remains, removed or pending removal, unclaimed,
                    // factionless, nor a natural object.
                    bool toReturn = true;
                    if (Orders.GetHasWormholeOrderPriorTo(IndexOfThisOrder))
                        return true;//if there's a wormhole order before this one, this one is most certainly going to be invalid

                    GameEntity_Squad relatedEntity = this.RelatedSquad.GetSquad();
                    if (relatedEntity == null)
                        toReturn = false;
                    else if (relatedEntity.Planet != mainEntity.Planet)
                        toReturn = false;
                    else if (!mainEntity.PlanetFaction.GetIsHostileTowards(relatedEntity.PlanetFaction))
                        toReturn = false;
                    else if (relatedEntity.SecondsSpentAsRemains > 0 
                             || relatedEntity.HasBeenRemovedFromSim 
                             || relatedEntity.ToBeRemovedAtEndOfThisFrame 
                             || relatedEntity.HasNotYetBeenFullyClaimed 
                             || relatedEntity.PlanetFaction == null 
                             || relatedEntity.PlanetFaction.Faction.Type == FactionType.NaturalObject)
                        toReturn = false;
                    return toReturn;
                    
                case EntityOrderType.Wormhole:
                    // The order is finished once the squad is already on the destination planet.
                    if (mainEntity.Planet.PlanetIndex == this.RelatedPlanetIndex)
                        return false;//already on the correct planet
                    if (GetWormholeToOtherPlanet(mainEntity) == null)
                        return false;
                    if (mainEntity.ActiveHack != null)
                        return false;//this command is paused while you're capturing that planet!
                    break;
                // The checks run in this order: target present, same planet, not hostile, still
                // live; then claim, rebuild and construction capabilities are required for those
                // target states; then the factory case; and finally repair.
                case EntityOrderType.Assist:
                    if (Orders.GetHasWormholeOrderPriorTo(IndexOfThisOrder))
                        return true;//if there's a wormhole order before this one, this one is most certainly going to be invalid
                    GameEntity_Squad assistEntity = this.RelatedSquad.GetSquad();
                    if (assistEntity == null)
                        return false;//somehow the entity this was targeting vanished

             
                    if (assistEntity.Planet != mainEntity.Planet)
                        return false;
                    if (mainEntity.PlanetFaction.GetIsHostileTowards(assistEntity.PlanetFaction))
                        return false;
                    if (assistEntity.HasBeenRemovedFromSim || assistEntity.ToBeRemovedAtEndOfThisFrame || assistEntity.PlanetFaction == null)
                        return false;
                    if (assistEntity.HasNotYetBeenFullyClaimed || assistEntity.PlanetFaction.Faction.Type == FactionType.NaturalObject)
                    {
                        if (!mainEntity.DataForMark.CanAssist_Claim)
                            return false;
                    }
                    if (assistEntity.SecondsSpentAsRemains > 0)
                    {
                        if (!mainEntity.DataForMark.CanAssist_Rebuild)
                            return false;
                    }
                    if (assistEntity.SelfBuildingMetalRemaining > FInt.Zero)
                    {
                        //we're in an under construction assist, so only valid if we can assist on constructing
                        if (!mainEntity.DataForMark.CanAssist_Construction)
                            return false;//can't assist on constructing, so stop
                    }
                    // Returns true at once when the assister can construct; otherwise evaluation
                    // continues to the repair check.
                    if (assistEntity.TypeData.SpecialType == SpecialEntityType.FactoryForPlayerMobileFleets)
                    {
                        if (mainEntity.DataForMark.CanAssist_Construction)
                            return true;//this is only legal if the order entity is able to assist on constructing
                    }
                    // Example: a repair-capable assister aimed at a target with no lost hull, no
                    // lost shield and no engine stun gets false, so the order ends.
                    if (mainEntity.DataForMark.CanAssist_Repair)
                    {
                        if (assistEntity.HullPointsLost <= 0 && assistEntity.ShieldPointsLost <= 0 && assistEntity.CurrentEngineStunSeconds <= 0)
                            return false;//the target isn't damaged, so no need to assist further, and neither does this one
                        return true;
                    }
                    return false;
                // Boarding requires a live, fully claimed, finished transport on the same planet,
                // in the same PlanetFaction and fleet, with that fleet in transport load mode.
                case EntityOrderType.GetIntoTransport:
                    GameEntity_Squad transportEntity = this.RelatedSquad.GetSquad();
                    if (transportEntity == null)
                        return false;//somehow the transport vanished

                    if (transportEntity.Planet != mainEntity.Planet)
                        return false;
                    if (mainEntity.PlanetFaction != transportEntity.PlanetFaction)
                        return false;
                    if (transportEntity.HasBeenRemovedFromSim || transportEntity.ToBeRemovedAtEndOfThisFrame || transportEntity.PlanetFaction == null)
                        return false;
                    if (transportEntity.HasNotYetBeenFullyClaimed)
                        return false;
                    if (transportEntity.SecondsSpentAsRemains > 0)
                        return false;
                    if (transportEntity.SelfBuildingMetalRemaining > FInt.Zero)
                        return false;
                    if (transportEntity.FleetMembership.Fleet.FleetID != mainEntity.FleetMembership.Fleet.FleetID)
                        return false;//must be in the same fleet
                    // Only a GetCanBeTransported result of 0 lets the order stay valid.
                    if (mainEntity.TypeData.GetCanBeTransported() != 0)
                        return false;
                    if (!transportEntity.FleetMembership.Fleet.IsFleetInTransportLoadMode)
                        return false;//fleet must be in transport load mode
                    break;
            }

            return true;
        }

        /// <summary>
        /// After loading, both the last-frame and the in-progress damage totals are rebuilt.
        /// </summary>
        public void DoOnDeserializeCalculations(GameEntity_Squad ForEntity, bool IsFirstCommand)
        {
            CalculateStrengthCountingData(ForEntity, IsFirstCommand, true, true);
        }

        /// <summary>
        /// Only an Attack order that is the squad's first command contributes. Each weapon system
        /// walks its target priority list, crediting every resolved target with its own share. The
        /// order's target then gets the weapon's whole accumulated total. With the ConcentratedFRD
        /// setting on, power counts only when the target is in firing range. The two flags choose
        /// which totals are written.
        /// </summary>
        public void CalculateStrengthCountingData( GameEntity_Squad ForEntity, bool IsFirstCommand, bool CalculateForLastFrame, bool CalculateForInProgress)
        {
            switch (this.TypeData.Type)
            {
                case EntityOrderType.Attack:
                    if (IsFirstCommand)
                    {
                        GameEntity_Squad relatedEntity = this.RelatedSquad.GetSquad();
                        if (relatedEntity == null)
                            return;
                        // weaponTotal accumulates across the targets of one weapon and is reset for
                        // each weapon. Each target is credited only its own share. Example: with two
                        // targets worth 5 and 3, the first gets 5, the second gets 3, and the
                        // related entity is then credited 8 for that weapon.
                        for (int i = 0; i < ForEntity.Systems.Count; i++)
                        {
                            int weaponTotal = 0;
                            EntitySystem system = ForEntity.Systems[i];
                            if (system.TypeData.Category != EntitySystemCategory.Weapon)
                                continue;
                            // Records whether the order's target is in this weapon's priority
                            // list, so its power is not added a second time below.
                            bool hasTouchedFirstPriorityTargetEntity = false;
                            for (int t = 0; t < system.targetPriorityList.Count; t++)
                            {
                                GameEntity_Squad target = system.targetPriorityList[t].GetSquad();
                                if (target == null)
                                    continue;//don't have this count, I guess
                                if (target == relatedEntity)
                                    hasTouchedFirstPriorityTargetEntity = true;
                                // The difference from this snapshot is this target's own share; it
                                // is 0 when the power is not positive or, with ConcentratedFRD on,
                                // when the target is out of range.
                                int totalBeforeTarget = weaponTotal;
                                int weaponPower = system.GetAttackPowerAgainst(target, null,
                                    //this did not used to be there, but should really have been since this is limited to first commands, and those only go against one target
                                    true
                                    );
                                if (AIWar2GalaxySettingTable.GetIsBoolSettingEnabledByName_DuringGame("ConcentratedFRD"))
                                {
                                    if (weaponPower > 0 && system.GetIsTargetInRange(target, RangeCheckType.ForActualFiring))
                                        weaponTotal += weaponPower;
                                }
                                else //default behavior
                                {
                                    if (weaponPower > 0)
                                        weaponTotal += weaponPower;
                                }
                                if (CalculateForLastFrame)
                                    target.CalculatedAttackerDamageTotal_LastFrame += weaponTotal - totalBeforeTarget;
                                if (CalculateForInProgress)
                                    target.CalculatedAttackerDamageTotal_InProgress += weaponTotal - totalBeforeTarget;
                            }
                            // Example: the list holds only another squad worth 5 and the order's
                            // target is worth 4. The other squad is credited 5, and the order's
                            // target is credited the total of 9.
                            if (!hasTouchedFirstPriorityTargetEntity)
                            {
                                int weaponPower = system.GetAttackPowerAgainst(relatedEntity, null,
                                    //this did not used to be there, but should really have been since this is limited to first commands, and those only go against one target
                                    true
                                    );
                                if (AIWar2GalaxySettingTable.GetIsBoolSettingEnabledByName_DuringGame("ConcentratedFRD"))
                                {
                                    if (weaponPower > 0 && system.GetIsTargetInRange(relatedEntity, RangeCheckType.ForActualFiring))
                                        weaponTotal += weaponPower;
                                }
                                else //default behavior
                                {
                                    if (weaponPower > 0)
                                        weaponTotal += weaponPower;
                                }
                            }
                            if (CalculateForLastFrame)
                                relatedEntity.CalculatedAttackerDamageTotal_LastFrame += weaponTotal;
                            if (CalculateForInProgress)
                                relatedEntity.CalculatedAttackerDamageTotal_InProgress += weaponTotal;
                        }
                    }
                    break;
            }

        }

        public void DoOnAddCalculations(GameEntity_Squad ForEntity)
        {
        }

        public void DoOnRemoveCalculations()
        {
        }

        /// <summary>
        /// Returns true for every order type.
        /// </summary>
        public bool GetShouldCopyToUnitsProducedByMe()
        {
            return true;
        }
        /// <summary>
        /// Returns null for a released order or a move to the origin. Otherwise it claims a new
        /// pooled object for ForSquad, copies every field, rebuilds RelatedSquad from the id, and
        /// carries over the cached wormhole. The copy is then returned to the pool independently of
        /// the original.
        /// </summary>
        public EntityOrder GetCopy_OrNullIfInvalid(GameEntity_Squad ForSquad)
        {
            if (this.ClaimedByEntity_Internal == null)
                return null;
            
            switch (this.TypeData.Type)
            {
                case EntityOrderType.Move_Normal:
                case EntityOrderType.Move_Decollision:
                    if (RelatedPoint.X == 0 && RelatedPoint.Y == 0)
                        return null;
                    break;
            }
            EntityOrder toReturn = GetFromPoolOrCreate(ForSquad);
            toReturn.InitializeOrder(this.TypeData.Type, this.RelatedPoint, this.RelatedSquad.PrimaryKeyID, this.RelatedPlanetIndex, this.ShouldOverrideBehavior, this.RefuseToWait, this.Source);
            toReturn.wormholeToOtherPlanet = this.wormholeToOtherPlanet;
            return toReturn;
        }

        /// <summary>
        /// Writes the type name, then type-specific detail. Planet names fall back to the text
        /// "null" when the index does not resolve, and type None writes only its name.
        /// </summary>
        public void WriteDescriptionTo(ZenmevelCharacterBuffer Buffer)
        {
            Buffer.Add(TypeData.Type.ToString());
            switch (TypeData.Type)
            {
                case EntityOrderType.Attack:
                    Buffer.Add(" ").Add(RelatedSquad.PrimaryKeyID);
                    break;
                case EntityOrderType.Move_Normal:
                    Buffer.Add(" ").Add(RelatedPoint.ToString());
                    break;
                case EntityOrderType.Move_Decollision:
                    Planet planet = World_AIW2.Instance.GetPlanetByIndex(RelatedPlanetIndex);
                    Buffer.Add(" ").Add(RelatedPoint.ToString()).Add(" on ").Add((planet != null ? planet.Name : null) ?? "null");
                    break;
                case EntityOrderType.Wormhole:
                    Planet planet2 = World_AIW2.Instance.GetPlanetByIndex(RelatedPlanetIndex);
                    Buffer.Add(" ").Add((planet2 != null ? planet2.Name : null) ?? "null");
                    Buffer.Add(" ").Add(RefuseToWait ? "Refuse-Wait" : "Allow-Wait");
                    break;
                case EntityOrderType.Assist:
                    Buffer.Add(" ").Add(RelatedSquad.PrimaryKeyID);
                    break;
                case EntityOrderType.GetIntoTransport:
                    Buffer.Add(" ").Add(RelatedSquad.PrimaryKeyID);
                    break;
            }
        }

    }
}
