/*
 * Network layer contract: per-update work, checks for starting or stopping server listening, a
 * fatal-error notice, shutdown, and multiplayer and client-mode queries.
 */
namespace IxsaTia {
    public interface INetworkHandler {
        void CheckForStartOrStopServerListening();
        void NotifyOfServerHadFatalError();

        void DoPerUpdateLogic();
        string GetZenmevelSocketModeAsString();

        void Shutdown();

        bool GetIsThisGameCurrentlyMultiplayer();
        bool GetIsClientMode();
    } //INetworkHandler
}
