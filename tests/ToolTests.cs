// Issue 11: the developers' tools and test scenes, loaded and run as the host's `scene` and `run` commands do
// (host/DevTools.cs). The scenes that talk to the server start the stand-in in-process on a free loopback port.
using System;
using System.Collections.Generic;
using System.IO;
using ArmorBlitz.GameServer;
using ArmorBlitz.Host;
using UnityEngine;
using Xunit;

public class ToolTests : IDisposable
{
    /// <summary>
    /// The URL setting is captured when the test object is made, so Dispose can restore it.
    /// </summary>
    readonly string oldServerUrl = Environment.GetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING);
    string serverFolder;
    SoapServer server;

    public ToolTests()
    {
        Engine.Reset();
        Device.Reset();
    }

    public void Dispose()
    {
        Engine.Reset();
        // These statics are set by the scenes under test, and leaving them set would carry over
        // into later tests.
        CombatInitializer.autoTestMode = false; // AutomatedBattleTester's
        PlayerLogic.autoDeplayUnit = false;
        AutoCombatToggleButton.battleSpeed = 1;
        UserData.detailedData = false;
        (UserData.userEmail, UserData.combatNameRef) = (null, null); // the test scenes' test user and combat
        (GameData.curTileID, GameData.curCombatIndex) = (null, 0);
        // Only tests that called StartServer have a server and folder to clean up.
        if (server != null)
        {
            server.Stop();
            Environment.SetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING, oldServerUrl);
            WCFServerConnection.inputURL = string.Empty;
            try { Directory.Delete(serverFolder, true); } catch (IOException) { }
        }
    }

    void StartServer()
    {
        serverFolder = Path.Combine(Path.GetTempPath(), "ArmorBlitzToolTests", Guid.NewGuid().ToString("N"));
        // The free-port probe is shared with ServerTests, and the data folder is a fresh one for
        // each test.
        server = ArmorBlitz.GameServer.Program.Start(ServerTests.FreePort(), serverFolder);
        Environment.SetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING, server.Url);
    }

    static string Tools()
    {
        DevTools.LoadScene(DevTools.ToolScene);
        // Loading the tool scene and reading the next unit ID serves as setup for most tool tests.
        return DevTools.Run("Tools/UnitCreationTool UnitCreationTool.get_unit_id");
    }

    [Fact]
    public void TheUnitCreationToolGivesTheNextUnitID()
    {
        Assert.Equal("T00000007", Tools()); // six units registered
        Device.Find("Tools/UnitCreationTool").GetComponent<UnitCreationTool>().curUnitCounter = 1234;
        // The counter is padded to eight digits after the T, so 1234 gives T00001234.
        Assert.Equal("T00001234", DevTools.Run("Tools/UnitCreationTool UnitCreationTool.get_unit_id"));
    }

    [Fact]
    public void TheDeckConversionReplacesUnitNamesByTheirIDs()
    {
        Tools();
        string decks = DevTools.Run("Tools/DeckDataConversionTool DeckDataConversionTool.convert_all_unit_data");

        Assert.StartsWith("2 item(s)\n[0] Zone1_Player DeckData{generalName=\"G00001\"", decks);
        // The second deck in the zone folder is the enemy deck that was converted.
        DeckData enemy = ((GameObject)Resources.LoadAll("DeckData/Zone 1 Decks")[1]).GetComponent<DeckData>();
        Assert.Equal(new[] { "T00000004", "T00000005", "T00000006" }, enemy.deckEntry.ConvertAll(e => e.unitID).ToArray());
        // The player deck's first entry now holds an ID in place of a unit name.
        Assert.Contains("deckEntry=[DeckEntry{unitType=0, unitTier=0, unitID=\"T00000001\"", decks);
    }

    [Fact]
    public void TheTileToolTurnsCombatReferencesIntoNames()
    {
        Tools();
        Assert.Equal("1 item(s)\n[0] zone1_border TileData{combatData=null, combatDataNameList=[\"1 Zone_battle_1_1\", \"1 Zone_battle_1_2\"]}",
            DevTools.Run("Tools/TileDataModifierTool TileDataModifierTool.convert_all_tile_data"));
    }

    [Fact]
    public void TheCombatDataAndDropTableToolsListWhatTheResourcesHold()
    {
        Tools();
        string combats = DevTools.Run("Tools/CombatDataConversionTool CombatDataConversionTool.update_map_name_storage");
        Assert.StartsWith("2 item(s)\n[0] 1 Zone_battle_1_1 CombatData{mapName=\"Border Crossing\", chapterNum=1", combats);
        Assert.Contains("\n[1] 1 Zone_battle_1_2 ", combats);

        Assert.StartsWith("1 item(s)\n[0] Zone1_Drops CombatDrop{dropList=[DropTableElement{tableElementDes=\"unit\"",
            DevTools.Run("Tools/DropTableConversionTool DropTableConversionTool.update_all_drop_table"));
    }

    [Fact]
    public void TheDropTableBeingMadeRollsItsDropsByChance()
    {
        Tools();
        HashSet<string> rolled = new HashSet<string>();
        // Sixty rolls make it likely that each common drop shows up at least once.
        for (int i = 0; i < 60; i++)
            rolled.Add(DevTools.Run("Tools/DropTableCreationTool CombatDrop.get_drop"));
        // No roll may give anything outside the table's five drops.
        Assert.Subset(new HashSet<string> { "T00000004", "T00000005", "100001", "200001", "300001" }, rolled);
        Assert.Contains("T00000004", rolled);
        Assert.Contains("100001", rolled);
    }

    [Fact]
    public void TheUserDataGeneratorMakesANewPlayerFromItsDeckWithAnEmptyHistory()
    {
        Tools();
        UserData.CheckTankObtained("T00000009", true); // a unit the previous player had
        // The generator runs after a collection mark is left from earlier, to show that the new
        // player's history starts empty.
        Assert.Equal("done", DevTools.Run("Tools/TempUserDataGenerator TempUserDataGenerator.create_user_data"));

        Assert.Equal("G00001", UserData.generals[0].generalID);
        Assert.Equal(new[] { "T00000001", "T00000002", "T00000003" }, UserData.tankList.ConvertAll(t => t.tankID).ToArray());
        Assert.Equal(1000, UserData.currency.curResourceCount);
        Assert.False(UserData.CheckTankObtained("T00000009"));
        // A unit new to the fresh player can be collected and is then marked as obtained.
        Assert.True(UserData.add_tank_to_collection(UserData.create_new_tank("T00000004", 1), false, false));
        Assert.True(UserData.CheckTankObtained("T00000004"));
    }

    [Fact]
    public void TheBundleLoadersFindTheRegisteredBundles()
    {
        Tools();
        AssetBundleLoadManager loader = AssetBundleLoadManager.bundleManager;
        Assert.Equal("done", DevTools.Run("Services AssetBundleLoadManager.load_asset_bundle DeckData"));
        // The bundle named DeckData is checked under the lower-case name deckdata.
        Assert.True(loader.check_bundle_loaded("deckdata"));

        Assert.StartsWith("2 item(s)\n[0] StarterDeck_Hale DeckData",
            DevTools.Run("Services AssetBundleLoadManager.load_resource_obj_batch deckdata x StarterDeck_Hale,StarterDeck_Novak"));
        Assert.Equal("T00000003", loader.load_combat_object("T00000003", "", "T00000003").name);

        DevTools.Run("Services AssetBundleLoadManager.load_asset_bundle_async item");
        DevTools.Run("Services AssetBundleLoadManager.load_resource_obj_async item 200001");
        Assert.Equal("200001", AssetBundleLoadManager.asyncLoadResult.name);
        Sprite face = null;
        // The face is read straight after StartCoroutine, so the sprite load must complete within
        // that call.
        loader.StartCoroutine(loader.load_resource_sprite_async("T00000002", "T00000002_face", s => face = s));
        Assert.Equal("T00000002_face", face.name);

        // A load from a bundle that does not exist reports the text null.
        Assert.Equal("null", DevTools.Run("Services AssetBundleLoadManager.load_resource_obj nosuchbundle x a"));
    }

    [Fact]
    public void TheTimeTesterReadsTheServerTime()
    {
        StartServer();
        // Starting one second early allows for the scene's time reading being taken before this
        // one.
        DateTime before = DateTime.UtcNow.AddSeconds(-1);
        DevTools.LoadScene("TimeTester");

        string parsed = Debug.Lines.Find(l => l.StartsWith("Parsed server time: "));
        DateTime serverTime = CustomTimeManager.ParseISO8601Time(parsed.Substring("Parsed server time: ".Length));
        Assert.InRange(serverTime, before, DateTime.UtcNow.AddSeconds(1));
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void TheAchievementEventTesterFetchesTheEventAndLogsTheServersAnswers()
    {
        StartServer();
        DevTools.LoadScene("AchievementEventTester");

        Assert.Contains("Data fetch test success!", Debug.Lines);
        Assert.Equal("ANZAC", AchievementEventTester.EventInfo.eventID);
        Assert.Equal(2, AchievementEventTester.EventInfo.clearConditionDictionary["SCORE_REQUIREMENT"].eventEntries.Count);
        Assert.Equal(new[] { "BADGES", "SCORE_REQUIREMENT" }, AchievementEventTester.EventTracker.progressEntries.ConvertAll(p => p.conditionID));
        // twenty updates of 250: the score's levels are reached at 1000 and 5000
        List<string> answers = Debug.Lines.FindAll(l => l.StartsWith("{\"success\":true,\"eventResponses\""));
        Assert.Equal(20, answers.Count);
        // Every update adds 250, so the fourth answer is at 4 × 250 = 1000, the first level.
        Assert.Contains("\"curValue\":1000,\"curLevel\":1}", answers[3]);
        // The twentieth answer is at 20 × 250 = 5000, the second level.
        Assert.Contains("\"conditionID\":\"SCORE_REQUIREMENT\",\"curValue\":5000,\"curLevel\":2}", answers[19]);
    }

    [Fact]
    public void TheJsonCheckReadsAMissingValueAsFalse()
    {
        DevTools.LoadScene("JSONBehaviorTest");
        Assert.Contains("Output false", Debug.Lines);
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void TheArcedShellLandsOnItsTarget()
    {
        DevTools.LoadScene("ArcedProjectileTest");
        Assert.NotNull(Device.Find("ArcedProjectile"));
        // After two seconds the shell has landed and is gone, and its last logged position is
        // read.
        Engine.RunSeconds(2f);

        Assert.Null(Device.Find("ArcedProjectile"));
        string[] landing = Debug.Lines.FindLast(l => l.StartsWith("(")).Trim('(', ')').Split(", ");
        // Invariant culture parses the decimal point the same way on any machine's locale; the
        // landing must be within half a unit of 12 on x.
        Assert.InRange(float.Parse(landing[0], System.Globalization.CultureInfo.InvariantCulture), 11.5f, 12.5f);
        Assert.InRange(float.Parse(landing[1], System.Globalization.CultureInfo.InvariantCulture), -0.5f, 0.1f);
    }

    [Fact]
    public void UnknownScenesAndMethodsAreRefused()
    {
        Assert.Throws<ArgumentException>(() => DevTools.LoadScene("NoSuchScene"));
        Tools();
        Assert.Throws<ArgumentException>(() => DevTools.Run("Tools/UnitCreationTool UnitCreationTool.get_num_of_digits 5")); // private
        // The method's class does not match the component on the object, so the call is refused.
        Assert.Throws<ArgumentException>(() => DevTools.Run("Tools/UnitCreationTool DeckData.convert_all_unit_data"));
        // No object exists at that path.
        Assert.Throws<ArgumentException>(() => DevTools.Run("Tools/Nothing UnitCreationTool.get_unit_id"));
    }

    // ---- battle test scenes ----
    const string Screen = "Canvas/CombatScreen/";

    static void TapToStart()
    {
        // The waits let the opening animation reach its tap prompt, and then let the battle begin
        // after the tap.
        Device.Wait(3f);
        Device.Tap(Screen + "StartAnimation/PressToStart");
        Device.Wait(2f);
    }

    [Fact]
    public void TheInjectorStartsTheTestCombatThroughCombatInitializersTestBranch()
    {
        DevTools.LoadScene("CombatInitializerInjector");
        Assert.Equal("G00001", UserData.generals[0].generalID); // the test player, made from the starter deck
        TapToStart();

        string screen = Device.Show();
        // The medium tank's card is in the hand with a cost of 4.
        Assert.Contains(Screen + "HUD/Hand/Medium Tank/Cost  \"4\"", screen);
        Assert.Equal("1 Zone_battle_1_1", CombatInitializer.curData.name);
        Assert.Equal(2, CombatInitializer.combatScript.Player3List.Count); // the enemy deck's two scout cars, deployed
        Assert.Empty(GameErrors.Now);
    }

    // the offline tester's battle, won: a medium tank against the enemy's two scout cars
    static string WinOfflineBattle(Action beforeTheWin = null)
    {
        DevTools.LoadScene("OfflineCombatTester");
        TapToStart();
        // The hook runs after the battle starts and before the card is dragged, so it can change
        // the state the win will read.
        beforeTheWin?.Invoke();
        // Dragging the card to that screen point deploys the medium tank onto the field.
        Device.Drag(Screen + "HUD/Hand/Medium Tank", 640f, 200f);
        // Sixty-three seconds give the tank time to destroy both scout cars.
        Device.Wait(63f);
        Assert.Equal(CombatBaseScript.GameState.COMBAT_END, OfflineCombatTester.combatScript.currentGameState);
        return Device.Show();
    }

    [Fact]
    public void TheOfflineTesterPlaysATestBattleToItsResult()
    {
        StartServer();
        string screen = WinOfflineBattle();

        Assert.Contains(Screen + "Result/Victory/Label  \"Victory!\"", screen);
        Assert.Contains(Screen + "Result/Currency/Amount  \"+32\"", screen);
        Assert.Contains(Screen + "Result/Units/ResultCard(Clone)/Experience/Gain  \"+118\"", screen);
        Assert.Matches("Result/(NewUnit|NewItem)/Name", screen);             // the combat's drop
        Assert.Contains(Screen + "Result/ExitButton  [button]  \"Back to the map\"", screen);
        // The starting 1000 plus the 32 won gives 1032.
        Assert.Equal(1032, UserData.currency.curResourceCount);
        // The win is saved to the server under the offline tester's player, so the state file must
        // hold a save for it.
        Assert.NotNull(System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(serverFolder, "state.json")))["players"]["EDITOR_TEST"]["save"]);
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void AWinOnTheCampaignTileBeingPlayedRaisesItsProgress()
    {
        StartServer();
        WinOfflineBattle(() =>
        {
            UserData.tileClearList.Add(new UserData.MapSaveProgress { mapID = "zone1_border", clearProgress = 0 });
            (GameData.curTileID, GameData.curCombatIndex) = ("zone1_border", 1);
        });
        // The progress goes from the 0 set before the win to 1.
        Assert.Equal(1, UserData.tileClearList[0].clearProgress);
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void AtDoubleSpeedTheTestBattleIsWonAsWell()
    {
        StartServer();
        string screen = WinOfflineBattle(() => Device.Tap(Screen + "HUD/SpeedButton"));
        // One tap on the speed button sets the speed to 2, and Dispose puts it back to 1.
        Assert.Equal(2, AutoCombatToggleButton.battleSpeed);
        Assert.Contains(Screen + "Result/Victory/Label  \"Victory!\"", screen);
    }

    [Fact]
    public void TheAutomatedTesterStartsBattleAfterBattle()
    {
        DevTools.LoadScene("AutomatedBattleTester");
        Assert.True(CombatInitializer.autoTestMode);
        Assert.Contains("CombatScene(Clone)/HUD/Player/Army  \"15 Reserves Remain\"", Device.Show());
        GameObject first = Device.Find("CombatScene(Clone)");

        // The loop polls for up to 240 seconds. A destroyed GameObject compares equal to null, so
        // it ends once the first battle has been removed.
        for (int i = 0; i < 240 && first != null; i++)
            Device.Wait(1f);
        // Unity's == is used rather than Assert.Null, because the reference itself is never null
        // after the object is destroyed.
        Assert.True(first == null);                           // the first battle ended and cleaned up
        Device.Wait(1f);
        Assert.NotNull(Device.Find("CombatScene(Clone)"));    // and the next one began
        // The map name is logged once for each battle started, so two entries mean two battles.
        Assert.Equal(2, Debug.Lines.FindAll(l => l == BattleContent.MapName).Count);
    }

    [Fact]
    public void TheUnitTesterLetsTwoCopiesOfAUnitShootAtEachOther()
    {
        DevTools.LoadScene("UnitTesterScript");
        UnitTesterScript tester = Device.Find("UnitTester").GetComponent<UnitTesterScript>();
        // Three seconds are enough for the first copy to lock on and land hits.
        Engine.RunSeconds(3f);

        Assert.Equal(tester.char2Model, tester.char1Model.targetLockedOn);
        Assert.True(tester.char2Model.damageTaken > 0);
        Assert.Equal(1, tester.char2Model.combatData.hp); // a unit under test is hit down to 1 hp, never destroyed
    }

    [Fact]
    public void TheConJaNaiInitializerStartsThePlayersCurrentCombat()
    {
        UserData.combatNameRef = "1 Zone_battle_1_2"; // as a campaign battle's start sets it
        DevTools.LoadScene("ConJaNaiBattleInitializer");
        ConJaNaiBattleInitializer starter = Device.Find("ConJaNaiBattleInitializer").GetComponent<ConJaNaiBattleInitializer>();

        Assert.Equal("G00001", UserData.generals[0].generalID); // the combat's player deck
        Assert.Equal("Zone1_Enemy_2", starter.simpleAI.testDeckData.name);
        Assert.Equal(CombatBaseScript.GameState.COMBAT, starter.combatScript.currentGameState);
        Assert.Contains(Screen + "HUD/Hand/Medium Tank/Cost  \"4\"", Device.Show());
        // No player unit is on the field before the card is played.
        Assert.Empty(starter.combatScript.Player1List);
        Device.Drag(Screen + "HUD/Hand/Medium Tank", 640f, 200f);
        Engine.RunSeconds(1f);
        // Exactly one unit is deployed, and it is the medium tank's model.
        Assert.Equal("T00000003_model(Clone)", Assert.Single(starter.combatScript.Player1List).name); // deployed from the hand
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void AnUnknownCurrentCombatLeavesTheConJaNaiBattleUnstarted()
    {
        UserData.combatNameRef = "9 Zone_battle_9_9";
        DevTools.LoadScene("ConJaNaiBattleInitializer");
        ConJaNaiBattleInitializer starter = Device.Find("ConJaNaiBattleInitializer").GetComponent<ConJaNaiBattleInitializer>();

        // The current combat name is not found, so the start has no data to use.
        Assert.Null(starter.combatData.find_combat_data(UserData.combatNameRef));
        Assert.Equal(CombatBaseScript.GameState.DIALOGUE, starter.combatScript.currentGameState);
        // The missing data raises a NullReferenceException that is logged as an error, and the
        // state stays at dialogue.
        Assert.Contains(GameErrors.Now, e => e.Contains("NullReferenceException"));
    }

    [Fact]
    public void TheObjectIDHolderKeepsAPaddedID()
    {
        GameObjectIDHolder holder = new GameObject("Tank").AddComponent<GameObjectIDHolder>();
        // The letter and the number go in here; the ID comes out in gameObjectID.
        holder.set_game_object_ID('T', 12);
        Assert.Equal("T0021", holder.gameObjectID); // four digits, the last first
    }
}
