/*
 * Loads expansion rows from an XML directory and marks each one installed only if a folder named
 * after its internal name exists under the base directory's Expansions folder and holds an
 * ExpansionInstallation.txt file. After all rows are loaded and sorted, one log entry lists every
 * expansion with its display name and installed state, at a verbosity that is not shown.
 */
using System.Text;

namespace IxsaTia {
    public class ExpansionTable : ZenmevelDynamicTable<Expansion> {
        public static readonly ExpansionTable Instance = new ExpansionTable();

        public ExpansionTable() : base( "Expansion", ZenmevelDynamicTableType.XMLDirectory, true, false ) {
        }

        public override DelReturn NodeProcessor(ZenmevelXMLElement Data, Expansion TypeDataObject) {
            TypeDataObject.FullDirectoryPath = Engine_Universal.CurrentBaseDirectory + "Expansions/" + TypeDataObject.InternalName + "/";
            // Reset first, so the flag ends true only when both disk checks below pass on this
            // read.
            TypeDataObject.IsInstalled = false;
            if ( System.IO.Directory.Exists( TypeDataObject.FullDirectoryPath ) ) { //if it exists
                if ( System.IO.File.Exists( TypeDataObject.FullDirectoryPath + "ExpansionInstallation.txt" ) ) //only if the expansion installation notes file is there
                    TypeDataObject.IsInstalled = true;
            }
            return DelReturn.Continue;
        }
        public override void DoPostInitializationAndSortingLogic() {
            if ( Rows.Count == 0 ) return;
            StringBuilder sb = new StringBuilder();
            sb.Append( "Expansions:\n" );
            for ( int i = 0; i < Rows.Count; i++ ) {
                Expansion e = Rows[i];
                if ( e == null ) {
                    sb.Append( "null expansion!");
                    continue;
                }
                sb.Append( e.DisplayName ).Append( " (" ).Append( e.IsInstalled ? "Installed!" : "NOT INSTALLED" ).Append( ")\n" );
            }
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( sb.ToString(), Verbosity.DoNotShow );
        }
    }
}
