/*
 * Defines the hooks a game scenario supplies to the rest of the simulation. It first provides
 * faction setup: a default faction configuration list, a pass over the current factions for
 * discoverable ones, and a configuration for a newly joined player. During play it gets per-step
 * logic on the main thread, a flag to skip game setup, and an optional ongoing message written
 * into a display buffer. The remaining methods are event callbacks for deaths, cripples, claims,
 * construction, intel and vision, hacks, victory, civil war and scouting.
 */
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    public interface IScenarioImplementation
    {
        List<ConfigurationForFaction> GetDefaultFactionConfigurations();
        void AddDiscoverableFactions( List<ConfigurationForFaction> CurrentFactions );
        /// <summary>
        /// Builds a configuration for one newly joined player, chosen by account index within the
        /// given world setup.
        /// </summary>
        ConfigurationForFaction GenerateNewFactionConfigurationForNewlyJoinedPlayer(WorldSetup SetupToAddFor, int PlayerAccountIndex);
        void DoPerSimStepLogic_OnMainThread(ZenmevelSimContext Context);
        bool GetShouldSkipGameSetup();
        /// <summary>
        /// Any scenario loop that wants to present a consistent message the whole time can do that here.
        /// This is used for the Vengeful Guardians' initial wave message, for instance.
        /// </summary>
        bool WriteCurrentOngoingMessageToDisplay(ZenmevelDoubleCharacterBuffer Buffer);
        /// <summary>
        /// Receives the dying entity together with a single spawned entity, so a death that spawns
        /// several entities can involve several calls.
        /// </summary>
        void DoOnSpawnsOnDeath( GameEntity_Squad dyingEntity, GameEntity_Squad oneOfTheSpawningEntities, ZenmevelSimContext Context );
        /// <summary>
        /// FiringSystemOrNull may be null, meaning no firing system is supplied for the death.
        /// </summary>
        void DoOnFirstDeathLogic(GameEntity_Squad entity, EntitySystem FiringSystemOrNull, ZenmevelSimContext Context);
        /// <summary>
        /// numExtraStacksKilled counts stacks lost beyond the entity itself.
        /// </summary>
        void DoOnAnyDeathLogic(GameEntity_Squad entity, EntitySystem FiringSystemOrNull, int numExtraStacksKilled, ZenmevelSimContext Context);
        void DoOnAnyCrippleLogic(GameEntity_Squad entity, EntitySystem FiringSystemOrNull, ZenmevelSimContext Context);
        void StartCivilWar(ZenmevelSimContext Context);
        void DoOnFirstClaimByHumanTeamLogic(GameEntity_Squad entity, ZenmevelSimContext Context);
        void DoOnAnyClaimLogic(GameEntity_Squad entity, ZenmevelSimContext Context);
        void DoOnSelfBuildingCompleteLogic(GameEntity_Squad entity, ZenmevelSimContext Context);
        void DoOnInternalConstructionCompleteLogic(GameEntity_Squad entity, ZenmevelSimContext Context);
        void DoOnFirstUnpauseLogic(ZenmevelSimContext Context);
        void DoHumansGetFirstIntelOf(Planet planet, ZenmevelSimContext Context);
        void DoHumansGetFirstVisionOf(Planet planet, ZenmevelSimContext Context);
        void DoOnFailedHack(GameEntity_Squad hacker, ZenmevelSimContext Context);
        void DoOnPlayerVictory(ZenmevelSimContext Context);
        void DoScoutingAfterCommandStationDeath(ZenmevelSimContext Context, Planet planetInQuestion);
        bool IsTutorial();
    }
}
