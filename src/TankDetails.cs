/*
 * Shows one unit's detail page and edits its saved data. A unit is addressed by deckRef and
 * cardRef: deckRef >= 0 selects UserData.generals[deckRef].equippedSaveData[cardRef], and a
 * negative deckRef selects UserData.tankList[cardRef]. initialize_window reads that entry,
 * computes level stats with up to three equipped items applied, and fills the labels, sprites and
 * equip slots. The stored refs let the lock, equip, unequip and replace actions write back, reopen
 * the page with fresh data and save. The static equipSlotRef names the slot the item actions work
 * on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TankDetails : MonoBehaviour
{
	/// <summary>
	/// Static, so every TankDetails shares it. It must index a valid slot of tankSave.items before
	/// unequip_item, equip_item, replace_item or check_duplicate_item runs.
	/// </summary>
	public static int equipSlotRef;

    public UserData.TankSaveData tankSave;
    [HideInInspector]
    public UnitData displayTank;

    public TextMeshProUGUI tankName;
    public TextMeshProUGUI tankNormalName;
    public TextMeshProUGUI tankLevel;
    public TextMeshProUGUI tankCost;

    public Text curXP;
    public Text nextXP;
    private float curXPval;
    private float nextXPval;
    public BarProgress barUpdate;

    public Image unitLockedDisplay;

    public Color statColorOriginal;
    public Color statColorModified;

    //Unit stats
    public TextMeshProUGUI range;
    public TextMeshProUGUI speed;
    public TextMeshProUGUI rotation;
    public TextMeshProUGUI evasion;
    public TextMeshProUGUI hp;
    public TextMeshProUGUI damage;
    public TextMeshProUGUI fireRate;
    public TextMeshProUGUI armor;
    public TextMeshProUGUI critRate;
    public TextMeshProUGUI critHit;
    public TextMeshProUGUI accuracy;
    public TextMeshProUGUI penetration;

    public Image portrait;
    public Image rarity;
    public Image tankTypeDisplay;
    public Sprite[] tankRatingList;
    public Sprite[] tankTypeList;

    public ItemEquipSlotRef[] equipSlots;
    
    [HideInInspector]
    public ItemDictionary itemDictionary;

    //Internal items
    public ItemPopup equipPopup;
    public ItemPopup itemPopup;
    public ItemMenu itemMenu;
    public GameObject duplicateItemWarning;
    public Button upradeButton;

    public GameObject abilityDisplayActive;
    public GameObject abilityDisplayPassive;

    [HideInInspector]
    public UnitDictionary tankDictionary;
    /// <summary>
    /// The refs passed to the last initialize_window call; the actions reuse them to write back to
    /// the same save entry and reopen the page.
    /// </summary>
    private int deckRefSave;
    private int cardRefSave;

    public SceneObjectSwapperAccScript sceneSwapper;

    private void assign_lock_color()
    {
        // A locked unit shows its lock icon at full white; an unlocked one dims it to half grey.
        if(tankSave.locked == true)
        {
            unitLockedDisplay.color = new Color(1.0f, 1.0f, 1.0f);
        }
        else
        {
            unitLockedDisplay.color = new Color(0.5f, 0.5f, 0.5f);
        }
    }

    public void toggle_unit_lock()
    {
        // Reads the entry from whichever store the refs point to, flips locked and writes it back
        // there. It then keeps tankSave matching, so assign_lock_color and later reads see the new
        // state.
        if(deckRefSave >= 0)
        {
            UserData.TankSaveData tankData = UserData.generals[deckRefSave].equippedSaveData[cardRefSave];
            tankData.locked = !tankData.locked;
            UserData.generals[deckRefSave].equippedSaveData[cardRefSave] = tankData;
            tankSave = tankData;
        }
        else
        {
            UserData.TankSaveData tankData = UserData.tankList[cardRefSave];
            tankData.locked = !tankData.locked;
            UserData.tankList[cardRefSave] = tankData;
            tankSave = tankData;
        }
        assign_lock_color();
        AmazonCognitoServices.SavePlayerData(savePlayer:true);
    }


    private void set_color(TextMeshProUGUI text, bool modified)
    {
        if (modified)
        {
            text.color = statColorModified;
        }
        else
        {
            text.color = statColorOriginal;
        }
    }

    /// <summary>
    /// Redraws from the stored UnitData and refs, which reloads tankSave from UserData.
    /// </summary>
    public void reset_window()
    {
        initialize_window(displayTank, deckRefSave, cardRefSave);
    }

    public void initialize_window(UnitData unitData, int deckRef, int cardRef)
    {
        Debug.Log("Activate detail window!");
        gameObject.SetActive(true);

        if(deckRef >= 0)
        {
            tankSave = UserData.generals[deckRef].equippedSaveData[cardRef];
        }
        else
        {
            tankSave = UserData.tankList[cardRef];
        }
		deckRefSave = deckRef;
        cardRefSave = cardRef;
        displayTank = unitData;

        // Base combat stats for the saved level; the item loop below adjusts them in place.
        UnitData.TankCombatData unitStats = UnitData.get_unit_combat_data(unitData, tankSave.level);

        // One flag per stat, indexed by TowerDetailPanel.StatType. calculate_item_stat sets the
        // flags of the stats an item changes, and the label colours below read them.
        bool[] statModified = new bool[13] { false, false, false, false, false, false, false, false, false, false, false, false, false };

        // Only the first three item slots count, and a slot holding "000000" is treated as empty.
        for (int i = 0; i < 3; i++)
        {
            if (tankSave.items[i].itemID != "000000")
            {
                Item.calculate_item_stat(ref unitStats, tankSave.items[i], ref statModified);
            }
        }

        assign_lock_color();

        tankName.text = unitData.myData.unitName;
        if(unitData.myData.normalName != null)
        {
            tankNormalName.text = unitData.myData.normalName;
        }
        else
        {
            tankNormalName.text = string.Empty;
        }
        // Upgrading is blocked once the unit reaches GameData.MAXLEVEL.
        upradeButton.interactable = tankSave.level < GameData.MAXLEVEL;
        tankLevel.text = "Lv." + tankSave.level;

        //update tank rating
        rarity.sprite = tankRatingList[unitData.myData.rarity - 1];

        //update type rating
        tankTypeDisplay.sprite = tankTypeList[(int)(unitData.myData.tankType)];

        //update tank exp
        curXPval = tankSave.experience;
        // The bar shows progress toward the next level as a fraction; for example, 150 experience
        // of 600 needed fills it to 0.25.
        nextXPval = (BaseUnitStat.get_exp_value(tankSave.level, unitData.myData.rarity));
        barUpdate.update_bar((float)tankSave.experience / nextXPval);

        tankCost.text = "Cost " + displayTank.myData.tankCost;
        //Update unit stats
        range.text = System.Math.Round(unitStats.range, 2).ToString();
        set_color(range, statModified[(int)TowerDetailPanel.StatType.RANGE]);
        speed.text = System.Math.Round(unitStats.moveSpeed, 2).ToString();
        set_color(speed, statModified[(int)TowerDetailPanel.StatType.MOBILITY]);
        rotation.text = System.Math.Round(unitStats.turnSpeed, 2).ToString();
        set_color(rotation, statModified[(int)TowerDetailPanel.StatType.ROTATION_SPEED]);
        evasion.text = System.Math.Round(unitStats.evasion, 2).ToString() + "%";
        set_color(evasion, statModified[(int)TowerDetailPanel.StatType.EVASION]);

        hp.text = unitStats.hp.ToString();
        set_color(hp, statModified[(int)TowerDetailPanel.StatType.HP]);
        damage.text = unitStats.damage.ToString();
        set_color(damage, statModified[(int)TowerDetailPanel.StatType.DAMAGE]);
        // Shown as shots per second, the inverse of reload time: a reloadTime of 0.8 gives 1.25.
        fireRate.text = System.Math.Round((1f / unitStats.reloadTime), 2).ToString("F2");
        set_color(fireRate, statModified[(int)TowerDetailPanel.StatType.ATK_SPD]);
        armor.text = unitStats.armor.ToString();
        set_color(armor, statModified[(int)TowerDetailPanel.StatType.ARMOR]);

        accuracy.text = System.Math.Round(unitStats.accuracy, 2).ToString() + "%";
        set_color(accuracy, statModified[(int)TowerDetailPanel.StatType.ACCURACY]);
        critRate.text = System.Math.Round(unitStats.critRate, 2).ToString() + "%";
        set_color(critRate, statModified[(int)TowerDetailPanel.StatType.CRIT_RATE]);
        critHit.text = System.Math.Round(unitStats.critHit, 2).ToString() + "%";
        set_color(critHit, statModified[(int)TowerDetailPanel.StatType.CRIT_DMG]);
        penetration.text = System.Math.Round(unitStats.armorPen, 2).ToString() + "%";
        set_color(penetration, statModified[(int)TowerDetailPanel.StatType.PENETRATION]);

        // Each ability panel is hidden when the unit has no such ability. Otherwise its first
        // child gets the name and its second child the description.
        if(displayTank.myData.abilityData != null)
        {
            abilityDisplayActive.SetActive(true);
            abilityDisplayActive.transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = displayTank.myData.abilityData.abilityName + " (Active):";
            abilityDisplayActive.transform.GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text = displayTank.myData.abilityData.abilityDescription;
        }
        else
        {
            abilityDisplayActive.SetActive(false);
        }

        if(displayTank.myData.passiveAbility != null)
        {
            abilityDisplayPassive.SetActive(true);
            abilityDisplayPassive.transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = displayTank.myData.passiveAbility.GetComponent<PassiveAbility>().abilityName + " (Passive):";
            abilityDisplayPassive.transform.GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text = displayTank.myData.passiveAbility.GetComponent<PassiveAbility>().abilityDescription;
        }
        else
        {
            abilityDisplayPassive.SetActive(false);
        }
        

        portrait.sprite = displayTank.TankPortraitXL;
        // toggle_popup flips the popup's state, so it is only called when the item popup is open,
        // which closes it over the refreshed page.
        if (itemPopup.gameObject.activeSelf)
        {
            itemPopup.GetComponent<TargetScaleModifier>().toggle_popup();
        }
        initialize_equip_slots();
    }

    /// <summary>
    /// Overload for callers holding only refs. It finds the UnitData by the saved tankID, fetching
    /// the dictionary on first use, and the full overload then reads tankSave again.
    /// </summary>
    public void initialize_window(int deckRef, int cardRef)
    {
        if(deckRef >= 0)
        {
            tankSave = UserData.generals[deckRef].equippedSaveData[cardRef];
        }
        else
        {
            tankSave = UserData.tankList[cardRef];
        }
        if (tankDictionary == null)
        {
            tankDictionary = UnitDictionary.unitDictionaryRef;
        }
        initialize_window(tankDictionary.get_unit_data(tankSave.tankID),deckRef,cardRef);
    }

    public int DeckRefSave
    {
        get { return deckRefSave; }
    }

    public int CardRefSave
    {
        get { return cardRefSave; }
    }

    /// <summary>
    /// Each of the three slots shows its item, or an empty slot when the ID is null, empty or
    /// "000000".
    /// </summary>
    private void initialize_equip_slots()
    {
        for (int i = 0; i < 3; i++)
        {
            if(!string.IsNullOrEmpty(tankSave.items[i].itemID) && tankSave.items[i].itemID != "000000")
            {
                equipSlots[i].initialize_item_equip_slot(tankSave.items[i], i);
            }
            else
            {
                equipSlots[i].initialize_item_empty_slot(i);
            }
        }
    }

    /// <summary>
    /// Returns the item to the inventory, then marks the slot empty with "000000". The item window
    /// and this page are then rebuilt and the data saved.
    /// </summary>
    public void unequip_item()
    {
        UserData.add_item(tankSave.items[equipSlotRef]);
        tankSave.items[equipSlotRef] = new UserData.ItemData { itemID = "000000" };
        if (equipPopup.gameObject.activeSelf)
        {
            equipPopup.GetComponent<TargetScaleModifier>().toggle_popup();
        }
        itemMenu.initialize_item_window(0);
        initialize_window(deckRefSave, cardRefSave);
        AmazonCognitoServices.SavePlayerData(true);
    }

    /// <summary>
    /// Returns true if the item selected in ItemMenu shares an itemSubType with an item in any
    /// other occupied slot. The target slot itself is skipped, so an item can be swapped for one of
    /// the same subtype in the same slot. For example, with subtype A in slot 0, putting another A
    /// in slot 1 is refused, but putting it in slot 0 passes.
    /// </summary>
    private bool check_duplicate_item()
    {
        UserData.ItemData itemData = UserData.fetch_item(ItemMenu.itemIcon.ItemType, ItemMenu.itemIcon.ItemRef);

        for (int i = 0; i < 3; i++)
        {
            if (i != equipSlotRef && tankSave.items[i].itemID != "000000")
            {
                Item itemCheck = ItemDictionary.curItemDictionary.find_item_by_ID(itemData.itemID);
                Item equippedCheck = ItemDictionary.curItemDictionary.find_item_by_ID(tankSave.items[i].itemID);
                Debug.Log("Item to equip: " + itemCheck.name);
                Debug.Log("Item equipped: " + equippedCheck.name);

                if (itemCheck.itemSubType == equippedCheck.itemSubType)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void equip_item()
    {
        if (!check_duplicate_item())
        {
            // An occupied slot's current item goes back to the inventory before the new one takes
            // its place.
            if (tankSave.items[equipSlotRef].itemID != "000000")
            {
                UserData.add_item(tankSave.items[equipSlotRef]);
            }

            if (itemPopup.gameObject.activeSelf)
            {
                itemPopup.GetComponent<TargetScaleModifier>().toggle_popup();
            }

            if (equipPopup.gameObject.activeSelf)
            {
                equipPopup.GetComponent<TargetScaleModifier>().toggle_popup();
            }

            // The slot takes the data returned by remove_item_reference on the selected icon.
            tankSave.items[equipSlotRef] = ItemMenu.itemIcon.remove_item_reference();

            itemMenu.initialize_item_window(0);
            initialize_window(deckRefSave, cardRefSave);
            AmazonCognitoServices.SavePlayerData(true);
        }
        else
        {
            // Nothing changes on a duplicate; only the warning is shown.
            duplicateItemWarning.SetActive(true);
        }
    }

    //Replace can have duplicates because it doesn't count the actual item itself
    public void replace_item()
    {
        if (!check_duplicate_item())
        {
            // Unlike equip_item, this returns the current item to the inventory without checking
            // it, and empties the slot before refilling it.
            UserData.add_item(tankSave.items[equipSlotRef]);
            tankSave.items[equipSlotRef] = new UserData.ItemData { itemID = "000000" };
            if (itemPopup.gameObject.activeSelf)
            {
                itemPopup.GetComponent<TargetScaleModifier>().toggle_popup();
            }

            if (equipPopup.gameObject.activeSelf)
            {
                equipPopup.GetComponent<TargetScaleModifier>().toggle_popup();
            }

            tankSave.items[equipSlotRef] = ItemMenu.itemIcon.remove_item_reference();
            itemMenu.initialize_item_window(0);
            initialize_window(deckRefSave, cardRefSave);
            AmazonCognitoServices.SavePlayerData(true);
        }
        else
        {
            duplicateItemWarning.SetActive(true);
        }
    }

    /// <summary>
    /// Fills the equip popup for the chosen slot and opens it only if it is closed, since
    /// toggle_popup would otherwise close it.
    /// </summary>
    public void equip_slot_selected(int slotRef)
    {
        equipPopup.initialize_equip_popup(tankSave, slotRef, this);
		
        if (!equipPopup.gameObject.activeSelf)
        {
            equipPopup.GetComponent<TargetScaleModifier>().toggle_popup();
        }
		itemPopup.set_item_button();
    }
    
    public void send_to_upgrade()
    {
		// Passes the stored refs so the upgrade screen acts on the same unit.
		sceneSwapper.switch_to_upgrade(deckRefSave, cardRefSave, 1);
    }
}
