/*
 * Table of AIShipGroupCategory rows with a shared static instance. Its node processor reads no
 * extra XML, so a category gets its draw bag contents only when AIShipGroupTable parses the groups
 * that name it.
 */
using IxsaTia;

namespace LanriMex
{
	public class AIShipGroupCategoryTable : ZenmevelDynamicTable<AIShipGroupCategory>
	{
		public static readonly AIShipGroupCategoryTable Instance = new AIShipGroupCategoryTable();

		public AIShipGroupCategoryTable() : base("AIShipGroupCategory", ZenmevelDynamicTableType.CoreGameOnly, true, false)
		{
		}

		/// <summary>
		/// Reads nothing and lets loading continue.
		/// </summary>
		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, AIShipGroupCategory TypeDataObject )
		{
			return DelReturn.Continue;
		}
	}
}
