namespace LanriMex
{
    public interface IAIWar2Networking
    {
        /// <summary>
        /// Called each sim step on a client before anything else is done with the network.
        /// </summary>
        void ConnectionCheckFromClient();
        void OnClient_SendClientBatchToServer();
        void OnServer_CheckForSendingServerBatchMessageToClients();
        /// <summary>
        /// Fills the server-side part of a snapshot that SyncInformation.Create is building.
        /// </summary>
        void SyncInformationCreateServerPart( SyncInformation Info );
    }
}
