/*
 * Defines an XML-loaded table whose rows each name an assembly and a type, and loads that type as
 * the row's defense placer implementation. The table lives in one static instance, and its
 * processor fills both names before resolving the implementation from them.
 */
using System.Xml.Serialization;
using IxsaTia;

namespace LanriMex
{
    public class AIDefensePlacer : ZenmevelDynamicTableRow
    {
        public string DllName = string.Empty;
        public string TypeName = string.Empty;
        public IAIDefensePlacerImplementation Implementation;
    }

    public class AIDefensePlacerTable : ZenmevelDynamicTable<AIDefensePlacer>
    {
        public static readonly AIDefensePlacerTable Instance = new AIDefensePlacerTable();

        public AIDefensePlacerTable() : base( "AIDefensePlacer", ZenmevelDynamicTableType.Core, true, false )
        {
        }

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, AIDefensePlacer TypeDataObject )
        {
            Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );

            // Resolution happens on every processed record, so a later partial record resolves
            // again with whatever names the row then holds.
            TypeDataObject.Implementation = ZenmevelExternalTypeManager.LoadType<IAIDefensePlacerImplementation>( TypeDataObject.DllName, string.Empty, TypeDataObject.TypeName );
            return DelReturn.Continue;
        }
    }
}
