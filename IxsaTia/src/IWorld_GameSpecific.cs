/*
 * Game-specific half of a world. It is written to a serialization buffer and read back, and
 * reading can be flagged as a template load. The disk-only load hook receives the game version the
 * world was saved with, while a second hook covers loads from disk or network alike. The same
 * object also initializes, writes and reads game-specific data on message log entries, and
 * Dismantle releases long-lived references.
 */
namespace IxsaTia {
    public interface IWorld_GameSpecific {
        void SerializeTo(ZenmevelSerializationBuffer Buffer);
        void DeserializeFrom(ZenmevelDeserializationBuffer Buffer, bool LoadAsTemplate);
        void OnWorldLoadedFromDiskOnly(GameVersion LoadedWorldSerializationVersion, bool LoadAsTemplate);
        void OnWorldLoadedFromDiskOrNetwork();

        void HandlePostSavegameLoadLogic();
        void HandleLocalWorldStart();

        /// <summary>
        /// Basically a way to clean up any long term references
        /// </summary>
        void Dismantle();

        void InitializeGameSpecificDataForMessageLogEntry( MessageLogEntry Item );
        void SerializeGameSpecificDataForMessageLogEntry( MessageLogEntry Item, ZenmevelSerializationBuffer Buffer );
        void DeserializeGameSpecificDataForMessageLogEntry( MessageLogEntry Item, ZenmevelDeserializationBuffer Buffer );
    } //IWorld_GameSpecific
}
