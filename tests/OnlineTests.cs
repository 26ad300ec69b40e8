// Issue 10: the online screens as the host builds them (host/OnlineScreens.cs), played through the device against the
// game server stand-in (started in-process on a free loopback port, as StartTests does): the friends screen, the
// mailbox, the leaderboard, the research lab, the login calendar, the event window, the achievements, the
// announcements and the network error's retry. The server's own answers are OnlineServerTests'.
using System;
using ArmorBlitz.Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets a new instance and so a new GameSession, but UserData, the network managers and
/// the popup queue are static and outlive it, which is why the constructor and Dispose reset some
/// of them by hand.
/// </summary>
public class OnlineTests : GameSession
{
    public OnlineTests() : base(null) // each test's players sign in by name (Play)
    {
        WCFServerConnection.InitializeServerEP();
        // Banners queued by an earlier test would otherwise show up first, and several tests here
        // wait for one banner's title.
        AchievementPopup.popupQueue.Clear();
    }

    public override void Dispose()
    {
        // The wait comes before the resets below, so an answer that arrives late cannot write into
        // the next test's fresh data.
        ServerTests.WaitWhile(() => WCFServerConnection.RequestInFlight); // a save or login still going out ends in this test
        UserData.blueprint = new UserData.ResourceTracker(); // a new player's data (TempUserDataGenerator) keeps the last ones
        PlayerLogic.friendTankData = null; // a battle left before its end keeps its rented tank
        base.Dispose();
    }

    // Runs frames (in real time: the server answers on other threads) until it is done.
    static void Until(Func<bool> done) => OnlineServerTests.RunWhile(() => !done());

    // The game started by that player (a new one picks the first starter deck), on the overworld once the event, the
    // login calendar and the announcements have had their answers.
    static string Play(string email)
    {
        // The sign-in reads the player from this process-wide variable, so each call picks who
        // StartGame logs in; calling Play twice with one email signs the same player in again, as
        // the calendar, announcement and save tests do.
        Environment.SetEnvironmentVariable(CognitoSignIn.PlayerSetting, email);
        // Only a player the server does not know yet is offered the starter decks; a returning
        // player goes straight on.
        if (StartTests.StartGame().Contains("Pick your starter deck"))
            StartTests.PickDeck(1);
        // The null check keeps the wait from failing before the event manager exists, and the
        // active-request check covers the other start-up answers such as the calendar and the
        // announcements.
        Until(() => AchievementEventNetworkManager.CurInstance != null && AchievementEventNetworkManager.CurInstance.InitializeComplete
            && !MainNetworkManager.networkManager.CheckActiveRequest());
        // A few more frames let the windows built from those answers appear before the screen text
        // is captured.
        Engine.RunFrames(10);
        return Device.Show();
    }

    // Taps, then runs frames until that element is up.
    static string TapFor(string path, string shown) { Device.Tap(path); Until(() => Device.Find(shown) != null); return Device.Show(); }

    /// <summary>
    /// Types the name one key at a time, sends it and waits until the search's result code is no
    /// longer -1; two more frames let its popup appear, and the tests close that popup with Ok
    /// before the next search.
    /// </summary>
    static string Search(string name)
    {
        Device.Tap("Canvas/FriendScreen/Search/NameField");
        foreach (char c in name)
            Device.Key(c.ToString());
        Device.Tap("Canvas/FriendScreen/Search/SendButton");
        Until(() => WCFServerConnection.requestResult != -1);
        Engine.RunFrames(2);
        return Device.Show();
    }

    // the screen shows each of these lines (paths from the canvas)
    static void Sees(string screen, params string[] lines) { foreach (string line in lines) Assert.Contains("Canvas/" + line, screen); }

    /// <summary>
    /// Each search popup is closed through its own OkButton, found under Search by the popup's
    /// name.
    /// </summary>
    static void Ok(string popup) => Device.Tap("Canvas/FriendScreen/Search/" + popup + "/OkButton");

    // another player, saved on the server, asks to be a friend
    static void RequestFrom(string email, string name, string to)
    {
        // The requester is saved with a level 6 T00000004 tank, which the requests list later
        // shows as "Lv. 6"; the test needs the server to answer 0 to the request.
        OnlineServerTests.SavedPlayer(email, name, "T00000004", 6);
        Assert.Equal(0, OnlineServerTests.SendFriendRequest(to));
    }

    [Fact]
    public void ASearchSendsAFriendRequestOnlyToAnotherPlayer()
    {
        // bob must be saved on the server before alice plays, or the search for him would find no
        // one.
        OnlineServerTests.SavedPlayer("bob@test", "bob", "T00000004", 6);
        Play("alice@test");
        TapFor("Canvas/Overworld/Menu/FriendsButton", "Canvas/FriendScreen/List/NoFriends");

        // An unknown name gives the NoSuchPlayer popup, which is closed before the next search.
        Assert.Contains("Canvas/FriendScreen/Search/NoSuchPlayer/Message  \"No player goes by that name.\"", Search("nobody"));
        Ok("NoSuchPlayer");
        string screen = Search("bob");
        Sees(screen, "FriendScreen/Search/NameField  [button]  \"bob\"",
            "FriendScreen/Search/Sent/Message  \"Friend request sent.\"");
        Ok("Sent");
        Assert.Contains("Canvas/FriendScreen/Search/Yourself/Message  \"That is your own name.\"", Search("alice")); // refused here
        // The whole flow, the refused searches included, must leave no game error behind.
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void PendingRequestsAreAcceptedOrRejectedAndTheListShowsTheNewFriend()
    {
        // bob is saved first so both requests have a player to go to; alice asks before carol, and
        // the list keeps that order.
        OnlineServerTests.SavedPlayer("bob@test", "bob", "T00000001", 2);
        RequestFrom("alice@test", "alice", "bob");
        RequestFrom("carol@test", "carol", "bob");
        Play("bob@test");
        TapFor("Canvas/Overworld/Menu/FriendsButton", "Canvas/FriendScreen/List/NoFriends");

        // Waiting for the second row makes sure both requests have come back before their texts
        // are checked.
        string screen = TapFor("Canvas/FriendScreen/RequestsButton", "Canvas/FriendScreen/Requests/List/Request2");
        Sees(screen, "FriendScreen/Requests/List/Request1/Name  \"alice\"",
            "FriendScreen/Requests/List/Request2/Tank/Level  \"Lv. 6\"");
        Device.Tap("Canvas/FriendScreen/Requests/List/Request1/AcceptButton");
        // Accepting alice rebuilds the list from the server, so carol moves up to the first row
        // and the second row disappears.
        Until(() => Device.Show().Contains("Canvas/FriendScreen/Requests/List/Request1/Name  \"carol\""));
        Assert.DoesNotContain("Request2", Device.Show());
        // Rejecting is checked without waiting, so the row is already gone when the tap returns.
        Device.Tap("Canvas/FriendScreen/Requests/List/Request1/RejectButton");
        Assert.DoesNotContain("Request1", Device.Show());
        Device.Tap("Canvas/FriendScreen/Requests/CloseButton");

        // The friends list only shows the new friend after a refresh; "Friends: 1/20" counts alice
        // against the list's limit, and her tank's TakeButton cannot be used from this screen.
        screen = TapFor("Canvas/FriendScreen/RefreshButton", "Canvas/FriendScreen/List/Friends/Friend1");
        Sees(screen, "FriendScreen/List/Count  \"Friends: 1/20\"", "FriendScreen/List/Friends/Friend1/Name  \"alice\"",
            "FriendScreen/List/Friends/Friend1/Tank  \"Heavy Tank\"",
            "FriendScreen/List/Friends/Friend1/TakeButton  [button, not interactable]");
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void AFriendIsRemovedAfterTheConfirmation()
    {
        OnlineServerTests.SavedPlayer("bob@test", "bob", "T00000001", 2);
        RequestFrom("alice@test", "alice", "bob");
        (UserData.userEmail, UserData.userName) = ("bob@test", "bob");
        WCFServerConnection.ConfirmFriendRequest("alice");
        Until(() => !string.IsNullOrEmpty(WCFServerConnection.friendConfirmID));
        // bob's start therefore already loads alice as his friend.
        Play("bob@test");

        TapFor("Canvas/Overworld/Menu/FriendsButton", "Canvas/FriendScreen/List/Friends/Friend1");
        Device.Tap("Canvas/FriendScreen/List/Friends/Friend1/DeleteButton");
        // Delete only opens the confirmation, so nothing is removed until Confirm is tapped.
        Assert.Contains("Canvas/FriendScreen/DeletePopup/Message  \"Remove this friend?\"", Device.Show());
        string screen = TapFor("Canvas/FriendScreen/DeletePopup/ConfirmButton", "Canvas/FriendScreen/List/NoFriends");
        Assert.Contains("Canvas/FriendScreen/List/Count  \"Friends: 0/20\"", screen);
        Assert.DoesNotContain("DeletePopup", screen);
    }

    /// <summary>
    /// Builds a reward mail; the far-off expiry is what the mailbox shows as "Expires: Never".
    /// </summary>
    static MailBoxData Gift(string title, string item, int quantity, int type) => new MailBoxData
    {
        msgTitle = title, msgContent = "Reward for Anzac event!", itemContent = item, itemQuantity = quantity.ToString(), itemType = type,
        expDate = new DateTime(9999, 1, 1),
    };

    [Fact]
    public void MailIsReadAndCollectedOneByOneOrAllAtOnceDropTablesByHand()
    {
        Play("mail@test"); // today's login reward: 100 oil
        UserData.mailBoxData.Add(Gift("Bronze Badge", "CURRENCY", 500, 3));
        UserData.mailBoxData.Add(Gift("Silver Badge", "100001", 1, 1));
        UserData.mailBoxData.Add(Gift("Gold Badge", "EVENT_CRATE", 1, 4));
        (int oil, int currency, int items) = (UserData.oil.curResourceCount, UserData.currency.curResourceCount, UserData.OffensiveItems.Count);

        // Four rows are expected: today's login reward in the first row, then the three gifts in
        // the order they were added.
        string screen = TapFor("Canvas/Overworld/Menu/MailButton", "Canvas/MailBox/Mail/Mail4");
        Sees(screen, "MailBox/Mail/Mail1/Title  \"Daily Login Reward\"", "MailBox/Mail/Mail2/Amount  \"500\"",
            "MailBox/Mail/Mail4/Expires  \"Expires: Never\"");
        Device.Tap("Canvas/MailBox/Mail/Mail1/CollectButton");
        // The oil is credited at once, before the list redraws.
        Assert.Equal(oil + 100, UserData.oil.curResourceCount);
        // The list is then redrawn with three rows, so the wait ends once the fourth row is gone
        // and the third is still there.
        Until(() => Device.Find("Canvas/MailBox/Mail/Mail4") == null && Device.Find("Canvas/MailBox/Mail/Mail3") != null);

        Device.Tap("Canvas/MailBox/CollectAllButton"); // all but the drop table's, which asks the server
        // The currency gift adds its 500 and the item gift adds one offensive item, both during
        // the tap.
        Assert.Equal((currency + 500, items + 1), (UserData.currency.curResourceCount, UserData.OffensiveItems.Count));
        Assert.Equal("Gold Badge", Assert.Single(UserData.mailBoxData).msgTitle);
        // The redrawn list keeps a single row, the drop table's mail.
        Until(() => Device.Find("Canvas/MailBox/Mail/Mail1") != null && Device.Find("Canvas/MailBox/Mail/Mail2") == null);
        Device.Tap("Canvas/MailBox/Mail/Mail1/CollectButton");
        // This mail only leaves the mailbox once the server has answered, hence the wait.
        Until(() => UserData.mailBoxData.Count == 0);
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void TheLeaderboardShowsTheLadderAndPagesThroughTheRanks()
    {
        Play("ladder@test");
        Device.Tap("Canvas/Overworld/Menu/LeaderboardButton");
        Until(() => Device.Show().Contains("Canvas/Leaderboard/Ladder/Score")); // its texts come with the server's answer
        string screen = Device.Show();
        // A new player starts on the first portal with no score and no rank, so the reward button
        // cannot be used.
        Sees(screen, "Leaderboard/Ladder/Portal  \"Portal of Chaos #1\"", "Leaderboard/Ladder/Score  \"Current Score: 0\"",
            "Leaderboard/Ladder/Rank  \"Rank No: Unranked\"",
            "Leaderboard/Ladder/CollectRewardButton  [button, not interactable]");

        // The switch brings up the ranks of the players seeded on the server, and its own label
        // turns to "Reward".
        screen = TapFor("Canvas/Leaderboard/SwitchButton", "Canvas/Leaderboard/Ranks/Players/Rank4");
        Sees(screen, "Leaderboard/SwitchButton  [button]  \"Reward\"", "Leaderboard/Ranks/Players/Rank1/Rank  \"1st\"",
            "Leaderboard/Ranks/Players/Rank1/Name  \"Hartmann\"", "Leaderboard/Ranks/Players/Rank4/Tank/Level  \"Lv. 5\"");
        // The first page offers no way back.
        Assert.DoesNotContain("PreviousPage", screen);
        screen = TapFor("Canvas/Leaderboard/Ranks/NextPage", "Canvas/Leaderboard/Ranks/PreviousPage");
        // The page counter is read only once the first page's rows have gone, so it no longer
        // shows page 1.
        Until(() => Device.Find("Canvas/Leaderboard/Ranks/Players/Rank1") == null);
        Assert.Contains("Canvas/Leaderboard/Ranks/Page  \"2/20\"", Device.Show());
    }

    static (string name, int blueprints, int currency) Sale(string screen, int slot)
    {
        // Cuts the quoted text out of a line such as Tank4/BlueprintCost  "30", giving "30" and
        // then 30; a slot or part that is not on the screen makes the index [1] throw.
        string Text(string part) => screen.Split("Canvas/ResearchScreen/Tanks/Tank" + slot + "/" + part + "  \"")[1].Split('"')[0];
        return (Text("Name"), int.Parse(Text("BlueprintCost")), int.Parse(Text("CurrencyCost")));
    }

    [Fact]
    public void TheResearchLabSellsATankForBlueprintsAndCurrencyOnce()
    {
        Play("lab@test");
        (UserData.blueprint.curResourceCount, UserData.currency.curResourceCount) = (100, 10000); // enough for any two
        string screen = TapFor("Canvas/Overworld/Menu/ResearchButton", "Canvas/ResearchScreen/Tanks/Tank4");
        // The costs are read from the screen rather than written into the test, so the checks
        // below follow whatever the lab prices.
        var (name, blueprints, currency) = Sale(screen, 4);
        // The tank count before buying is the index at which the researched tank must be added.
        int reserve = UserData.tankList.Count;

        Device.Tap("Canvas/ResearchScreen/Tanks/Tank4/BuyButton");
        Assert.Contains("Canvas/Popup/Message  \"Are you sure you want to research this character?\"", Device.Show());
        screen = TapFor("Canvas/Popup/ConfirmButton", "Canvas/ResearchScreen/Tanks/Tank4/Researched");
        // Both resources drop by exactly the prices shown on the slot, and the header shows the
        // new blueprint count.
        Assert.Equal((100 - blueprints, 10000 - currency), (UserData.blueprint.curResourceCount, UserData.currency.curResourceCount));
        Assert.Contains("Canvas/ResearchScreen/Blueprints  \"" + (100 - blueprints) + "\"", screen);
        // The new tank's unit name must match the name on the slot that was bought.
        Assert.Equal(name, UnitDictionary.unitDictionaryRef.get_unit_data(UserData.tankList[reserve].tankID).myData.unitName);

        Device.Tap("Canvas/ResearchScreen/Tanks/Tank4/BuyButton");
        // A second tap gets the single-button popup instead of the confirmation.
        Assert.Contains("Canvas/PopupSingle/Message  \"The character was already researched!\"", Device.Show());
        // Nothing more is spent and no second tank is added.
        Assert.Equal((100 - blueprints, reserve + 1), (UserData.blueprint.curResourceCount, UserData.tankList.Count));
    }

    [Fact]
    public void WithoutEnoughBlueprintsTheLabRefusesBeforeAsking()
    {
        Play("poor@test");
        (UserData.blueprint.curResourceCount, UserData.currency.curResourceCount) = (9, 100000);
        TapFor("Canvas/Overworld/Menu/ResearchButton", "Canvas/ResearchScreen/Tanks/Tank1");
        Device.Tap("Canvas/ResearchScreen/Tanks/Tank1/BuyButton");
        Assert.Contains("Canvas/PopupSingle/Message  \"Not enough Blueprints!\"", Device.Show());
        // The trailing slash keeps this from matching PopupSingle, so it checks that the
        // confirmation popup never opened.
        Assert.DoesNotContain("Canvas/Popup/", Device.Show());
        Assert.Equal(9, UserData.blueprint.curResourceCount);
    }

    [Fact]
    public void TheLoginCalendarGivesItsRewardOnceADay()
    {
        string screen = Play("daily@test");
        // The first start of a day marks day 1 as collected and leaves day 2 open.
        Assert.Contains("Canvas/LoginCalendar/Day1/Collected  \"collected\"", screen);
        Assert.DoesNotContain("Day2/Collected", screen);
        MailBoxData reward = Assert.Single(UserData.mailBoxData);
        // The calendar's reward arrives as mail: 100 of the OIL item.
        Assert.Equal(("Daily Login Reward", "OIL", "100"), (reward.msgTitle, reward.itemContent, reward.itemQuantity));

        screen = Play("daily@test"); // the same day
        // A second start on the same day shows no calendar and adds no second reward mail.
        Assert.DoesNotContain("LoginCalendar", screen);
        Assert.Single(UserData.mailBoxData);
    }

    [Fact]
    public void TheEventWindowShowsTheBadgesAndEachLevelsProgress()
    {
        Play("event@test");
        string screen = TapFor("Canvas/Overworld/Menu/EventButton", "Canvas/Event/Levels/Entry5");
        // A new player has no badges, and the first level needs 5 of them.
        Sees(screen, "Event/Badges/Count  \"0\"", "Event/Levels/Entry1/Title  \"Bronze Badge\"",
            "Event/Levels/Entry1/Progress  \"0/5\"", "Event/Levels/Entry5/Description  \"Earn 150 badges\"");
        Device.Tap("Canvas/Event/CloseButton");

        AchievementEventNetworkManager.CurInstance.UpdateAchievementData("BADGES", 7); // a battle win's badges
        // 7 badges passes the first level's 5, so its completion banner comes up.
        Until(() => Device.Show().Contains("Canvas/AchievementBanner/Banner/Title  \"Mission Complete: Bronze Badge\""));
        screen = TapFor("Canvas/Overworld/Menu/EventButton", "Canvas/Event/Levels/Entry5");
        // The second level counts the same 7 badges toward its 15.
        Sees(screen, "Event/Badges/Count  \"7\"", "Event/Levels/Entry1/Progress  \"Complete!\"",
            "Event/Levels/Entry2/Progress  \"7/15\"");
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void LifetimeAchievementsAndTodaysMissionsAreShown()
    {
        Play("achiever@test");
        // Set before opening the window, so the Collector entry reads 2 out of its 5.
        UserData.totalUnitCollectionCount = 2;
        string screen = TapFor("Canvas/Overworld/Menu/AchievementsButton", "Canvas/Achievements/List/Entry8");
        Sees(screen, "Achievements/List/Entry1/Title  \"Collector\"", "Achievements/List/Entry1/Progress  \"2/5\"");
        Assert.DoesNotContain("Entry9", screen); // no tiers for the player level

        for (int i = 0; i < 3; i++)
            AchievementsLogNetworkManager.CurrentManager.LogPlayerAchievement("conquest", "1"); // three wins today
        // The third win completes the daily mission, and its banner comes up.
        Until(() => Device.Show().Contains("Canvas/AchievementBanner/Banner/Title  \"Conqueror\""));
        screen = TapFor("Canvas/Achievements/DailyButton", "Canvas/DailyMissions/List/Entry3");
        // The daily list shows that mission as done while the others keep their own counts.
        Sees(screen, "DailyMissions/List/Entry1/Progress  \"Completed\"", "DailyMissions/List/Entry2/Title  \"Inventor\"",
            "DailyMissions/List/Entry2/Progress  \"0/2\"");
    }

    [Fact]
    public void LifetimeCountsComeBackWithTheSave()
    {
        UserData.totalOilCollected = 0; // a new player's data (TempUserDataGenerator) keeps the last player's counts
        Play("saver@test");
        // The true flag makes these 300 oil count toward the lifetime total read just after.
        UserData.add_resource(UserData.ResourceType.Oil, 300, true);
        int collected = UserData.totalOilCollected;
        AmazonCognitoServices.SavePlayerData(true);
        // The count is cleared only once the save has finished, so the value shown after the next
        // start can only come from the save.
        Until(() => !WCFServerConnection.SaveInProgress);
        UserData.totalOilCollected = 0;

        Play("saver@test");
        string screen = TapFor("Canvas/Overworld/Menu/AchievementsButton", "Canvas/Achievements/List/Entry6");
        Sees(screen, "Achievements/List/Entry6/Title  \"Oil Baron\"",
            "Achievements/List/Entry6/Progress  \"" + collected + "/1000\"");
    }

    [Fact]
    public void TheAnnouncementsShowAtTheStartUntilHiddenForTheDay()
    {
        string screen = Play("news@test");
        Sees(screen,
            "Announcements/Entries/Entry1/Picture  \"anzac_event.png (https://armorblitz.example/news/anzac-event)\"",
            "Announcements/Entries/Entry2/Picture  \"research_lab.png (https://armorblitz.example/news/research-lab)\"");
        Assert.Contains("Canvas/Announcements/Entries/Entry1", Play("news@test")); // closed without hiding: back at the next start

        // Checking the box alone changes nothing until the window is closed.
        Device.Tap("Canvas/Announcements/HideTodayButton");
        Assert.Contains("Canvas/Announcements/HideTodayButton/Checked", Device.Show());
        Device.Tap("Canvas/Announcements/CloseButton");
        Until(() => Device.Find("Canvas/Announcements") == null);
        // Once the window is gone, the overworld map takes input again.
        Assert.True(UnityEngine.Object.FindObjectOfType<MapMovementControl>().enabled);
        // After being hidden for the day, the announcements stay away at the next start.
        Assert.DoesNotContain("Canvas/Announcements", Play("news@test"));
    }

    /// <summary>
    /// Path prefix of the hand's card buttons, each named by its unit.
    /// </summary>
    const string Hand = "Canvas/CombatScreen/HUD/Hand/";

    // The battle's start tapped, the hand's cards dragged onto the player's side as the resource allows, then game time
    // until the result screen.
    static string Fight(params string[] cards)
    {
        Until(() => Device.Find("Canvas/CombatScreen/StartAnimation/PressToStart") != null);
        // Two seconds let the start animation finish before the tap.
        Device.Wait(2f);
        Device.Tap("Canvas/CombatScreen/StartAnimation/PressToStart");
        foreach (string card in cards)
        {
            // Each four-second pause lets the resource build up for the next card; the drag drops
            // the card at (640, 200) on the player's side.
            Device.Wait(4f);
            Device.Drag(Hand + card, 640f, 200f);
        }
        // Game time runs in two-second steps for up to 120 seconds and stops as soon as the
        // result's exit button appears; the screen is returned whether or not a result came.
        for (int i = 0; i < 60 && Device.Find("Canvas/CombatScreen/Result/ExitButton") == null; i++)
            Device.Wait(2f);
        return Device.Show();
    }

    // alice (a general at level 4 with one heavy tank), whose friend is bob with a tank destroyer at that level
    static void AliceFriendOfBob(int tankLevel)
    {
        // bob is saved with a T00000005 tank at the given level, alice asks him, and bob accepts
        // through the same direct confirmation as the removal test.
        OnlineServerTests.SavedPlayer("bob@test", "bob", "T00000005", tankLevel);
        RequestFrom("alice@test", "alice", "bob");
        (UserData.userEmail, UserData.userName) = ("bob@test", "bob");
        WCFServerConnection.ConfirmFriendRequest("alice");
        Until(() => !string.IsNullOrEmpty(WCFServerConnection.friendConfirmID));
        Play("alice@test");
    }

    [Fact]
    public void AFriendsTankIsRentedAfterTheBattlePrepAndFightsAlong()
    {
        AliceFriendOfBob(3);
        Device.Tap("Canvas/Overworld/Tiles/zone1_border");
        // With a friend whose tank is offered, Start opens the rent window before the battle.
        string screen = TapFor("Canvas/CombatPrep/StartButton", "Canvas/FriendTankRent/Window/Friends/FriendTank(Clone)");
        Sees(screen, "FriendTankRent/Window/Friends/FriendTank(Clone)/Friend  \"bob\"",
            "FriendTankRent/Window/Friends/FriendTank(Clone)/Unit  \"Tank Destroyer\"", "FriendTankRent/Window/Friends/FriendTank(Clone)/Level  \"3\"");

        screen = TapFor("Canvas/FriendTankRent/Window/Friends/FriendTank(Clone)/TakeButton", "Canvas/CombatScreen/HUD/Player/Army");
        // alice's own tank plus the rented one make the two reserves, and the rented tank is the
        // one deployed.
        Sees(screen, "CombatScreen/HUD/Player/Army  \"2 Reserves Remain\"",
            "CombatScreen/Map_Plains(Clone)/Player/HPBar(Clone)/Details/Name  \"Lv. 3 Tank Destroyer\"");
        Assert.DoesNotContain("FriendTankRent", screen);
        Assert.Equal(490, UserData.oil.curResourceCount);
        Assert.Single(UserData.generals[0].equippedSaveData); // rented, not kept
    }

    [Fact]
    public void AFriendsTankFifteenLevelsAboveTheGeneralIsNotOfferedAndTheBattleStartsAtOnce()
    {
        // alice's general is level 4, so a level 19 tank sits 19 - 4 = 15 levels above it; no tank
        // is offered and Start goes straight to battle with alice's one tank.
        AliceFriendOfBob(19);
        Device.Tap("Canvas/Overworld/Tiles/zone1_border");
        string screen = TapFor("Canvas/CombatPrep/StartButton", "Canvas/CombatScreen/HUD/Player/Army");
        Assert.Contains("Canvas/CombatScreen/HUD/Player/Army  \"1 Reserves Remain\"", screen);
        Assert.Null(PlayerLogic.friendTankData);
    }

    [Fact]
    public void ALeaderboardBattleWonRaisesThePlayersPointsAndPortal()
    {
        Play("climber@test");
        // The starter deck is swapped for four level-20 tanks so the ladder battle can be won.
        UserData.generals[0].equippedSaveData.Clear(); // a veteran's deck
        foreach (string tank in new[] { "T00000002", "T00000003", "T00000004", "T00000004" })
            UserData.generals[0].equippedSaveData.Add(UserData.create_new_tank(tank, 20));
        Device.Tap("Canvas/Overworld/Menu/LeaderboardButton");
        Assert.Contains("Canvas/Leaderboard/Ladder/Score  \"Current Score: 0\"", Device.Show());
        Device.Tap("Canvas/Leaderboard/Ladder/BattleButton");
        // The ladder's battle button goes to the battle prep with its enemy general, level and oil
        // cost.
        Sees(Device.Show(), "CombatPrep/EnemyGeneral  \"Ortega\"", "CombatPrep/EnemyLevel  \"Lv.2\"", "CombatPrep/OilCost  \"x15\"");
        string screen = TapFor("Canvas/CombatPrep/StartButton", "Canvas/CombatScreen/HUD/Enemy/Army"); // no friends: straight on
        Assert.Contains("Canvas/CombatScreen/HUD/Enemy/Army  \"15 Enemies Remain\"", screen); // drawn from the tank tiers

        // The cards are dragged in the order the deck was filled.
        screen = Fight("Light Tank", "Medium Tank", "Heavy Tank", "Heavy Tank");
        Sees(screen, "CombatScreen/Result/Victory/Label  \"Victory!\"", "CombatScreen/Result/Blueprints/Amount  \"+2\"",
            "CombatScreen/Result/Badges/Amount  \"+3\"");
        Device.Tap("Canvas/CombatScreen/Result/ExitButton");
        // Two seconds let the overworld come back before the leaderboard is opened again.
        Device.Wait(2f);
        Device.Tap("Canvas/Overworld/Menu/LeaderboardButton");
        Sees(Device.Show(), "Leaderboard/Ladder/Score  \"Current Score: 104\"", "Leaderboard/Ladder/Portal  \"Portal of Chaos #2\"",
            "Leaderboard/Ladder/Rank  \"Rank No: 5\""); // 100 + 2 x 2 points, below the four seeded players
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void ABattleWonRaisesTheEventsBadgesAndALevelsRewardComesByMail()
    {
        Play("badges@test");
        AchievementEventNetworkManager.CurInstance.UpdateAchievementData("BADGES", 4); // earlier wins
        // The wait makes sure the server has recorded the 4 badges before the battle, so the win's
        // +1 reaches the first level's 5.
        Until(() => AchievementEventNetworkManager.EventTracker.progressEntries[0].curValue == 4);
        Device.Tap("Canvas/Overworld/Tiles/zone1_border");
        Device.Tap("Canvas/CombatPrep/StartButton");

        Assert.Contains("Canvas/CombatScreen/Result/Badges/Amount  \"+1\"", Fight("Scout Car", "Light Tank", "Medium Tank"));
        // The level's reward is delivered by mail once the server has recorded the completion.
        Until(() => UserData.mailBoxData.Exists(m => m.msgTitle == "Bronze Badge"));
        // The completion banner comes up while the result screen is still showing.
        Assert.Contains("Canvas/AchievementBanner/Banner/Title  \"Mission Complete: Bronze Badge\"", Device.Show());
        Device.Tap("Canvas/CombatScreen/Result/ExitButton");
        Device.Wait(2f);
        string screen = TapFor("Canvas/Overworld/Menu/EventButton", "Canvas/Event/Levels/Entry5");
        Sees(screen, "Event/Badges/Count  \"5\"", "Event/Levels/Entry1/Progress  \"Complete!\"");
        screen = TapFor("Canvas/Overworld/Menu/MailButton", "Canvas/MailBox/Mail/Mail2");
        // The reward is the second mail because today's login reward holds the first row.
        Sees(screen, "MailBox/Mail/Mail2/Title  \"Bronze Badge\"", "MailBox/Mail/Mail2/Amount  \"500\"");
    }

    [Fact]
    public void ALostServerShowsTheNetworkErrorAndItsRetryReconnects()
    {
        Assert.Contains("Canvas/Overworld/Connection  \"Connection Success\"", Play("lost@test"));
        // Stops this session's server, so the next request cannot get through.
        server.Stop();
        Device.Tap("Canvas/Overworld/Menu/MailButton");
        string screen = TapFor("Canvas/MailBox/CollectAllButton", "Canvas/NetworkError"); // its save fails
        Assert.Contains("Canvas/NetworkError/RetryButton  [button]  \"Retry\"", screen);
        // Retrying while the server is still down shows the error again.
        TapFor("Canvas/NetworkError/RetryButton", "Canvas/NetworkError"); // still down

        StartServer();
        Device.Tap("Canvas/NetworkError/RetryButton");
        // After the restart, a retry logs the player in again before anything else is sent.
        Until(() => UserData.loggedIn && !WCFServerConnection.LogInInProgress);
        Device.Tap("Canvas/MailBox/CollectAllButton");
        Device.Wait(1f);
        // With the player logged in again, the same collection saves without the error screen
        // coming back.
        Assert.DoesNotContain("NetworkError", Device.Show());
    }
}
