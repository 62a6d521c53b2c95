namespace IxsaTia
{
    /// <summary>
    /// The purpose of all this is to allow modders to define DLLs which can be loaded and hooked up to specific instances of some things, such as AbstractGameProject, AbstractGameTeam, etc.
    /// </summary>
    public class ZenmevelExternalDataPatternTable : ZenmevelDynamicTable<ZenmevelExternalDataPattern>
    {
        public static readonly ZenmevelExternalDataPatternTable Instance = new ZenmevelExternalDataPatternTable();

        public ZenmevelSparseLookup<string, ZenmevelExternalDataPattern> LookupByName = new ZenmevelSparseLookup<string, ZenmevelExternalDataPattern>();


        //Constructors
        public ZenmevelExternalDataPatternTable()
            : base("ExternalDataPattern", ZenmevelDynamicTableType.XMLDirectory, true, true)
        {
        }

        /// <summary>
        /// Loads the implementation type from the modder DLL and passes it this row's RowIndex.
        /// ZenmevelExternalDataLookup uses the RowIndex as its array slot.
        /// </summary>
        public override DelReturn NodeProcessor(ZenmevelXMLElement Data, ZenmevelExternalDataPattern TypeDataObject)
        {
            string DllName = Data.GetStringAndComplainIfMissing("dll_name");
            string TypeName = Data.GetStringAndComplainIfMissing("type_name");

            TypeDataObject.Implementation = ZenmevelExternalTypeManager.LoadType<IZenmevelExternalDataPatternImplementation>(DllName, string.Empty, TypeName);
            if ( TypeDataObject.Implementation != null )
                TypeDataObject.Implementation.ReceivePatternIndex(TypeDataObject.RowIndex);

            // ZenmevelExternalData.DeserializeFrom resolves saved pattern names through this
            // lookup.
            LookupByName[TypeDataObject.InternalName] = TypeDataObject;

            return DelReturn.Continue;
        }
    }
}
