/*
 * Holds Steam state and runs a throttled per-cycle check for a game, with the platform calls as
 * virtual methods that do nothing here and that a subclass can override. Initialize runs the
 * subclass setup once per instance. PerCycleCheck is called repeatedly and does work at most every
 * half second. While the modal menu is shown, it requests stats once and then polls until they are
 * valid. It then syncs achievements both ways with the local game settings.
 */
using LanriMex;
using IxsaTia;

public class SteamworksControllerBase
{

    public bool IsRunning = false;

    public bool IsRunningAchievements
    {
        get
        {
            // Achievements count only when Steam is running and trial mode is not in effect.
            if (IsRunning && !Engine_Universal.IsTrialModeEffective)
                return true;
            return false;
        }
    }

    public static SteamworksControllerBase Instance;

    public string PersonaName = string.Empty;

    private bool hasDoneOneInit = false;
    /// <summary>
    /// Repeated calls are ignored, so InitializeInner runs at most once for each instance.
    /// </summary>
    public void Initialize()
    {
        if (hasDoneOneInit)
            return;
        hasDoneOneInit = true;

        InitializeInner();
    }

    protected virtual void InitializeInner()
    {

    }



    /// <summary>
    /// Returns an error message only when Steam is not running on the Steam version of the game.
    /// Otherwise it returns empty, and when running it refreshes PersonaName first.
    /// </summary>
    public string RunningCheck()
    {
        if (!IsRunning)
            return Engine_Universal.IsSteamVersion ? "InitSteam Failed!" : string.Empty;
        if (IsRunning)
            PersonaName = GetSteamPersona();
        return string.Empty;
    }

    public virtual string GetSteamPersona()
    {
        return string.Empty;
    }

    public virtual void Shutdown()
    {

    }

    public virtual void GetCurrentStats()
    {

    }

    private bool isOverlayActive = false;

    private bool IsGettingStats = false;
    public bool HasLoadedStats = false;

    public virtual bool GetHasValidStats()
    { return false; }
    public virtual void SetAchievement(string AchievementName)
    { }
    public virtual void FinishSetAchievements()
    { }
    public virtual bool GetAchievement(string AchievementName)
    {
        return false;
    }

    public bool IsOverlayActive = false;
    public bool GetIsOverlayActive()
    {
        // When Steam is not running this reports false without reading the stored flag.
        if (!IsRunning)
            return false;
        try
        {
            return isOverlayActive;
        }
        catch (System.Exception)
        {
            return false;
        }
    }


    /// <summary>
    /// Set when the object is constructed, so the first real check waits half a second after that.
    /// </summary>
    public float LastChecked = ZenmevelTime.TimeSinceStartF;
    public void PerCycleCheck()
    {
        if (!IsRunning)
            return;
        // For example, with LastChecked at 10.0, a call at 10.3 returns early (0.3 < 0.5), while a
        // call at 10.5 goes on and resets LastChecked to 10.5.
        if (ZenmevelTime.TimeSinceStartF - LastChecked < 0.5f)
            return;//we do this to cut down on when we check for things.  Once every half second is plenty, and will really free up the main thread.  There was GC overhead when this CheckForCallbacks was running every frame for some reason
        LastChecked = ZenmevelTime.TimeSinceStartF;
        if (GameSettings.Current == null)
            return;
        IsOverlayActive = GetIsOverlayActive();

        if (Engine_AIW2.Instance.CurrentGameViewMode == GameViewMode.ModalMenu)
        {
            // The first pass in the menu requests stats. Later passes poll until they are valid,
            // and HasLoadedStats then stops any further requests.
            if (IsGettingStats)
            {
                if (GetHasValidStats())
                {
                    HasLoadedStats = true;
                    IsGettingStats = false;

                    // The Steam-side record is rebuilt from scratch on every successful load.
                    GameSettings.Current.CompletedAchievementsSteam.Clear();

                    bool anyNewlyAdded_LocalToRemote = false;

                    string InternalName = string.Empty;
                    for (int index = 0; index < AchievementTable.Instance.Rows.Count; index++)
                    {
                        Achievement row = AchievementTable.Instance.Rows[index];
                        if (row == null)
                            continue;
                        InternalName = row.InternalName;
                        if (row.IsToBeDisplayed && row.IsValid)
                        {
                            if (GetAchievement(InternalName))
                                GameSettings.Current.CompletedAchievementsSteam[row] = true;
                            else
                            {
                                // An achievement earned locally but missing on Steam is pushed up
                                // with SetAchievement.
                                if (GameSettings.Current.AllTimeStatistics != null && GameSettings.Current.AllTimeStatistics.Achievements != null && GameSettings.Current.AllTimeStatistics.Achievements.ContainsKey(row))
                                {
                                    SetAchievement(InternalName);
                                    anyNewlyAdded_LocalToRemote = true;
                                }
                            }
                        }
                    }
                    // The pushed achievements are committed once, and only if at least one was
                    // set.
                    if (anyNewlyAdded_LocalToRemote)
                        FinishSetAchievements();
                }
            }
            else
            {
                if (!HasLoadedStats)
                {
                    GetCurrentStats();
                    IsGettingStats = true;
                }
            }
        }
    }
}
