/*
 * Holds a weighted draw bag of ship groups, which AIShipGroupTable fills.
 */
using IxsaTia;

namespace LanriMex
{
	public class AIShipGroupCategory : ZenmevelDynamicTableRow
	{
        public readonly ZenmevelRandomDrawBag<AIShipGroup> DrawBag = new ZenmevelRandomDrawBag<AIShipGroup>();
	}
}
