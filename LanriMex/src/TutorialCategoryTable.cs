/*
 * Loads tutorial category rows and keeps a static list of them for ordered display. NodeProcessor
 * reads each row's fields and records the row in SortedCategories only once.
 * DoPostAllLoadingFinalLinkingLogic sorts that list and then has each category sort its own
 * tutorials.
 */
using System;
using System.Collections.Generic;

namespace LanriMex
{
    public class TutorialCategoryTable : IxsaTia.ZenmevelDynamicTable<TutorialCategory>
    {
        public static readonly TutorialCategoryTable Instance = new TutorialCategoryTable();
        /// <summary>
        /// Static and not cleared in this class, so it persists across loads. The Contains check in
        /// NodeProcessor keeps a row that is processed again from appearing twice.
        /// </summary>
        public static List<TutorialCategory> SortedCategories = new List<TutorialCategory>();
        public TutorialCategoryTable()
            : base( "TutorialCategory", IxsaTia.ZenmevelDynamicTableType.ComplexConstantTable, true, false )
        {
        }

        public override IxsaTia.DelReturn NodeProcessor(IxsaTia.ZenmevelXMLElement Data, TutorialCategory TypeDataObject)
        {
            // author_line is read but its value is discarded.
            Data.GetString("author_line");
            Data.Fill("description", ref TypeDataObject.Description, !IxsaTia.ZenmevelXML.ReadingPartialRecord );
            Data.Fill("sort_priority", ref TypeDataObject.SortPriority, !IxsaTia.ZenmevelXML.ReadingPartialRecord );

            // A row that is processed more than once is added only once. The list is checked
            // for duplicates.
            if ( !SortedCategories.Contains( TypeDataObject ) )
                SortedCategories.Add( TypeDataObject );
            return IxsaTia.DelReturn.Continue;
        }

        /// <summary>
        /// Lower SortPriority comes first, and equal priorities fall back to comparing DisplayName
        /// as strings. Each category's own sort only orders tutorials that have already been added
        /// to it by the time this runs.
        /// </summary>
        public void DoPostAllLoadingFinalLinkingLogic()
        {
            SortedCategories.Sort( delegate( TutorialCategory left, TutorialCategory right )
            {
                int toReturn = left.SortPriority.CompareTo( right.SortPriority );
                if ( toReturn != 0 )
                    return toReturn;
                return left.DisplayName.CompareTo( right.DisplayName );
            } );

            for ( int i = 0; i < SortedCategories.Count; i++ )
            {
                SortedCategories[i].DoPostAllLoadingFinalLinkingLogic();
            }
        }
    }
}
