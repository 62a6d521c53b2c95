/*
 * Game-specific player profile data, written to a serialization buffer and read back from a
 * deserialization buffer.
 */
namespace IxsaTia {
    public interface IPlayerProfile_GameSpecific {
        void SerializeTo( ZenmevelSerializationBuffer Buffer );
        void DeserializeFrom( ZenmevelDeserializationBuffer Buffer );
    } //IPlayerProfile_GameSpecific
}
