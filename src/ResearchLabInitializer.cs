/*
 * Runs the research lab screen. Start registers the static instance and requests blueprint info
 * with Init as the callback. Init rebuilds the card grid from the JSON tanks list, parses the
 * reset date and shows the blueprint count; Update counts down to that date. A purchase is staged
 * by a card via PurchaseCharacter, sent by PurchaseCharacterConfirm, and settled in
 * PurchaseCharacterCB. That callback deducts resources, adds the tank and rebuilds the grid from
 * the same response.
 */
using UnityEngine;
using SimpleJSON;

public class ResearchLabInitializer : MonoBehaviour {

    /// <summary>
    /// Returns the instance set in Start; it is null before any Start has run.
    /// </summary>
    public static ResearchLabInitializer CurrentInitializer
    {
        get
        {
            return researchInitializer;
        }
    }

    private static ResearchLabInitializer researchInitializer;

    public UnityEngine.UI.Text resetTimer;

    public TimeSpanDisplay timeDisplay;
    private System.DateTime  timeReset;

    public TMPro.TextMeshProUGUI blueprintAmount;

    public GameObject GridHolder;
    public GameObject CardPrefab;

    public ResearchLabCardInfo cardInfoPopup;

    private string tankToBuy;
    private int slotRef;

    private int purchasePriceBP;
    private int purchasePriceCur;

    private void Init(JSONNode jsonData)
    {
        // A missing or empty result counts as success; only an explicit false goes to the error
        // popup.
        if(string.IsNullOrEmpty(jsonData["result"]) || jsonData["result"].AsBool)
        {
            foreach (Transform child in GridHolder.transform)
            {
                GameObject.Destroy(child.gameObject);
            }

            // Stops at the first entry with an empty tankId; i becomes the card's slot index.
            for (int i = 0; !string.IsNullOrEmpty(jsonData["tanks"][i]["tankId"]); i++)
            {
                GameObject newCard = GameObject.Instantiate(CardPrefab);
                newCard.transform.SetParent(GridHolder.transform);

                newCard.GetComponent<ResearchLabCardInitializer>().Init(jsonData["tanks"][i]["tankId"].Value, jsonData["tanks"][i]["blueprintCost"].AsInt, jsonData["tanks"][i]["currencyCost"].AsInt, jsonData["tanks"][i]["bought"].AsBool, i, cardInfoPopup);
            }

            string dayTime = jsonData["resetDate"].Value;
            Debug.Log("Timer value is: " + dayTime);
            Debug.Log("Timer length: " + dayTime.Length);

            // resetDate is read as four year digits, two month digits and two day digits; any
            // later characters are ignored. A shorter string makes Substring throw, and non-digits
            // make Convert throw.
            int year = System.Convert.ToInt32(dayTime.Substring(0, 4));
            int month = System.Convert.ToInt32(dayTime.Substring(4, 2));
            int day = System.Convert.ToInt32(dayTime.Substring(6, 2));

            Debug.Log(dayTime.Substring(0, 4) + dayTime.Substring(4, 2) + dayTime.Substring(6, 2));
            Debug.Log(year + " " + month + " " + day);
            // No time part is given, so the reset falls at midnight of that day.
            timeReset = new System.DateTime(year, month, day);

            blueprintAmount.text = UserData.blueprint.curResourceCount.ToString();
        }
        else
        {
            PopupManager.CurrentInstance.DisplayPopup(jsonData["message"].Value, (PopupCB)EmptyFunction);
            // On failure the countdown is hidden, and timeReset keeps whatever value it had.
            timeDisplay.gameObject.SetActive(false);
        }
    }

    public void EmptyFunction()
    {
        //Hidden Popup option
    }

    //Save it till you hit confirm
    public void PurchaseCharacter(int slotReference, string tankID, int purchasePriceBPIn, int purchasePriceCurIn)
    {
        // Overwritten by each accepted BuyPress, so only the most recent card's purchase is
        // pending.
        purchasePriceBP = purchasePriceBPIn;
        purchasePriceCur = purchasePriceCurIn;
        tankToBuy = tankID;
        slotRef = slotReference;
    }

    public void PurchaseCharacterConfirm()
    {
        ResearchLabNetworkManager.CurrentManager.PurchaseCharacter(PurchaseCharacterCB, slotRef);     
    }

    private void PurchaseCharacterCB(JSONNode retDatParser)
    {
        // Resources are deducted locally with the stashed prices only after the server reports
        // success.
        if (retDatParser["result"].AsBool)
        {
            UserData.blueprint.curResourceCount -= purchasePriceBP;
            UserData.currency.curResourceCount -= purchasePriceCur;

            // The achievement is logged only when add_tank_to_collection returns true.
            if (UserData.add_tank_to_collection(UserData.create_new_tank(tankToBuy, 1), true, true, true))
            {
                AchievementsLogNetworkManager.CurrentManager.LogPlayerAchievement("ingenuity", "1");
            }

            // Reuses the purchase response to rebuild the grid, so that response must carry the
            // tanks list and resetDate.
            Init(retDatParser);
        }
    }

    // Use this for initialization
    void Start ()
    {
        researchInitializer = this;

        ResearchLabNetworkManager.CurrentManager.GetBluePrintPlayerInfo(Init);
       
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Until Init sets timeReset it holds DateTime's default, so the span passed here is
        // negative.
        timeDisplay.update_time(timeReset - CustomTimeManager.CurInstance.GetUTCTime());
    }
}
