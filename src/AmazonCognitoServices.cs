using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

//The player's sign-in (cloud identity) and the save of the player's data to the game server.
public class AmazonCognitoServices : MonoBehaviour {

    //Free packs, repairs, research and friend battles for the developers: stays false.
    public static bool developerBuild = false;

    //Start of the player's session.
    public static DateTime curTime = CustomTimeManager.CurInstance.GetUTCTime();

    //Uploads the player's save to the game server; callers then wait on WCFServerConnection.SaveInProgress.
    public static void SavePlayerData(bool savePlayer = true)
    {
        // With false nothing is uploaded, and SaveInProgress is not set by this call.
        if (savePlayer)
        {
            WCFServerConnection.SavePlayerData();
        }
    }

    //The start of a session. Sits in UserLoadingScene, where it signs the player in (the sign-in stand-in gives this
    //machine's player), connects to the game server (LogInUser sets the clock), loads the player's save or, for a new
    //player (no save on the server, or the settings' reset), makes new player data and waits on the character
    //selection (CharacterSelectionTrigger) until a starter deck is confirmed, then saves it; then it sets
    //UserData.gameStartSignal (OverworldStarter waits for it) and loads the overworld.
    //Also sits in OverworldScene, where the player is already signed in: there it only starts the scene's unit dictionary.
    public UnitDictionary unitDictionary;
    public TempUserDataGenerator newPlayerData;
    public Text loadingStatus;

    void Start()
    {
        // Runs in both scenes. The session only starts when none is running yet, or when a reset
        // is asked for.
        unitDictionary.initialize_game_loading();

        if (UserData.resetData || !UserData.gameStartSignal)
        {
            StartCoroutine(start_session());
        }
    }

    IEnumerator start_session()
    {
        // Read before the flag is cleared so that a reset still takes the new-player path.
        bool newPlayer = UserData.resetData;
        UserData.resetData = false;
        // These flags are cleared first so that anything waiting on them (OverworldStarter,
        // character selection) holds until this session sets them again.
        UserData.gameStartSignal = false;
        UserData.userDataLoaded = false;
        UserData.characterSelectionStarted = false;
        UserData.characterSelectionComplete = false;

        show_status("Signing in...");
        CognitoSignIn.Identity identity = CognitoSignIn.SignIn();
        UserData.userEmail = identity.email;

        //a failed connection shows the network error, whose retry connects again
        show_status("Connecting to the server...");
        WCFServerConnection.InitializeServerEP();
        WCFServerConnection.LogInUser();
        yield return StartCoroutine(wait_for_login());
        curTime = CustomTimeManager.CurInstance.GetUTCTime();

        if (!newPlayer)
        {
            show_status("Loading your data...");
            WCFServerConnection.LoadPlayerData();
            // While a load is running, or until a save arrives, null means "no answer yet". A load
            // that ended without data is taken as a lost connection.
            while (WCFServerConnection.LoadInProgress || WCFServerConnection.curUserSaveData == null)
            {
                if (!WCFServerConnection.LoadInProgress)
                {
                    //the connection is lost: load again once the player has connected again
                    UserData.loggedIn = false;
                    yield return StartCoroutine(wait_for_login());
                    WCFServerConnection.LoadPlayerData();
                }
                yield return null;
            }

            //no save on the server: a new player
            newPlayer = WCFServerConnection.curUserSaveData == string.Empty;
        }

        if (newPlayer)
        {
            newPlayerData.create_user_data();
            UserData.userName = identity.userName;

            //confirm_deck_select gives the player's general its starter deck
            show_status("Pick your starter deck");
            UserData.characterSelectionStarted = true;
            // Waits until the character selection gives the main deck's general an ID. There is no
            // timeout.
            while (string.IsNullOrEmpty(UserData.generals[UserData.mainDeckNum].generalID))
            {
                yield return null;
            }

            show_status("Saving...");
            SavePlayerData();
            // The new player data must be on the server before the overworld loads.
            while (WCFServerConnection.SaveInProgress)
            {
                yield return null;
            }
        }
        else
        {
            UserData.load_save_file_JSON(WCFServerConnection.curUserSaveData);
        }

        UserData.userDataLoaded = true;
        UserData.gameStartSignal = true;
        show_status("Welcome, " + UserData.userName);
        UIScreenSwapper.ResourceCanvasSwitchModify(true);
        Application.LoadLevel("OverworldScene");
    }

    IEnumerator wait_for_login()
    {
        while (WCFServerConnection.LogInInProgress || !UserData.loggedIn)
        {
            yield return null;
        }
    }

    void show_status(string status)
    {
        Debug.Log(status);
        loadingStatus.text = status;
    }
}
