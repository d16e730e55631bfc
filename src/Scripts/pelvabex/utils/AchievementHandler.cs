/*
 * Declares a native _ReportAchievement entry point resolved from the player binary itself, plus an
 * empty handler for loaded achievements.
 */
using System.Runtime.InteropServices;

public static class AchievementHandler
{

    [DllImport ("__Internal")]
    public static extern void _ReportAchievement(string achievementID, float progress);

    public static void ProcessLoadedAchievements (UnityEngine.SocialPlatforms.IAchievement[] achievements)
    {
    }
}
