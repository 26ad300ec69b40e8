/*
 * Fills one leaderboard row with a player's name, ordinal rank, score and a small card for their
 * tank.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PVELB_RankSlot : MonoBehaviour
{
    public Text userNameDisplay;

    public TextMeshProUGUI rankDisplay;
    public TextMeshProUGUI scoreDisplay;

    public SmallCardDisplay charDisplay;

    public void initialize_rank_slot(PVELB_UIController.PVELB_PlayerData playerData)
    {
        userNameDisplay.text = playerData.userName;

        rankDisplay.text = playerData.userRank.ToString();
        // Ranks 1, 2 and 3 get "st", "nd" and "rd"; every other rank gets "th", for example 4th.
        if(playerData.userRank == 1)
        {
            rankDisplay.text += "st";
        }
        else if(playerData.userRank == 2)
        {
            rankDisplay.text += "nd";
        }
        else if(playerData.userRank == 3)
        {
            rankDisplay.text += "rd";
        }
        else
        {
            rankDisplay.text += "th";
        }

        scoreDisplay.text = playerData.userPt.ToString();

        charDisplay.initialize_unit_card(UnitDictionary.unitDictionaryRef.get_unit_data(playerData.tankID), playerData.tankLevel, -2, -2);

        // The card display is disabled once it has been filled.
        charDisplay.enabled = false;
    }
}
