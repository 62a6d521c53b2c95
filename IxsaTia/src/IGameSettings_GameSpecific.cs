/*
 * Game-specific settings stored as XML; reading is told which game version wrote the data, and
 * GetIsReady reports readiness.
 */
namespace IxsaTia {
    public interface IGameSettings_GameSpecific {
        void SerializeTo( ZenmevelXMLSerializationBuffer Buffer );
        void DeserializeFrom( ZenmevelXMLElement Element, GameVersion DeserializingFromGameVersion );
        void RefreshGraphicsSettings();
        bool GetIsReady();
    } //IGameSettings_GameSpecific
}
