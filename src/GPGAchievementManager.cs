/*
 * Passes achievement unlocks and increments to the GooglePlayManager singleton. The instance that
 * started last is exposed through CurInstance.
 */
using UnityEngine;

public class GPGAchievementManager : MonoBehaviour {

    /// <summary>
    /// Set in Start, so CurInstance is null until some instance has run Start.
    /// </summary>
    static GPGAchievementManager curInstance;
    public static GPGAchievementManager CurInstance {
        get { return curInstance; }
    }
        
    public void ClearBooleanAchievement(string achievementID, float clearProgress) {
        SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById(achievementID);
	}

	public void IncrementAchievement(string achievementID, int numCtr) {
        SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.IncrementAchievementById(achievementID, numCtr);
	}

    private void OnAchievementsLoaded(GooglePlayResult result) {
        // The handler unsubscribes itself, so each subscription gets at most one loaded callback.
        GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;

        if (result.IsSucceeded) {
            Debug.Log("Achievement loaded");
        }
    }

    private void OnAchievementUpdated(GP_AchievementResult result) {
        if (result.IsSucceeded) {
            string lData = result.Response.ToString();
            string lID = result.achievementId;
        }
    }

	private void initialize_achievement() {
        // Both handlers subscribe to static events, so they stay registered until removed.
        GooglePlayManager.ActionAchievementUpdated += OnAchievementUpdated;
        GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
    }

	void Start () {
        curInstance = this;
	}
}
