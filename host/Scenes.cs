// The game's scenes, built in code: the objects, components, inspector values and button wiring that the game's
// code reads, as Unity's scene files would hold them. Application.LoadLevel(name) clears the scene and builds these.
//   UserLoadingScene: the start (AmazonCognitoServices): sign-in, connection, the player's save, the character
//                     selection of a new player (three starter decks).
//   OverworldScene:   the overworld (general info, secretary, settings, the exit menu on Escape), shown by
//                     OverworldStarter once UserData.gameStartSignal is set.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ArmorBlitz.Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Scene names are the keys of s_Builders and the names passed to Application.LoadLevel, so
        /// renaming one means the loads and the dictionary must still agree.
        /// </summary>
        public const string UserLoading = "UserLoadingScene";
        public const string Overworld = "OverworldScene";

        /// <summary>
        /// Maps each scene name to the method that builds it; to add a scene, add an entry here and
        /// a builder method.
        /// </summary>
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>
        {
            [UserLoading] = BuildUserLoading,
            [Overworld] = BuildOverworld,
        };

        // Registers the content and the scenes (Application.LoadLevel builds them).
        public static void Register()
        {
            // Both steps run before Program's first Application.LoadLevel, so by the time a
            // builder runs, the Content it reads (decks, units, items, icons) is registered and
            // LoadLevel is routed to Load.
            Content.Register();
            Application.SceneLoader = Load;
        }

        /// <summary>
        /// Called by Application.LoadLevel once the old scene is cleared; it builds the whole named
        /// scene, then wakes it.
        /// </summary>
        static void Load(string name)
        {
            // An unknown name logs an error and returns without building or waking anything; the
            // host prints that logged error as an "error:" line after the command.
            if (!s_Builders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' is not registered");
                return;
            }
            build();
            // Runs only after every object, component and inspector field of the scene is set, so
            // whatever it starts sees the complete scene.
            Build.Wake();
        }

        // ---- UserLoadingScene ----
        static void BuildUserLoading()
        {
            // The services root is returned and its UnitDictionary comes back through the out
            // parameter, so it can be handed to AmazonCognitoServices below.
            GameObject services = Services(out UnitDictionary units);
            services.AddComponent<UserDataInitializer>();

            TempUserDataGenerator newPlayer = services.AddComponent<TempUserDataGenerator>();
            // A new player's starting stock: 500 oil, 500 steel, 1000 currency and 50 gems, with
            // Content.NewPlayerDeck as the deck.
            newPlayer.oil = new UserData.ResourceTracker { curResourceCount = 500 };
            newPlayer.steel = new UserData.ResourceTracker { curResourceCount = 500 };
            newPlayer.currency = new UserData.ResourceTracker { curResourceCount = 1000 };
            newPlayer.gem = new UserData.ResourceTracker { curResourceCount = 50 };
            newPlayer.playerDeckData = Content.NewPlayerDeck;

            GameObject canvas = Build.Root("Canvas");
            GameObject loading = Build.Node(canvas, "Loading");
            Build.Text(loading, "Title", "Armor Blitz");

            AmazonCognitoServices start = services.AddComponent<AmazonCognitoServices>();
            start.unitDictionary = units;
            start.newPlayerData = newPlayer;
            // The status text sits under Canvas/Loading next to the title, so "show" prints what
            // AmazonCognitoServices writes there.
            start.loadingStatus = Build.Text(loading, "Status");

            CharacterSelectionTrigger trigger = services.AddComponent<CharacterSelectionTrigger>();
            // The selection window is built inactive, and the trigger holds it.
            trigger.charSelectionWindow = CharacterSelection(canvas);

            NetworkError(canvas, services);
        }

        // The three starter decks side by side; the chosen one shows its units, the others a select button.
        static CharacterSelectionWindow CharacterSelection(GameObject canvas)
        {
            // Built inactive, so the starter decks stay hidden until the window is switched on.
            GameObject windowObj = Build.Node(canvas, "CharacterSelection", false);
            CharacterSelectionWindow window = windowObj.AddComponent<CharacterSelectionWindow>();
            // Sized to the number of starter decks, and filled by index at the end of each pass of
            // the loop.
            window.windowCollections = new CharacterInfoWindow[Content.StarterDecks.Count];

            for (int i = 0; i < Content.StarterDecks.Count; i++)
            {
                DeckData deck = Content.StarterDecks[i];
                // Deck nodes are numbered from 1 (Deck1, Deck2, …) while windowReference keeps the
                // zero-based index, so Deck2 has windowReference 1. An example tap path is
                // Canvas/CharacterSelection/Deck2/Deselected/SelectButton.
                GameObject deckObj = Build.Node(windowObj, "Deck" + (i + 1));
                CharacterInfoWindow info = deckObj.AddComponent<CharacterInfoWindow>();
                info.playerDeckSelection = deck;
                info.windowReference = i;
                info.selectionWindow = window;
                info.cardPrefab = Content.SmallCard;
                info.generalNameDisplay = Build.Tmp(deckObj, "Name");

                GameObject selected = Build.Node(deckObj, "Selected");
                info.windowSelectState = selected;
                info.generalPortrait = Build.Image(selected, "Portrait");

                // The three per-unit arrays have one slot per unit in the deck's list, in list
                // order.
                int unitCount = deck.modifiedDeckData.unitIDList.Count;
                info.unitCardDisplay = new GameObject[unitCount];
                info.unitNameDisplay = new TMPro.TextMeshProUGUI[unitCount];
                info.unitDescriptions = new string[unitCount];
                // Unit u's button gets the u-th of these three handlers, so Unit1 runs
                // activate_description1, and so on.
                UnityEngine.Events.UnityAction[] describe = { info.activate_description1, info.activate_description2, info.activate_descriptions3 };
                for (int u = 0; u < unitCount; u++)
                {
                    string unitID = deck.modifiedDeckData.unitIDList[u].unitID;
                    // The button starts with empty text. Its text component is kept in
                    // unitNameDisplay at the same index, so CharacterInfoWindow can write the
                    // unit's name into it.
                    Button unitButton = Build.Button(selected, "Unit" + (u + 1), "", describe[u]);
                    info.unitCardDisplay[u] = unitButton.gameObject;
                    info.unitNameDisplay[u] = unitButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
                    // Each unit's description is looked up in Content.UnitRoles by the unit's ID.
                    info.unitDescriptions[u] = Content.UnitRoles[unitID];
                }
                info.descriptionRef = Build.Tmp(selected, "Description", "Tap a unit to read about it.");
                // Confirm runs confirm_deck_select and also hides the whole CharacterSelection
                // window.
                Build.Button(selected, "ConfirmButton", "Confirm", info.confirm_deck_select, Build.SetActive(windowObj, false));

                GameObject deselected = Build.Node(deckObj, "Deselected");
                info.windowDeselectState = deselected;
                info.generalPortraitDeselect = Build.Image(deselected, "Portrait");
                // The deselected state offers only a Select button, which calls window_selected on
                // this deck's info window.
                Build.Button(deselected, "SelectButton", "Select", info.window_selected);

                window.windowCollections[i] = info;
            }

            return window;
        }

        // ---- OverworldScene ----
        static void BuildOverworld()
        {
            GameObject cameraObj = Build.Root("Main Camera");
            // With the MainCamera tag, Camera.main finds this camera.
            cameraObj.tag = "MainCamera";
            // Placed at z = -10, looking along +z. An orthographic size of 5 shows 5 world units
            // above and 5 below the center.
            cameraObj.transform.position = new Vector3(0f, 0f, -10f);
            Camera camera = cameraObj.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5f;

            GameObject services = Services(out UnitDictionary units);
            AmazonCognitoServices start = services.AddComponent<AmazonCognitoServices>();
            // Unlike the loading scene, only the unit dictionary is set here, with no new-player
            // data or status text.
            start.unitDictionary = units;

            GameObject canvas = Build.Root("Canvas");
            // The overworld starts inactive; OverworldStarter gets it so the overworld can be
            // shown later.
            GameObject overworld = Build.Node(canvas, "Overworld", false);
            services.AddComponent<OverworldStarter>().overworldObj = overworld;

            GameObject generalObj = Build.Node(overworld, "General");
            OVGeneralInfoDisplay general = generalObj.AddComponent<OVGeneralInfoDisplay>();
            // Found on the services object because Services added the GeneralDictionary there.
            general.generalDictionary = services.GetComponent<GeneralDictionary>();
            general.generalNameDisplay = Build.Text(generalObj, "Name");
            general.generalLevelDisplay = Build.Tmp(generalObj, "Level");
            general.generalPortraitDisplay = Build.Image(generalObj, "Portrait");
            general.barProgress = ExperienceBar(generalObj);

            // Placed under Canvas rather than under Overworld, so it stays active while the
            // overworld is hidden.
            GameObject resources = Build.Node(canvas, "ResourceDisplay");
            resources.AddComponent<ResourceDisplayController>();
            GameObject resourceList = Build.Node(resources, "Resources");
            // One display per resource, named Oil, Metal, Currency, Cores and Blueprints. Each
            // gets the same five-sprite array, plus its own Count text and Icon image.
            foreach (string resource in new[] { "Oil", "Metal", "Currency", "Cores", "Blueprints" })
            {
                ResourceTypeDisplay display = Build.Add<ResourceTypeDisplay>(resourceList, resource);
                display.resourceIcons = Build.Sprites("ResourceIcon", 5);
                display.resourceDisplay = Build.Tmp(display.gameObject, "Count");
                display.iconDisplay = Build.Image(display.gameObject, "Icon");
            }

            Secretary(overworld, units);

            GameObject menu = Build.Node(overworld, "Menu");
            GameObject settings = Settings(overworld);
            // The settings window starts inactive, and this button only switches it on.
            Build.Button(menu, "SettingsButton", "Settings", Build.SetActive(settings, true));

            // the exit menu that Escape opens on the map
            GameObject exitMenu = Build.Node(canvas, "ExitMenu", false);
            MapMovementControl map = Build.Root("Map").AddComponent<MapMovementControl>();
            map.exitMenu = exitMenu;
            // Inspector values that MapMovementControl reads: its movement tuning, and left/right
            // limits of ±20 and bottom/top limits of ±12.
            map.minimumMovement = 0.01f;
            map.moveSensitivity = 1f;
            map.moveNormalizer = 30f;
            map.smoothTime = 0.3f;
            map.totalMoveThreshHold = 0.1f;
            map.leftThreshold = -20f;
            map.rightThreshold = 20f;
            map.bottomThreshold = -12f;
            map.topThreshold = 12f;
            Build.Text(exitMenu, "Message", "Leave Armor Blitz?");
            // Quit makes the same call as the host's quit command.
            Build.Button(exitMenu, "QuitButton", "Quit", Device.Quit);
            // Cancel hides the exit menu and sets the MapMovementControl back to enabled.
            Button cancel = Build.Button(exitMenu, "CancelButton", "Cancel", Build.SetActive(exitMenu, false), () => map.enabled = true);
            // BackButtonMapper is given the Cancel button as its back button.
            exitMenu.AddComponent<BackButtonMapper>().backButtonRef = cancel;

            // Receives the canvas, the overworld and the services object.
            BuildScreens(canvas, overworld, services);
            Popups(canvas);
            NetworkError(canvas, services);
        }

        static CustomBarModifier ExperienceBar(GameObject parent)
        {
            GameObject bar = Build.Node(parent, "ExperienceBar");
            // The bar object gets a MeshRenderer alongside its CustomBarModifier.
            bar.AddComponent<MeshRenderer>();
            return bar.AddComponent<CustomBarModifier>();
        }

        // The secretary: the first unit of the player's deck; tapping her portrait makes her talk.
        static void Secretary(GameObject overworld, UnitDictionary units)
        {
            GameObject box = Build.Node(overworld, "Secretary");
            SecretaryDialogueSystem secretary = box.AddComponent<SecretaryDialogueSystem>();
            secretary.dialogueData = box.AddComponent<SecretaryDialogueData>();
            secretary.unitDictionary = units;
            secretary.textBoxPrefab = Content.SecretaryText;
            // The secretary's fade duration is 0.3 seconds.
            secretary.fadeDuration = 0.3f;

            Image portrait = Build.Image(box, "Portrait");
            // A Button added to the portrait image makes it tappable. Tapping
            // Canvas/Overworld/Secretary/Portrait calls touch_detected.
            portrait.gameObject.AddComponent<Button>().onClick.AddListener(secretary.touch_detected);
            secretary.secretaryPortrait = portrait;
            Image bubble = Build.Image(box, "Bubble");
            Image topBubble = Build.Image(box, "TopBubble");
            // Both bubble images go into bubbleImg. The top bubble's transform is also kept on its
            // own.
            secretary.bubbleImg = new[] { bubble, topBubble };
            secretary.topBubbleObj = topBubble.transform;
            // These empty nodes only supply transforms: where messages are placed, where text
            // starts, and the off-screen and on-screen positions.
            secretary.textBoxHolder = Build.Node(box, "Messages").transform;
            secretary.textGenPos = Build.Node(box, "TextStart").transform;
            secretary.offScreenPos = Build.Node(box, "OffScreen").transform;
            secretary.onScreenPos = Build.Node(box, "OnScreen").transform;
        }

        // Settings: the detailed-data switch (kept in the settings file) and the reset that starts over as a new player.
        static GameObject Settings(GameObject overworld)
        {
            // Built inactive; it is opened by SettingsButton and closed by CloseButton.
            GameObject settings = Build.Node(overworld, "Settings", false);
            SettingsWindow window = settings.AddComponent<SettingsWindow>();
            Build.Text(settings, "Title", "Settings");
            // A button with the SwitchDetailStateButton component added, with no label text and no
            // listener given here.
            Build.Button<SwitchDetailStateButton>(settings, "DetailButton", "");
            Build.Button(settings, "ResetButton", "Start over", window.reset_player_data);
            Build.Button(settings, "CloseButton", "Close", Build.SetActive(settings, false));
            return settings;
        }

        // PopupManager's two windows (confirm/cancel and a single confirm).
        static void Popups(GameObject canvas)
        {
            // PopupManager sits on the canvas and holds both windows, which start inactive.
            PopupManager popups = canvas.AddComponent<PopupManager>();

            GameObject windowObj = Build.Node(canvas, "Popup", false);
            PopupWindow window = windowObj.AddComponent<PopupWindow>();
            window.displayMsg = Build.Text(windowObj, "Message");
            window.confirmButton = Build.Button(windowObj, "ConfirmButton", "OK", window.ConfirmOption);
            // The cencelWindow field holds the Cancel button, wired to CancelOption.
            window.cencelWindow = Build.Button(windowObj, "CancelButton", "Cancel", window.CancelOption);
            popups.windowDisplay = window;

            GameObject singleObj = Build.Node(canvas, "PopupSingle", false);
            PopupWindowSingle single = singleObj.AddComponent<PopupWindowSingle>();
            single.msgDisplay = Build.Text(singleObj, "Message");
            single.confirmButton = Build.Button(singleObj, "ConfirmButton", "OK", single.ConfirmOption);
            popups.windowDisplaySingle = single;
        }

        // The network error display and its retry.
        static void NetworkError(GameObject canvas, GameObject services)
        {
            GameObject display = Build.Node(canvas, "NetworkError", false);
            NetworkErrorHandler handler = services.AddComponent<NetworkErrorHandler>();
            handler.networkErrDisplay = display;
            Build.Text(display, "Message", "The game server could not be reached.");
            // Retry hides the error display and calls reattempt_connection.
            Build.Button(display, "RetryButton", "Retry", Build.SetActive(display, false), handler.reattempt_connection);
        }

        // The game's dictionaries and asset loading, which every scene holds.
        static GameObject Services(out UnitDictionary units)
        {
            // Every scene builds its own Services root, so these dictionaries are rebuilt each
            // time a scene loads.
            GameObject services = Build.Root("Services");
            services.AddComponent<AssetBundleLoadManager>();

            // A new list copied from Content.Generals.
            services.AddComponent<GeneralDictionary>().generalList = new List<GeneralData>(Content.Generals);

            units = services.AddComponent<UnitDictionary>();
            units.unitDataList = new List<UnitData>(Content.Units);
            units.unitDataMapper = new List<UnitDictionary.UnitDataMapper>();
            // One mapper entry per unit, in Content.Units order. The entry's unitID is the
            // UnitData object's name, and its other fields are copied from myData.
            foreach (UnitData unit in Content.Units)
            {
                units.unitDataMapper.Add(new UnitDictionary.UnitDataMapper
                {
                    unitID = unit.name,
                    unitName = unit.myData.unitName,
                    normalName = unit.myData.normalName,
                    rarity = unit.myData.rarity,
                    tankType = unit.myData.tankType,
                });
            }

            ItemDictionary items = services.AddComponent<ItemDictionary>();
            // There is a single tier, with items split by type; an item whose type is none of
            // these three is left out of every list.
            ItemDictionary.ItemTier tier = new ItemDictionary.ItemTier
            {
                itemListOffensive = Content.Items.FindAll(i => i.itemType == Item.ItemType.OFFENSIVE),
                itemListDefensive = Content.Items.FindAll(i => i.itemType == Item.ItemType.DEFENSIVE),
                itemListMobility = Content.Items.FindAll(i => i.itemType == Item.ItemType.MOBILITY),
            };
            items.tierList = new List<ItemDictionary.ItemTier> { tier };
            // Item sprites are kept in Content.Items order.
            items.itemSpriteList = Content.Items.ConvertAll(i => i.itemSprite).ToArray();

            // The icon list is copied from Content.Icons.
            services.AddComponent<IconDictionary>().iconList = new List<IconDictionary.IconItem>(Content.Icons);
            return services;
        }
    }
}
