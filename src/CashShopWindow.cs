using System.Collections.Generic;
using UnityEngine;

//The cash shop (RMT screen): lists the products sold through the app store, one CashShopSlot each.
//Buying goes through app-store billing; the product's cores are granted only for a paid purchase.
public class CashShopWindow : MonoBehaviour
{
    [System.Serializable]
    public struct ProductData
    {
        public Sprite spriteIcon;
        public string name;
        public string priceDisplay;
        public string generalIdentifier; //the store's product id (sku)
        public string itemTitle;
        public int coreAmount; //cores granted for a paid purchase
    }

    public List<ProductData> productList;
    public GameObject shopSlotPrefab;
    public GameObject slotGrid;

    void Start()
    {
        for (int i = 0; i < productList.Count; i++)
        {
            GameObject slotObj = Instantiate(shopSlotPrefab);
            slotObj.transform.SetParent(slotGrid.transform);
            slotObj.transform.localScale = new Vector3(1f, 1f, 1f);
            slotObj.GetComponent<CashShopSlot>().initialize_slot(productList[i], this);
        }
    }

    public void buy_item(string sku)
    {
        AppStoreBilling.Purchase(sku, purchase_result);
    }

    void purchase_result(string sku, bool paid)
    {
        if (!paid)
        {
            PopupManager.CurrentInstance.DisplayPopup("The purchase was not completed. Nothing was charged.");
            return;
        }

        ProductData product = productList.Find(x => x.generalIdentifier == sku);
        UserData.add_resource(UserData.ResourceType.Cores, product.coreAmount, true);
        AmazonCognitoServices.SavePlayerData(true);

        PopupManager.CurrentInstance.DisplayPopup("Purchase complete: " + product.coreAmount + " cores added.");
    }
}
