using System;

namespace IxsaTia
{
    public class PlayerAccount
    {
        public static PlayerAccount Local;

        /// <summary>
        /// Gets a fresh primary key and registers the account in AllPlayerAccounts before returning
        /// it.
        /// </summary>
        public static PlayerAccount CreateBrandNew( string Username )
        {
            PlayerAccount toReturn = new PlayerAccount();
            toReturn.PlayerPrimaryKeyID = World.Instance.GetNextPlayerPrimaryKeyID();
            toReturn.Username = Username;
            World.Instance.AllPlayerAccounts.Add( toReturn );
            return toReturn;
        }

        public void Dismantle()
        {
        }

        public IPlayerAccount_GameSpecific GameSpecificSubObject;

        public int PlayerPrimaryKeyID;
        public int CurrentConnectionIndex = 0;
        public string Username;
        public readonly ZenmevelExternalDataLookup ExternalData;

        /// <summary>
        /// Private, so accounts only come from CreateBrandNew or DeserializeFrom.
        /// </summary>
        private PlayerAccount()
        {
            GameSpecificSubObject = Engine_Universal.GameSpecificEngine.ConstructGameSpecificSubObject_PlayerAccount();
            ExternalData = new ZenmevelExternalDataLookup( this );
        }

        /// <summary>
        /// Field order must match DeserializeFrom below.
        /// </summary>
        public void SerializeTo(ZenmevelSerializationBuffer Buffer)
        {
            Buffer.AddItem(PlayerPrimaryKeyID);
            Buffer.AddItem(Username);
            GameSpecificSubObject.SerializeTo(Buffer);
            ExternalData.SerializeTo(Buffer);
        }

        public static PlayerAccount DeserializeFrom(ZenmevelDeserializationBuffer Buffer)
        {
            PlayerAccount toReturn = new PlayerAccount();
            toReturn.PlayerPrimaryKeyID = Buffer.ReadInt32();
            toReturn.Username = Buffer.ReadString();
            // Only ever raises GlobalLastPlayerPrimaryKeyID to the highest loaded ID. Loading ID 7
            // after ID 12 leaves it at 12.
            if (World.Instance.GlobalLastPlayerPrimaryKeyID < toReturn.PlayerPrimaryKeyID)
                World.Instance.GlobalLastPlayerPrimaryKeyID = toReturn.PlayerPrimaryKeyID;

            toReturn.GameSpecificSubObject.DeserializeFrom(Buffer);
            toReturn.ExternalData.DeserializeFrom(toReturn, Buffer);
            return toReturn;
        }

        private bool isConnected;

        /// <summary>
        /// The inactivity clock starts when the account object is constructed.
        /// </summary>
        private float serverOnly_TimeOfLastMessageReceivedFromThisAccount = ZenmevelTime.TimeSinceStartF;
        private int numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;

        public void HandleAccountHasDisconnected()
        {
            SetIsConnected( false );
            // Clears the stale-check count so a reconnecting account starts its inactivity count
            // from zero.
            CurrentConnectionIndex = 0;
            numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;
        }

        public void KickPlayer( bool IsDueToSomeoneElseConnectingWithSameName )
        {
            // A kick caused by a same-name connection leaves the connection state untouched.
            if ( !IsDueToSomeoneElseConnectingWithSameName )
                HandleAccountHasDisconnected();
        }

        public static void SetLocalPlayerAccount( PlayerAccount PlayerAccount )
        {
            if ( Engine_Universal.RunStatus == RunStatus.GameStart )
                ZenmevelDebugging.ProcessAssertionFailure( "Error: attempt to get LocalPlayerAccount when RunStatus == GameStart!" );
            if ( Local == PlayerAccount ) return;
            Local = PlayerAccount;
        }


        /// <summary>
        /// A call to the correctly named DoAccessIsConnected... is preferred, as it will yell at you on the client.
        /// However, that's not possible for cases where an IZenmevelPacket is processed on both sides.  In those cases, use this.
        /// Basically, this should ONLY be use when you know that it's being double-checked on the server via some other means!
        /// </summary>
        public bool DoNotReferenceOnClient_IsConnected
        {
            get
            {
                if ( Engine_Universal.GetIsClientMode() )
                {
                    ZenmevelDebugging.ProcessAssertionFailure( "Unsupported use: PlayerAccount.IsConnected referenced when ProcessMode==MultiplayerClient" );
                    return false;
                }
                // The local account counts as connected whatever isConnected holds.
                if ( Local.PlayerPrimaryKeyID == this.PlayerPrimaryKeyID )
                    return true; //you are always connected to yourself

                // With other players disallowed, every non-local account reports false.
                if ( !World.Instance.AllowOtherPlayersToConnect )
                    return false; //this person is local, so they're on the server, but you're not and so no need to even check
                return this.isConnected;
            }
        }

        public void SetIsConnected(bool IsConnected)
        {
            if ( this.isConnected == IsConnected )
                return;
            this.isConnected = IsConnected;
        }

        /// <summary>
        /// This will always return false when called in local mode.
        /// </summary>
        public bool ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity()
        {
            // This only logs. The check still runs on a client.
            if ( Engine_Universal.GetIsClientMode() )
                ZenmevelDebugging.ZenmevelDebugLog( "PlayerAccount.ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity called when not on server!", Verbosity.ShowAsError );
            // The local account is never auto-disconnected.
            if ( Local == this )
                return false;
            // True when the last message is more than 30 seconds old.
            if ( serverOnly_TimeOfLastMessageReceivedFromThisAccount.CompareTo( ZenmevelTime.TimeSinceStartF - 30f ) < 0 )
            {
                // Counts consecutive checks that find the account stale. A check that finds it
                // active, or HandleAccountHasDisconnected, resets it, so true first comes on the
                // 101st consecutive stale check.
                numberOfChecksSinceTimeOfLastMessageWasInActiveRange++;
                if ( numberOfChecksSinceTimeOfLastMessageWasInActiveRange > 100 )
                    return true;
            }
            else
                numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;
            return false;
        }
    }
}
