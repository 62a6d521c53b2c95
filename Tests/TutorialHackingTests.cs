/*
 * Plays short games started from the console inside the one shared running program. The tests
 * cover a tutorial's forced setup and step advancement, objectives and notifications that move the
 * view to a planet, hacks and their point costs, and the test chamber's fixed spawns. Each game is
 * started by StartGame, which waits for the map and then runs the automatic first unpause. Dispose
 * afterwards returns to the main menu, so each test in the collection begins there. Game time
 * moves only through "sim step" commands, so a frame count maps straight to game time: 50 frames
 * are 5 game seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxsaTia;
using LanriMex;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tutorials, tips and objectives; hacking; the test chamber. Each test starts its game from
    /// the console and goes back to the main menu after it; sim frames are stepped with the sim
    /// command (ten to a game second).
    /// </summary>
    [Collection( "Started game" )]
    public class TutorialHackingTests : IDisposable
    {
        public void Dispose()
        {
            // Runs after every test in this class, so the next test, possibly from another class
            // sharing the started game, starts its own game from the menu.
            Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();
        }

        /// <summary>
        /// Types the line, runs frames until the map is made, then one sim frame, which executes
        /// the automatic first unpause.
        /// </summary>
        private static string StartGame( string Line )
        {
            // Passes false so the wait ends once the map is built. The single sim step that
            // follows then performs the first unpause in a known, counted frame.
            string answer = StartTests.StartedGame.StartGame( Line, false );
            Uniterm.Execute( "sim step 1" );
            return answer;
        }

        private static void PressTab()
        {
            // A sim frame follows the key so its effect is processed before the caller reads the
            // tutorial step or the view.
            Uniterm.Execute( "key Tab" );
            Uniterm.Execute( "sim step 1" );
        }

        private static GameEntity_Squad FirstSquad( FactionType Type, string TypeName )
        {
            // Walks every squad in the world and keeps the first whose faction type and internal
            // type name both match; Break ends the walk there. The result is null when no squad
            // matches.
            GameEntity_Squad result = null;
            World_AIW2.Instance.DoForEntities( delegate ( GameEntity_Squad squad )
            {
                if ( squad.PlanetFaction.Faction.Type != Type || squad.TypeData.InternalName != TypeName )
                    return DelReturn.Continue;
                result = squad;
                return DelReturn.Break;
            } );
            return result;
        }

        [Fact]
        public void ATutorialStartsWithItsForcedSetupAdvancesOnItsConditionsAndObjectivesAndMainMenuTipsAreListed()
        {
            // The main menu tips come in table order. "show tips" prints each tip's full text on
            // its own line in that same order, so splitting on newlines gives a matching sequence.
            Assert.Equal( "GalaxyMap,PlanetNames,Expand,Stacks,Shields", string.Join( ",", TipCategoryTable.MainMenuTips.Select( Tip => Tip.InternalName ) ) );
            Assert.Equal( TipCategoryTable.MainMenuTips.Select( Tip => Tip.FullText ), Uniterm.Execute( "show tips" ).Split( '\n' ) );

            Assert.Equal( "Starting tutorial FirstSteps", StartGame( "tutorial FirstSteps" ) );
            World_AIW2 world = World_AIW2.Instance;
            // The tutorial forces its own setup rather than using the command's or the last
            // game's: a Ring map with seed 7 and the human homeworld at planet index 3.
            Assert.Equal( "Ring", world.SetupStoredLongTerm.MapType.InternalName );
            Assert.Equal( 7, world.SetupStoredLongTerm.Seed );
            Planet home = world.Galaxies[0].GetFirstPlanetOf( PlanetPopulationType.HumanHomeworld );
            Assert.Equal( 3, home.PlanetIndex );
            Assert.True( world.SetupStoredLongTerm.Scenario.Implementation.IsTutorial() );

            Assert.Equal( GameViewMode.MainGameView, Engine_AIW2.Instance.CurrentGameViewMode );
            Assert.Equal( "Step 1: This is your home planet. Press Tab to open the galaxy map.", Uniterm.Execute( "tutorial" ) );
            PressTab();
            Assert.StartsWith( "Step 2: ", Uniterm.Execute( "tutorial" ) );
            // After the second step is shown, 40 sim frames (4 game seconds) leave the stage at
            // index 1, the second step counted from zero. Ten more frames, 5 seconds in all, bring
            // it to the third step.
            Uniterm.Execute( "sim step 40" );
            Assert.Equal( 1, world.TutorialStageIndex );
            Uniterm.Execute( "sim step 10" );
            Assert.Equal( "Step 3: Press Tab again to go back to your home planet.", Uniterm.Execute( "tutorial" ) );
            PressTab();
            // The second Tab completes the last step, so the console reports that the tutorial is
            // finished instead of a step text.
            Assert.Equal( "The tutorial is finished", Uniterm.Execute( "tutorial" ) );

            // The objectives window, when open, asks for the objectives themselves, not only their
            // count: taking each planet next to the home planet.
            List<string> expected = new List<string>();
            // One expected line per planet linked to the home planet, in the form the console
            // prints after its numbering.
            home.DoForLinkedNeighbors( delegate ( Planet neighbor )
            {
                expected.Add( "Planets to take: Take " + neighbor.Name );
                return DelReturn.Continue;
            } );
            // Each printed line starts with its number and a space, which Substring strips after
            // the first space. Both sides are sorted because the objectives' order is not what is
            // being tested.
            Assert.Equal( expected.OrderBy( Name => Name ), Uniterm.Execute( "show objectives" ).Split( '\n' ).Select( Line => Line.Substring( Line.IndexOf( ' ' ) + 1 ) ).OrderBy( Name => Name ) );
            // After the listing, the displayed count equals the number of neighbours, and the
            // generator is still set to produce only the count.
            Assert.Equal( expected.Count, ObjectiveGenerator.ObjectiveCount_Display );
            Assert.True( ObjectiveGenerator.ShouldOnlyGenerateObjectiveCount );
        }

        [Fact]
        public void ClickingAnObjectiveOrANotificationViewsItsPlanet()
        {
            // The arguments are map type, seed, planet count and AI count: a seed-5 lattice of 20
            // planets with one AI.
            StartGame( "newgame Lattice 5 20 1" );
            // The planet viewed right after the start is taken as the player's home.
            Planet home = Engine_AIW2.Instance.NonSim_GetPlanetBeingCurrentlyViewed();
            Planet valal = World_AIW2.Instance.GetPlanetByIndex( 1 );
            GameEntity_Squad flagship = FirstSquad( FactionType.Player, "FleetFlagship" );
            List<int> fleet = new List<int>();
            // Collects the ID of every squad in the flagship's fleet, so the whole fleet can be
            // ordered to move by one console line.
            flagship.FleetMembership.Fleet.DoForEntities( delegate ( GameEntity_Squad Squad )
            {
                fleet.Add( Squad.PrimaryKeyID );
                return DelReturn.Continue;
            } );
            Uniterm.Execute( "sim goto " + string.Join( ",", fleet ) + " 1" );
            // 600 sim frames give the fleet 60 game seconds to reach planet 1 and fight there.
            Uniterm.Execute( "sim step 600" );

            string[] objectives = Uniterm.Execute( "show objectives" ).Split( '\n' );
            // FindIndex is zero-based, so adding one gives the number the console printed in front
            // of Valal's objective.
            int number = Array.FindIndex( objectives, Line => Line.EndsWith( ": Take " + valal.Name ) ) + 1;
            Assert.Equal( number + ". Planets to take: Take " + valal.Name, objectives[number - 1] );
            Assert.Equal( "No objective 99", Uniterm.Execute( "show objective 99" ) );
            // Choosing the objective switches to the galaxy map and views Valal. The 100 render
            // frames let the camera settle before the test checks that Valal sits at the viewport
            // centre, to two decimals.
            Uniterm.Execute( "show objective " + number );
            Assert.Equal( GameViewMode.GalaxyMapView, Engine_AIW2.Instance.CurrentGameViewMode );
            Assert.Same( valal, Engine_AIW2.Instance.NonSim_GetPlanetBeingCurrentlyViewed() );
            StartTests.StartedGame.RunFrames( 100 );
            Vector3 valalPoint = ZenmevelMainGameVisuals.GalaxyViewCamera.WorldToViewportPoint( valal.GalaxyMapVisualObject.transform.position );
            Assert.Equal( 0.5, valalPoint.x, 2 );
            Assert.Equal( 0.5, valalPoint.y, 2 );

            // The planet view shows Valal's battle: the fleet's ships, and its shots' sound.
            Uniterm.Execute( "key Tab" );
            // Tab returns to the planet view, now of Valal. After 20 sim frames the flagship's
            // pooled object is shown, and one voice on the ShotFired sound's bus is playing that
            // sound's first clip.
            Uniterm.Execute( "sim step 20" );
            Assert.True( ( (ZenmevelInstancedRendererItem)flagship.InstancedRenderer ).ShownObject.activeSelf );
            ZenmevelSFXItem shotFired = (ZenmevelSFXItem)SFXItemTable.ItemsByName["ShotFired"];
            Assert.Contains( shotFired.Bus.SourceList, Voice => Voice.Source.isPlaying && Voice.Source.clip == shotFired.Clips[0].Clip );

            // A refused hack's notification names the hacker's planet.
            GameEntity_Squad support = FirstSquad( FactionType.Player, "SupportFlagship" );
            // The support flagship is still at home while the AI command station is elsewhere, so
            // the hack is refused and a notification is raised instead.
            Uniterm.Execute( "hack DownloadScience " + support.PrimaryKeyID + " " + FirstSquad( FactionType.AI, "AICommandStation" ).PrimaryKeyID );
            Uniterm.Execute( "sim step 1" );
            Assert.Equal( "1. Download Science needs the hacker at the target's planet.", Uniterm.Execute( "show notifications" ) );
            Assert.Equal( "No notification 2", Uniterm.Execute( "show notification 2" ) );
            // Choosing the notification views the hacker's planet, which is home and not the
            // target's planet.
            Uniterm.Execute( "show notification 1" );
            Assert.Same( home, Engine_AIW2.Instance.NonSim_GetPlanetBeingCurrentlyViewed() );
        }

        [Fact]
        public void ATutorialStepWhoseConditionIsNotMetDoesNotAdvance()
        {
            StartGame( "tutorial FirstSteps" );
            // Tab is never pressed, so 100 sim frames (10 game seconds) leave the tutorial on its
            // first step.
            Uniterm.Execute( "sim step 100" );
            Assert.Equal( 0, World_AIW2.Instance.TutorialStageIndex );
            Assert.StartsWith( "Step 1: ", Uniterm.Execute( "tutorial" ) );
        }

        [Fact]
        public void AHackRunsOverGameTimeCostsHackingPointsAndGrantsItsScience()
        {
            // The test chamber makes one planet whatever planet count is given: both "1 10 1" and
            // "1 20 1" report one planet.
            StartGame( "newgame TestChamber 1 10 1" );
            Faction player = World_AIW2.Instance.GetLocalPlayerFaction();
            GameEntity_Squad flagship = FirstSquad( FactionType.Player, "FleetFlagship" );
            GameEntity_Squad station = FirstSquad( FactionType.AI, "AICommandStation" );
            FInt hacking = player.StoredHacking;
            FInt science = player.StoredScience;

            Assert.Equal( "Hack DownloadScience queued", Uniterm.Execute( "hack DownloadScience " + flagship.PrimaryKeyID + " " + station.PrimaryKeyID ) );
            Uniterm.Execute( "sim step 1" );
            HackingEvent hack = flagship.ActiveHack;
            Assert.NotNull( hack );
            // One sim frame after queueing, the hack is active and 100 points have been taken at
            // its start.
            Assert.Equal( hacking - 100, player.StoredHacking );
            Uniterm.Execute( "sim step 50" );
            Assert.Same( hack, flagship.ActiveHack );
            // 50 frames later, 5 game seconds, another 5 points are gone, one per second, and the
            // same hack object is still running.
            Assert.Equal( hacking - 105, player.StoredHacking );
            Uniterm.Execute( "sim step 50" );
            Assert.Null( flagship.ActiveHack );
            Assert.Equal( 10, hack.HackEndTime - hack.HackStartTime );
            // After 100 frames the hack is over: it lasted 10 units from start to end, and the
            // cost is 100 upfront plus 10 over time, 110 in all. This matches HackingPointsSpent,
            // and the 500 science is granted at the end.
            Assert.Equal( hacking - 110, player.StoredHacking );
            Assert.Equal( (FInt)110, hack.HackingPointsSpent );
            Assert.Equal( science + 500, player.StoredScience );
            Assert.False( hack.WasCancelled );
        }

        [Fact]
        public void AHackWithoutEnoughHackingPointsIsRefused()
        {
            StartGame( "newgame TestChamber 1 10 1" );
            Faction player = World_AIW2.Instance.GetLocalPlayerFaction();
            GameEntity_Squad flagship = FirstSquad( FactionType.Player, "FleetFlagship" );
            // 50 points is below the 100 a hack takes at its start, so the hack is refused and the
            // points stay untouched.
            player.StoredHacking = 50;
            Uniterm.Execute( "hack DownloadScience " + flagship.PrimaryKeyID + " " + FirstSquad( FactionType.AI, "AICommandStation" ).PrimaryKeyID );
            Uniterm.Execute( "sim step 1" );
            Assert.Null( flagship.ActiveHack );
            Assert.Equal( (FInt)50, player.StoredHacking );
            Assert.StartsWith( "1. Not enough hacking points for ", Uniterm.Execute( "show notifications" ) );
            // A new game shows only its own notifications.
            StartGame( "newgame TestChamber 1 10 1" );
            Assert.Equal( "None", Uniterm.Execute( "show notifications" ) );
        }

        [Fact]
        public void ATestChamberSpawnsExactlyItsListedUnitsWithFullVisionNoPauseAndNoVictory()
        {
            Assert.Equal( "Generating TestChamber map, seed 1, 1 planets, 1 AI faction(s)", StartGame( "newgame TestChamber 1 20 1" ) );
            Assert.True( Engine_AIW2.Instance.IsTestChamber );
            Assert.Single( World_AIW2.Instance.Galaxies[0].Planets );
            Planet planet = World_AIW2.Instance.Galaxies[0].Planets[0];
            // Each expected line is built from one of the row's spawn instructions: its faction
            // type, its entity type and the combat centre moved by the instruction's offset.
            List<string> expected = TestChamberTable.Instance.GetRowByName( "TestChamber" ).Instructions
                .Select( Spawn => Spawn.FactionType + " " + Spawn.EntityType.InternalName + " " + ( Engine_AIW2.Instance.CombatCenter + ZenmevelPoint.Create( Spawn.SpawnXOffset, Spawn.SpawnYOffset ) ) ).ToList();
            List<string> spawned = new List<string>();
            World_AIW2.Instance.DoForEntities( delegate ( GameEntity_Squad squad )
            {
                spawned.Add( squad.PlanetFaction.Faction.Type + " " + squad.TypeData.InternalName + " " + squad.WorldLocation );
                return DelReturn.Continue;
            } );
            // The sorted lists are compared whole, so any squad beyond the listed spawns, or any
            // misplaced spawn, fails the test.
            Assert.Equal( expected.OrderBy( Line => Line ), spawned.OrderBy( Line => Line ) );

            Assert.True( planet.GetDoHumansHaveVision() );
            Assert.False( World.Instance.IsPaused );
            // The AI holds no king unit here, which would be a player victory anywhere else.
            Uniterm.Execute( "sim step 20" );
            // Twenty sim frames, two game seconds, pass without the campaign concluding.
            Assert.Equal( CampaignConclusionType.None, World.Instance.ConclusionType );
        }
    }
}
