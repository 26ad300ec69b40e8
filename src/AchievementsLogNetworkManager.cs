/*
 * Sends daily achievement progress to the server on the "ACHIEVEMENTS" channel. Update polls until
 * the main network manager exists, registers the channel once and then disables itself.
 * LogPlayerAchievement starts a coroutine that sends the request, polls each frame for the reply
 * and passes the whole reply JSON to the popup, whether or not it reports success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementsLogNetworkManager : MonoBehaviour
{
    private static AchievementsLogNetworkManager currentManager;
    public static AchievementsLogNetworkManager CurrentManager {
        get {
            return currentManager;
        }
    }

    void RegisterNetworkProcess()
    {
        //If event channel is not registered yet, register the event channel for handling event data.
        MainNetworkManager.networkManager.InitializeNetworkFeature("ACHIEVEMENTS");
    }

    void DeregisterNetworkProcess()
    {
        MainNetworkManager.networkManager.RemoveNetworkHandler("ACHIEVEMENTS");
    }

    public void LogPlayerAchievement(string achievementId, string completed)
    {
        StartCoroutine(LoggingPlayerAchievement(achievementId, completed));
    }

    IEnumerator LoggingPlayerAchievement(string achievementId, string completed)
    {
        ServerResponseData response = null;

        ServerRequestData request = new ServerRequestData("ACHIEVEMENTS", "LogDailyAchievement");
        request.SetData("userId", UserData.userEmail);
        // The level comes from the general selected by mainDeckNum.
        request.SetData("playerLevel", UserData.generals[UserData.mainDeckNum].level.ToString());
        request.SetData("achievementId", achievementId);
        request.SetData("completed", completed);

        MainNetworkManager.networkManager.SendNetworkRequest(request);

        while (response == null)
        {
            response = MainNetworkManager.networkManager.GetRequestReturnValue("ACHIEVEMENTS");
            yield return null;
        }

        Debug.Log("Server response: " + response.ToString());

        // No success check here; the popup receives the raw JSON of any reply.
        AchievementPopup.CreatePopup(response.GetJSONData());

        yield break;
    }

    // Use this for initialization
    void Start()
    {
        // CurrentManager stays null until Start has run.
        currentManager = this;
    }

    // Update is called once per frame
    void Update()
    {
        if(MainNetworkManager.networkManager != null)
        {
            RegisterNetworkProcess();
            // Disabling the component stops Update, so the channel is registered only once.
            enabled = false;
        }
    }
}
