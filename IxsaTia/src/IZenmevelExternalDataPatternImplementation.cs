/*
 * External data pattern: it receives its index, reports its item count, and initializes,
 * serializes and deserializes a parent's object array. Deserialization is told how many items to
 * expect.
 */
using System;

namespace IxsaTia {
    public interface IZenmevelExternalDataPatternImplementation {
        void ReceivePatternIndex( int Index );
        int GetNumberOfItems();
        void InitializeData(object ParentObject, object[] Target );
        void SerializeExternalData(object[] Source, ZenmevelSerializationBuffer Buffer );
        void DeserializeExternalData(object ParentObject, object[] Target, int ItemsToExpect, ZenmevelDeserializationBuffer Buffer );
    } //IZenmevelExternalDataPatternImplementation
}
