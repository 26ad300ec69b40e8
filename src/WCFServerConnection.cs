/*
 * Runs the game's server operations on background threads so callers never block: each public
 * method first sets its flag or result field to a pending value on the caller's thread, then
 * start_worker runs the request, and the reply is written into volatile static fields that the
 * caller polls. InitializeServerEP must run first, because every request reads inputURL, and an
 * empty inputURL fails every operation without any network traffic. Save uploads are merged: one
 * worker keeps uploading the newest pending save until none is left. requestsInFlight counts the
 * running workers for RequestInFlight.
 */
using System;
using System.ServiceModel;
using System.Threading;
using UnityEngine;

//The game's own operations on the game server. The server's address comes from a setting (InitializeServerEP).
//Each operation resets its flag or result at once, then a worker thread sends it through
//ArmorBlitzServerServicesClient.SendServerRequest on a channel of its own and sets the result; the callers poll.
//A reply is JSON with "success"; on success the operations below read their fields from the reply itself.
//  SAVE:      SavePlayerData {saveData}; LoadPlayerData -> {saveData}, or success false with noSave for a new player
//  FRIENDS:   GetUserFriendData -> {friendList, friendReqList}; SendFriendRequest {friendName} -> {requestResult};
//             ConfirmFriendRequest {friendName} -> {confirmResult}; RejectFriendRequest, DeleteFriendRequest {friendName}
//  PVELB:     GetPlayerData, ResetPlayerData -> {userPt, userRank, curPlayerProgress, userPercentile, lastResetDate, coreCount};
//             GetRemainingTime -> {remainingSeconds}; GetLeaderboardReward -> {coreCount};
//             GetPlayerRankData {startRank} -> {userData}; UpdatePlayerData {userName, tankID, tankLevel, userPt, ...}
//  EXCEPTION: LogException {userName, message, exception}
public static class WCFServerConnection {

    public struct OtherUserData
    {
        public string s_PlayerID;
        public UserData.GeneralData generalData;
    }

    //Settings: the server's address, or the port of a server on this machine.
    public const string SERVER_URL_SETTING = "ARMORBLITZ_SERVER_URL";
    public const string SERVER_PORT_SETTING = "ARMORBLITZ_SERVER_PORT";
    public const int DEFAULT_SERVER_PORT = 5170;

    /// <summary>
    /// Each value is the first argument of ServerRequestData, one per group of operations in the
    /// header list.
    /// </summary>
    const string SAVE_CHANNEL = "SAVE";
    const string FRIEND_CHANNEL = "FRIENDS";
    const string PVELB_CHANNEL = "PVELB";
    const string EXCEPTION_CHANNEL = "EXCEPTION";

    //Server address; empty when there is no server to talk to.
    public static string inputURL = string.Empty;

    //Login
    public static volatile bool LogInInProgress = false;

    //Save and load of the player's save
    public static volatile bool SaveInProgress = false;
    public static volatile bool LoadInProgress = false;
    //The loaded save: null on failure, empty for a new player (no save on the server).
    public static volatile string curUserSaveData;

    /// <summary>
    /// Guards pendingSaveData and saveWorkerRunning, and the point where SaveInProgress is cleared,
    /// so that starting and stopping the save worker cannot interleave.
    /// </summary>
    static object saveLock = new object();
    /// <summary>
    /// The newest save not yet taken by the worker; null when nothing is waiting.
    /// </summary>
    static string pendingSaveData;
    static bool saveWorkerRunning = false;

    //Friends
    public static volatile bool gettingFrData = false;
    /// <summary>
    /// Starts as "{}" so FRIEND_GetFriendReqAvailable has an object to parse before the first
    /// fetch.
    /// </summary>
    public static volatile string curUserFriendData = "{}";
    /// <summary>
    /// -1 while a request is pending; see the codes above SendFriendRequest.
    /// </summary>
    public static volatile int requestResult = 0;
    /// <summary>
    /// null while a confirm is pending; set to the friend's name once the answer arrives.
    /// </summary>
    public static volatile string friendConfirmID = string.Empty;
    public static volatile int confirmResult = 0;
    public static volatile string deleteID = string.Empty;

    //Leaderboard
    public static volatile string PVELB_retData;
    /// <summary>
    /// null while a request is pending, "{}" on failure, otherwise the full reply text;
    /// PVELB_rankRetDat follows the same rule.
    /// </summary>
    public static volatile string PVELB_rankRetDat;
    /// <summary>
    /// No pending marker: it keeps its old value until the reply arrives, and becomes Zero on
    /// failure.
    /// </summary>
    public static TimeSpan PVELB_remainingTime = TimeSpan.Zero;
    /// <summary>
    /// -1 while pending, 0 on failure.
    /// </summary>
    public static volatile int PVELB_leaderBoardReward = 0;

    //Operations sent and not yet done (their workers still running)
    static int requestsInFlight = 0;
    /// <summary>
    /// Incremented before the thread starts and decremented in a finally block, so this stays true
    /// from the call until the worker ends, even when the work throws.
    /// </summary>
    public static bool RequestInFlight { get { return Volatile.Read(ref requestsInFlight) > 0; } }

    public static void InitializeServerEP()
    {
        // A URL setting wins; the port setting is only read when the URL setting is missing or
        // empty.
        string serverURL = Environment.GetEnvironmentVariable(SERVER_URL_SETTING);

        if (string.IsNullOrEmpty(serverURL))
        {
            string serverPort = Environment.GetEnvironmentVariable(SERVER_PORT_SETTING);

            if (string.IsNullOrEmpty(serverPort))
            {
                serverPort = DEFAULT_SERVER_PORT.ToString();
            }

            serverURL = "http://127.0.0.1:" + serverPort + "/";
        }

        inputURL = serverURL;
        Debug.Log("Game server: " + inputURL);
    }

    public static void AttemptReconnection()
    {
        // Re-reads the settings so that a changed address takes effect before logging in again.
        InitializeServerEP();
        LogInUser();
    }

    //Logs the player in; the server's answer (its UTC time) sets CustomTimeManager's clock.
    public static void LogInUser()
    {
        LogInInProgress = true;

        // Copied on the caller's thread; the worker uses these values even if inputURL or the
        // email changes later.
        string serverURL = inputURL;
        string userEmail = UserData.userEmail;

        start_worker(() =>
        {
            ArmorBlitzServerServicesClient client = null;
            try
            {
                client = create_client(serverURL);
                // Login calls the client's own LogInUser instead of SendServerRequest; the
                // returned string is the server's time, parsed below as ISO 8601.
                string serverTime = client.LogInUser(userEmail, DateTime.UtcNow);
                client.Close();

                // This call is inside the try block, so a time string that fails to parse also
                // leaves the player logged out and raises the network error.
                CustomTimeManager.CurInstance.SetServerTime(CustomTimeManager.ParseISO8601Time(serverTime));
                UserData.loggedIn = true;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                abort_client(client);
                UserData.loggedIn = false;
                NetworkErrorHandler.SetNetworkErr();
            }

            LogInInProgress = false;
        });
    }

    //Uploads UserData's save. SaveInProgress is true from this call until the upload is done (or failed).
    public static void SavePlayerData()
    {
        // Serialized on the caller's thread, before the lock, so the worker only ever handles
        // finished strings.
        string saveData = UserData.convert_save_file_S_JSON();

        lock (saveLock)
        {
            pendingSaveData = saveData;
            SaveInProgress = true;

            // Merging example: save A starts the worker; saves B and C arrive during A's upload
            // and each replace pendingSaveData, so the worker next uploads C and B is never sent.
            if (saveWorkerRunning)
            {
                //The running worker uploads the newest save next.
                return;
            }

            saveWorkerRunning = true;
        }

        string serverURL = inputURL;
        string userEmail = UserData.userEmail;

        start_worker(() =>
        {
            while (true)
            {
                string nextSave;
                lock (saveLock)
                {
                    nextSave = pendingSaveData;
                    pendingSaveData = null;

                    // Stopping inside the same lock as SavePlayerData means a concurrent call
                    // either sees the worker still running and leaves its data for this loop, or
                    // sees it stopped and starts a new worker, so no save is left behind.
                    if (nextSave == null)
                    {
                        saveWorkerRunning = false;
                        SaveInProgress = false;
                        return;
                    }
                }

                // Uses the email captured when this worker started, so every save this worker
                // uploads is sent under that email.
                ServerRequestData request = new ServerRequestData(SAVE_CHANNEL, "SavePlayerData");
                request.SetData("userID", userEmail);
                request.SetData("saveData", nextSave);

                ServerResponseData response = send_request(serverURL, request);
                // A failed upload is not retried; the loop moves on to the next pending save, if
                // any.
                if (response == null || !response.GetResponseResult())
                {
                    Debug.LogError("Save failed: " + (response == null ? "no answer" : response.ToString()));
                    NetworkErrorHandler.SetNetworkErr();
                }
            }
        });
    }

    //Fetches the player's save into curUserSaveData, for UserData.load_save_file_JSON.
    public static void LoadPlayerData()
    {
        LoadInProgress = true;
        // Stays null on failure, which tells a failed load apart from the empty string of a new
        // player.
        curUserSaveData = null;

        ServerRequestData request = create_request(SAVE_CHANNEL, "LoadPlayerData");

        send_in_background(request, response =>
        {
            if (response != null && response.GetResponseResult())
            {
                curUserSaveData = response.GetJSONData()["saveData"].Value;
            }
            else if (response != null && response.GetJSONData()["noSave"].AsBool)
            {
                curUserSaveData = string.Empty;
            }
            else
            {
                Debug.LogError("Load failed: " + (response == null ? "no answer" : response.ToString()));
                NetworkErrorHandler.SetNetworkErr();
            }

            LoadInProgress = false;
        });
    }

    public static void GetUserFriendData()
    {
        gettingFrData = true;

        ServerRequestData request = create_request(FRIEND_CHANNEL, "GetUserFriendData");

        send_in_background(request, response =>
        {
            // The whole reply text is stored, including its success field.
            curUserFriendData = succeeded(response) ? response.ToString() : "{}";
            gettingFrData = false;
        });
    }

    //0 sent; 1 their list is full; 2 failed; 3 no such user
    public static void SendFriendRequest(string friendName)
    {
        requestResult = -1;

        ServerRequestData request = create_request(FRIEND_CHANNEL, "SendFriendRequest").SetData("friendName", friendName);

        send_in_background(request, response =>
        {
            requestResult = succeeded(response) ? response.GetJSONData()["requestResult"].AsInt : 2;
        });
    }

    public static void ConfirmFriendRequest(string friendName)
    {
        // confirmResult is written before friendConfirmID; both are volatile, so a caller that
        // sees friendConfirmID become non-null also reads the new confirmResult.
        friendConfirmID = null;

        ServerRequestData request = create_request(FRIEND_CHANNEL, "ConfirmFriendRequest").SetData("friendName", friendName);

        send_in_background(request, response =>
        {
            confirmResult = succeeded(response) ? response.GetJSONData()["confirmResult"].AsInt : 2;
            friendConfirmID = friendName;
        });
    }

    public static void RejectFriendRequest(string friendName)
    {
        // No callback and no result field; the outcome is not reported.
        send_in_background(create_request(FRIEND_CHANNEL, "RejectFriendRequest").SetData("friendName", friendName), null);
    }

    public static void DeleteFriendRequest(string friendName)
    {
        // Holds the name until the reply or failure arrives, then returns to empty in either case.
        deleteID = friendName;

        ServerRequestData request = create_request(FRIEND_CHANNEL, "DeleteFriendRequest").SetData("friendName", friendName);

        send_in_background(request, response =>
        {
            deleteID = string.Empty;
        });
    }

    //Whether friend requests wait, from the last friend data.
    public static bool FRIEND_GetFriendReqAvailable()
    {
        SimpleJSON.JSONNode friendData = SimpleJSON.JSON.Parse(curUserFriendData);

        // True only when the first entry of friendReqList has a non-empty userID.
        return friendData != null && !string.IsNullOrEmpty(friendData["friendReqList"][0]["userID"].Value);
    }

    public static void EXCEPTION_send_exception_msg(string userName, string message, Exception e)
    {
        ServerRequestData request = create_request(EXCEPTION_CHANNEL, "LogException");
        request.SetData("userName", userName);
        request.SetData("message", message);
        // A null exception is sent as an empty string.
        request.SetData("exception", e == null ? string.Empty : e.ToString());

        send_in_background(request, null);
    }

    public static void PVELB_GetPlayerData()
    {
        PVELB_retData = null;

        send_in_background(create_request(PVELB_CHANNEL, "GetPlayerData"), response =>
        {
            PVELB_retData = succeeded(response) ? response.ToString() : "{}";
        });
    }

    public static void PVELB_ResetPlayerData()
    {
        PVELB_retData = null;

        send_in_background(create_request(PVELB_CHANNEL, "ResetPlayerData"), response =>
        {
            PVELB_retData = succeeded(response) ? response.ToString() : "{}";
        });
    }

    public static void PVELB_GetRemainingTime()
    {
        send_in_background(create_request(PVELB_CHANNEL, "GetRemainingTime"), response =>
        {
            // For example, remainingSeconds 3600 gives one hour; a failure gives Zero.
            PVELB_remainingTime = succeeded(response) ? TimeSpan.FromSeconds(response.GetJSONData()["remainingSeconds"].AsInt) : TimeSpan.Zero;
        });
    }

    public static void PVELB_GetLeaderboardReward()
    {
        PVELB_leaderBoardReward = -1;

        send_in_background(create_request(PVELB_CHANNEL, "GetLeaderboardReward"), response =>
        {
            PVELB_leaderBoardReward = succeeded(response) ? response.GetJSONData()["coreCount"].AsInt : 0;
        });
    }

    public static void PVELB_GetPlayerRankData(int startRank)
    {
        PVELB_rankRetDat = null;

        // The rank is sent as text, like every field set through SetData.
        ServerRequestData request = create_request(PVELB_CHANNEL, "GetPlayerRankData").SetData("startRank", startRank.ToString());

        send_in_background(request, response =>
        {
            PVELB_rankRetDat = succeeded(response) ? response.ToString() : "{}";
        });
    }

    public static void PVELB_UpdatePlayerData(PVELB_UIController.PVELB_PlayerData playerData)
    {
        ServerRequestData request = create_request(PVELB_CHANNEL, "UpdatePlayerData");
        request.SetData("userName", playerData.userName);
        request.SetData("tankID", playerData.tankID);
        request.SetData("tankLevel", playerData.tankLevel.ToString());
        request.SetData("userPt", playerData.userPt.ToString());
        request.SetData("userRank", playerData.userRank.ToString());
        request.SetData("curPlayerProgress", playerData.curPlayerProgress.ToString());
        request.SetData("userPercentile", playerData.userPercentile.ToString());

        send_in_background(request, null);
    }

    //A request of the signed-in player, made on the caller's thread.
    static ServerRequestData create_request(string channel, string method)
    {
        ServerRequestData request = new ServerRequestData(channel, method);
        // Reads UserData.userEmail at call time on the caller's thread, not on the worker.
        request.SetData("userID", UserData.userEmail);

        return request;
    }

    static bool succeeded(ServerResponseData response)
    {
        // A null response covers a missing address, a failed call and a reply without JSON.
        return response != null && response.GetResponseResult();
    }

    //Sends the request on a worker thread, then calls onResponse there (with null when the server could not be reached).
    static void send_in_background(ServerRequestData request, Action<ServerResponseData> onResponse)
    {
        // Captured at call time, so a later InitializeServerEP does not redirect a request that is
        // already queued.
        string serverURL = inputURL;

        start_worker(() =>
        {
            ServerResponseData response = send_request(serverURL, request);

            if (onResponse != null)
            {
                // Runs on the worker thread; the callbacks above only write the static result
                // fields.
                onResponse(response);
            }
        });
    }

    static ServerResponseData send_request(string serverURL, ServerRequestData request)
    {
        // With no address, the call returns null without any network traffic, so callbacks take
        // their failure branch.
        if (string.IsNullOrEmpty(serverURL))
        {
            Debug.LogError("No game server for " + request.GetRequestID() + "/" + request.GetMethod());
            return null;
        }

        ArmorBlitzServerServicesClient client = null;
        try
        {
            client = create_client(serverURL);
            // The request's ToString text is what goes over the wire, and the reply text is
            // wrapped for JSON access.
            ServerResponseData response = new ServerResponseData(client.SendServerRequest(request.ToString()));
            client.Close();

            // A reply that is not JSON counts the same as no reply.
            if (response.GetJSONData() == null)
            {
                Debug.LogError("Game server gave no JSON for " + request.GetRequestID() + "/" + request.GetMethod());
                return null;
            }

            return response;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            // After a failure the channel is aborted rather than closed, because Close can throw
            // on a faulted channel.
            abort_client(client);

            return null;
        }
    }

    static ArmorBlitzServerServicesClient create_client(string serverURL)
    {
        // A fresh client for each call, with a basic HTTP binding, so concurrent workers never
        // share a channel.
        return new ArmorBlitzServerServicesClient(new BasicHttpBinding(), new EndpointAddress(serverURL));
    }

    static void abort_client(ArmorBlitzServerServicesClient client)
    {
        if (client != null)
        {
            client.Abort();
        }
    }

    static void start_worker(ThreadStart work)
    {
        Interlocked.Increment(ref requestsInFlight);
        Thread worker = new Thread(() =>
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                Interlocked.Decrement(ref requestsInFlight);
            }
        });
        // Background threads do not keep the process alive at exit, so a request still running is
        // abandoned.
        worker.IsBackground = true;
        worker.Start();
    }
}
