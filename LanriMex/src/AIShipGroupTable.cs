/*
 * Loads AI ship group rows. For each ai_ship_cat_i_am_in child element, it looks up the named
 * category in AIShipGroupCategoryTable and adds the group to that category's draw bag with the
 * element's weight. Categories must already be loaded when a group is parsed; otherwise the lookup
 * fails and the entry is only logged.
 */
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
	public class AIShipGroupTable : ZenmevelDynamicTable<AIShipGroup>
	{
		public static readonly AIShipGroupTable Instance = new AIShipGroupTable();

		public AIShipGroupTable() : base("AIShipGroup", ZenmevelDynamicTableType.CoreGameOnly, true, false)
		{
		}

		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, AIShipGroup TypeDataObject )
		{
			List<ZenmevelXMLElement> elements = Data.GetChildrenOfType( "ai_ship_cat_i_am_in" );
			// Tags error log output with the child element name while the entries are read. It is
			// reset to empty after the loop.
			ZenmevelXML.CurrentErrorLog_SubRowName = "ai_ship_cat_i_am_in";
			for ( int i = 0; i < elements.Count; i++ )
			{
				ZenmevelXMLElement thisElement = elements[i];
				string categoryName = string.Empty;
				thisElement.Fill( "category", ref categoryName, true );
                AIShipGroupCategory catData = AIShipGroupCategoryTable.Instance.GetRowByName( categoryName, false, null );
				// An unknown category skips only this entry; the other entries of the same group
				// are still added.
				if ( catData == null )
				{
					ZenmevelDebugging.ZenmevelDebugLog("Error parsing AI Ship Group " + TypeDataObject.InternalName + ". Could not find the category '" + categoryName +"'", Verbosity.DoNotShow );
                    continue;
				}
				// Starts at 1 before Fill reads the attribute into it.
				int weight = 1;
				thisElement.Fill( "weight", ref weight, true );
				// A group listed twice under one category is added twice, each time with its own
				// weight.
				catData.DrawBag.AddItem( TypeDataObject, weight );
			}
			ZenmevelXML.CurrentErrorLog_SubRowName = string.Empty;
			return DelReturn.Continue;
		}
	}
}
