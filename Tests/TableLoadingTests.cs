using System.IO;
using IxsaTia;
using Xunit;

// The engine keeps its folders, tables and logs in static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Loads 003's own tables from an XML folder laid out as GameData is.
    /// </summary>
    public class TableLoadingTests
    {
        private static string MakeGameData( string Folder, string Xml )
        {
            string gameData = Path.Combine( Path.GetTempPath(), "tables_" + Path.GetRandomFileName() ) + "/";
            Directory.CreateDirectory( gameData + "Configuration/" + Folder );
            File.WriteAllText( gameData + "Configuration/" + Folder + "/rows.xml", Xml );
            Engine_Universal.CurrentGameDataDirectory = gameData;
            Engine_Universal.CurrentPlayerDataDirectory = gameData + "PlayerData/";
            Engine_Universal.LastErrorText = string.Empty;
            return gameData;
        }

        [Fact]
        public void RowsLoadWithDefaultNoneCopyFromPartialRecordsCustomDataAndSwaps()
        {
            string gameData = MakeGameData( "GameVersion",
                "<root>" +
                "<version name=\"None\" minor_version=\"1\"/>" +
                "<version name=\"1.000\" major_version=\"1\" minor_version=\"5\" release_date_text=\"first\" is_default=\"true\" custom_int_test_Bonus=\"7\"/>" +
                "<version name=\"1.100\" copy_from=\"1.000\" minor_version=\"100\"/>" +
                "<version name=\"1.000\" is_partial_record=\"true\" minor_version=\"6\" release_date_text=\"patched\"/>" +
                "</root>" );
            Directory.CreateDirectory( gameData + "Configuration/LookupSwaps" );
            File.WriteAllText( gameData + "Configuration/LookupSwaps/swaps.xml", "<root><swap name=\"old_version\" new_name=\"1.100\"/></root>" );

            new LookupSwapTable().Initialize( XmlLoadType.LoadBaseOnly );
            GameVersionTable table = new GameVersionTable();
            table.Initialize( XmlLoadType.LoadBaseOnly );

            Assert.Equal( 3, table.Rows.Count );
            Assert.Equal( "None", table.NoneRow.InternalName );
            GameVersion first = table.DefaultRow;
            Assert.Equal( "1.000", first.InternalName );
            Assert.Equal( "patched", first.ReleaseDateText );
            Assert.Equal( 6, first.MinorVersion );
            Assert.Equal( 7, first.GetCustomData_Slow( "test" ).GetInt_Slow( "Bonus" ) );

            GameVersion copy = table.GetRowByName( "1.100" );
            Assert.Same( first, copy.CopiedFrom );
            Assert.Equal( 1, copy.MajorVersion );
            Assert.Equal( "first", copy.ReleaseDateText );
            Assert.Equal( 100, copy.MinorVersion );
            Assert.Same( copy, table.CurrentVersion );

            Assert.Same( copy, table.GetRowByName( "old_version" ) );
            Assert.Equal( string.Empty, Engine_Universal.LastErrorText );
        }

        [Fact]
        public void BadRowsAreLoggedNotThrown()
        {
            string gameData = MakeGameData( "GameVersion",
                "<root>" +
                "<version name=\"2.000\" major_version=\"2\" minor_version=\"abc\"/>" +
                "<version name=\"late\" is_partial_record=\"true\" minor_version=\"3\"/>" +
                "<version name=\"2.001\" major_version=\"2\" minor_version=\"1\"/>" +
                "</root>" );

            GameVersionTable table = new GameVersionTable();
            table.Initialize( XmlLoadType.LoadBaseOnly );

            Assert.Equal( 2, table.Rows.Count );
            Assert.Equal( 1, table.GetRowByName( "2.001" ).MinorVersion );
            Assert.Null( table.GetRowByName( "missing" ) );
            string log = File.ReadAllText( gameData + "PlayerData/ZenmevelDebugLog.txt" );
            Assert.Contains( "has zero int in attribute minor_version", log );
            Assert.Contains( "partial record defined before the first full one", log );
            Assert.Contains( "missing", Engine_Universal.LastErrorText );
        }
    }
}
