using System;
using UnityEngine;

//Stands in for the game's missing AmazonCognitoServices, written from its callers:
//the player's sign-in (cloud identity) and the save of the player's data to the game server.
public class AmazonCognitoServices : MonoBehaviour {

    //Free packs, repairs, research and friend battles for the developers: stays false.
    public static bool developerBuild = false;

    //Start of the player's session.
    public static DateTime curTime = CustomTimeManager.CurInstance.GetUTCTime();

    //Uploads the player's save to the game server; callers then wait on WCFServerConnection.SaveInProgress.
    public static void SavePlayerData(bool savePlayer = true)
    {
        if (savePlayer)
        {
            WCFServerConnection.SavePlayerData();
        }
    }
}
