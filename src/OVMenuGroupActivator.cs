using UnityEngine.SceneManagement;
using UnityEngine;
using TMPro;

public class OVMenuGroupActivator : MonoBehaviour {

	//NOTES//
	//Button deactivation and activation is carried out in the "Check_button_status" under the cause that this is a more general statement, so that if in the future we required a different function
	//that only deactivates/activates the settings button for example, we could call the function independently.


	public static bool activateArmy, collection, activateFactory, activateAchievement, activateMail, activateShop, activateFriend, activateScout;
	public GameObject armyButton, collectionButton, factoryButton, achievementButton, mailButton, shopButton, settingsButton, friendButton, scoutButton;
	/// <summary>
	/// Settings starts visible; the other flags default to false, so their buttons stay hidden
	/// until set.
	/// </summary>
	public static bool activateSettings = true;

	public void check_button_status()
	{
		armyButton.SetActive(activateArmy);
		factoryButton.SetActive(activateFactory);
		achievementButton.SetActive(activateAchievement);
		mailButton.SetActive(activateMail);
		shopButton.SetActive(activateShop);
		friendButton.SetActive(activateFriend);
		settingsButton.SetActive(activateSettings);
		scoutButton.SetActive(activateScout);
	}

}
