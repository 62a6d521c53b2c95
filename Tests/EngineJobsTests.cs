/*
 * Runs the engine library's settings, profile, input and mod-loading code against the started game
 * through typed Uniterm commands, then checks what reached memory, the Unity Screen and the files
 * in the player data directory. Each test changes shared static state (GameSettings.Current,
 * PlayerProfile.Local, key bindings, table singletons, Engine_Universal directories) and puts it
 * back in a finally block, because the collection shares one started game across tests. The mod
 * test points the engine's directories at a temporary tree and loads the swap, expansion and mod
 * tables before a version table, so later loads can see which expansions and mods exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IxsaTia;
using LanriMex;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The engine library's jobs in the started program: settings, the player profile, input
    /// mapping, and mods, expansions and name swaps. Each test puts back what it changed.
    /// </summary>
    [Collection( "Started game" )]
    public class EngineJobsTests
    {
        /// <summary>
        /// The started game from the shared collection; its PlayerDataDirectory is where settings
        /// and input mappings are written.
        /// </summary>
        private readonly StartTests.StartedGame game;

        public EngineJobsTests( StartTests.StartedGame Game )
        {
            game = Game;
        }

        [Fact]
        public void ASettingSetByCommandIsSavedAndReadBackClampedAfterARestart()
        {
            // Cleared so the check at the end sees only errors raised while this test ran.
            Engine_Universal.LastErrorText = string.Empty;
            try
            {
                Assert.Equal( "MasterVolume = 55", Uniterm.Execute( "setting MasterVolume 55" ) );
                // A slider takes any value; its range applies when the file is read.
                Assert.Equal( "SoundVolume = 150", Uniterm.Execute( "setting SoundVolume 150" ) );
                // The reply shows a typed 1.46 stored as 1.5.
                Assert.Equal( "UIScale = 1.5", Uniterm.Execute( "setting UIScale 1.46" ) );
                // A typed port out of its range is dropped.
                Assert.Equal( "NetworkPort = 28700", Uniterm.Execute( "setting NetworkPort 80" ) );
                Assert.Equal( "UseFullscreen = True", Uniterm.Execute( "setting UseFullscreen true" ) );
                // The fullscreen setting reaches the Unity Screen at once, not only after a
                // restart.
                Assert.True( Screen.fullScreen );
                Assert.Equal( 1920, Screen.currentResolution.width );
                // The set command has already written newsettings.dat; nothing else saved it.
                Assert.Contains( "MasterVolume=\"55\"", File.ReadAllText( game.PlayerDataDirectory + "newsettings.dat" ) );

                // Reads the file back into GameSettings.Current, as at start-up, so each value
                // below comes from disk: 150 is read back as 100.
                GameSettings.LoadFromDisk();
                Assert.Equal( 55, GameSettings.Current.GetInt( ZenmevelIntSetting_Universal.MasterVolume ) );
                Assert.Equal( 100, GameSettings.Current.GetInt( ZenmevelIntSetting_Universal.SoundVolume ) );
                Assert.Equal( 1.5f, GameSettings.Current.GetFloat( ZenmevelFloatSetting_Universal.UIScale ) );
                Assert.True( GameSettings.Current.GetBool( ZenmevelBoolSetting_Universal.UseFullscreen ) );
                Assert.Equal( string.Empty, Engine_Universal.LastErrorText );
            }
            finally
            {
                // Each value goes back through the same command, which also saves it to
                // newsettings.dat.
                foreach ( string setting in new[] { "MasterVolume 80", "SoundVolume 80", "UIScale 1", "UseFullscreen false" } )
                    Uniterm.Execute( "setting " + setting );
            }
        }

        [Fact]
        public void AProfileIsCreatedSavedWithItsDailyBackupAndLoadedBack()
        {
            // Start-up made the first profile.
            Assert.Equal( "Player", PlayerProfile.Local.DisplayName );
            try
            {
                // Switching to a name with no profile creates it; the reply echoes the new name.
                Assert.Equal( "Profile: Tester", Uniterm.Execute( "profile Tester" ) );
                PlayerProfile profile = PlayerProfile.Local;
                // A profile made by command is marked as created by the player; the start-up
                // "Player" profile is not, as the check after the finally shows.
                Assert.True( profile.WasCreatedByPlayer );
                // Selecting a profile records its name in the settings, so the next start picks
                // it.
                Assert.Equal( "Tester", GameSettings.Current.LastProfileNameSelected );
                profile.TotalGameSecondsPlayed = 3600;
                profile.UniqueFullGameIdentifiersWon.Add( "game1" );
                ( (PlayerProfile_AIW2)profile.GameSpecificSubObject ).DefaultMainColor = TeamColorDefinitionTable.Instance.GetRowByName( "White" );
                // Writes the file with the seconds, win list and colour set above.
                profile.SaveToDisk();

                // The file from before this save is the day's backup.
                DateTime now = DateTime.Now;
                // The backup name joins Year, Month and Day as plain integers, so single-digit
                // months and days have no leading zero.
                PlayerProfile backup = PlayerProfile.LoadFromDisk( "Backup/Tester_" + now.Year + "_" + now.Month + "_" + now.Day, true );
                // The backup still holds 0 seconds because it is the file written when the profile
                // was created, before this save.
                Assert.Equal( 0, backup.TotalGameSecondsPlayed );
                PlayerProfile loaded = PlayerProfile.LoadFromDisk( "Tester", true );
                Assert.Equal( "Tester", loaded.DisplayName );
                Assert.True( loaded.WasCreatedByPlayer );
                Assert.Equal( 3600, loaded.TotalGameSecondsPlayed );
                Assert.Equal( new[] { "game1" }, loaded.UniqueFullGameIdentifiersWon );
                // The game-specific part of the profile round-trips too; the colour is looked up
                // again by its internal name.
                Assert.Equal( "White", ( (PlayerProfile_AIW2)loaded.GameSpecificSubObject ).DefaultMainColor.InternalName );
            }
            finally
            {
                // Switching back by the same command restores the start-up profile and the
                // selected name in settings.
                Uniterm.Execute( "profile Player" );
            }
            Assert.Equal( "Player", GameSettings.Current.LastProfileNameSelected );
            Assert.False( PlayerProfile.Local.WasCreatedByPlayer );
        }

        [Fact]
        public void ABoundKeyRunsItsActionAndARebindingIsSavedAndLoadedBack()
        {
            // The action whose binding this test changes and later reads back from the mappings
            // file.
            InputActionTypeData toggle = InputActionTypeDataTable.GetActionByName_FairlySlow( "ToggleGalaxyMap" );
            // As in a game that has been unpaused, on the galaxy map.
            Engine_AIW2.Instance.SetCurrentGameViewMode( GameViewMode.GalaxyMapView );
            // Reset to false in the finally, together with the view mode, so other tests start
            // from the menu state.
            World_AIW2.Instance.HasEverBeenUnpaused = true;
            try
            {
                // Tab is the binding the finally restores; pressing it here switches from the
                // galaxy map to the main view.
                Uniterm.Execute( "key Tab" );
                Assert.Equal( GameViewMode.MainGameView, Engine_AIW2.Instance.CurrentGameViewMode );

                // Rebound by the typed line, as the key window would: through the temp copies, then saved.
                Assert.Equal( "ToggleGalaxyMap = Ctrl+G", Uniterm.Execute( "bind ToggleGalaxyMap G LeftControl" ) );
                // The saved line carries the key and first modifier as attributes on a map element
                // named for the action.
                Assert.Contains( "<map bind=\"ToggleGalaxyMap\" key=\"G\" modifier_1=\"LeftControl\" />", File.ReadAllText( game.PlayerDataDirectory + "inputmappings.dat" ) );

                // After rebinding, neither Tab nor a bare G toggles the map: the view stays on the
                // main view.
                Uniterm.Execute( "key Tab" );
                Uniterm.Execute( "key G" );
                Assert.Equal( GameViewMode.MainGameView, Engine_AIW2.Instance.CurrentGameViewMode );
                // Only G with LeftControl held matches the new binding and toggles back to the
                // galaxy map.
                Uniterm.Execute( "key G LeftControl" );
                Assert.Equal( GameViewMode.GalaxyMapView, Engine_AIW2.Instance.CurrentGameViewMode );

                // Overwrites the in-memory codes with Tab and no modifiers, so the G and
                // LeftControl seen after the load can only have come from inputmappings.dat.
                toggle.UpdateKeycodeValues( ZenmevelInputCode.Tab, ZenmevelInputCode.None, ZenmevelInputCode.None, ZenmevelInputCode.None );
                ZenmevelInput.LoadInputMappingsFromDisk();
                Assert.Equal( ZenmevelInputCode.G, toggle.KeyCode );
                Assert.Equal( ZenmevelInputCode.LeftControl, toggle.Modifier1KeyCode );
            }
            finally
            {
                // Rebinding by command also saves the file, so the mappings on disk return to Tab.
                Uniterm.Execute( "bind ToggleGalaxyMap Tab" );
                World_AIW2.Instance.HasEverBeenUnpaused = false;
                // Returns the view to the modal menu mode.
                Engine_AIW2.Instance.SetCurrentGameViewMode( GameViewMode.ModalMenu );
            }
        }

        [Fact]
        public void PressesWithinTheDoublePressTimeCountAsDoubleThenTriple()
        {
            // A fresh alias on F9 so the presses below are counted by nothing else.
            InputAlias alias = InputManager.AddAlias( "TestMultiPress", ZenmevelInputCode.F9 );
            List<bool> doubles = new List<bool>();
            List<bool> triples = new List<bool>();
            // Each press is one frame down and one frame up at 0.016 s each, so the first three
            // key-downs are 0.032 s apart; the fourth follows 40 idle frames, 0.64 s more.
            for ( int press = 0; press < 4; press++ )
            {
                // The fourth press comes after the double-press time.
                for ( int frame = 0; press == 3 && frame < 40; frame++ )
                    PlayerLoop.RunFrame( 0.016f );
                Input.SetKey( KeyCode.F9, true );
                PlayerLoop.RunFrame( 0.016f );
                doubles.Add( alias.IsDoublePressed() );
                triples.Add( alias.IsTriplePressed() );
                Input.SetKey( KeyCode.F9, false );
                PlayerLoop.RunFrame( 0.016f );
            }
            // Press 1 is double; press 2 is both double and triple, since a triple press also
            // reads as double; press 3 comes too late and starts the count again, so it is
            // neither.
            Assert.Equal( new[] { false, true, true, false }, doubles );
            Assert.Equal( new[] { false, false, true, false }, triples );
        }

        [Fact]
        public void ModAndExpansionRowsLoadInOrderOverBaseRowsDisabledOnesSkippedAndSwapsResolve()
        {
            // A random temp folder keeps the tree apart from other runs; the trailing slash lets
            // paths below be joined by plain concatenation.
            string root = Path.Combine( Path.GetTempPath(), "mods_" + Path.GetRandomFileName() ) + "/";
            Write( root + "GameData/Configuration/GameVersion/base.xml", "<version name=\"1.000\" major_version=\"1\" minor_version=\"1\" release_date_text=\"base\"/><version name=\"1.001\" major_version=\"1\" minor_version=\"2\" release_date_text=\"base\"/>" );
            // The swap maps an unused name onto the expansion's version 2.000, checked by the
            // same-row assertion below.
            Write( root + "GameData/Configuration/LookupSwaps/swaps.xml", "<swap name=\"ModTestRenamedVersion\" new_name=\"2.000\"/>" );
            Write( root + "GameData/Configuration/Expansion/expansions.xml", "<expansion name=\"Installed\"/><expansion name=\"NotInstalled\"/>" );
            Write( root + "Expansions/Installed/GameData/Configuration/GameVersion/more.xml", "<version name=\"2.000\" major_version=\"2\" minor_version=\"1\" release_date_text=\"expansion\"/>" );
            // Only Installed has the installation marker, so NotInstalled's version 3.000 never
            // enters the table.
            File.WriteAllText( root + "Expansions/Installed/ExpansionInstallation.txt", "" );
            Write( root + "Expansions/NotInstalled/GameData/Configuration/GameVersion/more.xml", "<version name=\"3.000\" major_version=\"3\" minor_version=\"1\"/>" );
            // The loading order puts Zeta before Alpha, so Alpha's row is read last.
            Write( root + "XMLMods/Alpha/GameVersion/mod.xml", "<version name=\"1.000\" is_partial_record=\"true\" minor_version=\"1\" release_date_text=\"alpha\"/>" );
            Write( root + "XMLMods/Zeta/GameVersion/mod.xml", "<version name=\"1.000\" is_partial_record=\"true\" minor_version=\"1\" release_date_text=\"zeta\"/>" );
            // The Off mod would change 1.001, but its ModIsDisabled.txt makes the loader skip it:
            // 1.001 keeps its base date and Off is absent from the mod list.
            Write( root + "XMLMods/Off/GameVersion/mod.xml", "<version name=\"1.001\" is_partial_record=\"true\" minor_version=\"2\" release_date_text=\"off\"/>" );
            // A mod's partial record takes a planet out of random seeding; another's leaves one in.
            Write( root + "GameData/Configuration/PlanetDefinition/base.xml", "<planet name=\"Rocky\" visuals=\"assets/planets/rocky.prefab\"/><planet name=\"Ocean\" visuals=\"assets/planets/ocean.prefab\"/>" );
            Write( root + "XMLMods/Alpha/PlanetDefinition/mod.xml", "<planet name=\"Rocky\" is_partial_record=\"true\" do_not_randomly_seed=\"true\"/>" );
            // Ocean's partial record changes nothing, so Ocean stays the only randomly seedable
            // planet.
            Write( root + "XMLMods/Zeta/PlanetDefinition/mod.xml", "<planet name=\"Ocean\" is_partial_record=\"true\"/>" );
            File.WriteAllText( root + "XMLMods/Off/ModIsDisabled.txt", "" );
            Directory.CreateDirectory( root + "PlayerData" );
            // For the mod list to read Zeta then Alpha, the line starting with // must be skipped
            // and the spaces around Alpha trimmed.
            File.WriteAllText( root + "PlayerData/XMLLoadingOrder.txt", "// order\nZeta\n  Alpha  \n" );

            // The engine's directories and the two singleton tables are about to be repointed and
            // reloaded from the temp tree, so their current values are kept for the finally.
            string baseDirectory = Engine_Universal.CurrentBaseDirectory;
            string gameDataDirectory = Engine_Universal.CurrentGameDataDirectory;
            string playerDataDirectory = Engine_Universal.CurrentPlayerDataDirectory;
            List<Expansion> expansions = new List<Expansion>( ExpansionTable.Instance.Rows );
            List<XmlMod> mods = new List<XmlMod>( XmlModTable.Instance.Rows );
            Engine_Universal.CurrentBaseDirectory = root;
            Engine_Universal.CurrentGameDataDirectory = root + "GameData/";
            Engine_Universal.CurrentPlayerDataDirectory = root + "PlayerData/";
            Engine_Universal.LastErrorText = string.Empty;
            try
            {
                // As start-up loads them.
                new LookupSwapTable().Initialize( XmlLoadType.LoadBaseOnly );
                ExpansionTable.Instance.Initialize( XmlLoadType.LoadBaseOnly );
                XmlModTable.Instance.Initialize( XmlLoadType.LoadBaseOnly );
                // Mods and expansions are loaded before the version table, whose
                // LoadBaseAndExpansionsAndMods load reads them.
                XmlModTable.Instance.CheckForRowsReferencedButNotPopulated();
                // A new table, filled only from the temp tree.
                GameVersionTable table = new GameVersionTable();
                table.Initialize( XmlLoadType.LoadBaseAndExpansionsAndMods );

                Assert.Equal( new[] { "Zeta", "Alpha" }, XmlModTable.Instance.Rows.ConvertAll( Mod => Mod.InternalName ) );
                Assert.Equal( "alpha", table.GetRowByName( "1.000" ).ReleaseDateText );
                Assert.Equal( "base", table.GetRowByName( "1.001" ).ReleaseDateText );
                // Base rows come first, then the expansion's 2.000; the overridden 1.000 keeps its
                // place.
                Assert.Equal( new[] { "1.000", "1.001", "2.000" }, table.Rows.ConvertAll( Row => Row.InternalName ) );
                Assert.Same( table.GetRowByName( "2.000" ), table.GetRowByName( "ModTestRenamedVersion" ) );
                PlanetDefinitionTable planets = new PlanetDefinitionTable();
                planets.Initialize( XmlLoadType.LoadBaseAndExpansionsAndMods );
                Assert.Equal( new[] { "Ocean" }, planets.RandomlySeedableRows.ConvertAll( Row => Row.InternalName ) );
                // No loading step logged an error.
                Assert.Equal( string.Empty, Engine_Universal.LastErrorText );
            }
            finally
            {
                Engine_Universal.CurrentBaseDirectory = baseDirectory;
                Engine_Universal.CurrentGameDataDirectory = gameDataDirectory;
                Engine_Universal.CurrentPlayerDataDirectory = playerDataDirectory;
                // Rows are put back into the same singleton lists rather than replaced, then the
                // whole temp tree is deleted recursively.
                ExpansionTable.Instance.Rows.Clear();
                ExpansionTable.Instance.Rows.AddRange( expansions );
                XmlModTable.Instance.Rows.Clear();
                XmlModTable.Instance.Rows.AddRange( mods );
                Directory.Delete( root, true );
            }
        }

        /// <summary>
        /// Every file gets one root element, so callers pass only the row elements.
        /// </summary>
        private static void Write( string Path, string Rows )
        {
            Directory.CreateDirectory( System.IO.Path.GetDirectoryName( Path ) );
            // Creating the directory first lets callers write into nested paths that do not exist
            // yet.
            File.WriteAllText( Path, "<root>" + Rows + "</root>" );
        }
    }
}
