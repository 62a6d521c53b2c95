/*
 * Tracks one faction's presence on one planet: the entities it owns there, its strength data for
 * each stance, its attack and speed multipliers, its AIP values and the AI ship groups it uses.
 * Instances come from a static pool through Create or DeserializeFrom and go back through
 * ReturnToPool, which resets them so a pooled object can be initialized again. AddEntity,
 * RemoveEntity and SwitchToFaction move entities while keeping this collection, the entity's
 * PlanetFaction back-reference and the owning Faction's registry in step.
 * DoPrePlanetFactionStepCleanup resets the multipliers, and DoPlanetFactionStepLogic then
 * multiplies them up from this planet faction's entities and pushes the same factors onto related
 * planet factions. SerializeTo and DeserializeFrom must keep the same field order, and
 * DoPostDeserializationLogic finishes loaded squads and trims any squad type that is over its
 * limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxsaTia;
namespace LanriMex
{
    public class PlanetFaction
    {
        //persistant data
        public readonly EntityCollection Entities = new EntityCollection();
        /// <summary>
        /// One bool per PlanetFactionBooleanFlag value, indexed by the enum; the save writes the
        /// enum count first so a load reads exactly that many flags.
        /// </summary>
        public ZenmevelEnumIndexedArray_PlanetFactionBooleanFlag<bool> BooleanFlags = new ZenmevelEnumIndexedArray_PlanetFactionBooleanFlag<bool>();
        public int TimeFactionLastInCombatOnPlanet;
        /// <summary>
        /// Set from the balance constants on first initialization, with AIPLeftFromControlling
        /// starting as the sum of the other two, and carried through saves afterwards.
        /// </summary>
        public FInt AIPLeftFromWarpGate, AIPLeftFromCommandStation, AIPLeftFromControlling;

        //rolled up persistant
        public AIShipGroup ShipGroup_GuardPosts,
            ShipGroup_BasicGuardians,
            ShipGroup_DireGuardians,
            ShipGroup_Reinforcements,
            ShipGroup_Turrets,
            ShipGroup_NonTurretDefenses,
            ShipGroup_Strikecraft;

        //memory only (not serialized)
        public static int NumberRawCreated;
        /// <summary>
        /// Counts every GetFromPoolOrCreate call, while NumberRawCreated counts only the calls that
        /// had to allocate; the difference is the number of pool reuses.
        /// </summary>
        public static long NumberCreatedOrPoolRequested;
        private static readonly Queue<PlanetFaction> Pool = new Queue<PlanetFaction>();
        /// <summary>
        /// Static holder for the planet faction whose multipliers are being rolled up, read by the
        /// anonymous delegates in DoPlanetFactionStepLogic and cleared after each pass.
        /// </summary>
        private static PlanetFaction DelegateHelper_Faction;
        /// <summary>
        /// Shared scratch list for DoPostDeserializationLogic, cleared before and after use so no
        /// squads stay referenced between loads.
        /// </summary>
        private static List<GameEntity_Squad> workingDeserSquads = new List<GameEntity_Squad>();
        /// <summary>
        /// A new PlayerPlanetaryCommand fleet for player factions and the faction's LooseFleet for
        /// every other type; saves store it by FleetID.
        /// </summary>
        public Fleet FleetUsedAtPlanet;
        /// <summary>
        /// Start at One and are reset to One before every step, so the multiplications in
        /// DoPlanetFactionStepLogic stack from a neutral value.
        /// </summary>
        public FInt CurrentAttackMultiplier = FInt.One, CurrentSpeedMultiplier = FInt.One;
        /// <summary>
        /// One strength record per FactionStance; only DataByStance is saved, and
        /// NextFrame_DataByStance gets an Overwrite from it at the start of each step.
        /// </summary>
        public readonly ZenmevelEnumIndexedArray_FactionStance<ShortRangePlanning_StrengthData_PlanetFaction_Stance>
            DataByStance = new ZenmevelEnumIndexedArray_FactionStance<ShortRangePlanning_StrengthData_PlanetFaction_Stance>(),
            NextFrame_DataByStance = new ZenmevelEnumIndexedArray_FactionStance<ShortRangePlanning_StrengthData_PlanetFaction_Stance>();

        public Faction Faction;
        public Planet Planet;


        /// <summary>
        /// Private so instances come only through the pool; the per-stance records are allocated
        /// once here and are later reset, not reallocated, when the instance is reused.
        /// </summary>
        private PlanetFaction()
        {
            for (FactionStance i = FactionStance.Self; i < FactionStance.Max; i++)
            {
                this.DataByStance[i] = new ShortRangePlanning_StrengthData_PlanetFaction_Stance();
                this.NextFrame_DataByStance[i] = new ShortRangePlanning_StrengthData_PlanetFaction_Stance();
            }
        }
        /// <summary>
        /// Before using this, make sure you populate data in it!
        /// </summary>
        /// <returns></returns>
        public static PlanetFaction GetFromPoolOrCreate()
        {
            // Counted before the pool check, so reused and newly built instances are both
            // included.
            NumberCreatedOrPoolRequested++;
            if (Pool.Count > 0)
            {
                // A pooled instance still holds whatever ReturnToPool left in it; callers must run
                // InitializePlanetFaction or overwrite the fields before use.
                PlanetFaction sys = Pool.Dequeue();
                return sys;
            }
            NumberRawCreated++;
            return new PlanetFaction();
        }
        /// <summary>
        /// Clears the runtime state and enqueues this instance for reuse; the caller must drop
        /// every reference afterwards, because a later GetFromPoolOrCreate can hand the same object
        /// to another planet.
        /// </summary>
        public void ReturnToPool()
        {
            this.AIPLeftFromCommandStation = FInt.Zero;
            this.AIPLeftFromControlling = FInt.Zero;
            this.AIPLeftFromWarpGate = FInt.Zero;
            for (PlanetFactionBooleanFlag i = PlanetFactionBooleanFlag.None; i < PlanetFactionBooleanFlag.MAX; i++) this.BooleanFlags[i] = false;
            this.CurrentAttackMultiplier = FInt.Zero;
            this.CurrentSpeedMultiplier = FInt.Zero;

            // The entity collection is emptied through its own Dismantle rather than replaced,
            // because the field is readonly.
            Entities.Dismantle(true);
            this.TimeFactionLastInCombatOnPlanet = 0;

            for (FactionStance i = FactionStance.Self; i < FactionStance.Max; i++)
            {
                // The records are reset in place, so the constructor's allocations for each stance
                // stay owned by this instance.
                this.DataByStance[i].ResetForNewCounting(false);
                this.NextFrame_DataByStance[i].ResetForNewCounting(false);
            }
            ShipGroup_GuardPosts = null;
            ShipGroup_BasicGuardians = null;
            ShipGroup_DireGuardians = null;
            ShipGroup_Reinforcements = null;
            ShipGroup_Turrets = null;
            ShipGroup_NonTurretDefenses = null;
            ShipGroup_Strikecraft = null;
            FleetUsedAtPlanet = null;

            // Faction and Planet are not cleared here; InitializePlanetFaction overwrites both on
            // the next use.
            Pool.Enqueue(this);
        }
        /// <summary>
        /// Sets the owner and planet; only the very first initialization also seeds the AIP values
        /// and picks a fleet, since a load reads those from the save instead.
        /// </summary>
        private void InitializePlanetFaction(Faction Faction, Planet Planet, bool IsVeryFirstInitialization)
        {
            this.Faction = Faction;
            this.Planet = Planet;
            if (IsVeryFirstInitialization)
            {
                this.AIPLeftFromCommandStation = (FInt)ExternalConstants.Instance.Balance_CommandStationAIP;
                this.AIPLeftFromWarpGate = (FInt)ExternalConstants.Instance.Balance_WarpGateAIP;
                // With, for example, a command station value of 10 and a warp gate value of 5,
                // AIPLeftFromControlling starts at 15.
                this.AIPLeftFromControlling = this.AIPLeftFromCommandStation + this.AIPLeftFromWarpGate;

                switch (Faction.Type)
                {
                    // Each player faction gets its own planetary command fleet for this planet;
                    // every other type shares the faction-wide LooseFleet.
                    case FactionType.Player:
                        this.FleetUsedAtPlanet = Fleet.Create(FleetCategory.PlayerPlanetaryCommand, Faction, this, null);
                        break;
                    default:
                        this.FleetUsedAtPlanet = Faction.LooseFleet;
                        break;
                }
            }
        }
        /// <summary>
        /// Builds a fresh planet faction with starting values; unlike DeserializeFrom it does not
        /// add itself to Planet.Factions, so the caller must register it.
        /// </summary>
        public static PlanetFaction Create(Faction Faction, Planet Planet)
        {
            PlanetFaction sys = GetFromPoolOrCreate();
            sys.InitializePlanetFaction(Faction, Planet, true);
            return sys;
        }
        /// <summary>
        /// The layout is multipliers, combat time, entity count and entities, flag count and flags,
        /// stance count and stance data, the three AIP values, the fleet ID, and seven ship group
        /// names; DeserializeFrom reads in that same order.
        /// </summary>
        public void SerializeTo(ZenmevelSerializationBuffer Buffer)
        {
            Buffer.AddItem(this.CurrentAttackMultiplier);
            Buffer.AddItem(this.CurrentSpeedMultiplier);
            Buffer.AddItem(this.TimeFactionLastInCombatOnPlanet);
            // The first three loops only count live entities, skipping null slots and those
            // already removed from the sim, so the count prefix matches what the write loops emit.
            int count = 0;
            int pass = 0;
            {
                int max = Entities.Entities_Other.UsedCapacity;
                GameEntity_Other entity;
                while (pass < max)
                {
                    entity = Entities.Entities_Other.Items[pass];
                    if (entity == null) { pass++; continue; }
                    if (entity.HasBeenRemovedFromSim) { pass++; continue; }
                    count++;
                    pass++;
                }
            }
            {
                int max = Entities.Entities_Shot.UsedCapacity;
                GameEntity_Shot entity;
                pass = 0;
                while (pass < max)
                {
                    entity = Entities.Entities_Shot.Items[pass];
                    if (entity == null) { pass++; continue; }
                    if (entity.HasBeenRemovedFromSim) { pass++; continue; }
                    count++;
                    pass++;
                }
            }
            {
                int max = Entities.Entities_Squad.UsedCapacity;
                GameEntity_Squad entity;
                pass = 0;
                while (pass < max)
                {
                    entity = Entities.Entities_Squad.Items[pass];
                    if (entity == null) { pass++; continue; }
                    if (entity.HasBeenRemovedFromSim) { pass++; continue; }
                    count++;
                    pass++;
                }
            }
            // The reader loops exactly this many times, so any mismatch with the entities actually
            // written would shift every later field in the buffer.
            Buffer.AddItem(count);
            int written = 0;
            {
                //entity types
                int max = Entities.Entities_Other.UsedCapacity;
                GameEntity_Other entity;
                pass = 0;
                while (pass < max)
                {
                    entity = Entities.Entities_Other.Items[pass];
                    if (entity == null) { pass++; continue; }
                    if (entity.HasBeenRemovedFromSim) { pass++; continue; }
                    entity.SerializeTo(Buffer);
                    written++;
                    pass++;
                }
            }
            {
                //squad types, before the shots: a shot finds the squad that fired it when it is read
                int max = Entities.Entities_Squad.UsedCapacity;
                GameEntity_Squad entity;
                pass = 0;
                while (pass < max)
                {
                    entity = Entities.Entities_Squad.Items[pass];
                    if (entity == null) { pass++; continue; }
                    if (entity.HasBeenRemovedFromSim) { pass++; continue; }
                    entity.SerializeTo(Buffer);
                    written++;
                    pass++;
                }
            }
            {
                //shot types
                int max = Entities.Entities_Shot.UsedCapacity;
                GameEntity_Shot entity;
                pass = 0;
                while (pass < max)
                {
                    entity = Entities.Entities_Shot.Items[pass];
                    if (entity == null) { pass++; continue; }
                    if (entity.HasBeenRemovedFromSim) { pass++; continue; }
                    entity.SerializeTo(Buffer);
                    written++;
                    pass++;
                }
            }
            // The log is only a diagnostic and the save continues, so a mismatch shows up as
            // misaligned data on load rather than as an exception here.
            if (written != count) ZenmevelDebugging.ZenmevelDebugLog("Error: faction " + this.Faction.Type + " on planet " + this.Planet.Name + " had " + count + " entities to serialize but only " + written + " were actually serialized!", Verbosity.DoNotShow);

            // The enum size is written first so the reader uses the saved count rather than the
            // current enum size.
            Buffer.AddItem((int)PlanetFactionBooleanFlag.MAX);
            for (PlanetFactionBooleanFlag i = PlanetFactionBooleanFlag.None; i < PlanetFactionBooleanFlag.MAX; i++)
                Buffer.AddItem(this.BooleanFlags[i]);
            Buffer.AddItem((int)FactionStance.Max);
            for (FactionStance i = FactionStance.Self; i < FactionStance.Max; i++)
                this.DataByStance[i].SerializeTo(Buffer);
            Buffer.AddItem(this.AIPLeftFromWarpGate);
            Buffer.AddItem(this.AIPLeftFromCommandStation);
            Buffer.AddItem(this.AIPLeftFromControlling);
            // FleetUsedAtPlanet must be non-null here, since its FleetID is read directly.
            Buffer.AddItem(this.FleetUsedAtPlanet.FleetID);
            // An unset ship group is written as an empty string, which DeserializeFrom treats as
            // leaving the field null.
            Buffer.AddItem(this.ShipGroup_GuardPosts != null ? this.ShipGroup_GuardPosts.InternalName : string.Empty);
            Buffer.AddItem(this.ShipGroup_BasicGuardians != null ? this.ShipGroup_BasicGuardians.InternalName : string.Empty);
            Buffer.AddItem(this.ShipGroup_DireGuardians != null ? this.ShipGroup_DireGuardians.InternalName : string.Empty);
            Buffer.AddItem(this.ShipGroup_Reinforcements != null ? this.ShipGroup_Reinforcements.InternalName : string.Empty);
            Buffer.AddItem(this.ShipGroup_Turrets != null ? this.ShipGroup_Turrets.InternalName : string.Empty);
            Buffer.AddItem(this.ShipGroup_NonTurretDefenses != null ? this.ShipGroup_NonTurretDefenses.InternalName : string.Empty);
            Buffer.AddItem(this.ShipGroup_Strikecraft != null ? this.ShipGroup_Strikecraft.InternalName : string.Empty);
        }
        /// <summary>
        /// Takes a pooled or new instance without first-time initialization, registers it on the
        /// planet, then reads the fields in the order SerializeTo wrote them.
        /// </summary>
        public static PlanetFaction DeserializeFrom(Faction Faction, Planet Planet, ZenmevelDeserializationBuffer Buffer)
        {
            PlanetFaction sys = PlanetFaction.GetFromPoolOrCreate();
            sys.InitializePlanetFaction(Faction, Planet, false);
            // The instance joins Planet.Factions before its entities are read, so it is already
            // listed on the planet while StartDeserializeFrom runs for each of them.
            Planet.Factions.Add(sys);
            sys.CurrentAttackMultiplier = Buffer.ReadFInt();
            sys.CurrentSpeedMultiplier = Buffer.ReadFInt();
            sys.TimeFactionLastInCombatOnPlanet = Buffer.ReadInt32();
            int count = Buffer.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                GameEntity_Base entity = GameEntity_Base.StartDeserializeFrom(Planet, sys, Buffer, "PlanetFactionDeser");
                // A null result from StartDeserializeFrom is skipped, but the loop still counts it
                // toward the saved count.
                if (entity == null) continue;
                // NaturalObject entities go to the other list and shots to the shot list; every
                // remaining category is cast to a squad.
                switch (entity.TypeData.Category)
                {
                    case GameEntityCategory.NaturalObject:
                        sys.AddEntity((GameEntity_Other)entity);
                        break;
                    case GameEntityCategory.Shot:
                        sys.AddEntity((GameEntity_Shot)entity);
                        break;
                    default:
                        sys.AddEntity((GameEntity_Squad)entity);
                        break;
                }
            }
            count = Buffer.ReadInt32();
            // Flags past the saved count keep their earlier value, which is false for a new
            // instance and for one reset by ReturnToPool.
            for (int i = 0; i < count; i++) sys.BooleanFlags[(PlanetFactionBooleanFlag)i] = Buffer.ReadBool();
            count = Buffer.ReadInt32();
            // Each stance slot is replaced with a newly read record instead of being filled in
            // place.
            for (int i = 0; i < count; i++) sys.DataByStance[(FactionStance)i] = ShortRangePlanning_StrengthData_PlanetFaction_Stance.DeserializeFrom(Buffer);
            sys.AIPLeftFromWarpGate = Buffer.ReadFInt();
            sys.AIPLeftFromCommandStation = Buffer.ReadFInt();
            sys.AIPLeftFromControlling = Buffer.ReadFInt();
            // The fleet is resolved by ID from the world, so fleets must be loaded before planet
            // factions for this lookup to find it.
            sys.FleetUsedAtPlanet = World_AIW2.Instance.GetFleetByID(Buffer.ReadInt32());
            string shipGroupName = Buffer.ReadString();

            // Each group name is looked up in AIShipGroupTable; an empty string leaves the group
            // null, matching how SerializeTo wrote it.
            if (shipGroupName != string.Empty)
                sys.ShipGroup_GuardPosts = AIShipGroupTable.Instance.GetRowByName(shipGroupName, false, null);
            shipGroupName = Buffer.ReadString();

            if (shipGroupName != string.Empty)
                sys.ShipGroup_BasicGuardians = AIShipGroupTable.Instance.GetRowByName(shipGroupName, false, null);
            shipGroupName = Buffer.ReadString();
            
            if (shipGroupName != string.Empty)
                sys.ShipGroup_DireGuardians = AIShipGroupTable.Instance.GetRowByName(shipGroupName, false, null);
            shipGroupName = Buffer.ReadString();

            if (shipGroupName != string.Empty)
                sys.ShipGroup_Reinforcements = AIShipGroupTable.Instance.GetRowByName(shipGroupName, false, null);
            shipGroupName = Buffer.ReadString();

            if (shipGroupName != string.Empty)
                sys.ShipGroup_Turrets = AIShipGroupTable.Instance.GetRowByName(shipGroupName, false, null);
            shipGroupName = Buffer.ReadString();

            if (shipGroupName != string.Empty)
                sys.ShipGroup_NonTurretDefenses = AIShipGroupTable.Instance.GetRowByName(shipGroupName, false, null);
            shipGroupName = Buffer.ReadString();

            if (shipGroupName != string.Empty)
                sys.ShipGroup_Strikecraft = AIShipGroupTable.Instance.GetRowByName(shipGroupName, false, null);
            return sys;
        }
        /// <summary>
        /// Runs each squad's own post-load logic, then enforces
        /// DestroyOnLoadIfMoreThanThisNumberOnPlanet by marking the later extra copies of a type
        /// for removal at the end of the frame.
        /// </summary>
        public void DoPostDeserializationLogic()
        {
            //clear these for no other reason than that that's a sensible thing to do
            workingDeserSquads.Clear();

            //it is important to do the destructions in here first, as other things are validly coming just from the squads loading
            this.Entities.DoForEntities(delegate (GameEntity_Squad entity)
            {
                entity.DoPostDeserializationLogic();
                // A limit of zero or less means the type has no cap.
                if (entity.TypeData.DestroyOnLoadIfMoreThanThisNumberOnPlanet > 0)
                {
                    // A squad already marked by an earlier pass is neither counted nor used to
                    // trim others.
                    if (!entity.ToBeRemovedAtEndOfThisFrame)
                    {
                        workingDeserSquads.Clear();
                        int totalCount = 0;
                        bool hasFoundEntity = false;
                        // The inner pass counts every unmarked squad of the same type, including
                        // this one, and lists only those that come after it in iteration order.
                        this.Entities.DoForEntities(delegate (GameEntity_Squad entityInner)
                        {
                            if (entityInner.TypeData == entity.TypeData)
                            {
                                if (!entityInner.ToBeRemovedAtEndOfThisFrame)
                                {
                                    totalCount++;
                                    if (entityInner == entity)
                                    {
                                        hasFoundEntity = true;
                                        return DelReturn.Continue;
                                    }
                                    if (hasFoundEntity)
                                        workingDeserSquads.Add(entityInner);
                                }
                            }
                            return DelReturn.Continue;
                        });
                        // With a limit of 2 and five unmarked squads A to E, visiting A gives a
                        // count of 5 and a list of B to E, so three are marked: B, C and D.
                        // Visiting B then counts 2 and marks nothing, so A and B stay.
                        if (totalCount > entity.TypeData.DestroyOnLoadIfMoreThanThisNumberOnPlanet)
                        {
                            int toRemove = totalCount - entity.TypeData.DestroyOnLoadIfMoreThanThisNumberOnPlanet;
                            // Squads that come before the current one are counted but never
                            // listed, so this bound stops the loop from reading past the list.
                            for (int i = 0; i < toRemove && i < workingDeserSquads.Count; i++)
                            {
                                workingDeserSquads[i].ToBeRemovedAtEndOfThisFrame = true;
                            }
                        }
                    }
                }
                return DelReturn.Continue;
            });
            //clear these for no other reason than that that's a sensible thing to do
            workingDeserSquads.Clear();
        }
        /// <summary>
        /// Adding an entity already in this collection does nothing; otherwise it is stored here,
        /// pointed back at this planet faction and registered with the owning Faction.
        /// </summary>
        public void AddEntity(GameEntity_Other Entity)
        {
            if (Entities.Contains(Entity)) return;
            Entities.AddEntity(Entity);
            Entity.PlanetFaction = this;
            Faction.AddEntity(Entity);
        }
        public void AddEntity(GameEntity_Shot Entity)
        {
            if (Entities.Contains(Entity)) return;
            Entities.AddEntity(Entity);
            Entity.PlanetFaction = this;
            Faction.AddEntity(Entity);
        }
        public void AddEntity(GameEntity_Squad Entity)
        {
            if (Entities.Contains(Entity)) return;
            Entities.AddEntity(Entity);
            Entity.PlanetFaction = this;
            Faction.AddEntity(Entity);
        }
        /// <summary>
        /// Does nothing unless the entity is in this collection; otherwise it is removed both
        /// locally and from the Faction.
        /// </summary>
        public void RemoveEntity(GameEntity_Other Entity)
        {
            if (!Entities.Contains(Entity)) return;
            InternalRemove(Entity);
            Faction.RemoveEntity(Entity);
        }
        public void RemoveEntity(GameEntity_Shot Entity)
        {
            if (!Entities.Contains(Entity)) return;
            InternalRemove(Entity);
            Faction.RemoveEntity(Entity);
        }
        public void RemoveEntity(GameEntity_Squad Entity)
        {
            if (!Entities.Contains(Entity)) return;
            InternalRemove(Entity);
            Faction.RemoveEntity(Entity);
        }
        /// <summary>
        /// Removes only from this planet faction's collection and leaves the Faction registry
        /// untouched; SwitchToFaction relies on this when the owner stays the same.
        /// </summary>
        public void InternalRemove(GameEntity_Other Entity)
        {
            Entities.RemoveEntity(Entity);
        }
        public void InternalRemove(GameEntity_Shot Entity)
        {
            Entities.RemoveEntity(Entity);
        }
        public void InternalRemove(GameEntity_Squad Entity)
        {
            Entities.RemoveEntity(Entity);
        }
        /// <summary>
        /// Moves the entity to Other. The Faction registry is changed only when the two planet
        /// factions belong to different factions, such as when an entity moves between planets of
        /// one faction.
        /// </summary>
        public void SwitchToFaction(GameEntity_Other Entity, PlanetFaction Other)
        {
            if (Entities.Contains(Entity)) InternalRemove(Entity);
            if (Faction != Other.Faction) Faction.RemoveEntity(Entity);
            if (!Other.Entities.Contains(Entity)) Other.Entities.AddEntity(Entity);
            if (Faction != Other.Faction) Other.Faction.AddEntity(Entity);
            Entity.PlanetFaction = Other;
        }
        public void SwitchToFaction(GameEntity_Shot Entity, PlanetFaction Other)
        {
            if (Entities.Contains(Entity)) InternalRemove(Entity);
            if (Faction != Other.Faction) Faction.RemoveEntity(Entity);
            if (!Other.Entities.Contains(Entity)) Other.Entities.AddEntity(Entity);
            if (Faction != Other.Faction) Other.Faction.AddEntity(Entity);
            Entity.PlanetFaction = Other;
        }
        /// <summary>
        /// Besides moving the squad, this updates its team color and fleet membership when the
        /// owning faction changes.
        /// </summary>
        public void SwitchToFaction(GameEntity_Squad Entity, PlanetFaction Other)
        {
            if (Entities.Contains(Entity)) InternalRemove(Entity);
            if (Faction != Other.Faction) Faction.RemoveEntity(Entity);
            if (!Other.Entities.Contains(Entity)) Other.Entities.AddEntity(Entity);
            if (Faction != Other.Faction) Other.Faction.AddEntity(Entity);

            bool isFactionDifferent = false;
            // This must be read before the back-reference is reassigned, because it compares the
            // squad's previous owner with the new one.
            if (Entity.PlanetFaction.Faction != Other.Faction)
                isFactionDifferent = true;
            Entity.PlanetFaction = Other;
            if (isFactionDifferent)
            {
                //we need to update the team color, and potentially move the entire fleet if this is the centerpiece
                Entity.PostExecution_UpdateTeamColor = true;
                // When the squad is its fleet's centerpiece and the fleet still belongs to another
                // faction, Delegation and ArtifactGuardian fleets change faction as a whole.
                if (Entity.FleetMembership.Fleet.Centerpiece.PrimaryKeyID == Entity.PrimaryKeyID &&
                    Entity.FleetMembership.Fleet.Faction != Entity.PlanetFaction.Faction)
                {
                    switch (Entity.FleetMembership.Fleet.Category)
                    {
                        case FleetCategory.Delegation:
                        case FleetCategory.ArtifactGuardian:
                            // The fleet's faction is changed before the members are walked, so the
                            // recursive SwitchToFaction calls on members see a fleet that already
                            // matches and stop without recursing further.
                            Entity.FleetMembership.Fleet.Faction = Entity.PlanetFaction.Faction;//maintain distinct fleets
                            Entity.FleetMembership.Fleet.DoForEntities(delegate (GameEntity_Squad squad)
                            {
                                if (squad == Entity) return DelReturn.Continue; 
                                if (squad.PlanetFaction.Faction != Entity.PlanetFaction.Faction)
                                {
                                    //switch to the same faction as the centerpiece, assuming that their's one already here
                                    PlanetFaction pf = squad.Planet.GetPlanetFactionForFaction(Entity.PlanetFaction.Faction);
                                    // A member is moved only if its own planet already has a
                                    // planet faction for the new owner; members on other planets
                                    // stay as they are.
                                    if (pf != null && pf != squad.PlanetFaction)
                                        squad.PlanetFaction.SwitchToFaction(squad, pf);//this Other needs to differ
                                }
                                return DelReturn.Continue;
                            });
                            break;
                    }
                }
                else if (Entity.FleetMembership.Fleet.Centerpiece.PrimaryKeyID != Entity.PrimaryKeyID &&
                    Entity.FleetMembership.Fleet.Faction != Entity.PlanetFaction.Faction)
                {
                    // A non-centerpiece squad whose fleet belongs to another faction leaves that
                    // fleet; which fleet takes it depends on the old fleet's category, and any
                    // other category leaves the membership unchanged.
                    switch (Entity.FleetMembership.Fleet.Category)
                    {
                        case FleetCategory.PlayerPlanetaryCommand:
                            Entity.FleetMembership.RemoveEntity(Entity);
                            // The squad joins the planetary command fleet of its new planet
                            // faction, in the group for its squad type.
                            Entity.PlanetFaction.FleetUsedAtPlanet.GetOrAddMembershipGroupBasedOnSquadType_AssumeNoDuplicates(Entity.TypeData).AddEntityToFleetMembership(Entity);
                            break;
                        case FleetCategory.PlayerPostMission:
                        case FleetCategory.AuditorRespite:
                            Entity.FleetMembership.RemoveEntity(Entity);
                            // The squad joins the new faction's LooseFleet instead.
                            Entity.PlanetFaction.Faction.LooseFleet.GetOrAddMembershipGroupBasedOnSquadType_AssumeNoDuplicates(Entity.TypeData).AddEntityToFleetMembership(Entity);
                            break;
                    }
                }
            }
        }
        public bool GetIsLocalFaction()
        {
            return Faction.GetIsLocalFaction();
        }
        public bool GetIsFriendlyToLocalFaction()
        {
            return Faction.GetIsFriendlyToLocalFaction();
        }
        /// <summary>
        /// At present this is true only for the local faction, the same result as
        /// GetIsLocalFaction.
        /// </summary>
        public bool GetMayBeLocallyControlled()//stronger than just friendly
        {
            if (GetIsLocalFaction()) return true;
            return false;
        }
        public bool GetIsFriendlyTowards(PlanetFaction Other)
        {
            return Faction.GetIsFriendlyTowards(Other.Faction);
        }
        public bool GetIsHostileTowards(PlanetFaction Other)
        {
            return Faction.GetIsHostileTowards(Other.Faction);
        }
        public bool GetIsNeutralTowards(PlanetFaction Other)
        {
            return Faction.GetIsNeutralTowards(Other.Faction);
        }
        /// <summary>
        /// Resets the multipliers to One. Because DoPlanetFactionStepLogic on one planet faction
        /// also multiplies related planet factions' values, this reset must run for every planet
        /// faction before any step logic, or allied contributions would be lost.
        /// </summary>
        public void DoPrePlanetFactionStepCleanup(ZenmevelSimContext Context)
        {
            this.CurrentAttackMultiplier = FInt.One;
            this.CurrentSpeedMultiplier = FInt.One;
        }
        /// <summary>
        /// Hands the current stance data to the next-frame records, then folds the attack and speed
        /// factors of eligible squads into this planet faction and its related planet factions on
        /// the same planet.
        /// </summary>
        public void DoPlanetFactionStepLogic(ZenmevelSimContext Context)
        {
            for (FactionStance i = FactionStance.Self; i < FactionStance.Max; i++)
            {
                ShortRangePlanning_StrengthData_PlanetFaction_Stance working = NextFrame_DataByStance[i];
                // The flag is set only around the Overwrite call and cleared right after it.
                working.IsReadyToOverwrite = true;
                working.Overwrite(DataByStance[i]);
                working.IsReadyToOverwrite = false;
            }
            FactionRelationship allies = FactionRelationship.FactionsIAmFriendlyTowards.Add(FactionRelationship.FactionsIAmFriendlyTowards);
            DelegateHelper_Faction = this;
            // Only squads in the attack multiplier rollup are visited; a squad still
            // self-building, one that is remains (SecondsSpentAsRemains of 0 or more), or one with
            // a factor of zero or less adds nothing.
            this.Entities.DoForEntities(EntityRollupType.AttackMultiplierChanger, delegate (GameEntity_Squad entity)
            {
                if (entity.SelfBuildingMetalRemaining > FInt.Zero) return DelReturn.Continue;
                if (entity.SecondsSpentAsRemains >= 0) return DelReturn.Continue;
                if (entity.DataForMark.AlliedAttackMultiplier <= 0) return DelReturn.Continue;
                // Factors multiply: two squads with 1.2 and 1.5 give this planet faction 1 × 1.2 ×
                // 1.5 = 1.8.
                DelegateHelper_Faction.CurrentAttackMultiplier *= entity.DataForMark.AlliedAttackMultiplier;
                DoForRelatedFactions(allies, delegate (PlanetFaction otherFaction)
                {
                    // The same factor goes to each related planet faction on this planet; this
                    // planet faction is skipped because it has already been multiplied above.
                    if (otherFaction == null || otherFaction == DelegateHelper_Faction) return DelReturn.Continue;
                    otherFaction.CurrentAttackMultiplier *= entity.DataForMark.AlliedAttackMultiplier;
                    return DelReturn.Continue;
                });
                return DelReturn.Continue;
            });
            DelegateHelper_Faction = null;

            DelegateHelper_Faction = this;
            // The speed pass repeats the attack pass using the speed rollup and
            // AlliedSpeedMultiplier.
            this.Entities.DoForEntities(EntityRollupType.SpeedMultiplierChanger, delegate (GameEntity_Squad entity)
            {
                if (entity.SelfBuildingMetalRemaining > FInt.Zero) return DelReturn.Continue;
                if (entity.SecondsSpentAsRemains >= 0) return DelReturn.Continue;
                if (entity.DataForMark.AlliedSpeedMultiplier <= 0) return DelReturn.Continue;
                DelegateHelper_Faction.CurrentSpeedMultiplier *= entity.DataForMark.AlliedSpeedMultiplier;
                DoForRelatedFactions(allies, delegate (PlanetFaction otherFaction)
                {
                    if (otherFaction == null || otherFaction == DelegateHelper_Faction) return DelReturn.Continue;
                    otherFaction.CurrentSpeedMultiplier *= entity.DataForMark.AlliedSpeedMultiplier;
                    return DelReturn.Continue;
                });
                return DelReturn.Continue;
            });
            DelegateHelper_Faction = null;
        }
        /// <summary>
        /// Logs this planet faction's strength data for each stance and the long range planning
        /// copy for the same faction index as one error-level line; nothing is logged during setup.
        /// </summary>
        public void DebugDumpStanceData(string prefix)
        {
            if (World_AIW2.Instance.InSetupPhase) return;//no spam
            ZenmevelCharacterBuffer debugBuffer = new ZenmevelCharacterBuffer();
            debugBuffer.Add(prefix);
            debugBuffer.Add("Faction index ").Add(Faction.FactionIndex).Add(" ").Add(Faction.Type.ToString()).Add(" ").Add(Faction.SpecialFactionData.InternalName);
            for (FactionStance i = FactionStance.Self; i < FactionStance.Max; i++)
                Helper_DebugDumpStanceData(debugBuffer, i, this.DataByStance[i]);

            debugBuffer.Add("\n").Add("Long Term Planning Data (should not normally access this froma non-ltp thread)");
            for (FactionStance i = FactionStance.Self; i < FactionStance.Max; i++)
                Helper_DebugDumpStanceData(debugBuffer, i, this.Planet.LongRangePlanningData.PlanetFactionDataByIndex[this.Faction.FactionIndex].DataByStance[i]);
            
            ZenmevelDebugging.ZenmevelDebugLogSingleLine(debugBuffer.ToString(), Verbosity.ShowAsError);
        }
        /// <summary>
        /// Skips a stance with no strength whose last strength is absent (a negative count) or
        /// older than ResidualAlertSeconds, unless some hop count still shows unengaged mobile
        /// strength.
        /// </summary>
        private void Helper_DebugDumpStanceData(ZenmevelCharacterBuffer debugBuffer, FactionStance stance, Base_StrengthData_PlanetFaction_Stance data )
        {
            if (data.TotalStrengthIncludingNonMilitary == 0)
            {
                if (data.SecondsSinceHadAnyStrength < 0 || data.SecondsSinceHadAnyStrength > ExternalConstants.Instance.ResidualAlertSeconds)
                {
                    //if all the mobile strength data is zero as well, then skip this
                    bool anyReinforceTo = false;
                    for (int i = 0; i < data.UnengagedMobileStrengthByHopCount.Length; i++)
                    {
                        if (data.UnengagedMobileStrengthByHopCount[i] == 0) continue;
                        else
                        {
                            anyReinforceTo = true;
                            break;
                        }
                    }
                    if (!anyReinforceTo) return;//no reason to show this
                }                
            }

            debugBuffer.Add("\n\n").Add(stance.ToString());
            
            DataByStance[stance].WriteDebugDataTo(debugBuffer);
        }
        /// <summary>
        /// Friendliness and hostility are checked from the other planet faction's side toward this
        /// one; anything that is neither counts as Neutral.
        /// </summary>
        public FactionStance GetStanceTowards(PlanetFaction faction)
        {
            if (faction == this) return FactionStance.Self;
            if (faction.GetIsFriendlyTowards(this)) return FactionStance.Friendly;
            if (faction.GetIsHostileTowards(this)) return FactionStance.Hostile;
            return FactionStance.Neutral;
        }
        public delegate DelReturn ProcessorDelegate(PlanetFaction Item);
        /// <summary>
        /// Visits each planet faction on this planet, which can include this one, that has the
        /// given relationship with it; the visit ends early when the processor returns Break.
        /// </summary>
        public void DoForRelatedFactions(FactionRelationship Relationship, ProcessorDelegate Processor)
        {
            if (Processor == null || Relationship == FactionRelationship.None) return;
            for (int i = 0; i < Planet.Factions.Count; i++)
            {
                PlanetFaction faction = Planet.Factions[i];
                if (!this.GetHasRelationshipWith(faction, Relationship)) continue;
                if (Processor(faction) == DelReturn.Break) return;
            }
        }
        public bool GetHasRelationshipWith(PlanetFaction Other, FactionRelationship Relationship)
        {
            return Faction.GetHasRelationshipWith(Other.Faction, Relationship);
        }
        /// <summary>
        /// A target passes only if it exists, is on this planet, is visible to this faction and is
        /// not remains; the hostility check runs only when IsTargetingPreCheck is set.
        /// </summary>
        public bool GetDoesTargetPassBasicEligibilityTests(GameEntity_Squad target, bool IsTargetingPreCheck)
        {
            if (target == null) return false;
            if (target.Planet != Planet) return false; 
            if (IsTargetingPreCheck)
            {
                // HostileTo_Array is indexed by the target owner's FactionIndex.
                if (!this.Faction.HostileTo_Array[target.PlanetFaction.Faction.FactionIndex]) return false;
            }
            if (!target.GetIsVisibleTo(this.Faction)) return false;
            if (target.SecondsSpentAsRemains >= 0) return false;
            return true;
        }
        /// <summary>
        /// Checks reinforcement deployment only while hostile strength is present or was seen
        /// recently, that is, when the count is at least 0 and under ResidualAlertSeconds; a
        /// negative count skips the check.
        /// </summary>
        public void DoCombatSecond(ZenmevelSimContext Context)
        {
            int numDisposable = this.DataByStance[FactionStance.Hostile].SecondsSinceHadAnyStrength;
            if (numDisposable >= 0 && numDisposable < ExternalConstants.Instance.ResidualAlertSeconds)
                this.CheckForInternalShipDeployment_ReinforcementLocations(Context);
        }
        /// <summary>
        /// For each squad holding AI reinforcement contents, decides whether to deploy them now and
        /// does so when the squad is attacking, damaged, outnumbered, or has a player combatant
        /// nearby.
        /// </summary>
        public void CheckForInternalShipDeployment_ReinforcementLocations( ZenmevelSimContext Context)
        {
            int guardAggroDistance = AIWar2GalaxySettingTable.GetIsIntValueFromSettingByName_DuringGame("GuardAggroDistance");
            this.Entities.DoForEntities(delegate (GameEntity_Squad entity)
            {
                if (entity.AIReinforcementPointContents == null || entity.AIReinforcementPointContents.Count == 0)
                    return DelReturn.Continue;//nothing to deploy

                bool isDeploying = false;
                PlanetFaction faction;
                int numHostile = entity.PlanetFaction.DataByStance[FactionStance.Hostile].TotalThreatProvokingStrength;
                int numSelfAndFriendly = entity.PlanetFaction.DataByStance[FactionStance.Self].TotalStrength
                    + entity.PlanetFaction.DataByStance[FactionStance.Friendly].TotalStrength;
                // Attacker-type behavior or any lost hull or shield points is enough on its own.
                if (entity.Orders.Behavior.GetIsAttackerType_Full() || entity.HullPointsLost > 0 || entity.ShieldPointsLost > 0) isDeploying = true;
                else if (numHostile > (ExternalConstants.Instance.Balance_OutnumberedFactorForGuardPostDeployment * numSelfAndFriendly).IntValue) isDeploying = true;
                else
                {
                    isDeploying = false;//reset this for the next check
                    // Only player planet factions are checked; one visible, weapon-bearing
                    // combatant within GuardAggroDistance is enough, and the inner Break and the
                    // outer break stop the search at the first hit.
                    for (int i = 0; i < this.Planet.Factions.Count; i++)
                    {
                        faction = this.Planet.Factions[i];
                        if (faction == null) continue;
                        if (faction.Faction.Type != FactionType.Player) continue;
                        //do these checks from the human's perspective
                        faction.Entities.DoForEntities(delegate (GameEntity_Squad otherEntity)
                        {
                            if (!otherEntity.GetIsWithinRangeOf_VeryBasicCheckOnly(entity.WorldLocation, guardAggroDistance)) return DelReturn.Continue;
                            if (otherEntity.GetCurrentCloakingPoints() > 0) return DelReturn.Continue;
                            // Units that are flagged combatant despite having no weapons do not
                            // trigger deployment, and neither do non-combatants.
                            if (!otherEntity.TypeData.IsCombatant || otherEntity.TypeData.IsCombatantDespiteNoWeapons)
                                return DelReturn.Continue;
                            isDeploying = true;
                            return DelReturn.Break;
                        });
                        if (isDeploying) {
                            break; //no further checks; we know we're deploying now
                        }
                    }
                }
                if (isDeploying) entity.DeployAIReinforcementContents(Context);

                return DelReturn.Continue;
            });
        }
        /// <summary>
        /// Returns the FactionIndex of the hostile planet faction this one should focus on, or -1.
        /// The result is cached in the context for this planet faction, so repeated calls in one
        /// cycle return the same value and draw no new random numbers.
        /// </summary>
        public int GetIndexOfMostAnnoyingFaction(ZenmevelSimContext Context, bool DefaultToRandomNonHumanHostileFaction)
        {
            if (Context == null) return -1;
            if (!Context.RememberedMostAnnoyingFactionDuringThisCycle.GetHasKey(this))
            {
                // A missing planet returns -1 without caching, so the next call tries again.
                if (this.Planet == null) return -1;
                int best = -1;
                int highestStrength = 0;
                bool bestHasStrongestHumanSpecials = false;
                for (int i = 0; i < this.Planet.Factions.Count; i++)
                {
                    PlanetFaction otherFaction = this.Planet.Factions[i];
                    if (otherFaction == null) continue;
                    if (!this.GetIsHostileTowards(otherFaction)) continue;//not hostile
                    int strength = 0;
                    // Long range planning contexts read strength from the planet's long range
                    // planning data, while other contexts read the planet faction's current data;
                    // in both cases it is the other faction's Self stance total.
                    if (Context.IsLongRangePlanning)
                    {
                        LongRangePlanningData_Planet lrpP = this.Planet.LongRangePlanningData;
                        if (lrpP == null) continue;
                        LongRangePlanningData_PlanetFaction myData = lrpP.PlanetFactionDataByIndex[otherFaction.Faction.FactionIndex];
                        if (myData != null && myData.DataByStance[FactionStance.Self] != null)
                            strength = myData.DataByStance[FactionStance.Self].TotalStrength;
                    }
                    else 
                    {
                        if (otherFaction.DataByStance[FactionStance.Self] != null)
                            strength = otherFaction.DataByStance[FactionStance.Self].TotalStrength;
                    }
                    if (strength <= 0) continue;//no strength to be annoying
                    bool isHuman = otherFaction.Faction.Type == FactionType.Player;
                    // Once the best candidate is a player, non-player factions are ignored. A
                    // player replaces a non-player best whatever their strengths, and within the
                    // same group only strictly greater strength replaces the best, so ties keep
                    // the earlier one.
                    if (bestHasStrongestHumanSpecials && !isHuman) continue;//if our best is special, then keep it unless the new guy is as well

                    //don't overwrite the current best unless it's stronger, or the best didn't have special ships
                    if (!bestHasStrongestHumanSpecials && isHuman)
                    {
                        //allow
                    }
                    else
                    {
                        if (best >= 0 && strength <= highestStrength) continue;
                    }
                    // For example, an AI at 500, then a player at 50, then a player at 80 end with
                    // the 80 player as best; the 500 AI loses because players take priority.
                    best = otherFaction.Faction.FactionIndex;
                    highestStrength = strength;
                    bestHasStrongestHumanSpecials = isHuman;
                }
                // The fallback runs only when no hostile faction had positive strength; it picks
                // at random among hostile non-player factions whose special data allows targeting
                // by annoyed non-human units.
                if (best == -1 && DefaultToRandomNonHumanHostileFaction)
                {
                    List<Faction> eligible = new List<Faction>();
                    for (int i = 0; i < this.Planet.Factions.Count; i++)
                    {
                        PlanetFaction otherFaction = this.Planet.Factions[i];
                        if (otherFaction == null) continue;
                        if (!this.GetIsHostileTowards(otherFaction)) continue;//not hostile
                        if (otherFaction.Faction.Type == FactionType.Player) continue;//no humans
                        if (otherFaction.Faction.SpecialFactionData == null) continue;//just in case
                        if (!otherFaction.Faction.SpecialFactionData.CanBeTargetedByAnnoyedNonHumanUnits) continue;//maybe modders put in some special factions

                        eligible.Add(otherFaction.Faction);
                    }
                    //then pick an eligible at random
                    if (eligible.Count > 0)
                        best = eligible[Context.RandomToUse.Next(0, eligible.Count)].FactionIndex;
                }

                // A -1 result is cached as well, so a failed search is not repeated in the same
                // cycle.
                Context.RememberedMostAnnoyingFactionDuringThisCycle[this] = best;
            }

            return Context.RememberedMostAnnoyingFactionDuringThisCycle[this];
        }
    }
}
