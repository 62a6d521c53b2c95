using System.Collections.Generic;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The network layer of a game played on this machine alone, which is both its server and its
    /// one client (connection 0). Command batches and sync data go through the same network buffer
    /// a connection would carry, and the client's snapshot of a frame is taken when its batch is
    /// sent: a change made to the world outside the sim after the server recorded that frame shows
    /// as a desync.
    /// </summary>
    public class Networking_Local : IAIWar2Networking
    {
        private const int LocalConnectionIndex = 0;

        /// <summary>
        /// Each new or loaded game gets its own layer, whose first batch goes at once: the frames
        /// a load authorizes would otherwise run before the commands given for them arrive.
        /// </summary>
        private bool hasSentABatch;

        public void ConnectionCheckFromClient()
        {
            // The local client cannot lose its connection to itself.
        }

        /// <summary>
        /// The client's queued commands go to the server, with the client's snapshot of the frame
        /// it last executed when a sync is due for that frame.
        /// </summary>
        public void OnClient_SendClientBatchToServer()
        {
            World_AIW2 world = World_AIW2.Instance;
            SendBatch( world.OnClient_GameCommandsThatHaveNotYetBeenSentToServer, world.OnServer_GameCommandsThatHaveNotYetBeenSentToClients );

            if ( world.CurrentFrameNumber <= 0 || world.CurrentFrameNumber < world.FrameToSendNextSync )
                return;
            world.FrameToSendNextSync = world.CurrentFrameNumber + world.SimulationProfile.SyncMessageFromClientToServerInterval_Frames;
            world.PostExecution_LastFrameSyncInfo = SyncInformation.Create();
            ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer( ZenmevelSerializationMode.CharArray, true, true );
            world.PostExecution_LastFrameSyncInfo.SerializeTo( buffer );
            ZenmevelDeserializationBuffer received = new ZenmevelDeserializationBuffer( buffer.ToString(), ZenmevelSerializationMode.CharArray, true, true, null );
            SyncInformation syncInfo = SyncInformation.DeserializeFrom( received );
            syncInfo.FromConnectionIndex = LocalConnectionIndex;
            world.OnServer_ProcessSyncInfoFromClient( syncInfo );
        }

        /// <summary>
        /// Every batch interval the server sends the commands it holds, each stamped for a frame the
        /// client has not run yet, and authorizes the frames up to the end of the next interval.
        /// </summary>
        public void OnServer_CheckForSendingServerBatchMessageToClients()
        {
            World_AIW2 world = World_AIW2.Instance;
            if ( this.hasSentABatch && world.OnServer_FramesStoredUpForNextBatch < world.SimulationProfile.BatchMessageFromServerToClientInterval_Frames
                && world.CurrentFrameNumber < world.AuthorizedToExecuteThroughFrameNumber )
                return;
            this.hasSentABatch = true;
            world.OnServer_FramesStoredUpForNextBatch = 0;
            for ( int i = 0; i < world.OnServer_GameCommandsThatHaveNotYetBeenSentToClients.Count; i++ )
            {
                GameCommand command = world.OnServer_GameCommandsThatHaveNotYetBeenSentToClients[i];
                if ( command.ExecuteOnFrameNumber <= world.CurrentFrameNumber )
                    command.ExecuteOnFrameNumber = world.CurrentFrameNumber + 1;
            }
            SendBatch( world.OnServer_GameCommandsThatHaveNotYetBeenSentToClients, world.OnClient_GameCommandsThatHaveBeenReceivedFromServerButNotYetExecuted );
            world.AuthorizedToExecuteThroughFrameNumber = world.CurrentFrameNumber + world.SimulationProfile.BatchMessageFromServerToClientInterval_Frames;
        }

        /// <summary>
        /// The batch's commands are written to a network buffer and go back to their pools; the
        /// other end reads them as commands of its own, up to the closing "no more commands".
        /// </summary>
        private static void SendBatch( List<GameCommand> Outbox, List<GameCommand> Inbox )
        {
            ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer( ZenmevelSerializationMode.CharArray, true, true );
            for ( int i = 0; i < Outbox.Count; i++ )
            {
                Outbox[i].SerializeTo_AlwaysForNetworkNeverDisk( buffer );
                Outbox[i].ReturnToPool();
            }
            Outbox.Clear();
            buffer.AddItem( false );
            ZenmevelDeserializationBuffer received = new ZenmevelDeserializationBuffer( buffer.ToString(), ZenmevelSerializationMode.CharArray, true, true, null );
            for ( GameCommand command = GameCommand.DeserializeFrom_AlwaysForNetworkNeverDisk( received ); command != null; command = GameCommand.DeserializeFrom_AlwaysForNetworkNeverDisk( received ) )
                Inbox.Add( command );
        }

        /// <summary>
        /// The server's record of a frame waits for the one client to compare against it.
        /// </summary>
        public void SyncInformationCreateServerPart( SyncInformation Info )
        {
            Info.ServerOnly_RemainingComparisonsExpected.Add( LocalConnectionIndex );
        }
    }
}
