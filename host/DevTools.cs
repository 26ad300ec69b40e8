// The developers' tools and test scenes, as the editor ran them (issue 11). Two typed commands:
//   scene NAME                        load a test scene (Application.LoadLevel); the log is echoed from then on, as the
//                                     editor's console shows it. `scene` alone lists them.
//   run PATH Component.method [ARG..] call a public method of that object's component, as the inspector did, and print
//                                     what it returns (components by their inspector fields); Type.method [ARG..]
//                                     calls a static one (e.g. UserData.convert_save_file_S_JSON); a name that is
//                                     a field reads it (Component.field.field, Type.field). ARGs are strings,
//                                     numbers, or comma lists; a coroutine runs until it ends.
// The scene "DevTools" holds the tools (over the game's dictionaries); the data they read is registered in the
// Resources folders and bundles they load from (ToolData). Each test scene is its tester component on the objects it
// reads; the battle ones stand on the game's combat screen and battle content (host/BattleScreens.cs, BattleContent.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace ArmorBlitz.Host
{
    public static class DevTools
    {
        public const string ToolScene = "DevTools";

        // the host's command hook
        public static void Command(string command, string rest)
        {
            switch (command)
            {
                case "scene":
                    if (rest.Length == 0)
                    {
                        Console.Out.WriteLine(string.Join(", ", Scenes.TestSceneNames));
                        return;
                    }
                    Debug.Echo = true;
                    LoadScene(rest);
                    return;
                case "run":
                    Console.Out.WriteLine("=> " + Run(rest));
                    return;
            }
        }

        public static void LoadScene(string name)
        {
            if (!Scenes.RegisterTestScenes().Contains(name))
                throw new ArgumentException("no test scene " + name + " (" + string.Join(", ", Scenes.TestSceneNames) + ")");
            Application.LoadLevel(name);
            Device.Settle();
        }

        // `PATH Component.method ARG..` or `Type.method ARG..`: the call's result, described
        public static string Run(string rest)
        {
            List<string> words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            if (words.Count == 0)
                throw new ArgumentException("usage: run PATH Component.method [ARG..] | run Type.method [ARG..]");
            object target = null;
            if (!words[0].Contains('.'))
            {
                GameObject go = Device.Find(words[0]) ?? throw new ArgumentException("nothing active at " + words[0]);
                words.RemoveAt(0);
                if (words.Count == 0)
                    throw new ArgumentException("usage: run PATH Component.method [ARG..]");
                string componentName = words[0].Split('.')[0];
                target = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == componentName)
                    ?? throw new ArgumentException(words[0] + ": no " + componentName + " on " + go.name);
            }
            string[] call = words[0].Split('.');
            if (call.Length < 2)
                throw new ArgumentException("expected Component.method or Type.method, not " + words[0]);
            Type type = target?.GetType() ?? typeof(UserData).Assembly.GetType(call[0]) ?? throw new ArgumentException("no type " + call[0]);
            int argc = words.Count - 1;
            // Component.field.field... reads through the inspector fields; the last name is a method or a field
            for (int i = 1; i < call.Length; i++)
            {
                BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
                MemberInfo member = type.GetMember(call[i], MemberTypes.Field | MemberTypes.Property, flags).FirstOrDefault();
                if (member == null || (i == call.Length - 1 && argc > 0))
                {
                    if (i < call.Length - 1)
                        throw new ArgumentException("no public field " + call[i] + " on " + type.Name);
                    break;
                }
                target = member is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)member).GetValue(target);
                if (i == call.Length - 1)
                    return Describe(target, 0);
                type = target?.GetType() ?? throw new ArgumentException(call[i] + " is null");
            }
            MethodInfo method = type.GetMethods(BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance))
                .FirstOrDefault(m => m.Name == call[^1] && m.GetParameters().Length == argc)
                ?? throw new ArgumentException("no public " + call[^1] + " with " + argc + " argument(s) on " + type.Name);
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[argc];
            for (int i = 0; i < argc; i++)
                args[i] = Argument(words[i + 1], parameters[i].ParameterType);

            object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            if (result is IEnumerator routine && target is MonoBehaviour behaviour)
            {
                bool done = false;
                behaviour.StartCoroutine(Then(routine, () => done = true));
                Device.Settle();
                return done ? "coroutine done" : "coroutine still running";
            }
            Device.Settle();
            return method.ReturnType == typeof(void) ? "done" : Describe(result, 0);
        }

        static IEnumerator Then(IEnumerator routine, Action after)
        {
            yield return routine;
            after();
        }

        static object Argument(string word, Type type)
        {
            if (type == typeof(string)) return word;
            if (type == typeof(string[])) return word.Split(',');
            if (type.IsEnum) return Enum.Parse(type, word, true);
            return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        // A value as the inspector shows it: a component by its fields, a prefab by its components, a list one element
        // a line (at the top) or inline; objects inside another one by name.
        public static string Describe(object value, int depth)
        {
            switch (value)
            {
                case null: return "null";
                case string s: return depth == 0 ? s : "\"" + s + "\"";
                case UnityEngine.Object o when o == null: return "null";
                case GameObject go when depth == 0:
                    return go.name + " " + string.Join(" ", go.GetComponents<MonoBehaviour>().Select(c => Fields(c, 1)));
                case Component c when depth == 0: return c.name + " " + Fields(c, 1);
                case UnityEngine.Object o: return o.name;
                case IList list when depth == 0:
                    StringBuilder lines = new StringBuilder(list.Count + " item(s)");
                    for (int i = 0; i < list.Count; i++)
                        lines.Append("\n[" + i + "] ").Append(Describe(list[i], 0));
                    return lines.ToString();
                case IList list:
                    return "[" + string.Join(", ", list.Cast<object>().Select(v => Describe(v, depth + 1))) + "]";
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type == typeof(decimal) || depth > 4)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            return Fields(value, depth + 1);
        }

        // Type{field=value, ...}: the fields the inspector shows (public or [SerializeField], not hidden) of the game's class
        static string Fields(object value, int depth)
        {
            List<string> shown = new List<string>();
            for (Type t = value.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(HideInInspector)))
                        shown.Add(f.Name + "=" + Describe(f.GetValue(value), depth));
            return value.GetType().Name + "{" + string.Join(", ", shown) + "}";
        }
    }

    public static partial class Scenes
    {
        static readonly Dictionary<string, Action> s_TestScenes = new Dictionary<string, Action>
        {
            [DevTools.ToolScene] = BuildToolScene,
            ["TimeTester"] = () => TestObject<TimeTester>("TimeTester"),
            ["AchievementEventTester"] = () => TestObject<AchievementEventTester>("AchievementEventTester"),
            ["JSONBehaviorTest"] = () => TestObject<JSONBehaviorTest>("JSONBehaviorTest"),
            ["ArcedProjectileTest"] = BuildArcedProjectileTest,
            ["PvPTileData"] = BuildPvPTileData,
            ["DeckRestoreServer"] = () => TestObject<DeckRestoreServer>("DeckRestoreServer"),
            ["CombatInitializerInjector"] = BuildCombatInitializerInjector,
            ["OfflineCombatTester"] = BuildOfflineCombatTester,
            ["AutomatedBattleTester"] = BuildAutomatedBattleTester,
            ["UnitTesterScript"] = BuildUnitTester,
            ["ConJaNaiBattleInitializer"] = BuildConJaNaiBattle,
        };

        public static IEnumerable<string> TestSceneNames => s_TestScenes.Keys;

        // adds the test scenes to the scenes Application.LoadLevel builds (once), with the data the tools read
        public static IEnumerable<string> RegisterTestScenes()
        {
            Register();
            if (!s_Builders.ContainsKey(DevTools.ToolScene))
            {
                ToolData.Register();
                foreach (KeyValuePair<string, Action> scene in s_TestScenes)
                    s_Builders[scene.Key] = scene.Value;
            }
            return s_TestScenes.Keys;
        }

        static T TestObject<T>(string name) where T : Component => Build.Root(name).AddComponent<T>();

        // ---- the tools, one object each, over the game's dictionaries ----
        static void BuildToolScene()
        {
            GameObject services = Services(out UnitDictionary units);
            GameObject tools = Build.Root("Tools");

            UnitCreationTool unitTool = Build.Add<UnitCreationTool>(tools, "UnitCreationTool");
            unitTool.curUnitCounter = Content.Units.Count + 1; // the next unit's number

            DeckDataConversionTool deckTool = Build.Add<DeckDataConversionTool>(tools, "DeckDataConversionTool");
            deckTool.unitDictionary = units;
            deckTool.generalDictionary = services.GetComponent<GeneralDictionary>();
            deckTool.unitCreationTool = unitTool;

            Build.Add<TileDataModifierTool>(tools, "TileDataModifierTool");
            Build.Add<CombatDataConversionTool>(tools, "CombatDataConversionTool");
            Build.Add<DropTableConversionTool>(tools, "DropTableConversionTool").unitDictionary = units;

            // the drop table being made sits on the tool's object
            GameObject dropObj = Build.Node(tools, "DropTableCreationTool");
            DropTableCreationTool dropTool = dropObj.AddComponent<DropTableCreationTool>();
            dropTool.currentDropTable = dropObj.AddComponent<CombatDrop>();
            dropTool.currentDropTable.dropList = new List<CombatDrop.DropTableElement>
            {
                new CombatDrop.DropTableElement { tableElementDes = "units", listOfDrops = new List<string> { "T00000004", "T00000005" }, dropChance = 40f },
                new CombatDrop.DropTableElement { tableElementDes = "items", listOfDrops = new List<string> { "100001", "200001", "300001" }, dropChance = 60f },
            };
            dropTool.unitDictionary = units;
            dropTool.itemDictionary = services.GetComponent<ItemDictionary>();
            dropTool.unitCreationTool = unitTool;

            TempUserDataGenerator generator = TestPlayer(tools, "TempUserDataGenerator");
            generator.createList = true;
        }

        // ---- test scenes ----

        // a shell fired from 2 m up, 45 degrees towards a point 12 m away
        static void BuildArcedProjectileTest()
        {
            ArcedProjectileTest shell = TestObject<ArcedProjectileTest>("ArcedProjectile");
            shell.transform.position = new Vector3(0f, 2f, 0f);
            shell.transform.LookAt(new Vector3(10f, 12f, 0f));
            shell.projectileSpeed = 10f;
            shell.targetPosition = new Vector3(12f, 0f, 0f);
            shell.errorMultiplier = 1f;
        }

        // ---- battle test scenes, over the game's combat screen (host/BattleScreens.cs) ----

        // the game's combat screen on a canvas, or built into a prefab root; its initializer
        static CombatInitializer CombatScreen(GameObject services, GameObject prefab = null)
        {
            GameObject canvas = prefab == null ? Build.Root("Canvas") : null;
            GameObject screen = prefab ?? Build.Node(canvas, "CombatScreen");
            SceneObjectSwapperAccScript swapper = services.AddComponent<SceneObjectSwapperAccScript>();
            swapper.uiScreenSwapper = services.AddComponent<UIScreenSwapper>(); // the result screen's exit: no overworld to swap in
            BuildCombatScreen(new ScreenContext { screen = screen, canvas = canvas, services = services, swapper = swapper });
            return screen.transform.Find("CombatInitializer").GetComponent<CombatInitializer>();
        }

        // what a battle's result screen reports to, as in the game's overworld: the server's network managers (no event
        // running), the player signed in as the developers' test user (AchievementEventTester's)
        static void ResultServices(GameObject services)
        {
            UserData.userEmail = "EDITOR_TEST";
            services.AddComponent<MainNetworkManager>();
            services.AddComponent<AchievementsLogNetworkManager>();
            services.AddComponent<AchievementEventNetworkManager>();
        }

        // the player's side made from a starter deck, as the editor's tests did
        static TempUserDataGenerator TestPlayer(GameObject parent, string name = "TestPlayer")
        {
            TempUserDataGenerator generator = Build.Add<TempUserDataGenerator>(parent, name);
            generator.oil = new UserData.ResourceTracker { curResourceCount = 500 };
            generator.steel = new UserData.ResourceTracker { curResourceCount = 500 };
            generator.currency = new UserData.ResourceTracker { curResourceCount = 1000 };
            generator.gem = new UserData.ResourceTracker { curResourceCount = 50 };
            generator.playerDeckData = Content.StarterDecks[0];
            generator.unitDataList = Content.Units.ToArray();
            return generator;
        }

        // CombatInitializer's test branch: the injector hands it the test combat and switches it on
        static void BuildCombatInitializerInjector()
        {
            GameObject services = Services(out _);
            ResultServices(services);
            CombatInitializer init = CombatScreen(services);
            init.enabled = false;
            init.playerDataGenerator = TestPlayer(services);
            CombatInitializerInjector injector = TestObject<CombatInitializerInjector>("CombatInitializerInjector");
            injector.combatInitializer = init;
            injector.testCombatData = BattleContent.Combats[0];
        }

        // OfflineCombatTester in the initializer's place, with the same inspector values, a test combat and player deck
        static void BuildOfflineCombatTester()
        {
            GameObject services = Services(out _);
            ResultServices(services);
            CombatInitializer init = CombatScreen(services);
            init.enabled = false;
            OfflineCombatTester tester = init.gameObject.AddComponent<OfflineCombatTester>();
            foreach (FieldInfo field in typeof(OfflineCombatTester).GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (typeof(CombatInitializer).GetField(field.Name) is FieldInfo same && same.FieldType == field.FieldType)
                    field.SetValue(tester, same.GetValue(init));
            tester.playerDataGenerator = TestPlayer(services);
            tester._TESTCOMBATDATA = BattleContent.Combats[0];
            tester._TESTPLAYERDECKDATA = Content.StarterDecks[0];
        }

        // battle after battle: random maps, combats, decks of 15 at one level, both sides deploying by themselves
        static void BuildAutomatedBattleTester()
        {
            GameObject services = Services(out UnitDictionary units);
            AutomatedBattleTester tester = TestObject<AutomatedBattleTester>("AutomatedBattleTester");
            using (Engine.AssetScope())
            {
                tester.combatScene = new GameObject("CombatScene", typeof(RectTransform));
                CombatScreen(services, tester.combatScene);
            }
            tester.userDataGenerator = TestPlayer(services);
            tester.tempDeckHolder = Build.Add<DeckData>(tester.gameObject, "AIDeck");
            tester.unitLevel = 5;
            AssetBundle map = AssetBundle.LoadFromFile(BattleContent.MapBundle);
            tester.combatMapPool = new[] { (GameObject)map.LoadAsset(BattleContent.TerrainName, typeof(GameObject)) };
            tester.battleDataPool = new[] { (GameObject)map.LoadAsset(BattleContent.MapName, typeof(GameObject)) };
            tester.combatDataPool = BattleContent.Combats.ToArray();
            tester.unitDictionary = units;
            tester.genDataPool = Content.Generals.Select(g => g.gameObject).ToArray();
        }

        // two copies of one unit facing each other, locked on
        static void BuildUnitTester()
        {
            Services(out _);
            UnitTesterScript tester = TestObject<UnitTesterScript>("UnitTester");
            tester.charUnitData = Content.Units[5];
            tester.testDuration = 30f;
        }

        // the older initializer: the combat looked up by the player's current combat name (UserData.combatNameRef, set
        // with CombatInitializer.curData by a campaign battle's start; the first combat if none was), on a map already in
        // the scene whose sides are wired in the inspector to the battle's HUD, cameras and result screen (the game's
        // combat screen, its own initializer off) as CombatInitializer wires them at run time; no start animation
        static void BuildConJaNaiBattle()
        {
            GameObject services = Services(out UnitDictionary units);
            units.initialize_game_loading(); // the result screen's drop looks units up here (the login does it in the game)
            ResultServices(services);
            if (string.IsNullOrEmpty(UserData.combatNameRef))
                UserData.combatNameRef = BattleContent.Combats[0].name;
            CombatInitializer.curData = BattleContent.Combats.Find(c => c.name == UserData.combatNameRef); // set with it
            CombatInitializer ui = CombatScreen(services);
            ui.enabled = false;
            ui.combatPrepAnimation.gameObject.SetActive(false);
            ui.combatAudioController.play_ref_audio(0); // the scene's battle music, which the result screen stops
            ui.canvasResult.curCombatData = CombatInitializer.curData;
            CombatInitializer.combatSceneObj = ui.transform.parent.gameObject;
            CombatInitializer.uiCamAcc = ui.uiCam;

            ConJaNaiBattleInitializer starter = TestObject<ConJaNaiBattleInitializer>("ConJaNaiBattleInitializer");
            starter.playerDataGenerator = TestPlayer(services);
            starter.combatData = starter.gameObject.AddComponent<CombatDataDictionary>();
            starter.combatData.chapterList = new List<CombatDataDictionary.CombatChapter>
            {
                new CombatDataDictionary.CombatChapter { combatDataList = new List<CombatData>(BattleContent.Combats) },
            };
            AssetBundle bundle = AssetBundle.LoadFromFile(BattleContent.MapBundle);
            GameObject map = UnityEngine.Object.Instantiate((GameObject)bundle.LoadAsset(BattleContent.MapName, typeof(GameObject)), ui.transform.parent);
            UnityEngine.Object.Instantiate((GameObject)bundle.LoadAsset(BattleContent.TerrainName, typeof(GameObject)), map.transform);
            CombatBaseScript combat = starter.combatScript = map.GetComponent<CombatBaseScript>();
            combat.enabled = false;
            combat.combatStatusUICam = ui.combatInfoCam.gameObject;
            combat.combatResultUI = ui.canvasResult;
            combat.combatUI = ui.canvasObjLibrary.gameObject;
            combat.rangeFinder = ui.rangeDisplay;
            starter.simpleAI = (SimpleAILogic)combat.p3Logic;
            starter.simpleAI.meteorPrefab = ui.meteorDropPrefab;
            PlayerLogic player = (PlayerLogic)combat.p1Logic;
            (player.itemDictionary, player.dropIndicator, player.uiCam) = (ui.itemDictionary, ui.dropIndicator, ui.uiCam);
            (player.abilitySlot0, player.abilitySlot1) = (ui.canvasObjLibrary.abilitySlot0, ui.canvasObjLibrary.abilitySlot1);
            player.cardSpawnPos = ui.canvasObjLibrary.cardSpawnPos;
            foreach (var (side, info) in new[] { (combat.p1Logic, ui.canvasObjLibrary.p1Info), (combat.p3Logic, ui.canvasObjLibrary.p3Info) })
            {
                (side.playerGeneral, side.generalPortrait, side.infoDisplay) = (info.generalStatus, info.generalImage, info.playerInfo);
                side.infoDisplay.playerLogic = side;
                (side.unitDictionary, side.generalDictionary) = (ui.gameDataLibrary.unitDictionary, ui.gameDataLibrary.genDictionary);
                (side.combatInfoCam, side.generalHPBar) = (ui.combatInfoCam, ui.generalInfoDisplay);
            }
        }

        static void BuildPvPTileData()
        {
            PvPTileData tile = TestObject<PvPTileData>("PvPTileData");
            tile.briefingScreen = Build.Add<BriefingScreen>(tile.gameObject, "BriefingScreen");
            tile.curCombatData = BattleContent.Combats[0];
        }
    }

    // What the tools load from Resources: the battle content's combats (host/BattleContent.cs), their drop tables and
    // map tiles in the form before TileDataModifierTool (combat references), two decks in the old form (unit names);
    // the unit models in the bundle UnitTesterScript reads; the combats' test player deck (a starter deck).
    public static class ToolData
    {
        static bool s_Registered;

        public static void Register()
        {
            if (s_Registered)
                return;
            s_Registered = true;
            BattleContent.Register();
            using (Engine.AssetScope())
            {
                Resources.Register("DeckData/Zone 1 Decks", OldDeck("Zone1_Player", "G00001", "Scout Car", "Light Tank", "Medium Tank"));
                Resources.Register("DeckData/Zone 1 Decks", OldDeck("Zone1_Reserve", "G00002", "Heavy Tank", "Tank Destroyer", "Field Howitzer"));

                foreach (CombatData combat in BattleContent.Combats)
                {
                    if (string.IsNullOrEmpty(combat.playerDeckName))
                        combat.playerDeckName = Content.StarterDecks[0].name;
                    Resources.Register("CombatData/Zone " + combat.chapterNum, combat.gameObject);
                }
                foreach (CombatDrop drops in BattleContent.Combats.Select(c => c.dropData).Distinct())
                    Resources.Register("DropTable", drops.gameObject);
                foreach (var (tileID, _, combats) in BattleContent.Tiles)
                {
                    TileData tile = new GameObject(tileID).AddComponent<TileData>();
                    tile.combatData = combats.Select(name => BattleContent.Combats.Find(c => c.name == name)).ToList();
                    Resources.Register("MapTileData", tile.gameObject);
                }

                AssetBundle models = new AssetBundle();
                foreach (UnitData unit in Content.Units)
                    models.Add(unit.name + "_model", AssetBundle.LoadFromFile(unit.name).LoadAsset(unit.name + "_model", typeof(GameObject)));
                AssetBundle.Register("unit_object_data", models);
            }
        }

        static GameObject OldDeck(string name, string generalID, params string[] unitNames)
        {
            DeckData deck = new GameObject(name).AddComponent<DeckData>();
            deck.generalName = generalID;
            deck.generalLevel = 1;
            deck.deckEntry = unitNames.Select(n => new DeckData.DeckEntry { unitID = n, levelNum = 1 }).ToList();
            return deck.gameObject;
        }
    }
}
