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
    /// <summary>
    /// Holds the game's content as static lists and fields. Register fills most of them once, while
    /// the card-screen, factory and shop prefabs further down are each built the first time their
    /// property is read and then cached, so every later read returns the same object.
    /// </summary>
    public static class Content
    {
        /// <summary>
        /// Filled by Unit in call order, so indices follow the calls in Register: Units[0] is the
        /// Scout Car and Units[5] the Field Howitzer, which the unit tester scene picks.
        /// </summary>
        public static readonly List<UnitData> Units = new List<UnitData>();
        public static readonly List<GeneralData> Generals = new List<GeneralData>();
        public static readonly List<Item> Items = new List<Item>();
        /// <summary>
        /// Order matters: StarterDecks[0] is Hale's deck, which the test scenes and ToolData use as
        /// the player's deck.
        /// </summary>
        public static readonly List<DeckData> StarterDecks = new List<DeckData>();
        /// <summary>
        /// Built like a starter deck but never added to StarterDecks, so it is not in the
        /// "deckdata" bundle made below.
        /// </summary>
        public static DeckData NewPlayerDeck;
        public static readonly List<IconDictionary.IconItem> Icons = new List<IconDictionary.IconItem>();

        // UI prefabs
        public static GameObject SmallCard;
        /// <summary>
        /// One line of the secretary's speech, with a Text and a SecretaryTextMessage on the same
        /// object.
        /// </summary>
        public static GameObject SecretaryText;

        // what a unit is for, shown in the character selection
        public static readonly Dictionary<string, string> UnitRoles = new Dictionary<string, string>();

        /// <summary>
        /// Set before any content is made, so a second call to Register returns at once. A call
        /// made while the first is still running also returns at once. If the body throws, the flag
        /// stays set and nothing is rebuilt.
        /// </summary>
        static bool s_Registered;

        /// <summary>
        /// Must run before the game's code loads the "deckdata", "item" or per-unit bundles,
        /// because those bundles are only registered here.
        /// </summary>
        public static void Register()
        {
            if (s_Registered)
                return;
            s_Registered = true;

            // Every object made inside this scope is one of the file's prefabs, so none of them is
            // placed in the scene being built.
            using (Engine.AssetScope())
            {
                // Arguments in order are ID, model name, nickname, type, rarity, cost, hp, armor,
                // damage, range, move speed and role text. Each call also registers an asset
                // bundle named after the ID.
                Unit("T00000001", "Scout Car", "Pip", UnitData.TankTypes.LIGHT_TANK, 1, 2, 120, 4, 14, 18, 8f, "Fast and cheap: first to the fight.");
                Unit("T00000002", "Light Tank", "Wren", UnitData.TankTypes.LIGHT_TANK, 1, 3, 180, 8, 20, 14, 6f, "Quick flanker with a light gun.");
                Unit("T00000003", "Medium Tank", "Mabel", UnitData.TankTypes.MEDIUM_TANK, 2, 4, 300, 14, 32, 12, 4.5f, "The backbone of any army.");
                Unit("T00000004", "Heavy Tank", "Bruno", UnitData.TankTypes.HEAVY_TANK, 3, 6, 520, 26, 46, 14, 3f, "Slow, thick armour, heavy gun.");
                Unit("T00000005", "Tank Destroyer", "Kestrel", UnitData.TankTypes.TANK_DESTROYER, 2, 5, 240, 12, 58, 18, 4f, "Long gun that pierces armour.");
                Unit("T00000006", "Field Howitzer", "Thunder", UnitData.TankTypes.ARTILLERY, 2, 5, 160, 4, 40, 30, 2.5f, "Shells the enemy from afar.");

                // Generals go only into the Generals list, not into any bundle; the scenes reach
                // them through their inspector values.
                General("G00001", "Hale");
                General("G00002", "Ortega");
                General("G00003", "Novak");

                // The lambda sets the one bonus each item gives, after ItemPrefab has filled the
                // fields every item shares.
                ItemPrefab("100001", "Gun Sight", Item.ItemType.OFFENSIVE, "SIGHT", item => item.accuracyIncrease = 5f);
                ItemPrefab("200001", "Armour Plate", Item.ItemType.DEFENSIVE, "PLATE", item => item.evasionIncrease = 3f);
                ItemPrefab("300001", "Tuned Engine", Item.ItemType.MOBILITY, "ENGINE", item => item.movementIncrease = 5f);

                // A deck's name becomes its key in the "deckdata" bundle, so these names are what
                // the game's code asks that bundle for.
                StarterDecks.Add(Deck("StarterDeck_Hale", "G00001", "T00000001", "T00000002", "T00000003"));
                StarterDecks.Add(Deck("StarterDeck_Ortega", "G00002", "T00000002", "T00000004", "T00000005"));
                StarterDecks.Add(Deck("StarterDeck_Novak", "G00003", "T00000001", "T00000003", "T00000006"));
                // a new player's general until a starter deck is picked: no general, no units
                NewPlayerDeck = Deck("NewPlayerDeck", "");
                // Only this deck gets a cost cap; the starter decks keep DeckData's default.
                NewPlayerDeck.maxTankCost = 50;

                // Registered after all three starter decks exist, because the bundle is filled
                // from the list as it stands at this point.
                AssetBundle decks = new AssetBundle();
                foreach (DeckData deck in StarterDecks)
                    decks.Add(deck.name, deck.gameObject);
                AssetBundle.Register("deckdata", decks);

                AssetBundle items = new AssetBundle();
                // Keyed by item.name, which is the GameObject's name, the ID such as "100001", not
                // the display name in itemName.
                foreach (Item item in Items)
                    items.Add(item.name, item.gameObject);
                AssetBundle.Register("item", items);

                // Only a fallback icon is registered, under the same ID as its blank sprite.
                Icons.Add(new IconDictionary.IconItem { iconID = "achievement_fallback", iconSprite = Build.Sprite("achievement_fallback") });

                // Made last, inside the same asset scope as the content above.
                SmallCard = SmallCardPrefab();
                SecretaryText = SecretaryTextPrefab();
            }
        }

        /// <summary>
        /// Builds one GameObject, named by the ID, that carries both BaseUnitStat and UnitData.
        /// UnitData points back to the stat component, and the object is registered as the unit's
        /// bundle.
        /// </summary>
        static void Unit(string id, string name, string nickname, UnitData.TankTypes type, int rarity, int cost, int hp, int armor, int damage,
            float range, float moveSpeed, string role)
        {
            GameObject go = new GameObject(id);
            BaseUnitStat stat = go.AddComponent<BaseUnitStat>();
            stat.baseStat = new BaseUnitStat.UnitStats { hp = hp, armor = armor, damage = damage };
            // Growth is a tenth of each base stat, using integer division, and armor gets one more
            // so it never grows by zero. For the Scout Car (120, 4, 14) this gives hp 12, armor 1
            // and damage 1.
            stat.statGrowth = new BaseUnitStat.UnitStats { hp = hp / 10, armor = 1 + armor / 10, damage = damage / 10 };

            UnitData unit = go.AddComponent<UnitData>();
            // Derived values: searchRadius is range plus 6 (Scout Car: 18 becomes 24), and both
            // repair costs scale with rarity (Heavy Tank, rarity 3: 60 credit and 30 metal). The
            // sprite and model names must match the bundle keys added below.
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

            // The bundle holds the prefab under the bare ID, plus the three sprites and the model
            // under the same suffixed names stored in myData, so lookups by those names find them.
            AssetBundle bundle = new AssetBundle();
            bundle.Add(id, go);
            bundle.Add(id + "_face", Build.Sprite(id + "_face"));
            bundle.Add(id + "_card", Build.Sprite(id + "_card"));
            bundle.Add(id + "_portrait", Build.Sprite(id + "_portrait"));
            // The model's key, ID plus "_model", is the one entry of unitObjectNameList, and
            // ToolData reads it back under that key.
            bundle.Add(id + "_model", UnitModel(id));
            AssetBundle.Register(id, bundle);

            // Calling Unit twice with the same ID would add a second Units entry but overwrite the
            // role in UnitRoles, and it would register the bundle name again.
            Units.Add(unit);
            UnitRoles[id] = role;
        }

        /// <summary>
        /// The GameObject is named by the ID, such as "G00001", which is what decks store in
        /// generalName; generalName on GeneralData holds the display name. The ability list starts
        /// empty.
        /// </summary>
        static void General(string id, string name)
        {
            GeneralData general = new GameObject(id).AddComponent<GeneralData>();
            general.generalName = name;
            general.GeneralSprite = Build.Sprite(id + "_portrait");
            general.GeneralFullBodySprite = Build.Sprite(id + "_fullbody");
            general.abilityList = new List<AimActivationAbility>();
            Generals.Add(general);
        }

        /// <summary>
        /// Items share fixed tier, sell and repair values. The stats callback runs last, so it
        /// could also override any of them.
        /// </summary>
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

        /// <summary>
        /// Fills both deck forms, the general fields and modifiedDeckData, with the same general ID
        /// and level 1. Each unit ID gets its own entry with count 1, so an ID listed twice becomes
        /// two entries.
        /// </summary>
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
            // A null parent leaves the card unparented, and Build.Node does not add it to Build's
            // root list, so Build.Wake never touches it.
            GameObject card = Build.Node(null, "SmallCard");
            SmallCardDisplay display = card.AddComponent<SmallCardDisplay>();
            display.unitBGDisplay = Build.Image(card, "Background");
            display.unitFrameDisplay = Build.Image(card, "Frame");
            display.unitPortraitDisplay = Build.Image(card, "Portrait");
            display.unitTypeDisplay = Build.Image(card, "Type");
            display.unitRarityDisplay = Build.Image(card, "Rarity");
            display.unitCostTextDisplay = Build.Tmp(card, "Cost");
            display.levelDisplay = Build.Tmp(card, "Level");
            // The lock, equipped marker, item indicators and destroyed overlay are made inactive,
            // so a fresh card shows none of them.
            display.lockIconDisplay = Build.Image(card, "Lock", null, false);
            display.equippedIndicator = Build.Node(card, "Equipped", false);
            display.itemIndicators = new[] { Build.Image(card, "Item0", null, false), Build.Image(card, "Item1", null, false), Build.Image(card, "Item2", null, false) };
            display.itemTypeColor = new[] { Color.red, Color.blue, Color.green };
            display.destroyedCard = Build.Node(card, "Destroyed", false);
            // RepairTime sits under the inactive Destroyed node, so it is hidden along with it.
            // Its TimeSpanDisplay and its text share one object.
            display.timeSpanDisplay = Build.Node(display.destroyedCard, "RepairTime").AddComponent<TimeSpanDisplay>();
            display.timeSpanDisplay.gameObject.AddComponent<TextMeshProUGUI>();
            // Each set holds five blank sprites, from card_bg_0 to card_bg_4 and so on, as
            // Build.Sprites names them.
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
            // The message component gets a display duration of 4 seconds.
            line.AddComponent<SecretaryTextMessage>().displayDuration = 4f;
            return line;
        }

        // a unit's model (UnitData.get_unit_skin): the scouting journal shows it with CharacterBaseBehavior and
        // DamageCalculator switched off, its CharacterAnimator playing "idle" or "moveloop"
        static GameObject UnitModel(string id)
        {
            // The model's Animation holds the two looping clips, "idle" and "moveloop", under the
            // names the comment above says are played.
            GameObject model = new GameObject(id + "_model");
            Animation animation = model.AddComponent<Animation>();
            animation.AddClip(new AnimationClip("idle", 1f, WrapMode.Loop), "idle");
            animation.AddClip(new AnimationClip("moveloop", 1f, WrapMode.Loop), "moveloop");
            model.AddComponent<CharacterBaseBehavior>(); // and its CharacterAnimator
            model.AddComponent<DamageCalculator>();
            // BattleContent adds the model's battle parts after the components above are in place.
            BattleContent.ArmUnit(model); // its battle parts (issue 8): body collider, clips, muzzle and shell, team glow
            return model;
        }

        // ---- the card screens' prefabs (issue 6; host/CardScreens.cs), made when first asked for ----
        static GameObject s_CardButton, s_FullCard, s_ItemIcon;

        // the small card as a button: the collection (its popup), upgrade fodder and the recycler (selected)
        public static GameObject CardButton
        {
            // Built on the first read and cached in s_CardButton; every later read returns that
            // same prefab.
            get
            {
                if (s_CardButton != null)
                    return s_CardButton;
                using (Engine.AssetScope())
                {
                    // Starts from a full small card, so it has all of that card's parts before the
                    // button's own additions.
                    GameObject card = SmallCardPrefab();
                    SmallCardDisplay display = card.GetComponent<SmallCardDisplay>();
                    // Placed under the lock image and the equipped marker, so these labels appear
                    // and disappear with their parents.
                    Build.Tmp(display.lockIconDisplay.gameObject, "Label", "Locked");
                    Build.Tmp(display.equippedIndicator, "Label", "In deck");
                    display.selectedIcon = Build.Tmp(card, "Selected", "Selected").gameObject;
                    display.selectedIcon.SetActive(false);
                    card.AddComponent<SmallCardAction>();
                    // RecycleCard shares the display's selected marker, so both components toggle
                    // the same object.
                    card.AddComponent<RecycleCard>().selectedIndicator = display.selectedIcon;
                    SmallCardButtonBehavior behavior = card.AddComponent<SmallCardButtonBehavior>();
                    // nameof ties the wired method name to SmallCardButtonBehavior at compile
                    // time, so renaming the method cannot silently break the click.
                    InspectorClick.Wire(card.AddComponent<Button>(), behavior, nameof(SmallCardButtonBehavior.button_press_action));
                    card.AddComponent<GridPlaceName>().prefix = "Card";
                    s_CardButton = card;
                }
                return s_CardButton;
            }
        }

        // the army's full card: a deck or reserve tank (SmallCardEquip), or the deck's empty place to add one
        public static GameObject FullCard
        {
            // Cached like CardButton; the card is a bare node that FullCardView then fills.
            get
            {
                if (s_FullCard != null)
                    return s_FullCard;
                using (Engine.AssetScope())
                {
                    GameObject card = Build.Node(null, "FullCard");
                    FullCardView(card);
                    SmallCardEquip equip = card.AddComponent<SmallCardEquip>();
                    InspectorClick.Wire(card.AddComponent<Button>(), equip, nameof(SmallCardEquip.card_selection));
                    card.AddComponent<GridPlaceName>().prefix = "Card";
                    s_FullCard = card;
                }
                return s_FullCard;
            }
        }

        // FullCardDisplay and its parts on the card object
        public static FullCardDisplay FullCardView(GameObject card)
        {
            // Adds the display to the given object itself and builds every part as a child of it
            // or of its Info node.
            FullCardDisplay display = card.AddComponent<FullCardDisplay>();
            GameObject info = Build.Node(card, "Info");
            display.cardInfoDisplay = info;
            display.unitBGDisplay = Build.Image(info, "Background");
            display.unitNameDisplay = Build.Tmp(info, "Name");
            display.levelDisplay = Build.Tmp(info, "Level");
            display.unitCostTextDisplay = Build.Tmp(info, "Cost");
            display.dur = Build.Tmp(info, "Durability");
            display.dps = Build.Tmp(info, "Firepower");
            display.unitRarityDisplay = Build.Image(info, "Rarity");
            display.lockedIconDisplay = Build.Image(info, "Lock", null, false);
            Build.Tmp(display.lockedIconDisplay.gameObject, "Label", "Locked");
            // The item slots here are named Item1 to Item3, while the small card's are Item0 to
            // Item2.
            display.itemIndicators = new[] { Build.Image(info, "Item1", null, false), Build.Image(info, "Item2", null, false), Build.Image(info, "Item3", null, false) };
            display.itemTypeColor = new[] { Color.red, Color.blue, Color.green };
            display.unitPortraitDisplay = Build.Image(card, "Portrait");
            display.cardAddDisplay = Build.Tmp(card, "Add", "Add a tank").gameObject;
            display.selectedIcon = Build.Tmp(card, "Selected", "Selected").gameObject;
            display.duplicateCardBlock = Build.Tmp(card, "Duplicate", "Already in the deck").gameObject;
            display.secretaryFrame = Build.Tmp(card, "Secretary", "Secretary").gameObject;
            display.repairObj = Build.Node(card, "Repair");
            display.repairTimeDisplay = Build.Add<TimeSpanDisplay>(display.repairObj, "RepairTime");
            display.repairTimeDisplay.gameObject.AddComponent<TextMeshProUGUI>();
            // These overlays start hidden; the lock and the item indicators were already made
            // inactive when they were built.
            foreach (GameObject hidden in new[] { display.cardAddDisplay, display.selectedIcon, display.duplicateCardBlock, display.secretaryFrame, display.repairObj })
                hidden.SetActive(false);
            // Only background and rarity sprite sets are given, unlike the small card's four sets.
            display.unitBG = Build.Sprites("card_bg_", 5);
            display.unitRaritySprites = Build.Sprites("card_rarity_", 5);
            return display;
        }

        // an item of the inventory: the tank details' item menu (shows it) and the recycler (selected for sale)
        public static GameObject ItemIcon
        {
            // Cached like the card prefabs. The click goes to ItemDisplay.item_pressed on the same
            // object.
            get
            {
                if (s_ItemIcon != null)
                    return s_ItemIcon;
                using (Engine.AssetScope())
                {
                    GameObject icon = Build.Node(null, "ItemIcon");
                    ItemDisplay display = icon.AddComponent<ItemDisplay>();
                    display.upgradeDisplay = Build.Tmp(icon, "Upgrades");
                    display.itemImage = Build.Image(icon, "Icon");
                    display.selectedIndicator = Build.Tmp(icon, "Selected", "Selected").gameObject;
                    display.selectedIndicator.SetActive(false);
                    InspectorClick.Wire(icon.AddComponent<Button>(), display, nameof(ItemDisplay.item_pressed));
                    icon.AddComponent<GridPlaceName>().prefix = "Item";
                    s_ItemIcon = icon;
                }
                return s_ItemIcon;
            }
        }

        // ---- the factory, the booster packs and the cash shop (issue 7) ----
        static CombatDrop s_FactoryDrops;
        /// <summary>
        /// Each of these is null until its property is first read, and is then reused.
        /// </summary>
        static GameObject s_DropRow, s_ShopSlot, s_WellParticle;

        // the booster packs on the overworld: cards drawn from FactoryDrops, price in cores
        public static readonly (string name, int pullCount, int corePrice)[] BoosterPacks = { ("Single", 1, 5), ("Triple", 3, 12) };

        // the construction and booster-pack drop table: a tier by its chance (%), then one of its units
        public static CombatDrop FactoryDrops
        {
            // A tier is drawn by chance and then one of its units. The chances 70, 25 and 5 add up
            // to 100; the Heavy Tank appears only in the 5% Epic tier.
            get
            {
                if (s_FactoryDrops != null)
                    return s_FactoryDrops;
                using (Engine.AssetScope())
                {
                    s_FactoryDrops = new GameObject("FactoryDropTable").AddComponent<CombatDrop>();
                    s_FactoryDrops.dropList = new List<CombatDrop.DropTableElement>
                    {
                        new CombatDrop.DropTableElement { tableElementDes = "Common", dropChance = 70f, listOfDrops = new List<string> { "T00000001", "T00000002" } },
                        new CombatDrop.DropTableElement { tableElementDes = "Rare", dropChance = 25f, listOfDrops = new List<string> { "T00000003", "T00000005", "T00000006" } },
                        new CombatDrop.DropTableElement { tableElementDes = "Epic", dropChance = 5f, listOfDrops = new List<string> { "T00000004" } },
                    };
                }
                return s_FactoryDrops;
            }
        }

        // one line of the drop-rate popup (DropTableDisplay)
        public static DropDisplayRow DropRow
        {
            get
            {
                // Built only while the field is null. Unlike the card getters, every read ends by
                // looking the component up again.
                if (s_DropRow == null)
                    using (Engine.AssetScope())
                    {
                        s_DropRow = Build.Node(null, "DropRow");
                        DropDisplayRow row = s_DropRow.AddComponent<DropDisplayRow>();
                        row.tankName = Build.Tmp(s_DropRow, "Name");
                        row.rarityDisplay = Build.Image(s_DropRow, "Rarity");
                        row.rarityOptions = Build.Sprites("rarity_", 5);
                    }
                // Returns the DropDisplayRow component rather than the GameObject.
                return s_DropRow.GetComponent<DropDisplayRow>();
            }
        }

        // the cash shop's products (sold through app-store billing)
        public static List<CashShopWindow.ProductData> ShopProducts => new List<CashShopWindow.ProductData>
        {
            new CashShopWindow.ProductData { spriteIcon = Build.Sprite("cores_small"), name = "Handful of cores", itemTitle = "100 cores", priceDisplay = "$0.99", generalIdentifier = "cores_100", coreAmount = 100 },
            new CashShopWindow.ProductData { spriteIcon = Build.Sprite("cores_large"), name = "Crate of cores", itemTitle = "550 cores", priceDisplay = "$4.99", generalIdentifier = "cores_550", coreAmount = 550 },
        };

        // a product of the cash shop: its buy button shows the price
        public static GameObject ShopSlot
        {
            get
            {
                // Built once, on the first read, like the other cached prefabs.
                if (s_ShopSlot == null)
                    using (Engine.AssetScope())
                    {
                        s_ShopSlot = Build.Node(null, "ShopSlot");
                        CashShopSlot slot = s_ShopSlot.AddComponent<CashShopSlot>();
                        slot.iconImage = Build.Image(s_ShopSlot, "Icon");
                        slot.title = Build.Tmp(s_ShopSlot, "Title");
                        slot.titleName = Build.Tmp(s_ShopSlot, "Contents");
                        // The label is an empty string rather than null, so Build.Button still
                        // creates the Label text, which the next line finds as the price field. A
                        // null label would leave no text for it to find.
                        Button buy = Build.Button(s_ShopSlot, "BuyButton", "");
                        slot.price = buy.GetComponentInChildren<TextMeshProUGUI>();
                        InspectorClick.Wire(buy, slot, nameof(CashShopSlot.buy_product));
                        s_ShopSlot.AddComponent<GridPlaceName>().prefix = "Product";
                    }
                return s_ShopSlot;
            }
        }

        // what a collected resource well gives off (ResourceData spawns it), gone after a while
        public static GameObject WellParticle
        {
            get
            {
                if (s_WellParticle == null)
                    using (Engine.AssetScope())
                    {
                        s_WellParticle = Build.Node(null, "WellParticle");
                        // Destroys itself after a timeout of 1; this prefab carries nothing else.
                        s_WellParticle.AddComponent<TimedObjectDestructor>().timeOut = 1f;
                    }
                return s_WellParticle;
            }
        }
    }
}
