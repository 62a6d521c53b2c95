using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    public interface ISpecialFactionImplementation
    {
        //set the initial enemy/friendly toward list; useful especially for mods with additional factions
        void SetStartingFactionRelationships(Faction faction);
        /// <summary>
        /// Returning true lets this faction attack a target its normal rules would skip.
        /// </summary>
        bool GetShouldAttackNormallyExcludedTarget(Faction faction, GameEntity_Squad Target);
        void SeedStartingEntities_EarlyMajorFactionClaimsOnly( Faction faction, Galaxy galaxy, ZenmevelSimContext Context, MapTypeData mapType);
        void SeedStartingEntities_LaterEverythingElse( Faction faction, Galaxy galaxy, ZenmevelSimContext Context, MapTypeData mapType);
        /// <summary>
        /// Gate for long-range planning; SecondsSinceLastRun lets a faction throttle how often it
        /// plans.
        /// </summary>
        bool GetNeedsToRunLongRangePlanning(Faction faction, FInt SecondsSinceLastRun, ZenmevelSimContext Context);
        /// <summary>
        /// Runs off the sim thread, so it should work through the planning context rather than
        /// touch live sim state.
        /// </summary>
        void DoLongRangePlanning_OnBackgroundNonSimThread(Faction faction, ILongRangePlanningContext Context);
        void DoPerSimStepLogic_OnMainThread(Faction faction, ZenmevelSimContext Context);
        /// <summary>
        /// The per-second stages run in order 1, 2, 3: clear, then aggregate, then act on the
        /// aggregates.
        /// </summary>
        void DoPerSecondLogic_Stage1Clearing_OnMainThread( Faction faction, ZenmevelSimContext Context );
        void DoPerSecondLogic_Stage2Aggregating_OnMainThread(Faction faction, ZenmevelSimContext Context);
        void DoPerSecondLogic_Stage3Main_OnMainThread(Faction faction, ZenmevelSimContext Context);
        /// <summary>
        /// Non-blocking background pass; the sim does not wait on it, so results may land a second
        /// late.
        /// </summary>
        void DoPerSecondNonSimUpdate_OnBackgroundNonSimThread_NonBlocking( Faction faction, ZenmevelSimContext Context );
        void ProcessFactionConfigCustomFields( Faction faction, ConfigurationForFaction FactionConfig );
        /// <summary>
        /// Higher desirability makes the planet a more likely raid target.
        /// </summary>
        int GetRaidDesirability(Faction Faction, Planet planet);
        int GetRaidTraversalDifficulty(Faction Faction, Planet planet);
        AIDefensePlacer GetAIDefensePlacerForPlanet(Faction faction, Planet planet, ZenmevelSimContext Context);
        void AssignDefenseValuesTo(Faction faction, List<Planet> planets, ZenmevelSimContext Context);
        /// <summary>
        /// Lets a faction use its own pathing, for example to honour DoNotPathThrough planet flags.
        /// </summary>
        List<Planet> FindPath(Faction faction, Planet origin, Planet destination, ZenmevelSimContext Context);
        /// <summary>
        /// The lowest importance handler for faction-specific behaviors when an enemy entity has been killed; your per-scenario stuff
        /// may also be invoked (to a different function) and the mod example in particular will also go before this
        /// This is a Sim Thread Only function
        /// </summary>
        void DoOnFirstDeathLogic( GameEntity_Squad entity, EntitySystem FiringSystemOrNull, ZenmevelSimContext Context );
        /// <summary>
        /// The lowest importance handler for faction-specific behaviors when an enemy entity has been killed; your per-scenario stuff
        /// may also be invoked (to a different function) and the mod example in particular will also go before this
        /// This is a Sim Thread Only function
        /// </summary>
        void DoOnAnyDeathLogic(GameEntity_Squad entity, EntitySystem FiringSystemOrNull, ZenmevelSimContext Context);
        /// <summary>
        /// The lowest importance handler for faction-specific behaviors when an enemy entity has been killed; your per-scenario stuff
        /// may also be invoked (to a different function) and the mod example in particular will also go before this
        /// This is specifically for introspecting kills from things other than my own ships
        /// This is a Sim Thread Only function
        /// </summary>
        void DoOnAnyDeathLogic_FromCentralLoop_NotJustMyOwnShips(ref int debugStage, GameEntity_Squad entity, EntitySystem FiringSystemOrNull, Faction factionThatKilledEntity, Faction entityOwningFaction, int numExtraStacksKilled, ZenmevelSimContext Context);
        /// <summary>
        /// Called when something raises AIP-equivalent pressure so minor factions can scale with
        /// it.
        /// </summary>
        void MinorFactionAIPEquivalentIncrease(FInt AIPEquivalent);
        string GetSpecialFactionName();
        void WriteTextToSecondLineOfLeftSidebarInLobby(ConfigurationForFaction FactionConfig, ZenmevelDoubleCharacterBuffer buffer);
        /// <summary>
        /// For anything that needs to specifically hook into DoOnSpawnsOnDeath for this faction. Called from Faction itself, but pushed up to scenario and then here.
        /// </summary>
        void DoOnSpawnsOnDeath( GameEntity_Squad dyingEntity, GameEntity_Squad oneOfTheSpawningEntities, ZenmevelSimContext Context );
        /// <summary>
        /// Allows modification of the base 1.25m hack time, if your faction needs that. Mama Golem is currently the only such one.
        /// It is a flat multiplier applied after Ley Lines, Singularities, and Science Shortages, so make it count for something.
        /// </summary>
        FInt GetHackingTimeModifier( Faction faction );
        bool IsAudioCueSuppressed(GameEntity_Squad squad);
        /// <summary>
        /// Entry point for mod-defined commands; ModdableCommandCode picks the action and the
        /// related string and integers carry its arguments.
        /// </summary>
        void ModdableGameCommandExecution( string ModdableCommandCode, string RelatedString, List<int> RelatedIntegers, Faction Faction, ZenmevelSimContext Context );
    }
}
