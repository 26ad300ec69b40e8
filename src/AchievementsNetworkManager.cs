/*
 * Fetches the player's daily achievements on the "ACHIEVEMENTS" channel and passes the result to a
 * caller-supplied callback. The channel and CurrentManager are set up lazily by the first
 * DisplayDailyAchievement call, which then asks the achievements initializer to build its window.
 * Fetching runs as a coroutine that polls the main network manager each frame until the channel's
 * reply arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementsNetworkManager : MonoBehaviour
{
    private static AchievementsNetworkManager currentManager;
    public static AchievementsNetworkManager CurrentManager {
        get {
            return currentManager;
        }
    }

    public AchievementsInitializer achievementsInitializer;

    void RegisterNetworkProcess()
    {
        //If event channel is not registered yet, register the event channel for handling event data.
        MainNetworkManager.networkManager.InitializeNetworkFeature("ACHIEVEMENTS");
    }

    void DeregisterNetworkProcess()
    {
        MainNetworkManager.networkManager.RemoveNetworkHandler("ACHIEVEMENTS");
    }

    /// <summary>
    /// Receives the raw reply JSON; it is called for failed replies too, so callers check success
    /// themselves.
    /// </summary>
    public delegate void HandleAchievementsDisplay(SimpleJSON.JSONNode response);
    public void GetPlayerAchievementsInfo(HandleAchievementsDisplay getAchievementsCB)
    {
        StartCoroutine(GettingPlayerAchievementsData(getAchievementsCB));
    }

    IEnumerator GettingPlayerAchievementsData(HandleAchievementsDisplay getAchievementsCB)
    {
        ServerResponseData response = null;

        ServerRequestData request = new ServerRequestData("ACHIEVEMENTS", "GetDailyAchievementsForUser");
        request.SetData("userId", UserData.userEmail);
        // The player level is read from the general at mainDeckNum.
        request.SetData("playerLevel", UserData.generals[UserData.mainDeckNum].level.ToString());

        MainNetworkManager.networkManager.SendNetworkRequest(request);

        while (response == null)
        {
            response = MainNetworkManager.networkManager.GetRequestReturnValue("ACHIEVEMENTS");
            yield return null;
        }

        Debug.Log("Server response: " + response.ToString());

        getAchievementsCB(response.GetJSONData());

        yield break;
    }

    // Use this for initialization
    void Start()
    {
    }

    public void DisplayDailyAchievement()
    {
        // Only the first call registers the channel; later calls skip straight to opening the
        // window.
        if(currentManager == null)
        {
            RegisterNetworkProcess();
            currentManager = this;
        }

        achievementsInitializer.InitializeAchievementWindow();
    }
}
