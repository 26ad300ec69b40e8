/*
 * Shows the current event score from the first tracker entry once at Start, and on Android also
 * sends it to analytics as a player property; it hides its own game object when the event is
 * inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementEventScoreDisplay : MonoBehaviour {

    public Text scoreDisplay;

	// Use this for initialization
	void Start () {
        if (AchievementEventNetworkManager.CurInstance.eventActive) {
            if (Application.platform == RuntimePlatform.Android) {
                AnalyticsScript.CurrentInstance.SetPlayerIntProperty("Event score", AchievementEventNetworkManager.EventTracker.progressEntries[0].curValue);
            }

            scoreDisplay.text = AchievementEventNetworkManager.EventTracker.progressEntries[0].curValue.ToString();
        }
        else {
            gameObject.SetActive(false);
        }
	}
}
