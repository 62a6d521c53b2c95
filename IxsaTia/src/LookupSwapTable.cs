/*
 * Reads rows from the LookupSwaps table and records each one in the static Swaps dictionary,
 * mapping the row's internal name to its required new_name. Assignment by indexer means a later
 * row with the same name replaces the earlier mapping instead of throwing.
 */
using System.Collections.Generic;

namespace IxsaTia {
    public class LookupSwapTable : ZenmevelDynamicTable<LookupSwap> {
        public static readonly LookupSwapTable Instance = new LookupSwapTable();
        public static Dictionary<string, string> Swaps = new Dictionary<string, string>();

        public LookupSwapTable() : base( "LookupSwaps", ZenmevelDynamicTableType.XMLDirectory, true, false ) {
        }

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, LookupSwap TypeDataObject ) {
            Data.Fill( "new_name", ref TypeDataObject.NewInternalNameToUse, true );
            Swaps[TypeDataObject.InternalName] = TypeDataObject.NewInternalNameToUse;
            return DelReturn.Continue;
        }
    }
}
