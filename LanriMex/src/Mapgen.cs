/*
 * Builds a new game on the work thread. It seeds a simulation context from the world's map seed,
 * runs the lobby-setting controllers, and recalculates balance stats when the setup allows it. It
 * then creates factions, galaxies and per-setting start logic, in that order. Any exception is
 * caught and logged, the elapsed time is logged and the mapgen log is closed in every case, and
 * the method returns true either way.
 */
using System;
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    public static class Mapgen
    {
        public static bool WorkThreadOnly_GenerateNewGame()
        {
            // A debug setting decides whether a mapgen log is opened for this run.
            bool logThis = GameSettings.Current.GetBoolBySetting("Debug_WriteMapgenLog");
            if (logThis)
                MapgenLogger.StartNewLog("MapGen");
            System.Diagnostics.Stopwatch mapgenTimer = new System.Diagnostics.Stopwatch();
            mapgenTimer.Start();
            try
            {

                ZenmevelSimContext context = new ZenmevelSimContext(true, "mapContext");
                // RandomToUse returns QualityRandom, so after this assignment the reseed below
                // acts on the same new twister. Both end up seeded from MapRandomSeed, so the same
                // seed yields the same random sequence.
                context.QualityRandom = new MersenneTwister(World.Instance.MapRandomSeed);
                context.RandomToUse.ReinitializeWithSeed(World.Instance.MapRandomSeed);

                World.Instance.CampaignStartTime = DateTime.Now;

                #region External Code Controllers For Lobby Settings

                MapgenLogger.WriteHeaderStringIfActive("UpdateExternalCodeControllersOnEnabledLobbySettings");
                World_AIW2.Instance.UpdateExternalCodeControllersOnEnabledLobbySettings();
                #endregion

                #region Balance Stats

                if (World_AIW2.Instance.SetupStoredLongTerm.ShouldSeedDetailsYet)
                {
                    MapgenLogger.WriteHeaderStringIfActive("RecalculateAllBalanceStats");
                    GameEntityTypeDataTable.Instance.RecalculateAllBalanceStats();
                }
                #endregion

                #region Factions
                MapgenLogger.WriteHeaderStringIfActive("Factions");
                // Factions are created in configuration order, and the player accounts that
                // controlled each faction in the lobby are copied onto the faction for in-game
                // use.
                for ( int i = 0; i < World_AIW2.Instance.SetupStoredLongTerm.FactionConfigurations.Count; i++ )
                {
                    ConfigurationForFaction Config = World_AIW2.Instance.SetupStoredLongTerm.FactionConfigurations[i];
                    Faction Faction = Faction.Create( Config );
                    if ( Config.ControlledByPlayerAccounts_OnlyUseInLobby.Count > 0 )
                    {
                        if ( MapgenLogger.IsActive )
                        {
                            string LogMessage = Faction.GetDisplayName() + ": ControlledByPlayerAccounts_DuringGame(";
                            for ( int o = 0; o < Config.ControlledByPlayerAccounts_OnlyUseInLobby.Count; o++ )
                            {
                                if ( o > 0 )
                                    LogMessage += ", ";
                                LogMessage += Config.ControlledByPlayerAccounts_OnlyUseInLobby[ o ];
                            }
                            LogMessage += ")";

                            MapgenLogger.Log( LogMessage );
                        }
                        Faction.ControlledByPlayerAccounts_DuringGame.AddRange( Config.ControlledByPlayerAccounts_OnlyUseInLobby );
                    }
                    switch ( Faction.Type )
                    {
                        // Only player factions get the starting metal, science and hacking; other
                        // types keep whatever Faction.Create gave them.
                        case FactionType.Player:
                            Faction.StoredMetal += ExternalConstants.Instance.Balance_StartingMetal;
                            Faction.StoredScience += ExternalConstants.Instance.Balance_StartingScience;
                            Faction.StoredHacking += ExternalConstants.Instance.Balance_StartingHacking;
                            break;
                    }
                }
                // This pairs configuration i with World_AIW2.Instance.Factions[i], so this second
                // pass runs only after every faction exists and reads both lists by the same
                // index.
                for ( int i = 0; i < World_AIW2.Instance.SetupStoredLongTerm.FactionConfigurations.Count; i++ )
                {
                    ConfigurationForFaction Config = World_AIW2.Instance.SetupStoredLongTerm.FactionConfigurations[ i ];
                    Faction Faction = World_AIW2.Instance.Factions[ i ];
                    Faction.DoAfterAllCreationEvents( Config );
                }
                // Relationships and team colours are set in a third pass, after every faction has
                // run its after-creation events.
                for ( int i = 0; i < World_AIW2.Instance.Factions.Count; i++ )
                {
                    Faction faction = World_AIW2.Instance.Factions[ i ];
                    faction.Implementation.SetStartingFactionRelationships( faction );
                    faction.SyncTeamColorToAndFromOthersIfNeeded();
                }
                World.Instance.AllowOtherPlayersToConnect = true;
                #endregion

                #region Galaxies
                MapgenLogger.WriteHeaderStringIfActive("Galaxies");
                World_AIW2.Instance.CreateGalaxies( context );
                #endregion

                #region Game Start Logic For Galaxy Settings

                MapgenLogger.WriteHeaderStringIfActive("DoGameStartLogic");
                // A setting's start logic runs only when it is not deprecated, has an
                // implementation, and holds a non-zero int or a non-empty string. For example, a
                // bool stored as 0 with no string is skipped.
                for ( int i = 0; i < AIWar2GalaxySettingTable.Instance.Rows.Count; i++ )
                {
                    AIWar2GalaxySetting row = AIWar2GalaxySettingTable.Instance.Rows[ i ];
                    if ( row == null ||
                         row.Deprecated ||
                         row.OptionalImplementation == null )
                        continue;
                    int intValue = World_AIW2.Instance.SetupStoredLongTerm.GetIntBySetting( row );
                    string stringValue = World_AIW2.Instance.SetupStoredLongTerm.GetStringBySetting( row );
                    if ( intValue != 0 ||
                         ( stringValue != null && stringValue.Length > 0 ) ) //something is set for this setting, as opposed to a nulled out bool
                    {
                        if ( MapgenLogger.IsActive )
                            MapgenLogger.Log( "AIWar2GalaxySetting: " + row.InternalName + " OptionalImplementation.DoGameStartLogic( " + intValue + " )" );
                        row.OptionalImplementation.DoGameStartLogic( context, intValue, stringValue );
                    }
                }
                #endregion

                // These flags are set only when every step above finished without throwing. When
                // the scenario skips game setup the world is unpaused; otherwise it enters the
                // setup phase.
                Engine_Universal.WorkThreadGaveOkOnRendering = true;
                World.Instance.IsLoaded = true;
                if ( World_AIW2.Instance.SetupStoredLongTerm.Scenario.Implementation.GetShouldSkipGameSetup() )
                    World.Instance.IsPaused = false;
                else
                    World_AIW2.Instance.InSetupPhase = true;
            }
            catch ( Exception e )
            {
                // Errors go both to the mapgen log and to the engine's record for the current
                // mapgen, and the method still returns true.
                MapgenLogger.Log( "MAPGEN ERROR: " + e );
                Engine_AIW2.Instance.LogErrorDuringCurrentMapGen( "MAPGEN ERROR: " + e );
            }
            finally
            {
                // Elapsed time is read here, before Stop, and it is written even when generation
                // threw.
                MapgenLogger.Log( "MapgenTime: " + mapgenTimer.ElapsedMilliseconds + "ms" );
                MapgenLogger.EndLog();
            }
            mapgenTimer.Stop();

            return true;
        }

        private static void WaitUntilDebugKerningXIsEqualToOrGreaterThan( int Trigger )
        {
        }
    } //Mapgen
}
