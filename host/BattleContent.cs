// The battle's content (issue 8), in its plainest working form, built in code as prefabs (assets) and registered where
// the battle code loads them from:
//   the battle parts of the unit models (Content's UnitModel, UnitData.get_unit_skin): ArmUnit, called by Content;
//   the generals' battle prefab and ability (GeneralData.generalObject, abilityList) on Content's generals;
//   the map "Map_Plains" and its terrain "Plains" (CombatInitializer): asset bundle "map_zone1";
//   the enemy decks (CombatData.EnemyDeck): asset bundle "deckdata", beside the starter decks;
//   the campaign's combats (CombatData) and the tiles that fight them: Chapters / Tiles, read by the overworld map
//   (CombatDataDictionary.chapterList, TileData on each tile).
// The field: ground y = 0, the player's base at +z (bottom of the screen), the enemy's at -z; each side's units march
// along their forward axis towards the other base.
using System.Collections.Generic;
using UnityEngine;

namespace ArmorBlitz.Host
{
    public static class BattleContent
    {
        /// <summary>
        /// Bundle name under which Register stores the map and its ground. Each CombatData made by
        /// Combat sets its mapPackageName to this and its mapObjectName to MapName, so both sides
        /// change together with these constants.
        /// </summary>
        public const string MapBundle = "map_zone1";
        public const string MapName = "Map_Plains";
        public const string TerrainName = "Plains";
        /// <summary>
        /// The player's zone is at z +25 and the enemy's at z -25. Both lie well inside the ground
        /// box, whose 100-unit depth spans z -50 to 50.
        /// </summary>
        public const float SideZ = 25f;         // the spawn zones
        /// <summary>
        /// Each general stands at ±38, 13 units farther out than its spawn zone, so each side
        /// deploys between its own general and the enemy.
        /// </summary>
        public const float GeneralZ = 38f;      // the generals

        // the tiles of the overworld map: tile ID (its object's name) and its combats in order
        public static readonly List<(string tileID, string label, string[] combats)> Tiles = new List<(string, string, string[])>();
        /// <summary>
        /// Register fills this with one CombatData per combat, in the order the tile lists their
        /// IDs. BuildOverworldMap copies it into the single chapter of CombatDataDictionary.
        /// </summary>
        public static readonly List<CombatData> Combats = new List<CombatData>();

        // prefabs the battle screen uses
        public static GameObject CombatCard, GeneralInfo, ResultCard, DropFlare, AutoHint1, AutoHint2, CardBurst;

        /// <summary>
        /// Guards Register, which both screen builders call. A second run would add duplicate
        /// combats and tiles and build every prefab again.
        /// </summary>
        static bool s_Registered;

        /// <summary>
        /// Builds each battle prefab once and hooks it into Content's units and generals and into
        /// the map and deck bundles. The shell is made before the generals because their turrets
        /// fire it, and the combats are created before the tile that lists their IDs.
        /// </summary>
        public static void Register()
        {
            if (s_Registered)
                return;
            s_Registered = true;

            // Every object below is created while the scope from Engine.AssetScope is open; the
            // scope is disposed after the last tile is added.
            using (Engine.AssetScope())
            {
                DropFlare = Marker("DropFlare", 1f);
                CardBurst = Marker("CardBurst", 0.5f);
                AutoHint1 = HintText("AutoHint1", "Auto deploy");
                AutoHint2 = HintText("AutoHint2", "is not available yet");
                CombatCard = CombatCardPrefab();
                GeneralInfo = GeneralInfoPrefab();
                ResultCard = ResultCardPrefab();

                // The shell is shared with ArmUnit: whichever runs first creates it, and the unit
                // models and every general's turret then fire that same object.
                GameObject shell = s_Shell ?? (s_Shell = Shell());
                // The unit indicator is given no timeout, so Marker adds no destructor and it does
                // not remove itself.
                GameObject abilityIndicator = AbilityIndicatorPrefab(), unitIndicator = Marker("AbilityReady");

                // a unit ability: the medium tank rallies (+50% damage for a while)
                TimeBasedAbility rally = new GameObject("Rally").AddComponent<TimeBasedAbility>();
                rally.abilityName = "Rally";
                rally.abilityID = "RALLY";
                rally.abilityDescription = "+50% damage for 6 seconds.";
                rally.buffIconDisplay = Build.Sprite("rally");
                rally.abilityCD = 12f;
                rally.initialCD = 4f;
                rally.abilityUseLimit = -1;
                // The duration of 6 is what the description's "6 seconds" reports; the description
                // is a plain string, so the two must be kept in step by hand.
                rally.abilityDuration = 6f;
                rally.maxStackCount = 1;
                rally.abilityIndicator = abilityIndicator;
                rally.unitIndicator = unitIndicator;
                // The buff value sits on a component of the ability's own object. The "+50%" in
                // the description is text only and must follow any change here.
                rally.gameObject.AddComponent<AbilityEffectAttackBuff>().attackBuff = 150f;

                // Only units whose asset name is exactly T00000003 get the rally. Every match
                // shares the one ability instance, and if none matches, no unit gets an ability
                // here.
                foreach (UnitData unit in Content.Units)
                {
                    if (unit.name == "T00000003")
                        unit.myData.abilityData = rally;
                }

                // A single strike instance is built and put in every general's list. Each general
                // still gets its own new list and its own battle prefab, named after it plus
                // "_battle".
                AimActivationAbility strike = GeneralStrike();
                foreach (GeneralData general in Content.Generals)
                {
                    general.generalObject = GeneralPrefab(general.name + "_battle", shell);
                    general.abilityList = new List<AimActivationAbility> { strike };
                }

                // A new map bundle with two entries looked up by name: the map prefab under
                // MapName and the ground under TerrainName. The map's CombatBaseScript names
                // TerrainName as its environment.
                AssetBundle map = new AssetBundle();
                map.Add(MapName, MapPrefab());
                map.Add(TerrainName, Terrain());
                AssetBundle.Register(MapBundle, map);

                // The decks bundle is opened by name, and the two enemy decks are added beside
                // what it already holds. Each key matches the enemyDeckName of a combat below.
                AssetBundle decks = AssetBundle.LoadFromFile("deckdata");
                decks.Add("Zone1_Enemy_1", EnemyDeck("Zone1_Enemy_1", "G00003", 1, "T00000001", "T00000001"));
                // The second deck lists T00000002 twice. EnemyDeck makes one entry per ID, each
                // with a count of 1, so this deck fields three units.
                decks.Add("Zone1_Enemy_2", EnemyDeck("Zone1_Enemy_2", "G00002", 2, "T00000002", "T00000004", "T00000002"));

                // One drop table object is shared by both combats. Its item list is taken from
                // Content.Items when Register runs, so items added to Content later are not in it.
                CombatDrop drops = new GameObject("Zone1_Drops").AddComponent<CombatDrop>();
                drops.dropList = new List<CombatDrop.DropTableElement>
                {
                    new CombatDrop.DropTableElement { tableElementDes = "unit", dropChance = 50f, listOfDrops = new List<string> { "T00000004", "T00000005" } },
                    new CombatDrop.DropTableElement { tableElementDes = "item", dropChance = 50f, listOfDrops = Content.Items.ConvertAll(i => i.name) },
                };
                Combats.Add(Combat("1 Zone_battle_1_1", "Border Crossing", "Zone1_Enemy_1", drops));
                Combats.Add(Combat("1 Zone_battle_1_2", "Border Crossing II", "Zone1_Enemy_2", drops));
                // The tile ID becomes the name of the button BuildOverworldMap creates. Its combat
                // IDs must match the object names given to the CombatData above, since TileData
                // lists combats by those names.
                Tiles.Add(("zone1_border", "Border", new[] { "1 Zone_battle_1_1", "1 Zone_battle_1_2" }));
            }
        }

        // ---- animation ----
        static Animation Clips(GameObject go, params (string name, float length, WrapMode wrap)[] clips)
        {
            // An Animation already on the object is reused, so repeated calls add clips to one
            // component; each clip is registered under its own name.
            Animation anim = go.GetComponent<Animation>();
            if (anim == null)
                anim = go.AddComponent<Animation>();
            foreach (var (name, length, wrap) in clips)
                anim.AddClip(new AnimationClip(name, length, wrap), name);
            return anim;
        }

        static GameObject Child(GameObject parent, string name, Vector3 localPosition)
        {
            GameObject go = new GameObject(name);
            // worldPositionStays is false, so the child keeps local values, and the local position
            // set next is measured from the parent.
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        // an effect that goes away by itself
        static GameObject Marker(string name, float timeOut = 0f)
        {
            GameObject go = new GameObject(name);
            // A timeout of 0 or less yields a plain object that stays until something else
            // destroys it; AbilityReady and AimCircle are made this way.
            if (timeOut > 0f)
                go.AddComponent<TimedObjectDestructor>().timeOut = timeOut;
            return go;
        }

        // ---- units ----
        static GameObject Shell()
        {
            GameObject shell = new GameObject("Shell");
            // The shell's collider has radius 0.3 and its projectile speed is 60; its hit marker
            // removes itself after 0.2 seconds.
            shell.AddComponent<SphereCollider>().radius = 0.3f;
            shell.AddComponent<BasePropulsion>().projectileSpeed = 60f;
            shell.AddComponent<BaseWarhead>().hitEffect = Marker("ShellHit", 0.2f);
            return shell;
        }

        static GameObject s_Shell;

        // The battle parts of a unit's model (Content's UnitModel, loaded by UnitData.get_unit_skin): its body collider,
        // all its clips, its attack node's muzzle and shell, its team glow.
        public static void ArmUnit(GameObject model)
        {
            // Precondition: the model already carries a CharacterBaseBehavior with an attack node.
            // Otherwise GetComponent returns null and setting the muzzle throws. The shared shell
            // is created here too if ArmUnit runs before Register.
            if (s_Shell == null)
                s_Shell = Shell();
            CharacterController body = model.AddComponent<CharacterController>();
            body.radius = 1.5f;
            body.height = 2f;
            // With height 2 and center y 1, the capsule runs from y 0 to 2, so its base sits at
            // the model's origin, which is on the ground at y 0.
            body.center = new Vector3(0f, 1f, 0f);
            Clips(model, ("idle", 1f, WrapMode.Loop), ("moveloop", 1f, WrapMode.Loop), ("attackaim", 0.3f, WrapMode.Once),
                ("aimloop", 0.5f, WrapMode.Loop), ("attackfire", 0.2f, WrapMode.Once), ("attackend", 0.3f, WrapMode.Once),
                ("death", 1f, WrapMode.Once));
            CharacterBaseBehavior unit = model.GetComponent<CharacterBaseBehavior>();
            // The muzzle sits 1.5 up and 2 forward of the model's origin, in the model's own
            // space, so shots start ahead of a body whose radius is 1.5.
            unit.attackNode.muzzle = Child(model, "Muzzle", new Vector3(0f, 1.5f, 2f));
            unit.attackNode.projectile = s_Shell;
            Child(model, "effect_glowplane", Vector3.zero).AddComponent<MeshRenderer>();
        }

        // the unit ability's bubble over the unit: a button the player taps (AbilityIndicator.use_ability)
        static GameObject AbilityIndicatorPrefab()
        {
            // The root carries the tap logic and a BoxCollider of Unity's default size. The bubble
            // created below is what the indicator tracks.
            GameObject go = Build.Node(null, "AbilityIndicator");
            go.AddComponent<BoxCollider>();
            AbilityIndicator indicator = go.AddComponent<AbilityIndicator>();
            GameObject bubble = Build.Node(go, "Bubble", false);
            bubble.AddComponent<SpriteRenderer>();
            Build.Node(bubble, "Vein").AddComponent<SpriteRenderer>();
            Build.Tmp(bubble, "Label", "Ability!");
            // The button's click is wired through InspectorClick to use_ability, not through a
            // runtime listener.
            InspectorClick.Wire(bubble.AddComponent<UnityEngine.UI.Button>(), indicator, nameof(AbilityIndicator.use_ability));
            indicator.trackerObject = bubble;
            return go;
        }

        // ---- generals ----
        static GameObject GeneralPrefab(string name, GameObject shell)
        {
            GameObject go = new GameObject(name);
            CharacterController body = go.AddComponent<CharacterController>();
            body.radius = 3f;
            body.height = 4f;
            // Height 4 with center y 2 puts the general's capsule from y 0 to 4, twice a unit's
            // height; its radius of 3 is twice a unit's 1.5.
            body.center = new Vector3(0f, 2f, 0f);
            Clips(go, ("idle", 1f, WrapMode.Loop), ("attackaim", 0.5f, WrapMode.Once), ("death", 1.5f, WrapMode.Once));
            BaseUnitStat stat = go.AddComponent<BaseUnitStat>();
            stat.baseStat = new BaseUnitStat.UnitStats { hp = 300, armor = 8, damage = 12 };
            stat.statGrowth = new BaseUnitStat.UnitStats { hp = 30, armor = 1, damage = 2 };
            BaseGeneral general = go.AddComponent<BaseGeneral>();
            general.unitStat = stat;
            general.fireDelay = 1.5f;
            general.accuracy = 85;
            general.evasion = 0;
            general.atkRange = 20f;
            general.turnSpeed = 120f;
            general.critRate = 5f;
            general.critHit = 50f;
            // The turret sits 3 up and its muzzle 2 forward of it, so an unturned turret fires
            // from (0, 3, 2) in the general's space, using the same shell as the units.
            GameObject turret = Child(go, "Turret", new Vector3(0f, 3f, 0f));
            general.turrets.Add(new SecondaryAttack
            {
                turret = turret,
                muzzle = new[] { Child(turret, "Muzzle", new Vector3(0f, 0f, 2f)) },
                projectile = shell,
            });
            Child(go, "effect_glowplane", Vector3.zero).AddComponent<MeshRenderer>();
            return go;
        }

        // the general's ability: aimed at a point of the field, a blast hits the enemies there
        static AimActivationAbility GeneralStrike()
        {
            GameObject go = new GameObject("ArtilleryStrike");
            // The ability, the ground attack and the blast reference all sit on one object, which
            // is what every general's ability list points to.
            AimActivationAbility ability = go.AddComponent<AimActivationAbility>();
            ability.abilityName = "Artillery Strike";
            ability.abilityID = "ARTY_STRIKE";
            ability.abilityDescription = "Shells the aimed point: heavy damage to the enemies there.";
            ability.abilityIcon = Build.Sprite("arty_strike");
            ability.abilityCD = 4f;          // the resource it costs
            ability.initialCD = 5f;
            ability.abilityUseLimit = 2;
            // The aim circle has no timeout and so is never removed by itself.
            ability.aimCircle = Marker("AimCircle");
            PointGroundAttack attack = go.AddComponent<PointGroundAttack>();
            attack.blastRadius = 8f;
            GameObject blast = new GameObject("StrikeBlast");
            blast.AddComponent<SphereCollider>();       // radius 0.5: 4 once scaled by the blast radius
            AOEBlast aoe = blast.AddComponent<AOEBlast>();
            aoe.duration = 0.3f;
            aoe.damageValMultiplier = 4f;
            // The blast object is held only as a prefab reference by the ground attack, next to
            // its 8-unit blast radius.
            attack.blastPrefab = blast;
            return ability;
        }

        // ---- the map ----
        static GameObject MapPrefab()
        {
            GameObject map = new GameObject(MapName);
            map.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);   // units close in on a general from extents.x + 4
            CombatBaseScript combat = map.AddComponent<CombatBaseScript>();
            combat.environmentName = TerrainName;
            combat.p1Color = new Color(0.2f, 0.5f, 1f);
            combat.p3Color = new Color(1f, 0.25f, 0.2f);
            combat.spawnEffect = Marker("SpawnFlash", 0.5f);
            combat.p1TurretHolder = Child(map, "P1Turrets", Vector3.zero);
            combat.p3TurretHolder = Child(map, "P3Turrets", Vector3.zero);

            // The player's zone at z +25 is turned 180° about y, so its forward axis points to -z,
            // towards the enemy. The enemy's zone at -25 keeps yaw 0 and faces +z.
            combat.p1SpawnZone = SpawnZone(map, combat, "P1Spawn", SideZ, 180f);
            combat.p3SpawnZone = SpawnZone(map, combat, "P3Spawn", -SideZ, 0f);
            // One HP bar prefab is handed to both sides.
            GameObject hpBar = HPBarPrefab();

            PlayerLogic player = Child(map, "Player", Vector3.zero).AddComponent<PlayerLogic>();
            Side(player, combat, combat.p1SpawnZone, map, "P1General", GeneralZ, 180f, hpBar);
            // Only the player side gets the card prefab; the enemy's SimpleAILogic is given none.
            player.cardPrefab = CombatCard;
            combat.p1Logic = player;

            SimpleAILogic enemy = Child(map, "Enemy", Vector3.zero).AddComponent<SimpleAILogic>();
            Side(enemy, combat, combat.p3SpawnZone, map, "P3General", -GeneralZ, 0f, hpBar);
            combat.p3Logic = enemy;
            return map;
        }

        static PlayerSpawnPt SpawnZone(GameObject map, CombatBaseScript combat, string name, float z, float yaw)
        {
            GameObject go = Child(map, name, new Vector3(0f, 0f, z));
            go.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
            PlayerSpawnPt zone = go.AddComponent<PlayerSpawnPt>();
            zone.combatScript = combat;
            // Each zone is 30 wide, half of the ground's 60-unit width, and 10 deep.
            zone.spawnWidth = 30f;
            zone.spawnDepth = 10f;
            return zone;
        }

        static void Side(BasePlayerLogic logic, CombatBaseScript combat, PlayerSpawnPt zone, GameObject map, string generalPt, float z, float yaw, GameObject hpBar)
        {
            // Wiring shared by both sides through their base class. Each general point is a child
            // of the map at the given z and is turned the same way as its side's spawn zone.
            logic.combatScript = combat;
            logic.spawnPt = zone;
            logic.generalSpawnPt = Child(map, generalPt, new Vector3(0f, 0f, z));
            logic.generalSpawnPt.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
            logic.hpBar = hpBar;
        }

        // the ground the cards and the general's aim are dropped on
        static GameObject Terrain()
        {
            GameObject terrain = new GameObject(TerrainName);
            GameObject ground = Child(terrain, "Ground", Vector3.zero);
            // NameToLayer returns -1 when the project has no "Ground" layer, and Unity does not
            // accept -1 as a layer, so that layer must exist.
            ground.layer = LayerMask.NameToLayer("Ground");
            BoxCollider box = ground.AddComponent<BoxCollider>();
            // The box is 1 deep with center y -0.5, so its top face lies exactly at y 0. It spans
            // x -30 to 30 and z -50 to 50, the field the battle camera shows.
            box.center = new Vector3(0f, -0.5f, 0f);
            box.size = new Vector3(60f, 1f, 100f);
            return terrain;
        }

        // a unit's HP bar: frame, hp fill (child 0), ability energy frame and fill (child 1, its children 0 and 1),
        // the detailed data (level and name), damage and buff texts, buff icons
        static GameObject HPBarPrefab()
        {
            GameObject go = Build.Node(null, "HPBar");
            go.AddComponent<SpriteRenderer>();
            HPBar bar = go.AddComponent<HPBar>();
            // Creation order sets the child indices: HP must be created first and Energy second,
            // and Fill before Buff under Energy, or the indices in the comment above stop
            // matching.
            Build.Node(go, "HP").AddComponent<SpriteRenderer>();
            GameObject energy = Build.Node(go, "Energy");
            energy.AddComponent<SpriteRenderer>();
            Build.Node(energy, "Fill");
            Build.Node(energy, "Buff", false);
            bar.detailedData = Build.Node(go, "Details");
            bar.levelNameDisplay = Build.Add<TMPro.TextMeshPro>(bar.detailedData, "Name");
            bar.tankTypeDisplay = Build.Add<SpriteRenderer>(bar.detailedData, "Type");
            bar.tankTypeIcons = Build.Sprites("type_", 5);
            GameObject damage = Build.Node(go, "Damage");
            // Two damage texts, each paired with the popper at the same index.
            bar.damageText = new EasyFontTextMesh[2];
            bar.damagePoppers = new ObjectScalePopper[2];
            for (int i = 0; i < 2; i++)
            {
                bar.damageText[i] = FloatingText(damage, "Damage" + i);
                bar.damagePoppers[i] = bar.damageText[i].gameObject.AddComponent<ObjectScalePopper>();
            }
            bar.buffText = BuffTexts(go);
            bar.iconHolder = Build.Node(go, "Buffs").transform;
            bar.buffDisplayIconPrefab = Build.Node(null, "BuffIcon");
            bar.buffDisplayIconPrefab.AddComponent<SpriteRenderer>();
            bar.iconOffset = 0.5f;
            bar.missColor = new HPBar.EasyFontTextColor { topColor = Color.white, bottomColor = Color.white, outlineColor = Color.black };
            bar.damageColor = new HPBar.EasyFontTextColor { topColor = Color.red, bottomColor = Color.red, outlineColor = Color.black };
            return go;
        }

        static EasyFontTextMesh FloatingText(GameObject parent, string name)
        {
            // Every floating text carries an alpha fader beside its text mesh.
            EasyFontTextMesh text = Build.Add<EasyFontTextMesh>(parent, name, false);
            text.gameObject.AddComponent<EasyFontTextAlphaFader>();
            return text;
        }

        static EasyFontTextMesh[] BuffTexts(GameObject parent)
        {
            GameObject buffs = Build.Node(parent, "BuffTexts");
            // The order Defense, Attack, Speed sets the array indices; the HP bar and the
            // general's info both use this same order.
            return new[] { FloatingText(buffs, "Defense"), FloatingText(buffs, "Attack"), FloatingText(buffs, "Speed") };
        }

        // ---- decks and combats ----
        static GameObject EnemyDeck(string name, string generalID, int level, params string[] unitIDs)
        {
            // The general ID and level go into the deck twice, as DeckData fields and inside
            // modifiedDeckData, with the same values. The GameObject is returned because the
            // bundle stores objects.
            DeckData deck = new GameObject(name).AddComponent<DeckData>();
            deck.generalName = generalID;
            deck.generalLevel = level;
            List<DeckData.UnitEntry> units = new List<DeckData.UnitEntry>();
            foreach (string unitID in unitIDs)
                units.Add(new DeckData.UnitEntry { unitID = unitID, unitCount = 1 });
            deck.modifiedDeckData = new DeckData.DeckDataRevamp { genName = generalID, genLevel = level, unitIDList = units };
            return deck.gameObject;
        }

        static CombatData Combat(string id, string mapName, string enemyDeck, CombatDrop drops)
        {
            // The object's name is the combat ID that tiles list. mapName carries the battle's
            // shown title, while mapObjectName and mapPackageName point into the map bundle.
            // chapterNum is 1 for every combat made here.
            CombatData combat = new GameObject(id).AddComponent<CombatData>();
            combat.mapName = mapName;
            combat.chapterNum = 1;
            combat.mapObjectName = MapName;
            combat.mapPackageName = MapBundle;
            combat.enemyDeckName = enemyDeck;
            combat.dropData = drops;
            return combat;
        }

        // ---- UI prefabs ----

        // a card of the battle hand: drag it onto the field to deploy its unit (DragHandler through CardDrag)
        static GameObject CombatCardPrefab()
        {
            GameObject card = Build.Node(null, "CombatCard");
            CombatTankCard display = card.AddComponent<CombatTankCard>();
            // One Image serves as background, type frame and rarity display, and the type image
            // also serves as the point display. Each of these fields writes to a shared image.
            display.cardBGDisplay = card.AddComponent<UnityEngine.UI.Image>();
            display.tankTypeFrame = display.cardBGDisplay;
            display.rarityDisplay = display.cardBGDisplay;
            display.portraitDisplay = Build.Image(card, "Portrait");
            display.tankTypeDisplay = Build.Image(card, "Type");
            display.tankPtDisplay = display.tankTypeDisplay;
            display.tankPtTextDisplay = Build.Tmp(card, "Cost");
            display.levelDisplay = Build.Tmp(card, "Level");
            display.generalData = new CombatTankCard.TankCombatGeneralCardData
            {
                cardBG = Build.Sprites("combat_card_bg_", 5),
                typeIcon = Build.Sprites("combat_card_type_", 5),
                rating = Build.Sprites("combat_card_rarity_", 5),
                frameBorder = Build.Sprites("combat_card_frame_", 5),
            };
            display.grayColorMod = Color.gray;

            DragHandler drag = card.AddComponent<DragHandler>();
            card.AddComponent<UIUnitIconAnimation>();
            // A 90 by 130 collider gives the card its hit area.
            card.AddComponent<BoxCollider2D>().size = new Vector2(90f, 130f);
            card.AddComponent<ParticleEffectInstantiator>().particleEffect = CardBurst;
            drag.popAnimator = card.AddComponent<ObjectScalePopper>();
            drag.scaleModifier = card.AddComponent<TargetScaleModifier>();
            drag.cooldownImage = Build.Image(card, "Cooldown", null, false);
            drag.costOverflowDisplay = Build.Tmp(card, "CostLimit", "Cost limit reached");
            drag.costOverflowDisplay.gameObject.SetActive(false);
            drag.unitSpawnPtTracker = Build.Node(card, "SpawnPoint");
            drag.spawnParticle = Build.Node(card, "SpawnParticle", false);
            // The spawn particle is given the spawn point tracker's transform as its target; both
            // are children of the card.
            drag.spawnParticle.AddComponent<CardSpawnParticleBehavior>().target = drag.unitSpawnPtTracker.transform;
            // CardDrag forwards Unity's drag events to the DragHandler added above, so it needs
            // that handler on the same object. UnitCardName reads the handler's unit when the card
            // starts.
            card.AddComponent<CardDrag>();
            card.AddComponent<UnitCardName>();
            return card;
        }

        // the general's bar over its base (BasePlayerLogic.generalHPBar)
        static GameObject GeneralInfoPrefab()
        {
            GameObject go = Build.Node(null, "GeneralInfo");
            GeneralCombatInfo info = go.AddComponent<GeneralCombatInfo>();
            GameObject hp = Build.Node(go, "HP");
            hp.AddComponent<MeshRenderer>();
            info.hpDisplay = hp.AddComponent<CustomBarModifier>();
            info.nameLevelDisplay = Build.Add<TextMesh>(go, "Name");
            // Two damage texts and the three buff texts, in the same layout as a unit's HP bar.
            info.damageText = new[] { FloatingText(go, "Damage0"), FloatingText(go, "Damage1") };
            info.buffText = BuffTexts(go);
            info.damageColor = new GeneralCombatInfo.EasyFontTextColor { topColor = Color.red, bottomColor = Color.red, outlineColor = Color.black };
            info.missColor = new GeneralCombatInfo.EasyFontTextColor { topColor = Color.white, bottomColor = Color.white, outlineColor = Color.black };
            return go;
        }

        // the small card of the result screen, with its experience bar (SmallCardDisplay's level-up parts)
        static GameObject ResultCardPrefab()
        {
            // Content.SmallCard must carry a SmallCardDisplay. The experience part is added to the
            // copy, not to Content.SmallCard.
            GameObject card = Object.Instantiate(Content.SmallCard);
            card.name = "ResultCard";
            SmallCardDisplay display = card.GetComponent<SmallCardDisplay>();
            display.levelUpObj = Build.Node(card, "Experience", false);
            display.levelUpEffect = LevelUpEffect(display.levelUpObj);
            return card;
        }

        public static SmallCardLevelUpEffect LevelUpEffect(GameObject go)
        {
            go.AddComponent<MeshRenderer>();
            SmallCardLevelUpEffect effect = go.AddComponent<SmallCardLevelUpEffect>();
            effect.progressBar = go.AddComponent<CustomBarModifier>();
            effect.barChangeRate = 1f;
            effect.expGainDisplay = Build.Tmp(go, "Gain");
            effect.levelUpText = Build.Tmp(go, "LevelUp", "Level up!").gameObject;
            effect.levelUpText.SetActive(false);
            return effect;
        }

        // the auto button's passing note (TextAlphaModifier fades it out and removes it)
        static GameObject HintText(string name, string text)
        {
            UnityEngine.UI.Text t = Build.Text(null, name, text);
            // Starts fully opaque with a target alpha of 0.
            t.gameObject.AddComponent<TextAlphaModifier>().initialAlpha = 1f;
            t.GetComponent<TextAlphaModifier>().targetAlpha = 0f;
            return t.gameObject;
        }
    }
}
