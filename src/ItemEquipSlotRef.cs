using UnityEngine;
using UnityEngine.UI;
using TMPro;

//One of the three item slots shown on the tank details: the equipped item's icon and upgrade count, or an empty slot.
//Its button calls TankDetails.equip_slot_selected with the slot's number.
public class ItemEquipSlotRef : MonoBehaviour
{
    public Image itemImage;
    public Sprite emptySlotSprite;
    public TextMeshProUGUI upgradeDisplay;

    [HideInInspector]
    public int slotRef;

    public void initialize_item_equip_slot(UserData.ItemData itemData, int slot)
    {
        slotRef = slot;
        itemImage.sprite = ItemDictionary.curItemDictionary.find_item_by_ID(itemData.itemID).itemSprite;
        upgradeDisplay.text = "+" + itemData.upgradeCount;
    }

    public void initialize_item_empty_slot(int slot)
    {
        slotRef = slot;
        itemImage.sprite = emptySlotSprite;
        upgradeDisplay.text = string.Empty;
    }
}
