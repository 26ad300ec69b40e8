// The game's content in its plainest working form, built in code as prefabs (assets: no life cycle, kept across
// scenes) and registered where the game's code loads them from:
//   unit prefabs (UnitData with BaseUnitStat): asset bundle named after the unit ID, holding the prefab and its art;
//   items (Item): asset bundle "item"; decks (DeckData): asset bundle "deckdata";
//   generals (GeneralData), icons, the starter decks and UI prefabs: referenced by the scenes' inspector values.
// Missing art is a blank Sprite.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ArmorBlitz.Host
{
    public static class Content
    {
        public static readonly List<UnitData> Units = new List<UnitData>();
        public static readonly List<GeneralData> Generals = new List<GeneralData>();
        public static readonly List<Item> Items = new List<Item>();
        public static readonly List<DeckData> StarterDecks = new List<DeckData>();
        public static DeckData NewPlayerDeck;
        public static readonly List<IconDictionary.IconItem> Icons = new List<IconDictionary.IconItem>();

        // UI prefabs
        public static GameObject SmallCard;
        public static GameObject SecretaryText;

        // what a unit is for, shown in the character selection
        public static readonly Dictionary<string, string> UnitRoles = new Dictionary<string, string>();

        static bool s_Registered;

        public static void Register()
        {
            if (s_Registered)
                return;
            s_Registered = true;

            using (Engine.AssetScope())
            {
                Unit("T00000001", "Scout Car", "Pip", UnitData.TankTypes.LIGHT_TANK, 1, 2, 120, 4, 14, 18, 8f, "Fast and cheap: first to the fight.");
                Unit("T00000002", "Light Tank", "Wren", UnitData.TankTypes.LIGHT_TANK, 1, 3, 180, 8, 20, 14, 6f, "Quick flanker with a light gun.");
                Unit("T00000003", "Medium Tank", "Mabel", UnitData.TankTypes.MEDIUM_TANK, 2, 4, 300, 14, 32, 12, 4.5f, "The backbone of any army.");
                Unit("T00000004", "Heavy Tank", "Bruno", UnitData.TankTypes.HEAVY_TANK, 3, 6, 520, 26, 46, 14, 3f, "Slow, thick armour, heavy gun.");
                Unit("T00000005", "Tank Destroyer", "Kestrel", UnitData.TankTypes.TANK_DESTROYER, 2, 5, 240, 12, 58, 18, 4f, "Long gun that pierces armour.");
                Unit("T00000006", "Field Howitzer", "Thunder", UnitData.TankTypes.ARTILLERY, 2, 5, 160, 4, 40, 30, 2.5f, "Shells the enemy from afar.");

                General("G00001", "Hale");
                General("G00002", "Ortega");
                General("G00003", "Novak");

                ItemPrefab("100001", "Gun Sight", Item.ItemType.OFFENSIVE, "SIGHT", item => item.accuracyIncrease = 5f);
                ItemPrefab("200001", "Armour Plate", Item.ItemType.DEFENSIVE, "PLATE", item => item.evasionIncrease = 3f);
                ItemPrefab("300001", "Tuned Engine", Item.ItemType.MOBILITY, "ENGINE", item => item.movementIncrease = 5f);

                StarterDecks.Add(Deck("StarterDeck_Hale", "G00001", "T00000001", "T00000002", "T00000003"));
                StarterDecks.Add(Deck("StarterDeck_Ortega", "G00002", "T00000002", "T00000004", "T00000005"));
                StarterDecks.Add(Deck("StarterDeck_Novak", "G00003", "T00000001", "T00000003", "T00000006"));
                // a new player's general until a starter deck is picked: no general, no units
                NewPlayerDeck = Deck("NewPlayerDeck", "");
                NewPlayerDeck.maxTankCost = 50;

                AssetBundle decks = new AssetBundle();
                foreach (DeckData deck in StarterDecks)
                    decks.Add(deck.name, deck.gameObject);
                AssetBundle.Register("deckdata", decks);

                AssetBundle items = new AssetBundle();
                foreach (Item item in Items)
                    items.Add(item.name, item.gameObject);
                AssetBundle.Register("item", items);

                Icons.Add(new IconDictionary.IconItem { iconID = "achievement_fallback", iconSprite = Build.Sprite("achievement_fallback") });

                SmallCard = SmallCardPrefab();
                SecretaryText = SecretaryTextPrefab();
            }
        }

        static void Unit(string id, string name, string nickname, UnitData.TankTypes type, int rarity, int cost, int hp, int armor, int damage,
            float range, float moveSpeed, string role)
        {
            GameObject go = new GameObject(id);
            BaseUnitStat stat = go.AddComponent<BaseUnitStat>();
            stat.baseStat = new BaseUnitStat.UnitStats { hp = hp, armor = armor, damage = damage };
            stat.statGrowth = new BaseUnitStat.UnitStats { hp = hp / 10, armor = 1 + armor / 10, damage = damage / 10 };

            UnitData unit = go.AddComponent<UnitData>();
            unit.myData = new UnitData.TankData
            {
                unitName = name, //the model
                normalName = nickname, //the crew's name for it
                rarity = rarity,
                level = 1,
                tankCost = cost,
                tankFaceSpriteName = id + "_face",
                tankCardSpriteName = id + "_card",
                tankPortraitSpriteName = id + "_portrait",
                unitScalingStat = stat,
                tankType = type,
                searchRadius = range + 6f,
                attackSpd = 0.5f,
                range = range,
                evasion = 5f,
                accuracy = 80,
                moveSpeed = moveSpeed,
                moveAnimationSpeedMod = 1f,
                turnSpeed = 90f,
                critRate = 5f,
                critHit = 50f,
                attackDegree = 15f,
                repairCostCredit = 20 * rarity,
                repairCostMetal = 10 * rarity,
                dialogueData = new TextAsset(
                    "TAP:" + nickname + " reporting, Commander.\n" +
                    "TAP:" + nickname + " here. All crews are ready.\n" +
                    "ANNOYED:Commander, we have a war to win.\n"),
                unitObjectNameList = new List<string> { id + "_model" },
                variableAttackList = new List<UnitData.AttackInfo>(),
            };

            AssetBundle bundle = new AssetBundle();
            bundle.Add(id, go);
            bundle.Add(id + "_face", Build.Sprite(id + "_face"));
            bundle.Add(id + "_card", Build.Sprite(id + "_card"));
            bundle.Add(id + "_portrait", Build.Sprite(id + "_portrait"));
            AssetBundle.Register(id, bundle);

            Units.Add(unit);
            UnitRoles[id] = role;
        }

        static void General(string id, string name)
        {
            GeneralData general = new GameObject(id).AddComponent<GeneralData>();
            general.generalName = name;
            general.GeneralSprite = Build.Sprite(id + "_portrait");
            general.GeneralFullBodySprite = Build.Sprite(id + "_fullbody");
            general.abilityList = new List<AimActivationAbility>();
            Generals.Add(general);
        }

        static void ItemPrefab(string id, string name, Item.ItemType type, string subType, System.Action<Item> stats)
        {
            Item item = new GameObject(id).AddComponent<Item>();
            item.itemName = name;
            item.itemSprite = Build.Sprite(id);
            item.itemType = type;
            item.itemSubType = subType;
            item.itemTier = 1;
            item.sellCost = 50;
            item.sellMetalCost = 20;
            item.repCost = 30;
            stats(item);
            Items.Add(item);
        }

        static DeckData Deck(string name, string generalID, params string[] unitIDs)
        {
            DeckData deck = new GameObject(name).AddComponent<DeckData>();
            deck.generalName = generalID;
            deck.generalLevel = 1;
            List<DeckData.UnitEntry> units = new List<DeckData.UnitEntry>();
            foreach (string unitID in unitIDs)
                units.Add(new DeckData.UnitEntry { unitID = unitID, unitCount = 1 });
            deck.modifiedDeckData = new DeckData.DeckDataRevamp { genName = generalID, genLevel = 1, unitIDList = units };
            return deck;
        }

        // the small unit card (collection, army, character selection)
        static GameObject SmallCardPrefab()
        {
            GameObject card = Build.Node(null, "SmallCard");
            SmallCardDisplay display = card.AddComponent<SmallCardDisplay>();
            display.unitBGDisplay = Build.Image(card, "Background");
            display.unitFrameDisplay = Build.Image(card, "Frame");
            display.unitPortraitDisplay = Build.Image(card, "Portrait");
            display.unitTypeDisplay = Build.Image(card, "Type");
            display.unitRarityDisplay = Build.Image(card, "Rarity");
            display.unitCostTextDisplay = Build.Tmp(card, "Cost");
            display.levelDisplay = Build.Tmp(card, "Level");
            display.lockIconDisplay = Build.Image(card, "Lock", null, false);
            display.equippedIndicator = Build.Node(card, "Equipped", false);
            display.itemIndicators = new[] { Build.Image(card, "Item0", null, false), Build.Image(card, "Item1", null, false), Build.Image(card, "Item2", null, false) };
            display.itemTypeColor = new[] { Color.red, Color.blue, Color.green };
            display.destroyedCard = Build.Node(card, "Destroyed", false);
            display.timeSpanDisplay = Build.Node(display.destroyedCard, "RepairTime").AddComponent<TimeSpanDisplay>();
            display.timeSpanDisplay.gameObject.AddComponent<TextMeshProUGUI>();
            display.unitBG = Build.Sprites("card_bg_", 5);
            display.unitFrame = Build.Sprites("card_frame_", 5);
            display.unitType = Build.Sprites("card_type_", 5);
            display.unitRaritySprites = Build.Sprites("card_rarity_", 5);
            return card;
        }

        // one speech bubble line of the secretary
        static GameObject SecretaryTextPrefab()
        {
            GameObject line = Build.Node(null, "SecretaryText");
            line.AddComponent<Text>();
            line.AddComponent<SecretaryTextMessage>().displayDuration = 4f;
            return line;
        }
    }
}
