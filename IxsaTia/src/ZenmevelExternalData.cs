/*
 * Holds one modder-defined data block for a parent object: a fixed-size object array whose length
 * and contents are set by the pattern's implementation. Saving writes the pattern name, the item
 * count and then the implementation's own item data. Loading resolves the name through the pattern
 * table and builds a fresh block before the implementation reads the items into it.
 */
using System;

namespace IxsaTia
{
    public class ZenmevelExternalData
    {
        /// <summary>
        /// Points to the pattern for this collection - what dll and class to use when reading/writing/copying the data, for instance
        /// </summary>
        public readonly ZenmevelExternalDataPattern Pattern;
        public readonly object[] Data;

        public ZenmevelExternalData(ZenmevelExternalDataPattern Pattern, object ParentObject)
        {
            this.Pattern = Pattern;
            // The array length comes from the implementation, and InitializeData fills the array,
            // so every new block starts initialized, including one being loaded.
            Data = new object[this.Pattern.Implementation.GetNumberOfItems()];
            this.Pattern.Implementation.InitializeData(ParentObject, Data);
        }

        internal void SerializeTo(ZenmevelSerializationBuffer Buffer)
        {
            ZenmevelSerializationTester.WriteHeaderStringIfActive("EXTERNAL DATA");

            Buffer.AddItem(this.Pattern.InternalName);
            Buffer.AddItem(this.Data.Length);
            this.Pattern.Implementation.SerializeExternalData(Data, Buffer);
        }
        internal static ZenmevelExternalData DeserializeFrom(object ParentObject, ZenmevelDeserializationBuffer Buffer)
        {
            ZenmevelSerializationTester.WriteHeaderStringIfActive("EXTERNAL DATA");

            string PatternInternalName = Buffer.ReadString();
            ZenmevelExternalDataPattern Pattern = ZenmevelExternalDataPatternTable.Instance.LookupByName[PatternInternalName];
            // A pattern name not in the current table returns null, and ZenmevelExternalDataLookup
            // skips such entries.
            if ( Pattern == null )
                return null;

            int NumberOfSavedItems = Buffer.ReadInt32();
            int ThisVersionItems = Pattern.Implementation.GetNumberOfItems();
            // When the save holds more items than the implementation now has, only the first ones
            // are passed on, so 7 saved against 5 current gives 5. Fewer saved items are passed on
            // unchanged.
            if (NumberOfSavedItems > ThisVersionItems)
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Error, received " + NumberOfSavedItems + " items in external pattern " + Pattern.InternalName + " when that pattern is only supposed to contain " + ThisVersionItems + "; the extra items will be ignored (parsing the non-ignored items may cause errors if the pattern implementation is not expecting the right types, etc)", Verbosity.DoNotShow);
                NumberOfSavedItems = ThisVersionItems;
            }

            ZenmevelExternalData externalData = new ZenmevelExternalData(Pattern, ParentObject);
            Pattern.Implementation.DeserializeExternalData(ParentObject, externalData.Data, NumberOfSavedItems, Buffer);
            return externalData;
        }
    }
}
