// Issue 7: the factory (construction slots, skip, ads, drop rates), the booster packs, the cash shop and the resource well,
// through the host's overworld scene (host/FactoryScreens.cs) with the game server stand-in started in-process, played
// through the host's device. Timers read the game's clock (CustomTimeManager), which the tests move on with its own
// seeding (SetServerTime) instead of waiting.
using System;
using ArmorBlitz.Host;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>
/// Every test starts a new player's session; the base class takes the account and the constructor
/// brings the player to the overworld with the first starter deck.
/// </summary>
public class FactoryTests : GameSession
{
    /// <summary>
    /// Path prefix of the factory screen's elements; Device.Show prints each element as its path,
    /// two spaces, an optional [button] marker and its quoted text, which the assertions match as
    /// substrings.
    /// </summary>
    const string Factory = "Canvas/FactoryScreen/Factory/";

    // a new player (500 oil, 500 metal, 1000 currency, 50 cores) picks the first starter deck and comes to the overworld
    public FactoryTests() : base("builder@localhost")
    {
        // xUnit builds a new instance per test, so the game start and deck pick run before every
        // test.
        StartTests.StartGame();
        StartTests.PickDeck(1);
    }

    // the game's clock moves on by that many hours
    static void Later(double hours)
    {
        // The clock is set to its current time plus the given hours; a tenth of a second of device
        // time then passes before the test reads the screen.
        CustomTimeManager.CurInstance.SetServerTime(CustomTimeManager.CurInstance.GetUTCTime().AddHours(hours));
        Device.Wait(0.1f);
    }

    static string Visit(string menuButton)
    {
        // Taps a button under the overworld menu and waits 3 s before taking the screen's text.
        Device.Tap("Canvas/Overworld/Menu/" + menuButton);
        Device.Wait(3f);
        return Device.Show();
    }

    // a regular build in slot 1
    static string Build()
    {
        // Always slot 1: opens the build options and confirms; the screen is taken straight after,
        // with no wait.
        Visit("FactoryButton");
        Device.Tap(Factory + "Slots/Slot1/BuildButton");
        Device.Tap(Factory + "Options/BuildButton");
        return Device.Show();
    }

    // the game logged no error and no button threw (an earlier test's network threads may still report its stopped server)
    static void NoErrors() =>
        Assert.Empty(GameErrors.Now);

    /// <summary>
    /// Slot 1 on screen is index 0 in UserData.factorySlots; its end time is converted to a
    /// DateTime.
    /// </summary>
    static DateTime SlotEnd() => CustomTimer.convert_to_system_struct(UserData.factorySlots[0].endTime);

    [Fact]
    public void ARegularBuildSpendsResourcesRunsItsTimerAndItsTankGoesToTheReserve()
    {
        string screen = Build();
        Assert.Contains(Factory + "Slots/Slot1/State  \"CONSTRUCTING...\"", screen);
        Assert.Contains(Factory + "Slots/Slot1/Timer  \"00:", screen);
        Assert.DoesNotContain(Factory + "Options", screen);
        // From 500 oil, 500 metal and 1000 currency, the build costs 50 oil, 250 metal and all
        // 1000 currency.
        Assert.Equal((450, 250, 0), (UserData.oil.curResourceCount, UserData.metal.curResourceCount, UserData.currency.curResourceCount));
        string tank = UserData.factorySlots[0].droppedTank;
        // The dropped tank must be in one of the drop tiers' lists.
        Assert.Contains(Content.FactoryDrops.dropList, tier => tier.listOfDrops.Contains(tank));

        // a later visit (a fresh copy of the screen) shows the slot as UserData keeps it
        Device.Tap("Canvas/FactoryScreen/BackButton");
        Device.Wait(3f);
        Assert.Contains(Factory + "Slots/Slot1/State  \"CONSTRUCTING...\"", Visit("FactoryButton"));

        Later(9); // the longest build (tier 3) takes 8 hours
        Assert.Contains(Factory + "Slots/Slot1/CollectButton  [button]  \"Collect\"", Device.Show());
        // The collected tank is appended, so it sits at the old count's index.
        int reserve = UserData.tankList.Count;
        Device.Tap(Factory + "Slots/Slot1/CollectButton");
        Assert.Contains(Factory + "Slots/Slot1/State  \"AVAILABLE\"", Device.Show());
        Assert.Equal(reserve + 1, UserData.tankList.Count);
        Assert.Equal(tank, UserData.tankList[reserve].tankID);
        NoErrors();
    }

    [Fact]
    public void TheDevicesWaitRunsTheBuildsTimer()
    {
        Build();
        // Only device time passes here: the wait is the slot's remaining seconds plus one, with no
        // clock seeding.
        Device.Wait((float)(SlotEnd() - CustomTimeManager.CurInstance.GetUTCTime()).TotalSeconds + 1f);
        Assert.Contains(Factory + "Slots/Slot1/CollectButton  [button]  \"Collect\"", Device.Show());
        NoErrors();
    }

    [Fact]
    public void SkippingABuildSpendsTheCoresItShows()
    {
        string screen = Build();
        // The cost is the text between the Cores element's opening "x and the next quote; if that
        // element is not shown, index 1 throws.
        int cost = int.Parse(screen.Split(Factory + "Slots/Slot1/SkipButton/Cores  \"x")[1].Split('"')[0]);
        // 60 minutes at 0.06 give 3.6 and 480 minutes give 28.8, hence the range 4 to 29.
        Assert.InRange(cost, 4, 29); // 0.06 core a minute: 1 to 8 hours

        Device.Tap(Factory + "Slots/Slot1/SkipButton");
        // The confirmation names the same number that was shown on the skip button.
        Assert.Contains(Factory + "SkipConfirm/Message  \"Spend " + cost, Device.Show());
        Device.Tap(Factory + "SkipConfirm/ConfirmButton");
        screen = Device.Show();
        Assert.Contains(Factory + "Slots/Slot1/State  \"COMPLETED\"", screen);
        Assert.DoesNotContain("SkipConfirm", screen);
        // Exactly the shown cost comes off the 50 starting cores.
        Assert.Equal(50 - cost, UserData.cores.curResourceCount);
        // The skip is also recorded as a CoreSpendEvent with a construction_skip_event property.
        Assert.Contains(mixpanel.Mixpanel.Events, e => e.name == "CoreSpendEvent" && e.properties["construction_skip_event"] != null);
        NoErrors();
    }

    [Fact]
    public void UnlockingASlotSpendsCoresAndOffersTheNext()
    {
        Visit("FactoryButton");
        Device.Tap(Factory + "Slots/Slot2/UnlockButton");
        string screen = Device.Show();
        // After unlocking, slot 2 can build and only slot 3 offers an unlock; slot 4 offers none.
        Assert.Contains(Factory + "Slots/Slot2/BuildButton  [button]  \"Build\"", screen);
        Assert.Contains(Factory + "Slots/Slot3/UnlockButton  [button]  \"Unlock\"", screen);
        Assert.DoesNotContain(Factory + "Slots/Slot4/UnlockButton", screen);
        Assert.Equal(50 - FactoryScreens.SlotUnlockCost, UserData.cores.curResourceCount);
        // The unlocked slot is NOTUSED in UserData.
        Assert.Equal(ConstructionSlot.SlotState.NOTUSED, UserData.factorySlots[1].slotState);
        NoErrors();
    }

    [Fact]
    public void TheDropRatesShowEachTiersChanceAndUnits()
    {
        Visit("FactoryButton");
        Device.Tap(Factory + "Slots/Slot1/BuildButton");
        Device.Tap(Factory + "Options/DropRatesButton");
        string screen = Device.Show();
        // 70% and 5% each have to appear somewhere on the screen, with a named unit in a row.
        Assert.Contains("70% Drop Rate", screen);
        Assert.Contains(Factory + "DropRates/Rows/DropRow(Clone)/Name  \"Pip, Scout Car\"", screen);
        Assert.Contains("5% Drop Rate", screen);
        Assert.Contains("\"Bruno, Heavy Tank\"", screen);
        Device.Tap(Factory + "DropRates/CloseButton");
        // The close takes effect within a second of device time.
        Device.Wait(1f);
        Assert.DoesNotContain("DropRates/", Device.Show());
        NoErrors();
    }

    [Fact]
    public void AFinishedAdTakesAnHourOffAndOneNotFinishedGrantsNothing()
    {
        Build();
        DateTime end = SlotEnd();

        // the ad stand-in's default: the ad did not finish
        Device.Tap(Factory + "Slots/Slot1/AdButton");
        Device.Tap(Factory + "AdPopup/WatchButton");
        // Without a finished ad the end time is unchanged, and the popup still closes.
        Assert.Equal(end, SlotEnd());
        Assert.DoesNotContain("AdPopup", Device.Show());

        Advertisement.SetOutcomeForTest(ShowResult.Finished);
        Device.Tap(Factory + "Slots/Slot1/AdButton");
        Device.Tap(Factory + "AdPopup/WatchButton");
        // A finished ad moves the end earlier by GameData.AD_TIME_DECREASE hours and pushes the
        // ad's next availability past the current time.
        Assert.Equal(end - TimeSpan.FromHours(GameData.AD_TIME_DECREASE), SlotEnd());
        Assert.True(CustomTimer.convert_to_system_struct(UserData.factorySlots[0].adAvailableTime) > CustomTimeManager.CurInstance.GetUTCTime());
        NoErrors();
    }

    [Fact]
    public void ABoosterPackSpendsCoresAndRevealsItsCards()
    {
        // No Visit wait here: the pack purchase follows the menu tap at once.
        Device.Tap("Canvas/Overworld/Menu/BoosterButton");
        int reserve = UserData.tankList.Count;
        Device.Tap("Canvas/Overworld/BoosterPacks/Triple/BuyButton");
        // A triple pack costs 12 of the 50 cores and adds 3 tanks to the reserve before the
        // reveal.
        Assert.Equal(50 - 12, UserData.cores.curResourceCount);
        Assert.Equal(reserve + 3, UserData.tankList.Count);

        Device.Wait(2f); // one card after another
        string screen = Device.Show();
        // Each of the three cards shows level 1.
        for (int card = 1; card <= 3; card++)
            Assert.Contains("Canvas/Overworld/BoosterReveal/Cards/Card" + card + "/SmallCard/Level  \"Lv. 1\"", screen);
        Assert.Contains("Canvas/Overworld/BoosterReveal/DoneButton  [button]  \"Done\"", screen);
        Device.Tap("Canvas/Overworld/BoosterReveal/DoneButton");
        Assert.DoesNotContain("BoosterReveal", Device.Show());
        NoErrors();
    }

    [Fact]
    public void TheCashShopRefusesAnUnpaidPurchase()
    {
        string screen = Visit("ShopButton");
        Assert.Contains("Canvas/ShopScreen/Products/Product2/BuyButton  [button]  \"$4.99\"", screen);
        // No paid outcome is set in this test, so the purchase is refused and the cores stay at
        // 50.
        Device.Tap("Canvas/ShopScreen/Products/Product1/BuyButton");
        Assert.Contains("Canvas/PopupSingle/Message  \"The purchase was not completed. Nothing was charged.\"", Device.Show());
        Assert.Equal(50, UserData.cores.curResourceCount);
        NoErrors();
    }

    [Fact]
    public void AFullResourceWellGivesItsOilAndFillsAgain()
    {
        const string well = "Canvas/Overworld/Tiles/OilField/Well";
        Device.Tap(well); // just started: nothing in it
        Assert.Equal(500, UserData.oil.curResourceCount);

        // 8 hours fill the well; its timer is hidden while it is full.
        Later(8);
        Assert.DoesNotContain(well + "/Timer", Device.Show());
        Device.Tap(well);
        string screen = Device.Show();
        // 300 oil from the full well brings 500 to 800, and the timer restarts just under 8 hours.
        Assert.Contains(well + "/Collected  \"300\"", screen);
        Assert.Contains(well + "/Timer  \"07:59:", screen);
        Assert.Equal(800, UserData.oil.curResourceCount);
        // Exactly one notification is scheduled, on the RESOURCE channel, 7.9 to 8 hours ahead,
        // when the well is full again.
        PushNotifications.Scheduled full = Assert.Single(PushNotifications.All);
        Assert.Equal("RESOURCE", full.channel);
        Assert.InRange((full.time - CustomTimeManager.CurInstance.GetUTCTime()).TotalHours, 7.9, 8.0);

        Device.Wait(5f);  // the collected number rises and fades out
        Later(8);
        Device.Tap(well);
        Assert.Contains(well + "/Collected  \"300\"", Device.Show());
        // Alpha 1 means the number is fully visible again after the earlier fade.
        Assert.Equal(1f, Device.Find(well + "/Collected").GetComponent<TMPro.TMP_Text>().color.a);   // seen again
        NoErrors();
    }

    // ---- the rules the jobs rest on ----

    [Fact]
    public void ABuildWithoutEnoughResourcesIsRefused()
    {
        // One below the build's currency cost.
        UserData.currency.curResourceCount = GameData.REGBUILD_CURRENCY_COST - 1;
        string screen = Build();
        Assert.Contains(Factory + "Options/NotEnoughResources  \"Not enough resources!\"", screen);
        Assert.Contains(Factory + "Slots/Slot1/State  \"AVAILABLE\"", screen);
        // Oil and metal are untouched by the refused build.
        Assert.Equal((500, 500), (UserData.oil.curResourceCount, UserData.metal.curResourceCount));
    }

    [Fact]
    public void WithoutEnoughCoresNoSlotIsUnlockedAndNoPackBought()
    {
        // 4 cores are below both the single pack's and the slot unlock's price, as both refusals
        // show.
        UserData.cores.curResourceCount = 4;
        int reserve = UserData.tankList.Count;
        Device.Tap("Canvas/Overworld/Menu/BoosterButton");
        Device.Tap("Canvas/Overworld/BoosterPacks/Single/BuyButton");
        Assert.Contains("Canvas/Overworld/BoosterPacks/NotEnoughCores/Message  \"Not enough cores.\"", Device.Show());
        Assert.Equal(reserve, UserData.tankList.Count);

        Visit("FactoryButton");
        Device.Tap(Factory + "Slots/Slot2/UnlockButton");
        Assert.Contains(Factory + "Slots/Slot2/State  \"LOCKED\"", Device.Show());
        Assert.Equal(4, UserData.cores.curResourceCount);
    }

    [Fact]
    public void AFinishedTankWaitsInItsSlotWhileTheReserveIsFull()
    {
        Build();
        Later(9);
        // The reserve limit is set to the current count, so one more tank would go over it.
        UserData.maxCardLimit = UserData.tankList.Count;
        Device.Tap(Factory + "Slots/Slot1/CollectButton");
        string screen = Device.Show();
        Assert.Contains(Factory + "ReserveFull/Message", screen);
        // The refused collection leaves the tank in slot 1, still COMPLETED, and the reserve size
        // unchanged.
        Assert.Contains(Factory + "Slots/Slot1/State  \"COMPLETED\"", screen);
        Assert.Equal(UserData.maxCardLimit, UserData.tankList.Count);
    }

    [Fact]
    public void APaidPurchaseGivesTheProductsCores()
    {
        // Purchases are marked as paid for this test.
        AppStoreBilling.SetPaidForTest(true);
        Visit("ShopButton");
        Device.Tap("Canvas/ShopScreen/Products/Product2/BuyButton");
        Assert.Contains("Purchase complete: 550 cores added.", Device.Show());
        // 50 starting cores plus 550 make 600.
        Assert.Equal(600, UserData.cores.curResourceCount);
    }
}
