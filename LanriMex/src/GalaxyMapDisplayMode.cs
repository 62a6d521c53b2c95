/*
 * Defines a data-table row that names an external type by DLL name and type name, plus the table
 * whose node processor fills those names from XML and loads an IGalaxyMapDisplayModeImplementation
 * from them.
 */
using System;
using IxsaTia;

namespace LanriMex
{
    public class GalaxyMapDisplayMode : ZenmevelDynamicTableRow
    {
        public IGalaxyMapDisplayModeImplementation Implementation;
        public String DllName = String.Empty;
        public String TypeName = String.Empty;
    }
    public class GalaxyMapDisplayModeTable : ZenmevelDynamicTable<GalaxyMapDisplayMode>
    {
        public static readonly GalaxyMapDisplayModeTable Instance = new GalaxyMapDisplayModeTable();

        public GalaxyMapDisplayModeTable() : base( "GalaxyMapDisplayMode", ZenmevelDynamicTableType.ZenmevelAIW2Resource, true, false ) { }
        
        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, GalaxyMapDisplayMode TypeDataObject )
        {
            Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );

            // This runs for every processed node, so a record read later replaces Implementation
            // using the names as they stand after that read.
            TypeDataObject.Implementation = ZenmevelExternalTypeManager.LoadType<IGalaxyMapDisplayModeImplementation>( TypeDataObject.DllName, String.Empty, TypeDataObject.TypeName );
            return DelReturn.Continue;
        }
    }
}
