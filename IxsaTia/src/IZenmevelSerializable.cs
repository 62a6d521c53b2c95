/*
 * Objects that write themselves to a serialization buffer and read themselves back from a
 * deserialization buffer.
 */
namespace IxsaTia {
    public interface IZenmevelSerializable {
        void SerializeTo( ZenmevelSerializationBuffer Buffer );
        void DeserializeFrom( ZenmevelDeserializationBuffer Buffer );
    } //IZenmevelSerializable
}
