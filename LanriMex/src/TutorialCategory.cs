/*
 * Groups tutorials under one category row. TutorialTable appends each tutorial to its category.
 * DoPostAllLoadingFinalLinkingLogic then sorts them by SortPriority, lowest first, with ties
 * broken by DisplayName. Example: tutorials (2,"A"), (1,"C"), (1,"B") end up ordered B, C, A.
 */
using System;
using System.Collections.Generic;

namespace LanriMex
{
    public class TutorialCategory : IxsaTia.ZenmevelDynamicTableRow
    {
        public int SortPriority;
        public string Description = string.Empty;
        public List<Tutorial> Tutorials = new List<Tutorial>();

        public TutorialCategory()
        {
        }
        public void DoPostAllLoadingFinalLinkingLogic()
        {
            Tutorials.Sort( delegate( Tutorial left, Tutorial right )
            {
                int toReturn = left.SortPriority.CompareTo( right.SortPriority );
                if ( toReturn != 0 )
                    return toReturn;
                return left.DisplayName.CompareTo( right.DisplayName );
            } );
        }
    }
}
