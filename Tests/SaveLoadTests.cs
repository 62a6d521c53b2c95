/*
 * Exercises saving and loading through the console's save and load commands. A battle saved
 * mid-fight must reload as an identical world, log included, and then play on frame for frame the
 * same; missing, too-old and truncated saves must be refused or reported. Describe flattens the
 * world into a string, and PlayOnFromThePause records 100 such strings, so string equality serves
 * as world equality. Saves land in a Save folder under the fixture's PlayerDataDirectory with
 * Engine_Universal.SaveMainExtension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using IxsaTia;
using LanriMex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The save and load job through the console's save and load commands, and the message log
    /// kept with the world. A fresh start cannot be had in one test process (the tables are
    /// static), so a save is loaded after going back to the main menu, which clears the world.
    /// Each test goes back to the main menu after it.
    /// </summary>
    [Collection( "Started game" )]
    public class SaveLoadTests : IDisposable
    {
        /// <summary>
        /// Fixture shared by the "Started game" collection; its PlayerDataDirectory locates the
        /// Save folder.
        /// </summary>
        private readonly StartTests.StartedGame game;

        public SaveLoadTests( StartTests.StartedGame Game )
        {
            game = Game;
        }

        public void Dispose()
        {
            Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();
        }

        /// <summary>
        /// A 12-planet lattice with one AI, generated and then unpaused by its first automatic
        /// unpause.
        /// </summary>
        private static void StartGame()
        {
            StartTests.StartedGame.StartGame( "newgame Lattice 5 12 1", true );
        }

        /// <summary>
        /// Unpauses, and gives the world as Describe gives it after each of the next 100 sim
        /// frames.
        /// </summary>
        private static List<string> PlayOnFromThePause()
        {
            // Unpause goes through the command queue like pause, so it lands on the first stepped
            // frame; the original and the reloaded run take the same path, which keeps the two
            // lists comparable.
            Uniterm.Execute( "sim unpause" );
            List<string> frames = new List<string>();
            // One snapshot per frame, so a divergence between the two runs shows at the exact
            // frame where it first appears.
            while ( frames.Count < 100 )
            {
                Uniterm.Execute( "sim step 1" );
                frames.Add( Describe() );
            }
            return frames;
        }

        /// <summary>
        /// Game time, each faction's resources, fleets, each planet's owner with its ships (orders,
        /// damage) and shots in flight, and the message log. Shots are listed by ID, as a load packs
        /// the lists that the original leaves with gaps.
        /// </summary>
        private static string Describe()
        {
            World_AIW2 world = World_AIW2.Instance;
            StringBuilder builder = new StringBuilder();
            builder.Append( "frame " ).Append( world.CurrentFrameNumber ).Append( " second " ).Append( world.GameSecond ).Append( '\n' );
            foreach ( Faction faction in world.Factions )
                builder.Append( faction.SpecialFactionData.InternalName ).Append( " metal " ).Append( faction.StoredMetal ).Append( " science " ).Append( faction.StoredScience ).Append( '\n' );
            foreach ( Fleet fleet in world.Fleets )
                builder.Append( "fleet " ).Append( fleet.FleetID ).Append( ' ' ).Append( fleet.Category ).Append( ' ' ).Append( fleet.MemberGroups.Count ).Append( ' ' ).Append( fleet.HasBeenSetUp )
                    .Append( ' ' ).Append( fleet.Centerpiece.PrimaryKeyID ).Append( '\n' );
            foreach ( Planet planet in world.Galaxies[0].Planets )
            {
                // The owner is written as a faction index, a value that compares equal before and
                // after a reload, unlike an object reference.
                builder.Append( planet.Name ).Append( planet.GalaxyLocation ).Append( " owner " ).Append( planet.GetControllingFaction().FactionIndex ).Append( '\n' );
                planet.DoForEntities( delegate ( GameEntity_Squad ship )
                {
                    builder.Append( ship.PrimaryKeyID ).Append( ' ' ).Append( ship.TypeData.InternalName ).Append( ship.WorldLocation ).Append( " hull " ).Append( ship.HullPointsLost )
                        .Append( " shield " ).Append( ship.ShieldPointsLost ).Append( ' ' ).Append( ship.Orders.Behavior ).Append( " orders " ).Append( ship.Orders.QueuedOrders.Count ).Append( '\n' );
                    return DelReturn.Continue;
                } );
                // Shots are collected into a SortedDictionary keyed by ID, so they come out in ID
                // order whatever order the planet iterates them in.
                SortedDictionary<int, string> shots = new SortedDictionary<int, string>();
                planet.DoForEntities( delegate ( GameEntity_Shot shot )
                {
                    shots[shot.PrimaryKeyID] = "shot " + shot.PrimaryKeyID + shot.WorldLocation + " from " + shot.Origin.ParentEntity.PrimaryKeyID + " at " + shot.Target.PrimaryKeyID + '\n';
                    return DelReturn.Continue;
                } );
                foreach ( string shot in shots.Values )
                    builder.Append( shot );
            }
            foreach ( MessageLogEntry entry in World.Instance.MessageLog.Entries )
                builder.Append( entry.Message ).Append( " at " ).Append( ( (MessageLogEntryGameSpecificData)entry.GameSpecificData ).RelatedPlanetIndex ).Append( '\n' );
            return builder.ToString();
        }

        [Fact]
        public void ASavedBattleLoadsAsTheSameWorldWithItsLogAndPlaysOnTheSame()
        {
            StartGame();
            // The player's fleet fights at a neighbouring AI planet, and a refused hack goes into
            // the log.
            string fighters = SimulationTests.PlayerShipIDs( "Fighter" );
            // Fighters and the flagship are sent to the neighbouring AI planet; the helpers from
            // SimulationTests read the home planet of the game just started.
            Uniterm.Execute( "sim goto " + fighters + "," + SimulationTests.PlayerShipIDs( "FleetFlagship" ) + " " + SimulationTests.NeighbouringAIPlanet().PlanetIndex );
            // A fighter hacking the home command station is expected to be refused, which puts the
            // refusal text into the non-sim notification list.
            Uniterm.Execute( "hack DownloadScience " + fighters.Split( ',' )[0] + " " + SimulationTests.HomePlanet().GetCommandStationOrNull().PrimaryKeyID );
            // 400 frames let the fleet reach the neighbour and start firing, so the save is taken
            // with shots in flight.
            Uniterm.Execute( "sim step 400" );
            string refusal = "Fighter cannot hack Home Command Station with Download Science.";
            Assert.Equal( refusal, Engine_AIW2.NonSimNotificationList_Display.GetInUseList()[0].StringForComparison1 );
            // Paused for the save, as a load is.
            Uniterm.Execute( "sim pause" );
            // The pause is queued for the next frame, so two steps make sure it has taken effect
            // before saving.
            Uniterm.Execute( "sim step 2" );

            Assert.Equal( "Saved a", Uniterm.Execute( "save a" ) );
            // Taken right after saving, so it describes exactly what the load should rebuild.
            string saved = Describe();
            Assert.Contains( "shot ", saved );
            // Plays on from the saved state to record the reference 100 frames before quitting.
            List<string> next = PlayOnFromThePause();

            Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();
            string errorBefore = Engine_Universal.LastErrorText;
            Assert.Equal( "Loaded a", Uniterm.Execute( "load a" ) );
            Assert.Equal( errorBefore, Engine_Universal.LastErrorText );
            Assert.Equal( saved, Describe() );
            Assert.Equal( RunStatus.Running, Engine_Universal.RunStatus );
            Assert.True( World.Instance.IsLoaded );
            // The notification shown before the save is shown again after the load.
            Assert.Equal( refusal, Engine_AIW2.NonSimNotificationList_Display.GetInUseList()[0].StringForComparison1 );
            // The loaded world starts paused, like the world at the save, so both calls to
            // PlayOnFromThePause start from the same state.
            Assert.True( World.Instance.IsPaused );
            Assert.Equal( next, PlayOnFromThePause() );
            Assert.Equal( errorBefore, Engine_Universal.LastErrorText );
        }

        [Fact]
        public void AMissingSaveOrOneOlderThanTheCutOffIsRefusedAndTheGameGoesOn()
        {
            StartGame();
            Galaxy galaxy = World_AIW2.Instance.Galaxies[0];
            Assert.Equal( "No save named nosuch", Uniterm.Execute( "load nosuch" ) );

            // Written by a version from before the cut-off for worlds.
            Directory.CreateDirectory( game.PlayerDataDirectory + "Save" );
            // A hand-written stub in place of a real save, which the loader reads as coming from
            // before the cut-off.
            File.WriteAllText( game.PlayerDataDirectory + "Save/old" + Engine_Universal.SaveMainExtension, "SettingsConvertedToXML\nsi36" );
            int popupsBefore = Engine_Universal.CurrentPopups.Count;
            // The refusal is both returned to the console and shown in the popup added after
            // popupsBefore.
            Assert.Equal( "Could not load old: version 0.880 is too old", Uniterm.Execute( "load old" ) );
            Assert.Contains( "which is too old", Engine_Universal.CurrentPopups[popupsBefore].BodyText );
            // The running galaxy is untouched and the game keeps running.
            Assert.Same( galaxy, World_AIW2.Instance.Galaxies[0] );
            Assert.Equal( RunStatus.Running, Engine_Universal.RunStatus );
        }

        [Fact]
        public void ADamagedSaveIsLoggedAsAnErrorAndLeavesTheMainMenu()
        {
            StartGame();
            Uniterm.Execute( "save damaged" );
            string path = game.PlayerDataDirectory + "Save/damaged" + Engine_Universal.SaveMainExtension;
            string text = File.ReadAllText( path );
            // Keeps only the first half of the file (integer division, so 101 characters keep 50),
            // cutting the save off partway through.
            File.WriteAllText( path, text.Substring( 0, text.Length / 2 ) );
            string errorBefore = Engine_Universal.LastErrorText;

            Assert.StartsWith( "Could not load damaged: ", Uniterm.Execute( "load damaged" ) );
            Assert.NotEqual( errorBefore, Engine_Universal.LastErrorText );
            // Unlike a too-old save, a damaged one has already torn down the game: the engine is
            // left on the main menu with no world loaded.
            Assert.Equal( RunStatus.OnMainMenu, Engine_Universal.RunStatus );
            Assert.False( World.Instance.IsLoaded );
        }

        [Fact]
        public void TheLastSaveAndTheLastGamesSetupAreReadBackWithTheSettings()
        {
            StartGame();
            WorldSetup played = World_AIW2.Instance.SetupStoredLongTerm;
            // A name containing '&' checks that such a character is stored and read back
            // unchanged.
            Uniterm.Execute( "save R&D" );
            // Rereading the settings from disk shows the save recorded the file name and setup
            // there, not just in memory.
            GameSettings.LoadFromDisk();
            Assert.Equal( "R&D", GameSettings.Current.LastSavegameFile );
            WorldSetup last = GameSettings_AIW2.Current.LastSetup;
            // Assert.Same: the read-back setup refers to the very same scenario object as the
            // played one.
            Assert.Same( played.Scenario, last.Scenario );
            Assert.NotEmpty( last.FactionConfigurations );
            // Faction configurations are compared in order by their FactionData.
            Assert.Equal( played.FactionConfigurations.ConvertAll( Configuration => Configuration.FactionData ), last.FactionConfigurations.ConvertAll( Configuration => Configuration.FactionData ) );
        }

        [Fact]
        public void AnIronmanGameSavesToItsOneIronmanFile()
        {
            // The flag is set only around StartGame, so this game picks it up and later tests
            // start non-ironman games.
            GameSettings.Current.LastIronman = true;
            StartGame();
            GameSettings.Current.LastIronman = false;
            Assert.Equal( "Ironman_1", World.Instance.AutosaveIronmanName );
            Uniterm.Execute( "save mine" );
            // A save under any name goes to the game's ironman file and no file of the requested
            // name is written.
            Assert.True( File.Exists( game.PlayerDataDirectory + "Save/Ironman_1" + Engine_Universal.SaveMainExtension ) );
            Assert.False( File.Exists( game.PlayerDataDirectory + "Save/mine" + Engine_Universal.SaveMainExtension ) );
        }
    }
}
