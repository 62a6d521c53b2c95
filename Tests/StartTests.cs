using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Host;
using IxsaTia;
using LanriMex;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer( "Tests.StartTests+RunFirst", "Tests" )]

namespace Tests
{
    /// <summary>
    /// Starts the program as Host does (the same scene and start-up code, GameData from the build
    /// output, a temporary player-data folder) and checks the start, the console and the plug-ins.
    /// </summary>
    /// <summary>
    /// Every test that needs the running program is in this collection and shares one start.
    /// </summary>
    [CollectionDefinition( "Started game" )]
    public class StartedGameCollection : ICollectionFixture<StartTests.StartedGame>
    {
    }

    [Collection( "Started game" )]
    public class StartTests
    {
        /// <summary>
        /// The program, started once for these tests: the engine keeps its tables in static
        /// state, so it starts once a process, as Host does. Quits when the tests are done.
        /// </summary>
        public class StartedGame : IDisposable
        {
            public readonly string PlayerDataDirectory = Path.Combine( Path.GetTempPath(), "start_" + Path.GetRandomFileName() ) + "/";
            public readonly string ErrorTextAtStart;
            public readonly List<Exception> ExceptionsAtStart;
            public readonly RunStatus RunStatusAtStart;
            public readonly GameViewMode ViewModeAtStart;
            public readonly List<SpecialFactionData> LastSetupFactionsAtStart;

            public StartedGame()
            {
                Engine_Universal.CurrentBaseDirectory = AppContext.BaseDirectory;
                Engine_Universal.CurrentGameDataDirectory = AppContext.BaseDirectory + "GameData/";
                Engine_Universal.CurrentPlayerDataDirectory = PlayerDataDirectory;
                Engine_Universal.LastErrorText = string.Empty;
                // The settings an earlier game left, whose last setup names rows of the game's tables.
                Directory.CreateDirectory( PlayerDataDirectory );
                File.WriteAllText( PlayerDataDirectory + "newsettings.dat", "<root GameVersion=\"1.008\" AllTimeStatistics=\"i2026,i348,i69,\" LastSetup_Scenario=\"Standard\" LastSetup_FactionConfigurations=\"i1,si6,Player,si11,HumanPlayer,si4,Blue,si5,White,si12,StarterFleet,si20,StarterBattlestation,si19,StarterSupportFleet,b1,i-1,,\" />" );
                GameScene.Build();
                for ( int frame = 0; frame < 1000 && !Engine_Universal.HasFinishedInitialization; frame++ )
                    PlayerLoop.RunFrame( 0.016f );
                // Some frames at the main menu as well.
                for ( int frame = 0; frame < 30; frame++ )
                    PlayerLoop.RunFrame( 0.016f );
                ErrorTextAtStart = Engine_Universal.LastErrorText;
                ExceptionsAtStart = PlayerLoop.Exceptions.ToList();
                RunStatusAtStart = Engine_Universal.RunStatus;
                ViewModeAtStart = Engine_AIW2.Instance.CurrentGameViewMode;
                LastSetupFactionsAtStart = GameSettings_AIW2.Current.LastSetup.FactionConfigurations.ConvertAll( Configuration => Configuration.FactionData );
            }

            public static void RunFrames( int Count )
            {
                for ( int frame = 0; frame < Count; frame++ )
                    PlayerLoop.RunFrame( 0.016f );
            }

            /// <summary>
            /// Types the line and runs frames until the work thread has finished the map (and, if
            /// asked, until the game's first automatic unpause); gives the console's answer.
            /// </summary>
            public static string StartGame( string Line, bool UntilUnpaused )
            {
                string answer = Uniterm.Execute( Line );
                for ( int frame = 0; frame < 1000 && ( frame < 5 || Engine_Universal.WorkThreadIsRunning || ( UntilUnpaused && World.Instance.IsPaused ) ); frame++ )
                {
                    PlayerLoop.RunFrame( 0.016f );
                    Thread.Sleep( 5 );
                }
                return answer;
            }

            public void Dispose()
            {
                PlayerLoop.Quit();
            }
        }

        /// <summary>
        /// Runs these tests before the others, whose own test tables the start's checks across
        /// all loaded tables would otherwise see.
        /// </summary>
        public class RunFirst : ITestCollectionOrderer
        {
            public IEnumerable<ITestCollection> OrderTestCollections( IEnumerable<ITestCollection> TestCollections )
            {
                return TestCollections.OrderBy( Collection => Collection.DisplayName == "Started game" ? 0 : 1 );
            }
        }

        private readonly StartedGame game;

        public StartTests( StartedGame Game )
        {
            game = Game;
        }

        [Fact]
        public void StartLoadsEverythingWithNoErrorAndReachesTheMainMenu()
        {
            Assert.Equal( string.Empty, game.ErrorTextAtStart );
            Assert.Empty( game.ExceptionsAtStart );
            Assert.True( Engine_Universal.HasFinishedInitialization );
            Assert.Equal( RunStatus.OnMainMenu, game.RunStatusAtStart );
            Assert.Equal( GameViewMode.ModalMenu, game.ViewModeAtStart );
            // The last game's setup came back from the settings, its rows found by name.
            Assert.Equal( new[] { SpecialFactionDataTable.Instance.GetRowByName( "HumanPlayer" ) }, game.LastSetupFactionsAtStart );
            // Every ship model passed the visual layer's check as its type loaded.
            string log = File.ReadAllText( game.PlayerDataDirectory + "ZenmevelDebugLog.txt" );
            Assert.Contains( "Init stage: World", log );
            Assert.DoesNotContain( "Errors on", log );
            // The balance dump has its header and a line for each ship type.
            string[] balance = File.ReadAllLines( game.PlayerDataDirectory + "GameEntityReferenceData.csv" );
            Assert.StartsWith( "Title,", balance[0] );
            Assert.Contains( balance, Line => Line.Contains( ",AI Command Station," ) );
        }

        [Fact]
        public void TypedCommandsRunAndAnUnknownOneIsAnswered()
        {
            Assert.Equal( "fullscreen = True", Uniterm.Execute( "fullscreen true" ) );
            Assert.Equal( "fullscreen = True", Uniterm.Execute( "fullscreen" ) );
            Assert.True( Screen.fullScreen );
            Assert.Equal( "Screenshot saved to a.png", Uniterm.Execute( "screenshot a.png" ) );
            Assert.Equal( "Unknown command: nosuchcommand", Uniterm.Execute( "nosuchcommand 1" ) );
        }

        [Fact]
        public void APlugInClassNamedInXmlLoadsAndItsDllSetupRunsOnce()
        {
            Assert.True( ExternalCoreConstants.Instance.GameSaverClass.IsValidImplementation );
            SimPlanner planner = SimPlanner.Instance;
            Assert.NotNull( planner );
            Assert.Equal( "External", planner.GetType().Assembly.GetName().Name );

            // Loading from the same DLL again finds it loaded and does not run its setup again.
            Engine_Universal.CurrentGameDataDirectory = AppContext.BaseDirectory + "GameData/";
            IGameSaver saver = ExternalCoreConstants.Instance.GameSaverClass.CreateNewInstance();
            Assert.Same( planner.GetType().Assembly, saver.GetType().Assembly );
            Assert.Same( planner, SimPlanner.Instance );
        }
    }
}
