/*
 * Holds, in a static slot, the front end's provider of the Steam username and the achievement
 * unlock and status queries.
 */
using System;
using IxsaTia;

public static class FrontEndBaseLink
{
    public static IFrontEndBaseLink_AIW2 Instance;
}

public interface IFrontEndBaseLink_AIW2
{
    string GetSteamUsername();
    bool LogSteamAchievementAsComplete(string AchievementIdentifier);
    bool GetStatusOfSteamAchievement(string AchievementIdentifier, out DateTime? UnlockTime, out float GlobalUnlockedFractionZeroToOne);
}
