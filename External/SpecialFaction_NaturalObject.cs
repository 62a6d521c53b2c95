using System.Collections.Generic;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The faction that owns wormholes and other natural objects: it is at peace with everyone
    /// and does nothing of its own. The player and AI factions build on it.
    /// </summary>
    public class SpecialFaction_NaturalObject : ISpecialFactionImplementation
    {
        public virtual void SetStartingFactionRelationships( Faction faction )
        {
            faction.UpdateHostileToAndAlliedWithArrays();
        }

        /// <summary>
        /// Hostile to every other faction of the one type, allied with every other of the other.
        /// </summary>
        protected static void SetStartingFactionRelationships( Faction faction, FactionType HostileTo, FactionType AlliedWith )
        {
            for ( int i = 0; i < World_AIW2.Instance.Factions.Count; i++ )
            {
                Faction other = World_AIW2.Instance.Factions[i];
                if ( other == faction )
                    continue;
                if ( other.Type == HostileTo )
                    faction.FactionIndicesIAmHostileTo.Add( other.FactionIndex );
                else if ( other.Type == AlliedWith )
                    faction.FactionIndicesIAmAlliedWith.Add( other.FactionIndex );
            }
            faction.UpdateHostileToAndAlliedWithArrays();
        }

        public bool GetShouldAttackNormallyExcludedTarget( Faction faction, GameEntity_Squad Target )
        {
            return false;
        }

        // Natural objects seed nothing of their own: the map generator places the wormholes
        // they hold.
        public virtual void SeedStartingEntities_EarlyMajorFactionClaimsOnly( Faction faction, Galaxy galaxy, ZenmevelSimContext Context, MapTypeData mapType )
        {
        }

        public virtual void SeedStartingEntities_LaterEverythingElse( Faction faction, Galaxy galaxy, ZenmevelSimContext Context, MapTypeData mapType )
        {
        }

        public bool GetNeedsToRunLongRangePlanning( Faction faction, FInt SecondsSinceLastRun, ZenmevelSimContext Context )
        {
            return false;
        }

        public void DoLongRangePlanning_OnBackgroundNonSimThread( Faction faction, ILongRangePlanningContext Context )
        {
            // Never asked for: GetNeedsToRunLongRangePlanning says no.
        }

        public virtual void DoPerSimStepLogic_OnMainThread( Faction faction, ZenmevelSimContext Context )
        {
            // Natural objects do nothing of their own each step.
        }

        public virtual void DoPerSecondLogic_Stage1Clearing_OnMainThread( Faction faction, ZenmevelSimContext Context )
        {
            // Natural objects do nothing of their own each second.
        }

        public virtual void DoPerSecondLogic_Stage2Aggregating_OnMainThread( Faction faction, ZenmevelSimContext Context )
        {
            // Natural objects do nothing of their own each second.
        }

        public virtual void DoPerSecondLogic_Stage3Main_OnMainThread( Faction faction, ZenmevelSimContext Context )
        {
            // Natural objects do nothing of their own each second.
        }

        public void DoPerSecondNonSimUpdate_OnBackgroundNonSimThread_NonBlocking( Faction faction, ZenmevelSimContext Context )
        {
            // Natural objects do nothing of their own each second.
        }

        public void ProcessFactionConfigCustomFields( Faction faction, ConfigurationForFaction FactionConfig )
        {
            // These factions define no custom fields.
        }

        public int GetRaidDesirability( Faction Faction, Planet planet )
        {
            // No faction here raids, so no planet draws raids.
            return 0;
        }

        public int GetRaidTraversalDifficulty( Faction Faction, Planet planet )
        {
            // No faction here raids.
            return 0;
        }

        public AIDefensePlacer GetAIDefensePlacerForPlanet( Faction faction, Planet planet, ZenmevelSimContext Context )
        {
            return AIDefensePlacerTable.Instance.DefaultRow;
        }

        /// <summary>
        /// Only the AI gives planets defence values.
        /// </summary>
        public virtual void AssignDefenseValuesTo( Faction faction, List<Planet> planets, ZenmevelSimContext Context )
        {
        }

        public List<Planet> FindPath( Faction faction, Planet origin, Planet destination, ZenmevelSimContext Context )
        {
            // No pathing of its own: Faction.FindPath then takes the shortest path by links.
            return null;
        }

        public void DoOnFirstDeathLogic( GameEntity_Squad entity, EntitySystem FiringSystemOrNull, ZenmevelSimContext Context )
        {
            // Natural objects do not react to deaths.
        }

        public void DoOnAnyDeathLogic( GameEntity_Squad entity, EntitySystem FiringSystemOrNull, ZenmevelSimContext Context )
        {
            // Natural objects do not react to deaths.
        }

        public void DoOnAnyDeathLogic_FromCentralLoop_NotJustMyOwnShips( ref int debugStage, GameEntity_Squad entity, EntitySystem FiringSystemOrNull, Faction factionThatKilledEntity, Faction entityOwningFaction, int numExtraStacksKilled, ZenmevelSimContext Context )
        {
            // Natural objects do not react to deaths.
        }

        public void MinorFactionAIPEquivalentIncrease( FInt AIPEquivalent )
        {
            // Not a minor faction, so AI progress does not scale it.
        }

        public virtual string GetSpecialFactionName()
        {
            return "Natural Objects";
        }

        /// <summary>
        /// Spawns a unit of the type at the planet for the faction, at the unit's starting mark
        /// there and with its own starting behaviour, in the given fleet or none. Returns null
        /// when no type is given.
        /// </summary>
        protected static GameEntity_Squad SpawnUnit( Faction faction, Planet planet, GameEntityTypeData TypeData, ZenmevelPoint Location, Fleet FleetOrNull, int UniqueTypeDataDifferentiator, ZenmevelSimContext Context )
        {
            if ( TypeData == null )
                return null;
            return faction.SpawnNewUnit( Context, planet, Location, TypeData, TypeData.MarkFor( planet.GetPlanetFactionForFaction( faction ) ), FleetOrNull,
                UniqueTypeDataDifferentiator, TypeData.StartingBehavior, -1, null );
        }

        public void WriteTextToSecondLineOfLeftSidebarInLobby( ConfigurationForFaction FactionConfig, ZenmevelDoubleCharacterBuffer buffer )
        {
            // No lobby window shows this text.
        }

        public void DoOnSpawnsOnDeath( GameEntity_Squad dyingEntity, GameEntity_Squad oneOfTheSpawningEntities, ZenmevelSimContext Context )
        {
            // Natural objects do not react to deaths.
        }

        public FInt GetHackingTimeModifier( Faction faction )
        {
            return FInt.One;
        }

        public bool IsAudioCueSuppressed( GameEntity_Squad squad )
        {
            return false;
        }

        public void ModdableGameCommandExecution( string ModdableCommandCode, string RelatedString, List<int> RelatedIntegers, Faction Faction, ZenmevelSimContext Context )
        {
            // These factions take no mod commands.
        }
    }
}
