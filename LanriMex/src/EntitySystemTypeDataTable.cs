using IxsaTia;
namespace LanriMex
{
    //type data parser for entity systems - needed to parse items out of XML so that they can get into the object that defines the system
	public class EntitySystemTypeDataTable : ZenmevelDynamicTable<EntitySystemTypeData>
	{
        /// <summary>
        /// Single shared table instance; the data table system reaches entity system definitions
        /// through this field.
        /// </summary>
        public static readonly EntitySystemTypeDataTable Instance = new EntitySystemTypeDataTable();
        public EntitySystemTypeDataTable() : base( "EntitySystem", ZenmevelDynamicTableType.ModOnly, true, true ) { }
        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, EntitySystemTypeData TypeDataObject )
        {
            // Each XML node is handed to the entry's own parser; returning Continue keeps
            // processing the remaining entries.
            TypeDataObject.NodeProcessor( Data );
            return DelReturn.Continue;
        }
    }
}
