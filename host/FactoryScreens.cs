// The factory, the cash shop, the booster packs and the resource wells (issue 7).
//   FactoryScreen (a template copied on each visit; UIScreenSwapper.initialize_factconst_scene_swap runs
//     ConstructionWindow.initialize_window on the copy): the construction slots (the ConstructionWindow's children),
//     the build options with the not-enough-resource text and the drop-rate popup (DropTableDisplay), the skip
//     confirmation (cores), the ad popup (UnityAdsSystem) and the reserve-full notice.
//   ShopScreen (a template): CashShopWindow, which lists a CashShopSlot per product; buying goes through app-store billing.
//   The overworld: the booster packs (BoosterPackSlot) with their card reveal (BoosterPackReceiveAnimation), and a
//     resource well (ResourceData) on a spot of the map (its TileController starts the wells).
// Buttons inside the templates and prefabs are wired with persistent calls (InspectorClick, InspectorArgClick), which
// the copies keep; the overworld's own buttons with plain listeners.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ArmorBlitz.Host
{
    public static class FactoryScreens
    {
        /// <summary>
        /// Factory builds exactly this many children under Slots, and every child of the
        /// ConstructionWindow is taken as a slot, so this count and the window's slot count must
        /// agree.
        /// </summary>
        public const int SlotCount = 5;        // ConstructionWindow.create_new_factory_data(5, 1): one open, four locked
        public const int SlotUnlockCost = 10;  // cores

        // ---- the factory ----
        public static void Factory(ScreenContext ctx)
        {
            GameObject main = Build.Node(ctx.screen, "Factory", false); // up once initialize_window has set the slots
            // The ConstructionWindow sits on Slots rather than on main because its children are
            // read as the construction slots; only the Slot nodes may go under it.
            GameObject slots = Build.Node(main, "Slots");
            ConstructionWindow factory = slots.AddComponent<ConstructionWindow>();
            factory.dropTablePrefab = Content.FactoryDrops.gameObject;
            factory.unitDictionary = ctx.services.GetComponent<UnitDictionary>();
            factory.mainWindowRef = main;

            factory.constOptionWindow = Options(main, factory);
            GameObject options = factory.constOptionWindow.gameObject;
            // Both texts are parented to the options window, so they only show inside it. They
            // start inactive (see FadingText).
            factory.regBuildNotEnoughResource = FadingText(options, "NotEnoughResources", "Not enough resources!");
            factory.advBuildNotEnoughResource = FadingText(options, "NotEnoughResourcesAdvanced", "Not enough resources!");
            // The skip confirmation, the ad popup and the reserve-full notice are built once.
            // Every slot shares them, so they must exist before the slot loop hands them out.
            ConstructionConfirmWindow confirm = SkipConfirm(main);
            GameObject ad = AdPopup(main, factory);
            GameObject reserveFull = Notice(main, "ReserveFull", "Your reserve is full: make room before collecting.");

            // Slot names are one-based: Slot1 to Slot5.
            for (int i = 0; i < SlotCount; i++)
                Slot(slots, "Slot" + (i + 1), options, confirm, ad, reserveFull);
        }

        // A slot: its state and timer, and the buttons initialize_slot switches on for that state.
        static void Slot(GameObject slots, string name, GameObject options, ConstructionConfirmWindow confirm, GameObject ad, GameObject reserveFull)
        {
            GameObject obj = Build.Node(slots, name);
            ConstructionSlot slot = obj.AddComponent<ConstructionSlot>();
            slot.windowState = Build.Text(obj, "State");
            slot.slotIcon = Build.Image(obj, "Icon");
            slot.slotAvailableSprite = Build.Sprite("slot_available");
            slot.constructingSprite = Build.Sprite("slot_constructing");
            slot.completeSprite = Build.Sprite("slot_complete");
            slot.lockedSprite = Build.Sprite("slot_locked");
            slot.infoDisplay = Build.Text(obj, "Info", "Build a tank from the factory's drop table.").gameObject;
            slot.inUseSilhouette = Build.Image(obj, "Silhouette").gameObject;
            slot.timerDisplay = Build.Text(obj, "Timer");

            // The build button calls initiate_construction and then shows the options window. Both
            // are persistent calls, so every copy of the factory template keeps them, and they run
            // in the order they were wired.
            Button start = Build.Call(obj, "BuildButton", "Build", slot, nameof(ConstructionSlot.initiate_construction));
            InspectorArgClick.Wire(start, options, nameof(GameObject.SetActive), true);
            slot.startConstButton = start.gameObject;
            slot.constCompleteButton = Build.Call(obj, "CollectButton", "Collect", slot, nameof(ConstructionSlot.factory_slot_reset)).gameObject;
            slot.unlockSlotButton = Build.Call(obj, "UnlockButton", "Unlock", slot, nameof(ConstructionSlot.unlock_slot)).gameObject;
            // The label and the charge both come from SlotUnlockCost, so they cannot disagree.
            slot.unlockResDisplay = Build.Text(obj, "UnlockCost", SlotUnlockCost + " cores").gameObject;
            slot.slotUnlockCost = SlotUnlockCost;

            Button skip = Build.Call(obj, "SkipButton", "Skip", slot, nameof(ConstructionSlot.skip_const_init));
            // The core count is a child of the skip button, so it shows and hides with the button.
            slot.coreReqDisplay = Build.Text(skip.gameObject, "Cores");
            slot.skipBuildTime = skip.gameObject;
            slot.constConfirmWindow = confirm;
            // its label (first child) shows the time until the next ad while the button is not interactable
            slot.adBUttonPopup = Build.Call(obj, "AdButton", "", slot, nameof(ConstructionSlot.initialize_ad_popup));
            slot.adPopup = ad;
            slot.maxCardLimit = reserveFull;
            slot.constructionOptionWindow = options;

            // off until initialize_slot (or set_as_unreachable) says otherwise
            foreach (GameObject part in new[] { slot.infoDisplay, slot.inUseSilhouette, slot.timerDisplay.gameObject, start.gameObject,
                         slot.constCompleteButton, slot.unlockSlotButton, slot.unlockResDisplay, slot.skipBuildTime, slot.adBUttonPopup.gameObject })
                part.SetActive(false);
        }

        // The regular build's costs (red when short), its start, and the drop rates.
        static ConstructionOptionsWindow Options(GameObject main, ConstructionWindow factory)
        {
            // The window starts inactive. A slot's Build button opens it.
            GameObject obj = Build.Node(main, "Options", false);
            ConstructionOptionsWindow options = obj.AddComponent<ConstructionOptionsWindow>();
            options.resourceRequireMet = Color.white;
            options.notEnoughResource = Color.red;
            Build.Text(obj, "Title", "Regular build: oil, metal, currency");
            options.regOilReq = Build.Text(obj, "Oil");
            options.regMetalReq = Build.Text(obj, "Metal");
            options.regCurrencyReq = Build.Text(obj, "Currency");
            // the advanced build's costs are only coloured by the window (construct_tank builds regular ones only)
            GameObject advanced = Build.Node(obj, "Advanced", false);
            options.advOilReq = Build.Text(advanced, "Oil");
            options.advMetalReq = Build.Text(advanced, "Metal");
            options.advCurrencyReq = Build.Text(advanced, "Currency");

            Build.Call(obj, "BuildButton", "Build", factory, nameof(ConstructionWindow.start_reg_construction));
            // The drop-rate popup is a child of main, not of the options. Closing the options
            // window therefore does not hide it.
            Build.Call(obj, "DropRatesButton", "Drop rates", DropRates(main), nameof(DropTableDisplay.initialize_display));
            Close(obj, "CloseButton", "Close");
            return options;
        }

        // The drop-rate popup: each tier's chance, then its units (coloured by type once obtained).
        static DropTableDisplay DropRates(GameObject main)
        {
            // The shade is added before the popup so that, as the earlier sibling, it draws
            // beneath it.
            PopupHandler shade = Build.Node(main, "Shade", false).AddComponent<PopupHandler>();
            shade.fadeTime = 0.2f;
            GameObject obj = Build.Node(main, "DropRates", false);
            obj.AddComponent<TargetScaleModifier>();
            DropTableDisplay display = obj.AddComponent<DropTableDisplay>();
            display.dropTable = Content.FactoryDrops;
            display.displayItemPrefab = Content.DropRow;
            display.blackShade = shade;
            Build.Text(obj, "Title", "Drop rates");
            display.parentGrid = Build.Node(obj, "Rows");
            Build.Call(obj, "CloseButton", "Close", display, nameof(DropTableDisplay.close_display));
            return display;
        }

        static ConstructionConfirmWindow SkipConfirm(GameObject main)
        {
            GameObject obj = Build.Node(main, "SkipConfirm", false);
            ConstructionConfirmWindow confirm = obj.AddComponent<ConstructionConfirmWindow>();
            confirm.skipConfirmWindowText = Build.Tmp(obj, "Message");
            // Confirming runs confirm_construction_skip first, then closes the window through the
            // call Closes adds after it. Cancel only closes.
            confirm.skipUIPress = Build.Call(obj, "ConfirmButton", "Skip", confirm, nameof(ConstructionConfirmWindow.confirm_construction_skip));
            Closes(confirm.skipUIPress, obj);
            Close(obj, "CancelButton", "Cancel");
            return confirm;
        }

        // The ad offer: UnityAdsSystem shows the ad and, for a finished one, shortens the timer of the slot pressed.
        static GameObject AdPopup(GameObject main, ConstructionWindow factory)
        {
            GameObject obj = Build.Node(main, "AdPopup", false);
            UnityAdsSystem ads = obj.AddComponent<UnityAdsSystem>();
            ads.constructionWindow = factory;
            // The message takes its number from GameData.AD_TIME_DECREASE, so it follows that
            // constant.
            Build.Text(obj, "Message", "Watch an ad to take " + GameData.AD_TIME_DECREASE + " hour off this construction?");
            Build.Call(obj, "WatchButton", "Watch ad", ads, nameof(UnityAdsSystem.show_ad));
            Build.Call(obj, "CloseButton", "No thanks", ads, nameof(UnityAdsSystem.close_ad_popup));
            return obj;
        }

        // ---- the cash shop ----
        public static void Shop(ScreenContext ctx)
        {
            // The shop component sits on the screen itself. CashShopWindow fills Products with one
            // copy of the slot prefab per product.
            CashShopWindow shop = ctx.screen.AddComponent<CashShopWindow>();
            Build.Text(ctx.screen, "Title", "Cash shop");
            shop.productList = Content.ShopProducts;
            shop.shopSlotPrefab = Content.ShopSlot;
            shop.slotGrid = Build.Node(ctx.screen, "Products");
        }

        // ---- the overworld: booster packs and the resource well ----
        public static void Overworld(ScreenContext ctx)
        {
            GameObject packs = Build.Node(ctx.overworld, "BoosterPacks", false);
            Build.Text(packs, "Title", "Booster packs");
            // The reveal gets one card holder per card of the biggest pack. With packs of 1, 5 and
            // 10 cards it gets 10, and smaller packs use only the first holders. With no packs at
            // all it gets none.
            int mostCards = 0;
            foreach (var pack in Content.BoosterPacks)
                mostCards = Mathf.Max(mostCards, pack.pullCount);
            // All packs share one reveal and one not-enough-cores notice.
            BoosterPackReceiveAnimation reveal = Reveal(ctx.overworld, mostCards);
            GameObject notEnoughCores = Notice(packs, "NotEnoughCores", "Not enough cores.");
            foreach (var (name, pullCount, corePrice) in Content.BoosterPacks)
            {
                GameObject obj = Build.Node(packs, name);
                BoosterPackSlot slot = obj.AddComponent<BoosterPackSlot>();
                slot.dropTable = Content.FactoryDrops;
                slot.pullCount = pullCount;
                slot.corePrice = corePrice;
                slot.boosterPackAnimation = reveal;
                slot.notEnoughCoreMsg = notEnoughCores;
                // The label holds the pack's own numbers, for example "1 card for 50 cores" or "10
                // cards for 400 cores".
                Build.Text(obj, "Contents", pullCount + (pullCount == 1 ? " card" : " cards") + " for " + corePrice + " cores");
                // The overworld is not a copied template, so plain listeners are enough here.
                Build.Button(obj, "BuyButton", "Buy", slot.purchase_booster_pack);
            }
            Build.Button(packs, "CloseButton", "Close", Build.SetActive(packs, false));
            // Menu must exist under the overworld. Find returns null otherwise, and reading
            // .gameObject then throws.
            Build.Button(ctx.overworld.transform.Find("Menu").gameObject, "BoosterButton", "Booster packs", Build.SetActive(packs, true));

            // The search includes inactive children. Without a TileController, map is null and
            // ResourceWell throws on map.gameObject.
            ResourceWell(ctx.overworld.GetComponentInChildren<TileController>(true), "OilField", ResourceData.ResourceType.OIL);
        }

        // The cards of a pack, popped in one by one; Done is enabled again when all are shown.
        static BoosterPackReceiveAnimation Reveal(GameObject overworld, int cards)
        {
            GameObject obj = Build.Node(overworld, "BoosterReveal", false);
            BoosterPackReceiveAnimation reveal = obj.AddComponent<BoosterPackReceiveAnimation>();
            Build.Text(obj, "Title", "New cards");
            reveal.cardHolder = Build.Node(obj, "Cards");
            reveal.smallCardDisplays = new List<SmallCardDisplay>();
            for (int i = 0; i < cards; i++)
            {
                // Holders start inactive and are named Card1, Card2 and so on, one-based.
                GameObject holder = Build.Node(reveal.cardHolder, "Card" + (i + 1), false);
                holder.AddComponent<ObjectScalePopper>();
                GameObject card = Object.Instantiate(Content.SmallCard, holder.transform);
                card.name = "SmallCard";
                card.AddComponent<Button>(); // switched off while revealed
                // The SmallCard prefab must carry a SmallCardDisplay, or a null entry goes into
                // the list.
                reveal.smallCardDisplays.Add(card.GetComponent<SmallCardDisplay>());
            }
            // Done only hides the reveal. The cards stay in their holders for the next pack.
            reveal.boosterScreenButton = Build.Button(obj, "DoneButton", "Done", Build.SetActive(obj, false));
            return reveal;
        }

        // A well on a spot of the map (a child of the TileController, which starts it): filling over 8 hours, its timer
        // shown until it is full; pressing it collects what it holds.
        static void ResourceWell(TileController map, string spot, ResourceData.ResourceType type)
        {
            GameObject wellObj = Build.Node(Build.Node(map.gameObject, spot), "Well", false);
            ResourceData well = wellObj.AddComponent<ResourceData>();
            Build.Image(wellObj, "Display"); // first child: the well's look, filling or full (TileController's sprites)
            well.resourceIcon = Build.Image(wellObj, "Icon");
            well.oilResIcon = Build.Sprite("oil_icon");
            well.metalResIcon = Build.Sprite("metal_icon");
            well.curResIcon = Build.Sprite("currency_icon");
            GameObject bar = Build.Node(wellObj, "Fill");
            bar.AddComponent<MeshRenderer>();
            well.barProgress = bar.AddComponent<CustomBarModifier>();
            GameObject timer = Build.Node(wellObj, "Timer");
            // The text component is added before TimeSpanDisplay, so it is already on the object
            // when the display is added.
            timer.AddComponent<TextMeshProUGUI>();
            well.timeSpanDisplay = timer.AddComponent<TimeSpanDisplay>();
            well.resourceCountText = Build.Tmp(wellObj, "Collected");
            // The collected count stays hidden until something is collected.
            well.resourceCountText.gameObject.SetActive(false);
            // All three resource types share one particle prefab.
            well.oilResParticle = well.metalResParticle = well.curResParticle = Content.WellParticle;
            // The map is not a copied template, so a plain listener is enough.
            wellObj.AddComponent<Button>().onClick.AddListener(well.retrieve_resources);
            // Registering the well with the map lets the TileController start it.
            map.resourceWells.Add(new TileController.ResourceWell { well = well, resourceType = type });
        }

        // ---- shared parts ----


        // the button also closes the window (after its other calls)
        static void Closes(Button button, GameObject window) => InspectorArgClick.Wire(button, window, nameof(GameObject.SetActive), false);

        /// <summary>
        /// The button has no call of its own. Closes gives it the one persistent call that hides
        /// the window.
        /// </summary>
        static void Close(GameObject window, string name, string label) => Closes(Build.Button(window, name, label), window);

        // a message with an OK button that closes it
        static GameObject Notice(GameObject parent, string name, string message)
        {
            GameObject obj = Build.Node(parent, name, false);
            Build.Text(obj, "Message", message);
            Close(obj, "OkButton", "OK");
            return obj;
        }

        // a text shown at full alpha, then faded out and switched off
        static TextAlphaFadeScript FadingText(GameObject parent, string name, string text)
        {
            Text t = Build.Text(parent, name, text);
            // The text starts off. The fade component is returned so the caller can show it when
            // needed.
            t.gameObject.SetActive(false);
            return t.gameObject.AddComponent<TextAlphaFadeScript>();
        }
    }
}
