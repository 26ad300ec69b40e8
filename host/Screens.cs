// The overworld's screens and their switch (issue 5): SceneObjectSwapperAccScript and its UIScreenSwapper on the
// canvas, the TransitionDoors and the LoadingScreen, the screen template roots (inactive: each visit shows a fresh
// copy of one, under the canvas), the menu buttons; then each screen's and the overworld's own builders
// (given a ScreenContext).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ArmorBlitz.Host
{
    public static partial class Scenes
    {
        static GameObject s_LoadingTip;

        // built by BuildOverworld between the overworld and the popups
        static void BuildScreens(GameObject canvas, GameObject overworld, GameObject services)
        {
            // on the canvas, which stays up and holds the screens' copies: CombatResultScreen finds the switch on its parent
            UIScreenSwapper swapper = canvas.AddComponent<UIScreenSwapper>();
            SceneObjectSwapperAccScript menu = canvas.AddComponent<SceneObjectSwapperAccScript>();
            menu.uiScreenSwapper = swapper;
            swapper.transitionDoors = Doors(canvas);
            swapper.loadingScreen = Loading(canvas);
            swapper.overworldScreen = overworld;

            ScreenContext Context(GameObject screen) =>
                new ScreenContext { screen = screen, canvas = canvas, overworld = overworld, services = services, swapper = menu };

            // a template root named for its screen, with its way back to the overworld
            GameObject Screen(string name)
            {
                GameObject screen = Build.Node(canvas, name, false);
                Build.Call(screen, "BackButton", "Back", menu, nameof(menu.switch_to_ov_screen));
                return screen;
            }

            swapper.armyScreen = Screen("ArmyScreen");
            swapper.collectionScreen = Screen("CollectionScreen");
            swapper.upgradeScreen = Screen("UpgradeScreen");
            swapper.recycleScreen = Screen("RecycleScreen");
            swapper.factoryScreen = Screen("FactoryScreen");
            swapper.rmtScreen = Screen("ShopScreen");
            swapper.friendScreen = Screen("FriendScreen");
            swapper.scoutingScreen = Screen("ScoutingScreen");
            swapper.researchScreen = Screen("ResearchScreen");
            // combat is left through its own result screen
            swapper.combatScreen = Build.Node(canvas, "CombatScreen", false);

            CardScreens.Army(Context(swapper.armyScreen));
            CardScreens.Collection(Context(swapper.collectionScreen));
            CardScreens.Upgrade(Context(swapper.upgradeScreen));
            CardScreens.Recycle(Context(swapper.recycleScreen));
            FactoryScreens.Factory(Context(swapper.factoryScreen));
            FactoryScreens.Shop(Context(swapper.rmtScreen));
            OnlineScreens.Friends(Context(swapper.friendScreen));
            BuildScoutingScreen(Context(swapper.scoutingScreen));
            OnlineScreens.Research(Context(swapper.researchScreen));
            BuildCombatScreen(Context(swapper.combatScreen));

            // the menu (the upgrade and combat screens are reached from inside other screens)
            GameObject buttons = overworld.transform.Find("Menu").gameObject;
            Build.Button(buttons, "ArmyButton", "Army", menu.switch_to_army_scene);
            Build.Button(buttons, "CollectionButton", "Collection", menu.switch_to_collection);
            Build.Button(buttons, "RecycleButton", "Recycle", menu.switch_to_recycle);
            Build.Button(buttons, "FactoryButton", "Factory", menu.switch_to_factory_const);
            Build.Button(buttons, "ShopButton", "Shop", () => menu.switch_to_rmtScene(""));
            Build.Button(buttons, "FriendsButton", "Friends", menu.switch_to_friend_scene);
            Build.Button(buttons, "ScoutingButton", "Scouting", menu.switch_to_scouting_scene);
            Build.Button(buttons, "ResearchButton", "Research", menu.switch_to_research_scene);

            ScreenContext ov = Context(overworld);
            BuildOverworldMap(ov);
            FactoryScreens.Overworld(ov); // after the map: the resource wells stand on its TileController
            OnlineScreens.Overworld(ov);
        }

        // The doors meet at the middle of the screen (camera half-height 5) and open off its top and bottom edges.
        static TransitionDoors Doors(GameObject canvas)
        {
            GameObject doorsObj = Build.Node(canvas, "TransitionDoors");
            TransitionDoors doors = doorsObj.AddComponent<TransitionDoors>();
            doors.gearSpinSpeed = 2f;
            doors.topSpeed = 12f;
            doors.gearAccelerationTime = 0.5f;
            doors.acceleration = 2f;
            doors.magnitude = 0.1f;

            doors.topStartPos = Mark(doorsObj, "TopOpen", 7.5f);
            doors.topEndPos = Mark(doorsObj, "TopClosed", 2.5f);
            doors.botStartPos = Mark(doorsObj, "BottomOpen", -7.5f);
            doors.botEndPos = Mark(doorsObj, "BottomClosed", -2.5f);
            doors.topDoor = Build.Image(doorsObj, "TopDoor", Build.Sprite("door_top"));
            doors.topDoor.transform.position = doors.topStartPos.transform.position;
            doors.botDoor = Build.Image(doorsObj, "BottomDoor", Build.Sprite("door_bottom"));
            doors.botDoor.transform.position = doors.botStartPos.transform.position;
            doors.gearLeft = Build.Image(doors.topDoor.gameObject, "GearLeft", Build.Sprite("gear"));
            doors.gearRight = Build.Image(doors.topDoor.gameObject, "GearRight", Build.Sprite("gear"));

            doors.clang = doorsObj.AddComponent<AudioSource>();
            // each closing leaves a copy of the spark where the doors meet, gone after a while
            GameObject spark = Build.Node(doorsObj, "Spark", false);
            spark.AddComponent<TimedObjectDestructor>().timeOut = 0.5f;
            doors.sparkEffects = new[] { spark };
            return doors;
        }

        static GameObject Mark(GameObject parent, string name, float y)
        {
            GameObject mark = Build.Node(parent, name);
            mark.transform.position = new Vector3(0f, y, 0f);
            return mark;
        }

        // Up while a screen loads behind the closed doors; shows one of its tips.
        static LoadingScreen Loading(GameObject canvas)
        {
            LoadingScreen loading = Build.Node(canvas, "LoadingScreen", false).AddComponent<LoadingScreen>();
            loading.loadingScreenData = new[] { LoadingTip() };
            return loading;
        }

        // the tip prefab (an asset, kept across scenes)
        static GameObject LoadingTip()
        {
            if (s_LoadingTip != null)
                return s_LoadingTip;
            using (Engine.AssetScope())
            {
                s_LoadingTip = new GameObject("LoadingTip", typeof(RectTransform));
                LoadingScreenData tip = s_LoadingTip.AddComponent<LoadingScreenData>();
                tip.background = Build.Sprite("loading_background");
                tip.icon = Build.Sprite("tip_icon");
                tip.tipTitle = "Loading...";
                tip.sentenceTip = "Tip: upgraded cards fight harder; send spare ones to the recycler.";
                Build.Image(s_LoadingTip, "Background", tip.background);
                Build.Image(s_LoadingTip, "Icon", tip.icon);
                Build.Text(s_LoadingTip, "Title", tip.tipTitle);
                Build.Text(s_LoadingTip, "Tip", tip.sentenceTip);
            }
            return s_LoadingTip;
        }
    }

    // A button's call wired in the inspector (Unity's persistent listener): its target and method are serialized
    // fields, so a copy made by Instantiate keeps them (a target inside the copied hierarchy becomes the copy's);
    // the call joins the button's onClick when the button wakes. Listeners added with AddListener are not copied,
    // so a button inside a screen template (copied on each visit) is wired with this instead.
    public class InspectorClick : MonoBehaviour
    {
        public Object target;
        public string method;

        public static void Wire(Button button, Object target, string method)
        {
            InspectorClick click = button.gameObject.AddComponent<InspectorClick>();
            click.target = target;
            click.method = method;
        }

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener((UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), target, method));
        }
    }
}
