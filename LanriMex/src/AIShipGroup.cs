/*
 * Holds a random draw bag of entity type data for one table row.
 */
using IxsaTia;

namespace LanriMex
{
	public class AIShipGroup : ZenmevelDynamicTableRow
	{
        public readonly ZenmevelRandomDrawBag<GameEntityTypeData> DrawBag = new ZenmevelRandomDrawBag<GameEntityTypeData>();
	}
}
