/*
 * Builds a throwaway GameData folder holding one XML file and points the engine's static folders
 * at it. It then loads a table from that file and checks that malformed rows are reported in the
 * debug log and in the error text rather than thrown.
 */
using System.IO;
using IxsaTia;
using Xunit;

// The engine keeps its folders, tables and logs in static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Loads 003's own tables from an XML folder laid out as GameData is: bad rows are logged.
    /// </summary>
    public class TableLoadingTests
    {
        private static string MakeGameData( string Folder, string Xml )
        {
            // A random folder name gives each run its own folder. The file goes under
            // Configuration/<Folder>/rows.xml, which is where the table's loader is expected to
            // look.
            string gameData = Path.Combine( Path.GetTempPath(), "tables_" + Path.GetRandomFileName() ) + "/";
            Directory.CreateDirectory( gameData + "Configuration/" + Folder );
            File.WriteAllText( gameData + "Configuration/" + Folder + "/rows.xml", Xml );
            Engine_Universal.CurrentGameDataDirectory = gameData;
            // Player data sits inside the same temporary folder, so the debug log the test reads
            // is written beside the XML. LastErrorText is cleared so that only this load's
            // messages can be found in it.
            Engine_Universal.CurrentPlayerDataDirectory = gameData + "PlayerData/";
            Engine_Universal.LastErrorText = string.Empty;
            return gameData;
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

            // Two of the three rows remain, and the row named "2.001" keeps its minor version of
            // 1. The bad attribute and the early partial record are reported in the log below
            // rather than stopping the load.
            Assert.Equal( 2, table.Rows.Count );
            Assert.Equal( 1, table.GetRowByName( "2.001" ).MinorVersion );
            Assert.Null( table.GetRowByName( "missing" ) );
            string log = File.ReadAllText( gameData + "PlayerData/ZenmevelDebugLog.txt" );
            Assert.Contains( "has zero int in attribute minor_version", log );
            Assert.Contains( "partial record defined before the first full one", log );
            // The failed lookup of "missing" above is expected to leave that name in
            // LastErrorText, which MakeGameData emptied beforehand.
            Assert.Contains( "missing", Engine_Universal.LastErrorText );
        }
    }
}
