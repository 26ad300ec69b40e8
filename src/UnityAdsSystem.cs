using UnityEngine;
using UnityEngine.Advertisements;

//The ad popup of the factory: watching an ad to the end takes GameData.AD_TIME_DECREASE hours off the construction
//timer of the slot whose ad button was pressed (ConstructionSlot.initialize_ad_popup sets curSlotPressed).
//A skipped or failed ad grants nothing.
public class UnityAdsSystem : MonoBehaviour
{
    public static int curSlotPressed;

    //The factory's construction slots are the children of its ConstructionWindow
    public ConstructionWindow constructionWindow;
    public string placementId = "rewardedVideo";

    //Button: watch the ad
    public void show_ad()
    {
        int slotRef = curSlotPressed;
        ShowOptions options = new ShowOptions();
        options.resultCallback = result => ad_ended(result, slotRef);
        Advertisement.Show(placementId, options);
    }

    //Button: no thanks
    public void close_ad_popup()
    {
        gameObject.SetActive(false);
    }

    void ad_ended(ShowResult result, int slotRef)
    {
        Debug.Log("Ad for construction slot " + slotRef + " ended: " + result);

        if (result == ShowResult.Finished)
        {
            constructionWindow.transform.GetChild(slotRef).GetComponent<ConstructionSlot>().reduce_timer_val(GameData.AD_TIME_DECREASE);
        }

        gameObject.SetActive(false);
    }
}
