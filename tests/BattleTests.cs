// Issue 8: battles, from a map tile to the result screen, through the host's overworld scene (its map tiles, battle
// prep and combat screen: host/BattleScreens.cs, host/BattleContent.cs) with the game server stand-in started in-process,
// played through the host's device (tap, drag, wait); then the rules the battles rest on.
using System;
using ArmorBlitz.Host;
using UnityEngine;
using Xunit;

public class BattleTests : GameSession
{
    const string Hud = "Canvas/CombatScreen/HUD/";
    const string Result = "Canvas/CombatScreen/Result/";
    /// <summary>
    /// These switches are static and outlive a test, so each test starts with manual deploy, a
    /// tapped start and x1 speed.
    /// </summary>
    public BattleTests() : base("commander@localhost")
    {
        PlayerLogic.autoDeplayUnit = false;
        AutomaticBattleRunner.runAutomaticBattle = false;
        AutoCombatToggleButton.battleSpeed = 1;
    }

    public override void Dispose()
    {
        // They are set back after the test too, with the time scale, which the speed and pause
        // buttons leave at 2 or 0.
        base.Dispose();
        PlayerLogic.autoDeplayUnit = false;
        AutomaticBattleRunner.runAutomaticBattle = false;
        AutoCombatToggleButton.battleSpeed = 1;
        Time.timeScale = 1f;
    }

    // the game from its first scene: a new player picks the first starter deck (Scout Car 2, Light Tank 3,
    // Medium Tank 4)
    static void NewPlayer()
    {
        StartTests.StartGame();
        StartTests.PickDeck(1);
    }

    // the border tile's battle, its prep window's start (the friend list comes from the server first), and the tap
    // that starts the fighting
    static string StartBattle()
    {
        Device.Tap("Canvas/Overworld/Tiles/zone1_border");
        // Read before the start tap, which closes the prep window.
        string prep = Device.Show();
        Device.Tap("Canvas/CombatPrep/StartButton");
        WaitFor("Canvas/CombatScreen/StartAnimation/PressToStart");
        Device.Wait(2f);
        // An automatic battle starts without this tap.
        if (!AutomaticBattleRunner.runAutomaticBattle)
            Device.Tap("Canvas/CombatScreen/StartAnimation/PressToStart");
        Device.Wait(2f);
        return prep;
    }

    // game time runs on until the element is up (or 20 s of real time have passed)
    static void WaitFor(string path)
    {
        // Real time bounds the wait, and the short sleeps give other threads, such as the
        // in-process server's, time to answer.
        DateTime giveUp = DateTime.UtcNow.AddSeconds(20);
        while (Device.Find(path) == null && DateTime.UtcNow < giveUp)
        {
            Device.Wait(0.1f);
            System.Threading.Thread.Sleep(5);
        }
    }

    static CombatBaseScript Battle => CombatInitializer.combatScript;

    /// <summary>
    /// The screen point of a unit, for dragging cards and strikes onto it.
    /// </summary>
    static Vector3 ScreenPoint(Component unit) => Camera.main.WorldToScreenPoint(unit.transform.position);

    [Fact]
    public void ATileStartsABattleForOilAndADraggedCardDeploysAUnitThatMarchesAndFights()
    {
        NewPlayer();
        string prep = StartBattle();
        Assert.Contains("Canvas/CombatPrep/Battle  \"Border Crossing\"", prep);
        Assert.Contains("Canvas/CombatPrep/EnemyGeneral  \"Novak\"", prep);
        Assert.Contains("Canvas/CombatPrep/OilCost  \"x10\"", prep);
        // The battle's x10 is taken at the start, so a new player's 500 leaves 490.
        Assert.Equal(490, UserData.oil.curResourceCount);
        Assert.Equal("1 Zone_battle_1_1", UserData.combatNameRef);
        Assert.Equal("zone1_border", GameData.curTileID);
        Assert.Equal(2, Battle.Player3List.Count);              // the enemy deployed its two scout cars at once

        string screen = Device.Show();
        Assert.Contains(Hud + "Player/Army  \"3 Reserves Remain\"", screen);
        Assert.Contains(Hud + "Hand/Scout Car/Cost  \"2\"", screen);
        Device.Drag(Hud + "Hand/Scout Car", 640f, 200f);        // onto the player's side of the field
        Device.Wait(1f);
        screen = Device.Show();
        Assert.Contains(Hud + "Player/Army  \"2 Reserves Remain\"", screen);
        Assert.DoesNotContain(Hud + "Hand/Scout Car", screen);
        Assert.True(Battle.p1Logic.ResourceAcc < 5f);          // 5 at the start, less the card's 2, plus 1.1 s of regen
        CharacterBaseBehavior scout = Assert.Single(Battle.Player1List);
        Assert.InRange(scout.transform.position.z, 10f, 22f);   // dropped at z 22, marching towards the enemy at -z

        Device.Wait(20f);                                       // units march and shoot by themselves
        // A scout destroyed in the fight passes too; one still alive must have marched below z 10.
        Assert.True(scout == null || scout.transform.position.z < 10f);
        Assert.Contains(Battle.Player3List, u => u.combatData.hp < u.combatData.maxHp);
        // Only errors that GameErrors does not set aside fail the test.
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void PauseStopsTheBattleTheSpeedAndAutoButtonsAnswerAndLeavingReturnsToTheMap()
    {
        NewPlayer();
        StartBattle();
        Device.Tap(Hud + "AutoButton");                        // auto deploy is not unlocked (autoButtonEnabled)
        Assert.Contains(Hud + "AutoButton/AutoHint2(Clone)  \"is not available yet\"", Device.Show());
        Assert.False(PlayerLogic.autoDeplayUnit);
        Device.Tap(Hud + "SpeedButton");
        Assert.Contains(Hud + "SpeedButton  [button]  \"x2\"", Device.Show());
        Assert.Equal(2f, Time.timeScale);                      // the battle runs at x2 at once

        Device.Tap(Hud + "PauseButton");
        // While paused the battle timer must not move; it is compared after 5 s.
        float timer = CombatBaseScript.battleTimer;
        Device.Wait(5f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(timer, CombatBaseScript.battleTimer);
        Device.Tap(Hud + "PauseMenu/Panel/ResumeButton");
        Device.Wait(5f);
        Assert.DoesNotContain("PauseMenu", Device.Show());
        Assert.Equal(2f, Time.timeScale);                      // resumed at the speed shown
        // The battle timer counts down, so more than 4 s must have gone from it.
        Assert.True(CombatBaseScript.battleTimer < timer - 4f);

        Device.Tap(Hud + "PauseButton");
        Device.Tap(Hud + "PauseMenu/Panel/ExitButton");
        Device.Wait(2f);
        string screen = Device.Show();
        Assert.Contains("Canvas/Overworld/Tiles/zone1_border  [button]  \"Border\"", screen);
        Assert.DoesNotContain("CombatScreen", screen);
        Assert.Equal("Main Camera", Camera.main.name);          // the overworld's camera is back
        Assert.Equal(1f, Time.timeScale);
        // Leaving by the pause menu gives no oil back, so it is still 490.
        Assert.Equal(490, UserData.oil.curResourceCount);
    }

    const string Abilities = "Canvas/CombatPrep/Abilities/";

    // a new player equips the general's strike in the border battle's prep window; the screen its popup showed
    static string EquipTheStrike()
    {
        NewPlayer();
        // Only the prep window opens here; the battle starts later.
        Device.Tap("Canvas/Overworld/Tiles/zone1_border");
        Device.Tap("Canvas/CombatPrep/AbilitiesButton");
        Device.Tap(Abilities + "List/Ability1");
        string popup = Device.Show();
        Device.Tap(Abilities + "AbilityPopup/EquipSlot1");
        return popup;
    }

    [Fact]
    public void TheGeneralsStrikeIsEquippedFromThePrepWindowKeptAndDraggedOntoTheEnemyAndHitsIt()
    {
        Assert.Contains(Abilities + "AbilityPopup/Name  \"Artillery Strike\"", EquipTheStrike());
        string screen = Device.Show();
        Assert.Contains(Abilities + "Slot1  \"Artillery Strike\"", screen);
        Assert.Contains(Abilities + "Slot2  \"Empty\"", screen);

        StartTests.StartGame();                                 // the save came back from the server
        // Slot 1 holds ability 0 and slot 2 is empty (-1).
        Assert.Equal(new[] { 0, -1 }, UserData.generals[0].equippedAbilityRef);
        StartBattle();
        Device.Wait(5f);                                        // the strike's first charge-up; the scouts attack the general
        Assert.Contains(Hud + "Ability1/Charges  \"Charges: 2/2\"", Device.Show());
        AimActivationAbility strike = Battle.p1Logic.generalUnit.generalAbilities[0];
        Assert.Equal(8f, strike.aimCircle.transform.lossyScale.x);  // the aim circle is the blast's size
        float resource = Battle.p1Logic.ResourceAcc;
        Vector3 offField = Camera.main.WorldToScreenPoint(new Vector3(45f, 0f, 0f));
        Device.Drag(Hud + "Ability1", offField.x, offField.y); // let go beside the field: no strike, no cost
        Assert.False(strike.aimCircle.activeSelf);
        // The resource is at least what it was before: nothing was spent, and regen may have added
        // some.
        Assert.True(Battle.p1Logic.ResourceAcc >= resource);
        Assert.Contains(Hud + "Ability1/Charges  \"Charges: 2/2\"", Device.Show());
        CharacterBaseBehavior target = Battle.Player3List[0];
        int hp = target.combatData.hp;
        resource = Battle.p1Logic.ResourceAcc;
        Vector3 at = ScreenPoint(target);
        Device.Drag(Hud + "Ability1", at.x, at.y);
        Device.Wait(0.5f);
        // A target destroyed by the blast passes too.
        Assert.True(target == null || target.combatData.hp < hp);
        // The bound is 3 below, not 4, because the half second of regen counts against the cost.
        Assert.True(Battle.p1Logic.ResourceAcc < resource - 3f); // it costs 4
        Assert.Contains(Hud + "Ability1/Charges  \"Charges: 1/2\"", Device.Show());
    }

    [Fact]
    public void InTheLieutenantsTutorialAStrikeOffItsMarkOrOffTheGroundIsCancelledAndCostsNothing()
    {
        EquipTheStrike();
        StartBattle();
        Device.Wait(5f);
        // This is set after the battle has begun, so the drags below are judged by the tutorial's
        // rules.
        UserData.combatNameRef = "0_Tutorial Battle_1";        // the lieutenant's tutorial battle, its strike shown
        UserData.lieutenantTutorialPlayed = true;
        AimActivationAbility strike = Battle.p1Logic.generalUnit.generalAbilities[0];
        float resource = Battle.p1Logic.ResourceAcc;
        Vector3 wide = Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, 10f));
        Device.Drag(Hud + "Ability1", wide.x, wide.y);          // far from the mark the tutorial asks for
        Assert.True(Battle.p1Logic.ResourceAcc >= resource);
        Vector3 offField = Camera.main.WorldToScreenPoint(new Vector3(45f, 0f, 0f));
        Device.Drag(Hud + "Ability1", offField.x, offField.y);
        Assert.False(strike.aimCircle.activeSelf);
        Assert.True(Battle.p1Logic.ResourceAcc >= resource);
        // Neither cancelled drag used a charge.
        Assert.Contains(Hud + "Ability1/Charges  \"Charges: 2/2\"", Device.Show());
        UserData.lieutenantTutorialPlayed = false;
    }

    [Fact]
    public void AUnitsAbilityIsTappedAndItsBuffEndsInGameTime()
    {
        NewPlayer();
        StartBattle();
        Device.Drag(Hud + "Hand/Medium Tank", 680f, 150f);      // with its Rally, ready 4 s after it lands
        Device.Wait(5f);
        CharacterBaseBehavior tank = System.Linq.Enumerable.First(Battle.Player1List, u => u.unitData.name == "T00000003");
        int damage = tank.combatData.damage;
        Device.Tap("AbilityIndicator(Clone)/Bubble");
        // Integer maths: a damage of 25 gives 37.
        Assert.Equal(damage * 3 / 2, tank.combatData.damage);  // +50% for 6 seconds
        // 8 s outlasts the 6 s buff.
        Device.Wait(8f);
        Assert.Equal(damage, tank.combatData.damage);
    }

    [Fact]
    public void AnAutomaticBattleIsWonItsRewardsShownAndSaved()
    {
        NewPlayer();
        AutomaticBattleRunner.runAutomaticBattle = true;        // starts without a tap
        PlayerLogic.autoDeplayUnit = true;                      // the player's cards go out by themselves
        int currency = UserData.currency.curResourceCount;
        StartBattle();
        // Game time for the automatic battle to end on its own.
        Device.Wait(120f);

        string screen = Device.Show();
        Assert.Contains(Result + "Victory/Label  \"Victory!\"", screen);
        Assert.Contains(Result + "Currency/Amount  \"+32\"", screen);   // CombatData.GetCurrency(enemy general level 1)
        Assert.Contains(Result + "General/Experience/Gain  \"+118\"", screen);
        Assert.Contains(Result + "Units/ResultCard(Clone)/Experience/Gain  \"+118\"", screen);
        Assert.Contains(Result + "ExitButton  [button]  \"Back to the map\"", screen);
        Assert.Equal(currency + 32, UserData.currency.curResourceCount);
        Assert.Equal(1, UserData.tileClearList.Find(t => t.mapID == "zone1_border").clearProgress);
        // Either a unit or an item must have dropped.
        bool dropped = screen.Contains(Result + "NewUnit/Name") || screen.Contains(Result + "NewItem/Name");
        Assert.True(dropped);

        AutomaticBattleRunner.runAutomaticBattle = false;
        Device.Tap(Result + "ExitButton");
        Device.Wait(2f);
        Assert.Contains("Canvas/Overworld/Tiles/zone1_border", Device.Show());

        StartTests.StartGame();                                 // the save came back from the server
        Assert.Equal(118, UserData.generals[0].experience);
        Assert.Equal(currency + 32, UserData.currency.curResourceCount);
        Assert.Equal(1, UserData.tileClearList.Find(t => t.mapID == "zone1_border").clearProgress);
        Device.Tap("Canvas/Overworld/Tiles/zone1_border");
        // A cleared tile offers its next battle.
        Assert.Contains("Canvas/CombatPrep/Battle  \"Border Crossing II\"", Device.Show());
    }

    [Fact]
    public void RunningOutOfTimeLosesTheBattleWithoutRewards()
    {
        NewPlayer();
        int currency = UserData.currency.curResourceCount, defeats = UserData.totalBattleDefeated;
        int experience = UserData.generals[0].experience;
        StartBattle();
        Device.Wait(305f);                                      // CombatBaseScript.battleTimer (300 s): the player's general falls

        string screen = Device.Show();
        Assert.Contains(Result + "Defeat/Label  \"Defeat\"", screen);
        Assert.DoesNotContain("Victory", screen);
        Assert.DoesNotContain(Result + "Currency", screen);
        Assert.Contains(Result + "Units/ResultCard(Clone)/Experience/Gain  \"+1\"", screen);   // 1% of the experience
        Assert.Equal(currency, UserData.currency.curResourceCount);
        // The tile is not cleared, so its progress is still 0.
        Assert.Equal(0, UserData.tileClearList.Find(t => t.mapID == "zone1_border").clearProgress);
        Assert.Equal(defeats + 1, UserData.totalBattleDefeated);
        Assert.Equal(experience + 1, UserData.generals[0].experience);   // the general's 1% as well, as shown
    }

    [Fact]
    public void WithoutEnoughOilTheBattleDoesNotStart()
    {
        NewPlayer();
        // One short of the battle's cost of 10.
        UserData.oil.curResourceCount = 9;
        Device.Tap("Canvas/Overworld/Tiles/zone1_border");
        Device.Tap("Canvas/CombatPrep/StartButton");
        Device.Wait(3f);
        string screen = Device.Show();
        Assert.Contains("Canvas/CombatPrep/NotEnoughOil/Message  \"Not enough oil for this battle.\"", screen);
        Assert.DoesNotContain("CombatScreen", screen);
        // Nothing is taken when the start is refused.
        Assert.Equal(9, UserData.oil.curResourceCount);
    }
}
