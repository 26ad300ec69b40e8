/*
 * Chooses a friend's tank to bring into battle. Enabling the window starts a coroutine that asks
 * the server for friend data, waits each frame until the request finishes, and parses the JSON
 * into friendList. If any friend qualifies, the window shows one card per friend and each card
 * gets this window to call back into. If none qualify, the battle starts at once. Starting a
 * battle deducts oil outside developer builds, records the battle name, switches to the combat
 * scene and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using TMPro;

public class FriendTankRentWindow : MonoBehaviour {

    public GameObject friendCardPrefab;
    public SceneObjectSwapperAccScript sceneSwapper;

    private List<FriendWindow.LocalUserFriendData> friendList;
    public GameObject cardPrefabHolder;
    public GameObject windowDisplay;

    public void parse_fr_json_data(string input) {
        // On empty input friendList is left as it was, which is null on the first run, so
        // get_friend_data goes straight to battle.
        if(string.IsNullOrEmpty(input)) {
            return;
		}

        friendList = new List<FriendWindow.LocalUserFriendData>();
        JSONNode myData = JSON.Parse(input);
        int ctr = 0;
        // Entries are read by index until the first one whose userID is empty or absent.
        while(!string.IsNullOrEmpty((string)(myData)["friendList"][ctr]["userID"])) {
            // A friend is kept only when their tank level is less than 15 above the first
            // general's level. For example, general level 10 accepts tank levels up to 24, and any
            // lower level passes.
            if(myData["friendList"][ctr]["tankLevel"].AsInt - UserData.generals[0].level < 15) {
                FriendWindow.LocalUserFriendData newData = new FriendWindow.LocalUserFriendData {
                    userID = myData["friendList"][ctr]["userID"].Value, 
                    tankID = myData["friendList"][ctr]["tankID"].Value,
                    tankLevel = myData["friendList"][ctr]["tankLevel"].AsInt,
                    lastLoginTime = myData["friendList"][ctr]["timeStamp"].Value,
                    lastUsedTime = myData["friendList"][ctr]["lastUsedTimeStamp"].AsInt
                };

                friendList.Add(newData);
			}

            ctr++;
		}
    }

    IEnumerator get_friend_data() {
        WCFServerConnection.GetUserFriendData();

        while(WCFServerConnection.gettingFrData) {
            yield return null;
		}

        parse_fr_json_data(WCFServerConnection.curUserFriendData);

        if(friendList != null && friendList.Count > 0) {
            windowDisplay.SetActive(true);
            display_friend_ui();
		}        
        else {
            start_battle_sequence();
        }
    }

    public void start_battle_sequence() {
        if(!AmazonCognitoServices.developerBuild) {
            // The oil cost is taken before the scene switch, and the save at the end stores it.
            UserData.oil.curResourceCount -= GameData.resourceToUse;
		}

        CombatResultScreen.battleName = CombatInitializer.curData.name;

        sceneSwapper.switch_to_combat_scene();
        AmazonCognitoServices.SavePlayerData(true);
	}

    public void skip_friend_select() {
        // Clearing friendTankData makes the battle start with no borrowed tank.
        PlayerLogic.friendTankData = null;
        start_battle_sequence();
	}

    void clear_display() {
        // Destroy is deferred to the end of the frame, so childCount stays the same while this
        // loop runs.
        for(int i = 0; i < cardPrefabHolder.transform.childCount; i++) {
            Destroy(cardPrefabHolder.transform.GetChild(i).gameObject);
        }
    }

    void display_friend_ui() {
        clear_display();

        for(int i = 0; i < friendList.Count; i++) {
            GameObject friendCard = Instantiate(friendCardPrefab);
            friendCard.transform.SetParent(cardPrefabHolder.transform);

            friendCard.GetComponent<FriendDisplay>().initialize_friend_battle_display(friendList[i], this);
            friendCard.transform.localScale = new Vector3(1f, 1f, 1f);
        }
	}

    private void OnEnable() {
        StartCoroutine(get_friend_data());
	}
}
