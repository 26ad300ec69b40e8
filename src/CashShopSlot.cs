/*
 * Shows one shop product and forwards a buy click to its shop window with the product's
 * generalIdentifier.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CashShopSlot : MonoBehaviour
{
	public Image iconImage;
	public TextMeshProUGUI title;
	public TextMeshProUGUI price;
	public TextMeshProUGUI titleName;
    
	private string skuData;
	private CashShopWindow cashShopWindow;

	public void initialize_slot(CashShopWindow.ProductData product, CashShopWindow shopWindowRef)
	{
		iconImage.sprite = product.spriteIcon;
		title.text = product.name;
		price.text = product.priceDisplay;
		skuData = product.generalIdentifier;
		cashShopWindow = shopWindowRef;
		titleName.text = product.itemTitle;
	}

	public void buy_product()
	{
		// Until initialize_slot supplies a window, a buy click does nothing.
		if(cashShopWindow != null)
		{
			cashShopWindow.buy_item(skuData);
		}
	}
}
