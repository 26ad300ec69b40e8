/*
 * Draws one small unit card from saved tank data and keeps its repair countdown running.
 * initialize_unit_card fills in name, portrait, cost, level, rarity, item markers and benchmark
 * stats. It leaves the component enabled only for destroyed tanks, so Update counts down. When the
 * repair time passes, the cleared flag is written back to the deck slot or the reserve list chosen
 * by deckRef. initialize_empty_card turns the card into an add slot.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class FullCardDisplay : MonoBehaviour
{
    public GameObject cardInfoDisplay;
    public GameObject cardAddDisplay;
    public Image lockedIconDisplay;

    public Image unitBGDisplay;
    public Sprite[] unitBG;
    public Image unitPortraitDisplay;
    public TextMeshProUGUI unitNameDisplay;
    public TextMeshProUGUI unitCostTextDisplay;
    public TextMeshProUGUI levelDisplay;
    public Image unitRarityDisplay;
    public Sprite[] unitRaritySprites;
    public TextMeshProUGUI dur;
    public TextMeshProUGUI dps;
    public GameObject selectedIcon;
    public GameObject duplicateCardBlock;

    public GameObject secretaryFrame;

    public Image[] itemIndicators;
    public Color[] itemTypeColor;

    public GameObject repairObj;
    public TimeSpanDisplay repairTimeDisplay;
    DateTime timeTankIsFixed;

    UserData.TankSaveData tankDataStore;

    /// <summary>
    /// deckRef is a general index for deck cards or negative for reserve cards; tankRef is the slot
    /// or tankList index the write-back uses.
    /// </summary>
    int deckRef;
    int tankRef;

    public void initialize_unit_card(UserData.TankSaveData tankData, int deckRefInput, int tankRefInput)
    {
        deckRef = deckRefInput;
        tankRef = tankRefInput;

        // Deck 0, slot 0 gets the extra frame; it is only ever switched on here.
        if(deckRef == 0 && tankRef == 0)
        {
            secretaryFrame.SetActive(true);
        }

        tankDataStore = tankData;
        UnitData tankDataRef = UnitDictionary.unitDictionaryRef.get_unit_data(tankData.tankID);
        UnitData.TankCombatData tankCombatData = UnitData.get_unit_combat_data(tankDataRef, tankData.level);

        // Three item slots. Each whose ID differs from "000000" adds its stats to the combat data
        // and shows an indicator colored by item type, with alpha forced to 1.
        for (int i = 0; i < 3;i++)
        {
            if(tankData.items[i].itemID != "000000")
            {
                Item.calculate_item_stat(ref tankCombatData, tankData.items[i]);
                Color itemColor = itemTypeColor[(int)ItemDictionary.curItemDictionary.find_item_by_ID(tankData.items[i].itemID).itemType];
                itemColor.a = 1;
                itemIndicators[i].color = itemColor;
                itemIndicators[i].gameObject.SetActive(true);
            }
        }

        unitNameDisplay.text = tankDataRef.myData.unitName;
        lockedIconDisplay.gameObject.SetActive(tankData.locked);

        //unit display
        unitBGDisplay.sprite = unitBG[(int)tankDataRef.myData.tankType];
        unitPortraitDisplay.sprite = tankDataRef.TankArmySprite;
        unitCostTextDisplay.text = tankDataRef.myData.tankCost.ToString();
        levelDisplay.text = "Lv. " + tankData.level.ToString();
        // Rarity is 1-based, so rarity 1 uses sprite 0.
        unitRarityDisplay.sprite = unitRaritySprites[tankDataRef.myData.rarity - 1];
        // dur and dps show the first two benchmark values.
        int[] values = UnitData.calculate_benchmark_stats(tankData);
        dur.text = values[0].ToString();
        dps.text = values[1].ToString();

        // A destroyed tank shows the timer and keeps the component enabled. If the repair time has
        // already passed, the flag is cleared and stored back; the next Update then hides the
        // timer and disables the component.
        if (tankData.tankDestroyed)
        {
            this.enabled = true;
            repairObj.SetActive(true);
            timeTankIsFixed = CustomTimer.convert_to_system_struct(tankData.repairFinishedTime);
            repairTimeDisplay.update_time(timeTankIsFixed - CustomTimeManager.CurInstance.GetUTCTime());

            if (timeTankIsFixed < CustomTimeManager.CurInstance.GetUTCTime())
            {
                tankDataStore.tankDestroyed = false;
                if(deckRef >= 0)
                {
                    UserData.generals[deckRef].equippedSaveData[tankRef] = tankDataStore;
                }
                else
                {
                    UserData.tankList[tankRef] = tankDataStore;
                }
            }
        }
        else
        {
            repairObj.SetActive(false);
            this.enabled = false;
        }
    }

    public void initialize_empty_card()
    {
        // Disabling keeps Update from running for the add slot.
        this.enabled = false;
        cardInfoDisplay.SetActive(false);
        cardAddDisplay.SetActive(true);
        unitPortraitDisplay.gameObject.SetActive(false);
    }

    public void card_selected(bool active)
    {
        if (active)
        {
            selectedIcon.SetActive(true);
        }
        else
        {
            selectedIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Runs only while enabled. Each frame it redraws the remaining time and, once the finish time
    /// is reached, clears the flag and stores it back; the following frame hides the repair view
    /// and disables the component.
    /// </summary>
    public void Update()
    {
        if(tankDataStore.tankDestroyed)
        {
            repairObj.SetActive(true);
            timeTankIsFixed = CustomTimer.convert_to_system_struct(tankDataStore.repairFinishedTime);
            repairTimeDisplay.update_time(timeTankIsFixed - CustomTimeManager.CurInstance.GetUTCTime());

            if (timeTankIsFixed <= CustomTimeManager.CurInstance.GetUTCTime())
            {
                tankDataStore.tankDestroyed = false;
                if (deckRef >= 0)
                {
                    UserData.generals[deckRef].equippedSaveData[tankRef] = tankDataStore;
                }
                else
                {
                    UserData.tankList[tankRef] = tankDataStore;
                }
            }
        }
        else
        {
            repairObj.SetActive(false);
            this.enabled = false;
        }
    }
}
