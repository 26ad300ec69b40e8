// The card screens (issue 6): the army (ArmyEquipWindow: the deck's full cards, the reserve list, a card's popup,
// the tank details with their items and emblem upgrade, repair-all and the reserve expansion), the collection
// (CollectionScreenInitialize with its card popup), the upgrade screen (UpgradeScreen, its fodder pages and
// UpgradingAnimation) and the recycler (RecycleWindow: units and items).
// Each screen is a template copied on each visit, and the cards and item icons are copies of prefabs (host/Content.cs),
// so their buttons are wired with persistent calls (InspectorClick, InspectorArgClick), which a copy keeps.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ArmorBlitz.Host
{
    /// <summary>
    /// Builds the card screens onto a copied screen template. Each public builder takes a
    /// ScreenContext and adds the screen's component to ctx.screen. It fills that component's
    /// fields with new child objects and with prefab copies from Content. It wires buttons through
    /// serialized call components instead of runtime listeners, because Instantiate copies
    /// serialized fields but not listeners added with AddListener.
    /// </summary>
    public static class CardScreens
    {
        // the emblem upgrade's success rate (%) at each upgrade count, before the fail stacks are added
        public static readonly int[] EmblemSuccessRates = { 90, 80, 70, 60, 50, 40, 35, 30, 25, 20, 15, 12, 10, 7, 5 };

        /// <summary>
        /// A single cached sparkle object, shared by every caller of Sparkle for as long as it
        /// exists.
        /// </summary>
        static GameObject s_Sparkle;

        // ---- the army ----
        public static void Army(ScreenContext ctx)
        {
            GameObject screen = ctx.screen;
            // The component goes on the template copy itself, so BackTo and the buttons below can
            // target it directly.
            ArmyEquipWindow army = screen.AddComponent<ArmyEquipWindow>();
            army.sceneSwapperAcc = ctx.swapper;
            army.smallCardPrefab = Content.FullCard;
            // This TMP text is shared: ExpandCollectionBtn.reservesText below is set to the same
            // object.
            army.tankReservesCount = Build.Tmp(screen, "Reserves");
            army.deckCardHolder = Build.Node(screen, "Deck");
            army.collectionCardHolder = Build.Node(screen, "ReserveList");
            army.pageNumber = Build.Tmp(screen, "Page");
            // Build.Call returns the Button, but the window keeps only its GameObject.
            army.leftFlipButton = Build.Call(screen, "PreviousPage", "<", army, nameof(ArmyEquipWindow.PageFlipLeft)).gameObject;
            army.rightFlipButton = Build.Call(screen, "NextPage", ">", army, nameof(ArmyEquipWindow.PageFlipRight)).gameObject;
            // The same handler is wired here with false and from the popup's Swap button with
            // true, so one method serves both the plain reserve list and a swap.
            InspectorArgClick.Wire(Build.Button(screen, "ReservesButton", "Reserves"), army, nameof(ArmyEquipWindow.initialize_list_view), false);

            // repair all destroyed tanks of the deck, after a confirmation with the costs
            Button repairAll = Build.Button(screen, "RepairAllButton", "Repair all");
            // The repair component sits on its own button's object, and that button's click calls
            // repair_all_card on it.
            RepairAllCardButton repair = repairAll.gameObject.AddComponent<RepairAllCardButton>();
            InspectorClick.Wire(repairAll, repair, nameof(RepairAllCardButton.repair_all_card));
            repair.repairSound = repairAll.gameObject.AddComponent<AudioSource>();
            // The confirmation starts inactive; its Cancel button turns it off again through
            // Close.
            repair.repairConfirmWindow = Build.Node(screen, "RepairConfirm", false);
            Build.Text(repair.repairConfirmWindow, "Message", "Repair all destroyed tanks of the deck?");
            repair.currencyResourceDisplay = Build.Tmp(repair.repairConfirmWindow, "Currency");
            repair.metalResourceDisplay = Build.Tmp(repair.repairConfirmWindow, "Metal");
            // The confirm button has two persistent calls, confirm_repair and then
            // reinitialize_current_screen, which is wired on the next line.
            repair.confirmRepairButton = Build.Call(repair.repairConfirmWindow, "ConfirmButton", "Repair", repair, nameof(RepairAllCardButton.confirm_repair));
            InspectorClick.Wire(repair.confirmRepairButton, army, nameof(ArmyEquipWindow.reinitialize_current_screen));
            Close(repair.repairConfirmWindow, "CancelButton", "Cancel");

            Button expand = Build.Button(screen, "ExpandButton", "Expand reserves");
            ExpandCollectionBtn expandBtn = expand.gameObject.AddComponent<ExpandCollectionBtn>();
            expandBtn.reservesText = army.tankReservesCount;
            InspectorClick.Wire(expand, expandBtn, nameof(ExpandCollectionBtn.press_button));

            // Passing the army selects the deck-card variant of the popup (details, swap, remove,
            // repair) rather than the collection's upgrade-only one.
            army.armyPopupWindow = CardPopup(screen, ctx.swapper, army);
            army.duplicateUnitPopup = Notice(screen, "DuplicatePopup", "This tank is already in your deck.");
            army.tankDetailWindow = Details(screen, army, ctx.swapper);
            // This retargets the template's existing BackButton, so the template must already hold
            // that child.
            BackTo(screen, army, nameof(ArmyEquipWindow.back_button_handler));
        }

        // A deck card's popup (army: details, swap, remove, repair) or a card's popup in the collection (upgrade).
        static GameObject CardPopup(GameObject screen, SceneObjectSwapperAccScript swapper, ArmyEquipWindow army)
        {
            // The popup starts inactive; every button chained with Closes turns it off after its
            // own call.
            GameObject obj = Build.Node(screen, "CardPopup", false);
            EquipPopupWindow popup = obj.AddComponent<EquipPopupWindow>();
            popup.swapper = swapper;
            popup.tankName = Build.Tmp(obj, "Name");
            // A copy of the small-card prefab is parented under the popup; its SmallCardDisplay
            // becomes the popup's card view.
            GameObject card = Object.Instantiate(Content.SmallCard, obj.transform);
            card.name = "Card";
            popup.smallCardDisplay = card.GetComponent<SmallCardDisplay>();
            // A null army means the collection screen calls this builder (see Collection), and
            // that screen gets only an Upgrade button.
            if (army == null)
            {
                popup.upgradeButton = Build.Call(obj, "UpgradeButton", "Upgrade", popup, nameof(EquipPopupWindow.send_to_upgrade));
            }
            else
            {
                // Details opens the tank window on the army and then closes this popup; the call
                // and the SetActive(false) are two separate serialized calls.
                Build.Call(obj, "DetailsButton", "Details", army, nameof(ArmyEquipWindow.initialize_tank_window)).Closes(obj);
                army.addCardButton = Build.Button(obj, "SwapButton", "Swap");
                // true is the argument passed to initialize_list_view, as opposed to the false
                // passed by the screen's Reserves button.
                InspectorArgClick.Wire(army.addCardButton, army, nameof(ArmyEquipWindow.initialize_list_view), true);
                army.addCardButton.Closes(obj);
                // Only the GameObject is stored, so the window can show or hide this message as a
                // whole.
                army.cardNotAvailableMsg = Build.Tmp(obj, "NoReserves", "No reserve tanks to swap in.").gameObject;
                popup.removeButton = Build.Call(obj, "RemoveButton", "Remove", army, nameof(ArmyEquipWindow.remove_card)).Closes(obj);
                popup.repairButton = Build.Call(obj, "RepairButton", "Repair", army, nameof(ArmyEquipWindow.repair_selected_card)).Closes(obj);
                // The two cost texts are kept as objects to toggle rather than as text components.
                popup.metalRepairCost = Build.Tmp(obj, "MetalCost").gameObject;
                popup.currencyRepairCost = Build.Tmp(obj, "CurrencyCost").gameObject;
            }
            Close(obj, "CloseButton", "Close");
            return obj;
        }

        // The tank details: stats, lock, the three item slots, the item menu, the two item popups and the emblem upgrade.
        static TankDetails Details(GameObject screen, ArmyEquipWindow army, SceneObjectSwapperAccScript swapper)
        {
            // The details window starts inactive and closes through its own Close button, which is
            // wired at the end of this method.
            GameObject obj = Build.Node(screen, "TankDetails", false);
            TankDetails details = obj.AddComponent<TankDetails>();
            details.sceneSwapper = swapper;
            details.tankName = Build.Tmp(obj, "Name");
            details.tankNormalName = Build.Tmp(obj, "Crew");
            details.tankLevel = Build.Tmp(obj, "Level");
            details.tankCost = Build.Tmp(obj, "Cost");
            details.barUpdate = Bar(obj, "ExperienceBar");
            details.portrait = Build.Image(obj, "Portrait");
            details.rarity = Build.Image(obj, "Rarity");
            details.tankTypeDisplay = Build.Image(obj, "Type");
            // These are five blank placeholder sprites named rating_0 to rating_4; tank_type_0 to
            // tank_type_4 follow on the next line.
            details.tankRatingList = Build.Sprites("rating_", 5);
            details.tankTypeList = Build.Sprites("tank_type_", 5);
            // Stats use white when unchanged and green when an item modifies them.
            details.statColorOriginal = Color.white;
            details.statColorModified = Color.green;

            GameObject stats = Build.Node(obj, "Stats");
            details.hp = Build.Tmp(stats, "HP");
            details.damage = Build.Tmp(stats, "Damage");
            details.armor = Build.Tmp(stats, "Armor");
            details.fireRate = Build.Tmp(stats, "FireRate");
            details.range = Build.Tmp(stats, "Range");
            details.speed = Build.Tmp(stats, "Speed");
            details.rotation = Build.Tmp(stats, "Rotation");
            details.evasion = Build.Tmp(stats, "Evasion");
            details.accuracy = Build.Tmp(stats, "Accuracy");
            details.critRate = Build.Tmp(stats, "CritRate");
            details.critHit = Build.Tmp(stats, "CritDamage");
            details.penetration = Build.Tmp(stats, "Penetration");
            details.abilityDisplayActive = Ability(obj, "ActiveAbility");
            details.abilityDisplayPassive = Ability(obj, "PassiveAbility");

            Button lockButton = Build.Call(obj, "LockButton", "Lock", details, nameof(TankDetails.toggle_unit_lock));
            // The lock state image is added to the lock button's own object, so the button itself
            // shows the locked state.
            details.unitLockedDisplay = lockButton.gameObject.AddComponent<Image>();
            details.upradeButton = Build.Call(obj, "UpgradeButton", "Upgrade", details, nameof(TankDetails.send_to_upgrade));

            // the item slots: the upgrade count is the slot button's label
            GameObject slots = Build.Node(obj, "ItemSlots");
            // The array size and the loop bound are both 3; slot i keeps index i in the array and
            // passes i to equip_slot_selected.
            details.equipSlots = new ItemEquipSlotRef[3];
            for (int i = 0; i < 3; i++)
            {
                // A null label makes Build.Button skip its "Label" text, so the "Upgrades" TMP
                // added next is the slot's only text.
                Button slotButton = Build.Button(slots, "Slot" + (i + 1), null);
                ItemEquipSlotRef slot = slotButton.gameObject.AddComponent<ItemEquipSlotRef>();
                slot.upgradeDisplay = Build.Tmp(slotButton.gameObject, "Upgrades");
                slot.itemImage = Build.Image(slotButton.gameObject, "Icon");
                // Each slot gets its own new blank sprite; Build.Sprite never reuses one.
                slot.emptySlotSprite = Build.Sprite("empty_slot");
                // The slot index is stored as the int argument. For example, Slot2 calls
                // equip_slot_selected(1).
                InspectorArgClick.Wire(slotButton, details, nameof(TankDetails.equip_slot_selected), i);
                details.equipSlots[i] = slot;
            }

            // the player's items of one type (tabs), to equip on the selected slot
            GameObject menuObj = Build.Node(obj, "Items");
            // The item menu is a plain active child of the details window.
            ItemMenu menu = menuObj.AddComponent<ItemMenu>();
            menu.itemDisplayPrefab = Content.ItemIcon;
            // The tab index 0, 1 or 2 is the int passed to initialize_item_window, and the visible
            // label drops "Tab" from the name (OffensiveTab shows Offensive).
            string[] tabs = { "OffensiveTab", "DefensiveTab", "MobilityTab" };
            for (int type = 0; type < 3; type++)
                InspectorArgClick.Wire(Build.Button(menuObj, tabs[type], tabs[type].Replace("Tab", "")), menu, nameof(ItemMenu.initialize_item_window), type);
            menu.itemGrid = Build.Node(menuObj, "Grid");

            // A single emblem window is shared by both item popups built next.
            EmblemUpgradeWindow emblem = Emblem(obj);
            // The true argument gives the equipped-item popup with Unequip; the false on the next
            // line gives the menu popup with Equip and Replace.
            details.equipPopup = ItemWindow(obj, "EquipPopup", details, emblem, true);
            details.itemPopup = ItemWindow(obj, "ItemPopup", details, emblem, false);
            // The menu and the details window refer to the same item popup object.
            menu.itemPopup = details.itemPopup;
            details.itemMenu = menu;
            details.duplicateItemWarning = Notice(obj, "DuplicateItemWarning", "This tank already carries an item of that kind.");
            // closing shows the cards again as they are now (lock, items)
            Build.Call(obj, "CloseButton", "Close", army, nameof(ArmyEquipWindow.reinitialize_current_screen)).Closes(obj);
            // The details component is returned, not its object; the army stores it as
            // tankDetailWindow.
            return details;
        }

        /// <summary>
        /// Makes an ability block with an unnamed pair of Name and Description texts; the caller
        /// keeps only the block's object.
        /// </summary>
        static GameObject Ability(GameObject parent, string name)
        {
            GameObject ability = Build.Node(parent, name);
            Build.Tmp(ability, "Name");
            Build.Tmp(ability, "Description");
            return ability;
        }

        // An item popup: the equipped item of the selected slot (unequip) or the item picked in the menu (equip, replace).
        static ItemPopup ItemWindow(GameObject parent, string name, TankDetails details, EmblemUpgradeWindow emblem, bool equipped)
        {
            // Starts inactive. Unlike the other windows, its Close button calls
            // TargetScaleModifier.toggle_popup instead of chaining Closes.
            GameObject obj = Build.Node(parent, name, false);
            ItemPopup popup = obj.AddComponent<ItemPopup>();
            // The scale modifier is on the popup's own object, and the Close button at the end
            // targets it.
            TargetScaleModifier scale = obj.AddComponent<TargetScaleModifier>();
            popup.tankDetails = details;
            popup.emblemUpgradeWindow = emblem;
            popup.itemImageDisplay = Build.Image(obj, "Icon");
            popup.itemNameDisplay = Build.Text(obj, "Name");
            popup.upgradeCountDisplay = Build.Tmp(obj, "Upgrades");
            popup.statDisplay = StatLines(obj);
            // This blank sprite belongs to the popup and is separate from the slots' own empty
            // sprites.
            popup.emptySlotSprite = Build.Sprite("empty_slot");
            // Only one of the two button sets exists on a given popup; the field for the other set
            // stays unassigned.
            if (equipped)
            {
                popup.unequipButton = Build.Call(obj, "UnequipButton", "Unequip", details, nameof(TankDetails.unequip_item)).gameObject;
            }
            else
            {
                popup.equipButton = Build.Call(obj, "EquipButton", "Equip", details, nameof(TankDetails.equip_item)).gameObject;
                popup.replaceButton = Build.Call(obj, "ReplaceButton", "Replace", details, nameof(TankDetails.replace_item)).gameObject;
            }
            // Both popup variants get an Upgrade button, which calls open_upgrade_window on the
            // popup itself.
            popup.upgradeButton = Build.Call(obj, "UpgradeButton", "Upgrade", popup, nameof(ItemPopup.open_upgrade_window)).gameObject;
            Build.Call(obj, "CloseButton", "Close", scale, nameof(TargetScaleModifier.toggle_popup));
            return popup;
        }

        /// <summary>
        /// Makes four TMP lines named Stat1 to Stat4 under a "Stats" node; both the item popups and
        /// the emblem window use it.
        /// </summary>
        static TextMeshProUGUI[] StatLines(GameObject parent)
        {
            GameObject stats = Build.Node(parent, "Stats");
            TextMeshProUGUI[] lines = new TextMeshProUGUI[4];
            for (int i = 0; i < lines.Length; i++)
                lines[i] = Build.Tmp(stats, "Stat" + (i + 1));
            return lines;
        }

        // The emblem (item) upgrade: cost, success chance (with the fail stacks), the charging bar and the roll.
        static EmblemUpgradeWindow Emblem(GameObject parent)
        {
            // Starts inactive and is closed by its own Close button.
            GameObject obj = Build.Node(parent, "EmblemUpgrade", false);
            EmblemUpgradeWindow window = obj.AddComponent<EmblemUpgradeWindow>();
            obj.AddComponent<ScreenShakeTrigger>();
            window.itemImage = Build.Image(obj, "Icon");
            window.itemName = Build.Text(obj, "Name");
            window.playerCurrency = Build.Tmp(obj, "Currency");
            window.statDisplay = StatLines(obj);
            // An empty array, so the window has no tier images to color.
            window.upgradeTier = new Image[0];
            window.upgradeChanceText = Build.Tmp(obj, "Chance");
            window.upgradeCostText = Build.Tmp(obj, "Cost");
            window.chargingBar = Build.Image(obj, "ChargingBar");
            // The same cached sparkle object that the upgrade animation also receives.
            window.particleSuccess = Sparkle();
            // Three separate AudioSources on one object: charging, success and failure.
            window.chargingUpSound = obj.AddComponent<AudioSource>();
            window.successSound = obj.AddComponent<AudioSource>();
            window.failureSound = obj.AddComponent<AudioSource>();
            window.upgradeAchievedColor = Color.yellow;
            window.notAchievedColor = Color.gray;
            // Clone gives this window its own copy, so writes to window.successRates do not reach
            // EmblemSuccessRates.
            window.successRates = (int[])EmblemSuccessRates.Clone();
            // The Upgrade button calls upgrade_attempt on this window.
            window.upgradeButton = Build.Call(obj, "UpgradeButton", "Upgrade", window, nameof(EmblemUpgradeWindow.upgrade_attempt));
            Close(obj, "CloseButton", "Close");
            return window;
        }

        // ---- the collection ----
        public static void Collection(ScreenContext ctx)
        {
            GameObject screen = ctx.screen;
            // The collection screen has no back button retargeting, unlike Army and Upgrade.
            CollectionScreenInitialize collection = screen.AddComponent<CollectionScreenInitialize>();
            collection.sceneSwapper = ctx.swapper;
            // Cards here are copies of the CardButton prefab, not the FullCard used by the army
            // deck.
            collection.smallCard = Content.CardButton;
            collection.pageNumber = Build.Tmp(screen, "Page");
            collection.grid = Build.Node(screen, "Cards");
            collection.leftFlipButton = Build.Call(screen, "PreviousPage", "<", collection, nameof(CollectionScreenInitialize.PageFlipLeft)).gameObject;
            collection.rightFlipButton = Build.Call(screen, "NextPage", ">", collection, nameof(CollectionScreenInitialize.PageFlipRight)).gameObject;
            // A null army selects the upgrade-only popup, and GetComponent picks the
            // EquipPopupWindow that CardPopup added to the popup object.
            collection.popup = CardPopup(screen, ctx.swapper, null).GetComponent<EquipPopupWindow>();
        }

        // ---- the upgrade screen ----
        public static void Upgrade(ScreenContext ctx)
        {
            GameObject screen = ctx.screen;
            UpgradeScreen upgrade = screen.AddComponent<UpgradeScreen>();
            upgrade.sceneSwapper = ctx.swapper;
            // Content.FullCardView fills the "MainCard" node with the full-card view of the tank
            // being upgraded.
            upgrade.mainCardDisplay = Content.FullCardView(Build.Node(screen, "MainCard"));
            upgrade.experienceRequirement = Build.Tmp(screen, "Experience");
            upgrade.xpBar = Bar(screen, "ExperienceBar");

            // Eight stat texts, fewer than the twelve in the tank details.
            GameObject stats = Build.Node(screen, "Stats");
            upgrade.statHP = Build.Tmp(stats, "HP");
            upgrade.statDMG = Build.Tmp(stats, "Damage");
            upgrade.statRANG = Build.Tmp(stats, "Range");
            upgrade.statACC = Build.Tmp(stats, "Accuracy");
            upgrade.statCRT = Build.Tmp(stats, "CritDamage");
            upgrade.statCRTChance = Build.Tmp(stats, "CritRate");
            upgrade.statMOV = Build.Tmp(stats, "Speed");
            upgrade.statEVA = Build.Tmp(stats, "Evasion");

            // the reserve's cards to feed it
            TankPageDisplay pages = Pages(screen, "Cards");
            upgrade.tankPageDisplay = pages;
            upgrade.potentialGain = Build.Tmp(screen, "Gain");
            upgrade.popupXP = Build.Tmp(screen, "XP");
            upgrade.popupCurrency = Build.Tmp(screen, "Cost");
            // The Upgrade button calls kill_cards on the screen.
            upgrade.upgradeButton = Build.Call(screen, "UpgradeButton", "Upgrade", upgrade, nameof(UpgradeScreen.kill_cards));
            // The button's object has no TMP of its own, so GetComponentInChildren finds the
            // "Label" child that Build.Button made for the "Upgrade" label.
            upgrade.buttonText = upgrade.upgradeButton.GetComponentInChildren<TextMeshProUGUI>();
            upgrade.notEnoughResourcePopup = Notice(screen, "NotEnoughCurrency", "Not enough currency for this upgrade.");
            // The animation object is built inactive under the screen and keeps a back reference
            // to the screen.
            upgrade.upgradeAnim = UpgradeAnimation(screen, upgrade);
            BackTo(screen, upgrade, nameof(UpgradeScreen.back_button_handler));
        }

        // The fodder flies into the upgraded tank's portrait, then its experience bar fills; Continue goes back.
        static UpgradingAnimation UpgradeAnimation(GameObject screen, UpgradeScreen upgrade)
        {
            // Starts inactive; the Continue button at the end calls speed_up on it.
            GameObject obj = Build.Node(screen, "UpgradeAnimation", false);
            UpgradingAnimation anim = obj.AddComponent<UpgradingAnimation>();
            anim.upgradeScreen = upgrade;
            anim.cardAcceleration = 2f;
            anim.shakeMagnitude = 0.1f;
            // Popper, sound and the animation component all sit on the animation's own object.
            anim.popper = obj.AddComponent<ObjectScalePopper>();
            anim.sfxLevel = obj.AddComponent<AudioSource>();
            // Both particle fields receive the same cached object, since Sparkle returns its one
            // instance.
            anim.particleCardSpawn = Sparkle();
            anim.particleStars = Sparkle();
            anim.mainPortrait = Build.Image(obj, "Portrait");
            // The centre piece is the portrait image's own object, not a separate node.
            anim.centerPiece = anim.mainPortrait.gameObject;
            anim.levelText = Build.Tmp(obj, "Level");
            anim.bar = Bar(obj, "ExperienceBar");
            anim.levelUp = Build.Tmp(obj, "LevelUp", "Level up!").gameObject;
            // The level-up effect is an empty node.
            anim.particleLevelup = Build.Node(obj, "LevelUpEffect");

            // one flying card for each fodder card the screen allows (10), in a row below the portrait
            anim.cards = new System.Collections.Generic.List<GameObject>();
            // Ten inactive cards are laid out one unit apart at y -3: i = 0 sits at x -4.5 and i =
            // 9 sits at x 4.5, so the row is centred on 0.
            for (int i = 0; i < 10; i++)
            {
                GameObject card = Build.Node(obj, "Fodder" + (i + 1), false);
                card.transform.localPosition = new Vector3(-4.5f + i, -3f, 0f);
                // Each card gets a CanvasGroup and an AudioSource next to its display component.
                card.AddComponent<CanvasGroup>();
                card.AddComponent<AudioSource>();
                UpgradeSmallDisplay display = card.AddComponent<UpgradeSmallDisplay>();
                display.unitBGDisplay = Build.Image(card, "Background");
                display.unitFrameDisplay = Build.Image(card, "Frame");
                display.unitPortraitDisplay = Build.Image(card, "Portrait");
                display.unitTypeDisplay = Build.Image(card, "Type");
                display.unitRarityDisplay = Build.Image(card, "Rarity");
                display.unitCostTextDisplay = Build.Tmp(card, "Cost");
                display.levelDisplay = Build.Tmp(card, "Level");
                // Each card gets four sets of five new blank sprites, which makes 20 per card and
                // 200 across the ten cards.
                display.unitBG = Build.Sprites("card_bg_", 5);
                display.unitFrame = Build.Sprites("card_frame_", 5);
                display.unitType = Build.Sprites("card_type_", 5);
                display.unitRaritySprites = Build.Sprites("card_rarity_", 5);
                anim.cards.Add(card);
            }
            Build.Call(obj, "ContinueButton", "Continue", anim, nameof(UpgradingAnimation.speed_up));
            return anim;
        }

        // ---- the recycler ----
        public static void Recycle(ScreenContext ctx)
        {
            GameObject screen = ctx.screen;
            // Unlike the other screens, the recycler receives no swapper and gets no back-button
            // retargeting.
            RecycleWindow recycle = screen.AddComponent<RecycleWindow>();
            recycle.itemDisplayPrefab = Content.ItemIcon;
            recycle.totalBlueprints = Build.Tmp(screen, "Blueprints");
            recycle.armyItemCount = Build.Tmp(screen, "ItemCount");
            // Units and Items call two different list methods on the same window.
            Build.Call(screen, "UnitsButton", "Units", recycle, nameof(RecycleWindow.display_unit_list));
            Build.Call(screen, "ItemsButton", "Items", recycle, nameof(RecycleWindow.display_item_list));
            // units and items share the grid (the unit pages clear it, and so does the item list)
            recycle.tankPageDisplay = Pages(screen, "Cards");
            // gridRef and cardHolder are one object, so whichever list is shown clears and fills
            // the same grid.
            recycle.cardHolder = recycle.tankPageDisplay.gridRef;

            recycle.currencyDisplay = Build.Tmp(screen, "SaleCurrency");
            recycle.blueprintDisplay = Build.Tmp(screen, "SaleBlueprints");
            // The gained-blueprints text starts hidden, and a TextFloater is added beside it.
            GameObject gained = Build.Tmp(screen, "BlueprintsGained").gameObject;
            gained.SetActive(false);
            recycle.blueprintGained = gained.AddComponent<TextFloater>();

            // The sale confirmation starts inactive. Sell calls confirm_sale and then closes it,
            // while Cancel only closes it.
            GameObject confirm = Build.Node(screen, "ConfirmSale", false);
            recycle.confirmPrompt = Build.Tmp(confirm, "Message");
            Build.Call(confirm, "ConfirmButton", "Sell", recycle, nameof(RecycleWindow.confirm_sale)).Closes(confirm);
            Close(confirm, "CancelButton", "Cancel");
            recycle.sellButton = Build.Button(screen, "SellButton", "Sell");
            // The Sell button opens the confirmation by calling SetActive(true) on it as a bool
            // persistent call, the reverse of Closes.
            InspectorArgClick.Wire(recycle.sellButton, confirm, nameof(GameObject.SetActive), true);
        }

        // ---- shared parts ----

        // The reserve's cards, a page at a time (upgrade fodder, recycling).
        static TankPageDisplay Pages(GameObject screen, string gridName)
        {
            // The component is added to the screen object itself, not to a child.
            TankPageDisplay pages = screen.AddComponent<TankPageDisplay>();
            pages.smallCardPrefab = Content.CardButton;
            // Fifteen cards per page.
            pages.cardsPerPage = 15;
            pages.tankReservesCount = Build.Tmp(screen, "Reserves");
            pages.pageNumber = Build.Tmp(screen, "Page");
            pages.gridRef = Build.Node(screen, gridName);
            // The flip buttons are stored as GameObjects, not as Buttons.
            pages.leftFlipButton = Build.Call(screen, "PreviousPage", "<", pages, nameof(TankPageDisplay.PageFlipLeft)).gameObject;
            pages.rightFlipButton = Build.Call(screen, "NextPage", ">", pages, nameof(TankPageDisplay.PageFlipRight)).gameObject;
            return pages;
        }

        // a bar (CustomBarModifier draws on its object's renderer)
        static CustomBarModifier Bar(GameObject parent, string name)
        {
            // The MeshRenderer is added before CustomBarModifier, so the renderer already exists
            // when the modifier is added.
            GameObject bar = Build.Node(parent, name);
            bar.AddComponent<MeshRenderer>();
            return bar.AddComponent<CustomBarModifier>();
        }

        // a message with an OK button that closes it (inactive until the game opens it)
        static GameObject Notice(GameObject parent, string name, string message)
        {
            // A notice starts inactive, and its OK button only turns it off.
            GameObject notice = Build.Node(parent, name, false);
            Build.Text(notice, "Message", message);
            Close(notice, "OkButton", "OK");
            return notice;
        }

        // the template's back button (made with the template) calls the screen's own back handler instead
        static void BackTo(GameObject screen, Object target, string method)
        {
            // Transform.Find with a plain name looks only at direct children. If there is no
            // "BackButton" child, or it has no InspectorClick, this line throws a
            // NullReferenceException.
            InspectorClick back = screen.transform.Find("BackButton").GetComponent<InspectorClick>();
            // Overwriting target and method changes the call that the back button makes.
            back.target = target;
            back.method = method;
        }

        // a burst of sparkles (the upgrade and reward effects), gone after a while
        internal static GameObject Sparkle()
        {
            // Unity's null check also treats a destroyed object as null, so a destroyed sparkle is
            // rebuilt on the next call.
            if (s_Sparkle != null)
                return s_Sparkle;
            using (Engine.AssetScope())
            {
                // With a null parent the sparkle is a root object, outside any screen's hierarchy.
                s_Sparkle = Build.Node(null, "CardSparkles");
                // The timeout is 0.5 seconds.
                s_Sparkle.AddComponent<TimedObjectDestructor>().timeOut = 0.5f;
            }
            return s_Sparkle;
        }


        /// <summary>
        /// Makes a button whose only call turns the window off.
        /// </summary>
        static Button Close(GameObject window, string name, string label) => Build.Button(window, name, label).Closes(window);

        // the button also closes the window (after its other calls)
        static Button Closes(this Button button, GameObject window)
        {
            // SetActive(false) is added as a persistent bool call, in addition to any calls
            // already on the button. The button is returned so calls can be chained.
            InspectorArgClick.Wire(button, window, nameof(GameObject.SetActive), false);
            return button;
        }
    }

    // A persistent call with one int or bool argument (a slot or tab number, SetActive(false)), as the inspector wires
    // them: kept by the copies Instantiate makes, as InspectorClick is.
    public class InspectorArgClick : MonoBehaviour
    {
        /// <summary>
        /// Public fields are serialized, so a copy made by Instantiate keeps target, method and
        /// both arguments.
        /// </summary>
        public Object target;
        public string method;
        public bool boolArgument;
        public int intArgument;
        /// <summary>
        /// Only the bool Wire sets this flag; it stays false for int calls, and that choice decides
        /// which delegate type Awake builds.
        /// </summary>
        public bool isBool;

        /// <summary>
        /// Adds a new component for each wiring, so one button can carry several argument calls.
        /// </summary>
        public static void Wire(Button button, Object target, string method, int argument)
        {
            InspectorArgClick click = button.gameObject.AddComponent<InspectorArgClick>();
            (click.target, click.method, click.intArgument) = (target, method, argument);
        }

        /// <summary>
        /// intArgument keeps its default of 0 here, since the bool path never reads it.
        /// </summary>
        public static void Wire(Button button, Object target, string method, bool argument)
        {
            InspectorArgClick click = button.gameObject.AddComponent<InspectorArgClick>();
            (click.target, click.method, click.boolArgument, click.isBool) = (target, method, argument, true);
        }

        /// <summary>
        /// Awake reads target and method, so Wire must set them before the button's object first
        /// becomes active.
        /// </summary>
        void Awake()
        {
            Button button = GetComponent<Button>();
            if (isBool)
            {
                // CreateDelegate binds to the public instance method named method on target that
                // takes one bool. It throws if no such method exists. GameObject.SetActive matches
                // this signature.
                Action<bool> call = (Action<bool>)Delegate.CreateDelegate(typeof(Action<bool>), target, method);
                // The listener is added at run time on each copy, from the copy's own serialized
                // fields.
                button.onClick.AddListener(() => call(boolArgument));
            }
            else
            {
                // This is the same as the bool path but for one int parameter, such as a slot or
                // tab index.
                Action<int> call = (Action<int>)Delegate.CreateDelegate(typeof(Action<int>), target, method);
                button.onClick.AddListener(() => call(intArgument));
            }
        }
    }

    // Names a copy of a card or item prefab after its place in its grid ("Card1", "Item3"..), so that the device can
    // tell the copies apart; kept up each frame, as the copies they replace go at the end of a frame.
    public class GridPlaceName : MonoBehaviour
    {
        public string prefix;

        void Update()
        {
            // The sibling index is zero-based, so the third child with prefix "Card" becomes
            // "Card3".
            gameObject.name = prefix + (transform.GetSiblingIndex() + 1);
        }
    }
}
