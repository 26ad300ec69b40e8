/*
 * Sells extra reserve slots for cores. press_button checks the 150-slot cap and the core balance,
 * then asks for confirmation. confirm_purchase deducts coreCost, raises maxCardLimit by expandAmt,
 * saves player data and updates the reserves label.
 */
using UnityEngine;
using TMPro;

public class ExpandCollectionBtn : MonoBehaviour
{
    public TextMeshProUGUI reservesText;

    public int expandAmt = 5;
    public int coreCost = 25;


    bool check_valid_cores()
    {
        // The cap check looks only at the current limit: 145 passes and becomes 150 after a 5-slot
        // purchase, and after that every press is refused.
        if (UserData.maxCardLimit >= 150)
        {
            PopupManager.CurrentInstance.DisplayPopup("Maximum Reserve slots are 150.");
            return false;
        }
        else if (UserData.cores.curResourceCount < coreCost)
        {
            PopupManager.CurrentInstance.DisplayPopup("Expanding Reserves by " + expandAmt.ToString() + " slots costs <color=red>" + coreCost.ToString() + " Cores</color>.");
            return false;
        }

        return true;
    }

    public void press_button()
    {
        if (check_valid_cores())
        {
            PopupManager.CurrentInstance.DisplayPopup("Do you want to expand your Reserves by " + expandAmt.ToString() + " slots for <color=red>" + coreCost.ToString() + " Cores</color>? (Max limit is 150)", confirm_purchase);
        }
    }


    void confirm_purchase()
    {
        // Cores are deducted by adding a negative amount.
        UserData.add_resource(UserData.ResourceType.Cores, -coreCost);
        UserData.maxCardLimit += expandAmt;

        AmazonCognitoServices.SavePlayerData();
        reservesText.text = "Reserves: " + UserData.tankList.Count + "/" + UserData.maxCardLimit;
    }

    private void Start()
    {
        // Hides the button on start once the limit has reached 150.
        gameObject.SetActive(UserData.maxCardLimit < 150);
    }

}
