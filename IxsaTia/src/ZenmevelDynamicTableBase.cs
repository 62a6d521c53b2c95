/*
 * Base for tables of rows looked up by internal name. Each new table registers itself in the
 * static CoreTablesByName under its SourceName. DoPostAllTablePopulationChecks later asks every
 * table in tablesThatHaveBeenInitialized to check for rows referenced but never populated.
 */
using System.Collections.Generic;


namespace IxsaTia
{
    public abstract class ZenmevelDynamicTableBase
    {
        public static readonly ZenmevelSparseLookup<string, ZenmevelDynamicTableBase> CoreTablesByName = new ZenmevelSparseLookup<string, ZenmevelDynamicTableBase>();
        public static readonly ZenmevelSparseLookup<string, List<ZenmevelDynamicTableRow>> CoreTableSubsetsByName = new ZenmevelSparseLookup<string, List<ZenmevelDynamicTableRow>>();

        public readonly string SourceName;
        public readonly List<string> RowInternalNames = new List<string>();

        protected static readonly List<ZenmevelDynamicTableBase> tablesThatHaveBeenInitialized = new List<ZenmevelDynamicTableBase>();

        protected ZenmevelDynamicTableBase( string SourceName )
        {
            this.SourceName = SourceName;
            CoreTablesByName[SourceName] = this;
        }

        /// <summary>
        /// Walks the list in order; this class never adds to it, so a table is checked only if
        /// derived code has recorded it as initialized.
        /// </summary>
        public static void DoPostAllTablePopulationChecks()
        {
            for ( int i = 0; i < tablesThatHaveBeenInitialized.Count; i++ )
            {
                ZenmevelDynamicTableBase table = tablesThatHaveBeenInitialized[i];
                table.CheckForRowsReferencedButNotPopulated();
            }
        }

        public abstract void CheckForRowsReferencedButNotPopulated();

        public abstract ZenmevelDynamicTableRow BaseDefaultRow { get; }
        public abstract ZenmevelDynamicTableRow BaseGetRowByInternalName( string InternalName );
        public abstract void Initialize( XmlLoadType LoadType );
    }
}
