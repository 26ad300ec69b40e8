// Issue 6: the card screens (army, tank details and items, collection, upgrade, recycle), played through the host's
// overworld and device (tap, show) with the game server stand-in in-process. Each test starts a new player (the first
// starter deck: Scout Car, Light Tank, Medium Tank), gives it the cards and items its job needs, and a restart loads
// the save back from the server. Paths are from the canvas.
using System;
using System.Collections.Generic;
using System.Linq;
using ArmorBlitz.Host;
using UnityEngine;
using Xunit;

public class CardTests : GameSession
{
    const string Details = "ArmyScreen/TankDetails/";
    /// <summary>
    /// StartGame has to come first, because the character selection only exists once the game has
    /// started. Confirming Deck1 then leaves the player on the overworld with the first starter
    /// deck, so every test begins from the same three tanks.
    /// </summary>
    public CardTests() : base("cards@localhost")
    {
        StartTests.StartGame();
        Tap("CharacterSelection/Deck1/Selected/ConfirmButton");
    }

    // taps in order, then what the screen shows
    static string Tap(params string[] paths)
    {
        // Each path gets "Canvas/" in front, so callers write paths from the canvas. The taps run
        // back to back with no game time between them, and the screen is read only after the last
        // one.
        foreach (string path in paths)
            Device.Tap("Canvas/" + path);
        return Device.Show();
    }

    // the same, once the cards are dealt (one a frame)
    static string Deal(params string[] paths) { Tap(paths); Device.Wait(1f); return Device.Show(); }

    // a screen of the overworld's menu, its doors open again
    static string Open(string menuButton) { Tap("Overworld/Menu/" + menuButton); Device.Wait(3f); return Device.Show(); }

    /// <summary>
    /// The checks are substring checks, in any order. A text can therefore stop partway through a
    /// label, for example at "Not enough currency" or at an opening quote with no closing one.
    /// </summary>
    static void Sees(string screen, params string[] texts) { foreach (string text in texts) Assert.Contains(text, screen); }

    /// <summary>
    /// Each tank is made at level 1 and appended straight to the in-memory reserve list, not
    /// through any screen. A screen opened afterwards reads the list as it stands.
    /// </summary>
    static void Reserves(params string[] tankIDs) => UserData.tankList.AddRange(tankIDs.Select(id => UserData.create_new_tank(id, 1)));
    /// <summary>
    /// Each ID becomes a separate item, so the same ID given twice gives two items of that kind in
    /// the inventory.
    /// </summary>
    static void Items(params string[] itemIDs) { foreach (string id in itemIDs) UserData.add_item(UserData.create_new_item(id)); }
    /// <summary>
    /// Deck(0) is the first general's first equipped tank. The upgrade and item tests read levels
    /// and slots from this list.
    /// </summary>
    static UserData.TankSaveData Deck(int i) => UserData.generals[0].equippedSaveData[i];
    /// <summary>
    /// Both ID helpers keep list order, so Assert.Equal checks the order of the deck and the
    /// reserve as well as their contents.
    /// </summary>
    static string[] DeckIDs() => UserData.generals[0].equippedSaveData.ConvertAll(t => t.tankID).ToArray();
    static string[] ReserveIDs() => UserData.tankList.ConvertAll(t => t.tankID).ToArray();

    [Fact]
    public void The_collection_pages_from_the_deck_to_the_reserve_and_back()
    {
        // Seventeen light tanks plus the three-tank deck. The deck fills page 1 (Card1 to Card3),
        // the first 15 reserves fill page 2, and the last 2 fill page 3, which gives "Page x/3".
        Reserves(Enumerable.Repeat("T00000002", 17).ToArray());
        string screen = Open("CollectionButton");
        Sees(screen, "CollectionScreen/Page  \"Page 1/3\"", "CollectionScreen/Cards/Card3/Equipped/Label  \"In deck\"");
        Assert.DoesNotContain("Cards/Card4", screen);

        // Deal waits one second of game time after the taps so that all of the page's cards have
        // been dealt before the screen is read.
        screen = Deal("CollectionScreen/NextPage");
        Sees(screen, "CollectionScreen/Page  \"Page 2/3\"", "CollectionScreen/Cards/Card15  [button]");
        Assert.DoesNotContain("Card16", screen);
        Assert.DoesNotContain("In deck", screen);

        screen = Deal("CollectionScreen/NextPage");
        Sees(screen, "CollectionScreen/Page  \"Page 3/3\"", "CollectionScreen/Cards/Card2  [button]");
        Assert.DoesNotContain("Cards/Card3", screen);
        Assert.DoesNotContain("NextPage", screen);

        // Two steps back from page 3 reach page 1, the first page, where no PreviousPage button is
        // shown.
        screen = Deal("CollectionScreen/PreviousPage", "CollectionScreen/PreviousPage");
        Sees(screen, "CollectionScreen/Page  \"Page 1/3\"");
        Assert.DoesNotContain("PreviousPage", screen);

        // flipped on before the fifteen cards of page 2 are all dealt: page 3 has its two cards only
        screen = Deal("CollectionScreen/NextPage", "CollectionScreen/NextPage");
        Sees(screen, "CollectionScreen/Page  \"Page 3/3\"", "CollectionScreen/Cards/Card2  [button]");
        // With no Card3 on page 3, none of the cards still being dealt for page 2 were carried
        // over.
        Assert.DoesNotContain("Cards/Card3", screen);
        // GameErrors.Now leaves out the two known errors from other tests. Any other error the
        // game logged fails the test.
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void A_reserve_tank_goes_into_the_deck_and_one_comes_out_and_both_are_saved()
    {
        // A fourth tank in the deck plus two reserves. The reserve's T00000001 is a second copy of
        // a tank the deck already holds.
        UserData.generals[0].equippedSaveData.Add(UserData.create_new_tank("T00000006", 1));
        Reserves("T00000001", "T00000004");
        Open("ArmyButton");
        // a deck of four keeps its tanks; a tank already in the deck is not added twice
        Sees(Tap("ArmyScreen/Deck/Card2"), "ArmyScreen/CardPopup/RemoveButton  [button, not interactable]");
        // Deck Card5 is the empty slot after the four tanks, and tapping it opens the reserve
        // list.
        Sees(Deal("ArmyScreen/CardPopup/CloseButton", "ArmyScreen/Deck/Card5"), "ArmyScreen/ReserveList/Card1/Duplicate  \"Already in the deck\"");
        Sees(Tap("ArmyScreen/ReserveList/Card1"), "ArmyScreen/DuplicatePopup/Message");

        // Reserve Card2 is the heavy tank, which lands in Card5. Removing deck Card2 then moves
        // the medium tank up into that place.
        Sees(Deal("ArmyScreen/DuplicatePopup/OkButton", "ArmyScreen/ReserveList/Card2"), "ArmyScreen/Deck/Card5/Info/Name  \"Heavy Tank\"");
        Sees(Deal("ArmyScreen/Deck/Card2", "ArmyScreen/CardPopup/RemoveButton"), "ArmyScreen/Deck/Card2/Info/Name  \"Medium Tank\"");

        StartTests.StartGame();
        // Trace: T1, T2, T3 plus T6 and then T4, less the removed T2, gives T1, T3, T6, T4. The
        // removed T2 is appended to the reserve after the duplicate T1 that stayed there.
        Assert.Equal(new[] { "T00000001", "T00000003", "T00000006", "T00000004" }, DeckIDs());
        Assert.Equal(new[] { "T00000001", "T00000002" }, ReserveIDs());
    }

    [Fact]
    public void The_army_shows_the_view_last_opened_and_an_empty_deck_its_add_card()
    {
        // Seventeen reserves at 15 a page make the reserve list "Page 2/2", with two cards on its
        // second page.
        Reserves(Enumerable.Repeat("T00000002", 17).ToArray());
        Open("ArmyButton");
        // the reserve list's page 1 left before its fifteen cards are all dealt: page 2 has its two cards only
        string screen = Deal("ArmyScreen/ReservesButton", "ArmyScreen/NextPage");
        Sees(screen, "ArmyScreen/Page  \"Page 2/2\"", "ArmyScreen/ReserveList/Card2  [button]");
        Assert.DoesNotContain("ReserveList/Card3", screen);

        // The deck is emptied directly in UserData. Going back to the deck view must then show the
        // add card in the first slot.
        UserData.generals[0].equippedSaveData.Clear();
        Sees(Deal("ArmyScreen/BackButton"), "ArmyScreen/Deck/Card1/Add  \"Add a tank\"");
        Assert.Empty(GameErrors.Now);
    }

    // the border battle, units deployed by themselves, with its drop table replaced for it; the result screen
    static string BattleWithDrops(Func<List<CombatDrop.DropTableElement>, List<CombatDrop.DropTableElement>> drops)
    {
        // The border battle's drop table is swapped in place and put back in finally. Because the
        // game data is static, the swap would otherwise last into later tests, even when the wait
        // or the callback throws.
        CombatDrop dropData = BattleContent.Combats[0].dropData;
        List<CombatDrop.DropTableElement> table = dropData.dropList;
        dropData.dropList = drops(table);
        (AutomaticBattleRunner.runAutomaticBattle, PlayerLogic.autoDeplayUnit) = (true, true);
        try
        {
            Device.Tap("Canvas/Overworld/Tiles/zone1_border");
            Device.Tap("Canvas/CombatPrep/StartButton");
            // 120 seconds of game time lets the automatic battle reach its result screen.
            Device.Wait(120f);
            return Device.Show();
        }
        finally
        {
            dropData.dropList = table;
            (AutomaticBattleRunner.runAutomaticBattle, PlayerLogic.autoDeplayUnit) = (false, false);
        }
    }

    [Fact]
    public void A_unit_won_in_battle_past_the_reserves_limit_goes_to_the_mail()
    {
        // a full reserve and one more: a scout back from its mission comes back to the reserve however full
        Reserves(Enumerable.Repeat("T00000001", UserData.maxCardLimit + 1).ToArray());
        // GetRange(0, 1) keeps only the first entry of the original table.
        Sees(BattleWithDrops(table => table.GetRange(0, 1)),      // the border battle's unit drops only
            "CombatScreen/Result/Victory", "CombatScreen/Result/NewUnit/Name", "PopupSingle/Message  \"Due to your reserve size");
        // The count stays at the limit plus one, so the tank won in battle did not join the
        // reserve.
        Assert.Equal(UserData.maxCardLimit + 1, UserData.tankList.Count);
        // The won tank goes to the mailbox instead, as a mail with this title.
        Assert.Contains(UserData.mailBoxData, mail => mail.msgTitle == "Tank Collection Overflow");
    }

    [Fact]
    public void A_drop_that_cannot_be_given_still_lets_the_player_leave()
    {
        // The table is replaced by a single entry with chance 100 that names the ID 999999. Only
        // the exit button on the result screen is checked, so the player must still be able to
        // leave.
        Sees(BattleWithDrops(table => new List<CombatDrop.DropTableElement> { new CombatDrop.DropTableElement { listOfDrops = new List<string> { "999999" }, dropChance = 100f } }),
            "CombatScreen/Result/ExitButton  [button]");
    }

    [Fact]
    public void A_locked_tank_is_saved_locked_and_cannot_be_sold()
    {
        // The single reserve is the heavy tank (T00000004), which becomes reserve Card1.
        Reserves("T00000004");
        Open("ArmyButton");
        Sees(Deal("ArmyScreen/ReservesButton", "ArmyScreen/ReserveList/Card1"), Details + "Name  \"Heavy Tank\"");
        Sees(Deal(Details + "LockButton", Details + "CloseButton"), "ArmyScreen/ReserveList/Card1/Info/Lock/Label  \"Locked\"");

        // The restart reloads the save, so the lock has to come back from the server. The recycler
        // then shows that card as not interactable.
        StartTests.StartGame();
        Assert.True(UserData.tankList[0].locked);
        Sees(Open("RecycleButton"), "RecycleScreen/Cards/Card1  [button, not interactable]");
    }

    [Fact]
    public void Tank_details_equip_unequip_and_replace_items()
    {
        // Two identical offensive items (100001) and one defensive item (200001), so one copy is
        // left over after an equip.
        Items("100001", "100001", "200001");
        Open("ArmyButton");
        // Trace: the first deck tank's base accuracy is 80%, and equipping the offensive item
        // raises it to 85%.
        Sees(Deal("ArmyScreen/Deck/Card1", "ArmyScreen/CardPopup/DetailsButton"), Details + "Stats/Accuracy  \"80%\"");

        Sees(Tap(Details + "ItemSlots/Slot1", Details + "Items/Grid/Item1", Details + "ItemPopup/EquipButton"),
            Details + "Stats/Accuracy  \"85%\"", Details + "ItemSlots/Slot1  [button]  \"+0\"");
        // The slot shows "+0", the item's upgrade count, and one of the two offensive items has
        // left the inventory.
        Assert.Equal("100001", Deck(0).items[0].itemID);
        Assert.Single(UserData.OffensiveItems);

        // another sight on the second slot: one item of a kind per tank
        Sees(Tap(Details + "ItemSlots/Slot2", Details + "Items/Grid/Item1", Details + "ItemPopup/EquipButton"), Details + "DuplicateItemWarning/Message");
        // The second slot keeps "000000", the ID this code uses for an empty slot (unequipping
        // writes it back below).
        Assert.Equal("000000", Deck(0).items[1].itemID);

        Sees(Tap(Details + "DuplicateItemWarning/OkButton", Details + "ItemSlots/Slot1", Details + "EquipPopup/UnequipButton"),
            Details + "Stats/Accuracy  \"80%\"");
        Assert.Equal("000000", Deck(0).items[0].itemID);
        // The unequipped item returns to the inventory, so there are two offensive items again.
        Assert.Equal(2, UserData.OffensiveItems.Count);

        Deal(Details + "ItemSlots/Slot1", Details + "Items/Grid/Item1", Details + "ItemPopup/EquipButton");
        // Replacing the offensive item with the defensive one swaps the stats: evasion 8%, with
        // accuracy back at its base 80%. The offensive item returns to the inventory and the
        // defensive list empties.
        Sees(Tap(Details + "ItemSlots/Slot1", Details + "Items/DefensiveTab", Details + "Items/Grid/Item1", Details + "ItemPopup/ReplaceButton"),
            Details + "Stats/Evasion  \"8%\"", Details + "Stats/Accuracy  \"80%\"");
        Assert.Equal("200001", Deck(0).items[0].itemID);
        Assert.Equal(2, UserData.OffensiveItems.Count);
        Assert.Empty(UserData.DefensiveItems);
    }

    [Fact]
    public void Fodder_cards_upgrade_a_reserve_tank_for_currency_and_the_upgrade_is_saved()
    {
        Reserves("T00000001", "T00000002", "T00000005");   // the tank destroyer is fed the two before it
        Open("CollectionButton");
        // Page 1 of the collection is the deck, so page 2's Card3 is the third reserve, T00000005.
        Deal("CollectionScreen/NextPage");
        Deal("CollectionScreen/Cards/Card3", "CollectionScreen/CardPopup/UpgradeButton");
        Device.Wait(2f);
        // Two fodder cards together cost 60 currency.
        Sees(Tap("UpgradeScreen/Cards/Card1", "UpgradeScreen/Cards/Card2"), "UpgradeScreen/Cost  \"-60\"", "UpgradeScreen/Gain  \"Gain +228 XP\"");

        Tap("UpgradeScreen/UpgradeButton");
        Device.Wait(6f);
        Sees(Tap("UpgradeScreen/UpgradeAnimation/ContinueButton"), "UpgradeScreen/MainCard/Info/Name  \"Tank Destroyer\"",
            "UpgradeScreen/MainCard/Info/Level  \"Lv. 2\"", "UpgradeScreen/Experience  \"51/");
        // Trace: the new player's 1000 currency minus the cost of 60 leaves 940.
        Assert.Equal(940, UserData.currency.curResourceCount);

        StartTests.StartGame();
        // Both fodder tanks are used up by the upgrade. After the restart the reserve holds only
        // the upgraded tank, at level 2 with 51 experience.
        Assert.Equal(new[] { "T00000005" }, ReserveIDs());
        Assert.Equal((2, 51), (UserData.tankList[0].level, UserData.tankList[0].experience));
        Assert.Equal(940, UserData.currency.curResourceCount);
    }

    [Fact]
    public void The_fodder_pages_show_each_other_reserve_tank_once()
    {
        // the tank upgraded is the first of 17: page 1 holds the next 15 (a heavy tank, cost 6, last), page 2 the light tank
        Reserves(Enumerable.Repeat("T00000001", 15).Append("T00000004").Append("T00000002").ToArray());
        Open("CollectionButton");
        Deal("CollectionScreen/NextPage");
        // Page 2's Card1 is the first reserve, the tank being upgraded. Its fodder pages list the
        // other 16 tanks.
        Deal("CollectionScreen/Cards/Card1", "CollectionScreen/CardPopup/UpgradeButton");
        Device.Wait(2f);
        string screen = Deal("UpgradeScreen/NextPage");
        // A cost of "3" marks the light tank as the only card on page 2. The absence of Card2
        // shows that no tank from page 1 is repeated.
        Sees(screen, "UpgradeScreen/Page  \"Page 2/2\"", "UpgradeScreen/Cards/Card1/Cost  \"3\"");
        Assert.DoesNotContain("Cards/Card2", screen);

        // back and on again before page 1's fifteen cards are all dealt
        screen = Deal("UpgradeScreen/PreviousPage", "UpgradeScreen/NextPage");
        Sees(screen, "UpgradeScreen/Cards/Card1/Cost  \"3\"");
        Assert.DoesNotContain("Cards/Card2", screen);
    }

    [Fact]
    public void The_upgraded_tanks_portrait_shakes_in_place_as_the_fodder_lands()
    {
        // Eleven scouts: the upgrade is opened on the first one, and the other ten become fodder.
        Reserves(Enumerable.Repeat("T00000001", 11).ToArray());
        Open("CollectionButton");
        Deal("CollectionScreen/NextPage", "CollectionScreen/Cards/Card1", "CollectionScreen/CardPopup/UpgradeButton");
        Device.Wait(2f);
        Tap(Enumerable.Range(1, 10).Select(i => "UpgradeScreen/Cards/Card" + i).ToArray());
        // Setting the portrait's position here gives a resting point to measure the shake from.
        Transform portrait = Device.Find("Canvas/UpgradeScreen").GetComponent<UpgradeScreen>().upgradeAnim.centerPiece.transform;
        Vector3 rest = portrait.position = new Vector3(2f, 1f, 0f);   // off the world's origin, as on a phone's screen

        Device.Tap("Canvas/UpgradeScreen/UpgradeButton");
        float farthest = 0f;
        // Running one frame at a time samples every position the shake passes through, not just
        // where it ends up.
        for (int frame = 0; frame < 200; frame++)
        {
            Engine.RunFrame();
            farthest = Mathf.Max(farthest, Vector3.Distance(portrait.position, rest));
        }
        Assert.InRange(farthest, 0f, 0.15f);                    // the shake's magnitude is 0.1
        Assert.Equal(rest, portrait.position);                  // ten cards land close together: their shakes overlap
    }

    [Fact]
    public void A_pop_on_a_pop_and_a_popper_switched_off_leave_the_card_at_its_scale()
    {
        // A bare card with only the popper on it. A second pop started during the first, and then
        // switching the popper off partway through, must still leave the card at Vector3.one.
        GameObject card = new GameObject("Card");
        ObjectScalePopper popper = card.AddComponent<ObjectScalePopper>();
        popper.start_pop();
        Engine.RunSeconds(0.1f);
        popper.start_pop();
        Engine.RunSeconds(0.1f);
        popper.enabled = false;
        Engine.RunSeconds(1f);
        Assert.Equal(Vector3.one, card.transform.localScale);
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void An_upgrade_costing_more_than_the_player_has_shows_the_notice_and_changes_nothing()
    {
        // Twenty currency is less than the upgrade's cost.
        UserData.currency.curResourceCount = 20;
        Reserves("T00000001");
        Open("CollectionButton");
        // Collection page 1 is the deck, so the tank upgraded here is Deck(0), and the reserve
        // scout is offered as fodder.
        Deal("CollectionScreen/Cards/Card1", "CollectionScreen/CardPopup/UpgradeButton");
        Device.Wait(2f);
        Sees(Tap("UpgradeScreen/Cards/Card1", "UpgradeScreen/UpgradeButton"), "UpgradeScreen/NotEnoughCurrency/Message  \"Not enough currency");
        // Currency, the reserve and the deck tank's level 1 are all unchanged.
        Assert.Equal(20, UserData.currency.curResourceCount);
        Assert.Single(UserData.tankList);
        Assert.Equal(1, Deck(0).level);
    }

    [Fact]
    public void Fodder_selection_stops_at_ten_cards()
    {
        // Eleven possible fodder cards, one more than the upper limit on selection, so the
        // eleventh tap is refused.
        Reserves(Enumerable.Repeat("T00000001", 11).ToArray());
        Open("CollectionButton");
        Deal("CollectionScreen/Cards/Card1", "CollectionScreen/CardPopup/UpgradeButton");
        Device.Wait(2f);
        string screen = Tap(Enumerable.Range(1, 11).Select(i => "UpgradeScreen/Cards/Card" + i).ToArray());
        // Ten cards selected cost 300, and Card11 stays unselected.
        Sees(screen, "UpgradeScreen/Cards/Card10/Selected", "UpgradeScreen/Cost  \"-300\"");
        Assert.DoesNotContain("Card11/Selected", screen);
    }

    [Fact]
    public void The_recycler_sells_units_for_currency_and_blueprints_and_items_for_currency()
    {
        // A level 1 heavy tank and a level 2 scout are sold together.
        Reserves("T00000004");
        UserData.tankList.Add(UserData.create_new_tank("T00000001", 2));
        Items("300001");
        Open("RecycleButton");
        Sees(Tap("RecycleScreen/Cards/Card1", "RecycleScreen/Cards/Card2"), "RecycleScreen/SaleCurrency  \"650\"", "RecycleScreen/SaleBlueprints  \"3 - 7\"");
        Tap("RecycleScreen/SellButton", "RecycleScreen/ConfirmSale/ConfirmButton");
        Assert.Empty(UserData.tankList);
        // Trace: 1000 plus the sale's 650 gives 1650.
        Assert.Equal(1650, UserData.currency.curResourceCount);
        Assert.InRange(UserData.blueprint.curResourceCount, 3, 6);

        Sees(Tap("RecycleScreen/ItemsButton"), "RecycleScreen/ItemCount  \"Items: 1/100\"");
        // Selling the one mobility item (300001) adds 50, so 1650 becomes 1700.
        Tap("RecycleScreen/Cards/Item1", "RecycleScreen/SellButton", "RecycleScreen/ConfirmSale/ConfirmButton");
        Assert.Empty(UserData.MobilityItems);
        Assert.Equal(1700, UserData.currency.curResourceCount);
        StartTests.StartGame();                                 // a restart loads the sale back from the server
        Assert.Equal(1700, UserData.currency.curResourceCount);
    }

    [Fact]
    public void Destroyed_tanks_are_repaired_one_or_all_for_metal_and_currency()
    {
        // A finish time ten minutes after the game's current UTC time, so the screen shows
        // "00:09:" while a little under ten minutes are left.
        CustomTimer.CustomTimeStruct tenMinutes = CustomTimer.convert_to_my_structure(CustomTimeManager.CurInstance.GetUTCTime().AddMinutes(10));
        // Indexes 1 and 2 are the second and third deck tanks, shown on the army screen as Card2
        // and Card3.
        for (int i = 1; i < 3; i++)
        {
            UserData.TankSaveData tank = Deck(i);
            (tank.level, tank.tankDestroyed, tank.repairFinishedTime) = (30, true, tenMinutes);
            // The changed tank is stored back into the list, so the change reaches the list
            // whether TankSaveData is copied or shared.
            UserData.generals[0].equippedSaveData[i] = tank;
        }
        Sees(Open("ArmyButton"), "ArmyScreen/Deck/Card2/Repair/RepairTime  \"00:09:", "ArmyScreen/Deck/Card3/Repair/RepairTime");

        // Repairing a single tank now clears its repair state and costs some metal and currency.
        Assert.DoesNotContain("Deck/Card2/Repair", Tap("ArmyScreen/Deck/Card2", "ArmyScreen/CardPopup/RepairButton"));
        Assert.False(Deck(1).tankDestroyed);
        int metal = UserData.metal.curResourceCount, currency = UserData.currency.curResourceCount;
        // The ranges allow for a cost that is not fixed: something below the starting 500 metal
        // and 1000 currency.
        Assert.InRange(metal, 480, 499);
        Assert.InRange(currency, 960, 999);

        // Repair all asks for confirmation first, and the remaining tank is repaired only after
        // the confirm tap.
        Sees(Tap("ArmyScreen/RepairAllButton"), "ArmyScreen/RepairConfirm/ConfirmButton  [button]");
        Assert.DoesNotContain("Deck/Card3/Repair", Deal("ArmyScreen/RepairConfirm/ConfirmButton"));
        Assert.False(Deck(2).tankDestroyed);
        Assert.InRange(UserData.metal.curResourceCount, metal - 40, metal - 1);
        Assert.InRange(UserData.currency.curResourceCount, currency - 80, currency - 1);
    }

    [Fact]
    public void Expanding_the_reserve_costs_cores_until_there_are_too_few()
    {
        Open("ArmyButton");
        // Each confirmed expansion adds 5 slots and costs cores: 50 becomes 55, then 60, which
        // leaves no cores.
        Sees(Tap("ArmyScreen/ExpandButton", "PopupSingle/ConfirmButton"), "ArmyScreen/Reserves  \"Reserves: 0/55\"");
        Sees(Tap("ArmyScreen/ExpandButton", "PopupSingle/ConfirmButton"), "ArmyScreen/Reserves  \"Reserves: 0/60\"");
        Assert.Equal(0, UserData.cores.curResourceCount);

        // With no cores left, the popup still states the cost, but confirming changes nothing.
        Sees(Tap("ArmyScreen/ExpandButton"), "PopupSingle/Message  \"Expanding Reserves by 5 slots costs");
        Tap("PopupSingle/ConfirmButton");
        Assert.Equal(60, UserData.maxCardLimit);

        StartTests.StartGame();
        Assert.Equal((60, 0), (UserData.maxCardLimit, UserData.cores.curResourceCount));
    }

    // seeds Random so that the emblem upgrade's next roll (Random.Range(1, 100)) is one the test wants
    static void NextRoll(Func<int, bool> wanted)
    {
        // Seeds are tried from 0 upward until the first Range(1, 100) roll satisfies wanted.
        // Setting the same seed again then makes the game's next draw that very roll.
        int seed = 0;
        for (; ; seed++) { UnityEngine.Random.InitState(seed); if (wanted(UnityEngine.Random.Range(1, 100))) break; }
        UnityEngine.Random.InitState(seed);
    }

    [Fact]
    public void An_emblem_upgrade_can_fail_raising_the_odds_then_succeed()
    {
        Items("200001");
        Open("ArmyButton");
        Deal("ArmyScreen/Deck/Card1", "ArmyScreen/CardPopup/DetailsButton", Details + "Items/DefensiveTab");
        // The emblem at upgrade count 0 shows a 90% chance and a cost of 24.
        Sees(Tap(Details + "Items/Grid/Item1", Details + "ItemPopup/UpgradeButton"), Details + "EmblemUpgrade/Chance  \"90%\"",
            Details + "EmblemUpgrade/Cost  \"24\"");

        // A roll above 90 fails the 90% chance.
        NextRoll(roll => roll > 90);
        Tap(Details + "EmblemUpgrade/UpgradeButton");
        Device.Wait(5f);
        // Trace of the failure: the upgrade count stays at 0, itemFailStacks becomes 1, and 1000 -
        // 24 = 976 currency. The chance then shows 91%.
        Assert.Equal((0, 1, 976), (UserData.DefensiveItems[0].upgradeCount, UserData.itemFailStacks, UserData.currency.curResourceCount));
        Sees(Device.Show(), Details + "EmblemUpgrade/Chance  \"91%\"");

        // A roll of 91 or less succeeds at the raised chance.
        NextRoll(roll => roll <= 91);
        Tap(Details + "EmblemUpgrade/UpgradeButton");
        Device.Wait(5f);
        // Trace of the success: the count becomes 1, the fail stacks reset to 0, and 976 - 24 =
        // 952. The item gains one attribute, and the next upgrade shows 80%.
        Assert.Equal((1, 0, 952), (UserData.DefensiveItems[0].upgradeCount, UserData.itemFailStacks, UserData.currency.curResourceCount));
        Assert.Single(UserData.DefensiveItems[0].itemAttributes);
        Sees(Device.Show(), Details + "ItemPopup/Upgrades  \"+1\"", Details + "EmblemUpgrade/Chance  \"80%\"");

        StartTests.StartGame();
        Assert.Equal(1, UserData.DefensiveItems[0].upgradeCount);
    }
}
