using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using TMPro;

public class FriendWindow : MonoBehaviour {

    /// <summary>
    /// One friend or friend request. lastLoginTime is filled only for friends, and lastUsedTime
    /// only by FriendTankRentWindow.
    /// </summary>
    public struct LocalUserFriendData {
        public string userID;
        public string tankID;
        public int tankLevel;
        public string lastLoginTime;
        public int lastUsedTime;
    }

    /// <summary>
    /// Static so other windows can flag a refresh; initialize_friend_data fetches only while it is
    /// true.
    /// </summary>
    public static bool listModified = true;

    public FriendListWindow friendListWindow;
    public FriendSearchWindow friendSearchWindow;
    public PendingRequestWindow pendingReqWindow;

    public GameObject friendDeletePopup;

    public List<LocalUserFriendData> friendList;
    public List<LocalUserFriendData> friendReqList;

    FriendDisplay display;

    /// <summary>
    /// Rebuilds both lists from scratch; each loop stops at the first entry whose userID is missing
    /// or empty.
    /// </summary>
    public void parse_fr_json_data(string input) {
        friendList = new List<LocalUserFriendData>();
        friendReqList = new List<LocalUserFriendData>();

        JSONNode myData = JSON.Parse(input);
        int ctr = 0;
        while(!string.IsNullOrEmpty((string)myData["friendList"][ctr]["userID"])) {
            LocalUserFriendData newData = new LocalUserFriendData {
                userID = myData["friendList"][ctr]["userID"].Value, 
                tankID = myData["friendList"][ctr]["tankID"].Value,
                tankLevel = myData["friendList"][ctr]["tankLevel"].AsInt,
                lastLoginTime = myData["friendList"][ctr]["timeStamp"].Value
            };

            friendList.Add(newData);
            ctr++;
		}

        ctr = 0;
        while(!string.IsNullOrEmpty((string)myData["friendReqList"][ctr]["userID"])) {
            LocalUserFriendData newData = new LocalUserFriendData {
                userID = myData["friendReqList"][ctr]["userID"].Value, 
                tankID = myData["friendReqList"][ctr]["tankID"].Value,
                tankLevel = myData["friendReqList"][ctr]["tankLevel"].AsInt
            };

            string dateStr = myData["friendReqList"][ctr]["timeStamp"].Value;

            friendReqList.Add(newData);   
            ctr++;
		}
    }

    IEnumerator get_friend_data() {
        WCFServerConnection.GetUserFriendData();

        while(WCFServerConnection.gettingFrData) {
            yield return null;
		}

        // Parsing happens before the list window is initialized, so the window reads the new
        // lists.
        parse_fr_json_data(WCFServerConnection.curUserFriendData);
        friendListWindow.gameObject.SetActive(true);
        friendListWindow.initialize_display_window();
    }

    //Call this to refresh whenever certain windows gets opened and the list is not in sync. Not in the constructor.
    public void initialize_friend_data() {
        // The flag is cleared as soon as the fetch starts, not when the response arrives.
        if(listModified) {
            Debug.Log("Refreshing friends list.");
            StartCoroutine(get_friend_data());
            listModified = false;
        }
    }

    /// <summary>
    /// confirm_friend_delete uses the display stored here, so this must run before it.
    /// </summary>
    public void delete_popup(FriendDisplay displayRef) {
        display = displayRef;
        friendDeletePopup.SetActive(true);
	}

    public void confirm_friend_delete() {
        display.send_friend_delete_req();
        friendDeletePopup.SetActive(false);
	}

    void Start() {
        // Forces a fetch on start whatever value the static flag still holds.
        listModified = true;
        initialize_friend_data();
	}
}
