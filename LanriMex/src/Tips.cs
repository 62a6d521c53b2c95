/*
 * Loads tips and tip categories and links each tip to its category after the tips load. A final
 * linking pass sorts the categories, and each category's tips, by sort priority and then display
 * name. It also gathers the tips of main-menu categories into the static MainMenuTips list. That
 * pass only sorts tips already added by TipTable's post-initialization.
 */
using IxsaTia;
using System.Collections.Generic;
namespace LanriMex {
	public class Tip : ZenmevelDynamicTableRow {
		public string FullText = string.Empty;
		public int SortPriority;
		public TipCategory Category;
		public Tip() {
		}
	}
	public class TipTable : ZenmevelDynamicTable<Tip> {
		public static readonly TipTable Instance = new TipTable();
		public TipTable()
			: base( "Tips" ) {
		}

		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, Tip TypeDataObject ) {
			Data.Fill( "full_text", ref TypeDataObject.FullText, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "category", TipCategoryTable.Instance, ref TypeDataObject.Category, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "sort_priority", ref TypeDataObject.SortPriority, !ZenmevelXML.ReadingPartialRecord );
			return DelReturn.Continue;
		}
		public override void DoPostInitializationLogic() {
			for ( int i = 0; i < this.Rows.Count; i++ ) {
				Tip tip = this.Rows[i];
				// Null rows and tips without a category are skipped, so they appear in no category
				// list and never reach MainMenuTips.
				if ( tip == null || tip.Category == null )
					continue;
				tip.Category.Tips.Add( tip );
			}
		}
	}
	public class TipCategory : ZenmevelDynamicTableRow {
		public string Description = string.Empty;
		public int SortPriority;
		public bool IsUsedForMainMenu = false;
		public List<Tip> Tips = new List<Tip>();

		public TipCategory() {
		}

		public void DoPostAllLoadingFinalLinkingLogic() {
			Tips.Sort( delegate( Tip left, Tip right ) {
				int retVal = left.SortPriority.CompareTo( right.SortPriority );
				if ( retVal != 0 ) return retVal;
				return left.DisplayName.CompareTo( right.DisplayName );
			} );
			//add to the static list of main menu tips
			if ( IsUsedForMainMenu ) {
				// Categories are visited in sorted order, so MainMenuTips lists each main-menu
				// category's already sorted tips one category after another.
				TipCategoryTable.MainMenuTips.AddRange( Tips );
			}
		}
	}
	public class TipCategoryTable : ZenmevelDynamicTable<TipCategory> {
		public static readonly TipCategoryTable Instance = new TipCategoryTable();
		public static List<TipCategory> SortedCategories = new List<TipCategory>();
		public static List<Tip> MainMenuTips = new List<Tip>();

		public TipCategoryTable()
			: base( "TipCategory" ) {
		}
		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, TipCategory TypeDataObject ) {
			// The author_line value is read and then discarded.
			Data.GetString( "author_line" );
			Data.Fill( "description", ref TypeDataObject.Description, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "sort_priority", ref TypeDataObject.SortPriority, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "is_used_for_main_menu", ref TypeDataObject.IsUsedForMainMenu );
			if ( !SortedCategories.Contains( TypeDataObject ) )
				SortedCategories.Add( TypeDataObject );
			return DelReturn.Continue;
		}
		public void DoPostAllLoadingFinalLinkingLogic() {
			// Example: priorities 1 "B", 1 "A" and 0 "C" sort to C, A, B.
			SortedCategories.Sort( delegate( TipCategory left, TipCategory right ) {
				int retVal = left.SortPriority.CompareTo( right.SortPriority );
				if ( retVal != 0 ) return retVal;
				return left.DisplayName.CompareTo( right.DisplayName );
			} );
			for ( int i = 0; i < SortedCategories.Count; i++ ) {
				SortedCategories[i].DoPostAllLoadingFinalLinkingLogic();
			}
		}
	}
}
