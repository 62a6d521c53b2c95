/*
 * Loads build sidebar categories from XML and keeps them both in the table's rows and in a static
 * list sorted for display. Each category holds two item lists. Items is sorted once by display
 * name after loading. NonSim_BuildSidebarWorking is a fleet membership list that callers clear,
 * refill and sort through the static helpers. The row named Uncategorized is remembered in a
 * static field, and its absence is logged after sorting.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxsaTia;
namespace LanriMex
{
    public class BuildSidebarCategory : ZenmevelDynamicTableRow
    {
        public string Description;
        public bool OnlyShowsWhenPlanetNotOwnedByAnyone;
        public bool OnlyShowsWhenPlanetOwnedByLocalPlayer;
        public bool OnlyShowsWhenNotAPlayerHomePlanet;
        public bool GrantedByAnyMobileFleet;
        public bool GrantedByAnyCommandStation;
        public bool HideEntriesWhereCannotBuildAnother;
        public int SortIndex;

        public List<GameEntityTypeData> Items = new List<GameEntityTypeData>();

        /// <summary>
        /// This is a scratch list filled from outside; ClearAllNonSim_BuildSidebarWorking and
        /// SortAllNonSim_BuildSidebarWorking reach it through SortedCategories.
        /// </summary>
        public List<Fleet.Membership> NonSim_BuildSidebarWorking = new List<Fleet.Membership>();

        public void NodeProcessor( ZenmevelXMLElement Data )
        {
            #region Attribute Data from XML

            Data.Fill( "description", ref this.Description, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "sort_index", ref this.SortIndex, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "only_shows_when_planet_not_owned_by_anyone", ref this.OnlyShowsWhenPlanetNotOwnedByAnyone, false );
            Data.Fill( "only_shows_when_planet_owned_by_local_player", ref this.OnlyShowsWhenPlanetOwnedByLocalPlayer, false );
            Data.Fill( "only_shows_when_not_a_player_home_planet", ref this.OnlyShowsWhenNotAPlayerHomePlanet, false );
            Data.Fill( "granted_by_any_mobile_fleet", ref this.GrantedByAnyMobileFleet, false );
            Data.Fill( "granted_by_any_command_station", ref this.GrantedByAnyCommandStation, false );
            Data.Fill( "hides_entries_where_cannot_build_another", ref this.HideEntriesWhereCannotBuildAnother, false );
            #endregion
        }

        public void HandleSortingOfAllItemsAtVeryEnd()
        {
            // Items compare by DisplayName only, and List.Sort is not stable, so items with equal
            // names may end up in either order.
            this.Items.Sort( delegate( GameEntityTypeData Left, GameEntityTypeData Right )
            {
                int comp = Left.DisplayName.CompareTo( Right.DisplayName );
                return comp;
            } );
        }

        public void SortNonSim_BuildSidebarWorking()
        {
            if ( this.NonSim_BuildSidebarWorking.Count <= 0 )
                return;
            // Ties on the type's display name fall to fleet category and then to fleet name. For
            // example, two memberships of the same type in fleets "Alpha" and "Beta" of equal
            // category sort Alpha first. When all three keys match, the comparer returns 0.
            this.NonSim_BuildSidebarWorking.Sort( delegate( Fleet.Membership Left, Fleet.Membership Right )
            {
                int comp = Left.TypeData.DisplayName.CompareTo( Right.TypeData.DisplayName );
                if ( comp != 0 )
                    return comp;

                comp = Left.Fleet.Category.CompareTo( Right.Fleet.Category );
                if ( comp != 0 )
                    return comp;

                comp = Left.Fleet.GetName().CompareTo( Right.Fleet.GetName() );
                if ( comp != 0 )
                    return comp;

                return comp;
            } );
        }
    }

    public class BuildSidebarCategoryTable : ZenmevelDynamicTable<BuildSidebarCategory>
    {
        public static readonly BuildSidebarCategoryTable Instance = new BuildSidebarCategoryTable();
        /// <summary>
        /// This is assigned in NodeProcessor when a row's InternalName is exactly "Uncategorized"
        /// and stays null otherwise.
        /// </summary>
        public static BuildSidebarCategory Uncategorized;
        /// <summary>
        /// Holds each processed category once. It is in load order until
        /// HandleSortingOfAllItemsAtVeryEnd orders it by SortIndex and then by display name.
        /// </summary>
        public static List<BuildSidebarCategory> SortedCategories = new List<BuildSidebarCategory>();

        public BuildSidebarCategoryTable() : base( "BuildSidebarCategory", ZenmevelDynamicTableType.Core, true, false )
        {
        }

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, BuildSidebarCategory TypeDataObject )
        {
            TypeDataObject.NodeProcessor( Data );
            // The Contains check keeps a row amended by a later record from being listed twice.
            if ( !BuildSidebarCategoryTable.SortedCategories.Contains( TypeDataObject ) )
                BuildSidebarCategoryTable.SortedCategories.Add( TypeDataObject );
            if ( TypeDataObject.InternalName == "Uncategorized" )
                BuildSidebarCategoryTable.Uncategorized = TypeDataObject;
            return DelReturn.Continue;
        }


        public void HandleSortingOfAllItemsAtVeryEnd()
        {
            for ( int i = 0; i < this.Rows.Count; i++ )
            {
                BuildSidebarCategory category = this.Rows[ i ];
                category.HandleSortingOfAllItemsAtVeryEnd();
            }

            // For example, categories (1, "B"), (1, "A") and (0, "Z") sort to Z, A, B.
            BuildSidebarCategoryTable.SortedCategories.Sort( delegate( BuildSidebarCategory Left, BuildSidebarCategory Right )
            {
                int comp = Left.SortIndex.CompareTo( Right.SortIndex );
                if ( comp != 0 )
                    return comp;

                comp = Left.DisplayName.CompareTo( Right.DisplayName );
                return comp;
            } );

            if ( Uncategorized == null )
                ZenmevelDebugging.ZenmevelDebugLog( "ERROR: Could not find any BuildSidebarCategory with the name 'Uncategorized': that needs to be there to help protect modders against bugs.", Verbosity.DoNotShow );
        }

        /// <summary>
        /// This walks SortedCategories, which holds each processed category once, so each working
        /// list is cleared once.
        /// </summary>
        public static void ClearAllNonSim_BuildSidebarWorking()
        {
            for ( int i = 0; i < SortedCategories.Count; i++ )
            {
                SortedCategories[ i ].NonSim_BuildSidebarWorking.Clear();
            }
        }
        public static void SortAllNonSim_BuildSidebarWorking()
        {
            for ( int i = 0; i < SortedCategories.Count; i++ )
            {
                SortedCategories[ i ].SortNonSim_BuildSidebarWorking();
            }
        }
    }
}
