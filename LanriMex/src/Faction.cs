using System;
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// One side in the game (a player, an AI, a special faction). Its place in
    /// World_AIW2.Instance.Factions is its FactionIndex, which every planet's Factions list and every
    /// per-faction array follows.
    /// </summary>
    public class Faction
    {
        public delegate DelReturn ProcessorDelegate( Faction Faction );

        //persistant data
        public int FactionIndex;
        public SpecialFactionData SpecialFactionData;
        public FactionType Type;
        public TeamColorDefinition TeamCenterColor, TeamBorderColor;
        public FInt StoredMetal, StoredScience, StoredHacking;
        public int CurrentGeneralMarkLevel = 1;
        /// <summary>
        /// Set from outside (faction and scenario logic); the AI needs at least this much strength
        /// before it counterattacks a planet.
        /// </summary>
        public int CounterattackMinStrengthFromExternal;
        public Fleet LooseFleet;
        public readonly List<int> ControlledByPlayerAccounts_DuringGame = new List<int>();
        /// <summary>
        /// The implementation's SetStartingFactionRelationships fills these lists, then calls
        /// UpdateHostileToAndAlliedWithArrays so the lookup arrays follow them.
        /// </summary>
        public readonly List<int> FactionIndicesIAmHostileTo = new List<int>();
        public readonly List<int> FactionIndicesIAmAlliedWith = new List<int>();
        public readonly List<SpeedGroup> SpeedGroups = new List<SpeedGroup>();

        //memory only (not serialized)
        public readonly EntityCollection Entities = new EntityCollection();
        public ISpecialFactionImplementation Implementation;
        public bool[] HostileTo_Array = new bool[0], AlliedWith_Array = new bool[0];
        public int MetalStorage, EnergyProduction, EnergyConsumption, NetEnergy;
        public FInt LastFrame_MetalProduced, LastFrame_MetalSpent, LastFrame_ScienceProduced, LastFrame_HackingProduced;
        private FInt metalProducedPerSecond, metalSpentPerSecond, scienceProducedPerSecond, hackingProducedPerSecond;

        private Faction()
        {
        }

        /// <summary>
        /// Appends the new faction to World_AIW2.Instance.Factions (and AIFactions for an AI), so
        /// factions created in configuration order line up with the configurations.
        /// </summary>
        public static Faction Create( ConfigurationForFaction Config )
        {
            Faction faction = new Faction();
            faction.FactionIndex = World_AIW2.Instance.Factions.Count;
            World_AIW2.Instance.Factions.Add( faction );
            faction.SetSpecialFactionData( Config.FactionData );
            if ( faction.Type == FactionType.AI )
                World_AIW2.Instance.AIFactions.Add( faction );
            faction.TeamCenterColor = Config.ChosenCenterColor;
            faction.TeamBorderColor = Config.ChosenBorderColor;
            faction.LooseFleet = Fleet.Create( FleetCategory.PlayerLoose, faction, null, null );
            return faction;
        }

        private void SetSpecialFactionData( SpecialFactionData Data )
        {
            this.SpecialFactionData = Data;
            this.Type = Data.Type;
            this.Implementation = Data.CreateImplementationForFaction();
        }

        /// <summary>
        /// Runs once every faction exists, so the lookup arrays can be sized to all of them.
        /// </summary>
        public void DoAfterAllCreationEvents( ConfigurationForFaction Config )
        {
            this.UpdateHostileToAndAlliedWithArrays();
            if ( this.Implementation != null )
                this.Implementation.ProcessFactionConfigCustomFields( this, Config );
        }

        /// <summary>
        /// Field order here must match DeserializeFrom. Entities are not written: each
        /// PlanetFaction writes its own and adds them back to the faction when read.
        /// </summary>
        public void SerializeTo( ZenmevelSerializationBuffer Buffer )
        {
            Buffer.AddItem( this.FactionIndex );
            SpecialFactionDataTable.Instance.SerializeByInternalName( this.SpecialFactionData, Buffer );
            TeamColorDefinitionTable.Instance.SerializeByInternalName( this.TeamCenterColor, Buffer );
            TeamColorDefinitionTable.Instance.SerializeByInternalName( this.TeamBorderColor, Buffer );
            Buffer.AddItem( this.StoredMetal );
            Buffer.AddItem( this.StoredScience );
            Buffer.AddItem( this.StoredHacking );
            Buffer.AddItem( this.CurrentGeneralMarkLevel );
            Buffer.AddItem( this.CounterattackMinStrengthFromExternal );
            Buffer.AddItem( this.LooseFleet.FleetID );
            AddIntList( this.ControlledByPlayerAccounts_DuringGame, Buffer );
            AddIntList( this.FactionIndicesIAmHostileTo, Buffer );
            AddIntList( this.FactionIndicesIAmAlliedWith, Buffer );
            Buffer.AddItem( this.SpeedGroups.Count );
            for ( int i = 0; i < this.SpeedGroups.Count; i++ )
                this.SpeedGroups[i].SerializeTo( Buffer );
        }

        /// <summary>
        /// Fleets are read before factions, so the loose fleet is found by ID here. The caller adds
        /// the result to Factions and rebuilds the lookup arrays once all factions are read.
        /// </summary>
        public static Faction DeserializeFrom( ZenmevelDeserializationBuffer Buffer )
        {
            Faction faction = new Faction();
            faction.FactionIndex = Buffer.ReadInt32();
            faction.SetSpecialFactionData( SpecialFactionDataTable.Instance.DeserializeByInternalName( Buffer, "FactionDeser" ) );
            faction.TeamCenterColor = TeamColorDefinitionTable.Instance.DeserializeByInternalName( Buffer, "FactionDeser" );
            faction.TeamBorderColor = TeamColorDefinitionTable.Instance.DeserializeByInternalName( Buffer, "FactionDeser" );
            faction.StoredMetal = Buffer.ReadFInt();
            faction.StoredScience = Buffer.ReadFInt();
            faction.StoredHacking = Buffer.ReadFInt();
            faction.CurrentGeneralMarkLevel = Buffer.ReadInt32();
            faction.CounterattackMinStrengthFromExternal = Buffer.ReadInt32();
            faction.LooseFleet = World_AIW2.Instance.GetFleetByID( Buffer.ReadInt32() );
            ReadIntList( faction.ControlledByPlayerAccounts_DuringGame, Buffer );
            ReadIntList( faction.FactionIndicesIAmHostileTo, Buffer );
            ReadIntList( faction.FactionIndicesIAmAlliedWith, Buffer );
            int count = Buffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                faction.SpeedGroups.Add( SpeedGroup.DeserializeFrom( i, Buffer ) );
            return faction;
        }

        private static void AddIntList( List<int> List, ZenmevelSerializationBuffer Buffer )
        {
            Buffer.AddItem( List.Count );
            for ( int i = 0; i < List.Count; i++ )
                Buffer.AddItem( List[i] );
        }

        private static void ReadIntList( List<int> List, ZenmevelDeserializationBuffer Buffer )
        {
            int count = Buffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                List.Add( Buffer.ReadInt32() );
        }

        public string GetDisplayName()
        {
            return this.SpecialFactionData.DisplayName;
        }

        #region Entities
        public void AddEntity( GameEntity_Other Entity ) { this.Entities.AddEntity( Entity ); }
        public void AddEntity( GameEntity_Shot Entity ) { this.Entities.AddEntity( Entity ); }
        public void AddEntity( GameEntity_Squad Entity ) { this.Entities.AddEntity( Entity ); }
        public void RemoveEntity( GameEntity_Other Entity ) { this.Entities.RemoveEntity( Entity ); }
        public void RemoveEntity( GameEntity_Shot Entity ) { this.Entities.RemoveEntity( Entity ); }
        public void RemoveEntity( GameEntity_Squad Entity ) { this.Entities.RemoveEntity( Entity ); }

        /// <summary>
        /// Creates the unit on this faction's PlanetFaction at the planet and gives it the starting
        /// behavior. Returns null when the unit could not be created.
        /// </summary>
        public GameEntity_Squad SpawnNewUnit( ZenmevelSimContext Context, Planet Planet, ZenmevelPoint Location, GameEntityTypeData TypeData, int MarkLevel, Fleet Fleet, int UniqueTypeDataDifferentiator, EntityBehaviorType StartingBehavior, int BehaviorRelatedFactionIndex, GameEntity_Squad Spawner )
        {
            GameEntity_Squad squad = GameEntity_Squad.CreateNew( Planet.GetPlanetFactionForFaction( this ), TypeData, MarkLevel, Fleet, UniqueTypeDataDifferentiator, Location, Context );
            if ( squad != null )
                squad.Orders.SetBehavior( StartingBehavior, BehaviorRelatedFactionIndex );
            return squad;
        }

        public void Dismantle( bool ForceImmediateVisualRemoval )
        {
            this.Entities.Dismantle( ForceImmediateVisualRemoval );
            for ( int i = 0; i < this.SpeedGroups.Count; i++ )
                this.SpeedGroups[i].Clear();
            this.SpeedGroups.Clear();
        }
        #endregion

        #region Relationships
        /// <summary>
        /// Rebuilds the lookup arrays, indexed by FactionIndex and sized to the current faction
        /// count, from the two index lists.
        /// </summary>
        public void UpdateHostileToAndAlliedWithArrays()
        {
            int count = World_AIW2.Instance.Factions.Count;
            this.HostileTo_Array = new bool[count];
            this.AlliedWith_Array = new bool[count];
            for ( int i = 0; i < this.FactionIndicesIAmHostileTo.Count; i++ )
                this.HostileTo_Array[this.FactionIndicesIAmHostileTo[i]] = true;
            for ( int i = 0; i < this.FactionIndicesIAmAlliedWith.Count; i++ )
                this.AlliedWith_Array[this.FactionIndicesIAmAlliedWith[i]] = true;
        }

        public bool GetIsHostileTowards( Faction Other )
        {
            return this.HostileTo_Array[Other.FactionIndex];
        }

        /// <summary>
        /// A faction is always friendly towards itself.
        /// </summary>
        public bool GetIsFriendlyTowards( Faction Other )
        {
            return Other == this || this.AlliedWith_Array[Other.FactionIndex];
        }

        public bool GetIsNeutralTowards( Faction Other )
        {
            return !this.GetIsHostileTowards( Other ) && !this.GetIsFriendlyTowards( Other );
        }

        /// <summary>
        /// True when the other faction fits any of the relationships set in Relationship.
        /// </summary>
        public bool GetHasRelationshipWith( Faction Other, FactionRelationship Relationship )
        {
            if ( Relationship.Has( FactionRelationship.FactionsIAmHostileTowards ) && this.GetIsHostileTowards( Other ) )
                return true;
            if ( Relationship.Has( FactionRelationship.FactionsIAmFriendlyTowards ) && this.GetIsFriendlyTowards( Other ) )
                return true;
            return false;
        }

        public bool GetIsLocalFaction()
        {
            return World_AIW2.Instance.GetLocalPlayerFaction() == this;
        }

        public bool GetIsFriendlyToLocalFaction()
        {
            Faction local = World_AIW2.Instance.GetLocalPlayerFaction();
            return local != null && this.GetIsFriendlyTowards( local );
        }
        #endregion

        #region Team colors
        /// <summary>
        /// The first AI faction pushes its colours onto factions marked to take them; a faction
        /// marked to take the preceding AI's centre colour takes it from the nearest earlier AI.
        /// </summary>
        public void SyncTeamColorToAndFromOthersIfNeeded()
        {
            List<Faction> factions = World_AIW2.Instance.Factions;
            Faction firstAI = null, precedingAI = null;
            for ( int i = 0; i < factions.Count; i++ )
            {
                if ( factions[i].Type != FactionType.AI )
                    continue;
                if ( firstAI == null )
                    firstAI = factions[i];
                if ( i < this.FactionIndex )
                    precedingAI = factions[i];
            }
            if ( firstAI == this )
            {
                for ( int i = 0; i < factions.Count; i++ )
                {
                    if ( factions[i] == this || !factions[i].SpecialFactionData.TakesOnColorOfTheFirstAIFaction )
                        continue;
                    factions[i].TeamCenterColor = this.TeamCenterColor;
                    factions[i].TeamBorderColor = this.TeamBorderColor;
                }
            }
            if ( precedingAI != null && this.SpecialFactionData.TakesOnCenterColorOfThePrecedingAIFaction )
                this.TeamCenterColor = precedingAI.TeamCenterColor;
        }
        #endregion

        #region Marks
        /// <summary>
        /// The faction's general mark, held within the range the ship line allows.
        /// </summary>
        public int GetGlobalMarkLevelForShipLine( GameEntityTypeData TypeData )
        {
            return TypeData.MarkFor( this.CurrentGeneralMarkLevel );
        }
        #endregion

        #region Sim logic
        /// <summary>
        /// Each sim step banks this step's share of the per-second income counted by
        /// DoPerSecondSimUpdate. A faction's metal storage, when it has any, caps what income adds,
        /// not metal already held.
        /// </summary>
        public void DoFactionStepLogic( ZenmevelSimContext Context )
        {
            FInt seconds = World_AIW2.Instance.SimulationProfile.SecondsPerFrameSim_GlobalOnly_NotForPlanetsOrCombat;
            this.LastFrame_MetalProduced = this.metalProducedPerSecond * seconds;
            this.LastFrame_MetalSpent = this.metalSpentPerSecond * seconds;
            this.LastFrame_ScienceProduced = this.scienceProducedPerSecond * seconds;
            this.LastFrame_HackingProduced = this.hackingProducedPerSecond * seconds;

            this.StoredMetal -= this.LastFrame_MetalSpent;
            if ( this.StoredMetal < FInt.Zero )
                this.StoredMetal = FInt.Zero;
            if ( this.MetalStorage <= 0 )
                this.StoredMetal += this.LastFrame_MetalProduced;
            else if ( this.StoredMetal < this.MetalStorage )
            {
                this.StoredMetal += this.LastFrame_MetalProduced;
                if ( this.StoredMetal > this.MetalStorage )
                    this.StoredMetal = this.MetalStorage;
            }
            this.StoredScience += this.LastFrame_ScienceProduced;
            this.StoredHacking += this.LastFrame_HackingProduced;
        }

        /// <summary>
        /// Recounts, from every finished squad's current mark stats, the faction's per-second metal,
        /// science and hacking income, its energy and its metal storage. Remains count for nothing;
        /// a stack counts once per squad in it. Negative metal production is metal spent.
        /// </summary>
        public void DoPerSecondSimUpdate( ZenmevelSimContext Context )
        {
            FInt metalProduced = FInt.Zero, metalSpent = FInt.Zero, science = FInt.Zero, hacking = FInt.Zero;
            int energyProduced = 0, energyConsumed = 0, storage = 0;
            this.Entities.DoForEntities( delegate( GameEntity_Squad entity )
            {
                if ( entity.SelfBuildingMetalRemaining > FInt.Zero || entity.SecondsSpentAsRemains >= 0 )
                    return DelReturn.Continue;
                int squads = 1 + entity.ExtraStackedSquadsInThis;
                GameEntityTypeData.MarkLevelStats stats = entity.DataForMark;
                FInt metal = stats.ResourceProduction[ResourceType.Metal] * squads;
                if ( metal > FInt.Zero )
                    metalProduced += metal;
                else
                    metalSpent -= metal;
                science += stats.ResourceProduction[ResourceType.Science] * squads;
                hacking += stats.ResourceProduction[ResourceType.Hacking] * squads;
                energyProduced += ( stats.ResourceProduction[ResourceType.Energy] * squads ).IntValue;
                energyConsumed += entity.TypeData.EnergyUsage * squads;
                storage += entity.TypeData.MetalStorage * squads;
                return DelReturn.Continue;
            } );
            this.metalProducedPerSecond = metalProduced;
            this.metalSpentPerSecond = metalSpent;
            this.scienceProducedPerSecond = science;
            this.hackingProducedPerSecond = hacking;
            this.EnergyProduction = energyProduced;
            this.EnergyConsumption = energyConsumed;
            this.NetEnergy = energyProduced - energyConsumed;
            this.MetalStorage = storage;

            // Factions marked to follow the AI take the highest general mark among the AI factions.
            if ( this.SpecialFactionData.TakesOnCurrentGeneralMarkLevelOfTheAIFactions )
            {
                List<Faction> aiFactions = World_AIW2.Instance.AIFactions;
                for ( int i = 0; i < aiFactions.Count; i++ )
                    if ( i == 0 || aiFactions[i].CurrentGeneralMarkLevel > this.CurrentGeneralMarkLevel )
                        this.CurrentGeneralMarkLevel = aiFactions[i].CurrentGeneralMarkLevel;
            }
        }

        /// <summary>
        /// Once a second: each speed group recomputes its limit, and groups left empty are dropped.
        /// </summary>
        public void DoFactionSpeedGroupLogic( ZenmevelSimContext Context )
        {
            for ( int i = 0; i < this.SpeedGroups.Count; i++ )
            {
                SpeedGroup group = this.SpeedGroups[i];
                group.CalculateCurrentSpeedLimit();
                if ( group.Entities.Count > 0 )
                    continue;
                group.Dismantle();
                this.SpeedGroups.RemoveAt( i-- );
            }
        }

        public void DoForSpeedGroups( SpeedGroup.ProcessorDelegate Processor )
        {
            for ( int i = 0; i < this.SpeedGroups.Count; i++ )
                if ( Processor( this.SpeedGroups[i] ) == DelReturn.Break )
                    return;
        }

        /// <summary>
        /// The implementation may supply its own route; otherwise a breadth-first search over planet
        /// links. The path leaves out Origin and ends at Destination; it is empty when there is no
        /// route.
        /// </summary>
        public List<Planet> FindPath( Planet Origin, Planet Destination, ZenmevelSimContext Context )
        {
            List<Planet> path = this.Implementation == null ? null : this.Implementation.FindPath( this, Origin, Destination, Context );
            if ( path != null )
                return path;
            Dictionary<Planet, Planet> cameFrom = new Dictionary<Planet, Planet>();
            Queue<Planet> queue = new Queue<Planet>();
            cameFrom[Origin] = null;
            queue.Enqueue( Origin );
            while ( queue.Count > 0 && !cameFrom.ContainsKey( Destination ) )
            {
                Planet planet = queue.Dequeue();
                planet.DoForLinkedNeighbors( delegate( Planet neighbor )
                {
                    if ( cameFrom.ContainsKey( neighbor ) )
                        return DelReturn.Continue;
                    cameFrom[neighbor] = planet;
                    queue.Enqueue( neighbor );
                    return DelReturn.Continue;
                } );
            }
            path = new List<Planet>();
            if ( !cameFrom.ContainsKey( Destination ) )
                return path;
            for ( Planet step = Destination; step != Origin; step = cameFrom[step] )
                path.Insert( 0, step );
            return path;
        }
        #endregion
    }
}
