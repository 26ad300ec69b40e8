/*
 * Shows the daily login calendar and mails the day's login reward. Initialize reads the progress
 * count, animates the slots in a coroutine and builds a mailbox item from the itemReward section
 * of the reply. get_quantity_value picks the reward amount by type. The static Instance is set in
 * Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GDLoginCalendarManager : MonoBehaviour {

    private static GDLoginCalendarManager instance;

    public GDLoginCalendarSlot[] loginSlot;

    public static GDLoginCalendarManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// With prog 3 and seven slots, slots 0 and 1 are marked cleared with a 0.1 s pause after each,
    /// slot 2 gets the most-recent effect, and slots 3 to 6 are cleared of marks. With prog 0,
    /// every slot is unmarked.
    /// </summary>
    IEnumerator DisplaySlots(int prog)
    {
        int ctr = 0;

        while (ctr < loginSlot.Length) {
            // Checked before the general case so the latest slot gets the particle effect and no
            // pause.
            if (ctr == prog - 1) {
                loginSlot[ctr].SetClearMostRecent();
            }
            else if (ctr < prog) {
                loginSlot[ctr].SetClearFlag(true);

                yield return new WaitForSeconds(0.1f);
            }
            else {
                loginSlot[ctr].SetClearFlag(false);
            }

            ctr++;
        }
    }

    public void Initialize(SimpleJSON.JSONNode data)
    {
        //Initialize window with progress indicator.
        int progValue = data["resultMsg"]["progress"].AsInt;
        StartCoroutine(DisplaySlots(progValue));

        //Set reward upon login. Register daily login reward into in-game mailbox.
        MailBoxData rewardData = new MailBoxData();

        rewardData.msgTitle = "Daily Login Reward";
        rewardData.msgContent = "Continue logging in to receive more rewards!";
        // Far-future expiry date for the mail item.
        rewardData.expDate = new System.DateTime(9999, 1, 1);

        rewardData.itemContent = data["resultMsg"]["itemReward"]["itemID"].Value;
        rewardData.itemType = data["resultMsg"]["itemReward"]["itemType"].AsInt;
        rewardData.itemQuantity = get_quantity_value(data).ToString();

        // Passes true here, while the achievement reward path passes false.
        MailBox.receive_mail(rewardData, true);

        Debug.Log(data.ToString());
    }

    int get_quantity_value(SimpleJSON.JSONNode data)
    {
        int retVal = 1;

        int type = data["resultMsg"]["itemReward"]["itemType"].AsInt;

        // DROPTABLE and RESOURCE rewards draw an amount; Unity's integer Random.Range excludes the
        // maximum, so min 10 and max 15 give 10 to 14. Equal bounds give that value, and all other
        // types use minValue as is.
        if (type == (int)GDEventEntry.REWARD_TYPE.DROPTABLE || type == (int)GDEventEntry.REWARD_TYPE.RESOURCE) {
            int minVal = data["resultMsg"]["itemReward"]["minValue"].AsInt;
            int maxVal = data["resultMsg"]["itemReward"]["maxValue"].AsInt;

            if (minVal != maxVal) {
                retVal = Random.Range(minVal, maxVal);
            }
            else {
                retVal = maxVal;
            }
        }
        else {
            retVal = data["resultMsg"]["itemReward"]["minValue"].AsInt;
        }

        return retVal;
    }

	// Use this for initialization
	void Start () {
        instance = this;
	}
}
