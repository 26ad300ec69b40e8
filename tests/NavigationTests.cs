// Issue 5: screen navigation (UIScreenSwapper behind the TransitionDoors) and the popup scale effect
// (TargetScaleModifier.toggle_popup), on a few objects built in code with the engine stand-in running frames.
using System;
using ArmorBlitz.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Checks screen switching behind the transition doors and the popup scale effect by building a
/// small canvas of game objects in code and stepping the engine one frame at a time. The
/// constructor and Dispose reset the engine, the device and the static flags shared by the swapper,
/// the resource display and the user data, because those flags outlive a test instance.
/// BuildOverworldScene wires one swapper, the doors and three screens under a single canvas.
/// RunUntil and RunSwitch then advance frames until the doors reach a state, failing after a set
/// game time. The last test loads the host's overworld scene instead and drives it with taps
/// through Device.
/// </summary>
public class NavigationTests : IDisposable
{
    /// <summary>
    /// Filled only by BuildOverworldScene, so these stay null in the popup test and the host-scene
    /// test, which never call it.
    /// </summary>
    GameObject canvas, overworld, armyTemplate, collectionTemplate, resourceBar;
    SceneObjectSwapperAccScript menu;
    UIScreenSwapper swapper;
    TransitionDoors doors;

    public NavigationTests()
    {
        Engine.Reset();
        // Cleared before each test because a true left over from an earlier test would let the
        // doors open without waiting for the new screen's report.
        UIScreenSwapper.loadingComplete = false;
        UIScreenSwapper.doorOpenReady = false;
    }

    public void Dispose()
    {
        Engine.Reset();
        Device.Reset();
        // Both flags are static and get set during tests: gameStartSignal by the host-scene test
        // and resourceDisplayControl by the resource canvas switch, so Dispose puts them back to
        // false.
        ResourceDisplayController.resourceDisplayControl = false;
        UserData.gameStartSignal = false;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the new object's local transform values instead of adjusting them to
        // hold its world position under the new parent.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject At(GameObject parent, string name, float y)
    {
        GameObject go = Child(parent, name);
        // Sets the world position after parenting, so the markers at 10, 0 and -10 give the doors
        // their start and end heights whatever the parent's position is.
        go.transform.position = new Vector3(0f, y, 0f);
        return go;
    }

    void BuildOverworldScene()
    {
        canvas = new GameObject("Canvas");
        swapper = canvas.AddComponent<UIScreenSwapper>();
        menu = canvas.AddComponent<SceneObjectSwapperAccScript>();
        menu.uiScreenSwapper = swapper;

        GameObject doorsObj = Child(canvas, "TransitionDoors");
        doors = doorsObj.AddComponent<TransitionDoors>();
        doors.acceleration = 1f;
        doors.topStartPos = At(doorsObj, "TopStart", 10f);
        doors.topEndPos = At(doorsObj, "TopEnd", 0f);
        doors.botStartPos = At(doorsObj, "BotStart", -10f);
        doors.botEndPos = At(doorsObj, "BotEnd", 0f);
        doors.topDoor = At(doorsObj, "TopDoor", 10f).AddComponent<Image>();
        doors.botDoor = At(doorsObj, "BotDoor", -10f).AddComponent<Image>();
        doors.gearLeft = Child(doorsObj, "GearLeft").AddComponent<Image>();
        doors.gearRight = Child(doorsObj, "GearRight").AddComponent<Image>();
        // A real AudioSource is attached for the clang so the doors have one to use, and the spark
        // list is empty rather than null.
        doors.clang = doorsObj.AddComponent<AudioSource>();
        doors.sparkEffects = new GameObject[0];
        swapper.transitionDoors = doors;

        overworld = Child(canvas, "Overworld");
        resourceBar = Child(canvas, "ResourceCanvas");
        resourceBar.AddComponent<ResourceDisplayController>();
        // This child becomes resourceBar's child 0, which the tests read to see whether the
        // resource display is shown.
        Child(resourceBar, "Resources");

        armyTemplate = Child(canvas, "ArmyScreen");
        Child(armyTemplate, "BackButton");
        // Templates stay inactive, so LiveScreens never counts a template itself, only the active
        // copies the swapper makes under the canvas with the same name.
        armyTemplate.SetActive(false);
        collectionTemplate = Child(canvas, "CollectionScreen");
        collectionTemplate.SetActive(false);

        swapper.overworldScreen = overworld;
        swapper.armyScreen = armyTemplate;
        swapper.collectionScreen = collectionTemplate;
        // Runs one frame so the scene is set up before the test calls the menu.
        Engine.RunFrame();
    }

    // the live copies of a screen template (active objects of that name under the canvas)
    int LiveScreens(string name)
    {
        int count = 0;
        // Iterating a Transform visits only its direct children, and activeSelf ignores the
        // parents' state, so only active top-level copies count.
        foreach (Transform child in canvas.transform)
            if (child.name == name && child.gameObject.activeSelf) count++;
        return count;
    }

    void RunUntil(Func<bool> condition, float maxSeconds = 10f)
    {
        // Time is counted in engine steps rather than wall time; with a step of 0.02 s the default
        // 10 s allows 500 frames. A condition that is already true returns without running any
        // frame.
        float waited = 0f;
        while (!condition())
        {
            Assert.True(waited < maxSeconds, "timed out");
            Engine.RunFrame();
            waited += Engine.Step;
        }
    }

    // one whole switch: the doors close, then open; the swapper is free again the frame after
    void RunSwitch()
    {
        RunUntil(() => doors.closed);
        RunUntil(() => !doors.closed);
        // The extra frame is the one after the doors open, when the swapper takes a new switch.
        Engine.RunFrame();
    }

    [Fact]
    public void menu_switch_closes_the_doors_swaps_the_screen_and_opens_the_doors()
    {
        BuildOverworldScene();

        menu.switch_to_army_scene();
        // One frame in, the doors are still closing, so the old screen stays up and no copy exists
        // yet.
        Engine.RunFrame();
        // while the doors close the overworld is still up
        Assert.True(overworld.activeSelf);
        Assert.Equal(0, LiveScreens("ArmyScreen"));

        RunUntil(() => doors.closed);
        // The swap shows one frame after the doors report closed: the overworld is off, one army
        // copy is live, the template stays inactive and the resources are shown.
        Engine.RunFrame();
        Assert.False(overworld.activeSelf);
        Assert.Equal(1, LiveScreens("ArmyScreen"));
        Assert.True(UIScreenSwapper.loadingComplete);
        Assert.False(armyTemplate.activeSelf);
        Assert.True(resourceBar.transform.GetChild(0).gameObject.activeSelf);

        RunUntil(() => !doors.closed);
        // Once open, the top door is back within 0.1 of its start height of 10.
        Assert.True(Mathf.Abs(doors.topDoor.transform.position.y - 10f) <= 0.1f);
        Engine.RunFrame();

        // back to the overworld: the army screen is taken down
        menu.switch_to_ov_screen();
        // Going back leaves no live army copy, so the copy is removed or deactivated rather than
        // only hidden behind the overworld.
        RunSwitch();
        Assert.True(overworld.activeSelf);
        Assert.Equal(0, LiveScreens("ArmyScreen"));

        // a second visit builds the screen afresh, once
        menu.switch_to_army_scene();
        // A second visit yields exactly one live copy, not one per visit.
        RunSwitch();
        Assert.Equal(1, LiveScreens("ArmyScreen"));
        Assert.False(overworld.activeSelf);

        // and from one screen to another
        menu.switch_to_collection();
        RunSwitch();
        Assert.Equal(0, LiveScreens("ArmyScreen"));
        Assert.Equal(1, LiveScreens("CollectionScreen"));
    }

    [Fact]
    public void doors_stay_closed_until_the_screen_reports_loading_complete()
    {
        BuildOverworldScene();
        // a screen that loads itself (its loader is switched off here, so it never reports)
        armyTemplate.AddComponent<ArmyEquipWindow>().enabled = false;

        menu.switch_to_army_scene();
        RunUntil(() => doors.closed);
        // Three more seconds of frames pass with the doors still shut and the copy already live.
        Engine.RunSeconds(3f);
        Assert.True(doors.closed);
        Assert.False(UIScreenSwapper.loadingComplete);
        Assert.Equal(1, LiveScreens("ArmyScreen"));

        // Setting the flag by hand does the loader's report, after which the doors open.
        UIScreenSwapper.loadingComplete = true;
        RunUntil(() => !doors.closed);
    }

    [Fact]
    public void resource_canvas_switch_hides_and_shows_the_resource_display()
    {
        BuildOverworldScene();
        GameObject resources = resourceBar.transform.GetChild(0).gameObject;

        // The static call finds the resource bar itself; false hides child 0 and clears
        // resourceDisplayControl, and true shows child 0 again.
        UIScreenSwapper.ResourceCanvasSwitchModify(false);
        Assert.False(resources.activeSelf);
        Assert.False(ResourceDisplayController.resourceDisplayControl);

        UIScreenSwapper.ResourceCanvasSwitchModify(true);
        Assert.True(resources.activeSelf);
    }

    [Fact]
    public void toggle_popup_opens_a_closed_window_and_closes_an_open_one()
    {
        GameObject screen = new GameObject("Screen");
        GameObject window = Child(screen, "Window");
        // The window's open size is 2 and it starts inactive, with one frame run before the
        // component exists.
        window.transform.localScale = new Vector3(2f, 2f, 2f);
        window.SetActive(false);
        Engine.RunFrame();

        // added to an inactive window and used at once
        TargetScaleModifier popup = window.AddComponent<TargetScaleModifier>();
        popup.toggle_popup();
        Assert.True(window.activeSelf);
        Engine.RunFrames(2);
        // Opening activates the window at once, and two frames later it is still below its open
        // size, growing toward it.
        Assert.True(window.transform.localScale.x < 2f);

        Engine.RunSeconds(0.5f);
        Assert.True(window.activeSelf);
        // After half a second the scale is back at 2 within three decimals.
        Assert.Equal(2f, window.transform.localScale.x, 3);

        // closing: stays up while it shrinks, then goes off at its open size
        popup.toggle_popup();
        Engine.RunFrames(2);
        Assert.True(window.activeSelf);
        // Closing keeps the window active while it shrinks below its open size.
        Assert.True(window.transform.localScale.x < 2f);

        Engine.RunSeconds(0.5f);
        Assert.False(window.activeSelf);
        // Once shut, the window is inactive and its scale is restored to 2, so the next opening
        // aims at the same size.
        Assert.Equal(2f, window.transform.localScale.x, 3);

        // and opens again
        popup.toggle_popup();
        Engine.RunSeconds(0.5f);
        Assert.True(window.activeSelf);
        Assert.Equal(2f, window.transform.localScale.x, 3);
    }

    // The host's overworld: a menu button brings its screen up behind the doors, the copy's back button (wired to the
    // switch outside the template) takes it down again, on every visit.
    [Fact]
    public void the_overworld_menu_opens_a_screen_whose_back_button_returns_each_visit()
    {
        Scenes.Register();
        TempUserDataGenerator newPlayer = new GameObject("NewPlayer").AddComponent<TempUserDataGenerator>();
        newPlayer.playerDeckData = Content.StarterDecks[0];
        // Creates a new player's data from the first starter deck and sets the start signal before
        // the overworld scene is loaded.
        newPlayer.create_user_data();
        UserData.gameStartSignal = true;
        Application.LoadLevel(Scenes.Overworld);
        Device.Settle();

        // Two passes check that the back button on a fresh copy still works after the first copy
        // is taken down.
        for (int visit = 0; visit < 2; visit++)
        {
            Device.Tap("Canvas/Overworld/Menu/RecycleButton");
            Device.Wait(2f);
            string screen = Device.Show();
            // Device.Show prints one line per element: the path, its kind in brackets and its
            // label in quotes.
            Assert.Contains("Canvas/RecycleScreen/BackButton  [button]  \"Back\"", screen);
            Assert.DoesNotContain("Canvas/Overworld", screen);

            Device.Tap("Canvas/RecycleScreen/BackButton");
            Device.Wait(2f);
            screen = Device.Show();
            Assert.Contains("Canvas/Overworld/Menu/RecycleButton", screen);
            Assert.DoesNotContain("RecycleScreen", screen);
        }
        // No game errors may be recorded across both visits.
        Assert.Empty(GameErrors.Now);
    }
}
