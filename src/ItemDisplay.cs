using UnityEngine;
using UnityEngine.UI;
using TMPro;

//An icon of one item in the player's inventory, listed by the recycle window (items to sell) and by the item menu
//of the tank details (items to equip). It refers to the item by its place in the inventory:
//ItemType 0 offensive, 1 defensive, 2 mobility (UserData.fetch_item), ItemRef its index in that list.
public class ItemDisplay : MonoBehaviour
{
    public Image itemImage;
    public TextMeshProUGUI upgradeDisplay;
    public GameObject selectedIndicator;

    int itemType;
    int itemRef;
    GameObject owner;
    bool selected;

    public int ItemType
    {
        get { return itemType; }
    }

    public int ItemRef
    {
        get { return itemRef; }
    }

    public void initialize_item(int type, int index, GameObject ownerIn)
    {
        itemType = type;
        itemRef = index;
        owner = ownerIn;
        selected = false;

        UserData.ItemData itemData = UserData.fetch_item(itemType, itemRef);
        itemImage.sprite = ItemDictionary.curItemDictionary.find_item_by_ID(itemData.itemID).itemSprite;
        upgradeDisplay.text = "+" + itemData.upgradeCount;
        selectedIndicator.SetActive(false);
    }

    //Button press: in the recycle window it selects/deselects the item for sale, in the item menu it shows the item
    public void item_pressed()
    {
        RecycleWindow recycleWindow = owner.GetComponent<RecycleWindow>();

        if (recycleWindow != null)
        {
            int sellPrice = ItemDictionary.curItemDictionary.find_item_by_ID(UserData.fetch_item(itemType, itemRef).itemID).sellCost;

            selected = !selected;
            selectedIndicator.SetActive(selected);

            if (selected)
            {
                recycleWindow.add_item_to_sell(this, sellPrice);
            }
            else
            {
                recycleWindow.remove_item_to_sell(this, sellPrice);
            }
        }
        else
        {
            owner.GetComponent<ItemMenu>().select_item(this);
        }
    }

    //Takes the item out of the inventory (to be equipped) and returns it.
    public UserData.ItemData remove_item_reference()
    {
        UserData.ItemData item = UserData.fetch_item(itemType, itemRef);
        UserData.remove_item(itemType, itemRef);
        return item;
    }
}
