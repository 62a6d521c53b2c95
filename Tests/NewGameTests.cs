/*
 * Checks map generation started through the console's newgame command: the same seed and map type
 * must rebuild an identical galaxy, and changing either must give a different one. Bad setups must
 * be refused or reported without disturbing the running world. Each test calls
 * StartTests.StartedGame.StartGame, which returns the command's reply, and then inspects the first
 * galaxy of World_AIW2. The shared fixture supplies the player data directory where MapGen.txt is
 * written.
 */
using System;
using System.IO;
using System.Text;
using IxsaTia;
using LanriMex;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The new game job: the console's newgame command sets the lobby's setup and starts the game,
    /// the map is generated on the work thread while frames run, and the world runs after it.
    /// Each test starts its own game and goes back to the main menu after it, as the program was.
    /// </summary>
    [Collection( "Started game" )]
    public class NewGameTests : IDisposable
    {
        /// <summary>
        /// Fixture shared by the "Started game" collection; here only its PlayerDataDirectory is
        /// used, to find the map generation log.
        /// </summary>
        private readonly StartTests.StartedGame game;

        public NewGameTests( StartTests.StartedGame Game )
        {
            game = Game;
        }

        public void Dispose()
        {
            // Quitting clears the world, so the next test in the collection, which shares the
            // engine's static state, starts its own game from the main menu.
            Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();
        }

        /// <summary>
        /// Each planet's name, position, links and population type, and what each faction has on it.
        /// </summary>
        private static string DescribeGalaxy()
        {
            StringBuilder builder = new StringBuilder();
            Galaxy galaxy = World_AIW2.Instance.Galaxies[0];
            for ( int i = 0; i < galaxy.Planets.Count; i++ )
            {
                Planet planet = galaxy.Planets[i];
                // Name, location and population type are appended without separators, since the
                // string is only ever compared whole against another description.
                builder.Append( planet.Name ).Append( planet.GalaxyLocation ).Append( planet.PopulationType ).Append( ':' );
                planet.DoForLinkedNeighbors( delegate ( Planet neighbor )
                {
                    // Neighbours are written by index rather than by object, so two separately
                    // generated galaxies with the same layout describe alike.
                    builder.Append( neighbor.PlanetIndex ).Append( ',' );
                    return DelReturn.Continue;
                } );
                for ( int j = 0; j < planet.Factions.Count; j++ )
                    builder.Append( ' ' ).Append( planet.Factions[j].Entities.Count );
                builder.Append( '\n' );
            }
            return builder.ToString();
        }

        [Fact]
        public void ANewGameIsTheSameForTheSameSeedAndMapTypeAndRunsWhenGenerated()
        {
            Uniterm.Execute( "setting Debug_WriteMapgenLog true" );
            // The old log is deleted first so the Contains check further down can only pass on
            // what this run wrote.
            File.Delete( game.PlayerDataDirectory + "MapGen.txt" );
            // Error text and popup count are captured so the asserts below can show that
            // generation added neither.
            string errorBefore = Engine_Universal.LastErrorText;
            int popupsBefore = Engine_Universal.CurrentPopups.Count;
            Assert.Equal( "Generating Lattice map, seed 5, 20 planets, 1 AI faction(s)", StartTests.StartedGame.StartGame( "newgame Lattice 5 20 1", false ) );

            // StartGame was called with false and has returned, so by now the work thread has
            // finished and the world is running on the galaxy map.
            Assert.False( Engine_Universal.WorkThreadIsRunning );
            Assert.Equal( RunStatus.Running, Engine_Universal.RunStatus );
            Assert.True( World.Instance.IsLoaded );
            Assert.Equal( GameViewMode.GalaxyMapView, Engine_AIW2.Instance.CurrentGameViewMode );
            Assert.Equal( errorBefore, Engine_Universal.LastErrorText );
            Assert.Equal( popupsBefore, Engine_Universal.CurrentPopups.Count );
            Galaxy galaxy = World_AIW2.Instance.Galaxies[0];
            Assert.Equal( 20, galaxy.Planets.Count );
            Assert.All( galaxy.Planets, planet => Assert.True( planet.Name.Length > 0 && planet.GetLinkedNeighborCount() > 0 ) );
            Planet human = galaxy.GetFirstPlanetOf( PlanetPopulationType.HumanHomeworld );
            Planet ai = galaxy.GetFirstPlanetOf( PlanetPopulationType.AIHomeworld );
            Assert.Equal( FactionType.Player, human.GetCommandStationOrNull().PlanetFaction.Faction.Type );
            Assert.Equal( FactionType.AI, ai.GetCommandStationOrNull().PlanetFaction.Faction.Type );
            Assert.True( World_AIW2.Instance.GetLocalPlayerFaction().Entities.Count > 3 );
            Assert.Contains( "Planet 19 ", File.ReadAllText( game.PlayerDataDirectory + "MapGen.txt" ) );
            string galaxyDescription = DescribeGalaxy();

            // Changing only the seed (5 to 6), then only the map type (Lattice to Ring), must each
            // change the description; going back to Lattice 5 must reproduce the first one
            // exactly.
            StartTests.StartedGame.StartGame( "newgame Lattice 6 20 1", false );
            Assert.NotEqual( galaxyDescription, DescribeGalaxy() );
            StartTests.StartedGame.StartGame( "newgame Ring 5 20 1", false );
            Assert.NotEqual( galaxyDescription, DescribeGalaxy() );
            StartTests.StartedGame.StartGame( "newgame Lattice 5 20 1", false );
            Assert.Equal( galaxyDescription, DescribeGalaxy() );
            // Turns the log back off so later tests in the process do not write MapGen.txt.
            Uniterm.Execute( "setting Debug_WriteMapgenLog false" );
        }

        [Fact]
        public void AnUnknownMapTypeIsLoggedByTheTableAndASetupWithNoAIIsRefusedAndNeitherStartsAnything()
        {
            StartTests.StartedGame.StartGame( "newgame Lattice 5 20 1", false );
            Galaxy galaxy = World_AIW2.Instance.Galaxies[0];

            // The console answers the unknown type itself, while the table lookup records the
            // missing name in LastErrorText.
            Assert.Equal( "No map type named Spiral", Uniterm.Execute( "newgame Spiral 5 20 1" ) );
            Assert.Contains( "InternalName='Spiral' but it's not there", Engine_Universal.LastErrorText );
            // Zero AI factions is refused through StartGame's reply; Assert.Same then shows
            // neither refusal replaced the galaxy, and the old game still steps.
            Assert.Equal( "A game needs at least one AI faction", StartTests.StartedGame.StartGame( "newgame Lattice 5 12 0", false ) );
            Assert.Same( galaxy, World_AIW2.Instance.Galaxies[0] );
            Assert.StartsWith( "Frame ", Uniterm.Execute( "sim step 10" ) );
        }

        [Fact]
        public void TooFewPlanetsForTheFactionsIsAMapGenerationErrorAndAPlanetCountBelowTheMinimumIsRaised()
        {
            // Asking for 3 planets with 10 AIs: the reply already shows the count raised to 10,
            // yet 10 planets still leave the 10th AI without a homeworld.
            Assert.Equal( "Generating Ring map, seed 5, 10 planets, 10 AI faction(s)", StartTests.StartedGame.StartGame( "newgame Ring 5 3 10", false ) );
            ModalPopupData popup = Engine_Universal.CurrentPopups[Engine_Universal.CurrentPopups.Count - 1];
            // The newest popup is taken and removed so it does not stay open for the following
            // tests.
            Engine_Universal.CurrentPopups.Remove( popup );
            Assert.Equal( "Errors During Map Generation!", popup.HeaderText );
            Assert.Contains( "Not enough planets for the factions: 10 planets leave no homeworld for AI (AI faction 10 of 10).", popup.BodyText );
            // After the failed generation the setup is not marked for seeding details.
            Assert.False( World_AIW2.Instance.SetupStoredLongTerm.ShouldSeedDetailsYet );
        }
    }
}
