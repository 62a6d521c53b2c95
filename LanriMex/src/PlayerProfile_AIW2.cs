/*
 * Holds the player's default main and trim team colors and exposes the local profile's instance
 * through a static accessor. The accessor caches the cast sub-object and keys that cache on the
 * PlayerProfile.Local reference. The colors are saved and restored by their internal names.
 */
using System;
using IxsaTia;

namespace LanriMex
{
    public class PlayerProfile_AIW2 : IPlayerProfile_GameSpecific
    {

        public TeamColorDefinition DefaultMainColor;
        public TeamColorDefinition DefaultTrimColor;

        private static PlayerProfile_AIW2 savedInstance;
        private static PlayerProfile savedFromInstance;
        public static PlayerProfile_AIW2 Local
        {
            get {
                if ( savedFromInstance != PlayerProfile.Local ) {
                    savedInstance = (PlayerProfile_AIW2)PlayerProfile.Local.GameSpecificSubObject;
                    savedFromInstance = PlayerProfile.Local;
                }

                return savedInstance;
            }
            // Writes the sub-object back to the profile and refreshes both cache fields, so the
            // getter then returns value without casting again.
            set {
                PlayerProfile.Local.GameSpecificSubObject = value;
                savedInstance = value;
                savedFromInstance = PlayerProfile.Local;
            }
        }

        public PlayerProfile_AIW2() {
            this.DefaultMainColor = TeamColorDefinitionTable.DefaultBody;
            this.DefaultTrimColor = TeamColorDefinitionTable.DefaultTrim;
        }

        public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
            Buffer.AddItem( this.DefaultMainColor.InternalName );
            Buffer.AddItem( this.DefaultTrimColor.InternalName );
        }

        /// <summary>
        /// Reads the two names in the same order SerializeTo writes them, main first and trim
        /// second.
        /// </summary>
        public void DeserializeFrom( ZenmevelDeserializationBuffer Buffer ) {
            this.DefaultMainColor = TeamColorDefinitionTable.Instance.GetRowByName( Buffer.ReadString(), false, null, true );
            this.DefaultTrimColor = TeamColorDefinitionTable.Instance.GetRowByName( Buffer.ReadString(), false, null, true );
        }

    }
}
