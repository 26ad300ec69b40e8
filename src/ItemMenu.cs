using UnityEngine;

//The tank details' list of the player's items of one type (0 offensive, 1 defensive, 2 mobility).
//Pressing an item selects it (itemIcon) and shows it in the item popup, to equip it on the tank's selected slot.
public class ItemMenu : MonoBehaviour
{
    //The item last picked in the menu (TankDetails equips it from here)
    public static ItemDisplay itemIcon;

    public GameObject itemDisplayPrefab;
    public GameObject itemGrid;
    public ItemPopup itemPopup;

    void Start()
    {
        initialize_item_window(0);
    }

    //Lists the items of one type (tab buttons pass 0, 1 or 2)
    public void initialize_item_window(int itemType)
    {
        for (int i = 0; i < itemGrid.transform.childCount; i++)
        {
            Destroy(itemGrid.transform.GetChild(i).gameObject);
        }

        int itemCount = UserData.item_count(itemType);

        for (int i = 0; i < itemCount; i++)
        {
            GameObject itemObj = Instantiate(itemDisplayPrefab);
            itemObj.transform.SetParent(itemGrid.transform);
            itemObj.transform.localScale = new Vector3(1f, 1f, 1f);
            itemObj.GetComponent<ItemDisplay>().initialize_item(itemType, i, gameObject);
        }
    }

    public void select_item(ItemDisplay icon)
    {
        itemIcon = icon;
        itemPopup.initialize_item_popup();
    }
}
