/*
 * Table row that maps its internal name to a replacement internal name.
 */
namespace IxsaTia {
    public class LookupSwap : ZenmevelDynamicTableRow {
        public string NewInternalNameToUse;

        public LookupSwap() {
        }
    }
}
