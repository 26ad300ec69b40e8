/*
 * Buys a booster pack. It needs room in the reserve and enough cores. It draws pullCount IDs from
 * the drop table and adds each as a level-1 tank. Then it deducts the price, updates mileage, logs
 * an achievement and analytics, and waits for the save to finish before the reveal animation plays
 * the drawn IDs.
 */
using UnityEngine;
using System.Collections;

public class BoosterPackSlot : MonoBehaviour
{
	public CombatDrop dropTable;

	public int pullCount;
    public int corePrice;

    public BoosterPackReceiveAnimation boosterPackAnimation;

	string [] cardsGenerated;

    public GameObject notEnoughCoreMsg;

	public void purchase_booster_pack()
	{
        // The reserve-size check is made once, before any of the pullCount draws.
        if (UserData.tankList.Count < UserData.maxCardLimit)
        {
            if (AmazonCognitoServices.developerBuild)
            {
                // The field itself is overwritten, so the price stays zero for every later
                // purchase on this slot.
                corePrice = 0;
            }

			if (UserData.cores.curResourceCount >= corePrice)
			{
				cardsGenerated = new string[pullCount];
				int numCardsAdded = 0;
				for (int i = 0; i < pullCount; i++)
				{
					cardsGenerated[i] = dropTable.get_drop();
					// numCardsAdded counts only the draws that add_tank_to_collection accepts;
					// every draw still goes to the animation.
					if (UserData.add_tank_to_collection(UserData.create_new_tank(cardsGenerated[i], 1), false, true, false))
						numCardsAdded++;
				}
				UserData.add_resource(UserData.ResourceType.Cores, -corePrice, true);
  
                // Mileage advances by the number of pulls, not by the number of cards added.
                GDMileageSystem.UpdateMileagePt(pullCount);

				StartCoroutine(StartCardObtainProcess());
				AchievementsLogNetworkManager.CurrentManager.LogPlayerAchievement("ingenuity", numCardsAdded.ToString());
				ArmorBlitzAnalytics.send_custom_event_analytics("CoreSpendEvent", "character_gatch_event", "x" + pullCount + " booster pack");
			}
			else
			{
                notEnoughCoreMsg.SetActive(true);
			}
		}
        else
        {
			PopupManager.CurrentInstance.DisplayPopup("You reserve is full! Please make more space in your reserve");
        }
	}

	/// <summary>
	/// Requests a save, then polls SaveInProgress each frame until it is false before starting the
	/// reveal animation.
	/// </summary>
	IEnumerator StartCardObtainProcess()
	{
		AmazonCognitoServices.SavePlayerData(true);
		while(WCFServerConnection.SaveInProgress)
		{
			yield return null;
		}

		boosterPackAnimation.initialize_card_display(cardsGenerated);
	}
}
