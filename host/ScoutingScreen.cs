// The scouting screen (issue 9): ScoutingSystem with its five slots (a ScoutingUnitHandler each, with its unlock, deploy,
// retrieve and rescue windows), the journal of the chosen slot, the tank selection (the reserve's cards, ScoutingCardAction)
// and the rewards screen (ScoutingGetRewards).
// The screen is a template copied on each visit and the slots are copies of a prefab: their buttons are wired with
// InspectorClick (host/Screens.cs: Unity's persistent calls, which a copy keeps), not with run-time listeners.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ArmorBlitz.Host
{
    public static partial class Scenes
    {
        static GameObject s_ScoutSlot, s_ScoutCard, s_JournalEntry;

        /// <summary>
        /// Cached prefabs for the slot, the tank card and the journal line. Each stays null until
        /// its builder first runs; after that, every later build of the screen gets the same object
        /// back.
        /// </summary>
        static void BuildScoutingScreen(ScreenContext ctx)
        {
            GameObject screen = ctx.screen;
            // The system, its event handler and its drop table all sit on the template root
            // itself. Each copy of the screen therefore carries its own set, already wired to one
            // another.
            ScoutingSystem system = screen.AddComponent<ScoutingSystem>();
            system.scoutingEvents = screen.AddComponent<ScoutingEventHandler>();
            // The equipment entry's list is made with List.ConvertAll when the screen is built. It
            // holds the names Content.Items had at that moment, and items added later are not
            // included. The two chances add up to 100 (80 + 20).
            system.table = screen.AddComponent<CombatDrop>();
            // what a scout brings back for each item it found: mostly equipment, sometimes a tank
            system.table.dropList = new List<CombatDrop.DropTableElement>
            {
                new CombatDrop.DropTableElement { tableElementDes = "equipment", dropChance = 80f, listOfDrops = Content.Items.ConvertAll(i => i.name) },
                new CombatDrop.DropTableElement { tableElementDes = "tank", dropChance = 20f, listOfDrops = new List<string> { "T00000001", "T00000002" } },
            };

            Build.Text(screen, "Title", "Scouting");
            // The slots' parent is an empty node. Only the slot prefab is handed to the system
            // here; no slot is built under the node at this point.
            system.scoutPrefabParent = Build.Node(screen, "Slots");
            system.scoutPrefab = ScoutSlotPrefab();
            system.scoutingDescription = Build.Node(screen, "Description");
            Build.Tmp(system.scoutingDescription, "Text", "Send tanks from your reserve to scout the wastes. Open a scout's journal to follow it.");
            // The journal, tank selection and rewards are built in this order, each under the same
            // screen root, and stored on the system.
            system.scoutingJournal = Journal(screen);
            system.tankSelect = TankSelection(screen);
            system.scoutingRewards = Rewards(screen);
        }

        // ---- the journal of the chosen slot ----
        static ScoutingJournal Journal(GameObject screen)
        {
            // The journal starts inactive. All its text fields are empty TMP labels until
            // something fills them.
            GameObject obj = Build.Node(screen, "Journal", false);
            ScoutingJournal journal = obj.AddComponent<ScoutingJournal>();
            journal.scrollRect = obj.AddComponent<ScrollRect>();
            journal.nameText = Build.Tmp(obj, "Name");
            journal.durabilityText = Build.Tmp(obj, "Durability");
            journal.oilAmt = Build.Tmp(obj, "Oil");
            journal.metalAmt = Build.Tmp(obj, "Metal");
            journal.currencyAmt = Build.Tmp(obj, "Currency");
            journal.coreAmt = Build.Tmp(obj, "Cores");
            GameObject items = Build.Node(obj, "Items");
            journal.itemSlots = new GameObject[4];
            // There are four item slots, named Slot1 to Slot4. Each has a "Found" label that
            // starts hidden.
            for (int i = 0; i < 4; i++)
            {
                journal.itemSlots[i] = Build.Node(items, "Slot" + (i + 1));
                Build.Tmp(journal.itemSlots[i], "Found", "item").gameObject.SetActive(false);
            }
            journal.modelParent = Build.Node(obj, "Model");
            journal.journalParent = Build.Node(obj, "Entries");
            journal.journalEntryPrefab = JournalEntryPrefab();
            return journal;
        }

        // ---- the reserve's tanks to pick a scout from ----
        static ScoutingTankSelection TankSelection(GameObject screen)
        {
            // The selection starts inactive. The ScoutingTankSelection and its TankPageDisplay
            // share this object, so a copy keeps both together.
            GameObject obj = Build.Node(screen, "TankSelection", false);
            ScoutingTankSelection select = obj.AddComponent<ScoutingTankSelection>();
            select.unitSlider = obj.AddComponent<TransformSlider>();
            TankPageDisplay page = obj.AddComponent<TankPageDisplay>();
            select.tankListDisplay = page;
            page.smallCardPrefab = ScoutCardPrefab();
            page.tankReservesCount = Build.Tmp(obj, "Reserves");
            page.pageNumber = Build.Tmp(obj, "Page");
            page.gridRef = Build.Node(obj, "Cards");
            // The page buttons get persistent calls to the page's own flip methods. Only their
            // GameObjects are stored.
            page.leftFlipButton = Build.Call(obj, "PreviousPage", "<", page, nameof(TankPageDisplay.PageFlipLeft)).gameObject;
            page.rightFlipButton = Build.Call(obj, "NextPage", ">", page, nameof(TankPageDisplay.PageFlipRight)).gameObject;
            // Close is wired to the selection's deactivate_screen.
            Build.Call(obj, "CloseButton", "Close", select, nameof(ScoutingTankSelection.deactivate_screen));
            return select;
        }

        // ---- what a returned scout brings ----
        static ScoutingGetRewards Rewards(GameObject screen)
        {
            // The rewards node itself is active, but its Panel child is built inactive. The three
            // AudioSources share this object and are told apart only by the field each is stored
            // in.
            GameObject obj = Build.Node(screen, "Rewards");
            ScoutingGetRewards rewards = obj.AddComponent<ScoutingGetRewards>();
            rewards.victoryJingle = obj.AddComponent<AudioSource>();
            rewards.woosh = obj.AddComponent<AudioSource>();
            rewards.itemImpact = obj.AddComponent<AudioSource>();
            // Sparkle is called twice, so the portrait and the items each get their own particle
            // object.
            rewards.portraitParticles = CardScreens.Sparkle();
            rewards.itemParticles = CardScreens.Sparkle();

            GameObject bg = Build.Node(obj, "Panel", false);
            rewards.blackBG = bg.AddComponent<PopupHandler>();
            rewards.blackBG.fadeTime = 0.3f;
            rewards.missionCompleteText = Build.Tmp(bg, "MissionComplete", "Mission Complete!").gameObject.AddComponent<TransformSlider>();
            rewards.fullPortrait = Build.Image(bg, "Portrait");
            rewards.portraitSlider = rewards.fullPortrait.gameObject.AddComponent<TransformSlider>();
            // This builds one reward row under the panel: an "Amount" text starting at "0", passed
            // back through number, plus the row's TransformSlider as the result. For example,
            // Amount("Oil", out rewards.oilNum) puts the Oil row's slider in oilObj and its number
            // text in oilNum.
            TransformSlider Amount(string name, out TextMeshProUGUI number)
            {
                GameObject row = Build.Node(bg, name);
                number = Build.Tmp(row, "Amount", "0");
                return row.AddComponent<TransformSlider>();
            }
            rewards.expObj = Amount("Experience", out rewards.expNum);
            rewards.oilObj = Amount("Oil", out rewards.oilNum);
            rewards.metalObj = Amount("Metal", out rewards.metalNum);
            rewards.currencyObj = Amount("Currency", out rewards.currencyNum);
            rewards.coreObj = Amount("Cores", out rewards.coreNum);
            GameObject items = Build.Node(bg, "Items");
            rewards.itemObj = new ObjectScalePopper[4];
            // Each of the four item images is built inactive with no sprite and a "found" label.
            // Its ObjectScalePopper goes into itemObj at the same index.
            for (int i = 0; i < 4; i++)
            {
                Image item = Build.Image(items, "Item" + (i + 1), null, false);
                Build.Tmp(item.gameObject, "Label", "found");
                rewards.itemObj[i] = item.gameObject.AddComponent<ObjectScalePopper>();
            }
            // The OK button sits inside the panel and calls close_rewards.
            Build.Call(bg, "CloseButton", "OK", rewards, nameof(ScoutingGetRewards.close_rewards));
            return rewards;
        }

        // ---- prefabs (assets, built once) ----

        // One scouting slot: locked (unlock for currency), empty (choose a tank), loaded (deploy), out scouting
        // (the time out, retrieve), returning, back (collect) or wrecked (rescue for currency).
        static GameObject ScoutSlotPrefab()
        {
            // Once built, the cached slot is returned as is, and nothing below runs again.
            if (s_ScoutSlot != null)
                return s_ScoutSlot;
            using (Engine.AssetScope())
            {
                GameObject slot = Build.Node(null, "ScoutSlot");
                ScoutingUnitHandler unit = slot.AddComponent<ScoutingUnitHandler>();
                // IndexedName renames each copy in Start from its ScoutingUnitHandler.scoutSlot.
                slot.AddComponent<IndexedName>();

                unit.selectTankText = Build.Tmp(slot, "Status");
                unit.emptyPortraitSelection = Build.Call(slot, "ChooseButton", "Choose a tank", unit, nameof(ScoutingUnitHandler.select_scout_from_tanklist));

                // The unlock button starts hidden. Its Cost text is a child of the button.
                unit.unlockSlotButton = Build.Button(slot, "UnlockButton", "Unlock");
                unit.unlockSlotButton.gameObject.SetActive(false);
                unit.unlockCostText = Build.Tmp(unit.unlockSlotButton.gameObject, "Cost");
                unit.unlockSlotWarning = Window(slot, "UnlockWindow", "Unlock this scouting slot? The cost is paid in currency.",
                    unit, nameof(ScoutingUnitHandler.unlock_scouting_slot), out _);
                // Pressing Unlock toggles the unlock window's popup. The window's Cancel toggles
                // the same TargetScaleModifier, so one opens it and the other closes it.
                Call(unit.unlockSlotButton.gameObject, unit.unlockSlotWarning.GetComponent<TargetScaleModifier>(), nameof(TargetScaleModifier.toggle_popup));

                unit.timeSpanDisplay = Build.Tmp(slot, "Time").gameObject.AddComponent<TimeSpanDisplay>();

                // The card and the details below both start inactive.
                GameObject card = Build.Node(slot, "Card", false);
                unit.smallCard = card;
                unit.unitBGDisplay = Build.Image(card, "Background");
                unit.unitFrameDisplay = Build.Image(card, "Frame");
                unit.unitPortraitDisplay = Build.Image(card, "Portrait");
                unit.unitTypeDisplay = Build.Image(card, "Type");
                unit.unitRarityDisplay = Build.Image(card, "Rarity");
                unit.unitCostTextDisplay = Build.Tmp(card, "Cost");
                unit.levelDisplay = Build.Tmp(card, "Level");
                // Each sprite array is five sprites loaded by name prefix.
                unit.unitBG = Build.Sprites("card_bg_", 5);
                unit.unitFrame = Build.Sprites("card_frame_", 5);
                unit.unitType = Build.Sprites("card_type_", 5);
                unit.unitRaritySprites = Build.Sprites("card_rarity_", 5);

                GameObject details = Build.Node(slot, "Details", false);
                unit.scoutDetails = details;
                unit.tanksName = Build.Tmp(details, "Name");
                unit.durability = Build.Tmp(details, "Durability");
                unit.dps = Build.Tmp(details, "Dps");
                unit.description = Build.Tmp(details, "Description");
                unit.deployButton = Build.Call(details, "DeployButton", "Deploy", unit, nameof(ScoutingUnitHandler.handle_deploy_button));
                unit.slotSelectionBtn = Build.Call(details, "JournalButton", "Journal", unit, nameof(ScoutingUnitHandler.select_slot));
                // The journal button starts non-interactable.
                unit.slotSelectionBtn.interactable = false;

                // The deploy and retrieve windows' confirm buttons are not kept. Only the rescue
                // window's confirm is needed, for its cost text.
                unit.deployWindow = Window(slot, "DeployWindow", "Send this tank out scouting?", unit, nameof(ScoutingUnitHandler.deploy_card), out _);
                unit.retrieveWindow = Window(slot, "RetrieveWindow", "Call this scout back to base?", unit, nameof(ScoutingUnitHandler.retrieve_card), out _);
                unit.reviveWindow = Window(slot, "RescueWindow", "Send a rescue team for this wreck? The cost is paid in currency.",
                    unit, nameof(ScoutingUnitHandler.revive_card), out Button rescue);
                // the rescue button shows the cost (the game reads the button through its cost text's parent)
                unit.reviveCostText = rescue.GetComponentInChildren<TextMeshProUGUI>();

                // The slot is cached only after the whole hierarchy is built.
                s_ScoutSlot = slot;
            }
            return s_ScoutSlot;
        }

        // A confirm window (inactive until its popup opens): the confirm button calls the method, the cancel button closes it.
        static GameObject Window(GameObject parent, string name, string message, Object target, string method, out Button confirm)
        {
            // The window holds its own TargetScaleModifier, which its Cancel button toggles.
            // Confirm is wired only to target's method and does not toggle the popup. Both calls
            // are persistent, so copies of the slot keep them.
            GameObject window = Build.Node(parent, name, false);
            TargetScaleModifier popup = window.AddComponent<TargetScaleModifier>();
            Build.Tmp(window, "Message", message);
            confirm = Build.Call(window, "ConfirmButton", "OK", target, method);
            Build.Call(window, "CancelButton", "Cancel", popup, nameof(TargetScaleModifier.toggle_popup));
            return window;
        }

        // A reserve tank's card in the tank selection: pressing it runs its SmallCardButtonBehavior (ScoutingCardAction).
        static GameObject ScoutCardPrefab()
        {
            // The card is a copy of Content.SmallCard, so the changes below affect the copy only.
            if (s_ScoutCard != null)
                return s_ScoutCard;
            using (Engine.AssetScope())
            {
                GameObject card = Object.Instantiate(Content.SmallCard);
                card.name = "SmallCard";
                // The behaviour and the Button are added only when missing, so a card that already
                // has them does not end up with two. The Button must exist before Call, which
                // looks it up.
                SmallCardButtonBehavior behavior = card.GetComponent<SmallCardButtonBehavior>();
                if (behavior == null)
                    behavior = card.AddComponent<SmallCardButtonBehavior>();
                if (card.GetComponent<Button>() == null)
                    card.AddComponent<Button>();
                Call(card, behavior, nameof(SmallCardButtonBehavior.button_press_action));
                // IndexedName names each copied card from its SmallCardDisplay.cardCtr.
                card.AddComponent<IndexedName>();
                s_ScoutCard = card;
            }
            return s_ScoutCard;
        }

        // one line of the journal
        static GameObject JournalEntryPrefab()
        {
            if (s_JournalEntry != null)
                return s_JournalEntry;
            // A journal line is nothing but the GameObject of a TMP text named "Entry".
            using (Engine.AssetScope())
                s_JournalEntry = Build.Tmp(null, "Entry").gameObject;
            return s_JournalEntry;
        }

        /// <summary>
        /// The object must already carry a Button. The call is stored through InspectorClick, not
        /// added as a listener, so copies of the prefab or template keep it.
        /// </summary>
        static void Call(GameObject button, Object target, string method)
        {
            InspectorClick.Wire(button.GetComponent<Button>(), target, method);
        }
    }

    // Names a copy of a slot or card prefab after its place ("Slot1".., "Card1"..), so that the device can tell them apart.
    public class IndexedName : MonoBehaviour
    {
        /// <summary>
        /// Start runs once, before the copy's first frame, so the index must already be set by
        /// then; later changes do not rename it. A slot uses its 0-based scoutSlot plus one:
        /// scoutSlot 2 gives "Slot3". An object without a ScoutingUnitHandler is treated as a card
        /// and named from cardCtr: cardCtr 0 gives "Card1".
        /// </summary>
        void Start()
        {
            ScoutingUnitHandler slot = GetComponent<ScoutingUnitHandler>();
            if (slot != null)
                name = "Slot" + (slot.scoutSlot + 1);
            else
                name = "Card" + (GetComponent<SmallCardDisplay>().cardCtr + 1);
        }
    }
}
