// Issue 9: scouting missions, played through the host's overworld and device (tap, show) with the game server stand-in
// in-process. Each test starts a new player (the first starter deck), puts in its reserve the tanks its job needs and
// moves the game's clock (CustomTimeManager's seeding, as the server's time at login does) from a fixed start T0.
// A restart loads the save back from the server.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ArmorBlitz.Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from a new player: the constructor gives GameSession this login, restarts the
/// game from its first scene and confirms the first starter deck. The helpers below then drive the
/// scouting screen through Device taps and read its text dump.
/// </summary>
public class ScoutingTests : GameSession
{
    /// <summary>
    /// S is put in front of every path given to Tap, and Slot1 is added after it. So Slot1 +
    /// "ChooseButton" reaches the chooser under the screen's first slot.
    /// </summary>
    const string S = "Canvas/ScoutingScreen/", Slot1 = "Slots/Slot1/";
    /// <summary>
    /// Every clock setting is an offset in minutes from this fixed UTC instant, so deploy times and
    /// event timings are the same on each run.
    /// </summary>
    static readonly DateTime T0 = new DateTime(2030, 3, 4, 10, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// The restart and deck pick run before every test, so each test begins on the overworld with
    /// the starter data.
    /// </summary>
    public ScoutingTests() : base("scout@localhost")
    {
        StartTests.StartGame();
        StartTests.PickDeck(1);
    }

    // the game's clock at T0 + minutes
    static void Clock(double minutes) => CustomTimeManager.CurInstance.SetServerTime(T0.AddMinutes(minutes));

    // game time passing with the screen up, a frame in each minute
    static void Minutes(int from, int to)
    {
        // The start minute is excluded and the end minute included, and each step sets the clock
        // half a minute past the whole minute before running one frame. For example, Minutes(0, 3)
        // sets T0+1.5, T0+2.5 and T0+3.5 and runs three frames, so the clock is never left exactly
        // on a minute boundary.
        for (int m = from + 1; m <= to; m++) { Clock(m + 0.5); Engine.RunFrame(); }
    }

    // taps on the scouting screen in order, then what the screen shows
    static string Tap(params string[] paths) { foreach (string path in paths) Device.Tap(S + path); return Device.Show(); }

    // the scouting screen from the overworld's menu, its doors open again
    static string Visit()
    {
        Device.Tap("Canvas/Overworld/Menu/ScoutingButton");
        // Waiting three seconds lets the screen finish opening before its text is read.
        Device.Wait(3f);
        return Device.Show();
    }

    /// <summary>
    /// Each text must appear somewhere in the screen dump as a substring, and the first one missing
    /// fails the test.
    /// </summary>
    static void Sees(string screen, params string[] texts) { foreach (string text in texts) Assert.Contains(text, screen); }

    /// <summary>
    /// The handler is looked up again on each call, so after the screen is reopened it reads
    /// whatever object sits at that path at that moment.
    /// </summary>
    static ScoutingUnitHandler Scout() => Device.Find(S + "Slots/Slot1").GetComponent<ScoutingUnitHandler>();

    // the journal's lines without their time stamps
    static string[] Journal(string screen) =>
        Regex.Matches(screen, "Journal/Entries/Entry\\(Clone\\)  \".*?</color> - (.*)\"").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>
    /// For each line, only the first match of a sign, digits, a space and the word counts, and the
    /// sign is dropped. For example, lines ending "+5 Oil" and "+7 Oil" sum to 12, and "-12 DUR"
    /// counts as 12.
    /// </summary>
    static int Sum(string[] lines, string what) =>
        lines.Select(l => Regex.Match(l, "[+-](\\d+) " + what)).Where(m => m.Success).Sum(m => int.Parse(m.Groups[1].Value));

    /// <summary>
    /// This counts items across all three kinds; tests take it before and after collecting so the
    /// difference gives the new items.
    /// </summary>
    static int Items => UserData.OffensiveItems.Count + UserData.DefensiveItems.Count + UserData.MobilityItems.Count;

    // a reserve tank chosen for slot 1 and sent out at T0 (whose time seeds its events)
    static string Deploy(string tankID)
    {
        // The tank joins the reserve at level 1 before the screen opens, so the selection lists it
        // as Card1.
        UserData.tankList.Add(UserData.create_new_tank(tankID, 1));
        Visit();
        // The order matters: open the chooser, pick the card, then press Deploy, which opens the
        // confirm window.
        Tap(Slot1 + "ChooseButton", "TankSelection/Cards/Card1", Slot1 + "Details/DeployButton");
        // The clock is set to T0 just before confirming, so the deployment is stamped with T0 and
        // its events are timed from it.
        Clock(0);
        return Tap(Slot1 + "DeployWindow/ConfirmButton");
    }

    // a medium tank out for 30 minutes, called back, back 6 minutes later
    static string Returned()
    {
        Deploy("T00000003");
        // The clock ends at T0+30.5 with one frame per minute run in between.
        Minutes(0, 30);
        // The recall is confirmed at 30.5 minutes; with the way back taking a fifth of the time
        // out, arrival falls at 36.5.
        Tap(Slot1 + "Details/DeployButton", Slot1 + "RetrieveWindow/ConfirmButton");
        // 37 minutes is past the 36.5-minute arrival, so the single frame that follows finds the
        // tank back.
        Clock(37);
        Engine.RunFrame();
        return Tap(Slot1 + "Details/JournalButton");
    }

    // a scout car out for 10 hours (it does not last that long), its screen seen again
    static string Wrecked()
    {
        Deploy("T00000001");
        // The clock jumps straight to ten hours with no frames run in between, so the slot sees
        // the whole time out at once.
        Clock(600);
        // Leaving the screen and visiting it again makes the slot be shown anew at the ten-hour
        // clock.
        Tap("BackButton");
        Device.Wait(3f);
        Visit();
        return Tap(Slot1 + "Details/JournalButton");
    }

    [Fact]
    public void UnlockingASlotSpendsItsCost()
    {
        string screen = Visit();
        // A new player starts with 1000 currency, as the start screen shows, which is below the
        // 5000 cost, so the button starts out not interactable.
        Sees(screen, S + "Slots/Slot2/UnlockButton  [button, not interactable]  \"Unlock\"", "Slot2/UnlockButton/Cost  \"5000\"");

        UserData.currency.curResourceCount = 5000;              // exactly the cost
        // One frame runs so the button can take up the new balance before it is tapped.
        Engine.RunFrame();
        Tap("Slots/Slot2/UnlockButton");
        screen = Tap("Slots/Slot2/UnlockWindow/ConfirmButton");
        Sees(screen, "Slot2/Status  \"Select a Unit for Scouting\"", "Slot2/ChooseButton  [button]");
        Assert.Equal(0, UserData.currency.curResourceCount);

        // The restart reloads the save, so the unlock and the zero balance must have been saved.
        // Index 1 is the second slot.
        StartTests.StartGame();
        Assert.Equal((int)GameData.ScoutingState.AVAILABLE, UserData.scoutingList[1].state);
        Assert.Equal(0, UserData.currency.curResourceCount);
    }

    [Fact]
    public void ChoosingATankLoadsTheSlot()
    {
        UserData.tankList.Add(UserData.create_new_tank("T00000003", 1));
        Visit();
        string screen = Tap(Slot1 + "ChooseButton");
        // The one reserve tank is counted against a limit of 50.
        Sees(screen, "TankSelection/Reserves  \"Reserves: 1/50\"", "TankSelection/Cards/Card1  [button]");

        screen = Tap("TankSelection/Cards/Card1");
        Sees(screen, Slot1 + "Details/Name  \"Mabel - Medium Tank\"", Slot1 + "Details/Description  \"Ready to Scout\"",
            Slot1 + "Details/DeployButton  [button]  \"Deploy\"", Slot1 + "Card/Level  \"Lv. 1\"");
        // Choosing a tank does not take it out of the reserve; only confirming the deployment
        // does.
        Assert.Single(UserData.tankList);
    }

    [Fact]
    public void ClosingTheSelectionWithoutDeployingEmptiesTheSlotAgain()
    {
        UserData.tankList.Add(UserData.create_new_tank("T00000003", 1));
        Visit();
        Tap(Slot1 + "ChooseButton", "TankSelection/Cards/Card1");
        Tap("TankSelection/CloseButton");
        // The one-second wait lets the selection close before the screen is read.
        Device.Wait(1f);
        string screen = Device.Show();
        Sees(screen, Slot1 + "Status  \"Select a Unit for Scouting\"");
        Assert.DoesNotContain("TankSelection", screen);
        // Index 0 is the first slot, which stays available because nothing was deployed.
        Assert.Equal((int)GameData.ScoutingState.AVAILABLE, UserData.scoutingList[0].state);
        Assert.Single(UserData.tankList);
    }

    [Fact]
    public void DeployingTakesTheTankOutOfTheReserve()
    {
        string screen = Deploy("T00000003");
        Sees(screen, Slot1 + "Details/DeployButton  [button]  \"Retrieve\"", Slot1 + "Details/Description  \"Time Deployed:\"");
        // The deployed tank leaves the reserve at once, before any save is reloaded.
        Assert.Empty(UserData.tankList);

        StartTests.StartGame();
        Assert.Empty(UserData.tankList);
        Assert.Equal((int)GameData.ScoutingState.DEPLOYED, UserData.scoutingList[0].state);
        Assert.Equal("T00000003", UserData.scoutingList[0].tankData.tankID);
        // The saved deploy time converts back to exactly T0, the clock set just before confirming.
        Assert.Equal(T0, CustomTimer.convert_to_system_struct(UserData.scoutingList[0].dateDeployed));
    }

    [Fact]
    public void TheJournalListsEventsAndTheirTotals()
    {
        Deploy("T00000003");
        Minutes(0, 15);
        string screen = Tap(Slot1 + "Details/JournalButton");
        string[] lines = Journal(screen);
        ScoutingUnitHandler scout = Scout();

        // The departure line is always first in the journal.
        Assert.Equal("I'm leaving base now. Wish me luck on the journey!", lines[0]);
        // The screen dump is passed as the message, so a short journal shows what was on screen.
        Assert.True(lines.Length > 3, screen);
        Sees(screen, "Journal/Name  \"Mabel's Journal\"", "Journal/Oil  \"" + Sum(lines, "Oil") + "\"",
            "Journal/Metal  \"" + Sum(lines, "Metal") + "\"", "Journal/Currency  \"" + Sum(lines, "Currency") + "\"",
            "Journal/Cores  \"" + Sum(lines, "Core") + "\"");
        // The three resource totals are compared as one sum against the journal, not resource by
        // resource.
        Assert.Equal(Sum(lines, "Oil") + Sum(lines, "Metal") + Sum(lines, "Currency"),
            scout.totalOilFound + scout.totalMetalFound + scout.totalCurrencyFound);
        Assert.Equal(Sum(lines, "DUR"), scout.totalDamageTaken);
        // Durability is shown as what is left over the total, that is totalDur minus
        // totalDamageTaken over totalDur.
        Sees(screen, "Journal/Durability  \"" + (scout.totalDur - scout.totalDamageTaken) + "/" + scout.totalDur + "\"");
        // A line counts as a find if it is either a gained item or a refusal for lack of room. The
        // count is capped at 3, so a journal with five such lines expects 3.
        Assert.Equal(Math.Min(3, lines.Count(l => l.Contains(" item</color>") || l.Contains("no more room"))), scout.totalItemsFound);
    }

    [Fact]
    public void AJournalOpenedWithAFullBagShowsTheFindThatFittedAsFound()
    {
        Deploy("T00000001");                                    // a scout car: room for two finds
        Minutes(0, 29);                                         // finds in minutes 3, 27 and 29; the journal shows the last 20
        string[] lines = Journal(Tap(Slot1 + "Details/JournalButton"));
        // Both finds the bag held count, even though the journal shows only the later ones.
        Assert.Equal(2, Scout().totalItemsFound);
        Assert.Single(lines, l => l.EndsWith(" +1 item</color>"));
        Assert.Single(lines, l => l.EndsWith("no more room in my bag."));
    }

    [Fact]
    public void ACalledBackScoutReturnsAfterItsWayBack()
    {
        Deploy("T00000003");
        Minutes(0, 30);
        // At 30.5 minutes the Deploy button reads "Retrieve" and opens the recall window.
        Tap(Slot1 + "Details/DeployButton");
        string screen = Tap(Slot1 + "RetrieveWindow/ConfirmButton");
        Sees(screen, Slot1 + "Details/DeployButton  [button, not interactable]  \"Returning\"", Slot1 + "Details/Description  \"Arrival Time:\"");

        Clock(36);   // a fifth of the time out: 6 minutes
        Engine.RunFrame();
        // At 36 minutes the arrival at 36.5 has not been reached, so the slot is still returning.
        Assert.Contains("\"Returning\"", Device.Show());

        Clock(37);
        Engine.RunFrame();
        screen = Tap(Slot1 + "Details/JournalButton");
        Sees(screen, Slot1 + "Details/DeployButton  [button]  \"Get\"", Slot1 + "Details/Description  \"Returned!\"");
        // The arrival line is the last journal entry once the tank is back.
        Assert.Equal("I'm back at base! Come and see what I found.", Journal(screen).Last());
    }

    [Fact]
    public void AReturnedScoutsFindsAreTheSameKeptOpenAsReopened()
    {
        string[] kept = Journal(Returned());                   // events go on during the way back
        Assert.Empty(GameErrors.Now);                           // finds made before the journal was first opened
        ScoutingUnitHandler scout = Scout();
        // The totals are captured while the journal first opened is still shown.
        int[] totals = { scout.totalOilFound, scout.totalMetalFound, scout.totalCurrencyFound, scout.totalDamageTaken, scout.totalItemsFound };
        Tap("BackButton");
        Device.Wait(3f);
        Visit();
        // The reopened journal must hold exactly the same lines in the same order.
        Assert.Equal(kept, Journal(Tap(Slot1 + "Details/JournalButton")));
        scout = Scout();
        // The totals must come back the same after the slot is rebuilt.
        Assert.Equal(totals, new[] { scout.totalOilFound, scout.totalMetalFound, scout.totalCurrencyFound, scout.totalDamageTaken, scout.totalItemsFound });
    }

    [Fact]
    public void CollectingTheRewardsBringsTheTankBackWithItsFinds()
    {
        Returned();
        ScoutingUnitHandler scout = Scout();
        int oil = scout.totalOilFound, currency = scout.totalCurrencyFound, finds = scout.totalItemsFound;
        int oilBefore = UserData.oil.curResourceCount, currencyBefore = UserData.currency.curResourceCount, items = Items;
        // This makes sure the mission found something, so the checks below are not met trivially
        // by zeros.
        Assert.True(finds > 0 && oil > 0 && currency > 0);

        // With the tank back the button reads "Get", and tapping it collects the rewards and opens
        // the rewards panel.
        Tap(Slot1 + "Details/DeployButton");
        Device.Wait(4f);
        Sees(Device.Show(), "Rewards/Panel/MissionComplete  \"Mission Complete!\"", "Rewards/Panel/Experience/Amount  \"36\"",
            "Rewards/Panel/Oil/Amount  \"" + oil + "\"", "Rewards/Panel/Currency/Amount  \"" + currency + "\"",
            Slot1 + "Status  \"Select a Unit for Scouting\"");
        Assert.Equal(oilBefore + oil, UserData.oil.curResourceCount);
        Assert.Equal(currencyBefore + currency, UserData.currency.curResourceCount);
        // the tank is back, and each find is an item or a tank
        UserData.TankSaveData back = UserData.tankList[0];
        Assert.Equal("T00000003", back.tankID);
        // Either the experience raised its level or it holds exactly the 36 shown.
        Assert.True(back.level > 1 || back.experience == 36);
        // Each find is either a new item or an extra reserve tank beyond the returned one. For
        // example, two finds made of one item and one tank give 1 + 2 - 1 = 2.
        Assert.Equal(finds, Items - items + UserData.tankList.Count - 1);

        Tap("Rewards/Panel/CloseButton");
        Device.Wait(3f);
        Assert.DoesNotContain("Rewards/Panel", Device.Show());
        // After the restart, the freed slot and the tank in the reserve must both come back from
        // the save.
        StartTests.StartGame();
        Assert.Equal((int)GameData.ScoutingState.AVAILABLE, UserData.scoutingList[0].state);
        Assert.Equal("T00000003", UserData.tankList[0].tankID);
    }

    [Fact]
    public void AWreckIsRescuedForCurrency()
    {
        string screen = Wrecked();
        ScoutingUnitHandler scout = Scout();
        Sees(screen, Slot1 + "Details/DeployButton  [button]  \"Rescue\"", Slot1 + "Details/Description  \"Too Injured! \"",
            Slot1 + "Details/Durability  \"<color=red>0</color>/128\"");
        // The last journal line is the request to be rescued.
        Assert.Equal("I'm too badly damaged to go on. Please send someone to bring me back!<color=red> INJURED </color>", Journal(screen).Last());
        // The cost is the hours until the tank broke down, times 100, truncated to an int. For
        // example, 150 minutes is 2.5 hours, which gives 250.
        int cost = (int)(TimeSpan.FromMinutes(scout.minutesToDeath).TotalHours * 100);

        screen = Tap(Slot1 + "Details/DeployButton");
        Sees(screen, Slot1 + "RescueWindow/ConfirmButton  [button]  \"" + cost + "\"");
        screen = Tap(Slot1 + "RescueWindow/ConfirmButton");
        // A new player starts with 1000, so the balance drops by exactly the cost.
        Assert.Equal(1000 - cost, UserData.currency.curResourceCount);
        Sees(screen, Slot1 + "Details/DeployButton  [button, not interactable]  \"Returning\"");
        // A rescue sends the tank home, so the slot goes into the returning state.
        Assert.Equal((int)GameData.ScoutingState.RETURNING, UserData.scoutingList[0].state);
    }

    [Fact]
    public void ARescueCannotBeBoughtWithoutTheCurrency()
    {
        Wrecked();
        // The balance is emptied after the wreck is seen, so the rescue window opens with no
        // currency.
        UserData.currency.curResourceCount = 0;
        string screen = Tap(Slot1 + "Details/DeployButton");
        // The confirm button is not interactable, and its label starts with a nonzero digit, so
        // the price stays positive.
        Assert.Matches("RescueWindow/ConfirmButton  \\[button, not interactable\\]  \"[1-9]", screen);
    }

    [Fact]
    public void AfterARestartTheJournalShowsTheSameEvents()
    {
        Deploy("T00000003");
        // The journal is opened before time passes, so the 15 minutes of events come in while it
        // is shown.
        Tap(Slot1 + "Details/JournalButton");
        Minutes(0, 15);
        string[] before = Journal(Device.Show());
        Assert.True(before.Length > 3);

        StartTests.StartGame();
        // The clock is set back to 15.5, where the last minute loop left it, so the reloaded
        // journal covers the same span.
        Clock(15.5);
        Visit();
        string[] after = Journal(Tap(Slot1 + "Details/JournalButton"));
        // Events rebuilt from the reloaded save must match the ones seen live, line for line.
        Assert.Equal(before, after);
    }

    [Fact]
    public void ARedeployedScoutReportsFromItsFirstMinute()
    {
        Returned();
        Tap(Slot1 + "Details/DeployButton");
        Device.Wait(4f);
        Tap("Rewards/Panel/CloseButton");
        // The new mission is deployed at 40 minutes, after the previous one has been collected.
        Clock(40);
        Tap(Slot1 + "ChooseButton");
        Tap("TankSelection/Cards/Card1", Slot1 + "Details/DeployButton", Slot1 + "DeployWindow/ConfirmButton");
        // Right after deployment only the departure line is listed.
        Assert.Single(Scout().displayList);

        Minutes(40, 43);   // without its minute counter reset, not before minute 31 of the new mission
        // Minutes 41 to 43 add one line each to the departure line, giving four in all.
        Assert.Equal(4, Scout().displayList.Count);
    }
}
