// Stand-in for the store's platform controller (the subclass of SteamworksControllerBase that
// would drive the store's client library, see README): no store client runs here, so it never
// starts and never says that the game is owned.
using IxsaTia;

/// <summary>
/// The store the program is started from, as the game asks it through SteamworksControllerBase:
/// not running (so no stats or achievements are synced with it) and not owned (so trial mode
/// stays in effect).
/// </summary>
public class StoreController : SteamworksControllerBase
{
    protected override void InitializeInner()
    {
        IsRunning = false;
        Engine_Universal.StoreReportsGameIsOwned = false;
    }
}
