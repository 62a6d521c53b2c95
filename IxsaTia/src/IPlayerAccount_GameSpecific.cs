/*
 * Game-specific player account data, written to a serialization buffer and read back from a
 * deserialization buffer.
 */
namespace IxsaTia {
    public interface IPlayerAccount_GameSpecific {
        void SerializeTo( ZenmevelSerializationBuffer Buffer );
        void DeserializeFrom( ZenmevelDeserializationBuffer Buffer );
    } //IPlayerAccount_GameSpecific
}
