// Stands in for the Google Play plug-in's achievement API (GooglePlayManager, its Singleton base and result types).
// No Google Play service here: the stand-in keeps the player's achievements itself. An unlock or an increment is
// recorded at once and answered as the plug-in answers once Google Play has: ActionAchievementUpdated with a
// succeeded GP_AchievementResult for that achievement; LoadAchievements answers with ActionAchievementsLoaded.
using System;
using System.Collections.Generic;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> where T : Singleton<T>, new()
    {
        private static T instance;

        public static T Instance
        {
            get { return instance ?? (instance = new T()); }
        }
    }
}

public class GooglePlayResult
{
    public bool IsSucceeded { get; set; }
    public string Response { get; set; }
}

public class GP_AchievementResult : GooglePlayResult
{
    public string achievementId;
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
    public const string StatusOk = "STATUS_OK";

    public static event Action<GooglePlayResult> ActionAchievementsLoaded;
    public static event Action<GP_AchievementResult> ActionAchievementUpdated;

    readonly HashSet<string> unlocked = new HashSet<string>();
    readonly Dictionary<string, int> steps = new Dictionary<string, int>();

    public void UnlockAchievementById(string achievementId)
    {
        unlocked.Add(achievementId);
        answer(achievementId);
    }

    public void IncrementAchievementById(string achievementId, int numSteps)
    {
        steps.TryGetValue(achievementId, out int done);
        steps[achievementId] = done + numSteps;
        answer(achievementId);
    }

    public void LoadAchievements()
    {
        ActionAchievementsLoaded?.Invoke(new GooglePlayResult { IsSucceeded = true, Response = StatusOk });
    }

    // what the player has on Google Play
    public bool IsUnlocked(string achievementId) => unlocked.Contains(achievementId);

    public int GetSteps(string achievementId) => steps.TryGetValue(achievementId, out int done) ? done : 0;

    void answer(string achievementId)
    {
        ActionAchievementUpdated?.Invoke(new GP_AchievementResult { IsSucceeded = true, Response = StatusOk, achievementId = achievementId });
    }
}
