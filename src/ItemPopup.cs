using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//Popup showing one item: its icon, name, upgrade count and stats. The tank details use two:
// - the equip popup shows what is equipped in the selected slot of the tank (unequip, upgrade);
// - the item popup shows the item picked in the item menu (ItemMenu.itemIcon), to equip it on the selected slot
//   or to replace what is there.
//Either opens the emblem upgrade window for its item; the upgrade itself is applied here (upgrade_item_trigger).
public class ItemPopup : MonoBehaviour
{
    public Image itemImageDisplay;
    public Text itemNameDisplay;
    public TextMeshProUGUI upgradeCountDisplay;
    public TextMeshProUGUI[] statDisplay;
    public Sprite emptySlotSprite;

    //Item popup: equip when the selected slot is empty, replace when it holds an item
    public GameObject equipButton;
    public GameObject replaceButton;

    //Equip popup: shown only when the slot holds an item
    public GameObject unequipButton;
    public GameObject upgradeButton;

    public EmblemUpgradeWindow emblemUpgradeWindow;
    public TankDetails tankDetails;

    //true: shows the item equipped in the tank's selected slot; false: the item of the inventory picked in the item menu
    bool equippedItem;
    UserData.ItemData itemData;

    public void initialize_equip_popup(UserData.TankSaveData tankSave, int slot, TankDetails tankDetailsIn)
    {
        TankDetails.equipSlotRef = slot;
        tankDetails = tankDetailsIn;
        equippedItem = true;

        bool slotFilled = !string.IsNullOrEmpty(tankSave.items[slot].itemID) && tankSave.items[slot].itemID != "000000";
        unequipButton.SetActive(slotFilled);
        upgradeButton.SetActive(slotFilled);

        if (slotFilled)
        {
            display_item(tankSave.items[slot]);
        }
        else
        {
            display_empty_slot();
        }
    }

    //Shows the item picked in the item menu
    public void initialize_item_popup()
    {
        equippedItem = false;
        display_item(UserData.fetch_item(ItemMenu.itemIcon.ItemType, ItemMenu.itemIcon.ItemRef));
        set_item_button();

        if (!gameObject.activeSelf)
        {
            GetComponent<TargetScaleModifier>().toggle_popup();
        }
    }

    //Equip onto an empty slot, or replace the item in it
    public void set_item_button()
    {
        string slotItemID = tankDetails.tankSave.items[TankDetails.equipSlotRef].itemID;
        bool slotFilled = !string.IsNullOrEmpty(slotItemID) && slotItemID != "000000";

        equipButton.SetActive(!slotFilled);
        replaceButton.SetActive(slotFilled);
    }

    //Button: upgrade the shown item
    public void open_upgrade_window()
    {
        emblemUpgradeWindow.initialize(itemData, this);
    }

    //A successful upgrade (EmblemUpgradeWindow): one more upgrade and attribute, stored where the item is kept
    public void upgrade_item_trigger()
    {
        UserData.add_item_attribute(ref itemData);

        if (equippedItem)
        {
            tankDetails.tankSave.items[TankDetails.equipSlotRef] = itemData;
        }
        else
        {
            inventory_list(ItemMenu.itemIcon.ItemType)[ItemMenu.itemIcon.ItemRef] = itemData;
        }
    }

    //After an upgrade attempt: show the item as it is now, and re-arm the upgrade window for the next attempt
    public void reinitialize_popup()
    {
        if (equippedItem)
        {
            itemData = tankDetails.tankSave.items[TankDetails.equipSlotRef];
            //the tank's stats change with its equipped item
            tankDetails.reset_window();
        }
        else
        {
            itemData = UserData.fetch_item(ItemMenu.itemIcon.ItemType, ItemMenu.itemIcon.ItemRef);
        }

        display_item(itemData);

        if (emblemUpgradeWindow.gameObject.activeSelf)
        {
            emblemUpgradeWindow.initialize(itemData, this);
        }
    }

    List<UserData.ItemData> inventory_list(int itemType)
    {
        if (itemType == 0)
            return UserData.OffensiveItems;
        else if (itemType == 1)
            return UserData.DefensiveItems;
        else
            return UserData.MobilityItems;
    }

    void display_item(UserData.ItemData itemIn)
    {
        itemData = itemIn;
        Item item = ItemDictionary.curItemDictionary.find_item_by_ID(itemData.itemID);

        itemImageDisplay.sprite = item.itemSprite;
        itemNameDisplay.text = item.itemName;
        upgradeCountDisplay.text = "+" + itemData.upgradeCount;

        List<string> statLines = get_stat_lines(item, itemData);
        for (int i = 0; i < statDisplay.Length; i++)
        {
            if (i < statLines.Count)
            {
                statDisplay[i].gameObject.SetActive(true);
                statDisplay[i].text = statLines[i];
            }
            else
            {
                statDisplay[i].gameObject.SetActive(false);
            }
        }
    }

    void display_empty_slot()
    {
        itemData = new UserData.ItemData { itemID = "000000" };
        itemImageDisplay.sprite = emptySlotSprite;
        itemNameDisplay.text = "Empty Slot";
        upgradeCountDisplay.text = string.Empty;

        for (int i = 0; i < statDisplay.Length; i++)
        {
            statDisplay[i].gameObject.SetActive(false);
        }
    }

    //The item's base stats at its tier and upgrade count (as Item.calculate_item_stat applies them), then its attributes
    List<string> get_stat_lines(Item item, UserData.ItemData data)
    {
        List<string> lines = new List<string>();
        int mult = Item.get_item_stat_multiplier(item.itemTier, data.upgradeCount);

        if (item.hpVal > 0f) lines.Add("HP +" + (int)(item.hpVal * mult));
        if (item.damageVal > 0f) lines.Add("Damage +" + (int)(item.damageVal * mult));
        if (item.attackSpeed > 0f) lines.Add("Fire Rate +" + round(item.attackSpeed * mult) + "%");
        if (item.accuracyIncrease > 0f) lines.Add("Accuracy +" + round(item.accuracyIncrease * mult) + "%");
        if (item.attackRangeMod > 0f) lines.Add("Range +" + round(item.attackRangeMod * mult / 100f));
        if (item.armorVal > 0) lines.Add("Armor +" + (item.armorVal * mult));
        if (item.evasionIncrease > 0f) lines.Add("Evasion +" + round(item.evasionIncrease * mult) + "%");
        if (item.movementIncrease > 0f) lines.Add("Speed +" + round(item.movementIncrease * mult) + "%");
        if (item.turretRotationSpeed > 0f) lines.Add("Rotation +" + round(item.turretRotationSpeed * mult) + "%");
        if (item.critRate > 0f) lines.Add("Crit Rate +" + round(item.critRate * mult) + "%");
        if (item.critHit > 0f) lines.Add("Crit Damage +" + round(item.critHit * mult) + "%");
        if (item.penetration > 0f) lines.Add("Penetration +" + round(item.penetration * mult) + "%");

        for (int i = 0; i < data.itemAttributes.Count; i++)
        {
            lines.Add(get_attribute_line(data.itemAttributes[i]));
        }

        return lines;
    }

    string get_attribute_line(UserData.ItemAttribute attribute)
    {
        int stacks = attribute.stackCount;
        switch (attribute.attributeID)
        {
            case "RNG": return "Range +" + round(GameData.ATTRIBUTE_RNG * stacks);
            case "ATKSPD": return "Fire Rate +" + round(GameData.ATTRIBUTE_ATKSPD * stacks) + "%";
            case "ROT": return "Rotation +" + round(GameData.ATTRIBUTE_ROT * stacks) + "%";
            case "MOVESPD": return "Speed +" + round(GameData.ATTRIBUTE_MOVESPD * stacks) + "%";
            case "ARM": return "Armor +" + (int)(GameData.ATTRIBUTE_ARM * stacks);
            case "ARMPER": return "Armor +" + (int)(GameData.ATTRIBUTE_ARMPER * stacks) + "%";
            case "EVA": return "Evasion +" + round(GameData.ATTRIBUTE_EVA * stacks) + "%";
            case "PEN": return "Penetration +" + round(GameData.ATTRIBUTE_PEN * stacks) + "%";
            case "CRIT": return "Crit Damage +" + round(GameData.ATTRIBUTE_CRIT * stacks) + "%";
            case "CRITRATE": return "Crit Rate +" + round(GameData.ATTRIBUTE_CRITRATE * stacks) + "%";
            case "ACC": return "Accuracy +" + round(GameData.ATTRIBUTE_ACC * stacks) + "%";
            case "HP": return "HP +" + ((int)GameData.ATTRIBUTE_HP * stacks);
            case "DMG": return "Damage +" + ((int)GameData.ATTRIBUTE_DMG * stacks);
            default: return attribute.attributeID + " x" + stacks;
        }
    }

    string round(float value)
    {
        return System.Math.Round(value, 2).ToString();
    }
}
