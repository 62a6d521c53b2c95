using System;
using System.Linq;
using IxsaTia;
using LanriMex;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Music and sound, achievements and statistics, victory and loss in the started program: the
    /// track follows the game from the menu to its end, a volume setting reaches the mixer, the
    /// game is won or lost by its rules, and a win marks its achievement unless in trial mode.
    /// Each test goes back to the main menu after it and puts back what it changed.
    /// </summary>
    [Collection( "Started game" )]
    public class AudioAndConclusionTests : IDisposable
    {
        public void Dispose()
        {
            Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();
            PlayerLoop.RunFrame( 0.016f );
        }

        private static string PlayingTrack()
        {
            return ZenmevelMusicPlayer.Instance.GetCurrentlyPlayingMusicTrack();
        }

        /// <summary>
        /// Starts a new game, waits for its map and unpauses it, as a player would.
        /// </summary>
        private static void StartAndUnpauseGame()
        {
            StartTests.StartedGame.StartGame( "newgame Lattice 5 12 1", false );
            Uniterm.Execute( "sim unpause" );
            StartTests.StartedGame.RunFrames( 10 );
        }

        /// <summary>
        /// Takes all the hull of the command station of that homeworld; the sim removes it as dead
        /// and then checks the conclusion.
        /// </summary>
        private static void DestroyHomeCommandStation( PlanetPopulationType Homeworld )
        {
            GameEntity_Squad station = World_AIW2.Instance.Galaxies[0].GetFirstPlanetOf( Homeworld ).GetCommandStationOrNull();
            station.HullPointsLost += station.GetCurrentHullPoints();
            Uniterm.Execute( "sim step 3" );
            StartTests.StartedGame.RunFrames( 3 );
        }

        [Fact]
        public void TheMusicFollowsTheGameToVictoryAndTheWinMarksItsAchievementWhenTheStoreSaysOwned()
        {
            Achievement smallGalaxy = AchievementTable.Instance.GetRowByName( "WinSmallGalaxy" );
            GameSettings.Current.AllTimeStatistics.Achievements.Clear();
            Engine_Universal.StoreReportsGameIsOwned = true;
            try
            {
                StartTests.StartedGame.RunFrames( 1 );
                Assert.Equal( "TitleScreen1", PlayingTrack() );
                StartAndUnpauseGame();
                Assert.Equal( "InGame1", PlayingTrack() );

                DestroyHomeCommandStation( PlanetPopulationType.AIHomeworld );
                Assert.Equal( CampaignConclusionType.Won, World.Instance.ConclusionType );
                Assert.True( Engine_AIW2.Instance.PresentationLayer.GetIsVictorySceneShowing() );
                Assert.Equal( "GameWin_Stage1_1", PlayingTrack() );
                // Once its track has ended, the second stage of the victory music plays.
                StartTests.StartedGame.RunFrames( 70 );
                Assert.Equal( "GameWin_Stage2_1", PlayingTrack() );
                // The win in a galaxy of 12 planets met the small-galaxy condition, and the settings
                // were saved with it; seconds played are saved with them.
                Assert.True( smallGalaxy.GetIsAlreadyComplete() );
                StatisticSet.RecordSecondPlayed( 7 );
                StatisticSet.SaveAllSetsToDisk();
                int secondsPlayed = GameSettings.Current.AllTimeStatistics.SecondsPlayed;
                GameSettings.LoadFromDisk();
                Assert.True( GameSettings.Current.AllTimeStatistics.Achievements.ContainsKey( smallGalaxy ) );
                Assert.Equal( secondsPlayed, GameSettings.Current.AllTimeStatistics.SecondsPlayed );

                // Once the player goes on from the victory scene, the game's own music comes back.
                Uniterm.Execute( "continue" );
                StartTests.StartedGame.RunFrames( 2 );
                Assert.False( Engine_AIW2.Instance.PresentationLayer.GetIsVictorySceneShowing() );
                Assert.Equal( "InGame1", PlayingTrack() );
            }
            finally
            {
                Engine_Universal.StoreReportsGameIsOwned = false;
                GameSettings.Current.AllTimeStatistics.Achievements.Clear();
                GameSettings.SaveToDisk();
            }
        }

        [Fact]
        public void LosingTheHomeCommandStationLosesTheGameWithTheLossMusic()
        {
            StartAndUnpauseGame();
            DestroyHomeCommandStation( PlanetPopulationType.HumanHomeworld );
            Assert.Equal( CampaignConclusionType.Lost, World.Instance.ConclusionType );
            Assert.True( Engine_AIW2.Instance.PresentationLayer.GetIsLossSceneShowing() );
            Assert.Equal( "GameLoss_Stage1_1", PlayingTrack() );
        }

        [Fact]
        public void AClickPlaysTheButtonsSoundItemOnItsBus()
        {
            ZenmevelUI_Button button = ZenmevelUI_WindowTable.Instance.GetRowByName( "ExampleWindow" ).Elements.OfType<ZenmevelUI_Button>().Single();
            ZenmevelSFXItem sound = (ZenmevelSFXItem)SFXItemTable.ItemsByName[button.ClickSoundEffect];
            Uniterm.Execute( "examplewindow" );
            StartTests.StartedGame.RunFrames( 1 );
            UiTests.ClickOn( button );
            Uniterm.Execute( "examplewindow" );
            Assert.Equal( "Interface", sound.Bus.InternalName );
            Assert.Contains( sound.Bus.SourceList, Voice => Voice.Source.isPlaying && Voice.Source.clip == sound.Clips[0].Clip );
        }

        [Fact]
        public void InTrialModeAMetConditionMarksNoAchievement()
        {
            Assert.True( Engine_Universal.IsTrialModeEffective );
            AchievementTable.CheckUpon_GameWin( 12 );
            Assert.False( AchievementTable.Instance.GetRowByName( "WinSmallGalaxy" ).GetIsAlreadyComplete() );
        }

        /// <summary>
        /// Sets the music volume as the options window does and runs a frame, which updates the
        /// mixer; returns the mixer's music value in decibels.
        /// </summary>
        private static float MusicDecibelsAfterSetting( int Volume )
        {
            Uniterm.Execute( "setting MusicVolume " + Volume );
            StartTests.StartedGame.RunFrames( 1 );
            float decibels;
            ZenmevelMixerAndBuses.Root.Mixer.GetFloat( "MusicVolume", out decibels );
            return decibels;
        }

        [Fact]
        public void AVolumeSettingSetsItsMixerValueFromMutedToFullBoost()
        {
            try
            {
                // 100 is the mixer's own level (0 dB here); below it the volume falls off by the
                // cube of the distance, to -80 dB (muted) at 0; above it rises by the square, to
                // +20 dB at 200.
                Assert.Equal( -7.5f, MusicDecibelsAfterSetting( 50 ) );
                Assert.Equal( -80f, MusicDecibelsAfterSetting( 0 ) );
                Assert.Equal( 20f, MusicDecibelsAfterSetting( 200 ) );
            }
            finally
            {
                Uniterm.Execute( "setting MusicVolume 60" );
            }
        }
    }
}
