/*
 * Lets table types from external DLLs load alongside the other tables. Each row names a DLL and a
 * type, and NodeProcessor loads an instance of that type as a ZenmevelDynamicTableBase. Initialize
 * then initializes every loaded table with the same LoadType, after this table's own
 * initialization.
 */
namespace IxsaTia
{
    public class SurrogateTable : ZenmevelDynamicTableRow
    {
        public ZenmevelDynamicTableBase Table;
        public string DllName = string.Empty;
        public string TypeName = string.Empty;
    }
    public class SurrogateTableTable : ZenmevelDynamicTable<SurrogateTable>
    {
        public static readonly SurrogateTableTable Instance = new SurrogateTableTable();
        public SurrogateTableTable() : base("SurrogateTable", ZenmevelDynamicTableType.XMLDirectory, true, true) { }

        public override DelReturn NodeProcessor(ZenmevelXMLElement Data, SurrogateTable TypeDataObject)
        {
            Data.Fill("dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord);
            Data.Fill("type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord);

            // Both names are required on a full record.
            TypeDataObject.Table = ZenmevelExternalTypeManager.LoadType<ZenmevelDynamicTableBase>(TypeDataObject.DllName, string.Empty, TypeDataObject.TypeName);

            return DelReturn.Continue;
        }

        public override void Initialize(XmlLoadType LoadType)
        {
            base.Initialize(LoadType);
            for (int i = 0; i < Rows.Count; i++)
                Rows[i].Table.Initialize(LoadType);
        }
    }
}
