// Issue 4: the start. The host's scenes (UserLoadingScene, OverworldScene) and content, the sign-in and the save on the
// game server stand-in (started in-process on a free loopback port), played through the host's device (show, tap).
// A "restart" drops the scene and the session's flags, as a new process starts without them.
using ArmorBlitz.Host;
using UnityEngine;
using Xunit;

public class StartTests : GameSession
{
    /// <summary>
    /// The server is started by each test, so a test can also start without one.
    /// </summary>
    public StartTests() : base("tester@localhost", startServer: false) { }

    // the scene and the session's flags gone, as when the game is closed
    internal static void Restart()
    {
        Engine.Reset();
        Device.Reset();
        UserData.gameStartSignal = false;
        UserData.resetData = false;
        UserData.loggedIn = false;
        UserData.userDataLoaded = false;
        UserData.characterSelectionStarted = false;
        UserData.characterSelectionComplete = false;
        UserData.detailedData = false;
    }

    // the game starts with its first scene
    internal static string StartGame()
    {
        Restart();
        Application.LoadLevel(Scenes.UserLoading);
        // Waits until loading has finished before the screen is read.
        Device.Settle();
        return Device.Show();
    }

    // the first deck is chosen at first; another one is selected first
    internal static string PickDeck(int deck)
    {
        // Deck 1 is already selected; only the others need selecting first.
        if (deck != 1)
            Device.Tap("Canvas/CharacterSelection/Deck" + deck + "/Deselected/SelectButton");
        Device.Tap("Canvas/CharacterSelection/Deck" + deck + "/Selected/ConfirmButton");
        return Device.Show();
    }

    [Fact]
    public void ANewPlayerPicksAStarterDeckAndComesBackWithIt()
    {
        StartServer();

        string screen = StartGame();
        Assert.Contains("Canvas/Loading/Status  \"Pick your starter deck\"", screen);
        Assert.Contains("Canvas/CharacterSelection/Deck2/Name  \"Lt.Ortega\"", screen);
        Assert.Contains("Canvas/CharacterSelection/Deck1/Selected/Unit2  [button]  \"Light Tank\"", screen);

        screen = PickDeck(2);
        Assert.Contains("Canvas/Overworld/General/Name  \"tester\"", screen);
        Assert.Contains("Canvas/Overworld/General/Level  \"Lv.1\"", screen);
        Assert.Contains("Canvas/ResourceDisplay/Resources/Currency/Count  \"1000\"", screen);
        Assert.Contains("Canvas/Overworld/Secretary/Messages/SecretaryText(Clone)  \"Wren ", screen); // the deck's first unit
        Assert.DoesNotContain("CharacterSelection", screen);
        Assert.Empty(GameErrors.Now);

        // tapping the secretary answers
        Device.Tap("Canvas/Overworld/Secretary/Portrait");
        // The tap adds a second message from the same unit; this counts the occurrences.
        Assert.Equal(2, Device.Show().Split("Secretary/Messages/SecretaryText(Clone)  \"Wren ").Length - 1);

        // a new start: the save comes back from the server
        screen = StartGame();
        Assert.Contains("Canvas/Overworld/General/Name  \"tester\"", screen);
        Assert.DoesNotContain("CharacterSelection", screen);
        // The loaded save must carry deck 2's general and its three tanks.
        Assert.Equal("G00002", UserData.generals[UserData.mainDeckNum].generalID);
        Assert.Equal(new[] { "T00000002", "T00000004", "T00000005" },
            UserData.generals[UserData.mainDeckNum].equippedSaveData.ConvertAll(t => t.tankID).ToArray());
        Assert.Equal(1000, UserData.currency.curResourceCount);
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void TheSettingsResetStartsOverAsANewPlayer()
    {
        StartServer();
        StartGame();
        PickDeck(1);

        Device.Tap("Canvas/Overworld/Menu/SettingsButton");
        Device.Tap("Canvas/Overworld/Settings/ResetButton");
        Assert.Contains("Canvas/Loading/Status  \"Pick your starter deck\"", Device.Show());

        Assert.Contains("Secretary/Messages/SecretaryText(Clone)  \"Pip ", PickDeck(3));
        // The reset's new choice replaces the old general, and the restart keeps it.
        Assert.Equal("G00003", UserData.generals[UserData.mainDeckNum].generalID);

        StartGame();
        Assert.Equal("G00003", UserData.generals[UserData.mainDeckNum].generalID);
    }

    [Fact]
    public void TheDetailedDataSettingSurvivesARestart()
    {
        StartServer();
        StartGame();
        PickDeck(1);
        Device.Tap("Canvas/Overworld/Menu/SettingsButton");
        // The button names the action, so "Off" is shown while the setting is on.
        Assert.Contains("Canvas/Overworld/Settings/DetailButton  [button]  \"Detailed Info Off\"", Device.Show()); // on by default

        Device.Tap("Canvas/Overworld/Settings/DetailButton");
        Assert.False(UserData.detailedData);

        StartGame();
        Assert.False(UserData.detailedData);
        Device.Tap("Canvas/Overworld/Menu/SettingsButton");
        Assert.Contains("Canvas/Overworld/Settings/DetailButton  [button]  \"Detailed Info On\"", Device.Show());
    }

    [Fact]
    public void WithoutTheServerTheNetworkErrorShowsAndItsRetryGoesOn()
    {
        string screen = StartGame();
        Assert.Contains("Canvas/NetworkError/RetryButton  [button]  \"Retry\"", screen);
        Assert.Contains("Canvas/Loading/Status  \"Connecting to the server...\"", screen);

        StartServer();
        // A retry once the server is up must carry on to the deck pick without a restart.
        Device.Tap("Canvas/NetworkError/RetryButton");
        screen = Device.Show();
        Assert.DoesNotContain("NetworkError", screen);
        Assert.Contains("Canvas/Loading/Status  \"Pick your starter deck\"", screen);
    }

    [Fact]
    public void ANewPlayerCollectsAUnitInTheirFirstSession()
    {
        StartServer();
        StartGame();
        PickDeck(1);

        Assert.True(UserData.add_tank_to_collection(UserData.create_new_tank("T00000004", 1), false, false));
        Assert.True(UserData.CheckTankObtained("T00000004"));

        int reserves = UserData.tankList.Count;
        UserData.add_tanks("T00000005", 3); // a tank of a given level
        Assert.Equal(reserves + 1, UserData.tankList.Count);
        // The new tank is added at the end of the reserve.
        Assert.Equal(3, UserData.tankList[reserves].level);
    }

    [Fact]
    public void ASaveWithAnOldFormatItemInADeckTankLoadsAndSavesAgain()
    {
        StartServer();
        StartGame();
        PickDeck(1);

        SimpleJSON.JSONNode save = SimpleJSON.JSON.Parse(UserData.convert_save_file_S_JSON());
        save["deckList"][UserData.mainDeckNum]["deckTankList"][0]["itemSlot0"] = "100001"; // the slot as an item ID alone
        UserData.load_save_file_JSON(save.ToString());

        Assert.Equal("100001", UserData.generals[UserData.mainDeckNum].equippedSaveData[0].items[0].itemID);
        // The slot read in the old form is saved again in object form.
        Assert.Contains("\"itemSlot2.00\":{\"itemID\":\"100001\"", UserData.convert_save_file_S_JSON());
    }

    [Fact]
    public void EscapeOnTheMapOpensTheExitMenuAndItsCancelClosesIt()
    {
        StartServer();
        StartGame();
        PickDeck(1);
        Device.Tap("Canvas/Announcements/CloseButton"); // the day's news hold the map until closed

        Device.Key("Escape");
        Assert.Contains("Canvas/ExitMenu/CancelButton  [button]  \"Cancel\"", Device.Show());
        Device.Key("Escape");
        Assert.DoesNotContain("ExitMenu", Device.Show());
        Device.Key("Escape"); // and opens it again
        Assert.Contains("Canvas/ExitMenu/CancelButton  [button]  \"Cancel\"", Device.Show());
    }
}
