// Stands in for the Google Play plug-in's achievement API (GooglePlayManager, its Singleton base and result types).
using System;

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

// No Google Play service here: the calls do nothing and no event is ever raised.
public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
    public static event Action<GooglePlayResult> ActionAchievementsLoaded;
    public static event Action<GP_AchievementResult> ActionAchievementUpdated;

    public void UnlockAchievementById(string achievementId)
    {
    }

    public void IncrementAchievementById(string achievementId, int numSteps)
    {
    }
}
