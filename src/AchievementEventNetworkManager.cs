/*
 * Loads and updates a player's achievement event through the shared "EVENT" network channel.
 * Update waits until a user email exists, then calls initialize once; if eventActive is set, that
 * registers the channel and starts a coroutine that fills the static event info and progress
 * tracker. UpdateAchievementData sends a progress increment and compares the returned level with
 * the local one. It then mails one reward and shows one popup for each level gained, and saves
 * player data. Other scripts read the results through the static properties, which are only filled
 * once InitializeComplete is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementEventNetworkManager : MonoBehaviour {

    private static AchievementEventNetworkManager curInstance;
    /// <summary>
    /// Static, so the data is reachable through EventInfo and EventTracker without a reference to
    /// the component; null until the first successful fetch.
    /// </summary>
    private static GDEventInfo eventInfo;
    private static GDEventTracker eventTracker;
    /// <summary>
    /// Set as soon as initialize runs, even when the event is inactive, so Update never calls
    /// initialize twice; initializeComplete instead marks a successful data fetch.
    /// </summary>
    private bool initialized = false;
    private bool initializeComplete = false;

    /// <summary>
    /// When false, initialize still records the instance but registers no channel and fetches
    /// nothing, so EventInfo and EventTracker stay null.
    /// </summary>
    public bool eventActive = false;

    public static AchievementEventNetworkManager CurInstance
    {
        get { return curInstance; }
    }

    public static GDEventInfo EventInfo
    {
        get { return eventInfo; }
    }

    public static GDEventTracker EventTracker
    {
        get { return eventTracker; }
    }

    public bool InitializeComplete
    {
        get { return initializeComplete; }
    }

    private void initialize()
    {
        initialized = true;
        curInstance = this;

        if (eventActive)
        {
            MainNetworkManager.networkManager.InitializeNetworkFeature("EVENT");

            GetAchievementData();
        }
    }

    public void GetAchievementData()
    {
        StartCoroutine(get_achievement_data());
    }

    IEnumerator get_achievement_data()
    {
        ServerRequestData request = new ServerRequestData("EVENT","eventInfoForUser");
        // SendNetworkRequest also writes userID from the same email, so the value sent is the same
        // either way.
        request.SetData("userID", UserData.userEmail);

        ServerResponseData response = null;

        MainNetworkManager.networkManager.SendNetworkRequest(request);

        // The response is keyed only by the channel ID, and GetRequestReturnValue removes it when
        // returned; until it is taken, that channel's handler thread does not move on to its next
        // queued request.
        while (response == null) {
            response = MainNetworkManager.networkManager.GetRequestReturnValue("EVENT");

            yield return null;
        }

        if (response.GetResponseResult()) {
            // Only the first entry of the events array is used, for both the definition and the
            // user's progress.
            eventInfo = new GDEventInfo(response.GetJSONData()["resultMsg"]["events"][0]["eventInfo"].ToString());
            eventTracker = new GDEventTracker(response.GetJSONData()["resultMsg"]["events"][0]["userInfo"].ToString());

            // Stays false when the server reports failure, and no retry is started.
            initializeComplete = true;
        }
    }

    public void UpdateAchievementData(string conditionID, int increVal)
    {
        StartCoroutine(update_achievement_data(conditionID, increVal));
    }

	IEnumerator update_achievement_data(string conditionID, int increVal)
    {
        ServerRequestData request = new ServerRequestData("EVENT", "logEventProgress");

        SimpleJSON.JSONNode updateParam = new SimpleJSON.JSONClass();
        updateParam["conditionID"] = conditionID;
        // The increment is sent as a string field in the nested JSON object.
        updateParam["increValue"] = increVal.ToString();

        request.SetData("updateRequest", updateParam);

        MainNetworkManager.networkManager.SendNetworkRequest(request);

        ServerResponseData response = null;

        while (response == null) {
            response = MainNetworkManager.networkManager.GetRequestReturnValue("EVENT");

            yield return null;
        }

        if (response.GetResponseResult())
        {
            //EXP_COUNTER has been successfully updated. Update local save data to reflect.

            int updatedExp = (response.GetJSONData()["eventResponses"]["resultMsg"][0]["trackerBucket"])["curValue"].AsInt;
            int updatedLevel = (response.GetJSONData()["eventResponses"]["resultMsg"][0]["trackerBucket"])["curLevel"].AsInt;

            // Only the first progress entry is tracked; the server's total replaces the local
            // value instead of being added to it.
            eventTracker.progressEntries[0].curValue = updatedExp;

            // Each pass rewards the BADGES entry at the current local level and then advances it.
            // For example, local level 2 and server level 4 reward entries at index 2 and 3 and
            // leave the local level at 4.
            while (eventTracker.progressEntries[0].curLevel != updatedLevel) {
                //New milestone has been reached! Display some reward for the player, and make popup windows accordingly.
                GDEventBucket conditionData = eventInfo.clearConditionDictionary["BADGES"];
                GDEventEntry justCleared = conditionData.eventEntries[eventTracker.progressEntries[0].curLevel];

                //Register reward information to the in-game mailbox, in order to receive rewards.
                MailBoxData scoreReward = new MailBoxData();
                scoreReward.msgTitle = justCleared.title;
                scoreReward.itemContent = justCleared.rewardID;
                scoreReward.itemType = (int)justCleared.rewardType;
                scoreReward.msgContent = "Reward for Anzac event!";

                // Far-future expiry date for the mail item.
                scoreReward.expDate = new System.DateTime(9999, 1, 1);

                // DROPTABLE and ITEM rewards, and any unlisted type, give a quantity of "1";
                // RESOURCE and MED_KIT use the entry's rewardValue.
                if (justCleared.rewardType == GDEventEntry.REWARD_TYPE.DROPTABLE || justCleared.rewardType == GDEventEntry.REWARD_TYPE.ITEM) {
                    scoreReward.itemQuantity = (1).ToString();
                }
                else if (justCleared.rewardType == GDEventEntry.REWARD_TYPE.RESOURCE) {
                    scoreReward.itemQuantity = justCleared.rewardValue.ToString();
                }
                else if (justCleared.rewardType == GDEventEntry.REWARD_TYPE.MED_KIT) {
                    scoreReward.itemQuantity = justCleared.rewardValue.ToString();
                }
                else {
                    scoreReward.itemQuantity = (1).ToString();
                }

                if (Application.platform == RuntimePlatform.Android) {
                    mixpanel.Value eventProperties = new mixpanel.Value();
                    eventProperties["AchievementID"] = justCleared.title;
                    AnalyticsScript.CurrentInstance.EventTracking("Event", eventProperties);
	    		}

                MailBox.receive_mail(scoreReward, false);
                AchievementPopup.create_popup(IconDictionary.CurInstance.GetIcon(justCleared.catImgID), justCleared.title, justCleared.description);

                eventTracker.progressEntries[0].curLevel++;
            }

            // Runs once after all levels are processed, so the saved data holds both the new value
            // and the new level.
            AmazonCognitoServices.SavePlayerData(true);
        }
	}

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        // Checked every frame, so initialization waits for login to supply an email.
        if (!string.IsNullOrEmpty(UserData.userEmail) && !initialized)
        {
            initialize();
        }

	}
}
