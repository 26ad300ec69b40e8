/*
 * One card in the research lab grid. ResearchLabInitializer creates a card per tank entry and
 * calls Init with the id, costs, bought flag, slot index and shared info popup. InfoPress opens
 * that popup for the card's unit. BuyPress checks resources and stores the pending purchase on the
 * ResearchLabInitializer instance. It then asks for confirmation, and the confirm callback sends
 * the request.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResearchLabCardInitializer : MonoBehaviour {

    public Sprite[] tierList;
    public Sprite[] tankType;

    public Image cardBackground;
    public Image cardPortrait;
    public GameObject inactiveOverlay;
    public GameObject inactiveBuyOverlay;
    public Image stars;
    public TextMeshProUGUI tankName;
    public Image blueprintImage;
    public TextMeshProUGUI blueprintCost;
    public Image currencyImage;
    public TextMeshProUGUI currencyCost;

    /// <summary>
    /// Index of this tank's entry in the server's list; it is what the purchase request sends.
    /// </summary>
    private int slotRef;

    private string tankID;
    private bool purchased;

    private int blueprintCostAmount;
    private int currencyCostAmount;

    private UnitData unitData;

    private ResearchLabCardInfo cardInfoPopup;

    public void Init(string tankId, int blueprintCostAmountIn, int currencyCostAmountIn, bool wasPurchased, int inSlotRef, ResearchLabCardInfo infoPopup)
    {

        purchased = wasPurchased;
        slotRef = inSlotRef;


        //Gets the stats for the tank (rank, character, etc)
        UnitDictionary.UnitDataMapper statData = UnitDictionary.unitDictionaryRef.get_quick_info(tankId);
        tankID = tankId;
        // The parent's SetParent call keeps world scale by default, so local scale is reset to 1
        // here.
        transform.localScale = new Vector3(1,1,1);
        //Card background color
        cardBackground.sprite = tankType[(int)statData.tankType];

        blueprintCostAmount = blueprintCostAmountIn;
        currencyCostAmount = currencyCostAmountIn;

        //Card Picture
        cardPortrait.sprite = UnitDictionary.unitDictionaryRef.get_unit_data(tankId).TankCardSprite;

        cardInfoPopup = infoPopup;
        unitData = UnitDictionary.unitDictionaryRef.get_unit_data(tankID);

        // Both branches set the same stars, name and costs; only the overlays differ, and both
        // show when purchased.
        if (wasPurchased)
        {
            inactiveOverlay.SetActive(true);
            inactiveBuyOverlay.SetActive(true);
            // Rarity is 1-based, so rarity 1 uses tierList[0].
            stars.sprite = tierList[statData.rarity - 1];

            //Where to find the names.
            tankName.text = statData.unitName;
     
            blueprintCost.text = blueprintCostAmount.ToString();
            currencyCost.text = currencyCostAmount.ToString();
        }
        else 
        {
            inactiveOverlay.SetActive(false);
            inactiveBuyOverlay.SetActive(false);
            stars.sprite = tierList[statData.rarity - 1];

            //Where to find the names.
            tankName.text = statData.unitName;

            blueprintCost.text = blueprintCostAmount.ToString();
            currencyCost.text = currencyCostAmount.ToString();
        }
  
    }

    public void InfoPress()
    {
        cardInfoPopup.Init(unitData);
    }

    /// <summary>
    /// Empty callback given to popups for the decline or acknowledge choice.
    /// </summary>
    public void RejectOption()
    {
        //Hidden popup option
    }

    public void BuyPress()
    {
        // developerBuild skips the resource check but not the purchased check. PurchaseCharacter
        // only stashes the details; nothing is sent until the popup's confirm calls
        // PurchaseCharacterConfirm.
        if (!purchased && ((UserData.currency.curResourceCount >= currencyCostAmount && UserData.blueprint.curResourceCount >= blueprintCostAmount) || AmazonCognitoServices.developerBuild))
        {
            ResearchLabInitializer.CurrentInitializer.PurchaseCharacter(slotRef, tankID, blueprintCostAmount, currencyCostAmount);

            string confirmMessage = "Are you sure you want to research this character?";
            PopupManager.CurrentInstance.DisplayPopup(confirmMessage, (PopupCB)ResearchLabInitializer.CurrentInitializer.PurchaseCharacterConfirm, (PopupCB)RejectOption);
        }
        else if (UserData.currency.curResourceCount < currencyCostAmount)
        {
            string failureMessage = "Not enough Currency!";
            PopupManager.CurrentInstance.DisplayPopup(failureMessage, (PopupCB)RejectOption);
        }
        else if (UserData.blueprint.curResourceCount < blueprintCostAmount)
        {
            string failureMessage = "Not enough Blueprints!";
            PopupManager.CurrentInstance.DisplayPopup(failureMessage, (PopupCB)RejectOption);
        }
        else //Character has already been researched
        {
            string failureMessage = "The character was already researched!";
            PopupManager.CurrentInstance.DisplayPopup(failureMessage, (PopupCB)RejectOption);
        }
    }
}
