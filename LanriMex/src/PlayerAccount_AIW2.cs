/*
 * Keeps per-account view state, the viewed planet index and the galaxy map display mode, and
 * exposes the local account's instance through a cached static accessor.
 */
using System;
using IxsaTia;

namespace LanriMex
{
    //WARNING: This class is not deterministic!
    public class PlayerAccount_AIW2 : IPlayerAccount_GameSpecific
    {
        public int ViewingPlanetIndex;

        public GalaxyMapDisplayMode CurrentGalaxyMapDisplayMode = GalaxyMapDisplayModeTable.Instance.DefaultRow;
        private static PlayerAccount_AIW2 savedInstance;
        private static PlayerAccount savedFromInstance;
        public static PlayerAccount_AIW2 Local
        {
            get {
                // The cast is redone only when PlayerAccount.Local becomes a different object, and
                // it throws if the sub-object is some other type. If the sub-object is replaced on
                // the same account, the cache does not see the change.
                if ( savedFromInstance != PlayerAccount.Local ) {
                    savedInstance = (PlayerAccount_AIW2)PlayerAccount.Local.GameSpecificSubObject;
                    savedFromInstance = PlayerAccount.Local;
                }

                return savedInstance;
            }
        }

        public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
            Buffer.AddItem( this.ViewingPlanetIndex );
            GalaxyMapDisplayModeTable.Instance.SerializeByInternalName( this.CurrentGalaxyMapDisplayMode, Buffer );
        }

        public void DeserializeFrom( ZenmevelDeserializationBuffer Buffer ) {
            this.ViewingPlanetIndex = Buffer.ReadInt32();
            this.CurrentGalaxyMapDisplayMode = GalaxyMapDisplayModeTable.Instance.DeserializeByInternalName( Buffer, "PlayerAccountDeser" );
        }

    }
}
