/*
 * Supplies the scenario hooks for the ordinary game: the default faction list for a new setup, the
 * sleeping discoverable factions, the configuration for a player who joins later, and event hooks
 * that do nothing. Faction data comes from the special faction table, taking the first row of each
 * type. If the table has no row of a type, that faction is simply left out, and the player hook
 * returns null.
 */
using System.Collections.Generic;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The ordinary game: one player faction, one AI faction and every faction that must always be
    /// present, with no rules of its own beyond the core game's.
    /// </summary>
    public class Scenario_Standard : IScenarioImplementation
    {
        /// <summary>
        /// The result lists the player first, then the AI, then every row marked to be added when
        /// missing. An empty table gives an empty list.
        /// </summary>
        public List<ConfigurationForFaction> GetDefaultFactionConfigurations()
        {
            List<ConfigurationForFaction> result = new List<ConfigurationForFaction>();
            SpecialFactionData playerData = GetFirstFactionDataOfType( FactionType.Player );
            if ( playerData != null )
            {
                ConfigurationForFaction player = ConfigurationForFaction.Create( "Player", playerData );
                // Player account 0, the lobby's first seat, controls the default player faction.
                player.ControlledByPlayerAccounts_OnlyUseInLobby.Add( 0 );
                result.Add( player );
            }
            SpecialFactionData aiData = GetFirstFactionDataOfType( FactionType.AI );
            if ( aiData != null )
                result.Add( ConfigurationForFaction.Create( "AI", aiData ) );
            for ( int i = 0; i < SpecialFactionDataTable.Instance.Rows.Count; i++ )
            {
                SpecialFactionData data = SpecialFactionDataTable.Instance.Rows[i];
                // The reference checks keep a row that is both the chosen player or AI row and
                // marked auto-add from appearing twice. Other rows of the player or AI type that
                // carry the mark are still added.
                if ( data.AutoAddOneOfFactionIfMissingOnSaveLoad && data != playerData && data != aiData )
                    result.Add( ConfigurationForFaction.Create( data.InternalName, data ) );
            }
            return result;
        }

        /// <summary>
        /// Each faction the player can discover that is not in the game yet joins it asleep, to be
        /// woken by the player.
        /// </summary>
        public void AddDiscoverableFactions( List<ConfigurationForFaction> CurrentFactions )
        {
            for ( int i = 0; i < SpecialFactionDataTable.Instance.Rows.Count; i++ )
            {
                SpecialFactionData data = SpecialFactionDataTable.Instance.Rows[i];
                if ( !data.PlayerDiscoverable )
                    continue;
                // The match is by reference to the table row. The scan does not stop at the first
                // hit, and one match is enough to skip the row.
                bool alreadyIn = false;
                for ( int j = 0; j < CurrentFactions.Count; j++ )
                {
                    if ( CurrentFactions[j].FactionData == data )
                        alreadyIn = true;
                }
                if ( alreadyIn )
                    continue;
                // The configuration is named after the row's internal name, as the auto-added
                // factions are.
                ConfigurationForFaction config = ConfigurationForFaction.Create( data.InternalName, data );
                config.MustBeAwakenedByPlayer = true;
                CurrentFactions.Add( config );
            }
        }

        /// <summary>
        /// Names count from one, so account 2 gets "Player3". Only the lobby's control list records
        /// the account.
        /// </summary>
        public ConfigurationForFaction GenerateNewFactionConfigurationForNewlyJoinedPlayer( WorldSetup SetupToAddFor, int PlayerAccountIndex )
        {
            SpecialFactionData playerData = GetFirstFactionDataOfType( FactionType.Player );
            if ( playerData == null )
                return null;
            ConfigurationForFaction config = ConfigurationForFaction.Create( "Player" + ( PlayerAccountIndex + 1 ), playerData );
            config.ControlledByPlayerAccounts_OnlyUseInLobby.Add( PlayerAccountIndex );
            return config;
        }

        /// <summary>
        /// A linear scan in table order, so the first row of the type wins. Returns null when no
        /// row has that type.
        /// </summary>
        private static SpecialFactionData GetFirstFactionDataOfType( FactionType Type )
        {
            for ( int i = 0; i < SpecialFactionDataTable.Instance.Rows.Count; i++ )
            {
                if ( SpecialFactionDataTable.Instance.Rows[i].Type == Type )
                    return SpecialFactionDataTable.Instance.Rows[i];
            }
            return null;
        }

        /// <summary>
        /// A standard game always goes through game setup.
        /// </summary>
        public bool GetShouldSkipGameSetup()
        {
            return false;
        }

        public bool IsTutorial()
        {
            return false;
        }

        /// <summary>
        /// The standard game has no ongoing message.
        /// </summary>
        public bool WriteCurrentOngoingMessageToDisplay( ZenmevelDoubleCharacterBuffer Buffer )
        {
            // Returning false means nothing was written to the buffer.
            return false;
        }

        // The standard game adds nothing of its own to the core game's handling of these events.
        public void DoPerSimStepLogic_OnMainThread( ZenmevelSimContext Context )
        {
        }

        public void DoOnSpawnsOnDeath( GameEntity_Squad dyingEntity, GameEntity_Squad oneOfTheSpawningEntities, ZenmevelSimContext Context )
        {
        }

        public void DoOnFirstDeathLogic( GameEntity_Squad entity, EntitySystem FiringSystemOrNull, ZenmevelSimContext Context )
        {
        }

        public void DoOnAnyDeathLogic( GameEntity_Squad entity, EntitySystem FiringSystemOrNull, int numExtraStacksKilled, ZenmevelSimContext Context )
        {
        }

        public void DoOnAnyCrippleLogic( GameEntity_Squad entity, EntitySystem FiringSystemOrNull, ZenmevelSimContext Context )
        {
        }

        public void StartCivilWar( ZenmevelSimContext Context )
        {
        }

        public void DoOnFirstClaimByHumanTeamLogic( GameEntity_Squad entity, ZenmevelSimContext Context )
        {
        }

        public void DoOnAnyClaimLogic( GameEntity_Squad entity, ZenmevelSimContext Context )
        {
        }

        public void DoOnSelfBuildingCompleteLogic( GameEntity_Squad entity, ZenmevelSimContext Context )
        {
        }

        public void DoOnInternalConstructionCompleteLogic( GameEntity_Squad entity, ZenmevelSimContext Context )
        {
        }

        public void DoOnFirstUnpauseLogic( ZenmevelSimContext Context )
        {
        }

        public void DoHumansGetFirstIntelOf( Planet planet, ZenmevelSimContext Context )
        {
        }

        public void DoHumansGetFirstVisionOf( Planet planet, ZenmevelSimContext Context )
        {
        }

        public void DoOnFailedHack( GameEntity_Squad hacker, ZenmevelSimContext Context )
        {
        }

        public void DoOnPlayerVictory( ZenmevelSimContext Context )
        {
        }

        public void DoScoutingAfterCommandStationDeath( ZenmevelSimContext Context, Planet planetInQuestion )
        {
        }
    }
}
