using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

namespace IxsaTia
{
    /// <summary>
    /// The engine host: the folders the game reads and writes, the game-specific engine, the run
    /// state and the shared helpers the engine code calls. Every folder path ends with "/", because
    /// callers append file and folder names to it directly.
    /// </summary>
    public static class Engine_Universal
    {
        #region Folders
        /// <summary>
        /// The environment variable that points the player data folder somewhere else, for example
        /// at a temporary folder for a test.
        /// </summary>
        public const string PlayerDataDirectoryEnvironmentVariable = "GAME_PLAYER_DATA";

        private static string currentBaseDirectory;
        private static string currentGameDataDirectory;
        private static string currentPlayerDataDirectory;

        /// <summary>
        /// The game's own folder, which holds GameData, Expansions, XMLMods and by default
        /// PlayerData. Unless set, it is the first folder at or above AppContext.BaseDirectory that
        /// has a GameData folder in it, or AppContext.BaseDirectory itself when none has.
        /// </summary>
        public static string CurrentBaseDirectory
        {
            get
            {
                if ( currentBaseDirectory == null )
                    currentBaseDirectory = WithTrailingSeparator( FindFolderHoldingGameData() );
                return currentBaseDirectory;
            }
            set { currentBaseDirectory = WithTrailingSeparator( value ); }
        }

        /// <summary>
        /// Unless set, the GameData folder inside CurrentBaseDirectory.
        /// </summary>
        public static string CurrentGameDataDirectory
        {
            get
            {
                if ( currentGameDataDirectory == null )
                    currentGameDataDirectory = CurrentBaseDirectory + "GameData/";
                return currentGameDataDirectory;
            }
            set { currentGameDataDirectory = WithTrailingSeparator( value ); }
        }

        /// <summary>
        /// Settings, profiles, saves and logs go here. Unless set, it is the folder named by the
        /// GAME_PLAYER_DATA environment variable, or else the PlayerData folder inside
        /// CurrentBaseDirectory. The folder is created when it is first read or set, since the
        /// writers put files straight into it.
        /// </summary>
        public static string CurrentPlayerDataDirectory
        {
            get
            {
                if ( currentPlayerDataDirectory == null )
                {
                    string fromEnvironment = Environment.GetEnvironmentVariable( PlayerDataDirectoryEnvironmentVariable );
                    if ( ZenmevelStrings.IsEmpty( fromEnvironment ) )
                        CurrentPlayerDataDirectory = CurrentBaseDirectory + "PlayerData/";
                    else
                        CurrentPlayerDataDirectory = fromEnvironment;
                }
                return currentPlayerDataDirectory;
            }
            set
            {
                currentPlayerDataDirectory = WithTrailingSeparator( value );
                Directory.CreateDirectory( currentPlayerDataDirectory );
            }
        }

        private static string FindFolderHoldingGameData()
        {
            DirectoryInfo folder = new DirectoryInfo( AppContext.BaseDirectory );
            while ( folder != null )
            {
                if ( Directory.Exists( Path.Combine( folder.FullName, "GameData" ) ) )
                    return folder.FullName;
                folder = folder.Parent;
            }
            return AppContext.BaseDirectory;
        }

        /// <summary>
        /// Uses "/" throughout, which every platform accepts, and makes sure the path ends with it.
        /// </summary>
        private static string WithTrailingSeparator( string Folder )
        {
            string result = Folder.Replace( '\\', '/' );
            if ( !result.EndsWith( "/" ) )
                result += "/";
            return result;
        }
        #endregion

        #region Host State
        /// <summary>
        /// The game's side of the engine. The loading routine sets it before anything constructs
        /// settings, profiles, accounts or the world.
        /// </summary>
        public static IGameSpecificEngine GameSpecificEngine;

        /// <summary>
        /// Null when the game runs locally with no network layer, which is then neither a client
        /// nor multiplayer.
        /// </summary>
        public static INetworkHandler NetworkHandler;

        /// <summary>
        /// When true, nothing that needs real engine assets (sprites, asset bundles, sounds, player
        /// prefs) is loaded, and the debug log goes to the console instead of the engine log.
        /// </summary>
        public static bool InUnitTestMode = false;

        /// <summary>
        /// Whether the game window has focus; while it does not, game input is blocked. The
        /// start-up component updates it when the focus changes.
        /// </summary>
        public static bool HasFocus = true;

        /// <summary>
        /// Extra debug output for developers. While it is off, turning profiling on is announced as
        /// an error message so it is not left on by mistake.
        /// </summary>
        public static bool DebugOutputOn = false;

        /// <summary>
        /// Set by the loading routine once all data has loaded and the game has been initialized.
        /// Per-frame logic waits for it.
        /// </summary>
        public static bool HasFinishedInitialization = false;

        /// <summary>
        /// Only a test may set this: the store stand-in reports that the game is not owned, so it
        /// stays false in every normal run.
        /// </summary>
        public static bool StoreReportsGameIsOwned = false;

        /// <summary>
        /// True unless the store says the game is owned. Achievements are not recorded in trial
        /// mode.
        /// </summary>
        public static bool IsTrialModeEffective
        {
            get { return !StoreReportsGameIsOwned; }
        }

        /// <summary>
        /// Starts at GameStart, the first value of the enum.
        /// </summary>
        public static RunStatus RunStatus { get; private set; }

        public static void SetRunStatus( RunStatus Status )
        {
            RunStatus = Status;
        }

        /// <summary>
        /// The text of the last entry logged as an error.
        /// </summary>
        public static string LastErrorText = string.Empty;

        /// <summary>
        /// Popups waiting to be shown, oldest first.
        /// </summary>
        public static readonly List<ModalPopupData> CurrentPopups = new List<ModalPopupData>();

        /// <summary>
        /// Messages for this player only, never sent to other players, each with the color it is
        /// shown in, oldest first.
        /// </summary>
        public static readonly List<Pair<string, Color>> LocalMessages = new List<Pair<string, Color>>();

        public static void AddLocalMessage( string Message, Color TextColor )
        {
            LocalMessages.Add( Pair<string, Color>.Create( Message, TextColor ) );
        }

        /// <summary>
        /// Queues a popup with an OK button that just closes it.
        /// </summary>
        public static void ShowInternalPopup( string Title, string Message )
        {
            ModalPopupData.CreateAndLogOKStyle( false, null, Title, Message, "OK" );
        }

        /// <summary>
        /// For randomness outside the simulation (music order, sound pitch, fresh map seeds), so it
        /// is seeded from the clock and differs from run to run.
        /// </summary>
        public static readonly RandomGenerator PermanentQualityRandom = new MersenneTwister( Environment.TickCount );

        /// <summary>
        /// Runs from the first use of this class. All frame part timings read their ticks from it,
        /// so their differences are comparable.
        /// </summary>
        public static readonly Stopwatch FramePartTimingsStopwatch = Stopwatch.StartNew();

        /// <summary>
        /// The timings being gathered for the current frame.
        /// </summary>
        public static FramePartTimings NewTimingsBeingBuilt = new FramePartTimings();

        /// <summary>
        /// One stopwatch per section of the world step, each adding up the time spent between
        /// BeginStopwatchSegment and EndStopwatchSegment for its section over all steps. A section's
        /// stopwatch is made the first time it begins.
        /// </summary>
        public static readonly ZenmevelEnumIndexedArray_PerformanceSegment<Stopwatch> SegmentStopwatches = new ZenmevelEnumIndexedArray_PerformanceSegment<Stopwatch>();

        public static void BeginStopwatchSegment( PerformanceSegment Segment )
        {
            if ( SegmentStopwatches[Segment] == null )
                SegmentStopwatches[Segment] = new Stopwatch();
            SegmentStopwatches[Segment].Start();
        }

        public static void EndStopwatchSegment( PerformanceSegment Segment )
        {
            SegmentStopwatches[Segment].Stop();
        }

        /// <summary>
        /// True only in the store build.
        /// </summary>
        public static bool IsSteamVersion = false;
        public static bool IsDeveloperMode = false;

        /// <summary>
        /// The frame's time steps, as the frame routine reads them from the engine.
        /// </summary>
        public static float GameDeltaTime = 0f;
        public static float SmoothDeltaTime = 0f;

        /// <summary>
        /// Which stages of the win and loss music have played in the current game.
        /// </summary>
        public static bool HasPlayedGameWin_Stage1 = false;
        public static bool HasPlayedGameWin_Stage2 = false;
        public static bool HasPlayedGameLoss_Stage1 = false;
        #endregion

        #region Work Thread State
        /// <summary>
        /// Shared between the main thread and the work thread that generates maps.
        /// </summary>
        public static bool WorkThreadIsRunning = false;
        public static bool WorkThreadWasInUseAtBeginningOfThisCycle = false;
        public static bool WorkThreadGaveOkOnRendering = false;
        public static bool WorkThreadStatedMapGenIsComplete = false;
        public static bool WorkThreadSignalThatMainThreadHasShutDown = false;
        public static int OnlyForCheckingContext_WorkThreadID = -1;
        /// <summary>
        /// Indexed by WorkThreadProgressType; null until the work thread is first started.
        /// </summary>
        public static int[] WorkThreadProgress;
        #endregion

        #region Threads
        private static int mainThreadID = -1;

        /// <summary>
        /// Call this from the main thread at start. Until it is called, the first thread that asks
        /// CalculateIsCurrentThreadMainThead is taken as the main thread.
        /// </summary>
        public static void RememberCurrentThreadAsMainThread()
        {
            mainThreadID = Thread.CurrentThread.ManagedThreadId;
        }

        public static bool CalculateIsCurrentThreadMainThead()
        {
            int currentID = Thread.CurrentThread.ManagedThreadId;
            Interlocked.CompareExchange( ref mainThreadID, currentID, -1 );
            return currentID == mainThreadID;
        }

        /// <summary>
        /// True when a network layer is present and this game is a client of another host.
        /// </summary>
        public static bool GetIsClientMode()
        {
            return NetworkHandler != null && NetworkHandler.GetIsClientMode();
        }

        /// <summary>
        /// True unless this game is a client of another host: a game with no network layer, or
        /// one played alone, is its own host.
        /// </summary>
        public static bool GetIsHostMode()
        {
            return !GetIsClientMode();
        }

        /// <summary>
        /// True when a network layer is present and says other players take part in this game.
        /// </summary>
        public static bool GetIsThisGameCurrentlyMultiplayer()
        {
            return NetworkHandler != null && NetworkHandler.GetIsThisGameCurrentlyMultiplayer();
        }

        /// <summary>
        /// Has the network layer, if there is one, start or stop listening for other players to
        /// match the game now running. Without one there is nothing to listen with.
        /// </summary>
        public static void CheckForStartOrStopServerListening()
        {
            if ( NetworkHandler != null )
                NetworkHandler.CheckForStartOrStopServerListening();
        }

        /// <summary>
        /// The platform the engine reports it is running on.
        /// </summary>
        public static RuntimePlatform GetApplicationPlatform()
        {
            return Application.platform;
        }
        #endregion

        #region Files
        private static readonly object fileWriteLock = new object();

        /// <summary>
        /// Appends the text to the file, creating the file and its folder as needed. With a
        /// MaxFileLength above 0, a file that would grow past that many bytes is started over with
        /// just this text, so the newest entries are always kept. IO errors reach the caller.
        /// </summary>
        public static void AppendTextToFile( string Filepath, string Text, int MaxFileLength )
        {
            lock ( fileWriteLock )
            {
                string folder = Path.GetDirectoryName( Filepath );
                if ( !ZenmevelStrings.IsEmpty( folder ) )
                    Directory.CreateDirectory( folder );

                bool startOver = false;
                if ( MaxFileLength > 0 && File.Exists( Filepath ) )
                    startOver = new FileInfo( Filepath ).Length + Encoding.UTF8.GetByteCount( Text ) > MaxFileLength;

                if ( startOver )
                    File.WriteAllText( Filepath, Text );
                else
                    File.AppendAllText( Filepath, Text );
            }
        }

        /// <summary>
        /// Writes the text and a line break to the named file in the player data folder. Append
        /// false replaces the file's old contents.
        /// </summary>
        public static void WriteToInfoFile( string FileName, string Text, bool Append )
        {
            WriteToInfoFile( FileName, Text, Append, 0 );
        }

        /// <summary>
        /// As the three-argument form, but first keeps up to NumberOfOldCopiesToKeep earlier
        /// versions of the file beside it: the current file becomes Name_old1.ext and older copies
        /// move up one number, the oldest beyond the limit being dropped. IO errors reach the caller.
        /// </summary>
        public static void WriteToInfoFile( string FileName, string Text, bool Append, int NumberOfOldCopiesToKeep )
        {
            string path = CurrentPlayerDataDirectory + FileName;
            lock ( fileWriteLock )
            {
                if ( File.Exists( path ) )
                {
                    if ( NumberOfOldCopiesToKeep > 0 )
                    {
                        for ( int i = NumberOfOldCopiesToKeep; i > 1; i-- )
                        {
                            string older = GetOldCopyPath( path, i - 1 );
                            if ( File.Exists( older ) )
                                File.Move( older, GetOldCopyPath( path, i ), true );
                        }
                        File.Copy( path, GetOldCopyPath( path, 1 ), true );
                    }
                    if ( !Append )
                        File.Delete( path );
                }
                AppendTextToFile( path, Text + Environment.NewLine, 0 );
            }
        }

        /// <summary>
        /// Writes an error entry to the named file in the player data folder: the time and the kind
        /// of error on one line, then the text. Append false replaces the file's old contents. IO
        /// errors reach the caller.
        /// </summary>
        public static void WriteToErrorFile( string FileName, string ErrorType, string Text, bool Append )
        {
            WriteToInfoFile( FileName, DateTime.Now + "\t" + ErrorType + Environment.NewLine + Text + Environment.NewLine, Append );
        }

        private static string GetOldCopyPath( string Filepath, int CopyNumber )
        {
            return Path.Combine( Path.GetDirectoryName( Filepath ),
                Path.GetFileNameWithoutExtension( Filepath ) + "_old" + CopyNumber + Path.GetExtension( Filepath ) );
        }

        /// <summary>
        /// The extension of a saved game's main file; the saver writes it and the save lists look
        /// for it.
        /// </summary>
        public const string SaveMainExtension = ".save";

        /// <summary>
        /// The characters that no file name may hold on any platform the game runs on, so a name
        /// made valid here is valid everywhere.
        /// </summary>
        private const string InvalidFilenameCharacters = "\\/:*?\"<>|";

        /// <summary>
        /// Replaces each character that may not stand in a file name, and each control character,
        /// with an underscore.
        /// </summary>
        public static string MakeValidFilename( string Filename )
        {
            StringBuilder result = new StringBuilder( Filename.Length );
            for ( int i = 0; i < Filename.Length; i++ )
            {
                char c = Filename[i];
                if ( c < ' ' || InvalidFilenameCharacters.IndexOf( c ) >= 0 )
                    result.Append( '_' );
                else
                    result.Append( c );
            }
            return result.ToString();
        }
        #endregion

        #region Loading
        /// <summary>
        /// Logs the loading stage that is starting. The loading coroutines yield what this returns:
        /// null, which hands the frame back so one frame passes between stages.
        /// </summary>
        public static object WriteNextInitStage( string StageText )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Init stage: " + StageText, Verbosity.DoNotShow );
            return null;
        }

        /// <summary>
        /// As above, for a stage that works through Total items and has reached item Current.
        /// </summary>
        public static object WriteNextInitStage( string StageText, int Current, int Total )
        {
            return WriteNextInitStage( StageText + " (" + Current + "/" + Total + ")" );
        }

        /// <summary>
        /// The loading coroutines yield what this returns, which runs the routine to its end as a
        /// nested coroutine. An exception thrown by the routine is logged as an error and ends just
        /// the routine, so the loading coroutine that yielded it goes on.
        /// </summary>
        public static IEnumerator SafelyWrappedStartCoroutine( IEnumerator Routine )
        {
            while ( true )
            {
                bool hasMore;
                try
                {
                    hasMore = Routine.MoveNext();
                }
                catch ( Exception e )
                {
                    ZenmevelDebugging.LogException( e, "Coroutine failed:", Verbosity.ShowAsError );
                    hasMore = false;
                }
                if ( !hasMore )
                    yield break;
                yield return Routine.Current;
            }
        }

        /// <summary>
        /// The program's loading routine, run as a coroutine by the start-up component once it has
        /// set GameSpecificEngine with the game's presentation layer and front end. The version
        /// table loads before the first yield, so the version is known by the first frame. Ends in
        /// the main menu state.
        /// </summary>
        public static IEnumerator LoadEverything()
        {
            RememberCurrentThreadAsMainThread();
            ZenmevelAssetBundleManager.BundleDirectoryGlobal = CurrentGameDataDirectory + "AssetBundles/";
            ZenmevelAssetBundleManager.BundleDirectoryPerPlatform = CurrentGameDataDirectory + "AssetBundles/" + GetApplicationPlatform() + "/";

            WriteNextInitStage( "Versions" );
            // Expansions and mods are not known yet, so these three read the base game only.
            GameVersionTable.Instance.Initialize( XmlLoadType.LoadBaseOnly );
            yield return WriteNextInitStage( "Name Swaps" );
            LookupSwapTable.Instance.Initialize( XmlLoadType.LoadBaseOnly );
            yield return WriteNextInitStage( "Expansions" );
            ExpansionTable.Instance.Initialize( XmlLoadType.LoadBaseOnly );
            yield return WriteNextInitStage( "Mods" );
            XmlModTable.Instance.Initialize( XmlLoadType.LoadBaseOnly );

            yield return WriteNextInitStage( "Settings" );
            ZenmevelSettingTable.Instance.Initialize( XmlLoadType.Directory );

            yield return WriteNextInitStage( "Input" );
            InputActionTypeDataTable.Instance.Initialize( XmlLoadType.Directory );
            yield return WriteNextInitStage( "Achievements" );
            AchievementTable.Instance.Initialize( XmlLoadType.Directory );
            yield return WriteNextInitStage( "Music" );
            MusicTypeData.Initialize();
            yield return WriteNextInitStage( "Interface" );
            ZenmevelUIPrefabTable.Instance.Initialize( XmlLoadType.Directory );
            ZenmevelUI_WindowTable.Instance.Initialize( XmlLoadType.Directory );
            yield return WriteNextInitStage( "Icons" );
            ExternalIconDictionaryTable.Instance.Initialize( XmlLoadType.Directory );
            yield return WriteNextInitStage( "Core Constants" );
            ExternalCoreConstants.Instance.LoadFromDisk();

            yield return SafelyWrappedStartCoroutine( GameSpecificEngine.LoadExternalDataEarly() );

            // The sound root is built with the early visual constants, and the buses need it.
            yield return WriteNextInitStage( "Sounds" );
            SFXBusTable.Instance.Initialize( XmlLoadType.Directory );
            SFXItemTable.Instance.Initialize( XmlLoadType.Directory );
            yield return SafelyWrappedStartCoroutine( SFXItemTable.Instance.LoadFinalSFXStuff() );

            yield return SafelyWrappedStartCoroutine( GameSpecificEngine.LoadExternalDataLate() );

            yield return WriteNextInitStage( "Profile" );
            // The settings, then the profile used last time, or a new one on the first start. The
            // game's part of each (the last game's setup, a profile's) refers to the game's
            // tables, so this waits for them.
            GameSettings.LoadFromDisk();
            PlayerProfile profile = null;
            if ( !ZenmevelStrings.IsEmpty( GameSettings.Current.LastProfileNameSelected ) )
                profile = PlayerProfile.LoadFromDisk( GameSettings.Current.LastProfileNameSelected, false );
            if ( profile == null )
            {
                profile = PlayerProfile.CreateBrandNew( "Player" );
                profile.SaveToDisk();
            }
            PlayerProfile.Local = profile;

            // The display settings loaded above take effect once the framerate types exist.
            GameSettings.Current.RefreshGraphicsSettings();

            yield return WriteNextInitStage( "World" );
            World.ClearAllState();
            GameSpecificEngine.OnApplicationInitialization();
            HasFinishedInitialization = true;
            SetRunStatus( RunStatus.OnMainMenu );
        }
        #endregion

        #region Frame
        /// <summary>
        /// The start-up component calls this every frame. Until loading has finished only the
        /// clock runs.
        /// </summary>
        public static void DoPerFrameUpdate()
        {
            GameDeltaTime = Time.deltaTime;
            SmoothDeltaTime = Time.smoothDeltaTime;
            ZenmevelTime.Update( GameDeltaTime );
            if ( !HasFinishedInitialization )
                return;
            WorkThreadWasInUseAtBeginningOfThisCycle = WorkThreadIsRunning;

            // The interface takes its clicks before the game's input handlers see the mouse.
            ZenmevelUI.Instance.DoPerFrameUpdate();
            ZenmevelInput.CheckInput();
            ZenmevelMixerAndBuses.UpdateVolumesIfNeeded();
            GameSpecificEngine.OnUpdate_GameSpecificEngine();
            GameSpecificEngine.UpdateStreaming();
            bool stalledWaitingOnConnections;
            GameSpecificEngine.ProcessSimStep( out stalledWaitingOnConnections );
            if ( World.Instance.IsLoaded )
                GameSpecificEngine.UpdateAllVisuals();
        }
        #endregion

        #region Game
        /// <summary>
        /// Clears the game being played, so that a new one can be made or loaded, or the main menu
        /// shown: the game-specific engine's own traces of it, the world with its accounts (a fresh
        /// world takes its place), and which stages of the win and loss music have played.
        /// </summary>
        public static void ClearAllTraceOfExistingGame()
        {
            GameSpecificEngine.ClearAllTraceOfExistingGame();
            World.ClearAllState();
            HasPlayedGameWin_Stage1 = false;
            HasPlayedGameWin_Stage2 = false;
            HasPlayedGameLoss_Stage1 = false;
        }

        /// <summary>
        /// Called when the program is about to quit. Marks the run as shutting down, which stops
        /// further automatic game commands, then lets the game-specific engine and the network
        /// layer, where present, do their own shutdown. Runs once, though each camera wrapper in
        /// the scene reports the quit.
        /// </summary>
        public static void OnPreQuit()
        {
            if ( RunStatus == RunStatus.Shutdown )
                return;
            SetRunStatus( RunStatus.Shutdown );
            if ( GameSpecificEngine != null )
                GameSpecificEngine.OnPreQuit();
            if ( NetworkHandler != null )
                NetworkHandler.Shutdown();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// The distance and angle of the point from 0,0, the distance measured exactly rather than
        /// by the fast estimate, so a point placed again from them lands where it was given.
        /// </summary>
        public static void GetVisuallyReliableDistanceAndAngle( ZenmevelPoint Point, out int Distance, out AngleRadians Angle )
        {
            Distance = Mat.DistanceBetweenPointsImprecise( ZenmevelPoint.ZeroZeroPoint, Point );
            Angle = ZenmevelPoint.ZeroZeroPoint.GetAngleToRadians( Point );
        }

        /// <summary>
        /// For example 3900 seconds gives "1:05".
        /// </summary>
        public static string ToHoursAndMinutesString( int Seconds )
        {
            int hours = Seconds / 3600;
            int minutes = ( Seconds % 3600 ) / 60;
            return hours + ":" + minutes.ToString( "00" );
        }

        /// <summary>
        /// Values of 2 or less give 2.
        /// </summary>
        public static int GetLowestPrimeGreaterThanOrEqualTo( int Value )
        {
            if ( Value <= 2 )
                return 2;
            int candidate = Value;
            while ( !GetIsPrime( candidate ) )
                candidate++;
            return candidate;
        }

        private static bool GetIsPrime( int Value )
        {
            if ( Value % 2 == 0 )
                return Value == 2;
            for ( int divisor = 3; (long)divisor * divisor <= Value; divisor += 2 )
            {
                if ( Value % divisor == 0 )
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Shuffles the list in place (Fisher-Yates), drawing from the given generator.
        /// </summary>
        public static void Randomize<T>( List<T> Items, RandomGenerator Random )
        {
            for ( int i = Items.Count - 1; i > 0; i-- )
            {
                int j = Random.Next( i + 1 );
                T temp = Items[i];
                Items[i] = Items[j];
                Items[j] = temp;
            }
        }
        #endregion
    }
}
