/*
 * Fills the popup for one tank: card display, name, repair costs, and the remove, repair and
 * upgrade buttons. It also sends the tank to the upgrade screen. The five-argument
 * initialize_pop_up wraps the three-argument one and stores the deck, swapper and previous screen
 * that send_to_upgrade needs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EquipPopupWindow : MonoBehaviour
{
    public SceneObjectSwapperAccScript swapper;
    int prevScreen;

    public SmallCardDisplay smallCardDisplay;
    public TextMeshProUGUI tankName;

    public Button repairButton;
    public GameObject metalRepairCost;
    public GameObject currencyRepairCost;

    public Button removeButton;
    public Button upgradeButton;

    int deck;
    int slot;

    public void initialize_pop_up(UserData.TankSaveData tankData, int slotRef, int deckRef)
    {
        slot = slotRef;
        UnitData tankDataRef = UnitDictionary.unitDictionaryRef.get_unit_data(tankData.tankID);
        tankName.text = tankDataRef.myData.unitName;
        smallCardDisplay.initialize_unit_card(tankDataRef, tankData.level, deckRef, slotRef);
        smallCardDisplay.equippedIndicator.SetActive(false);

        UnitData unitData = UnitDictionary.unitDictionaryRef.get_unit_data(tankData.tankID);

        // Repair costs are computed for every tank but are only shown and usable when it is
        // destroyed.
        int metalCost = RepairAllCardButton.get_repair_metal_cost(unitData, tankData);
        int currencyCost = RepairAllCardButton.get_repair_currency_cost(unitData, tankData);

        // Buttons are null-checked, so popups without them can reuse this component.
        if(removeButton != null)
        {
            // Removal is allowed only while more than 4 tanks are equipped in the main deck, so
            // this button cannot take the deck below 4.
            removeButton.interactable = UserData.generals[UserData.mainDeckNum].equippedSaveData.Count > 4;
        }

        if (repairButton != null)
        {
            // Repair needs a destroyed tank and enough metal and currency to cover both costs.
            repairButton.interactable = tankData.tankDestroyed && metalCost <= UserData.metal.curResourceCount && currencyCost <= UserData.currency.curResourceCount;
            metalRepairCost.SetActive(tankData.tankDestroyed);
            currencyRepairCost.SetActive(tankData.tankDestroyed);
            metalRepairCost.GetComponentInChildren<TextMeshProUGUI>().text = metalCost.ToString();
            currencyRepairCost.GetComponentInChildren<TextMeshProUGUI>().text = currencyCost.ToString();
        }
    }

    /// <summary>
    /// Raises the level of the tank at slot in general 0, capped at GameData.MAXLEVEL, writes it
    /// back and redraws with deck 0.
    /// </summary>
    public void raise_unit_level()
    {
        UserData.TankSaveData TankData = UserData.generals[0].equippedSaveData[slot];
        TankData.level++;
        if (TankData.level > GameData.MAXLEVEL)
        {
            TankData.level = GameData.MAXLEVEL;
        }
        UserData.generals[0].equippedSaveData[slot] = TankData;
        initialize_pop_up(TankData, slot, 0);
    }

    /// <summary>
    /// Same as raise_unit_level, one level down with a floor of 1.
    /// </summary>
    public void decrease_unit_level()
    {
        UserData.TankSaveData TankData = UserData.generals[0].equippedSaveData[slot];
        TankData.level--;
        if (TankData.level < 1)
        {
            TankData.level = 1;
        }
        UserData.generals[0].equippedSaveData[slot] = TankData;
        initialize_pop_up(TankData, slot, 0);
    }

    public void initialize_pop_up(UserData.TankSaveData tankData, int slotRef, int deckRef, int prev, SceneObjectSwapperAccScript swapperIn)
    {
        Debug.Log("Selected card deck pos: " + deckRef);
        initialize_pop_up(tankData, slotRef, deckRef);
        deck = deckRef;
        swapper = swapperIn;

        // At or above MAXLEVEL the upgrade button is disabled and relabeled.
        if(tankData.level >= GameData.MAXLEVEL)
        {
            if(upgradeButton != null)
            {
                upgradeButton.interactable = false;
                upgradeButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "Level Maxed";
            }
        }
        else
        {
            if(upgradeButton != null)
            {
                upgradeButton.interactable = true;
                upgradeButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "Upgrade";
            }
        }

        prevScreen = prev;
    }

    public void send_to_upgrade()
    {
        Debug.Log("Card sent to upgrade " + deck + " | " + slot);
        // A deck of 0 or more sends the deck and slot; otherwise the card goes as a reserve card,
        // with deck -1 and the display's cardCtr.
        if(deck >= 0)
        {
            swapper.switch_to_upgrade(deck, slot, prevScreen);
        }
        else
        {
            swapper.switch_to_upgrade(-1, smallCardDisplay.cardCtr, prevScreen);
        }
    }


}
