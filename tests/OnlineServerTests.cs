// Issue 10: the server stand-in's online channels, through the game's own client code (WCFServerConnection's
// operations, MainNetworkManager channels and the game's network components), each test against a fresh server
// started in-process on a free loopback port (as ServerTests), its state seeded at start.
using System;
using System.Collections.Generic;
using System.IO;
using ArmorBlitz.GameServer;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the server's online features through the game's client code, each test against a server
/// started by the constructor on a free port with its data in a fresh temp folder. The
/// WCFServerConnection calls finish asynchronously and report through static fields, so the helpers
/// poll those fields with WaitWhile. MainNetworkManager requests go through Ask, and components
/// that need game frames are waited on with RunWhile, which runs one engine frame per poll. Client
/// state lives in statics, so tests switch players by rewriting UserData, and Dispose restores the
/// URL setting and clears inputURL. The server's state file is read directly to check a stored
/// report, or edited between a stop and a restart to move the season end.
/// </summary>
public class OnlineServerTests : IDisposable
{
    SoapServer server;
    /// <summary>
    /// The Guid gives each test instance its own folder, so saved server state never leaks from one
    /// test into another.
    /// </summary>
    readonly string dataFolder = Path.Combine(Path.GetTempPath(), "ArmorBlitzServerTests", Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Captured by the field initializer before the constructor overwrites the setting, so Dispose
    /// can put the earlier value back.
    /// </summary>
    readonly string oldServerUrl = Environment.GetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING);

    public OnlineServerTests()
    {
        StartServer();
        Engine.Reset();
        // The popup queue is static and the tests assert on its contents, so it is emptied first.
        AchievementPopup.popupQueue.Clear();
    }

    public void Dispose()
    {
        Engine.Reset();
        // The server is stopped before the folder is deleted; a delete that fails with an
        // IOException is ignored.
        server.Stop();
        Environment.SetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING, oldServerUrl);
        WCFServerConnection.inputURL = string.Empty;
        try { Directory.Delete(dataFolder, true); } catch (IOException) { }
    }

    void StartServer()
    {
        // Each start takes a new free port, so a restarted server has a new URL; the setting is
        // written before InitializeServerEP is called.
        server = Program.Start(ServerTests.FreePort(), dataFolder);
        Environment.SetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING, server.Url);
        WCFServerConnection.InitializeServerEP();
    }

    static void WaitWhile(Func<bool> condition) => ServerTests.WaitWhile(condition);
    // Runs game frames while the condition holds, as the game's coroutines wait.
    internal static void RunWhile(Func<bool> condition) => WaitWhile(() => { Engine.RunFrame(); return condition(); });

    // A player with a name and a main deck led by one tank, saved on the server (where others find them by name).
    internal static void SavedPlayer(string email, string name, string tankID, int tankLevel)
    {
        // Names must be unique, since friend requests find players by name.
        ServerTests.NewPlayer(email);
        UserData.userName = name;
        UserData.mainDeckNum = 0;
        UserData.generals.Add(new UserData.GeneralData
        {
            generalID = "G00001", level = 4, equippedAbilityRef = new int[2],
            equippedSaveData = new List<UserData.TankSaveData> { UserData.create_new_tank(tankID, tankLevel) },
        });
        WCFServerConnection.SavePlayerData();
        // Waits for the save to finish so the player is on the server before the next step.
        WaitWhile(() => WCFServerConnection.SaveInProgress);
    }

    static void Icons()
    {
        // Registers one sprite under a single icon id; the tests that lead to achievement popups
        // create it first.
        IconDictionary icons = new GameObject("Icons").AddComponent<IconDictionary>();
        icons.iconList.Add(new IconDictionary.IconItem { iconID = "achievement_fallback", iconSprite = new Sprite() });
    }

    /// <summary>
    /// Only the email and name change; any other UserData fields stay as the previous player left
    /// them.
    /// </summary>
    static void SwitchTo(string email, string name) => (UserData.userEmail, UserData.userName) = (email, name);

    static void Network()
    {
        new GameObject("Network").AddComponent<MainNetworkManager>();
        // One frame runs after the manager is added, before Ask uses
        // MainNetworkManager.networkManager.
        Engine.RunFrame();
    }

    // One request on a MainNetworkManager channel, its reply polled as the game's coroutines poll it.
    static JSONNode Ask(ServerRequestData request)
    {
        // The feature must initialize for this request's id, or the test fails before anything is
        // sent.
        Assert.True(MainNetworkManager.networkManager.InitializeNetworkFeature(request.GetRequestID()));
        MainNetworkManager.networkManager.SendNetworkRequest(request);
        ServerResponseData response = null;
        // The assignment inside the lambda keeps the last polled reply, so the loop ends holding
        // the first non-null response.
        WaitWhile(() => (response = MainNetworkManager.networkManager.GetRequestReturnValue(request.GetRequestID())) == null);
        return response.GetJSONData();
    }

    internal static int SendFriendRequest(string name)
    {
        WCFServerConnection.SendFriendRequest(name);
        // -1 means no answer yet. The tests expect 0 for an existing name, including a seeded
        // player, 3 for an unknown one and 2 for a name already on the friend list.
        WaitWhile(() => WCFServerConnection.requestResult == -1);
        return WCFServerConnection.requestResult;
    }

    static void ReadFriends(FriendWindow window)
    {
        WCFServerConnection.GetUserFriendData();
        // gettingFrData stays true while the list is fetched; the window then fills friendList and
        // friendReqList from the JSON.
        WaitWhile(() => WCFServerConnection.gettingFrData);
        window.parse_fr_json_data(WCFServerConnection.curUserFriendData);
    }

    static JSONNode LeaderboardData()
    {
        WCFServerConnection.PVELB_GetPlayerData();
        WaitWhile(() => WCFServerConnection.PVELB_retData == null);
        return JSON.Parse(WCFServerConnection.PVELB_retData);
    }

    static JSONNode Ranks(int startRank)
    {
        WCFServerConnection.PVELB_GetPlayerRankData(startRank);
        WaitWhile(() => WCFServerConnection.PVELB_rankRetDat == null);
        return JSON.Parse(WCFServerConnection.PVELB_rankRetDat)["userData"];
    }

    /// <summary>
    /// Reads the points first, then sends the update and polls the leaderboard again and again,
    /// each poll a new request, until the points differ from that value.
    /// </summary>
    static void WinLadderBattle(int points)
    {
        int before = LeaderboardData()["userPt"].AsInt;
        WCFServerConnection.PVELB_UpdatePlayerData(new PVELB_UIController.PVELB_PlayerData
        {
            userName = UserData.userName, tankID = "T00000003", tankLevel = 4, userPt = points, userRank = -1, userPercentile = -1, curPlayerProgress = 1,
        });
        WaitWhile(() => LeaderboardData()["userPt"].AsInt == before);
    }

    string StatePath => Path.Combine(dataFolder, ServerState.FileName);

    /// <summary>
    /// Formats a UTC date as yyyyMMdd; Day(-1) is yesterday and Day(1) is tomorrow.
    /// </summary>
    static string Day(int fromToday) => DateTime.UtcNow.AddDays(fromToday).ToString("yyyyMMdd");

    [Fact]
    public void FriendsAreRequestedConfirmedListedRejectedAndDeleted()
    {
        SavedPlayer("bob@test", "Bob", "T00000004", 6);
        SavedPlayer("alice@test", "Alice", "T00000001", 2);
        // Alice asks both Bob and a seeded player, so the seeded name counts as an existing
        // player.
        Assert.Equal(0, SendFriendRequest("Bob"));
        Assert.Equal(0, SendFriendRequest("Hartmann"));
        Assert.Equal(3, SendFriendRequest("Nobody"));

        FriendWindow window = new GameObject("Friends").AddComponent<FriendWindow>();
        SwitchTo("bob@test", "Bob");
        ReadFriends(window);
        Assert.True(WCFServerConnection.FRIEND_GetFriendReqAvailable());
        Assert.Equal(("Alice", "T00000001", 2), (window.friendReqList[0].userID, window.friendReqList[0].tankID, window.friendReqList[0].tankLevel));
        WCFServerConnection.ConfirmFriendRequest("Alice");
        // friendConfirmID goes from empty to set when the confirmation returns.
        WaitWhile(() => string.IsNullOrEmpty(WCFServerConnection.friendConfirmID));
        Assert.Equal(0, WCFServerConnection.confirmResult);

        SwitchTo("alice@test", "Alice");
        ReadFriends(window);
        FriendWindow.LocalUserFriendData bob = Assert.Single(window.friendList);
        Assert.Equal(("Bob", "T00000004", 6), (bob.userID, bob.tankID, bob.tankLevel));
        // Asking a current friend again gives 2.
        Assert.Equal(2, SendFriendRequest("Bob"));

        WCFServerConnection.DeleteFriendRequest("Bob");
        // Here the wait runs the other way: deleteID is cleared once the delete is done.
        WaitWhile(() => !string.IsNullOrEmpty(WCFServerConnection.deleteID));
        ReadFriends(window);
        Assert.Empty(window.friendList);

        SwitchTo("bob@test", "Bob");
        Assert.Equal(0, SendFriendRequest("Alice"));
        SwitchTo("alice@test", "Alice");
        WCFServerConnection.RejectFriendRequest("Bob");
        // Re-reads the list until Alice's pending requests are empty, which is how the rejection
        // shows.
        WaitWhile(() => { ReadFriends(window); return window.friendReqList.Count > 0; });
    }

    [Fact]
    public void ALadderWinRaisesThePointsAndTheRankAmongTheSeededPlayers()
    {
        SavedPlayer("ladder@test", "Climber", "T00000003", 4);
        JSONNode fresh = LeaderboardData();
        // A new ladder player has 0 points, rank -1, progress 1 and yesterday as the last reset
        // date.
        Assert.Equal((0, -1, 1, Day(-1)), (fresh["userPt"].AsInt, fresh["userRank"].AsInt, fresh["curPlayerProgress"].AsInt, fresh["lastResetDate"].Value));

        WinLadderBattle(GameData.PVELB_GetClearPt(2));
        JSONNode data = LeaderboardData();
        // The test expects 104 points, progress 2 and rank 5 at percentile 100, ranked behind the
        // four seeded players.
        Assert.Equal((104, 5, 100, 2, 0), (data["userPt"].AsInt, data["userRank"].AsInt, data["userPercentile"].AsInt, data["curPlayerProgress"].AsInt, data["coreCount"].AsInt));

        JSONNode page1 = Ranks(0);
        // A page starting at rank 0 holds the four seeded players in rank order.
        Assert.Equal(new[] { "Hartmann", "Sokolova", "Okafor", "Lindqvist" }, Array.ConvertAll(new[] { 0, 1, 2, 3 }, i => page1[i]["userName"].Value));
        JSONNode page2 = Ranks(4);
        Assert.Equal(("Climber", 5, "T00000003"), (page2[0]["userName"].Value, page2[0]["userRank"].AsInt, page2[0]["tankID"].Value));
        // The page from rank 4 ends after the climber, so its second entry is null.
        Assert.True(page2[1]["userName"] == null);

        // Zeroed first so the wait can tell when the reply has arrived; the season's remaining
        // time must fall between 1 second and 7 days.
        WCFServerConnection.PVELB_remainingTime = TimeSpan.Zero;
        WCFServerConnection.PVELB_GetRemainingTime();
        WaitWhile(() => WCFServerConnection.PVELB_remainingTime == TimeSpan.Zero);
        Assert.InRange(WCFServerConnection.PVELB_remainingTime, TimeSpan.FromSeconds(1), TimeSpan.FromDays(7));

        WCFServerConnection.PVELB_ResetPlayerData();
        WaitWhile(() => WCFServerConnection.PVELB_retData == null);
        JSONNode reset = JSON.Parse(WCFServerConnection.PVELB_retData);
        // A reset puts progress back to 1 and the reset date to today but keeps the 104 points.
        Assert.Equal((1, Day(0), 104), (reset["curPlayerProgress"].AsInt, reset["lastResetDate"].Value, reset["userPt"].AsInt));
    }

    [Fact]
    public void TheSeasonsEndPaysCoresByRankOnce()
    {
        SavedPlayer("season@test", "Closer", "T00000003", 4);
        WinLadderBattle(300);
        // The server is stopped before its state file is rewritten with a season end in the past;
        // the restart reloads that file from the same folder.
        server.Stop();
        System.Text.Json.Nodes.JsonNode state = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(StatePath));
        state["leaderboard"]["seasonEnd"] = "2000-01-03T00:00:00";
        File.WriteAllText(StatePath, state.ToJsonString());
        StartServer();

        WCFServerConnection.PVELB_GetLeaderboardReward();
        WaitWhile(() => WCFServerConnection.PVELB_leaderBoardReward == -1);
        // The first claim pays 100 cores; the second pays 0, and the points and rank are cleared.
        Assert.Equal(100, WCFServerConnection.PVELB_leaderBoardReward);

        WCFServerConnection.PVELB_GetLeaderboardReward();
        WaitWhile(() => WCFServerConnection.PVELB_leaderBoardReward == -1);
        Assert.Equal(0, WCFServerConnection.PVELB_leaderBoardReward);
        JSONNode data = LeaderboardData();
        Assert.Equal((0, -1), (data["userPt"].AsInt, data["userRank"].AsInt));
    }

    [Fact]
    public void TheResearchLabSellsASlotOnce()
    {
        ServerTests.NewPlayer("lab@test");
        Network();
        JSONNode list = Ask(new ServerRequestData("BLUE_PRINT", "GetTanks"));
        // Slot 2 starts unbought and the reset date is tomorrow; slot 3 has a blueprint cost and
        // there is no slot 4, so the list has four entries.
        Assert.Equal((true, Day(1), false), (list["result"].AsBool, list["resetDate"].Value, list["tanks"][2]["bought"].AsBool));
        Assert.True(list["tanks"][3]["blueprintCost"].AsInt > 0 && list["tanks"][4] == null);

        JSONNode bought = Ask(new ServerRequestData("BLUE_PRINT", "BuyTank").SetData("slot", "2"));
        Assert.True(bought["result"].AsBool && bought["tanks"][2]["bought"].AsBool);
        // Buying marks that slot bought and keeps the same tank in it.
        Assert.Equal(list["tanks"][2]["tankId"].Value, bought["tanks"][2]["tankId"].Value);

        JSONNode again = Ask(new ServerRequestData("BLUE_PRINT", "BuyTank").SetData("slot", "2"));
        // A second purchase of the same slot fails with a message, and the slot stays bought.
        Assert.Equal((false, "this tank was already researched"), (again["result"].AsBool, again["message"].Value));
        Assert.True(Ask(new ServerRequestData("BLUE_PRINT", "GetTanks"))["tanks"][2]["bought"].AsBool);
    }

    [Fact]
    public void TheLoginCalendarGivesOnceADayAndAMailsDropTableDrops()
    {
        ServerTests.NewPlayer("calendar@test");
        Network();
        // The same request is sent twice, so the second one falls on the same day as the first.
        ServerRequestData calendar = new ServerRequestData("DROPTABLE", "TABLE_GET").SetData("tableID", "DAILY_CALENDAR");
        JSONNode first = Ask(calendar);
        Assert.True(first["success"].AsBool);
        Assert.Equal((1, 3, "OIL", 100), (first["resultMsg"]["progress"].AsInt, first["resultMsg"]["itemReward"]["itemType"].AsInt,
            first["resultMsg"]["itemReward"]["itemID"].Value, first["resultMsg"]["itemReward"]["minValue"].AsInt));
        JSONNode second = Ask(calendar);
        Assert.False(second["success"].AsBool);
        // The repeat fails and the progress stays at 1.
        Assert.Equal(1, second["resultMsg"]["progress"].AsInt);

        DropTableNetworkManager drops = new GameObject("Drops").AddComponent<DropTableNetworkManager>();
        // Waits until the new component has made itself the current instance.
        RunWhile(() => DropTableNetworkManager.CurInstance != drops);
        ServerResponseData drop = null;
        drops.GetItemDrop("SUPPLY_CRATE", response => drop = response);
        RunWhile(() => drop == null);
        JSONNode reward = drop.GetJSONData()["resultMsg"]["itemReward"];
        // The drop is random, so the test only checks that it is one of the listed types and
        // items.
        Assert.Contains(reward["itemType"].AsInt, new[] { 0, 1, 3 });
        Assert.Contains(reward["itemID"].Value, new[] { "OIL", "METAL", "200001", "T00000002" });
    }

    [Fact]
    public void AnEventWinRaisesTheBadgesAndMailsTheLevelsReward()
    {
        ServerTests.NewPlayer("event@test");
        Network();
        Icons();
        AchievementEventNetworkManager events = new GameObject("Event").AddComponent<AchievementEventNetworkManager>();
        // Set before any frame runs, so the component's first frames start with the event on.
        events.eventActive = true;
        Func<(int, int)> badges = () => (AchievementEventNetworkManager.EventTracker.progressEntries[0].curValue, AchievementEventNetworkManager.EventTracker.progressEntries[0].curLevel);
        RunWhile(() => !events.InitializeComplete);
        // The badge condition has five levels, and the first progress entry starts at zero badges,
        // level 0.
        Assert.Equal(5, AchievementEventNetworkManager.EventInfo.clearConditionDictionary["BADGES"].eventEntries.Count);
        Assert.Equal((0, 0), badges());

        events.UpdateAchievementData("BADGES", 7);
        // Adding 7 badges reaches level 1; the save is also waited on before the mail and the
        // popup are checked.
        RunWhile(() => badges() == (0, 0));
        WaitWhile(() => WCFServerConnection.SaveInProgress);
        Assert.Equal((7, 1), badges());
        MailBoxData mail = Assert.Single(UserData.mailBoxData);
        Assert.Equal(("Bronze Badge", "CURRENCY", "500", 3), (mail.msgTitle, mail.itemContent, mail.itemQuantity, mail.itemType));
        Assert.Equal("Mission Complete: Bronze Badge", AchievementPopup.popupQueue.Peek().title);

        GDEventTracker before = AchievementEventNetworkManager.EventTracker;
        events.GetAchievementData();
        // The tracker object is compared by reference, so the wait ends when a new one arrives;
        // the same values show the progress was kept on the server.
        RunWhile(() => AchievementEventNetworkManager.EventTracker == before);
        Assert.Equal((7, 1), badges());
    }

    [Fact]
    public void TheThirdWinOfTheDayCompletesTheDailyConquest()
    {
        SavedPlayer("daily@test", "Daily", "T00000001", 1);
        Network();
        Icons();
        AchievementsLogNetworkManager log = new GameObject("AchievementLog").AddComponent<AchievementsLogNetworkManager>();
        // Waits until the log component is no longer enabled before logging.
        RunWhile(() => log.enabled);
        for (int i = 0; i < 3; i++)
            log.LogPlayerAchievement("conquest", "1");
        RunWhile(() => AchievementPopup.popupQueue.Count == 0);
        AchievementPopup.Popup popup = AchievementPopup.popupQueue.Dequeue();
        Assert.Equal(("Conqueror", "Win 3 battles today"), (popup.title, popup.desc));

        JSONNode answer = null;
        new GameObject("Daily").AddComponent<AchievementsNetworkManager>().GetPlayerAchievementsInfo(response => answer = response);
        RunWhile(() => answer == null);
        JSONNode conquest = answer["achievements"][0], ingenuity = answer["achievements"][1];
        Assert.Equal(("conquest", 3, 3, true), (conquest["achievementId"].Value, conquest["progress"].AsInt, conquest["requirement"].AsInt, conquest["completed"].AsBool));
        Assert.Equal(("ingenuity", 0, false), (ingenuity["achievementId"].Value, ingenuity["progress"].AsInt, ingenuity["completed"].AsBool));
        // After the one popup is dequeued the queue is empty, so three wins raised a single popup.
        Assert.Empty(AchievementPopup.popupQueue);
    }

    [Fact]
    public void AnExceptionReportIsStored()
    {
        ServerTests.NewPlayer("crash@test");
        WCFServerConnection.EXCEPTION_send_exception_msg("Tester", "Exception while displaying", new InvalidOperationException("boom"));
        // Polls the saved state file itself until the report's text appears, then checks the first
        // stored report's email, name and exception text.
        WaitWhile(() => !File.ReadAllText(StatePath).Contains("Exception while displaying"));
        JSONNode report = JSON.Parse(File.ReadAllText(StatePath))["exceptions"][0];
        Assert.Equal(("crash@test", "Tester"), (report["userID"].Value, report["userName"].Value));
        Assert.Contains("boom", report["exception"].Value);
    }
}
