// Battles (issue 8): the overworld map's tiles (TileController, a TileData each) and the windows before a battle
// (CombatPrepWindow, FriendTankRentWindow), and the combat screen: CombatInitializer loading the map and both sides,
// the battle's cameras, the start animation, the HUD (the hand of cards, the general's ability slots, both sides' info,
// auto and speed buttons, pause menu) and the result screen (CombatResultScreen, with the switch back on its parent).
// The combat screen is a template copied on each visit (UIScreenSwapper) and its cards are copies of a prefab: their
// calls are inspector values that a copy keeps (InspectorClick for buttons, CardDrag for a card's drag).
// Screen points: the battle camera looks straight down on the field (the player's base at the bottom of the screen,
// 100 world units from bottom to top); the UI camera, its first child, maps screen points to themselves.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ArmorBlitz.Host
{
    public static partial class Scenes
    {
        // ---- the overworld map: tiles and the battle prep ----
        static void BuildOverworldMap(ScreenContext ctx)
        {
            // Register fills BattleContent.Combats and Tiles. Without it, the chapter below would
            // be empty and no tile buttons would be made. A second call returns at once.
            BattleContent.Register();
            GameObject services = ctx.services;

            GameObject map = Build.Node(ctx.overworld, "Tiles");
            TileController tiles = map.AddComponent<TileController>();
            tiles.regResourceDisplay = Build.Sprite("well_filling");
            tiles.fullResourceDisplay = Build.Sprite("well_full");
            tiles.combatOilCost = 10;
            // The dictionary is added to the shared services object. Its single chapter holds a
            // copy of the combat list, so later changes to BattleContent.Combats do not reach it.
            tiles.combatDataDictionary = services.AddComponent<CombatDataDictionary>();
            tiles.combatDataDictionary.chapterList = new List<CombatDataDictionary.CombatChapter>
            {
                new CombatDataDictionary.CombatChapter { combatDataList = new List<CombatData>(BattleContent.Combats) },
            };
            tiles.combatPrepWindow = PrepWindow(ctx);

            // One button per registered tile, named by its tile ID, each with its own TileData
            // listing the combat IDs in order.
            foreach (var (tileID, label, combats) in BattleContent.Tiles)
            {
                Button button = Build.Button(map, tileID, label);
                TileData tile = button.gameObject.AddComponent<TileData>();
                tile.combatDataNameList = new List<string>(combats);
                // A foreach variable is fresh on each pass, so each lambda captures its own tile
                // and every button opens its own tile.
                button.onClick.AddListener(() => tiles.open_tile(tile));
            }
        }

        // the window before a battle; its start hands over to the friend tank rental, which spends the oil and switches
        static CombatPrepWindow PrepWindow(ScreenContext ctx)
        {
            GameObject obj = Build.Node(ctx.canvas, "CombatPrep", false);
            CombatPrepWindow prep = obj.AddComponent<CombatPrepWindow>();
            prep.generalDictionary = ctx.services.GetComponent<GeneralDictionary>();
            prep.battleNameDisplay = Build.Tmp(obj, "Battle");
            prep.playerGeneralPortrait = Build.Image(obj, "PlayerPortrait");
            prep.playerGeneralLevel = Build.Tmp(obj, "PlayerLevel");
            prep.enemyGeneralPortrait = Build.Image(obj, "EnemyPortrait");
            prep.enemyGeneralName = Build.Tmp(obj, "EnemyGeneral");
            prep.enemyGeneralLevel = Build.Tmp(obj, "EnemyLevel");
            prep.oilCostDisplay = Build.Tmp(obj, "OilCost");
            prep.notEnoughOilWindow = Build.Node(obj, "NotEnoughOil", false);
            Build.Text(prep.notEnoughOilWindow, "Message", "Not enough oil for this battle.");
            // The OK button only hides the message.
            Build.Button(prep.notEnoughOilWindow, "OkButton", "OK", Build.SetActive(prep.notEnoughOilWindow, false));
            Build.Button(obj, "StartButton", "Start", prep.start_battle);
            Build.Button(obj, "CloseButton", "Close", prep.close_window);
            // The ability window is built inside the prep window, hidden, and this button shows
            // it.
            Build.Button(obj, "AbilitiesButton", "Abilities", Build.SetActive(AbilityWindow(obj, prep), true));

            // the rental stays on the canvas (its OnEnable asks the server for friends, then starts the battle)
            GameObject rentObj = Build.Node(ctx.canvas, "FriendTankRent", false);
            FriendTankRentWindow rent = rentObj.AddComponent<FriendTankRentWindow>();
            rent.sceneSwapper = ctx.swapper;
            rent.windowDisplay = Build.Node(rentObj, "Window", false);
            Build.Text(rent.windowDisplay, "Title", "Take a friend's tank along?");
            rent.cardPrefabHolder = Build.Node(rent.windowDisplay, "Friends");
            rent.friendCardPrefab = FriendCardPrefab();
            // The friend card prefab is cached and shared, so this sets the target on that one
            // prefab. The take button's SetActive(false) call, left without a target in
            // FriendCardPrefab, now hides this rental object.
            rent.friendCardPrefab.GetComponentInChildren<InspectorArgClick>(true).target = rentObj; // taking a tank closes it too
            // Going alone calls skip_friend_select and hides the rental object.
            Build.Button(rent.windowDisplay, "SkipButton", "Go alone", rent.skip_friend_select, Build.SetActive(rentObj, false));
            prep.friendTankRentWindow = rent;
            return prep;
        }

        // the main general's abilities (AbilityEquipWindow): a button for each (its name), the popup of the one picked
        // (AbilityGetPopup) with the equip into slot 1 or 2, and what the two slots hold
        static GameObject AbilityWindow(GameObject prepObj, CombatPrepWindow prep)
        {
            GameObject obj = Build.Node(prepObj, "Abilities", false);
            AbilityEquipWindow window = obj.AddComponent<AbilityEquipWindow>();
            // The prep window serves as the window's general data.
            window.genData = prep;
            window.equippedAbilityDisplay = new[] { Build.Tmp(obj, "Slot1"), Build.Tmp(obj, "Slot2") };
            GameObject list = Build.Node(obj, "List");
            // One button per entry of AbilityEquipWindow.buttonUnlock; with three entries, the
            // buttons would be Ability1 to Ability3.
            window.abilityButtons = new AbilityUnlockScript[AbilityEquipWindow.buttonUnlock.Length];
            for (int i = 0; i < window.abilityButtons.Length; i++)
            {
                Button button = Build.Button(list, "Ability" + (i + 1), "");
                AbilityPopupActivator activator = button.gameObject.AddComponent<AbilityPopupActivator>();
                // abilityRef counts from 0 and abilitySlotRef from 1: the third button has ref 2
                // and slot ref 3.
                activator.abilityRef = i;
                activator.whatThisDoes = "Shows the general's ability " + (i + 1) + ", to equip it";
                // activator is declared inside the loop body, so each button's lambda selects its
                // own.
                button.onClick.AddListener(() => window.select_ability(activator));
                window.abilityButtons[i] = button.gameObject.AddComponent<AbilityUnlockScript>();
                window.abilityButtons[i].abilitySlotRef = i + 1;
            }

            GameObject popupObj = Build.Node(obj, "AbilityPopup", false);
            AbilityGetPopup popup = popupObj.AddComponent<AbilityGetPopup>();
            popup.equipData = window;
            popup.genData = prep;
            popup.abilityName = Build.Tmp(popupObj, "Name");
            popup.abilityDesc = Build.Tmp(popupObj, "Description");
            popup.icon = Build.Image(popupObj, "Icon");
            popup.cost = Build.Tmp(popupObj, "Cost");
            // The slots labelled 1 and 2 pass indices 0 and 1, the same numbers the HUD's ability
            // slots take as abilityRef.
            Build.Button(popupObj, "EquipSlot1", "Equip in slot 1", () => window.equip_ability(0));
            Build.Button(popupObj, "EquipSlot2", "Equip in slot 2", () => window.equip_ability(1));
            Build.Button(popupObj, "CloseButton", "Close", Build.SetActive(popupObj, false));
            window.abilityPopup = popup;
            Build.Button(obj, "CloseButton", "Close", Build.SetActive(obj, false));
            return obj;
        }

        static GameObject s_FriendCard;

        // a friend's tank to rent for the battle
        static GameObject FriendCardPrefab()
        {
            // Built once and cached in s_FriendCard; every later call returns that same object.
            if (s_FriendCard != null)
                return s_FriendCard;
            using (Engine.AssetScope())
            {
                GameObject card = Build.Node(null, "FriendTank");
                FriendDisplay friend = card.AddComponent<FriendDisplay>();
                friend.userName = Build.Tmp(card, "Friend");
                friend.unitName = Build.Tmp(card, "Unit");
                friend.levelDisplay = Build.Tmp(card, "Level");
                friend.dateStamp = Build.Tmp(card, "LastLogin");
                friend.unitType = Build.Image(card, "Type");
                friend.unitPortrait = Build.Image(card, "Portrait");
                friend.unitRarity = Build.Image(card, "Rarity");
                friend.tankTypeSprite = Build.Sprites("type_", 5);
                friend.raritySprite = Build.Sprites("rarity_", 5);
                friend.loginDisplay = Build.Node(card, "Login");
                friend.deleteButton = Build.Button(card, "DeleteButton", "Delete");
                friend.friendSelection = Build.Button(card, "TakeButton", "Take along");
                // The take button gets two calls: taking the friend's tank, then SetActive(false)
                // with no target yet, which PrepWindow supplies.
                InspectorClick.Wire(friend.friendSelection, friend, nameof(FriendDisplay.take_friend_to_battle));
                InspectorArgClick.Wire(friend.friendSelection, null, nameof(GameObject.SetActive), false);
                s_FriendCard = card;
            }
            return s_FriendCard;
        }

        // ---- the combat screen ----
        static void BuildCombatScreen(ScreenContext ctx)
        {
            // The HUD and result read BattleContent's prefabs, so registration must come first.
            BattleContent.Register();
            GameObject screen = ctx.screen;
            GameObject services = ctx.services;

            // CombatResultScreen finds the switch back on its parent (this root)
            screen.AddComponent<SceneObjectSwapperAccScript>().uiScreenSwapper = ctx.swapper.uiScreenSwapper;
            // BattleView swaps the overworld camera and map control off and on with this screen.
            BattleView view = screen.AddComponent<BattleView>();
            // The roots are scanned before the battle camera is made and tagged MainCamera, so the
            // battle camera cannot be picked. If several roots match, the last one wins.
            foreach (GameObject root in Engine.Roots)
            {
                if (root.CompareTag("MainCamera"))
                    view.overworldCamera = root;
                if (root.GetComponent<MapMovementControl>() != null)
                    view.mapControl = root.GetComponent<MapMovementControl>();
            }

            GameObject cameraObj = Build.Node(screen, "BattleCamera");
            cameraObj.tag = "MainCamera";
            Camera battleCamera = cameraObj.AddComponent<Camera>();
            battleCamera.orthographic = true;
            // An orthographic size of 50 is half the view's height, so the camera shows 100 units
            // from top to bottom, the full ground depth from z -50 to 50.
            battleCamera.orthographicSize = 50f;
            cameraObj.transform.position = new Vector3(0f, 60f, 0f);
            // Pitch 90 looks straight down from y 60. The extra 180° yaw turns the view so +z, the
            // player's side, is at the bottom of the screen.
            cameraObj.transform.rotation = Quaternion.Euler(90f, 180f, 0f);
            GameObject uiCameraObj = Build.Node(cameraObj, "UICamera");
            Camera uiCamera = uiCameraObj.AddComponent<Camera>();
            uiCamera.orthographic = true;
            // A size of half the screen height, centred on (width/2, height/2), makes the view
            // span 0 to width and 0 to height. On a 1280 by 720 screen the size is 360 and the
            // centre is (640, 360), so world point (x, y) is screen pixel (x, y). The screen size
            // is read once, when the screen is built.
            uiCamera.orthographicSize = Screen.height / 2f;
            uiCameraObj.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -100f);
            // Position and rotation are set as world values after parenting, so the battle
            // camera's downward tilt does not carry over.
            uiCameraObj.transform.rotation = Quaternion.identity;

            GameObject initObj = Build.Node(screen, "CombatInitializer");
            CombatInitializer init = initObj.AddComponent<CombatInitializer>();
            // The one UI camera serves as both the info camera and the UI camera.
            init.combatInfoCam = uiCamera;
            init.uiCam = uiCamera;
            init.itemDictionary = services.GetComponent<ItemDictionary>();
            init.unitDictionary = services.GetComponent<UnitDictionary>();
            init.gameDataLibrary = initObj.AddComponent<GameDataLibrary>();
            // The library shares the initializer's unit dictionary and takes the general
            // dictionary from the services object.
            init.gameDataLibrary.unitDictionary = init.unitDictionary;
            init.gameDataLibrary.genDictionary = services.GetComponent<GeneralDictionary>();
            init.generalInfoDisplay = BattleContent.GeneralInfo;
            init.meteorDropPrefab = BattleContent.DropFlare;
            init.tutorialSystem = initObj.AddComponent<TutorialSystem>();
            // The tutorial system is present but switched off.
            init.tutorialSystem.enabled = false;
            init.combatAudioController = initObj.AddComponent<CombatAudioController>();
            init.combatAudioController.audioList = new[] { initObj.AddComponent<AudioSource>(), initObj.AddComponent<AudioSource>() };
            init.dropIndicator = Build.Node(screen, "DropIndicator", false);

            // The order matters: Result reads init.canvasObjLibrary, which Hud sets, and the HUD's
            // exit reads the swapper added on the root above.
            init.combatPrepAnimation = StartAnimation(screen, init.gameDataLibrary.genDictionary);
            init.canvasObjLibrary = Hud(screen, init);
            init.canvasResult = Result(screen, init, ctx);
        }

        // "Armor Blitz", the two generals, "VS", then "Tap to start"; a tap plays it out and starts the battle
        static CombatStartAnimationSequence StartAnimation(GameObject screen, GeneralDictionary generals)
        {
            GameObject obj = Build.Node(screen, "StartAnimation");
            CombatStartAnimationSequence seq = obj.AddComponent<CombatStartAnimationSequence>();
            // Disabled here; the initializer holds it as its prep animation.
            seq.enabled = false;
            seq.generalDictionary = generals;
            seq.backgroundFadeOut = Fade(Build.Image(obj, "Background").gameObject, 1f, 0f);
            AudioSource sound = obj.AddComponent<AudioSource>();
            // One AudioSource plays every slide, impact and fade sound of the sequence.
            seq.windowSlideInSound = seq.characterSlideInSound = seq.logoImpactSound = seq.vsImpactSound = seq.pressToStartImpactSound = sound;
            seq.characterSlideOutSound = seq.pressStartFadeOutSound = seq.vsFadeOutSound = seq.logoFadeOutSound = sound;

            GameObject top = Build.Image(obj, "TopBorder").gameObject;
            // Positions follow a 1280 by 720 layout. The top border slides from y 800, above the
            // screen, down to 680, and its zoom-out makes the reverse trip.
            seq.topBorderTransform = Slide(top, new Vector3(640f, 800f, 0f), new Vector3(640f, 680f, 0f));
            seq.topBorderZoomOut = Slide(top, new Vector3(640f, 680f, 0f), new Vector3(640f, 800f, 0f));
            GameObject bottom = Build.Image(obj, "BottomBorder").gameObject;
            seq.bottomBorderTransform = Slide(bottom, new Vector3(640f, -80f, 0f), new Vector3(640f, 40f, 0f));
            seq.bottomBorderZoomOut = Slide(bottom, new Vector3(640f, 40f, 0f), new Vector3(640f, -80f, 0f));
            seq.playerPortrait = Build.Image(obj, "PlayerGeneral");
            // The player's portrait comes from x -200, off the left edge, to 320. The enemy's
            // comes from 1480, off the right edge, to 960. Both sit at mid-height 360.
            seq.playerGeneralTransform = Slide(seq.playerPortrait.gameObject, new Vector3(-200f, 360f, 0f), new Vector3(320f, 360f, 0f));
            seq.playerCharacterZoomOut = Slide(seq.playerPortrait.gameObject, new Vector3(320f, 360f, 0f), new Vector3(-200f, 360f, 0f));
            seq.enemyPortrait = Build.Image(obj, "EnemyGeneral");
            seq.enemyGeneralTransform = Slide(seq.enemyPortrait.gameObject, new Vector3(1480f, 360f, 0f), new Vector3(960f, 360f, 0f));
            seq.enemyCharacterZoomout = Slide(seq.enemyPortrait.gameObject, new Vector3(960f, 360f, 0f), new Vector3(1480f, 360f, 0f));

            GameObject logo = Build.Image(obj, "Logo").gameObject;
            Build.Text(logo, "Label", "Armor Blitz");
            // Logo and VS each shrink from three times their size to normal while fading in, then
            // grow back to three times while fading out.
            seq.logoScaleMod = Scale(logo, Vector3.one * 3f, Vector3.one);
            seq.logoAlphaMod = Fade(logo, 0f, 1f);
            seq.logoZoomOut = Scale(logo, Vector3.one, Vector3.one * 3f);
            seq.logoFadeOut = Fade(logo, 1f, 0f);
            GameObject vs = Build.Image(obj, "Versus").gameObject;
            Build.Text(vs, "Label", "VS");
            seq.vsScaleMod = Scale(vs, Vector3.one * 3f, Vector3.one);
            seq.vsAlphaMod = Fade(vs, 0f, 1f);
            seq.vsZoomOut = Scale(vs, Vector3.one, Vector3.one * 3f);
            seq.vsFadeOut = Fade(vs, 1f, 0f);
            seq.vsParticleEffect = Build.Node(vs, "Sparks", false);
            GameObject press = Build.Text(obj, "PressToStart", "Tap to start the battle").gameObject;
            seq.battleScaleMod = Scale(press, Vector3.one * 2f, Vector3.one);
            // The prompt is a Text, not an Image, so it fades with a TextAlphaModifier.
            seq.battleAlphaMod = TextFade(press, 0f, 1f);
            seq.battleStartZoomOut = Scale(press, Vector3.one, Vector3.one * 2f);
            seq.battleStartFadeOut = TextFade(press, 1f, 0f);
            return seq;
        }

        static AdvTransformModifier Slide(GameObject go, Vector3 from, Vector3 to)
        {
            // Each call adds another modifier, so an object that slides in and out carries two.
            // The sequence keeps the right one in each field.
            AdvTransformModifier slide = go.AddComponent<AdvTransformModifier>();
            slide.initialPosition = from;
            slide.targetPosition = to;
            // Only slides get a duration here: 0.3 seconds.
            slide.timeDuration = 0.3f;
            // The object is placed at its start point at build time, so borders and portraits
            // begin off screen.
            go.transform.localPosition = from;
            return slide;
        }

        static TargetScaleModifier Scale(GameObject go, Vector3 from, Vector3 to)
        {
            TargetScaleModifier scale = go.AddComponent<TargetScaleModifier>();
            scale.initialScale = from;
            scale.targetScale = to;
            return scale;
        }

        static ImageAlphaModifier Fade(GameObject go, float from, float to)
        {
            ImageAlphaModifier fade = go.AddComponent<ImageAlphaModifier>();
            fade.initialAlpha = from;
            fade.targetAlpha = to;
            return fade;
        }

        static TextAlphaModifier TextFade(GameObject go, float from, float to)
        {
            TextAlphaModifier fade = go.AddComponent<TextAlphaModifier>();
            fade.initialAlpha = from;
            fade.targetAlpha = to;
            return fade;
        }

        // ---- the battle HUD ----
        static CanvasBattleLibrary Hud(GameObject screen, CombatInitializer init)
        {
            GameObject hud = Build.Node(screen, "HUD");
            CanvasBattleLibrary library = hud.AddComponent<CanvasBattleLibrary>();
            // Player info sits at the top left (160, 680) and enemy info at the top right (1120,
            // 680). The two ability slots at the bottom right take abilityRef 0 and 1.
            library.p1Info = SideInfo(hud, "Player", true, new Vector3(160f, 680f, 0f));
            library.p3Info = SideInfo(hud, "Enemy", false, new Vector3(1120f, 680f, 0f));
            library.abilitySlot0 = AbilitySlot(hud, "Ability1", 0, new Vector3(1080f, 70f, 0f));
            library.abilitySlot1 = AbilitySlot(hud, "Ability2", 1, new Vector3(1200f, 70f, 0f));

            // the hand: new cards appear at CardSpawn and slide right into the slots (UIUnitIconController)
            GameObject hand = Build.Node(hud, "Hand");
            library.cardSpawnPos = Build.Node(hand, "CardSpawn");
            library.cardSpawnPos.transform.position = new Vector3(60f, 70f, 0f);
            UIUnitIconController icons = hand.AddComponent<UIUnitIconController>();
            icons.iconAnimation = new UIUnitIconController.UIUnitIconTracker[7];
            // Seven slots in a row at y 70, with slot i at x 180 + 110·i: slot 0 at 180 and slot 6
            // at 840. The spawn point at 60 lies left of slot 0.
            for (int i = 0; i < 7; i++)
            {
                GameObject slot = Build.Node(hand, "Slot" + i);
                slot.transform.position = new Vector3(180f + 110f * i, 70f, 0f);
                icons.iconAnimation[i].objectHolder = slot;
            }

            // auto deploy and battle speed
            GameObject autoObj = Build.Node(hud, "AutoButton");
            autoObj.transform.position = new Vector3(1200f, 560f, 0f);
            AutoCombatToggleButton auto = autoObj.AddComponent<AutoCombatToggleButton>();
            auto.buttonText = Build.Text(autoObj, "Label");
            // The auto object's own Image and Button sit on the object itself; its label is a
            // separate child.
            auto.buttonImage = autoObj.AddComponent<Image>();
            auto.text1 = BattleContent.AutoHint1;
            auto.text2 = BattleContent.AutoHint2;
            Call(autoObj.AddComponent<Button>(), auto, nameof(AutoCombatToggleButton.button_press_action));
            Button speed = Build.Button(hud, "SpeedButton", "");
            speed.transform.position = new Vector3(1200f, 500f, 0f);
            // The speed button's label, found under it as a TextMeshProUGUI, is handed to the auto
            // button as its speed text.
            auto.battleSpeedButtonText = speed.GetComponentInChildren<TextMeshProUGUI>();
            Call(speed, auto, nameof(AutoCombatToggleButton.toggle_battle_speed));

            // pause: resume or leave the battle
            GameObject pauseMenu = Build.Node(hud, "PauseMenu", false);
            GameObject panel = Build.Node(pauseMenu, "Panel");
            Build.Text(panel, "Title", "Paused");
            Build.Button<ResumeButton>(panel, "ResumeButton", "Resume");
            ExitCombatFunction exit = pauseMenu.AddComponent<ExitCombatFunction>();
            // Needs the SceneObjectSwapperAccScript added to the screen root before Hud runs.
            exit.sceneSwapper = screen.GetComponent<SceneObjectSwapperAccScript>();
            Call(Build.Button(panel, "ExitButton", "Leave battle"), exit, nameof(ExitCombatFunction.exit_battle));
            init.exitCombat = exit;
            PauseButton pause = Build.Button<PauseButton>(hud, "PauseButton", "Pause");
            pause.transform.position = new Vector3(60f, 680f, 0f);
            // The pause button is handed the hidden menu; the initializer keeps the button's
            // object and the exit function.
            pause.pauseMenu = pauseMenu;
            init.pauseButton = pause.gameObject;
            return library;
        }

        /// <summary>
        /// Shorthand for InspectorClick.Wire, taking the button first; used for the HUD and result
        /// buttons.
        /// </summary>
        static void Call(Button button, Object target, string method) => InspectorClick.Wire(button, target, method);

        // a side's general (portrait, hp bar) and army (resource, reserves / enemies remaining, level)
        static CanvasBattleLibrary.PlayerInfoData SideInfo(GameObject hud, string name, bool player, Vector3 at)
        {
            GameObject obj = Build.Node(hud, name);
            obj.transform.position = at;
            GeneralStatusWindow status = obj.AddComponent<GeneralStatusWindow>();
            GameObject hp = Build.Node(obj, "GeneralHP");
            hp.AddComponent<MeshRenderer>();
            status.hpBar = hp.AddComponent<CustomBarModifier>();
            PlayerInfoDisplay info = obj.AddComponent<PlayerInfoDisplay>();
            // Only the player side shows detailed text and gets the resource display, the gear and
            // the popper; these fields stay unset for the enemy.
            info.detailedText = player;
            info.generalNameDisplay = Build.Tmp(obj, "GeneralLevel");
            info.deckSizeDisplay = Build.Tmp(obj, "Army");
            if (player)
            {
                info.resourceDisplay = Build.Tmp(obj, "Resource");
                info.rpGear = Build.Image(obj, "Gear").gameObject;
                info.popper = obj.AddComponent<ObjectScalePopper>();
            }
            info.enabled = false; // BasePlayerLogic switches it on
            // The portrait is created last, after the info display was switched off.
            return new CanvasBattleLibrary.PlayerInfoData { generalStatus = status, generalImage = Build.Image(obj, "Portrait"), playerInfo = info };
        }

        // a general ability slot: drag it onto the field to aim, let go to fire (GeneralAbilityUse)
        static GeneralAbilityUse AbilitySlot(GameObject hud, string name, int abilityRef, Vector3 at)
        {
            GameObject obj = Build.Node(hud, name);
            obj.transform.position = at;
            GeneralAbilityUse use = obj.AddComponent<GeneralAbilityUse>();
            // abilityRef 0 or 1 picks the equipped slot, matching equip_ability(0) and (1) in the
            // prep window's ability window.
            use.abilityRef = abilityRef;
            use.abilitySprite = Build.Image(obj, "Icon");
            use.lockedColor = Color.gray;
            AbilityCoolDownTracker tracker = obj.AddComponent<AbilityCoolDownTracker>();
            tracker.colorBlocker = Build.Image(obj, "Charging");
            tracker.cdDisplay = Build.Tmp(obj, "Charges");
            // The cost amount sits under its own Cost node.
            tracker.costDisplay = Build.Tmp(Build.Node(obj, "Cost"), "Amount");
            tracker.popper = obj.AddComponent<ObjectScalePopper>();
            use.enabled = false; // PlayerLogic sets it up
            return use;
        }

        // ---- the result screen ----
        static CombatResultScreen Result(GameObject screen, CombatInitializer init, ScreenContext ctx)
        {
            GameObject obj = Build.Node(screen, "Result", false);
            CombatResultScreen result = obj.AddComponent<CombatResultScreen>();
            // The result takes the HUD object, audio controller and dictionaries from the
            // initializer, so Hud must have run first.
            result.battleCanvas = init.canvasObjLibrary.gameObject;
            result.combatSound = init.combatAudioController;
            // Victory and defeat share one AudioSource.
            result.victorySound = result.defeatSound = obj.AddComponent<AudioSource>();
            result.generalDictionary = init.gameDataLibrary.genDictionary;
            result.unitDictionary = init.unitDictionary;
            result.itemDictionary = init.itemDictionary;
            result.smallCardPrefab = BattleContent.ResultCard;
            result.sceneCleaner = obj.AddComponent<CleanUpScene>();

            // Banner returns the banner object and fills the result's fade and scale fields
            // through its out parameters.
            result.victoryDisplay = Banner(obj, "Victory", "Victory!", out result.victoryAlphaMod, out result.victoryScaleMod);
            result.defeatDisplay = Banner(obj, "Defeat", "Defeat", out result.defeatAlphaMod, out result.defeatScaleMod);

            GameObject general = Build.Node(obj, "General");
            result.generalPortrait = Build.Image(general, "Portrait");
            result.generalLevelDisplay = Build.Text(general, "Level");
            result.generalLevelUpEffect = BattleContent.LevelUpEffect(Build.Node(general, "Experience"));

            result.currencyDisplay = Build.Node(obj, "Currency", false);
            result.coinGainText = Build.Text(result.currencyDisplay, "Amount");
            result.bluePrintDisplay = Build.Node(obj, "Blueprints", false);
            result.bpText = Build.Text(result.bluePrintDisplay, "Amount");
            result.eventPrintDisplay = Build.Node(obj, "Badges", false);
            result.eventText = Build.Text(result.eventPrintDisplay, "Amount");
            result.cardResultHolder = Build.Node(obj, "Units");

            result.cardDisplay = Build.Node(obj, "NewUnit", false);
            Build.Text(result.cardDisplay, "Title", "New unit!");
            result.unitNameDisplay = Build.Text(result.cardDisplay, "Name");
            // The new-unit card is a copy of Content.SmallCard under the NewUnit display, and it
            // must carry a SmallCardDisplay.
            GameObject newCard = Object.Instantiate(Content.SmallCard, result.cardDisplay.transform);
            newCard.name = "Card";
            result.cardReceivedDisplay = newCard.GetComponent<SmallCardDisplay>();
            result.itemDisplay = Build.Node(obj, "NewItem", false);
            Build.Text(result.itemDisplay, "Title", "Item found!");
            result.itemNameDisplay = Build.Text(result.itemDisplay, "Name");
            result.itemDropDisplay = Build.Image(result.itemDisplay, "Icon");

            Button exit = Build.Button(obj, "ExitButton", "Back to the map");
            Call(exit, result, nameof(CombatResultScreen.switch_scene));
            exit.enabled = false; // up once the result is in
            result.exitButton = exit;
            // One button serves as both the exit button and the back-to-menu object.
            result.backToMenuButton = exit.gameObject;
            return result;
        }

        static GameObject Banner(GameObject parent, string name, string text, out ImageAlphaModifier fade, out TargetScaleModifier scale)
        {
            GameObject banner = Build.Image(parent, name, null, false).gameObject;
            Build.Text(banner, "Label", text);
            // Each banner fades from 0 to 1 while shrinking from twice its size to normal.
            fade = Fade(banner, 0f, 1f);
            scale = Scale(banner, Vector3.one * 2f, Vector3.one);
            return banner;
        }
    }

    // Unity's EventTrigger on a battle card, with its inspector calls: beginning a drag picks the card up
    // (DragHandler.initialize_drag_drop), ending it drops the card (DragHandler.end_drag_drop). A copy keeps it.
    public class CardDrag : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Both handlers look up the DragHandler on every event, so the card must carry one;
        /// CombatCardPrefab adds it.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData) => GetComponent<DragHandler>().initialize_drag_drop();
        public void OnEndDrag(PointerEventData eventData) => GetComponent<DragHandler>().end_drag_drop();
    }

    // Names a card of the hand after its unit ("Scout Car"), so that the device can tell the cards apart.
    public class UnitCardName : MonoBehaviour
    {
        void Start()
        {
            // Runs in Start, so a unitPrefab assigned right after the card is copied is already in
            // place. A missing prefab, behaviour or unit data throws here.
            name = GetComponent<DragHandler>().unitPrefab.GetComponent<CharacterBaseBehavior>().unitData.myData.unitName;
        }
    }

    // The battle's own view: while the combat screen is up its camera is the main camera (the overworld's camera is
    // off) and the map does not follow the finger; both come back with the overworld.
    public class BattleView : MonoBehaviour
    {
        public GameObject overworldCamera;
        public MapMovementControl mapControl;

        /// <summary>
        /// The null checks cover a root scan in BuildCombatScreen that found no overworld camera or
        /// no map control.
        /// </summary>
        void OnEnable()
        {
            if (overworldCamera != null)
                overworldCamera.SetActive(false);
            if (mapControl != null)
                mapControl.enabled = false;
        }

        void OnDisable()
        {
            // Undoes OnEnable when the screen goes away, turning the overworld camera back on and
            // re-enabling map movement.
            if (overworldCamera != null)
                overworldCamera.SetActive(true);
            if (mapControl != null)
                mapControl.enabled = true;
        }
    }
}
