// The developers' tools and test scenes, as the editor ran them (issue 11). Two typed commands:
//   scene NAME                        load a test scene (Application.LoadLevel); the log is echoed from then on, as the
//                                     editor's console shows it. `scene` alone lists them.
//   run PATH Component.method [ARG..] call a public method of that object's component, as the inspector did, and print
//                                     what it returns (components by their inspector fields); Type.method [ARG..]
//                                     calls a static one (e.g. UserData.convert_save_file_S_JSON), Type.field reads
//                                     a static field. ARGs are strings, numbers, or comma lists; a coroutine runs
//                                     until it ends.
// The scene "DevTools" holds the tools; the data they read (legacy decks, combat data, drop tables, map tiles) is
// registered in the Resources folders they load from.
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
            if (call.Length != 2)
                throw new ArgumentException("expected Component.method or Type.method, not " + words[0]);
            Type type = target?.GetType() ?? typeof(UserData).Assembly.GetType(call[0]) ?? throw new ArgumentException("no type " + call[0]);
            int argc = words.Count - 1;
            MemberInfo field = target == null && argc == 0 ? type.GetMember(call[1], BindingFlags.Public | BindingFlags.Static).FirstOrDefault() : null;
            if (field is FieldInfo f) return Describe(f.GetValue(null), 0);
            if (field is PropertyInfo p) return Describe(p.GetValue(null), 0);
            MethodInfo method = type.GetMethods(BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance))
                .FirstOrDefault(m => m.Name == call[1] && m.GetParameters().Length == argc)
                ?? throw new ArgumentException("no public " + call[1] + " with " + argc + " argument(s) on " + type.Name);
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[argc];
            for (int i = 0; i < argc; i++)
                args[i] = Argument(words[i + 1], parameters[i].ParameterType);

            object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            if (result is IEnumerator routine && target is MonoBehaviour behaviour)
            {
                behaviour.StartCoroutine(routine);
                Device.Settle();
                return "coroutine done";
            }
            Device.Settle();
            return method.ReturnType == typeof(void) ? "done" : Describe(result, 0);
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

            TempUserDataGenerator generator = Build.Add<TempUserDataGenerator>(tools, "TempUserDataGenerator");
            generator.oil = new UserData.ResourceTracker { curResourceCount = 500 };
            generator.steel = new UserData.ResourceTracker { curResourceCount = 500 };
            generator.currency = new UserData.ResourceTracker { curResourceCount = 1000 };
            generator.gem = new UserData.ResourceTracker { curResourceCount = 50 };
            generator.playerDeckData = Content.StarterDecks[0];
            generator.createList = true;
            generator.unitDataList = Content.Units.ToArray();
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

        static void BuildPvPTileData()
        {
            PvPTileData tile = TestObject<PvPTileData>("PvPTileData");
            tile.briefingScreen = Build.Add<BriefingScreen>(tile.gameObject, "BriefingScreen");
            tile.curCombatData = ToolData.CombatData[0];
        }
    }

    // What the tools load from Resources: decks in the old format (unit names), combat data, drop tables, map tiles.
    public static class ToolData
    {
        public static readonly List<CombatData> CombatData = new List<CombatData>();
        static bool s_Registered;

        public static void Register()
        {
            if (s_Registered)
                return;
            s_Registered = true;
            using (Engine.AssetScope())
            {
                Resources.Register("DeckData/Zone 1 Decks", OldDeck("Zone1_Player", "G00001", "Scout Car", "Light Tank", "Medium Tank").gameObject);
                Resources.Register("DeckData/Zone 1 Decks", OldDeck("Zone1_Enemy", "G00002", "Heavy Tank", "Tank Destroyer", "Field Howitzer").gameObject);

                CombatDrop drops = new GameObject("Zone1_Drops").AddComponent<CombatDrop>();
                drops.dropList = new List<CombatDrop.DropTableElement>
                {
                    new CombatDrop.DropTableElement { tableElementDes = "units", listOfDrops = new List<string> { "T00000002", "T00000003" }, dropChance = 30f },
                    new CombatDrop.DropTableElement { tableElementDes = "items", listOfDrops = new List<string> { "100001", "200001" }, dropChance = 70f },
                };
                Resources.Register("DropTable", drops.gameObject);

                CombatData.Add(Combat("Tutorial", "0_Tutorial Battle_1", 0, drops));
                CombatData.Add(Combat("Zone 1", "1_Outskirts_1", 1, drops));
                CombatData.Add(Combat("Zone 1", "1_Outskirts_2", 1, drops));

                TileData tile = new GameObject("Tile_1_1").AddComponent<TileData>();
                tile.combatData = new List<CombatData> { CombatData[1], CombatData[2] };
                Resources.Register("MapTileData", tile.gameObject);
            }
        }

        static DeckData OldDeck(string name, string generalID, params string[] unitNames)
        {
            DeckData deck = new GameObject(name).AddComponent<DeckData>();
            deck.generalName = generalID;
            deck.generalLevel = 1;
            deck.deckEntry = unitNames.Select(n => new DeckData.DeckEntry { unitID = n, levelNum = 1 }).ToList();
            return deck;
        }

        static CombatData Combat(string folder, string name, int chapter, CombatDrop drops)
        {
            CombatData combat = new GameObject(name).AddComponent<CombatData>();
            combat.mapName = name;
            combat.chapterNum = chapter;
            combat.playerDeckName = "Zone" + chapter + "_Player";
            combat.enemyDeckName = "Zone" + chapter + "_Enemy";
            combat.dropData = drops;
            Resources.Register("CombatData/" + folder, combat.gameObject);
            return combat;
        }
    }
}
