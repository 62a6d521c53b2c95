/*
 * Pairs a body color and a trim color per row, finding both by name in
 * TeamColorDefinitionTable.LookupByName as the row is read. Team color rows therefore have to be
 * loaded first, because the dictionary indexer throws KeyNotFoundException for a name it does not
 * hold.
 */
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    public class TeamColorPrefabs : IxsaTia.ZenmevelDynamicTableRow
    {
        public TeamColorDefinition BodyColor;
        public TeamColorDefinition TrimColor;
    }

    public class TeamColorPrefabsTable : IxsaTia.ZenmevelDynamicTable<TeamColorPrefabs>
    {
        //the public way to access this table is like so: TeamColorPrefabsTable.Instance.GetRowByName( "foo" );
        public static readonly TeamColorPrefabsTable Instance = new TeamColorPrefabsTable();

        public static TeamColorPrefabs Black;
        public static TeamColorPrefabs White;
        public static TeamColorPrefabs Hovered;
        public static TeamColorPrefabs HoveredSelected;
        public static TeamColorPrefabs DefaultTrim;
        public static TeamColorPrefabs DefaultBody;

        public TeamColorPrefabsTable() : base("TeamColorPrefabs", ZenmevelDynamicTableType.Default, true, false)
        {
        }

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, TeamColorPrefabs TypeDataObject )
        {
            string nameOfTeamObj = string.Empty;
            Data.Fill("body_color", ref nameOfTeamObj, true );
            TypeDataObject.BodyColor = TeamColorDefinitionTable.LookupByName[ nameOfTeamObj ];

            // The same local is reused for the trim name; the body color was already resolved, so
            // overwriting it here is harmless.
            Data.Fill("trim_color", ref nameOfTeamObj, true );
            TypeDataObject.TrimColor = TeamColorDefinitionTable.LookupByName[ nameOfTeamObj ];

            return DelReturn.Continue;
        }
    }
}
