/*
 * Runs a sell screen with two modes, units and items. In unit mode, TankPageDisplay builds small
 * cards and calls CardSetupCB for each one. Card presses go through add_unit_to_sell and
 * remove_unit_to_sell, which keep sellList, the currency total, the blueprint range and the labels
 * in step. display_item_list switches to item mode, where ItemDisplay objects report through
 * add_item_to_sell and remove_item_to_sell. confirm_sale sends the request to sell_units or
 * sell_items; each rewrites the stored lists, grants currency, rebuilds its list and saves player
 * data.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RecycleWindow : CardManageWindow
{
    public GameObject itemDisplayPrefab;
    public GameObject cardHolder;
    public TankPageDisplay tankPageDisplay;

    public List<CardStorageEntry> cardList;

    public TextMeshProUGUI currencyDisplay;
    public TextMeshProUGUI blueprintDisplay;
    public TextFloater blueprintGained;
    public TextMeshProUGUI totalBlueprints;

    public TextMeshProUGUI confirmPrompt;

    public TextMeshProUGUI armyItemCount;

    public Button sellButton;
    /// <summary>
    /// Indices into UserData.tankList of the units marked for sale; they only hold until tankList
    /// is replaced in sell_units.
    /// </summary>
    private List<int> sellList;
    /// <summary>
    /// Item displays marked for sale; removal matches them by ItemType and ItemRef rather than by
    /// object.
    /// </summary>
    private List<ItemDisplay> itemSellList;
    private int currencyCount;
    /// <summary>
    /// Running bounds of the blueprint reward for the selected units; sell_units draws the actual
    /// amount from this range.
    /// </summary>
    private int blueprintLower;
    private int blueprintUpper;

    /// <summary>
    /// Decides what confirm_sale sells: display_unit_list sets it true and display_item_list sets
    /// it false.
    /// </summary>
    private bool displayUnit = true;

    /// <summary>
    /// Resets the unit-mode selection, totals and labels. The sell button stays disabled until a
    /// selection makes currencyCount positive.
    /// </summary>
    private void initialize_data()
    {
        sellList = new List<int>();
        currencyCount = 0;
        blueprintLower = 0;
        blueprintUpper = 0;
        blueprintDisplay.text = blueprintLower.ToString() + " - " + blueprintUpper.ToString();
        totalBlueprints.text = UserData.blueprint.curResourceCount.ToString();
        sellButton.interactable = false;
        currencyDisplay.text = currencyCount.ToString();
        confirmPrompt.text = "Are you sure you want to sell selected units?";
    }

    /// <summary>
    /// Called by TankPageDisplay for each small card it builds. A card whose tankList index is
    /// already in sellList is marked selected, so any rebuild done without initialize_data keeps
    /// earlier choices.
    /// </summary>
    public void CardSetupCB(GameObject smallCard)
    {
        SmallCardDisplay smallDisplay = smallCard.GetComponent<SmallCardDisplay>();

        CardStorageEntry cardEntry = new CardStorageEntry
        {
            i_cardRef = smallDisplay.cardCtr,
            tankData = UserData.tankList[smallDisplay.cardCtr]
        };

        RecycleCard recycleCard = smallCard.GetComponent<RecycleCard>();
        if (sellList.Contains(cardEntry.i_cardRef))
        {
            recycleCard.cardSelected = true;
            recycleCard.selectedIndicator.SetActive(true);
        }

        //Disable button when unit is locked
        smallCard.GetComponent<Button>().interactable = UserData.tankList[smallDisplay.cardCtr].locked == false;

        // Gives the card its entry and this window, so that its presses reach add_unit_to_sell and
        // remove_unit_to_sell.
        recycleCard.initialize_recycle_card(cardEntry, this);

        smallCard.GetComponent<SmallCardButtonBehavior>().initialize_button_behavior(1);
    }

    /// <summary>
    /// Clears the selection through initialize_data before the page is built, so CardSetupCB sees
    /// an empty sellList and no card starts selected.
    /// </summary>
    public void display_unit_list()
    {
        initialize_data();
        tankPageDisplay.initialize_tank_page(CardSetupCB);
        displayUnit = true;
        UIScreenSwapper.loadingComplete = true;
    }

    /// <summary>
    /// Unit sell value is rarity times level times 10, plus 300, truncated to int; for example,
    /// rarity 3 at level 5 gives 3*5*10+300 = 450.
    /// </summary>
    private int calculate_card_sell_price(UserData.TankSaveData tankSaveData, UnitData tankData)
    {
        return (int)((float)tankData.myData.rarity * (float)(tankSaveData.level) * 10 + 300f);
    }

    //Fixed blueprint prices
    private void add_blueprint_price(UserData.TankSaveData tankSaveData, UnitData tankData)
	{
        // Widens the blueprint range by a tier-specific spread around the GameData value: ±2 for
        // rarity 3, ±5 for rarity 4 and ±50 for rarity 5. Rarities below 3, and any above 5, add
        // nothing.
        if(tankData.myData.rarity < 3)
        {
            return;
        }else if(tankData.myData.rarity == 3)
        {
            blueprintLower += GameData.TIER3_BLUEPRINT_SELL - 2;
            blueprintUpper += GameData.TIER3_BLUEPRINT_SELL + 2;
        }
        else if (tankData.myData.rarity == 4)
        {
            blueprintLower += GameData.TIER4_BLUEPRINT_SELL - 5;
            blueprintUpper += GameData.TIER4_BLUEPRINT_SELL + 5;
        }
        else if (tankData.myData.rarity == 5)
        {
            blueprintLower += GameData.TIER5_BLUEPRINT_SELL - 50;
            blueprintUpper += GameData.TIER5_BLUEPRINT_SELL + 50;
        }
	}

    /// <summary>
    /// Exact inverse of add_blueprint_price, so selecting and then deselecting a unit leaves both
    /// bounds where they started.
    /// </summary>
    private void remove_blueprint_price(UserData.TankSaveData tankSaveData, UnitData tankData)
    {
        if (tankData.myData.rarity < 3)
        {
            return;
        }
        else if (tankData.myData.rarity == 3)
        {
            blueprintLower -= GameData.TIER3_BLUEPRINT_SELL - 2;
            blueprintUpper -= GameData.TIER3_BLUEPRINT_SELL + 2;
        }
        else if (tankData.myData.rarity == 4)
        {
            blueprintLower -= GameData.TIER4_BLUEPRINT_SELL - 5;
            blueprintUpper -= GameData.TIER4_BLUEPRINT_SELL + 5;
        }
        else if (tankData.myData.rarity == 5)
        {
            blueprintLower -= GameData.TIER5_BLUEPRINT_SELL - 50;
            blueprintUpper -= GameData.TIER5_BLUEPRINT_SELL + 50;
        }
    }

    /// <summary>
    /// The unit's UnitData is looked up by tankID for both the price and the blueprint range, then
    /// the labels are refreshed from the new totals.
    /// </summary>
    public void add_unit_to_sell(CardStorageEntry cardToSell)
    {
        sellList.Add(cardToSell.i_cardRef);
        currencyCount += calculate_card_sell_price(cardToSell.tankData, UnitDictionary.unitDictionaryRef.get_unit_data(cardToSell.tankData.tankID));
        add_blueprint_price(cardToSell.tankData, UnitDictionary.unitDictionaryRef.get_unit_data(cardToSell.tankData.tankID));
        sellButton.interactable = currencyCount > 0;
        blueprintDisplay.text = blueprintLower.ToString() + " - " + blueprintUpper.ToString();
        currencyDisplay.text = currencyCount.ToString();
    }

    public void remove_unit_to_sell(CardStorageEntry cardToRemove)
    {
        // The position is found first, and the entry is removed last, after the totals and labels
        // are updated.
        int remove = sellList.FindIndex(x => x == cardToRemove.i_cardRef);
        currencyCount -= calculate_card_sell_price(cardToRemove.tankData, UnitDictionary.unitDictionaryRef.get_unit_data(cardToRemove.tankData.tankID));
        remove_blueprint_price(cardToRemove.tankData, UnitDictionary.unitDictionaryRef.get_unit_data(cardToRemove.tankData.tankID));
        sellButton.interactable = currencyCount > 0;
        blueprintDisplay.text = blueprintLower.ToString() + " - " + blueprintUpper.ToString();
        currencyDisplay.text = currencyCount.ToString();
        sellList.RemoveAt(remove);
    }

    public void confirm_sale()
    {
        if (displayUnit)
        {
            sell_units();
        }
        else
        {
            sell_items();
        }
    }

    private void sell_units()
    {
        // Filtering into a new list, instead of removing in place, keeps every index in sellList
        // pointing at the right unit for the whole loop.
        List<UserData.TankSaveData> newList = new List<UserData.TankSaveData>();
        for (int i = 0; i < UserData.tankList.Count; i++)
        {
            if (!sellList.Contains(i))
            {
                //Create new list with units that aren't being sold
                newList.Add(UserData.tankList[i]);
            }
            else
            {
                //Count total units sold
                UserData.totalUpgradeCount++;
            }
        }
        
        // Runs after the loop, so the achievement sees the count including this sale.
        AchievementData.update_achievement(AchievementData.AchieveType.UPGRADES, UserData.totalUpgradeCount);
        UserData.tankList = newList;
        UserData.add_resource(UserData.ResourceType.Currency, currencyCount, true);
        //Give blueprints and calculate them
        int blueprintRand = UnityEngine.Random.Range(blueprintLower, blueprintUpper);
        blueprintGained.move_text(blueprintRand.ToString());
        UserData.add_resource(UserData.ResourceType.Blueprints, blueprintRand, true);
        totalBlueprints.text = UserData.blueprint.curResourceCount.ToString();

        // Cleared before display_unit_list, which resets the rest of the selection and rebuilds
        // the page from the shortened tankList. The save comes last so it stores the final state.
        blueprintLower = 0;
        blueprintUpper = 0;
        display_unit_list();
        AmazonCognitoServices.SavePlayerData(true);
    }

    /// <summary>
    /// Item mode: clears the unit page and creates one ItemDisplay per stored item of types 0, 1
    /// and 2, telling each its type, its index within that type, and this window.
    /// </summary>
    public void display_item_list()
    {
        tankPageDisplay.clear_windows();
        itemSellList = new List<ItemDisplay>();
        int itemCount = UserData.item_count(0);
        int itemTotal = 0;

        for (int i = 0; i < itemCount; i++)
        {

            GameObject itemDisplay = Instantiate(itemDisplayPrefab);
            itemDisplay.transform.SetParent(cardHolder.transform);
            itemDisplay.transform.position = Vector3.zero;
            itemDisplay.transform.localScale = new Vector3(1f, 1f, 1f);
            itemDisplay.GetComponent<ItemDisplay>().initialize_item(0, i, this.gameObject);
        }
        itemTotal += itemCount;
        itemCount = UserData.item_count(1);

        for (int i = 0; i < itemCount; i++)
        {
            GameObject itemDisplay = Instantiate(itemDisplayPrefab);
            itemDisplay.transform.SetParent(cardHolder.transform);
            itemDisplay.transform.localScale = new Vector3(1f, 1f, 1f);
            itemDisplay.GetComponent<ItemDisplay>().initialize_item(1, i, this.gameObject);
        }
        itemTotal += itemCount;

        itemCount = UserData.item_count(2);

        for (int i = 0; i < itemCount; i++)
        {
            GameObject itemDisplay = Instantiate(itemDisplayPrefab);
            itemDisplay.transform.SetParent(cardHolder.transform);
            itemDisplay.transform.localScale = new Vector3(1f, 1f, 1f);
            itemDisplay.GetComponent<ItemDisplay>().initialize_item(2, i, this.gameObject);
        }
        itemTotal += itemCount;

        // Switching mode resets the selection and the currency total, so nothing chosen in unit
        // mode is sold as items. The label counts all three types against 100; for example,
        // 40+25+10 items shows "Items: 75/100".
        displayUnit = false;
        sellList = new List<int>();
        currencyCount = 0;
        currencyDisplay.text = currencyCount.ToString();
        armyItemCount.text = "Items: " + itemTotal + "/100";
        confirmPrompt.text = "Are you sure you want to sell selected items?";
    }

    public void add_item_to_sell(ItemDisplay itemRef, int itemPrice)
    {
        currencyCount += itemPrice;
        itemSellList.Add(itemRef);
        sellButton.interactable = currencyCount > 0;
        currencyDisplay.text = currencyCount.ToString();
    }

    public void remove_item_to_sell(ItemDisplay itemRef, int itemPrice)
    {
        currencyCount -= itemPrice;
        // Matches on ItemRef and ItemType rather than on the object, so any display of the same
        // stored item removes the listed entry.
        int remove = itemSellList.FindIndex(x => x.ItemRef == itemRef.ItemRef && x.ItemType == itemRef.ItemType);
        itemSellList.RemoveAt(remove);
        sellButton.interactable = currencyCount > 0;
        currencyDisplay.text = currencyCount.ToString();
    }

    /// <summary>
    /// Each item type is rebuilt separately: items whose index in that type appears in itemSellList
    /// are left out, and the kept ones replace the stored list. The indices are the ones given when
    /// display_item_list ran, so the stored lists must not change between display and sale.
    /// </summary>
    public void sell_items()
    {
        int itemCount = UserData.item_count(0);
        List<UserData.ItemData> keptItems = new List<UserData.ItemData>();
        for (int i = 0; i < itemCount; i++)
        {
            int alreadyListed = itemSellList.FindIndex(x => x.ItemType == 0 && x.ItemRef == i);
            if(alreadyListed < 0)
            {
                keptItems.Add(UserData.fetch_item(0, i));
            }
        }
        UserData.paste_item_list(0, keptItems);

        itemCount = UserData.item_count(1);
        keptItems = new List<UserData.ItemData>();
        for (int i = 0; i < itemCount; i++)
        {
            int alreadyListed = itemSellList.FindIndex(x => x.ItemType == 1 && x.ItemRef == i);
            if (alreadyListed < 0)
            {
                keptItems.Add(UserData.fetch_item(1, i));
            }
        }
        UserData.paste_item_list(1, keptItems);

        itemCount = UserData.item_count(2);
        keptItems = new List<UserData.ItemData>();
        for (int i = 0; i < itemCount; i++)
        {
            int alreadyListed = itemSellList.FindIndex(x => x.ItemType == 2 && x.ItemRef == i);
            if (alreadyListed < 0)
            {
                keptItems.Add(UserData.fetch_item(2, i));
            }
        }
        UserData.paste_item_list(2, keptItems);
		
		// Currency is granted after all three lists are written. display_item_list then rebuilds
		// the displays with fresh indices and clears itemSellList and the total before the save.
		UserData.add_resource(UserData.ResourceType.Currency, currencyCount, true);
        display_item_list();
        AmazonCognitoServices.SavePlayerData(true);
    }

    // Start is called before the first frame update
    void Start()
    {
        display_unit_list();
    }
}
